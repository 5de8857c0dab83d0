/*
 * Supports contact lists with two helpers: a comparer that orders contacts by name and a cache
 * filter that keeps only the contacts belonging to one account.
 */
using System.Collections;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class ContactClientSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // Casts both arguments to Contact, so any other object type throws
            // InvalidCastException. Names are compared in the current culture with case ignored,
            // and a null name sorts before any text.
            return (string.Compare(((Contact)x)._Name, ((Contact)y)._Name, System.StringComparison.CurrentCultureIgnoreCase));
        }
    }

    public class ContactCacheFilter : Torlatec.Common.SQLCacheFilter
    {
        private readonly byte DCType;
        private readonly string DCAccount;
        public ContactCacheFilter(Torlatec.Common.SQLCache cache, byte DCType, string DCAccount) : base(cache)
        {
            this.DCType = DCType;
            this.DCAccount = DCAccount;
        }

        public override bool IsValid(object rec)
        {
            var a = (Torlatec.DataModel.Contact)rec;
            // A record passes only when its type matches. Among those, a contact with no account
            // passes as well as one with the same account. For example, with DCType Debtor and
            // account "1000", contacts on "1000" and debtor contacts with no account pass, but
            // those on "2000" do not.
            return a._DCType == DCType && (a._DCAccount == null || a._DCAccount == DCAccount);
        }
    }
}

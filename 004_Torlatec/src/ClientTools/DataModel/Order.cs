/*
 * Sorts orders by order number, highest first, and filters cached orders down to one order type
 * and one account.
 */
using System.Collections;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class DCOrderSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // Subtracts x's number from y's: with x=5 and y=9 the result is 4, so 9 sorts before
            // 5.
            return ((DCOrder)y)._OrderNumber - ((DCOrder)x)._OrderNumber;
        }
    }

    public class DCOrderCacheFilter : SQLCacheFilter
    {
        readonly byte DCType;
        readonly string DCAccount;

        public DCOrderCacheFilter(SQLCache cache, byte dcType, string dcAcount) : base(cache)
        {
            DCType = dcType;
            DCAccount = dcAcount;
        }

        public override bool IsValid(object rec)
        {
            var inv = (DCOrder)rec;
            // A record with a null account still passes when its type matches.
            return inv.__DCType() == DCType && (inv._DCAccount == null || inv._DCAccount == DCAccount);
        }
    }
}

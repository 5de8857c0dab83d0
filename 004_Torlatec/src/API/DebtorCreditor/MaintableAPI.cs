using System;
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.API.Service;
using Torlatec.DataModel;

namespace Torlatec.API.DebtorCreditor
{
    /// <summary>
    /// Client calls that merge, link or settle debtor and creditor accounts.
    /// </summary>
    public class MaintableAPI : BaseAPI
    {
        public MaintableAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public MaintableAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Join/Merge one debtor or creditor into another.
        /// </summary>
        /// <param name="ToBeDeleted">Account to be deleted but whose transactions to merged into another creditor or debtor. It must be of the same companyid.</param>
        /// <param name="JoinInto">Account that should remain after a join/merge have been performed. It must be of the same companyid as the ToBeDeleted account</param>
        public Task<ErrorCodes> JoinTwoAccounts(DCAccount ToBeDeleted, DCAccount JoinInto)
        {
            CheckCompany(ToBeDeleted);
            CheckCompany(JoinInto);
            // Both accounts must be of the same debtor/creditor type; the merged account is
            // deleted and its transactions move to JoinInto.
            if (ToBeDeleted.__DCType() != JoinInto.__DCType())
                throw new TorlatecException("Arguments are not of same type.");

            var strm = InitCall(new Guid(921575664, (short)31795, (short)18880, 180, 101, 40, 17, 204, 117, 192, 185));
            strm.writeNum(ToBeDeleted.RowId);
            strm.writeNum(JoinInto.RowId);
            // The type is sent once because both accounts share it.
            strm.write(JoinInto.__DCType());
            var task = CallErrorCode(strm);
            // Listeners get the pending task together with both accounts.
            if (hasEventHandler)
                callEvent(task, ToBeDeleted, JoinInto);
            return task;
        }


        /// <summary>
        /// SettleAllAfterConversion - settle transactions which have zero balance.
        /// </summary>
        public Task<ErrorCodes> SettleAllAfterConversion()
        {
            return base.CallErrorCode(InitCall(new Guid(485699956, (short)7172, (short)18671, 189, 139, 70, 80, 54, 189, 228, 162)));
        }

        /// <summary>
        /// Merge a creditor into an existing debtor.
        /// </summary>
        public Task<ErrorCodes> MergeCreditorWithDebtor(Creditor Cred, Debtor Deb)
        {
            CheckCompany(Cred);
            CheckCompany(Deb);
            // Here the types must differ. The same message text is used as in JoinTwoAccounts.
            if (Cred.__DCType() == Deb.__DCType())
                throw new TorlatecException("Arguments are not of same type.");

            var strm = InitCall(new Guid(676271240, (short)28049, (short)19147, 171, 251, 45, 43, 169, 21, 152, 223));
            strm.write(Deb._Account);
            strm.write(Cred._Account);
            var task = CallErrorCode(strm);
            // On success the two local objects are linked to each other through _D2CAccount. This
            // runs after completion, so it may not yet be done when callEvent runs or when the
            // task is returned.
            task.ContinueWith(ts => 
            {
                if (!ts.IsFaulted && ts.Result == ErrorCodes.Succes)
                {
                    Deb._D2CAccount = Cred._Account;
                    Cred._D2CAccount = Deb._Account;
                }
            });
            if (hasEventHandler)
                callEvent(task, Cred, Deb);
            return task;
        }
    }
}

using System;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using static Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    /// <summary> Maintable API.
    /// Read about <a href='Joining_1_Account_into_Account.htm#Joinaccountsfromexcel'>Joining 1 Account into Account</a>.</summary>
    /// <example> This example deletes an account after joining into different account.
    ///Please notice that the account not picked up in the api wil be lost, so make sure you have selected the right
    ///    ```cs
    ///    MaintableAPI maintableAPI = new MaintableAPI(api);
    ///    maintableAPI.JoinTwoAccounts(Account1, AccountNew);
    ///    ```
    /// </example>
    public class MaintableAPI : BaseAPI
    {
        static Guid AccountsJoinGuid = new Guid("204fb47d-431c-4c1e-bfab-0f1fb3e606c2");
        static Guid ValueJoinGuid = new Guid("0741dddf-3c6a-4aca-b8ed-d1a64008a7d4");

        #region Constructor
        public MaintableAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        /// <summary>Constructor taking BaseAPI as parameter</summary>
        /// <param name="api">API object, which has been initialized for an active session and active company.</param>
        public MaintableAPI(BaseAPI api) : base(api) { }
        #endregion

        /// <summary>Join an account in General Ledger into any other account of same type. All transaction lines from account to be deleted will be transferred to account which is being joined
        ///It is important that the account being joined is fetch from the same company which you are logged in as mentioned below:
        ///<![CDATA[<br>]]>
        ///FOR S IN Session.Table<GLAccount>() where S._Account == "5345674" selectS).FirstOrDefault();
        ///<![CDATA[<br>]]>
        ///FOR A IN Session.Table<GLAccount>() where A._Account == "12034" selectA).FirstOrDefault();
        ///<![CDATA[<br>]]>
        ///await api.JoinTwoAccounts(S, A);
        ///<br>
        ///Read more about <a href='Joining_1_Account_into_Account.htm#Joinaccountsfromexcel'>Joining 1 Account into Account</a>.</summary>
        /// <param name="ToBeDeleted">This account will not exist when method returns.</param>
        /// <param name="JoinInto">All transaction will be transferred from account 'ToBeDeleted' to this account#.</param>
        public Task<ErrorCodes> JoinTwoAccounts(GLAccount ToBeDeleted, GLAccount JoinInto)
        {
            // Both accounts must belong to the session's company before the join is sent.
            CheckCompany(ToBeDeleted);
            CheckCompany(JoinInto);
            var reuse = InitCall(AccountsJoinGuid);
            // Order matters: the first row id is removed and its transactions move to the second.
            reuse.writeNum(ToBeDeleted.RowId);
            reuse.writeNum(JoinInto.RowId);
            return CallErrorCode(reuse);
        }

        /// <summary>Join an account in General Ledger into any other account of same type. All transaction lines from account to be deleted will be transferred to account which is being joined
        ///It is important that the account being joined is fetch from the same company which you are logged in as mentioned below:
        ///<![CDATA[<br>]]>
        ///FOR D IN Session.Table<GLDimType>() where D._Dimension == 1 && D._Number == "1237" selectD).FirstOrDefault();
        ///<![CDATA[<br>]]>
        ///FOR E IN Session.Table<GLDimType>() where E._Dimension == 1 && E._Number == "41311" selectE).FirstOrDefault();
        ///<![CDATA[<br>]]>
        ///await api.JoinTwoDimensions(E, D);
        ///<br>
        ///Read more about <a href='Joining_1_Account_into_Account.htm#Joinaccountsfromexcel'>Joining 1 Account into Account</a>.</summary>
        /// <param name="ToBeDeleted">This dimension will not exist when method returns</param>
        /// <param name="JoinInto">All transaction will be transferred from dim 'ToBeDeleted' to this dimension. Specify null to erase instead.</param>
        public Task<ErrorCodes> JoinTwoDimensions(GLDimType ToBeDeleted, GLDimType JoinInto)
        {
            CheckCompany(ToBeDeleted);
            // A null JoinInto means the dimension is erased instead of joined.
            if (JoinInto != null)
            {
                CheckCompany(JoinInto);
                // Mixing dimension types returns a null task, not an error task, so awaiting the
                // result throws; check the result before awaiting.
                if (ToBeDeleted.__DimType() != JoinInto.__DimType())
                { CompanyErr(JoinInto.CompanyId); return null; }
            }

            var reuse = InitCall(ValueJoinGuid);
            reuse.writeNum(ToBeDeleted.RowId);
            if (JoinInto != null)
                reuse.writeNum(JoinInto.RowId);
            else
                reuse.writeByte0();
            // The dimension type is sent so the server knows which dimension table both row ids
            // refer to.
            reuse.write(ToBeDeleted.__DimType());
            return CallErrorCode(reuse);
        }

    }
}

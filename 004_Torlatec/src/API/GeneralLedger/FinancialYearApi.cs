using System;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using static Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    /// <summary> Financial year API to manage financial years in Torlatec.
    ///All methods are implemented as async.
    ///Read about <a href='Adding_new_Financial_Year_from_excel.htm#FinancialYear'>How to Add a new Financial Year from excel</a>.</summary>
    /// <example> This method will recalculate all sum tables for a Financial year upto year end 31/12/2017.
    ///    ```cs
    ///    CompanyFinanceYear AOBse = new CompanyFinanceYear();
    ///    AOBse._ToDate = DateTime.Parse("31/12/2017");
    ///    var res = await BsSession.API.RecalcSumtables(AOBse);
    ///    ```
    /// </example>
    public class FinancialYearAPI : BaseAPI
    {
        static Guid RecalcSumGuid = new Guid("382fa8a4-bd92-4b33-b890-055ced98b895");
        static Guid EraseYearGuid = new Guid("125ae310-fda2-430a-a84e-4668f3525c88");
        static Guid CheckYearGuid = new Guid("bd4ba727-d6a7-4ce6-bd82-a72949d0a74c");
        static Guid GeneratePrimoGuid = new Guid("1b0fd5d9-ec1e-4f24-ba8a-7e12274a5b15");
        #region Constructor
        ///<summary> Constructor taking Session and a company entity as arguments.</summary>
        ///<param name="session">Active session to Torlatec Server</param>
        ///<param name="CompanyEntity">The company on Torlatec server which is active in current session</param>
        public FinancialYearAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        /// <summary>Constructor taking BaseAPI as parameter</summary>
        /// <param name="api">API object, which has been initialized for an active session and active company.</param>
        public FinancialYearAPI(BaseAPI api) : base(api) { }
        #endregion

        /// <summary> Update table ledgerAnalysis with total per account, departement, project and currency
        ///Read about <a href='Adding_new_Financial_Year_from_excel.htm#FinancialYear'>How to Add a new Financial Year from excel</a>.</summary>
        /// <param name="FinancialYear">The Financial year for which table should be updated</param>
        public Task<ErrorCodes> RecalcSumtables(CompanyFinanceYear FinancialYear)
        {
            return CallMethod(FinancialYear, RecalcSumGuid);
        }

        /// <summary> Check/validate documents and summary table to make sure all documents has been correctly posted and summarized.
        ///Generate a log of error. Button at Company setup and Financial Year
        ///You can read the report by opening the object called SumtableMsg with API CrudAPI.Read
        ///Read about <a href='Adding_new_Financial_Year_from_excel.htm#FinancialYear'>How to Add a new Financial Year from excel</a>.</summary>
        /// <param name="FinancialYear">The Financial year for which table should be checked</param>
        public Task<ErrorCodes> CheckSumtables(CompanyFinanceYear FinancialYear)
        {
            return CallMethod(FinancialYear, CheckYearGuid);
        }

        /// <summary>Erase all transaction based on Financial year. <b>Use with caution!</b>
        ///Read about <a href='Adding_new_Financial_Year_from_excel.htm#FinancialYear'>How to Add a new Financial Year from excel</a>.</summary>
        /// <param name="FinancialYear">The Financial year for which table should be updated</param>
        public Task<ErrorCodes> EraseAllTransactions(CompanyFinanceYear FinancialYear)
        {
            return CallMethod(FinancialYear, EraseYearGuid);
        }

        /// <summary>
        /// A null year is allowed here and sent as DateTime.MinValue; the public methods only pass
        /// it through.
        /// </summary>
        private Task<ErrorCodes> CallMethod(CompanyFinanceYear FinancialYear, Guid Method)
        {
            if (FinancialYear != null)
                CheckCompany(FinancialYear);
            var reuse = InitCall(Method);
            // The year is identified only by its end date, so two years with the same _ToDate
            // cannot be told apart.
            Streaming.writeSmallDate(FinancialYear != null ? FinancialYear._ToDate : DateTime.MinValue, reuse);
            return CallErrorCode(reuse);
        }

        /// <summary> Remove all primo transactions for a year. Call <see cref="GeneratePrimoTransactions(CompanyFinanceYear, string, string, int, string)">GeneratePrimoTransactions</see> again to update primo transactions
        ///Read about <a href='Adding_new_Financial_Year_from_excel.htm#FinancialYear'>How to Add a new Financial Year from excel</a>.</summary>
        /// <param name="FinancialYear">The Financial year for which should be removed</param>
        public Task<ErrorCodes> RemovePrimoTransactions(CompanyFinanceYear FinancialYear)
        {
            // Removal reuses the generate call with all texts null, voucher 0 and the remove flag
            // set.
            return GeneratePrimoTransactions(FinancialYear, null, null, 0, null, true);
        }

        /// <summary> Generate primo balance for a financial year. If primo transaction already exist they will be removed first
        ///Read about <a href='Adding_new_Financial_Year_from_excel.htm#FinancialYear'>How to Add a new Financial Year from excel</a>.</summary>
        /// <param name="FinancialYear">The Financial year for which should be transactions generated</param>
        /// <param name="TextBalance">Text of primo transaction which does not have a voucher/document attached to it</param>
        /// <param name="TextPL">Text of primo transaction which has a voucher/document attached to it</param>
        /// <param name="Voucher">Voucher for voucher/document/verification transactions, specify 0 to indicate next</param>
        /// <param name="Numberserie">Numberseries to add transactions to</param>
        public Task<ErrorCodes> GeneratePrimoTransactions(CompanyFinanceYear FinancialYear, string TextBalance, string TextPL, int Voucher, string Numberserie)
        {
            return GeneratePrimoTransactions(FinancialYear, TextBalance, TextPL, Voucher, Numberserie, false);
        }

        /// <summary>
        /// Unlike CallMethod, FinancialYear must not be null here; it is dereferenced for _ToDate.
        /// </summary>
        private Task<ErrorCodes> GeneratePrimoTransactions(CompanyFinanceYear FinancialYear, string TextBalance, string TextPL, int Voucher, string Numberserie, bool RemovePrimo)
        {
            CheckCompany(FinancialYear);
            var reuse = InitCall(GeneratePrimoGuid);
            // The server reads fields in this order: date, balance text, P&L text, number series,
            // voucher, remove flag.
            Streaming.writeSmallDate(FinancialYear._ToDate, reuse);
            Streaming.writeString(TextBalance, reuse);
            Streaming.writeString(TextPL, reuse);
            Streaming.writeString(Numberserie, reuse);
            // Voucher 0 means the next free voucher; it is widened to long for the variable-length
            // number encoding.
            StreamingManager.writeNum((long)Voucher, reuse);
            reuse.write(RemovePrimo);
            return CallErrorCode(reuse);
        }

    }
}

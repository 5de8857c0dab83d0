/*
 * Builds binary requests for general-ledger report calls (account totals, budget totals,
 * transaction lists, bank lines and VAT-code sums), sends them with Call and unpacks the
 * compressed replies into FinancialBalance or GLTrans arrays. Each public overload starts a buffer
 * with InitCall and writes its parameters in a fixed order. Most then hand the buffer to a shared
 * private tail (Generate, GenerateBud or CallTrans), which appends the account list and trailing
 * options and wires the reply into a task. The ClosingSheet set through SetClosingSheet is state
 * shared across calls: Generate and both GetTransactions overloads write its RowId into every
 * request built after it is set. Format is separate local post-processing over the returned
 * balances: it groups rows per account, computes Sum, Header and CalculationExpression totals and
 * folds dimensions down to each account's used set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Script;

namespace Torlatec.API.GeneralLedger
{
    public class ReportAPI : BaseAPI
    {
        /// <summary>
        /// When non-null, its RowId goes into requests built by Generate and both GetTransactions
        /// overloads; the budget, bank and VAT calls never write it.
        /// </summary>
        GLClosingSheet ClosingSheet;

        public ReportAPI(BaseAPI api) : base(api) { }
        public ReportAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }

        /// <summary>
        /// Primo codes: GenerateTotal puts NoPrimo or SimplePrimo into the low bits of its flags
        /// byte, while GetTransactions shifts the code left by one before writing it, so NoPrimo
        /// travels there as 4.
        /// </summary>
        public const int SimplePrimo = 0;
        public const int PrimoPrDimension = 1;
        public const int NoPrimo = 2;
        /// <summary>
        /// Passing null clears the sheet, so later requests write a single zero byte where the
        /// RowId would go; CheckCompany runs only for a non-null sheet.
        /// </summary>
        public void SetClosingSheet(GLClosingSheet ClosingSheet)
        {
            this.ClosingSheet = ClosingSheet;
            if (ClosingSheet != null)
                CheckCompany(ClosingSheet);
        }

        /// <summary>
        /// One dimension filter for the list-based overloads: InValues, when set, restricts the
        /// dimension to those values, and DimDetails sets bit DimensionNumber-1 in the mask that
        /// streamDimParms writes.
        /// </summary>
        public class DimensionParameter
        {
            public readonly int DimensionNumber;
            public IEnumerable<int> InValues;
            public bool DimDetails;
            public DimensionParameter(int DimensionNumber)
            {
                this.DimensionNumber = DimensionNumber;
            }
        }

        /// <summary>
        /// Request id for the positional trial-balance path in the private Generate that takes five
        /// nullable dimensions.
        /// </summary>
        static Guid TrailBalanceGuid = new Guid("3fe1a0ca-9896-4ebe-916e-cddca2ff8cf3");
        /// <summary>
        /// Wire layout per entry: the dimension number as a byte, then either a short count
        /// followed by each value as a short, or a single zero byte when InValues is null. A zero
        /// byte ends the list, then comes the details mask. Example: one entry {2, InValues [10,
        /// 11], DimDetails true} writes 2, 2, 10, 11, then 0, then mask 2. A null DimParms writes
        /// only the terminator and mask 0. Casting to short and byte truncates values outside those
        /// ranges.
        /// </summary>
        static void streamDimParms(CustomWriter w, List<DimensionParameter> DimParms)
        {
            int dim = 0;
            if (DimParms != null)
            {
                foreach (var dk in DimParms)
                {
                    w.write((byte)dk.DimensionNumber);
                    if (dk.DimDetails)
                        dim |= 1 << dk.DimensionNumber - 1;

                    var vals = dk.InValues;
                    if (vals != null)
                    {
                        // Count() walks the sequence once and the loop below walks it again, so a
                        // lazily built InValues must yield the same items both times or the count
                        // will not match the values written.
                        StreamingManager.writeShortId((short)vals.Count(), w);
                        foreach (var x in vals)
                            StreamingManager.writeShortId((short)x, w);
                    }
                    else
                        w.writeByte0();
                }
            }
            // Terminator after the entries; it is needed even when DimParms is null so the reader
            // finds the end of the list.
            w.writeByte0();
            w.writeNum(dim);
        }

        /// <summary>
        /// Generate totals on provided accounts. The purpose of this function is to generate totals that includes total qty.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Accounts">A List of Account numbers</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="DimParms">List of Dimensions</param>
        /// <param name="ForCompanyId">Generate balance from another company, please provide company key</param>
        /// <param name="OnlyJournal">Option to include only selected journals</param>
        public Task<FinancialBalance[]> GenerateTotalQty(List<int> Accounts, DateTime FromDate, DateTime ToDate, string Journal, List<DimensionParameter> DimParms, int ForCompanyId, bool OnlyJournal)
        {
            // Writes dates and dimension filters here; Generate then appends accounts, journal,
            // flags, closing sheet and company in that order.
            var w = InitCall(new Guid("394308b2-65b3-41e8-930d-41ec9a26be14"));
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            streamDimParms(w, DimParms);
            // No primo bits are set, so this call always uses SimplePrimo (0); bit 4 asks for the
            // selected journal only.
            int flags = 0;
            if (OnlyJournal)
                flags |= 4;

            return Generate(w, Accounts, Journal, flags, ForCompanyId);
        }

        /// <summary>
        /// Generate totals on provided accounts.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Accounts">A List of Account numbers</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="DimParms">List of Dimensions</param>
        /// <param name="ForCompanyId">Generate balance from another company, please provide company key</param>
        /// <param name="ExcludePrimo"> OK to exclude Primo</param>
        /// <param name="OnlyJournal">Option to include only selected journals</param>
        public Task<FinancialBalance[]> GenerateTotal(List<int> Accounts, DateTime FromDate, DateTime ToDate, string Journal, List<DimensionParameter> DimParms, int ForCompanyId, bool ExcludePrimo, bool OnlyJournal)
        {
            var w = InitCall(new Guid("0a37cf8d-4d44-4b2a-af7d-3a45309f34d0"));
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            streamDimParms(w, DimParms);
            // Example: ExcludePrimo and OnlyJournal together give 2 | 4 = 6 in the flags byte.
            int flags = (ExcludePrimo ? NoPrimo : SimplePrimo);
            if (OnlyJournal)
                flags |= 4;

            return Generate(w, Accounts, Journal, flags, ForCompanyId);
        }

        /// <summary>
        /// Generate totals on provided accounts.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Accounts">A List of Account numbers</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="DimParms">List of Dimensions</param>
        /// <param name="ForCompanyId">Generate balance from another company, please provide company key</param>
        /// <param name="ExcludePrimo"> OK to exclude Primo</param>
        public Task<FinancialBalance[]> GenerateTotal(List<int> Accounts, DateTime FromDate, DateTime ToDate, string Journal, List<DimensionParameter> DimParms, int ForCompanyId = 0, bool ExcludePrimo = false) => GenerateTotal(Accounts, FromDate, ToDate, Journal, DimParms, ForCompanyId, ExcludePrimo, false);

        /// <summary>
        /// Generate totals on provided accounts.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Accounts">A List of Account numbers</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        public Task<FinancialBalance[]> GenerateTotal(List<int> Accounts, DateTime FromDate, DateTime ToDate, int? Dim1 = null, bool Dim1Details = false, int? Dim2 = null, bool Dim2Details = false,
            int? Dim3 = null, bool Dim3Details = false, int? Dim4 = null, bool Dim4Details = false, int? Dim5 = null, bool Dim5Details = false)
        {
            // Bits 0 to 4 stand for Dim1 to Dim5, the same layout streamDimParms builds;
            // Dim1Details and Dim3Details together give 1 | 4 = 5.
            int dim = 0;
            if (Dim1Details)
                dim |= 1;
            if (Dim2Details)
                dim |= 2;
            if (Dim3Details)
                dim |= 4;
            if (Dim4Details)
                dim |= 8;
            if (Dim5Details)
                dim |= 16;

            // This overload passes no journal and AllJournals false, so the flags byte ends up 0.
            return Generate(Accounts, FromDate, ToDate, Dim1, Dim2, Dim3, Dim4, Dim5, dim, null, false);
        }

        /// <summary>
        /// Generate totals on provided account.
        /// </summary>
        /// <returns>Totals on the specified account</returns>
        /// <param name="Account">An Account</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        public Task<FinancialBalance[]> GenerateTotal(int Account, DateTime FromDate, DateTime ToDate, int? Dim1 = null, bool Dim1Details = false, int? Dim2 = null, bool Dim2Details = false,
            int? Dim3 = null, bool Dim3Details = false, int? Dim4 = null, bool Dim4Details = false, int? Dim5 = null, bool Dim5Details = false)
        {
            int dim = 0;
            if (Dim1Details)
                dim |= 1;
            if (Dim2Details)
                dim |= 2;
            if (Dim3Details)
                dim |= 4;
            if (Dim4Details)
                dim |= 8;
            if (Dim5Details)
                dim |= 16;
            // Wraps the single account so the shared tail writes a count of 1 followed by the
            // account.
            var Accounts = new List<int>(1) { Account };
            return Generate(Accounts, FromDate, ToDate, Dim1, Dim2, Dim3, Dim4, Dim5, dim, null, false);
        }

        /// <summary>
        /// Generate totals on all accounts.
        /// </summary>
        /// <returns>Totals on all the accounts</returns>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        public Task<FinancialBalance[]> GenerateTotals(DateTime FromDate, DateTime ToDate, int? Dim1 = null, bool Dim1Details = false, int? Dim2 = null, bool Dim2Details = false, int? Dim3 = null, bool Dim3Details = false,
            int? Dim4 = null, bool Dim4Details = false, int? Dim5 = null, bool Dim5Details = false,
            string Journal = null, bool AllJournals = false)
        {
            int dim = 0;
            if (Dim1Details)
                dim |= 1;
            if (Dim2Details)
                dim |= 2;
            if (Dim3Details)
                dim |= 4;
            if (Dim4Details)
                dim |= 8;
            if (Dim5Details)
                dim |= 16;

            // The cast makes the null typed as List<int>; Generate writes a null account list as a
            // single zero byte instead of a count.
            return Generate((List<int>)null, FromDate, ToDate, Dim1, Dim2, Dim3, Dim4, Dim5, dim, Journal, AllJournals);
        }
        /// <summary>
        /// Writes each dimension value, or -1 when it is null, then the details mask. AllJournals
        /// becomes flag bit 1, which makes the shared tail drop the journal; the company id is
        /// always 0 on this path.
        /// </summary>
        private Task<FinancialBalance[]> Generate(List<int> Accounts, DateTime FromDate, DateTime ToDate, int? Dim1, int? Dim2, int? Dim3, int? Dim4, int? Dim5,
            int DimDetails,
            string Journal, bool AllJournals)
        {
            var w = InitCall(TrailBalanceGuid);
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            w.writeNum(Dim1 ?? -1);
            w.writeNum(Dim2 ?? -1);
            w.writeNum(Dim3 ?? -1);
            w.writeNum(Dim4 ?? -1);
            w.writeNum(Dim5 ?? -1);
            w.writeNum(DimDetails);
            return Generate(w, Accounts, Journal, AllJournals ? 1 : 0, 0);
        }
        /// <summary>
        /// Shared tail for the totals calls. It appends the account count and numbers (or one zero
        /// byte for null), the journal, the flags as a byte, the closing-sheet RowId (or a zero
        /// byte) and the company id. A failed call does not fault the returned task: it records
        /// GeneralFailure in _LastError and completes with null, so callers must check for null.
        /// </summary>
        private Task<FinancialBalance[]> Generate(StreamingManagerReuse w, List<int> Accounts, string Journal, int flags, int ForCompanyId)
        {
            // Flag bit 1 means all journals, so any journal name passed alongside it is discarded
            // before writing.
            if ((flags & 1) != 0)
                Journal = null;

            if (Accounts != null)
            {
                w.writeNum(Accounts.Count);
                foreach (var x in Accounts)
                    w.writeNum(x);
            }
            else
                w.writeByte0();

            w.write(Journal);
            // Only the low 8 bits of flags survive the cast; the values used here (1, 2, 4 and
            // their sums) fit.
            w.write((byte)flags);
            if (ClosingSheet != null)
                w.writeNum(ClosingSheet.RowId);
            else
                w.writeByte0();
            w.writeNum(ForCompanyId);

            // Created without RunContinuationsAsynchronously, so code awaiting the result may run
            // inline on the thread that completes it.
            var tcs = new TaskCompletionSource<FinancialBalance[]>();
            var task = Call(w);
            task.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.GeneralFailure;
                    tcs.TrySetResult(null);
                    return;
                }
                var arr = UnpackRes(e.Result);
                tcs.TrySetResult(arr);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Generate totals on provided accounts. Only for budget quantity
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Budget"> Budget is name of budget</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="DimParms">List of Dimensions</param>
        public Task<FinancialBalance[]> GenerateBudgetSumQty(string Budget, DateTime FromDate, DateTime ToDate, List<DimensionParameter> DimParms) => GenerateBudgetTotals(Budget, FromDate, ToDate, DimParms, true);

        /// <summary>
        /// Generate totals on provided accounts.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Budget"> Budget is name of budget</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="DimParms">List of Dimensions</param>
        public Task<FinancialBalance[]> GenerateBudgetTotals(string Budget, DateTime FromDate, DateTime ToDate, List<DimensionParameter> DimParms) => GenerateBudgetTotals(Budget, FromDate, ToDate, DimParms, false);

        /// <summary>
        /// Generate totals on provided accounts.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Budget"> Budget is name of budget</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="DimParms">List of Dimensions</param>
        public Task<FinancialBalance[]> GenerateBudgetTotals(string Budget, DateTime FromDate, DateTime ToDate, List<DimensionParameter> DimParms, bool IsQuantity)
        {
            // Budget name is written after the dates and before the dimension list; GenerateBud
            // then appends a null account list and IsQuantity.
            var w = InitCall(new Guid("3b37cf8d-3d33-4b2a-af1d-2a45299f32c1"));
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            Streaming.writeString(Budget, w);
            streamDimParms(w, DimParms);
            return GenerateBud(w, null, IsQuantity);
        }

        /// <summary>
        /// Generate totals on provided accounts.
        /// </summary>
        /// <returns>Totals on the specified accounts</returns>
        /// <param name="Accounts">A List of Account numbers</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        public Task<FinancialBalance[]> GenerateBudgetTotal(string Budget, List<int> Accounts, DateTime FromDate, DateTime ToDate, int? Dim1 = null, bool Dim1Details = false, int? Dim2 = null, bool Dim2Details = false,
            int? Dim3 = null, bool Dim3Details = false, int? Dim4 = null, bool Dim4Details = false, int? Dim5 = null, bool Dim5Details = false)
        {
            // Same bit layout as the totals overloads: bit 0 for Dim1 up to bit 4 for Dim5.
            int dim = 0;
            if (Dim1Details)
                dim |= 1;
            if (Dim2Details)
                dim |= 2;
            if (Dim3Details)
                dim |= 4;
            if (Dim4Details)
                dim |= 8;
            if (Dim5Details)
                dim |= 16;

            return GenerateBud(Budget, Accounts, FromDate, ToDate, Dim1, Dim2, Dim3, Dim4, Dim5, dim);
        }

        /// <summary>
        /// Generate totals on provided account.
        /// </summary>
        /// <returns>Totals on the specified account</returns>
        /// <param name="Account">An Account</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        public Task<FinancialBalance[]> GenerateBudgetTotal(string Budget, int Account, DateTime FromDate, DateTime ToDate, int? Dim1 = null, bool Dim1Details = false, int? Dim2 = null, bool Dim2Details = false,
            int? Dim3 = null, bool Dim3Details = false, int? Dim4 = null, bool Dim4Details = false, int? Dim5 = null, bool Dim5Details = false)
        {
            int dim = 0;
            if (Dim1Details)
                dim |= 1;
            if (Dim2Details)
                dim |= 2;
            if (Dim3Details)
                dim |= 4;
            if (Dim4Details)
                dim |= 8;
            if (Dim5Details)
                dim |= 16;
            // Single account is wrapped so GenerateBud writes a count of 1 followed by the
            // account.
            var Accounts = new List<int>(1) { Account };
            return GenerateBud(Budget, Accounts, FromDate, ToDate, Dim1, Dim2, Dim3, Dim4, Dim5, dim);
        }

        /// <summary>
        /// Generate totals on all accounts.
        /// </summary>
        /// <returns>Totals on all accounts</returns>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        public Task<FinancialBalance[]> GenerateBudgetTotals(string Budget, DateTime FromDate, DateTime ToDate, int? Dim1 = null, bool Dim1Details = false, int? Dim2 = null, bool Dim2Details = false, int? Dim3 = null, bool Dim3Details = false,
            int? Dim4 = null, bool Dim4Details = false, int? Dim5 = null, bool Dim5Details = false,
            string Journal = null, bool AllJournals = false)
        {
            int dim = 0;
            if (Dim1Details)
                dim |= 1;
            if (Dim2Details)
                dim |= 2;
            if (Dim3Details)
                dim |= 4;
            if (Dim4Details)
                dim |= 8;
            if (Dim5Details)
                dim |= 16;

            // Only Budget, dates and dimensions reach the request; the account list is sent as
            // null, which is written as one zero byte.
            return GenerateBud(Budget, null, FromDate, ToDate, Dim1, Dim2, Dim3, Dim4, Dim5, dim);
        }
        /// <summary>
        /// Positional budget path: writes the budget name, each dimension or -1 when null, and the
        /// details mask, and always sends IsQty false.
        /// </summary>
        private Task<FinancialBalance[]> GenerateBud(string Budget, List<int> Accounts, DateTime FromDate, DateTime ToDate, int? Dim1, int? Dim2, int? Dim3, int? Dim4, int? Dim5,
            int DimDetails)
        {
            var w = InitCall(new Guid("79faf71a-2d8c-48bf-a3f5-0b8f2df61662"));
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            w.write(Budget);
            w.writeNum(Dim1 ?? -1);
            w.writeNum(Dim2 ?? -1);
            w.writeNum(Dim3 ?? -1);
            w.writeNum(Dim4 ?? -1);
            w.writeNum(Dim5 ?? -1);
            w.writeNum(DimDetails);
            return GenerateBud(w, Accounts, false);
        }

        /// <summary>
        /// Budget tail: account count and numbers (or a zero byte for null), then the quantity
        /// flag. Unlike Generate it sends no journal, flags, closing sheet or company, and a failed
        /// call faults the returned task instead of completing it with null.
        /// </summary>
        private Task<FinancialBalance[]> GenerateBud(StreamingManagerReuse w, List<int> Accounts, bool IsQty)
        {
            if (Accounts != null)
            {
                w.writeNum(Accounts.Count);
                foreach (var x in Accounts)
                    w.writeNum(x);
            }
            else
                w.writeByte0();

            w.write(IsQty);

            var tcs = new TaskCompletionSource<FinancialBalance[]>();
            var task = Call(w);
            task.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.GeneralFailure;
                    // e.Exception is the AggregateException from the faulted call; it is passed on
                    // as is, so awaiting callers receive that AggregateException.
                    tcs.TrySetException(e.Exception);
                    return;
                }
                var arr = UnpackRes(e.Result);
                tcs.TrySetResult(arr);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Orders accounts by account number text, using current-culture, case-insensitive
        /// comparison; Format uses it after merging extra accounts into the cache list.
        /// </summary>
        class sortAc : IComparer<GLAccount>
        {
          public  int Compare(GLAccount x, GLAccount y)
            {
                return string.Compare(x._Account, y._Account, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Adds debit and credit into the entry keyed by (SumId, Dimensions), using the dictionary
        /// key's own equality. The key object is a reusable probe: when a match exists its totals
        /// grow and the probe is returned for reuse; otherwise the probe itself becomes the stored
        /// key and value and null is returned, so the next call allocates a fresh one. Example:
        /// first call with null stores K and returns null; a second call with the same dimensions
        /// makes K2, adds into K and returns K2, which the third call reuses.
        /// </summary>
        static SumField UpdateSum(Dictionary<SumField, SumField> sumMethod, int SaveIndex, int[] Dimensions, long Debit, long Credit, SumField key)
        {
            if (key == null)
                key = new SumField();
            key.SumId = SaveIndex;
            key.Dimensions = Dimensions;
            SumField sum;
            if (sumMethod.TryGetValue(key, out sum))
            {
                sum._Debit += Debit;
                sum._Credit += Credit;
                return key;
            }

            key._Debit = Debit;
            key._Credit = Credit;
            sumMethod.Add(key, key);
            return null;
        }

        /// <summary>
        /// Will format and calculate totals. Numbers must be ordered by AccountRowId, and cache must contain same data 
        /// </summary>
        public BalanceHeader[] Format(FinancialBalance[] Numbers, SQLCache accounts)
        {
            // The cache's records form the base account list; later passes keep header_accounts
            // aligned with this array by index.
            var accarr = accounts.GetKeyStrRecords as GLAccount[];
            int len = accarr.Length;

            var trs = Numbers;
            var trslen = trs.Length;

            List<GLAccount> accountsList = null;
            // find all accounts where total exists
            var headerCache = new Dictionary<int, BalanceHeader>();
            // Groups the returned rows by AccountRowId: each header's SumOfDimensions collects
            // every row for that account. Only the first row seen for an AccountRowId can create a
            // named dummy account.
            for (int i = 0; i < trslen; i++)
            {
                var tr = trs[i];
                BalanceHeader header;
                if (!headerCache.TryGetValue(tr.AccountRowId, out header))
                {
                    header = new BalanceHeader { SumOfDimensions = new List<FinancialBalance>() };
                    if (tr._AccountNumber != null)
                    {
                        // hey, we got some sums defined here, lets add this to our account list
                        header.Account = new GLAccount() { _Account = tr._AccountNumber, _Name = tr._Name, _AccountType = 3 }; // dummy account, created to hold name
                        if (accountsList == null)
                            accountsList = new List<GLAccount>();
                        accountsList.Add(header.Account);
                    }
                    headerCache.Add(tr.AccountRowId, header);
                }
                header.SumOfDimensions.Add(tr);
            }
            // if got some extra accounts add those
            if (accountsList != null)
            {
                // The merged array holds the cache accounts followed by the dummy accounts, and
                // len grows to cover both.
                var sumAc = new GLAccount[accountsList.Count + len];
                Array.Copy(accarr, sumAc, len);
                foreach (var x in accountsList)
                    sumAc[len++] = x;
                accountsList = null;
                Array.Sort(sumAc, new sortAc()); // we need to sort in order to be able to sum up again on extra columns sum
                accarr = sumAc;
            }

            // Parallel to accarr: header_accounts[i] always belongs to accarr[i], which the sum
            // and expression passes rely on.
            var header_accounts = new BalanceHeader[len];

            // Totals keyed by save index and dimensions; the script context reads them when
            // evaluating calculation expressions.
            var sumMethod = new Dictionary<SumField, SumField>();
            SumField re = null;
            // calculate sum accounts
            for (int i = 0; i < len; i++)
            {
                // Accounts without returned rows get an empty header. Accounts with rows and a
                // non-zero SaveTotalInIndex copy each dimension row into sumMethod under that
                // index.
                var acc = accarr[i];
                if (!headerCache.TryGetValue(acc.RowId, out var Bheader))
                    Bheader = new BalanceHeader();
                else
                {
                    int SaveIndex = acc.SaveTotalInIndex;
                    // if this account need to be summarized for later use, lets do it
                    if (SaveIndex != 0)
                    {
                        foreach (var tr in Bheader.SumOfDimensions)
                            re = UpdateSum(sumMethod, SaveIndex, tr.Dimensions, tr._Debit, tr._Credit, re);
                    }
                }
                // Every header ends up pointing at the account from the merged, sorted array.
                Bheader.Account = acc;
                header_accounts[i] = Bheader;
            }

            headerCache = null;

            // Sum pass: for each Sum or Header account with SumInfo, AccountSum.Generate builds
            // the inclusion rule; a null result skips the account. Its total is its own rows'
            // debit minus credit plus the _CurBalance of every included account. Example: own rows
            // debit 500 and credit 200 give 300, and one included account with balance 1000 brings
            // it to 1300.
            for (int i = 0; i < len; i++)
            {
                var acc = accarr[i];
                var sumInfo = acc.SumInfo;
                if (sumInfo != null)
                {
                    // The sum pass handles Sum and Header accounts. A type
                    // byte above 2 is what counts an account as included in a sum below.
                    if (acc.AccountTypeEnum == GLAccountTypes.Sum || acc.AccountTypeEnum == GLAccountTypes.Header)
                    {
                        var result = AccountSum.Generate(acc);
                        if (result != null)
                        {
                            var total = (long)0;
                            var Bheader = header_accounts[i];
                            var sumOfDimensions = Bheader.SumOfDimensions;
                            if (sumOfDimensions != null)
                            {
                                var SumAccounts = Bheader.SumOfAccounts;
                                if (SumAccounts == null)
                                    SumAccounts = Bheader.SumOfAccounts = new Dictionary<SumField, SumField>();
                                foreach (var rec in sumOfDimensions)
                                {
                                    total += rec._Debit - rec._Credit;
                                    // SumId 0 here keeps the per-account dictionary keyed only by
                                    // dimensions.
                                    re = UpdateSum(SumAccounts, 0, rec.Dimensions, rec._Debit, rec._Credit, re);
                                }
                            }

                            // Every account is scanned for each sum account, so this pass grows
                            // with the square of the account count.
                            for (int a = 0; a < len; a++)
                            {
                                var acc2 = accarr[a];
                                if ((byte)acc2.AccountTypeEnum > 2 && AccountSum.IsIncluded(result, acc2._Account))
                                {
                                    var Bheader2 = header_accounts[a];
                                    var sum2 = Bheader2.SumOfDimensions;
                                    if (sum2 != null)
                                    {
                                        var SumAccounts = Bheader.SumOfAccounts;
                                        if (SumAccounts == null)
                                            SumAccounts = Bheader.SumOfAccounts = new Dictionary<SumField, SumField>();
                                        foreach (var rec in sum2)
                                            re = UpdateSum(SumAccounts, 0, rec.Dimensions, rec._Debit, rec._Credit, re);
                                    }
                                    // Included accounts add their stored balance, not their rows,
                                    // to the total; their rows only feed the per-dimension sums
                                    // above.
                                    total += acc2._CurBalance;
                                }
                            }
                            // Writes into the GLAccount object itself, which for cache accounts is
                            // the cached record. A later sum account that includes this one (when
                            // its type byte passes the test above) reads this new total.
                            acc._CurBalance = total;
                            // if this account need to be summarized for later use, lets do it
                            var SaveIndex = acc.SaveTotalInIndex;
                            // Sum account totals are also saved per dimension under their save
                            // index so that expressions can use them.
                            if (SaveIndex != 0 && Bheader.SumOfAccounts != null)
                            {
                                foreach (var rec in Bheader.SumOfAccounts)
                                    re = UpdateSum(sumMethod, SaveIndex, rec.Key.Dimensions, rec.Value._Debit, rec.Value._Credit, re);
                            }
                        }
                    }
                }
            }
            // The parser resolves sums and account references through this context, which sees the
            // saved totals, the cache and the headers.
            var scontext = new BalanceSumContext(sumMethod, accounts, header_accounts);
            var parser = new parser(scontext);

            for (int i = 0; i < len; i++)
            {
                var acc = accarr[i];
                // Each CalculationExpression account gets a fresh per-dimension dictionary. If
                // SumInfo does not parse, the dictionary stays empty.
                if (acc.AccountTypeEnum == GLAccountTypes.CalculationExpression)
                {
                    var Bheader = header_accounts[i];
                    Bheader.SumOfAccounts = new Dictionary<SumField, SumField>();
                    var p = parser.parse(acc.SumInfo, Torlatec.Script.ValueType.Int);
                    if (p != null)
                    {
                        // process for every column
                        bool continueprocess;
                        // The expression is evaluated once per distinct dimension combination
                        // present in sumMethod. processedDims removes duplicates that differ only
                        // by save index, and ProcessedBy = i + 1 marks entries already visited by
                        // this account; the + 1 keeps a default 0 from matching account 0.
                        List<int[]> processedDims = new List<int[]>();
                        do
                        {
                            continueprocess = false;
                            foreach (var rec in sumMethod)
                            {
                                var sf = rec.Value;
                                var compareClass = sf.ProcessedBy;
                                if (compareClass != i + 1)
                                {
                                    sf.ProcessedBy = i + 1;
                                    int[] Dimensions = rec.Key.Dimensions;
                                    bool doIt = processedDims.Where((dims) => BalanceHeader.DimensionsEqual(dims, Dimensions)).Any();
                                    if (!doIt)
                                    {
                                        // The dimension functions cannot take null, so rows
                                        // without dimensions are evaluated as five zeros.
                                        if (Dimensions == null)
                                            Dimensions = new int[] { 0, 0, 0, 0, 0 }; // this is because we can't parse null;
                                        processedDims.Add(Dimensions);
                                        scontext.SumFunction.SetDimension(Dimensions);
                                        scontext.AccountFunction.SetDimension(Dimensions);
                                        // With _Percentage the value is scaled by 100 before being
                                        // split into debit and credit.
                                        long val = NumberConvert.ToLong(p.Value());
                                        if (acc._Percentage)
                                            val *= 100;
                                        long Debit, Credit;
                                        // Positive values become debit; zero and negative values
                                        // become credit of the negated value. Example: -250 gives
                                        // Debit 0 and Credit 250, and 0 gives both 0.
                                        if (val > 0)
                                        {
                                            Debit = val;
                                            Credit = 0;
                                        }
                                        else
                                        {
                                            Debit = 0;
                                            Credit = -val;
                                        }
                                        re = UpdateSum(Bheader.SumOfAccounts, 0, Dimensions, Debit, Credit, re);
                                        // if this account need to be summarized for later use..
                                        if (acc.SaveTotalInIndex != 0)
                                        {
                                            // Saving the result can add a new entry to sumMethod,
                                            // the dictionary being enumerated.
                                            re = UpdateSum(sumMethod, acc.SaveTotalInIndex, Dimensions, Debit, Credit, re);
                                            // A null return means a new entry was stored, which
                                            // would break the running foreach. The loop therefore
                                            // stops and restarts, and ProcessedBy plus
                                            // processedDims keep finished combinations from being
                                            // evaluated again. Adding into an existing entry only
                                            // changes its fields, so the enumeration can continue.
                                            if (re == null)
                                            {
                                                continueprocess = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        } while (continueprocess);
                    }
                }
            }

            // copy new total for sum or calculated expression
            for (int i = 0; i < len; i++)
            {
                var acc = accarr[i];
                // Collapses Sum and CalculationExpression accounts from full dimension keys to the
                // dimensions set in _DimUsed, merging keys that DimensionsEqual treats as equal
                // under that mask. Header accounts keep their SumOfAccounts.
                if (acc.AccountTypeEnum == GLAccountTypes.CalculationExpression || acc.AccountTypeEnum == GLAccountTypes.Sum)
                {
                    var Bheader = header_accounts[i];
                    if (Bheader.SumOfAccounts != null)
                    {
                        var DimUsed = acc._DimUsed;
                        var SumOfDimensions = new List<FinancialBalance>(Bheader.SumOfAccounts.Count);
                        foreach (var rec in Bheader.SumOfAccounts)
                        {
                            var Dimensions = rec.Key.Dimensions;

                            FinancialBalance writeBalLine = null;

                            // Linear search over the rows built so far for one with matching used
                            // dimensions.
                            foreach (var row in SumOfDimensions)
                            {
                                if (BalanceHeader.DimensionsEqual(row.Dimensions, Dimensions, DimUsed))
                                {
                                    writeBalLine = row;
                                    break;
                                }
                            }
                            if (writeBalLine == null)
                            {
                                writeBalLine = new FinancialBalance();
                                // A new row keeps only the used, non-zero dimensions, checking
                                // positions 4 down to 0. Example: key [5, 7, 0, 0, 0] with
                                // _DimUsed 1 gives Dimensions [5, 0, 0, 0, 0]; with _DimUsed 0, or
                                // all used dimensions zero, Dimensions stays null.
                                if (Dimensions != null)
                                {
                                    int[] accdims = null;
                                    int pos = 5;
                                    while ((pos = pos - 1) >= 0)
                                    {
                                        if ((DimUsed & (1 << pos)) != 0)
                                        {
                                            var d = Dimensions[pos];
                                            if (d != 0)
                                            {
                                                if (accdims == null)
                                                {
                                                    accdims = new int[5];
                                                    writeBalLine.Dimensions = accdims;
                                                }
                                                accdims[pos] = d;
                                            }
                                        }
                                    }
                                }
                                SumOfDimensions.Add(writeBalLine);
                            }
                            var BalLine = rec.Value;
                            writeBalLine._Debit += BalLine._Debit;
                            writeBalLine._Credit += BalLine._Credit;
                        }
                        // After this only SumOfDimensions carries the totals for these accounts.
                        Bheader.SumOfDimensions = SumOfDimensions;
                        Bheader.SumOfAccounts = null;
                    }
                }
            }
            return header_accounts;
        }

        public Task<GLTrans[]> GetTransactions(GLTrans ObjectType, string Journal, string AccountFrom, string AccountTo, DateTime FromDate, DateTime ToDate,
            List<DimensionParameter> DimParms, bool PrimoPrDimension)
        {
            // true maps to PrimoPrDimension (1) and false to SimplePrimo (0).
            return GetTransactions(ObjectType, Journal, AccountFrom, AccountTo, FromDate, ToDate, DimParms, PrimoPrDimension ? 1 : 0);
        }


        /// <summary>
        /// Generate Transactions
        /// </summary>
        /// <returns>All Transactions</returns>
        public Task<GLTrans[]> GetTransactions(GLTrans ObjectType, string Journal, string AccountFrom, string AccountTo, DateTime FromDate, DateTime ToDate,
            List<DimensionParameter> DimParms, int PrimoCode = SimplePrimo)
        {
            // Layout: a single account, or a zero byte placeholder when a range is given; then
            // dates, dimension filters and journal; then the from and to accounts for a range; a
            // zero byte; the primo code; and finally the closing-sheet RowId followed by a zero
            // byte, or one zero byte without a sheet.
            var w = InitCall(new Guid("6821dd11-1ab9-4184-a41a-d1c462f55ad7"));

            bool overWriteAccount = false;
            // String == compares contents, so equal non-null bounds are sent as one account. Two
            // null bounds take the range branch and write both nulls.
            if (AccountFrom == AccountTo && AccountFrom != null)
                w.write(AccountFrom);
            else
            {
                overWriteAccount = true;
                w.writeByte0(); // we need to help the appserver, we write 0 so it does not crashes
            }
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            streamDimParms(w, DimParms);
            w.write(Journal);

            if (overWriteAccount)
            {
                w.write(AccountFrom);
                w.write(AccountTo);
            }

            w.writeByte0();
            // Shifted left by one: PrimoPrDimension (1) is sent as 2 and NoPrimo (2) as 4.
            w.write((byte)(PrimoCode << 1));
            if (ClosingSheet != null)
            {
                w.writeNum(ClosingSheet.RowId);
                w.writeByte0();
            }
            else
                w.writeByte0();

            return CallTrans(w, ObjectType);
        }

        /// <summary>
        /// Generate Transactions
        /// </summary>
        /// <returns>All Transactions</returns>
        public Task<GLTrans[]> GetTransactions(GLTrans ObjectType, string Journal, bool AllJournals, string AccountFrom, string AccountTo, DateTime FromDate, DateTime ToDate,
            int? Dim1, int? Dim2, int? Dim3, int? Dim4, int? Dim5)
        {
            // Same layout as the DimParms overload, except that dimensions are five values (-1 for
            // null) and the AllJournals flag is written where that overload writes the shifted
            // primo code.
            var w = InitCall(new Guid("64dd5d77-0994-4f11-8da8-2ce0f69d1886"));

            bool overWriteAccount = false;
            if (AccountFrom == AccountTo && AccountFrom != null)
                w.write(AccountFrom);
            else
            {
                overWriteAccount = true;
                w.writeByte0(); // we need to help the appserver, we write 0 so it does not crashes
            }
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            w.writeNum(Dim1 ?? -1);
            w.writeNum(Dim2 ?? -1);
            w.writeNum(Dim3 ?? -1);
            w.writeNum(Dim4 ?? -1);
            w.writeNum(Dim5 ?? -1);
            // All journals overrides any journal name, so only the flag goes out.
            if (AllJournals)
                Journal = null;

            w.write(Journal);
            if (overWriteAccount)
            {
                w.write(AccountFrom);
                w.write(AccountTo);
            }

            w.writeByte0();
            w.write(AllJournals);
            if (ClosingSheet != null)
            {
                w.writeNum(ClosingSheet.RowId);
                w.writeByte0();
            }
            else
                w.writeByte0();

            return CallTrans(w, ObjectType);
        }

        /// <summary>
        /// Completes with null and sets GeneralFailure on a failed call. Otherwise it unpacks using
        /// ObjectType as the element prototype and sorts by GLTransDateSort when there are two or
        /// more rows. Continuations run asynchronously, so awaiting code never runs inline on the
        /// completing thread.
        /// </summary>
        private Task<GLTrans[]> CallTrans(Common.StreamingManagerReuse cs, GLTrans ObjectType)
        {
            var tcs = new TaskCompletionSource<GLTrans[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(cs).ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.GeneralFailure;
                    tcs.TrySetResult(null);
                    return;
                }
                GLTrans[] arr = (GLTrans[])UnpackCompression(ObjectType, e.Result);
                if (arr != null && arr.Length > 1)
                    Array.Sort(arr, new GLTransDateSort());
                tcs.TrySetResult(arr);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Return unreconciled transactions from Bank
        /// </summary>
        /// <returns>unreconciled transactions for bank account</returns>
        public Task<GLTrans[]> GetBank(GLTrans ObjectType, string Account, DateTime FromDate, DateTime ToDate, bool LookForMatch = false)
        {
            // Uses the same request id as the positional GetTransactions overload, with the
            // account written first, no dimension filters (-1 each), no journal and no closing
            // sheet.
            var w = InitCall(new Guid("64dd5d77-0994-4f11-8da8-2ce0f69d1886"));
            w.write(Account);
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            w.writeNum(-1); // Dim1
            w.writeNum(-1); // Dim2
            w.writeNum(-1); // Dim3
            w.writeNum(-1); // Dim4
            w.writeNum(-1); // Dim5
            w.writeByte0(); // journal

            // 1 asks for plain bank lines and 2 for lines with match lookup.
            w.writeByte(LookForMatch ? (byte)2 : (byte)1);

            w.writeByte0();   // overwriteAccount
            w.writeByte0();
            return CallTrans(w, ObjectType);
        }

        public Task<FinancialBalance[]> VatCodeSum(DateTime FromDate, DateTime ToDate)
        {
            // A null journal string is written, so no journal restriction is sent.
            return VatCodeSum(FromDate, ToDate, null);
        }


        public Task<FinancialBalance[]> VatCodeSum(DateTime FromDate, DateTime ToDate, string Journals)
        {
            var w = InitCall(new Guid("0d10541b-2e77-48a3-a14c-42fd295db23f"));
            // DateTime.MinValue stands for no date: FromDate becomes the first day of the current
            // local month, keeping the time of day. Example: the 17th minus 16 days gives the 1st.
            if (FromDate == DateTime.MinValue)
            {
                FromDate = DateTime.Now;
                FromDate = FromDate.AddDays(1 - FromDate.Day);
            }
            Streaming.writeSmallDate(FromDate, w);
            // A missing ToDate becomes the current local time.
            if (ToDate == DateTime.MinValue)
                ToDate = DateTime.Now;
            Streaming.writeSmallDate(ToDate, w);
            w.write(Journals);

            // Like Generate, a failed call completes with null and sets GeneralFailure rather than
            // faulting the task.
            var tcs = new TaskCompletionSource<FinancialBalance[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = Call(w);
            task.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.GeneralFailure;
                    tcs.TrySetResult(null);
                    return;
                }
                tcs.TrySetResult(UnpackRes(e.Result));
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// A new FinancialBalance serves as the prototype that tells UnpackCompression which
        /// element type to build.
        /// </summary>
        private FinancialBalance[] UnpackRes(byte[] buf)
        {
            return (FinancialBalance[])UnpackCompression(new FinancialBalance(), buf);
        }
    }
}

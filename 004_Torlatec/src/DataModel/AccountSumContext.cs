/*
 * Computes derived ledger balances in three passes over a cached account set and exposes them to
 * the expression parser. Update first adds posting accounts into numbered total slots held by
 * SumMethod. It then fills sum and header accounts from their filters, and last evaluates
 * calculation accounts as expressions that may call Account and Sum. Both script methods read
 * CurIndex, which Update sets to 0 for the current balance and 1 for the previous one.
 */
namespace Torlatec.DataModel
{
    using System.Collections.Generic;
    using System;
    using Torlatec.Common;
    using Torlatec.Common.Utility;
    using Torlatec.Script;

    public class AccountSumContext : Torlatec.Script.ExpessionContext
    {
        /// <summary>
        /// Set by Update before any evaluation so AccountMethod can look accounts up while
        /// expressions run.
        /// </summary>
        internal SQLCache accounts;

        public AccountSumContext()
        {
            // Slot size 2 holds the current and previous balance; Update reaches SumMethod by its
            // position 1 in this array.
            MethodList = new UserMethod[2] { new AccountMethod(this), new SumMethod(this, 2) };
        }

        public void Update(SQLCache accounts)
        {
            this.accounts = accounts;

            var recs = (GLAccount[])accounts.GetKeyStrRecords;

            int noOfRecs = recs.Length;
            var sumMethod = (SumMethod)MethodList[1];
            // Zeroes every slot but keeps its entry, so a new Update does not add onto the totals
            // of the last run.
            sumMethod.ClearSum();

            var par = new long[2];
            for (int i = 0; i < noOfRecs; i++)
            {
                var rec = recs[i];
                // Only accounts typed above GroupEnd that have a total slot feed this pass. par is
                // reused because AddSum adds its values into its own array.
                if (rec == null || rec.SaveTotalInIndex == 0 || rec.AccountTypeEnum <= GLAccountTypes.GroupEnd)
                    continue;
                par[0] = rec._CurBalance;
                par[1] = rec._PrevBalance;
                sumMethod.AddSum((int)rec.SaveTotalInIndex, par);
            }
            for (int i = 0; i < noOfRecs; i++)
            {
                var rec = recs[i];
                if (rec?.SumInfo == null)
                    continue;
                // Each sum or header account scans every record above GroupEnd, so this pass grows
                // with the square of the record count. The balances it writes replace the stored
                // ones.
                if (rec.AccountTypeEnum == GLAccountTypes.Sum || rec.AccountTypeEnum == GLAccountTypes.Header)
                {
                    var accsum = AccountSum.Generate(rec.SumInfo);
                    if (accsum == null)
                        continue;
                    long cur = 0;
                    long prev = 0;
                    for (int a = 0; a < noOfRecs; a++)
                    {
                        var acc = recs[a];
                        if (acc == null || acc.AccountTypeEnum <= GLAccountTypes.GroupEnd)
                            continue;
                        if (AccountSum.IsIncluded(accsum, acc.AccountNumber))
                        {
                            cur += acc._CurBalance;
                            prev += acc._PrevBalance;
                        }
                    }
                    rec._CurBalance = cur;
                    rec._PrevBalance = prev;
                    if (rec.SaveTotalInIndex != 0)
                    {
                        par[0] = cur;
                        par[1] = prev;
                        sumMethod.AddSum((int)rec.SaveTotalInIndex, par);
                    }
                }
            }
            // Runs last so expressions see the totals and sum balances from the earlier passes.
            // Calculation records are handled in array order, so a Sum read here holds only what
            // earlier records added.
            var p = new parser(this);
            for (int i = 0; i < noOfRecs; i++)
            {
                var rec = recs[i];
                if (rec == null || rec.AccountTypeEnum != GLAccountTypes.CalculationExpression)
                    continue;
                long cur, prev;
                var exp = p.parse(rec.SumInfo, Torlatec.Script.ValueType.Int);
                if (exp != null)
                {
                    // Evaluating the same parsed expression with CurIndex 0 and then 1 yields the
                    // current and previous value. Text that does not parse gives 0 for both.
                    CurIndex = 0;
                    cur = NumberConvert.ToLong(exp.Value());
                    CurIndex = 1;
                    prev = NumberConvert.ToLong(exp.Value());
                }
                else
                    cur = prev = 0;
                rec._CurBalance = cur;
                rec._PrevBalance = prev;
                if (rec.SaveTotalInIndex != 0)
                {
                    par[0] = cur;
                    par[1] = prev;
                    sumMethod.AddSum((int)rec.SaveTotalInIndex, par);
                }
            }
        }
    }

    /// <summary>
    /// Resolves Account references in expressions. FindToken turns an account number into its row
    /// id, or 0 when unknown. IntValue reads that row's balance, and Index looks the account up by
    /// a numeric key converted to a string. Any CurIndex other than 0 selects the previous balance.
    /// </summary>
    class AccountMethod : UserMethod
    {
        readonly AccountSumContext AccExp;
        public override string Name { get { return "Account"; } }
        public AccountMethod(AccountSumContext AccExp)
        {
            this.AccExp = AccExp;
        }
        public override long FindToken(string Token)
        {
            var acc = AccExp.accounts.Get(Token);
            return acc != null ? acc.RowId : 0;
        }
        public override long IntValue(long TokenValue)
        {
            var indexst = AccExp.CurIndex == 0;
            var acc = (GLAccount)AccExp.accounts.Get((int)TokenValue);
            if (acc == null)
                return 0;
            else if (indexst)
                return acc._CurBalance;
            else
                return acc._PrevBalance;
        }
        public override long Index(long IndexValue)
        {
            var indexst = AccExp.CurIndex == 0;
            var acc = (GLAccount)AccExp.accounts.Get(NumberConvert.ToString(IndexValue));
            if (acc == null)
                return 0;
            else if (indexst)
                return acc._CurBalance;
            else
                return acc._PrevBalance;
        }
    }

    /// <summary>
    /// Holds totals keyed by slot number, each an array of SumSize values. Example: AddSum(5, [100,
    /// 80]) then AddSum(5, [20, 10]) leaves slot 5 at [120, 90]. Sum 5 then reads 120 with CurIndex
    /// 0 and 90 with CurIndex 1.
    /// </summary>
    public class SumMethod : UserMethod
    {
        readonly Dictionary<int, long[]> sums;
        readonly ExpessionContext AccExp;
        readonly int SumSize;
        public override string Name { get { return  "Sum"; } }
        public SumMethod(ExpessionContext AccExp,int SumSize)
        {
            this.sums = new Dictionary<int, long[]>();
            this.AccExp = AccExp;
            this.SumSize = SumSize;
        }
        public void ClearSum()
        {
            var noOfItems = SumSize;
            foreach (var v in sums.Values)
            {
                Array.Clear((Array)v, 0, noOfItems);
            }
        }

        public override long FindToken(string Token)
        {
            // The token is the slot number itself, so no lookup is needed.
            return NumberConvert.ToInt(Token);
        }
        public void AddSum(int SumId, long[] Values)
        {
            long[] otherSum;
            if (!sums.TryGetValue(SumId, out otherSum))
            {
                otherSum = new long[SumSize];
                sums.Add(SumId, otherSum);
            }
            var i = SumSize;
            // Values must hold at least SumSize entries; only the first SumSize are added.
            while (--i >=0)
                otherSum[i] += Values[i];
        }
        public override long Index(long IndexValue)
        {
            return IntValue(IndexValue);
        }
        public override long IntValue(long TokenValue)
        {
            long[] sum;
            // A slot never added reads 0; CurIndex must be below SumSize.
            if (sums.TryGetValue((int)TokenValue, out sum))
            {
                return sum[AccExp.CurIndex];
            }
            return 0;
        }
    }
}

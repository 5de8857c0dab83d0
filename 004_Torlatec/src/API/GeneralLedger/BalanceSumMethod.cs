/*
 * Evaluates the script functions "Sum" and "Account" as balance amounts, each result being debit
 * minus credit, for use by an expression context. BalanceSumContext builds both methods and
 * registers them in MethodList. Each method keeps one SumField key that it reuses for every
 * lookup. The Dimensions set through SetDimension stay in that key and filter every later lookup
 * until they are set again. Sum reads a dictionary by a numeric id. Account resolves an account
 * through the SQLCache and reads the matching entry of BalanceLst.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.Script;

namespace Torlatec.API.GeneralLedger
{
    internal class BalanceSumContext : Torlatec.Script.ExpessionContext
    {
        internal SumMethod SumFunction;
        internal AccountMethod AccountFunction;
        internal BalanceSumContext(Dictionary<SumField, SumField> sums, SQLCache accounts, BalanceHeader[] BalanceLst)
        {
            // Account is registered at index 0 and Sum at index 1.
            MethodList = new UserMethod[2];
            MethodList[0] = AccountFunction = new AccountMethod(accounts, BalanceLst);
            MethodList[1] = SumFunction = new SumMethod(sums);
        }
    }

    internal class SumMethod : UserMethod
    {
        public override string Name { get { return "Sum"; } }
        readonly Dictionary<SumField, SumField> sums;
        /// <summary>
        /// A single key object is mutated in place on every lookup, overwriting its SumId and
        /// Dimensions, instead of allocating a new key each time.
        /// </summary>
        SumField key;

        public SumMethod(Dictionary<SumField, SumField> sums)
        {
            this.sums = sums;
            key = new SumField();
        }
        public void SetDimension(int[] Dimensions)
        {
            key.Dimensions = Dimensions;
        }
        public override long FindToken(string Token)
        {
            // The token text is parsed as a number, and that number becomes the SumId used by
            // IntValue.
            var Id = NumberConvert.ToInt(Token);
            return Id;
        }
        public override long Index(long IndexValue)
        {
            return IntValue(IndexValue);
        }
        public override long IntValue(long TokenValue)
        {
            // For example, Sum(3) sets SumId to 3 and looks up the key with the current
            // dimensions. A record with debit 500 and credit 200 yields 300, and a missing record
            // yields 0.
            key.SumId = (int)TokenValue;
            if (sums.TryGetValue(key, out var record))
                return record._Debit - record._Credit;
            return 0;
        }
    }

    internal class AccountMethod : UserMethod
    {
        public override string Name { get { return "Account"; } }
        readonly SQLCache accounts;
        BalanceHeader[] BalanceLst;
        SumField key;

        public AccountMethod(SQLCache accounts, BalanceHeader[] BalanceLst)
        {
            this.accounts = accounts;
            this.BalanceLst = BalanceLst;
            key = new SumField();
        }
        public void SetDimension(int[] Dimensions)
        {
            key.Dimensions = Dimensions;
        }
        public override long FindToken(string Token)
        {
            var account = accounts.Get(Token);
            // An unknown account name resolves to row id 0.
            return account != null ? account.RowId : 0;
        }
        public override long IntValue(long TokenValue)
        {
            // The row id is turned into a cache index, and a negative index means the account is
            // not cached, so the result is 0.
            var idx = accounts.GetIndex((int)TokenValue);
            if (idx >= 0)
                return GetSum(idx);
            return 0;
        }
        public override long Index(long IndexValue)
        {
            // The numeric value is turned back into a string and looked up as an account key, as
            // FindToken does.
            var idx = accounts.GetIndex(NumberConvert.ToString(IndexValue));
            if (idx >= 0)
                return GetSum(idx);
            return 0;
        }
        long GetSum(int Idx)
        {
            // The cache index is used directly on BalanceLst, so BalanceLst must be in the same
            // order as the accounts cache.
            var balance = BalanceLst[Idx];
            // When a dimension list exists, it sums every entry for this account whose dimensions
            // equal the key's. Otherwise it reads the SumOfAccounts entry with SumId 0.
            if (balance.SumOfDimensions != null)
            {
                var accountRowId = balance.Account.RowId;
                var dimensions = key.Dimensions;
                long result = 0;
                foreach (var bal in balance.SumOfDimensions)
                {
                    if (bal.AccountRowId == accountRowId && Torlatec.API.GeneralLedger.BalanceHeader.DimensionsEqual(bal.Dimensions, dimensions))
                        result += bal._Debit - bal._Credit;
                }
                return result;
            }
            else if (balance.SumOfAccounts != null)
            {
                key.SumId = 0;
                if (balance.SumOfAccounts.TryGetValue(key, out var record))
                    return record._Debit - record._Credit;
            }
            return 0;
        }
    }
}

/*
 * Rewrites a chart of accounts in place, replacing each interval-based account group at any depth
 * with a group that lists explicit account numbers. The entry point passes the top-level children
 * to a generic recursive walker, along with a predicate that picks interval groups, a resolver
 * that yields an ordinary group's children, and the converter. The nested parser turns each
 * interval's start and end strings into account numbers. It expands comma, plus and hyphen
 * notation in each string and fills in the integers that lie between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foretagsplatsen.Api2.Entities.Accounts;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source
{
    internal class ChartOfAccountsConverter
    {
        private readonly AccountIntervalParser _accountIntervalParser;

        #region Constructors
        public ChartOfAccountsConverter() : this(new AccountIntervalParser())
        {


        }

        private ChartOfAccountsConverter(AccountIntervalParser accountIntervalParser)
        {
            _accountIntervalParser = accountIntervalParser;
        }
        #endregion

        internal void ConvertChildrenToAccountListGroup(ChartOfAccounts chartOfAccounts)
        {
            var children = chartOfAccounts.children;
            Lists.ConvertRecursive<IChartOfAccountChild>(children, IsConvertable, ResolveChildListOrEmptyList, ConvertAccountIntervalGroupToAccountListGroup);
        }

        internal static IList<IChartOfAccountChild> ResolveChildListOrEmptyList(IChartOfAccountChild child)
        {
            // Anything that is not an AccountGroup gets a fresh empty list, so the recursion stops
            // there.
            if (!(child is AccountGroup group))
            {
                return new List<IChartOfAccountChild>();
            }
            return group.children;
        }

        internal static bool IsConvertable(IChartOfAccountChild child)
        {
            return child is AccountIntervalGroup;
        }

        internal IChartOfAccountChild ConvertAccountIntervalGroupToAccountListGroup(IChartOfAccountChild child)
        {
            if (!(child is AccountIntervalGroup group))
            {
                // IsConvertable is meant to filter items first, so any other child type is treated
                // as a caller error.
                throw new InvalidOperationException("!(child is AccountIntervalGroup group)");
            }
            var accountNumbers = new List<string>();
            foreach (var accountNumberInterval in group.intervals)
            {
                // Numbers from each interval are appended in order, and duplicates across
                // intervals are kept.
                accountNumbers.AddRange(_accountIntervalParser.AsAcountNumbers(accountNumberInterval));
            }
            // The new group copies only the id. Any other data on the interval group is dropped.
            var converted = new AccountListGroup {id = group.id, accounts = accountNumbers};
            return converted;
        }

        /// <summary>
        /// The same instance is changed and returned; no copy is made.
        /// </summary>
        public ChartOfAccounts ReplaceAccountIntervalGroupWithAccountListGroup(ChartOfAccounts chartOfAccounts)
        {
            ConvertChildrenToAccountListGroup(chartOfAccounts);
            return chartOfAccounts;
        }

        internal class AccountIntervalParser
        {
            private static readonly char[] AccountNumberSeparators = { ',', '+', '-' };

            internal IEnumerable<string> ResolveAcountNumbers(string accountNumberOrInterval)
            {
                // With no separator, the string is returned unchanged as one account number,
                // without a numeric check.
                bool single = accountNumberOrInterval.IndexOfAny(AccountNumberSeparators) == -1;
                if (single)
                {
                    return new[] { accountNumberOrInterval };
                }
                // For example, "1910,1920+1930-1932" splits on the comma, then on the plus sign,
                // then expands the hyphen, which gives 1910, 1920, 1930, 1931, 1932.
                string[] resolved = ExpandOnComma(accountNumberOrInterval)
                    .SelectMany(ExpandOnPlusSign)
                    .SelectMany(ExpandOnMinusSign)
                    .Select(x => x.Trim())
                    .Where(x => x.Length > 0)
                    .ToArray();
                return resolved;
            }

            private static IEnumerable<string> ExpandOnComma(string accountNumberOrInterval)
            {
                return accountNumberOrInterval.Split(new[] { ',' });
            }

            private static IEnumerable<string> ExpandOnMinusSign(string accountNumberOrInterval)
            {
                string[] split = accountNumberOrInterval.Split(new[] { '-' });
                // Only the first two hyphen parts are used, so "1-3-5" gives 1..3. An empty side
                // such as "-5" makes Convert.ToInt32 throw a FormatException.
                if (split.Length >= 2)
                {
                    var start = split[0];
                    var end = split[1];
                    return ExpandSequence(start.Trim(), end.Trim());
                }
                return split;
            }

            private static IEnumerable<string> ExpandSequence(string startAsString, string endAsString)
            {
                Int32 start = Convert.ToInt32(startAsString);
                Int32 end = Convert.ToInt32(endAsString);
                if (start == end)
                {
                    return new[] { start.ToString() };
                }
                // The output is integer text, so leading zeros are lost ("0100" becomes "100"). If
                // the end is below the start, the count is negative and Range throws.
                return Enumerable.Range(start, end + 1 - start).Select(x => x.ToString());
            }

            private static IEnumerable<string> ExpandOnPlusSign(string accountNumberOrInterval)
            {
                return accountNumberOrInterval.Split(new[] { '+' });
            }

            internal IEnumerable<string> AsAcountNumbers(AccountNumberInterval accountNumberInterval)
            {
                string start = accountNumberInterval.start.Trim();
                string end = accountNumberInterval.end.Trim();
                if (start == end)
                {
                    return ResolveAcountNumbers(start).ToArray();
                }
                var resolvedStart = ResolveAcountNumbers(start).ToArray<string>();
                var resolvedEnd = ResolveAcountNumbers(end).ToArray<string>();

                // The last number from the start is joined to the first number from the end.
                Int32 startingInt = Convert.ToInt32(resolvedStart.Last());
                Int32 endingInt = Convert.ToInt32(resolvedEnd.First());
                if (startingInt == endingInt)
                {
                    // When the two meet, the shared number is emitted only once.
                    return resolvedStart.Concat(resolvedEnd.Skip(1));
                }

                Int32 startCounting = startingInt + 1;
                // Only the numbers strictly between the two are generated. For start 1910 and end
                // 1915 the count is 4, giving 1911..1914, and 1915 comes from resolvedEnd.
                Int32 countingLength = endingInt - startCounting;
                string[] intervalAsArray = Enumerable.Range(startCounting, countingLength).Select(x => x.ToString()).ToArray();
                var result = resolvedStart.Concat(intervalAsArray).Concat(resolvedEnd);
                return result;
            }
        }
    }
}

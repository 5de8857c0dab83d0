/*
 * Turns an account range text into a filter and tests account numbers against it. Generate parses
 * the text into a PropValuePair of OR'ed conditions on an "Account" string property. IsIncluded
 * walks those conditions for one account number, so a caller can build the filter once and test
 * many accounts against it.
 */
namespace Torlatec.DataModel
{
    using System;
    using System.Linq;
    using Torlatec.Common;

    static public class AccountSum
    {
        static public PropValuePair Generate(GLAccount acc)
        {
            return Generate(acc.SumInfo);
        }
        /// <summary>
        /// Returns null for null text, so a caller must check the result before passing it to
        /// IsIncluded.
        /// </summary>
        static public PropValuePair Generate(string SumInfo)
        {
            if (SumInfo != null)
                return PropValuePair.GenereteWhereElements("Account", typeof(string),SumInfo);
            return null;
        }
        /// <summary>
        /// An account is included as soon as any node accepts it. The final return is reached only
        /// when no node does, and it is then false, also for an empty OrList.
        /// </summary>
        static public bool IsIncluded(PropValuePair Accounts,string Account)
        {
            bool result = false;
            foreach (var node in Accounts.OrList)
            {
                switch (node.Opr)
                {
                    case CompareOperator.Equal: result = string.Equals(Account,node.Value, StringComparison.CurrentCultureIgnoreCase); break;
                    case CompareOperator.NotEqual: result = !string.Equals(Account,node.Value, StringComparison.CurrentCultureIgnoreCase); break;
                    case CompareOperator.GreaterThan: result = string.Compare(Account,node.Value, StringComparison.CurrentCultureIgnoreCase) > 0; break;
                    case CompareOperator.GreaterThanOrEqual: result = string.Compare(Account, node.Value,StringComparison.CurrentCultureIgnoreCase) >=0; break;
                    case CompareOperator.LessThan: result = string.Compare(Account, node.Value, StringComparison.CurrentCultureIgnoreCase) <0; break;
                    case CompareOperator.LessThanOrEqual: result = string.Compare(Account, node.Value, StringComparison.CurrentCultureIgnoreCase) <=0; break;
                    case CompareOperator.BeginsWith: result=Account.StartsWith(node.Value, StringComparison.CurrentCultureIgnoreCase); break;
                    case CompareOperator.EndsWith : result= Account.EndsWith(node.Value, StringComparison.CurrentCultureIgnoreCase); break;
                    // Unlike the other cases, this uses the ordinal, case-sensitive Contains
                    // overload.
                    case CompareOperator.Contains: result = Account.Contains(node.Value); break;
                    default:result = false;break;
                }
                if (result)
                {
                    // A node with a second value acts as a range: after the first test passes, the
                    // account must also lie at or below that value, or above it when IsNot is set.
                    // Example: GreaterThanOrEqual "1000" with second value "1999" accepts "1500"
                    // but rejects "2500", and the loop then tries the next node.
                    if (node.SecundaryValue == null)
                        return true;
                    if (node.IsNot)
                        result = string.Compare(Account, node.SecundaryValue, StringComparison.CurrentCultureIgnoreCase) > 0;
                    else
                        result = string.Compare(Account, node.SecundaryValue, StringComparison.CurrentCultureIgnoreCase) <= 0;
                    if (result)
                        return true;
                }
            }
            return result;
        }
    }
}

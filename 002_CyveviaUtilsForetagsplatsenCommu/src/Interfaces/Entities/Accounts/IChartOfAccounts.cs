/*
 * Builds a chart of accounts through COM-visible calls that take string ids. Groups go either at
 * the root or under a parentId, and number intervals go under a parent. Every Add method returns a
 * string.
 */
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts
{
    /// <summary>
    /// A chart of accounts that is built by adding groups by id.
    /// </summary>
    [ComVisible(true)]
    [Guid("f86b2d86-a90d-4fcb-b026-7ddf9ddc9c37")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IChartOfAccounts
    {
        string Name { get; set; }

        string ChartOfAccountsId { get; set; }

        string Language { get; set; }

        /// <summary>
        /// Takes the same two arguments as AddSubSetAccountGroupReference but returns a bool
        /// instead of a string.
        /// </summary>
        bool ReplaceKnownGroupWithAccountGroup(string subSetAccountGroupId, string referenceToIChartChild);

        string AddSubSetAccountGroupReference(string subSetAccountGroupId, string referenceToIChartChild);

        string AddAccountGroupToRoot(IAccountGroup accountGroup);

        string AddAccountGroup(string parentId, IAccountGroup accountGroup);

        string AddAccountIntervalGroupToRoot(IAccountIntervalGroup accountIntervalGroup);

        string AddAccountIntervalGroup(string parentId, IAccountIntervalGroup accountIntervalGroup);

        string AddAccountNumberInterval(string parentId, IAccountNumberInterval accountNumberInterval);
    }
}

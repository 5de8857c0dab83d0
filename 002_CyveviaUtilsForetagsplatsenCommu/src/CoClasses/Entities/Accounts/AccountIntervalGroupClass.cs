/*
 * COM-visible holder for an interval group's Id, reached only through IAccountIntervalGroup;
 * ChartOfAccountsClass copies that Id into a new API interval group.
 */
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts
{
    using System.Runtime.InteropServices;


    [ComVisible(true)]
    [Guid("aa355e97-d1fa-4e09-9670-c58030912d4e")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AccountIntervalGroupClass : IAccountIntervalGroup
    {
        public string Id { get; set; }
    }
}

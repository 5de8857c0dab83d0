/*
 * COM-visible pair of Start and End strings read by ChartOfAccountsClass.AddAccountNumberInterval,
 * which copies them into an API interval; nothing here checks their order or format.
 */
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("269d6460-673f-4aa3-b8b5-4f0aca12d882")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AccountNumberIntervalClass : IAccountNumberInterval
    {
        public string Start { get; set; }

        public string End { get; set; }
    }
}

using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Enum
{
    /// <summary>
    /// Which fiscal years ConnectChartsOfAccounts sets the chart of accounts on.
    /// </summary>
    [ComVisible(true)]
    [Guid("0a8c57c0-dff2-41f6-9bac-4f7fd5d3be00")]
    public enum ConnectChartsOfAccountsEnum
    {
        None = 0,

        LastYear = 1,

        AllYears = 2
    }
}

using System;
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// Settings sent with a SIE file; DateTime.MinValue stands for a date that is not set.
    /// </summary>
    [ComVisible(true)]
    [Guid("93c945a2-9fcc-4809-ba98-268022d81854")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImportData
    {
        string Currency { get; set; }

        string[] DimensionObjects { get; set; }

        string ChartOfAccountsId { get; set; }

        DateTime LastLedgerDate { get; set; }

        DateTime FiscalYearEnd { get; set; }

        DateTime FiscalYearStart { get; set; }
    }
}

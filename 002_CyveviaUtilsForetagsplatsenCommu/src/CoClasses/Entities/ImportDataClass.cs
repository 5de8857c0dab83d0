/*
 * Exposes SIE import settings to COM by reading and writing the fields of the single SieImportData
 * held in ImportData, so the wrapper keeps no state of its own. COM dates here are non-nullable
 * DateTime, so each nullable date field maps null to DateTime.MinValue on read and MinValue back
 * to null on write.
 */
using System;
using Foretagsplatsen.Api2.Entities.SieImport;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("e228c8b3-025d-4bd2-93f8-3ca5ef2f24b9")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ImportDataClass : IImportData
    {
        /// <summary>
        /// Internal, so it is reachable only within this assembly. The parameterless constructor
        /// creates an empty SieImportData, and the other wraps the one passed in.
        /// </summary>
        internal SieImportData ImportData { get; set; }
        public ImportDataClass()
        {
            ImportData = new SieImportData();
        }

        public ImportDataClass(SieImportData importData)
        {
            ImportData = importData;
        }

        public string Currency
        {
            get { return ImportData.currency; }
            set { ImportData.currency = value; }
        }

        public string[] DimensionObjects
        {
            get { return ImportData.dimensionObjects; }
            set { ImportData.dimensionObjects = value; }
        }

        public string ChartOfAccountsId
        {
            get { return ImportData.chartOfAccountsId; }
            set { ImportData.chartOfAccountsId = value; }
        }

        /// <summary>
        /// Example: a null lastLedgerDate reads as DateTime.MinValue, and writing DateTime.MinValue
        /// clears it to null; any other date is stored as given. A date equal to MinValue therefore
        /// can never be stored.
        /// </summary>
        public DateTime LastLedgerDate
        {
            get
            {
                if (ImportData.lastLedgerDate.HasValue)
                    return ImportData.lastLedgerDate.Value;
                return DateTime.MinValue;
            }
            set
            {
                if (value == DateTime.MinValue)
                    ImportData.lastLedgerDate = null;
                else
                    ImportData.lastLedgerDate = value;
            }
        }

        /// <summary>
        /// Same MinValue-for-null mapping as LastLedgerDate; FiscalYearStart and FiscalYearEnd are
        /// not checked against each other.
        /// </summary>
        public DateTime FiscalYearEnd
        {
            get
            {
                if (ImportData.fiscalYearEnd.HasValue)
                    return ImportData.fiscalYearEnd.Value;

                return DateTime.MinValue;
            }
            set
            {
                if (value == DateTime.MinValue)
                    ImportData.fiscalYearEnd = null;
                else
                    ImportData.fiscalYearEnd = value;
            }
        }
        public DateTime FiscalYearStart
        {
            get
            {
                if (ImportData.fiscalYearStart.HasValue)
                    return ImportData.fiscalYearStart.Value;
                return DateTime.MinValue;
            }
            set
            {
                if (value == DateTime.MinValue)
                    ImportData.fiscalYearStart = null;
                else
                    ImportData.fiscalYearStart = value;
            }
        }
    }
}

/*
 * Provides the pieces that build a VAT report: a line class for one operation's summary, two
 * comparers for ordering VatReportLine rows, and localized column headings. The line class exposes
 * public fields that the code filling it writes directly, while only AmountBase and Amount raise
 * change notifications. The comparers give either a multi-key totals order or a plain account
 * order.
 */
using System.Collections.Generic;
using Localization = Torlatec.ClientTools.Localization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using Newtonsoft.Json;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Small class for VAT summary for a single VAT Operation
    /// </summary>
    public class VatSumOperationReport : INotifyPropertyChanged
    {
        public int _Line;
        public string _Text;
        /// <summary>
        /// _ExtraBase is added to _AmountBase whenever AmountBase is read, but nothing in this
        /// class writes it.
        /// </summary>
        public double _Pct, _Amount, _AmountBase, _ExtraBase;
        public string _TorlatecOperation;

        [Display(Name = "Record", ResourceType = typeof(GLVatText))]
        public int Line { get { return _Line; } }

        [Display(Name = "Text", ResourceType = typeof(GLVatText))]
        public string Text { get { return _Text; } }

        [Display(Name = "AmountBase", ResourceType = typeof(GLVatText))]
        public double AmountBase { get { return _AmountBase + _ExtraBase; } set { _AmountBase = value; NotifyPropertyChanged("AmountBase"); } }

        [Display(Name = "VATamount", ResourceType = typeof(GLVatText))]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged("Amount"); } }

        [Display(Name = "Operation", ResourceType = typeof(GLVatText))]
        public string TorlatecOperation { get { return _TorlatecOperation; } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
    }

    public class VatTotalsSort : IComparer<VatReportLine>
    {
        /// <summary>
        /// Orders rows by AccountIsVat, IsOffsetAccount, VatType, Order and account number, then
        /// puts rows with a VAT code ahead of rows without one, and finally orders by VAT operation
        /// and VAT code.
        /// </summary>
        public int Compare(VatReportLine x, VatReportLine y)
        {
            int c;

            c = x.AccountIsVat - y.AccountIsVat;
            if (c != 0)
                return c;

            c = x.IsOffsetAccount - y.IsOffsetAccount;
            if (c != 0)
                return c;

            c = x.VatType - y.VatType;
            if (c != 0)
                return c;

            c = x.Order - y.Order;
            if (c != 0)
                return c;

            c = string.Compare(x.AccountNumber, y.AccountNumber);
            if (c != 0)
                return c;

            if (x.Vat == null && y.Vat != null)
                return 1;
            if (x.Vat != null && y.Vat == null)
                return -1;
            // Two rows that both lack a VAT code count as equal at this point, so Vat._Vat below
            // is only read when both rows have one.
            if (x.Vat == null && y.Vat == null)
                return 0;

            c = x._VatOperation - y._VatOperation;
            if (c != 0)
                return c;

            return string.Compare(x.Vat._Vat, y.Vat._Vat);
        }
    }

    public class VatAccountSort : IComparer<VatReportLine>
    {
        public int Compare(VatReportLine x, VatReportLine y)
        {
            // Compares only the account number, so rows for the same account count as equal and
            // List.Sort may leave them in any order.
            return string.Compare(x.AccountNumber, y.AccountNumber);
        }
    }

    public class VatReportText
    {

        /// <summary>
        /// Each heading is looked up again on every read, so it follows the current localization;
        /// AccName joins two lookups with " - ".
        /// </summary>
        public static string AccName { get { return string.Format("{0} - {1}", Localization.lookup("Account"), Localization.lookup("AccountName")); } }
        public static string Accumulated { get { return Localization.lookup("Accumulated"); } }
        public static string WithoutVAT { get { return Localization.lookup("NoVATcode"); } }
        public static string CalculatedVAT { get { return Localization.lookup("CalculatedVAT"); } }
        public static string PostedVAT { get { return Localization.lookup("PostedVAT"); } }
        public static string VatOperation { get { return Localization.lookup("VatOperation"); } }
    }

}

/*
 * Builds the data source for a debtor invoice report, with all work done once in the constructor.
 * It attaches the invoice lines and currency to the debtor, picks a number format, totals the
 * end-discount line amounts and builds the summation rows. It also writes a FIK code onto the
 * invoice and the debtor, so the objects passed in are changed. Afterwards the object only exposes
 * these values.
 */
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorInvoiceReportClient : IDebtorStandardReport, IStandardReportClient
    {
        public DebtorInvoiceReportClient(CompanyClient company, DebtorClient debtorClient, DebtorInvoiceClient invoiceClient, InvTransInvoice[] invTransLines, DCOrder orderClient, byte[] logo, string report, bool showTotal = true, bool isCreditNote = false, DebtorMessagesClient messageClient = null)
        {
            this._company = company;
            this._debtor = debtorClient;
            this._invoiceClient = invoiceClient;
            this._companyLogo = logo;
            this._invTransLines = invTransLines;
            this._orderClient = orderClient;
            this.ShowTotal = showTotal;
            debtorClient.InventoryTransInvoice = _invTransLines;
            // The debtor's currency is the invoice currency unless that equals
            // CurrencyType.nothing, in which case the company currency is used. This has to happen
            // before PriceFormat, which reads it.
            debtorClient._Currency = _invoiceClient._Currency != (Currencies)CurrencyType.nothing ? _invoiceClient._Currency : (Currencies)_company._Currency;
            this.IsCreditNote = isCreditNote;
            _reportName = StandardReportUtility.GetLocalizedReportName(debtorClient, company, report);

            // Standard .NET numeric formats: "n2" prints two decimals with group separators, and
            // "n0" prints none. For example, 1234.5 becomes 1,234.50 or 1,235 in an en-US culture.
            this.PriceFormat = CurrencyUtil.HasDecimals(debtorClient._Currency) ?"n2":"n0";
            double endDiscAmount = 0d;
            // The total is built only when there are lines, the invoice has an end discount and
            // prices include VAT. It sums the InvoiceTotal of lines that carry their own
            // end-discount percent, skipping invisible BOM and subtotal lines. For example, lines
            // of 100 (5%) and 50 (0%) plus a subtotal give 100; otherwise the total stays 0.
            if (invTransLines !=null && invoiceClient._EndDiscountPct != 0 && invoiceClient._PricesInclVat == true)
            {
                foreach (var line in invTransLines)
                {
                    if (line._InvisibleBOM || line._Subtotal)
                        continue;
                    double lineAmount = line.InvoiceTotal;
                    if (line._EndDiscountPct != 0)
                        endDiscAmount += lineAmount;
                }
            }

            // The end-discount amount feeds the summation rows, so it must be computed before this
            // call.
            this._sumFieldLines = StandardReportUtility.CreateSumFieldLines(invoiceClient, debtorClient, company, endDiscAmount);
            this._text = messageClient != null ? messageClient._Text : null;
            // The invoice number is part of the FIK input, and the one result is assigned to both
            // the invoice and the debtor.
            invoiceClient._FIKCode = debtorClient._FIKCode = company.GenerateFIK(debtorClient._Account, invoiceClient._InvoiceNumber);
            this._country = StandardReportUtility.GetCountryName(debtorClient, company);
        }
        private CompanyClient _company;
        private DebtorClient _debtor;
        private DCOrder _orderClient;
        private DebtorInvoiceClient _invoiceClient;
        private byte[] _companyLogo;
        private string _reportName;
        private InvTransInvoice[] _invTransLines;
        private SummationFields[] _sumFieldLines;

        /// <summary>
        /// Public fields set only in the constructor. PriceFormat holds the format string chosen
        /// from the currency.
        /// </summary>
        public bool ShowTotal;
        public bool IsCreditNote;
        public string PriceFormat;

        public string _text;
        private string _country;

        [Reporting]
        public SummationFields[] InvoiceSumFields { get { return _sumFieldLines; } }

        [Reporting]
        public DebtorInvoiceClient InvoiceInfo { get { return _invoiceClient; } }

        [Reporting]
        public DCOrder OrderInfo { get { return _orderClient; } }

        [Reporting]
        public CompanyClient CompanyInfo { get { return _company; } }

        [Reporting]
        public DebtorClient DebtorInfo { get { return _debtor; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "Message", ResourceType = typeof(StandardReportClientText))]
        public string Message { get { return _text; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "Country", ResourceType = typeof(StandardReportClientText))]
        public string Country { get { return _country; } }

        public override string ToString()
        {
            return string.Format("{0} {1}", Localization.lookup("Invoice"), Localization.lookup("Source"));
        }
    }
}

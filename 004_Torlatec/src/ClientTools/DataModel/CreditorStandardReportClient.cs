/*
 * Assembles what a creditor standard report prints: company, creditor, invoice, order, inventory
 * lines, logo, summation lines, country and an optional message. The constructor first prepares
 * the creditor object itself by attaching the inventory lines and settling its currency. It then
 * derives the report name, number format, sum lines and country from the prepared creditor and the
 * company. The message constructor chains to the main one and adds the message afterwards.
 * ToString picks its caption from the report version number.
 */
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Controls;
using System.Windows;
using Torlatec.API.System;

namespace Torlatec.ClientTools.DataModel
{
    public class CreditorStandardReportClient : ICreditorStandardReport, IStandardReportClient
    {
        readonly CompanyClient _company;
        readonly CreditorClient _creditor;
        readonly byte[] _companyLogo;
        string _reportName;
        InvTransInvoice[] _invTransLines;
        CreditorOrderClient _orderClient;
        CreditorInvoiceClient _invoiceClient;
        SummationFields[] _sumFieldLines;
        string _country; 
        string _documentMessage;
        /// <summary>
        /// Standard .NET numeric format chosen in the constructor: "n2" for currencies with
        /// decimals and "n0" otherwise.
        /// </summary>
        public string PriceFormat;
        public int CreditorReportVersion;
        public bool IsCreditNote;
  
        [Display(Name = "ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }
        [Reporting]
        public CreditorClient CreditorInfo { get { return _creditor; } }
        [Reporting]
        public CompanyClient CompanyInfo { get { return _company; } }
        [Reporting]
        public CreditorInvoiceClient InvoiceInfo { get { return _invoiceClient; } }
        [Reporting]
        public SummationFields[] InvoiceSumFields { get { return _sumFieldLines; } }
        [Reporting]
        public CreditorOrderClient OrderInfo { get { return _orderClient; } }

        [Display(Name = "Country", ResourceType = typeof(StandardReportClientText))]
        public string Country { get { return _country; } }

        [Display(Name = "Message", ResourceType = typeof(StandardReportClientText))]
        public string Message { get { return _documentMessage; } }

        /// <summary>
        /// Mutates the passed creditor, so creditor and invoiceClient must not be null. The
        /// currency is settled before anything is derived, because the price format reads it and
        /// the utility calls below receive the prepared creditor.
        /// </summary>
        public CreditorStandardReportClient(CompanyClient company, CreditorClient creditor, CreditorInvoiceClient invoiceClient, InvTransInvoice[] invTransLines, CreditorOrderClient orderClient, byte[] logo, string reportName, int reportVersion, bool isCreditNote = false) 
        {
            _company = company;
            _creditor = creditor;
            _invoiceClient = invoiceClient;
            _invTransLines = invTransLines;
            _orderClient = orderClient;
            _companyLogo = logo;
            creditor.InventoryTransInvoice = _invTransLines;
            // An invoice currency of 0 counts as unset and falls back to the company currency,
            // while any nonzero invoice currency wins.
            creditor._Currency = _invoiceClient._Currency != 0 ? _invoiceClient._Currency : (Currencies)_company._Currency;
            _reportName = StandardReportUtility.GetLocalizedReportName(creditor, company, reportName);
            PriceFormat = CurrencyUtil.HasDecimals(creditor._Currency) ? "n2" : "n0";
            _sumFieldLines = StandardReportUtility.CreateSumFieldLines(invoiceClient, creditor, company, 0);
            this.CreditorReportVersion = reportVersion;
            _country = StandardReportUtility.GetCountryName(creditor, company);
            IsCreditNote = isCreditNote;
        }

        /// <summary>
        /// Runs the main constructor first, then stores the text returned by Message.
        /// </summary>
        public CreditorStandardReportClient(CompanyClient company, CreditorClient creditor, CreditorInvoiceClient invoiceClient, InvTransInvoice[] invTransLines, CreditorOrderClient orderClient, byte[] logo, string reportName, int reportVersion, string Message, bool isCreditNote = false)
            : this(company, creditor, invoiceClient, invTransLines, orderClient, logo, reportName, reportVersion, isCreditNote)
        {
            _documentMessage = Message;
        }
        /// <summary>
        /// Version 19 gives the requisition caption, 20 purchase order, 21 creditor pack note, and
        /// any other value purchase invoice, each followed by the localized word for source.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", CreditorReportVersion == 19 ? Localization.lookup("Requisition") :
                                            CreditorReportVersion == 20 ? Localization.lookup("PurchaseOrder") :
                                            CreditorReportVersion == 21 ? Localization.lookup("CreditorPackNote") : 
                                            Localization.lookup("PurchaseInvoice"), Localization.lookup("Source"));
        }
    }
}

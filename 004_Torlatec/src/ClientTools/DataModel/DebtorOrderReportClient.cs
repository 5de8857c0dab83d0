/*
 * Holds the data for a debtor order report. The constructor attaches the given orders to the
 * debtor, stores the company, logo, version and date, and resolves the localized report name.
 * Read-only properties then expose these to the report.
 */
using System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorOrderReportClient : IDebtorStandardReport, IStandardReportClient
    {
        public DebtorOrderReportClient(CompanyClient companyClient, DebtorClient debtorClient, DebtorOrderClient[] debtorOrders, byte[] logo, string report, int reportVersion, DateTime date)
        {
            this._company = companyClient;
            this._debtor = debtorClient;
            // Replaces Orders on the caller's debtor, so DebtorInfo carries the order list into
            // the report.
            this._debtor.Orders = debtorOrders;
            this._companyLogo = logo;
            this.ReportVersion = reportVersion;
            // The debtor and the company are passed along with the report key, so the resulting
            // name can differ per debtor and company.
            _reportName = StandardReportUtility.GetLocalizedReportName(debtorClient, companyClient, report);
            _defaultDate = date;
        }

        private CompanyClient _company;
        private DebtorClient _debtor;
        private byte[] _companyLogo;
        private string _reportName;
        private DateTime _defaultDate;
        private DateTime _dueDate;

        public int ReportVersion;

        [Reporting]
        public CompanyClient CompanyInfo { get { return _company; } }

        [Reporting]
        public DebtorClient DebtorInfo { get { return _debtor; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "DefaultDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime DefaultDate { get { return _defaultDate; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "DueDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime DueDate { get { return _dueDate; } }

        public override string ToString()
        {
            // Caption: the localized "Order" and "Source" texts joined by a space.
            return string.Format("{0} {1}", Localization.lookup("Order"),Localization.lookup("Source"));
        }
    }
}

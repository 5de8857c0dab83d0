/*
 * Holds the data for a debtor statement over a date range. The constructor stores the company,
 * debtor, both dates, logo and optional message, resolves the localized report name and writes a
 * FIK code onto the debtor. The properties expose these values read-only.
 */
using System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorStatementReportClient : IDebtorStandardReport, IStandardReportClient
    {
        public DebtorStatementReportClient(CompanyClient company, DebtorClient debtor, DateTime fromdate, DateTime todate, string reportName, byte[] logo, string message = null)
        {
            this._company = company;
            this._debtor = debtor;
            // Both dates are stored as given; the constructor does not check that fromdate comes
            // before todate.
            this._fromDate = fromdate;
            this._toDate = todate;
            this._companyLogo = logo;
            // The debtor and company are passed along with the reportName key, so the resolved
            // name can differ per debtor.
            _reportName = StandardReportUtility.GetLocalizedReportName(debtor, company, reportName);
            // Generated with invoice number 0 and written onto the caller's debtor, so DebtorInfo
            // carries it into the report.
            this._debtor._FIKCode = company.GenerateFIK(debtor._Account, 0);
            // A null or empty message leaves Message null.
            if (!string.IsNullOrEmpty(message))
                _text = message;
        }

        private CompanyClient _company;
        private DebtorClient _debtor;
        private DateTime _fromDate;
        private DateTime _toDate;
        private byte[] _companyLogo;
        private string _reportName;
        private string _text;

        [Reporting]
        public CompanyClient CompanyInfo { get { return _company; } }

        [Reporting]
        public DebtorClient DebtorInfo { get { return _debtor; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "FromDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime FromDate { get { return _fromDate; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ToDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime ToDate { get { return _toDate; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ReportMessage", ResourceType = typeof(StandardReportClientText))]
        public string Message { get { return _text; } }

        public override string ToString()
        {
            // Caption: the localized "Statement" and "Source" texts joined by a space.
            return string.Format("{0} {1}", Localization.lookup("Statement"), Localization.lookup("Source"));
        }
    }
}

/*
 * Holds the data for a debtor collection report. The constructor stores the company, debtor, date,
 * logo, interest flag, report name and optional message, then writes a FIK code onto the debtor.
 * Read-only properties expose these values to the report.
 */
using System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorCollectionReportClient : IDebtorStandardReport, IStandardReportClient
    {
        public DebtorCollectionReportClient(CompanyClient company, DebtorClient debtor, DateTime defaultDate, byte[] logo, bool isInterest, string reportName, string debtorMessage = null)
        {
            this._company = company;
            this._debtor = debtor;
            this._defaultDate = defaultDate;
            this._companyLogo = logo;
            this._isInterest = isInterest;
            this._reportName = reportName;
            // The FIK code is generated with invoice number 0 and written onto the caller's debtor
            // object, so DebtorInfo carries it into the report. The caller sees the change too.
            this._debtor._FIKCode = company.GenerateFIK(debtor._Account, 0);
            // A null or empty message leaves _text null, so Message returns null rather than an
            // empty string.
            if (!string.IsNullOrEmpty(debtorMessage))
                _text = debtorMessage;
        }

        private bool _isInterest;
        private string _reportName;
        private CompanyClient _company;
        private DebtorClient _debtor;
        private DateTime _defaultDate;
        private byte[] _companyLogo;
        private string _text;

        [Reporting]
        public CompanyClient CompanyInfo { get { return _company; } }

        [Reporting]
        public DebtorClient DebtorInfo { get { return _debtor; } }

        public bool IsInterest { get { return _isInterest; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "DefaultDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime DefaultDate { get { return _defaultDate; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }

        [System.ComponentModel.DataAnnotations.Display(Name = "ReportMessage", ResourceType = typeof(StandardReportClientText))]
        public string Message { get { return _text; } }

        public override string ToString()
        {
            // Caption for the report source: the localized "Payment" and "Source" texts joined by
            // one space.
            return string.Format("{0} {1}", Localization.lookup("Payment"), Localization.lookup("Source"));
        }
    }
}

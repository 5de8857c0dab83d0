/*
 * Holds the data for a debtor offer report. The constructor captures company, debtor, offers,
 * logo, report name and date, and read-only properties tagged for reporting and localized captions
 * expose them.
 */
using System;
using Torlatec.ClientTools.Controls;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorOfferReportClient : IDebtorStandardReport, IStandardReportClient
	{
        CompanyClient _company;
        DebtorClient _debtor;
        byte[] _companyLogo;
        string _reportName;
        DateTime _defaultDate;
        DateTime _dueDate;

        /// <summary>
        /// CompanyInfo and DebtorInfo return the very objects the caller passed in, not copies.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyInfo { get { return _company; } }

        [Reporting]
        public DebtorClient DebtorInfo { get { return _debtor; } }

        [Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }

        [Display(Name="ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [Display(Name = "DefaultDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime DefaultDate { get { return _defaultDate; } }

        [Display(Name = "DueDate", ResourceType = typeof(StandardReportClientText))]
        public DateTime DueDate { get { return _dueDate; } }

        /// <summary>
        /// Assigns debtorOffers to the Offers property of the given DebtorClient, so the caller's
        /// object changes too. A null debtorClient throws NullReferenceException at that
        /// assignment.
        /// </summary>
        public DebtorOfferReportClient(CompanyClient companyClient,
            DebtorClient debtorClient, 
            DebtorOfferClient[] debtorOffers, 
            byte[] logo,
            string reportName,
            DateTime date,
            byte[] waterMarkImage = null)
        {

            _company = companyClient;
            _debtor = debtorClient;
            _debtor.Offers = debtorOffers; 
            _companyLogo = logo;
            _reportName = reportName;
            _defaultDate = date;
        }

        /// <summary>
        /// Returns the localized words Offer and Source joined by one space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", Localization.lookup("Offer"), Localization.lookup("Source"));
        }
    }
}

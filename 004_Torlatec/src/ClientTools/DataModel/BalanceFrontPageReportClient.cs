/*
 * Wraps the data for a balance report front page: the company, its logo, the report name and a
 * list of balance field values passed as trailing constructor arguments. The Display and Reporting
 * properties expose these values to the report layout. ToString gives a localized caption built
 * from three looked-up words.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.API.System;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    public class BalanceFrontPageReportClient : IStandardBalanceReportClient, IStandardReportClient
    {
        CompanyClient _companyClient;
        byte[] _companyLogo;
        string _reportName;
        object[] _balanceFields;

        [Reporting]
        public CompanyClient CompanyInfo { get { return _companyClient; } }

        [Display(Name = "CompanyLogo", ResourceType = typeof(StandardReportClientText))]
        public byte[] CompanyLogo { get { return _companyLogo; } }

        [Display(Name = "ReportName", ResourceType = typeof(StandardReportClientText))]
        public string ReportName { get { return _reportName; } }

        [Display(Name = "FrontPageText", ResourceType = typeof(StandardReportClientText))]
        public string FrontPageText { get { return Convert.ToString(_balanceFields[0]); } }

        public BalanceFrontPageReportClient(CompanyClient companyClient, byte[] companyLogo, string reportName, params object[] balanceFields)
        {
            _companyClient = companyClient;
            _companyLogo = companyLogo;
            _reportName = reportName;
            _balanceFields = balanceFields;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", Localization.lookup("Balance"), Localization.lookup("FrontPage"), Localization.lookup("Source")); 
        }
    }
}

/*
 * Reuses the invoice report data source for QCP reports and adds only a version number, which
 * selects the caption.
 */
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorQCPReportClient : DebtorInvoiceReportClient
    {
        public DebtorQCPReportClient(CompanyClient company, DebtorClient debtorClient, DebtorInvoiceClient invoiceClient, InvTransInvoice[] invTransLines, DCOrder orderClient, byte[] logo, string report, int reportVersion, bool showTotal = true, DebtorMessagesClient messageClient = null) :
            base(company, debtorClient, invoiceClient, invTransLines, orderClient, logo, report, showTotal, false, messageClient)
        { QCPReportVersion = reportVersion; }

        public int QCPReportVersion;

                public override string ToString()
        {
            // Version 16 gives "Offer", 17 gives "OrderConfirmation", and any other value gives
            // "PackNote". For example, 17 yields the localized OrderConfirmation text followed by
            // " Source" text.
            string reportType = (QCPReportVersion == 16) ? Localization.lookup("Offer") : (QCPReportVersion == 17) ? Localization.lookup("OrderConfirmation") : Localization.lookup("PackNote");
            return string.Format("{0} {1}", reportType, Localization.lookup("Source"));
        }
    }
}

/*
 * Builds a picking list report from the same inputs as a debtor invoice report, reusing
 * DebtorInvoiceReportClient and changing only its description.
 */
using System.ComponentModel.Design;
using System.ComponentModel.DataAnnotations;
using Torlatec.API.System;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Enums;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorSalesPickingListReportClient : DebtorInvoiceReportClient
    {
        /// <summary>
        /// Forwards every argument to the base constructor in order, with the fixed value false
        /// inserted after showTotal.
        /// </summary>
        public DebtorSalesPickingListReportClient(CompanyClient company, DebtorClient debtorClient, DebtorInvoiceClient invoiceClient,
            InvTransInvoice[] invTransLines, DCOrder orderClient, byte[] logo, string report, bool showTotal = true, DebtorMessagesClient messageClient = null)
            : base(company, debtorClient, invoiceClient, invTransLines, orderClient, logo, report, showTotal, false, messageClient)
        {
        }

        /// <summary>
        /// Returns the localized PickingList and Source words joined by a space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", Localization.lookup("PickingList"), Localization.lookup("Source"));
        }
    }
}

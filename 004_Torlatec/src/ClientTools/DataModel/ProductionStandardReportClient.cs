/*
 * Bundles a production order, its lines, the company, a logo and a report name as the data source
 * of a production standard report. ToString returns a localized caption.
 */
using System.ComponentModel.DataAnnotations;
using Torlatec.API.System;
using Torlatec.Common;


namespace Torlatec.ClientTools.DataModel
{
    public class ProductionStandardReportClient : IProductionStandardReport, IStandardReportClient
    {
        readonly CompanyClient _company;
        readonly ProductionOrderClient _productionOrder;
        readonly byte[] _companyLogo;
        string _reportName;
        ProductionOrderLineClient _productionOrderLines;

        public CompanyClient CompanyInfo { get { return _company; } }

        public byte[] CompanyLogo { get { return _companyLogo; } }

        public ProductionOrderClient ProductionOrder { get { return _productionOrder; } }

        public string ReportName { get { return _reportName; } }
        
        /// <summary>
        /// Attaches the passed lines array to the order's Lines property, which changes the
        /// caller's order object, so prodcutionOrder must not be null. Afterwards the lines are
        /// reached through ProductionOrder.
        /// </summary>
        public ProductionStandardReportClient(CompanyClient company, ProductionOrderClient prodcutionOrder, ProductionOrderLineClient[] _productionOrderLines, byte[] logo, string reportName) 
        {
            _company = company; 
            _productionOrder = prodcutionOrder;
            _productionOrder.Lines = _productionOrderLines;
            _companyLogo = logo;
            _reportName = reportName;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Localization.lookup("Production"), Localization.lookup("Report"));
        }
    }
}

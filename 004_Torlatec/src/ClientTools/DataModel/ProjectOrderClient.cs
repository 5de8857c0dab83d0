/*
 * Wraps a project order row for the client using the debtor-side shape of an invoice: a debtor
 * account key, cost, margin and sales figures, an order group and an offer number. The account
 * name, the project name and the referenced debtor and order group come through ClientHelper on
 * each read, using the company id with the stored code. Settable properties write their field and
 * then raise a change notification. InvoiceLines holds debtor invoice lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "ProjectOrders", CanDelete = false, CanUpdate = true, CanInsert = false)]
    public class ProjectOrderClient : DCInvoiceClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// The type code for project orders differs from the values returned by the other invoice
        /// clients.
        /// </summary>
        public override byte __DCType() { return 12; }
        public override Type BaseEntityType() { return typeof(Torlatec.DataModel.ProjectOrder); }

        [Key]
        [NoSQL]
        public int PrimaryKeyId { get { return RowId; } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(GLTableText))]
        [Key]
        public string Account { get { return _DCAccount; } }
        [Display (Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); } }
        /// <summary>
        /// Reads the name of the project stored in _Project rather than the name of the debtor
        /// account, under a label taken from the project text resource.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(ProjectText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Display(Name = "CostValue", ResourceType = typeof(InventoryText))]
        public double CostValue { get { return _CostValue; } }
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return _Margin; } }
        /// <summary>
        /// Uses the same ratio as debtor invoices: (net - cost) * 100 / net, rounded to two
        /// decimals. For example, a net amount of 80 with a cost of 60 gives 25. A zero net amount
        /// gives 0.
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio { get { var nettoamount = _NetAmountCur; return nettoamount == 0 ? 0 : Math.Round(((nettoamount - _CostValue) * 100d) / nettoamount, 2); } }
        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        public double SalesValue { get { return _NetAmountCur; } }
        [Display(Name = "OrderGroup", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrderGroup))]
        public string OrderGroup
        {
            get { return _OrderGroup; }
            set { _OrderGroup = value; NotifyPropertyChanged("OrderGroup"); }
        }
        [Display(Name = "Offer", ResourceType = typeof(DCOrderText))]
        public int Offer { get { return _Offer; } set { _Offer = value; NotifyPropertyChanged("Offer"); } }

        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); } }
        [Reporting]
        public DebtorOrderGroupClient OrderGroupRef { get { return ClientHelper.GetRefClient<DebtorOrderGroupClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrderGroup), _OrderGroup); } }
        public IEnumerable<DebtorInvoiceLines> InvoiceLines { get; set; }
    }
}

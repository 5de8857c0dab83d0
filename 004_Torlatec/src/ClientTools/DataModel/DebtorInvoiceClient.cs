/*
 * Wraps a debtor invoice row for the client and exposes inherited invoice fields as labelled,
 * mostly read-only properties, including margin figures, stock and VAT flags and a payment link.
 * Editable properties write their backing field and then raise a change notification. Names and
 * the referenced debtor, delivery debtor, layout and order group clients are fetched on each read
 * through ClientHelper, using the company id with the stored code. DebtorDeliveryNoteClient
 * derives from this class and reuses all of it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.Common.User;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "DebtorInvoice", CanDelete = false, CanUpdate = true, CanInsert = false)]
    public class DebtorInvoiceClient : DCInvoiceClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Each invoice-like client returns a different type code here, and BaseEntityType names
        /// the matching entity type.
        /// </summary>
        public override byte __DCType() { return 1; }
        public override Type BaseEntityType() { return typeof(Torlatec.DataModel.DebtorInvoice); }

        [Key]
        [NoSQL]
        public int PrimaryKeyId { get { return RowId; } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [Key]
        public string Account { get { return _DCAccount; } }
        [Display (Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); } }
        [Display(Name = "CostValue", ResourceType = typeof(InventoryText))]
        public double CostValue { get { return _CostValue; } }
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return _Margin; } }
        /// <summary>
        /// Gives the profit share of the net amount as a percentage rounded to two places. For
        /// example, a net amount of 200 with a cost value of 150 gives (200 - 150) * 100 / 200 =
        /// 25. A zero net amount returns 0 instead of dividing by zero, and a cost above the net
        /// amount gives a negative ratio.
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio { get { var nettoamount = _NetAmountCur; return nettoamount == 0 ? 0 : Math.Round(((nettoamount - _CostValue) * 100d) / nettoamount, 2); } }
        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        public double SalesValue { get { return _NetAmountCur; } }
        [Display(Name = "DeliveryAccount", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        public string DeliveryAccount { get { return _DeliveryAccount; } }
        [Display(Name = "LayoutGroup", ResourceType = typeof(DCAccountText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorLayoutGroup))]
        public string LayoutGroup
        {
            get { return _LayoutGroup; }
            set { _LayoutGroup = value; NotifyPropertyChanged("LayoutGroup"); }
        }
        [Display(Name = "PricesInclVat", ResourceType = typeof(DCAccountText))]
        public bool PricesInclVat { get { return _PricesInclVat; } }
        /// <summary>
        /// Turns the stored no-item-update flag into a positive flag by inverting it.
        /// </summary>
        [Display(Name = "StockUpdate", ResourceType = typeof(DCInvoiceText))]
        public bool StockUpdate { get { return !_NoItemUpdate; } }
        [Display(Name = "PackNote", ResourceType = typeof(DCOrderText))]
        public int PackNote { get { return _PackNote; } set { _PackNote = value; NotifyPropertyChanged("PackNote"); } }
        [Display(Name = "OrderGroup", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrderGroup))]
        public string OrderGroup
        {
            get { return _OrderGroup; }
            set { _OrderGroup = value; NotifyPropertyChanged("OrderGroup"); }
        }
        [Display(Name = "Offer", ResourceType = typeof(DCOrderText))]
        public int Offer { get { return _Offer; } set { _Offer = value; NotifyPropertyChanged("Offer"); } }
        [Display(Name = "MobilePayLink", ResourceType = typeof(DCInvoiceText))]
        public string MobilePayLink
        {
            get
            {
                // A zero number means it has not been resolved yet, so it is filled from the
                // company record. If the company cannot be found, the property returns null and
                // caches nothing, so the lookup runs again on the next read. A company number of 0
                // also leaves the field at 0, which repeats the lookup on every read.
                if (_mobileNumber == 0)
                {
                    var company = Company.Get(_CompanyId);
                    if (company == null)
                        return null;
                    _mobileNumber = company._MobilePay;
                }
                // A zero or negative number produces no link.
                if (_mobileNumber > 0)
                {
                    var amount = _Total;
                    var invNr = _InvoiceNumber;
                    // A link is built only for a nonzero total and a positive invoice number; the
                    // amount is formatted with the invariant culture and the comment text is
                    // URL encoded.
                    if (amount != 0 && invNr > 0)
                    {
                        // The comment text is the localized word for invoice followed directly by
                        // the number, with no separator between them.
                        return "https://mobilepay.dk/erhverv/betalingslink/betalingslink-svar?phone=" + _mobileNumber + "&amount=" + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&comment=" + Uri.EscapeDataString(Torlatec.ClientTools.Localization.lookup("Invoice") + invNr) + "&lock=1";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Each reporting reference is looked up again through ClientHelper on every read of its
        /// property.
        /// </summary>
        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); } }
        [Reporting]
        public DebtorClient DeliveryDebtor { get { return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Torlatec.DataModel.Debtor), _DeliveryAccount); } }
        [Reporting]
        public DebtorLayoutGroupClient Layout { get { return ClientHelper.GetRefClient<DebtorLayoutGroupClient>(_CompanyId, typeof(Torlatec.DataModel.DebtorLayoutGroup), _LayoutGroup); } }
        [Reporting]
        public DebtorOrderGroupClient OrderGroupRef { get { return ClientHelper.GetRefClient<DebtorOrderGroupClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrderGroup), _OrderGroup); } }
        public IEnumerable<DebtorInvoiceLines> InvoiceLines { get; set; }
    }
}

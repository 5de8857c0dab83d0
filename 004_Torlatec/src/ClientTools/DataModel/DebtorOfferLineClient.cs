/*
 * Binds one line of a customer offer to the client. The line links to its DebtorOffer master by an
 * int number and a row id, and Name, Account and Offer resolve that master from the row id first
 * and the number second. Computed sales value, cost value, margin and margin ratio are added on
 * top. Setting Margin or MarginRatio hands the target value to base methods that set the price.
 * Purchase account and employee keys each come with a name lookup that is notified when the key is
 * set.
 */
namespace Torlatec.ClientTools.DataModel
{
    using System;
    using Torlatec.Common;
    using Torlatec.Common.User;
    using System.ComponentModel.DataAnnotations;
    using Torlatec.Common.Utility;
    using Torlatec.DataModel;

    [ClientTable(LabelKey = "OfferLine")]
    public class DebtorOfferLineClient : DCOrderLineClient, TorlatecChildEntity, IDefaultValues
    {
        public override byte __DCType() { return (byte)DCType.DebtorOffer; }
        public Type BaseEntityType() { return typeof(Torlatec.DataModel.DebtorOfferLine); }
        public Type GetMaster() { return typeof(DebtorOfferClient); }
        public void OnInit(DefaultValuesFiller parm) { }
        /// <summary>
        /// Import handling here only calls setImport; no company or storage lookup is made.
        /// </summary>
        public void PostImport(DefaultValuesFiller parm) { setImport(); }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOffer))]
        [Display(Name = "OfferNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public int OrderNumber
        {
            get
            {
                // With a row id but no number, the key text from the DebtorOffer cache is
                // converted with Convert.ToInt32, which gives 0 for a null string.
                var rowid = OrderRowId;
                if (rowid != 0 && _OrderNumber == 0)
                    return Convert.ToInt32(ClientHelper.GetKey(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), rowid));
                return _OrderNumber;
            }
            set
            {
                // The number is stored as given. Name is notified because its lookup can fall back
                // to this number.
                _OrderNumber = value;
                NotifyPropertyChanged("OfferNumber");
                NotifyPropertyChanged("Name");
                // The key lookup needs the string form of the number. The row id is cleared when
                // the offer is not found.
                var rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), NumberConvert.ToString(value));
                _OrderRowId = rec != null ? ((IRowId)rec).RowId : 0;
            }
        }

        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public double SalesValue { get { var v = _SalesValue; return (v == 0) ? _Amount : v; } }
        [Display(Name = "CostValue", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public double CostValue { get { return costvalue(); } }
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return (SalesValue - costvalue()); } set { setPriceOnMargin(value); } }
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio
        {
            get
            {
                // The margin is given as a percentage of sales value, rounded to 2 places: (200 -
                // 150) * 100 / 200 = 25. A zero sales value returns 0 rather than dividing by
                // zero. Setting the ratio passes it to setPriceOnRatio.
                double price = SalesValue;
                return (price == 0) ? 0d : Math.Round(((price - CostValue) * 100) / price, 2);
            }
            set { setPriceOnRatio(value); }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name
        {
            get
            {
                if (OrderRowId != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), OrderRowId);
                if (_OrderNumber != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string Account
        {
            get
            {
                IdKey rec;
                // Reads the debtor account from the offer, resolved by row id first and then
                // number. A missing record, or one that is not a DCOrder, gives null.
                if (OrderRowId != 0)
                    rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), OrderRowId);
                else if (_OrderNumber != 0)
                    rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), NumberConvert.ToString(_OrderNumber));
                else return null;
                return (rec as Torlatec.DataModel.DCOrder)?._DCAccount;
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "RevenueAccount", ResourceType = typeof(DCOrderText))]
        public string PostingAccount { get { return _PostingAccount; } set { _PostingAccount = value; NotifyPropertyChanged("PostingAccount"); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem), CacheFilter = typeof(InvItemSalesCacheFilter))]
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public override string Item
        {
            get
            {
                return _Item;
            }
            set
            {
                // Only a real change raises notices. Decimals is notified alongside Item.
                if (_Item != value)
                {
                    _Item = value;
                    NotifyPropertyChanged("Item");
                    NotifyPropertyChanged("Decimals");
                }
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        [Display(Name = "PurchaseAccount", ResourceType = typeof(InventoryText))]
        public string PurchaseAccount
        {
            get
            {
                return _PurchaseAccount;
            }
            set
            {
                // PurchaseName is notified here because it is looked up from _PurchaseAccount.
                // Both notices fire even when the value is unchanged.
                _PurchaseAccount = value;
                NotifyPropertyChanged("PurchaseAccount");
                NotifyPropertyChanged("PurchaseName");
            }
        }
        [Display(Name = "Purchaser", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string PurchaseName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Creditor), _PurchaseAccount); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get
            {
                return _Employee;
            }
            set
            {
                // KeyEqual guards the change. EmployeeName follows because its lookup uses
                // _Employee.
                if (!ClientHelper.KeyEqual(_Employee, value))
                {
                    _Employee = value;
                    NotifyPropertyChanged("Employee");
                    NotifyPropertyChanged("EmployeeName");
                }
            }
        }
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Reporting]
        public CreditorClient PurchaseAccountRef { get { return _PurchaseAccountRef; } }

        [Reporting]
        public DebtorOfferClient Offer
        {
            get
            {
                // Returns the cached offer client by row id, then by number, else null.
                if (OrderRowId != 0)
                    return ClientHelper.GetRefClient<DebtorOfferClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), OrderRowId);
                else if (_OrderNumber != 0)
                    return ClientHelper.GetRefClient<DebtorOfferClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOffer), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }
    }
}

/*
 * Binds one line of a production order to the client. The master is a ProductionOrder reached by
 * number or row id, and Name, ProdItem and Production all try the row id first. Each line carries
 * a storage value chosen from the ProductionRegister list, a consumed quantity and an issue
 * posting account. It also holds employee and purchase account keys and two report-as-finished
 * flags. Setters notify the property and any name or quantity computed from it.
 */
namespace Torlatec.ClientTools.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using Torlatec.Common;
    using Torlatec.Common.User;
    using Torlatec.Common.Utility;
    using Torlatec.DataModel;

    [ClientTable(LabelKey = "ProductionLines")]
    public class ProductionOrderLineClient : DCOrderLineClient, TorlatecChildEntity, IDefaultValues
    {
        public override byte __DCType() { return (byte)DCType.Production; }
        public Type BaseEntityType() { return typeof(Torlatec.DataModel.ProductionOrderLine); }
        public Type GetMaster() { return typeof(ProductionOrderClient); }
        public void OnInit(DefaultValuesFiller parm) { }
        /// <summary>
        /// Import handling here only calls setImport.
        /// </summary>
        public void PostImport(DefaultValuesFiller parm) { setImport(); }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.ProductionOrder))]
        [Display(Name = "ProductionNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public string OrderNumber
        {
            get
            {
                // With a row id but no number, the key text is read from the ProductionOrder
                // cache; otherwise the stored int is turned into text.
                var rowid = OrderRowId;
                if (rowid != 0 && _OrderNumber == 0)
                    return ClientHelper.GetKey(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), rowid);
                return NumberConvert.ToString(_OrderNumber);
            }
            set
            {
                // The text is parsed into the int field. Name is notified, then the row id is
                // looked up from the same text.
                _OrderNumber = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("OrderNumber");
                NotifyPropertyChanged("Name");
                // The row id is taken from the matching order. When no order matches, the row id
                // is cleared.
                var rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), value);
                if (rec != null)
                    _OrderRowId = ((IRowId)rec).RowId;
                else
                    _OrderRowId = 0;
            }
        }

        public int OrderNumberOrg
        {
            get
            {
                // Returns the stored number when nonzero. Otherwise it parses the OrderNumber
                // text, which for a row-id-only line comes from the cache.
                if (_OrderNumber == 0)
                    return (int)NumberConvert.ToInt(OrderNumber);
                return _OrderNumber;
            }
        }

        [Display(Name = "CostValue", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public double CostValue { get { return costvalue(); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "ItemIssueAccount", ResourceType = typeof(DCOrderText))]
        public string PostingAccount
        {
            get
            {
                return _PostingAccount;
            }
            set
            {
                _PostingAccount = value;
                NotifyPropertyChanged("PostingAccount");
            }
        }

        [AppEnum(EnumName = "ProductionRegister")]
        [Display(Name = "Storage", ResourceType = typeof(DCOrderText))]
        public String Storage { get { return AppEnums.ProductionRegister.ToString((int)_Storage); } set { if (value == null) return; var val = (Torlatec.DataModel.StorageRegister)AppEnums.ProductionRegister.IndexOf(value); if (val != _Storage) { _Storage = val; NotifyPropertyChanged("Storage"); } } }

        [Display(Name = "Consumed", ResourceType = typeof(DCOrderText))]
        public double QtyDelivered { get { return _QtyDelivered; } set { _QtyDelivered = value; NotifyPropertyChanged("QtyDelivered"); NotifyPropertyChanged("Remaining"); } }
        [Display(Name = "Name", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string Name
        {
            get
            {
                // The row id is tried first, then the number; with neither set the result is null.
                if (OrderRowId != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), OrderRowId);
                if (_OrderNumber != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Display(Name = "ProdItem", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string ProdItem
        {
            get
            {
                // Reads the produced item from the resolved order. It gives null when no order is
                // found or the record is not a ProductionOrder.
                IdKey rec;
                if (OrderRowId != 0)
                    rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), OrderRowId);
                else if (_OrderNumber != 0)
                    rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), NumberConvert.ToString(_OrderNumber));
                else return null;
                return (rec as Torlatec.DataModel.ProductionOrder)?._ProdItem;
            }
        }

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
                // KeyEqual guards the change. EmployeeName is notified because its lookup uses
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

        [Display(Name = "ReportAsFinished", ResourceType = typeof(InvJournalLineLineText))]
        public bool ReportAsFinished { get { return _ReportAsFinished; } set { _ReportAsFinished = value; NotifyPropertyChanged("ReportAsFinished"); } }

        [Display(Name = "ReportAsFinishedDeep", ResourceType = typeof(InvJournalLineLineText))]
        public bool ReportAsFinishedDeep { get { return _ReportAsFinishedDeep; } set { _ReportAsFinishedDeep = value; NotifyPropertyChanged("ReportAsFinishedDeep"); } }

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
                // PurchaseName is notified because its lookup uses _PurchaseAccount. This happens
                // on every set, changed or not.
                _PurchaseAccount = value;
                NotifyPropertyChanged("PurchaseAccount");
                NotifyPropertyChanged("PurchaseName");
            }
        }
        [Display(Name = "Purchaser", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string PurchaseName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Creditor), _PurchaseAccount); } }

        [Reporting]
        public CreditorClient PurchaseAccountRef { get { return _PurchaseAccountRef; } }

        [Reporting]
        public ProductionOrderClient Production
        {
            get
            {
                // Returns the cached production order client by row id, then by number, else null.
                if (OrderRowId != 0)
                    return ClientHelper.GetRefClient<ProductionOrderClient>(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), OrderRowId);
                else if (_OrderNumber != 0)
                    return ClientHelper.GetRefClient<ProductionOrderClient>(CompanyId, typeof(Torlatec.DataModel.ProductionOrder), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }
    }
}

/*
 * Binds one purchase order line to the client grid and to reports. The line is tied to its
 * CreditorOrder master through both an order number and a row id. The order name, creditor account
 * and order object are all worked out from whichever of the two is set, with the row id tried
 * first. Setters raise a change notice for the property and for any NoSQL value computed from it,
 * so bound views refresh dependent columns. Project, category, task and workspace keys link the
 * line to project data, and the Reporting properties turn those keys into client objects through
 * ClientHelper for the line's CompanyId.
 */
namespace Torlatec.ClientTools.DataModel
{
    using System;
    using Torlatec.Common;
    using Torlatec.Common.User;
    using System.ComponentModel.DataAnnotations;
    using Torlatec.Common.Utility;
    using Torlatec.DataModel;

    [ClientTable(LabelKey = "PurchaseLines")]
    public class CreditorOrderLineClient : DCOrderLineClient, TorlatecChildEntity, IDefaultValues
    {
        public override byte __DCType() { return (byte)DCType.CreditorOrder; }
        public Type BaseEntityType() { return typeof(Torlatec.DataModel.CreditorOrderLine); }
        public Type GetMaster() { return typeof(CreditorOrderClient); }
        public void OnInit(DefaultValuesFiller parm) { }
        /// <summary>
        /// After an import, the line's storage is copied from the company's purchase line storage
        /// and then setImport runs. When no company is found for parm.api.CompanyId, neither step
        /// happens: the imported storage is kept and setImport is not called.
        /// </summary>
        public void PostImport(DefaultValuesFiller parm)
        {
            var comp = Torlatec.DataModel.Company.Get(parm.api.CompanyId);
            if (comp != null)
            {
                _Storage = comp._PurchaseLineStorage;
                setImport();
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.CreditorOrder))]
        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public string OrderNumber
        {
            get
            {
                // Lines loaded by row id can have a row id but no number, for example OrderRowId
                // 57 with _OrderNumber 0. For those, the key text is read from the CreditorOrder
                // cache by row id. In every other case the stored int is turned back into text.
                var rowid = OrderRowId;
                if (rowid != 0 && _OrderNumber == 0)
                    return ClientHelper.GetKey(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), rowid);
                return NumberConvert.ToString(_OrderNumber);
            }
            set
            {
                // The text is parsed into the int field first. Name is notified as well, because
                // its lookup can fall back to the order number.
                _OrderNumber = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("OrderNumber");
                NotifyPropertyChanged("Name");
                // The row id is taken from the matching order. When no order matches, the row id
                // is cleared.
                var rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), value);
                _OrderRowId = rec != null ? ((IRowId)rec).RowId : 0;
            }
        }

        /// <summary>
        /// Gives the order number as an int. A nonzero stored number is returned as is. Otherwise
        /// the OrderNumber getter's text is parsed, so a line that only has a row id gets its
        /// number through the cache lookup.
        /// </summary>
        public int OrderNumberOrg
        {
            get
            {
                if (_OrderNumber == 0)
                    return (int)NumberConvert.ToInt(OrderNumber);
                return _OrderNumber;
            }
        }

        [Display(Name = "ReceiveNow", ResourceType = typeof(DCOrderText))]
        public double QtyNow { get { return _QtyNow; } set { _QtyNow = value; NotifyPropertyChanged("QtyNow"); } }
        [Display(Name = "QtyReceived", ResourceType = typeof(DCOrderText))]
        public double QtyDelivered { get { return _QtyDelivered; } set { _QtyDelivered = value; NotifyPropertyChanged("QtyDelivered"); NotifyPropertyChanged("Remaining"); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "CostAccount", ResourceType = typeof(DCOrderText))]
        public string PostingAccount { get { return _PostingAccount; } set { _PostingAccount = value; NotifyPropertyChanged("PostingAccount"); } }

        [AppEnum(EnumName = "StorageRegisterPurchage")]
        [Display(Name = "Storage", ResourceType = typeof(DCOrderText))]
        public string Storage { get { return AppEnums.StorageRegisterPurchage.ToString((int)_Storage); } set { if (value == null) return; var val = (Torlatec.DataModel.StorageRegister)AppEnums.StorageRegisterPurchage.IndexOf(value); if (val != _Storage) { _Storage = val; NotifyPropertyChanged("Storage"); } } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem), CacheFilter = typeof(InvItemPurchaseCacheFilter))]
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public override string Item
        {
            get
            {
                return _Item;
            }
            set
            {
                // Only a real change raises notices. Decimals is notified alongside Item so bound
                // views re-read it for the new item.
                if (_Item != value)
                {
                    _Item = value;
                    NotifyPropertyChanged("Item");
                    NotifyPropertyChanged("Decimals");
                }
            }
        }
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name
        {
            get
            {
                // The row id is tried first, then the stored number. When neither is set the
                // result is null.
                if (OrderRowId != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), OrderRowId);
                if (_OrderNumber != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        [Display(Name = "CAccount", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string Account
        {
            get
            {
                // Resolves the order the same way as Name, then reads its creditor account. A
                // missing order, or a record that is not a DCOrder, gives null through the ?.
                // access.
                IdKey rec;
                if (OrderRowId != 0)
                    rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), OrderRowId);
                else if (_OrderNumber != 0)
                    rec = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), NumberConvert.ToString(_OrderNumber));
                else return null;
                return (rec as Torlatec.DataModel.DCOrder)?._DCAccount;
            }
        }

        /// <summary>
        /// Exposed through the read-only TaskSource property; this class never assigns it.
        /// </summary>
        public object taskSource;
        string customerItemNumber;

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PrCategory
        {
            get
            {
                return _PrCategory;
            }
            set
            {
                // KeyEqual decides whether the category really changed. CategoryName is notified
                // too, because it is looked up from _PrCategory.
                if (!ClientHelper.KeyEqual(_PrCategory, value))
                {
                    _PrCategory = value;
                    NotifyPropertyChanged("PrCategory");
                    NotifyPropertyChanged("CategoryName");
                }
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.ProjectTask))]
        [Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]
        public string Task
        {
            get
            {
                return _Task;
            }
            set
            {
                // The task is stored and notified on every set, even when the value is unchanged.
                _Task = value;
                NotifyPropertyChanged("Task");
            }
        }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        public string Project
        {
            get
            {
                return _Project;
            }
            set
            {
                // ProjectName is notified with Project because its name lookup uses _Project.
                if (_Project != value)
                {
                    _Project = value;
                    NotifyPropertyChanged("Project");
                    NotifyPropertyChanged("ProjectName");
                }
            }
        }
        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Display(Name = "SalesPrice", ResourceType = typeof(DCOrderText))]
        public double SalesPrice { get { return _SalesPrice; } set { _SalesPrice = value; NotifyPropertyChanged("SalesPrice"); } }

        [Display(Name = "Number", ResourceType = typeof(InvItemAccountNameText))]
        public string CustomerItemNumber
        {
            get { return customerItemNumber; }
            set
            {
                customerItemNumber = value;
                NotifyPropertyChanged("CustomerItemNumber");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.PrWorkSpace))]
        [Display(Name = "WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace
        {
            get
            {
                return _WorkSpace;
            }
            set
            {
                if (!ClientHelper.KeyEqual(_WorkSpace, value))
                {
                    _WorkSpace = value;
                    NotifyPropertyChanged("WorkSpace");
                }
            }
        }
        public object TaskSource { get { return taskSource; } }

        [Reporting]
        public CreditorOrderClient Order
        {
            get
            {
                // Returns the cached client object for the master, looked up by row id first, then
                // by number, else null.
                if (OrderRowId != 0)
                    return ClientHelper.GetRefClient<CreditorOrderClient>(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), OrderRowId);
                else if (_OrderNumber != 0)
                    return ClientHelper.GetRefClient<CreditorOrderClient>(CompanyId, typeof(Torlatec.DataModel.CreditorOrder), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // Finds the project first; with no project the result is null. If the cached
                // record is a Project data object, its FindTask looks up _Task. Otherwise the task
                // is fetched through GetServerRef relative to that record.
                var proj = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Project), _Project);
                if (proj != null)
                {
                    var project = proj as Torlatec.DataModel.Project;
                    if (project != null)
                        return project.FindTask(_Task);
                    else
                        return (ProjectTaskClient)ClientHelper.GetServerRef<ProjectTaskClient>(proj, typeof(Torlatec.DataModel.ProjectTask), _Task);
                }
                return null;
            }
        }
    }
}

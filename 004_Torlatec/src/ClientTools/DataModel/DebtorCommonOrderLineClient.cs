/*
 * Client-side base for debtor order lines. It adds computed values that are not stored (sales
 * value, cost value, margin, margin ratio, and names and references looked up through
 * ClientHelper) and wraps the inherited underscore fields in setters that raise change
 * notifications. Subclasses supply RefMaster, the master entity type that Name and Account use to
 * find the owning order, trying OrderRowId first and then the numeric order number. Setting Margin
 * or MarginRatio hands off to inherited price-setting routines instead of storing the value.
 * PostImport takes the storage register from the company record of the API's CompanyId when a line
 * is imported or copied.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public abstract class DebtorCommonOrderLineClient : DCOrderLineClient, IDefaultValues
    {
        /// <summary>
        /// Backing field declared in this class itself, unlike the inherited underscore fields that
        /// the other properties wrap.
        /// </summary>
        private string customerItemNumber;

        /// <summary>
        /// Gets reference master
        /// </summary>
        public abstract Type RefMaster();

        /// <summary>
        /// Handles initialization an entity after creation
        /// </summary>
        /// <param name="parm"></param>
        public void OnInit(DefaultValuesFiller parm)
        {
        }

        /// <summary>
        /// Sets default values when an entity is imported or copied
        /// </summary>
        /// <param name="parm"></param>
        public void PostImport(DefaultValuesFiller parm)
        {
            // The lookup uses the CompanyId of the API passed in the filler, not the line's own
            // CompanyId.
            var company = Company.Get(parm.api.CompanyId);
            // The storage default and setImport both run only when the company is found; otherwise
            // the line is left as it was.
            if (company != null)
            {
                _Storage = company._OrderLineStorage;
                setImport();
            }
        }

        /// <summary>
        /// Gets sales value
        /// </summary>
        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]  
        [NoSQL]
        public double SalesValue
        {
            get
            {
                // A stored sales value of exactly zero falls back to the line amount, e.g.
                // _SalesValue 0 and _Amount 250 gives 250; any non-zero value wins.
                if (_SalesValue == 0d) return _Amount;
                return _SalesValue;
            }
        }
        [Display(Name = "CostValue", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public double CostValue
        {
            get
            {
                return costvalue();
            }
        }

        /// <summary>
        /// Gets or sets margin
        /// </summary>
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin
        {
            get
            {
                // Both operands are computed on each read, e.g. SalesValue 250 and CostValue 180
                // give a margin of 70.
                return SalesValue - CostValue;
            }
            set
            {
                // The value is not stored; setPriceOnMargin reprices the line, and a later read
                // recomputes the margin from the new sales value.
                setPriceOnMargin(value);
            }
        }

        /// <summary>
        /// Gets or sets ratio
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio
        {
            get
            {
                var sv = SalesValue;
                // Guards the division below; a line with no sales value reports a ratio of 0
                // rather than dividing by zero.
                if (sv == 0d) return 0;
                // Percentage of sales value rounded to two decimals, e.g. sales 250 and cost 180
                // give (70 * 100) / 250 = 28.00.
                return Math.Round((((sv - CostValue) * 100) / sv), 2);
            }
            set
            {
                // Like Margin, the ratio is not stored; setPriceOnRatio adjusts the price, and the
                // getter derives the ratio again from it.
                setPriceOnRatio(value);
            }
        }

        /// <summary>
        /// Gets or sets quantity now
        /// </summary>
        [Display(Name = "DeliverNow", ResourceType = typeof(DCOrderText))]
        public double QtyNow
        {
            get { return _QtyNow; }
            set
            {
                // There is no equality check, so every assignment raises a notification, even with
                // the same value.
                _QtyNow = value;
                NotifyPropertyChanged("QtyNow");
            }
        }

        /// <summary>
        /// Gets or sets posting account
        /// </summary>
        [Display(Name = "RevenueAccount", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable=typeof(GLAccount))]
        public string PostingAccount
        {
            get => _PostingAccount;
            set
            {
                _PostingAccount = value;
                NotifyPropertyChanged("PostingAccount");
            }
        }

        /// <summary>
        /// Gets or sets the storage
        /// </summary>
        [Display(Name = "Storage", ResourceType = typeof(DCOrderText))]     
        [AppEnum(EnumName = "StorageRegister")]
        public string Storage
        {
            get
            {
                // The enum value's integer is the index into the StorageRegister app enum, whose
                // text at that index is shown.
                return AppEnums.StorageRegister.ToString((int)_Storage);
            }
            set
            {
                // Null is ignored, so clearing the bound text keeps the current storage setting.
                if (value == null)
                    return;
                // Maps the display text back to its position in the app enum and casts that
                // position to the enum.
                var val = (Torlatec.DataModel.StorageRegister)AppEnums.StorageRegister.IndexOf(value);
                // Notifies only on a real change, so setting the current text again raises no
                // event.
                if (val != _Storage)
                {
                    _Storage = val;
                    NotifyPropertyChanged("Storage");
                }
            }
        }

        /// <summary>
        /// Gets or sets quantity delivered
        /// </summary>
        [Display(Name = "QtyDelivered", ResourceType = typeof(DCOrderText))]     
        public double QtyDelivered
        {
            get => _QtyDelivered;
            set
            {
                _QtyDelivered = value;
                NotifyPropertyChanged("QtyDelivered");
                // Remaining is announced as well, so that views bound to it re-read it after the
                // delivered quantity changes.
                NotifyPropertyChanged("Remaining");
            }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]     
        [NoSQL]
        public string Name
        {
            get
            {
                // The master row id is preferred; the order number is converted to its string key
                // only when no row id is set, and null is returned when neither is set.
                if (OrderRowId!=0)
                    return ClientHelper.GetName(CompanyId, RefMaster(), OrderRowId);
                else if (_OrderNumber!=0)
                    return ClientHelper.GetName(CompanyId, RefMaster(), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }

        /// <summary>
        /// Gets the debtor account
        /// </summary>
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]     
        [NoSQL]
        [ForeignKey(ForeignKeyTable=typeof(Debtor))]
        public string Account
        {
            get
            {
                IdKey rec;
                if (OrderRowId != 0)
                    rec = ClientHelper.GetRef(CompanyId, RefMaster(), OrderRowId);
                else if (_OrderNumber != 0)
                    rec = ClientHelper.GetRef(CompanyId, RefMaster(), NumberConvert.ToString(_OrderNumber));
                else
                    return null;
                // Yields null when the lookup finds nothing or the record is not a DCOrder.
                return (rec as DCOrder)?._DCAccount;
            }
        }

        /// <summary>
        /// Gets or sets the employee
        /// </summary>
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]     
        [ForeignKey(ForeignKeyTable=typeof(Employee))]
        public string Employee
        {
            get => _Employee;
            set
            {
                // An unchanged key, as judged by KeyEqual, returns early and raises no
                // notifications.
                if (ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                // EmployeeName is computed from _Employee, so it is announced too.
                NotifyPropertyChanged("EmployeeName");
            }
        }

        /// <summary>
        /// Gets the employee name
        /// </summary>
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]     
        [NoSQL]
        public string EmployeeName => ClientHelper.GetName(CompanyId, typeof(Employee), _Employee);

        /// <summary>
        /// Gets or sets the item number
        /// </summary>
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]     
        [ForeignKey(ForeignKeyTable=typeof(InvItem), CacheFilter = typeof(InvItemSalesCacheFilter))]
        public override string Item
        {
            get { return _Item; }
            set
            {
                // Uses plain string equality here, whereas the key setters in this class use
                // ClientHelper.KeyEqual.
                if (_Item == value)
                    return;
                _Item = value;
                NotifyPropertyChanged("Item");
                // Decimals is announced with Item, so anything bound to it refreshes when the item
                // changes.
                NotifyPropertyChanged("Decimals");
            }
        }

        /// <summary>
        /// Gets or sets the purchase account name
        /// </summary>
        [Display(Name = "PurchaseAccount", ResourceType = typeof(InventoryText))]     
        [ForeignKey(ForeignKeyTable=typeof(Creditor))]
        public string PurchaseAccount
        {
            get => _PurchaseAccount;
            set
            {
                // No equality check; both the account and the creditor name computed from it are
                // announced on every assignment.
                _PurchaseAccount = value;
                NotifyPropertyChanged("PurchaseAccount");
                NotifyPropertyChanged("PurchaseName");
            }
        }

        /// <summary>
        /// Gets the purchaser
        /// </summary>
        [Display(Name = "Purchaser", ResourceType = typeof(InventoryText))]     
        [NoSQL]
        public string PurchaseName
        {
            get => ClientHelper.GetName(CompanyId, typeof(Creditor), _PurchaseAccount);
        }

        /// <summary>
        /// Gets or sets the project category
        /// </summary>
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]     
        [ForeignKey(ForeignKeyTable=typeof(PrCategory))]
        public string PrCategory
        {
            get => _PrCategory;
            set
            {
                // Same early-return rule as Employee; CategoryName is computed from this key and
                // is announced with it.
                if (ClientHelper.KeyEqual(_PrCategory, value))
                    return;
                _PrCategory = value;
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
            }
        }

        /// <summary>
        /// Gets the project task
        /// </summary>
        [Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]     
        [ForeignKey(ForeignKeyTable=typeof(ProjectTask))]
        public string Task => _Task;

        /// <summary>
        /// Gets the category name
        /// </summary>
        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]     
        [NoSQL]
        public string CategoryName => ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory);

        /// <summary>
        /// Gets the project
        /// </summary>
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]     
        [ForeignKey(ForeignKeyTable=typeof(Project))]
        public string Project => _Project;

        /// <summary>
        /// Gets the project name
        /// </summary>
        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]     
        [NoSQL]
        public string ProjectName => ClientHelper.GetName(CompanyId, typeof(Project), _Project);

        [Display(Name = "Number", ResourceType = typeof(InvItemAccountNameText))]
        public string CustomerItemNumber
        {
            get => customerItemNumber;
            set
            {
                customerItemNumber = value;
                NotifyPropertyChanged("CustomerItemNumber");
            }
        }

        /// <summary>
        /// Gets or sets the work space
        /// </summary>
        [Display(Name="WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        [ForeignKey(ForeignKeyTable = typeof(PrWorkSpace))]
        public string WorkSpace
        {
            get => _WorkSpace;
            set
            {
                // Only WorkSpace is announced, since nothing in this class is computed from it.
                if (ClientHelper.KeyEqual(_WorkSpace, value))
                    return;
                _WorkSpace = value;
                NotifyPropertyChanged("WorkSpace");
            }
        }

        /// <summary>
        /// Gets creditor reference
        /// </summary>
        [Reporting]
        public CreditorClient PurchaseAccountRef => _PurchaseAccountRef;

        /// <summary>
        /// Gets project reference
        /// </summary>
        [Reporting]
        public ProjectClient ProjectRef => ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project);

        /// <summary>
        /// Gets project category reference
        /// </summary>
        [Reporting]
        public PrCategoryClient PrCategoryRef => ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory);

        /// <summary>
        /// Gets project task reference
        /// </summary>
        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // Resolves the project first; with no project found there is no task, and null is
                // returned.
                IdKey project = ClientHelper.GetRef(CompanyId, typeof(Project), _Project);
                if (project != null)
                {
                    // A Project can resolve the task itself; any other record type falls through
                    // to the server lookup below, keyed by the project.
                    var p = project as Project;
                    if (p != null)
                        return p.FindTask(_Task);
                    return ClientHelper.GetServerRef<ProjectTaskClient>(project, typeof(ProjectTask), _Task);
                }
                return null;
            }
        }
    }
}

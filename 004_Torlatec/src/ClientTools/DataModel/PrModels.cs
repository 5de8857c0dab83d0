/*
 * Client-side models for project categories, budgets, tasks and budget totals. Each editable class
 * wraps the fields of its base entity in properties with display, key and validation attributes,
 * and raises PropertyChanged from the setters so bound views refresh. Names and related records
 * are not stored on these objects. Reference properties resolve them on each read through
 * ClientHelper, using CompanyId and the stored key, except PrCategoryClient, which caches its item
 * record. The read-only sum classes expose totals per project and category or category type. The
 * IComparer classes order budget sums and budget lines.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Editable project category. Its enum-backed properties convert between the stored enum value
    /// and its text through AppEnums, and Item drives the cached item lookup that ItemName reads
    /// from.
    /// </summary>
    [ClientTable(LabelKey = "Category")]
    public class PrCategoryClient : PrCategory, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing cache for itemRec. Only the Item setter clears it, so a record found once stays
        /// in use until the key changes.
        /// </summary>
        InvItem _itemRec;
        /// <summary>
        /// The first lookup that finds an item is kept and reused on later reads until Item is set. A null result is
        /// not kept, so the lookup runs again on the next read until it succeeds.
        /// </summary>
        InvItem itemRec { get { return _itemRec ?? (_itemRec = ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item) as InvItem); } }
        /// <summary>
        /// Primary key of the category, required and at most 10 characters.
        /// </summary>
        [StringLength(10)]
        [Display(Name = "Number", ResourceType = typeof(PrCategoryText))]
        [Key]
        [Required]
        public string Number
        {
            get
            {
                return _Number;
            }
            set
            {
                _Number = value; NotifyPropertyChanged("Number");
            }
        }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(PrCategoryText))]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [AppEnum(EnumName = "CategoryType")]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        public string CatType  
        {
            // The getter turns the stored enum into text by its integer index in
            // AppEnums.CategoryType. The setter maps text back with IndexOf and casts the index to
            // the enum.
            get { return AppEnums.CategoryType.ToString((int)_CatType); }
            // A null value is ignored and the current type stays as it was.
            set { if (value == null) return; _CatType = (CategoryType)AppEnums.CategoryType.IndexOf(value); }
        }

        [StringLength(50)]
        [Display(Name = "Sum", ResourceType = typeof(GLTableText))]
        public string Sum
        {
            get
            {
                return _Sum;
            }
            set
            {
                _Sum = value;
                NotifyPropertyChanged("Sum");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "InvoicingItemNumber", ResourceType = typeof(PrCategoryText))]
        public string Item
        {
            get
            {
                return _Item;
            }
            // Setting a new key is what invalidates the cached item, so ItemName looks the item up
            // again on its next read.
            set
            {
                _Item = value;
                // Without this reset, ItemName would keep showing the previous item's name after
                // the key changes.
                _itemRec = null;
                NotifyPropertyChanged("Item");
                // ItemName and Unit are raised along with Item so bound views refresh those
                // columns when the item key changes.
                NotifyPropertyChanged("ItemName");
                NotifyPropertyChanged("Unit");
            }
        }

        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName { get { return itemRec?._Name; } }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "Unit", ResourceType = typeof(InventoryText))]
        public string Unit
        {
            get
            {
                return AppEnums.ItemUnit.ToString((int)_Unit);
            }
            set
            {
                // Unlike CatType, a null or empty value here is not ignored. It resets the unit to
                // default(ItemUnit); any other text is mapped by its index in AppEnums.ItemUnit.
                this._Unit = string.IsNullOrEmpty(value) ? default(ItemUnit) : (ItemUnit)AppEnums.ItemUnit.IndexOf(value);
                NotifyPropertyChanged("Unit");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "ExpenseAccount", ResourceType = typeof(PrCategoryText))]
        public string ExpenseAccount
        {
            get
            {
                return _ExpenseAccount;
            }
            set
            {
                _ExpenseAccount = value;
                NotifyPropertyChanged("ExpenseAccount");
            }
        }

        [AppEnum(EnumName = "CostRecognitionType")]
        [Display(Name = "CostRecognition", ResourceType = typeof(PrCategoryText))]
        public string CostRecognition
        {
            get { return AppEnums.CostRecognitionType.ToString((int)_CostRecognition); }
            set
            {
                // A null value returns before the assignment, so neither the value nor a
                // notification changes.
                if (value == null) return;
                _CostRecognition = (CostRecognitionType)AppEnums.CostRecognitionType.IndexOf(value);
                NotifyPropertyChanged("CostRecognition");
            }
        }

        [AppEnum(EnumName = "RevenueRecognitionType")]
        [Display(Name = "RevenueRecognition", ResourceType = typeof(PrCategoryText))]
        public string RevenueRecognition
        {
            get { return AppEnums.RevenueRecognitionType.ToString((int)_RevenueRecognition); }
            set
            {
                // Same null rule as CostRecognition: null leaves the stored recognition type and
                // raises nothing.
                if (value == null) return;
                _RevenueRecognition = (RevenueRecognitionType)AppEnums.RevenueRecognitionType.IndexOf(value);
                NotifyPropertyChanged("RevenueRecognition");
            }
        }

        [Display(Name = "CanAggregate", ResourceType = typeof(PrCategoryText))]
        public bool CanAggregate
        {
            get
            {
                return _CanAggregate;
            }
            set
            {
                _CanAggregate = value;
                NotifyPropertyChanged("CanAggregate");
            }
        }

        [Display(Name = "CostPrice", ResourceType = typeof(ProjectTransClientText))]
        public double CostPrice
        {
            get
            {
                return _CostPrice;
            }
            set
            {
                // Notifies only on a real change, using exact double comparison. Setting 10.0
                // twice in a row raises one event.
                if (_CostPrice != value)
                {
                    _CostPrice = value;
                    NotifyPropertyChanged("CostPrice");
                }
            }
        }

        [Display(Name = "SalesPrice", ResourceType = typeof(ProjectTransClientText))]
        public double SalesPrice
        {
            get
            {
                return _SalesPrice;
            }
            set
            {
                // Same change check as CostPrice, so repeated writes of an equal price stay
                // silent.
                if (_SalesPrice != value)
                {
                    _SalesPrice = value;
                    NotifyPropertyChanged("SalesPrice");
                }
            }
        }

        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
        public bool IsDefault
        {
            get
            {
                // The bound name IsDefault maps to the base field _Default.
                return _Default;
            }
            set
            {
                _Default = value;
                NotifyPropertyChanged("IsDefault");
            }
        }

        [Display(Name = "Summation", ResourceType = typeof(PrCategoryText))]
        public bool Summation
        {
            get
            {
                return _Summation;
            }
            set
            {
                _Summation = value;
                NotifyPropertyChanged("Summation");
            }
        }

        [Display(Name = "AggregateEmployee", ResourceType = typeof(PrCategoryText))]
        public bool AggregateEmployee
        {
            get
            {
                return _AggregateEmployee;
            }
            set
            {
                _AggregateEmployee = value;
                NotifyPropertyChanged("AggregateEmployee");
            }
        }

        [Display(Name = "AggregateItem", ResourceType = typeof(PrCategoryText))]
        public bool AggregateItem
        {
            get
            {
                return _AggregateItem;
            }
            set
            {
                _AggregateItem = value;
                NotifyPropertyChanged("AggregateItem");
            }
        }

        [Display(Name = "AggregatePayroll", ResourceType = typeof(PrCategoryText))]
        public bool AggregatePayroll
        {
            get
            {
                return _AggregatePayroll;
            }
            set
            {
                _AggregatePayroll = value;
                NotifyPropertyChanged("AggregatePayroll");
            }
        }

        [Display(Name = "Invoiceable", ResourceType = typeof(ProjectTransClientText))]
        public bool Invoiceable
        {
            get
            {
                return _Invoiceable;
            }
            set
            {
                _Invoiceable = value;
                NotifyPropertyChanged("Invoiceable");
            }
        }

        [Display(Name = "Sorting", ResourceType = typeof(InvWarehouseClientText))]
        public int Sorting
        {
            get
            {
                return _Sorting;
            }
            set
            {
                // The int is narrowed to short. In the default unchecked context, values outside
                // the short range wrap; for example, 40000 is stored as -25536 and read back as
                // -25536.
                _Sorting = (short)value;
                NotifyPropertyChanged("Sorting");
            }
        }

        [Display(Name = "ProjectForward", ResourceType = typeof(ProjectTransClientText))]
        public bool Forward
        {
            get
            {
                return _Forward;
            }
            set
            {
                // The property is named Forward, but its display label comes from the
                // ProjectForward resource key.
                _Forward = value;
                NotifyPropertyChanged("Forward");
            }
        }

        [Display(Name = "ProjectOrder", ResourceType = typeof(PrCategoryText))]
        public bool ProjectOrder
        {
            get
            {
                return _ProjectOrder;
            }
            set
            {
                _ProjectOrder = value;
                NotifyPropertyChanged("ProjectOrder");
            }
        }

        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item); } }

        /// <summary>
        /// Plain holder for related employee prices; nothing in this class fills or reads it.
        /// </summary>
        public IEnumerable<EmployeePriceClient> EmployeePrices { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. With no subscribers it does nothing. It is
        /// public, so callers can also announce other names.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }

    /// <summary>
    /// Orders ProjectBudgetSum rows by category and then by project. Both comparisons are
    /// culture-aware and ignore case.
    /// </summary>
    public class ProjectBudgetCategorySumClientSort : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // Both arguments are cast directly, so any object that is not a ProjectBudgetSum
            // throws InvalidCastException.
            var ent1 = (ProjectBudgetSum)x;
            var ent2 = (ProjectBudgetSum)y;
            var result = string.Compare(ent1._PrCategory, ent2._PrCategory, StringComparison.CurrentCultureIgnoreCase);
            // Rows "a"/"P2" and "A"/"P1" compare equal on category because case is ignored, so the
            // project decides and "P1" sorts first.
            if (result != 0)
                return result;
            return string.Compare(ent1._Project, ent2._Project, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Read-only totals keyed by project and category type. The ClientTable flags turn off insert,
    /// update and delete, and every property here has only a getter.
    /// </summary>
    [ClientTable(LabelKey = "ProjectCategorySum", CanDelete = false, CanInsert = false, CanUpdate = false, Backup = false)]
    public class ProjectBudgetCategoryTypeSumClient : ProjectBudgetSumBase, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Reports ProjectBudgetCategoryTypeSum as the underlying entity type, not the shared
        /// ProjectBudgetSum base.
        /// </summary>
        public System.Type BaseEntityType() { return typeof(ProjectBudgetCategoryTypeSum); }
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        [Key]
        public string Project { get { return _Project; } }

        /// <summary>
        /// Second key part. The stored enum is shown as its AppEnums.CategoryType text.
        /// </summary>
        [AppEnum(EnumName = "CategoryType")]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        [Key]
        public string CatType { get { return AppEnums.CategoryType.ToString((int)_CatType); } }
    }

    /// <summary>
    /// Read-only totals keyed by project and category, with the category's name, type and record
    /// available for display and reports.
    /// </summary>
    [ClientTable(LabelKey = "ProjectCategorySum", CanDelete = false, CanInsert = false, CanUpdate = false, Backup = false)]
    public class ProjectBudgetCategorySumClient : ProjectBudgetSumBase, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public System.Type BaseEntityType() { return typeof(ProjectBudgetCategorySum); }
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        [Key]
        public string Project { get { return _Project; } }

        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        [Key]
        public string PrCategory { get { return _PrCategory; } }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory); } }

        [AppEnum(EnumName = "CategoryType")]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        public string CatType { get { return AppEnums.CategoryType.ToString((int)_CatType); } }

        [Reporting]
        public PrCategoryClient RefPrCategory { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory); } }
    }

    /// <summary>
    /// Shared base for both sum classes. It exposes the quantity, sales and cost totals and the
    /// project name and record, while the derived classes add their own keys and BaseEntityType.
    /// </summary>
    public abstract class ProjectBudgetSumBase : ProjectBudgetSum
    {
        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty { get { return _Qty; } }

        [Display(Name = "SalesAmount", ResourceType = typeof(ProjectTransClientText))]
        public double Sales { get { return _Sales; } }

        [Display(Name = "CostAmount", ResourceType = typeof(ProjectTransClientText))]
        public double Cost { get { return _Cost; } }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }

        [Reporting]
        public ProjectClient RefProject { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }
    }

    /// <summary>
    /// Label provider named as ResourceType in Display attributes. Each property returns the
    /// localized text for the key that matches its own name, and ProjectTaskClient reuses it as
    /// well.
    /// </summary>
    public class ProjectBudgetClientText
    {
        public static string Project { get { return Localization.lookup("Project"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Created { get { return Localization.lookup("Created"); } }
        public static string Current { get { return Localization.lookup("Current"); } }
        public static string Task { get { return Localization.lookup("Task"); } }
        public static string Follows { get { return Localization.lookup("Follows"); } }
        public static string BudgetGroup { get { return Localization.lookup("BudgetGroup"); } }
        public static string Budget { get { return Localization.lookup("Budget"); } }
        public static string Group { get { return Localization.lookup("Group"); } }
        public static string Amount { get { return Localization.lookup("Amount"); } }
        public static string Ended { get { return Localization.lookup("Ended"); } }
    }

    /// <summary>
    /// Editable project budget, keyed by PrimaryKeyId, Project and Name, with lookups for its
    /// project and budget group.
    /// </summary>
    [ClientTable(LabelKey = "ProjectBudget")]
    public class ProjectBudgetClient : ProjectBudget, INotifyPropertyChanged
    {
        [Display(Name = "Budget", ResourceType = typeof(ProjectBudgetClientText))]
        [Key]
        public int PrimaryKeyId
        {
            // Wraps the base RowId property, so the row identifier doubles as the displayed budget
            // key.
            get
            {
                return RowId;
            }
            set
            {
                RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectBudgetClientText))]
        [Key]
        [Required]
        public string Project
        {
            get
            {
                return _Project;
            }
            set
            {
                _Project = value;
                NotifyPropertyChanged("Project");
            }
        }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }

        [Display(Name = "Name", ResourceType = typeof(ProjectBudgetClientText))]
        [Key]
        [Required]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }
        [Display(Name = "Created", ResourceType = typeof(ProjectBudgetClientText))]
        public DateTime Created
        {
            get
            {
                return _Created;
            }
            set
            {
                _Created = value;
                NotifyPropertyChanged("Created");
            }
        }

        [Display(Name = "Current", ResourceType = typeof(ProjectBudgetClientText))]
        public bool Current
        {
            get
            {
                return _Current;
            }
            set
            {
                _Current = value;
                NotifyPropertyChanged("Current");
            }
        }

        [Display(Name = "Blocked", ResourceType = typeof(GLTableText))]
        public bool Blocked
        {
            get
            {
                return _Blocked;
            }
            set
            {
                _Blocked = value;
                NotifyPropertyChanged("Blocked");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(ProjectBudgetGroup))]
        [Display(Name = "BudgetGroup", ResourceType = typeof(ProjectBudgetClientText))]
        public string Group
        {
            get
            {
                return _Group;
            }
            set
            {
                _Group = value;
                NotifyPropertyChanged("Group");
            }
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }

        [Reporting]
        public ProjectBudgetGroupClient GroupRef { get { return ClientHelper.GetRefClient<ProjectBudgetGroupClient>(CompanyId, typeof(ProjectBudgetGroup), _Group); } }

        /// <summary>
        /// Holder for the budget's lines; this class does not fill it.
        /// </summary>
        public IEnumerable<ProjectBudgetLine> BudgetLines { get; set; }
    }

    /// <summary>
    /// Editable project task. Its start and end dates combine with separate minute counts to form
    /// the full TimeFrom and TimeTo values, and its reference properties resolve related records on
    /// each read.
    /// </summary>
    [ClientTable(LabelKey = "ProjectTask")]
    public class ProjectTaskClient : ProjectTask, INotifyPropertyChanged
    {
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKeyId
        {
            // The getter reads the RowId property, while the setter writes the _RowId field
            // directly.
            get
            {
                return RowId;
            }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectBudgetClientText))]
        [Key]
        [Required]
        public string Project
        {
            get
            {
                return _Project;
            }
            set
            {
                _Project = value;
                NotifyPropertyChanged("Project");
            }
        }
        /// <summary>
        /// Second key part with Project, at most 30 characters.
        /// </summary>
        [StringLength(30)]
        [Display(Name = "Task", ResourceType = typeof(ProjectBudgetClientText))]
        [Key]
        [Required]
        public string Task
        {
            get
            {
                return _Task;
            }
            set
            {
                _Task = value;
                NotifyPropertyChanged("Task");
            }
        }
        [StringLength(30)]
        [Display(Name = "Name", ResourceType = typeof(ProjectBudgetClientText))]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }

        [Display(Name = "StartDate", ResourceType = typeof(CrmCampaignClientText))]
        public DateTime StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                _StartDate = value;
                NotifyPropertyChanged("StartDate");
            }
        }
        [Display(Name = "EndDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                _EndDate = value;
                NotifyPropertyChanged("EndDate");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(ProjectTask))]
        [Display(Name = "Follows", ResourceType = typeof(ProjectBudgetClientText))]
        public string Follows
        {
            get
            {
                return _Follows;
            }
            set
            {
                _Follows = value;
                NotifyPropertyChanged("Follows");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get
            {
                return _Employee;
            }
            set
            {
                // Returns early when KeyEqual reports the new key matches the current one, so no
                // notification fires for an unchanged employee.
                if (ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                // EmployeeName is raised too because it is looked up from _Employee.
                NotifyPropertyChanged("EmployeeName");
            }
        }

        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Employee), _Employee); } }

        [StringLength(1000)]
        [Display(Name = "Description", ResourceType = typeof(ProjectText))]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(PrWorkSpace))]
        [Display(Name = "WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace
        {
            get
            {
                return _WorkSpace;
            }
            set
            {
                // Same KeyEqual guard as Employee: an unchanged key raises nothing.
                if (ClientHelper.KeyEqual(_WorkSpace, value))
                    return;
                _WorkSpace = value;
                NotifyPropertyChanged("WorkSpace");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(PrTaskGroup))]
        [Display(Name = "Group", ResourceType = typeof(ProjectBudgetClientText))]
        public string Group
        {
            get
            {
                return _Group;
            }
            set
            {
                // Same KeyEqual guard; only a different group key is stored and announced.
                if (ClientHelper.KeyEqual(_Group, value))
                    return;
                _Group = value;
                NotifyPropertyChanged("Group");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(EmpPayrollCategory))]
        [Display(Name = "PayrollCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PayrollCategory
        {
            get
            {
                return _PayrollCategory;
            }
            set
            {
                // Same KeyEqual guard for the payroll category key.
                if (ClientHelper.KeyEqual(_PayrollCategory, value))
                    return;
                _PayrollCategory = value;
                NotifyPropertyChanged("PayrollCategory");
            }
        }

        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty
        {
            get
            {
                return _Qty;
            }
            set
            {
                _Qty = value;
                NotifyPropertyChanged("Qty");
            }
        }

        [Display(Name = "Amount", ResourceType = typeof(ProjectBudgetClientText))]
        public double Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                _Amount = value;
                NotifyPropertyChanged("Amount");
            }
        }

        [Display(Name = "Ended", ResourceType = typeof(ProjectBudgetClientText))]
        public bool Ended
        {
            get
            {
                return _Ended;
            }
            set
            {
                _Ended = value;
                NotifyPropertyChanged("Ended");
            }
        }

        [Display(Name = "TimeFrom", ResourceType = typeof(ProjectTransClientText))]
        public DateTime TimeFrom
        {
            get
            {
                // Adds the stored minute count to the start date. A _FromTime of 510 on StartDate
                // gives 08:30 that day. With StartDate at MinValue and 0 minutes, the result is
                // DateTime.MinValue.
                return _StartDate.AddMinutes(_FromTime);
            }
            set
            {
                // A value whose date is DateTime.MinValue counts as empty, so any time of day it
                // carries is dropped and both parts reset.
                if (value.Date != DateTime.MinValue)
                {
                    // Whole minutes since midnight, truncated by the short cast. For example,
                    // 08:30:45 gives 510.75, which is stored as 510, so seconds are lost.
                    _FromTime = (short)value.TimeOfDay.TotalMinutes;
                    // Goes through the StartDate property, so a StartDate notification fires as
                    // well as TimeFrom.
                    this.StartDate = value.Date;
                }
                else
                {
                    _FromTime = 0; this.StartDate = DateTime.MinValue;
                }
                NotifyPropertyChanged("TimeFrom");
            }
        }

        [Display(Name = "TimeTo", ResourceType = typeof(ProjectTransClientText))]
        public DateTime TimeTo
        {
            get
            {
                // Same construction as TimeFrom, using EndDate plus the _ToTime minutes.
                return _EndDate.AddMinutes(_ToTime);
            }
            set
            {
                if (value.Date != DateTime.MinValue)
                {
                    // Same truncation as TimeFrom: whole minutes of the day, seconds discarded.
                    _ToTime = (short)value.TimeOfDay.TotalMinutes;
                    this.EndDate = value.Date;
                }
                else
                {
                    _ToTime = 0;
                    // A MinValue date clears the end time to 0 and the end date to MinValue,
                    // through the EndDate property.
                    this.EndDate = DateTime.MinValue;
                }
                NotifyPropertyChanged("TimeTo");
            }
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }

        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            // Resolves the task through its project. If no project is found for _Project, the
            // result is null.
            get
            {
                var proj = ClientHelper.GetRef(CompanyId, typeof(Project), _Project);
                if (proj != null)
                {
                    var pro = proj as Project;
                    // When the project reference is a Project, the task is found on it by _Task
                    // through FindTask.
                    if (pro != null)
                        return pro.FindTask(_Task);
                    // Any other reference object is handed to GetServerRef with the task key to
                    // fetch the task client.
                    return ClientHelper.GetServerRef<ProjectTaskClient>(proj, typeof(ProjectTask), _Task);
                }
                return null;
            }
        }

        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Employee); } }

        [Reporting]
        public PrWorkSpaceClient WorkSpaceRef { get { return ClientHelper.GetRefClient<PrWorkSpaceClient>(CompanyId, typeof(PrWorkSpace), _WorkSpace); } }

        [Reporting]
        public PrTaskGroupClient TaskGroupRef { get { return ClientHelper.GetRefClient<PrTaskGroupClient>(CompanyId, typeof(PrTaskGroup), _Group); } }

        [Reporting]
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(CompanyId, typeof(EmpPayrollCategory), _PayrollCategory); } }
    }

    /// <summary>
    /// Orders ProjectBudgetLine objects by _LineNumber, ascending.
    /// </summary>
    public class ProjectBudgetLineSort : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // Both arguments are cast directly, so objects that are not ProjectBudgetLine throw
            // InvalidCastException. The difference is held as a float.
            float ent1 = ((ProjectBudgetLine)x)._LineNumber - ((ProjectBudgetLine)y)._LineNumber;
            return (int)(ent1 * 1000000);
        }
    }

    /// <summary>
    /// Label provider for budget-line columns. AnchorBudget returns the localized text for its own
    /// key.
    /// </summary>
    public class ProjectBudgetLineClientText
    {
        public static string AnchorBudget { get { return Localization.lookup("AnchorBudget"); } }
    }
}

/*
 * Defines a chain of read-only project summary rows. Each subclass adds grouping keys and reports
 * a higher SumVersion: category type only (2), then category with budget figures (3), then
 * employee and item (4). The invoice variant reports 10 and adds no columns of its own. The shared
 * abstract base derives Margin and MarginRatio from the Sales and Cost totals. A comparer orders
 * raw summary records by project, category type, category, employee and item. A text class
 * supplies localized captions for several columns, and name and reference lookups go through
 * ClientHelper keyed by the company id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Each caption calls Localization.lookup on every read. The keys differ from the property
    /// names: Cost uses CostValue, Sales uses SalesValue, and Item uses ItemNumber.
    /// </summary>
    public class ProjectTransCategorySumClientText
    {
        public static string Purchase { get { return Torlatec.ClientTools.Localization.lookup("Purchase"); } }
        public static string Cost { get { return Torlatec.ClientTools.Localization.lookup("CostValue"); } }
        public static string Sales { get { return Torlatec.ClientTools.Localization.lookup("SalesValue"); } }
        public static string Item { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        public static string Employee { get { return Torlatec.ClientTools.Localization.lookup("Employee"); } }
    }

    public class ProjectTransCategorySumClientSort : System.Collections.IComparer
    {
        /// <summary>
        /// Compares ProjectTransSum records key by key and returns at the first difference.
        /// Arguments of any other type throw InvalidCastException.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            var x = (ProjectTransSum)_x;
            var y = (ProjectTransSum)_y;
            // string.Compare treats null as smaller than any string, so records without a project
            // sort before those with one.
            int val = string.Compare(x._Project, y._Project);
            if (val != 0)
                return val;
            // Category types are compared by their numeric enum values. A record with type 1 sorts
            // before one with type 3 because 1 - 3 = -2.
            val = (int)x._CatType - (int)y._CatType;
            if (val != 0)
                return val;
            val = string.Compare(x._PrCategory, y._PrCategory);
            if (val != 0)
                return val;
            val = string.Compare(x._Employee, y._Employee);
            if (val != 0)
                return val;
            // Item is the final tie-breaker. Records equal on all five keys compare as 0.
            return string.Compare(x._Item, y._Item);
        }
    }

    [ClientTable(LabelKey = "ProjectCategorySum", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class ProjectInvoiceSumClient : ProjectTransSumClient
    {
        /// <summary>
        /// Only the version number differs from ProjectTransSumClient. The columns and keys are
        /// inherited unchanged.
        /// </summary>
        public override int SumVersion { get { return 10; } }
    }

    [ClientTable(LabelKey = "ProjectCategorySum", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class ProjectTransSumClient : ProjectTransCategorySumClient
    {
        public override int SumVersion { get { return 4; } }

        /// <summary>
        /// Cache for the item record, excluded from serialization so the row carries only its own
        /// fields.
        /// </summary>
        [NonSerialized]
        InvItem _itemRec;
        /// <summary>
        /// Fetched on first use and reused afterwards. If the lookup yields no InvItem, null is
        /// stored and the lookup is repeated on the next read.
        /// </summary>
        InvItem itemRec { get { return _itemRec ?? (_itemRec = ClientHelper.GetRef(_CompanyId, typeof(Torlatec.DataModel.InvItem), _Item) as InvItem); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Key]
        [Display(Name = "Item", ResourceType = typeof(ProjectTransClientText))]
        public string Item { get { return _Item; } }

        [AppEnum(EnumName = "ItemUnit")]
        [NoSQL]
        [Display(Name = "Unit", ResourceType = typeof(InventoryText))]
        public string Unit { get { var item = itemRec; return item != null ? AppEnums.ItemUnit.ToString((int)item._Unit) : null; } }

        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName { get { return itemRec?._Name; } }
        [Reporting]
        public InvItemClient InvItem
        {
            get
            {
                return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(InvItem), _Item);
            }
        }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Key]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee { get { return _Employee; } }

        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Reporting]
        public EmployeeClient EmployeeRef
        {
            get
            {
                return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee);
            }
        }
    }

    [ClientTable(LabelKey = "ProjectCategorySum", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class ProjectTransCategorySumClient : ProjectTransCategoryTypeSumClient
    {
        public override int SumVersion { get { return 3; } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        [Key]
        public string PrCategory { get { return _PrCategory; } }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(PrCategory), _PrCategory); } }

        /// <summary>
        /// Budget totals are public fields, so they can be assigned directly. The properties
        /// beneath them only read them.
        /// </summary>
        public double _BudgetQty;
        [Display(Name = "BudgetQty", ResourceType = typeof(ProjectTransClientText))]
        public double BudgetQty { get { return _BudgetQty; } }

        public double _BudgetSales;
        [Display(Name = "BudgetSales", ResourceType = typeof(ProjectTransClientText))]
        public double BudgetSales { get { return _BudgetSales; } }

        public double _BudgetCost;
        [Display(Name = "BudgetCost", ResourceType = typeof(ProjectTransClientText))]
        public double BudgetCost { get { return _BudgetCost; } }

        [Reporting]
        public PrCategoryClient CategoryRef
        {
            get
            {
                // Uses the CompanyId property, while the other lookups in these classes use the
                // _CompanyId field.
                return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory);
            }
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
    }

    [ClientTable(LabelKey = "ProjectCategorySum", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class ProjectTransCategoryTypeSumClient : ProjectTransSumBase
    {
        public override int SumVersion { get { return 2; } }

        [AppEnum(EnumName = "CategoryType")]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        [Key]
        public string CatType { get { return AppEnums.CategoryType.ToString((int)_CatType); } }
    }

    /// <summary>
    /// Abstract root of the summary hierarchy. It holds the totals, the project key and the margin
    /// figures that every level shares.
    /// </summary>
    public abstract class ProjectTransSumBase : ProjectTransSum
    {
        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty { get { return _Qty; } }

        [Display(Name = "Purchase", ResourceType = typeof(ProjectTransCategorySumClientText))]
        public double Purchase { get { return _Purchase; } }

        [Display(Name = "Cost", ResourceType = typeof(ProjectTransCategorySumClientText))]
        public double Cost { get { return _Cost; } }

        [Display(Name = "Sales", ResourceType = typeof(ProjectTransCategorySumClientText))]
        public double Sales { get { return _Sales; } }

        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return _Sales - _Cost; } }

        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio { get { var sales = _Sales; return sales != 0d ? Math.Round((sales - _Cost) * 100d / sales, 2) : 0d; } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        [Key]
        public string Project { get { return _Project; } }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Reporting]
        public ProjectClient ProjectRef
        {
            get
            {
                return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Torlatec.DataModel.Project), _Project);
            }
        }
    }
}

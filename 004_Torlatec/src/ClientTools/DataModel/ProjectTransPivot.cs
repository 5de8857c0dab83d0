/*
 * Defines a read-only pivot row that puts actual project transaction amounts next to budget,
 * anchor budget, previous and norm figures, keyed by project, employee, category and payroll
 * category. ProjectTransPivotBase exposes the actual quantities and amounts with the project and
 * employee keys. ProjectTransPivotClient adds the plan fields and category keys. Plan values sit
 * in public fields that are filled directly, and every property over them is get-only, so the row
 * is only read through its properties. Names, dimensions and reference records are not stored;
 * ClientHelper looks them up from the company id and a key on each read.
 */
using Torlatec.DataModel;
using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// This is for the ProjectTrans Pivot.
    /// </summary>
    [ClientTable(LabelKey = "ProjectTransBudgetPivot", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class ProjectTransPivotClient : ProjectTransPivotBase
    {
        #region Budget and other plan fields

        /// <summary>
        /// The plan fields are public so they can be assigned directly, and the read-only
        /// properties below expose them without the underscore; for example, BudgetQty returns
        /// _BudgetQty.
        /// </summary>
        public string CalendarId;
        public string Text;
        public double _BudgetQty;
        public double _BudgetSales;
        public double _BudgetCost;
        /// <summary>
        /// Anchor budget figures are kept apart from the plain budget and are shown through their
        /// own AnchorBudget properties.
        /// </summary>
        public double _AnchorBudgetQty, _AnchorBudgetSales, _AnchorBudgetCost;
        /// <summary>
        /// Previous-period figures and the norm quantity are shown beside the actual Qty, Sales and
        /// Cost that come from the base class.
        /// </summary>
        public double _QtyPrev, _SalesPrev, _CostPrev, _NormQty;
        #endregion

        /// <summary>
        /// Overrides the base summary version with the constant 20, the same for every instance.
        /// </summary>
        override public int SumVersion { get { return 20; } }

        /// <summary>
        /// Marked as a key with a foreign key to PrCategory, so the category code is one of the
        /// columns that identify a pivot row.
        /// </summary>
        [Display(Name = nameof(PrCategory), ResourceType = typeof(ProjectTransClientText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory))]
        public string PrCategory { get { return _PrCategory; } }

        /// <summary>
        /// Has no backing field: each read asks ClientHelper for the name from the company id and
        /// category code, so it follows the current PrCategory data.
        /// </summary>
        [Display(Name = nameof(CategoryName), ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }


        [Display(Name = nameof(PayrollCategory), ResourceType = typeof(ProjectTransClientText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.EmpPayrollCategory))]
        public string PayrollCategory { get { return _PayrollCategory; } }

        /// <summary>
        /// Derived the same way as CategoryName, from _PayrollCategory against the
        /// EmpPayrollCategory table.
        /// </summary>
        [Display(Name = nameof(PayrollCategoryName), ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string PayrollCategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }

        [Display(Name = nameof(BudgetQty), ResourceType = typeof(ProjectTransPivotClientText))]
        public double BudgetQty { get { return _BudgetQty; } }

        [Display(Name = nameof(BudgetSales), ResourceType = typeof(ProjectTransPivotClientText))]
        public double BudgetSales { get { return _BudgetSales; } }

        [Display(Name = nameof(BudgetCost), ResourceType = typeof(ProjectTransPivotClientText))]
        public double BudgetCost { get { return _BudgetCost; } }

        [Display(Name = nameof(AnchorBudgetQty), ResourceType = typeof(ProjectTransPivotClientText))]
        public double AnchorBudgetQty { get { return _AnchorBudgetQty; } }

        [Display(Name = nameof(AnchorBudgetSales), ResourceType = typeof(ProjectTransPivotClientText))]
        public double AnchorBudgetSales { get { return _AnchorBudgetSales; } }

        [Display(Name = nameof(AnchorBudgetCost), ResourceType = typeof(ProjectTransPivotClientText))]
        public double AnchorBudgetCost { get { return _AnchorBudgetCost; } }

        [Display(Name = nameof(QtyPrev), ResourceType = typeof(ProjectTransPivotClientText))]
        public double QtyPrev { get { return _QtyPrev; } }

        [Display(Name = nameof(SalesPrev), ResourceType = typeof(ProjectTransPivotClientText))]
        public double SalesPrev { get { return _SalesPrev; } }

        [Display(Name = nameof(CostPrev), ResourceType = typeof(ProjectTransPivotClientText))]
        public double CostPrev { get { return _CostPrev; } }

        [Display(Name = nameof(NormQty), ResourceType = typeof(ProjectTransPivotClientText))]
        public double NormQty { get { return _NormQty; } }

        /// <summary>
        /// Exposes the inherited _Date so rows can be grouped or filtered by transaction date.
        /// </summary>
        [Display(Name = nameof(Date), ResourceType = typeof(ProjectTransClientText))]
        public DateTime Date { get { return _Date; } }

        /// <summary>
        /// Looks up the whole PrCategoryClient record on each access, so a report can reach
        /// category fields beyond the name.
        /// </summary>
        [Reporting]
        public PrCategoryClient CategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Reporting]
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }

        /// <summary>
        /// Returns the row itself so its calculated properties can be reached under this name.
        /// JsonIgnore keeps this self-reference out of JSON output.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
    }

    /// <summary>
    /// Holds the actual quantities and amounts plus the project and employee keys. It is abstract,
    /// so only derived rows such as ProjectTransPivotClient are created.
    /// </summary>
    public abstract class ProjectTransPivotBase : ProjectTransSum
    {
        #region Main actual plan fields

        /// <summary>
        /// Actual quantity, purchase, cost and sales come from inherited fields and cannot be set
        /// through these properties.
        /// </summary>
        [Display(Name = nameof(Qty), ResourceType = typeof(ProjectTransPivotClientText))]
        public double Qty { get { return _Qty; } }

        [Display(Name = nameof(Purchase), ResourceType = typeof(ProjectTransPivotClientText))]
        public double Purchase { get { return _Purchase; } }

        [Display(Name = nameof(Cost), ResourceType = typeof(ProjectTransPivotClientText))]
        public double Cost { get { return _Cost; } }

        [Display(Name = nameof(Sales), ResourceType = typeof(ProjectTransPivotClientText))]
        public double Sales { get { return _Sales; } }
        #endregion

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        /// <summary>
        /// Gets the company object from Global by CompanyId rather than through ClientHelper.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }


        /// <summary>
        /// Project is a key column with a foreign key to the Project table, and ProjectRef and the
        /// ProjDim properties resolve from it.
        /// </summary>
        [Display(Name = nameof(Project), ResourceType = typeof(PrStandardCategoryText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        public string Project { get { return _Project; } }

        [Display(Name = nameof(ProjectName), ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        [Display(Name = nameof(Employee), ResourceType = typeof(ProjectTransClientText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        public string Employee { get { return _Employee; } }

        [Display(Name = nameof(EmployeeName), ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Display(Name = nameof(Terminated), ResourceType = typeof(EmployeeText))]
        [NoSQL]
        public DateTime? Terminated
        {
            // A termination date equal to DateTime.MinValue counts as not set and gives null, as
            // does an employee that cannot be found. Otherwise the date is wrapped in a nullable.
            // EmployeeRef is looked up again on each use in the expression.
            get
            {
                return (EmployeeRef == null || EmployeeRef._Terminated == DateTime.MinValue) ? null : (DateTime?)EmployeeRef._Terminated;
            }
        }

        /// <summary>
        /// Employee and project dimensions use the null-conditional operator on EmployeeRef and
        /// ProjectRef, so a row whose employee or project is not found yields null instead of
        /// throwing.
        /// </summary>
        [NoSQL]
        public string EmplDim1 { get { return EmployeeRef?.Dimension1; } }
        [NoSQL]
        public string EmplDim2 { get { return EmployeeRef?.Dimension2; } }
        [NoSQL]
        public string EmplDim3 { get { return EmployeeRef?.Dimension3; } }
        [NoSQL]
        public string EmplDim4 { get { return EmployeeRef?.Dimension4; } }
        [NoSQL]
        public string EmplDim5 { get { return EmployeeRef?.Dimension5; } }
        [NoSQL]
        public string ProjDim1 { get { return ProjectRef?.Dimension1; } }
        [NoSQL]
        public string ProjDim2 { get { return ProjectRef?.Dimension2; } }
        [NoSQL]
        public string ProjDim3 { get { return ProjectRef?.Dimension3; } }
        [NoSQL]
        public string ProjDim4 { get { return ProjectRef?.Dimension4; } }
        [NoSQL]
        public string ProjDim5 { get { return ProjectRef?.Dimension5; } }
    }
}

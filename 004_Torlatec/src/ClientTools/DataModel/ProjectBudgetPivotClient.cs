/*
 * Supplies read-only rows for a project budget pivot, along with a comparer that orders them.
 * ProjectBudgetPivotBase exposes Qty, Sales, Cost and the project name and reference over
 * ProjectBudgetSum fields. ProjectBudgetPivotClient adds project, employee and category keys with
 * looked-up names, and reports ProjectBudgetPivot as its base entity type. Its table attribute
 * disables insert, update, delete and backup. ProjectBudgetPivotClientSort orders rows by
 * category, then employee, then project.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    public class ProjectBudgetPivotClientSort : System.Collections.IComparer
    {
        /// <summary>
        /// Both arguments are cast to ProjectBudgetSum, so any other type throws
        /// InvalidCastException. Category and project compare case-insensitively in the current
        /// culture, while employee uses the default culture-sensitive, case-sensitive comparison.
        /// Example: categories "labor" and "Labor" tie, so order falls to employee. A null string
        /// sorts before any non-null one.
        /// </summary>
        public int Compare(object x, object y)
        {
            var p = (ProjectBudgetSum)x;
            var q = (ProjectBudgetSum)y;

            int result;
            result = string.Compare(p._PrCategory, q._PrCategory, StringComparison.CurrentCultureIgnoreCase);
            if (result != 0)
                return result;
            result = string.Compare(p._Employee, q._Employee);
            if (result != 0)
                return result;
            return string.Compare(p._Project, q._Project, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    [ClientTable(LabelKey = "ProjectTransBudgetPivot", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class ProjectBudgetPivotClient : ProjectBudgetPivotBase, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Reports ProjectBudgetPivot, not this client class, as the entity type this row stands
        /// for.
        /// </summary>
        public Type BaseEntityType() { return typeof(ProjectBudgetPivot); }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        [Key]
        public string Project { get { return _Project; } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee { get { return _Employee; } }

        /// <summary>
        /// This is computed on each read from _Employee and is not a stored column.
        /// </summary>
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(_CompanyId, typeof(Employee), _Employee); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        [Key]
        public string PrCategory { get { return _PrCategory; } }
        
        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory); } }
        
        #region Reference
        [Reporting]
        public PrCategoryClient RefPrCategory { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory); } }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Employee), _Employee); } }
        #endregion
    }

    /// <summary>
    /// This abstract base holds the value columns shared by the pivot client: each one is a getter
    /// over a ProjectBudgetSum field, with no setters.
    /// </summary>
    public abstract class ProjectBudgetPivotBase : ProjectBudgetSum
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

        #region Reference
        [Reporting]
        public ProjectClient RefProject { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }
        #endregion
    }
}

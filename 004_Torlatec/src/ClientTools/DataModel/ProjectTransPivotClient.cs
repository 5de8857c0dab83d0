/*
 * Provides localized column captions for a project transaction pivot, along with a comparer that
 * orders its rows. Each caption on ProjectTransPivotClientText is rebuilt on every read by joining
 * Localization.lookup results, with the later words lowercased, so captions follow the current
 * language. The captions cover actual, budget, anchor budget, norm and previous-period values,
 * plus differences written as "first-second" in parentheses. ProjectTransPivotClientSort orders
 * ProjectTransSum rows by project, category type, category, employee and payroll category.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// All members are static getters with no caching, so a language change shows up on the next
    /// read without any reset.
    /// </summary>
    public class ProjectTransPivotClientText
    {
        public static string Purchase { get { return Localization.lookup("Purchase"); } }
        /// <summary>
        /// The pattern is: first word as looked up, a space, then the measure lowercased. Example:
        /// if the lookups give "Actual" and "Cost price", the caption is "Actual cost price".
        /// </summary>
        public static string Cost { get { return Localization.lookup("Actual") + " " + Localization.lookup("CostPrice").ToLower(); } }
        public static string Sales { get { return Localization.lookup("Actual") + " " + Localization.lookup("SalesPrice").ToLower(); } }
        public static string Employee { get { return Localization.lookup("Employee"); } }
        public static string Qty { get { return Localization.lookup("Actual") + " " + Localization.lookup("Qty").ToLower(); } }
        /// <summary>
        /// The norm quantity caption uses the NormHours text as its first word instead of Actual or
        /// Budget.
        /// </summary>
        public static string NormQty { get { return Localization.lookup("NormHours") + " " + Localization.lookup("Qty").ToLower(); } }
        public static string BudgetQty { get { return Localization.lookup("Budget") + " " + Localization.lookup("Qty").ToLower(); } }
        public static string BudgetSales { get { return Localization.lookup("Budget") + " " + Localization.lookup("SalesPrice").ToLower(); } }
        public static string BudgetCost { get { return Localization.lookup("Budget") + " " + Localization.lookup("CostPrice").ToLower(); } }

        /// <summary>
        /// These anchor budget captions follow the same pattern as the budget ones, with
        /// AnchorBudget as the first word.
        /// </summary>
        public static string AnchorBudgetQty { get { return Localization.lookup("AnchorBudget") + " " + Localization.lookup("Qty").ToLower(); } }
        public static string AnchorBudgetSales { get { return Localization.lookup("AnchorBudget") + " " + Localization.lookup("SalesPrice").ToLower(); } }
        public static string AnchorBudgetCost { get { return Localization.lookup("AnchorBudget") + " " + Localization.lookup("CostPrice").ToLower(); } }

        /// <summary>
        /// The previous-period marker is joined with no space before "(" and one space after ")".
        /// Example: lookups "Actual", "Previous" and "Qty" give "Actual(previous) qty".
        /// </summary>
        public static string QtyPrev { get { return Localization.lookup("Actual") + "(" + Localization.lookup("Previous").ToLower() + ") " + Localization.lookup("Qty").ToLower(); } }
        public static string SalesPrev { get { return Localization.lookup("Actual") + "(" + Localization.lookup("Previous").ToLower() + ") " + Localization.lookup("SalesPrice").ToLower(); } }
        public static string CostPrev { get { return Localization.lookup("Actual") + "(" + Localization.lookup("Previous").ToLower() + ") " + Localization.lookup("CostPrice").ToLower(); } }

        #region Budget
        /// <summary>
        /// Difference captions put the measure first and then the two lowercased sources joined by
        /// "-", for example "Qty (actual-budget)". They only name the comparison; no values are
        /// subtracted here.
        /// </summary>
        public static string QtyActualBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }
        public static string QtyNormBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("NormHours").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }
        public static string QtyActualNormDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("NormHours").ToLower() + ")"; } }
        public static string SalesActualBudgetDiff { get { return Localization.lookup("SalesPrice") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }
        public static string CostActualBudgetDiff { get { return Localization.lookup("CostPrice") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }
 
        #endregion
        
        #region Anchor Budget
        /// <summary>
        /// This mirrors the budget difference block, with AnchorBudget as the second term; for
        /// example, "Qty (actual-anchorbudget)" if the lookup returns that text.
        /// </summary>
        public static string QtyActualAnchorBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }
        public static string QtyNormAnchorBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("NormHours").ToLower() + "-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }
        public static string SalesActualAnchorBudgetDiff { get { return Localization.lookup("SalesPrice") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }
        public static string CostActualAnchorBudgetDiff { get { return Localization.lookup("CostPrice") + " (" + Localization.lookup("Actual").ToLower() + "-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }
        /// <summary>
        /// This caption compares the anchor budget with the budget itself rather than with actual
        /// values.
        /// </summary>
        public static string QtyAnchorBudBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("AnchorBudget").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }
        #endregion
        #region previous
        /// <summary>
        /// Previous-period differences nest the marker inside the parentheses, for example "Qty
        /// (actual(previous)-budget)".
        /// </summary>
        public static string QtyActualPrevBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("Actual").ToLower() + "(" + Localization.lookup("Previous").ToLower() + ")-" + Localization.lookup("Budget").ToLower() + ")"; } }
        public static string SalesActualPrevBudgetDiff { get { return Localization.lookup("SalesPrice") + " (" + Localization.lookup("Actual").ToLower() + "(" + Localization.lookup("Previous").ToLower() + ")-" + Localization.lookup("Budget").ToLower() + ")"; } }
        public static string CostActualPrevBudgetDiff { get { return Localization.lookup("CostPrice") + " (" + Localization.lookup("Actual").ToLower() + "(" + Localization.lookup("Previous").ToLower() + ")-" + Localization.lookup("Budget").ToLower() + ")"; } }

        public static string QtyActualPrevAnchorBudDiff { get { return Localization.lookup("Qty") + " (" + Localization.lookup("Actual").ToLower() + "(" + Localization.lookup("Previous").ToLower() + ")-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }
        public static string SalesActualPrevAnchorBudgetDiff { get { return Localization.lookup("SalesPrice") + " (" + Localization.lookup("Actual").ToLower() + "(" + Localization.lookup("Previous").ToLower() + ")-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }
        public static string CostActualPrevAnchorBudgetDiff { get { return Localization.lookup("CostPrice") + " (" + Localization.lookup("Actual").ToLower() + "(" + Localization.lookup("Previous").ToLower() + ")-" + Localization.lookup("AnchorBudget").ToLower() + ")"; } }

        /// <summary>
        /// These complete the anchor-versus-budget comparison for sales and cost;
        /// QtyAnchorBudBudDiff above covers quantity.
        /// </summary>
        public static string SalesAnchorBudBudDiff { get { return Localization.lookup("SalesPrice") + " (" + Localization.lookup("AnchorBudget").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }
        public static string CostAnchorBudBudDiff { get { return Localization.lookup("CostPrice") + " (" + Localization.lookup("AnchorBudget").ToLower() + "-" + Localization.lookup("Budget").ToLower() + ")"; } }

        #endregion
    }

    public class ProjectTransPivotClientSort : System.Collections.IComparer
    {
        /// <summary>
        /// Both arguments are cast to ProjectTransSum, so other types throw InvalidCastException.
        /// Every string key uses the default string.Compare, which is culture-sensitive and
        /// case-sensitive, unlike the case-insensitive budget comparer. A null string sorts before
        /// any non-null one, and two nulls tie. Each key is used only when all earlier keys are
        /// equal.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            var x = (ProjectTransSum)_x;
            var y = (ProjectTransSum)_y;

            int result;
            result = string.Compare(x._Project, y._Project);
            if (result != 0)
                return result;
            // Category types are compared by subtracting their int values, and only the sign
            // matters. Example: types 1 and 3 give -2, so the first row sorts earlier.
            result = ((int)x._CatType - (int)y._CatType);
            if (result != 0)
                return result;
            result = string.Compare(x._PrCategory, y._PrCategory);
            if (result != 0)
                return result;
            result = string.Compare(x._Employee, y._Employee);
            if (result != 0)
                return result;
            // The payroll category is the last tie-breaker, so rows equal on all five keys compare
            // as 0.
            return string.Compare(x._PayrollCategory, y._PayrollCategory);
        }
    }
}

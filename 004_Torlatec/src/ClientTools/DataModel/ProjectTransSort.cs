/*
 * Defines a sort order for project transactions and a set of localized column and field labels for
 * them. ProjectTransSort is a non-generic comparer, so it works with APIs that hand it plain
 * objects, such as Array.Sort on an object array or ArrayList.Sort, and it casts both arguments to
 * ProjectTrans before comparing. ProjectTransClientText exposes static string properties whose
 * getters call Localization.lookup on every read, so a label follows whatever the lookup returns
 * at that moment. Some labels are a single key; others join several looked-up words with fixed
 * separators.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.Service;
using Torlatec.ClientTools.Util;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Microsoft.Win32;
using System.Collections.Generic;
using Torlatec.API.System;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Orders ProjectTrans records by date, then by posted journal id, then by voucher, then by
    /// project, each key deciding only when all earlier keys are equal.
    /// </summary>
    public class ProjectTransSort : System.Collections.IComparer
    {
        /// <summary>
        /// Returns a negative value when x sorts first, positive when y does, and zero only when
        /// date, journal posted id, voucher and project all match. The two journal and voucher
        /// steps return the raw difference rather than -1 or 1, so callers should test only the
        /// sign.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            // Both arguments must be ProjectTrans; any other object makes the cast throw
            // InvalidCastException, and a null argument fails with NullReferenceException when its
            // fields are read below.
            var x = (ProjectTrans)_x;
            var y = (ProjectTrans)_y;
            // Earlier dates sort first. The date keeps its full value, so two records on the same
            // day but with different times do not tie here.
            if (x._Date > y._Date)
                return 1;
            if (x._Date < y._Date)
                return -1;
            // The difference of the posted journal ids gives the order. With x at 5 and y at 3,
            // val is 2, so x sorts after y. With equal ids, val is 0 and the voucher decides.
            var val = x._JournalPostedId - y._JournalPostedId;
            if (val != 0)
                return val;
            // Same rule for vouchers. With x at 10 and y at 12, val is -2, so x sorts first.
            val = x._Voucher - y._Voucher;
            if (val != 0)
                return val;
            // The last tie breaker compares project keys as strings using the current culture, not
            // ordinally. A null project sorts before any non-null one, and two nulls compare
            // equal.
            return string.Compare(x._Project, y._Project);
        }
    }

    /// <summary>
    /// Static label texts for project transaction columns and fields. The getters hold no cache, so
    /// every read performs a new lookup.
    /// </summary>
    public class ProjectTransClientText
    {
        /// <summary>
        /// The property name and the lookup key can differ; the key passed to lookup is what
        /// decides the text.
        /// </summary>
        public static string LineNumber { get { return Torlatec.ClientTools.Localization.lookup("LineNo"); } }
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string Qty { get { return Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string Duty { get { return Torlatec.ClientTools.Localization.lookup("Duty"); } }
        public static string PurchasePrice { get { return Torlatec.ClientTools.Localization.lookup("PurchasePrice"); } }
        public static string CostPrice { get { return Torlatec.ClientTools.Localization.lookup("CostPrice"); } }
        public static string SalesPrice { get { return Torlatec.ClientTools.Localization.lookup("SalesPrice"); } }
        public static string PurchaseAmount { get { return Torlatec.ClientTools.Localization.lookup("PurchaseAmount"); } }
        public static string Completed { get { return Torlatec.ClientTools.Localization.lookup("Completed"); } }
        /// <summary>
        /// Reads the key "EmptyProjectOnHold", not a key matching the property name.
        /// </summary>
        public static string EmptyAccountOnHold { get { return Torlatec.ClientTools.Localization.lookup("EmptyProjectOnHold"); } }
        public static string ReferenceNumber { get { return Torlatec.ClientTools.Localization.lookup("ReferenceNumber"); } }
        /// <summary>
        /// SendToOrder shows the text of the "OrderNumber" key.
        /// </summary>
        public static string SendToOrder { get { return Torlatec.ClientTools.Localization.lookup("OrderNumber"); } }
        /// <summary>
        /// CostAmount and SalesAmount read the "CostValue" and "SalesValue" keys, which later
        /// composite labels also use.
        /// </summary>
        public static string CostAmount { get { return Torlatec.ClientTools.Localization.lookup("CostValue"); } }
        public static string SalesAmount { get { return Torlatec.ClientTools.Localization.lookup("SalesValue"); } }
        public static string DiscountPct { get { return Torlatec.ClientTools.Localization.lookup("DiscountPct"); } }
        /// <summary>
        /// Item reads the "ItemNumber" key.
        /// </summary>
        public static string Item { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        public static string NumberSerie { get { return Torlatec.ClientTools.Localization.lookup("NumberSerie"); } }
        public static string TransType { get { return Torlatec.ClientTools.Localization.lookup("TransType"); } }
        public static string HasVoucher { get { return Torlatec.ClientTools.Localization.lookup("HasVoucher"); } }
        public static string Project { get { return Torlatec.ClientTools.Localization.lookup("Project"); } }
        public static string Unit { get { return Torlatec.ClientTools.Localization.lookup("Unit"); } }
        public static string Origin { get { return Torlatec.ClientTools.Localization.lookup("Origin"); } }
        /// <summary>
        /// PrCategory reads the plain "Category" key.
        /// </summary>
        public static string PrCategory { get { return Torlatec.ClientTools.Localization.lookup("Category"); } }
        public static string PayrollCategory { get { return Torlatec.ClientTools.Localization.lookup("PayrollCategory"); } }
        public static string Employee { get { return Torlatec.ClientTools.Localization.lookup("Employee"); } }
        /// <summary>
        /// CreditorAccount reads the "Creditor" key.
        /// </summary>
        public static string CreditorAccount { get { return Torlatec.ClientTools.Localization.lookup("Creditor"); } }
        public static string ProjectName { get { return Torlatec.ClientTools.Localization.lookup("ProjectName"); } }
        public static string PayrollCategoryName { get { return Torlatec.ClientTools.Localization.lookup("PayrollCategoryName"); } }
        public static string CreditorName { get { return Torlatec.ClientTools.Localization.lookup("CreditorName"); } }
        public static string EmployeeName { get { return Torlatec.ClientTools.Localization.lookup("EmployeeName"); } }
        public static string CategoryName { get { return Torlatec.ClientTools.Localization.lookup("CategoryName"); } }
        public static string Invoiced { get { return Torlatec.ClientTools.Localization.lookup("Invoiced"); } }
        /// <summary>
        /// Composite label: the first lookup, a space, then the second lookup in parentheses.
        /// </summary>
        public static string InvoicedCostValue { get { return Torlatec.ClientTools.Localization.lookup("Invoiced") + " (" + Torlatec.ClientTools.Localization.lookup("CostValue") + ")"; } }
        public static string InvoicedOnInvoice { get { return Torlatec.ClientTools.Localization.lookup("InvoicedOnInvoice"); } }
        public static string Invoiceable { get { return Torlatec.ClientTools.Localization.lookup("Invoiceable"); } }
        /// <summary>
        /// The difference and budget labels join two lookups with a comma and a space. If lookup
        /// returned A for "Qty" and B for "Difference", the label would be "A, B".
        /// </summary>
        public static string QtyDiff { get { return Torlatec.ClientTools.Localization.lookup("Qty") + ", " + Torlatec.ClientTools.Localization.lookup("Difference"); } }
        public static string CostDiff { get { return Torlatec.ClientTools.Localization.lookup("CostValue") + ", " + Torlatec.ClientTools.Localization.lookup("Difference"); } }
        public static string SalesDiff { get { return Torlatec.ClientTools.Localization.lookup("SalesValue") + ", " + Torlatec.ClientTools.Localization.lookup("Difference"); } }
        public static string BudgetQty { get { return Torlatec.ClientTools.Localization.lookup("Qty") + ", " + Torlatec.ClientTools.Localization.lookup("Budget"); } }
        public static string BudgetCost { get { return Torlatec.ClientTools.Localization.lookup("CostValue") + ", " + Torlatec.ClientTools.Localization.lookup("Budget"); } }
        public static string BudgetSales { get { return Torlatec.ClientTools.Localization.lookup("SalesValue") + ", " + Torlatec.ClientTools.Localization.lookup("Budget"); } }
        public static string BudgetInvoiced { get { return Torlatec.ClientTools.Localization.lookup("Invoiced") + ", " + Torlatec.ClientTools.Localization.lookup("Budget"); } }
        /// <summary>
        /// Three lookups combine here. If they returned A for "Invoiced", B for "Qty" and C for
        /// "Budget", the label would be "A, B (C)".
        /// </summary>
        public static string BudgetInvoicedQty { get { return Torlatec.ClientTools.Localization.lookup("Invoiced") + ", " + Torlatec.ClientTools.Localization.lookup("Qty") + " (" + Torlatec.ClientTools.Localization.lookup("Budget") + ")"; } }

        public static string TimeFrom { get { return Torlatec.ClientTools.Localization.lookup("TimeFrom"); } }
        public static string TimeTo { get { return Torlatec.ClientTools.Localization.lookup("TimeTo"); } }
        public static string Task { get { return Torlatec.ClientTools.Localization.lookup("Task"); } }
        public static string WIP { get { return Torlatec.ClientTools.Localization.lookup("WIP"); } }
        /// <summary>
        /// The WIP, expense and invoiced quantity and amount labels join their two lookups with a
        /// single space and no other punctuation.
        /// </summary>
        public static string WIPQty { get { return Torlatec.ClientTools.Localization.lookup("WIP") + " " + Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string WIPAmount { get { return Torlatec.ClientTools.Localization.lookup("WIP") + " " + Torlatec.ClientTools.Localization.lookup("Amount"); } }

        public static string ExpensedQty { get { return Torlatec.ClientTools.Localization.lookup("Expense") + " " + Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string ExpensedAmount { get { return Torlatec.ClientTools.Localization.lookup("Expense") + " " + Torlatec.ClientTools.Localization.lookup("Amount"); } }

        public static string InvoicedQty { get { return Torlatec.ClientTools.Localization.lookup("Invoiced") + " " + Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string InvoicedAmount { get { return Torlatec.ClientTools.Localization.lookup("Invoiced") + " " + Torlatec.ClientTools.Localization.lookup("Amount"); } }

        /// <summary>
        /// From this point the lookups use the short name Localization instead of the fully
        /// qualified name.
        /// </summary>
        public static string Remove { get { return Localization.lookup("Remove"); } }
        public static string Debtor { get { return Localization.lookup("Debtor"); } }
        public static string PersonInCharge { get { return Localization.lookup("PersonInCharge"); } }
        /// <summary>
        /// Joins the "PersonInCharge" and "Name" lookups with a space.
        /// </summary>
        public static string PersonInChargeName { get { return Localization.lookup("PersonInCharge") + " " + Localization.lookup("Name"); } }

        /// <summary>
        /// OpeningBalance reads the "Primo" key, and its CostValue variant appends the cost value
        /// text in parentheses.
        /// </summary>
        public static string OpeningBalance { get { return Localization.lookup("Primo"); } }
        public static string OpeningBalanceCostValue { get { return Localization.lookup("Primo") + " (" + Localization.lookup("CostValue") + ")"; } }
        public static string EmployeeFee { get { return Localization.lookup("EmployeeFee"); } }
        public static string EmployeeFeeCostValue { get { return Localization.lookup("EmployeeFee") + " (" + Localization.lookup("CostValue") + ")"; } }
        public static string Expenses { get { return Localization.lookup("Expenses"); } }
        public static string ExpensesCostValue { get { return Localization.lookup("Expenses") + " (" + Localization.lookup("CostValue") + ")"; } }
        public static string Adjustment { get { return Localization.lookup("Adjustment"); } }
        public static string AdjustmentCostValue { get { return Localization.lookup("Adjustment") + " (" + Localization.lookup("CostValue") + ")"; } }
        /// <summary>
        /// ClosingBalance reads the "WIP" key, so it shows the same text as the WIP property above.
        /// </summary>
        public static string ClosingBalance { get { return Localization.lookup("WIP"); } }
        public static string ClosingBalanceCostValue { get { return Localization.lookup("WIP") + " (" + Localization.lookup("CostValue") + ")"; } }
        public static string Revenue { get { return Localization.lookup("Revenue"); } }
        public static string RevenueCostValue { get { return Localization.lookup("Revenue") + " (" + Localization.lookup("CostValue") + ")"; } }
        /// <summary>
        /// OnAccount has no CostValue variant, unlike the balance labels around it.
        /// </summary>
        public static string OnAccount { get { return Localization.lookup("OnAccount"); } }
        public static string TotalInvoiced { get { return Localization.lookup("TotalInvoiced"); } }
        public static string TotalInvoicedCostValue { get { return Localization.lookup("TotalInvoiced") + " (" + Localization.lookup("CostValue") + ")"; } }
        public static string ProjectForward { get { return Localization.lookup("ProjectForward"); } }
        public static string ProjectForwardName { get { return Localization.lookup("ProjectForwardName"); } }

        /// <summary>
        /// The fee journal label also has a CostValue variant, built the same way as the balance
        /// labels.
        /// </summary>
        public static string EmployeeFeeJournal { get { return Localization.lookup("EmployeeFeeJournal"); } }
        public static string EmployeeFeeJournalCostValue { get { return Localization.lookup("EmployeeFeeJournal") + " (" + Localization.lookup("CostValue") + ")"; } }
        public static string EmployeeHoursJournal { get { return Localization.lookup("EmployeeHoursJournal"); } }
        public static string AutoWIP { get { return Localization.lookup("AutoWIP"); } }
        public static string ProjectGroup { get { return Localization.lookup("ProjectGroup"); } }
        /// <summary>
        /// EmployeeHoursPosted reads the "Hours" key.
        /// </summary>
        public static string EmployeeHoursPosted { get { return Localization.lookup("Hours"); } }
        public static string WorkSpace { get { return Localization.lookup("WorkSpace"); } }
        public static string Check { get { return Localization.lookup("Check"); } }
    }

}

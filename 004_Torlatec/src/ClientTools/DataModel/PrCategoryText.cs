/*
 * Caption source for category fields, referenced as a Display ResourceType. Each static property
 * calls Localization.lookup on every read, so captions follow the active language, and some
 * combine two looked-up labels.
 */
using System;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class PrCategoryText
    {
        /// <summary>
        /// Several properties read a key other than their own name: Number reads Category, CatType
        /// reads Type, CostRecognition reads Cost, RevenueRecognition reads Revenue and
        /// CanAggregate reads Aggregate.
        /// </summary>
        public static string Number { get { return Torlatec.ClientTools.Localization.lookup("Category"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string CatType { get { return Torlatec.ClientTools.Localization.lookup("Type"); } }
        public static string CategoryName { get { return Torlatec.ClientTools.Localization.lookup("CategoryName"); } }
        public static string InvoicingItemNumber { get { return Torlatec.ClientTools.Localization.lookup("InvoicingItemNumber"); } }        
        public static string ExpenseAccount { get { return Torlatec.ClientTools.Localization.lookup("ExpenseAccount"); } }
        public static string CostRecognition { get { return Torlatec.ClientTools.Localization.lookup("Cost"); } }
        public static string RevenueRecognition { get { return Torlatec.ClientTools.Localization.lookup("Revenue"); } }
        public static string CanAggregate { get { return Torlatec.ClientTools.Localization.lookup("Aggregate"); } }
        /// <summary>
        /// The looked-up PerOBJ text is used as a format string with the Payroll label as its
        /// argument; the next two lines do the same with Item and Employee, and ProjectOrder uses
        /// CopyOBJ with ProjectOrder.
        /// </summary>
        public static string AggregatePayroll { get { return string.Format(Torlatec.ClientTools.Localization.lookup("PerOBJ"), Torlatec.ClientTools.Localization.lookup("Payroll")); } }
        public static string AggregateItem { get { return string.Format(Torlatec.ClientTools.Localization.lookup("PerOBJ"), Torlatec.ClientTools.Localization.lookup("Item")); } }
        public static string AggregateEmployee { get { return string.Format(Torlatec.ClientTools.Localization.lookup("PerOBJ"), Torlatec.ClientTools.Localization.lookup("Employee")); } }
        public static string Summation { get { return Torlatec.ClientTools.Localization.lookup("AutoAggregate"); } }
        public static string ProjectOrder { get { return string.Format(Torlatec.ClientTools.Localization.lookup("CopyOBJ"), Torlatec.ClientTools.Localization.lookup("ProjectOrder")); } }
    }
}

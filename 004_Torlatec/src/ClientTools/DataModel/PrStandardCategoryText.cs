/*
 * Supplies localized labels for the standard category classes. A Display attribute's ResourceType
 * reads each static property by name, and each one returns Localization.lookup of its key on every
 * read.
 */
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    public class PrStandardCategoryText
    {
        public static string Project { get { return Torlatec.ClientTools.Localization.lookup("Project"); } }
        /// <summary>
        /// The property names and keys differ here and for the four charge labels. For example,
        /// PrStandard shows the "MarkupGroup" text and CostPctCharge shows "PctOnCost".
        /// </summary>
        public static string PrStandard { get { return Torlatec.ClientTools.Localization.lookup("MarkupGroup"); } }
        public static string PrCategory { get { return Torlatec.ClientTools.Localization.lookup("Category"); } }
        public static string Value { get { return Torlatec.ClientTools.Localization.lookup("Value"); } }
        public static string ChargeType { get { return Torlatec.ClientTools.Localization.lookup("ChargeType"); } }
        public static string CostPctCharge { get { return Torlatec.ClientTools.Localization.lookup("PctOnCost"); } } 
        public static string CostAmountCharge { get { return Torlatec.ClientTools.Localization.lookup("AmountOnCost"); } } 
        public static string SalesPctCharge { get { return Torlatec.ClientTools.Localization.lookup("PctOnSales"); } } 
        public static string SalesAmountCharge { get { return Torlatec.ClientTools.Localization.lookup("AmountOnSales"); } } 
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
    }
}

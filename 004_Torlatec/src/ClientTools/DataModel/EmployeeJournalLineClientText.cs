/*
 * Static properties that each turn a fixed key into display text through Localization.lookup. The
 * lookup runs again on every read and nothing is cached, so a label always reflects whatever
 * Localization returns at that moment.
 */
using Torlatec.ClientTools;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Holds no fields or instance state, so every member can be read without creating an object.
    /// </summary>
    public class EmployeeJournalLineClientText
    {
        /// <summary>
        /// Each getter passes a key spelled exactly like its own property name.
        /// </summary>
        public static string Employee { get { return Localization.lookup("Employee"); } }

        public static string Text { get { return Localization.lookup("Text"); } }

        public static string CostCategory { get { return Localization.lookup("CostCategory"); } }

        public static string Project { get { return Localization.lookup("Project"); } }

        public static string FromTime { get { return Localization.lookup("FromTime"); } }

        public static string ToTime { get { return Localization.lookup("ToTime"); } }

        public static string CostPrice { get { return Localization.lookup("CostPrice"); } }

        public static string SalesPrice { get { return Localization.lookup("SalesPrice"); } }

        public static string DiscountPct { get { return Localization.lookup("DiscountPct"); } }

        public static string Qty { get { return Localization.lookup("Qty"); } }        
    }
}

/*
 * Supplies localized captions for inventory journal line columns. Each static property calls
 * Localization.lookup on every read, so the caption follows the language active at that moment.
 */
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class InvJournalLineLineText
    {
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string Qty { get { return Torlatec.ClientTools.Localization.lookup("Qty"); } }
        /// <summary>
        /// Price looks up the "SalesPrice" key.
        /// </summary>
        public static string Price { get { return Torlatec.ClientTools.Localization.lookup("SalesPrice"); } }
        public static string CostPrice { get { return Torlatec.ClientTools.Localization.lookup("CostPrice"); } }
        public static string CostValue { get { return Torlatec.ClientTools.Localization.lookup("CostValue"); } }
        public static string MovementType { get { return Torlatec.ClientTools.Localization.lookup("MovementType"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        /// <summary>
        /// Account and DCAccount look up "LedgerAccount" and "DebtorAndCreditor", which differ from
        /// their property names.
        /// </summary>
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("LedgerAccount"); } }
        public static string OffsetAccount { get { return Torlatec.ClientTools.Localization.lookup("OffsetAccount"); } }
        public static string DCAccount { get { return Torlatec.ClientTools.Localization.lookup("DebtorAndCreditor"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        public static string WarehouseTo { get { return Torlatec.ClientTools.Localization.lookup("WarehouseTo"); } }
        public static string LocationTo { get { return Torlatec.ClientTools.Localization.lookup("LocationTo"); } }
        public static string ReportAsFinished { get { return Torlatec.ClientTools.Localization.lookup("ReportAsFinished"); } }
        /// <summary>
        /// ReportAsFinishedDeep is captioned with the "AllLevels" key.
        /// </summary>
        public static string ReportAsFinishedDeep { get { return Torlatec.ClientTools.Localization.lookup("AllLevels"); } }
    }
}

/*
 * Supplies localized display labels for closing-sheet fields, so field captions can follow the
 * current language.
 */
using Torlatec.ClientTools;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class GLClosingSheetText
    {
        /// <summary>
        /// Every property calls Localization.lookup on each read, with a key equal to its own name,
        /// and keeps no cached text.
        /// </summary>
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string OffsetAccount { get { return Localization.lookup("OffsetAccount"); } }
        public static string NumberSerie { get { return Localization.lookup("NumberSerie"); } }
        public static string TransType { get { return Localization.lookup("TransType"); } }
        public static string FromDate { get { return Localization.lookup("FromDate"); } }
        public static string ToDate { get { return Localization.lookup("ToDate"); } }
        public static string FromAccount { get { return Localization.lookup("FromAccount"); } }
        public static string ToAccount { get { return Localization.lookup("ToAccount"); } }
        public static string IncludeAll { get { return Localization.lookup("IncludeAll"); } }
        public static string BlockedForAllocation { get { return Localization.lookup("BlockedForAllocation"); } }
    }
}

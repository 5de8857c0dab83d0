/*
 * Provides localized captions for employee commission fields. Each static property calls
 * Localization.lookup on every read, so the text follows the current language.
 */
namespace Torlatec.ClientTools.DataModel
{
public class EmployeeCommissionClientText
{
        static public string Employee { get { return Torlatec.ClientTools.Localization.lookup("Employee"); } }
        /// <summary>
        /// Several properties use a lookup key different from their own name: Item reads
        /// "ItemNumber", ItemGroup "InventoryGroup" and DebGroup "AccountGroup".
        /// </summary>
        static public string Item { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        static public string ItemGroup { get { return Torlatec.ClientTools.Localization.lookup("InventoryGroup"); } }
        static public string DebGroup { get { return Torlatec.ClientTools.Localization.lookup("AccountGroup"); } }
        static public string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        static public string FromDate { get { return Torlatec.ClientTools.Localization.lookup("FromDate"); } }
        static public string ToDate { get { return Torlatec.ClientTools.Localization.lookup("ToDate"); } }
        static public string FixedPrice { get { return Torlatec.ClientTools.Localization.lookup("FixedPrice"); } }
        static public string Rate { get { return Torlatec.ClientTools.Localization.lookup("Rate"); } }
        static public string Disabled { get { return Torlatec.ClientTools.Localization.lookup("Disabled"); } }
        static public string PerLine { get { return Torlatec.ClientTools.Localization.lookup("PerLine"); } }
        static public string Base { get { return Torlatec.ClientTools.Localization.lookup("Base"); } }
        static public string Commission { get { return Torlatec.ClientTools.Localization.lookup("Commission"); } }
        /// <summary>
        /// KeepLooking is captioned with the "Continue" key.
        /// </summary>
        static public string KeepLooking { get { return Torlatec.ClientTools.Localization.lookup("Continue"); } }
        static public string AccountName { get { return Torlatec.ClientTools.Localization.lookup("AccountName"); } }
}
}    

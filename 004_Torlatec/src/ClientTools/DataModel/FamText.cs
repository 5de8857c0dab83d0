/*
 * Supplies localized label text for fixed-asset fields. Each static property calls
 * Localization.lookup with a key on every read, so the text follows whatever the lookup returns at
 * that moment. A Display attribute that names this class as ResourceType finds its text through
 * the property whose name matches its Name. Renaming a property therefore breaks those labels,
 * even when the lookup key stays the same. Several properties use a key that differs from their
 * own name, so the property name cannot be used to guess the key.
 */
namespace Torlatec.ClientTools.DataModel
{
    public class FamText
    {
        public static string Asset { get { return Localization.lookup("Asset"); } }
        public static string Category { get { return Localization.lookup("Category"); } }
        public static string Insurer { get { return Localization.lookup("Insurer"); } }
        public static string SoldTo { get { return Localization.lookup("SoldTo"); } }
        /// <summary>
        /// The property is named Parent but reads the MainAsset key; attributes bind to the name
        /// Parent.
        /// </summary>
        public static string Parent { get { return Localization.lookup("MainAsset"); } }
        public static string SerialNo { get { return Localization.lookup("SerialNumber"); } }        
        public static string Manufacturer { get { return Localization.lookup("Manufacturer"); } }
        public static string Model { get { return Localization.lookup("Model"); } }
        public static string InsuranceNo { get { return Localization.lookup("InsuranceNumber"); } }

        public static string AssetLifeCycle { get { return Localization.lookup("AssetLifeCycle"); } }
        public static string DepreciationMethod { get { return Localization.lookup("DepreciationMethod"); } }
        public static string DepreciationRate { get { return Localization.lookup("DepreciationRate"); } }
        public static string InsuranceAmount { get { return Localization.lookup("InsuranceAmount"); } }
        public static string NonDepreciableAmount { get { return Localization.lookup("NonDepreciableAmount"); } }
        /// <summary>
        /// ResidualValue takes its text from the ScrapValue key.
        /// </summary>
        public static string ResidualValue { get { return Localization.lookup("ScrapValue"); } }
        public static string DecommissionCost { get { return Localization.lookup("DecommissionCost"); } }
        public static string PurchaseDate { get { return Localization.lookup("PurchaseDate"); } }
        /// <summary>
        /// CapitalizationDate takes its text from the StartDepreciation key.
        /// </summary>
        public static string CapitalizationDate { get { return Localization.lookup("StartDepreciation"); } }
        public static string DisposalDate { get { return Localization.lookup("DisposalDate"); } }
        /// <summary>
        /// Builds a composite label: the LastOBJ text is used as a format string, and the localized
        /// Depreciation text is inserted as its argument {0}.
        /// </summary>
        public static string LastDepreciation { get { return string.Format(Localization.lookup("LastOBJ"), Localization.lookup("Depreciation")); } }


        /// <summary>
        /// CostValue reads the PurchaseAmount key, and Years further down reads ServiceLife.
        /// </summary>
        public static string CostValue { get { return Localization.lookup("PurchaseAmount"); } }
        public static string Depreciation { get { return Localization.lookup("Depreciation"); } }
        public static string ManualDepreciation { get { return Localization.lookup("ManualDepreciation"); } }
        public static string Years { get { return Localization.lookup("ServiceLife"); } }
        public static string AssetName { get { return Localization.lookup("AssetName"); } }
        public static string WriteUp { get { return Localization.lookup("WriteUp"); } }
        public static string WriteOff { get { return Localization.lookup("WriteOff"); } }
        public static string WriteDown { get { return Localization.lookup("WriteDown"); } }
        public static string Sale { get { return Localization.lookup("Sale"); } }
        public static string BookedValue { get { return Localization.lookup("BookedValue"); } }
        public static string DepreciationPeriod { get { return Localization.lookup("DepreciationPeriod"); } }
        public static string ReversedDepreciation { get { return Localization.lookup("ReversedDepreciation"); } }
    }
}

/*
 * Localized labels for PrStandardClient; ItemPriceCalculation shows the "MaterialSalesPrice" text.
 */
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    public class PrStandardText
    {
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string ItemPriceCalculation { get { return Torlatec.ClientTools.Localization.lookup("MaterialSalesPrice"); } }
    }
}

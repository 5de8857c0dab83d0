using Torlatec.ClientTools;

namespace Torlatec.ClientTools.Controls
{
    public class FilterPropertiesText
    {
        public static string PropertyName { get { return Localization.lookup("PropertyName"); } }
        public static string UserInput { get { return Localization.lookup("FilterValues"); } }
        public static string Ascending { get { return Localization.lookup("Ascending"); } }
    }
}

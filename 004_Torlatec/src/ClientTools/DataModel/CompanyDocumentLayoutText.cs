/*
 * Holds static properties whose values are localized labels fetched through Localization.lookup on
 * each read, for use as display-name resources; DocumentUseFor reads the CompanyDocumentUse key.
 */
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class CompanyDocumentLayoutText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Default { get { return Localization.lookup("Default"); } }
        public static string DocumentUseFor { get { return Localization.lookup("CompanyDocumentUse"); } }
        public static string PageNumberPos { get { return Localization.lookup("PageNumberPos"); } }
        public static string Font { get { return Localization.lookup("Font"); } }
    }
}

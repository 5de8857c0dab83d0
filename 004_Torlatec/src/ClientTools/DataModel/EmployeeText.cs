/*
 * Supplies localized captions for employee fields and columns as static properties. Each property
 * calls Localization.lookup on every read instead of caching a string. Several property names
 * differ from the key they look up, such as Mobil reading MobilPhone and CloseDate reading
 * ReportAsReadyDate, so renaming a property does not change its text. The two Private captions
 * join two looked-up words with a space.
 */
using Torlatec.DataModel;
using Torlatec.ClientTools;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Attributes;

namespace Torlatec.ClientTools.DataModel
{
    public partial class EmployeeText
    {
        public static string Number => Torlatec.ClientTools.Localization.lookup("Number");
        public static string Name => Torlatec.ClientTools.Localization.lookup("Name");
        public static string Email => Torlatec.ClientTools.Localization.lookup("Email");
        /// <summary>
        /// The key here is MobilPhone, while PrivateMobil below looks up the separate key Mobil.
        /// </summary>
        public static string Mobil => Torlatec.ClientTools.Localization.lookup("MobilPhone");
        public static string PersonalId => Torlatec.ClientTools.Localization.lookup("PersonalIdNumber");
        public static string UserName => Torlatec.ClientTools.Localization.lookup("UserId");
        public static string Hired => Torlatec.ClientTools.Localization.lookup("Hired");
        public static string Terminated => Torlatec.ClientTools.Localization.lookup("Terminated");
        public static string Employee => Torlatec.ClientTools.Localization.lookup("Employee");
        public static string PayId => Torlatec.ClientTools.Localization.lookup("PayId");
        public static string ShowCost => Torlatec.ClientTools.Localization.lookup("ShowCost");
        public static string Calendar => Torlatec.ClientTools.Localization.lookup("Calendar");
        public static string Description => Torlatec.ClientTools.Localization.lookup("Description");
        public static string Date => Torlatec.ClientTools.Localization.lookup("Date");
        public static string Hours => Torlatec.ClientTools.Localization.lookup("Hours");
        public static string Week => Torlatec.ClientTools.Localization.lookup("Week");
        public static string Month => Torlatec.ClientTools.Localization.lookup("Month");
        /// <summary>
        /// Day reads the DayView key, and UserName reads UserId.
        /// </summary>
        public static string Day => Torlatec.ClientTools.Localization.lookup("DayView");
        public static string ApproveDate => Torlatec.ClientTools.Localization.lookup("ApproveDate");
        public static string CloseDate => Torlatec.ClientTools.Localization.lookup("ReportAsReadyDate");
        public static string ApproveOnEmail => Torlatec.ClientTools.Localization.lookup("ApproveOnEmail");
        /// <summary>
        /// Built from two lookups joined by a space, so if the lookups return Private and Email the
        /// caption is Private Email. The word order is fixed here whatever the language.
        /// </summary>
        public static string PrivateEmail => $"{Torlatec.ClientTools.Localization.lookup("Private")} {Torlatec.ClientTools.Localization.lookup("Email")}";
        public static string PrivateMobil => $"{Torlatec.ClientTools.Localization.lookup("Private")} {Torlatec.ClientTools.Localization.lookup("Mobil")}";
    }
}

/*
 * Supplies localized column labels for time journal lines and two non-generic IComparer
 * implementations that order TMJournalLine objects. One comparer orders by line number, the other
 * by employee and then date. Both fall back to the row id, so lines that tie on their main keys
 * still get a definite order.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using System.Timers;

namespace Torlatec.ClientTools.DataModel
{
    public class TMJournalLineText
    {
        public static string Name { get { return Localization.lookup("Name"); } }

        /// <summary>
        /// Each Day label joins the translated DayView text with a fixed digit and no space; Day3
        /// is the translation followed by 3. The seven entries cover one week.
        /// </summary>
        public static string Day1 { get { return Localization.lookup("DayView") + "1"; } }
        public static string Day2 { get { return Localization.lookup("DayView") + "2"; } }
        public static string Day3 { get { return Localization.lookup("DayView") + "3"; } }
        public static string Day4 { get { return Localization.lookup("DayView") + "4"; } }
        public static string Day5 { get { return Localization.lookup("DayView") + "5"; } }
        public static string Day6 { get { return Localization.lookup("DayView") + "6"; } }
        public static string Day7 { get { return Localization.lookup("DayView") + "7"; } }

        public static string RegistrationType { get { return Localization.lookup("RegistrationType"); } }
        public static string Period { get { return Localization.lookup("Period"); } }
        public static string Total { get { return Localization.lookup("Total"); } }
        public static string NormHours { get { return Localization.lookup("NormHours"); } }
        public static string Dif { get { return Localization.lookup("Dif"); } }
        public static string Status { get { return Localization.lookup("Status"); } }
        public static string Group { get { return Localization.lookup("Group"); } }
        public static string GroupName { get { return Localization.lookup("GroupName"); } }
        public static string ClosedBy { get { return Localization.lookup("ClosedBy"); } }
        public static string ApprovedBy { get { return Localization.lookup("ApprovedBy"); } }
        public static string RegisteredHours { get { return Localization.lookup("RegisteredHours"); } }

        /// <summary>
        /// Joins two translated words with a space through string.Format: the From translation, a
        /// space, then the Address translation.
        /// </summary>
        public static string AddressFrom { get { return string.Format("{0} {1}", Localization.lookup("From"), Localization.lookup("Address")); } }
        public static string AddressTo { get { return string.Format("{0} {1}", Localization.lookup("To"), Localization.lookup("Address")); } }
        public static string VechicleRegNo { get { return Localization.lookup("VechicleRegNo"); } }
        public static string Mileage { get { return Localization.lookup("Mileage"); } }
        public static string MileageYTD { get { return Localization.lookup("MileageYTD"); } }
        public static string EfficiencyPercentage { get { return Localization.lookup("EfficiencyPercentage"); } }

        public static string Vacation { get { return Localization.lookup("Vacation"); } }
        public static string VacationYTD { get { return Localization.lookup("VacationYTD"); } }
        public static string OtherVacation { get { return Localization.lookup("OtherVacation"); } }
        public static string OtherVacationYTD{ get { return Localization.lookup("OtherVacationYTD"); } }
        public static string OverTime { get { return Localization.lookup("OverTime"); } }
        public static string OverTimeYTD { get { return Localization.lookup("OverTimeYTD"); } }
        public static string FlexTime { get { return Localization.lookup("FlexTime"); } }
        public static string FlexTimeYTD { get { return Localization.lookup("FlexTimeYTD"); } }
        public static string Sickness { get { return Localization.lookup("Sickness"); } }
        public static string OtherAbsence { get { return Localization.lookup("OtherAbsence"); } }
        public static string Absence { get { return Localization.lookup("Absence"); } }
        
        public static string NotInvoiceable { get { return Localization.lookup("NotInvoiceable"); } }

        public static string CopyLine { get { return Localization.lookup("CopyLine"); } }

        public static string Production { get { return Localization.lookup("Production"); } }
    }

    /// <summary>
    /// Both comparers cast their arguments to TMJournalLine, so passing an object of any other type
    /// throws InvalidCastException.
    /// </summary>
    public class TMJournalLineSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // Line numbers are compared as float. For 2 and 3 the result is -1, and only equal
            // line numbers reach the row id step.
            float i1 = ((TMJournalLine)x)._LineNumber;
            float i2 = ((TMJournalLine)y)._LineNumber;
            if (i1 > i2)
                return 1;
            if (i1 < i2)
                return -1;
            // A tie returns the difference of row ids. With RowId 5 for x and 3 for y the result
            // is 2, so x sorts after y.
            return (((TMJournalLine)x).RowId - ((TMJournalLine)y).RowId);
        }
    }
    public class TMJournalEmpDateSort : IComparer
    {
        public int Compare(object x, object y)
        {
            var x1 = ((TMJournalLine)x);
            var y1 = ((TMJournalLine)y);
            // string.Compare without options is culture-sensitive, and a null employee sorts
            // before any non-null one.
            int res = string.Compare(x1._Employee, y1._Employee);
            if (res != 0)
                return res;
            // Within one employee, lines are ordered by date, earliest first, and then by _RowId
            // with the same subtraction as in TMJournalLineSort.
            res = DateTime.Compare(x1._Date, y1._Date);
            if (res != 0)
                return res;
            return (x1._RowId - y1._RowId);
        }
    }
}

using System;
using System.Globalization;

namespace Torlatec.Common.Utility
{
    /// <summary>
    /// Splits text on one separator char, and holds the shared helpers for short number and date texts.
    /// </summary>
    public class StringSplit
    {
        /// <summary>
        /// The texts of 0 to 20, so small numbers are written without formatting.
        /// </summary>
        public static readonly string[] numbers = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10",
            "11", "12", "13", "14", "15", "16", "17", "18", "19", "20" };

        readonly char separator;

        public StringSplit(char separator)
        {
            this.separator = separator;
        }

        public string[] Split(string text)
        {
            return text.Split(separator);
        }

        /// <summary>
        /// Reads a date in the given order. DDMMYY is six digits, "150324" is 15 March 2024.
        /// Other orders accept digits with or without separators. Returns DateTime.MinValue when the text is no date.
        /// </summary>
        public static DateTime DateParse(string text, DateFormat df)
        {
            if (text == null)
                return DateTime.MinValue;
            string format;
            switch (df)
            {
                case DateFormat.DDMMYY: format = "ddMMyy"; break;
                case DateFormat.ymd: format = "yyyy-MM-dd"; text = String2Object.normalizeDateString(text.Trim(), df); break;
                default:
                    DateTime d;
                    return DateTime.TryParse(String2Object.normalizeDateString(text.Trim(), df), out d) ? d : DateTime.MinValue;
            }
            DateTime dt;
            return DateTime.TryParseExact(text.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : DateTime.MinValue;
        }
    }
}

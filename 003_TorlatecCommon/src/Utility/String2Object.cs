/*
 * Turns text into a boxed value of a requested type, returning null when the text cannot be
 * parsed. Integer types use the framework TryParse with the current culture, double and float use
 * the NumberConvert parsers, and date text is first passed through normalizeDateString and then
 * returned as ticks in a long rather than as a DateTime.
 */
using System;

namespace Torlatec.Common.Utility
{
    public static class String2Object
    {
        public static string normalizeDateString(string text, DateFormat df)
        {
            var len = text.Length;
            // Only 6- or 8-character strings made of digits get dashes: an 8-digit string in ymd
            // order becomes "1234-56-78", and every other case gets dashes after the second and
            // fourth characters, so "123456" becomes "12-34-56".
            if (len == 6 || len == 8)
            {
                var pos = len;
                while (--pos >= 0)
                {
                    var ch = text[pos];
                    if (ch < '0' || ch > '9')
                        break;
                }
                if (pos < 0)
                {
                    var p = (df == DateFormat.ymd && len == 8) ? 6 : 4;
                    text = text.Insert(p, "-");
                    text = text.Insert(p - 2, "-");
                }
            }
            return text;
        }


        public static object Parse(string text, Type type)
        {
            if (type == typeof(string))
            {
                // An empty string maps to null for string targets.
                if (text == string.Empty)
                    return null;
                return text;
            }

            // byte, short, bool and float accept only the plain type; their nullable forms and any
            // other type fall to the last branch and get the text back unchanged.
            if (type == typeof(byte))
            {
                if (byte.TryParse(text, out byte res))
                    return res;
            }
            else if (type == typeof(short))
            {
                if (short.TryParse(text, out short res))
                    return res;
            }
            else if (type == typeof(int) || type == typeof(int?))
            {
                if (int.TryParse(text, out int res))
                    return res;
            }
            else if (type == typeof(long) || type == typeof(long?))
            {
                if (long.TryParse(text, out long res))
                    return res;
            }
            else if (type == typeof(double) || type == typeof(double?))
            {
                var res = NumberConvert.ToDouble(text);
                if (!double.IsNaN(res))
                    return res;
            }
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                text = String2Object.normalizeDateString(text, DateFormat.FromSettings);
                if (DateTime.TryParse(text, out DateTime res))
                {
                    // Midnight values return their ticks unchanged; any other time is converted to
                    // UTC and moved one minute later before its ticks are returned.
                    if (res.TimeOfDay == TimeSpan.Zero) // must be a day. then we return date and not datetime. in Danish PDA a date field always send a 00:00 time, and a datetime-column will always add 01:00 hour.
                        return res.Ticks;
                    // it IS a datetime
                    var dt = res.ToUniversalTime();
                    dt = dt.AddMinutes(1); // precision of Torlatec is minutes, so rounding seconds should be done
                    return dt.Ticks;
                }
            }
            else if (type == typeof(bool))
            {
                // Only "1" and "true" in any case give true; anything else, null included, gives
                // false and never null.
                return text == "1" || string.Compare(text, "true", StringComparison.OrdinalIgnoreCase) == 0;
            }
            else if (type == typeof(float))
            {
                var res = NumberConvert.ToFloat(text);
                if (!float.IsNaN(res))
                    return res;
            }
            else
            {
                return text;
            }

            return null;
        }
    }
}

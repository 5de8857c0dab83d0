using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
namespace Torlatec.Common.Utility
{
    public static class NumberConvert
    {
        public const int Max2Decimals = 1;
        public const int IgnoreSpace = 2;

        /// <summary>
        /// Appends the characters of Val one at a time and returns sb so calls can be chained.
        /// </summary>
        public static System.Text.StringBuilder AppendBuilder(this System.Text.StringBuilder sb, System.Text.StringBuilder Val)
        {
            for (int i = 0; i < Val.Length; i++)
                sb.Append(Val[i]);
            return sb;
        }

        /// <summary>
        /// Puts the separator only between items, so an empty list appends nothing and a single
        /// item appends no separator.
        /// </summary>
        public static System.Text.StringBuilder Join(this System.Text.StringBuilder sb, string separator, IList<string> values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                    sb.Append(separator);
                sb.Append(values[i]);
            }
            return sb;
        }

        public static System.Text.StringBuilder Join(this System.Text.StringBuilder sb, string separator, IEnumerable<string> values)
        {
            // Remembers where this call started, so the trailing separator can be cut without
            // touching text that was already in sb.
            int start = sb.Length;
            foreach (var v in values)
                sb.Append(v).Append(separator);
            // With an empty sequence nothing was appended, so nothing is cut off.
            if (sb.Length > start)
                sb.Length -= separator.Length;
            return sb;
        }

        public static System.Text.StringBuilder Fill(this System.Text.StringBuilder sb, int Size, char Ch)
        {
            return sb.Append(Ch, Size);
        }

        public static System.Text.StringBuilder PadLeft(this System.Text.StringBuilder sb, string Str, int Size, char Ch)
        {
            // Size becomes the number of pad characters; when Str is as long as Size or longer,
            // none are added and Str is not cut. Example: Str "7", Size 3, Ch '0' gives "007".
            Size -= Str.Length;
            while (--Size >= 0) sb.Append(Ch);
            return sb.Append(Str);
        }

        public static StringBuilder PadRight(this StringBuilder sb, string Str, int Size, char Ch)
        {
            sb.Append(Str);
            // Same counting as PadLeft, with the pad characters placed after Str.
            Size -= Str.Length;
            while (--Size >= 0) sb.Append(Ch);
            return sb;
        }

        public static unsafe StringBuilder AppendNum(this StringBuilder sb, long n)
        {
            // Values 0 to 9 become a single character; 10 to 20 are taken from the
            // StringSplit.numbers table indexed by n.
            if (n <= 20 && n >= 0)
            {
                if (n <= 9)
                    return sb.Append((char)(n + '0')); // avoid the lookup for values [0...9]
                return sb.Append(StringSplit.numbers[n]);
            }

            // The sign is written first and n is made positive, so the digit loop below only deals
            // with positive values.
            if (n < 0)
            {
                sb.Append('-');
                n *= -1;
            }

            // Digits are stored from the end of the buffer backwards and appended from Result
            // onward, so they come out in reading order. Example: 305 fills slots 23, 22 and 21
            // with '5', '0' and '3' and appends "305". The 24 slots hold the 19 digits of any
            // positive long.
            const int Buffersize = 24;
            var Buffer = stackalloc byte[Buffersize];
            int Result = Buffersize;
            while (n > 0)
            {
                Buffer[--Result] = (byte)('0' + (n % 10));
                n /= 10;
            }
            while (Result < Buffersize)
                sb.Append((char)Buffer[Result++]);

            return sb;
        }

        public static unsafe StringBuilder AppendNum0(this StringBuilder sb, long n, int Len)
        {
            // Small values reuse PadLeft, so Len is a minimum width and never a limit.
            if (n <= 20 && n >= 0)
                return sb.PadLeft(StringSplit.numbers[n], Len, '0');

            if (n < 0)
            {
                sb.Append('-');
                // The minus sign counts toward Len, so -5 with Len 3 gives "-05".
                Len--;
                n *= -1;
            }

            const int Buffersize = 24;
            var Buffer = stackalloc byte[Buffersize];
            int Result = Buffersize;
            while (n > 0)
            {
                Buffer[--Result] = (byte)('0' + (n % 10));
                n /= 10;
            }
            // If Len is not larger than the digit count, no zeros are added and the number is not
            // truncated.
            int digits = Buffersize - Result;
            sb.Append('0', Math.Max(0, Len - digits));
            while (Result < Buffersize)
                sb.Append((char)Buffer[Result++]);

            return sb;
        }

        public static string ToString(int? n)
        {
            // A null value gives null rather than an empty string.
            if (n != null)
                return ToString(n.Value);
            return null;
        }

        public static string ToString(long? n)
        {
            if (n != null)
                return ToString(n.Value);
            return null;
        }

        public static string ToStringNull(long n)
        {
            // Zero is mapped to null, any other value to its decimal text.
            if (n != 0)
                return ToString(n);
            else
                return null;
        }

        public static string ToString(int n)
        {
            // Widens to long so the int and long overloads share one implementation.
            return ToString((long)n);
        }

        public static unsafe string ToString(long n)
        {
            // 0 to 20 are returned from the StringSplit.numbers table without running the digit
            // loop.
            if (n <= 20 && n >= 0)
                return StringSplit.numbers[n];

            bool negative = false;
            if (n < 0)
            {
                negative = true;
                n *= -1;
            }

            const int Buffersize = 24;
            // The sign goes into the slot before the first digit, so one string constructor call
            // covers sign and digits. Example: -42 puts '2' and '4' in slots 23 and 22 and '-' in
            // slot 21, and the string is built from slot 21 with length 3.
            var Buffer = stackalloc char[Buffersize];
            int Result = Buffersize;
            while (n > 0)
            {
                Buffer[--Result] = (char)('0' + (n % 10));
                n /= 10;
            }
            if (negative)
                Buffer[--Result] = '-';

            return new string(Buffer, Result, Buffersize - Result);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void ToStream(StreamWriter st, long n)
        {
            // The cast selects the TextWriter overload; without it the call would bind to this
            // method again and recurse.
            ToStream((TextWriter)st, n);
        }

        public static unsafe void ToStream(TextWriter st, long n)
        {
            if (n <= 20 && n >= 0)
            {
                st.Write(StringSplit.numbers[n]);
                return;
            }

            if (n < 0)
            {
                st.Write('-');
                n *= -1;
            }

            const int Buffersize = 24;
            var Buffer = stackalloc byte[Buffersize];
            int Result = Buffersize;
            while (n > 0)
            {
                Buffer[--Result] = (byte)('0' + (n % 10));
                n /= 10;
            }

            // Each digit goes to the writer as a separate char Write call.
            while (Result < Buffersize)
                st.Write((char)Buffer[Result++]);
        }

        public static DateTime ToDate(string s)
        {
            // DateTime.TryParse uses the current culture; text it cannot parse gives
            // DateTime.MinValue, so callers test for that value instead of catching an exception.
            if (DateTime.TryParse(s, out DateTime dt))
                return dt;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Rounds half away from zero by adding or subtracting 0.5 and letting the cast truncate
        /// toward zero. With RoundTo100, 50.5 is added before the integer division and
        /// multiplication by 100: 149.6 becomes 200.1, 200, 2 and then 200, while 149.4 becomes
        /// 199.9, 199, 1 and then 100.
        /// </summary>
        public static long ToLong(double pl, bool RoundTo100)
        {
            if (pl > 0)
            {
                if (!RoundTo100)
                    return (long)(pl + 0.5d);
                else
                    return (((long)(pl + 50.5d)) / 100) * 100; // very fast without cast to int
            }
            else if (pl == 0d)
                return 0;

            // Negative values mirror the positive branch: -2.5 becomes -3, and -149.6 with
            // RoundTo100 becomes -200.1, -200, -2 and then -200.
            if (!RoundTo100)
                return (long)(pl - 0.5d);
            else
                return (((long)(pl - 50.5d)) / 100) * 100; // very fast without cast to int
        }

        /// <summary>
        /// Same half-away-from-zero rounding as the double overload: 2.5f gives 3 and -2.5f gives
        /// -3.
        /// </summary>
        public static long ToLong(float pl)
        {
            if (pl > 0f)
                return (long)(pl + 0.5f);
            else if (pl == 0f)
                return 0;
            return (long)(pl - 0.5f);
        }

        public static long ToLong(double pl)
        {
            if (pl > 0d)
                return (long)(pl + 0.5d);
            else if (pl == 0d)
                return 0;
            return (long)(pl - 0.5d);
        }

        public static float ToFloat(string str)
        {
            // Uses the parser without thousands separators, so at most one ',' or '.' is accepted;
            // NaN from it is passed on as float.NaN.
            var res = ToDoubleNoThousandSeperator(str);
            if (!double.IsNaN(res))
                return (float)res;
            return float.NaN;
        }

        public static long ToInt(string str)
        {
            // Null and empty strings both give 0.
            if (str != null)
            {
                var len = str.Length;
                if (len != 0)
                    return ToInt(str, 0, len);
            }
            return 0;
        }

        /// <summary>
        /// we assume the string is correct formatted as only numbers
        /// </summary>
        /// <param name="str">the string input</param>
        /// <param name="offset">offset to start the string at</param>
        static public long ToInt(string str, int offset)
        {
            // Parses from offset to the end of the string.
            return ToInt(str, offset, str.Length - offset);
        }

        /// <summary>
        /// we assume the string is correct formatted as only numbers
        /// </summary>
        /// <param name="str">the string input</param>
        /// <param name="offset">offset to start the string at</param>
        /// <param name="len">length of the string</param>
        public static long ToInt(string str, int offset, int len)
        {
            // for number parameter to Substring method, the starting location is used as zero location when counting.
            len += offset;
            // From here len is the end index, not a count, so the loop stops at the original
            // offset plus len.
            bool minus = false;
            long Result = 0;
            // Accepts digits with an optional leading sign. '.' and ',' are skipped entirely, so
            // "1.234" gives 1234 and "1,5" gives 15. Any other character, a second sign or a sign
            // after a nonzero digit gives 0, which cannot be told apart from a parsed zero.
            while (offset < len)
            {
                char c = str[offset++];
                if (c >= '0' && c <= '9')
                    Result = (Result * 10) + (c - '0');
                else if (c == '-')
                {
                    if (minus || Result > 0)
                        return 0;
                    minus = true;
                }
                else if (c == '+')
                {
                    if (minus || Result > 0)
                        return 0;
                }
                else if (c == ' ')
                {
                    // Spaces before any nonzero digit are skipped; after one, only a run of spaces
                    // up to the end is allowed, so "12 " gives 12 and "1 2" gives 0.
                    if (Result != 0)
                    {
                        // Its okay to trail with spaces
                        while (offset < len && str[offset] == ' ')
                            offset++;
                        if (offset < len)
                            return 0;
                    }
                }
                else if (c == '.' || c == ',')
                    continue;
                else
                    return 0;
            }
            if (minus)
                return -Result;
            return Result;
        }

        /// <summary>
        /// extreme compression of double values to 6 decimals to regain lost float precision 
        /// </summary>
        public static double ToDouble(float value)
        {
            // Any value other than exactly 1 is scaled by 1e6, rounded half away from zero with
            // ToLong and divided back, keeping six decimals; 0.1f, whose float value is slightly
            // off, comes out as 0.1.
            if (value == 1f)
                return 1.0d;
            return NumberConvert.ToLong(value * 1e6f) / 1e6;
        }

        public static double ToDouble(string str)
        {
            // Uses IgnoreSpace with no fixed decimal point, so spaces inside the text are skipped
            // and the first ',' or '.' from the right is taken as the decimal point.
            return ToDouble(str, IgnoreSpace, '\0', out _);
        }

        public static double ToDouble(string str, char decimalPoint, out int decimals)
        {
            // Passes no flags, so spaces inside the number are checked and decimalPoint decides
            // which separator is the decimal one.
            return ToDouble(str, 0, decimalPoint, out decimals);
        }

        // return decimals to determine if the string is only to be used as decimals
        // some stupid clients would want 4 decimals, therefore we allow 4 decimals, but always round to 2 when only 2
        public static double ToDouble(string str, int Flags, char decimalPoint, out int decimals)
        {
            // decimals reports how many digits follow the separator taken as the decimal point,
            // and stays 0 when none is found or the separator is taken as a thousands separator.
            decimals = 0;
            if (str == null)
                return 0;

            int len = str.Length;
            if (len == 0)
                return 0;
            bool Negative = false;
            // minusPos holds the index of a '-' or '+' seen so far; a sign at index 0 leaves it 0,
            // so a nonzero value at the end means the sign was not the first character and the
            // result is NaN.
            int minusPos = 0;

            // Digits are summed from the right into Val with Expo as the place value. At the
            // decimal point the fraction digits move to H_val with their scale in H_expo, and Val,
            // Expo and H_decimals restart for the integer part.
            bool HasH = false;
            int H_decimals = 0;
            long H_val = 0;
            long H_expo = 1;
            long Val = 0;
            long Expo = 1;

            // Type 10.000,93 (thousands seperator with comma as decimalpoint)
            // Type 10,000.93  (thousands seperator with point as decimalpoint)
            // Type 10000,93  (no thousands seperator with comma as decimalpoint)

            int offset = len;
            int lastpos = len;
            // Scanning from the right judges the first separator met as the decimal point before
            // any thousands separators to its left are seen. Example: "10,000.93" puts 93 in H_val
            // with H_expo 100, checks that the ',' sits four positions left of the '.', and ends
            // with Val 10000, giving (10000 * 100 + 93) / 100 = 10000.93.
            while (--offset >= 0)
            {
                var ch = str[offset];
                if (ch >= '0' && ch <= '9')
                {
                    Val += (ch - '0') * Expo;
                    if (Val > 1152921504606846975) // this value can be divided by 3600, so days - hours - minutes - seconds are still valid
                        return double.NaN;
                    Expo *= 10;
                    H_decimals++;
                }
                else
                {
                    switch (ch)
                    {
                        case '-':
                            if (minusPos != 0)
                                return double.NaN;
                            minusPos = offset;
                            Negative = true;
                            break;
                        case ',':
                        case '.':
                            if (minusPos != 0)
                                return double.NaN;
                            // allow use of caption directly.
                            if (decimalPoint != '\0')
                            {
                                // With a decimalPoint given, that character becomes the decimal
                                // point only as the first separator from the right; a separator
                                // already seen to its right gives NaN. The other of ',' and '.'
                                // sets HasH first and so falls to the thousands check below.
                                // Example with ',': "1.000,5" gives 1000.5, and "1.00" gives NaN
                                // because the '.' is not four positions from the end.
                                if (ch == decimalPoint) // dont eat this decimalPoint
                                {
                                    if (HasH)
                                        return double.NaN;
                                }
                                else
                                    HasH = true; // eat the other decimalpoint. eg. '.' in swedish
                            }
                            if (!HasH)
                            {
                                HasH = true;
                                // Without a fixed decimal point the first separator is the decimal
                                // point, so "10,000" gives 10 with decimals 3; with Max2Decimals
                                // set, more than two digits stay whole and the result is 10000.
                                if (decimalPoint == '\0' && H_decimals > 2 && (Flags & Max2Decimals) != 0)
                                    decimals = 0; // must be a thousand seperator only
                                else
                                {
                                    decimals = H_decimals;
                                    H_val = Val; H_expo = Expo; Val = 0; H_decimals = 0; Expo = 1;
                                }
                            }
                            else if (lastpos - offset != 4)
                                return double.NaN; // when using . as decimals, we can only have , as thousands

                            // Each further separator must sit exactly four positions left of the
                            // previous one, with three digits between, measured from lastpos.
                            lastpos = offset;
                            break;
                        case '\u00A0': // allow spaces for culture in sweden
                        case ' ':
                            // A space at the current end is cut off by shrinking len, so trailing
                            // spaces do not count in the gap check for the first thousands
                            // separator.
                            if (offset + 1 == len)
                            {
                                len--; // remove trailing space. (treat as whitespace) so we remove 1 from len
                                lastpos = len;
                            }
                            else if ((Flags & IgnoreSpace) == 0)
                            { // only allowed as thousand seperator or whitespace before - or EOL
                                if (minusPos != 0)
                                    if (minusPos != offset + 1)
                                        return double.NaN;
                                minusPos = 0;
                                // Skips a run of spaces. Unless IgnoreSpace is set, both "- 5" and
                                // "1 000" give NaN.
                                while (--offset >= 0 && str[offset] == ' ')
                                { }

                                // Spaces that run off the start of the string are leading
                                // whitespace and are accepted; otherwise anything left of them
                                // gives NaN unless it is a '-' and Negative is already set.
                                if (offset >= 0)
                                {
                                    if ((str[offset] == '-') & Negative)
                                    {
                                        Negative = true; minusPos = offset;
                                    }
                                    else
                                        return double.NaN;
                                }
                            }
                            break;
                        case '+':
                            if (minusPos != 0)
                                return double.NaN;
                            minusPos = offset;
                            break;
                        case 'E':
                            double db;
                            // An 'E' hands the whole string to double.TryParse with the current
                            // culture, so exponent notation is parsed there or gives NaN.
                            if (double.TryParse(str, out db))
                                return db;
                            return double.NaN;
                        default:
                            return double.NaN;
                    }
                }
            }
            if (minusPos != 0)
                return double.NaN;
            // With no decimal point or an all-zero fraction, Val already is the whole value, so
            // "5.00" gives 5.
            if (H_val == 0)
                return Negative ? -Val : Val; // no need to do the costly devide

            H_decimals = decimals; // value H is most important to detect decimals.
            double v;
            // Otherwise integer and fraction are joined as one long and divided once, so "1234.5"
            // gives (1234 * 10 + 5) / 10. When both parts exceed 10000, the fraction is added
            // separately and rounded to the count of decimals.
            if (H_expo > 10000 && Val > 10000) // to big values will loose decimals, introducing rounding problems
            {
                v = Math.Round((double)Val + (double)H_val / H_expo, H_decimals);
            }
            else
            {
                v = ((double)(Val * H_expo + H_val)) / H_expo;
            }
            return Negative ? -v : v;
        }

        /// used for huge strings consuming millions of values. eg. from local data db
        /// IGNORES ThousandSeperators [ommits then to prevent to intensive parsing], 
        public static double ToDoubleNoThousandSeperator(string str)
        {
            return ToDoubleNoThousandSeperator(str, out _);
        }

        // Used as a substitute by the serializer when deserializing double from Json from the client
        // return decimals to determine if the string is only to be used as decimals
        public static double ToDoubleNoThousandSeperator(string str, out int decimals)
        {
            // Digits before the first ',' or '.' build integerPart, digits after it build Val with
            // Expo as the scale, and a second separator gives NaN, so "1,000.5" is rejected rather
            // than read with a thousands separator.
            decimals = 0;
            if (str == null)
                return 0;

            int len = str.Length;
            if (len == 0)
                return 0;

            int pos = 0;
            bool Negative = false;
            bool HasH = false;
            long Val = 0;
            long Expo = 1;
            int H_decimals = 0;
            long integerPart = 0; while (pos < len)
            {
                char ch = str[pos++];
                if (ch >= '0' && ch <= '9')
                {
                    if (HasH)
                    { // decimals
                        Val = (Val * 10) + (ch - '0');
                        Expo *= 10;
                        H_decimals++;
                    }
                    else
                    {
                        integerPart = (integerPart * 10) + (ch - '0');
                        if (integerPart > 1152921504606846975) // this value can be divided by 3600, so days - hours - minutes - seconds are still valid
                            return double.NaN;
                    }
                }
                else
                {
                    switch (ch)
                    {
                        case '-':
                            // A sign is accepted only before any nonzero digit, and '-' only once.
                            if (Negative || integerPart > 0)
                                return double.NaN;
                            Negative = true;
                            break;
                        case ',':
                        case '.':
                            if (HasH)
                                return double.NaN;
                            HasH = true;
                            break;
                        case '\u00A0': // allow spaces for culture in sweden
                        case ' ':
                            // Spaces before the number are skipped; after a digit only trailing
                            // spaces may follow, so "1 000" gives NaN.
                            if (integerPart != 0 || Expo > 1)
                            { // only allowed as thousand seperator or whitespace before - or EOL
                                while (pos < len && str[pos] == ' ')
                                    pos++;
                                if (pos < len)
                                    return double.NaN;
                            }
                            break;
                        case '+':
                            if (Negative || integerPart > 0)
                                return double.NaN;
                            break;
                        case 'E':
                            double db;
                            if (double.TryParse(str, out db))
                                return db;
                            return double.NaN;
                        default:
                            return double.NaN;
                    }
                }
            }
            // A zero fraction returns the integer part with its sign and leaves decimals at 0, so
            // "3.00" gives 3.
            if (Val == 0)
                return Negative ? -integerPart : integerPart;

            decimals = H_decimals;
            double v;
            if (Expo > 10000 && integerPart > 10000) // to big values will loose decimals, introducing rounding problems
            {
                v = Math.Round((double)integerPart + (double)Val / Expo, H_decimals);
            }
            else
            {
                v = ((double)(integerPart * Expo + Val)) / Expo;
            }
            return Negative ? -v : v;
        }

        public static bool HasOnlyNumbers(string str)
        {
            // Null and empty strings give true; only ASCII '0' to '9' pass.
            if (str != null)
            {
                const char maxNumber = '9';
                const char minNumber = '0';
                for (int i = 0; i < str.Length; i++)
                {
                    char ch = str[i];
                    if (ch < minNumber || ch > maxNumber)
                        return false;
                }
            }
            return true;
        }

        public static long GetOnlyNumbers(string str)
        {
            if (str == null)
                return 0;
            long Result = 0;
            // Keeps the digits and drops every other character, so "12-34 x" gives 1234.
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c >= '0' && c <= '9') Result = c - '0' + Result * 10;
            }
            return Result;
        }

        public static long GetOnlyNumbers(string str, out bool HasLetters)
        {
            HasLetters = false;
            if (str == null)
                return 0;
            long Result = 0;
            // Spaces and '-' are dropped silently; any other non-digit is dropped too but sets
            // HasLetters.
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c >= '0' && c <= '9')
                    Result = c - '0' + Result * 10;
                else switch (c)
                    {
                        case ' ': break;
                        case '-': break;
                        default: HasLetters = true; break;
                    }
            }
            return Result;
        }

        public static string FormatAmount(double d)
        {
            // Rounds to whole cents half away from zero, formats the absolute value and puts the
            // point before the last two digits. Example: 3.5 gives 350 and "3.50"; 0.07 gives 7
            // and "0.07"; -0.5 gives "-0.50".
            long n = ToLong(d * 100);
            var s = ToString(n < 0 ? -n : n);
            string sign = n < 0 ? "-" : "";
            if (s.Length > 2)
            {
                return sign + s.Insert(s.Length - 2, ".");
            }

            // A two-character string is "0." plus both digits. The sign is kept apart from the
            // digits and placed in front.
            if (s.Length > 1)
            {
                return sign + "0." + s;
            }

            return sign + "0.0" + s;
        }
    }

    /// <summary>
    /// Wraps an int whose text form is empty for zero; comparison, equality and hash code all use
    /// integerVal directly, so equal values hash alike.
    /// </summary>
    public struct IntNoZero : IComparable, IComparable<IntNoZero>, IEquatable<IntNoZero>, IFormattable
    {
        public int integerVal;

        public IntNoZero(int value) { integerVal = value; }

        public int CompareTo(object obj)
        {
            int val = ((IntNoZero)obj).integerVal;
            return integerVal - val;
        }

        public int CompareTo(IntNoZero obj)
        {
            return integerVal - obj.integerVal;
        }

        public bool Equals(IntNoZero obj)
        {
            return obj.integerVal == integerVal;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a boxed IntNoZero, null included, is unequal.
            if (!(obj is IntNoZero))
                return false;
            int val = ((IntNoZero)obj).integerVal;
            return val == integerVal;
        }

        public override string ToString()
        {
            // Zero yields an empty string; other values use Convert.ToString.
            return (integerVal != 0 ? Convert.ToString(integerVal) : string.Empty);
        }

        public string ToString(string format, IFormatProvider fp)
        {
            return (integerVal != 0 ? Convert.ToString(integerVal, fp) : string.Empty);
        }

        public override int GetHashCode()
        {
            return integerVal;
        }
    }
}

/*
 * Packs a date and time into a uint: the date part uses SmallDate's year * 384 + (month - 1) * 32
 * + day layout from BaseYear, shifted left 17 bits, and the low 17 bits hold the seconds of the
 * day, 0 to 86399. Only years 2010 through 2094 are packed; any other year gives 0, which Unpack
 * turns into DateTime.MinValue. Helpers compare and add seconds on the raw bits when the values
 * stay on the same day and go through DateTime otherwise.
 */
using System;

namespace Torlatec.Common.Utility
{
    public class SmallDateTime
    {
        internal const int BaseYear = 2010;

        public static int MSDif(int Tick1, int Tick2)
        {
            // Subtracts the tick counts as unsigned values, so a counter that has passed
            // int.MaxValue still gives a small difference; larger gaps fall back to signed
            // subtraction, with a lead of Tick2 under 100,000,000 returned as negative.
            var dif = (long)(uint)Tick1 - (long)(uint)Tick2;
            if (dif > -268435455L && dif < 268435455L)
                return (int)dif;
            if (Tick1 >= Tick2)
                return Tick1 - Tick2;
            var r = Tick2 - Tick1;
            if (r < 100000000) // 100 mill ms ==> 1.157 days, so we know that Tick2 has passed Tick1
                return -r;
            return int.MaxValue - r;
        }

        public static int SecondsDif(uint first, uint second)
        {
            // Clearing the 17 seconds bits compares the date parts; on the same day the result is
            // the difference of the seconds.
            if ((first & ~131071u) == (second & ~131071u))
                return ((int)first & 0x1FFFF) - ((int)second & 0x1FFFF);
            var dt1 = Unpack(first);
            var dt2 = Unpack(second);
            return (int)(dt1 - dt2).TotalSeconds;
        }
        public static uint AddSeconds(uint compactDate, int seconds)
        {
            var newSeconds = ((int)compactDate & 0x1FFFF) + seconds; // with in same day
            if (newSeconds >= 0 && newSeconds < (24 * 60 * 60)) // with in same day
                return (compactDate & ~131071u) | (uint)newSeconds;
            var dt = Unpack(compactDate);
            return Pack(dt.AddSeconds(seconds));
        }

        public static uint Pack(DateTime d)
        {
            var year = d.Year - BaseYear;
            if (year >= 0 && year < 85)
                return (uint)(((year * 384 + (d.Month - 1) * 32 + d.Day) << 17) + (d.Hour * (60 * 60) + d.Minute * 60 + d.Second));
            return 0;
        }

        public static DateTime Unpack(uint compactDate)
        {
            if ( compactDate == 0)
                return DateTime.MinValue;
            int dateOnly = (int)(compactDate >> 17);
            int timeOnly = (int)compactDate & 0x1FFFF;

            var years = dateOnly / 384;
            var month = (dateOnly - (years * 384)) / 32;
            var day = dateOnly - (years * 384) - (month * 32);
            var hour = timeOnly / 3600;
            var minutes = (timeOnly - hour * 60 * 60) / 60;
            var second = timeOnly - hour * 60 * 60 - minutes * 60;
            return new DateTime(years + BaseYear, month + 1, day, hour, minutes, second);
        }

        public static int Seconds(uint compactDate)
        {
            return (int)compactDate & 0x1FFFF;
        }

        public static int Year(uint compactDate)
        {
            int dateOnly = (int)(compactDate >> 17);
            // Returns years since BaseYear, not the calendar year that the out Year of Unpack
            // gives.
            return dateOnly / 384;
        }

        public static int Month(uint compactDate)
        {
            int dateOnly = (int)(compactDate >> 17);
            var years = dateOnly / 384;
            var month = (dateOnly - (years * 384)) / 32;
            return month + 1;
        }

        public static int Unpack(uint compactDate, out int Year, out int Month, out int Day)
        {
            // Splits the date into out values and returns the seconds of the day; 0 is not special
            // here and gives year 2010, month 1, day 0.
            int dateOnly = (int)(compactDate >> 17);

            var years = dateOnly / 384;
            var month = (dateOnly - (years * 384)) / 32;
            Day = dateOnly - (years * 384) - (month * 32);
            Month = month + 1;
            Year = years + BaseYear;
            return (int)compactDate & 0x1FFFF;
        }

        public static uint Utc { get { return Pack(DateTime.UtcNow); } }
    }
}

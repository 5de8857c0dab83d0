/*
 * Packs a calendar date into a short and works on the packed form directly where it can. For 2010
 * through 2094 the value is year offset * 384 + (month - 1) * 32 + day: twelve 32-wide month slots
 * make one 384-wide year, so the day sits in the low five bits and later dates give larger
 * numbers. Dates from 1926 through 2009 are stored as the bitwise complement of a count taken
 * backward from the end of their year, which makes them negative while keeping the order. 0 marks
 * an out-of-range date and unpacks to DateTime.MinValue. The arithmetic uses bit masks for
 * positive values that stay inside a month and falls back to DateTime otherwise.
 */
using System;

namespace Torlatec.Common.Utility
{
    public class SmallDate
    {
        public static short Pack(DateTime d)
        {
            var year = d.Year - 2010;
            if (year >= 0)
            {
                // Example: year offset 2, month 3, day 15 gives 2 * 384 + 2 * 32 + 15 = 847; the
                // largest value, 84 * 384 + 11 * 32 + 31 = 32639, still fits a short.
                if (year < 85)
                    return (short)((year * 384) + ((d.Month - 1) << 5) + d.Day);
            }
            else if (year > -85)
            {
                // convert year from 0 and up, to 127 and down (127 can be used for invalid dates)
                var neg = year * -384;      // how many full years
                var mth = (12 - d.Month) << 5;  // how many month in current year
                var day = 31 - d.Day;
                var val = neg + mth + day;
                // Example: year offset -1, month 12, day 31 gives val 384 and the short -385,
                // while month 1, day 1 of that year gives val 766 and -767, so earlier dates stay
                // smaller.
                return (short)~val;
            }
            return 0;
        }

        public static DateTime Unpack(short? date)
        {
            if (date == null)
                return DateTime.MinValue;
            return Unpack(date.Value);
        }

        public static DateTime Unpack(short date)
        {
            int d = date; // speeds up 50% when unpacking to int
            if (d > 0)
            {
                var years = d / 384;
                var month = (d - (years * 384)) >> 5;
                if (month <= 11)
                {
                    var day = d - (years * 384) - (month << 5);
                    if (day > 0)
                    {
                        if (day <= 28)
                        { // all months with 28+ days, so we have that check first and thereby skip most checks
                            return new DateTime(years + 2010, month + 1, day);
                        }

                        // Days past 28 are clamped to a real date instead of throwing: in February
                        // (month index 1) they become 29 in years divisible by 4 and 28 otherwise,
                        // and 31 in April, June, September or November becomes 30.
                        if (month == 1)
                        {
                            if ((years + 2010) % 4 == 0)
                                return new DateTime(years + 2010, 2, 29);
                            return new DateTime(years + 2010, 2, 28);
                        }

                        if (day <= 30)
                        {
                            return new DateTime(years + 2010, month + 1, day);
                        }
                        else if (month == 3 || month == 5 || month == 8 || month == 10)
                            return new DateTime(years + 2010, month + 1, 30);

                        return new DateTime(years + 2010, month + 1, 31);
                    }
                }
            }
            else if (d < 0)
            {
                // Reverses the complement from Pack: d / 384 is the number of years before 2010,
                // and the slot count gives month and day back; a computed day of 0 is raised to 1.
                d = ~d;
                int years = d / 384;  // how many full years
                int month = 12 - ((d - (years * 384)) >> 5);   // how many month in current year
                if (month > 0 && month <= 12)
                {
                    int day = 31 - (d - (years * 384) - ((12 - month) << 5));
                    if (day <= 0)
                        day = 1;
                    else if (day > 31)
                        return DateTime.MinValue;
                    return new DateTime(2010 - years, month, day);
                }
            }
            return DateTime.MinValue;
        }

        public static int DaysDiff(short StartDate, short EndDate)
        {
            if (StartDate > 0)
            {
                // Masking off the day bits leaves year * 384 + month * 32, since 384 is a multiple
                // of 32, so equal masks mean the same month. Example: day 30 of January to day 2
                // of February in one year gives 31 - 30 + 2 = 3.
                int DifMonth = (EndDate & 0xFFE0) - (StartDate & 0xFFE0);
                if (DifMonth == 0) return (EndDate & 31) - (StartDate & 31);
                // A difference of 32 is a one-month step, also from December into January, since
                // twelve months of 32 make up the 384 of a year.
                if (DifMonth == 32)
                {
                    var years = StartDate / 384;
                    var month = (StartDate - (years * 384)) >> 5;
                    var daysInMonth = DateTime.DaysInMonth(years + 2010, month+1);
                    return daysInMonth - (StartDate & 31) + (EndDate & 31);
                }
            }
            // Any other case, negative dates included, goes through DateTime.
            TimeSpan diff = Unpack(EndDate) - Unpack(StartDate);
            return (int)diff.TotalDays;
        }

        static public int MonthsDiff(short StartDate, short EndDate)
        {
            // For positive values, shifting right by 5 gives year * 12 + month index, because 384
            // >> 5 is 12, so the difference counts months directly.
            if (StartDate > 0 && EndDate > 0)
                return (EndDate >> 5) - (StartDate >> 5);

            var E = Unpack(EndDate);
            var S = Unpack(StartDate);
            return (E.Year * 12 + E.Month) - (S.Year * 12 + S.Month);
        }

        public static int Day(short Date)
        {
            if (Date > 0)
                return Date & 31;

            // Negative values store 31 - day in their low five bits, so the day comes back as 31
            // minus those bits.
            var dif = ~Date;
            return 31 - (dif & 31);
        }

        public static int Year(short Date)
        {
            // Negative values count years backward from 2010, so the complement divided by 384 is
            // subtracted; -385 gives 384 / 384 = 1 and year 2009.
            var Result = Date >= 0 ? Date / 384 : -(~Date / 384);
            return Result + 2010;
        }

        public static int Month(short Date)
        {
            if (Date > 0)
            {
                var Result = Date / 384;
                var month = (Date - (Result * 384)) >> 5;
                return month + 1;
            }

            var dif = ~Date;
            var years = dif / 384;  // how many full years
            return 12 - ((dif - (years * 384)) >> 5);   // how many month in current year
        }

        public static short StartMonth(short Date)
        {
            // For positive values the day bits are replaced by 1; negative values step back day -
            // 1 days through AddDays.
            if (Date > 0)
                return (short)((Date & ~0x1F) + 1);
            var day = Day(Date);
            if (day == 1)
                return Date;
            return AddDays(Date, 1 - day);
        }

        public static short EndMonth(short Date)
        {
            if (Date > 0)
            {
                var DaysInMonth = SmallDate.DaysInMonth(Date);
                // Keeps the year and month bits and sets the day to the length of the month;
                // negative values go through DateTime to the first of the next month and back one
                // day.
                return (short)((Date & ~0x1F) + DaysInMonth);
            }

            var dt = SmallDate.Unpack(Date);
            var d = dt.AddDays(1 - dt.Day);
            d = d.AddMonths(1);
            return SmallDate.Pack(d.AddDays(-1));
        }

        public static int DaysInMonth(short Date)
        {
            var m = Month(Date);
            // February follows the DateTime leap-year rule here, while Unpack decides February 29
            // by year % 4.
            if (m == 2)
                return DateTime.DaysInMonth(Year(Date), 2);

            switch (m)
            {
                case 4:
                case 6:
                case 9:
                case 11:
                    return 30;
            }
            return 31;
        }

        /// <summary>
        /// Moves forward by Count months, adding Count &lt;&lt; 5 to the packed value. Past
        /// December this carries into the next year, since twelve months of 32 make up the 384
        /// of a year.
        /// </summary>
        public static short AddMonth(short Date, int Count)
        {
            if (Date > 0 && Count >= 0)
            {
                short s16 = (short)(Date + (Count << 5));
                // Days below 28 exist in every month and are kept as they are.
                if ((Date & 31) < 28)
                    return s16;

                var daysInMonth = DaysInMonth(s16);
                var daysInMonthInDate = DaysInMonth(Date);
                // A day that exists in the target month and is not the last of the source month is
                // kept; otherwise the result is the last day of the target month, so the last day
                // of April plus one gives May 31 and January 31 plus one gives the last day of
                // February.
                if ((Date & 31) < daysInMonthInDate && (s16 & 31) <= daysInMonth)
                    return s16;

                return (short)((s16 & ~0x1F) + daysInMonth);
            }
            else
            {
                // Other cases step one day forward, add the months with DateTime and step back,
                // which also keeps the last day of a month on the last day of the target month.
                var d = Unpack(Date);
                var d2 = d.AddDays(1d);
                d2 = d2.AddMonths(Count);
                return Pack(d2.AddDays(-1d));
            }
        }

        public static short AddDays(short Date, int days)
        {
            if (days == 0)
                return Date;


            if (Date > 0)
            {
                // Positive dates whose new day stays within 1 to 28 are shifted by adding days to
                // the packed value, which only touches the day bits.
                int newDay = (Date & 31) + days;
                if (newDay >= 1 && newDay <= 28)
                    return (short)(Date + days);
            }
            else if (Date == 0)
                return 0;

            // Everything else goes through DateTime; a result outside the supported years packs to
            // 0.
            var d = SmallDate.Unpack(Date);
            var d2 = d.AddDays(days);
            return SmallDate.Pack(d2);
        }
    }
}

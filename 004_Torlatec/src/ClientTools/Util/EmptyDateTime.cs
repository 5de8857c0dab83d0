using System;

namespace Torlatec.ClientTools.Util
{
    /// <summary>
    /// Simple helper class to represent null values for DateTime for the Grid-framework.
    /// This class has minimum 'support', ie. it acts indirectly by only comparing
    /// According to the .NET framework design guidelines, IComparable and IEquatable
    /// should be inherited if operators are overridden.
    /// This is NOT suitable for usage outside the grid framework.
    /// </summary>
    public struct EmptyDateTime : IComparable, IComparable<EmptyDateTime>, IEquatable<EmptyDateTime>, IFormattable
    {
        public DateTime date;

        public EmptyDateTime(DateTime dateTime)
        {
            this.date = dateTime;
        }

        /// <summary>
        /// Returns 1 when this date is later, -1 when it is earlier and 0 when the dates are equal;
        /// obj must be an EmptyDateTime or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            DateTime dateTimeToCompare = ((EmptyDateTime)obj).date;
            if (date.Ticks > dateTimeToCompare.Ticks)
                return 1;
            else if (date.Ticks < dateTimeToCompare.Ticks)
                return -1;
            else
                return 0;
        }

        public int CompareTo(EmptyDateTime other)
        {
            if (date.Ticks > other.date.Ticks)
                return 1;
            else if (date.Ticks < other.date.Ticks)
                return -1;
            else
                return 0;
        }
        public bool Equals(EmptyDateTime other)
        {
            return other.date.Equals(date);
        }

        public override string  ToString()
        {
            // Dates not later than noon on 1 January 1900, including default(DateTime), are shown
            // as empty text.
            return SqlServerValidDateTime ? date.ToShortDateString() : string.Empty;
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format argument is ignored; the short date string is always taken in the current
            // culture.
            var temp = date.ToShortDateString();
            return SqlServerValidDateTime ? Convert.ToString(temp, formatProvider) : string.Empty;
        }

        bool SqlServerValidDateTime
        {
            get
            {
                // Cutoff that decides which dates count as unset; the same rule applies to both
                // ToString overloads.
                var DateTimeMin = new DateTime(1900, 1, 1, 12, 0, 0);
                return date > DateTimeMin;
            }
        }
    }
}

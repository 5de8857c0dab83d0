/*
 * Wraps a double price so that it compares, does arithmetic and converts like a plain double. Its
 * text form is different: it drops zero and shows two to five decimals, depending on how many the
 * fraction really uses. Both text-producing overloads share one digit test. They scale the
 * fraction by 100000 and check divisibility by 1000, 100 and 10 to widen N2 to N3, N4 or N5.
 */
using System;
using Torlatec.Common.Utility;

namespace Torlatec.ClientTools
{
    public struct PriceDouble : IComparable, IComparable<PriceDouble>, IEquatable<PriceDouble>, IFormattable, IConvertible
    {
        /// <summary>
        /// The raw value that every operator, comparison and conversion reads directly.
        /// </summary>
        public double _val;

        public PriceDouble(double value) { _val = value; }

        public int CompareTo(object obj)
        {
            // The cast throws if obj is null or not a PriceDouble, rather than ordering it.
            var val = ((PriceDouble)obj)._val;
            if (_val > val)
                return 1;
            if (_val < val)
                return -1;
            return 0;
        }

        public int CompareTo(PriceDouble obj)
        {
            var val = obj._val;
            if (_val > val)
                return 1;
            if (_val < val)
                return -1;
            return 0;
        }

        public bool Equals(PriceDouble obj)
        {
            return obj._val == _val;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is PriceDouble))
                return false;
            var val = ((PriceDouble)obj)._val;
            return val == _val;
        }
        public override string ToString()
        {
            var val = _val;
            // A zero price renders as an empty string instead of 0.00.
            if (val == 0d)
                return string.Empty;
            string strformat = "N2";
            // The digit test uses the absolute value because Floor of a negative number yields a
            // fraction measured from below, such as 0.75 for -1.25.
            if (val < 0d)
                val = -val;

            // Only five fractional digits are examined, so N5 is the widest format. Example:
            // 1.2345 leaves 0.2345, scaled to 23450; 23450 % 1000 = 450 and % 100 = 50 are nonzero
            // but % 10 = 0, giving N4.
            long unscaled = NumberConvert.ToLong((val - Math.Floor(val)) * 100000d);

            if ((unscaled % 1000) != 0)
            {
                strformat = "N3";
                if ((unscaled % 100) != 0)
                {
                    strformat = "N4";
                    if ((unscaled % 10) != 0)
                        strformat = "N5";
                }
            }
            // Formats the signed original with the current culture, so the sign survives the
            // earlier negation.
            return _val.ToString(strformat);
        }

        public string ToString(string format, IFormatProvider fp)
        {
            var val = _val;
            if (val == 0d)
                return string.Empty;
            // Only formats whose second character is '2' (such as "N2") are widened to more
            // decimals; any other format, or none, is used as given.
            if (format != null && format.Length >= 2 && format[1] == '2')
            {
                // Truncate keeps a negative value's fraction negative, and the remainders are then
                // zero or negative, so the nonzero tests still work without taking the absolute
                // value.
                long unscaled = NumberConvert.ToLong((val - Math.Truncate(val)) * 100000d);

                if ((unscaled % 1000) != 0)
                {
                    format = "N3";
                    if ((unscaled % 100) != 0)
                    {
                        format = "N4";
                        if ((unscaled % 10) != 0)
                            format = "N5";
                    }
                }
            }
            return val.ToString(format, fp);
        }
        /// <summary>
        /// Implicit in both directions, so a double can be passed wherever a PriceDouble is
        /// expected and back again.
        /// </summary>
        public static implicit operator PriceDouble(double value) { return new PriceDouble(value); }

        public static implicit operator double(PriceDouble value) { return value._val; }

        public static bool operator == (PriceDouble d1, PriceDouble d2) { return d1._val == d2._val; }

        public static bool operator != (PriceDouble d1, PriceDouble d2) { return d1._val != d2._val; }
        
        public static bool operator >= (PriceDouble d1, PriceDouble d2) { return d1._val >= d2._val; }
        
        public static bool operator <= (PriceDouble d1, PriceDouble d2) { return d1._val <= d2._val; }

        public static bool operator > (PriceDouble d1, PriceDouble d2) { return d1._val > d2._val; }

        public static bool operator < (PriceDouble d1, PriceDouble d2) { return d1._val < d2._val; }
        
        public static PriceDouble operator + (PriceDouble d1, PriceDouble d2) { return new PriceDouble(d1._val + d2._val); }
        
        public static PriceDouble operator - (PriceDouble d1, PriceDouble d2) { return new PriceDouble(d1._val - d2._val); }
        
        public static PriceDouble operator * (PriceDouble d1, PriceDouble d2) { return new PriceDouble(d1._val * d2._val); }
        
        public static PriceDouble operator / (PriceDouble d1, PriceDouble d2) { return new PriceDouble(d1._val / d2._val); }
        
        public bool ToBoolean(IFormatProvider provider) { return _val != 0; }

        public byte ToByte(IFormatProvider provider) { return (byte)_val; }

        public char ToChar(IFormatProvider provider) { return (char)_val; }

        /// <summary>
        /// The value is taken as a tick count for the DateTime constructor.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider) { return new DateTime((long)_val); }

        public decimal ToDecimal(IFormatProvider provider) { return new decimal(_val); }

        public double ToDouble(IFormatProvider provider) { return _val; }

        public short ToInt16(IFormatProvider provider) { return (short)_val; }

        public int ToInt32(IFormatProvider provider) { return (int)_val; }

        public long ToInt64(IFormatProvider provider) { return NumberConvert.ToLong(_val); }

        public sbyte ToSByte(IFormatProvider provider) { return (sbyte)_val; }

        public float ToSingle(IFormatProvider provider) { return (float)_val; }

        public string ToString(IFormatProvider provider) { return _val.ToString(provider); }

        public ushort ToUInt16(IFormatProvider provider) { return (ushort)_val; }

        public uint ToUInt32(IFormatProvider provider) { return (uint)_val; }

        public ulong ToUInt64(IFormatProvider provider) { return (ulong)_val; }

        /// <summary>
        /// Reports Double so Convert routines treat the struct as a double; ToType likewise
        /// converts the raw value.
        /// </summary>
        public TypeCode GetTypeCode() { return TypeCode.Double; }

        public object ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType(_val, conversionType, provider); }

        public override int GetHashCode()
        {
            // Truncating to int keeps equal values on equal hashes, though prices differing only
            // in their fraction collide.
            return (int)_val;
        }
    }
}

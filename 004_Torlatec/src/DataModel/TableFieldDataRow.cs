/*
 * Converts a row of table field values to and from a compact byte stream, and builds a row either
 * from such a buffer or from a ready-made value array. Unpacking reads a header byte of 16, a
 * field count, then one type-code byte per field followed by its payload; a code of 0 means the
 * field is absent and leaves it null. When field definitions are available, each decoded value is
 * checked against the field's declared type and converted or dropped, and each field's LastValue
 * is reused when a value repeats. Packing writes the same layout, choosing the codes either from
 * the field definitions or from the runtime type of each value.
 */
using System;
using System.Linq;
using System.IO;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    public class TableFieldDataRow : TableFieldDataRowBase
    {
        /// <summary>
        /// Looks up the field definitions for a table, using Company.LastCompany when CompanyId is
        /// 0; if no company is found the result is null, and unpacking then decodes the stream
        /// without type checks.
        /// </summary>
        public static TableField[] GetFieldDef(int CompanyId, int TableId)
        {
            if (CompanyId == 0)
                return Company.LastCompany?.GetUserField(TableId);
            else
                return Company.Get(CompanyId)?.GetUserField(TableId);
        }

        /// <summary>
        /// A null buffer skips unpacking, so _data keeps whatever the base class gives it.
        /// </summary>
        public TableFieldDataRow(byte[] buf, int CompanyId, int TableId)
        {
            if (buf != null)
                UnpackFields(buf, GetFieldDef(CompanyId, TableId));
        }

        public TableFieldDataRow(object[] Values) { _data = Values; }

        void UnpackFields(byte[] buf, TableField[] Fields)
        {
            _data = UnpackFieldsObject(Fields, buf);
        }

        /// <summary>
        /// Returns one slot per field definition, or one per encoded field when Fields is null;
        /// absent, zero-coded or rejected fields stay null. Returns null only when the header byte
        /// is wrong.
        /// </summary>
        public static object[] UnpackFieldsObject(TableField[] Fields, byte[] buf)
        {
            var r = UnistreamReuse.Create(buf);
            var mask = r.readByte();
            // A buffer that does not start with 16 is not decoded at all; the reader is still
            // released first, as it is on every exit below.
            if (mask != 16)            
            {
                r.GetInternalArrayAndRelease();
                return null;
            }

            var NumFields = (int)r.readNum();
            object[] Values;
            if (Fields != null)
            {
                Values = new object[Fields.Length];
                // Extra encoded fields beyond the known definitions are never read; for example 12
                // encoded fields with 10 definitions decodes only the first 10.
                if (NumFields > Fields.Length)
                    NumFields = Fields.Length;
            }
            else
                Values = new object[NumFields];

            try
            {
                // When Fields is null, f stays null and fieldtype stays 255, so none of the
                // declared-type branches below match and each value is wrapped as decoded.
                TableField f = null;
                Byte fieldtype = 255;
                Double dnum;
                float fnum;
                Int64 lnum;
                String str;
                DateTime dte;
                object lastValue = null;
                for (int i = 0; i < NumFields; i++)
                {
                    var maskType = r.readByte();
                    // Code 0 carries no payload, and the slot keeps its default null.
                    if (maskType == 0)
                        continue;
                    if (Fields != null)
                    {
                        f = Fields[i];
                        lastValue = f.LastValue;
                        fieldtype = f.fieldtype;
                    }
                    object v;
                    switch (maskType)
                    {
                        case 1: // string
                        case 9: // instance
                            // Instance fields are read through the field definition itself rather
                            // than as a plain string, and strings are read with the field's
                            // LastValue passed in.
                            if (fieldtype == 9) // instance-type
                                str = f.GetInstance(r);
                            else
                                str = r.readString(lastValue as string);
                            if (fieldtype == 1 || fieldtype == 9)
                                f.LastValue = str;
                            v = str;
                            break;
                        case 2: // Boolean
                            // A Boolean has no payload; only true is ever encoded, because false
                            // is written as code 0.
                            v = IdObject.get(true);
                            break;
                        case 4: // Money
                            // Money is stored as a whole number of hundredths, so a stored 1234
                            // decodes to 12.34.
                            dnum = (double)r.readNum() / 100;
                            if (fieldtype == 7 || fieldtype == 4) // 7 = Decimal, 4 = Money
                            {
                                // If the value equals the field's previous value, the same object
                                // is reused; otherwise the new wrapped value becomes the field's
                                // LastValue for the next row.
                                if (lastValue != null && (double)lastValue == dnum)
                                    v = lastValue;
                                else
                                    f.LastValue = v = IdObject.get(dnum);
                            }
                            else
                                v = IdObject.get(dnum);
                           break;
                        case 3: // Integer value
                        case 10: // RowId
                            lnum = r.readNum();
                            if (fieldtype == 3 || fieldtype == 10) // 3 = Integer, 10 = RowId
                            {
                                if (lastValue != null && (long)lastValue == lnum)
                                    v = lastValue;
                                else
                                    f.LastValue = v = IdObject.get(lnum);
                            }
                            else
                                v = IdObject.get(lnum);
                            break;
                        case 7: // Double
                            dnum = r.readDouble();
                            if (fieldtype == 7 || fieldtype == 4) // 7 = Decimal, 4 = Money
                            {
                                if (lastValue != null && (double)lastValue == dnum)
                                    v = lastValue;
                                else
                                    f.LastValue = v = IdObject.get(dnum);
                            }
                            else
                                v = IdObject.get(dnum);
                            break;
                        case 8: // Float
                            fnum = r.readSingle();
                            if (fieldtype == 8) // 8 = Float
                            {
                                if (lastValue != null && (float)lastValue == fnum)
                                    v = lastValue;
                                else
                                    f.LastValue = v = IdObject.get(fnum);
                            }
                            else
                                v = IdObject.get(fnum);
                            break;
                         case 5: // Date
                            dte = StreamingManager.readSmallDate(r);
                            if (fieldtype == 5 || fieldtype == 6) // 5 = SmallDate, 6 = Date
                            {
                                if (lastValue != null && (DateTime)lastValue == dte)
                                    v = lastValue;
                                else
                                    f.LastValue = v = IdObject.get(dte);
                            }
                            else
                                v = IdObject.get(dte);
                            break;
                        case 6: // DateTime
                            lnum = r.readInt64();
                            // Ticks outside the DateTime range give null instead of throwing;
                            // valid ticks are turned into local time, matching the UTC ticks
                            // written when packing.
                            if (lnum >= DateTime.MinValue.Ticks && lnum <= DateTime.MaxValue.Ticks)
                            {
                                dte = (new DateTime(lnum)).ToLocalTime();
                                if (fieldtype == 6 || fieldtype == 5) // 6 = Date, 5 = SmallDate
                                {
                                    if (lastValue != null && (DateTime)lastValue == dte)
                                        v = lastValue;
                                    else
                                        f.LastValue = v = IdObject.get(dte);
                                }
                                else
                                    v = IdObject.get(dte);
                            }
                            else
                                v = null;
                            break;
                        default:
                            // An unknown type code ends decoding; slots decoded so far are
                            // returned and the rest stay null.
                            r.GetInternalArrayAndRelease();
                            return Values;
                    }
                    Values[i] = v;
                    if (f != null)
                    {
                        // A field marked _Delete always ends up null, whatever was decoded for it.
                        if (!f._Delete && v != null)
                        {
                            // Here the encoded code and the declared type differ, so the value is
                            // converted to the declared type, and the converted value replaces the
                            // one stored above.
                            if (fieldtype != maskType)
                            {
                                // the returned value do not match the type
                                switch (fieldtype)
                                {
                                    case 1: // string
                                        v = v.ToString();
                                        break;
                                    case 9: // instance
                                        v = f.GetInstance(v.ToString().Trim());
                                        break;
                                    case 2: // Boolean
                                        str = v.ToString().Trim();
                                        // "1" or "true" in any case gives true; any other text
                                        // gives true only when it is found in the field's _Format
                                        // past its first character, and null otherwise.
                                        if (str == "1" || string.Compare(str, "true", StringComparison.OrdinalIgnoreCase) == 0)
                                            v = IdObject.get(true);
                                        else
                                        {
                                            if (f._Format != null)
                                            {
                                                int ix = f._Format.IndexOf(str, StringComparison.OrdinalIgnoreCase);
                                                if (ix > 0)
                                                    v = IdObject.get(true);
                                                else
                                                    v = null;
                                            }
                                            else
                                                v = null;
                                        }
                                        break;
                                    case 3: // Int
                                    case 10: // RowId
                                        switch (maskType)
                                        {
                                            case 3: // Integer value
                                            case 10: // RowId
                                                // handled above    
                                                break;
                                            default:
                                                // A non-integer value such as the string "42"
                                                // becomes 42; a conversion result of 0 is stored as
                                                // null, just as a packed 0 would be.
                                                lnum = NumberConvert.ToInt(v.ToString());
                                                if (lnum != 0)
                                                    v = IdObject.get(lnum);
                                                else
                                                    v = null;
                                                break;
                                        }
                                        break;
                                    case 4: // Money
                                    case 7: // Decimal
                                        switch (maskType)
                                        {
                                            case 7: // Double
                                            case 4: // Money
                                                // handled above    
                                                break;
                                            default:                             
                                                // Unparsable text and a parsed 0 both give null; a
                                                // parsed value is stored as a plain double, not
                                                // wrapped through IdObject.get.
                                                if (double.TryParse(v.ToString(), out dnum))
                                                {
                                                    if (dnum != 0d)
                                                        v = dnum;
                                                    else
                                                        v = null;
                                                }
                                                else
                                                    v = null;
                                                break;
                                        }
                                        break;
                                    case 8: // Float
                                        fnum = NumberConvert.ToFloat(v.ToString());
                                        // NaN and 0 both give null.
                                        if (!Single.IsNaN(fnum) && fnum != 0f)
                                            v = fnum;
                                        else
                                            v = null;
                                        break;
                                    case 5: // SmallDate
                                    case 6: // Date
                                        switch (maskType)
                                        {
                                            case 5: // SmallDate
                                            case 6: // Date
                                                // handled above    
                                                break;
                                            default:
                                                dte = NumberConvert.ToDate(v.ToString());
                                                // A conversion that yields DateTime.MinValue is
                                                // treated as no date and stored as null.
                                                if (dte != DateTime.MinValue)
                                                    v = dte;
                                                else
                                                    v = null;
                                                break;
                                        }
                                        break;
                                    default:
                                        // Declared types with no conversion rule drop the value.
                                        v = null;
                                        break;
                                }
                                Values[i] = v;
                            }
                        }
                        else
                            Values[i] = null;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached on normal completion and also after an exception in the loop, in which case
            // the values decoded before the failure are returned.
            r.GetInternalArrayAndRelease();
            return Values;
        }

        /// <summary>
        /// Returns null when there is nothing to write; otherwise the packed bytes of the stream.
        /// </summary>
        public byte[] PackFields(TableField[] Fields)
        {
            var mg = PackFieldsInStreamingManager(Fields);
            return mg?.ToByteArrayAndExit(0);
        }

        /// <summary>
        /// The caller owns the returned stream. Null is returned when there is no data, when every
        /// value is null, or when every value encodes as code 0; in that last case the stream is
        /// released before returning.
        /// </summary>
        public StreamingManagerReuse PackFieldsInStreamingManager(TableField[] Fields)
        {
            if (Fields == null)
                return PackFieldsInStreamingManager();
            var v = _data;
            if (v == null)
                return null;

            int len = Math.Min(v.Length, Fields.Length);
            // Trailing nulls are not written, so [a, null, null] is packed with a count of 1.
            for (; len > 0 && v[len - 1] == null; len--) ;
            if (len == 0)
                return null;
            bool hasData = false;
            var w = StreamingManagerReuse.Create();
            // The header byte that UnpackFieldsObject checks before reading anything else.
            w.writeByte(16);

            w.writeNum(len);
            for (int i = 0; i < len; i++)
            {
                var field = Fields[i];
                var value = v[i];

                if (value==null)
                {
                    // Null values and values that encode as nothing both become a single 0 byte,
                    // so after a round trip empty strings, false, zero numbers and missing dates
                    // all read back as null.
                    w.writeByte0();
                    continue;
                }
                string s;
                long l;
                var type = field.fieldtype;
                switch (type)
                {
                    case 1: // string
                    case 9: // instance
                        s = value.ToString();
                        if (s.Length != 0)
                        {
                            w.writeByte(1);
                            w.writeNotNullStr(s);
                            hasData = true;
                        }
                        else w.writeByte0();
                        break;
                    case 2: // boolean
                        if (value is bool)
                        {
                            if ((bool)value)
                            {
                                w.writeByte(2);
                                hasData = true;
                            }
                            else w.writeByte0();
                        }
                        else
                        {
                            // Non-bool values count as true only for "1" or "true" in any case;
                            // anything else is written as false, that is code 0.
                            s = value.ToString();
                            bool b = (s == "1" || string.Compare(s, "true", StringComparison.OrdinalIgnoreCase) == 0);
                            if (b)
                            {
                                w.writeByte(2);
                                hasData = true;
                            }
                            else w.writeByte0();
                        }
                        break;
                    case 3: // Int
                    case 10: // RowId
                       // Integral types are widened to long directly; anything else goes through
                       // NumberConvert.ToInt on its text.
                       if (value is long)
                            l = (long)value;
                        else if (value is int)
                            l = (int)value;
                        else if (value is short)
                            l = (short)value;
                        else if (value is byte)
                            l = (byte)value;
                        else
                            l = NumberConvert.ToInt(value.ToString());
                        if (l!=0)
                        {
                            w.writeByte(3);
                            w.writeNum(l);
                            hasData = true;
                        }
                        else w.writeByte0();
                        break;
                    case 4: // Money
                        {
                            double d;
                            if (value is double)
                                d = (double)value;
                            else if (value is long)
                                d = (long)value;
                            else if (value is int)
                                d = (int)value;
                            else if (value is short)
                                d = (short)value;
                            else if (value is byte)
                                d = (byte)value;
                            else
                                d = NumberConvert.ToDouble(value.ToString());
                            // NaN and 0 are written as absent; other amounts use code 4, which the
                            // reader divides by 100.
                            if (!Double.IsNaN(d) && d != 0)
                            {
                                w.writeByte(4);
                                StreamingManager.writeMoney(d, w);
                                hasData = true;
                            }
                            else w.writeByte0();
                        }
                        break;
                    case 7: // Double
                        {
                            double d;
                            if (value is double)
                                d = (double)value;
                            else
                                d = NumberConvert.ToDoubleNoThousandSeperator(value.ToString());
                            if (!Double.IsNaN(d) && d != 0)
                            {
                                // A double with at most two decimals is stored as Money
                                // hundredths: 2.5 gives 250 and is written with code 4. A value
                                // like 0.125 gives 12.5, which is not whole, so it is written as a
                                // raw double with code 7.
                                var num = d * 100;
                                l = (long)num;
                                if (l == num)
                                {
                                    w.writeByte(4);
                                    w.writeNum(l);
                                } else
                                {
                                    w.writeByte(7);
                                    w.write(d);
                                }
                                hasData = true;
                            }
                            else w.writeByte0();
                            break;
                        }
                    case 8: // Float
                        {
                            float f;
                            if (value is float)
                                f = (float)value;
                            else
                                f = NumberConvert.ToFloat(value.ToString());
                            if (!Single.IsNaN(f) && f != 0)
                            {
                                w.writeByte(8);
                                w.write(f);
                                hasData = true;
                            }
                            else w.writeByte0();
                            break;
                        }
                    case 5: // SmallDate
                    case 6: // DateTime
                        DateTime t;
                        // Dates may come as DateTime, as a short packed small date, or as parsable
                        // text; text that fails to parse becomes DateTime.MinValue and is written
                        // as absent.
                        if (value is DateTime)
                            t = (DateTime)value;
                        else if (value is DateTime?)
                            t = ((DateTime?)value).Value;
                        else if (value is short)
                            t = SmallDate.Unpack((short)value);
                        else if (!DateTime.TryParse(value.ToString(), out t))
                            t = DateTime.MinValue;

                        if (t != DateTime.MinValue)
                        {
                            // SmallDate fields use the small-date encoding, code 5; Date fields
                            // write UTC ticks under code 6.
                            if (type == 5) // small date
                            { 
                                w.writeByte(5);
                                Streaming.writeSmallDate(t, w);
                            }
                            else
                            {
                                w.writeByte(6);
                                w.write(t.ToUniversalTime().Ticks);
                            }
                            hasData = true;
                        }
                        else w.writeByte0();
                        break;
                    default:
                        // Declared types with no packing rule always write an absent field.
                        w.writeByte0();
                        break;
                }
            }

            if (!hasData)
            {
                w.Release();
                return null;
            }
            return w;
        }

        /// <summary>
        /// Packs without field definitions, choosing each code from the value's runtime type in
        /// this order: bool, integer types, double, float, DateTime, nullable DateTime, and finally
        /// the value's string form. Trailing nulls, absent values and null returns follow the same
        /// rules as the typed overload.
        /// </summary>
        public StreamingManagerReuse PackFieldsInStreamingManager()
        {
            var v = _data;
            if (v == null)
                return null;

            int len = v.Length;
            for (; len > 0 && v[len - 1] == null; len--) ;
            if (len == 0)
                return null;
            bool hasData = false;
            var w = StreamingManagerReuse.Create();
            w.writeByte(16);

            w.writeNum(len);
            for (int i = 0; i < len; i++)
            {
                var value = v[i];

                if (value == null)
                {
                    w.writeByte0();
                    continue;
                }
                if (value is bool)
                {
                    if ((bool)value)
                    {
                        w.writeByte(2);
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }
                if (value is long || value is int || value is short || value is byte)
                {
                    // byte, short, int and long all go out as code 3 with a long payload.
                    var l = Convert.ToInt64(value);
                    if (l != 0)
                    {
                        w.writeByte(3);
                        w.writeNum(l);
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }
                if (value is double)
                {
                    var d = (double)value;
                    if (!Double.IsNaN(d) && d != 0)
                    {
                        // A whole double such as 3.0 is written as Money with code 4, while 3.5 is
                        // written as a raw double with code 7.
                        if (d != Math.Round(d))
                        {
                            w.writeByte(7);
                            w.write(d);
                        }
                        else
                        {
                            w.writeByte(4);
                            StreamingManager.writeMoney(d, w);
                        }
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }
                if (value is float)
                {
                    var f = (float)value;
                    if (!Single.IsNaN(f) && f != 0)
                    {
                        w.writeByte(8);
                        w.write(f);
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }
                if (value is DateTime)
                {
                    DateTime t = (DateTime)value;
                    if (t != DateTime.MinValue)
                    {
                        // A date at exactly midnight uses the small-date code 5; any time of day
                        // uses UTC ticks under code 6.
                        if (t.TimeOfDay != TimeSpan.Zero)
                        {
                            w.writeByte(6);
                            w.write(t.ToUniversalTime().Ticks);
                        }
                        else
                        {
                            w.writeByte(5);
                            Streaming.writeSmallDate(t, w);
                        }
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }
                if (value is DateTime?)
                {
                    DateTime t = ((DateTime?)value).Value;
                    if (t != DateTime.MinValue)
                    {
                        if (t.TimeOfDay != TimeSpan.Zero)
                        {
                            w.writeByte(6);
                            w.write(t.ToUniversalTime().Ticks);
                        }
                        else
                        {
                            w.writeByte(5);
                            Streaming.writeSmallDate(t, w);
                        }
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }

                {
                    // Any other type is written as its ToString text under code 1, which reads
                    // back as a string.
                    var s = value.ToString();
                    if (s.Length != 0)
                    {
                        w.writeByte(1);
                        w.writeNotNullStr(s);
                        hasData = true;
                    }
                    else w.writeByte0();
                    continue;
                }
            }

            if (!hasData)
            {
                w.Release();
                return null;
            }
            return w;
        }
    }
}

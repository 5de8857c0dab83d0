/*
 * Holds the shared helpers that entity save and load methods call to write and read fields on
 * CustomWriter and CustomReader. Most helpers are thin wrappers over the writer, the reader or
 * StreamingManager, so each read must mirror its matching write. Key strings are read as
 * length-prefixed bytes, decoded as UTF-8 when needed, and looked up in a table cache so a known
 * key returns the cached row's string. Money is stored as a whole number of cents, and dates as
 * packed small values with zero standing for no date. Byte arrays can be compared against a
 * previous copy, so an unchanged array keeps its old instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    /// <summary>
    /// All global streaming functions.
    /// </summary>
    public static class Streaming
    {
        /// <summary>
        /// Used for 64id Longs etc. Will in Unilink be the value 0. You cannot insert or update with a value of 0L. By using this constant it will be easier to later change/test.
        /// </summary>
        public const long null64 = 0;
        /// <summary>
        /// Used for 32id integers etc. Will in Unilink be the value 0. You cannot insert or update with a value of 0. By using this constant it will be easier to later change/test.
        /// </summary>
        public const int null32 = 0;

        /// <summary>
        /// Used for 16id int16 etc. Will in Unilink be the value 0. You cannot insert or update with a value of 0. By using this constant it will be easier to later change/test.
        /// </summary>
        public const short null16 = 0;

        /// <summary>
        /// Used for 8id testtypes etc. Will in Unilink be the value 0. You cannot insert or update with a value of 0. By using this constant it will be easier to later change/test.
        /// </summary>
        public const byte null8 = 0;

        /// <summary>
        /// Will have the value of DateTime.MinValue. This is the null value for Dates. You should only insert or update .NET DateTime values that are NOT equal to DateTime.MinValue.
        /// </summary>
        public static DateTime nullDate { get { return DateTime.MinValue; } }

        /// <summary>
        /// The len argument is ignored, and Org is passed on to the reader's readString.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string readStringClientOrg(CustomReader r, string Org, int len) { return r.readString(Org); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string readString(CustomReader r, string Org, int len) { return r.readString(Org); }
        /// <summary>
        /// A length prefix of zero or less returns null and reads nothing more, so no key bytes
        /// follow it in the stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ReadKeyStr(this CustomReader r, Type tableType)
        {
            int len = r.Read7BitEncodedInt();
            return len <= 0 ? null : LookupStr(len, r, tableType);
        }

        /// <summary>
        /// The key is decoded into a stack buffer and then, if possible, swapped for the string of
        /// a cached row. The 1000 cap below keeps the two stackalloc buffers at no more than 1000
        /// chars plus 1000 bytes.
        /// </summary>
        unsafe static string LookupStr(int len, CustomReader r, Type tableType)
        {
            // Keys longer than 1000 characters are not decoded here and give null; their bytes are
            // skipped, so the reader position still matches the record layout.
            if (len <= 1000)
            {
                char* chr = stackalloc char[len];
                bool hasChar127 = false;
                for (int i = 0; i < len; i++)
                {
                    // Each byte is first widened to a char as it stands. This is already the right
                    // text when every byte is 127 or less.
                    var c = (char)r.readByte();
                    chr[i] = c;
                    if (c > 127)
                        hasChar127 = true;
                }
                if (hasChar127)
                {
                    byte* arr = stackalloc byte[len];
                    for (int i = 0; i < len; i++)
                        arr[i] = (byte)chr[i];
                    // UTF-8 decoding yields no more chars than there were bytes, so chr is big
                    // enough, and len becomes the char count. For example, the two bytes 0xC3 0xA9
                    // decode to the single char é, so len drops from 2 to 1.
                    len = System.Text.Encoding.UTF8.GetChars(arr, len, chr, len);
                }
                // If the reader carries a table cache it is used; otherwise the cache is fetched
                // through ClientHelper by the reader's company id.
                SQLCache cache;
                if (r.TableCache != null)
                    cache = Company.GetCache(r.TableCache, tableType);
                else
                    cache = ClientHelper.dlgGetCache(r.CompanyId, tableType);
                // A cache hit returns the row's own KeyStr instance and allocates no string. A
                // missing cache (null) or a miss falls through to a new string built from the
                // decoded chars.
                var idKey = cache?.Get(chr, len);
                if (idKey != null)
                    return idKey.KeyStr;
                return new string(chr, 0, len);
            }
            // Oversized keys are still consumed byte by byte, so the next field starts at the
            // right position.
            for (int i = 0; i < len; i++)
                r.readByte();
            return null;
        }
        /// <summary>
        /// Row is the cached row cast to T, or null if the key is empty, too long, not cached, or
        /// cached with a row of another type.
        /// </summary>
        public static string ReadKeyStr<T>(this CustomReader r, out T Row) where T : class
        {
            int len = r.Read7BitEncodedInt();
            if (len > 0)
            {
                string s = LookupStr(len, r, typeof(T), out var Id);
                Row = Id as T;
                return s;
            }
            Row = null;
            return null;
        }

        /// <summary>
        /// Works like the generic overload but hands back the cached IdKey itself without a cast.
        /// </summary>
        public static string ReadKeyStr(this CustomReader r, Type tableType, out IdKey Row)
        {
            int len = r.Read7BitEncodedInt();
            if (len > 0)
                return LookupStr(len, r, tableType, out Row);
            Row = null;
            return null;
        }

        /// <summary>
        /// Same decoding and size cap as the LookupStr above. The differences are that the cached
        /// row is returned through Row, and that without a table cache the cache comes from
        /// Company.GetCache rather than ClientHelper.
        /// </summary>
        unsafe static string LookupStr(int len, CustomReader r, Type tableType, out IdKey Row)
        {
            if (len <= 1000)
            {
                char* chr = stackalloc char[len];
                bool hasChar127 = false;
                for (int i = 0; i < len; i++)
                {
                    var c = (char)r.readByte();
                    chr[i] = c;
                    if (c > 127)
                        hasChar127 = true;
                }
                if (hasChar127)
                {
                    byte* arr = stackalloc byte[len];
                    for (int i = 0; i < len; i++)
                        arr[i] = (byte)chr[i];
                    len = System.Text.Encoding.UTF8.GetChars(arr, len, chr, len);
                }
                SQLCache cache;
                if (r.TableCache != null)
                    cache = Company.GetCache(r.TableCache, tableType);
                else
                    cache = Company.GetCache(r.CompanyId, tableType);
                var idKey = cache?.Get(chr, len);
                if (idKey != null)
                {
                    // Row is set only on a cache hit; every other path sets it to null.
                    Row = idKey;
                    return idKey.KeyStr;
                }
                Row = null;
                return new string(chr, 0, len);
            }
            for (int i = 0; i < len; i++)
                r.readByte();
            Row = null;
            return null;
        }

        /// <summary>
        /// The non-nullable overloads treat the type's zero, empty or MinValue as no value. The
        /// nullable ones test only for null, so a nullable holding 0 still counts as a value. Only
        /// the string and DateTime overloads are extension methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(this string val) { return !string.IsNullOrEmpty(val); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(Guid? val) { return val != null; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(Guid val) { return val != Guid.Empty; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(this DateTime val) { return val != DateTime.MinValue; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(DateTime? val) { return (val != null); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(double val) { return val != 0D; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(float val) { return val != 0F; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(long val) { return val != 0; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(int val) { return val != 0; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(short val) { return val != 0; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(byte val) { return val != 0; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(double? val) { return val != null; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(float? val) { return val != null; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(long? val) { return val != null; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(int? val) { return val != null; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(short? val) { return val != null; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(byte? val) { return val != null; }

        /// <summary>
        /// Writes val as a raw byte when it is at most MaxVal, and a zero byte otherwise. For
        /// example, with MaxVal 100, a val of 150 is stored as 0.
        /// </summary>
        public static void writeMaxVal(byte val, byte MaxVal, CustomWriter w)
        {
            if (val <= MaxVal)
                w.write(val);
            else
                w.writeByte0();
        }
        /// <summary>
        /// A null val becomes 0, which always passes the check and is written as a zero byte.
        /// </summary>
        public static void writeMaxVal(byte? val, byte MaxVal, CustomWriter w)
        {
            var value = val.GetValueOrDefault();
            if (value <= MaxVal)
                w.writeByte(val.GetValueOrDefault());
            else
                w.writeByte0();
        }

        /// <summary>
        /// Unlike the byte version, the value must also be above 0. Zero, negatives and values over
        /// MaxVal all become a single zero byte, and values in range go through writeNum.
        /// </summary>
        public static void writeMaxVal(int val, int MaxVal, CustomWriter w)
        {
            if (val > 0 && val <= MaxVal)
                w.writeNum(val);
            else
                w.writeByte0();
        }
        public static void writeMaxVal(int? val, int MaxVal, CustomWriter w)
        {
            var value = val.GetValueOrDefault();
            if (value > 0 && value <= MaxVal)
                w.writeNum(value);
            else
                w.writeByte0();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte readByte(CustomReader r)
        {
            return r.readByte();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(byte val, CustomWriter w)
        {
            w.writeByte(val);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(byte? val, CustomWriter w)
        {
            w.writeByte(val.GetValueOrDefault());
        }

        /// <summary>
        /// A packed value of 0 is written as one zero byte, which readSmallDate reads back as
        /// DateTime.MinValue.
        /// </summary>
        public static void writeSmallDate(DateTime d, CustomWriter w)
        {
            var v = SmallDate.Pack(d);
            if (v != 0)
                w.write(v);
            else
                w.writeByte0();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeShortId(short? val, CustomWriter w) { StreamingManager.writeShortId(val.GetValueOrDefault(), w); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeShortId(short val, CustomWriter w) { StreamingManager.writeShortId(val, w); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeSmallDateTime(DateTime d, CustomWriter w) { w.write(SmallDateTime.Pack(d)); }
        /// <summary>
        /// A null date is written as a packed 0 of the same width as a real date, so the layout
        /// does not depend on whether there is a value.
        /// </summary>
        public static void writeSmallDateTime(DateTime? d, CustomWriter w) { var dt = (uint)(d.HasValue ? SmallDateTime.Pack(d.Value) : 0); w.write(dt); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTime readSmallDateTime(CustomReader r) { return SmallDateTime.Unpack(r.readUInt32()); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(long val, CustomWriter w) { w.writeNum(val); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(int val, CustomWriter w) { w.writeNum(val); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(short val, CustomWriter w) { w.writeNum(val); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(float? val, CustomWriter w) { w.write(val.GetValueOrDefault()); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeNum(float val, CustomWriter w) { w.write(val); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeString(string val, CustomWriter w) { w.write(val); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string readString(CustomReader r) { return r.readString(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string readString(CustomReader r, int len) { return r.readString(); }

        /// <summary>
        /// The Null readers do no null handling of their own. They return what is stored, so a
        /// stored 0 comes back as the null32 or null64 value, and the casts truncate. For example,
        /// 70000 read as a short gives 4464.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long readNum64Null(CustomReader r) { return r.readNum(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int readNum32Null(CustomReader r) { return (int)r.readNum(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static short readNum16Null(CustomReader r) { return (short)r.readNum(); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static short readShortIdNull(CustomReader r) { return StreamingManager.readShortId(r); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte readByteNull(CustomReader r) { return r.readByte(); }

        /// <summary>
        /// Reads one byte first. A zero low byte means no date, and no second byte is read.
        /// </summary>
        public static DateTime readSmallDate(CustomReader r)
        {
            var l = r.readByte();
            if (l == 0)
                return DateTime.MinValue;
            var h = r.readByte();
            // Joins the low and high byte into the packed 16-bit value. For example, l = 0x34 and
            // h = 0x12 give 0x1234.
            return SmallDate.Unpack((short)(l + (h << 8)));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTime readSmallDateTimeNull(CustomReader r) { return SmallDateTime.Unpack(r.readUInt32()); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeMoney(float val, CustomWriter w) { writeMoney((double)val, w); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeMoneyNotNull(double val, CustomWriter w) { writeMoney(val, w); }

        /// <summary>
        /// Stores val as a whole number of cents, with zero taking a single zero byte. The 0.1
        /// nudge away from zero keeps truncation from losing a cent when the product lands just
        /// below a whole number. For example, 1998.9999… becomes 1999.0999… and is stored as 1999,
        /// and the negative case mirrors this.
        /// </summary>
        public static void writeMoney(double val, CustomWriter w)
        {
            if (val == 0)
                w.writeByte0();
            else if (val > 0)
                w.writeNum((long)(val * 100d + 0.1d));
            else
                w.writeNum((long)(val * 100d - 0.1d));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoney(CustomReader r) { return r.readNum() / 100d; }
        /// <summary>
        /// Divides by 100 × factor. For example, a stored 12345 with factor 10 gives 12.345.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoney(CustomReader r, int factor) { return ((double)r.readNum()) / (100 * factor); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readDoubleNull(CustomReader r) { return StreamingManager.readDouble(r); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoneyNull(CustomReader r) { return r.readNum() / 100d; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoney32Null(CustomReader r) { return r.readNum() / 100d; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoney32(CustomReader r) { return r.readNum() / 100d; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoney16Null(CustomReader r) { return r.readNum() / 100d; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double readMoney16(CustomReader r) { return r.readNum() / 100d; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTime readSmallDateNull(CustomReader r) { return readSmallDate(r); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float readNumFloatNull(CustomReader r) { return r.readSingle(); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte[] readBytes(CustomReader r) { return StreamingManager.readBytes(r); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void writeBytes(byte[] val, CustomWriter w) { StreamingManager.writeBytes(val, w); }

        /// <summary>
        /// Reads a length-prefixed byte block straight from the reader's underlying buffer. If the
        /// block equals Org, it returns that same array so callers can keep the old instance.
        /// </summary>
        public unsafe static byte[] readBytes(byte[] Org, CustomReader r, out bool IsEqual)
        {
            // A length of zero or less means no array. IsEqual is then false: a null original can
            // stand for user fields that were unpacked, and those are stale now.
            int len = (int)r.readNum();
            if (len <= 0)
            {
                IsEqual = false;
                return null;
            }

            var buf = r.GetBuffer();
            // The absolute index into the buffer is the buffer's base offset plus the reader's
            // current position.
            int offset = r.GetBufferOffset() + r.position;
            // Throws before anything is consumed if the buffer does not hold len more bytes past
            // the offset.
            if (offset < 0 || len > buf.Length - offset)
                throw new System.IO.EndOfStreamException();
            // The reader is moved past the block before the comparison. Both return paths below
            // leave it positioned at the next field.
            r.seek(len, System.IO.SeekOrigin.Current);

            if (Org != null && Org.Length == len)
            {
                fixed (byte* a = buf)
                {
                    fixed (byte* b = Org)
                    {
                        int i = 0;
                        for (; i < len; i++)
                            if (a[i + offset] != b[i])
                                break;
                        // The loop ran to the end without a mismatch, so every byte matches and
                        // Org is returned without copying.
                        if (i == len)
                        {
                            IsEqual = true;
                            return Org;
                        }
                    }
                }
            }
            // A different length, a null Org or any mismatching byte leads here, and a fresh copy
            // of the block is returned.
            IsEqual = false;
            var arr = new byte[len];
            Array.Copy(buf, offset, arr, 0, Math.Min(len, buf.Length - offset));
            return arr;
        }

        /// <summary>
        /// The bounds check, the seek and the return of Org on an exact match all work as in the
        /// overload above.
        /// </summary>
        public unsafe static byte[] readBytes(byte[] Org, CustomReader r)
        {
            // Like the overload above, but without reporting equality.
            int len = (int)r.readNum();
            if (len <= 0)
            { return null; }

            var buf = r.GetBuffer();
            int offset = r.GetBufferOffset() + r.position;
            if (offset < 0 || len > buf.Length - offset)
                throw new System.IO.EndOfStreamException();
            r.seek(len, System.IO.SeekOrigin.Current);

            if (Org != null && Org.Length == len)
            {
                fixed (byte* a = buf)
                {
                    fixed (byte* b = Org)
                    {
                        int i = 0;
                        for (; i < len; i++)
                            if (a[i + offset] != b[i])
                                break;
                        if (i == len)
                        {
                            return Org;
                        }
                    }
                }
            }

            var arr = new byte[len];
            Array.Copy(buf, offset, arr, 0, Math.Min(len, buf.Length - offset));
            return arr;
        }
    }
}

/*
 * Static helpers for a compact binary format over BinaryWriter and BinaryReader. HasValue
 * overloads decide whether a field counts as set, the writers clamp or scale a value before
 * emitting it, and the readers undo the same encoding. Integers and money go through
 * StreamingManager.writeNum and readNum, dates through SmallDate and SmallDateTime packing, and
 * floats as raw four-byte singles. These helpers write no field tags, so a reader must call the
 * read methods in the same order, and with the matching encodings, as the writer that produced the
 * stream.
 */
using System;
using System.IO;
using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    public static class Streaming
    {
        /// <summary>
        /// Zero, the long value that HasValue(long) treats as unset.
        /// </summary>
        public const long null64 = 0;
        #region Write
        // General functions
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(DateTime val)
        {
            // DateTime.MinValue stands for an empty date, which is also what readSmallDate returns
            // for a stored zero byte.
            return (val != DateTime.MinValue);
        }

        /// <summary>
        /// The nullable overloads count only null as unset, so a present zero or MinValue still has
        /// a value, unlike the plain overloads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(DateTime? val)
        {
            return val.HasValue;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(string val)
        {
            // Null and the empty string both count as unset, which matches readString turning an
            // empty string into null.
            return !string.IsNullOrEmpty(val);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(double val)
        {
            // An exact comparison: any nonzero value, however small, and NaN count as set, while
            // -0.0 equals zero and counts as unset.
            return (val != 0d);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(float val)
        {
            return (val != 0f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(long val)
        {
            return val != 0L;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(int val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(short val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(byte val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(double? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(float? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(long? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(int? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(short? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(byte? val)
        {
            return val.HasValue;
        }
        /// <summary>
        /// Writes one raw byte, val when it is at most MaxVal and 0 otherwise. For example, val 7
        /// with MaxVal 5 writes 0.
        /// </summary>
        public static void writeMaxVal(byte val, byte MaxVal, BinaryWriter w)
        {
            if ((val <= MaxVal))
                w.Write(val);
            else
                w.Write((byte)0);
        }
        public static void writeMaxVal(byte? val, byte MaxVal, BinaryWriter w)
        {
            // Null becomes 0, which never exceeds MaxVal, so it is written as a zero byte.
            var v = val.GetValueOrDefault();
            if (v <= MaxVal)
                w.Write(v);
            else
                w.Write((byte)0);
        }
        /// <summary>
        /// Only values from 1 to MaxVal go through StreamingManager.writeNum. Zero, negatives and
        /// values above MaxVal all become a single zero byte, so with MaxVal 100 both -3 and 250
        /// write 0.
        /// </summary>
        public static void writeMaxVal(int val, int MaxVal, BinaryWriter w)
        {
            if (val > 0 && val<= MaxVal)
            {
                StreamingManager.writeNum(val, w);
                return;
            }
            w.Write((byte)0);
        }
        public static void writeMaxVal(int? val, int MaxVal, BinaryWriter w)
        {
            // Null maps to 0 and so takes the zero-byte path.
            var v = val.GetValueOrDefault();
            if (v > 0 && v <= MaxVal)
            {
                StreamingManager.writeNum(v, w);
                return;
            }
            w.Write((byte)0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static byte readByte(BinaryReader r)
        {
            return r.ReadByte();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void writeNum(byte val, BinaryWriter w)
        {
            w.Write(val);
        }
        public static void writeNum(byte? val, BinaryWriter w)
        {
            // Null is written as a 0 byte, the same as a stored zero.
            w.Write(val.GetValueOrDefault());
        }
        public static void writeSmallDate(DateTime d, BinaryWriter w)
        {
            // A packed value of 0 is written as one zero byte. readSmallDate stops after that
            // byte, and it expects any other value as two bytes, low byte first.
            var dd = SmallDate.Pack(d);
            if (dd != 0)
                w.Write(dd);
            else
                w.Write((byte)0);
        }

        public static void writeSmallDateTime(DateTime d, BinaryWriter w)
        {
            var tick = SmallDateTime.Pack(d);
            w.Write(tick);
        }
        public static void writeSmallDateTime(DateTime? d, BinaryWriter w)
        {
            // Both branches of the conditional have the same type, so a missing date takes as many
            // bytes as a present one and is stored as 0.
            var tick = d.HasValue ? SmallDateTime.Pack(d.Value) : 0;
            w.Write(tick);
        }
        public static DateTime readSmallDateTime(BinaryReader r)
        {
            // Reads four bytes as an unsigned 32-bit value, so the writer's packed value must
            // occupy those same four bytes.
            var v = r.ReadUInt32();
            return SmallDateTime.Unpack(v);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void writeNum(long val, BinaryWriter w)
        {
            StreamingManager.writeNum(val, w);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void writeNum(int val, BinaryWriter w)    
        {
            StreamingManager.writeNum(val, w);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void writeNum(short val, BinaryWriter w)
        {
            StreamingManager.writeNum(val, w);
        }
        public static void writeNum(float? val, BinaryWriter w)
        {
            w.Write(val.GetValueOrDefault());
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void writeNum(float val, BinaryWriter w)
        {
            w.Write(val);
        }
        public static string readString(BinaryReader r, int MaxLength)
        {
            string v = r.ReadString();
            // An empty string read from the stream is returned as null.
            return v.Length == 0 ? null : v;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static long readNum64Null(BinaryReader r)
        {
            return StreamingManager.readNum(r);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int readNum32Null(BinaryReader r)
        {
            // The readNum result is narrowed by a cast, and in the default unchecked context a
            // value outside the int range wraps instead of throwing. readNum16Null below narrows
            // to short the same way.
            return (int)StreamingManager.readNum(r);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static short readNum16Null(BinaryReader r)
        {
            return (short)StreamingManager.readNum(r);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static byte readByteNull(BinaryReader r)
        {
            return r.ReadByte();
        }
        public static DateTime readSmallDate(BinaryReader r)
        {
            // A first byte of 0 marks an empty date and is the only byte consumed, matching
            // writeSmallDate's single zero byte.
            int val = r.ReadByte();
            if (val == 0)
                return DateTime.MinValue;
            int val2 = r.ReadByte();
            // Rebuilds the packed value low byte first: bytes 0x34 then 0x12 give 0x1234 before
            // SmallDate.Unpack.
            return SmallDate.Unpack((short)(val + (val2 << 8)));
        }
        public static DateTime readSmallDateTimeNull(BinaryReader r)
        {
            // A stored 0 is passed to SmallDateTime.Unpack like any other value, with no MinValue
            // shortcut.
            return SmallDateTime.Unpack(r.ReadUInt32());
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void writeMoney(float val, BinaryWriter w)
        {
            // Widening keeps the float's rounding error: 0.29f becomes 0.2899999916..., which the
            // 0.1 offset in the double overload still turns into 29.
            writeMoney((double)val, w);
        }

        public static void writeMoney(double val, BinaryWriter w)
        {
            // Stores the amount as a whole number of hundredths. The 0.1 nudge away from zero
            // before the truncating long cast absorbs binary error: 0.29 * 100 is
            // 28.999999999999996, plus 0.1 gives 29.0999..., which is stored as 29, and -0.29
            // gives -29 the same way. Zero is written as one zero byte without calling writeNum.
            if (val == 0d)
                w.Write((byte)0);
            else if (val > 0)
                StreamingManager.writeNum((long)(val * 100 + 0.1), w);
            else
                StreamingManager.writeNum((long)(val * 100 - 0.1), w);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double readMoney(BinaryReader r)
        {
            // Undoes writeMoney's scaling, so a stored 2999 reads as 29.99.
            return StreamingManager.readNum(r) / 100d;
        }
        public static double readMoney(BinaryReader r, int factor)
        {
            // Divides by factor times 100, so with factor 10 a stored 29990 reads as 29.99.
            // factor*100 is computed as an int and then divided as a double, so factor 0 yields
            // infinity or NaN rather than an exception.
            return ((double)StreamingManager.readNum(r)) / (factor * 100);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double readDoubleNull(BinaryReader r)
        {
            return StreamingManager.readDouble(r);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double readMoneyNull(BinaryReader r)
        {
            // Reads exactly like readMoney, and readMoney32Null and readMoney16Null below do the
            // same.
            return StreamingManager.readNum(r) / 100d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double readMoney32Null(BinaryReader r)
        {
            return StreamingManager.readNum(r) / 100d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double readMoney16Null(BinaryReader r)
        {
            return StreamingManager.readNum(r) / 100d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTime readSmallDateNull(BinaryReader r)
        {
            return readSmallDate(r);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static float readNumFloatNull(BinaryReader r)
        {
            // Reads a raw four-byte single, the form that writeNum(float) writes.
            return r.ReadSingle();
        }
        public static byte[] readBytes(BinaryReader r)
        {
            return StreamingManager.readBytes(r);
        }
        public static void writeBytes(byte[] val, BinaryWriter w)
        {
            StreamingManager.writeBytes(val, w);
        }
        #endregion
    }
}

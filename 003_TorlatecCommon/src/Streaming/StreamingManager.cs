using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    /// <summary>
    /// A stream that is both written and read, with the static forms of the field encodings and
    /// the helpers that turn reply bytes into records. The BinaryWriter and BinaryReader forms
    /// give the same bytes as the CustomWriter and CustomReader forms.
    /// </summary>
    public class StreamingManager : CustomWriter
    {
        public StreamingManager() { }

        public CustomWriter WriteStream { get { return this; } }
        public CustomReader ReadStream { get { return this; } }

        #region static fields
        public static void writeNum(long val, CustomWriter w) { w.writeNum(val); }

        public static void writeNum(long val, BinaryWriter w)
        {
            var v = (ulong)((val << 1) ^ (val >> 63));
            while (v >= 0x80)
            {
                w.Write((byte)(v | 0x80));
                v >>= 7;
            }
            w.Write((byte)v);
        }

        public static long readNum(CustomReader r) { return r.readNum(); }

        public static long readNum(BinaryReader r)
        {
            ulong val = 0;
            int shift = 0;
            byte b;
            do
            {
                if (shift > 63)
                    throw new FormatException("Bad number in stream");
                b = r.ReadByte();
                val |= (ulong)(b & 0x7F) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return (long)(val >> 1) ^ -(long)(val & 1);
        }

        public static void writeShortId(short val, CustomWriter w) { w.writeNum(val); }
        public static short readShortId(CustomReader r) { return (short)r.readNum(); }

        public static void writeString(string val, CustomWriter w) { w.write(val); }
        public static string readString(CustomReader r) { return r.readString(); }
        public static string readString(CustomReader r, int MaxLength) { return r.readString(); }

        public static void writeDouble(double val, CustomWriter w) { w.write(val); }
        public static double readDouble(CustomReader r) { return r.readDouble(); }
        public static double readDouble(BinaryReader r) { return r.ReadDouble(); }

        public static void writeMoney(double val, CustomWriter w) { w.writeMoney(val); }
        public static double readMoney(CustomReader r) { return r.readNum() / 100d; }

        public static void write(Guid val, CustomWriter w) { w.write(val); }

        public static void writeSmallDateTime(DateTime d, CustomWriter w) { w.write(SmallDateTime.Pack(d)); }
        public static DateTime readSmallDateTime(CustomReader r) { return SmallDateTime.Unpack(r.readUInt32()); }

        /// <summary>
        /// Same bytes as writeSmallDate; DateTime.MinValue, the null date, is the single byte 0.
        /// </summary>
        public static void writeSmallDateNull(DateTime d, CustomWriter w) { w.writeSmallDate(d); }
        public static DateTime readSmallDate(Unistream r) { return r.readSmallDate(); }

        public static void writeBytes(byte[] val, CustomWriter w) { w.writeBytes(val); }
        public static byte[] readBytes(CustomReader r) { return r.readBytes(); }

        public static void writeBytes(byte[] val, BinaryWriter w)
        {
            if (val == null)
                w.Write((byte)0);
            else
            {
                writeNum(val.Length, w);
                w.Write(val);
            }
        }

        public static byte[] readBytes(BinaryReader r)
        {
            var len = (int)readNum(r);
            return len > 0 ? r.ReadBytes(len) : null;
        }

        /// <summary>
        /// True when the value is not a whole number, so it cannot be sent as an integer.
        /// </summary>
        public static bool HasDecimals(double val)
        {
            return Math.Truncate(val) != val;
        }

        /// <summary>
        /// Null and empty count as equal, since both are streamed the same way.
        /// </summary>
        public static bool equal(string a, string b)
        {
            if (string.IsNullOrEmpty(a))
                return string.IsNullOrEmpty(b);
            return a == b;
        }

        /// <summary>
        /// Reads a block written with writeBytes as a reader of its own, which shares the buffer
        /// and the context of r. r moves past the block.
        /// </summary>
        public static CustomReader readCustomReader(CustomReader r)
        {
            var len = (int)r.readNum();
            var start = r.GetBufferOffset() + r.position;
            r.Skip(len);
            var sub = new CustomReader();
            sub.SetBuffer(r.GetBuffer(), start, len);
            sub.CopyContext(r);
            return sub;
        }
        #endregion

        #region records
        public static TorlatecStreamableEntity[] ToArray(Type type, byte[] buf)
        {
            return ToArray(type, buf, APIVersion.CurrentVersion, 0);
        }

        public static TorlatecStreamableEntity[] ToArray(Type type, byte[] buf, int ClientAPIVersion)
        {
            return ToArray(type, buf, ClientAPIVersion, 0);
        }

        /// <summary>
        /// Reads an array of type from reply bytes; null when there are no bytes.
        /// </summary>
        public static TorlatecStreamableEntity[] ToArray(Type type, byte[] buf, int ClientAPIVersion, int CompanyId)
        {
            if (buf == null)
                return null;
            var r = StreamingManagerReuse.Create(buf, CompanyId);
            r.ClientAPIVersion = ClientAPIVersion;
            var arr = r.ToArray(type);
            r.Release();
            return arr;
        }

        /// <summary>
        /// Reads the records of a reply into the records that were sent, in the same order, and
        /// returns those that were read.
        /// </summary>
        public static TorlatecBaseEntity[] ToArray(IEnumerable<TorlatecBaseEntity> Into, byte[] buf, int ClientAPIVersion, int CompanyId)
        {
            if (buf == null || Into == null)
                return null;
            var recs = Into.ToArray();
            var r = StreamingManagerReuse.Create(buf, CompanyId);
            r.ClientAPIVersion = ClientAPIVersion;
            var cnt = (int)r.readNum();
            if (cnt < 0)
                cnt = -cnt;
            if (cnt < recs.Length)
                Array.Resize(ref recs, cnt);
            for (int i = 0; i < recs.Length; i++)
                r.ToObject(recs[i]);
            r.Release();
            return recs;
        }

        /// <summary>
        /// Reads one record of type from reply bytes.
        /// </summary>
        public static TorlatecStreamableEntity CreateClass(Type type, byte[] buf, int ClientAPIVersion, int CompanyId)
        {
            var r = StreamingManagerReuse.Create(buf, CompanyId);
            r.ClientAPIVersion = ClientAPIVersion;
            var rec = r.ToObject(type);
            r.Release();
            return rec;
        }

        /// <summary>
        /// Copies the fields of From into To through the stream, so To may be another class of the
        /// same table, such as a client class of an entity.
        /// </summary>
        public static void Copy(TorlatecStreamableEntity From, TorlatecStreamableEntity To)
        {
            var cs = StreamingManagerReuse.Create((From as TorlatecBaseEntity)?.CompanyId ?? 0);
            cs.InternalUse = true;
            cs.ToStream(From);
            cs.SwapFromWriteToRead();
            cs.ToObject(To);
            cs.Release();
        }

        public static TorlatecStreamableEntity Clone(TorlatecStreamableEntity rec)
        {
            if (rec == null)
                return null;
            var copy = (TorlatecStreamableEntity)Activator.CreateInstance(rec.GetType());
            Copy(rec, copy);
            return copy;
        }
        #endregion
    }
}

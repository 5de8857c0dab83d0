using System;
using System.IO;
using System.Text;
using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    /// <summary>
    /// Reads records and the field encodings of Unistream, and carries the context that
    /// loadFields uses: the company, the table cache for key lookups and the caller's parms.
    /// A record is its version as a number followed by its fields; version 0 stands for a null
    /// record. An array is its record count as a number followed by the records; a negative count
    /// marks a query result that the server cut short.
    /// </summary>
    public class CustomReader : Unistream
    {
        public int ClientAPIVersion = APIVersion.CurrentVersion;
        public bool InternalUse;
        public bool QueryTruncated;
        public object TableCache;
        public object clientParm;
        public object clientParm2;
        /// <summary>
        /// Values a record may leave for the next record of the same stream.
        /// </summary>
        public int i1;
        public double r1;
        /// <summary>
        /// Type to create for nested records when a caller wants a derived class.
        /// </summary>
        public Type type;
        /// <summary>
        /// The record a query was made with, for loadFields that depend on it.
        /// </summary>
        public TorlatecStreamableEntity UpdateInto;

        BinaryReader binReader;

        public CustomReader() { }

        /// <summary>
        /// A BinaryReader over the same position, for the BinaryReader forms of the encodings.
        /// </summary>
        public static implicit operator BinaryReader(CustomReader r)
        {
            return r.binReader ?? (r.binReader = new BinaryReader(r, Encoding.UTF8, true));
        }

        /// <summary>
        /// Takes over the company, version and parms of another reader.
        /// </summary>
        public void CopyContext(CustomReader r)
        {
            CompanyId = r.CompanyId;
            ClientAPIVersion = r.ClientAPIVersion;
            InternalUse = r.InternalUse;
            TableCache = r.TableCache;
            clientParm = r.clientParm;
            clientParm2 = r.clientParm2;
            type = r.type;
            UpdateInto = r.UpdateInto;
        }

        /// <summary>
        /// Clears the context, so a pooled stream starts like a new one.
        /// </summary>
        protected void ClearContext()
        {
            CompanyId = 0;
            ClientAPIVersion = APIVersion.CurrentVersion;
            InternalUse = QueryTruncated = SizeUnlimited = false;
            TableCache = clientParm = clientParm2 = null;
            type = null;
            UpdateInto = null;
            i1 = 0;
            r1 = 0d;
        }

        #region fields
        public string readString(int MaxLength) { return readString(); }
        public string readString(string Org, int MaxLength) { return readString(Org); }
        public string readStringClientOrg(string Org, int MaxLength) { return readString(Org); }

        public byte readByteNull() { return readByte(); }

        /// <summary>
        /// The next byte, as BinaryReader.ReadByte gives it, for records that read raw bytes.
        /// Through a Stream reference ReadByte still gives -1 at the end.
        /// </summary>
        public new byte ReadByte() { return readByte(); }

        /// <summary>
        /// Reads what writeBytes wrote and gives Org back when the bytes are the same; IsEqual is
        /// true when the value is unchanged. An empty value is null, equal to a null Org.
        /// </summary>
        public byte[] readBytes(byte[] Org, out bool IsEqual)
        {
            var arr = readBytes();
            if (arr == null)
            {
                IsEqual = Org == null;
                return null;
            }
            if (Org != null && Org.Length == arr.Length)
            {
                int i = 0;
                while (i < arr.Length && arr[i] == Org[i])
                    i++;
                if (i == arr.Length)
                {
                    IsEqual = true;
                    return Org;
                }
            }
            IsEqual = false;
            return arr;
        }
        public double readDoubleNull() { return readDouble(); }
        public long readNum64Null() { return readNum(); }
        public int readNum32Null() { return (int)readNum(); }
        public short readShortId() { return (short)readNum(); }
        public double readMoney() { return readNum() / 100d; }
        public double readMoneyNull() { return readNum() / 100d; }
        public double readMoney16Null() { return readNum() / 100d; }

        public DateTime readSmallDateTime() { return SmallDateTime.Unpack(readUInt32()); }
        public DateTime readSmallDateTimeNull() { return SmallDateTime.Unpack(readUInt32()); }
        #endregion

        #region records
        /// <summary>
        /// Loads the next record into rec. Returns false, and leaves rec unchanged, when the stream
        /// holds a null record.
        /// </summary>
        public bool ToObject(TorlatecStreamableEntity rec)
        {
            var version = (int)readNum();
            if (version == 0)
                return false;
            rec.loadFields(this, version);
            return true;
        }

        /// <summary>
        /// Creates a record of type and loads it; null for a null record.
        /// </summary>
        public TorlatecStreamableEntity ToObject(Type type)
        {
            var version = (int)readNum();
            if (version == 0)
                return null;
            var rec = (TorlatecStreamableEntity)Activator.CreateInstance(type);
            rec.loadFields(this, version);
            return rec;
        }

        /// <summary>
        /// Reads an array written by CustomWriter.ToStream as an array of type.
        /// </summary>
        public TorlatecStreamableEntity[] ToArray(Type type)
        {
            var cnt = (int)readNum();
            if (cnt < 0)
            {
                QueryTruncated = true;
                cnt = -cnt;
            }
            var arr = (TorlatecStreamableEntity[])Array.CreateInstance(type, cnt);
            for (int i = 0; i < cnt; i++)
                arr[i] = ToObject(type);
            return arr;
        }
        #endregion
    }
}

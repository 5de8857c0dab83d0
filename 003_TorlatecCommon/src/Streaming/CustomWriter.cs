using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    /// <summary>
    /// Writes records in the layout CustomReader reads. It derives from the reader, so a stream
    /// that was written can be read back after SwapFromWriteToRead.
    /// </summary>
    public class CustomWriter : CustomReader
    {
        BinaryWriter binWriter;

        public CustomWriter() { }

        /// <summary>
        /// A BinaryWriter on the same position, for the BinaryWriter forms of the encodings.
        /// </summary>
        public static implicit operator BinaryWriter(CustomWriter w)
        {
            return w.binWriter ?? (w.binWriter = new BinaryWriter(w, Encoding.UTF8, true));
        }

        /// <summary>
        /// False once the message has grown past MaxSecureSize, so no more records should be added.
        /// </summary>
        public bool TestSecureSize()
        {
            return SizeUnlimited || length < MaxSecureSize;
        }

        #region fields
        /// <summary>
        /// A byte array of a record: its length, then the bytes, as readBytes reads it.
        /// Unistream.write appends the bytes bare.
        /// </summary>
        public new void write(byte[] val) { writeBytes(val); }

        public void writeShortId(short val) { writeNum(val); }
        public void writeDouble(double val) { write(val); }

        /// <summary>
        /// Whole hundredths as a number. The 0.1 nudge away from zero absorbs binary error before
        /// the cut, so 19.99 is 1999.
        /// </summary>
        public void writeMoney(double val)
        {
            if (val == 0d)
                writeByte0();
            else if (val > 0)
                writeNum((long)(val * 100d + 0.1d));
            else
                writeNum((long)(val * 100d - 0.1d));
        }

        public void writeMoneyNotNull(double val) { writeMoney(val); }

        /// <summary>
        /// SmallDate as two bytes, low byte first; no date is the single byte 0.
        /// </summary>
        public void writeSmallDate(DateTime d)
        {
            var v = SmallDate.Pack(d);
            if (v != 0)
                write(v);
            else
                writeByte0();
        }

        public void writeSmallDateTime(DateTime d) { write(SmallDateTime.Pack(d)); }
        #endregion

        #region records
        /// <summary>
        /// Writes the record's version for ClientAPIVersion and then its fields; null is the
        /// version 0.
        /// </summary>
        public void ToStream(TorlatecStreamableEntity rec)
        {
            if (rec == null)
            {
                writeByte0();
                return;
            }
            var version = rec.Version(ClientAPIVersion);
            writeNum(version);
            rec.saveFields(this, version);
        }

        /// <summary>
        /// Writes the count and then each record. With WriteNulls false null entries are left
        /// out; otherwise they are written as null records and keep their place. A null list is an empty array. When
        /// QueryTruncated is set, the count is written negative.
        /// </summary>
        public void ToStream(IEnumerable<TorlatecStreamableEntity> list, bool WriteNulls = true)
        {
            int cnt = 0;
            if (list != null)
            {
                foreach (var rec in list)
                    if (rec != null || WriteNulls)
                        cnt++;
            }
            writeNum(QueryTruncated ? -cnt : cnt);
            if (cnt == 0)
                return;
            foreach (var rec in list)
                if (rec != null || WriteNulls)
                    ToStream(rec);
        }
        #endregion
    }
}

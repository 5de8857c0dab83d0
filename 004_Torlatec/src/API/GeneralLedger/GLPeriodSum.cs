/*
 * Reads debit and credit period totals per account, date and five dimensions from a delta-encoded
 * stream. Debit and credit are always present. For each other field a flag bit says whether it is
 * in the stream; when it is not, the value is copied from the record read just before, which is
 * kept in the reader's clientParm.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    public class GLPeriodSum : TorlatecStreamableEntity
    {
        public double Debit;
        public double Credit;
        public DateTime Date;
        public int DimCombi;
        public int Account;
        public short Dim1;
        public short Dim2;
        public short Dim3;
        public short Dim4;
        public short Dim5;

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 117; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) throw new VersionException(this, SavedWithVersion);
            var prev = r.clientParm as GLPeriodSum;
            var flags = r.readByte();
            Debit = Torlatec.DataModel.Streaming.readMoney(r);
            Credit = Torlatec.DataModel.Streaming.readMoney(r);
            // Flag bits 5 and 6 cover account and date, and bits 0 to 4 cover Dim1 to Dim5; for
            // example, flags 0x21 read a new account and Dim1 and copy the rest.
            if ((flags & (1 << (6 - 1))) != 0)
                Account = (int)r.readNum();
            else
                Account = prev.Account;
            if ((flags & (1 << (7 - 1))) != 0)
                Date = Streaming.readSmallDate(r);
            else
                Date = prev.Date;
            if ((flags & (1 << (1 - 1))) != 0)
                Dim1 = StreamingManager.readShortId(r);
            else
                Dim1 = prev.Dim1;
            if ((flags & (1 << (2 - 1))) != 0)
                Dim2 = StreamingManager.readShortId(r);
            else
                Dim2 = prev.Dim2;
            if ((flags & (1 << (3 - 1))) != 0)
                Dim3 = StreamingManager.readShortId(r);
            else
                Dim3 = prev.Dim3;
            if ((flags & (1 << (4 - 1))) != 0)
                Dim4 = StreamingManager.readShortId(r);
            else
                Dim4 = prev.Dim4;
            if ((flags & (1 << (5 - 1))) != 0)
                Dim5 = StreamingManager.readShortId(r);
            else
                Dim5 = prev.Dim5;
            // Saved so the next record can fall back on this one's values.
            r.clientParm = this;
        }
    }
}

/*
 * Holds one column of a balance report, streamed as a child of Balance. SetMaster links the column
 * to its parent by copying the company and the Balance's RowId, and Equals and GetHashCode key on
 * that RowId plus _ColumnNo. Option bits share the single byte _Flags. From save version 4 the
 * five single dimension values are replaced by five lists of dimension ids. streamInDimension
 * packs those lists into a nested byte block and unstreamInDimension unpacks them, so saveFields
 * and loadFields must keep the same field order per version.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;


namespace Torlatec.DataModel
{
    public class BalanceColumn : TorlatecChildEntity, TorlatecStreamableEntity
    {
        #region Generated Properties

        /// <summary>
        /// Zero means the column's own company. saveFields writes the id only when it differs from
        /// the writer's company, and loadFields turns a value equal to the reader's company into 0.
        /// </summary>
        public int _ForCompanyId;

        int _CompanyId;
        public int CompanyId
        {
            get { return _CompanyId; }
            // The first nonzero assignment wins; SetMaster and loadFields set _CompanyId directly.
            set { if (_CompanyId == 0) _CompanyId = value; /* it's not allowed yet to set CompanyId, if it is not set*/    }
        }

        int _BalanceRowId;
        public int BalanceRowId { get { return _BalanceRowId; } }

        public byte _ColumnNo;
        /// <summary>
        /// Bits 0-1 hold ColumnFormatEnum, bits 2-4 are single options and bit 5 is the inverted
        /// _InclPrimo flag.
        /// </summary>
        byte _Flags;

        public byte _Method;
        public byte _ColA;
        public byte _ColB;

        public string _Name;
        public string _InclJournal;
        public string _BudgetId;
        public string _Account100;

        public DateTime _FromDate;
        public DateTime _ToDate;

        /// <summary>
        /// Single dimension values, streamed only below save version 4; later versions carry
        /// Dims1-Dims5 instead.
        /// </summary>
        public short _Dim1;
        public short _Dim2;
        public short _Dim3;
        public short _Dim4;
        public short _Dim5;

        /// <summary>
        /// Lists of dimension ids, streamed from version 4. Each entry is cast to short on save, so
        /// a value outside the short range wraps (70000 becomes 4464). An empty list is read back
        /// as null.
        /// </summary>
        public List<int> Dims1;
        public List<int> Dims2;
        public List<int> Dims3;
        public List<int> Dims4;
        public List<int> Dims5;

        #endregion

        #region Value check
        public bool HasValues()
        {
            // Returns true for every column.
            return true;
        }
        #endregion

        #region Custom properties
        public Type GetMaster()
        {
            return typeof(Balance);
        }

        public bool MasterIsSet()
        {
            // The parent link counts as set once SetMaster has copied a nonzero RowId.
            return _BalanceRowId != 0;
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            Balance Master = MasterEntity as Balance;
            if (Master != null)
            {
                // Only a Balance master supplies the row id; any other entity sets the company
                // alone. If the Balance has no RowId yet, _BalanceRowId stays 0 and MasterIsSet
                // reports false.
                _BalanceRowId = Master.RowId;
            }
        }
        public BalanceColumnMethod ColumnMethodEnum
        {
            get { return (BalanceColumnMethod)_Method;}
            set { _Method = (byte)value; }
        }
        public BalanceColumnFormat ColumnFormatEnum
        {
            get { return (BalanceColumnFormat)(_Flags & 0x3); }
            // Keeps only the low two bits of the enum value and preserves the other flag bits.
            set { _Flags = (byte)((_Flags & ~0x3) | ((int)value & 0x3)); }
        }

        public bool _ShowDebitCredit { get { return (_Flags & (1 << 2)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 2)) | (value ? (1 << 2) : 0)); } }
        public bool _InvertSign { get { return (_Flags & (1 << 3)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 3)) | (value ? (1 << 3) : 0)); } }
        public bool _Hide { get { return (_Flags & (1 << 4)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 4)) | (value ? (1 << 4) : 0)); } }
        /// <summary>
        /// Inverted: a clear bit 5 means true, so a zeroed _Flags reads _InclPrimo as true.
        /// </summary>
        public bool _InclPrimo { get { return (_Flags & (1 << 5)) == 0; } set { _Flags = (byte)((_Flags & ~(1 << 5)) | (value ? 0 : (1 << 5))); } }

        #endregion

        #region Custom

        public override bool Equals(object obj)
        {
            Torlatec.DataModel.BalanceColumn obj2 = obj as Torlatec.DataModel.BalanceColumn;
            // Compares by parent and column number only when obj2 has a nonzero parent RowId and
            // this column has a nonzero _ColumnNo. In every other case only the same instance is
            // equal.
            if (obj2 != null && obj2._BalanceRowId != 0 && this._ColumnNo != 0)
                return (this._BalanceRowId == obj2._BalanceRowId && this._ColumnNo == obj2._ColumnNo);
            return (Object)this == (Object)obj2;
        }
        public override int GetHashCode()
        {
            // Column 2 of Balance 10 hashes to (2 + 1) * 10 = 30. Every column whose parent RowId
            // is 0 hashes to 0.
            return ((this._ColumnNo + 1) * _BalanceRowId);
        }

        #endregion

        #region Streaming

        public Type BaseEntityType() { return typeof(BalanceColumn);}
        
        public int Version(int ClientAPIVersion)
        {
            // API 70 and up gives 5, 64-69 gives 4 and anything lower gives 3.
            if (ClientAPIVersion >= 70)
                return 5;
            if (ClientAPIVersion >= 64)
                return 4;
            return 3;
        }

        public int ClassId() { return 86; }

        private static void WriteDim(short dim, CustomWriter w)
        {
            StreamingManager.writeNum(dim, w);
        }

        private static short ReadDim(CustomReader r)
        {
            return (short) r.readNum();
        }

        /// <summary>
        /// A null list becomes a single zero byte. Otherwise the count and then each entry are
        /// written as short ids, so the list [3, 7] writes 2, 3, 7.
        /// </summary>
        private static void streamInDimension(CustomWriter w, List<int> InValues)
        {
            if (InValues == null)
            {
                w.writeByte0();
                return;
            }
            int n = InValues.Count;
            StreamingManager.writeShortId((short)n, w);
            for (int i = 0; i < n; i++)
                StreamingManager.writeShortId((short)InValues[i], w);
        }

        private static List<int> unstreamInDimension(CustomReader r)
        {
            // A count of 0 comes back as null, so an empty list written on save is not told apart
            // from a null one.
            int n = StreamingManager.readShortId(r);
            if (n == 0)
                return null;
            var values = new List<int>(n);
            for (int i = 0; i < n; i++)
                values.Add(StreamingManager.readShortId(r));
            return values;
        }

        /// <summary>
        /// The write order is the stream layout and must match loadFields for the same version. The
        /// parent RowId and column number come first, and the company is left to the reader.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_BalanceRowId);
            w.writeByte(_ColumnNo);
            w.write(_Name);
            Streaming.writeSmallDate(_FromDate, w);
            Streaming.writeSmallDate(_ToDate, w);
            w.writeByte(_Flags);
            Streaming.writeNum(_Method, w);
            Streaming.writeNum(_ColA, w);
            Streaming.writeNum(_ColB, w);
            // Below version 4 the five single dimensions go out here; from version 4 the lists go
            // at the end instead.
            if (SaveVersion < 4)
            {
                WriteDim(_Dim1, w);
                WriteDim(_Dim2, w);
                WriteDim(_Dim3, w);
                WriteDim(_Dim4, w);
                WriteDim(_Dim5, w);
            }
            // From version 5 the column's company is written only when it differs from the
            // writer's company. A zero byte stands for the same company.
            if (SaveVersion >= 5)
            {
                if (w.CompanyId != _ForCompanyId)
                    w.writeNum(_ForCompanyId);
                else
                    w.writeByte0();
            }
            Streaming.writeString(_InclJournal, w);
            Streaming.writeString(_BudgetId, w);
            Streaming.writeString(_Account100, w);
            if (SaveVersion >= 4)
            {
                // If every list is null, only a zero byte is written. Otherwise a byte block is
                // built in a separate stream and embedded as bytes: marker 1 followed by the five
                // lists in order.
                if ((Dims1 != null) || (Dims2 != null) || (Dims3 != null) || (Dims4 != null) || (Dims5 != null))
                {
                    var sm = StreamingManagerReuse.Create();
                    var w1 = sm.WriteStream;
                    w1.writeByte((byte)1);
                    streamInDimension(w1, Dims1);
                    streamInDimension(w1, Dims2);
                    streamInDimension(w1, Dims3);
                    streamInDimension(w1, Dims4);
                    streamInDimension(w1, Dims5);
                    w.writeBytes(sm);
                    // Released only after its contents have been written into w.
                    sm.Release();
                }
                else
                    w.writeByte0();
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Versions outside 3-5 go to VersionException.Exit before any field is read.
            if (SavedWithVersion < 3 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the reader, since saveFields never writes it.
            _CompanyId = r.CompanyId;
            _BalanceRowId = (int)r.readNum();
            _ColumnNo = r.readByte();
            _Name = r.readString(30);
            _FromDate = Streaming.readSmallDate(r);
            _ToDate = Streaming.readSmallDate(r);
            _Flags = r.readByte();
            // Method and the two column numbers are written with writeNum and read back with
            // readByteNull.
            _Method = Streaming.readByteNull(r);
            _ColA = Streaming.readByteNull(r);
            _ColB = Streaming.readByteNull(r);
            if (SavedWithVersion < 4)
            {
                _Dim1 = ReadDim(r);
                _Dim2 = ReadDim(r);
                _Dim3 = ReadDim(r);
                _Dim4 = ReadDim(r);
                _Dim5 = ReadDim(r);
            }
            if (SavedWithVersion >= 5)
            {
                _ForCompanyId = (int)r.readNum();
                if (_ForCompanyId == _CompanyId)
                    _ForCompanyId = 0;
            }
            _InclJournal = r.readString();
            _BudgetId = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLBudget));
            _Account100 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLAccount));
            if (SavedWithVersion >= 4)
            {
                // When readBytes yields null, Dims1-Dims5 keep what they held. A block whose first
                // byte is not 1 also leaves them untouched.
                var bytes = Streaming.readBytes(r);
                if (bytes != null)
                {
                    // The block is parsed through its own stream carrying the reader's company,
                    // and that stream is released once the five lists are read.
                    var sm = StreamingManagerReuse.Create(bytes, r.CompanyId);

                    byte variableSize = sm.readByte();
                    if (variableSize == 1)
                    {
                        Dims1 = unstreamInDimension(sm);
                        Dims2 = unstreamInDimension(sm);
                        Dims3 = unstreamInDimension(sm);
                        Dims4 = unstreamInDimension(sm);
                        Dims5 = unstreamInDimension(sm);
                    }
                    sm.Release();
                }
            }
        }

        #endregion
    }
}

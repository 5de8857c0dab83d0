/*
 * Holds a balance-report definition for a company and reads and writes it in the API's binary
 * stream format. Option bits and layout sizes are packed into _Flags (a short) and _ColumnSize (a
 * long), and the properties here do the shifting and masking. Version maps a client API version to
 * a save version. For that version, saveFields and loadFields must write and read the same fields
 * in the same order. From save version 4 the child BalanceColumn rows are embedded in the same
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class Balance : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Generated Properties

        int _CompanyId;
        public int CompanyId
        {
            get { return _CompanyId; }

            // Only the first assignment takes effect: once _CompanyId is nonzero, later sets are
            // ignored. SetMaster and loadFields write the field directly and so bypass this rule.
            set { if (_CompanyId == 0) _CompanyId = value; /* it's not allowed yet to set CompanyId, if it is not set*/    }
        }

        int _RowId;
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        public string _Name;
        public string Name { get { return _Name; } }

        public byte _Columns;

        /// <summary>
        /// Bits 0-4 are the per-dimension flags of GetDimUsed and SetDimUsed, bits 5-9 are single
        /// options, bits 10-11 hold _ShowType and bit 12 is the inverted _PrintFrontPage flag.
        /// </summary>
        short _Flags;

        public string _FromAccount;
        public string _ToAccount;

        public string _Template;

        public string _FrontPage;
        public string _ReportFrontPage;

        /// <summary>
        /// Packs eight layout values into one long. Bytes 0-4 are the account, name, dimension and
        /// amount widths and the line space, bit 40 is _InclDimName, bits 41-47 are LeftMargin and
        /// byte 6 is FontSize.
        /// </summary>
        long _ColumnSize;
        /// <summary>
        /// Filled by loadFields only for save version 4 and up; an older stream leaves it as it
        /// was.
        /// </summary>
        public List<BalanceColumn> ColumnList;

        #endregion

        #region Custom properties

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
        }

        /// <summary>
        /// Dimension numbers start at 1, so DimX 3 tests bit 2 (mask 4), and zero or negative DimX
        /// reads as false. A DimX above 5 reaches bit 5 and up, which the options below use.
        /// </summary>
        public bool GetDimUsed(int DimX) { return DimX <= 0 ? false : ((_Flags & (1 << (DimX - 1))) != 0); }
        public void SetDimUsed(int DimX, bool value)
        {
            if (DimX > 0)
            {
                int mask = (1 << (DimX - 1));
                // Clears the bit, then sets it again only when value is true, so all other bits
                // keep their state.
                _Flags = (short)((_Flags & ~mask) | (value ? mask : 0));
            }
        }
        public bool _SkipSumAccounts { get { return (_Flags & (1 << 5)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 5)) | (value ? (1 << 5) : 0)); } }
        public bool _Landscape { get { return (_Flags & (1 << 6)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 6)) | (value ? (1 << 6) : 0)); } }
        public bool _Skip0Accounts { get { return (_Flags & (1 << 7)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 7)) | (value ? (1 << 7) : 0)); } }
        public bool _UseExternal { get { return (_Flags & (1 << 8)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 8)) | (value ? (1 << 8) : 0)); } }
        public bool _OnlySumAccounts { get { return (_Flags & (1 << 9)) != 0; } set { _Flags = (short)((_Flags & ~(1 << 9)) | (value ? (1 << 9) : 0)); } }
        /// <summary>
        /// Two-bit field at bits 10-11. The setter keeps only value &amp; 3, so 5 is stored and
        /// read back as 1.
        /// </summary>
        public int _ShowType { get { return (_Flags >> 10) & 3; } set { _Flags = (short)((_Flags & ~(3 << 10)) | (short)((value & 0x3) << 10)); } }
        /// <summary>
        /// Inverted: a clear bit 12 means true, so a zeroed _Flags prints the front page.
        /// </summary>
        public bool _PrintFrontPage { get { return (_Flags & (1 << 12)) == 0; } set { _Flags = (short)((_Flags & ~(1 << 12)) | (value ? 0 : (1 << 12))); } }

        public byte ColumnSizeAccount { get { return (byte)_ColumnSize; } set { _ColumnSize = (_ColumnSize & ~0xFFL) | value; } }
        public byte ColumnSizeName { get { return (byte)(_ColumnSize >> 8); } set { _ColumnSize = (_ColumnSize & ~(0xFFL << 8)) | ((long)value << 8); } }
        public byte ColumnSizeDim { get { return (byte)(_ColumnSize >> 16); } set { _ColumnSize = (_ColumnSize & ~(0xFFL << 16)) | ((long)value << 16); } }
        public byte ColumnSizeAmount { get { return (byte)(_ColumnSize >> 24); } set { _ColumnSize = (_ColumnSize & ~(0xFFL << 24)) | ((long)value << 24); } }
        public byte LineSpace { get { return (byte)(_ColumnSize >> 32); } set { _ColumnSize = (_ColumnSize & ~(0xFFL << 32)) | ((long)value << 32); } }
        /// <summary>
        /// Seven bits at 41-47, just above the _InclDimName bit at 40. A value of 200 is stored as
        /// 200 &amp; 0x7F = 72.
        /// </summary>
        public byte LeftMargin { get { return (byte)((_ColumnSize >> 41) & 0x7F); } set { _ColumnSize = (_ColumnSize & ~(0x7FL << 41)) | ((long)(value & 0x7F) << 41); } }
        public bool _InclDimName { get { return (_ColumnSize & (1L << 40)) != 0; } set { _ColumnSize = (_ColumnSize & ~(1L << 40)) | (value ? (1L << 40) : 0L); } }
        public byte FontSize { get { return (byte)(_ColumnSize >> 48); } set { _ColumnSize = (_ColumnSize & ~(0xFFL << 48)) | ((long)value << 48); } }
        #endregion
        #region Custom

        public override bool Equals(object obj)
        {
            Torlatec.DataModel.Balance obj2 = obj as Torlatec.DataModel.Balance;
            // Saved rows are compared by RowId: if either side has one, equal RowIds mean equal.
            // Two rows that both have RowId 0 are equal only when they are the same instance, and
            // a non-Balance argument gives false.
            if (obj2 != null && (obj2._RowId != 0 || this._RowId != 0))
                return (this._RowId == obj2._RowId);
            return (Object)this == (Object)obj2;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }

        #endregion

        #region Streaming

        public Type BaseEntityType() { return typeof(Balance);}
        
        /// <summary>
        /// Returns the highest save version the client understands. API 73 and up gives 6, 68-72
        /// gives 5, 64-67 gives 4, 54-63 gives 3 and anything lower gives 2, so API 70 gets version
        /// 5.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 73)
                return 6;
            if (ClientAPIVersion >= 68)
                return 5;
            if (ClientAPIVersion >= 64)
                return 4;
            if (ClientAPIVersion >= 54)
                return 3;
                        
            return 2;
        }

        public int ClassId() { return 85; }

        /// <summary>
        /// The write order here is the stream layout and must match loadFields for the same
        /// version. The reader supplies CompanyId on load instead.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // skip CompanyId on serializing
            w.writeNum(_RowId);
            Streaming.writeString(_Name, w);
            w.writeByte(_Columns);
            // Below version 5 only the low byte of _Flags is written. That drops bits 8-12
            // (_UseExternal, _OnlySumAccounts, _ShowType and _PrintFrontPage), and _PrintFrontPage
            // then reads back as true, its clear-bit state.
            if (SaveVersion >= 5)
                StreamingManager.writeNum(_Flags, w);
            else 
                w.writeByte((byte)_Flags);
            Streaming.writeNum(_ColumnSize, w);
            Streaming.writeString(_FromAccount, w);
            Streaming.writeString(_ToAccount, w);
            if (SaveVersion >= 4)
                w.ToStream(ColumnList, false);
            Streaming.writeString(_Template, w);
            if (SaveVersion >= 3)
                Streaming.writeString(_FrontPage, w);
            if (SaveVersion >= 6)
                Streaming.writeString(_ReportFrontPage, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Save versions outside 2-6 are handed to VersionException.Exit before any field is
            // read.
            if (SavedWithVersion < 2 || SavedWithVersion > 6)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the reader, matching saveFields, which leaves it out.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Each readStringClientOrg call also receives the field's current value and a
            // per-field number.
            _Name = Streaming.readStringClientOrg(r, _Name, 50);
            _Columns = r.readByte();
            if (SavedWithVersion >= 5)
                _Flags = (short)r.readNum();
            else
                _Flags = r.readByte();
            _ColumnSize = Streaming.readNum64Null(r);
            // Both account bounds are read as keys of GLAccount.
            _FromAccount = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLAccount));
            _ToAccount = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLAccount));
            if (SavedWithVersion >= 4)
                ColumnList = ((BalanceColumn[])r.ToArray(typeof(BalanceColumn))).ToList();
            // The version checks mirror saveFields. A field missing from an older stream
            // (_FrontPage below 3, _ReportFrontPage below 6) keeps its prior value.
            _Template = Streaming.readStringClientOrg(r, _Template, 40);
            if (SavedWithVersion >= 3)
                _FrontPage = Streaming.readStringClientOrg(r, _FrontPage, 4000);
            if (SavedWithVersion>=6)
                _ReportFrontPage = Streaming.readStringClientOrg(r, _ReportFrontPage, 40);
        }

        #endregion
    }
}

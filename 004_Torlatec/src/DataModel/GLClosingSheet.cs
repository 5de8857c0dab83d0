/*
 * Defines a general-ledger closing-sheet record and the line records that belong to it. Each type
 * is streamed to and from a binary writer and reader. GLClosingSheet holds two date ranges, an
 * account range, default keys and five dimension values, and packs its booleans and per-dimension
 * switches into one 16-bit _Flags. GLClosingSheetLine is tied to a sheet through SetMaster, which
 * copies the sheet's company and row id, and it keeps its amount in whole cents. In both types
 * loadFields must read fields in exactly the order saveFields writes them, and both compare by
 * RowId once either side has one.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class GLClosingSheet : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId, _RowId;
        /// <summary>
        /// The setter stores a company only while none is set; once it is non-zero, later
        /// assignments are ignored. loadFields writes _CompanyId directly and so bypasses this
        /// guard.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public string _Name;
        /// <summary>
        /// Holds the booleans below in bits 0x8 to 0x80 and the five dimension switches in bits
        /// 0x100 to 0x1000. It is streamed as one value, so every setter must keep the other bits
        /// intact.
        /// </summary>
        short _Flags;
        public string _OffsetAccount;
        public string _NumberSerie;
        public string _TransType;
        public DateTime _FromDate;
        public DateTime _ToDate;
        public DateTime _FromDate2;
        public DateTime _ToDate2;
        public string _FromAccount;
        public string _ToAccount;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        /// <summary>
        /// Each setter clears its own bit and then sets it again when value is true, leaving all
        /// other bits of _Flags unchanged.
        /// </summary>
        public bool _BlockedForAllocation { get { return (_Flags & 0x8) != 0; } set { _Flags = (short)((_Flags & ~0x8) | (value ? 0x8 : 0)); } }
        public bool _Blocked { get { return (_Flags & 0x10) != 0; } set { _Flags = (short)((this._Flags & ~0x10) | (value ? 0x10 : 0)); } }
        public bool _ManualAllocation { get { return (_Flags & 0x20) != 0; } set { _Flags = (short)((this._Flags & ~0x20) | (value ? 0x20 : 0)); } }
        public bool _GenerateVoucher { get { return (_Flags & 0x40) != 0; } set { _Flags = (short)((this._Flags & ~0x40) | (value ? 0x40 : 0)); } }
        /// <summary>
        /// The getter needs both 0x40 and 0x80 to be set, but the setter changes only 0x80. After
        /// assigning true, this property still reads false until _GenerateVoucher is also true.
        /// </summary>
        public bool _OneVoucherForAll { get { return ((_Flags & 0xC0) == 0xC0); } set { _Flags = (short)((this._Flags & ~0x80) | (value ? 0x80 : 0)); } }

        /// <summary>
        /// Dimension index 1 to 5 maps to bit 8 to 12 of _Flags, and the sense is inverted: a clear
        /// bit means true. Index 3 gives 1 &lt;&lt; 10 = 0x400, so when _Flags is 0 every dimension
        /// reads true. Indexes out of range return false.
        /// </summary>
        public bool GetDimBit(int index)
        {
            if (index < 1 || index > 5)
                return false;
            return ((_Flags & 1 << (8 + index - 1)) == 0);
        }

        public void SetDimBit(int index, bool value)
        {
            // Indexes outside 1..5 leave _Flags unchanged.
            if (index < 1 || index > 5)
                return;
            // Setting true clears the bit and setting false sets it, which matches GetDimBit's
            // inverted reading. Index 5 gives 0x1000, which still fits in a short.
            var mask = (short)(1 << (8 + index - 1));
            _Flags = (short)((_Flags & ~mask) | (value ? 0 : mask));
        }

        public Type BaseEntityType()
        {
            return typeof(GLClosingSheet);
        }
        /// <summary>
        /// Two records with RowId 0 are equal only when they are the same instance; once either
        /// side has a non-zero RowId, RowId alone decides. A null or non-GLClosingSheet argument
        /// makes r null, so ReferenceEquals returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            GLClosingSheet r = obj as GLClosingSheet;
            if (r != null)
            {
                if (r._RowId != 0 || this._RowId != 0)
                    return this._RowId == r._RowId;
            }
            return object.ReferenceEquals(this, r);
        }
        /// <summary>
        /// Hashing on RowId agrees with Equals: equal records share a RowId, and records whose
        /// RowId is still 0 all hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        /// <summary>
        /// Only stream version 1 exists, whatever the client API version is.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 82;
        }
        /// <summary>
        /// Writes the fields in the exact order loadFields reads them, so adding or moving a field
        /// needs the same change on both sides. SaveVersion is not consulted.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeString(_Name, w);
            StreamingManager.writeShortId(_Flags, w);
            Streaming.writeSmallDate(_FromDate, w);
            Streaming.writeSmallDate(_ToDate, w);
            Streaming.writeSmallDate(_FromDate2, w);
            Streaming.writeSmallDate(_ToDate2, w);
            Streaming.writeString(_FromAccount, w);
            Streaming.writeString(_ToAccount, w);
            Streaming.writeString(_OffsetAccount, w);
            Streaming.writeString(_NumberSerie, w);
            Streaming.writeString(_TransType, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any saved version other than 1 is handed to VersionException.Exit before anything
            // else is read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The company comes from the reader rather than from the stream. It is assigned
            // straight to the field, so the set-once guard in CompanyId does not apply.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Name = Streaming.readString(r, 40);
            _Flags = StreamingManager.readShortId(r);
            _FromDate = Streaming.readSmallDate(r);
            _ToDate = Streaming.readSmallDate(r);
            // The second date range is read with the nullable-date reader, unlike the first range.
            _FromDate2 = Streaming.readSmallDateNull(r);
            _ToDate2 = Streaming.readSmallDateNull(r);
            // Each account, number series, transaction type and dimension key is read together
            // with the entity type it refers to, in the same order saveFields writes them.
            _FromAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _ToAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
        }
    }
    /// <summary>
    /// One line of a closing sheet; it keeps the owning sheet's RowId in _ClosingSheetId.
    /// </summary>
    public class GLClosingSheetLine : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 81;
        /// <summary>
        /// Only SetMaster and loadFields assign _ClosingSheetId, because the public ClosingSheetId
        /// has no setter.
        /// </summary>
        int _CompanyId, _ClosingSheetId, _RowId;
        public string _Account;
        public string _ShowOnAccount;
        public string _OffsetAccount;
        public string _Vat;
        public string _OffsetVat;
        public string _TransType;
        public string _OffsetTransType;
        public int _Voucher;
        /// <summary>
        /// The amount is held as a whole number of cents; _Amount converts it to and from a double.
        /// </summary>
        public long _AmountCent;
        /// <summary>
        /// Bit 0x1 backs _Correction and bit 0x2 backs _NoAccountPosting.
        /// </summary>
        public byte _Flags;
        public byte _Code;
        public string _Text;
        public string _Note;
        public string _OffsetText;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _OffsetDim1;
        public string _OffsetDim2;
        public string _OffsetDim3;
        public string _OffsetDim4;
        public string _OffsetDim5;
        public string _Split;
        public DateTime _SplitFromDate;
        public DateTime _SplitToDate;
        public DateTime _Date;

        /// <summary>
        /// A line counts as filled when it has any text, including an empty string, or a non-zero
        /// amount. No other field is checked.
        /// </summary>
        public bool HasValues()
        {
            return _Text != null || _AmountCent != 0;
        }
        /// <summary>
        /// A zero _ClosingSheetId means no sheet has been assigned through SetMaster or loadFields.
        /// </summary>
        public bool MasterIsSet()
        {
            return (_ClosingSheetId != 0);
        }
        public Type GetMaster()
        {
            return typeof(GLClosingSheet);
        }
        /// <summary>
        /// The company is copied from any master. A GLClosingSheet master supplies the sheet id,
        /// while a GLAccount master fills both _Account and _ShowOnAccount with its account. Both
        /// cases reset RowId to 0; any other master changes only the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            var MasterRecord = MasterEntity as GLClosingSheet;
            if (MasterRecord != null)
            {
                this._ClosingSheetId = MasterRecord.RowId;
                this._RowId = 0;
            }
            else
            {
                var AccountRecord = MasterEntity as GLAccount;
                if (AccountRecord != null)
                {
                    _ShowOnAccount = _Account = AccountRecord._Account;
                    this._RowId = 0;
                }
            }
        }
        public bool _Correction { get { return (_Flags & 0x1) != 0; } set { _Flags = (byte)((this._Flags & ~0x1) | (value ? 1 : 0)); } }
        public bool _NoAccountPosting { get { return (_Flags & 0x2) != 0; } set { _Flags = (byte)((this._Flags & ~0x2) | (value ? 2 : 0)); } }

        public Type BaseEntityType()
        {
            return typeof(GLClosingSheetLine);
        }
        public override bool Equals(object obj)
        {
            GLClosingSheetLine r = obj as GLClosingSheetLine;
            if (r != null)
            {
                if (r._RowId != 0 || this._RowId != 0)
                    return this._RowId == r._RowId;
            }
            return object.ReferenceEquals(this, r);
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        public int Version(int ClientAPIVersion)
        {
            // Picks the newest stream version the client understands: below 50 gives 2, 50 to 53
            // gives 3, 54 to 63 gives 4, and 64 or above gives 5. A client at 60 therefore gets
            // version 4, which carries _Note but not _Date.
            if (ClientAPIVersion < 64)
            {
                if (ClientAPIVersion < 54)
                {
                    if (ClientAPIVersion < 50)
                        return 2;
                    return 3;
                }
                return 4;
            }
            return 5;
        }
        public int ClassId()
        {
            return CLASS_ID;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The order here must match loadFields exactly, including the two fields gated by
            // version.
            w.writeNum(_RowId);
            w.writeNum(_ClosingSheetId);
            w.writeNum(_AmountCent);
            w.write(_Flags);
            w.write(_Code);
            // _Note is written from version 4 and _Date from version 5, so older streams simply
            // leave them out.
            if (SaveVersion >= 4)
                w.write(_Note);
            w.write(_Text);
            w.write(_OffsetText);
            Streaming.writeSmallDate(_SplitFromDate, w);
            Streaming.writeSmallDate(_SplitToDate, w);
            if (SaveVersion >= 5)
                Streaming.writeSmallDate(_Date, w);
            Streaming.writeNum(_Voucher, w);
            Streaming.writeString(_ShowOnAccount, w);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_OffsetAccount, w);
            Streaming.writeString(_Vat, w);
            Streaming.writeString(_OffsetVat, w);
            Streaming.writeString(_TransType, w);
            Streaming.writeString(_OffsetTransType, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            Streaming.writeString(_OffsetDim1, w);
            Streaming.writeString(_OffsetDim2, w);
            Streaming.writeString(_OffsetDim3, w);
            Streaming.writeString(_OffsetDim4, w);
            Streaming.writeString(_OffsetDim5, w);
            Streaming.writeString(_Split, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Versions 2 through 5 are accepted; any other is handed to VersionException.Exit.
            if (SavedWithVersion < 2 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _ClosingSheetId = (int)r.readNum();
            _AmountCent = r.readNum();
            _Flags = r.readByte();
            _Code = r.readByte();
            // These version checks mirror saveFields. With an older stream, the skipped fields
            // keep whatever value they already had.
            if (SavedWithVersion >= 4)
                _Note = Streaming.readStringClientOrg(r, _Note, 300);
            _Text = Streaming.readStringClientOrg(r, _Text, 50);
            _OffsetText = Streaming.readStringClientOrg(r, _OffsetText, 50);
            _SplitFromDate = Streaming.readSmallDateNull(r);
            _SplitToDate = Streaming.readSmallDateNull(r);
            if (SavedWithVersion >= 5)
                _Date = Streaming.readSmallDateNull(r);
            _Voucher = Streaming.readNum32Null(r);
            // Every key is read together with the entity type it refers to, and the offset
            // dimensions use the same five dimension types as the normal ones.
            _ShowOnAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _OffsetVat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            _OffsetTransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            _OffsetDim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _OffsetDim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _OffsetDim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _OffsetDim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _OffsetDim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            _Split = Streaming.ReadKeyStr(r, typeof(GLSplitTemplate));
        }

        /// <summary>
        /// Assigns only while no company is set; SetMaster and loadFields write _CompanyId directly
        /// instead.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int ClosingSheetId { get { return _ClosingSheetId; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        /// <summary>
        /// Converts between cents and a double. _AmountCent 12345 reads as 123.45, and setting
        /// 123.45 multiplies it by 100 and passes the result to NumberConvert.ToLong.
        /// </summary>
        public double _Amount { get { return _AmountCent / 100d; } set { _AmountCent = NumberConvert.ToLong(value * 100d); } }
    }
}

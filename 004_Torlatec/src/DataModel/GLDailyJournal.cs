/*
 * Defines the settings record of a daily journal: its key and name, default accounts and VAT,
 * number series, transaction type, dimensions and six trace accounts. Many on/off and small
 * enumerated settings are packed into the single int _Flags, and each property reads or rewrites
 * only its own bits. Version picks a stream version from the client API version. saveFields and
 * loadFields stream the fields in one fixed order, with _NumberOfLines present only from version
 * 3, and loadFields consults the company cache for the record with the same RowId. Records compare
 * and hash by RowId once one is set.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class GLDailyJournal : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public const int CLASSID = 45;
        /// <summary>
        /// Streamed only from version 3; when an older stream is loaded, this field keeps its
        /// previous value.
        /// </summary>
        public int _NumberOfLines;

        int _CompanyId, _RowId;
        public string _Journal;
        public string _Name;
        public string _Account;
        public string _OffsetAccount;
        public string _Vat;
        public string _OffsetVat;
        /// <summary>
        /// Bits 0-1 and 2-3 hold the two default account types, bits 8-9 hold _DateFunction, and
        /// the other bits from 0x10 upward hold single flags. The whole value is streamed as one
        /// number.
        /// </summary>
        int _Flags;
        public string _NumberSerie;
        public string _TransType;
        public string _NextLineField;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _TraceAccount;
        public string _TraceAccount2;
        public string _TraceAccount3;
        public string _TraceAccount4;
        public string _TraceAccount5;
        public string _TraceAccount6;

        /// <summary>
        /// KeyStr reads and writes _Journal, and KeyName returns _Name.
        /// </summary>
        public string KeyStr { get { return _Journal; } set { _Journal = value; } }

        public string KeyName { get { return _Name; } }

        public string PropertyOfKeyStr { get { return "Journal"; } }

        public System.DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Notes and documents always read false, and any assignment is discarded.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }

        public GLJournalAccountType _DefaultAccountType
        {
            // Stored in the two lowest bits of _Flags.
            get { return (GLJournalAccountType)(byte)(this._Flags & 0x3); }
            set { this._Flags = (int)((this._Flags & ~0x3) | (byte)value); }
        }
        public GLJournalAccountType _DefaultOffsetAccountType
        {
            get { return (GLJournalAccountType)(byte)((this._Flags >> 2) & 0x3); }
            // The value is masked to two bits and shifted into bits 2-3, so a value of 2 becomes
            // 0x8 and every other bit stays unchanged.
            set { this._Flags = (int)((this._Flags & ~0xC) | (((byte)value & 0x3) << 2)); }
        }
        public bool _Blocked { get { return (_Flags & 0x10) != 0; } set { _Flags = (int)((this._Flags & ~0x10) | (value ? 0x10 : 0)); } }
        public bool _DeleteLines { get { return (_Flags & 0x20) != 0; } set { _Flags = (int)((this._Flags & ~0x20) | (value ? 0x20 : 0)); } } // Delete lines
        /// <summary>
        /// The getter also requires bit 0x400 (_ManualAllocation) to be clear. Turning on manual
        /// allocation therefore makes this read false without changing bit 0x40.
        /// </summary>
        public bool _GenerateVoucher { get { return ((_Flags & 0x440) == 0x40); } set { _Flags = (int)((this._Flags & ~0x40) | (value ? 0x40 : 0)); } }
        /// <summary>
        /// Reads true only when 0x40 and 0x80 are both set and 0x400 is clear; the setter changes
        /// 0x80 alone.
        /// </summary>
        public bool _OneVoucherForAll { get { return ((_Flags & 0x4C0) == 0xC0); } set { _Flags = (int)((this._Flags & ~0x80) | (value ? 0x80 : 0)); } }
        /// <summary>
        /// Uses two bits at positions 8-9; an enum value of 2 is stored as 0x200.
        /// </summary>
        public GLJournalDate _DateFunction { get { return (GLJournalDate)((_Flags >> 8) & 0x3); } set { _Flags = (int)((this._Flags & ~0x300) | (((int)value & 0x3) << 8)); } }
        public bool _ManualAllocation { get { return (_Flags & 0x400) != 0; } set { _Flags = (int)((this._Flags & ~0x400) | (value ? 0x400 : 0)); } }
        /// <summary>
        /// This flag is inverted: a clear bit means true, so when _Flags is 0 this setting reads
        /// true. _JumpOnUnbalance, _DateMustBeZero, _CheckForInvoice, _SaveDocumentOnPayment and
        /// _AutoSave work the same way.
        /// </summary>
        public bool _TwoVatCodes { get { return (_Flags & 0x800) == 0; } set { _Flags = (int)((this._Flags & ~0x800) | (value ? 0 : 0x800)); } }
        public bool _EmptyAccountOnHold { get { return (_Flags & 0x1000) != 0; } set { _Flags = (int)((this._Flags & ~0x1000) | (value ? 0x1000 : 0)); } }
        /// <summary>
        /// Uses the single bit at position 13, keeping only the lowest bit of the enum value.
        /// </summary>
        public SettleValueType _SettleValue { get { return (SettleValueType)((_Flags >> 13) & 0x1); } set { _Flags = (int)((this._Flags & ~0x2000) | (((int)value & 0x1) << 13)); } }
        public bool _ShowUnbalance { get { return (_Flags & 0x4000) != 0; } set { _Flags = (int)((this._Flags & ~0x4000) | (value ? 0x4000 : 0)); } }
        public bool _JumpOnUnbalance { get { return (_Flags & 0x8000) == 0; } set { _Flags = (int)((this._Flags & ~0x8000) | (value ? 0 : 0x8000)); } }
        public bool _UseDCVat { get { return (_Flags & 0x10000) != 0; } set { _Flags = (int)((this._Flags & ~0x10000) | (value ? 0x10000 : 0)); } }
        public bool _VoucherMustBeZero { get { return (_Flags & 0x20000) != 0; } set { _Flags = (int)((this._Flags & ~0x20000) | (value ? 0x20000 : 0)); } }
        public bool _DateMustBeZero { get { return (_Flags & 0x40000) == 0; } set { _Flags = (int)((this._Flags & ~0x40000) | (value ? 0 : 0x40000)); } }
        public bool _CheckForInvoice { get { return (_Flags & 0x80000) == 0; } set { _Flags = (int)((this._Flags & ~0x80000) | (value ? 0 : 0x80000)); } }
        public bool _SaveDocumentOnPayment { get { return (_Flags & 0x100000) == 0; } set { _Flags = (int)((this._Flags & ~0x100000) | (value ? 0 : 0x100000)); } }
        public bool _AutoSave { get { return (_Flags & 0x200000) == 0; } set { _Flags = (int)((this._Flags & ~0x200000) | (value ? 0 : 0x200000)); } }
        public bool _GenOffsetAmount { get { return (_Flags & 0x400000) != 0; } set { _Flags = (int)((this._Flags & ~0x400000) | (value ? 0x400000 : 0)); } }
        public bool _UseApproved { get { return (_Flags & 0x800000) != 0; } set { _Flags = (int)((this._Flags & ~0x800000) | (value ? 0x800000 : 0)); } }
        public bool _FixedAccountType { get { return (_Flags & 0x1000000) != 0; } set { _Flags = (int)((this._Flags & ~0x1000000) | (value ? 0x1000000 : 0)); } }
        public bool _FixedOffsetAccountType { get { return (_Flags & 0x2000000) != 0; } set { _Flags = (int)((this._Flags & ~0x2000000) | (value ? 0x2000000 : 0)); } }
        public bool _NoVATCalculation { get { return (_Flags & 0x4000000) != 0; } set { _Flags = (int)((this._Flags & ~0x4000000) | (value ? 0x4000000 : 0)); } }
        public bool _NewVoucherPerLine { get { return (_Flags & 0x8000000) != 0; } set { _Flags = (int)((this._Flags & ~0x8000000) | (value ? 0x8000000 : 0)); } }
        public bool _UseVATEntered { get { return (_Flags & 0x10000000) != 0; } set { _Flags = (int)((this._Flags & ~0x10000000) | (value ? 0x10000000 : 0)); } }
        public bool _AskOverwriteAmount { get { return (_Flags & 0x20000000) != 0; } set { _Flags = (int)((this._Flags & ~0x20000000) | (value ? 0x20000000 : 0)); } }

        public Type BaseEntityType()
        {
            return typeof(GLDailyJournal);
        }
        /// <summary>
        /// RowId decides as soon as either side has a non-zero one; otherwise only the same
        /// instance counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            GLDailyJournal r = obj as GLDailyJournal;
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
            // Latest version in range 2..3:
            if (ClientAPIVersion < 76)
                return 2;
            // A client API version below 76 gets version 2, which has no _NumberOfLines; 76 or
            // above gets version 3.
            return 3;
        }
        public int ClassId()
        {
            return CLASSID;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Strings and _Flags go directly through the writer and the rest through the Streaming
            // helpers, in the exact order loadFields reads them back.
            w.writeNum(_RowId);
            w.write(_Journal);
            w.write(_Name);
            w.write(_NextLineField);
            w.writeNum(_Flags);
            w.write(_Account);
            w.write(_OffsetAccount);
            Streaming.writeString(_NumberSerie, w);
            Streaming.writeString(_TransType, w);
            Streaming.writeString(_Vat, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            Streaming.writeString(_TraceAccount, w);
            Streaming.writeString(_TraceAccount2, w);
            Streaming.writeString(_TraceAccount3, w);
            Streaming.writeString(_TraceAccount4, w);
            Streaming.writeString(_TraceAccount5, w);
            Streaming.writeString(_TraceAccount6, w);
            // _NumberOfLines is written last, so a version 2 stream has the same layout minus this
            // number.
            if (SaveVersion >= 3)
                StreamingManager.writeNum(_NumberOfLines, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Versions outside 2..3 are handed to VersionException.Exit.
            if (SavedWithVersion < 2 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Looks up the record with the same company and RowId in the company cache; when none
            // is found, this instance is used instead.
            var notChangedRecord = (GLDailyJournal)Company.GetRecordFromCache(_CompanyId, typeof(GLDailyJournal), _RowId);
            if (notChangedRecord == null)
                notChangedRecord = this;
            // The looked-up record's current journal, name and next-line-field values are passed
            // to readString with each of these three reads.
            _Journal = Streaming.readString(r, notChangedRecord._Journal, 10);
            _Name = Streaming.readString(r, notChangedRecord._Name, 30);
            _NextLineField = Streaming.readString(r, notChangedRecord._NextLineField, 20);
            // _Flags is read as one number and cast to int, which restores every packed setting at
            // once.
            _Flags = (int)r.readNum();
            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            _TraceAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _TraceAccount2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _TraceAccount3 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _TraceAccount4 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _TraceAccount5 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _TraceAccount6 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            if (SavedWithVersion >= 3)
                _NumberOfLines = (int)r.readNum();
        }

        public GLDailyJournal()
        {
            // A new journal starts with _DeleteLines on. The inverted flags also start true,
            // because _Flags starts at 0.
            this._DeleteLines = true;
        }
        /// <summary>
        /// Assigns only while no company is set; loadFields writes _CompanyId directly instead.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}

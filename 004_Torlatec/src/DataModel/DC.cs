/*
 * Defines streamable data entities for the debtor and creditor side: order cost lines, payment
 * formats, payment references, document send logs, group postings and several order-group
 * subtypes. Each entity writes its fields in saveFields and reads them back in loadFields in the
 * same order. A Version method maps a client API version to a save version, and that save version
 * decides which optional fields appear in the stream. Debtor and creditor variants share a base
 * class and differ only by the byte their __DCType returns, which then picks class ids, master
 * types and key types. Several classes pack booleans and small enums into one flags byte.
 * DCDocSendLog writes each record as the differences from the previous record held in clientParm,
 * so records must be read back in the order they were written.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A cost line hangs under a CreditorOrderCost (through _CostGroup) or under an order row
    /// (through _OrderRowId), and is identified by _RowId within it. Its class id is 197.
    /// </summary>
    public class CreditorOrderCostLine : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        protected internal int _RowId;
        private int _OrderRowId;
        public string _CostGroup;
        public string _Item;
        public double _Amount;
        private byte _Flags;
        public Currencies _Currency;

        /// <summary>
        /// When either side has a nonzero _RowId, two lines are equal only if both _RowId and
        /// _OrderRowId match. Two unsaved lines (both row ids 0) are equal only if they are the
        /// same instance. A null or a non-matching type gives ReferenceEquals(this, null), which is
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var newCost = obj as CreditorOrderCostLine;
            if (newCost != null)
            {
                if (newCost._RowId != 0 || _RowId != 0)
                    return this._RowId == newCost._RowId && this._OrderRowId == newCost._OrderRowId;
            }
            return ReferenceEquals(this, newCost);
        }

        /// <summary>
        /// The hash uses only _RowId, so lines that Equals treats as equal always share a hash. All
        /// unsaved lines hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Uses bit 0 (value 1) of _Flags. The setter clears that one bit and then sets it, leaving
        /// the other packed fields untouched.
        /// </summary>
        public bool _IsPct
        {
            get { return (Util.Value(_Flags) & 1) != 0; }
            set
            {
                _Flags = (byte)((Util.Value(_Flags) & ~1) | (value ? 1 : 0));
            }
        }

        /// <summary>
        /// Uses bits 1–2 (mask 6). Example: setting value 2 stores (2 &amp; 3) &lt;&lt; 1 = 4, and
        /// reading 4 gives (4 &amp; 6) &gt;&gt; 1 = 2. A value above 3 is cut to its low two bits
        /// before it is stored.
        /// </summary>
        public DistributeType _Distribute
        {
            get { return (DistributeType)((Util.Value(_Flags) & 6) >> 1); }
            set
            {
                _Flags = (byte)((Util.Value(_Flags) & ~6) | (((int)value & 3) << 1));
            }
        }

        /// <summary>
        /// Uses bit 4 (value 16). Bit 3 is not touched by any accessor in this class.
        /// </summary>
        public bool _Disable
        {
            get { return (Util.Value(_Flags) & 16) != 0; }
            set
            {
                _Flags = (byte)((Util.Value(_Flags) & ~16) | (value ? 16: 0));
            }
        }

        /// <summary>
        /// True as soon as the line is tied to an order row or to a cost group.
        /// </summary>
        public new bool HasValues()
        {
            return _OrderRowId != 0 || Streaming.HasValue(_CostGroup);
        }

        public new bool MasterIsSet()
        {
            return Streaming.HasValue(_CostGroup);
        }

        public new System.Type GetMaster()
        {
            return typeof(CreditorOrderCost);
        }

        /// <summary>
        /// Copies the company id first. A CreditorOrderCost master supplies _CostGroup from its
        /// _Code. A DCOrder whose __DCType is 2 supplies _OrderRowId. Both branches reset _RowId to
        /// 0, so the line does not keep a row id from an earlier master. Any other master type sets
        /// only the company id.
        /// </summary>
        public new void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var cost = MasterEntity as CreditorOrderCost;
            if (cost != null)
            {
                _CostGroup = cost._Code;
                _RowId = 0;
            }
            else
            {
                var crOrder = MasterEntity as DCOrder;
                if (crOrder != null && crOrder.__DCType() == 2)
                {
                    _OrderRowId = crOrder.RowId;
                    _RowId = 0;
                }
            }
        }

        public new System.Type BaseEntityType() { return typeof(CreditorOrderCostLine); }
        /// <summary>
        /// API below 77 gives version 1, 77 to 84 gives 2, 85 and up gives 3. saveFields writes
        /// the currency from version 2 and the item from version 3.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 85 ?
                (ClientAPIVersion < 77 ? 1 : 2) :
                3;
        }

        public int ClassId() { return 197; }
        /// <summary>
        /// The field order here must match loadFields exactly. The currency byte appears only from
        /// save version 2 and the item only from save version 3, and both come after the cost
        /// group.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeNum(_OrderRowId);
            Streaming.writeMoney(_Amount, w);
            Streaming.writeNum(_Flags, w);
            w.write(_CostGroup);
            if (SaveVersion >= 2)
                w.write((byte)_Currency);
            if (SaveVersion >= 3)
                w.write(_Item);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // A stream saved with a version outside 1..3 is passed to VersionException.Exit before
            // any field is read.
            if (SavedWithVersion < 1 || SavedWithVersion > 3) VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _OrderRowId = (int)r.readNum();
            _Amount = Streaming.readMoney(r);
            _Flags = Streaming.readByteNull(r);
            _CostGroup = Streaming.ReadKeyStr(r, typeof(CreditorOrderCost));
            // Version 1 streams carry no currency byte, so the line falls back to
            // Currencies.TransCurrency. Likewise _Item stays null for streams saved before version
            // 3.
            _Currency = SavedWithVersion < 2 ? Currencies.TransCurrency : (Currencies)r.readByte();
            _Item = SavedWithVersion >= 3 ? Streaming.ReadKeyStr(r, typeof(InvItem)) : null;
        }
        public CreditorOrderCostLine() { }
        /// <summary>
        /// The company id can be written once: the setter only takes effect while it is still 0.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        /// <summary>
        /// There is no setter here; the value comes only from SetMaster or loadFields.
        /// </summary>
        public int OrderRowId { get { return _OrderRowId; } }
    }

    /// <summary>
    /// This is the creditor variant: __DCType is 2, the class id is 159, and the setup byte is read
    /// as an ExportFormatType.
    /// </summary>
    public class CreditorPaymentFormat : DCPaymentFormat, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __DCType() { return 2; }
        public const int CLASSID = 159;
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(CreditorPaymentFormat); }
        public virtual ExportFormatType __CreditorSetupType() { return (ExportFormatType)_SetupType; }
        /// <summary>
        /// Because this override is sealed, __SetupType always routes through __CreditorSetupType.
        /// A subclass that overrides __CreditorSetupType therefore changes the byte that saveFields
        /// writes.
        /// </summary>
        public sealed override byte __SetupType() { return (byte)__CreditorSetupType(); }
    }

    /// <summary>
    /// This is the debtor variant: __DCType is 1, the class id is 158, and the setup byte is read
    /// as a DebtorPaymFormatType.
    /// </summary>
    public class DebtorPaymentFormat : DCPaymentFormat, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __DCType() { return 1; }
        public const int CLASSID = 158;
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(DebtorPaymentFormat); }
        public virtual DebtorPaymFormatType __DebtorSetupType() { return (DebtorPaymFormatType)_SetupType; }
        public sealed override byte __SetupType() { return (byte)__DebtorSetupType(); }
    }

    /// <summary>
    /// A payment format is keyed by the _Format string and numbered by a byte-sized _RowNo. It is
    /// shared by the debtor and creditor subclasses.
    /// </summary>
    [Serializable]
    public abstract class DCPaymentFormat
    {
        private const byte _DCType = 0;
        protected internal byte _SetupType;
        public int _CompanyId;
        private byte _RowNo;
        public String _Format;
        public String _Name;
        public String _Message;
        public string _CredDirectDebitId;
        public String _OurMessage;
        public Byte _ExportFormat;
        public Byte _Flags;
        public String _BankAccount;
        public String _Journal;
        protected internal byte[] _Data;

        /// <summary>
        /// The setter truncates the value to a byte. For example, setting 300 stores 44.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }

        public string KeyStr
        {
            get { return _Format; }
            set { _Format = value; }
        }

        public string KeyName { get { return _Name; } }

        /// <summary>
        /// Names "Format" as the property that backs KeyStr.
        /// </summary>
        public string PropertyOfKeyStr { get { return "Format"; } }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// These accessors always report false, and their setters discard the value.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }

        /// <summary>
        /// _Default uses bit 0 of _Flags and _AutoPosting uses bit 1. Each setter changes only its
        /// own bit.
        /// </summary>
        public bool _Default { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }

        public bool _AutoPosting { get { return (_Flags & 2) != 0; } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }

        /// <summary>
        /// This flag is inverted: it reads true while bit 2 is clear. A format with _Flags equal to
        /// 0 therefore has extended text on.
        /// </summary>
        public bool _ExtendedText { get { return (_Flags & 4) == 0; } set { _Flags = (byte)((_Flags & ~4) | (value ? 0 : 4)); } }

        public bool _UseDebtorAccAsMandate { get { return (_Flags & 8) != 0; } set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); } }

        /// <summary>
        /// Uses bits 4–5 (0x30). Example: setting value 2 stores 0x20, and reading (0x20 &amp;
        /// 0x30) &gt;&gt; 4 gives back 2.
        /// </summary>
        public PaymentGroupingType _PaymentGrouping
        {
            get { return (PaymentGroupingType)((_Flags & 0x30) >> 4); }
            set { _Flags = (byte)((_Flags & ~0x30) | ((int)value << 4)); }
        }

        /// <summary>
        /// Uses bits 6–7 (0xC0). Together with the fields above, this fills the whole flags byte.
        /// </summary>
        public NoneBankDayAction _PaymentAction
        {
            get { return (NoneBankDayAction)((_Flags & 0xC0) >> 6); }
            set { _Flags = (byte)((_Flags & ~0xC0) | ((int)value << 6)); }
        }

        public virtual byte __DCType() { return 0; }
        /// <summary>
        /// Compares only _RowNo when either side has a nonzero one. Neither the debtor/creditor
        /// type nor the format text is compared, so a debtor format and a creditor format with the
        /// same row number are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var recObj = obj as DCPaymentFormat;
            if (recObj != null)
            {
                if (recObj._RowNo != 0 || _RowNo != 0)
                    return this._RowNo == recObj._RowNo;
            }
            return ReferenceEquals(this, recObj);
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }
        /// <summary>
        /// The mapping is: API below 53 gives version 1, 53–67 gives 2, 68–72 gives 3, exactly 73
        /// gives 4, and 74 and up gives 5.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 74 ?
                (ClientAPIVersion < 73 ?
                    (ClientAPIVersion < 68 ? (ClientAPIVersion < 53 ? 1 : 2) : 3) :
                    4) :
                5;
        }

        /// <summary>
        /// Type 1 maps to 158. Every other type, including the base value 0, maps to 159.
        /// </summary>
        public int ClassId() { return (__DCType() == 1 ? DebtorPaymentFormat.CLASSID : CreditorPaymentFormat.CLASSID); }

        /// <summary>
        /// Writes the fields in a fixed order that loadFields mirrors. _Message appears from
        /// version 3 and _OurMessage from version 5, both before the flags byte. _Journal appears
        /// from version 2 and _CredDirectDebitId from version 4, both after the bank account. _Data
        /// is always written last.
        /// </summary>
        public virtual void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_RowNo);
            Streaming.writeString(_Format, w);
            Streaming.writeString(_Name, w);
            if (SaveVersion >= 3)
                Streaming.writeString(_Message, w);
            if (SaveVersion >= 5)
                Streaming.writeString(_OurMessage, w);
            w.write(_Flags);
            w.write(_ExportFormat);
            // Writes the result of __SetupType() rather than the raw _SetupType field, so a
            // subclass mapping applies.
            w.write(__SetupType());
            Streaming.writeString(_BankAccount, w);
            if (SaveVersion >= 2)
                Streaming.writeString(_Journal, w);
            if (SaveVersion >= 4)
                Streaming.writeString(_CredDirectDebitId, w);
            var d = _Data;
            Streaming.writeBytes(d, w);
        }

        public virtual void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 5) VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = r.readByte();
    
            // Looks up the cached record of the same debtor or creditor type and row number, and
            // falls back to this instance. The string and byte readers below receive that record's
            // current values as extra arguments.
            var p = (DCPaymentFormat)Company.GetRecordFromCache(_CompanyId, __DCType() == 1 ? typeof(DebtorPaymentFormat) : typeof(CreditorPaymentFormat), _RowNo) ?? this;

            _Format = Streaming.readString(r, p._Format, 10);
            _Name = Streaming.readString(r, p._Name, 30);
            if (SavedWithVersion >= 3)
                _Message = Streaming.readString(r, p._Message, 40);
            if (SavedWithVersion >= 5)
                _OurMessage = Streaming.readString(r, p._OurMessage, 40);
            _Flags = r.readByte();
            _ExportFormat = r.readByte();
            _SetupType = r.readByte();
            _BankAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            if (SavedWithVersion >= 2)
                _Journal = Streaming.ReadKeyStr(r, typeof(GLDailyJournal));
            // Version 4 and later streams carry the direct debit id right after the journal.
            if (SavedWithVersion >= 4)
            {
                _CredDirectDebitId = Streaming.readString(r, p._CredDirectDebitId, 25);
            }

            // An internal-use reader reads _Data directly from the stream. Otherwise the cached
            // record's _Data is passed to the reader.
            if (r.InternalUse)
                _Data = Streaming.readBytes(r);
            else
                _Data = Streaming.readBytes(p._Data, r);
        }
        public DCPaymentFormat() { }
        /// <summary>
        /// The base version returns the raw stored byte. The debtor and creditor classes seal their
        /// own override on top of this.
        /// </summary>
        public virtual byte __SetupType() { return _SetupType; }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }

    /// <summary>
    /// This is the creditor variant: __DCType is 2 and the class id is 167.
    /// </summary>
    public class CreditorPaymentReference : DCPaymentReference, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 2; }
        public const int CLASSID = 167;
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(CreditorPaymentReference); }
    }

    /// <summary>
    /// This is the debtor variant: __DCType is 1 and the class id is 207.
    /// </summary>
    public class DebtorPaymentReference : DCPaymentReference, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 1; }
        public const int CLASSID = 207;
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(DebtorPaymentReference); }
    }

    /// <summary>
    /// Links a payment reference and a payment file to one transaction, identified by _TransRowId.
    /// It also keeps a copy of that transaction's date and account.
    /// </summary>
    [Serializable]
    public abstract class DCPaymentReference
    {
        private const byte _DCType = 0;
        private int _CompanyId;
        public int _TransRowId;
        public int _PaymentFileId;
        public int _PaymentRefId;

        public string _Account;
        public System.DateTime _TransDate;
        public System.DateTime _Created;

        public new bool MasterIsSet()
        {
            return Streaming.HasValue(_TransRowId);
        }

        /// <summary>
        /// Type 2 gives CreditorTrans as the master type. Any other type gives DebtorTrans.
        /// </summary>
        public new System.Type GetMaster()
        {
            return (__DCType() == 2  ? typeof(CreditorTrans) : typeof(DebtorTrans));
        }

        /// <summary>
        /// A null master is ignored entirely. The transaction is taken from a DCTrans directly, or
        /// from the Trans property of a DCTransOpen. Its row id, date and account are then copied
        /// in, while any other master type sets only the company id.
        /// </summary>
        public new void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;

            DCTrans session = MasterEntity as DCTrans;
            if (session == null)
                session = (MasterEntity as DCTransOpen)?.Trans;

            if (session != null)
            {
                _TransRowId = session.RowId;
                _TransDate = session._Date;
                _Account = session._Account;
            }
        }
        /// <summary>
        /// Only _TransRowId is compared. Two references on the same transaction are therefore equal
        /// even if their payment file or reference ids differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var recObj = obj as DCPaymentReference;
            if (recObj != null)
            {
                if (recObj._TransRowId != 0 || _TransRowId != 0)
                    return _TransRowId == recObj._TransRowId;
            }
            return ReferenceEquals(this, recObj);
        }

        public override int GetHashCode()
        {
            return _TransRowId;
        }

        public virtual byte __DCType() { return 0; }
        /// <summary>
        /// The save version is always 1, and loadFields rejects any other version.
        /// </summary>
        public int Version(int ClientAPIVersion) { return 1; }

        public int ClassId() { return (__DCType() == 2 ? CreditorPaymentReference.CLASSID : DebtorPaymentReference.CLASSID); }

        /// <summary>
        /// The order here is transaction row id, reference id, file id, transaction date, creation
        /// time, then account. loadFields reads the fields in exactly this order.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_TransRowId, w);
            StreamingManager.writeNum(_PaymentRefId, w);
            StreamingManager.writeNum(_PaymentFileId, w);
            Streaming.writeSmallDate(_TransDate, w);
            StreamingManager.writeSmallDateTime(_Created, w);
            Streaming.writeString(_Account, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _TransRowId = (int)r.readNum();
            _PaymentRefId = (int)r.readNum();
            _PaymentFileId = (int)r.readNum();
            _TransDate = Streaming.readSmallDate(r);
            _Created = Streaming.readSmallDateTime(r);
            _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
        }
        public DCPaymentReference() { }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }

    /// <summary>
    /// This is the creditor variant of the send log; its __DCType is 2.
    /// </summary>
    public class CreditorSendLog : DCDocSendLog, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 2; }
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(CreditorSendLog); }
    }

    /// <summary>
    /// This is the debtor variant of the send log; its __DCType is 1.
    /// </summary>
    public class DebtorSendLog : DCDocSendLog, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 1; }
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(DebtorSendLog); }
    }

    /// <summary>
    /// Logs the sends of a document, keyed by _DocRowId together with _RowNo. ClassId is not
    /// virtual, so every variant streams with class id 402.
    /// </summary>
    public class DCDocSendLog : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 402;

        protected int _CompanyId;
        public string _DCAccount;
        public byte _DCType;
        public int _DocRowId;
        public byte _RowNo;
        public DateTime _Date;
        public DateTime _DocDate;
        public int _Uid;
        public long _DocNumber;
        public CompanyLayoutType _DocType;
        public byte _Status;
        public byte _Flags;
        public string _Server;
        public string _To;
        public string _CC;
        public string _BCC;
        public byte _Fails;
        public string _Message;

        public virtual Type BaseEntityType() { return typeof(DCDocSendLog); }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        public override bool Equals(object obj)
        {
            var recObj = obj as DCDocSendLog;
            if (recObj != null)
            {
                if (recObj._DocRowId != 0 || _DocRowId != 0)
                    return _DocRowId == recObj._DocRowId && _RowNo == recObj._RowNo;
            }
            return ReferenceEquals(this, recObj);
        }

        /// <summary>
        /// The hash is the product of the two key parts. For example, document 10 with row 3 gives
        /// 30, and any log with _RowNo 0 hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _DocRowId * _RowNo;
        }

        /// <summary>
        /// Reads bit 0 of _Flags as a DCDocType. The setter sets the bit only for oioubl, and
        /// _IsOIOUBL reads and writes that same bit.
        /// </summary>
        public DCDocType _LogType
        {
            get { return (DCDocType)(_Flags & 1); }
            set { _Flags = (byte)((_Flags & ~1) | (value == DCDocType.oioubl ? 1 : 0)); }
        }

        public bool _IsOIOUBL { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }

        /// <summary>
        /// Each record is written as a set of differences from the previous record, which is held
        /// in w.clientParm. Bits 0–10 mark the fields that differ; with no previous record, all of
        /// them are set (2047). For example, if only _To and _Status differ, WriteFlags is 4 | 128
        /// = 132.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int WriteFlags;
            var CompareTo = w.clientParm as DCDocSendLog;
            if (CompareTo != null)
            {
                WriteFlags = 0;
                if (_DCAccount != CompareTo._DCAccount)
                    WriteFlags |= 1;
                if (_DocDate != CompareTo._DocDate)
                    WriteFlags |= 2;
                if (_To != CompareTo._To)
                    WriteFlags |= 4;
                if (_CC != CompareTo._CC)
                    WriteFlags |= 8;
                if (_Flags != CompareTo._Flags)
                    WriteFlags |= 16;
                if (_DocType != CompareTo._DocType)
                    WriteFlags |= 32;
                if (_BCC != CompareTo._BCC)
                    WriteFlags |= 64;
                if (_Status != CompareTo._Status)
                    WriteFlags |= 128;
                if (_Uid != CompareTo._Uid)
                    WriteFlags |= 256;
                if (_Server != CompareTo._Server)
                    WriteFlags |= 512;
                if (_Fails != CompareTo._Fails)
                    WriteFlags |= 1024;
            }
            else
                WriteFlags = 2047;
            // The message bit is set independently of the previous record. A message is never
            // inherited from an earlier record.
            if (_Message != null)
                WriteFlags |= 2048;

            // Five values are always written, whatever the flags say: the flags word, doc row id,
            // row number, date and doc number.
            w.writeNum(WriteFlags);

            w.writeNum(_DocRowId);
            w.write(_RowNo);
            Streaming.writeSmallDateTime(_Date, w);
            w.writeNum(_DocNumber);

            if ((WriteFlags & 2) != 0) Streaming.writeSmallDate(_DocDate, w);
            if ((WriteFlags & 4) != 0) w.write(_To);
            if ((WriteFlags & 8) != 0) w.write(_CC);
            if ((WriteFlags & 16) != 0) w.write(_Flags);
            if ((WriteFlags & 64) != 0) w.write(_BCC);
            if ((WriteFlags & 128) != 0) w.write(_Status);
            if ((WriteFlags & 256) != 0) w.writeNum(_Uid);
            if ((WriteFlags & 512) != 0) w.write(_Server);
            if ((WriteFlags & 1024) != 0) Streaming.writeNum(_Fails, w);
            if ((WriteFlags & 2048) != 0) w.writeNotNullStr(_Message);
            // The account and doc type come after the message in the stream. loadFields reads them
            // back at the same position.
            if ((WriteFlags & 1) != 0) Streaming.writeString(_DCAccount, w);
            if ((WriteFlags & 32) != 0) w.write((byte)_DocType);
            // Stores this record as the base for the next record written through the same writer.
            w.clientParm = this;
        }

        /// <summary>
        /// Mirrors saveFields. Each field whose bit is clear is copied from the previous record in
        /// r.clientParm. That previous record is dereferenced only for clear bits, so a first
        /// record written with flags 2047 needs none.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;

            var ClientParmObj = r.clientParm as DCDocSendLog;
            var ReadFlags = (int)r.readNum();

            _DocRowId = (int)r.readNum();
            _RowNo = r.readByte();
            _Date = Streaming.readSmallDateTime(r);
            _DocNumber = r.readNum();

            if ((ReadFlags & 2) != 0)
                _DocDate = Streaming.readSmallDate(r);
            else
                _DocDate = ClientParmObj._DocDate;

            if ((ReadFlags & 4) != 0)
                _To = r.readString();
            else
                _To = ClientParmObj._To;

            if ((ReadFlags & 8) != 0)
                _CC = r.readString();
            else
                _CC = ClientParmObj._CC;

            if ((ReadFlags & 16) != 0)
                _Flags = r.readByte();
            else
                _Flags = ClientParmObj._Flags;

            if ((ReadFlags & 64) != 0)
                _BCC = r.readString();
            else
                _BCC = ClientParmObj._BCC;

            if ((ReadFlags & 128) != 0)
                _Status = r.readByte();
            else
                _Status = ClientParmObj._Status;

            if ((ReadFlags & 256) != 0)
                _Uid = (int)r.readNum();
            else
                _Uid = ClientParmObj._Uid;

            if ((ReadFlags & 512) != 0)
                _Server = r.readString();
            else
                _Server = ClientParmObj._Server;

            if ((ReadFlags & 1024) != 0)
                _Fails = Streaming.readByteNull(r);
            else
                _Fails = ClientParmObj._Fails;

            // Unlike the other fields, an absent message becomes null instead of being copied from
            // the previous record.
            if ((ReadFlags & 2048) != 0)
                _Message = r.readString();
            else
                _Message = null;

            if ((ReadFlags & 1) != 0)
                _DCAccount = r.readString();
            else
                _DCAccount = ClientParmObj._DCAccount;

            if ((ReadFlags & 32) != 0)
                _DocType = (CompanyLayoutType)r.readByte();
            else
                _DocType = ClientParmObj._DocType;


            // Makes this record the base for the next record read, matching the writer's order.
            r.clientParm = this;
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public virtual byte __DCType() { return 0; }

        public DCDocSendLog() { }
    }

    /// <summary>
    /// Holds posting accounts for one pairing of a debtor or creditor group with an inventory
    /// group. There are five slots each for revenue accounts, cost accounts and VAT codes.
    /// </summary>
    [Serializable]
    public class DCGroupPosting : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        public string _Group;
        public string _InvGroup;
        public byte _DCType;
        public string _RevenueAccount;
        public string _RevenueAccount1;
        public string _RevenueAccount2;
        public string _RevenueAccount3;
        public string _RevenueAccount4;
        public string _CostAccount;
        public string _CostAccount1;
        public string _CostAccount2;
        public string _CostAccount3;
        public string _CostAccount4;
        public string _Vat;
        public string _Vat1;
        public string _Vat2;
        public string _Vat3;
        public string _Vat4;

        /// <summary>
        /// HasValues needs either key to be set, while MasterIsSet below needs both.
        /// </summary>
        public new bool HasValues()
        {
            return Streaming.HasValue(_Group) || Streaming.HasValue(_InvGroup);
        }

        public new bool MasterIsSet()
        {
            return Streaming.HasValue(_Group) && Streaming.HasValue(_InvGroup);
        }

        public new System.Type GetMaster()
        {
            return typeof(InvGroup);
        }

        /// <summary>
        /// A DCGroup master supplies _Group and the debtor/creditor type. An InvGroup master
        /// supplies _InvGroup. Filling both keys therefore takes one call with each kind of master.
        /// </summary>
        public new void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var dcGroup = MasterEntity as DCGroup;
            if (dcGroup != null)
            {
                _Group = dcGroup._Group;
                _DCType = dcGroup.__DCType();
            }
            else
            {
                var invGroup = MasterEntity as InvGroup;
                if (invGroup != null)
                    _InvGroup = invGroup._Group;
            }
        }
        public new System.Type BaseEntityType() { return typeof(DCGroupPosting); }
        /// <summary>
        /// Compares all three key parts: group, inventory group and type. Unlike the other entities
        /// here, there is no fallback to row ids.
        /// </summary>
        public override bool Equals(object obj)
        {
            var recObj = obj as DCGroupPosting;
            if (recObj != null)
                return _Group == recObj._Group && _InvGroup == recObj._InvGroup && this._DCType == recObj._DCType;
            return ReferenceEquals(this, recObj);
        }

        /// <summary>
        /// Combines only the two group hashes. Leaving out _DCType still keeps equal objects on the
        /// same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Torlatec.Common.Utility.Util.GetHashCode(_Group) * Torlatec.Common.Utility.Util.GetHashCode(_InvGroup);
        }
        /// <summary>
        /// API below 68 gives version 1, and 68 and up gives 2. saveFields and loadFields have no
        /// fields that depend on the version.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 68 ? 1 : 2;
        }

        public int ClassId() { return 187; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // _DCType is written first because loadFields needs it to choose the key type for
            // _Group.
            w.write(_DCType);
            Streaming.writeString(_Group, w);
            Streaming.writeString(_InvGroup, w);
            Streaming.writeString(_RevenueAccount, w);
            Streaming.writeString(_RevenueAccount1, w);
            Streaming.writeString(_RevenueAccount2, w);
            Streaming.writeString(_RevenueAccount3, w);
            Streaming.writeString(_RevenueAccount4, w);
            Streaming.writeString(_CostAccount, w);
            Streaming.writeString(_CostAccount1, w);
            Streaming.writeString(_CostAccount2, w);
            Streaming.writeString(_CostAccount3, w);
            Streaming.writeString(_CostAccount4, w);
            Streaming.writeString(_Vat, w);
            Streaming.writeString(_Vat1, w);
            Streaming.writeString(_Vat2, w);
            Streaming.writeString(_Vat3, w);
            Streaming.writeString(_Vat4, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2) VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _DCType = r.readByte();
            // Type 1 reads the group key as a DebtorGroup. Any other type reads it as a
            // CreditorGroup.
            _Group = Streaming.ReadKeyStr(r, _DCType == 1 ? typeof(DebtorGroup) : typeof(CreditorGroup));
            _InvGroup = Streaming.ReadKeyStr(r, typeof(InvGroup));
            _RevenueAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount1 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount3 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount4 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _CostAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _CostAccount1 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _CostAccount2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _CostAccount3 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _CostAccount4 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat1 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat2 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat3 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat4 = Streaming.ReadKeyStr(r, typeof(GLVat));
        }
        /// <summary>
        /// The constructor is protected, so instances are created only through this class or its
        /// derived types.
        /// </summary>
        protected DCGroupPosting() { }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }

    /// <summary>
    /// This order-group subtype has __DCType 20.
    /// </summary>
    public class PrTaskGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 20; }
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(PrTaskGroup); }
    }

    /// <summary>
    /// This order-group subtype has __DCType 19. It adds _Default on bit 1 of the base _Flags.
    /// </summary>
    public class PrWorkSpace : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 19; }
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(PrWorkSpace); }
        public bool _Default { get { return (_Flags & 2) != 0; } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }
    }

    /// <summary>
    /// This order-group subtype has __DCType 18. It adds _Blocked on bit 0 of the base _Flags.
    /// </summary>
    public class ProjectBudgetGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 18; }
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(ProjectBudgetGroup); }
        public bool _Blocked { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
    }

    /// <summary>
    /// This order-group subtype has __DCType 17 and adds no fields of its own.
    /// </summary>
    public class InvCategoryGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 17; }
        /// <summary>Returns type</summary>
        /// <returns>a System.Type</returns>
        public new System.Type BaseEntityType() { return typeof(InvCategoryGroup); }
    }
}

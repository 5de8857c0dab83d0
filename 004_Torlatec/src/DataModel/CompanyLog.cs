/*
 * Company-scoped records that stream themselves through CustomWriter and CustomReader: a log
 * entry, main menu rows, abstract parameter and setup bases, company-share links, SMTP profiles,
 * document approval and folder records, company exchange rates and two partner subtypes. Each
 * streamable type shown reports a class id and picks a stream version from the client API version.
 * Its saveFields writes fields in a fixed order, and loadFields must read them back in that same
 * order, sending unknown versions to VersionException. On load, CompanyId comes from the reader;
 * otherwise it can be set only while still zero. Several loaders pass strings from the cached
 * record with the same row number into the reader, and CompanyLog encodes each record as a delta
 * against the previous one held in clientParm.
 */
using System;
using Torlatec.ClientTools;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A log entry identified by log type and time, streamed as a bit-masked delta against the
    /// CompanyLog streamed just before it on the same writer or reader.
    /// </summary>
    public class CompanyLog : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Filled from the reader in loadFields, or once through the CompanyId setter while it is
        /// still zero.
        /// </summary>
        int _CompanyId;
        public int _Uid;
        public byte _LogType;
        public DateTime _Time;
        public string _UserName;
        public string _MailServer, _SendTo;
        public string _Account;
        public string _Message;
        public long _Invoice;

        /// <summary>
        /// When obj is a CompanyLog whose time is set, equality uses only log type and time, so
        /// entries that differ in user, message or invoice still compare equal. Only the other
        /// object's time is tested against DateTime.MinValue. In every other case the result comes
        /// from this == a.
        /// </summary>
        public override bool Equals(object obj)
        {
            var a = obj as CompanyLog;
            if (a != null && a._Time != DateTime.MinValue)
                return _LogType == a._LogType && _Time == a._Time;
            return this == a;
        }

        public override int GetHashCode()
        {
            // Adding 1 keeps log type 0 from zeroing the product: type 0 gives 1 * hash(time),
            // type 2 gives 3 * hash(time). The hash uses the same two fields as Equals, so equal
            // entries hash alike.
            return (_LogType + 1) * Util.GetHashCode(_Time);
        }

        /// <summary>
        /// Assignments after the first nonzero value are ignored, so an entity cannot be moved to
        /// another company once its company is set.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(CompanyLog); }

        #endregion

        #region Implementation IStreaming
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return (int)CacheObjType.CompanyLog;
        }

        /// <summary>
        /// Mask bits: 0x1 account, 0x2 uid with user name, 0x4 mail server, 0x8 send-to, 0x10
        /// invoice. With a previous record, each of the first four bits is set only when that field
        /// differs from it; without one, all four are set. Example: only the mail server differs
        /// and there is no invoice, so the mask is 0x04, and the stream holds byte 4, log type,
        /// time, message and the mail server.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int columnMask;
            // The previous CompanyLog written to this writer, stored at the end of this method;
            // null for the first log on a writer.
            var clientParm = w.clientParm as CompanyLog;
            if (clientParm != null)
            {
                columnMask = 0;
                if (_Account != clientParm._Account)
                    columnMask |= 1;
                if (_Uid != clientParm._Uid)
                    columnMask |= 0x2;
                if (_MailServer != clientParm._MailServer)
                    columnMask |= 0x4;
                if (_SendTo != clientParm._SendTo)
                    columnMask |= 0x8;
            }
            else
                columnMask = 1 | 0x2 | 0x4 | 0x8;
            // The invoice bit depends only on whether the invoice has a value, not on a change
            // from the previous record.
            if (Streaming.HasValue(_Invoice))
                columnMask |= 0x10;
            // One byte carries the mask, and loadFields reads it first to learn which optional
            // fields follow.
            w.write((byte)columnMask);

            // Log type, time and message are written for every record, whatever the mask.
            w.write(_LogType);
            StreamingManager.writeSmallDateTime(_Time, w);
            Streaming.writeString(_Message, w);
            // Optional fields follow in the order invoice, account, mail server, send-to, uid
            // block, which differs from the bit order; loadFields reads them in exactly this
            // order.
            if ((columnMask & 0x10) != 0)
                Streaming.writeNum(_Invoice, w);
            if ((columnMask & 0x1) != 0)
                Streaming.writeString(_Account, w);
            if ((columnMask & 0x4) != 0)
                Streaming.writeString(_MailServer, w);
            if ((columnMask & 0x8) != 0)
                Streaming.writeString(_SendTo, w);
            // Bit 0x2 is set only from a change in _Uid, yet _UserName is written with it inside
            // the same block.
            if ((columnMask & 0x2) != 0)
            {
                StreamingManager.writeNum((long)_Uid, w);
                Streaming.writeString(_UserName, w);
            }
            // Makes this record the reference that the next CompanyLog on this writer is compared
            // against.
            w.clientParm = this;
        }

        /// <summary>
        /// Mirrors saveFields: every field whose mask bit is clear is copied from r.clientParm, the
        /// record read just before. The delta decodes correctly only when the reader holds the same
        /// previous record the writer compared against.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            var clientParm = r.clientParm as CompanyLog;
            var readMask = r.readByte();
            _LogType = r.readByte();
            _Time = r.readSmallDateTime();
            _Message = r.readString();
            // When the bit is clear the invoice is reset to 0 rather than inherited, matching
            // saveFields, which sets the bit from HasValue and not from a change.
            if ((readMask & 0x10) != 0)
                _Invoice = r.readNum64Null();
            else _Invoice = 0;

            if ((readMask & 0x1) != 0)
                _Account = r.readString();
            else _Account = clientParm._Account;
            if ((readMask & 0x4) != 0)
                _MailServer = r.readString();
            else _MailServer = clientParm._MailServer;
            if ((readMask & 0x8) != 0)
                _SendTo = r.readString();
            else _SendTo = clientParm._SendTo;
            // A non-null name replaces _UserName. A null name clears it only when the uid is 0;
            // with a nonzero uid, the name this instance already held is kept.
            if ((readMask & 0x2) != 0)
            {
                _Uid = (int)r.readNum();
                var u = r.readString();
                if (u != null)
                    _UserName = u;
                else if (_Uid == 0)
                    _UserName = null;
            }
            else
            {
                // Uid and user name are inherited together, as they were written together.
                _Uid = clientParm._Uid;
                _UserName = clientParm._UserName;
            }
            // Makes this record the reference for the next CompanyLog read from the same reader.
            r.clientParm = this;
        }
        #endregion

        #region Keys
        /// <summary>
        /// Read-only accessors for the fields Equals and GetHashCode are built on.
        /// </summary>
        public int Uid { get { return _Uid; } }
        public byte LogType { get { return _LogType; } }
        public DateTime Time { get { return _Time; } }
        #endregion
    }

    #region CompanyMainMenu
    /// <summary>
    /// A main menu row keyed by a byte row number, with the name serving as both key string and key
    /// name.
    /// </summary>
    public class CompanyMainMenu : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        int _CompanyId;
        byte _RowNo;
        public string _Menu, _Name;

        #region Keys
        /// <summary>
        /// The setter keeps only the low byte, so 300 is stored as 44.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return _Name; } }
        /// <summary>
        /// Names the property behind KeyStr, which reads and writes _Name.
        /// </summary>
        public string PropertyOfKeyStr { get { return "Name"; } }
        #endregion
        #region Attachments
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public DateTime UpdatedAt { get; set; }
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public bool HasNotes { get { return false; } set { } }
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(CompanyMainMenu); }

        /// <summary>
        /// Equality is by row number alone, including row 0, so two unsaved rows with row 0 compare
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var a = obj as CompanyMainMenu;
            if (a != null)
                return _RowNo == a._RowNo;
            return this == a;
        }

        public override int GetHashCode()
        {
            // Row number as hash, consistent with Equals.
            return _RowNo;
        }
        #endregion

        #region Implementation IStreaming
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return (int)CacheObjType.CompanyMainMenu;
        }

        /// <summary>
        /// Row, name and menu are written in this order, the order loadFields reads them.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_RowNo);
            w.write(_Name);
            w.write(_Menu);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = r.readByte();
            // The cached record for this company and row, or this instance when none is cached,
            // supplies the existing _Name and _Menu passed to readString. The row number must be
            // read first, because it is the key for the lookup.
            CompanyMainMenu _this = (CompanyMainMenu)Company.GetRecordFromCache(_CompanyId, typeof(CompanyMainMenu), _RowNo) ?? this;
            _Name = r.readString(_this._Name, 30);
            _Menu = r.readString(_this._Menu);
        }
        #endregion

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
    #endregion

    #region CompanySetup
    /// <summary>
    /// Abstract base for parameter rows. Subclasses supply TableId, DataVersion, SaveData and
    /// LoadData, and the base wraps their payload in a nested buffer with its own version, apart
    /// from the outer stream version 1.
    /// </summary>
    public abstract class CompanyParameter : TorlatecBaseEntity, TorlatecStreamableEntity, IRowId
    {
        public const int CLASS_ID = (int)CacheObjType.CompanyParameter;
        int _CompanyId;
        int _RowId;

        // must be overridden
        public abstract int TableId { get; }

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(CompanyParameter); }

        /// <summary>
        /// When either row id is nonzero the row ids decide, regardless of TableId. Two rows with
        /// row id 0 fall back to this == n.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as CompanyParameter;
            if (n != null)
            {
                if (n._RowId != 0 || _RowId != 0)
                    return _RowId == n._RowId;
            }
            return this == n;
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        #endregion

        #region Implementation IStreaming
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        public abstract int DataVersion { get; }
        public abstract void SaveData(CustomWriter w);

        /// <summary>
        /// Writes table id and row id, then the subclass payload as one byte block whose first
        /// number is DataVersion. The subclass data version can therefore change without changing
        /// the outer version returned by Version.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(TableId);
            w.writeNum(_RowId);
            // The helper writer is created for the writer's company, and Release is called only
            // after writeBytes has consumed its contents.
            StreamingManagerReuse classWriter = StreamingManagerReuse.Create(w.CompanyId);
            classWriter.writeNum(DataVersion);
            SaveData(classWriter);
            w.writeBytes(classWriter);
            classWriter.Release();
        }
        public abstract void LoadData(CustomReader r, int SavedWithVersion);
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            // Consumes the table id written by saveFields, so the next read lands on the row id.
            // The instance's TableId comes from the subclass, not from the stream.
            int tableId = (int)r.readNum();
            _RowId = (int)r.readNum();

            // Opens a reader over the byte block from saveFields. Its first number is the
            // DataVersion, which is handed to LoadData so the subclass can choose its layout.
            CustomReader classReader = StreamingManager.readCustomReader(r);
            int dataVersion = (int)classReader.readNum();
            LoadData(classReader, dataVersion);
        }
        #endregion

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                _RowId = value;
            }
        }
    }
    /// <summary>
    /// Abstract base for setup records of one setup type, fixed by the subclass through
    /// __SetupType. The settings travel as the raw bytes in _Data, and bit 0x01 of _Flags marks the
    /// default record.
    /// </summary>
    public abstract class CompanySetup : TorlatecBaseEntity, TorlatecStreamableEntity, IRowId
    {
        public const int CLASS_ID = (int)CacheObjType.CompanySetup;

        int _CompanyId;
        int _RowId;
        public Language _Language;
        public string _Name;
        protected internal byte[] _Data;
        protected internal byte _SubType;
        protected internal short _Flags;

        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _Default { get { return (_Flags & 0x01) != 0; } set { _Flags = (short)((_Flags & ~0x01) | (value ? 0x01 : 0)); } }

        /// <summary>
        /// Each subclass returns its own type code; loadFields rejects a stream whose stored code
        /// differs from it.
        /// </summary>
        public abstract byte __SetupType();

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(CompanySetup); }

        public override bool Equals(object obj)
        {
            var n = obj as CompanySetup;
            if (n != null)
            {
                if (n._RowId != 0 || _RowId != 0)
                    return _RowId == n._RowId;
            }
            return this == n;
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        #endregion

        #region Implementation IStreaming
        /// <summary>
        /// Clients at API version 78 or above get 3, those at 45 or above get 2, and older ones get
        /// 1, so client 60 gets 2. In this base class, versions 1 and 2 stream alike; only version
        /// 3 widens the flags.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 78)
                return 3;
            else if (ClientAPIVersion >= 45)
                return 2;
            return 1;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        public virtual void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(__SetupType());
            w.write(_SubType);
            // Before version 3 the flags are cut to one byte, so 0x0101 is sent as 0x01 and bits
            // above 0xFF are lost.
            if (SaveVersion >= 3)
                w.writeShortId(_Flags);
            else
                w.write((byte)_Flags);
            w.write(_Name);
            w.write((byte)_Language);
            byte[] bytes = _Data;
            w.write(bytes);
        }

        /// <summary>
        /// Accepts versions 1 to 3. Both methods are virtual; an override that extends them has to
        /// keep this base order of reads.
        /// </summary>
        public virtual void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            byte SetupType = r.readByte();
            // A record written for another setup type is sent to VersionException.Exit, because
            // the subclass could not interpret its _Data.
            if (SetupType != __SetupType())
                VersionException.Exit(this, SavedWithVersion);
            _SubType = r.readByte();
            if (SavedWithVersion >= 3)
                _Flags = r.readShortId();
            else
                _Flags = r.readByte();
            // The name is read with the number 30 and the language as one byte, matching the
            // single byte written by saveFields.
            _Name = r.readString(30);
            _Language = (Language)r.readByte();
            _Data = r.readBytes();
        }
        #endregion

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                _RowId = value;
            }
        }
    }
    #endregion

    #region Share
    /// <summary>
    /// Share link whose master is a TableHeader; its table type selects the class id used when
    /// streaming.
    /// </summary>
    public class TableHeaderShare : CompanyShare, TorlatecChildEntity
    {
        internal override byte __TableType() { return (byte)CompanyShareTypes.TableHeader; }

        #region Implementation TorlatecBaseEntity, IBlobUpdate

        public Type BaseEntityType()
        {
            return typeof(TableHeaderShare);
        }

        public System.Type GetMaster()
        {
            return typeof(TableHeader);
        }

        /// <summary>
        /// The master's company becomes the owning company. The row id is taken only when the
        /// master is a TableHeader; otherwise _RowId keeps its value, and MasterIsSet reflects
        /// that.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _SharedFromCompanyId = MasterEntity.CompanyId;
            TableHeader t = MasterEntity as TableHeader;
            if (t != null)
                _RowId = t.RowId;
        }
        #endregion
    }
    /// <summary>
    /// Share link whose master is a PartnerDLL, set up the same way as TableHeaderShare with its
    /// own table type.
    /// </summary>
    public class PartnerDLLShare : CompanyShare, TorlatecChildEntity
    {
        internal override byte __TableType() { return (byte)CompanyShareTypes.PartnerDLL; }

        #region Implementation TorlatecBaseEntity, IBlobUpdate

        public Type BaseEntityType()
        {
            return typeof(PartnerDLLShare);
        }

        public System.Type GetMaster()
        {
            return typeof(PartnerDLL);
        }

        /// <summary>
        /// Takes the master's company id always, and its row id only when the master is a
        /// PartnerDLL.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _SharedFromCompanyId = MasterEntity.CompanyId;
            PartnerDLL t = MasterEntity as PartnerDLL;
            if (t != null)
                _RowId = t.RowId;
        }
        #endregion
    }

    /// <summary>
    /// Base for share links. The CompanyId property maps to _SharedFromCompanyId, the company the
    /// record is loaded under, while the public _CompanyId field holds a second company id streamed
    /// with the record.
    /// </summary>
    public class CompanyShare
    {
        /// <summary>
        /// Table type 0 for the base class; subclasses override __TableType to give each share kind
        /// its own class id and equality.
        /// </summary>
        const byte _TableType = 0;

        protected internal int _SharedFromCompanyId;
        public int _CompanyId;
        public int _RowId;
        public string _CompanyName;

        internal virtual byte __TableType() { return _TableType; }

        /// <summary>
        /// True once a nonzero row id has been set, for example by SetMaster.
        /// </summary>
        public bool MasterIsSet() { return this._RowId != 0; }

        /// <summary>
        /// When the other row id is nonzero, row id and table type must both match, so a
        /// TableHeaderShare and a PartnerDLLShare with the same row id are not equal. Only n's row
        /// id is tested for zero.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as CompanyShare;
            if (n != null)
            {
                if (n._RowId != 0)
                    return _RowId == n._RowId && __TableType() == n.__TableType();
            }
            return this == n;
        }

        /// <summary>
        /// Hashes by row id only, so shares of different types with the same row id collide but
        /// stay unequal.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        #region Implementation IStreaming
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        /// <summary>
        /// Adds the table type to the CompanyShareMemo value, so each share kind streams under its
        /// own class id; the base class with type 0 uses CompanyShareMemo itself.
        /// </summary>
        public int ClassId()
        {
            return (int)(CacheObjType.CompanyShareMemo) + __TableType();
        }

        /// <summary>
        /// Company id, row id and company name, in the order loadFields reads them.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum((long)_CompanyId, w);
            StreamingManager.writeNum((long)_RowId, w);
            Streaming.writeString(_CompanyName, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The owning company comes from the reader, not the stream; the streamed company id
            // lands in _CompanyId.
            _SharedFromCompanyId = r.CompanyId;
            _CompanyId = (int)r.readNum();
            _RowId = (int)r.readNum();
            _CompanyName = r.readString();
        }
        #endregion

        public int CompanyId { get { return _SharedFromCompanyId; } set { if (_SharedFromCompanyId == 0) _SharedFromCompanyId = value; } }
    }
    #endregion

    #region CompanySMTP
    /// <summary>
    /// An SMTP send profile keyed by a short row number, with _Number as key string and _Name as
    /// key name. Its options are packed into _Flags, and attachment markers into AttachmentFlags.
    /// </summary>
    public class CompanySMTP : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        /// <summary>
        /// Fixed class id returned by ClassId, where the other types here take theirs from
        /// CacheObjType.
        /// </summary>
        const int CLASSID = 0xED;

        int _CompanyId;
        short _RowNo;
        public string _Name, _Number;
        public Language _Language;
        /// <summary>
        /// Bits 0x01 to 0x80 each back one of the bool properties below.
        /// </summary>
        short _Flags;

        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _Default { get { return (_Flags & 0x01) != 0; } set { _Flags = (short)((_Flags & ~0x01) | (value ? 0x01 : 0)); } }
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _Html { get { return (_Flags & 0x02) != 0; } set { _Flags = (short)((_Flags & ~0x02) | (value ? 0x02 : 0)); } }
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _Ssl { get { return (_Flags & 0x04) != 0; } set { _Flags = (short)((_Flags & ~0x04) | (value ? 0x04 : 0)); } }
        /// <summary>
        /// This bit is inverted: a clear 0x08 means true, so a profile with flags 0 adds the sender
        /// to CC, and setting false sets 0x08.
        /// </summary>
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _AddSenderToCC { get { return (_Flags & 0x08) == 0; } set { _Flags = (short)((_Flags & ~0x08) | (value ? 0 : 0x08)); } }
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _AllowDifferentSender { get { return (_Flags & 0x10) != 0; } set { _Flags = (short)((_Flags & ~0x10) | (value ? 0x10 : 0)); } }
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _Unicode { get { return (_Flags & 0x20) != 0; } set { _Flags = (short)((_Flags & ~0x20) | (value ? 0x20 : 0)); } }
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _EmployeeAsSender { get { return (_Flags & 0x40) != 0; } set { _Flags = (short)((_Flags & ~0x40) | (value ? 0x40 : 0)); } }
        [DataModel.CrudAPIField(SkipCol = true)]
        public bool _RemoveSpecialSign { get { return (_Flags & 0x80) != 0; } set { _Flags = (short)((_Flags & ~0x80) | (value ? 0x80 : 0)); } }

        public byte _UserFor;
        public string _Bcc, _CC, _SendTo, _ReplyTo, _Subject, _Body, _Comment, _NameInEmail, _SendFrom;
        public int _Port;
        public string _Host, _SmtpUser, _SmtpPsw;

        #region Keys
        /// <summary>
        /// The setter keeps only the low 16 bits of the value.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        public string KeyStr { get { return _Number; } set { _Number = value; } }
        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Number"; } }
        #endregion

        #region Attachments
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Bit 1 marks notes and bit 2 marks documents; streamed only from version 2.
        /// </summary>
        byte AttachmentFlags;

        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~1 | (value ? 1 : 0)); } }
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~2 | (value ? 2 : 0)); } }
        public object Attachment { get; set; }
        #endregion

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(CompanySMTP); }

        /// <summary>
        /// When either row number is nonzero the row numbers decide; two rows with 0 fall back to
        /// this == n.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as CompanySMTP;
            if (n != null)
            {
                if (n._RowNo != 0 || _RowNo != 0)
                    return _RowNo == n._RowNo;
            }
            return this == n;
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }
        #endregion

        #region Implementation IStreaming
        /// <summary>
        /// Clients at API version 87 or above get 2, which adds AttachmentFlags to the stream.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 87)
                return 2;
            return 1;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// The order must match loadFields exactly. The flags go through writeNum, so all 16 bits
        /// reach every version, and only AttachmentFlags depends on the version.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeShortId(_RowNo);
            w.write(_Number);
            w.write(_Name);
            w.writeNum(_Port);
            w.writeNum(_Flags);
            w.write(_UserFor);
            w.write(_Host);
            w.write(_SmtpUser);
            w.write(_ReplyTo);
            w.write(_SendFrom);
            w.write(_SendTo);
            w.write(_CC);
            w.write(_Bcc);
            w.write(_Subject);
            w.write(_Comment);
            w.write(_NameInEmail);
            w.write((byte)_Language);
            w.write(_Body);
            w.write(_SmtpPsw);
            if (SaveVersion >= 2)
                w.write(AttachmentFlags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = r.readShortId();
            // The cached record for this row, or this instance, supplies the existing strings
            // passed to each readString. The as cast yields null for a record of another type,
            // which also falls back to this.
            CompanySMTP _this = Company.GetRecordFromCache(_CompanyId, typeof(CompanySMTP), _RowNo) as CompanySMTP ?? this;
            // Each string read passes the cached value and, for most fields, a per-field number;
            // _Body and _SmtpPsw pass none.
            _Number = r.readString(_this._Number, 10);
            _Name = r.readString(_this._Name, 40);
            _Port = (int)r.readNum();
            // The cast to short matches the 16-bit flags written through writeNum.
            _Flags = (short)r.readNum();
            _UserFor = r.readByte();
            _Host = r.readString(_this._Host, 100);
            _SmtpUser = r.readString(_this._SmtpUser, 100);
            _ReplyTo = r.readString(_this._ReplyTo, 100);
            _SendFrom = r.readString(_this._SendFrom, 60);
            _SendTo = r.readString(_this._SendTo, 1000);
            _CC = r.readString(_this._CC, 1000);
            _Bcc = r.readString(_this._Bcc, 1000);
            _Subject = r.readString(_this._Subject, 120);
            _Comment = r.readString(_this._Comment, 300);
            _NameInEmail = r.readString(_this._NameInEmail, 60);
            _Language = (Language)r.readByte();
            _Body = r.readString(_this._Body);
            _SmtpPsw = r.readString(_this._SmtpPsw);
            // The attachment flags are read only from version 2, as saveFields writes them only
            // from version 2.
            if (SavedWithVersion >= 2)
                AttachmentFlags = r.readByte();
        }
        #endregion

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
    #endregion

    #region DocumentHandling
    /// <summary>
    /// A pending approval entry for a document row, naming the approver and when the entry was
    /// created.
    /// </summary>
    public class DocumentApproveAwait : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        protected internal int _RowId;

        public DateTime _Created;

        public string _Approver;

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(DocumentApproveAwait); }

        /// <summary>
        /// All three fields must match, with no special case for row 0, so two fresh instances
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as DocumentApproveAwait;
            if (n != null)
                return (_RowId == n._RowId && _Approver == n._Approver && _Created == n._Created);
            return this == n;
        }

        public override int GetHashCode()
        {
            // The hash uses a subset of the fields Equals compares, so equal entries hash alike;
            // every entry with row id 0 hashes to 0.
            return _RowId * Util.GetHashCode(_Approver);
        }
        #endregion

        #region Implementation IStreaming
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return (int)CacheObjType.DocumentApproveAwait;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            StreamingManager.writeSmallDateTime(_Created, w);
            w.write(_Approver);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Created = r.readSmallDateTime();
            // The approver is read through ReadKeyStr with the Employee type, though saveFields
            // writes it with plain w.write.
            _Approver = r.ReadKeyStr(typeof(Torlatec.DataModel.Employee));
        }
        #endregion

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
    /// <summary>
    /// A document folder keyed by a short row number, with the name as both key string and key
    /// name.
    /// </summary>
    public class DocumentFolder : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        int _CompanyId;
        short _RowNo;
        public string _Name;

        #region Keys
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Name"; } }
        #endregion
        #region Attachments
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public DateTime UpdatedAt { get; set; }
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public bool HasNotes { get { return false; } set { } }
        [Torlatec.Common.DataModelAttribute.CrudAPI(ReadOnly = true)]
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(DocumentFolder); }

        /// <summary>
        /// When either row number is nonzero the row numbers decide; two rows with 0 fall back to
        /// this == n.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as DocumentFolder;
            if (n != null)
            {
                if (n._RowNo != 0 || _RowNo != 0)
                    return _RowNo == n._RowNo;
            }
            return this == n;
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }
        #endregion

        #region Implementation IStreaming
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return (int)CacheObjType.DocumentFolder;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Written through StreamingManager.writeShortId and read back with readShortId in
            // loadFields.
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Name);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = r.readShortId();
            // The cached folder for this row, or this instance, supplies the existing name passed
            // to readString with the number 40.
            DocumentFolder _this = (DocumentFolder)Company.GetRecordFromCache(_CompanyId, typeof(DocumentFolder), _RowNo) ?? this;
            _Name = r.readString(_this._Name, 40);
        }
        #endregion

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
    #endregion
    /// <summary>
    /// An exchange rate between two currency codes on one date; the codes are stored as bytes and
    /// exposed as Currencies through Ccy1 and Ccy2.
    /// </summary>
    public class ExchangeRateCompany : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        public DateTime _Date;
        public byte _CCY1;
        public byte _CCY2;
        public double _Rate;

        public Currencies Ccy1 { get { return (Currencies)_CCY1; } }
        public Currencies Ccy2 { get { return (Currencies)_CCY2; } }

        #region Implementations
        public Type BaseEntityType()
        {
            return typeof(ExchangeRateCompany);
        }

        /// <summary>
        /// A null obj or one whose first currency is 0 gets reference equality. Otherwise date and
        /// both currencies decide, and the rate itself is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var key = obj as ExchangeRateCompany;
            if (key == null || key._CCY1 == 0)
                return ReferenceEquals(this, key);
            return this._Date == key._Date && this._CCY1 == key._CCY1 && this._CCY2 == key._CCY2;
        }

        public override int GetHashCode()
        {
            // The product is 0 when either currency is 0. It also ignores order: currencies 3 and
            // 5 give 15 * hash(date) either way, though such pairs compare unequal.
            return _CCY1 * _CCY2 * Util.GetHashCode(_Date);
        }
        #endregion

        #region Implementation IStreaming
        /// <summary>
        /// Clients at API version 84 or above get 2, which carries the rate as a double.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 84)
                return 2;
            return 1;
        }

        public int ClassId()
        {
            return (int)CacheObjType.ExchangeRateCompany;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeSmallDate(_Date, w);
            w.write(_CCY1);
            w.write(_CCY2);
            // Version 1 sends the rate as a float, so an older client receives it at single
            // precision.
            if (SaveVersion >= 2)
                StreamingManager.writeDouble(_Rate, w);
            else
                w.write((float)_Rate);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Unlike the other loaders here, this one throws VersionException directly instead of
            // calling VersionException.Exit.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Date = r.readSmallDate();
            _CCY1 = r.readByte();
            _CCY2 = r.readByte();
            if (SavedWithVersion >= 2)
                _Rate = r.readDouble();
            else
                _Rate = NumberConvert.ToDouble(r.readSingle());
        }
        #endregion
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }

    /// <summary>
    /// Partner subtype for distributors. Its CLASSID is declared with new, so it hides an inherited
    /// member of that name, and __PType reports the Distributor partner type.
    /// </summary>
    public class Distributor : Partner, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public new const int CLASSID = 306;
        public override byte __PType() { return (byte)Torlatec.Common.PartnerTypes.Distributor; }

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(Distributor); }
        #endregion
    }
    /// <summary>
    /// Partner subtype for resellers, with its own hiding CLASSID and __PType reporting the
    /// Reseller partner type.
    /// </summary>
    public class Reseller : Partner, TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        public new const int CLASSID = 305;
        public override byte __PType() { return (byte)Torlatec.Common.PartnerTypes.Reseller; }

        #region Implementation TorlatecBaseEntity, IBlobUpdate
        public Type BaseEntityType() { return typeof(Reseller); }
        #endregion
    }
}

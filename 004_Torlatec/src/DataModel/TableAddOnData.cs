/*
 * Holds an add-on record attached to another entity, which is identified by a table id and a row
 * id, and streams it in a compact versioned binary form. SetMaster derives those ids from the
 * master entity's class id. saveFields and loadFields keep the previously streamed record in the
 * writer's or reader's clientParm and send a bit mask saying which fields differ from it, so
 * consecutive records for the same master skip repeated ids. Document booleans share one flags
 * byte. User-defined fields live either as raw bytes or as a parsed TableFieldDataRow. The
 * UserField property builds the row from the bytes on first use and then drops the bytes, and the
 * typed getters and setters go through it.
 */
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using static Torlatec.Script.parser;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable enable

namespace Torlatec.DataModel
{
    /// <summary>
    /// Uses its own class id both as its stream class id and as its user-field table id, so its
    /// custom fields are defined per company under that id.
    /// </summary>
    public class TableAddOnData : TorlatecChildEntity, ITableFieldData
    {
        public const int MaxDocSize = 20480000; // 20 mb
        private const int CLASSID = 65;
        /// <summary>
        /// Parsed form of the user fields; stays null until the UserField getter, SetUserFields or
        /// the UserField setter assigns it, and loadFields may reset it.
        /// </summary>
        TableFieldDataRow? userFields;
        /// <summary>
        /// Raw document bytes, written as a byte block on every save regardless of the flag mask.
        /// </summary>
        public byte[]? _Data;
        /// <summary>
        /// Not written by saveFields; loadFields takes it from the reader's CompanyId, and
        /// saveFields copies the writer's CompanyId into it before packing user fields.
        /// </summary>
        [DataMember(Order = 1)]
        protected internal int _CompanyId;
        [DataMember(Order = 2)]
        public int _TableId;
        [DataMember(Order = 3)]
        public int _TableRowId;
        [DataMember(Order = 4)]
        public int _RowId;
        [DataMember(Order = 5)]
        public int _Uid;
        [NoSqlManagement]
        [NotMapped(false)]
        public string? _UserName;

        [DataMember]
        public string? _Group;
        [DataMember]
        public string _Text;

        [DataMember]
        public string _Url;

        [DataMember]
        public DateTime _Created;

        [DataMember]
        public DateTime _UpdatedAt;

        [DataMember]
        public FileextensionsTypes _DocumentType;
        /// <summary>
        /// Backing byte for the document boolean properties below, one bit each from 0x1 to 0x40.
        /// </summary>
        byte _Flags;
        /// <summary>
        /// Packed user-field bytes as read from the stream; cleared once UserField parses them into
        /// userFields.
        /// </summary>
        byte[]? _CustomFields;
        public Guid _DocumentGuid;
        /// <summary>
        /// Streamed only from version 7 on; older streams leave it unchanged on load.
        /// </summary>
        public short _SizeKB;
        /// <summary>
        /// not streamed.
        /// </summary>
        internal bool IsEmpty;

        /// <summary>
        /// Needs both ids; a company master (class id 1) fills both, but for class id 64 only the
        /// table id is changed here.
        /// </summary>
        public bool MasterIsSet()
        {
            return _TableId != 0 && _TableRowId != 0;
        }
        
        public Type GetMaster()
        {
            return typeof(Company);
        }

        /// <summary>
        /// Always copies the master's company id, then maps the master's class id to _TableId and,
        /// in most branches, its row to _TableRowId. If a special-cased class id comes with a
        /// master of an unexpected type, _TableId stays as the raw class id and _TableRowId is not
        /// touched.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;

            int tableId = MasterEntity.ClassId();
            
            // A company master only fills in ids when none are set yet, so an existing table/row
            // link is kept and the company id is used as the row id.
            if (tableId == 1)
            {
                if (_TableId == 0)
                {
                    _TableId = 1;
                    _TableRowId = _CompanyId;
                }
                return;
            }

            _TableId = tableId;

            // For class ids 61 and 400 the stored table id is the master's own UserFieldTableId,
            // not the class id.
            if (_TableId == 61)
            {
                if (MasterEntity is TableData m)
                {
                    _TableId = m.UserFieldTableId();
                    _TableRowId = m.RowId;
                    return;
                }
            }
            else if (_TableId == 400)
            {
                if (MasterEntity is TableTrans m2)
                {
                    _TableId = m2.UserFieldTableId();
                    _TableRowId = m2.RowId;
                    return;
                }
            }
            else if (_TableId == 64)
            {
                // Only the table id is replaced here; _TableRowId keeps whatever it held before.
                if (MasterEntity is TableHeader master)
                {
                    _TableId = master.ClassIdForTableData();
                    return;
                }
            }
            else if (_TableId == 187)
            {
                if (MasterEntity is CrmCampaignMember m3)
                {
                    // The row comes from the member's _DCRowId, and the table depends on its
                    // _DCType.
                    _TableRowId = m3._DCRowId;
                    var dcType = (byte)m3._DCType;
                    switch (dcType)
                    {
                        case 1:
                        // Trace: dcType 1 gives 1-1+50 = 50, and dcType 2 gives 51. For any dcType
                        // outside 1 to 4, _TableId stays 187.
                        case 2: _TableId = dcType - 1 + 50; break;
                        case 3: _TableId = 184; break;
                        case 4: _TableId = 60; break;
                    }
                    return;
                }
            }
            else if (_TableId == 23)
            {
                if (MasterEntity is InvItem m4)
                {
                    _TableRowId = m4.RowId;
                    // Item masters also store the item's photo value in _RowId, which is streamed
                    // from version 4 on.
                    _RowId = (int)m4._Photo;
                    return;
                }
            }
            else if (_TableId == 156)
            {
                if (MasterEntity is InvVariantDetail m5)
                {
                    _TableRowId = m5.RowId;
                    _RowId = (int)m5._Photo;
                    return;
                }
            }
            else
            {
                // Masters with class ids 71, 72 or 73 also mark the record with _SaveOnInvoice
                // before the row id is taken.
                if (_TableId == 71 || _TableId == 73 || _TableId == 72)
                    _SaveOnInvoice = true;

                // IdKey is tested before IRowId; when the master is neither, _TableRowId keeps its
                // old value.
                if (MasterEntity is IdKey id)
                    _TableRowId = id.RowId;
                else if (MasterEntity is IRowId m2)
                    _TableRowId = m2.RowId;
            }
        }

        /// <summary>
        /// Each flag property owns one bit of _Flags; the setter clears that bit and then ORs it
        /// back only when the value is true, leaving the other bits unchanged.
        /// </summary>
        public bool _Invoice
        {
            get { return (_Flags & 0x1) != 0; }
            set { _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0)); }
        }
        public bool _Offer
        {
            get { return (_Flags & 0x2) != 0; }
            set { _Flags = (byte)((_Flags & ~0x2) | (value ? 0x2 : 0)); }
        }
        public bool _Confirmation
        {
            get { return (_Flags & 0x4) != 0; }
            set { _Flags = (byte)((_Flags & ~0x4) | (value ? 0x4 : 0)); }
        }
        public bool _PackNote
        {
            get { return (_Flags & 0x8) != 0; }
            set { _Flags = (byte)((_Flags & ~0x8) | (value ? 0x8 : 0)); }
        }
        public bool _Requisition
        {
            get { return (_Flags & 0x10) != 0; }
            set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0x10 : 0)); }
        }
        public bool _NoCompression
        {
            get { return (_Flags & 0x20) != 0; }
            set { _Flags = (byte)((_Flags & ~0x20) | (value ? 0x20 : 0)); }
        }
        public bool _SaveOnInvoice
        {
            get { return (_Flags & 0x40) != 0; }
            set { _Flags = (byte)((_Flags & ~0x40) | (value ? 0x40 : 0)); }
        }
        /// <summary>
        /// When only _SaveOnInvoice is set among the document flags, then it is Internal doc that the user don't know about. Hence they should not see it.
        /// </summary>
        public bool _InternalDoc
        {
            // The mask leaves out 0x20 (_NoCompression), so that bit never matters here. Example:
            // _Flags 0x60 is internal, while 0x41 is not, because _Invoice is also set.
            get { return (_Flags & (0x1 | 0x2 | 0x4 | 0x8 | 0x10 | 0x40)) == 0x40; }
        }

        public override bool Equals(object? obj)
        {
            // Only the argument's _TableId is tested for zero. Records are then equal when table,
            // row, uid and creation time all match; otherwise only the same instance is equal.
            if (obj is TableAddOnData tableAddOn && tableAddOn._TableId != 0)
                return (_TableId == tableAddOn._TableId && _TableRowId == tableAddOn._TableRowId && _Uid == tableAddOn._Uid && _Created == tableAddOn._Created);
            return ReferenceEquals(this, obj);
        }
        public override int GetHashCode()
        {
            // Uses the same four values that Equals compares, so records that are equal get the
            // same hash.
            return _TableId * _TableRowId * _Uid * _Created.GetHashCode();
        }

        public Type BaseEntityType()
        {
            return typeof(TableAddOnData);
        }

        /// <summary>
        /// Maps the client API version to the stream version that saveFields and loadFields use.
        /// Example: 85 gives 6, which writes the mask as a number and can carry _UpdatedAt;
        /// anything below 74 gives 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 86)
                return 7;
            if (ClientAPIVersion >= 85)
                return 6;
            if (ClientAPIVersion >= 84)
                return 5;
            if (ClientAPIVersion >= 83)
                return 4;
            if (ClientAPIVersion >= 74)
                return 3;
            return 2;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Mask bits are 1 table id, 2 table row id, 4 uid and user name, 8 document type, 16
        /// group, 32 flags byte, 64 url, 128 user fields, 256 update time. The write order below
        /// must match loadFields exactly.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int flags;
            // The record previously written on this writer; change bits are computed against it
            // and then this record takes its place at the end.
            var prev = w.clientParm as TableAddOnData;
            if (SaveVersion >= 5)
            {
                if (prev != null)
                {
                    flags = 0;
                    if (_TableId != prev._TableId)
                        flags |= 1;
                    if (_TableRowId != prev._TableRowId)
                        flags |= 2;
                    if (_Uid != prev._Uid)
                        flags |= 4;
                    if (_DocumentType != prev._DocumentType)
                        flags |= 8;
                    // String equality on _Group compares by value, so an equal group name is not
                    // written again.
                    if (_Group != prev._Group)
                        flags |= 16;
                }
                else
                    flags = 31;

                if (_Flags != 0)
                    flags |= 32;
                if (_Url != null)
                    flags |= 64;
                if (_CustomFields != null || userFields != null)
                    flags |= 128;

                // From version 6 the mask is a variable-length number. Version 5 writes a single
                // byte, so bit 256 cannot be sent and the update time is not written.
                if (SaveVersion >= 6)
                {
                    if (Streaming.HasValue(_UpdatedAt))
                        flags |= 256;
                    w.writeNum(flags);
                }
                else
                    w.write((byte)flags);
            }
            else
            {
                // Before version 5 no mask is written and both sides assume 127 (bits 1 to 64).
                // Versions below 3 use 63, which drops the url bit.
                flags = 127;
                if (SaveVersion < 3)
                    flags -= 64;
            }

            if ((flags & 1) != 0)
                w.writeNum(_TableId);
            if ((flags & 2) != 0)
                w.writeNum(_TableRowId);
            // _RowId has no mask bit; from version 4 on it is written for every record.
            if (SaveVersion >= 4)
                w.writeNum(_RowId);
            if ((flags & 4) != 0)
                w.writeNum(_Uid);
            // The creation time, text and data fields have no mask bit and are written for every
            // record.
            StreamingManager.writeSmallDateTime(_Created, w);
            if ((flags & 256) != 0)
                Streaming.writeSmallDateTime(_UpdatedAt, w);
            if ((flags & 32) != 0)
                w.write(_Flags);
            if ((flags & 8) != 0)
                w.write((byte)_DocumentType);
            w.write(_Text);
            if ((flags & 64) != 0)
                w.write(_Url);
            if (SaveVersion >= 7)
                w.writeNum(_SizeKB);
            if ((flags & 4) != 0)
                Streaming.writeString(_UserName, w);
            if ((flags & 16) != 0)
                Streaming.writeString(_Group, w);
            StreamingManager.writeBytes(_Data, w);
            // Registers this record as the previous one for the next saveFields call on the same
            // writer.
            w.clientParm = this;

            if ((flags & 128) != 0)
            {
                // UserFieldDef looks up definitions by company, so the writer's company must be in
                // place before packing.
                _CompanyId = w.CompanyId;
                // Prefers the parsed row packed against the current field definitions; the packed
                // buffer is released once written. Without a row, the raw bytes are written as
                // they are.
                var packed = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                if (packed != null)
                {
                    w.writeBytes(packed);
                    packed.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Accepts only stream versions 2 to 7, the range Version can produce.
            if (SavedWithVersion < 2 || SavedWithVersion > 7)
                VersionException.Exit(this, SavedWithVersion);

            // Every field whose mask bit is clear is copied from this previous record, which
            // saveFields guarantees exists because the first record carries all id bits.
            var prev = r.clientParm as TableAddOnData;
            int flags;
            if (SavedWithVersion >= 6)
                flags = (int)r.readNum();
            else if (SavedWithVersion >= 5)
                flags = r.readByte();
            else
            {
                flags = 127;
                if (SavedWithVersion < 3)
                    flags -= 64;
            }

            _CompanyId = r.CompanyId;
            _TableId = (flags & 1) != 0 ? (int)r.readNum() : prev!._TableId;
            _TableRowId = (flags & 2) != 0 ? (int)r.readNum() : prev!._TableRowId;
            if (SavedWithVersion >= 4)
                _RowId = (int)r.readNum();
            _Uid = (flags & 4) != 0 ? (int)r.readNum() : prev!._Uid;
            _Created = StreamingManager.readSmallDateTime(r);
            // When no update time was sent it becomes DateTime.MinValue.
            _UpdatedAt = (flags & 256) != 0 ? StreamingManager.readSmallDateTime(r) : DateTime.MinValue;
            _Flags = (flags & 32) != 0 ? r.readByte() : (byte)0;
            _DocumentType = (flags & 8) != 0 ? (FileextensionsTypes)r.readByte() : prev!._DocumentType;
            // Text is read with a limit of 1000 characters and the url with 255, in the same order
            // saveFields wrote them.
            _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            _Url = (flags & 64) != 0 ? Streaming.readStringClientOrg(r, _Url, 255) : null;
            if (SavedWithVersion >= 7)
                _SizeKB = (short)r.readNum();
            // The user name shares mask bit 4 with _Uid, so both are either read or copied from
            // prev together.
            _UserName = (flags & 4) != 0 ? r.readString() : prev!._UserName;
            _Group = (flags & 16) != 0 ? Streaming.ReadKeyStr(r, typeof(AttachmentGroup)) : prev!._Group;
            _Data = StreamingManager.readBytes(r);
            if ((flags & 512) != 0)
                _DocumentGuid = r.GetGuid();
            // Makes this record the reference for the next loadFields call on the same reader.
            r.clientParm = this;

            if ((flags & 128) != 0)
            {
                _CustomFields = Streaming.readBytes(_CustomFields, r, out bool unchanged);
                // The parsed field row is kept only when the bytes are unchanged and the reader is not
                // for internal use; otherwise it is dropped and rebuilt lazily from the raw bytes
                // by UserField.
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                // When the stream carries no user fields, both the raw and the parsed forms are
                // cleared.
                _CustomFields = null;
                userFields = null;
            }
        }

        public int UserFieldTableId()
        {
            return CLASSID;
        }
        
        /// <summary>
        /// Depends on _CompanyId; with it still 0 the lookup uses company 0.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }

        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }

        /// <summary>
        /// Returns null when there is neither a row nor raw bytes, without creating an empty row;
        /// otherwise UserField parses the bytes first if needed.
        /// </summary>
        public object? GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }

        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        /// <summary>
        /// Exposes the field definitions for this company, not the field values.
        /// </summary>
        public IEnumerable<UserDefinedField> UserFields => UserFieldDef();

        /// <summary>
        /// Can only be used on usertablefields of type Master
        /// </summary>
        /// <param name="index">user field of type Master</param>
        /// <param name="TableId">what type the relation is refering to</param>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            // Reads the Master-type field as a string key and resolves it in the given table
            // through GetRefForceLoad for this company.
            var key = GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, key);
        }
        /// <summary>
        /// Can only be used on usertablefields of type Master
        /// </summary>
        /// <param name="index">user field of type Master</param>
        /// <param name="RefType">what type the relation is refering to</param>
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            // Same as FieldUserMasterRef, but the referenced table is given by type.
            var key = GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, key);
        }

        /// <summary>
        /// Replaces the parsed row with a new one built from Values and drops any raw bytes, so
        /// those bytes are not packed on the next save.
        /// </summary>
        public void SetUserFields(object[]? Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        public long GetUserFieldInt64(int index)
        {
            // When there is neither a row nor raw bytes, null is passed to the helper, so reading
            // never creates an empty row.
            return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public string? GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// Each name-based overload resolves the index through GetUserFieldIndex on every call,
        /// then defers to the index version.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string? GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string? value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// With no parsed row and no raw bytes, a default value (here 0) is not stored, so no row
        /// is created just to hold it. Example: SetUserFieldInt64(2, 0) on a record without fields
        /// does nothing, while 5 creates the row through UserField.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            var fieldDef = userFields;
            if (fieldDef != null) 
                fieldDef.setValue(index, value);
            else if (value != 0L || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule as the Int64 setter, with DateTime.MinValue as the skipped default.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            var fieldDef = userFields;
            if (fieldDef != null) 
                fieldDef.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule, skipping a null value.
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            var fieldDef = userFields;
            if (fieldDef != null) 
                fieldDef.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule, skipping 0.
        /// </summary>
        public void SetUserFieldDouble(int index, double value)
        {
            var fieldDef = userFields;
            if (fieldDef != null)
                fieldDef.setValue(index, value);
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule, skipping 0.
        /// </summary>
        public void SetUserFieldSingle(int index, float value)
        {
            var fieldDef = userFields;
            if (fieldDef != null)
                fieldDef.setValue(index, value);
            else if (value != 0F || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule, skipping false.
        /// </summary>
        public void SetUserFieldBoolean(int index, bool value)
        {
            var fieldDef = userFields;
            if (fieldDef != null)
                fieldDef.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule, skipping null and the empty string.
        /// </summary>
        public void SetUserFieldString(int index, string? value)
        {
            var fieldDef = userFields;
            if (fieldDef != null) 
                fieldDef.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public TableFieldDataRow UserField
        {
            get
            {
                // The first access parses the raw bytes with this company and class id, then
                // clears the bytes, so later saves pack the row instead.
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
                    _CustomFields = null;
                }
                return userFields;
            }
            set
            {
                // Replaces only the parsed row; any raw bytes stay as they are.
                userFields = value;
            }
        }

        public int CompanyId
        {
            get { return _CompanyId; }
            set 
            {
                // Set-once: once nonzero, later assignments through this property are ignored.
                // SetMaster, loadFields and Copy write the field directly.
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        public bool IsWebUrl
        {
            get
            {
                return _Url != null && (_Url.StartsWith("http", StringComparison.OrdinalIgnoreCase) || _Url.StartsWith("www", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Copies only the company, ids, flags and document type; text, url, data, uid, dates and
        /// user fields keep their current values.
        /// </summary>
        public void Copy(TableAddOnData o)
        {
            _CompanyId = o._CompanyId;
            _TableId = o._TableId;
            _TableRowId = o._TableRowId;
            _RowId = o._RowId;
            _Flags = o._Flags;
            _DocumentType = o._DocumentType;
        }
    }
}

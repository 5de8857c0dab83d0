/*
 * Represents one row of a user-defined table. The row carries its company, its table number, an
 * optional link to a master row, and custom field values. Those values are held either as raw
 * bytes or as a decoded TableFieldDataRow that is built on first access. SetMaster and FindTableNo
 * fill in the table number and how the master is found, reading the company's UserTables headers.
 * TableData adds a key, a name, attachment flags and binary save and load. In that stream the
 * writer's or reader's clientParm holds the previous row, so a table number equal to the last one
 * is not written again. TableDataWithKey exposes the key, the name and the attachment bits as
 * properties.
 */
using System;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Equality and hashing use only _RowId and _TableNo. Custom field access accepts either a
    /// field index or a field name resolved against the company's field definitions for
    /// UserFieldTableId().
    /// </summary>
    public abstract class BaseUserTable : ITableFieldData, IRowId, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Written directly by SetMaster, saveFields and loadFields. The public CompanyId setter,
        /// by contrast, only takes effect while this is still 0.
        /// </summary>
        public int _CompanyId;
        /// <summary>
        /// RowId of the master record. A value of 0 means no master, and MasterKey, MasterName and
        /// MasterRef then return null.
        /// </summary>
        protected int _MasterRow;
        /// <summary>
        /// When non-null, the master is a typed entity and GetMasterRef looks it up by this type.
        /// Otherwise _MasterTableId names the user table that holds the master.
        /// </summary>
        protected Type _MasterType;
        protected int _MasterTableId;
        protected int _RowId;
        protected int _TableNo;
        /// <summary>
        /// Packed custom field bytes as read from the stream. The UserField getter decodes them
        /// into userFields and then clears this field.
        /// </summary>
        protected byte[] _CustomFields;
        protected TableFieldDataRow userFields;

        /// <summary>
        /// True when a table number is known, either stored or supplied by a subclass through
        /// UserTableId or UserDefinedId.
        /// </summary>
        public bool MasterIsSet()
        {
            return _TableNo != 0 || this.UserTableId != 0 || this.UserDefinedId != 0;
        }

        public Type GetMaster()
        {
            return typeof(Torlatec.DataModel.TableHeader);
        }

        /// <summary>
        /// Dispatches on the runtime type of the master. A TableHeader makes this row belong to
        /// that table and resolves the header's own master. A TableData or IRowId record becomes
        /// the master row. A Company means no master row. A null master changes nothing.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;
            var hdr = MasterEntity as Torlatec.DataModel.TableHeader;
            if (hdr != null)
            {
                _TableNo = hdr.RowId;
                _RowId = 0;
                // Only resolves when the header names a master table and no master type is known
                // yet. A master type found from the header wins; otherwise the named table's RowId
                // is looked up in the company's UserTables.
                if (hdr._MasterTable != null && MasterType == null)
                {
                    SetMasterType(hdr);
                    if (_MasterType == null)
                    {
                        var UserTables = Company.Get(_CompanyId)?.UserTables;
                        if (UserTables != null)
                            SetMasterTableId(UserTables, hdr);
                    }
                }
            }
            else
            {
                // A user-table master sets only _MasterRow. _MasterType stays as it was, so
                // GetMasterRef falls back to MasterTableId unless a type was already known.
                var td = MasterEntity as TableData;
                if (td != null)
                {
                    _MasterRow = td._RowId;
                    _RowId = 0;
                }
                else
                {
                    var comp = MasterEntity as Company;
                    if (comp != null)
                        _RowId = 0;
                    else
                    {
                        var rec = MasterEntity as IRowId;
                        if (rec != null)
                        {
                            _MasterType = MasterEntity.BaseEntityType();
                            _MasterRow = rec.RowId;
                            _RowId = 0;
                        }
                        else
                        {
                            var key = MasterEntity as IdKey;
                            if (key != null)
                            {
                                _MasterType = MasterEntity.BaseEntityType();
                                _MasterRow = ((IRowId)key).RowId;
                                _RowId = 0;
                            }
                        }
                    }
                }
            }
            // Runs for every non-header master too, since those branches never set _TableNo.
            if (_TableNo == 0)
                _setTableNo();
        }

        /// <summary>
        /// Starts from UserTableId. If a subclass reports a nonzero UserDefinedId, the number is
        /// replaced by the RowId of the first company header whose _UserDefinedId matches it. The
        /// return value is that UserDefinedId, not the table number. For example, UserDefinedId 5
        /// with a matching header of RowId 12 sets _TableNo to 12 and returns 5.
        /// </summary>
        protected int _setTableNo()
        {
            _TableNo = this.UserTableId;
            var usertableDef = UserDefinedId;
            if (usertableDef != 0)
            {
                var comp = Company.Get(_CompanyId);
                if (comp?.UserTables != null)
                {
                    foreach (var tbl in comp.UserTables)
                    {
                        if (tbl._UserDefinedId == usertableDef)
                        {
                            _TableNo = tbl.RowId;
                            break;
                        }
                    }
                }
            }

            return usertableDef;
        }

        /// <summary>
        /// Takes the first header whose _Name equals the master table name. If none matches,
        /// _MasterTableId keeps its previous value.
        /// </summary>
        protected void SetMasterTableId(System.Collections.Generic.List<Torlatec.DataModel.TableHeader> UserTables, Torlatec.DataModel.TableHeader hdr)
        {
            foreach (var rec in UserTables)
            {
                if (rec._Name == hdr._MasterTable)
                {
                    _MasterTableId = rec.RowId;
                    break;
                }
            }
        }

        /// <summary>
        /// Works only when the table number is known and neither a master type nor a master table
        /// id is resolved yet. It finds this row's own header by RowId and resolves the master from
        /// it, the same way SetMaster does for a header. It does nothing when the company has no
        /// UserTables or no header matches.
        /// </summary>
        protected void FindTableNo()
        {
            if (_TableNo != 0 && MasterType == null && MasterTableId == 0)
            {
                var UserTables = Company.Get(_CompanyId)?.UserTables;
                if (UserTables == null)
                    return;
                var recordRef = UserTables.Find(rec => rec.RowId == _TableNo);
                if (recordRef != null)
                {
                    if (recordRef._MasterTable != null)
                    {
                        SetMasterType(recordRef);
                        if (_MasterType == null)
                            SetMasterTableId(UserTables, recordRef);
                    }
                }
            }
        }

        /// <summary>
        /// Two rows are equal when either has a nonzero RowId and both RowId and TableNo match. Two
        /// unsaved rows (RowId 0) are equal only if they are the same instance. Any object that is
        /// not a BaseUserTable compares as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as BaseUserTable;
            if (o != null)
            {
                if (o._RowId != 0 || this._RowId != 0)
                    return (this._RowId == o._RowId && this._TableNo == o._TableNo);
            }
            return (object)this == o;
        }

        /// <summary>
        /// Consistent with Equals, because equal saved rows share RowId and TableNo. Example: row 3
        /// in table 4 gives 3 * 5 = 15. Every row with RowId 0 hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (_RowId * (_TableNo + 1));
        }

        /// <summary>
        /// Puts user-table ids above 65536. For example, table 7 gives 65543. UserFieldTableId uses
        /// the same formula when looking up field definitions.
        /// </summary>
        public static int GetClassIdSpecial(int _TableNo)
        {
            return (65536 + _TableNo);
        }

        public int GetClassIdSpecial()
        {
            return GetClassIdSpecial(_TableNo);
        }

        protected void SetMasterType(Torlatec.DataModel.TableHeader hdr)
        {
            _MasterType = hdr.GetMasterType();
        }

        /// <summary>
        /// By default returns the stored number. A subclass tied to a fixed table can override it,
        /// and the parameterless constructor and _setTableNo then pick that value up.
        /// </summary>
        public virtual int UserTableId
        {
            get
            {
                return _TableNo;
            }
        }

        public virtual int UserDefinedId
        {
            get { return 0; }
        }

        /// <summary>
        /// Calls the virtual CompanyId and UserTableId while constructing. Overrides in derived
        /// classes therefore run before the derived constructor body.
        /// </summary>
        public BaseUserTable()
        {
            _CompanyId = this.CompanyId;
            _TableNo = UserTableId;
        }

        public BaseUserTable(int TableId)
        {
            _CompanyId = this.CompanyId;
            _TableNo = TableId;
        }

        public virtual int CompanyId {
            get{ return _CompanyId; }
            // Write-once: setting 5 and then 9 leaves 5, because the second assignment finds a
            // nonzero value.
            set
            {
               if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        public int MasterRow { get { return _MasterRow; } }

        public virtual Type MasterType { get { return _MasterType;  } }
        public virtual int MasterTableId { get { return _MasterTableId;  } }
        [Key]
        public int RowId { get { return (_RowId); } set { _RowId = value; } }

        public int TableNo {
            get {
                return _TableNo;
            }
        }

        /// <summary>
        /// Returns null when neither decoded values nor raw bytes exist. Otherwise UserField
        /// decodes the bytes if needed and the value at index is returned.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields == null ? null : UserField[index];
            return userFields[index];
        }

        /// <summary>
        /// When nothing is stored, a null row is passed, and the default value comes from the
        /// TableFieldDataRow helper. Reading this way never forces the bytes to be decoded into
        /// userFields.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
            return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public string GetUserFieldString(int index)
        {
            return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// Each name overload resolves the index through GetUserFieldIndex and then delegates to
        /// the index overload.
        /// </summary>
        public long GetUserFieldInt64(string Name)
        {
            return GetUserFieldInt64(GetUserFieldIndex(Name));
        }

        public DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(GetUserFieldIndex(Name));
        }

        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));
        }

        public double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(GetUserFieldIndex(Name));
        }

        public float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(GetUserFieldIndex(Name));
        }

        public bool GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(GetUserFieldIndex(Name));
        }

        public string GetUserFieldString(string Name)
        {
            return GetUserFieldString(GetUserFieldIndex(Name));
        }

        public void SetUserFieldInt64(string Name, long value)
        {
            SetUserFieldInt64(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldBoolean(string Name, bool value)
        {
            SetUserFieldBoolean(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// When no decoded row exists and nothing is stored, a default value (0 here) is skipped. A
        /// row that never had custom data therefore stays without a TableFieldDataRow. Any other
        /// value goes through UserField, which decodes or creates the row.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// DateTime.MinValue counts as the empty value that is skipped when nothing is stored.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// A null value is skipped when nothing is stored, under the same rule as the other
        /// setters.
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0f || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Only true forces creation of the row when nothing is stored; false is treated as the
        /// default.
        /// </summary>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Null and empty strings are both treated as the default.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Same number as GetClassIdSpecial(). It keys the field definitions and the name-to-index
        /// lookups below.
        /// </summary>
        public int UserFieldTableId()
        {
            return (65536 + _TableNo);
        }

        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, UserFieldTableId());
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, UserFieldTableId(), Name);
        }

        /// <summary>
        /// Unlike the typed getters, this always goes through UserField, so it decodes the bytes
        /// into userFields even for a read.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, UserFieldTableId(), UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, UserFieldTableId(), UserField, Name, value);
        }

        /// <summary>
        /// Always decodes or creates the row, even for a default value, unlike the typed setters.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public System.Collections.Generic.IEnumerable<Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Treats the string stored in the field as the key of a record in user table TableId and
        /// loads that record.
        /// </summary>
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public Torlatec.Common.IdKey FieldMasterRef(int index, System.Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Drops the raw bytes so that saveFields writes these values rather than the stale bytes.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// Lazily decodes _CustomFields with this row's company and field table id, then clears the
        /// bytes, so later reads, writes and saveFields use the decoded row. The setter does not
        /// touch _CustomFields. Setting null makes the next get build from whatever bytes are still
        /// held.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, UserFieldTableId());
                    _CustomFields = null;
                }
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }

        [Display(Name = "MasterKey", ResourceType = typeof(Torlatec.ClientTools.DataModel.TableHeaderClientText))]
        public string MasterKey
        {
            get
            {
                if (_MasterRow == 0)
                    return null;
                var key = GetMasterRef();
                return key?.KeyStr;
            }
            // A blank value clears the master. Otherwise the key is looked up by MasterType when
            // known, or else in the company's cache for MasterTableId. A key that finds no record
            // leaves _MasterRow unchanged.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    IdKey rec;
                    var t = MasterType;
                    if (t != null)
                        rec = ClientHelper.GetRecord(this._CompanyId, t, value) as IdKey;
                    else
                    {
                        var comp = Company.Get(_CompanyId);
                        var UC = comp?.GetUserTableCache(MasterTableId);
                        rec = UC?.Get(value);
                    }
                    if (rec != null)
                        _MasterRow = rec.RowId;
                }
                else
                    _MasterRow = 0;
            }
        }

        [Display(Name = "MasterName", ResourceType = typeof(Torlatec.ClientTools.DataModel.TableHeaderClientText))]
        [NoSQL]
        public string MasterName
        {
            get
            {
                if (_MasterRow == 0)
                    return null;
                var key = GetMasterRef();
                return key?.KeyName;
            }
        }

        [Reporting]
        public Torlatec.Common.TorlatecBaseEntity MasterRef
        {
            get
            {
                if (_MasterRow == 0)
                    return null;

                return (Torlatec.Common.TorlatecBaseEntity)GetMasterRef();
            }
        }
        /// <summary>
        /// A typed master takes precedence. The user-table id is used only when MasterType is null.
        /// </summary>
        private Torlatec.Common.IdKey GetMasterRef()
        {
            var t = MasterType;
            if (t != null)
                return ClientHelper.GetRefForceLoad(this._CompanyId, t, _MasterRow);                                 
            else
                return ClientHelper.GetRefForceLoad(this._CompanyId, MasterTableId, _MasterRow);                
        }
 
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the row itself. It is excluded from JSON output because serialising it would
        /// refer back to the same object.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Torlatec.ClientTools.DataModel.Global.CompanyRef(_CompanyId); } }
    }
    /// <summary>
    /// Class for Storing Usertable items.
    /// </summary>
    public class TableData : BaseUserTable, TorlatecChildEntity
    {
        /// <summary>
        /// Returned by ClassId.
        /// </summary>
        public const int CLASS_ID = 61;

        /// <summary>
        /// Bits of the flag byte written after RowId. Each set bit says an optional value follows,
        /// in the order these values are written.
        /// </summary>
        static class Check
        {
            public const int Master = 1;
            public const int PrevTable = 4;
            public const int TableNo = 8;
            public const int Key = 16;
            public const int KeyName = 32;
            public const int Attachments = 64;
        }

        /// <summary>
        /// Bit 1 marks notes and bit 2 marks documents, as read by TableDataWithKey. The flags are
        /// written only when SaveVersion is 3 or more.
        /// </summary>
        protected byte AttachmentFlags;
        public string _KeyStr, _KeyName;

        public Type BaseEntityType() { return typeof(TableData); }

        /// <summary>
        /// Client API versions below 70 map to 1, 70 to 77 map to 2, and 78 and above map to 3. For
        /// example, 75 gives 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return (ClientAPIVersion < 78) ? ((ClientAPIVersion < 70) ? 1 : 2) : 3;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        /// <summary>
        /// Writes RowId, the flag byte, the flagged values, an optional previous table number, then
        /// the custom fields. For the first row of a stream (no TableData in clientParm) the table
        /// number is always written, after _setTableNo resolves it when it is 0. Later rows write
        /// it only when it differs from the previous row's.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int flags;
            int prevTableNo = 0;
            var t = w.clientParm as TableData;
            if (t == null)
            {
                flags = Check.TableNo;
                _CompanyId = w.CompanyId;
                if (_TableNo == 0)
                {
                    prevTableNo = _setTableNo();
                    if (prevTableNo != 0)
                        flags |= Check.PrevTable;
                }
            }
            else
            {
                if (t._TableNo != _TableNo)
                    flags = Check.TableNo;
                else
                    flags = 0;
            }
            // The master row and the key and name strings are written only when present, so
            // loadFields leaves them untouched when their bits are absent.
            if (Streaming.HasValue(_MasterRow))
                flags |= Check.Master;
            if (_KeyStr != null)
                flags |= Check.Key;
            if (_KeyName != null)
                flags |= Check.KeyName;
            if (AttachmentFlags != 0 && SaveVersion >= 3)
                flags |= Check.Attachments;

            // This order must match the read order in loadFields exactly.
            w.writeNum(_RowId);
            w.write((byte)flags);
            if ((flags & Check.TableNo) != 0)
                w.writeNum(_TableNo);
            if ((flags & Check.Master) != 0)
                Streaming.writeNum(_MasterRow, w);
            if ((flags & Check.Key) != 0)
                w.writeNotNullStr(_KeyStr);
            if ((flags & Check.KeyName) != 0)
                w.writeNotNullStr(_KeyName);
            if ((flags & Check.Attachments) != 0)
                w.write(AttachmentFlags);

            // Set before the field data so the next row written to this stream compares its table
            // number against this one.
            w.clientParm = this;
            // Carries the UserDefinedId returned by _setTableNo. loadFields reads it back when the
            // PrevTable bit is set.
            if (prevTableNo != 0)
                w.writeNum(prevTableNo);
            _CompanyId = w.CompanyId;
            // Decoded values are packed against the current field definitions. If packing yields
            // nothing, a single zero byte is written instead. Raw bytes that were never decoded
            // are written back as stored.
            if (userFields != null)
            {
                var data = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (data != null)
                {
                    w.writeBytes(data);
                    data.Release();
                    return;
                }
                w.writeByte0();
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Accepts versions 1 to 3 only. Version 1 streams carry the table number ahead of RowId.
        /// When the TableNo bit is absent and the reader holds a previous TableData, the table
        /// number and master resolution are copied from it. Otherwise FindTableNo resolves them
        /// from the company headers.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            if (SavedWithVersion == 1)
                _TableNo = (int)r.readNum();
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            int flags = r.readByte();
            if ((flags & Check.TableNo) != 0)
                _TableNo = (int)r.readNum();
            var table = r.clientParm as TableData;
            if (table != null && (flags & Check.TableNo) == 0)
            {
                _TableNo = table._TableNo;
                _MasterType = table._MasterType;
                _MasterTableId = table._MasterTableId;
            }
            else
                FindTableNo();
            if ((flags & Check.Master) != 0)
                _MasterRow = Streaming.readNum32Null(r);
            if ((flags & Check.Key) != 0)
                _KeyStr = Streaming.readString(r, 20);
            if ((flags & Check.KeyName) != 0)
                _KeyName = Streaming.readString(r, 100);
            if ((flags & Check.Attachments) != 0)
                AttachmentFlags = r.readByte();
            // Read only to keep the stream position aligned with what saveFields wrote; the value
            // is not used.
            if ((flags & Check.PrevTable) != 0)
            {
                var prevTableNo = r.readNum();
            }
            r.clientParm = this;
            // The decoded row is kept only when the bytes read equal the ones already held and the
            // reader is not for internal use.
            _CustomFields = Streaming.readBytes(_CustomFields, r, out bool unchanged);
            if (r.InternalUse || !unchanged)
                userFields = null; // so next time userfields are recalculated
        }

        /// <summary>
        /// The index is ignored: a row has one key and one name.
        /// </summary>
        public void SetPrimaryKey(int index, string value)
        {
            _KeyStr = value;
        }

        public string GetPrimaryKey(int index)
        {
            return _KeyStr;
        }

        public void SetPrimaryName(int index, string value)
        {
            _KeyName = value;
        }

        public string GetPrimaryName(int index)
        {
            return _KeyName;
        }

        public TableData() { }
        public TableData(int TableId) : base(TableId) { }
    }

    /// <summary>
    /// A user-table row that exposes its key, name and attachment bits as properties. UpdatedAt and
    /// Attachment are plain auto-properties that are not part of saveFields.
    /// </summary>
    public class TableDataWithKey : TableData, IdKeyName
    {
        /// <summary>
        /// Each setter clears its own bit and then sets it from the value, keeping the other bits.
        /// For example, flags 2 with HasNotes set to true become 3.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~1 | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~2 | (value ? 2 : 0)); } }

        public string KeyStr { get { return _KeyStr; } set { _KeyStr = value; } }
        public string KeyName { get { return _KeyName; } set { _KeyName = value; } }
        public TableDataWithKey(int TableId) : base(TableId) { }
        public string PropertyOfKeyStr { get { return "KeyStr"; } }
        public DateTime UpdatedAt { get; set; }
        public object Attachment { get; set; }
        public TableDataWithKey() { }
    }
}

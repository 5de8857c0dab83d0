/*
 * Stores a work installation: a code and name with address, contact and delivery details, an
 * optional link to a debtor or creditor account, and user-defined fields kept as packed bytes.
 * saveFields writes a bitmask of which optional fields are present and then only those fields.
 * loadFields reads the same mask and order back and resets every absent field. User fields stay as
 * raw bytes until a getter or setter needs them, and UserField then builds a TableFieldDataRow
 * from those bytes. AccountCacheFilter selects cached installations by account type and account.
 */
namespace Torlatec.DataModel
{
    using System;
    using System.Collections.Generic;
    using Torlatec.Common;

    [Serializable]
    public class WorkInstallation : ITableFieldData, IdKey
    {
        /// <summary>
        /// Serves both as the class id and as the table id for user-field definitions and lookups.
        /// </summary>
        public const int CLASSID = 180;
        /// <summary>
        /// Parsed user-field row, null until first needed; while it is null, _CustomFields holds
        /// the packed form.
        /// </summary>
        TableFieldDataRow userFields;
        /// <summary>
        /// Bit 1 backs HasNotes and bit 2 backs HasDocs; the byte is streamed only when it is
        /// non-zero.
        /// </summary>
        private byte AttachmentFlags;
        private int _CompanyId;
        private int _RowId;

        public string _Code;
        public string _Name;
        public string _Address1;
        public string _Address2;
        public string _Address3;
        public string _City;
        public CountryCode _Country;
        public string _ZipCode;
        public string _Phone;
        public string _Group;

        /// <summary>
        /// Bit 1 backs _Blocked; the byte is streamed only when it is non-zero.
        /// </summary>
        private byte _Flags;

        public string _LegalIdent;
        public string _GLN;

        public string _DCAccount;
        public string _Contact;
        public string _DeliveryTerm;
        public string _DeliveryId;
        public byte _DCType;

        public string _ContactPerson;

        public string _ContactEmail;

        /// <summary>
        /// Packed user-field bytes as read from the stream. saveFields writes them back unchanged
        /// when userFields was never built.
        /// </summary>
        private byte[] _CustomFields;

        /// <summary>
        /// If the source below is set, return true if the master is Set 
        /// </summary>
        public bool MasterIsSet() { return true; }
        public Type GetMaster() { return typeof(Torlatec.DataModel.Company); }
        /// <summary>
        /// A null master is ignored. For a DCAccount master, the account key, country and DC type
        /// are copied and _RowId is reset to 0, so Equals falls back to instance identity until a
        /// row id is assigned. Any other master type only supplies the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;
            var dc = MasterEntity as DCAccount;
            if (dc != null)
            {
                _DCAccount = dc._Account;
                _Country = dc._Country;
                _DCType = dc.__DCType();
                _RowId = 0;
            }
        }
        public Type BaseEntityType() { return typeof(Torlatec.DataModel.WorkInstallation); }

        /// <summary>
        /// The code serves as the record's key string and the name as its key name.
        /// </summary>
        public string KeyStr { get {   return _Code;  }  set {  _Code = value; } }

        public string KeyName { get {   return _Name;  }  }

        /// <summary>
        /// The orginal code needs to be overwritten, so the save from UI, will work
        /// </summary>
        public string PropertyOfKeyStr { get { return "Code"; } }

        public DateTime UpdatedAt { get; set; }
        public object Attachment { get; set; }
        /// <summary>
        /// Each setter clears its own bit and ORs in the new value: with AttachmentFlags at 1,
        /// setting HasDocs true gives 3.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~1 | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~2 | (value ? 2 : 0)); } }

        /// <summary>
        /// A non-zero row id on either side makes the comparison by row id. Two records that both
        /// have row id 0 are equal only when they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as WorkInstallation;
            if (other != null)
            {
                if (other.RowId != 0 || this.RowId != 0)
                    return this.RowId == other.RowId;
            }
            return object.ReferenceEquals(this, other);
        }
        public override int GetHashCode() { return _RowId; }

        public int ClassId() { return WorkInstallation.CLASSID; }

        public bool _Blocked { get { return (_Flags & 1) != 0; } set { _Flags = (byte)(_Flags & ~1 | (value ? 1 : 0)); } }

        /// <summary>
        /// Version 1 is the only version loadFields accepts.
        /// </summary>
        public int Version(int ClientAPIVersion) { return 1; }

        /// <summary>
        /// Each optional field gets a mask bit when it is non-null or non-zero; a record with only
        /// Address1 and City set and no flags writes mask 0x12. The mask, row id, code and name are
        /// always written. The present fields follow in a fixed order that does not follow bit
        /// order, since 0x8000 and 0x10000 come before 0x400. loadFields must read them in exactly
        /// this order.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int fieldMask = 0;
            if ((_Flags) != 0)
                fieldMask |= 0x1;
            if ((_Address1) != null)
                fieldMask |= 0x2;
            if ((_Address2) != null)
                fieldMask |= 0x4;
            if ((_Address3) != null)
                fieldMask |= 0x8;
            if ((_City) != null)
                fieldMask |= 0x10;
            if ((_Phone) != null)
                fieldMask |= 0x20;
            if ((_ZipCode) != null)
                fieldMask |= 0x40;
            if ((_Country) != 0)
                fieldMask |= 0x80;
            if ((_DCAccount) != null)
                fieldMask |= 0x100;
            if ((_Group) != null)
                fieldMask |= 0x200;

            if ((_LegalIdent) != null)
                fieldMask |= 0x400;

            if ((_ContactPerson) != null)
                fieldMask |= 0x800;
            if ((_ContactEmail) != null)
                fieldMask |= 0x1000;

            if ((_GLN) != null)
                fieldMask |= 0x2000;

            if (AttachmentFlags != 0)
                fieldMask |= 0x4000;

            if ((_Contact) != null)
                fieldMask |= 0x8000;

            if ((_DeliveryTerm) != null)
                fieldMask |= 0x10000;

            if ((_DeliveryId) != null)
                fieldMask |= 0x20000;

            w.writeNum(fieldMask);
            w.writeNum(_RowId);
            Streaming.writeString(_Code, w);
            Streaming.writeString(_Name, w);
            if ((fieldMask & 0x1) != 0)
                w.write(_Flags);
            if ((fieldMask & 0x2) != 0)
                w.writeNotNullStr(_Address1);
            if ((fieldMask & 0x4) != 0)
                w.writeNotNullStr(_Address2);
            if ((fieldMask & 0x8) != 0)
                w.writeNotNullStr(_Address3);
            if ((fieldMask & 0x10) != 0)
                w.writeNotNullStr(_City);
            if ((fieldMask & 0x20) != 0)
                w.writeNotNullStr(_Phone);
            if ((fieldMask & 0x40) != 0)
                w.writeNotNullStr(_ZipCode);
            if ((fieldMask & 0x80) != 0)
                w.write((byte)_Country);
            // The DC type byte goes before the account string because loadFields needs it to
            // choose the key type for the account.
            if ((fieldMask & 0x100) != 0)
            {
                w.write(_DCType);
                w.writeNotNullStr(_DCAccount);
            }
            if ((fieldMask & 0x200) != 0)
                w.writeNotNullStr(_Group);

            if ((fieldMask & 0x8000) != 0)
                w.writeNotNullStr(_Contact);

            if ((fieldMask & 0x10000) != 0)
                w.writeNotNullStr(_DeliveryTerm);

            if ((fieldMask & 0x400) != 0)
                w.writeNotNullStr(_LegalIdent);

            if ((fieldMask & 0x800) != 0)
                w.writeNotNullStr(_ContactPerson);

            if ((fieldMask & 0x1000) != 0)
                w.writeNotNullStr(_ContactEmail);

            if ((fieldMask & 0x2000) != 0)
                w.writeNotNullStr(_GLN);

            if ((fieldMask & 0x20000) != 0)
                w.writeNotNullStr(_DeliveryId);

            if ((fieldMask & 0x4000) != 0)
                w.write(AttachmentFlags);

            // The company id is taken from the writer before packing, because UserFieldDef looks
            // up the field definitions by _CompanyId.
            _CompanyId = w.CompanyId;
            // A built user-field row is packed against the current field definitions, and a single
            // zero byte is written when packing yields nothing. Without a built row, the raw
            // _CustomFields bytes are written as they were read.
            if (userFields != null)
            {
                var data = this.userFields.PackFieldsInStreamingManager(this.UserFieldDef());
                if (data != null)
                {
                    w.writeBytes(data);
                    data.Release();
                }
                else
                    w.writeByte0();
            }
            else
                Streaming.writeBytes(_CustomFields, w);

        }

        /// <summary>
        /// Fields whose mask bit is clear are reset to null or 0 rather than left alone. Loading
        /// into an existing instance therefore keeps no values from an earlier record.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                Torlatec.Common.VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            int bmask = (int)r.readNum();
            _RowId = (int)r.readNum();
            // The cached copy of the same company, type and row id, or this object when none is
            // cached, supplies each string's previous value to readString and the previous
            // custom-field bytes to readBytes.
            var loadCache = (WorkInstallation)Company.GetRecordFromCache(_CompanyId, typeof(Torlatec.DataModel.WorkInstallation), _RowId) ?? this;
            _Code = Streaming.readString(r, loadCache._Code, 20);
            _Name = Streaming.readString(r, loadCache._Name, 60);
            if ((bmask & 0x1) != 0)
                _Flags = r.readByte();
            else
                _Flags = 0;
            if ((bmask & 0x2) != 0)
                _Address1 = Streaming.readString(r, loadCache._Address1, 60);
            else
                _Address1 = null;
            if ((bmask & 0x4) != 0)
                _Address2 = Streaming.readString(r, loadCache._Address2, 60);
            else
                _Address2 = null;
            if ((bmask & 0x8) != 0)
                _Address3 = Streaming.readString(r, loadCache._Address3, 60);
            else
                _Address3 = null;
            if ((bmask & 0x10) != 0)
                _City = Streaming.readString(r, loadCache._City, 30);
            else
                _City = null;
            if ((bmask & 0x20) != 0)
                _Phone = Streaming.readString(r, loadCache._Phone, 20);
            else
                _Phone = null;
            if ((bmask & 0x40) != 0)
                _ZipCode = Streaming.readString(r, loadCache._ZipCode, 12);
            else
                _ZipCode = null;
            // An absent country bit loads as CountryCode.Unknown.
            if ((bmask & 0x80) != 0)
                _Country = (CountryCode)r.readByte();
            else
                _Country = CountryCode.Unknown;
            if ((bmask & 0x100) != 0)
            {
                _DCType = r.readByte();
                // A DC type of 0 or 1 reads the account as a Debtor key, and any higher value
                // reads it as a Creditor key; a stored type of 2, for example, resolves against
                // creditors.
                _DCAccount = Streaming.ReadKeyStr(r, _DCType <= 1 ? typeof(Torlatec.DataModel.Debtor) : typeof(Torlatec.DataModel.Creditor));
            }
            else
            {
                _DCType = 0;
                _DCAccount = null;
            }
            if ((bmask & 0x200) != 0)
                _Group = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.WorkInstallationGroup));
            else
                _Group = null;

            if ((bmask & 0x8000) != 0)
                _Contact = Streaming.readString(r, loadCache._Contact, 100);
            else
                _Contact = null;

            if ((bmask & 0x10000) != 0)
                _DeliveryTerm = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.DeliveryTerm));
            else
                _DeliveryTerm = null;

            if ((bmask & 0x400) != 0)
                _LegalIdent = Streaming.readString(r, loadCache._LegalIdent, 20);
            else
                _LegalIdent = null;

            if ((bmask & 0x800) != 0)
                _ContactPerson = Streaming.readString(r, loadCache._ContactPerson, 30);
            else
                _ContactPerson = null;

            if ((bmask & 0x1000) != 0)
                _ContactEmail = Streaming.readString(r, loadCache._ContactEmail, 60);
            else
                _ContactEmail = null;

            if ((bmask & 0x2000) != 0)
                _GLN = Streaming.readString(r, loadCache._GLN, 13);
            else
                _GLN = null;

            if ((bmask & 0x20000) != 0)
                _DeliveryId = Streaming.readString(r, loadCache._DeliveryId, 20);
            else
                _DeliveryId = null;

            if ((bmask & 0x4000) != 0)
                AttachmentFlags = r.readByte();
            else
                AttachmentFlags = 0;

            // When readBytes reports that the cached bytes were reused and the reader is not for
            // internal use, the cache's already parsed row is shared. Otherwise userFields is
            // cleared, so UserField rebuilds the row from the newly read bytes.
            bool isReuse;
            this._CustomFields = Streaming.readBytes(loadCache._CustomFields, r, out isReuse);
            if (!r.InternalUse & isReuse)
                this.userFields = loadCache.userFields;
            else
                this.userFields = null;
        }

        /// <summary>
        /// Returns null when there is neither a parsed row nor packed bytes; packed bytes alone
        /// make UserField build the row first.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }

        /// <summary>
        /// Each typed getter hands the TableFieldDataRowBase helper for its type one of three
        /// things: the parsed row, a row built from the packed bytes, or null when neither exists.
        /// </summary>
        public long GetUserFieldInt64(int index) { return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime GetUserFieldDateTime(int index) { return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public Double GetUserFieldDouble(int index) { return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public float GetUserFieldSingle(int index) { return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public bool GetUserFieldBoolean(int index) { return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public string GetUserFieldString(int index) { return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index); }

        /// <summary>
        /// The name overloads resolve the name to an index through GetUserFieldIndex for this
        /// company and table, then call the index overloads.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public Double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }


        /// <summary>
        /// Each index setter writes into the parsed row when it exists. Otherwise it builds a row
        /// only for a non-default value or when packed bytes exist. Setting 0 on a record with no
        /// user fields therefore creates nothing and leaves both fields null.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                this.UserField.setValue(index, value);
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                this.UserField.setValue(index, value);
        }
        /// <summary>
        /// For this setter, the default that skips building a row is a null value.
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                this.UserField.setValue(index, value);
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0.0 || _CustomFields != null)
                this.UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                this.UserField.setValue(index, value);
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                this.UserField.setValue(index, value);
        }
        /// <summary>
        /// For strings, both null and empty count as the default.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                this.UserField.setValue(index, value);
        }

        public int UserFieldTableId() { return CLASSID; }
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(this._CompanyId, CLASSID, Name);
        }

        /// <summary>
        /// GetUserField, SetUserField and SetUserFieldIdx always go through UserField, so they
        /// build the parsed row even when no packed bytes exist.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(this._CompanyId, CLASSID, this.UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(this._CompanyId, CLASSID, this.UserField, Name, value);
        }

        public void SetUserFieldIdx(int index, object value)
        {
            this.UserField[index] = value;
        }

        /// <summary>
        /// Exposes the company's field definitions for this table by casting the TableField array
        /// to a sequence of script UserDefinedField.
        /// </summary>
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields
        {
            get { return (IEnumerable<Torlatec.Script.parser.UserDefinedField>)this.UserFieldDef(); }
        }

        /// <summary>
        /// Reads the user field at index as a string key and resolves it with GetRefForceLoad
        /// against the given table id; FieldMasterRef does the same by record type.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces any parsed row with one built from the given values; saveFields then packs this
        /// row instead of writing _CustomFields.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            this.userFields = new TableFieldDataRow(Values);
        }

        /// <summary>
        /// The getter builds the row lazily from _CustomFields, the company id and CLASSID, and
        /// caches it in userFields for later calls.
        /// </summary>
        public TableFieldDataRow UserField { get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID)); } set { this.userFields = value; } }

        /// <summary>
        /// The company id can be set only while it is 0; later assignments are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        /// <summary>
        /// Only the first address line is returned.
        /// </summary>
        public string Address { get { return _Address1; } }
    }

    /// <summary>
    /// Matches cached installations against one account: the DC type must be equal, and the account
    /// must be equal or unset.
    /// </summary>
    public class AccountCacheFilter : SQLCacheFilter
    {
        readonly byte DCType;
        readonly string DCAccount;
        public AccountCacheFilter(SQLCache cache, byte DCType, string DCAccount) : base(cache)
        {
            this.DCType = DCType;
            this.DCAccount = DCAccount;
        }

        /// <summary>
        /// rec must be a WorkInstallation, or the cast throws. With a filter for type 1 and account
        /// "100", the records (1, null) and (1, "100") pass, and (2, "100") fails.
        /// </summary>
        public override bool IsValid(object rec)
        {
            var ac = (WorkInstallation)rec;
            return ((ac._DCType == DCType) && (ac._DCAccount == null || ac._DCAccount == DCAccount));
        }
    }
}

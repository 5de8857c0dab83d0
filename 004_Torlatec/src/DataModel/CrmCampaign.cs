/*
 * Holds one CRM campaign record and its per-company user-defined fields, and streams them to and
 * from the binary reader and writer used by the data layer. saveFields and loadFields handle the
 * core fields in one fixed order, and the version from Version decides whether the custom-field
 * bytes follow them. User fields live in one of two forms: packed bytes in _CustomFields or an
 * unpacked TableFieldDataRow in userFields. The UserField property unpacks the bytes on first
 * access and then clears them. The typed getters and setters use whichever form exists, and
 * equality and hashing rest on the row id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Torlatec.API.System;
using Torlatec.Common;
using Torlatec.Common.User;
using static Torlatec.Script.parser;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;
using static Torlatec.ClientTools.Localization;

namespace Torlatec.DataModel
{
    public class CrmCampaign : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity, IRowId
    {
        /// <summary>
        /// Returned by ClassId and UserFieldTableId, and passed with the company id to every
        /// field-definition and field-index lookup below.
        /// </summary>
        public const int CLASSID = 186;

        /// <summary>
        /// Unpacked user fields; while this is non-null it is the current copy, and saveFields
        /// packs it afresh.
        /// </summary>
        private TableFieldDataRow userFields;
        private int _CompanyId;
        
        protected internal int _RowId;
        public DateTime _Created;
        public DateTime _StartDate;
        public DateTime _Ended;
        public CampaignStatus _Status;
        public CampaignType _CampaignType;
        public string _Group;
        public string _Employee;
        public string _Name;
        public string _Text;
        /// <summary>
        /// Packed user fields as last read or set; UserField and SetUserFields set this to null
        /// once a row takes over.
        /// </summary>
        private byte[] _CustomFields;

        /// <summary>
        /// A null master leaves the record unchanged; otherwise the company is copied and the row
        /// id reset to 0, so Equals treats the record as unsaved.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                _RowId = 0;
            }
        }

        /// <summary>
        /// If either record has a nonzero row id, only the ids are compared: 5 and 5 are equal, 5
        /// and 0 are not. Two records that both have id 0 are equal only when they are the same
        /// instance, and a non-CrmCampaign argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as CrmCampaign;
            if (rec != null)
            {
                if (rec._RowId != 0 || _RowId != 0)
                    return (_RowId == rec._RowId);
            }
            return ReferenceEquals(this, rec);
        }
        /// <summary>
        /// Matches Equals, since equal ids give equal hashes; every unsaved record hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        #region dataentity implementation

        public Type BaseEntityType()
        {
            return typeof(CrmCampaign);
        }

        /// <summary>
        /// Clients below API version 77 get version 1, which omits the custom-field bytes; clients
        /// at 77 and above get 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return (ClientAPIVersion < 77) ? 1 : 2;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// The write order here must match the read order in loadFields field for field, or every
        /// later field would be misread.
        /// </summary>
        public void saveFields(Common.CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            StreamingManager.writeSmallDateTime(_Created, w);
            Streaming.writeSmallDate(_StartDate, w);
            Streaming.writeSmallDate(_Ended, w);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Text, w);
            w.write((byte)_Status);
            w.write((byte)_CampaignType);
            Streaming.writeString(_Group, w);
            Streaming.writeString(_Employee, w);
            // Takes the company from the writer so that UserFieldDef on the next line packs
            // against that company's field definitions.
            _CompanyId = w.CompanyId;
            // When an unpacked row exists, it is packed against the current definitions; when none
            // exists, the stored _CustomFields bytes are written unchanged below.
            var packed = userFields?.PackFieldsInStreamingManager(UserFieldDef());
            if (packed != null)
            {
                // The packed buffer is written only for SaveVersion 2 and above, and is released
                // in either case.
                if (SaveVersion >= 2)
                    w.writeBytes(packed);
                packed.Release();
                return;
            }
            if (SaveVersion >= 2)
                Streaming.writeBytes(_CustomFields, w);
        }

        public void loadFields(Common.CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are accepted; any other version goes to VersionException.Exit.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _StartDate = Streaming.readSmallDateNull(r);
            _Ended = Streaming.readSmallDateNull(r);
            // The reader is given the current value along with a limit of 40 for the name and 1000
            // for the text.
            _Name = Streaming.readStringClientOrg(r, _Name, 40);
            _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            _Status = (CampaignStatus)r.readByte();
            _CampaignType = (CampaignType)r.readByte();
            // Group and employee are read as keys of CrmCampaignGroup and Employee respectively.
            _Group = Streaming.ReadKeyStr(r, typeof(CrmCampaignGroup));
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            // Version 1 streams carry no custom bytes, so _CustomFields and userFields keep
            // whatever they held before.
            if (SavedWithVersion >= 2)
            {
                bool sameValue;
                _CustomFields = Streaming.readBytes(_CustomFields, r, out sameValue);
                // A cached unpacked row is dropped when its bytes changed, on internal-use
                // reads, or whenever a row is cached, so the next access unpacks again from
                // _CustomFields.
                if (r.InternalUse || !sameValue || userFields != null)
                    userFields = null;
            }
        }

        #endregion dataentity implementation

        #region TableFieldData implementation
        /// <summary>
        /// With neither a row nor bytes, this returns null without creating a row; with bytes only,
        /// UserField unpacks them first.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields == null ? null : UserField[index];

            return userFields[index];
        }
        public long GetUserFieldInt64(int index)
        {
            // Reads from the row if one exists, else unpacks the bytes through UserField, else
            // calls the typed read on a null row. Every typed getter below follows the same
            // choice.
            return (userFields ?? (_CustomFields == null ? null : UserField))._getInt64(index);
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            return (userFields ?? (_CustomFields == null ? null : UserField))._getDateTime(index);
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return (userFields ?? (_CustomFields == null ? null : UserField))._getDateTimeNull(index);
        }
        public double GetUserFieldDouble(int index)
        {
            return (userFields ?? (_CustomFields == null ? null : UserField))._getDouble(index);
        }
        public float GetUserFieldSingle(int index)
        {
            return (userFields ?? (_CustomFields == null ? null : UserField))._getSingle(index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            return (userFields ?? (_CustomFields == null ? null : UserField))._getBoolean(index);
        }
        public string GetUserFieldString(int index)
        {
            return (userFields ?? (_CustomFields == null ? null : UserField))._getString(index);
        }
        /// <summary>
        /// Each by-name overload resolves the name through GetUserFieldIndex and then defers to the
        /// index overload of the same type.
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
        /// When no row exists and there are no bytes, a default value (0 here) is not stored, so a
        /// record without user fields does not gain a row just to hold it. Any other value, or
        /// existing bytes, makes UserField unpack first. Each typed setter below uses this rule
        /// with its own default: DateTime.MinValue, null, 0, 0.0f, false, or a null or empty
        /// string.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != DateTime.MinValue || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != null || _CustomFields != null)
                    UserField.setValue(index, value);
            }

        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0.0f || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public int UserFieldTableId()
        {
            return CrmCampaign.CLASSID;
        }
        /// <summary>
        /// Definitions are looked up per company, so _CompanyId must be set before packing or
        /// indexing fields.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CrmCampaign.CLASSID);
        }
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CrmCampaign.CLASSID, Name);
        }
        /// <summary>
        /// Both GetUserField and SetUserField go through UserField, so even a read by name unpacks
        /// the bytes into a row.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CrmCampaign.CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CrmCampaign.CLASSID, UserField, Name, value);
        }
        /// <summary>
        /// Always unpacks through UserField, unlike the typed setters, which skip defaults.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        #region script support

        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <summary>
        /// Resolves the key stored as a string at the index, through a force-loaded lookup for this
        /// company.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces both forms with a row built from the values, and clears the bytes so that
        /// saveFields packs this row.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        #endregion

        /// <summary>
        /// Unpacks lazily. After the first get, the row is the only copy until loadFields reads new
        /// bytes or SetUserFields replaces it. The setter swaps the row without touching
        /// _CustomFields.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
                    _CustomFields = null;
                }
                return userFields;
            }

            set
            {
                userFields = value;
            }
        }
        #endregion TableFieldData implementation

        /// <summary>
        /// The setter assigns only while the id is still 0 and ignores later values. SetMaster,
        /// loadFields and saveFields write the field directly and bypass this rule.
        /// </summary>
        public int CompanyId
        {
            get { return _CompanyId; }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value; }
        }
    }
}

/*
 * Holds a location row that belongs to a warehouse master, streamed in three formats and carrying
 * per-company user-defined fields. User field values live either as raw bytes read from the stream
 * or as an unpacked TableFieldDataRow. The UserField property unpacks the bytes on first use and
 * then drops them, so from then on only the row is kept. Typed getters and setters work by index,
 * and the by-name versions resolve the index through the company's field definitions, so
 * _CompanyId must be set first. Equality and the hash use the row number.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using static Torlatec.Script.parser;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class InvLocation : ITableFieldData, TorlatecChildEntity, TorlatecStreamableEntity, IdKeyName
    {
        /// <summary>
        /// Serves as the streaming class id and also as the table id under which user field
        /// definitions and indexes are looked up.
        /// </summary>
        const int CLASSID = 133;
        /// <summary>
        /// Unpacked user values. This is null until UserField or SetUserFields fills it, and
        /// loadFields clears it when the bytes change.
        /// </summary>
        private TableFieldDataRow userFields;

        private int _CompanyId;
        private short _RowNo;
        public string _Warehouse;
        public string _Location;
        public string _Name;
        public WarehouseType _UseFor;
        public int _Sorting;
        /// <summary>
        /// Packed user field bytes as read from the stream; UserField and SetUserFields set this to
        /// null once they take over.
        /// </summary>
        private byte[] _CustomFields;
        /// <summary>
        /// A location counts as attached to its master once it has a warehouse key.
        /// </summary>
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Warehouse);
        }
        public Type GetMaster()
        {
            return typeof(InvWarehouse);
        }

        /// <summary>
        /// The company id is always copied. Only an InvWarehouse master also supplies the warehouse
        /// key and resets the row number to 0; other master types leave both unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var Master = MasterEntity as InvWarehouse;
            if (Master != null)
            {
                _Warehouse = Master._Warehouse;
                _RowNo = 0;
            }
        }

        public string KeyName
        {
            get { return _Name; }
        }
        public string PropertyOfKeyStr
        {
            get { return "Location"; }
        }
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Locations keep no notes, documents or attachment: these getters return constants and the
        /// setters discard the value.
        /// </summary>
        public bool HasNotes
        {
            get { return false; }
            set { }
        }

        public bool HasDocs
        {
            get { return false; }
            set { }
        }
        public object Attachment { get { return null; } set { } }
        public Type BaseEntityType()
        {
            return typeof(InvLocation);
        }
        /// <summary>
        /// Rows compare by _RowNo when either has one; two rows with 0 are equal only if they are
        /// the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var q1 = obj as InvLocation;
            if (q1 != null)
            {
                if (q1._RowNo != 0 || _RowNo != 0)
                    return _RowNo == q1._RowNo;
            }
            return (object)this == (object)q1;
        }
        public override int GetHashCode()
        {
            return _RowNo;
        }
        /// <summary>
        /// API below 68 gives format 1, 68 through 76 gives format 2 (adds _Sorting), and 77 or
        /// later gives format 3 (adds user fields).
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
            {
                if (ClientAPIVersion < 68)
                    return 1;
                return 2;
            }
            return 3;
        }
        public int ClassId()
        {
            return CLASSID;
        }

        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Warehouse, w);
            Streaming.writeString(_Location, w);
            Streaming.writeString(_Name, w);
            w.write((byte)_UseFor);
            if (SaveVersion >= 2)
                Streaming.writeNum(_Sorting, w);

            // The company id comes from the writer before UserFieldDef runs, because the field
            // definitions are looked up by company; assigning the field here bypasses the set-once
            // CompanyId setter.
            _CompanyId = w.CompanyId;
            // User fields are written only from format 3, either as the packed unpacked row or as
            // the raw bytes.
            var bytes = SaveVersion >= 3 ? userFields?.PackFieldsInStreamingManager(UserFieldDef()) : null;
            if (bytes != null)
            {
                w.writeBytes(bytes);
                bytes.Release();
            }
            else if (SaveVersion >= 3)
                Streaming.writeBytes(_CustomFields, w);
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Formats outside 1 to 3 go to VersionException.Exit. The reads below must keep the
            // order that saveFields writes.
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            _Location = Streaming.readStringClientOrg(r, _Location, 10);
            _Name = Streaming.readStringClientOrg(r, _Name, 40);
            // saveFields writes _UseFor as a single byte, and it is cast back to WarehouseType
            // here.
            _UseFor = (WarehouseType)r.readByte();
            if (SavedWithVersion >= 2)
                _Sorting = Streaming.readNum16Null(r);
            if (SavedWithVersion >= 3)
            {
                bool unchanged;
                // A previously unpacked row is discarded when the reader is for internal use or
                // the bytes changed. Otherwise the unpacked values are kept.
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }

        }

        /// <summary>
        /// Returns null when there are neither unpacked values nor bytes. Otherwise, going through
        /// UserField unpacks the bytes as a side effect.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
            {
                if (_CustomFields != null) return UserField[index];
                return null;
            }
            return userFields[index];
        }

        /// <summary>
        /// When nothing is stored, the typed getters pass a null row, so the result for such a
        /// location comes from the TableFieldDataRowBase helper. When only bytes exist, reaching
        /// UserField unpacks them first.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
            return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public string GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// The name overloads depend on GetUserFieldIndex, which looks up by _CompanyId, so they
        /// need the company to be set.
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
        /// If nothing is stored and the value is the default (0 here), the call does nothing, so no
        /// row gets created for it. Any other value, or existing bytes, goes through UserField and
        /// unpacks them.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (value != 0L || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (value != DateTime.MinValue || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (value != null || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (value != 0d || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (value != 0f || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (value || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        /// <summary>
        /// For strings, both null and empty count as the default that is skipped when nothing is
        /// stored.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else
            {
                if (!String.IsNullOrEmpty(value) || _CustomFields != null) UserField.setValue(index, value);
            }
        }
        public int UserFieldTableId()
        {
            return CLASSID;
        }
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }
        /// <summary>
        /// Unlike the typed setters, GetUserField, SetUserField and SetUserFieldIdx always go
        /// through UserField, so they create the row even on a location without user fields.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }
        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <summary>
        /// The user field at index is read as a string and used as the key of the referenced
        /// record. This overload names the target by table id, and FieldMasterRef names it by type.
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
        /// Replaces all user values with the given array and drops the bytes, so later saves pack
        /// these values.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }
        /// <summary>
        /// The first read builds the row from _CustomFields, which may be null, and from the
        /// company's definitions, then clears the bytes. The setter replaces the row without
        /// touching the bytes.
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

        /// <summary>
        /// RowId maps onto the 16-bit row number, so the setter casts the int to short. KeyStr is
        /// the location code, while KeyName returns _Name.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        public string KeyStr { get { return _Location; } set { _Location = value; } }
        public int CompanyId
        {
            get { return _CompanyId; }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
    }
}

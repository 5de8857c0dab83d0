using Torlatec.ClientTools.DataModel;
using System;
using System.Collections.Generic;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
#if CLIENT_TORLATEC || SERVER_TORLATEC
    [Serializable]
    public class ProjectTask : ITableFieldData, TorlatecChildEntity, IdKeyName, IRowId
    {
        public const int CLASSID = 198;

        int _CompanyId;
        protected internal int _RowId;
        public string _Project;
        public string _Employee, _WorkSpace, _Group, _PayrollCategory, _Task;
        byte _Flags;
        public string _Name;
        public DateTime _StartDate, _EndDate;
        public string _Follows, _Description;
        public Double _Qty, _Amount;
        public Int16 _FromTime, _ToTime;
        byte[] _CustomFields;


        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Project);
        }

        public Type GetMaster()
        {
            return typeof(Project);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as Project;
            if (m != null)
            {
                this._Project = m._Number;
                this._RowId = 0;
            }
        }

        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Task"; } }

        public DateTime UpdatedAt { get; set; }

        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get { return null; } set { } }

        public bool _Blocked { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~(1)) | (value ? 1 : 0)); } }
        public bool _Ended { get { return (_Flags & (1 << 1)) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 1)) | (value ? (1 << 1) : 0)); } }

        #region CustomFields
        TableFieldDataRow userFields;

        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields == null ? null : UserField[index];
            return userFields[index];
        }

        public Int64 GetUserFieldInt64(int index)
        {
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

        public Double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public Single GetUserFieldSingle(int index)
        {
            return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public string GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public Int64 GetUserFieldInt64(string Name)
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

        public Double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(GetUserFieldIndex(Name));
        }

        public Single GetUserFieldSingle(string Name)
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

        public void SetUserFieldInt64(string Name, Int64 value)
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

        public void SetUserFieldDouble(string Name, Double value)
        {
            SetUserFieldDouble(GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldSingle(string Name, Single value)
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

        public void SetUserFieldInt64(int index, Int64 value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }


        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != null || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldDouble(int index, Double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, Single value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != false || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldString(int index, String value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!String.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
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
        /// Gets the value of a UserField with the given Name
        /// </summary>
        /// <param name="Name">The name of the UserField</param>
        /// <returns>The value</returns>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }

        /// <summary>
        /// Sets the value of UserField with the given Name
        /// </summary>
        /// <param name="Name">The name of the UserField</param>
        /// <param name="value"></param>
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }

        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public Torlatec.Common.IdKey FieldMasterRef(int index, Type RefType)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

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
        #endregion

        public Type BaseEntityType()
        {
            return typeof(ProjectTask);
        }
        public override bool Equals(object obj)
        {
            var other = obj as ProjectTask;
            if (other != null && (other._RowId != 0 || _RowId != 0))
                return (_RowId == other._RowId);
            return (this == other);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 70)
                return 1;
            if (ClientAPIVersion < 82)
                return 2;
            if (ClientAPIVersion < 86)
                return 3;
            if (ClientAPIVersion < 88)
                return 4;
            return 5;
        }

        public int ClassId() { return CLASSID; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            ProjectTask orgTask;
            int fieldSet;
            if (SaveVersion >= 5)
            {
                orgTask = w.clientParm as ProjectTask;
                w.clientParm = this;
                fieldSet = 0;
                if (Util.HasValue(_StartDate)) fieldSet |= 1 << 0;
                if (orgTask != null)
                {
                    if (_Project != orgTask._Project) fieldSet |= 1 << 1;
                    if (_PayrollCategory != orgTask._PayrollCategory) fieldSet |= 1 << 2;
                    if (_WorkSpace != orgTask._WorkSpace) fieldSet |= 1 << 3;
                    if (_Employee != orgTask._Employee) fieldSet |= 1 << 4;
                    if (_Group != orgTask._Group) fieldSet |= 1 << 5;
                }
                else
                    fieldSet |= (1 << 1) + (1 << 2) + (1 << 3) + (1 << 4) + (1 << 5);
                if (Util.HasValue(_EndDate)) fieldSet |= 1 << 6;
                if (Util.HasValue(_Qty)) fieldSet |= 1 << 7;
                if (Util.HasValue(_Amount)) fieldSet |= 1 << 8;
                if (_Follows != null) fieldSet |= 1 << 9;
                if (_Description != null) fieldSet |= 1 << 10;
                if (_CustomFields != null || userFields != null) fieldSet |= 1 << 11;
                if (_FromTime != 0) fieldSet |= 1 << 12;
                if (_ToTime != 0) fieldSet |= 1 << 13;
                w.writeNum(fieldSet);
            }
            else
            {
                orgTask = null;
                fieldSet = 1 + 2 + 64;
                if (SaveVersion >= 2)
                    fieldSet += (1 << 9);
                if (SaveVersion >= 3)
                    fieldSet += (1 << 4);
                if (SaveVersion >= 4)
                    fieldSet += 3 << 10;
            }

            w.writeNum(_RowId);
            if (SaveVersion >= 2)
                w.write(_Task);
            else
                w.writeByte0();
            w.write(_Name);
            w.write(_Flags);
            if ((fieldSet & (1 << 0)) != 0) Streaming.writeSmallDate(_StartDate, w);
            if ((fieldSet & (1 << 6)) != 0) Streaming.writeSmallDate(_EndDate, w);
            if ((fieldSet & (1 << 7)) != 0) StreamingManager.writeDouble(_Qty, w);
            if ((fieldSet & (1 << 8)) != 0) Streaming.writeMoneyNotNull(_Amount, w);
            if ((fieldSet & (1 << 12)) != 0) w.writeNum(this._FromTime);
            if ((fieldSet & (1 << 13)) != 0) w.writeNum(this._ToTime);
            if ((fieldSet & (1 << 3)) != 0) w.write(_WorkSpace);
            if ((fieldSet & (1 << 5)) != 0) w.write(_Group);
            if ((fieldSet & (1 << 2)) != 0) w.write(_PayrollCategory);
            if ((fieldSet & (1 << 1)) != 0) w.write(_Project);
            if ((fieldSet & (1 << 9)) != 0) w.write(_Follows);
            if ((fieldSet & (1 << 4)) != 0) w.write(_Employee);
            if ((fieldSet & (1 << 10)) != 0) w.write(_Description);
            if ((fieldSet & (1 << 11)) != 0)
            {
                _CompanyId = w.CompanyId;
                var sm = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                if (sm != null)
                {
                    w.writeBytes(sm);
                    sm.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            ProjectTask orgTask;
            int fieldSet;
            if (SavedWithVersion >= 5)
            {
                if (SavedWithVersion > 5)
                    VersionException.Exit(this, SavedWithVersion);
                orgTask = r.clientParm as ProjectTask ?? this;
                r.clientParm = this;
                fieldSet = (int)r.readNum();
            }
            else
            {
                if (SavedWithVersion < 1)
                    VersionException.Exit(this, SavedWithVersion);
                orgTask = this;
                fieldSet = 1 + 2 + 64;
                if (SavedWithVersion >= 2)
                    fieldSet += (1 << 9);
                if (SavedWithVersion >= 3)
                    fieldSet += (1 << 4);
                if (SavedWithVersion >= 4)
                    fieldSet += 3 << 10;
            }

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            if (SavedWithVersion >= 2)
                _Task = Streaming.readStringClientOrg(r, _Task, 30);
            else
                r.readNum();
            _Name = Streaming.readStringClientOrg(r, _Name, 30);
            _Flags = r.readByte();
            if ((fieldSet & (1 << 0)) != 0) _StartDate = Streaming.readSmallDateNull(r);
            if ((fieldSet & (1 << 6)) != 0) _EndDate = Streaming.readSmallDateNull(r);
            if ((fieldSet & (1 << 7)) != 0) _Qty = StreamingManager.readDouble(r);
            if ((fieldSet & (1 << 8)) != 0) _Amount = Streaming.readMoney(r);
            if ((fieldSet & (1 << 12)) != 0) _FromTime = Streaming.readNum16Null(r);
            if ((fieldSet & (1 << 13)) != 0) _ToTime = Streaming.readNum16Null(r);
            if ((fieldSet & (1 << 3)) != 0)
                _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
            else
                _WorkSpace = orgTask._WorkSpace;
            if ((fieldSet & (1 << 5)) != 0)
                _Group = Streaming.ReadKeyStr(r, typeof(PrTaskGroup));
            else
                _Group = orgTask._Group;
            if ((fieldSet & (1 << 2)) != 0)
                _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory));
            else
                _PayrollCategory = orgTask._PayrollCategory;
            if ((fieldSet & (1 << 1)) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = orgTask._Project;
            if ((fieldSet & (1 << 9)) != 0)
                _Follows = r.readString(_Follows);
            else
                _Follows = null;
            if ((fieldSet & (1 << 4)) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = orgTask._Employee;
            if ((fieldSet & (1 << 10)) != 0) _Description = Streaming.readStringClientOrg(r, _Description, 1000);
            if ((fieldSet & (1 << 11)) != 0)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
        }

        public ProjectTask() { }

        public string KeyStr { get { return _Task; } set { _Task = value; } }
        public int CompanyId { 
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
#endif
}

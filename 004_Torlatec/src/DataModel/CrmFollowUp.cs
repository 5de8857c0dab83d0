/*
 * Holds one follow-up record, with its dates, text, action, probability, amount and user name,
 * tied to a company and linked to an account, prospect, contact, project or campaign. SetMaster
 * fills that link from whichever parent entity it is given. saveFields and loadFields stream the
 * fields in one fixed, versioned order. User-defined fields live either as packed bytes or as an
 * unpacked TableFieldDataRow. They are unpacked lazily on first use through UserField, and the
 * class keeps only one of the two forms filled where it can.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using static Torlatec.Script.parser;
using Newtonsoft.Json;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    [Serializable]
    public class CrmFollowUp : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, ITableFieldData, IRowId, ObjectWithUserDefinedFields
    {
        /// <summary>
        /// Serves both as the streaming class id and as the user-field table id; together with
        /// _CompanyId it selects which user-field definitions apply.
        /// </summary>
        private const int CLASSID = 185;

        #region Variables
        /// <summary>
        /// Unpacked user-field row, null until UserField is read or SetUserFields is called; while
        /// non-null, saveFields packs from it and ignores _CustomFields.
        /// </summary>
        private TableFieldDataRow userFields;
        private int _CompanyId;
        /// <summary>
        /// Drives Equals and GetHashCode; SetMaster resets it to 0 for most parent types so the
        /// record counts as unsaved.
        /// </summary>
        protected internal int _RowId;
        public int _Campaign;
        public int _OfferNumber;
        public CrmCampaignMemberType _DCType;
        public int _Uid;
        public DateTime _Created;
        public DateTime _FollowUp;
        public DateTime _Ended;
        public DateTime _UpdatedAt;
        public FollowUpAction _Action;
        public byte _Probability;
        public string _Group;
        public string _Employee;
        public string _Account;
        public string _UserName;
        public string _Text;
        public double _Amount;
        /// <summary>
        /// Packed user-field bytes as read from the stream; the UserField getter clears them once
        /// it has built the row from them.
        /// </summary>
        private byte[] _CustomFields;
        #endregion

        public bool MasterIsSet() { return true; }

        #region master
        public Type GetMaster()
        {
            return typeof(Company);
        }

        /// <summary>
        /// Copies the company id, then fills the link from the first type check that matches, in
        /// the order account, order, prospect, contact, campaign member, project, campaign; any
        /// other type only sets the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as DCAccount;
            if (m != null)
            {
                _Account = m._Account;
                // The account's own type code goes through int into the member-type enum
                // unchanged.
                _DCType = (CrmCampaignMemberType)(int)m.__DCType();
                _RowId = 0;
                return;
            }
            var order = MasterEntity as DCOrder;
            if (order != null)
            {
                // Orders with type code 3 also copy the order number and total into _OfferNumber
                // and _Amount.
                var type = order.__DCType();
                if (type == 3)
                {
                    _OfferNumber = order._OrderNumber;
                    _Amount = order._OrderTotal;
                }
                // Example: a type-3 order with _Prospect 42 links to prospect "42" and leaves
                // _Employee as it was; with _Prospect 0 and _ContactRef 7 it links to contact "7";
                // with both 0 it links to the order's debtor account; the last two cases also copy
                // the employee.
                if (type == 3 && order._Prospect != 0)
                {
                    _Account = NumberConvert.ToString(order._Prospect);
                    _DCType = CrmCampaignMemberType.Prospect;
                }
                else
                {
                    // For type codes other than 3, the order's account key is used and the code is
                    // cast straight into the member-type enum.
                    _Account = order._DCAccount;
                    if (type == 3)
                    {
                        if(order._ContactRef != 0)
                        {
                            _DCType = CrmCampaignMemberType.Contact;
                            _Account = NumberConvert.ToString(order._ContactRef);
                        }
                        else
                            _DCType = CrmCampaignMemberType.Debtor;
                    }
                    else
                        _DCType = (CrmCampaignMemberType)type;
                    _Employee = order._Employee;
                }
                _RowId = 0;
                return;
            }
            var prospect = MasterEntity as CrmProspect;
            if (prospect != null)
            {
                _Account = NumberConvert.ToString(prospect.RowId);
                _DCType = CrmCampaignMemberType.Prospect;
                _RowId = 0;
                return;
            }
            var cc = MasterEntity as Contact;
            if (cc != null)
            {
                _Account = NumberConvert.ToString(cc.RowId);
                _DCType = CrmCampaignMemberType.Contact;
                _RowId = 0;
                return;
            }
            // A campaign member supplies campaign, type and account together and, unlike the other
            // branches, leaves _RowId unchanged.
            var cm = MasterEntity as CrmCampaignMember;
            if (cm != null)
            {
                _DCType = cm._DCType;
                _Campaign = cm._Campaign;
                _Account = cm._Account;
                return;
            }
            var project = MasterEntity as Project;
            if (project != null)
            {
                _Account = project._Number;
                _DCType = CrmCampaignMemberType.Project;
                _RowId = 0;
                return;
            }
            // A campaign sets only _Campaign and keeps any account link already present.
            var c = MasterEntity as CrmCampaign;
            if (c != null)
                _Campaign = c.RowId;
        }

        #endregion

        /// <summary>
        /// Records with a row id compare by id alone; two unsaved records (both ids 0) fall back to
        /// the base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var from = obj as CrmFollowUp;
            if (from != null && (from._RowId != 0 || _RowId != 0))
                return _RowId == from._RowId;

            return base.Equals(obj);
        }

        /// <summary>
        /// Matches Equals for stored records; every unsaved record hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        public Type BaseEntityType()
        {
            return typeof(CrmFollowUp);
        }

        #region methods

        #region saveload
        /// <summary>
        /// Clients below API version 70 get format 3, which omits _UpdatedAt and _OfferNumber;
        /// newer clients get format 4.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return (ClientAPIVersion < 70) ? 3 : 4;
        }
        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Field order must match loadFields exactly, including the version-4 pair after _Campaign
        /// and the account key that is written only when _DCType is not None.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeNum(_Uid);
            StreamingManager.writeSmallDateTime(_Created, w);
            StreamingManager.writeSmallDateTime(_FollowUp, w);
            Streaming.writeSmallDate(_Ended, w);
            w.write(_Text);
            Streaming.writeNum(_Campaign, w);
            if (SaveVersion >= 4)
            {
                StreamingManager.writeSmallDateTime(_UpdatedAt, w);
                Streaming.writeNum(_OfferNumber, w);
            }
            w.writeByte(_Probability);
            Streaming.writeMoney(_Amount, w);
            w.write(_UserName);
            w.writeByte((byte)_Action);
            w.write(_Group);
            w.write(_Employee);
            w.writeByte((byte)_DCType);
            if (_DCType != CrmCampaignMemberType.None)
                w.write(_Account);

            // The writer's company id is taken before UserFieldDef runs, because the definitions
            // are looked up by _CompanyId.
            _CompanyId = w.CompanyId;
            // An unpacked row is repacked against the current definitions, and its buffer is
            // released after writing; otherwise the packed bytes are written as they are, so
            // saving never forces an unpack.
            var mBuf = userFields?.PackFieldsInStreamingManager(UserFieldDef());
            if (mBuf != null)
            {
                w.writeBytes(mBuf);
                mBuf.Release();
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Accepts only formats 3 and 4; any other version goes to VersionException.Exit.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 3 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Uid = (int)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _FollowUp = Streaming.readSmallDateTimeNull(r);
            _Ended = Streaming.readSmallDateNull(r);
            _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            _Campaign = Streaming.readNum32Null(r);
            // Format-3 streams carry no _UpdatedAt or _OfferNumber, so those fields keep their
            // previous values.
            if (SavedWithVersion >= 4)
            {
                _UpdatedAt = Streaming.readSmallDateTimeNull(r);
                _OfferNumber = Streaming.readNum32Null(r);
            }

            _Probability = r.readByte();
            _Amount = Streaming.readMoneyNull(r);

            // When no name is read, the previous name stays if _Uid is set and is cleared if _Uid
            // is 0.
            var UserName = r.readString(_UserName, 100);
            if (UserName != null)
                _UserName = UserName;
            else if (_Uid == 0)
                _UserName = null;
            _Action = (FollowUpAction)r.readByte();
            _Group = Streaming.ReadKeyStr(r, typeof(CrmFollowUpGroup));
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _DCType = (CrmCampaignMemberType)r.readByte();
            // Debtor, creditor and project links are read as key strings of those types. None
            // reads nothing and keeps _Account. Every other type reads a plain string with a limit
            // argument of 100.
            switch (_DCType)
            {
                case CrmCampaignMemberType.Debtor: _Account = Streaming.ReadKeyStr(r, typeof(Debtor)); break;
                case CrmCampaignMemberType.Creditor: _Account = Streaming.ReadKeyStr(r, typeof(Creditor)); break;
                case CrmCampaignMemberType.Project: _Account = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Project)); break;
                case CrmCampaignMemberType.None: break;
                default: _Account = r.readString(_Account, 100); break;
            }

            // The unpacked row is dropped if the reader is for internal use, if the bytes changed,
            // or if packed bytes are present, so the next UserField access unpacks them; otherwise
            // a row built earlier survives.
            _CustomFields = Streaming.readBytes(_CustomFields, r, out var unchanged);
            if (r.InternalUse || !unchanged || _CustomFields != null)
                userFields = null;
        }
        #endregion

        #region UserFields

        /// <summary>
        /// Reads from the row if present and unpacks on demand if only bytes exist; it returns null
        /// when the record has neither.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }
        /// <summary>
        /// The typed getters pass null to the TableFieldDataRowBase helpers when there is neither a
        /// row nor bytes, so reading never creates a row for an empty record.
        /// </summary>
        public long GetUserFieldInt64(int index)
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
        public string GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// Name overloads resolve the index from the company's definitions for CLASSID, then use
        /// the index-based versions.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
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
        /// With no row and no bytes, writing the type's default is skipped, so an empty record
        /// stays empty; any other value makes UserField create the row. For example,
        /// SetUserFieldInt64(2, 0) on a fresh record does nothing, while SetUserFieldInt64(2, 5)
        /// builds the row and stores 5.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0L || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same rule, with DateTime.MinValue as the default.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Here a null value is the default that is skipped.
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
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0f || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Null and empty strings both count as the default here.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public int UserFieldTableId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Depends on _CompanyId being set before the call.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        #region cache
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }
        /// <summary>
        /// Both pass UserField, so they unpack the bytes even for a read.
        /// </summary>
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }
        #endregion
        /// <summary>
        /// Goes through UserField, so it always unpacks, even for a default value.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Treats the string in user field index as a key and resolves it through GetRefForceLoad
        /// for the company and the given table or type.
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
        /// Replaces the user fields wholesale and discards any packed bytes, so the next save packs
        /// from Values.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }
        /// <summary>
        /// Values will be loaded if needed
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                // delay load fields
                if (userFields == null)
                {
                    // Builds the row from the packed bytes (possibly null) and the company's
                    // definitions, then drops the bytes so the row is the only copy.
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
                    _CustomFields = null;
                }
                return userFields;
            }
            // Assigns the row directly and leaves _CustomFields as it is.
            set
            {
                userFields = value;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Only the first non-zero assignment takes effect, so a record keeps the company it was
        /// loaded or linked under.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }

    }
}

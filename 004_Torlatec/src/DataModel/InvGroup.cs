/*
 * Holds one inventory group record for a company: a group key and name, a tariff number and
 * country of origin, three booleans packed into one flag byte, and many string keys that point to
 * GL accounts, VAT codes, a number series, a duty group and a category. saveFields writes the
 * record to a versioned binary stream and loadFields reads it back. Version maps a client API
 * version to a format number from 2 to 8, and loadFields accepts only that range. User-defined
 * fields are kept either as raw bytes from the stream or as a parsed row, which the UserField
 * property builds on first use.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.DataModel;
namespace Torlatec.DataModel
{
    public class InvGroup : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        /// <summary>
        /// The same value serves as the streaming class id and as the user-field table id, so field
        /// definitions are looked up under 22.
        /// </summary>
        const int CLASSID = 22;
        /// <summary>
        /// Parsed user-field row. When it is set, it takes priority over _CustomFields for reads,
        /// writes and saving. When it is null, the row is built from the bytes on demand.
        /// </summary>
        TableFieldDataRow userFields;
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Company))]
        int _CompanyId;
        /// <summary>
        /// Stored as a short. RowId truncates any wider value: for example, 70000 becomes 4464.
        /// </summary>
        short _RowNo;

        public string _Group, _Name;
        public string _TariffNumber;
        public CountryCode _CountryOfOrigin;
        /// <summary>
        /// Only bits 2, 4 and 8 are read by the boolean properties below, but the whole byte is
        /// streamed, so any other bits pass through unchanged.
        /// </summary>
        byte _Flags;
        public string _InvReceipt;
        public string _RevenueAccount;
        public string _RevenueAccount1;
        public string _RevenueAccount2;
        public string _RevenueAccount3;
        public string _RevenueAccount4;
        public string _PurchaseAccount;
        public string _PurchaseAccount1;
        public string _PurchaseAccount2;
        public string _PurchaseAccount3;
        public string _PurchaseAccount4;
        public string _CostAccount;
        public string _InvAccount;
        public string _SalesVat;
        public string _SalesVat1;
        public string _SalesVat2;
        public string _SalesVat3;
        public string _SalesVat4;
        public string _PurchaseVat;
        public string _PurchaseVat1;
        public string _PurchaseVat2;
        public string _PurchaseVat3;
        public string _PurchaseVat4;
        public string _BomIssue;
        public string _BomReceipt;
        public string _BomIncreaseValue;
        public string _ProfitLossPurchase;
        public string _JournalOffset;
        public string _AutoNumber;
        public string _LossProfit;
        public string _Revaluation;
        public string _DutyGroup;
        public string _PrCategory;
        /// <summary>
        /// Raw user-field bytes as read from the stream. Saving writes them back only when no
        /// parsed row exists.
        /// </summary>
        byte[] _CustomFields;

        /// <summary>
        /// Takes the company from the master entity and resets the row number to 0. The field is
        /// written directly, so the zero-only rule of the CompanyId setter does not apply. A null
        /// master leaves the record unchanged.
        /// </summary>
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                RowId = 0;
            }
        }

        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }

        public string KeyStr { get { return _Group; } set { _Group = value; } }
        public string KeyName { get { return _Name; } }
        /// <summary>
        /// Reports the property name behind KeyStr, which is the group code.
        /// </summary>
        public string PropertyOfKeyStr { get { return "Group"; } }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Notes and documents are always reported as absent, and both setters discard their value.
        /// </summary>
        public bool HasNotes { get { return false; } set {} }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment {get;set;}

        /// <summary>
        /// Each flag clears its bit and then ORs it back in. For example, with _Flags = 6, _Default
        /// and _UseFirstIfBlank read true. Setting _Default to false gives 6 &amp; ~2 = 4.
        /// </summary>
        public bool _Default { get { return ((_Flags & 2) != 0); } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }
        public bool _UseFirstIfBlank { get { return ((_Flags & 4) != 0); } set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); } }
        public bool _PostCostOfGoodSoldOnService { get { return ((_Flags & 8) != 0); } set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); } }

        private static readonly System.Type _type=typeof(InvGroup);
        public Type BaseEntityType() { return _type; }
        /// <summary>
        /// When either record has a non-zero row number, only the row numbers are compared. When
        /// both are 0 (not yet numbered), only the same instance counts as equal. A non-InvGroup
        /// argument casts to null and compares false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var o = obj as InvGroup;
            if (o != null)
            {
                if (o._RowNo != 0 || _RowNo != 0)
                return _RowNo == o._RowNo;
            }
            return this == o;
        }
        /// <summary>
        /// Hashing by row number is consistent with Equals, but all unnumbered records share hash
        /// 0.
        /// </summary>
        public override int GetHashCode() { return (int)_RowNo; }
        /// <summary>
        /// Maps the client API version to a stream format: below 62 gives 2, 62–63 gives 3, 64–79
        /// gives 4, 80–82 gives 5, 83–85 gives 6, 86–87 gives 7, and 88 or above gives 8. For
        /// example, 81 returns 5.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 88)
            {
                if (ClientAPIVersion < 86)
                {
                    if (ClientAPIVersion < 83)
                    {
                        if (ClientAPIVersion < 80)
                        {
                            if (ClientAPIVersion < 64)
                            {
                                if (ClientAPIVersion < 62)
                                    return 2;
                                return 3;
                            }
                            return 4;
                        }
                        return 5;
                    }
                    return 6;
                }
                return 7;
            }
            return 8;
        }
        
        public int ClassId() { return CLASSID; }
        /// <summary>
        /// Only the tariff/country pair and the raw custom-field bytes depend on SaveVersion. Every
        /// account and VAT key after the flags is written in this fixed order whatever the version.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Group);
            w.write(_Name);
            w.writeByte(_Flags);
            if (SaveVersion >= 3)
            {
                w.write(_TariffNumber);
                w.writeByte((byte)_CountryOfOrigin);
            }
            Streaming.writeString(_RevenueAccount, w);
            Streaming.writeString(_RevenueAccount1, w);
            Streaming.writeString(_RevenueAccount2, w);
            Streaming.writeString(_RevenueAccount3, w);
            Streaming.writeString(_RevenueAccount4, w);

            Streaming.writeString(_PurchaseAccount, w);
            Streaming.writeString(_PurchaseAccount1, w);
            Streaming.writeString(_PurchaseAccount2, w);
            Streaming.writeString(_PurchaseAccount3, w);
            Streaming.writeString(_PurchaseAccount4, w);

            Streaming.writeString(_CostAccount, w);
            Streaming.writeString(_InvAccount, w);
            Streaming.writeString(_SalesVat, w);
            Streaming.writeString(_SalesVat1, w);
            Streaming.writeString(_SalesVat2, w);
            Streaming.writeString(_SalesVat3, w);
            Streaming.writeString(_SalesVat4, w);
            Streaming.writeString(_PurchaseVat, w);
            Streaming.writeString(_PurchaseVat1, w);
            Streaming.writeString(_PurchaseVat2, w);
            Streaming.writeString(_PurchaseVat3, w);
            Streaming.writeString(_PurchaseVat4, w);
            Streaming.writeString(_InvReceipt, w);
            Streaming.writeString(_BomIssue, w);
            Streaming.writeString(_BomReceipt, w);
            Streaming.writeString(_BomIncreaseValue, w);
            Streaming.writeString(_JournalOffset, w);
            Streaming.writeString(_AutoNumber, w);
            Streaming.writeString(_DutyGroup, w);
            Streaming.writeString(_LossProfit, w);
            Streaming.writeString(_Revaluation, w);
            Streaming.writeString(_PrCategory, w);
            Streaming.writeString(_ProfitLossPurchase, w);

            // The company is taken from the writer before user fields are packed, because
            // UserFieldDef looks up the field definitions by _CompanyId.
            _CompanyId = w.CompanyId;

            if (userFields != null)
            {
                // The packed manager is written and then released. If packing yields nothing, a
                // single zero byte is written, regardless of SaveVersion.
                var mgr = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (mgr != null)
                {
                    w.writeBytes(mgr);
                    mgr.Release();
                }
                else
                    w.writeByte0();
            }
            else
            {
                // With no parsed row, the stored bytes are passed through unchanged, but only for
                // format 5 and up.
                if (SaveVersion >= 5)
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        /// <summary>
        /// Any format outside 2..8 is handed to VersionException.Exit before anything is read.
        /// </summary>
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 8)
               VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // Looks up the cached copy of this record by company, type and row number, and falls
            // back to this instance. The read calls below receive that copy's current values, as
            // do the custom-field bytes.
            var _obj = (InvGroup)Company.GetRecordFromCache(_CompanyId, typeof(InvGroup), (int)_RowNo)?? this;
            // The limits 20, 30 and 12 are passed along with each text field read.
            _Group = Streaming.readString(r, _obj._Group, 20);
            _Name = Streaming.readString(r, _obj._Name, 30);
            _Flags = r.readByte();
            if (SavedWithVersion >= 3)
            {
                _TariffNumber = Streaming.readString(r, _obj._TariffNumber, 12);
                // The country code travels as a single byte cast to the enum.
                _CountryOfOrigin = (CountryCode)r.readByte();
            }
            // Each key is read with the type of the table it refers to: GLAccount for accounts,
            // GLVat for VAT codes.
            _RevenueAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount1 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount3 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount4 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _PurchaseAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _PurchaseAccount1 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _PurchaseAccount2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _PurchaseAccount3 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _PurchaseAccount4 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _CostAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _InvAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _SalesVat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _SalesVat1 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _SalesVat2 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _SalesVat3 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _SalesVat4 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _PurchaseVat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _PurchaseVat1 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _PurchaseVat2 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _PurchaseVat3 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _PurchaseVat4 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _InvReceipt = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _BomIssue = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _BomReceipt = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _BomIncreaseValue = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _JournalOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            
            // Later keys are read only from newer formats, and keys not read keep their previous
            // values. For example, format 6 reads AutoNumber, DutyGroup, LossProfit and
            // Revaluation, but not PrCategory or ProfitLossPurchase.
            if (SavedWithVersion >= 4)
                _AutoNumber = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            if (SavedWithVersion >= 6)
                _DutyGroup = Streaming.ReadKeyStr(r, typeof(InvDutyGroup));
            if (SavedWithVersion >= 5)
            {
                _LossProfit = Streaming.ReadKeyStr(r, typeof(GLAccount));
                _Revaluation = Streaming.ReadKeyStr(r, typeof(GLAccount));
                if (SavedWithVersion >= 7)
                {
                    _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
                    if (SavedWithVersion >= 8)
                        _ProfitLossPurchase = Streaming.ReadKeyStr(r, typeof(GLAccount));
                }
            }
        
            if (SavedWithVersion >= 5)
            {
                bool unchanged;
                // The cached copy's bytes are supplied, and the out flag reports whether the bytes
                // read equal them.
                _CustomFields = Streaming.readBytes(_obj._CustomFields, r, out unchanged);
                // The cached record's parsed row is reused only when the bytes are
                // unchanged and the reader is not for internal use. Otherwise the row is dropped, so
                // UserField rebuilds it from _CustomFields on demand.
                if (unchanged && !r.InternalUse)
                    userFields = _obj.userFields;
                else
                    userFields = null;
            }
        }

        /// <summary>
        /// A new record starts with company 0, so the first assignment through CompanyId takes
        /// effect.
        /// </summary>
        public InvGroup() {}

        /// <summary>
        /// Assigned only while the company is still 0, so later assignments are ignored. SetMaster,
        /// saveFields and loadFields bypass this by writing the field directly.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

#region User-fields

        /// <summary>
        /// Reads from the parsed row when there is one. If only raw bytes exist, UserField parses
        /// and caches them first. With neither, null is returned and no row is created.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
            {
                if (_CustomFields != null)
                    return UserField[index];
                return null;
            }
            return userFields[index];
        }

        /// <summary>
        /// Each typed getter passes the parsed row, a freshly parsed row if bytes exist, or null
        /// when the record has no user fields at all.
        /// </summary>
        public long GetUserFieldInt64(int index){return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);}

        public DateTime GetUserFieldDateTime(int index){return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);}

        public DateTime? GetUserFieldDateTimeNull(int index){return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);}

        public double GetUserFieldDouble(int index){return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);}

        public float GetUserFieldSingle(int index){return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);}

        public bool GetUserFieldBoolean(int index){return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);}

        public string GetUserFieldString(int index){return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);}

        /// <summary>
        /// The name-based overloads resolve the index through GetUserFieldIndex, using this
        /// record's company and table id.
        /// </summary>
        public long GetUserFieldInt64(string Name){ return GetUserFieldInt64(GetUserFieldIndex(Name));}

        public DateTime GetUserFieldDateTime(string Name){ return GetUserFieldDateTime(GetUserFieldIndex(Name));}

        public DateTime? GetUserFieldDateTimeNull(string Name){ return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));}

        public double GetUserFieldDouble(string Name){ return GetUserFieldDouble(GetUserFieldIndex(Name));}

        public float GetUserFieldSingle(string Name){ return GetUserFieldSingle(GetUserFieldIndex(Name));}

        public bool GetUserFieldBoolean(string Name){ return GetUserFieldBoolean(GetUserFieldIndex(Name));}

        public string GetUserFieldString(string Name){ return GetUserFieldString(GetUserFieldIndex(Name));}

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }

        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }

        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }

        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }

        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }

        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }

        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// Writes into the parsed row when present. Otherwise a row is created through UserField
        /// only if the value is non-default or raw bytes exist. For example, setting 0 on a record
        /// with no user fields leaves it without a row, so saving still writes no row data.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            // DateTime.MinValue counts as the default here, so it alone never creates a row.
            if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            // A null date counts as the default, so it never creates a row on its own.
            if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            // False is the default, so only true creates a row when none exists.
            if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
            {
                userFields.setValue(index, value);
                return;
            }
            // Null and empty strings are both treated as the default, so they never create a row
            // on their own.
            if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public int UserFieldTableId() { return CLASSID; }
        /// <summary>
        /// The definitions depend on _CompanyId, so the company must be set before they are
        /// fetched.
        /// </summary>
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }
        /// <summary>
        /// Both name-based accessors go through UserField, which builds the row even for a plain
        /// read.
        /// </summary>
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }
        /// <summary>
        /// Unlike the typed setters, this always builds the row first, even for a default value.
        /// </summary>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        public IEnumerable<Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <summary>
        /// The user field's string value is used as the key of the referenced record, which is
        /// found and loaded for this company.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId) { return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index)); }
        public IdKey FieldMasterRef(int index, Type RefType) { return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index)); }
        /// <summary>
        /// Replaces the parsed row with the given values. _CustomFields is left as it was, but
        /// saving uses the row while it exists.
        /// </summary>
        public void SetUserFields(object[] Values) { userFields = new Torlatec.DataModel.TableFieldDataRow(Values); }

        /// <summary>
        /// The getter parses _CustomFields once for this company and table and caches the result.
        /// Setting null discards the row, so the next read builds it again from the bytes.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                return userFields ?? (userFields = new Torlatec.DataModel.TableFieldDataRow(_CustomFields, _CompanyId, CLASSID));
            }
            set
            {
                userFields = value;
            }
        }
#endregion
    }
}

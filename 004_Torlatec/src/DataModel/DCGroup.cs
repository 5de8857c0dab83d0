/*
 * Defines the abstract group record that debtor and creditor groups share. It holds a key, a name,
 * packed flag bits, account, VAT and series key strings, and user-defined fields. saveFields and
 * loadFields stream these fields in one fixed order, and later fields are gated by a format
 * version that Version derives from the client API version. loadFields takes default values and
 * custom-field bytes from a cached record with the same row number. User fields are kept either as
 * raw bytes or as a parsed row that is built lazily. The subclass type code chooses the class id,
 * the related lookup types, equality and the hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using static Torlatec.Script.parser;

namespace Torlatec.DataModel
{
    [System.Serializable]
    public abstract class DCGroup : TorlatecStreamableEntity, ITableFieldData
    {
        /// <summary>
        /// Parsed user-field row. It stays null until UserField, SetUserFields or loadFields sets
        /// it. When non-null it takes precedence over _CustomFields in the getters, the setters and
        /// saveFields.
        /// </summary>
        private TableFieldDataRow userFields;

        /// <summary>
        /// Type code returned by the base __DCType; DebtorGroup and CreditorGroup override it with
        /// 1 and 2.
        /// </summary>
        private const byte _DCType = 0;
        /// <summary>
        /// Company id that keys the cache lookup and the field-definition lookups. SetMaster,
        /// saveFields and loadFields assign it directly, bypassing the one-time CompanyId setter.
        /// </summary>
        private int _CompanyId;
        /// <summary>
        /// Row number stored as a short. When it is zero on both sides, Equals falls back to
        /// reference identity.
        /// </summary>
        private short _RowNo;
        
        public string _Group; // Id
        public string _Name; // Name
        /// <summary>
        /// Bit field behind the six boolean properties below, serialized as a single byte.
        /// </summary>
        byte _Flags;
        public byte _PriceGroup; // PriceGroup
        public double _PaymentFee; // PaymentFee
        public string _PriceList; // PriceList
        public string _AutoNumber; // AutoNumber
        public string _LayoutGroup; // LayoutGroup
        public string _ItemNameGroup; // ItemNameGroup
        public string _InvoiceSerie; // InvoiceSerie

        public string _SummeryAccount; // SummeryAccount
        public string _RevenueAccount; // RevenueAccount
        public string _RevenueAccount1; // RevenueAccount1
        public string _RevenueAccount2; // RevenueAccount2
        public string _RevenueAccount3; // RevenueAccount3
        public string _RevenueAccount4; // RevenueAccount4
        public string _EndDiscountAccount; // EndDiscountAccount
        public string _DiscountAccount; // DiscountAccount
        public string _DiscountAccountOffset; // DiscountAccountOffset
        public string _SettlementDiscountAccount; // SettlementDiscountAccount
        public string _CurrencyAdjustment; // CurrencyAdjustment
        public string _Vat; // Vat
        public string _Vat1; // Vat1
        public string _Vat2; // Vat2
        public string _Vat3; // Vat3
        public string _Vat4; // Vat4
        public string _VatOpr; // VatOpr
        public string _VatOpr1; // VatOpr1
        public string _VatOpr2; // VatOpr2
        public string _VatOpr3; // VatOpr3
        public string _VatOpr4; // VatOpr4
        /// <summary>
        /// Raw serialized user-field bytes. UserField parses them on demand, and saveFields writes
        /// them back unchanged when no parsed row exists.
        /// </summary>
        byte[] _CustomFields; // CustomFields
        
        /// <summary>
        /// Takes the company id from the master and resets the row number to 0. A null master
        /// leaves both fields unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity) {
            if (MasterEntity != null) {
                _CompanyId = MasterEntity.CompanyId;
                _RowNo = 0;
            }
        }

        internal virtual byte __DCType() { return _DCType; }

        /// <summary>
        /// The setter casts to short, so out-of-range values wrap; for example, 40000 becomes
        /// -25536.
        /// </summary>
        public int RowId {
            get { return _RowNo; }
            set { _RowNo = (short)value; }
        }
        public string KeyStr {
            get { return _Group; }
            set {
                _Group = value;
            }
        }
        public string KeyName {
            get { return _Name; }
        }

                /// <summary>
                /// Name of the property whose value KeyStr exposes.
                /// </summary>
                public string PropertyOfKeyStr {
            get { return "Group"; }
        }

        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Both always read false and their setters discard the value.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }



        /// <summary>
        /// Each property reads one bit, and its setter clears that bit before ORing it back in. For
        /// example, with _Flags = 5, setting _Default to true gives 7.
        /// </summary>
        public bool _RevenueFollowDC { get { return (_Flags & (byte)1) != 0; } set { _Flags = (byte)((_Flags & ~(byte)1) | (value ? (byte)1 : (byte)0)); } }
        public bool _Default { get { return (_Flags & (byte)2) != 0; } set { _Flags = (byte)((_Flags & ~(byte)2) | (value ? (byte)2 : (byte)0)); } }
        public bool _UseFirstIfBlank { get { return (_Flags & (byte)4) != 0; } set { _Flags = (byte)((_Flags & ~(byte)4) | (value ? (byte)4 : (byte)0)); } }
        /// <summary>
        /// The logic is inverted here: a clear bit 8 means true, so a zero flags byte reads as
        /// true. Setting the property to false sets bit 8.
        /// </summary>
        public bool _CompressPosting { get { return (_Flags & (byte)8) == 0; } set { _Flags = (byte)((_Flags & ~(byte)8) | (!value ? (byte)8 : (byte)0)); } }
        public bool _ExemptDuty { get { return (_Flags & (byte)16) != 0; } set { _Flags = (byte)((_Flags & ~(byte)16) | (value ? (byte)16 : (byte)0)); } }
        public bool _MandatoryItem { get { return (_Flags & (byte)32) != 0; } set { _Flags = (byte)((_Flags & ~(byte)32) | (value ? (byte)32 : (byte)0)); } }
        
        /// <summary>
        /// When either row number is non-zero, two groups are equal only if both row and type code
        /// match, so a debtor and a creditor group with the same row differ. Otherwise, including
        /// when obj is null or not a DCGroup, reference equality decides.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as DCGroup;
            if (other != null && (other._RowNo != 0 || _RowNo != 0))
                return (_RowNo == other._RowNo && __DCType() == other.__DCType());
            return ReferenceEquals(this, other);
        }
        /// <summary>
        /// Row times type code times 1024; for example, row 3 with type 2 gives 6144. Any record
        /// with row 0 or type code 0 hashes to 0, which is consistent with Equals.
        /// </summary>
        public override int GetHashCode() {
            return _RowNo * (__DCType() * 1024);
        }
        /// <summary>
        /// Maps a client API version to a stream format version from 2 to 9; for example, 86 gives
        /// 8 and 63 gives 2. This matches the range loadFields accepts.
        /// </summary>
        public int Version(int ClientAPIVersion) {
            if (ClientAPIVersion >= 87) return 9;
            if (ClientAPIVersion >= 85) return 8;
            if (ClientAPIVersion >= 80) return 7;
            if (ClientAPIVersion >= 78) return 6;
            if (ClientAPIVersion >= 73) return 5;
            if (ClientAPIVersion >= 70) return 4;
            if (ClientAPIVersion >= 64) return 3;
            return 2;
        }
        /// <summary>
        /// Class id 55 for type code 2 and 54 otherwise. It also serves as the user-field table id
        /// for definitions and lookups.
        /// </summary>
        public int ClassId() {
            return (__DCType() == 2) ? 55 : 54;
        }
        /// <summary>
        /// Writes the row id, key, name and flags first. The write order must mirror loadFields
        /// field by field, or every later field is read misaligned.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Group, w);
            Streaming.writeString(_Name, w);
            w.writeByte(_Flags);
            // The price group is present only from format 7, and loadFields reads it under the
            // same condition.
            if (SaveVersion >= 7)
                Streaming.writeNum(_PriceGroup, w);
            // Later fields are written under the same version conditions that loadFields reads
            // them with.
            Streaming.writeString(_SummeryAccount, w);
            Streaming.writeString(_RevenueAccount, w);
            Streaming.writeString(_RevenueAccount1, w);
            Streaming.writeString(_RevenueAccount2, w);
            Streaming.writeString(_RevenueAccount3, w);
            Streaming.writeString(_RevenueAccount4, w);
            Streaming.writeString(_EndDiscountAccount, w);
            Streaming.writeString(_SettlementDiscountAccount, w);
            Streaming.writeString(_Vat, w);
            Streaming.writeString(_Vat1, w);
            Streaming.writeString(_Vat2, w);
            Streaming.writeString(_Vat3, w);
            Streaming.writeString(_Vat4, w);
            Streaming.writeString(_VatOpr, w);
            Streaming.writeString(_VatOpr1, w);
            Streaming.writeString(_VatOpr2, w);
            Streaming.writeString(_VatOpr3, w);
            Streaming.writeString(_VatOpr4, w);
            Streaming.writeString(_PriceList, w);
            if (SaveVersion >= 3)
                Streaming.writeString(_AutoNumber, w);
            if (SaveVersion >= 4) {
                Streaming.writeString(_LayoutGroup, w);
                Streaming.writeString(_ItemNameGroup, w);
            }
            if (SaveVersion >= 5)
                Streaming.writeString(_CurrencyAdjustment, w);
            if (SaveVersion >= 8) {
                Streaming.writeString(_DiscountAccount, w);
                Streaming.writeString(_DiscountAccountOffset, w);
            }
            if (SaveVersion >= 9)
                Streaming.writeString(_InvoiceSerie, w);
            // The payment fee is a version-6 field, but it is written after the version-9 series
            // because loadFields reads it last.
            if (SaveVersion >= 6)
                Streaming.writeMoney(_PaymentFee, w);
            
            // After writing, the company id is taken from the writer, so the field-definition
            // lookup below uses the writer's company.
            _CompanyId = w.CompanyId;

            // From format 7, a parsed row is packed against the field definitions. A null pack
            // result is written as a single zero byte, and the buffer is released after it is
            // written. Without a parsed row the raw bytes are rewritten as they are. Below format
            // 7, no custom-field data is written at all.
            if (userFields != null && SaveVersion >= 7) {
                StreamingManagerReuse BArr = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (BArr != null) {
                    w.writeBytes(BArr);
                    BArr.Release();
                } else
                    w.writeByte0();
            } else {
                if (SaveVersion >= 7)
                    Streaming.writeBytes(_CustomFields, w);
            }
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Formats outside 2 to 9 are passed to VersionException.Exit; for example, 1 or 10.
            if (SavedWithVersion >= 2 && SavedWithVersion <= 9) { } else
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            // The row id is read before the other fields because it keys the cache lookup below.
            _RowNo = StreamingManager.readShortId(r);
            // Def is the cached record of the same kind and row, or this when none is cached. Type
            // code 1 looks up DebtorGroup, and any other code looks up CreditorGroup. Def supplies
            // defaults for the key, the name and the custom-field bytes.
            var Def = (DCGroup)Company.GetRecordFromCache(_CompanyId, (__DCType() == 1) ? typeof(DebtorGroup) : typeof(CreditorGroup), _RowNo)
                ?? this;

            // The key and name are read with the cached record's values passed as defaults.
            _Group = Streaming.readString(r, Def._Group, 10);
            _Name = Streaming.readString(r, Def._Name, 30);
            _Flags = r.readByte();
            if (SavedWithVersion >= 7)
                _PriceGroup = Streaming.readByteNull(r);
            // Account fields are read as key strings tagged with GLAccount, VAT fields with GLVat,
            // and VAT operation fields with GLVatType.
            _SummeryAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount1 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount3 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _RevenueAccount4 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _EndDiscountAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _SettlementDiscountAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat1 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat2 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat3 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Vat4 = Streaming.ReadKeyStr(r, typeof(GLVat));
            _VatOpr = Streaming.ReadKeyStr(r, typeof(GLVatType));
            _VatOpr1 = Streaming.ReadKeyStr(r, typeof(GLVatType));
            _VatOpr2 = Streaming.ReadKeyStr(r, typeof(GLVatType));
            _VatOpr3 = Streaming.ReadKeyStr(r, typeof(GLVatType));
            _VatOpr4 = Streaming.ReadKeyStr(r, typeof(GLVatType));
            // Type code 2 reads the price list and layout group as creditor types and any other
            // code reads them as debtor types.
            _PriceList = Streaming.ReadKeyStr(r, (__DCType() == 2) ? typeof(CreditorPriceList) : typeof(DebtorPriceList));
            if (SavedWithVersion >= 3)
                _AutoNumber = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            if (SavedWithVersion >= 4) {
                _LayoutGroup = Streaming.ReadKeyStr(r, (__DCType() == 2) ? typeof(CreditorLayoutGroup) : typeof(DebtorLayoutGroup));
                _ItemNameGroup = Streaming.ReadKeyStr(r, typeof(InvItemNameGroup));
            }
            if (SavedWithVersion >= 5)
                _CurrencyAdjustment = Streaming.ReadKeyStr(r, typeof(GLAccount));
            if (SavedWithVersion >= 8) {
                _DiscountAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
                _DiscountAccountOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            }
            if (SavedWithVersion >= 9)
                _InvoiceSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            // The payment fee comes last, which matches its place in saveFields.
            if (SavedWithVersion >= 6)
                _PaymentFee = Streaming.readMoney32Null(r);
            if (SavedWithVersion >= 7) {
                // When readBytes reports the bytes unchanged and the reader is not internal, the live user
                // fields of the cached row are reused. Otherwise they are dropped, so UserField
                // rebuilds them lazily from the new bytes.
                var B = Streaming.readBytes(Def._CustomFields, r, out var unchanged);
                // Because the row object is shared, a later SetUserField call on this record also
                // changes the values seen through the cached record. Below format 7 neither field
                // is touched here.
                if (unchanged && !r.InternalUse) {
                    userFields = Def.userFields; // share same userFields
                    _CustomFields = B;
                }
                else {
                    userFields = null;
                    _CustomFields = B;
                }
            }
        }
        /// <summary>
        /// Returns null without building a row when neither a parsed row nor bytes exist. Otherwise
        /// it parses through UserField if needed.
        /// </summary>
        public object GetUserFieldIdx(int index) {
            if (userFields == null) {
                if (_CustomFields == null)
                    return null;
                return UserField[index];
            }
            return userFields[index];
        }

        /// <summary>
        /// The typed getters pass the parsed row, a lazily built one when bytes exist, or null, and
        /// leave what null yields to the TableFieldDataRowBase helper.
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

        /// <summary>
        /// Each name overload resolves the index through GetUserFieldIndex on every call.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public Double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public Single GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, Single value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, String value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// The typed setters skip a default value when neither a parsed row nor bytes exist, so no
        /// row is created. For example, on a fresh group SetUserFieldInt64(2, 0) does nothing,
        /// while SetUserFieldInt64(2, 5) builds a row through UserField and stores 5.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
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
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldString(int index, String value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// The table id is the same value as ClassId.
        /// </summary>
        public int UserFieldTableId() { return ClassId(); }
        /// <summary>
        /// The lookup is keyed by company and class id, so _CompanyId must be set first to find the
        /// right definitions.
        /// </summary>
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, ClassId()); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, ClassId(), Name); }
        /// <summary>
        /// GetUserField and SetUserField always pass UserField, which builds a row even for a plain
        /// read.
        /// </summary>
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, ClassId(), UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, ClassId(), UserField, Name, value); }
        /// <summary>
        /// Unlike the typed setters, this one builds a row unconditionally, even for a default
        /// value.
        /// </summary>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }

        public System.Collections.Generic.IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <summary>
        /// Reads the field as a string key and loads the referenced record of the given table id in
        /// this company.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId) {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        /// <summary>
        /// Same as FieldUserMasterRef, except the referenced record is chosen by entity type.
        /// </summary>
        public IdKey FieldMasterRef(int index, Type RefType) {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
        /// <summary>
        /// Replaces the parsed row and leaves _CustomFields as it is. saveFields then packs the new
        /// row, since a parsed row takes precedence.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        public TableFieldDataRow UserField
        {
            // Parses _CustomFields with the company and class id on first access and caches the
            // result, so later changes go to the cached row.
            get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, ClassId())); }
            set { userFields = value; }
        }

        protected DCGroup() {
        }
    
        public int CompanyId {
            get { return _CompanyId; }
            // Only a first assignment while the company id is still zero takes effect; later
            // values are ignored.
            set {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
    }
}

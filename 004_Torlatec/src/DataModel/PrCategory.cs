/*
 * Holds one category record: its key number, name, summation name, linked item and expense
 * account, type, unit, prices and sort order, plus a 16-bit _Flags word that the
 * underscore-prefixed boolean and enum properties read and write bit by bit. saveFields and
 * loadFields stream the fields in one fixed order. The layout varies with a version number that
 * Version derives from the client API version, so the writer and reader must use the same number.
 * On load, strings and custom-field bytes can be taken from a cached record with the same row
 * number. User-defined fields live either as raw _CustomFields bytes or as a decoded
 * TableFieldDataRow in userFields, built on first use, and the getters and setters use whichever
 * is present.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
[Serializable]
    public class PrCategory : ITableFieldData, Torlatec.Common.TorlatecBaseEntity, Torlatec.Common.TorlatecStreamableEntity, Torlatec.Common.IdKey, Torlatec.Common.IRowId, Torlatec.Common.IdKeyName
    {
        /// <summary>
        /// The same value is returned by ClassId and UserFieldTableId and is passed to every
        /// user-field definition and index lookup, so changing it changes which definitions this
        /// record sees.
        /// </summary>
        const int CLASSID = 94;
        /// <summary>
        /// Decoded user-field row. It stays null until UserField decodes _CustomFields,
        /// SetUserFields assigns it, or loadFields takes the cached record's row. When non-null it
        /// takes precedence over _CustomFields in the getters, the setters and saveFields.
        /// </summary>
        TableFieldDataRow userFields;
        /** Unique identifier identifying the company. This is used to support multi-company.*/
        int _CompanyId;
        /** Internally assigned unique row ID.*/
        short _RowNo; 
        /** A name to identify the category.*/ 
        public string _Number; 
        /// <exclude/> 
        public string _Name; 
        /** Name of the summation category to which the cost account should sum.*/  
        public string _Sum; 
        /** The item linked to this category.*/                      
        public string _Item;
        /// <summary>
        /// Key string of the linked general ledger account; loadFields reads it as a GLAccount key.
        /// </summary>
        public string _ExpenseAccount;
        /** The type of category.*/
        public CategoryType _CatType;
        /** The unit in which work at the category is paid.*/       
        public ItemUnit _Unit;
        /** Administrative flags for this category - please consider them specific bitfield properties in the following.*/
        short _Flags;
        /** Cost, for transactions of this category.*/                
        public double _CostPrice;
        /** Sales price for transactions with this category.*/
        public double _SalesPrice;
        /** You may sort categories by this field.*/
        public short _Sorting; 
        /// <summary>
        /// Packed user-field bytes as read from the stream; saveFields writes them back unchanged
        /// when userFields is null.
        /// </summary>
        byte[] _CustomFields; 
        /// <exclude/> 
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity) 
        {
            // A null master leaves both the company and the row number untouched.
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                /* primary key currently not set as RowId - so reset it*/
                _RowNo = 0;
            }
        }
        /// <exclude/> 
        public int RowId
        {
            get
            {
                    return _RowNo;
            }
            set
            {
                    // The value is narrowed to short, so in the default unchecked context a row id
                    // of 40000 is stored as -25536.
                    _RowNo = (short)value;
            }
        }
        /// <exclude/> 
        public string KeyStr
        {
            get
            {
             // The key is _Number, which matches the "Number" name returned by PropertyOfKeyStr.
             return _Number;
            }
            set 
            {
                _Number = value;
            }
        }
        /// <exclude/>
        public string KeyName
        {
            get
            {
               return _Name; 
            }

        }
        /// <exclude/>
        public string PropertyOfKeyStr
        {
            get
            {
                return "Number";
            }
        }
        /// <exclude/>
        public DateTime UpdatedAt { get; set; }
        /// <exclude/>
        public  bool HasNotes
        { 
            // Categories never report notes or documents here; values assigned to HasNotes or
            // HasDocs are discarded.
            get { return false; }
            set { }
        }
        /// <exclude/>
        public  bool HasDocs
        {
            get { return false; }
            set { }
        }
        /// <exclude/>
        public object Attachment { get; set; }
        /// <summary>
        /// True when the category type's byte value is above 1 and the type is not Header, so types
        /// with byte values 0 and 1 never count as cost.
        /// </summary>
        public  bool _IsCost { get { return ((byte)_CatType > 1 && _CatType != CategoryType.Header); } } 
        public CostRecognitionType _CostRecognition
        {
          // Cost recognition uses only bit 0, and the setter masks the value to one bit, so an
          // enum value of 2 is stored as 0 and 3 as 1.
          get { return (CostRecognitionType)(_Flags & 1); }
          set { _Flags = (short)((_Flags & (~1)) | (((int)value) & 1));}
        }
        public RevenueRecognitionType _RevenueRecognition
        {
          // Revenue recognition uses bits 2 and 3 (mask 12). The setter keeps the low two bits of
          // the value and shifts them left by 2, so the value 3 sets the flag bits worth 12.
          get { return (RevenueRecognitionType)((_Flags >> 2) & 3); }
          set { _Flags = (short)((_Flags & (~12)) | (((int)value) & 3)<<2);}
        }
        public  bool _CanAggregate 
        { 
          // Inverted bit: a set bit 16 means false, so a category with all flags at zero can
          // aggregate. _AggregateCategory (1024), _Invoiceable (4096) and _ProjectOrder (16384)
          // follow the same inverted rule.
          get { return (_Flags & 16) == 0; }
          set { _Flags = (short)((_Flags & (~16)) | (value ? 0 : 16)); }
        }
        public  bool _Default
        {
          get { return (_Flags & 32) != 0; }
          set { _Flags = (short)((_Flags & (~32)) | (value ? 32 : 0)); }
        }
        public  bool _Summation
        {
          get { return (_Flags & 64) != 0; }
          set { _Flags = (short)((_Flags & (~64)) | (value ? 64 : 0)); }
        }
        public  bool _AggregatePayroll
        {
          // Bits 128, 256 and 512 hold the payroll, item and employee aggregation switches that
          // _AutoAggregateAny tests together.
          get { return (_Flags & 128) != 0; }
          set { _Flags = (short)((_Flags & (~128)) | (value ? 128 : 0)); }
        }
        public  bool _AggregateItem
        {
          get { return (_Flags & 256) != 0; }
          set { _Flags = (short)((_Flags & (~256)) | (value ? 256 : 0)); }
        }
        public  bool _AggregateEmployee
        {
          get { return (_Flags & 512) != 0; }
          set { _Flags = (short)((_Flags & (~512)) | (value ? 512 : 0)); }
        }
        public  bool _AggregateCategory
        {
          // Inverted like _CanAggregate, and not part of the 896 mask in _AutoAggregateAny.
          get { return (_Flags & 1024) == 0; }
          set { _Flags = (short)((_Flags & (~1024)) | (value ? 0 : 1024)); }
        } 
/// All auto based aggregate fields
        public bool _AutoAggregateAny
        {
            // 896 = 128 + 256 + 512, so this is true when any of _AggregatePayroll, _AggregateItem
            // or _AggregateEmployee is set.
            get { return (_Flags & 896) != 0; }
        }
        public  bool _Invoiceable
        {
          get { return (_Flags & 4096) == 0; }
          set { _Flags = (short)((_Flags & (~4096)) | (value ? 0 : 4096)); }
        }
        public  bool _Forward
        {
          get { return (_Flags & 8192) != 0; }
          set { _Flags = (short)((_Flags & (~8192)) | (value ? 8192 : 0)); }
        }
        public  bool _ProjectOrder
        {
          get { return (_Flags & 16384) == 0; }
          // 16384 is bit 14, the highest flag used here, so every mask still fits in the short.
          set { _Flags = (short)((_Flags & (~16384)) | (value ? 0 : 16384)); }
        }
        /// <exclude/> 
        public Type BaseEntityType() { return typeof(PrCategory); }
        /// <summary>
        /// Two PrCategory instances are equal by row number when either of them has a non-zero row.
        /// For example, row 5 and row 0 compare unequal. Two unsaved instances, both with row 0,
        /// fall back to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var record = obj as PrCategory;
            if (record != null)
            {
                if (record._RowNo != 0 || _RowNo != 0)
                  return _RowNo == record._RowNo;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Hashes by row number, in line with Equals for saved rows; every unsaved record
            // hashes to 0.
            return _RowNo;
        }

        /// <summary>
        /// Maps the client API version to a stream layout: below 65 gives 2, 65–66 gives 3, 67
        /// gives 4, 68–77 gives 5, 78–79 gives 6, and 80 or above gives 7.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 78)
                return (ClientAPIVersion < 68) ? (ClientAPIVersion < 67) ? (ClientAPIVersion < 65) ? 2 : 3 : 4 : 5;
            if (ClientAPIVersion < 80)
                return 6;
            return 7;
        }
        public int ClassId() { return CLASSID; }
        /// <exclude/>
        public void saveFields(CustomWriter w, int SaveVersion)  
        {
            // The write order must match loadFields field for field, or every later field is read
            // at the wrong position.
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Number);
            w.write(_Name);
            w.write(_Sum);
            // Layouts before 6 keep only the low byte of the flags and drop bits 256 and above.
            // For example, flags 288 (256 + 32) are written as 32, losing _AggregateItem.
            if (SaveVersion >= 6)
                StreamingManager.writeShortId(_Flags, w);
            else
                w.writeByte((byte)_Flags);
            // Category type and unit are each written as a single byte.
            w.writeByte((byte)_CatType);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_ExpenseAccount, w);
            w.writeByte((byte)_Unit);
            // Prices exist in the stream only from layout 5.
            if (SaveVersion >= 5) {
                Streaming.writeMoney(_CostPrice, w);
                Streaming.writeMoney(_SalesPrice, w);
            }
            // Layout 7 adds the sort order and the user fields.
            if (SaveVersion >= 7) {
                Streaming.writeNum(_Sorting, w);
                // This sets _CompanyId directly from the writer, replacing any earlier value,
                // which the CompanyId setter would refuse to do once a company is set.
                _CompanyId = w.CompanyId; // we need to set companyId here. On some report it is not set otherwise, since it is only set during save and then reset
                if (userFields != null) {
                    // A decoded row is packed against the current field definitions. A null result
                    // is written as a single zero byte, and a returned buffer is released only
                    // after it has been written.
                    var r = userFields.PackFieldsInStreamingManager(UserFieldDef());
                    if (r != null) {
                        w.writeBytes(r);
                        r.Release();
                    } else
                        w.writeByte0();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        /// <exclude/> 
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Layouts outside 2 to 7 are passed to VersionException.Exit before any field is read.
            if (SavedWithVersion < 2 || SavedWithVersion > 7) VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // The cached record with the same company, type and row number, or this instance when
            // none is cached, supplies the previous values that readString and readBytes are
            // given.
            var recInCache = (PrCategory)Company.GetRecordFromCache(_CompanyId, typeof(PrCategory), (int)_RowNo) ?? this; // we use this to improve memory leak
            _Number = Streaming.readString(r, recInCache._Number, 10);
            _Name = Streaming.readString(r, recInCache._Name, 40);
            _Sum = Streaming.readString(r, recInCache._Sum, 50);
            // The flags width mirrors saveFields: a short from layout 6, otherwise one byte.
            if (SavedWithVersion >= 6)
                _Flags = StreamingManager.readShortId(r);
            else
                _Flags = r.readByte();
            _CatType = (CategoryType)r.readByte();
            // Item and expense account are read as key strings of InvItem and GLAccount.
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem)); 
            _ExpenseAccount = Streaming.ReadKeyStr(r, typeof(GLAccount)); 
            _Unit = (ItemUnit)r.readByte();
            // Older streams carry no prices, so those fields keep whatever this instance already
            // held.
            if (SavedWithVersion >= 5) {
                _CostPrice = Streaming.readMoney32Null(r);
                _SalesPrice = Streaming.readMoney32Null(r);
            }
            if (SavedWithVersion >= 7)
            {
                _Sorting = Streaming.readNum16Null(r);
                    // readBytes reports through useOldValue whether the cached bytes were kept. In
                    // that case the cached decoded row is shared, unless the reader is for
                    // internal use. Otherwise userFields is cleared so UserField decodes the new
                    // bytes. Before layout 7 neither field is touched.
                    _CustomFields = Streaming.readBytes(recInCache._CustomFields, r, out var useOldValue);
                    if (useOldValue && !r.InternalUse) userFields = recInCache.userFields;
                    else userFields = null;
            }
        }
        /// <exclude/> 
        public object GetUserFieldIdx(int index) {
            // With no decoded row but raw bytes present, UserField decodes and caches them first.
            // With neither, the result is null.
            if (userFields == null) {
                if (_CustomFields != null)
                    return UserField[index];
                return null;
            }
            return userFields[index];
        }
        public  long GetUserFieldInt64(int index)
        {
            // Each typed getter passes the decoded row, or one decoded from the bytes on demand,
            // or null when the record has no user fields, and leaves the conversion to
            // TableFieldDataRowBase.
            return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  float GetUserFieldSingle(int index)
        {
            return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  Boolean GetUserFieldBoolean(int index)
        {
            return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  string GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields != null ? UserField : null), index);
        }
        public  long GetUserFieldInt64(string Name)
        {
            // The name-based overloads resolve the index through the company's field definitions
            // for this class, then use the index-based versions.
            return GetUserFieldInt64(GetUserFieldIndex(Name));
        }
        public  DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(GetUserFieldIndex(Name));
        }
        public  DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));
        }
        public  double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(GetUserFieldIndex(Name));
        }
        public  float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(GetUserFieldIndex(Name));
        }
        public  Boolean GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(GetUserFieldIndex(Name));
        }
        public  string GetUserFieldString(string Name)
        {
            return GetUserFieldString(GetUserFieldIndex(Name));
        }
        public  void SetUserFieldInt64(string Name, long value)
        {
            SetUserFieldInt64(GetUserFieldIndex(Name), value);
        }
        public  void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(GetUserFieldIndex(Name), value);
        }
        public  void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value);
        }
        public  void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(GetUserFieldIndex(Name), value);
        }
        public  void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(GetUserFieldIndex(Name), value);
        }
        public  void SetUserFieldBoolean(string Name, Boolean value)
        {
            SetUserFieldBoolean(GetUserFieldIndex(Name), value);
        }
        public  void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldInt64(int index, long value)
        {
            // Writes into the decoded row when one exists.
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                // When there is no row and no bytes, a default value is skipped so an empty record
                // gets no row. For example, setting 0 on a fresh record does nothing, while
                // setting 5 builds a row through UserField and stores it. The other setters use
                // DateTime.MinValue, null, 0, false and an empty or null string as their defaults.
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                if (value != DateTime.MinValue || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                if (value != null || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                if (value != 0d || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldSingle(int index, Single value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldBoolean(int index, Boolean value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                if (value != false || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else {
                if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        /// <exclude/>
        public int UserFieldTableId() { return CLASSID; }
        /// <exclude/>
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }
        /// <exclude/>
        public  int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }
        /// <exclude/>
        public  object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }
        /// <exclude/>
        public  bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }
        /// <exclude/>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        /// <exclude/>
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <exclude/>
                public IdKey FieldUserMasterRef(int index, int TableId) { return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index)); }
        /// <exclude/>
                public IdKey FieldMasterRef(int index, Type RefType) { return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index)); }
        /// <summary>
        /// Replaces the decoded row with one built from Values; _CustomFields is left as it is, but
        /// saveFields then packs from the new row.
        /// </summary>
        public void SetUserFields(object[] Values) { userFields = new TableFieldDataRow(Values); }
        /// <summary>
        /// The getter decodes _CustomFields for the current company and class on first use and
        /// keeps the result; the setter replaces the row outright.
        /// </summary>
        public TableFieldDataRow UserField { get => userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID)); set => userFields = value; }
        
        /// <exclude/>
        public  PrCategory() {}
        /// <exclude/>
        public int CompanyId { 
          get { return _CompanyId; } 
          set
          {
            // The company can be set only while it is still 0; later assignments are ignored.
            // loadFields and saveFields bypass this by writing _CompanyId directly.
            if (_CompanyId == 0)
                    _CompanyId = value;
          }
        }
    }

/// <summary>
/// Cache filter that keeps only categories of one fixed CategoryType.
/// </summary>
public class PrCategoryCacheFilter : SQLCacheFilter
{
   readonly CategoryType FilterValue;
   public PrCategoryCacheFilter (SQLCache cache, CategoryType FilterValue) : base(cache) 
   { 
     this.FilterValue=FilterValue; 
   }
   public override bool IsValid(object rec)
   {
      // The record is cast directly, so the filtered cache must hold only PrCategory records.
      return ((PrCategory)rec)._CatType == FilterValue;
   }
}


}

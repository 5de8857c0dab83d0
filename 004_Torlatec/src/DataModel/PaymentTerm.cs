/*
 * A payment term record that streams in two formats, computes due dates and cash-discount dates,
 * and carries optional user-defined fields. Eight yes/no settings share the byte _Flags, one bit
 * each. User fields live either as packed bytes in _CustomFields or as a live TableFieldDataRow in
 * userFields. Readers prefer the live row and build it from the bytes on first need, and
 * saveFields repacks it. The company id together with class id 62 selects the field definitions,
 * so _CompanyId must be set before user fields are used.
 */
namespace Torlatec.DataModel
{
    using System;
    using System.Collections.Generic;
    using Torlatec.ClientTools.DataModel;
    using Torlatec.Common;
    using Torlatec.Common.Utility;
    using Torlatec.Script;
    
    [Serializable]
    public class PaymentTerm : ITableFieldData, TorlatecStreamableEntity, IdKey
    {
        /// <summary>
        /// Serves both as the stream class id and as the table id for user-field definitions.
        /// </summary>
        const int CLASSID = 62;
        TableFieldDataRow userFields;
        
        /// <summary>
        /// Ties the term to the master's company and clears the row number; a null master changes
        /// nothing. Writing _CompanyId directly bypasses the write-once CompanyId setter.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                _RowNo = 0;
            }
        }
        
        /// <summary>
        /// The setter stores only a byte, so in an unchecked context 300 becomes 44.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value;} }
        
        public string KeyStr { get { return _Payment; } set { _Payment = value; } }
        
        public string KeyName { get { return _Name; } }
        
        public string PropertyOfKeyStr { get { return "Payment"; } }
        
        public DateTime UpdatedAt { get; set; }
        
        /// <summary>
        /// Notes and documents are not supported: both report false and their setters ignore the
        /// value.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        
        public bool HasDocs { get { return false; } set { } }
        
        public object Attachment { get; set; }
        
        int _CompanyId;
        /// <summary>
        /// Write-once: after the id becomes nonzero, later assignments are ignored.
        /// </summary>
        public Int32 CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        
        byte _RowNo;
        public string _Payment;
        public string _Name;
        
        /// <summary>
        /// Each flag property owns one bit of _Flags. Its setter clears that bit and ORs in the new
        /// value, leaving the other seven bits alone. Example: _Flags 0x05 with _Default set to
        /// true becomes 0x07; then setting _PartialPayment to false makes it 0x06.
        /// </summary>
        public bool _PartialPayment
        {
            get
            {
                return (_Flags & 0x1) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x1)|(value ? 0x1 : 0x0));
            }
        }
        
        public bool _Default
        {
            get
            {
                return (_Flags & 0x2) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x2)|(value ? 0x2 : 0x0));
            }
        }
        
        public bool _CashdiscountOfNet
        {
            get
            {
                return (_Flags & 0x4) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x4)|(value ? 0x4 : 0x0));
            }
        }
        
        public bool _EndOfMonth
        {
            get
            {
                return (_Flags & 0x8) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x8)|(value ? 0x8 : 0x0));
            }
        }
        
        public bool _PostOnDC
        {
            get
            {
                return (_Flags & 0x10) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x10)|(value ? 0x10 : 0x0));
            }
        }
        
        public bool _ReverseVatOnCachdiscount
        {
            get
            {
                return (_Flags & 0x20) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x20)|(value ? 0x20 : 0x0));
            }
        }
        
        public bool _UseForCollection
        {
            get
            {
                return (_Flags & 0x40) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x40)|(value ? 0x40 : 0x0));
            }
        }
        
        public bool _EndOfMonthCashDiscount
        {
            get
            {
                return (_Flags & 0x80) != 0;
            }
            set
            {
                _Flags = (byte)((_Flags & ~0x80)|(value ? 0x80 : 0x0));
            }
        }
        
        public PaymentMethodTypes _PaymentMethod;
        public Int32 _Days;
        public byte _Flags;
        public double _FirstPartPct;
        public double _RemainingPartPct;
        public Int32 _DaysInterval;
        public double _Pct1;
        public double _Pct2;
        public string _Account;
        public string _OffsetAccount;
        public string _DebtorAccount;
        public byte _CashDiscountDays;
        public double _CashDiscountPct;
        byte[] _CustomFields;

        public System.Type BaseEntityType()
        {
            return typeof(PaymentTerm);
        }

        /// <summary>
        /// Saved rows, which have a nonzero row number, compare by row number. Two unsaved terms
        /// are equal only when they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var j = obj as PaymentTerm;
            if (j != null)
            {
                if (j._RowNo != 0||_RowNo != 0)
                    return _RowNo == j._RowNo;
                return (this == j);
            }
            return false;
        }

        /// <summary>
        /// Consistent with Equals: equal rows share a row number, and unsaved terms all hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowNo;
        }
        /// <summary>
        /// Clients below API 77 get format 1, which leaves out the user-field block.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
                return 1;
            else
                return 2;
        }
        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// The write order here must match the read order in loadFields field by field. Formats 1
        /// and 2 share everything up to the user-field block.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeByte(_RowNo);
            w.write(_Payment);
            w.write(_Name);
            w.writeByte((Byte)_PaymentMethod);
            w.writeByte(_Flags);
            Streaming.writeMaxVal(_Days, 1000, w);
            Streaming.writeMaxVal(_DaysInterval, 1000, w);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_OffsetAccount, w);
            Streaming.writeString(_DebtorAccount, w);
            Streaming.writeMoney(_Pct1, w);
            Streaming.writeMoney(_Pct2, w);
            Streaming.writeMoney(_FirstPartPct, w);
            Streaming.writeMoney(_RemainingPartPct, w);
            Streaming.writeMaxVal(_CashDiscountDays, (byte)250, w);
            Streaming.writeMoney(_CashDiscountPct, w);
            // Takes the company from the writer, so the field definitions used below belong to
            // that company.
            _CompanyId = w.CompanyId;
            // Live user fields are repacked from the current definitions. An empty pack is written
            // as a single 0 byte. Without live fields, the raw bytes are passed on. Either way the
            // block is written only for format 2 and later.
            if (userFields != null && SaveVersion >= 2)
            {
                var sm = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (sm != null)
                {
                    w.writeBytes(sm);
                    sm.Release();
                }
                else
                    w.writeByte(0);
            }
            else if (SaveVersion>=2)
                Streaming.writeBytes(_CustomFields, w);
        }
        
        /// <summary>
        /// Formats other than 1 and 2 are rejected before anything is read.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = r.readByte();
            // The cached row with the same company and row number supplies prior values to the
            // string and byte readers, and its live user fields may be reused below. When no
            // cached row exists, this object is used instead.
            var oldRow = (PaymentTerm)Company.GetRecordFromCache(_CompanyId, typeof(PaymentTerm), _RowNo) ?? this;
            _Payment = Streaming.readString(r, oldRow._Payment, 10);
            _Name = Streaming.readString(r, oldRow._Name, 100);
            _PaymentMethod = (PaymentMethodTypes)r.readByte();
            _Flags = r.readByte();
            _Days = Streaming.readNum32Null(r);
            _DaysInterval = Streaming.readNum32Null(r);
            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _DebtorAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
            _Pct1 = Streaming.readMoney32Null(r);
            _Pct2 = Streaming.readMoney32Null(r);
            _FirstPartPct = Streaming.readMoney32Null(r);
            _RemainingPartPct = Streaming.readMoney32Null(r);
            _CashDiscountDays = Streaming.readByteNull(r);
            _CashDiscountPct = Streaming.readMoney32Null(r);
            // In format 1 the user-field data already on this object is left as it was.
            if (SavedWithVersion >= 2)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(oldRow._CustomFields, r, out unchanged);
                // The cached row's live user fields are reused only when the bytes are
                // unchanged and the reader is not internal. Otherwise the next access
                // rebuilds them from _CustomFields.
                if (unchanged && !r.InternalUse)
                    userFields = oldRow.userFields;
                else
                    userFields = null;
            }
        }
        
        /// <summary>
        /// Prefers the live row. With neither a live row nor packed bytes, it returns null without
        /// building a row; otherwise UserField builds the row and keeps it.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields != null)
                return userFields[index];
            if (_CustomFields == null)
                return null;
            return UserField[index];
        }
        
        /// <summary>
        /// Each typed getter passes the live row to the shared TableFieldDataRow helper. If there
        /// is no live row, it passes a row built from the packed bytes, or null when there are no
        /// bytes.
        /// </summary>
        public Int64 GetUserFieldInt64(int index)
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
        
        public Double GetUserFieldDouble(int index)
        {
            return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        
        public Single GetUserFieldSingle(int index)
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
        /// The name overloads resolve the index through the company's field definitions and then
        /// call the index versions.
        /// </summary>
        public long GetUserFieldInt64(string Name)
        {
            return GetUserFieldInt64(this.GetUserFieldIndex(Name));
        }
        
        public DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(this.GetUserFieldIndex(Name));
        }
        
        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(this.GetUserFieldIndex(Name));
        }
        
        public double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(this.GetUserFieldIndex(Name));
        }
        
        public float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(this.GetUserFieldIndex(Name));
        }
        
        public bool GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(this.GetUserFieldIndex(Name));
        }
        
        public string GetUserFieldString(string Name)
        {
            return GetUserFieldString(this.GetUserFieldIndex(Name));
        }
        
        public void SetUserFieldInt64(string Name, long value)
        {
            SetUserFieldInt64(this.GetUserFieldIndex(Name), value);
        }
        
        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(this.GetUserFieldIndex(Name), value);
        }
        
        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(this.GetUserFieldIndex(Name), value);
        }
        
        public void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(this.GetUserFieldIndex(Name), value);
        }
        
        public void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(this.GetUserFieldIndex(Name), value);
        }
        
        public void SetUserFieldBoolean(string Name, bool value)
        {
            SetUserFieldBoolean(this.GetUserFieldIndex(Name), value);
        }
        
        public void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(this.GetUserFieldIndex(Name), value);
        }
        
        /// <summary>
        /// Without a live row, setting the default value (0 here) on a term that has no packed
        /// bytes is skipped, so no row is built just to hold nothing. Otherwise the row is built
        /// from the bytes and updated. The other typed setters follow the same rule with their own
        /// default values.
        /// </summary>
        public void SetUserFieldInt64(int index , Int64 value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value !=0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        /// <summary>
        /// DateTime.MinValue counts as the unset date.
        /// </summary>
        public void SetUserFieldDateTime(int index , DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value !=System.DateTime.MinValue|| _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        public void SetUserFieldDateTimeNull(int index , DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != null|| _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        public void SetUserFieldDouble(int index , Double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value !=0d|| _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        public void SetUserFieldSingle(int index , Single value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value !=0f|| _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        public void SetUserFieldBoolean(int index , bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        /// <summary>
        /// Null and empty strings both count as unset.
        /// </summary>
        public void SetUserFieldString(int index , string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value)|| _CustomFields != null)
                UserField.setValue(index, value);
        }
        
        public int UserFieldTableId()
        {
            return CLASSID;
        }
        
        /// <summary>
        /// Looked up by _CompanyId and class id, so the company must be set first.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }
        
        /// <summary>
        /// The name accessors go through UserField, which builds the live row even for a read.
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
        
        public IEnumerable<parser.UserDefinedField> UserFields { get { return this.UserFieldDef(); } }
        
        /// <summary>
        /// The field's string value serves as the key of the referenced record, which is loaded by
        /// table id.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(CompanyId, TableId, GetUserFieldString(index));
        }
        
        public IdKey FieldMasterRef(int index, System.Type RefType)
        {
            return ClientHelper.GetRefForceLoad(CompanyId, RefType, GetUserFieldString(index));
        }
        
        /// <summary>
        /// Replaces the live row and leaves _CustomFields unchanged. Because saveFields writes the
        /// live row in format 2, these values are the ones that get saved.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        
        /// <summary>
        /// Built lazily from the packed bytes on first access and then cached; later saves repack
        /// it.
        /// </summary>
        public TableFieldDataRow UserField { get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID)); } set { userFields = value; } }
        
        /// <summary>
        /// With the month-end flag, counting starts from the last day of the date's month. Example:
        /// day 10 of a 30-day month with 5 discount days moves 30 - 10 + 5 = 25 days, to day 5 of
        /// the next month. Without the flag, the result is day 15.
        /// </summary>
        public DateTime CachDiscountDate(DateTime Date)
        {
            if (_EndOfMonthCashDiscount)
                return Date.AddDays(System.DateTime.DaysInMonth(Date.Year, Date.Month) - Date.Day + _CashDiscountDays);
            else
                return Date.AddDays(_CashDiscountDays);
        }
        
        public DateTime GetDueDate(DateTime Date)
        {
            // Payment methods not listed keep the date unchanged before the month-end step.
            switch (_PaymentMethod)
            {
                case PaymentMethodTypes.NetDays: Date = Date.AddDays(_Days); break;
                case PaymentMethodTypes.EndWeek:
                    // DayOfWeek runs from Sunday as 0 to Saturday as 6, so this reaches the coming
                    // Sunday. A Wednesday (3) gains 4 days, and a Sunday gains 0 instead of 7;
                    // _Days is then added.
                    int daysleft = 7 - (int)Date.DayOfWeek;
                    if (daysleft == 7)
                        daysleft = 0;
                    Date = Date.AddDays(_Days + daysleft);
                    break;
                case PaymentMethodTypes.EndMonth:
                    // Moves to the last day of the month, then adds _Days.
                    Date = Date.AddDays(System.DateTime.DaysInMonth(Date.Year, Date.Month) - Date.Day + _Days);
                    break;
            }
            // Applies after any method and moves the result to the last day of its own month.
            // Example: NetDays with 14 days from day 20 of a 31-day month gives day 3 of the next
            // month, and then that month's last day.
            if (_EndOfMonth)
                Date = Date.AddDays(System.DateTime.DaysInMonth(Date.Year, Date.Month) - Date.Day);
            return Date;
        }
    }
}

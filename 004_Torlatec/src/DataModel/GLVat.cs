using System;

using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using System.Collections.Generic;
using static Torlatec.Script.parser;

namespace Torlatec.DataModel
{
    [Serializable]
    public class GLVat : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        #region Instance variables and meta information
        const int CLASSID = 8;
        TableFieldDataRow userFields;

        int _CompanyId;
        byte _RowNo;

        public string _Vat;
        public string _Name;
        /// <summary>
        /// Bit layout: 1 is rate 2 part of gross, 2 is VAT type, 8 is show zero on invoice, 16 and
        /// 32 are the follow-account flags, and 192 (bits 6 and 7) is the calculation method.
        /// </summary>
        byte _Flags;
        const int pRate2PartOfBrutto = 1;
        const int pVatType = 2;
        const int pShowZeroOnInvoice = 8;
        const int pFollowAccount = 16;
        const int pFollowAccount2 = 32;
        const int pMethod = 192;
        public byte _VatOperationCode;
        public double _Rate;
        public double _Rate2;
        public double _RateAfterDate;
        public double _Rate2AfterDate;
        public DateTime _Date;
        public string _Account;
        public string _UnrealizedAccount;
        public string _OffsetAccount;
        public string _AccountRate2;
        public string _OffsetAccountRate2;
        public string _TypeSales;
        public string _TypeBuy;

        public string _Rate1Vat;
        public string _Rate2Vat;
        public string _OffsetVatOperation;
        public string _ExternalCode;
        public string _Id;

        byte[] _CustomFields;

        public CountryCode _VatCountry;
        public CountryCode _BusinessCountry;
        public CountryCode _ShipmentCountry;
        public byte _MOSSType;
        public byte _RateType;
        public byte _Box;

        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the company the entity relates to
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                // Linking to a master copies the master's company and resets the row number to 0,
                // so the record counts as new and is compared by reference.
                _RowNo = 0;
            }
        }

        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the record within the company, could be the RowNumber or a field like AccountNumber.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }

        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the record within the company, could be the RowNumber or a field like AccountNumber.
        /// This property should not be used for long or decimal fields, strings is being used for backward compatibility with 32-bit versions that does not supports these values.
        /// </summary>
        public string KeyStr
        {
            get { return _Vat; }
            set { _Vat = value; }
        }

        /// <summary>
        /// Returns the property name of the table that uniquely identifies the record within the company, such as "Number" or "RowNumber"
        /// </summary>
        public string PropertyOfKeyStr { get { return "Vat"; } }

        /// <summary>
        /// Returns Account name of the KeyStr row within the company, could be the name of the account, the search name of the debtor etc.
        /// </summary>
        public string KeyName { get { return _Name; } }

        #region IUpdateAndNotes implementation
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// The Luma Framework uses the property value of the entity to determine if notes exists for this entity, could be a timestamp, createdAt or a boolean
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        /// <summary>
        /// The Luma Framework uses the property value of the entity to determine if documents exists for this entity, could be a timestamp, createdAt or a boolean
        /// </summary>
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        /// <summary>Bit #0: 'Second takst bruttogrundlag (20)'</summary>
        public bool _Rate2PartOfBrutto { get { return (_Flags & pRate2PartOfBrutto) != 0; } set { _Flags = (byte)((_Flags & ~pRate2PartOfBrutto) | (value ? pRate2PartOfBrutto : 0)); } }
        /// <summary>Bit #1: 'Moms type'</summary>
        public GLVatSaleBuy _VatType { get { return (GLVatSaleBuy)((_Flags & pVatType) >> 1); } set { _Flags = (byte)((_Flags & ~(int)pVatType) | (((byte)value & 1) << 1)); } }
        /// <summary>Bit #3: 'Vis nul på faktura'</summary>
        public bool _ShowZeroOnInvoice { get { return (_Flags & pShowZeroOnInvoice) != 0; } set { _Flags = (byte)((_Flags & ~pShowZeroOnInvoice) | (value ? pShowZeroOnInvoice : 0)); } }
        /// <summary>Bit #4: 'Følger konto'</summary>
        public bool _FollowAccount { get { return (_Flags & pFollowAccount) != 0; } set { _Flags = (byte)((_Flags & ~pFollowAccount) | (value ? pFollowAccount : 0)); } }
        /// <summary>Bit #5: 'Afstemmingskonto følger konto'</summary>
        public bool _FollowAccount2 { get { return (_Flags & pFollowAccount2) != 0; } set { _Flags = (byte)((_Flags & ~pFollowAccount2) | (value ? pFollowAccount2 : 0)); } }
        /// <summary>Bit #6: 'Momsberegningsmetode'</summary>
        public GLVatCalculationMethod _Method { get { return (GLVatCalculationMethod)((_Flags & pMethod) >> 6); } set { _Flags = (byte)((_Flags & ~(int)pMethod) | (((byte)value & 3) << 6)); } }

        /// <summary>
        /// used to link a cached row to its subcache.
        /// </summary>
        /// <returns>Type of the master-most entity</returns>
        public Type BaseEntityType() { return typeof(GLVat); }

        public override bool Equals(object obj)
        {
            var b = obj as GLVat;
            if (b != null && (_RowNo != 0 || this._RowNo != 0)) // if both RowId is zero then we test for reference equality
                return _RowNo == b._RowNo;
            return object.ReferenceEquals(this, b);
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }
        #endregion

        #region Meta information internally used by Luma Framework
        /// <summary>
        /// The Luma Framework uses this identifier to determine the Table the entity relates to
        /// </summary>
        /// <returns></returns>
        public int ClassId() { return CLASSID; }
        /// <summary>
        /// The Luma Framework uses the following method when determining the version of the streaming of an entity.
        /// To determine server to client compabitility.
        /// </summary>
        /// <param name="ClientAPIVersion"></param>
        /// <returns></returns>
        public int Version(int ClientAPIVersion)
        {
            // The newest format comes first; any client at or above a threshold gets that version.
            // Clients below 68 all get version 3.
            if (ClientAPIVersion >= 88)
                return 8;

            if (ClientAPIVersion >= 82)
                return 7;

            if (ClientAPIVersion >= 77)
                return 6;

            if (ClientAPIVersion >= 75)
                return 5;

            if (ClientAPIVersion >= 68)
                return 4;

            return 3;
        }

        /// <summary>
        /// The Luma Framework uses this method to save the contents of the entities.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="SaveVersion"></param>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeByte(_RowNo);
            w.write(_Vat);
            w.write(_Name);
            w.writeByte(_Flags);
            // The external code exists only from version 7 on, and loadFields checks the same
            // threshold.
            if (SaveVersion >= 7)
                w.write(_ExternalCode);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_OffsetAccount, w);
            Streaming.writeString(_AccountRate2, w);
            Streaming.writeString(_OffsetAccountRate2, w);
            // From version 8 on, rates are stored as whole counts of half-hundredths, before that as
            // hundredths. For example, 12.5 is written as 2500 from version 8 on.
            double rateScale = SaveVersion >= 8 ? 200d : 100d;
            w.writeNum(NumberConvert.ToLong(_Rate * rateScale));
            w.writeNum(NumberConvert.ToLong(_Rate2 * rateScale));
            // A single zero byte stands for "no date". In that case the after-date rates are left
            // out, and loadFields checks the date before reading them.
            if (_Date != DateTime.MinValue)
            {
                Streaming.writeSmallDate(_Date, w);
                w.writeNum(NumberConvert.ToLong(_RateAfterDate * rateScale));
                w.writeNum(NumberConvert.ToLong(_Rate2AfterDate * rateScale));
            }
            else
                w.writeByte0();
            w.writeByte(_VatOperationCode);
            // Only the type string that matches the VAT type is written. Any other VAT type gets a
            // placeholder byte, so the reader still finds one string here.
            if (_VatType == GLVatSaleBuy.Salg)
                Streaming.writeString(_TypeSales, w);
            else if (_VatType == GLVatSaleBuy.Buy)
                Streaming.writeString(_TypeBuy, w);
            else
                w.writeByte0();

            Streaming.writeString(_Rate1Vat, w);
            Streaming.writeString(_Rate2Vat, w);
            // These fields are written from version 8 on. Before that a single number stands in
            // their place, which loadFields skips with a single readNum.
            if (SaveVersion >= 8)
            {
                w.writeByte(_Box);
                w.writeByte((byte)_VatCountry);
                w.writeByte((byte)_BusinessCountry);
                w.writeByte((byte)_ShipmentCountry);
                w.writeByte(_MOSSType);
                w.writeByte(_RateType);
                w.write(_Id);
            }
            else
                w.writeNum(0);
            if (SaveVersion >= 4)
                Streaming.writeString(_OffsetVatOperation, w);
            if (SaveVersion >= 5)
                Streaming.writeString(_UnrealizedAccount, w);
            // The writer's company is taken here so that UserFieldDef inside
            // PackFieldsInStreamingManager looks up the right company's field definitions.
            _CompanyId = w.CompanyId;
            // Unpacked user fields take priority over the raw bytes. When they pack to nothing,
            // one zero byte stands in their place.
            if (userFields != null && SaveVersion >= 6)
            {
                var sm = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (sm != null)
                {
                    w.writeBytes(sm);
                    sm.Release();
                }
                else
                    w.writeByte0();
            }
            else if (SaveVersion >= 6)
                Streaming.writeBytes(_CustomFields, w);
        }



        /// <summary>
        /// Torlatec Framework uses this method to load the contents of the entities.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="SavedVersion"></param>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 3 to 8 are understood; anything else raises a VersionException.
            if (SavedWithVersion < 3 || SavedWithVersion > 8)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = r.readByte();
            var obj = (GLVat)Company.GetRecordFromCache(_CompanyId, typeof(GLVat), _RowNo);
            if (obj == null)
              obj = this;
            _Vat = Streaming.readString(r, obj._Vat, 20);
            _Name = Streaming.readString(r, obj._Name, 50);
            _Flags = r.readByte();
            if (SavedWithVersion >= 7)
                _ExternalCode = Streaming.readString(r, obj._ExternalCode, 20);

            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _AccountRate2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccountRate2 = Streaming.ReadKeyStr(r, typeof(GLAccount));
            // From version 8 on, rates are read back divided by 200. Older streams divide by 100,
            // so the same stored 2500 reads back as 25.
            if (SavedWithVersion >= 8)
            {
                _Rate = r.readNum() / 200d;
                _Rate2 = r.readNum() / 200d;
            }
            else
            {
                _Rate = r.readNum() / (double)100;
                _Rate2 = r.readNum() / (double)100;
            }
            _Date = Streaming.readSmallDate(r);
            if (_Date != DateTime.MinValue)
            {
                // The after-date rates exist only when a date was stored. Otherwise they keep
                // whatever this instance held before.
                if (SavedWithVersion >= 8)
                {
                    _RateAfterDate = r.readNum() / 200d;
                    _Rate2AfterDate = r.readNum() / 200d;
                } else
                {
                    _RateAfterDate = r.readNum() / (double)100;
                    _Rate2AfterDate = r.readNum() / (double)100;
                }
            }
            _VatOperationCode = r.readByte();
            // _Flags was read above, so _VatType is already known here and tells which type string
            // follows.
            if (_VatType == GLVatSaleBuy.Salg)
            {
                _TypeSales = r.readString(obj._TypeSales);
                _TypeBuy = null;
            }
            else if (_VatType == GLVatSaleBuy.Buy)
            {
                _TypeBuy = r.readString(obj._TypeBuy);
                _TypeSales = null;
            }
            else
            {
                r.SkipString();
                _TypeBuy = _TypeSales = null;
            }

            _Rate1Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            _Rate2Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            // Before version 8 this block is skipped with a single number read. The fields then
            // keep whatever this instance held before.
            if (SavedWithVersion >= 8)
            {
                _Box = r.readByte();
                _VatCountry = (CountryCode)r.readByte();
                _BusinessCountry = (CountryCode)r.readByte();
                _ShipmentCountry = (CountryCode)r.readByte();
                _MOSSType = r.readByte();
                _RateType = r.readByte();
                _Id = r.readString(obj._Id);
            } else
                r.readNum(); //skip few fields
            if (SavedWithVersion >= 4)
                _OffsetVatOperation = Streaming.ReadKeyStr(r, typeof(GLVatType));
            if (SavedWithVersion >= 5)
                _UnrealizedAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            if (SavedWithVersion >= 6)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(obj._CustomFields, r, out unchanged);
                // The cached row's unpacked user fields are shared only when the
                // bytes are unchanged and the reader is not for internal use. Otherwise they are
                // unpacked lazily from _CustomFields.
                if (unchanged && !r.InternalUse)
                    userFields = obj.userFields;
                else
                    userFields = null;
            }
        }

        #region user fields

        /// <summary>
        /// Returns the userField as an object, using the index. It is recommended caching the index for performance reason.
        /// </summary>
        /// <param name="index">Given by index returned in GetIndex in meta data </param>
        /// <returns>Value of the user field as an object</returns>
        public object GetUserFieldIdx(int index)
        {
            // With no unpacked fields and no raw bytes, the result is null and nothing is
            // allocated. Reading through UserField with raw bytes present builds and caches the
            // row.
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }

        public long GetUserFieldInt64(int index)
        {
            // Passes null when the record has no user fields at all, so no field row is created
            // just to read a default.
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

        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                // When no user fields exist yet, setting a default value (zero here) is skipped,
                // so a record without user fields stays without them.
                if (value != 0 || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != DateTime.MinValue || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != null || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0d || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0f || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                {
                    UserField.setValue(index, value);
                }
            }
        }

        public int UserFieldTableId() { return 8; }

        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, 8);
        }

        /// <summary>
        /// Returns index of a userField. Use this when later using userField indirect. Example GetUserFieldIdx(Index).
        /// </summary>
        /// <param name="Name">Name of userField</param>
        /// <returns>index into userFields array</returns>
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, 8, Name);
        }

        /// <summary>
        /// Returns the userField as an object, using the index
        /// </summary>
        /// <param name="Name">Name of the userField</param>
        /// <returns>Value of the user field as an object</returns>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, 8, UserField, Name);
        }

        /// <summary>
        /// Sets the usesrField
        /// </summary>
        /// <param name="Name">Name of the userField</param>
        /// <param name="value">value to set</param>
        /// <returns>wether or not it was succesfull</returns>
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, 8, UserField, Name, value);
        }

        /// <summary>
        /// This method set the usersField indirectly. GetIndex can be used for cache the index.
        /// </summary>
        /// <param name="index">index into userFields</param>
        /// <param name="value">the value</param>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        /// <summary>
        /// Array of user defined fields
        /// </summary>
        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Findes the master object by using the value of a user defined field, the value must contain a primary key for the master
        /// </summary>
        /// <param name="index">index of the user defined field, must be of type string</param>
        /// <param name="TableId">Classid of the master, must be found in MetadataDistributor.cs</param>
        /// <returns>master entity</returns>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        /// <summary>
        /// Findes the master object by using the value of a user defined field, the value must contain a primary key for the master
        /// </summary>
        /// <param name="index">index of the user defined field, must be of type string</param>
        /// <param name="RefType">Type of the master</param>
        /// <returns>master entity</returns>
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }

        public TableFieldDataRow UserField
        {
            get
            {
                // Built on first use from the raw bytes for table 8 and then cached. Later reads
                // and writes go to this row, not to _CustomFields.
                return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, 8));
            }
            set
            {
                userFields = value;
            }
        }
        #endregion


        #endregion

        #region Vat specific methods
        public double VatPct1(DateTime Date)
        {
            if (_Date != DateTime.MinValue && Date >= _Date)
                return _RateAfterDate;
            return _Rate;
        }

        public double VatPct2(DateTime Date)
        {
            if (_Date != DateTime.MinValue && Date >= _Date)
                return _Rate2AfterDate;
            return _Rate2;
        }

        public double VatAmount(double Amount, DateTime Date, bool RoundTo100)
        {
            return VatAmount1(Amount, Date, RoundTo100, null) + VatAmount2(Amount, Date, RoundTo100, null);
        }

        public double VatAmount(double Amount, DateTime Date, bool RoundTo100, GLVatCalculationMethod? ForcedMethod)
        {
            return VatAmount1(Amount, Date, RoundTo100, ForcedMethod) + VatAmount2(Amount, Date, RoundTo100, ForcedMethod);
        }

        public double VatAmount1(double Amount, DateTime Date, bool RoundTo100, GLVatCalculationMethod? ForcedMethod)
        {
            double vatPct;
            // From the given date on, the after-date rate applies, as long as a date is set. For
            // the rate change date itself, the new rate is used.
            if (_Date != DateTime.MinValue && Date >= _Date)
                vatPct = _RateAfterDate;
            else
                vatPct = _Rate;
            double vatAmount;
            // A forced method overrides the stored one. Net means the amount already includes VAT,
            // so VAT is extracted; otherwise the amount is the base.
            if ((ForcedMethod != null && ForcedMethod == GLVatCalculationMethod.Netto) || (ForcedMethod == null && _Method == GLVatCalculationMethod.Netto))
            {
                if (_Rate2PartOfBrutto)
                {
                    var vatPct2 = VatPct2(Date);
                    if (vatPct2 != 0d)
                    {
                        // When rate 2 is part of the gross, the combined VAT is extracted and then
                        // split by share. For example, 1150 with rates 10 and 5 gives 150 in
                        // total, of which rate 1 gets 100.
                        double totalPct = vatPct + vatPct2;
                        vatAmount = Amount * totalPct / (100d + totalPct);
                        vatAmount = vatAmount * vatPct / totalPct;
                    }
                    else
                        vatAmount = Amount * vatPct / (100d + vatPct);
                }
                else
                    vatAmount = Amount * vatPct / (100d + vatPct);
            }
            else
                vatAmount = Amount * vatPct / 100d;
            return Round(vatAmount, RoundTo100);
        }

        public double VatAmount2(double Amount, DateTime Date, bool RoundTo100, GLVatCalculationMethod? ForcedMethod)
        {
            double vatPct;
            if (_Date != DateTime.MinValue && Date >= _Date)
                vatPct = _Rate2AfterDate;
            else
                vatPct = _Rate2;
            // A zero rate 2 returns early, which also avoids a total percentage of zero in the
            // division below.
            if (vatPct == 0d)
                return 0d;
            double vatAmount;
            if ((ForcedMethod != null && ForcedMethod == GLVatCalculationMethod.Netto) || (ForcedMethod == null && _Method == GLVatCalculationMethod.Netto))
            {
                var vatPct1 = VatPct1(Date);
                if (_Rate2PartOfBrutto)
                {
                    if (vatPct1 != 0d)
                    {
                        // Rate 2's share is the combined VAT minus rate 1's share. With 1150 at 10
                        // and 5, that is 150 minus 100, giving 50.
                        double totalPct = vatPct + vatPct1;
                        vatAmount = Amount * totalPct / (100d + totalPct);
                        vatAmount -= vatAmount * vatPct1 / totalPct;
                    }
                    else
                        vatAmount = Amount * vatPct / (100d + vatPct);
                }
                else
                    vatAmount = Amount * vatPct / (100d + vatPct1);
            }
            else
                vatAmount = Amount * vatPct / 100d;
            return Round(vatAmount, RoundTo100);
        }

        public static double Round(double Amount)
        {
            // Zero returns exactly zero, so the scaling below cannot change its sign.
            if (Amount == 0d)
                return 0d;
            else
            {
                // The tiny scale factor pushes values that sit just below a midpoint, because of
                // binary rounding, up past it before rounding to cents.
                var amt = Amount * 1.00000000000001;
                return Math.Round(amt, 2);
            }
        }

        public static double Round(double Amount, bool RoundTo100)
        {
            if (Amount == 0d)
                return 0d;
            else
            {
                var amt = Amount * 1.00000000000001;
                // RoundTo100 rounds to whole units instead of cents. Math.Round uses banker's
                // rounding at exact midpoints.
                return Math.Round(amt, RoundTo100 ? 0 : 2);
            }
        }
        #endregion
    }

    public class VatCacheFilter : SQLCacheFilter
    {
        readonly GLVatSaleBuy FilterValue;
        public VatCacheFilter(SQLCache cache, GLVatSaleBuy FilterValue) : base(cache)
        {
                this.FilterValue = FilterValue;
        }
        public override bool IsValid(object rec)
        {
            // Keeps only VAT codes whose sale or buy type matches the filter value given at
            // construction.
            return ((GLVat)rec)._VatType == FilterValue;
        }
    }
}

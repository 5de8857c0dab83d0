using System;
using System.Linq;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;

    public class GLDailyJournalLine : ITableFieldData, TorlatecChildEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 46;
        internal int _CompanyId;
        TableFieldDataRow userFields;
        #region Properties

        public int CompanyId { 
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }

        internal int _JournalId;
        public int JournalId { get { return _JournalId; } }
        protected internal int _RowId;
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public float _LineNumber;
        public string _Account;
        public bool _OnHold { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & ~0x01) | (value == true ? 0x01 : 0)); } }
        public string _OffsetAccount;
        public string _TransType;
        public string _Vat;
        public string _VatOperation;
        public string _OffsetVat;
        public string _VatOffsetOperation;
        public string _Text;
        public string _Note;
        public string _ReferenceNumber;
        public string _ProjectText;
        public DateTime _Date;
        public DateTime _DocumentDate;
        public int _Voucher;
        public string _Invoice;
        public bool _SettleIsVoucher { get { return (_Flags & 0x06) == 0x02; } set { _Flags = (byte)((_Flags & ~0x06) | (value == true ? 0x02 : 0)); } }
        public SettleValueType _SettleValue { get { return (SettleValueType)((_Flags & 0x06) >> 1); } set { _Flags = (byte)((_Flags & ~0x06) | ((((int)value) & 0x03) << 1)); } }
        public bool _ForceSettlement { get { return (_Flags & 0x10) != 0; } set { _Flags = (byte)((_Flags & ~0x10) | (value == true ? 0x10 : 0)); } }
        private byte _Flags;
        public bool _Allow0Amount { get { return (_Flags & 0x20) != 0; } set { _Flags = (byte)((_Flags & ~0x20) | (value == true ? 0x20 : 0)); } }
        public bool _Approved { get { return (_Flags & 0x40) != 0; } set { _Flags = (byte)((_Flags & ~0x40) | (value == true ? 0x40 : 0)); } }
        public byte _OffsetAccountType;
        public GLJournalAccountType _OffsetAccountTypeEnum { get { return (GLJournalAccountType)_OffsetAccountType; } set { _OffsetAccountType = (byte)value; } }
        public byte _AccountType;
        public GLJournalAccountType _AccountTypeEnum { get { return (GLJournalAccountType)_AccountType; } set { _AccountType = (byte)value; } }
        public double _Debit;
        public double _Credit;
        public double _DebitCur;
        public double _CreditCur;
        public double _UsedCachDiscount;
        public double _EnteredVatAmount;
        public double _Qty;
        public byte _Currency;
        public Currencies? CurrencyEnum { 
            get { return _Currency <= 0 ? (Currencies?)null : (Currencies)_Currency; }
            set { _Currency = value == null ? (byte)0 : (byte)value; }
        }
        public DCPostType _DCPostType;
        public PaymentTypes _PaymentMethod;
        public string _PaymentId;
        public string _SWIFT;
        public string _PaymentFormat;
        public string _Settlements;
        public string _Payment;
        public string _Withholding;
        public string _Asset;
        public DateTime _DueDate;
        public FAMTransCodes _AssetPostType;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public int _DocumentRef;
        public string _Split;
        public DateTime _SplitFromDate;
        public DateTime _SplitToDate;
        public string _Project;
        public string _PrCategory;

        /// <summary>
        /// Task
        /// </summary>
        public string _Task;
        /// <summary>
        /// Workspace
        /// </summary>
        public string _WorkSpace;
        private byte[] _OffsetAccountList;
        private byte[] _CustomFields;
        #endregion
        #region Get/Set
        public bool HasValues()
        {
            return _Text != null || _Debit != 0d || _Credit != 0d || _Account != null;
        }
        public bool MasterIsSet() { return _JournalId != 0; }

        public Type GetMaster()
        {
            return typeof(GLDailyJournal);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            GLDailyJournal master = MasterEntity as GLDailyJournal;
            if (master != null)
            {
                _JournalId = master.RowId;
                _RowId = 0;
            }
        }

        #endregion
        public Type BaseEntityType() => typeof(GLDailyJournalLine);
        public override bool Equals(object obj)
        {
            var rec = obj as GLDailyJournalLine;
            if (rec != null)
            {
                if (rec._RowId != 0 || _RowId != 0)
                    return rec._RowId == _RowId;
                else if ((_LineNumber == rec._LineNumber) && (_Date == rec._Date) && (_Debit == rec._Debit) && (_Credit == rec._Credit) &&
                    (_Invoice == rec._Invoice) && (_Voucher == rec._Voucher) && (_DocumentRef == rec._DocumentRef) &&
                    (_Account == rec._Account) && (_OffsetAccount == rec._OffsetAccount) &&
                    (_Text == rec._Text) && (_TransType == rec._TransType) &&
                    (_Vat == rec._Vat))
                    return base.Equals(obj);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
                return 5;
            else
                return ClientAPIVersion < 88 ? 6 : 7;
        }
        public int ClassId() { return CLASS_ID; }
        #region Serialize
        public bool _HasOffsetAccounts { get { return _OffsetAccountList != null;} }

        public GLOffsetAccountLine[] GetOffsetAccount(Type type)
        {
            if (_OffsetAccountList == null)
                return null;
            return (GLOffsetAccountLine[])StreamingManager.ToArray(type, _OffsetAccountList, 88, _CompanyId);
        }

        public void SetOffsetAccount(IEnumerable<GLOffsetAccountLine> OffsetAccounts)
        {
            if (OffsetAccounts == null)
            {
                _OffsetAccountList = null;
                return;
            }
            var w = StreamingManagerReuse.Create(_CompanyId);
            w.ToStream(OffsetAccounts);
             _OffsetAccountList = w.ToByteArrayAndExit();
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            byte _AccountType = this._AccountType;
            if (_AccountType > 2)
                _AccountType = 0;
            byte _OffsetAccountType = this._OffsetAccountType;
            if (_OffsetAccountType > 2)
                _OffsetAccountType = 0;
            Int64 iMask = 0;
            if (Streaming.HasValue(_Debit))
                iMask |= 1;
            if (Streaming.HasValue(_Credit))
                iMask |= 2;
            if (Streaming.HasValue(_DebitCur))
                iMask |= 4;
            if (Streaming.HasValue(_CreditCur))
                iMask |= 8;
            if (Streaming.HasValue(_Currency))
                iMask |= 16;
            if (_Invoice != null)
                iMask |= 32;
            if (_AccountType != 0)
                iMask |= 64;
            if (_OffsetAccountType != 0)
                iMask |= 128;
            if (Streaming.HasValue(_DocumentDate))
                iMask |= 256;
            if (_Split != null)
                iMask |= 512;
            if (Streaming.HasValue(_PaymentId))
                iMask |= 1024;

            if (_Flags != 0)
                iMask |= 4096;
            if (_Vat != null)
                iMask |= 8192;
            if (_OffsetVat != null)
                iMask |= 16384;
            if ((_AccountType != 0) || (_OffsetAccountType != 0))
            {
                if (Streaming.HasValue(_Settlements))
                    iMask |= 32768;
                if (Streaming.HasValue(_DueDate))
                    iMask |= 65536;
                if (_Payment != null)
                    iMask |= 134217728;
                if (_DCPostType != 0)
                    iMask |= 268435456;
                if (_PaymentMethod != 0)
                    iMask |= 2048;
            }
            if (_TransType != null)
                iMask |= 131072;
            if (Streaming.HasValue(_DocumentRef))
                iMask |= 262144;
            if (_Project != null)
            {
                iMask |= 524288;
                if (_Task != null)
                    iMask |= 34359738368;
                if (_WorkSpace != null)
                {
                    if (SaveVersion >= ModifyVersion)
                        iMask |= 274877906944;
                }
            }
            if (_PrCategory != null)
                iMask |= 1048576;
            if (_Dim1 != null)
                iMask |= 2097152;
            if (_Dim2 != null)
                iMask |= 4194304;
            if (_Dim3 != null)
                iMask |= 8388608;
            if (_Dim4 != null)
                iMask |= 16777216;
            if (_Dim5 != null)
                iMask |= 33554432;
            if (_Withholding != null)
                iMask |= 67108864;
            if (Streaming.HasValue(_UsedCachDiscount))
                iMask |= 536870912;
            if (Streaming.HasValue(_EnteredVatAmount))
                iMask |= 1073741824;
            if (_Note != null)
                iMask |= 2147483648;
            if (_OffsetAccountList != null)
                iMask |= 4294967296;
            if (_Asset != null)
            {
                if (SaveVersion >= 6)
                    iMask |= 68719476736;
            }
            if (Streaming.HasValue(_ReferenceNumber))
                iMask |= 8589934592;
            if (Streaming.HasValue(_Qty))
                iMask |= 17179869184;

            if (_ProjectText != null)
                iMask |= 137438953472;
            if (userFields != null || _CustomFields != null)
                iMask |= 549755813888;

            if (_BankStatementLine != 0)
                iMask |= 1099511627776;
            if (_PaymentFormat != null)
            {
                if (SaveVersion >= 7)
                    iMask |= 2199023255552;
            }
            if (_SWIFT != null)
            {
                if (SaveVersion >= 7)
                    iMask |= 4398046511104;
            }


            w.writeNum(iMask);
            w.writeNum(_RowId);
            w.writeNum(_JournalId);
            w.write(_LineNumber);
            if ((iMask & 4096) != 0)
                w.writeByte(_Flags);
            if ((iMask & 64) != 0)
                w.writeByte(_AccountType);
            if ((iMask & 128) != 0)
                w.writeByte(_OffsetAccountType);
            if ((iMask & 262144) != 0)
                Streaming.writeNum(_DocumentRef, w);
            Streaming.writeNum(_Voucher, w);
            Streaming.writeSmallDate(_Date, w);
            w.write(_Text);
            if ((iMask & 2147483648) != 0)
                w.writeNotNullStr(_Note);
            if ((iMask & 32) != 0)
            {
                if (SaveVersion >= 6)
                    w.writeNotNullStr(_Invoice);
                else
                    w.writeNum(NumberConvert.GetOnlyNumbers(_Invoice));
            }
            if ((iMask & 256) != 0)
                Streaming.writeSmallDate(_DocumentDate, w);
            if ((_AccountType != 0) || (_OffsetAccountType != 0))
            {

                if ((iMask & 32768) != 0)
                    w.writeNotNullStr(_Settlements);
                if ((iMask & 65536) != 0)
                    Streaming.writeSmallDate(_DueDate, w);
                if ((iMask & 268435456) != 0)
                    w.writeByte((byte)_DCPostType);
                if ((iMask & 134217728) != 0)
                    w.writeNotNullStr(_Payment);
            }
            if ((iMask & 16) != 0)
                w.write(_Currency);
            if ((iMask & 4) != 0)
                Streaming.writeMoneyNotNull(_DebitCur, w);
            if ((iMask & 8) != 0)
                Streaming.writeMoneyNotNull(_CreditCur, w);
            if ((iMask & 1) != 0)
                Streaming.writeMoneyNotNull(_Debit, w);
            if ((iMask & 2) != 0)
                Streaming.writeMoneyNotNull(_Credit, w);

            if ((iMask & 536870912) != 0)
                Streaming.writeMoneyNotNull(_UsedCachDiscount, w);
            if ((iMask & 1073741824) != 0)
                Streaming.writeMoneyNotNull(_EnteredVatAmount, w);
            if ((iMask & 1024) != 0)
                w.writeNotNullStr(_PaymentId);
            if ((iMask & 8589934592) != 0)
                w.writeNotNullStr(_ReferenceNumber);
            if ((iMask & 17179869184) != 0)
                Streaming.writeMoneyNotNull(_Qty, w);
            if ((iMask & 137438953472) != 0)
                w.writeNotNullStr(_ProjectText);
            if ((iMask & 1099511627776) != 0)
                w.writeNum(_BankStatementLine);
            if ((iMask & 4398046511104) != 0)
                w.writeNotNullStr(_SWIFT);
            if ((iMask & 2048) != 0)
                w.writeByte((byte)_PaymentMethod);

            if ((iMask & 512) != 0)
            {
                w.writeNotNullStr(_Split);
                Streaming.writeSmallDate(_SplitFromDate, w);
                Streaming.writeSmallDate(_SplitToDate, w);
            }
            
            if ((iMask & 67108864) != 0)
                w.writeNotNullStr(_Withholding);

            if ((iMask & 524288) != 0)
            {
                w.writeNotNullStr(_Project);
                if ((iMask & 34359738368) != 0)
                    w.writeNotNullStr(_Task);
                if ((iMask & 274877906944) != 0)
                    w.writeNotNullStr(_WorkSpace);
            }
            if ((iMask & 1048576) != 0)
                w.writeNotNullStr(_PrCategory);
            if ((iMask & 2097152) != 0)
                w.writeNotNullStr(_Dim1);
            if ((iMask & 4194304) != 0)
                w.writeNotNullStr(_Dim2);
            if ((iMask & 8388608) != 0)
                w.writeNotNullStr(_Dim3);
            if ((iMask & 16777216) != 0)
                w.writeNotNullStr(_Dim4);
            if ((iMask & 33554432) != 0)
                w.writeNotNullStr(_Dim5);
            if ((iMask & 131072) != 0)
                w.writeNotNullStr(_TransType);
            if ((iMask & 68719476736) != 0)
            {
                w.writeNotNullStr(_Asset);
                w.writeByte((byte)_AssetPostType);
            }
            Streaming.writeString(_Account, w);
            Streaming.writeString(_OffsetAccount, w);
            if ((iMask & 8192) != 0)
            {
                w.writeNotNullStr(_Vat);
                Streaming.writeString(_VatOperation, w);
            }
            if ((iMask & 16384) != 0)
            {
                w.writeNotNullStr(_OffsetVat);
                Streaming.writeString(_VatOffsetOperation, w);
            }
            if ((iMask & 2199023255552) != 0)
                w.writeNotNullStr(_PaymentFormat);
            if ((iMask & 549755813888) != 0)
            {
                if (userFields != null)
                {
                    this._CompanyId = w.CompanyId;
                    var mgr = userFields.PackFieldsInStreamingManager(UserFieldDef());
                    if (mgr != null)
                    {
                        w.writeBytes(mgr);
                        mgr.Release();
                    }
                    else
                        w.writeByte(0);
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
            if ((iMask & 4294967296) != 0)
                Streaming.writeBytes(_OffsetAccountList, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 5 || SavedWithVersion > ModifyVersion)
                VersionException.Exit(this, SavedWithVersion);

            Int64 iMask = r.readNum();
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _JournalId = (int)r.readNum();
            _LineNumber = r.readSingle();
            _Flags = ((iMask & 4096) != 0 ? r.readByte() : (byte)0);
            byte _AccountType = ((iMask & 64) != 0 ? r.readByte() : (byte)0);
            byte _OffsetAccountType = ((iMask & 128) != 0 ? r.readByte() : (byte)0);
            _DocumentRef = ((iMask & 262144) != 0 ? Streaming.readNum32Null(r) : 0);
            _Voucher = Streaming.readNum32Null(r);
            _Date = Streaming.readSmallDate(r);
            _Text = Streaming.readStringClientOrg(r, _Text, 50);
            _Note = ((iMask & 2147483648) != 0 ? Streaming.readStringClientOrg(r, _Note, 300) : null);
            if ((iMask & 32) != 0)
            {
                if (SavedWithVersion >= 6)
                    _Invoice = Streaming.readStringClientOrg(r, _Invoice, 20);
                else
                    _Invoice = NumberConvert.ToStringNull(r.readNum());
            }
            else
                _Invoice = null;
            _DocumentDate = ((iMask & 256) != 0 ? Streaming.readSmallDateNull(r) : DateTime.MinValue);
            if ((_AccountType != 0) || (_OffsetAccountType != 0))
            {
                this._AccountType = _AccountType;
                this._OffsetAccountType = _OffsetAccountType;
                _Settlements = ((iMask & 32768) != 0 ? Streaming.readStringClientOrg(r, _Settlements, 4000) : null);
                _DueDate = ((iMask & 65536) != 0 ? Streaming.readSmallDateNull(r) : DateTime.MinValue);
                _DCPostType = ((iMask & 268435456) != 0 ? (DCPostType)r.readByte() : DCPostType.Other);
                _Payment = ((iMask & 134217728) != 0 ? Streaming.ReadKeyStr(r, typeof(PaymentTerm)) : null);
            }
            else
            {
                this._AccountType = 0;
                this._OffsetAccountType = 0;
                _Settlements = null;
                _DueDate = DateTime.MinValue;
                _DCPostType = DCPostType.Other;
                _Payment = null;
            }
            _Currency = ((iMask & 16) != 0 ? r.readByte() : (byte)0);
            _DebitCur = ((iMask & 4) != 0 ? Streaming.readMoney(r) : 0d);
            _CreditCur = ((iMask & 8) != 0 ? Streaming.readMoney(r) : 0d);
            _Debit = ((iMask & 1) != 0 ? Streaming.readMoney(r) : 0d);
            _Credit = ((iMask & 2) != 0 ? Streaming.readMoney(r) : 0d);
            _UsedCachDiscount = ((iMask & 536870912) != 0 ? Streaming.readMoney32(r) : 0d);
            _EnteredVatAmount = ((iMask & 1073741824) != 0 ? Streaming.readMoney32(r) : 0d);
            _PaymentId = ((iMask & 1024) != 0 ? Streaming.readStringClientOrg(r, _PaymentId, 50) : null);
            _ReferenceNumber = ((iMask & 8589934592) != 0 ? Streaming.readStringClientOrg(r, _ReferenceNumber, 20) : null);
            if ((iMask & 17179869184) != 0)
                _Qty = Streaming.readMoney32(r);
            _ProjectText = ((iMask & 137438953472) != 0 ? Streaming.readStringClientOrg(r, _ProjectText, 1000) : null);
            if ((iMask & 1099511627776) != 0)
                 _BankStatementLine = (int)r.readNum();
            _SWIFT = ((iMask & 4398046511104) != 0 ? Streaming.readStringClientOrg(r, _SWIFT, 11) : null);
            _PaymentMethod = ((iMask & 2048) != 0 ? (PaymentTypes)r.readByte() : PaymentTypes.VendorBankAccount);
            if ((iMask & 512) != 0)
            {
                _Split = Streaming.ReadKeyStr(r, typeof(GLSplitTemplate));
                _SplitFromDate = Streaming.readSmallDateNull(r);
                _SplitToDate = Streaming.readSmallDateNull(r);
            }
            else
            {
                _Split = null;
                _SplitFromDate = DateTime.MinValue;
                _SplitToDate = DateTime.MinValue;
            }
            if ((iMask & 67108864) != 0)
                _Withholding = r.readString();
            else
                _Withholding = null;

            if ((iMask & 524288) != 0)
            {
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
                if ((iMask & 34359738368) != 0)
                    _Task = Streaming.readStringClientOrg(r, _Task, 20);
                else
                    _Task = null;
                if ((iMask & 274877906944) != 0)
                    _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
                else
                    _WorkSpace = null;
            }
            else _Project = _Task = null;

            _PrCategory = ((iMask & 1048576) != 0 ? Streaming.ReadKeyStr(r, typeof(PrCategory)) : null);
            _Dim1 = ((iMask & 2097152) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType1)) : null);
            _Dim2 = ((iMask & 4194304) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType2)) : null);
            _Dim3 = ((iMask & 8388608) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType3)) : null);
            _Dim4 = ((iMask & 16777216) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType4)) : null);
            _Dim5 = ((iMask & 33554432) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType5)) : null);
            _TransType = ((iMask & 131072) != 0 ? Streaming.ReadKeyStr(r, typeof(GLTransType)) : null);
            if ((iMask & 68719476736) != 0)
            {
                _Asset = Streaming.ReadKeyStr(r, typeof(FAM));
                _AssetPostType = (FAMTransCodes)r.readByte();
            }
            else
            {
                _Asset = null;
                _AssetPostType = FAMTransCodes.None;
            }
            _Account = Streaming.ReadKeyStr(r, _AccountType == 1 ? typeof(Debtor) : _AccountType == 0 ? typeof(GLAccount) : typeof(Creditor));
            _OffsetAccount = Streaming.ReadKeyStr(r, _OffsetAccountType == 1 ? typeof(Debtor) : _OffsetAccountType == 0 ? typeof(GLAccount) : typeof(Creditor));
            if ((iMask & 8192) != 0)
            {
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
                _VatOperation = r.readString();
            }
            else
            {
                _Vat = null;
                _VatOperation = null;
            }
            if ((iMask & 16384) != 0)
            {
                _OffsetVat = Streaming.ReadKeyStr(r, typeof(GLVat));
                _VatOffsetOperation = r.readString();
            }
            else
            {
                _OffsetVat = null;
                _VatOffsetOperation = null;
            }
            if ((iMask & 2199023255552) != 0)
                this._PaymentFormat = Streaming.ReadKeyStr(r, typeof(CreditorPaymentFormat));
            else this._PaymentFormat = null;

            if ((iMask & 549755813888) != 0)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                if (r.InternalUse || unchanged == false) userFields = null;
            }
            else
            {
                _CustomFields = null;
                userFields = null;
            }
                

            if ((iMask &  4294967296) != 0)
                _OffsetAccountList = Streaming.readBytes(r);
            else
                _OffsetAccountList = null;
        }
#endregion
#region CustomFields

        public object GetUserFieldIdx(int index)
        {
            return userFields != null ? userFields[index] : _CustomFields != null ? UserField[index] : null;
        }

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

        public void SetUserFieldDouble(string Name, double value)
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

        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0d || _CustomFields != null)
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

        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public int UserFieldTableId() { return 5; }
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, 5); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, 5, Name); }
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, 5, UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, 5, UserField, Name, value); }
        public void SetUserFieldIdx(int index, object value) { UserField[index]  = value; }

        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { 
            get { return UserFieldDef(); }
        }
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }

        public TableFieldDataRow UserField { 
            get  {
                if (userFields == null)
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, 5);
                return userFields;
            }
            set { userFields = value; }
        }

        internal int _BankStatementLine;
        int ModifyVersion { get {  return 7; } }
        #endregion
    }
}

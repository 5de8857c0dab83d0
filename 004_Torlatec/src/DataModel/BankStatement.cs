/*
 * Describes a bank account set up for statement import: its ledger account, posting journal,
 * transaction type, five dimensions, bank identifiers, balances and an optional link to an import
 * format. RowId drives equality and hashing. The ledger account serves as the key string and _Name
 * as the display name. saveFields and loadFields share one positional layout. The bank company id
 * appears from version 4 and the import format id from version 5, both placed ahead of the name,
 * flags and balances. On load, a cached record with the same row id is passed to the string reader
 * together with each length limit.
 */
using System;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.Common.Utility;
using Torlatec.API.GeneralLedger;
using Torlatec.Common.User;

namespace Torlatec.DataModel
{
    public class BankStatement : TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        int _CompanyId;
        int _RowId;
        public int _BankImportId;
        public string _Name;
        /// <summary>
        /// Bits 0 to 5 hold _DaysSlip (0 to 63), bit 6 (0x40) holds _BankConnect2Journal and bit 7
        /// (0x80) holds _BankAsOffset.
        /// </summary>
        byte _Flags;
        public string _Account;
        public double _StartBalance;
        public double _TransBalance;
        public double _AllowedDifInMatch;
        public DateTime _LastTransaction;
        public byte _Currency;
        public string _Journal;
        public string _TransType;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _BankAccountPart1;
        public string _BankAccountPart2;
        public string _IBAN;
        public string _SWIFT;
        public string _ContractId;
        public string _BankCompanyId;

        /// <summary>
        /// PropertyOfKeyStr names Account because KeyStr reads and writes _Account.
        /// </summary>
        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Account"; } }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Notes and documents are not tracked: both report false, and setting them does nothing.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }

        /// <summary>
        /// Only the low six bits are stored while the two high flag bits are kept; for example,
        /// setting 70 (binary 1000110) stores 6.
        /// </summary>
        public int _DaysSlip        {get => _Flags & 0b00111111; set => _Flags =(byte)(_Flags & 0b11000000 | value & 0b00111111);}
        public bool _BankConnect2Journal    {get =>(_Flags & 0x40)!= 0;    set => _Flags = (byte)((_Flags & ~0x40)| (value ? 0x40 : 0));}

        public Type BaseEntityType()
        {
            return typeof(BankStatement);
        }

        public override bool Equals(object obj)
        {
            var other = obj as BankStatement;
            // Row ids decide equality only when the other record has one; otherwise the base
            // object.Equals is used.
            if (other != null && other.RowId != 0)
            {
                return this.RowId == other.RowId;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            // For example, client API 48 gives 3, 49 to 55 gives 4, and 56 and above gives 5.
            if (ClientAPIVersion < 56)
                return ClientAPIVersion < 49 ? 3 : 4;
            return 5;
        }

        public int ClassId() { return 121; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeString(this._Account, w);
            Streaming.writeString(this._Journal, w);
            Streaming.writeString(this._TransType, w);
            Streaming.writeString(this._Dim1, w);
            Streaming.writeString(this._Dim2, w);
            Streaming.writeString(this._Dim3, w);
            Streaming.writeString(this._Dim4, w);
            Streaming.writeString(this._Dim5, w);

            Streaming.writeMoney(this._AllowedDifInMatch, w);
            Streaming.writeNum(this._Currency, w);
            Streaming.writeString(this._BankAccountPart1, w);
            Streaming.writeString(this._BankAccountPart2, w);
            Streaming.writeString(this._IBAN, w);
            Streaming.writeString(this._SWIFT, w);
            Streaming.writeString(this._ContractId, w);
            // Fields added in later versions are written only when the target version has them,
            // and always at the same spot before _Name, so an older reader finds its own layout.
            if (SaveVersion >= 4)
                Streaming.writeString(this._BankCompanyId, w);
            
            if (SaveVersion >= 5)
                Streaming.writeNum(this._BankImportId, w);

            Streaming.writeString(this._Name, w);
            w.write(this._Flags);
            Streaming.writeMoney(this._StartBalance, w);
            Streaming.writeMoney(this._TransBalance, w);
            Streaming.writeSmallDate(this._LastTransaction, w);      
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 3 to 5 load; any other version goes to VersionException.Exit.
            if (SavedWithVersion < 3  || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int) r.readNum();

            // Looks up a cached BankStatement with the same company and row id. If none is found,
            // the record itself is used, and its current values are passed to readString for each
            // string field.
            var lastReadRecord = (BankStatement)Company.GetRecordFromCache(_CompanyId, typeof(BankStatement), _RowId) ?? this;
            this._Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            this._Journal = Streaming.ReadKeyStr(r, typeof(GLDailyJournal));
            this._TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
            this._Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            this._Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            this._Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            this._Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            this._Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));

            this._AllowedDifInMatch = Streaming.readMoney(r);
            // Currency is kept as a byte in which 0 means none; CurrencyEnum translates it.
            this._Currency = Streaming.readByteNull(r);
            this._BankAccountPart1 = Streaming.readString(r, lastReadRecord._BankAccountPart1, 8);
            this._BankAccountPart2 = Streaming.readString(r, lastReadRecord._BankAccountPart2, 20);
            this._IBAN = Streaming.readString(r, lastReadRecord._IBAN, 40);
            this._SWIFT = Streaming.readString(r, lastReadRecord._SWIFT, 11);
            this._ContractId = Streaming.readString(r, lastReadRecord._ContractId, 20);
            // These checks mirror saveFields: a version 3 stream carries neither field, so
            // _BankCompanyId and _BankImportId keep whatever values they already had.
            if (SavedWithVersion >= 4)
                this._BankCompanyId = Streaming.readString(r, lastReadRecord._BankCompanyId, 20);
            
            if (SavedWithVersion >= 5)
                this._BankImportId = Streaming.readNum32Null(r);

            this._Name = Streaming.readString(r, lastReadRecord._Name, 50);
            this._Flags = r.readByte();
            this._StartBalance = Streaming.readMoney(r);
            this._TransBalance = Streaming.readMoney(r);
            this._LastTransaction = Streaming.readSmallDate(r);
        }

        public string KeyStr
        {
            get { return _Account; }
            set { _Account = value; }
        }

        public BankStatement() { }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public Currencies? CurrencyEnum
        {
            // A stored 0 maps to null, and null maps back to 0; any other byte is cast to
            // Currencies.
            get => _Currency > 0 ? (Currencies)_Currency : (Currencies?)null;
            set { _Currency = value.HasValue ? (byte)value.Value : (byte)0; }
        }
        /// <summary>
        /// Bit 7 of _Flags; the setter leaves the other bits, including _DaysSlip, as they are.
        /// </summary>
        public bool _BankAsOffset   {get =>(_Flags & 0x80)    !=0;    set => _Flags = (byte)(     (_Flags & ~0x80)  |   (value ? 0x80 : 0));}
    }
}

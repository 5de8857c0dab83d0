/*
 * Holds one bank account's claim setup for a company, keyed by its name, and moves it to and from
 * a binary stream. saveFields writes the row id, the name, the flag byte and each setting in a
 * fixed order. loadFields checks that the data was saved with version 1 and reads the fields back
 * in that same order, so the two methods must change together. Five boolean settings share the
 * single _Flags byte through bit masks and travel as one byte. Equality and hashing rest on the
 * row id once either side has a non-zero id.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [Serializable]
    public class IOBSBankAccountSetup : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        /// <summary>
        /// Nothing in the stream carries the company id. In this class only loadFields sets it,
        /// copying it from the reader.
        /// </summary>
        int _CompanyId; public int CompanyId { get { return _CompanyId; } }
        /// <summary>
        /// Zero means no stored row. In that case Equals falls back to reference identity and
        /// GetHashCode returns 0.
        /// </summary>
        int _RowId; public int RowId { get { return _RowId; } }

        /// <summary>
        /// Packed storage for the five bit properties below, written and read as one raw byte. Bits
        /// 32, 64 and 128 are mapped by no property here, but they survive a save and load because
        /// the whole byte is streamed.
        /// </summary>
        byte _Flags;
    /// <summary>
    /// The key of this entity, which KeyStr and KeyName both read.
    /// </summary>
    public string _Name;
    public  string _BankAccountLedger;
    public  string _BankAccountBankNumber;
    public  string _BankAccountNumber;
    public  string _ClaimsURL;
    public  string _UserName;
    public  string _Password;
    public  string _FinalDueDateTermsOfPayment;
    public  string _Indentifier;
    public  double _MinClaimAmount;
    public  string _BankAccountGLAccount;
    public  double _NoticeAndPaymentFeePrinting;
    public  double _NoticeAndPaymentFeePaperless;
    public DateTime _ReferenceDate;
    public Int16 _DefaultChargeFirstDays;
    public  double _DefaultChargeFirstAmount;
    public Int16 _DefaultChargeSecondDays;
    public  double _DefaultChargeSecondAmount;
    public  double _OtherCost;
    public  double _OtherDefaultCosts;
    public  string _DefaultInterestRule;
    public  double _DefaultInterestPercentage4;
    public  string _DefaultInterestSpecialCode;
    public  string _CurrencyInfoReferenceRate;
    public  string _CurrencyInfoCurrency;
    public  string _CurrencyInfoPaymentRate;
    public DateTime _DiscountReferenceDate;
    public Int16 _DiscountFirstDays;
    public  double _DiscountFirstAmount;
    public Int16 _DiscountSecondDays;
    public  double _DiscountSecondAmount;
    public  Byte _BillPresentmentSystemType;
    public  string _BillPresentmentSystemParameters;
    public  string _DefaultChargeAccount;
    public  string _NoticeChargeAccount;
    public  string _DefaultInterestAccount;
    public  string _OtherCostAccount;
    public  string _CapitalGainsTaxAccount;
    public  double _PrintingCharge;
    public  double _PaperlessCharge;

    /// <summary>
    /// Setting KeyStr renames the entity, because it writes straight to _Name.
    /// </summary>
    public string KeyStr { get { return _Name; } set { _Name = value; } }
    public string KeyName { get { return _Name; } }
    /// <summary>
    /// Reports the literal "Name" as the property behind the string key.
    /// </summary>
    public string PropertyOfKeyStr { get { return "Name"; } }
    /// <summary>
    /// Neither UpdatedAt nor Attachment is written by saveFields, so both are lost on a stream
    /// round trip.
    /// </summary>
    public DateTime UpdatedAt { get; set; }

     /// <summary>
     /// The getter always returns false and the setter discards its value, so assigning true has no
     /// effect; HasDocs below behaves the same way.
     /// </summary>
     public bool HasNotes { get { return false; } set { } }

    public bool HasDocs { get { return false; } set { } }

    public object Attachment{ get; set; }

        #region Bit properties
            /// <summary>
            /// Each property maps one bit of _Flags. The getter tests the mask; the setter clears
            /// the bit and then ORs it back in, leaving the other bits alone. Example: with _Flags
            /// = 5 (masks 1 and 4 set), setting _IsPartialPaymentAllowed to true gives 7, and then
            /// setting this property to false gives 6.
            /// </summary>
            public bool _DiscountIsPostRefDate { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
            
            public bool _IsPartialPaymentAllowed { get { return (_Flags & 2) != 0; } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }
            
            public bool _Bankprintsclaim { get { return (_Flags & 4) != 0; } set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); } }
            
            public bool _DefaultClaimBankAccount { get { return (_Flags & 8) != 0; } set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); } }
            
            public bool _PermitOutOfSequencePayment { get { return (_Flags & 16) != 0; } set { _Flags = (byte)((_Flags & ~16) | (value ? 16 : 0)); } }
            
        #endregion Bit properties
        /// <summary>
        /// Reports this exact class rather than a base or derived type.
        /// </summary>
        public Type BaseEntityType() { return (typeof(IOBSBankAccountSetup)); }
        /// <summary>
        /// Once either side has a non-zero row id, two setups are equal only if their ids match, so
        /// an unsaved one (id 0) never equals a stored one. When both ids are zero, only the same
        /// instance is equal. A null or non-setup argument takes the reference branch and compares
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            IOBSBankAccountSetup m = (obj as IOBSBankAccountSetup);
            if (m != null && (_RowId != 0 || m._RowId != 0))
            {
                return (_RowId == m._RowId);
            }
            else
            {
                return ((object) this == (object) m);
            }
        }
        /// <summary>
        /// Agrees with Equals: entities that are equal by row id share that id as their hash, and
        /// all unsaved entities hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        /// <summary>
        /// The format version is 1 whatever the client API version is, and loadFields accepts only
        /// data saved with 1.
        /// </summary>
        public int Version(int ClientAPIVersion) { return 1; }
        /// <summary>
        /// Fixed class id for this entity type.
        /// </summary>
        public int ClassId() { return 351; }
        /// <summary>
        /// The write order here is the stream layout, and loadFields must match it read for read;
        /// SaveVersion is not consulted. The flags and the bill presentment type go out as raw
        /// single bytes right after the name. The stream order differs from the declaration order,
        /// and inserting a field shifts every later position.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Torlatec.Common.Streaming.writeNum(_RowId, w);
            Torlatec.Common.StreamingManager.writeString(_Name, w);
            w.Write(_Flags);
            w.Write(_BillPresentmentSystemType);
            Torlatec.Common.StreamingManager.writeString(_BankAccountLedger, w);
            Torlatec.Common.StreamingManager.writeString(_BankAccountBankNumber, w);
            Torlatec.Common.StreamingManager.writeString(_BankAccountNumber, w);
            Torlatec.Common.StreamingManager.writeString(_ClaimsURL, w);
            Torlatec.Common.StreamingManager.writeString(_UserName, w);
            Torlatec.Common.StreamingManager.writeString(_Password, w);
            Torlatec.Common.StreamingManager.writeString(_FinalDueDateTermsOfPayment, w);
            Torlatec.Common.StreamingManager.writeString(_Indentifier, w);
            Torlatec.Common.Streaming.writeMoney(_MinClaimAmount, w);
            Torlatec.Common.Streaming.writeMoney(_NoticeAndPaymentFeePrinting, w);
            Torlatec.Common.Streaming.writeMoney(_NoticeAndPaymentFeePaperless, w);
            Torlatec.Common.Streaming.writeSmallDate(_ReferenceDate, w);
            Torlatec.Common.Streaming.writeNum(_DefaultChargeFirstDays, w);
            Torlatec.Common.Streaming.writeMoney(_DefaultChargeFirstAmount, w);
            Torlatec.Common.Streaming.writeNum(_DefaultChargeSecondDays, w);
            Torlatec.Common.Streaming.writeMoney(_DefaultChargeSecondAmount, w);
            Torlatec.Common.Streaming.writeMoney(_OtherCost, w);
            Torlatec.Common.Streaming.writeMoney(_OtherDefaultCosts, w);
            Torlatec.Common.StreamingManager.writeString(_DefaultInterestRule, w);
            Torlatec.Common.Streaming.writeMoney(_DefaultInterestPercentage4, w);
            Torlatec.Common.StreamingManager.writeString(_DefaultInterestSpecialCode, w);
            Torlatec.Common.StreamingManager.writeString(_CurrencyInfoReferenceRate, w);
            Torlatec.Common.StreamingManager.writeString(_CurrencyInfoCurrency, w);
            Torlatec.Common.StreamingManager.writeString(_CurrencyInfoPaymentRate, w);
            Torlatec.Common.Streaming.writeSmallDate(_DiscountReferenceDate, w);
            Torlatec.Common.Streaming.writeNum(_DiscountFirstDays, w);
            Torlatec.Common.Streaming.writeMoney(_DiscountFirstAmount, w);
            Torlatec.Common.Streaming.writeNum(_DiscountSecondDays, w);
            Torlatec.Common.Streaming.writeMoney(_DiscountSecondAmount, w);
            Torlatec.Common.StreamingManager.writeString(_BillPresentmentSystemParameters, w);
            Torlatec.Common.Streaming.writeMoney(_PrintingCharge, w);
            Torlatec.Common.Streaming.writeMoney(_PaperlessCharge, w);
            Torlatec.Common.StreamingManager.writeString(_BankAccountGLAccount, w);
            Torlatec.Common.StreamingManager.writeString(_DefaultChargeAccount, w);
            Torlatec.Common.StreamingManager.writeString(_NoticeChargeAccount, w);
            Torlatec.Common.StreamingManager.writeString(_DefaultInterestAccount, w);
            Torlatec.Common.StreamingManager.writeString(_OtherCostAccount, w);
            Torlatec.Common.StreamingManager.writeString(_CapitalGainsTaxAccount, w);

        }

        /// <summary>
        /// Reads the fields in exactly the order saveFields wrote them. Any version other than 1 is
        /// passed to VersionException.Exit before anything is read. Each read must stay at the same
        /// position as its write, or every later field is misread.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
            // The company id comes from the reader context, not from the stream.
            _CompanyId = r.CompanyId;
            _RowId = (int)Torlatec.Common.StreamingManager.readNum(r);
            _Name = Torlatec.Common.StreamingManager.readString(r);
            // Raw bytes, mirroring the two w.Write calls in saveFields.
            _Flags = r.ReadByte();
            _BillPresentmentSystemType = r.ReadByte();
            _BankAccountLedger = Torlatec.Common.StreamingManager.readString(r);
            _BankAccountBankNumber = Torlatec.Common.StreamingManager.readString(r);
            _BankAccountNumber = Torlatec.Common.StreamingManager.readString(r);
            _ClaimsURL = Torlatec.Common.StreamingManager.readString(r);
            _UserName = Torlatec.Common.StreamingManager.readString(r);
            _Password = Torlatec.Common.StreamingManager.readString(r);
            _FinalDueDateTermsOfPayment = Torlatec.Common.StreamingManager.readString(r);
            _Indentifier = Torlatec.Common.StreamingManager.readString(r);
            _MinClaimAmount = Torlatec.Common.Streaming.readMoney32Null(r);
            _NoticeAndPaymentFeePrinting = Torlatec.Common.Streaming.readMoney32Null(r);
            _NoticeAndPaymentFeePaperless = Torlatec.Common.Streaming.readMoney32Null(r);
            // Both date settings are written with writeSmallDate and read back with the Null
            // variant of the small-date reader.
            _ReferenceDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _DefaultChargeFirstDays = Torlatec.Common.Streaming.readNum16Null(r);
            _DefaultChargeFirstAmount = Torlatec.Common.Streaming.readMoney32Null(r);
            _DefaultChargeSecondDays = Torlatec.Common.Streaming.readNum16Null(r);
            _DefaultChargeSecondAmount = Torlatec.Common.Streaming.readMoney32Null(r);
            _OtherCost = Torlatec.Common.Streaming.readMoneyNull(r);
            _OtherDefaultCosts = Torlatec.Common.Streaming.readMoneyNull(r);
            _DefaultInterestRule = Torlatec.Common.StreamingManager.readString(r);
            _DefaultInterestPercentage4 = Torlatec.Common.Streaming.readMoney16Null(r);
            _DefaultInterestSpecialCode = Torlatec.Common.StreamingManager.readString(r);
            _CurrencyInfoReferenceRate = Torlatec.Common.StreamingManager.readString(r);
            _CurrencyInfoCurrency = Torlatec.Common.StreamingManager.readString(r);
            _CurrencyInfoPaymentRate = Torlatec.Common.StreamingManager.readString(r);
            _DiscountReferenceDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _DiscountFirstDays = Torlatec.Common.Streaming.readNum16Null(r);
            _DiscountFirstAmount = Torlatec.Common.Streaming.readMoneyNull(r);
            _DiscountSecondDays = Torlatec.Common.Streaming.readNum16Null(r);
            _DiscountSecondAmount = Torlatec.Common.Streaming.readMoney32Null(r);
            _BillPresentmentSystemParameters = Torlatec.Common.StreamingManager.readString(r);
            _PrintingCharge = Torlatec.Common.Streaming.readMoney32Null(r);
            _PaperlessCharge = Torlatec.Common.Streaming.readMoney32Null(r);
            _BankAccountGLAccount = Torlatec.Common.StreamingManager.readString(r);
            _DefaultChargeAccount = Torlatec.Common.StreamingManager.readString(r);
            _NoticeChargeAccount = Torlatec.Common.StreamingManager.readString(r);
            _DefaultInterestAccount = Torlatec.Common.StreamingManager.readString(r);
            _OtherCostAccount = Torlatec.Common.StreamingManager.readString(r);
            _CapitalGainsTaxAccount = Torlatec.Common.StreamingManager.readString(r);
            
        }
    }
}

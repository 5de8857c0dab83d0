/*
 * Holds one payment record received against a claim batch: its amounts, charges, dates, bank and
 * bill references. It is a child entity keyed by the batch's row id plus its own row id. SetMaster
 * attaches a new entry to a batch. saveFields and loadFields stream every field in one shared
 * order after a version-1 check. Equality and hashing use the (claim number, row id) pair and fall
 * back to reference identity when neither side has a claim number.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Attributes;

namespace Torlatec.DataModel
{
    [Serializable]
    public class IOBSClaimPaymentEntry : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId; public int CompanyId { get { return _CompanyId; } }
        int _RowId; public int RowId { get { return _RowId; } }

        #region Parent
        /// <summary>
        /// Row id of the parent IOBSClaimBatch; HasValues and MasterIsSet treat zero as unlinked.
        /// </summary>
        public int _ClaimNumber;
        #endregion
        public bool HasValues() { return _ClaimNumber != 0; }
        public bool MasterIsSet() { return _ClaimNumber != 0; }
        public Type GetMaster() { return (typeof(IOBSClaimBatch)); }
        /// <summary>
        /// MasterEntity.CompanyId is read first, so a null master fails before the type test. Only
        /// an IOBSClaimBatch master sets the claim number and clears the row id to 0.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as IOBSClaimBatch;
            if (m != null)
            {
                _ClaimNumber = m.RowId;
                _RowId = 0;
            }
        }
        /// <summary>
        /// No bit properties read this byte in this class. It is streamed whole right after the row
        /// id, so its value survives a round trip.
        /// </summary>
        byte _Flags;

        public string _ClaimKey;
        public double _Amount;
        public DateTime _FinalDueDate;
    public string _Identifier;
    public string _Reference;
    public string _CategoryCode;
    public string _RedeemingBank;
    public DateTime _TransactionDate;
    public DateTime _BookingDate;
    public DateTime _ValueDate;
    public string _PaymentType;
    public double _AmountDeposited;
    public double _TotalAmount;
    public double _CapitalGainsTax;
    public string _BillNumber;
    public string _CustmerNumber;
    public double _NoticeChargeAmount;
    public double _DefaultChargeAmount;
    public double _OtherDefaultCostAmount;
    public double _DefautInterestAmount;
    public double _DiscountAmount;
    /// <summary>
    /// The currency is a single byte, written through writeNum and read back with the byte reader.
    /// </summary>
    public  Byte _Currency;
    /// <summary>
    /// The batch number is stored separately from _ClaimNumber, and the stream carries both.
    /// </summary>
    public Int32 _BatchNumber;
   
        public Type BaseEntityType() { return (typeof(IOBSClaimPaymentEntry)); }

        /// <summary>
        /// Once either side has a non-zero claim number, equality needs both the claim number and
        /// the row id to match. Two entries with claim number 0 are equal only if they are the same
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            IOBSClaimPaymentEntry m = (obj as IOBSClaimPaymentEntry);
            if (m != null && (_ClaimNumber != 0 || m._ClaimNumber != 0))
            {
                return (_ClaimNumber == m._ClaimNumber && _RowId == m._RowId);
            }
            else
            {
                return ((object) this == (object) m);
            }
        }
        /// <summary>
        /// Adding 1 keeps row id 0 from zeroing the hash: claim 4 row 0 gives 4, and row 3 gives
        /// 16.
        /// </summary>
        public override int GetHashCode()
        {
            return (_ClaimNumber * (_RowId + 1));
        }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 355; }
        /// <summary>
        /// The stream layout is the key pair, then the flag byte, then the fields. Batch number and
        /// currency come just before the customer number at the end, unlike their declaration
        /// order, and loadFields must follow the same sequence.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Torlatec.Common.StreamingManager.writeNum(_ClaimNumber, w);
            Torlatec.Common.StreamingManager.writeNum(_RowId, w);
            w.Write(_Flags);

            Torlatec.Common.StreamingManager.writeString(_ClaimKey, w);
            Torlatec.Common.Streaming.writeMoney(_Amount, w);
            Torlatec.Common.Streaming.writeSmallDate(_FinalDueDate, w);
            Torlatec.Common.StreamingManager.writeString(_Identifier, w);
            Torlatec.Common.StreamingManager.writeString(_Reference, w);
            Torlatec.Common.StreamingManager.writeString(_CategoryCode, w);
            Torlatec.Common.StreamingManager.writeString(_RedeemingBank, w);
            Torlatec.Common.Streaming.writeSmallDate(_TransactionDate, w);
            Torlatec.Common.Streaming.writeSmallDate(_BookingDate, w);
            Torlatec.Common.Streaming.writeSmallDate(_ValueDate, w);
            Torlatec.Common.StreamingManager.writeString(_PaymentType, w);
            Torlatec.Common.Streaming.writeMoney(_AmountDeposited, w);
            Torlatec.Common.Streaming.writeMoney(_TotalAmount, w);
            Torlatec.Common.Streaming.writeMoney(_CapitalGainsTax, w);
            Torlatec.Common.StreamingManager.writeString(_BillNumber, w);
            Torlatec.Common.Streaming.writeMoney(_NoticeChargeAmount, w);
            Torlatec.Common.Streaming.writeMoney(_DefaultChargeAmount, w);
            Torlatec.Common.Streaming.writeMoney(_OtherDefaultCostAmount, w);
            Torlatec.Common.Streaming.writeMoney(_DefautInterestAmount, w);
            Torlatec.Common.Streaming.writeMoney(_DiscountAmount, w);
            Torlatec.Common.Streaming.writeNum(_BatchNumber, w);
            Torlatec.Common.Streaming.writeNum(_Currency, w);
            Torlatec.Common.StreamingManager.writeString(_CustmerNumber, w);
        }

        /// <summary>
        /// Reads back in saveFields order, after passing any version other than 1 to
        /// VersionException.Exit. The company id comes from the reader, not the stream.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _ClaimNumber = (int)Torlatec.Common.StreamingManager.readNum(r);
            _RowId = (int)Torlatec.Common.StreamingManager.readNum(r);
            _Flags = r.ReadByte();

            _ClaimKey = Torlatec.Common.StreamingManager.readString(r);
            _Amount = Torlatec.Common.Streaming.readMoneyNull(r);
            _FinalDueDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _Identifier = Torlatec.Common.StreamingManager.readString(r);
            _Reference = Torlatec.Common.StreamingManager.readString(r);
            _CategoryCode = Torlatec.Common.StreamingManager.readString(r);
            _RedeemingBank = Torlatec.Common.StreamingManager.readString(r);
            _TransactionDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _BookingDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _ValueDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _PaymentType = Torlatec.Common.StreamingManager.readString(r);
            _AmountDeposited = Torlatec.Common.Streaming.readMoneyNull(r);
            _TotalAmount = Torlatec.Common.Streaming.readMoneyNull(r);
            _CapitalGainsTax = Torlatec.Common.Streaming.readMoneyNull(r);
            _BillNumber = Torlatec.Common.StreamingManager.readString(r);
            _NoticeChargeAmount = Torlatec.Common.Streaming.readMoneyNull(r);
            _DefaultChargeAmount = Torlatec.Common.Streaming.readMoneyNull(r);
            _OtherDefaultCostAmount = Torlatec.Common.Streaming.readMoneyNull(r);
            _DefautInterestAmount = Torlatec.Common.Streaming.readMoney32Null(r);
            _DiscountAmount = Torlatec.Common.Streaming.readMoney32Null(r);
            // The batch number is read as a 32-bit value and the currency as one byte, matching
            // their field types.
            _BatchNumber = Torlatec.Common.Streaming.readNum32Null(r);
            _Currency = Torlatec.Common.Streaming.readByteNull(r);
            _CustmerNumber = Torlatec.Common.StreamingManager.readString(r);
        }
    }
}

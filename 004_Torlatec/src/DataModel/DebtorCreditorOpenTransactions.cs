using Torlatec.ClientTools;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

#nullable enable

namespace Torlatec.DataModel
{
    /// <summary>
    /// Represents an open transaction for a creditor, typically created from the view of transaction history (DCTransHist) where AmountOpen != 0, for a given DebtorCreditor master.
    /// </summary>
    public class CreditorTransOpen : DCTransOpen, TorlatecBaseEntity
    {
        public override byte __DCType() { return 2; }
        public Type BaseEntityType() { return typeof(CreditorTransOpen); }
        public CreditorTransOpen() { }
    }
    /// <summary>
    /// Represents an open transaction for a debtor, typically created from the view of transaction history (DCTransHist) where AmountOpen != 0, for a given DebtorCreditor master.
    /// </summary>
    public class DebtorTransOpen : DCTransOpen, TorlatecBaseEntity
    {
        public override byte __DCType() { return 1; }
        public Type BaseEntityType() { return typeof(DebtorTransOpen); }
        public DebtorTransOpen() { }
    }
    /// <summary>
    /// Base class for open transactions in the Debtor/Creditor system. Used to manage and track details of transactions that are not yet closed or settled.
    /// </summary>
    [Serializable]
    public abstract class DCTransOpen : TorlatecStreamableEntity
    {
        const int FlagSendToCollection = 1, FlagOnHold = 2, FlagPaid = 4;

        /// <summary>
        /// The history record this open item belongs to. It is streamed nested at the end of
        /// saveFields.
        /// </summary>
        public DCTrans? Trans;
        private int _CompanyId;

        private byte _Flags;
        public double _AmountOpen;
        public double _AmountOpenCur;
        public double _CashDiscount;
        public double _PartialPaymentAmount;
        public DateTime _DueDate;
        public DateTime _CashDiscountDate;
        public DateTime _PaymentDate;
        public PaymentTypes _PaymentMethod;
        public string? _PaymentId;
        public string? _SWIFT;
        /// <summary>
        /// Gets or sets the payment term associated with this object.
        /// </summary>
        /// <value>The payment term string, or null if not set.</value>
        public string? _Payment;
        /// <summary>
        /// Gets or sets the payment format associated with this object.
        /// </summary>
        /// <value>The payment format string, or null if not set.</value>
        public string? _PaymentFormat;
        public byte _CollectionsLetters;
        public DateTime _LastCollectionLetter;
        public DateTime _LastInterest;
        public DateTime _SendTime;
        public string? _Comment;
        public string? _Message;
        public string? _YourRef;
        public string? _StatusInfo;
        public int _PaymentRefId;
        public PaymentStatusLevel _PaymentStatus;

        /// <summary>
        /// Gets or sets a value indicating whether to send to collection.
        /// </summary>
        /// <value>True if send to collection is enabled; otherwise, false.</value>
        public bool _SendToCollection { get { return (_Flags & FlagSendToCollection) != 0; } set { _Flags = (byte)((_Flags & ~FlagSendToCollection) | (value ? FlagSendToCollection : 0)); } }
        /// <summary>
        /// Gets or sets a value indicating whether the object is on hold.
        /// </summary>
        /// <value>True if on hold is enabled; otherwise, false.</value>
        public bool _OnHold { get { return (_Flags & FlagOnHold) != 0; } set { _Flags = (byte)((_Flags & ~FlagOnHold) | (value ? FlagOnHold : 0)); } }
        /// <summary>
        /// Gets or sets a value indicating whether the object is paid.
        /// </summary>
        /// <value>True if paid is enabled; otherwise, false.</value>
        public bool _Paid { get { return (_Flags & FlagPaid) != 0; } set { _Flags = (byte)((_Flags & ~FlagPaid) | (value ? FlagPaid : 0)); } }
        /// <summary>
        /// True when either the paid flag or the on-hold flag is set.
        /// </summary>
        public bool _PaidOrOnHold { get { return (_Flags & (FlagPaid | FlagOnHold)) != 0; } }
        public string? _Vat, _Vat2, _Vat3;
        public double _VatOfCashDiscount, _VatAmount, _VatAmount2, _VatAmount3;
        public double _UsedCashDiscount;

        /// <summary>
        /// The open item has no debtor or creditor type of its own. It takes the type from its
        /// history record, and returns 0 when there is none.
        /// </summary>
        public virtual byte __DCType() { return Trans == null ? (byte)0 : Trans.__DCType(); }
        public override bool Equals(object obj)
        {
            var other = obj as DCTransOpen;
            // Two open items are equal when their history records are equal. If either has no
            // history record, only reference identity counts.
            if (other != null && other.Trans != null && Trans != null)
                return Trans.Equals(other.Trans);
            return this == other;
        }
		public override int GetHashCode()
		{
            return Trans == null ? base.GetHashCode() : Trans.GetHashCode();
		}

        /// <summary>
        /// Uses the same API thresholds as DCTrans.Version but starts at 7, so the nested Trans is
        /// always written with a version that DCTrans also accepts. For example, API 70 gives 8.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 87)
            {
                if (ClientAPIVersion < 84)
                {
                    if (ClientAPIVersion < 81)
                    {
                        if (ClientAPIVersion < 75)
                        {
                            if (ClientAPIVersion < 74)
                            {
                                if (ClientAPIVersion < 73)
                                {
                                    if (ClientAPIVersion < 64)
                                        return 7;
                                    return 8;
                                }
                                return 9;
                            }
                            return 10;
                        }
                        return 11;
                    }
                    return 12;
                }
                return 13;
            }
            return 14;
        }

        public int ClassId() { return (__DCType() == 2) ? (int)CompanyEntityType.CreditorTransOpen : (int)CompanyEntityType.DebtorTransOpen; }

        /// <summary>
        /// The field order here must match loadFields in the same version. Every version-gated
        /// field is gated the same way on both sides.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_Comment);
            w.write(_PaymentId);
            w.writeByte(_Flags);
            Streaming.writeMoney(_AmountOpen, w);
            Streaming.writeMoney(_AmountOpenCur, w);
            Streaming.writeMoney(_CashDiscount, w);
            Streaming.writeSmallDate(_DueDate, w);
            Streaming.writeSmallDate(_LastCollectionLetter, w);
            Streaming.writeSmallDate(_LastInterest, w);
            Streaming.writeSmallDate(_CashDiscountDate, w);
            Streaming.writeNum(_CollectionsLetters, w);
            // From version 14, the used cash discount comes before the partial payment amount, and
            // loadFields reads them in that order.
            if (SaveVersion >= 14)
            {
                Streaming.writeMoney(_UsedCashDiscount, w);
            }
            if (SaveVersion >= 10)
            {
                Streaming.writeMoney(_PartialPaymentAmount, w);
            }
            Streaming.writeSmallDate(_PaymentDate, w);
            w.write(_Message);
            w.write(_SWIFT);
            if (SaveVersion >= 8)
                Streaming.writeNum(_PaymentRefId, w);
            if (SaveVersion >= 9)
            {
                w.write(_YourRef);
                w.write(_StatusInfo);
                Streaming.writeSmallDateTime(_SendTime, w);
                w.writeByte((byte)_PaymentStatus);
            }
            w.writeByte((byte)_PaymentMethod);
            Streaming.writeString(_PaymentFormat, w);
            Streaming.writeString(_Payment, w);
            // From version 11, a single zero byte stands in for the VAT block when all four VAT
            // amounts are zero, and the VAT codes are then not written.
            if (SaveVersion >= 11)
            {
                if (_VatOfCashDiscount == 0 && _VatAmount == 0 && _VatAmount2 == 0 && _VatAmount3 == 0)
                    w.writeByte0();
                else
                {
                    w.writeByte(1);
                    Streaming.writeMoney(_VatOfCashDiscount, w);
                    Streaming.writeMoney(_VatAmount, w);
                    Streaming.writeMoney(_VatAmount2, w);
                    Streaming.writeMoney(_VatAmount3, w);
                    Streaming.writeString(_Vat, w);
                    Streaming.writeString(_Vat2, w);
                    Streaming.writeString(_Vat3, w);
                }
            }
            // A marker byte says whether a nested history record follows. It is only written when
            // the record has an account.
            if (Trans?._Account != null)
            {
                w.writeByte(1);
                // The open item's due date overwrites the one on the history record before it is
                // written, so the nested copy carries the open item's due date.
                Trans._DueDate = Torlatec.Common.Utility.Util.Value(_DueDate);
                // The nested record is delta-encoded against the writer's shared clientParm, so it
                // also becomes the base for the next record on the stream.
                Trans.saveFields(w, SaveVersion);
            }
            else
                w.writeByte0();
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only formats 7 through 14 can be read, which is a narrower range than DCTrans
            // accepts.
            if (SavedWithVersion < 7 || SavedWithVersion > 14)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Comment = r.readString();
            _PaymentId = r.readString();
            _Flags = r.readByte();
            _AmountOpen = Streaming.readMoney(r);
            _AmountOpenCur = Streaming.readMoneyNull(r);
            _CashDiscount = Streaming.readMoneyNull(r);
            _DueDate = Streaming.readSmallDateNull(r);
            _LastCollectionLetter = Streaming.readSmallDateNull(r);
            _LastInterest = Streaming.readSmallDateNull(r);
            _CashDiscountDate = Streaming.readSmallDateNull(r);
            _CollectionsLetters = Streaming.readByteNull(r);
            if (SavedWithVersion >= 14)
            {
                _UsedCashDiscount = Streaming.readMoney32Null(r);
            }
            if (SavedWithVersion >= 10)
                _PartialPaymentAmount = Streaming.readMoneyNull(r);
            _PaymentDate = Streaming.readSmallDateNull(r);
            _Message = r.readString();
            _SWIFT = r.readString();
            if (SavedWithVersion >= 8)
                _PaymentRefId = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 9)
            {
                _YourRef = r.readString();
                _StatusInfo = r.readString();
                _SendTime = Streaming.readSmallDateTimeNull(r);
                _PaymentStatus = (PaymentStatusLevel)r.readByte();
            }
            _PaymentMethod = (PaymentTypes)r.readByte();
            // While the fields are being read, no Trans has been loaded yet on a fresh instance,
            // so __DCType() is 0 and the debtor payment format type is used.
            _PaymentFormat = Streaming.ReadKeyStr(r, (__DCType() == 2) ? typeof(CreditorPaymentFormat) : typeof(DebtorPaymentFormat));
            _Payment = Streaming.ReadKeyStr(r, typeof(PaymentTerm));
            // The VAT marker byte is only present from version 11. Before that, the VAT fields
            // keep whatever value they already had.
            if (SavedWithVersion >= 11)
            {
                if (r.readByte() != 0)
                {
                    _VatOfCashDiscount = StreamingManager.readMoney(r);
                    _VatAmount = StreamingManager.readMoney(r);
                    _VatAmount2 = StreamingManager.readMoney(r);
                    _VatAmount3 = StreamingManager.readMoney(r);
                    _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
                    _Vat2 = Streaming.ReadKeyStr(r, typeof(GLVat));
                    _Vat3 = Streaming.ReadKeyStr(r, typeof(GLVat));
                }
            }
            if (r.readByte() != 0)
            {
                // The nested record's type comes from the existing Trans, so a fresh instance
                // falls to the default branch and leaves Trans null.
                switch (__DCType())
                {
                    case 1: Trans = new DebtorTrans(); break;
                    case 2: Trans = new CreditorTrans(); break;
                    default: Trans = null; break;
                }
                Trans.loadFields(r, SavedWithVersion);
            }
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

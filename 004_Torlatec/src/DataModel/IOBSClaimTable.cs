/*
 * Holds one IOBS claim row and streams it as version 1. saveFields and loadFields walk the fields
 * in exactly the same order: dates go as tick counts, day counts as packed numbers, amounts as
 * doubles and flags as booleans. A field added to one method has to go into the other at the same
 * place, under a new version. The company id comes from the reader, not from the stream, and once
 * the row id is assigned it decides equality and hashing.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A claim sent to an Icelandic bank (IOBS): due dates, amounts, charges, discounts, interest and
    /// the texts printed on the payment slip.
    /// </summary>
    public class IOBSClaimTable : TorlatecBaseEntity, IRowId
    {
        public const int CLASSID = 267;

        /// <summary>
        /// Private and reached only through CompanyId, which accepts a value only while this is
        /// still 0.
        /// </summary>
        int _CompanyId;
        /// <summary>
        /// 0 marks a row that has no id yet; Equals and GetHashCode both depend on that.
        /// </summary>
        int _RowId;
        /// <summary>
        /// Left unset, it is DateTime.MinValue, which goes out as 0 ticks and loads back as
        /// MinValue; the same holds for every date field here.
        /// </summary>
        public DateTime _DueDate;
        public string _Account;
        public string _Claimant;
        public string _PayorId;
        public string _BatchNumber;
        public DateTime _CancellationDate;
        public string _Identifier;
        public double _Amount;
        public string _Reference;
        public DateTime _FinalDueDate;
        public string _BillNumber;
        public string _CustomerNumber;
        public double _NoticeAndPaymentFeePrinting;
        public double _NoticeAndPaymentFeePaperless;
        public DateTime _ReferenceDate;
        /// <summary>
        /// Held as a short but streamed with writeNum, and narrowed back with a cast on load; the
        /// same goes for the other three day counts.
        /// </summary>
        public short _DefaultChargeFirstDays;
        public double _DefaultChargeFirstAmount;
        public short _DefaultChargeSecondDays;
        public double _DefaultChargeSecondAmount;
        public double _OtherCost;
        public double _OtherDefaultCosts;
        public string _DefaultInterestRule;
        public double _DefaultInterestPercentage4;
        public string _DefaultInterestSpecialCode;
        public string _CurrencyInfoReferenceRate;
        public string _CurrencyInfoCurrency;
        public string _CurrencyInfoPaymentRate;
        public DateTime _DiscountReferenceDate;
        public short _DiscountFirstDays;
        public double _DiscountFirstAmount;
        public short _DiscountSecondDays;
        public double _DiscountSecondAmount;
        /// <summary>
        /// Streamed as a raw byte with no enum mapping, so any byte value loads as it is.
        /// </summary>
        public byte _BillPresentmentSystemType;
        public string _BillPresentmentSystemParameters;
        public string _PrintingCAName;
        public string _PrintingCAAddress1;
        public string _PrintingCAAddress2;
        public string _PrintingCAPostalCode;
        public string _PrintingCACity;
        public string _PrintingCARegion;
        public string _PrintingCACountry;
        public string _PrintingPAName;
        public string _PrintingPAAddress1;
        public string _PrintingPAAddress2;
        public string _PrintingPAPostalCode;
        public string _PrintingPACity;
        public string _PrintingPARegion;
        public string _PrintingPACountry;
        public string _PrintingIRText1;
        public double _PrintingIRAmount1;
        public string _PrintingIRText2;
        public double _PrintingIRAmount2;
        public string _PrintingCOMComment1;
        public string _PrintingCOMComment2;
        public string _PrintingCOMComment3;
        public string _PrintingCOMComment4;
        public string _PrintingCOMComment5;
        public bool _DiscountIsPostRefDate;
        public bool _IsPartialPaymentAllowed;
        public bool _PermitOutOfSequencePayment;

        /// <summary>
        /// The company id is write-once: once it is nonzero, later sets are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        /// <summary>
        /// Can be set at any time; changing it while the row is in a hash-based collection changes
        /// its hash code.
        /// </summary>
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public Type BaseEntityType() { return typeof(IOBSClaimTable); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        /// <summary>
        /// Rows with ids compare by id alone, so ids 5 and 5 are equal even when other fields
        /// differ, while ids 5 and 0 are not. When both ids are 0, only the same instance is equal.
        /// Null or another type gives false, because the cast yields null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as IOBSClaimTable;
            if (other != null && (_RowId != 0 || other._RowId != 0))
                return _RowId == other._RowId;
            return (object)this == other;
        }
        /// <summary>
        /// Matches Equals, since equal ids give equal hashes; every row without an id hashes to 0.
        /// </summary>
        public override int GetHashCode() { return _RowId; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The row id goes first, then the other fields in declaration order; loadFields reads
            // exactly this sequence.
            w.writeNum(_RowId);
            // A date is written as its ticks only, so its DateTimeKind is not kept.
            w.write(_DueDate.Ticks);
            w.write(_Account);
            w.write(_Claimant);
            w.write(_PayorId);
            w.write(_BatchNumber);
            w.write(_CancellationDate.Ticks);
            w.write(_Identifier);
            w.write(_Amount);
            w.write(_Reference);
            w.write(_FinalDueDate.Ticks);
            w.write(_BillNumber);
            w.write(_CustomerNumber);
            w.write(_NoticeAndPaymentFeePrinting);
            w.write(_NoticeAndPaymentFeePaperless);
            w.write(_ReferenceDate.Ticks);
            // writeNum packs the short day count; the value always fits back, because it started
            // as a short.
            w.writeNum(_DefaultChargeFirstDays);
            w.write(_DefaultChargeFirstAmount);
            w.writeNum(_DefaultChargeSecondDays);
            w.write(_DefaultChargeSecondAmount);
            w.write(_OtherCost);
            w.write(_OtherDefaultCosts);
            w.write(_DefaultInterestRule);
            w.write(_DefaultInterestPercentage4);
            w.write(_DefaultInterestSpecialCode);
            w.write(_CurrencyInfoReferenceRate);
            w.write(_CurrencyInfoCurrency);
            w.write(_CurrencyInfoPaymentRate);
            w.write(_DiscountReferenceDate.Ticks);
            w.writeNum(_DiscountFirstDays);
            w.write(_DiscountFirstAmount);
            w.writeNum(_DiscountSecondDays);
            w.write(_DiscountSecondAmount);
            // A single raw byte, matched by readByte on load.
            w.write(_BillPresentmentSystemType);
            w.write(_BillPresentmentSystemParameters);
            w.write(_PrintingCAName);
            w.write(_PrintingCAAddress1);
            w.write(_PrintingCAAddress2);
            w.write(_PrintingCAPostalCode);
            w.write(_PrintingCACity);
            w.write(_PrintingCARegion);
            w.write(_PrintingCACountry);
            w.write(_PrintingPAName);
            w.write(_PrintingPAAddress1);
            w.write(_PrintingPAAddress2);
            w.write(_PrintingPAPostalCode);
            w.write(_PrintingPACity);
            w.write(_PrintingPARegion);
            w.write(_PrintingPACountry);
            w.write(_PrintingIRText1);
            w.write(_PrintingIRAmount1);
            w.write(_PrintingIRText2);
            w.write(_PrintingIRAmount2);
            w.write(_PrintingCOMComment1);
            w.write(_PrintingCOMComment2);
            w.write(_PrintingCOMComment3);
            w.write(_PrintingCOMComment4);
            w.write(_PrintingCOMComment5);
            // The three flags close the record; their order must match the three readBoolean
            // calls.
            w.write(_DiscountIsPostRefDate);
            w.write(_IsPartialPaymentAllowed);
            w.write(_PermitOutOfSequencePayment);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is known; any other version exits before a field is read, so no
            // partial row is built.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The company id is not streamed; it comes from the reader.
            _CompanyId = r.CompanyId;
            // readNum gives a wider number, which the cast narrows to the int row id.
            _RowId = (int)r.readNum();
            // Rebuilds the date from the ticks written by saveFields; the result always has Kind
            // Unspecified.
            _DueDate = new DateTime(r.readInt64());
            _Account = r.readString();
            _Claimant = r.readString();
            _PayorId = r.readString();
            _BatchNumber = r.readString();
            _CancellationDate = new DateTime(r.readInt64());
            _Identifier = r.readString();
            _Amount = r.readDouble();
            _Reference = r.readString();
            _FinalDueDate = new DateTime(r.readInt64());
            _BillNumber = r.readString();
            _CustomerNumber = r.readString();
            _NoticeAndPaymentFeePrinting = r.readDouble();
            _NoticeAndPaymentFeePaperless = r.readDouble();
            _ReferenceDate = new DateTime(r.readInt64());
            _DefaultChargeFirstDays = (short)r.readNum();
            _DefaultChargeFirstAmount = r.readDouble();
            _DefaultChargeSecondDays = (short)r.readNum();
            _DefaultChargeSecondAmount = r.readDouble();
            _OtherCost = r.readDouble();
            _OtherDefaultCosts = r.readDouble();
            _DefaultInterestRule = r.readString();
            _DefaultInterestPercentage4 = r.readDouble();
            _DefaultInterestSpecialCode = r.readString();
            _CurrencyInfoReferenceRate = r.readString();
            _CurrencyInfoCurrency = r.readString();
            _CurrencyInfoPaymentRate = r.readString();
            _DiscountReferenceDate = new DateTime(r.readInt64());
            _DiscountFirstDays = (short)r.readNum();
            _DiscountFirstAmount = r.readDouble();
            _DiscountSecondDays = (short)r.readNum();
            _DiscountSecondAmount = r.readDouble();
            // Read as a raw byte, to match the single byte write.
            _BillPresentmentSystemType = r.readByte();
            _BillPresentmentSystemParameters = r.readString();
            _PrintingCAName = r.readString();
            _PrintingCAAddress1 = r.readString();
            _PrintingCAAddress2 = r.readString();
            _PrintingCAPostalCode = r.readString();
            _PrintingCACity = r.readString();
            _PrintingCARegion = r.readString();
            _PrintingCACountry = r.readString();
            _PrintingPAName = r.readString();
            _PrintingPAAddress1 = r.readString();
            _PrintingPAAddress2 = r.readString();
            _PrintingPAPostalCode = r.readString();
            _PrintingPACity = r.readString();
            _PrintingPARegion = r.readString();
            _PrintingPACountry = r.readString();
            _PrintingIRText1 = r.readString();
            _PrintingIRAmount1 = r.readDouble();
            _PrintingIRText2 = r.readString();
            _PrintingIRAmount2 = r.readDouble();
            _PrintingCOMComment1 = r.readString();
            _PrintingCOMComment2 = r.readString();
            _PrintingCOMComment3 = r.readString();
            _PrintingCOMComment4 = r.readString();
            _PrintingCOMComment5 = r.readString();
            _DiscountIsPostRefDate = r.readBoolean();
            _IsPartialPaymentAllowed = r.readBoolean();
            _PermitOutOfSequencePayment = r.readBoolean();
        }
    }
}

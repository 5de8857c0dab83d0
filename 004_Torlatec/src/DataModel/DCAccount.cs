/*
 * Holds an account record for one company, with its address, pricing, VAT, payment, delivery and
 * balance data, and streams it to and from a compact binary format. saveFields and loadFields must
 * stay in lockstep: each writes or reads a 64-bit presence mask, an optional extra int mask and
 * then the values in one fixed order. From save version 11, consecutive records are delta-encoded
 * through the stream's clientParm2, which holds the record written or read just before. A group of
 * fields is sent only when it differs from that record, and the reader copies the earlier value
 * when it is absent. Eight boolean settings share one flags byte, and user-defined fields are kept
 * either as raw bytes or as a row that UserField builds on first use.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Script;
using static Torlatec.Script.parser;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Service;
using Torlatec.Common.Attributes;

namespace Torlatec.DataModel
{
    [Serializable]
    public abstract partial class DCAccount : TorlatecStreamableEntity, ITableFieldData, ObjectWithUserDefinedFields
    {
        /// <summary>
        /// Streamed only for save version 10 and up, and only when it differs from
        /// DateTime.MinValue.
        /// </summary>
        public DateTime _UpdatedAt;
        /// <summary>
        /// Bit 0 backs HasNotes and bit 1 backs HasDocs; the byte is streamed (version 10 and up)
        /// only when nonzero, and loadFields resets it to 0 before reading.
        /// </summary>
        private byte AttachmentFlags;
        /// <summary>
        /// Materialized user-field row; while it is null, values come from the raw _CustomFields
        /// bytes, and UserField builds the row from them on first use.
        /// </summary>
        private TableFieldDataRow userFields;
        private const byte _DCType = 0;
        /// <summary>
        /// A nonzero value makes saveFields write this balance followed by _Overdue; a zero balance
        /// is written as a single zero byte and no overdue amount is stored.
        /// </summary>
        public double _CurBalance;
        /// <summary>
        /// Streamed only when the currency bit (1L &lt;&lt; 7) is set, and _OverdueCur follows it
        /// only when this value is nonzero.
        /// </summary>
        public double _CurBalanceCur;
        public double _Overdue;
        public double _OverdueCur;
        /// <summary>
        /// Set by SetMaster, by the stream in saveFields and loadFields, or once through the
        /// CompanyId setter; it scopes the cache lookup and the user-field definitions.
        /// </summary>
        private int _CompanyId;
        /// <summary>
        /// Zero marks a record without a row identity; Equals and GetHashCode key on this value.
        /// </summary>
        private int _RowId;
        public string _Account;
        public string _Name;
        public string _Address1;
        public string _Address2;
        public string _Address3;
        public string _City;
        public CountryCode _Country;
        public string _ZipCode;
        public Currencies _Currency;
        public string _Phone;
        public string _Group;
        public string _Payment;
        public byte _PriceGroup;
        public double _EndDiscountPct;
        public double _PaymentFee;
        public double _LineDiscountPct;
        public string _InvoiceAccount;
        public string _D2CAccount;
        public VatZones _VatZone;
        /// <summary>
        /// Packs eight booleans, one bit each, from _Blocked (1) to _UseBalance (128); it is
        /// written as one byte in every format.
        /// </summary>
        private byte _Flags;
        public string _LegalIdent;
        public string _EAN;
        public string _EORI;
        public double _CreditMax;
        public string _InvoiceEmail;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public DateTime _LastInvoice;
        public DateTime _lastPayment;
        public DateTime _Created;
        public string _Vat;
        public string _VatOperation;
        public string _Withholding;
        public string _PriceList;
        public string _Employee;
        public string _ItemNameGroup;
        public string _LayoutGroup;
        public string _PostingAccount;
        public string _Shipment;
        public string _PaymentFormat;
        public string _DeliveryTerm;
        public string _PrCategory;
        public Language _Language;
        public PaymentTypes _PaymentMethod;
        public string _PaymentId;
        public string _SWIFT;
        public string _OurAccount;
        public string _VatNumber;
        public string _Www;
        public string _RefInPayment;
        public string _DeliveryId;
        public string _ContactPerson;
        public string _ContactEmail;
        public string _MobilPhone;
        public string _DeliveryName;
        public string _DeliveryAddress1;
        public string _DeliveryAddress2;
        public string _DeliveryAddress3;
        public string _DeliveryZipCode;
        public string _DeliveryCity;
        public CountryCode _DeliveryCountry;
        public long _Interests;
        public long _Products;
        public string _CrmGroup;
        /// <summary>
        /// Raw user-field bytes as read from the stream; saveFields writes them back unchanged when
        /// no row has been materialized.
        /// </summary>
        private byte[] _CustomFields;

        protected DCAccount()
        {
        }

        /// <summary>
        /// The master is always a Company, and MasterIsSet reports true without checking anything.
        /// </summary>
        public bool MasterIsSet() { return true; }

        public Type GetMaster() { return typeof(Company); }

        /// <summary>
        /// Moves the record under the master's company and clears RowId to 0, so Equals no longer
        /// matches it to its old row; a null master changes nothing.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                _RowId = 0;
            }
        }

        public int CompanyId
        {
            get { return _CompanyId; }
            // Accepts only the first assignment: once the id is nonzero, later sets are ignored,
            // so setting 5 and then 7 leaves 5.
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value; }
        }


        /// <summary>
        /// The generic key maps straight onto _Account, so setting KeyStr changes the account
        /// number itself.
        /// </summary>
        public string KeyStr
        {
            get
            {
                return _Account;
            }
            set
            {
                _Account = value;
            }
        }

        public string KeyName
        {
            get
            {
                return this._Name;
            }
        }
        [JsonIgnore]
        public string PropertyOfKeyStr { get { return "Account"; } }

        public DateTime UpdatedAt
        {
            get { return _UpdatedAt; }
            set { _UpdatedAt = value; }
        }

        [JsonIgnore]
        public object Attachment { get; set; }

        /// <summary>
        /// Bit 0 of AttachmentFlags; the setter clears the bit and then ORs in the new value, so
        /// HasDocs is left as it was.
        /// </summary>
        public bool HasNotes
        {
            get { return (AttachmentFlags & 1) != 0; }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); }
        }

        /// <summary>
        /// Bit 1 of AttachmentFlags, updated the same way as HasNotes.
        /// </summary>
        public bool HasDocs
        {
            get { return (AttachmentFlags & 2) != 0; }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); }
        }

        /// <summary>
        /// Once either side has a RowId, equality is decided by RowId alone, so two instances
        /// loaded for row 42 are equal. When both are 0, an instance equals only itself. Null and
        /// objects that are not DCAccount fall through to the reference check and give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DCAccount;
            if (other != null && (other._RowId != 0 || _RowId != 0))
                return _RowId == other._RowId;
            return (object)this == (object)other;
        }

        /// <summary>
        /// Matches the RowId branch of Equals; every record without a row hashes to 0.
        /// </summary>
        public override int GetHashCode() { return _RowId; }

        /// <summary>
        /// Gives 51 when the subclass's __DCType reports 2 and 50 otherwise; the value selects the
        /// user-field table through UserFieldTableId, UserFieldDef and GetUserFieldIndex.
        /// </summary>
        public int ClassId() { return __DCType() == 2 ? 51 : 50; }

        /// <summary>
        /// Subclasses override this; loadFields treats 1 as the Debtor side when it picks cache and
        /// reference types, and any other value as the Creditor side.
        /// </summary>
        public virtual byte __DCType() { return 0; }

        /// <summary>
        /// Each flag property reads one bit of _Flags, and its setter clears that bit before ORing
        /// in the new value so the other bits survive; for example, _Flags = 5 makes _Blocked and
        /// _PricesInclVat true.
        /// </summary>
        public bool _Blocked
        {
            get { return (_Flags & 1) != 0; }
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        public bool _OneTimeClient
        {
            get { return (_Flags & 2) != 0; }
            set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); }
        }

        public bool _PricesInclVat
        {
            get { return (_Flags & 4) != 0; }
            set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); }
        }

        public bool _InvoiceInXML
        {
            get { return (_Flags & 8) != 0; }
            set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); }
        }

        public bool _EEIsNotVatDeclOrg
        {
            get { return (_Flags & 16) != 0; }
            set { _Flags = (byte)((_Flags & ~16) | (value ? 16 : 0)); }
        }

        public bool _DirectDebitActive
        {
            get { return (_Flags & 32) != 0; }
            set { _Flags = (byte)((_Flags & ~32) | (value ? 32 : 0)); }
        }

        public bool _EmailDocuments
        {
            get { return (_Flags & 64) != 0; }
            set { _Flags = (byte)((_Flags & ~64) | (value ? 64 : 0)); }
        }

        public bool _UseBalance
        {
            get { return (_Flags & 128) != 0; }
            set { _Flags = (byte)((_Flags & ~128) | (value ? 128 : 0)); }
        }

        /// <summary>
        /// Replaces all eight flag bits at once, without going through the individual properties.
        /// </summary>
        public void SetFlags(byte Flags) { _Flags = Flags; }

        /// <summary>
        /// Copies only the name, the three address lines, city and zip code; country and every
        /// other field keep their current values.
        /// </summary>
        public void CopyFrom(DCPreviousAddress addr)
        {
            _Name = addr._Name;
            _Address1 = addr._Address1;
            _Address2 = addr._Address2;
            _Address3 = addr._Address3;
            _City = addr._City;
            _ZipCode = addr._ZipCode;
        }

        /// <summary>
        /// Maps a client API version to a stream format: 87 and up gives 12, 81–86 gives 11, 47–80
        /// gives 10 and anything lower gives 9. For example, 85 yields 11, which turns on delta
        /// encoding in saveFields.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 87)
                return 12;
            if (ClientAPIVersion >= 81)
                return 11;
            if (ClientAPIVersion >= 47)
                return 10;
            return 9;
        }

        /// <summary>
        /// Writes RowId, account and name, then the presence masks, then the values in exactly the
        /// order loadFields reads them. A new field needs a matching bit, write position and read
        /// position on both sides.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(_Account);
            w.write(_Name);

            // fields holds the main mask (bits 0–59); extra holds later additions: 1 RefInPayment,
            // 2 Country, 4 DeliveryId, 8 D2CAccount, 16 LineDiscountPct and 32 EORI.
            long fields = 0;
            int extra = 0;
            // The record written before this one on the same stream, if any; this method stores a
            // record there only for version 11 and up.
            var prev = w.clientParm2 as DCAccount;
            // Delta mode: these fields are flagged only when they differ from the previous record,
            // and loadFields copies the previous value when the bit is clear. For example, if two
            // consecutive records share _City, bit 4 stays clear and the city is not written for
            // the second record.
            if (prev != null)
            {
                if (_Group != prev._Group) fields |= 1L << 28;
                if (_Country != prev._Country) extra |= 2;
                if (_City != prev._City) fields |= 1L << 4;
                if (_ZipCode != prev._ZipCode) fields |= 1L << 6;
                if (_PriceGroup != prev._PriceGroup) fields |= 1L << 8;
                if (_EndDiscountPct != prev._EndDiscountPct) fields |= 1L << 10;
                // The currency bit also gates the currency balance block further down, so it is
                // forced on whenever _Currency and _CurBalanceCur are both nonzero, even if the
                // currency did not change.
                if (_Currency != prev._Currency || (_Currency != 0 && _CurBalanceCur != 0d)) fields |= 1L << 7;
                if (_VatZone != prev._VatZone) fields |= 1L << 9;
                if (_PaymentMethod != prev._PaymentMethod) fields |= 1L << 11;
                if (_DeliveryCountry != prev._DeliveryCountry) fields |= 1L << 34;
                if (_Language != prev._Language) fields |= 1L << 32;
                if (_PriceList != prev._PriceList) fields |= 1L << 12;
                if (_Vat != prev._Vat) fields |= 1L << 14;
                if (_VatOperation != prev._VatOperation) fields |= 1L << 15;
                if (_Payment != prev._Payment) fields |= 1L << 16;
                if (_Employee != prev._Employee) fields |= 1L << 17;
                if (_ItemNameGroup != prev._ItemNameGroup) fields |= 1L << 18;
                if (_LayoutGroup != prev._LayoutGroup) fields |= 1L << 33;
                if (_Dim1 != prev._Dim1) fields |= 1L << 36;
                if (_Dim2 != prev._Dim2) fields |= 1L << 37;
                if (_Dim3 != prev._Dim3) fields |= 1L << 38;
                if (_Dim4 != prev._Dim4) fields |= 1L << 39;
                if (_Dim5 != prev._Dim5) fields |= 1L << 40;
                if (_Withholding != prev._Withholding) fields |= 1L << 41;
                if (_Shipment != prev._Shipment) fields |= 1L << 45;
                if (_DeliveryTerm != prev._DeliveryTerm) fields |= 1L << 51;
            }
            else
            {
                // First record: the same fields are compared against defaults, flagging only
                // non-null or nonzero values. This matches loadFields, which then uses a fresh
                // all-default instance as its previous record. The group is always sent.
                fields |= 1L << 28;
                // Country goes into the extra mask only from version 11; older formats write it
                // unconditionally further down.
                if (SaveVersion >= 11) extra |= 2;
                if (_City != null) fields |= 1L << 4;
                if (_ZipCode != null) fields |= 1L << 6;
                if (_PriceGroup != 0) fields |= 1L << 8;
                if (_EndDiscountPct != 0d) fields |= 1L << 10;
                if (_Currency != 0) fields |= 1L << 7;
                if (_VatZone != 0) fields |= 1L << 9;
                if (_PaymentMethod != 0) fields |= 1L << 11;
                if (_DeliveryCountry != 0) fields |= 1L << 34;
                if (_Language != 0) fields |= 1L << 32;
                if (_PriceList != null) fields |= 1L << 12;
                if (_Vat != null) fields |= 1L << 14;
                if (_VatOperation != null) fields |= 1L << 15;
                if (_Payment != null) fields |= 1L << 16;
                if (_Employee != null) fields |= 1L << 17;
                if (_ItemNameGroup != null) fields |= 1L << 18;
                if (_LayoutGroup != null) fields |= 1L << 33;
                if (_Dim1 != null) fields |= 1L << 36;
                if (_Dim2 != null) fields |= 1L << 37;
                if (_Dim3 != null) fields |= 1L << 38;
                if (_Dim4 != null) fields |= 1L << 39;
                if (_Dim5 != null) fields |= 1L << 40;
                if (_Withholding != null) fields |= 1L << 41;
                if (_Shipment != null) fields |= 1L << 45;
                if (_DeliveryTerm != null) fields |= 1L << 51;
            }

            // These fields are not delta-encoded: they are flagged whenever they are set, and
            // loadFields resets them to null or zero when the bit is clear.
            if (_InvoiceEmail != null) fields |= 1L << 0;
            if (_Address1 != null) fields |= 1L << 1;
            if (_Address2 != null) fields |= 1L << 2;
            if (_Address3 != null) fields |= 1L << 3;
            if (_Phone != null) fields |= 1L << 5;
            if (_InvoiceAccount != null) fields |= 1L << 13;
            // Numeric and date fields use Streaming.HasValue rather than a null check to decide
            // whether they are present.
            if (Streaming.HasValue(_CreditMax)) fields |= 1L << 19;
            if (_LegalIdent != null) fields |= 1L << 20;
            if (Streaming.HasValue(_LastInvoice)) fields |= 1L << 21;
            if (Streaming.HasValue(_lastPayment)) fields |= 1L << 22;
            if (_PaymentId != null) fields |= 1L << 23;
            if (_ContactPerson != null) fields |= 1L << 24;
            if (_ContactEmail != null) fields |= 1L << 25;
            if (_MobilPhone != null) fields |= 1L << 26;
            if (_EAN != null) fields |= 1L << 27;
            if (_DeliveryAddress1 != null) fields |= 1L << 29;
            if (_DeliveryAddress2 != null) fields |= 1L << 30;
            if (_DeliveryAddress3 != null) fields |= 1L << 31;
            if (_PostingAccount != null) fields |= 1L << 35;
            if (Streaming.HasValue(_Interests)) fields |= 1L << 42;
            if (Streaming.HasValue(_Products)) fields |= 1L << 43;
            if (_CrmGroup != null) fields |= 1L << 44;

            // Bits 46–59 and the extra mask are used only in version 10 and up, and extra bits 8,
            // 16 and 32 only in version 12.
            if (SaveVersion >= 10)
            {
                if (_DeliveryName != null) fields |= 1L << 46;
                if (_DeliveryZipCode != null) fields |= 1L << 47;
                if (_DeliveryCity != null) fields |= 1L << 48;
                if (_PaymentFormat != null) fields |= 1L << 49;
                if (AttachmentFlags != 0) fields |= 1L << 50;
                if (_SWIFT != null) fields |= 1L << 52;
                if (_PrCategory != null) fields |= 1L << 53;
                if (_UpdatedAt != DateTime.MinValue) fields |= 1L << 54;
                if (_OurAccount != null) fields |= 1L << 55;
                if (_VatNumber != null) fields |= 1L << 56;
                if (_Www != null) fields |= 1L << 57;
                if (Streaming.HasValue(_PaymentFee)) fields |= 1L << 58;
                if (_RefInPayment != null) extra |= 1;
                if (_DeliveryId != null) extra |= 4;
                if (SaveVersion >= 12)
                {
                    if (_D2CAccount != null) extra |= 8;
                    if (Streaming.HasValue(_LineDiscountPct)) extra |= 16;
                    if (_EORI != null) extra |= 32;
                }
                // Bit 59 tells the reader that an extra int follows the main mask.
                if (extra != 0) fields |= 1L << 59;
            }

            // The main mask is always written; the extra int follows only when it is nonzero,
            // matching the bit-59 test in loadFields.
            w.writeNum(fields);
            if (extra != 0)
                w.writeNum(extra);

            // From here on, each write is guarded by the same bit the reader tests and sits at the
            // same position; moving any line shifts every later field for the reader.
            if ((fields & (1L << 1)) != 0) w.writeNotNullStr(_Address1);
            if ((fields & (1L << 2)) != 0) w.writeNotNullStr(_Address2);
            if ((fields & (1L << 3)) != 0) w.writeNotNullStr(_Address3);
            if ((fields & (1L << 4)) != 0) Streaming.writeString(_City, w);
            if ((fields & (1L << 5)) != 0) w.writeNotNullStr(_Phone);
            if ((fields & (1L << 6)) != 0) Streaming.writeString(_ZipCode, w);
            if ((extra & 32) != 0) w.writeNotNullStr(_EORI);

            // From version 11 the country is written as a byte only when its extra bit is set.
            // Below version 11 it is always written as a number, because loadFields reads it
            // unconditionally for those formats.
            if ((extra & 2) != 0)
                w.writeByte((byte)_Country);
            else if (SaveVersion < 11)
                w.writeNum((uint)_Country);

            if ((fields & (1L << 7)) != 0) w.writeByte((byte)_Currency);
            if ((fields & (1L << 8)) != 0) Streaming.writeNum(_PriceGroup, w);
            // The flags byte has no presence bit and is always written.
            w.writeByte(_Flags);
            if ((fields & (1L << 34)) != 0) w.writeByte((byte)_DeliveryCountry);
            if ((fields & (1L << 9)) != 0) w.writeByte((byte)_VatZone);
            if ((fields & (1L << 10)) != 0) Streaming.writeMoney(_EndDiscountPct, w);
            if ((fields & (1L << 11)) != 0) w.writeByte((byte)_PaymentMethod);
            if ((fields & (1L << 12)) != 0) Streaming.writeString(_PriceList, w);
            if ((fields & (1L << 13)) != 0) Streaming.writeString(_InvoiceAccount, w);
            // Bit 28 is set for every record without a previous one; loadFields also reads the
            // group unconditionally for streams older than version 11.
            if ((fields & (1L << 28)) != 0) Streaming.writeString(_Group, w);
            if ((fields & (1L << 33)) != 0) Streaming.writeString(_LayoutGroup, w);
            if ((extra & 8) != 0) w.writeNotNullStr(_D2CAccount);
            if ((fields & (1L << 41)) != 0) Streaming.writeString(_Withholding, w);
            if ((fields & (1L << 14)) != 0) Streaming.writeString(_Vat, w);
            if ((fields & (1L << 15)) != 0) Streaming.writeString(_VatOperation, w);
            if ((fields & (1L << 16)) != 0) Streaming.writeString(_Payment, w);
            if ((fields & (1L << 36)) != 0) Streaming.writeString(_Dim1, w);
            if ((fields & (1L << 37)) != 0) Streaming.writeString(_Dim2, w);
            if ((fields & (1L << 38)) != 0) Streaming.writeString(_Dim3, w);
            if ((fields & (1L << 39)) != 0) Streaming.writeString(_Dim4, w);
            if ((fields & (1L << 40)) != 0) Streaming.writeString(_Dim5, w);
            if ((fields & (1L << 17)) != 0) Streaming.writeString(_Employee, w);
            if ((fields & (1L << 18)) != 0) Streaming.writeString(_ItemNameGroup, w);
            if ((fields & (1L << 35)) != 0) Streaming.writeString(_PostingAccount, w);
            if ((fields & (1L << 44)) != 0) Streaming.writeString(_CrmGroup, w);
            if ((fields & (1L << 45)) != 0) Streaming.writeString(_Shipment, w);
            if ((fields & (1L << 49)) != 0) Streaming.writeString(_PaymentFormat, w);
            if ((fields & (1L << 51)) != 0) Streaming.writeString(_DeliveryTerm, w);
            if ((fields & (1L << 53)) != 0) Streaming.writeString(_PrCategory, w);
            if ((extra & 16) != 0) Streaming.writeMoney(_LineDiscountPct, w);

            // A zero balance is written as one zero byte, and loadFields relies on it reading back
            // as 0 so that no overdue amount is read. A balance of 150.0 with 20.0 overdue writes
            // both amounts.
            if (_CurBalance != 0d)
            {
                StreamingManager.writeMoney(_CurBalance, w);
                StreamingManager.writeMoney(_Overdue, w);
            }
            else
                w.writeByte0();

            // Currency balances are present only when the currency bit is set, and they use the
            // same zero-byte shortcut.
            if ((fields & (1L << 7)) != 0)
            {
                if (_CurBalanceCur != 0d)
                {
                    StreamingManager.writeMoney(_CurBalanceCur, w);
                    StreamingManager.writeMoney(_OverdueCur, w);
                }
                else
                    w.writeByte0();
            }

            // Remaining optional values, each behind its presence bit, in the order loadFields
            // expects them.
            if ((fields & (1L << 20)) != 0) w.writeNotNullStr(_LegalIdent);
            if ((fields & (1L << 27)) != 0) w.writeNotNullStr(_EAN);
            if ((fields & (1L << 19)) != 0) Streaming.writeMoney(_CreditMax, w);
            if ((fields & (1L << 0)) != 0) w.writeNotNullStr(_InvoiceEmail);
            if ((fields & (1L << 21)) != 0) Streaming.writeSmallDate(_LastInvoice, w);
            if ((fields & (1L << 22)) != 0) Streaming.writeSmallDate(_lastPayment, w);
            if ((fields & (1L << 32)) != 0) w.writeByte((byte)_Language);
            if ((fields & (1L << 23)) != 0) w.writeNotNullStr(_PaymentId);
            if ((fields & (1L << 24)) != 0) w.writeNotNullStr(_ContactPerson);
            if ((fields & (1L << 25)) != 0) w.writeNotNullStr(_ContactEmail);
            if ((fields & (1L << 26)) != 0) w.writeNotNullStr(_MobilPhone);
            if ((fields & (1L << 29)) != 0) w.writeNotNullStr(_DeliveryAddress1);
            if ((fields & (1L << 30)) != 0) w.writeNotNullStr(_DeliveryAddress2);
            if ((fields & (1L << 31)) != 0) w.writeNotNullStr(_DeliveryAddress3);
            if ((fields & (1L << 46)) != 0) w.writeNotNullStr(_DeliveryName);
            if ((fields & (1L << 47)) != 0) w.writeNotNullStr(_DeliveryZipCode);
            if ((fields & (1L << 48)) != 0) w.writeNotNullStr(_DeliveryCity);
            if ((fields & (1L << 42)) != 0) w.writeNum(_Interests);
            if ((fields & (1L << 43)) != 0) w.writeNum(_Products);
            if ((fields & (1L << 50)) != 0) w.writeByte(AttachmentFlags);
            if ((fields & (1L << 52)) != 0) w.writeNotNullStr(_SWIFT);
            if ((fields & (1L << 54)) != 0) StreamingManager.writeSmallDateTime(_UpdatedAt, w);
            if ((fields & (1L << 55)) != 0) w.writeNotNullStr(_OurAccount);
            if ((fields & (1L << 56)) != 0) w.writeNotNullStr(_VatNumber);
            if ((fields & (1L << 57)) != 0) w.writeNotNullStr(_Www);
            if ((fields & (1L << 58)) != 0) Streaming.writeMoney(_PaymentFee, w);
            if ((extra & 1) != 0) w.writeNotNullStr(_RefInPayment);
            if ((extra & 4) != 0) w.writeNotNullStr(_DeliveryId);

            // _Created exists only from version 12 and has no presence bit.
            if (SaveVersion >= 12)
                Streaming.writeSmallDate(_Created, w);
            // Keeps this record as the base for the next record's delta; below version 11 this
            // method leaves the base as it is.
            if (SaveVersion >= 11)
                w.clientParm2 = this;

            // Adopts the writer's company before UserFieldDef is called, because the definitions
            // are looked up by _CompanyId.
            _CompanyId = w.CompanyId;
            // A materialized row is repacked against the current definitions, and the packed
            // buffer is released after it is written; a null pack is written as a single zero
            // byte. Without a row, the raw bytes are written back as they were read.
            if (userFields != null)
            {
                var packed = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (packed != null)
                {
                    w.writeBytes(packed);
                    packed.Release();
                }
                else
                    w.writeByte0();
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Reads the layout that saveFields writes. For a delta field a clear bit means the
        /// previous record's value is taken; for the other fields it means null or zero.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only formats 9 to 12 are understood; any other version goes to
            // VersionException.Exit.
            if (SavedWithVersion < 9 || SavedWithVersion > 12)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();

            // Falls back to a fresh instance of the same concrete type, whose default fields match
            // what saveFields assumed when it had no previous record; this requires a
            // parameterless constructor that Activator can call.
            var prev = r.clientParm2 as DCAccount ?? (DCAccount)Activator.CreateInstance(GetType());
            // A __DCType of 1 selects Debtor-side types for the cache lookup and key references;
            // any other value selects the Creditor side.
            bool isDebtor = __DCType() == 1;
            // The cached copy of this row, or this object itself when none is cached, supplies the
            // current value passed to each string read below.
            var cached = (DCAccount)Company.GetRecordFromCache(_CompanyId, isDebtor ? typeof(Debtor) : typeof(Creditor), _RowId) ?? this;

            _Account = Streaming.readString(r, cached._Account, 20);
            _Name = Streaming.readString(r, cached._Name, 60);

            long fields = r.readNum();
            // The extra mask is present only when bit 59 is set; otherwise every extra bit reads
            // as 0.
            int extra = (fields & (1L << 59)) != 0 ? (int)r.readNum() : 0;

            // Reads must follow the exact order of the writes in saveFields.
            _Address1 = (fields & (1L << 1)) != 0 ? Streaming.readString(r, cached._Address1, 60) : null;
            _Address2 = (fields & (1L << 2)) != 0 ? Streaming.readString(r, cached._Address2, 60) : null;
            _Address3 = (fields & (1L << 3)) != 0 ? Streaming.readString(r, cached._Address3, 60) : null;
            // City and zip code are delta fields, so a clear bit keeps the previous record's
            // value.
            _City = (fields & (1L << 4)) != 0 ? Streaming.readString(r, cached._City, 30) : prev._City;
            _Phone = (fields & (1L << 5)) != 0 ? Streaming.readString(r, cached._Phone, 20) : null;
            _ZipCode = (fields & (1L << 6)) != 0 ? Streaming.readString(r, cached._ZipCode, 12) : prev._ZipCode;
            _EORI = (extra & 32) != 0 ? Streaming.readString(r, cached._EORI, 20) : null;

            // From version 11 the country is a delta field in the extra mask; older streams always
            // carry it as a number, which is narrowed to a byte.
            if (SavedWithVersion >= 11)
                _Country = (extra & 2) != 0 ? (CountryCode)r.readByte() : prev._Country;
            else
                _Country = (CountryCode)(byte)r.readNum();

            _Currency = (fields & (1L << 7)) != 0 ? (Currencies)r.readByte() : prev._Currency;
            _PriceGroup = (fields & (1L << 8)) != 0 ? Streaming.readByteNull(r) : prev._PriceGroup;
            // The flags byte is always present.
            _Flags = r.readByte();
            _DeliveryCountry = (fields & (1L << 34)) != 0 ? (CountryCode)r.readByte() : prev._DeliveryCountry;
            _VatZone = (fields & (1L << 9)) != 0 ? (VatZones)r.readByte() : prev._VatZone;
            _EndDiscountPct = (fields & (1L << 10)) != 0 ? Streaming.readMoney(r) : prev._EndDiscountPct;
            _PaymentMethod = (fields & (1L << 11)) != 0 ? (PaymentTypes)r.readByte() : prev._PaymentMethod;

            // Key strings are read with the type of the referenced entity, chosen by side; a
            // Debtor record's price list resolves against DebtorPriceList.
            _PriceList = (fields & (1L << 12)) != 0 ? Streaming.ReadKeyStr(r, isDebtor ? typeof(DebtorPriceList) : typeof(CreditorPriceList)) : prev._PriceList;
            _InvoiceAccount = (fields & (1L << 13)) != 0 ? Streaming.ReadKeyStr(r, isDebtor ? typeof(Debtor) : typeof(Creditor)) : null;
            // Before version 11 the group is always present, whatever bit 28 says.
            _Group = ((fields & (1L << 28)) != 0 || SavedWithVersion < 11) ? Streaming.ReadKeyStr(r, isDebtor ? typeof(DebtorGroup) : typeof(CreditorGroup)) : prev._Group;
            _LayoutGroup = (fields & (1L << 33)) != 0 ? Streaming.ReadKeyStr(r, isDebtor ? typeof(DebtorLayoutGroup) : typeof(CreditorLayoutGroup)) : prev._LayoutGroup;
            // _D2CAccount refers to the opposite side: Creditor for a debtor record and Debtor
            // otherwise.
            if ((extra & 8) != 0)
                _D2CAccount = Streaming.ReadKeyStr(r, isDebtor ? typeof(Creditor) : typeof(Debtor));

            _Withholding = (fields & (1L << 41)) != 0 ? Streaming.ReadKeyStr(r, typeof(Withholding)) : prev._Withholding;
            _Vat = (fields & (1L << 14)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLVat)) : prev._Vat;
            _VatOperation = (fields & (1L << 15)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLVatType)) : prev._VatOperation;
            _Payment = (fields & (1L << 16)) != 0 ? Streaming.ReadKeyStr(r, typeof(PaymentTerm)) : prev._Payment;
            _Dim1 = (fields & (1L << 36)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType1)) : prev._Dim1;
            _Dim2 = (fields & (1L << 37)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType2)) : prev._Dim2;
            _Dim3 = (fields & (1L << 38)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType3)) : prev._Dim3;
            _Dim4 = (fields & (1L << 39)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType4)) : prev._Dim4;
            _Dim5 = (fields & (1L << 40)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLDimType5)) : prev._Dim5;
            _Employee = (fields & (1L << 17)) != 0 ? Streaming.ReadKeyStr(r, typeof(Employee)) : prev._Employee;
            _ItemNameGroup = (fields & (1L << 18)) != 0 ? Streaming.ReadKeyStr(r, typeof(InvItemNameGroup)) : prev._ItemNameGroup;
            _PostingAccount = (fields & (1L << 35)) != 0 ? Streaming.ReadKeyStr(r, typeof(GLAccount)) : null;
            _CrmGroup = (fields & (1L << 44)) != 0 ? Streaming.ReadKeyStr(r, typeof(CrmGroup)) : null;
            _Shipment = (fields & (1L << 45)) != 0 ? Streaming.ReadKeyStr(r, typeof(ShipmentType)) : prev._Shipment;
            _PaymentFormat = (fields & (1L << 49)) != 0 ? Streaming.ReadKeyStr(r, typeof(CreditorPaymentFormat)) : null;
            _DeliveryTerm = (fields & (1L << 51)) != 0 ? Streaming.ReadKeyStr(r, typeof(DeliveryTerm)) : prev._DeliveryTerm;
            _PrCategory = (fields & (1L << 53)) != 0 ? Streaming.ReadKeyStr(r, typeof(PrCategory)) : null;
            _LineDiscountPct = (extra & 16) != 0 ? Streaming.readMoney(r) : 0d;

            // The balance is always present, and the overdue amount follows only after a nonzero
            // balance, mirroring the zero-byte shortcut in saveFields.
            _CurBalance = StreamingManager.readMoney(r);
            _Overdue = _CurBalance != 0d ? StreamingManager.readMoney(r) : 0d;
            if ((fields & (1L << 7)) != 0)
            {
                _CurBalanceCur = StreamingManager.readMoney(r);
                _OverdueCur = _CurBalanceCur != 0d ? StreamingManager.readMoney(r) : 0d;
            }

            // Resets the fields that are only conditionally assigned below, so that a reused
            // instance does not keep values from an earlier load.
            AttachmentFlags = 0;
            _CreditMax = 0d;
            _LastInvoice = DateTime.MinValue;
            _lastPayment = DateTime.MinValue;
            _Products = 0;
            _Interests = 0;

            _LegalIdent = (fields & (1L << 20)) != 0 ? Streaming.readString(r, cached._LegalIdent, 20) : null;
            _EAN = (fields & (1L << 27)) != 0 ? Streaming.readString(r, cached._EAN, 13) : null;
            if ((fields & (1L << 19)) != 0)
                _CreditMax = Streaming.readMoneyNull(r);
            _InvoiceEmail = (fields & (1L << 0)) != 0 ? Streaming.readString(r, cached._InvoiceEmail, 60) : null;
            if ((fields & (1L << 21)) != 0)
                _LastInvoice = Streaming.readSmallDateNull(r);
            if ((fields & (1L << 22)) != 0)
                _lastPayment = Streaming.readSmallDateNull(r);
            _Language = (fields & (1L << 32)) != 0 ? (Language)r.readByte() : prev._Language;
            _PaymentId = (fields & (1L << 23)) != 0 ? Streaming.readString(r, cached._PaymentId, 50) : null;
            _ContactPerson = (fields & (1L << 24)) != 0 ? Streaming.readString(r, cached._ContactPerson, 30) : null;
            _ContactEmail = (fields & (1L << 25)) != 0 ? Streaming.readString(r, cached._ContactEmail, 60) : null;
            _MobilPhone = (fields & (1L << 26)) != 0 ? Streaming.readString(r, cached._MobilPhone, 20) : null;
            _DeliveryAddress1 = (fields & (1L << 29)) != 0 ? Streaming.readString(r, cached._DeliveryAddress1, 60) : null;
            _DeliveryAddress2 = (fields & (1L << 30)) != 0 ? Streaming.readString(r, cached._DeliveryAddress2, 60) : null;
            _DeliveryAddress3 = (fields & (1L << 31)) != 0 ? Streaming.readString(r, cached._DeliveryAddress3, 60) : null;
            _DeliveryName = (fields & (1L << 46)) != 0 ? Streaming.readString(r, cached._DeliveryName, 60) : null;
            _DeliveryZipCode = (fields & (1L << 47)) != 0 ? Streaming.readString(r, cached._DeliveryZipCode, 12) : null;
            _DeliveryCity = (fields & (1L << 48)) != 0 ? Streaming.readString(r, cached._DeliveryCity, 30) : null;
            if ((fields & (1L << 42)) != 0)
                _Interests = r.readNum();
            if ((fields & (1L << 43)) != 0)
                _Products = r.readNum();
            if ((fields & (1L << 50)) != 0)
                AttachmentFlags = r.readByte();
            _SWIFT = (fields & (1L << 52)) != 0 ? Streaming.readString(r, cached._SWIFT, 11) : null;
            if ((fields & (1L << 54)) != 0)
                _UpdatedAt = StreamingManager.readSmallDateTime(r);
            _OurAccount = (fields & (1L << 55)) != 0 ? Streaming.readString(r, cached._OurAccount, 20) : null;
            _VatNumber = (fields & (1L << 56)) != 0 ? Streaming.readString(r, cached._VatNumber, 20) : null;
            _Www = (fields & (1L << 57)) != 0 ? Streaming.readString(r, cached._Www, 60) : null;
            if ((fields & (1L << 58)) != 0)
                _PaymentFee = Streaming.readMoney16(r);
            _RefInPayment = (extra & 1) != 0 ? Streaming.readString(r, cached._RefInPayment, 30) : null;
            _DeliveryId = (extra & 4) != 0 ? Streaming.readString(r, cached._DeliveryId, 20) : null;

            // Version 12 streams always carry _Created.
            if (SavedWithVersion >= 12)
                _Created = Streaming.readSmallDate(r);

            // When Streaming.readBytes reports unchanged and the reader is not InternalUse, the
            // cached record's materialized row is shared. Otherwise userFields is cleared, and
            // UserField rebuilds it from _CustomFields on first use.
            bool unchanged;
            _CustomFields = Streaming.readBytes(cached._CustomFields, r, out unchanged);
            userFields = (!r.InternalUse && unchanged) ? cached.userFields : null;

            // From version 11 this record becomes the base for the next record; older streams keep
            // the existing base.
            r.clientParm2 = SavedWithVersion >= 11 ? this : prev;
        }

        /// <summary>
        /// Uses the materialized row first. With no row and no bytes it returns null without
        /// building anything; otherwise UserField builds and caches the row.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields != null)
                return userFields[index];
            return _CustomFields != null ? UserField[index] : null;
        }

        /// <summary>
        /// Passes the materialized row, a row built from the bytes, or null when there is no user
        /// data at all; the TableFieldDataRowBase helper converts the entry at index to the
        /// requested type. The other typed getters below follow the same pattern.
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

        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public float GetUserFieldSingle(int index)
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
        /// Name-based getters resolve the index through GetUserFieldIndex on every call and then
        /// delegate to the index-based versions.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Name-based setters resolve the index the same way on every call.
        /// </summary>
        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// Writes into the row when it exists. Otherwise a row is built only if the value is
        /// nonzero or raw bytes exist, so setting 0 on a record without user data does nothing and
        /// creates no row.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Same rule as SetUserFieldInt64, with DateTime.MinValue counting as the empty value.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Same rule, with null counting as the empty value.
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Same rule, with 0 counting as the empty value.
        /// </summary>
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0f || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Same rule, with false counting as the empty value.
        /// </summary>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Same rule, with both null and the empty string counting as empty.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// User fields use ClassId as their table id, so 50 or 51 depending on __DCType.
        /// </summary>
        public int UserFieldTableId() { return ClassId(); }

        /// <summary>
        /// Definitions are looked up per company, so _CompanyId must be set before this is called.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, ClassId());
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, ClassId(), Name);
        }

        /// <summary>
        /// Generic access by name always goes through UserField and so materializes the row.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, ClassId(), UserField, Name);
        }

        /// <summary>
        /// Returns the result of TableField.SetUserField and also materializes the row.
        /// </summary>
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, ClassId(), UserField, Name, value);
        }

        /// <summary>
        /// Assigns through the row's indexer, which always materializes the row first.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<UserDefinedField> UserFields
        {
            get { return UserFieldDef(); }
        }

        /// <summary>
        /// Reads the string user field at index and resolves it to a reference in this company by
        /// table id; FieldMasterRef does the same by entity type.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces any existing row with one built from Values; saveFields then repacks that row
        /// instead of writing the raw bytes.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }

        /// <summary>
        /// On first access, builds the row from the raw bytes, company id and table id and caches
        /// it in userFields. The setter replaces the row, and assigning null makes the next read
        /// rebuild it.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, ClassId())); }
            set { userFields = value; }
        }

    }
}

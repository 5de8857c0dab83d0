/*
 * Holds one debtor or creditor invoice record as public fields and streams it to and from a
 * compact binary form. saveFields builds bit masks (useCF, plus useCF1 when needed) that say which
 * optional fields follow, then writes the payloads in a fixed order that loadFields reads back in
 * the same order. When the stream's clientParm2 holds the previously streamed invoice, counters
 * are written as differences, many key fields are written only when they differ, and the reader
 * fills skipped fields from that same previous record. User-defined fields live either as packed
 * bytes or as an unpacked TableFieldDataRow, and the accessors switch between the two lazily.
 * Computed properties derive discount, VAT, withholding and totals from the stored amounts and the
 * flag bits.
 */
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;
using static Torlatec.Script.parser;
using System;
using System.Collections.Generic;
using Torlatec.API.DebtorCreditor;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Abstract base for the invoice kinds. Subclasses differ through __DCType, which decides the
    /// class id, the key types used when loading, and the user-field table.
    /// </summary>
    [Serializable]
    public abstract class DCInvoice : TorlatecBaseEntity, TorlatecStreamableEntity, IRowId, ITableFieldData
    {
        /// <summary>
        /// Has no payload of its own. saveFields sets CF_Simulation when this is true, and
        /// loadFields derives the value from that bit alone.
        /// </summary>
        public bool _Simulation;
        public int _Prospect;
        /// <summary>
        /// Unpacked user-field row. When non-null it takes precedence over _CustomFields. The
        /// UserField getter and SetUserFields null the packed bytes when they fill it.
        /// </summary>
        TableFieldDataRow userFields;
        const byte _DCType = DCType.Invoice;
        /// <summary>
        /// Set by SetMaster and the CompanyId setter, and overwritten from the stream's CompanyId
        /// in both saveFields and loadFields. Every user-field lookup keys on it.
        /// </summary>
        protected int _CompanyId;
        /// <summary>
        /// Identity used by Equals and GetHashCode. It is streamed as a difference from the
        /// previous record's row id.
        /// </summary>
        int _RowId;
        public string _DCAccount;
        /// <summary>
        /// Streamed only when nonzero. Otherwise loadFields resets it to 0 rather than copying it
        /// from the previous record.
        /// </summary>
        public int _OrderNumber;
        /// <summary>
        /// Numeric invoice number. When an alphanumeric number is set, this holds the value
        /// NumberConvert.GetOnlyNumbers extracts from it (see SetInvoice and saveFields).
        /// </summary>
        public long _InvoiceNumber;
        public DateTime _Date;
        public DateTime _DueDate;
        public DateTime _OrderCreated;
        public DateTime _SendTime;
        public DateTime _CashDiscountDate;
        public DateTime _DeliveryDate;
        public DateTime _SendTimeOIO;
        public int _VoidInvoice;
        public int _PackNote;
        public int _Offer;
        public int _Voucher;
        public int _JournalPostedId;
        public int _ContactRef;
        /// <summary>
        /// Base amount for every derived total below. It has no flag bit, so it is always streamed.
        /// </summary>
        public double _LineTotal;
        public double _Cartons;
        public double _Volume;
        /// <summary>
        /// Streamed as whole thousandths of a unit, not as a money value.
        /// </summary>
        public double _Weight;
        public double _CostValue;
        public double _VatBase;
        public double _VatBase2;
        public double _VatBase3;
        /// <summary>
        /// Percentage paired with _Vat and _VatBase; _VatTotal divides it by 100, so 25 means 25
        /// percent.
        /// </summary>
        public double _VatPct;
        public double _VatPct2;
        public double _VatPct3;
        public double _WithholdingPct;
        public double _EndDiscountPct;
        public double _NoEndDiscountAmount;
        public double _CashDiscount;
        /// <summary>
        /// Streamed only when _Currency is above zero, and then as a 32-bit float, so it comes back
        /// with single precision.
        /// </summary>
        public double _ExchangeRate;
        public Currencies _Currency;
        /// <summary>
        /// Raw byte; VatZoneEnum exposes it as VatZones.
        /// </summary>
        public byte _VatZone;
        public string _NumberSerie;
        public string _DeliveryName;
        public string _DeliveryAddress1;
        public string _DeliveryAddress2;
        public string _DeliveryAddress3;
        public string _DeliveryZipCode;
        public string _DeliveryCity;
        public CountryCode _DeliveryCountry;
        public string _YourRef;
        public string _Requisition;
        public string _ContactName;
        public string _CustomsNo;
        public string _ReferenceNumber;
        /// <summary>
        /// Alphanumeric invoice number. It is null when the number is purely numeric, and
        /// InvoiceNum then falls back to _InvoiceNumber.
        /// </summary>
        public string _InvoiceAN;
        public string _OurRef;
        public string _Remark;
        public string _Payment;
        public string _Vat;
        public string _Vat2;
        public string _Vat3;
        /// <summary>
        /// Bit set read and written by the boolean properties below. Format versions below 14
        /// stream only its low byte.
        /// </summary>
        short _Flags;
        public string _Employee;
        public string _PrCategory;
        public string _Project;
        public string _Shipment;
        public string _DeliveryAccount;
        public string _LayoutGroup;
        public string _DeliveryTerm;
        public string _Installation;
        public string _OrderGroup;
        public string _Approver;
        public string _WorkSpace;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _EAN;
        /// <summary>
        /// Packed user-field bytes exactly as streamed. The bytes are nulled once they are unpacked
        /// into userFields.
        /// </summary>
        byte[] _CustomFields;

        /// <summary>
        /// Attaches this invoice to its owning entity. A non-null master always supplies the
        /// company id. The account key is copied only when the master is a DCAccount, so other
        /// master types leave _DCAccount as it was. A null master changes nothing.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;
            var ac = MasterEntity as DCAccount;
            if (ac != null)
                _DCAccount = ac._Account;
        }
        /// <summary>
        /// Returns the abstract DCInvoice type for every subclass that does not override it.
        /// </summary>
        public virtual System.Type BaseEntityType()
        {
            return typeof(DCInvoice);
        }
        /// <summary>
        /// A plain cast with no range check, so any byte yields a VatZones value even when no
        /// member of that enum has that number.
        /// </summary>
        public VatZones VatZoneEnum { get { return (VatZones)_VatZone; } }
        /// <summary>
        /// Once either side has a row id, equality is by row id alone. Two unsaved invoices (both
        /// ids 0) are equal only if they are the same object. An argument that is not a DCInvoice
        /// makes pp null, and the reference test then returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var pp = obj as DCInvoice;
            if (pp != null && (pp._RowId != 0 || _RowId != 0))
                return this._RowId == pp._RowId;
            return (this == pp);
        }
        /// <summary>
        /// Agrees with Equals for saved rows, since equal row ids give equal hashes. Unsaved
        /// instances all hash to 0, which still agrees because each equals only itself.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        /// <summary>
        /// Subclasses override this to report their kind. ClassId, loadFields and the user-field
        /// lookups all dispatch on the result.
        /// </summary>
        public virtual byte __DCType()
        {
            return DCType.Invoice;
        }
        /// <summary>
        /// Maps a client API version to the stream format number that saveFields and loadFields
        /// accept. Example: 80 gives 11, 81 to 85 give 12, 86 gives 13, 87 gives 14, and 88 or
        /// higher gives 15.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 88)
            {
                if (ClientAPIVersion < 87)
                {
                    if (ClientAPIVersion < 86)
                    {
                        if (ClientAPIVersion < 81)
                            return 11;
                        else
                            return 12;
                    }
                    else
                        return 13;
                }
                else
                    return 14;
            }
            return 15;
        }
        /// <summary>
        /// Debtor invoices and offers map to the debtor binding, and so does any kind not listed,
        /// because the default label shares their branch. Creditor invoices and offers map to the
        /// creditor binding, and retail has a binding of its own.
        /// </summary>
        public int ClassId()
        {
            switch (__DCType())
            {
                default:
                case DCType.DebtorInvoice:
                case DCType.DebtorOffer:
                    return (int)CLBinding.Debtor;
                case DCType.CreditorInvoice:
                case DCType.CreditorOffer:
                    return (int)CLBinding.Creditor;
                case DCType.DebtorRetail:
                    return (int)CLBinding.DebtorRetail;
            }
        }
        /// <summary>
        /// Bits of the 64-bit presence mask useCF, which saveFields writes first. Each set bit
        /// means the matching field's payload follows in the stream. Bits from 0x80000000 up need
        /// long constants. These values define the stored format, so changing any of them breaks
        /// reading of data already written.
        /// </summary>
        const int CF_YourRef = 0x00000004;
        const int CF_OurRef = 0x00000008;
        const int CF_OrderNumber = 0x00000001;
        const int CF_VoidInvoice = 0x00000002;
        const int CF_Remark = 0x00000010;
        const int CF_Simulation = 0x00000020;
        const int CF_Requisition = 0x00000040;
        const int CF_DeliveryDate = 0x00000080;
        const int CF_DeliveryAddress1 = 0x00000100;
        const int CF_DeliveryAddress2 = 0x00000200;
        const int CF_DeliveryAddress3 = 0x00000400;
        const int CF_VatZone = 0x00000800;
        const int CF_DCAccount = 0x00001000;
        const int CF_DeliveryCountry = 0x00002000;
        const int CF_Currency = 0x00004000;
        const int CF_VatBase = 0x00008000;
        const int CF_VatBase2 = 0x00010000;
        const int CF_VatBase3 = 0x00020000;
        const int CF_VatPct = 0x00040000;
        const int CF_VatPct2 = 0x00080000;
        const int CF_VatPct3 = 0x00100000;
        const int CF_EndDiscountPct = 0x00200000;
        const int CF_CashDiscount = 0x00400000;
        const int CF_SendTime = 0x00800000;
        const int CF_Cartons = 0x01000000;
        const int CF_LayoutGroup = 0x02000000;
        const int CF_DeliveryAccount = 0x04000000;
        const int CF_Vat = 0x08000000;
        const int CF_Vat2 = 0x10000000;
        const int CF_Vat3 = 0x20000000;
        const int CF_Dim1 = 0x40000000;
        const long CF_Dim2 = 0x0000000080000000L;
        const long CF_Dim3 = 0x0000000100000000L;
        const long CF_Dim4 = 0x0000000200000000L;
        const long CF_Dim5 = 0x0000000400000000L;
        const long CF_Employee = 0x0000000800000000L;
        const long CF_Project = 0x0000001000000000L;
        const long CF_PrCategory = 0x0000002000000000L;
        const long CF_Shipment = 0x0000004000000000L;
        const long CF_WithholdingPct = 0x0000008000000000L;
        const long CF_DeliveryName = 0x0000010000000000L;
        const long CF_DeliveryZipCode = 0x0000020000000000L;
        const long CF_DeliveryCity = 0x0000040000000000L;
        const long CF_ContactRef = 0x0000080000000000L;
        const long CF_DeliveryTerm = 0x0000100000000000L;
        const long CF_OrderCreated = 0x0000200000000000L;
        const long CF_NoEndDiscountAmount = 0x0000400000000000L;
        const long CF_Installation = 0x0000800000000000L;
        const long CF_Prospect = 0x0001000000000000L;
        const long CF_CustomsNo = 0x0002000000000000L;
        const long CF_PackNote = 0x0004000000000000L;
        const long CF_ReferenceNumber = 0x0008000000000000L;
        const long CF_OrderGroup = 0x0010000000000000L;
        const long CF_Volume = 0x0020000000000000L;
        const long CF_Weight = 0x0040000000000000L;
        const long CF_Payment = 0x0080000000000000L;
        const long CF_NumberSerie = 0x0100000000000000L;
        const long CF_InvoiceAN = 0x0200000000000000L;
        const long CF_Approver = 0x0400000000000000L;
        /// <summary>
        /// Marks no field. When set, a second mask (useCF1, using the CF1_ bits) follows the first
        /// one in the stream.
        /// </summary>
        const long CF_MODIFYCOMP = 0x0800000000000000L;
        /// <summary>
        /// Bits of the secondary mask useCF1. They are read only when CF_MODIFYCOMP is present.
        /// </summary>
        const int CF1_Offer = 0x00000001;
        const int CF1_SendTimeOIO = 0x00000002;
        const int CF1_WorkSpace = 0x00000004;

        /// <summary>
        /// Read-only flag views. Apart from the properties with setters, only SetFlags and
        /// loadFields change _Flags.
        /// </summary>
        public bool _Deleted { get { return (_Flags & ONFLAG.DELETED) != 0; } } 
        public bool _CostRestated { get { return (_Flags & ONFLAG.COSTRESTATED) != 0; } } 
        /// <summary>
        /// The setter clears the bit and ORs it back in only when value is true, so every other bit
        /// in _Flags keeps its state. The cast back to short keeps the field type.
        /// </summary>
        public bool _PricesInclVat { get { return (_Flags & DCOrder.PricesInclVatFlag) != 0; } set { _Flags = (short)((_Flags & ~DCOrder.PricesInclVatFlag) | (value ? DCOrder.PricesInclVatFlag : 0)); } } 
        public bool _RoundTo100 { get { return (_Flags & ONFLAG.ROUNDTO) != 0; } }
        public bool _Attachment { get { return (_Flags & ONFLAG.ATTACHMENT) != 0; } }
        public bool _NoItemUpdate { get { return (_Flags & ONFLAG.NOITEMUPDATE) != 0; } }
        public bool _DeliveryIsInvoiceAddress { get { return (_Flags & DCOrder.DeliveryInvoiceAdd) != 0; } set { _Flags = (short)((_Flags & ~DCOrder.DeliveryInvoiceAdd) | (value ? DCOrder.DeliveryInvoiceAdd : 0)); } } 
        public bool _CashPayment { get { return (_Flags & ONFLAG.CASHPAYMENT) != 0; } set { _Flags = (short)((_Flags & ~ONFLAG.CASHPAYMENT) | (value ? ONFLAG.CASHPAYMENT : 0)); } } 
        public bool _ErrorEmail { get { return (_Flags & DCOrder.Error_Email) != 0; } set { _Flags = (short)((_Flags & ~DCOrder.Error_Email) | (value ? DCOrder.Error_Email : 0)); } } 

        public bool _ErrorOIO { get { return (_Flags & DCOrder.Error_Oio) != 0; } set { _Flags = (short)((_Flags & ~DCOrder.Error_Oio) | (value ? DCOrder.Error_Oio : 0)); } } 

        /// <summary>
        /// Writes one invoice: first the mask, then the payloads in a fixed order that loadFields
        /// mirrors field by field, so any change here must be matched there. SaveVersion gates
        /// newer parts: CF1 fields from 13, SendTimeOIO and the full flags from 14, the VAT scale
        /// of 200 from 15, and chaining to the next record from 12.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            long useCF;
            int useCF1 = 0;
            // The previously written invoice on this writer, if any; it enables difference coding.
            // This method stores itself there only for SaveVersion 12 and up.
            var orgParm = w.clientParm2 as DCInvoice;

            // Fields in this first group are flagged by their own value alone, never by comparison
            // with the previous record. loadFields resets them to defaults instead of copying them
            // from that record.
            useCF = 0L;
            if (_OrderNumber != 0)
                useCF |= CF_OrderNumber;
            if (Streaming.HasValue(_VoidInvoice))
                useCF |= CF_VoidInvoice;
            if (_Remark != null) useCF |= CF_Remark;
            if (_Simulation) useCF |= CF_Simulation;
            if (_Requisition != null) useCF |= CF_Requisition;
            if (Streaming.HasValue(_DeliveryDate)) useCF |= CF_DeliveryDate;
            if (Streaming.HasValue(_VatBase)) useCF |= CF_VatBase;
            if (Streaming.HasValue(_VatBase2)) useCF |= CF_VatBase2;
            if (Streaming.HasValue(_VatBase3)) useCF |= CF_VatBase3;
            if (Streaming.HasValue(_CashDiscount)) useCF |= CF_CashDiscount;
            if (Streaming.HasValue(_SendTime)) useCF |= CF_SendTime;
            if (Streaming.HasValue(_Cartons)) useCF |= CF_Cartons;

            if (Streaming.HasValue(_OrderCreated)) useCF |= CF_OrderCreated;
            if (Streaming.HasValue(_NoEndDiscountAmount))
                useCF |= CF_NoEndDiscountAmount;
            if (_Prospect != 0) useCF |= CF_Prospect;
            if (_CustomsNo != null) useCF |= CF_CustomsNo;
            if (Streaming.HasValue(_PackNote))
                useCF |= CF_PackNote;
            if (_ReferenceNumber != null) useCF |= CF_ReferenceNumber;
            if (Streaming.HasValue(_Volume)) useCF |= CF_Volume;
            if (Streaming.HasValue(_Weight)) useCF |= CF_Weight;
            // An alphanumeric number with no numeric number yet gets one derived here, so the
            // numeric _InvoiceNumber written below is filled. This assignment changes the instance
            // itself while it is being saved.
            if (_InvoiceAN != null)
            {
                useCF |= CF_InvoiceAN;
                if (_InvoiceNumber == 0 && _InvoiceAN.Length > 0)
                    _InvoiceNumber = NumberConvert.GetOnlyNumbers(_InvoiceAN);
            }

            // With a previous record, a field is flagged only when it differs from that record's
            // value. The reader copies unflagged fields from the same record, so repeated values
            // cost no bytes. The string comparisons here compare values, not references.
            if (orgParm != null)
            { 
                if (_YourRef != orgParm._YourRef)
                    useCF |= CF_YourRef;
                if (_OurRef != orgParm._OurRef)
                    useCF |= CF_OurRef;
                if (_DeliveryAddress1 != orgParm._DeliveryAddress1)
                    useCF |= CF_DeliveryAddress1;
                if (_DeliveryAddress2 != orgParm._DeliveryAddress2)
                    useCF |= CF_DeliveryAddress2;
                if (_DeliveryAddress3 != orgParm._DeliveryAddress3)
                    useCF |= CF_DeliveryAddress3;
                if (_VatZone != orgParm._VatZone) useCF |= CF_VatZone;
                if (_DCAccount != orgParm._DCAccount)
                    useCF |= CF_DCAccount;
                if (_DeliveryCountry != orgParm._DeliveryCountry)
                    useCF |= CF_DeliveryCountry;
                if (_Currency != orgParm._Currency)
                    useCF |= CF_Currency;
                if (_VatPct != orgParm._VatPct) useCF |= CF_VatPct;
                if (_VatPct2 != orgParm._VatPct2) useCF |= CF_VatPct2;
                if (_VatPct3 != orgParm._VatPct3) useCF |= CF_VatPct3;
                if (_EndDiscountPct != orgParm._EndDiscountPct) useCF |= CF_EndDiscountPct;
                if (_LayoutGroup != orgParm._LayoutGroup) useCF |= CF_LayoutGroup;
                if (_DeliveryAccount != orgParm._DeliveryAccount) useCF |= CF_DeliveryAccount;
                if (_Vat != orgParm._Vat) useCF |= CF_Vat;
                if (_Vat2 != orgParm._Vat2) useCF |= CF_Vat2;
                if (_Vat3 != orgParm._Vat3) useCF |= CF_Vat3;
                if (_Dim1 != orgParm._Dim1) useCF |= CF_Dim1;
                if (_Dim2 != orgParm._Dim2) useCF |= CF_Dim2;
                if (_Dim3 != orgParm._Dim3) useCF |= CF_Dim3;
                if (_Dim4 != orgParm._Dim4) useCF |= CF_Dim4;
                if (_Dim5 != orgParm._Dim5) useCF |= CF_Dim5;
                if (_Employee != orgParm._Employee) useCF |= CF_Employee;
                if (_Project != orgParm._Project) useCF |= CF_Project;
                if (_PrCategory != orgParm._PrCategory) useCF |= CF_PrCategory;
                if (_Shipment != orgParm._Shipment) useCF |= CF_Shipment;
                if (_WithholdingPct != orgParm._WithholdingPct)
                    useCF |= CF_WithholdingPct;
                if (_DeliveryName != orgParm._DeliveryName)
                    useCF |= CF_DeliveryName;
                if (_DeliveryZipCode != orgParm._DeliveryZipCode)
                    useCF |= CF_DeliveryZipCode;
                if (_DeliveryCity != orgParm._DeliveryCity)
                    useCF |= CF_DeliveryCity;
                if (_ContactRef != orgParm._ContactRef)
                    useCF |= CF_ContactRef;
                if (_DeliveryTerm != orgParm._DeliveryTerm)
                    useCF |= CF_DeliveryTerm;
                if (_Installation != orgParm._Installation)
                    useCF |= CF_Installation;
                if (_OrderGroup != orgParm._OrderGroup)
                    useCF |= CF_OrderGroup;
                if (_Payment != orgParm._Payment)
                    useCF |= CF_Payment;
                if (_NumberSerie != orgParm._NumberSerie)
                    useCF |= CF_NumberSerie;
                if (_Approver != orgParm._Approver)
                    useCF |= CF_Approver;
                if (_WorkSpace != orgParm._WorkSpace)
                    useCF1 |= CF1_WorkSpace;
            }
            else
            {
                // Without a previous record these three keys are always written. This matches the
                // reader, which forces the same bits for version 11 data. Other fields are flagged
                // when non-null or, for numbers, enums and dates, when they are nonzero or
                // Streaming.HasValue reports a value.
                useCF |= CF_DCAccount | CF_Payment | CF_NumberSerie;

                if (_YourRef != null)
                    useCF |= CF_YourRef;
                if (_OurRef != null)
                    useCF |= CF_OurRef;
                if (_DeliveryAddress1 != null)
                    useCF |= CF_DeliveryAddress1;
                if (_DeliveryAddress2 != null)
                    useCF |= CF_DeliveryAddress2;
                if (_DeliveryAddress3 != null)
                    useCF |= CF_DeliveryAddress3;
                if (_VatZone != 0) useCF |= CF_VatZone;
                if (_DeliveryCountry != 0) useCF |= CF_DeliveryCountry;
                if (_Currency != 0) useCF |= CF_Currency;
                if (Streaming.HasValue(_VatPct)) useCF |= CF_VatPct;
                if (Streaming.HasValue(_VatPct2)) useCF |= CF_VatPct2;
                if (Streaming.HasValue(_VatPct3)) useCF |= CF_VatPct3;
                if (Streaming.HasValue(_EndDiscountPct)) useCF |= CF_EndDiscountPct;
                if (_LayoutGroup != null) useCF |= CF_LayoutGroup;
                if (_DeliveryAccount != null) useCF |= CF_DeliveryAccount;
                if (_Vat != null) useCF |= CF_Vat;
                if (_Vat2 != null) useCF |= CF_Vat2;
                if (_Vat3 != null) useCF |= CF_Vat3;
                if (_Dim1 != null) useCF |= CF_Dim1;
                if (_Dim2 != null) useCF |= CF_Dim2;
                if (_Dim3 != null) useCF |= CF_Dim3;
                if (_Dim4 != null) useCF |= CF_Dim4;
                if (_Dim5 != null) useCF |= CF_Dim5;
                if (_Employee != null) useCF |= CF_Employee;
                if (_Project != null) useCF |= CF_Project;
                if (_PrCategory != null) useCF |= CF_PrCategory;
                if (_Shipment != null) useCF |= CF_Shipment;
                if (Streaming.HasValue(_WithholdingPct))
                    useCF |= CF_WithholdingPct;
                if (_DeliveryName != null)
                    useCF |= CF_DeliveryName;
                if (_DeliveryZipCode != null)
                    useCF |= CF_DeliveryZipCode;
                if (_DeliveryCity != null)
                    useCF |= CF_DeliveryCity;
                if (Streaming.HasValue(_ContactRef))
                    useCF |= CF_ContactRef;
                if (_DeliveryTerm != null)
                    useCF |= CF_DeliveryTerm;
                if (_Installation != null)
                    useCF |= CF_Installation;
                if (_OrderGroup != null)
                    useCF |= CF_OrderGroup;
                if (_Approver != null)
                    useCF |= CF_Approver;
                if (_WorkSpace != null)
                    useCF1 |= CF1_WorkSpace;
            }

            // The CF1 fields exist only from version 13 (SendTimeOIO only from 14), so older
            // targets drop them. _WorkSpace is flagged above regardless of version.
            if (SaveVersion >= 13)
            {
                if (Streaming.HasValue(_Offer))
                    useCF1 |= CF1_Offer;
                if (Streaming.HasValue(_SendTimeOIO) && SaveVersion >= 14)
                    useCF1 |= CF1_SendTimeOIO;
            }

            // The secondary mask is written only when it has bits, and CF_MODIFYCOMP tells the
            // reader to expect it.
            if (useCF1 != 0)
                useCF |= CF_MODIFYCOMP;

            w.writeNum(useCF);
            if (useCF1 != 0)
                w.writeNum(useCF1);

            // Counters are written as differences from the previous record. Example: previous row
            // 1000 and this row 1003 write 3, and the reader adds 3 back to 1000. The order number
            // difference is written only when this record's order number is nonzero.
            if (orgParm != null) {
                w.writeNum(_RowId - orgParm._RowId);
                w.writeNum(_InvoiceNumber - orgParm._InvoiceNumber);
                if ((useCF & CF_OrderNumber) != 0)
                    w.writeNum(_OrderNumber - orgParm._OrderNumber);
                w.writeNum(_Voucher - orgParm._Voucher);
                w.writeNum(_JournalPostedId - orgParm._JournalPostedId);
            }
            else
            {
                // Absolute values. The reader adds them to a fresh instance whose counters are 0,
                // which gives the same numbers back.
                w.writeNum(_RowId);
                w.writeNum(_InvoiceNumber);
                if ((useCF & CF_OrderNumber) != 0)
                    w.writeNum(_OrderNumber);
                w.writeNum(_Voucher);
                w.writeNum(_JournalPostedId);
            }
            // _Date, and further down _DueDate, _LineTotal and _CostValue, have no flag bit and
            // are always written.
            Streaming.writeSmallDate(_Date, w);
            if ((useCF & CF_VoidInvoice) != 0)
                Streaming.writeNum(_VoidInvoice, w);
            if ((useCF & CF_YourRef) != 0) Streaming.writeString(_YourRef, w);
            if ((useCF & CF_OurRef) != 0) Streaming.writeString(_OurRef, w);
            if ((useCF & CF_Remark) != 0) Streaming.writeString(_Remark, w);
            if ((useCF & CF_Requisition) != 0) Streaming.writeString(_Requisition, w);
            if ((useCF & CF_DeliveryDate) != 0) Streaming.writeSmallDate(_DeliveryDate, w);
            if ((useCF & CF_OrderCreated) != 0) Streaming.writeSmallDate(_OrderCreated, w);
            if ((useCF & CF_DeliveryAddress1) != 0) Streaming.writeString(_DeliveryAddress1, w);
            if ((useCF & CF_DeliveryAddress2) != 0) Streaming.writeString(_DeliveryAddress2, w);
            if ((useCF & CF_DeliveryAddress3) != 0) Streaming.writeString(_DeliveryAddress3, w);
            if ((useCF & CF_DeliveryName) != 0) Streaming.writeString(_DeliveryName, w);
            if ((useCF & CF_DeliveryZipCode) != 0) Streaming.writeString(_DeliveryZipCode, w);
            if ((useCF & CF_DeliveryCity) != 0) Streaming.writeString(_DeliveryCity, w);
            if ((useCF & CF_CustomsNo) != 0)
                w.writeNotNullStr(_CustomsNo);
            if ((useCF & CF_PackNote) != 0)
                w.writeNum(_PackNote);
            if ((useCF & CF_ReferenceNumber) != 0)
                w.writeNotNullStr(_ReferenceNumber);
            if ((useCF & CF_InvoiceAN) != 0)
                w.writeNotNullStr(_InvoiceAN);
            if ((useCF1 & CF1_Offer) != 0)
                w.writeNum(_Offer);
            if ((useCF1 & CF1_SendTimeOIO) != 0)
                Streaming.writeSmallDate(_SendTimeOIO, w);
            if ((useCF & CF_Prospect) != 0)
                w.writeNum(_Prospect);

            // Versions below 14 keep only the low 8 bits of _Flags, so any higher bit is not
            // stored in that format.
            if (SaveVersion >= 14)
                w.writeNum(_Flags);
            else
                w.writeByte((byte)_Flags);

            // Each is a single byte. The reader reads them at this same position and otherwise
            // takes them from the previous record.
            if ((useCF & CF_VatZone) != 0) w.writeByte(_VatZone);
            if ((useCF & CF_Currency) != 0) w.writeByte((byte)_Currency);
            Streaming.writeMoney(_LineTotal, w);
            Streaming.writeMoney(_CostValue, w);
            if ((useCF & CF_VatBase) != 0) Streaming.writeMoney(_VatBase, w);
            if ((useCF & CF_VatBase2) != 0) Streaming.writeMoney(_VatBase2, w);
            if ((useCF & CF_VatBase3) != 0) Streaming.writeMoney(_VatBase3, w);

            if ((useCF & CF_NoEndDiscountAmount) != 0) Streaming.writeMoneyNotNull(_NoEndDiscountAmount, w);

            // VAT percentages are stored as integers scaled by 200 from version 15, so 25 becomes
            // 5000 and 12.5 becomes 2500, and scaled by 100 for older versions. The reader divides
            // by 200 for version 15 and later, and by 100 for older data.
            if ((useCF & CF_VatPct) != 0) w.writeNum(NumberConvert.ToLong(_VatPct * (SaveVersion >= 15 ? 200d : 100d)));
            if ((useCF & CF_VatPct2) != 0) w.writeNum(NumberConvert.ToLong(_VatPct2 * (SaveVersion >= 15 ? 200d : 100d)));
            if ((useCF & CF_VatPct3) != 0) w.writeNum(NumberConvert.ToLong(_VatPct3 * (SaveVersion >= 15 ? 200d : 100d)));
            if ((useCF & CF_EndDiscountPct) != 0) Streaming.writeMoney(_EndDiscountPct, w);
            if ((useCF & CF_CashDiscount) != 0) Streaming.writeMoney(_CashDiscount, w);

            Streaming.writeSmallDate(_DueDate, w);
            if ((useCF & CF_SendTime) != 0) Streaming.writeSmallDate(_SendTime, w);
            if ((useCF & CF_Cartons) != 0) Streaming.writeMoney(_Cartons, w);
            if ((useCF & CF_Volume) != 0) Streaming.writeMoneyNotNull(_Volume, w);
            // CF_CashDiscount guards both the amount above and this date, so the date is stored
            // only when the amount has a value.
            if ((useCF & CF_CashDiscount) != 0) Streaming.writeSmallDate(_CashDiscountDate, w);
            if ((useCF & CF_DeliveryCountry) != 0) w.write((byte)_DeliveryCountry);
            if ((useCF & CF_DCAccount) != 0) Streaming.writeString(_DCAccount, w);
            if ((useCF & CF_DeliveryAccount) != 0) Streaming.writeString(_DeliveryAccount, w);
            if ((useCF & CF_Vat) != 0) Streaming.writeString(_Vat, w);
            if ((useCF & CF_Vat2) != 0) Streaming.writeString(_Vat2, w);
            if ((useCF & CF_Vat3) != 0) Streaming.writeString(_Vat3, w);
            if ((useCF & CF_NumberSerie) != 0) Streaming.writeString(_NumberSerie, w);
            if ((useCF & CF_Payment) != 0) Streaming.writeString(_Payment, w);
            if ((useCF & CF_Dim1) != 0) Streaming.writeString(_Dim1, w);
            if ((useCF & CF_Dim2) != 0) Streaming.writeString(_Dim2, w);
            if ((useCF & CF_Dim3) != 0) Streaming.writeString(_Dim3, w);
            if ((useCF & CF_Dim4) != 0) Streaming.writeString(_Dim4, w);
            if ((useCF & CF_Dim5) != 0) Streaming.writeString(_Dim5, w);
            if ((useCF & CF_Employee) != 0) Streaming.writeString(_Employee, w);
            if ((useCF & CF_Approver) != 0) Streaming.writeString(_Approver, w);
            if ((useCF & CF_Project) != 0) Streaming.writeString(_Project, w);
            if ((useCF & CF_PrCategory) != 0) Streaming.writeString(_PrCategory, w);
            if ((useCF & CF_Shipment) != 0) Streaming.writeString(_Shipment, w);
            if ((useCF & CF_DeliveryTerm) != 0) Streaming.writeString(_DeliveryTerm, w);
            if ((useCF & CF_Installation) != 0) Streaming.writeString(_Installation, w);
            if ((useCF1 & CF1_WorkSpace) != 0) Streaming.writeString(_WorkSpace, w);
            // Controlled by the currency value itself, not by a flag bit. The reader has already
            // read _Currency, or taken it from the previous record, by the time it reaches this
            // point, so both sides agree.
            if ((int)_Currency > 0)
                w.write((float)_ExchangeRate);
            if ((useCF & CF_LayoutGroup) != 0) Streaming.writeString(_LayoutGroup, w);
            if ((useCF & CF_OrderGroup) != 0) Streaming.writeString(_OrderGroup, w);
            // One bit covers both the contact reference and the contact name, so the name travels
            // only together with the reference.
            if ((useCF & CF_ContactRef) != 0) { StreamingManager.writeNum(_ContactRef, w); Streaming.writeString(_ContactName, w); };
            // Weight is stored as whole thousandths, so 2.5 becomes 2500. The added 0.1 absorbs
            // floating-point error before the cast truncates, so a product such as 1000.9999 still
            // becomes 1001.
            if ((useCF & CF_Weight) != 0) StreamingManager.writeNum((long)((_Weight * 1000) + 0.1), w);
            if ((useCF & CF_WithholdingPct) != 0) Streaming.writeMoney(_WithholdingPct, w);

            // Taken from the writer before packing, because UserFieldDef looks up the field
            // definitions by _CompanyId.
            _CompanyId = w.CompanyId;
            // An unpacked row is packed fresh against the current definitions. Otherwise the bytes
            // from the last load are written as they are.
            var btData = userFields != null ? userFields.PackFields(UserFieldDef()) : _CustomFields;
            Streaming.writeBytes(btData, w);
            // This record becomes the base for difference coding of the next invoice written on
            // this writer.
            if (SaveVersion >= 12)
                w.clientParm2 = this;
        }

        /// <summary>
        /// Reads one invoice written by saveFields, in exactly its order. Supported formats are 11
        /// to 15, and any other version goes to VersionException.Exit. Each field without its flag
        /// bit is either reset to a default or copied from the previous record, depending on which
        /// group saveFields put it in.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 11 || SavedWithVersion > 15)
                Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
            long useCF;
            int useCF1;

            // Without a previous record, a new instance of the same concrete type supplies zero
            // counters and null or default values. The additions and copies below then work
            // unchanged for the first record.
            var orgParm = r.clientParm2 as DCInvoice ?? (DCInvoice)Activator.CreateInstance(GetType());

            useCF = r.readNum();
            // Version 11 data always carries these three keys and is never chained to a previous
            // record, so their bits are forced on here.
            if (SavedWithVersion < 12)
                useCF |= CF_DCAccount | CF_Payment | CF_NumberSerie;
            if ((useCF & CF_MODIFYCOMP) != 0)
                useCF1 = (int)r.readNum();
            else
                useCF1 = 0;

            // Resets the first-group fields, so an instance reused for many reads does not keep
            // the last record's values when a bit is absent.
            _OrderNumber = 0;
            _VoidInvoice = 0;
            _Remark = null;
            _Requisition = null;
            _CustomsNo = null;
            _InvoiceAN = null;
            _PackNote = 0;
            _ReferenceNumber = null;
            _NoEndDiscountAmount = 0d;
            _Offer = 0;
            _Prospect = 0;
            _VatBase = 0d;
            _VatBase2 = 0d;
            _VatBase3 = 0d;
            _Cartons = 0d;
            _Volume = 0d;
            _Weight = 0d;
            _CashDiscount = 0d;
            _DeliveryDate = DateTime.MinValue;
            _OrderCreated = DateTime.MinValue;
            _DueDate = DateTime.MinValue;
            _SendTime = DateTime.MinValue;
            _SendTimeOIO = DateTime.MinValue;

            _Simulation = ((useCF & CF_Simulation) != 0);

            _CompanyId = r.CompanyId;
            // Row id, invoice number and the other counters are differences added to the previous
            // record's values, as shown in saveFields.
            _RowId = (int)r.readNum() + orgParm._RowId;
            _InvoiceNumber = r.readNum() + orgParm._InvoiceNumber;
            if ((useCF & CF_OrderNumber) != 0)
                _OrderNumber = (int)r.readNum() + orgParm._OrderNumber;
            _Voucher = (int)r.readNum() + orgParm._Voucher;
            _JournalPostedId = (int)r.readNum() + orgParm._JournalPostedId;
            _Date = Streaming.readSmallDate(r);
            if ((useCF & CF_VoidInvoice) != 0)
                _VoidInvoice = Streaming.readNum32Null(r);
            // Second-group fields fall back to the previous record's value when their bit is
            // clear.
            if ((useCF & CF_YourRef) != 0) _YourRef = r.readString();
            else _YourRef = orgParm._YourRef;
            if ((useCF & CF_OurRef) != 0) _OurRef = r.readString();
            else _OurRef = orgParm._OurRef;
            if ((useCF & CF_Remark) != 0) _Remark = r.readString();
            if ((useCF & CF_Requisition) != 0) _Requisition = r.readString();
            if ((useCF & CF_DeliveryDate) != 0) _DeliveryDate = Streaming.readSmallDateNull(r);
            if ((useCF & CF_OrderCreated) != 0) _OrderCreated = Streaming.readSmallDateNull(r);
            if ((useCF & CF_DeliveryAddress1) != 0) _DeliveryAddress1 = r.readString();
            else _DeliveryAddress1 = orgParm._DeliveryAddress1;
            if ((useCF & CF_DeliveryAddress2) != 0) _DeliveryAddress2 = r.readString();
            else _DeliveryAddress2 = orgParm._DeliveryAddress2;
            if ((useCF & CF_DeliveryAddress3) != 0) _DeliveryAddress3 = r.readString();
            else _DeliveryAddress3 = orgParm._DeliveryAddress3;
            if ((useCF & CF_DeliveryName) != 0) _DeliveryName = r.readString();
            else _DeliveryName = orgParm._DeliveryName;
            if ((useCF & CF_DeliveryZipCode) != 0) _DeliveryZipCode = r.readString();
            else _DeliveryZipCode = orgParm._DeliveryZipCode;
            if ((useCF & CF_DeliveryCity) != 0) _DeliveryCity = r.readString();
            else _DeliveryCity = orgParm._DeliveryCity;

            if ((useCF & CF_CustomsNo) != 0)
                _CustomsNo = r.readString();
            if ((useCF & CF_PackNote) != 0)
                _PackNote = (int)r.readNum();
            if ((useCF & CF_ReferenceNumber) != 0)
                _ReferenceNumber = r.readString();
            if ((useCF & CF_InvoiceAN) != 0)
                _InvoiceAN = r.readString();

            
            if ((useCF1 & CF1_Offer) != 0)
                _Offer = (int)r.readNum();
            if ((useCF1 & CF1_SendTimeOIO) != 0)
                _SendTimeOIO = Streaming.readSmallDateNull(r);
            if ((useCF & CF_Prospect) != 0)
                _Prospect = (int)r.readNum();

            // Reads the full 16-bit flags from version 14 on and a single byte before that,
            // mirroring the writer.
            if (SavedWithVersion >= 14)
                _Flags = (short)r.readNum();
            else
                _Flags = r.readByte();
            if ((useCF & CF_VatZone) != 0) _VatZone = r.readByte();
            else _VatZone = orgParm._VatZone;
            if ((useCF & CF_Currency) != 0) _Currency = (Torlatec.Common.Currencies)r.readByte();
            else _Currency = orgParm._Currency;
            _LineTotal = Streaming.readMoney(r);
            _CostValue = Streaming.readMoney(r);
            if ((useCF & CF_VatBase) != 0) _VatBase = Streaming.readMoney(r);
            if ((useCF & CF_VatBase2) != 0) _VatBase2 = Streaming.readMoneyNull(r);
            if ((useCF & CF_VatBase3) != 0) _VatBase3 = Streaming.readMoneyNull(r);
            if ((useCF & CF_NoEndDiscountAmount) != 0) _NoEndDiscountAmount = Streaming.readMoney32Null(r);

            if ((useCF & CF_VatPct) != 0) _VatPct = ((SavedWithVersion >= 15) ? r.readNum() / 200d : r.readNum() / 100d);
            else _VatPct = orgParm._VatPct;
            if ((useCF & CF_VatPct2) != 0) _VatPct2 = ((SavedWithVersion >= 15) ? r.readNum() / 200d : r.readNum() / 100d);
            else _VatPct2 = orgParm._VatPct2;
            if ((useCF & CF_VatPct3) != 0) _VatPct3 = ((SavedWithVersion >= 15) ? r.readNum() / 200d : r.readNum() / 100d);
            else _VatPct3 = orgParm._VatPct3;
            if ((useCF & CF_EndDiscountPct) != 0) _EndDiscountPct = Streaming.readMoney16Null(r);
            else _EndDiscountPct = orgParm._EndDiscountPct;
            if ((useCF & CF_CashDiscount) != 0) _CashDiscount = Streaming.readMoney16Null(r);

            _DueDate = Streaming.readSmallDate(r);
            if ((useCF & CF_SendTime) != 0) _SendTime = Streaming.readSmallDateNull(r);
            if ((useCF & CF_Cartons) != 0) _Cartons = Streaming.readMoney32Null(r);
            if ((useCF & CF_Volume) != 0) _Volume = Streaming.readMoneyNull(r);
            // Computed once for the key lookups below. Only debtor invoices and offers resolve
            // account, layout group and order group keys against debtor types; any other kind uses
            // the creditor types.
            var dcType = __DCType();
            var isDebtor = dcType == DCType.DebtorInvoice || dcType == DCType.DebtorOffer;
            if ((useCF & CF_CashDiscount) != 0) _CashDiscountDate = Streaming.readSmallDate(r);
            if ((useCF & CF_DeliveryCountry) != 0) _DeliveryCountry = (CountryCode)r.readByte();
            else _DeliveryCountry = orgParm._DeliveryCountry;
            // ReadKeyStr is given the entity type that the key refers to.
            if ((useCF & CF_DCAccount) != 0)
                _DCAccount = Streaming.ReadKeyStr(r, isDebtor ? typeof(Debtor) : typeof(Creditor));
            else _DCAccount = orgParm._DCAccount;
            if ((useCF & CF_DeliveryAccount) != 0)
                _DeliveryAccount = Streaming.ReadKeyStr(r, isDebtor ? typeof(Debtor) : typeof(Creditor));
            else _DeliveryAccount = orgParm._DeliveryAccount;
            if ((useCF & CF_Vat) != 0) _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            else _Vat = orgParm._Vat;
            if ((useCF & CF_Vat2) != 0) _Vat2 = Streaming.ReadKeyStr(r, typeof(GLVat));
            else _Vat2 = orgParm._Vat2;
            if ((useCF & CF_Vat3) != 0) _Vat3 = Streaming.ReadKeyStr(r, typeof(GLVat));
            else _Vat3 = orgParm._Vat3;
            if ((useCF & CF_NumberSerie) != 0) _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            else _NumberSerie = orgParm._NumberSerie;
            if ((useCF & CF_Payment) != 0) _Payment = Streaming.ReadKeyStr(r, typeof(PaymentTerm));
            else _Payment = orgParm._Payment;
            if ((useCF & CF_Dim1) != 0) _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else _Dim1 = orgParm._Dim1;
            if ((useCF & CF_Dim2) != 0) _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else _Dim2 = orgParm._Dim2;
            if ((useCF & CF_Dim3) != 0) _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else _Dim3 = orgParm._Dim3;
            if ((useCF & CF_Dim4) != 0) _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else _Dim4 = orgParm._Dim4;
            if ((useCF & CF_Dim5) != 0) _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else _Dim5 = orgParm._Dim5;
            if ((useCF & CF_Employee) != 0) _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else _Employee = orgParm._Employee;
            if ((useCF & CF_Approver) != 0) _Approver = Streaming.ReadKeyStr(r, typeof(Employee));
            else _Approver = orgParm._Approver;
            if ((useCF & CF_Project) != 0) _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else _Project = orgParm._Project;
            if ((useCF & CF_PrCategory) != 0) _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else _PrCategory = orgParm._PrCategory;
            if ((useCF & CF_Shipment) != 0) _Shipment = Streaming.ReadKeyStr(r, typeof(ShipmentType));
            else _Shipment = orgParm._Shipment;
            if ((useCF & CF_DeliveryTerm) != 0) _DeliveryTerm = Streaming.ReadKeyStr(r, typeof(DeliveryTerm));
            else _DeliveryTerm = orgParm._DeliveryTerm;
            if ((useCF & CF_Installation) != 0) _Installation = Streaming.ReadKeyStr(r, typeof(WorkInstallation));
            else _Installation = orgParm._Installation;
            if ((useCF1 & CF1_WorkSpace) != 0) _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
            else _WorkSpace = orgParm._WorkSpace;
            // Present exactly when the currency just read or inherited is above zero, matching the
            // writer's test.
            if ((int)_Currency > 0)
                _ExchangeRate = NumberConvert.ToDouble(r.readSingle());

            if ((useCF & CF_LayoutGroup) != 0) _LayoutGroup = Streaming.ReadKeyStr(r, isDebtor ? typeof(DebtorLayoutGroup) : typeof(CreditorLayoutGroup));
            else _LayoutGroup = orgParm._LayoutGroup;
            if ((useCF & CF_OrderGroup) != 0) _OrderGroup = Streaming.ReadKeyStr(r, isDebtor ? typeof(DebtorOrderGroup) : typeof(CreditorOrderGroup));
            else _OrderGroup = orgParm._OrderGroup;
            // Both values come from the stream together, or both come from the previous record
            // when the bit is clear.
            if ((useCF & CF_ContactRef) != 0)
            {
                _ContactRef = (int)r.readNum();
                _ContactName = r.readString();
            }
            else
            {
                _ContactRef = orgParm._ContactRef;
                _ContactName = orgParm._ContactName;
            }
            // Inverse of the thousandths scaling in saveFields, so 2500 reads back as 2.5.
            if ((useCF & CF_Weight) != 0) _Weight = (double)r.readNum() / 1000d;
            if ((useCF & CF_WithholdingPct) != 0) _WithholdingPct = Streaming.readMoney16Null(r);
            else _WithholdingPct = orgParm._WithholdingPct;

            r.clientParm2 = SavedWithVersion >= 12 ? this : orgParm; // we cannot have clientParm2 to contain our self in all read-cases

            bool unchanged;
            // Any unpacked row is cleared on internal reads, when the bytes changed or whenever a
            // row is held, so the next access unpacks from the new bytes.
            _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
            if (r.InternalUse || !unchanged || userFields != null)
                userFields = null;
        }

        /// <summary>
        /// Returns null when there is neither a row nor packed bytes, without creating a row.
        /// Otherwise a read through UserField unpacks the bytes once and keeps the row.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }

        /// <summary>
        /// Each typed getter uses the unpacked row first, and unpacks through UserField when only
        /// bytes exist.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getInt64(index);
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getDateTime(index);
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getDateTimeNull(index);
        }
        public double GetUserFieldDouble(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getDouble(index);
        }
        public float GetUserFieldSingle(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getSingle(index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getBoolean(index);
        }
        public string GetUserFieldString(int index)
        {
            return (userFields ?? (_CustomFields != null ?  UserField : null))._getString(index);
        }
        /// <summary>
        /// Name-based overloads resolve the index through GetUserFieldIndex, which depends on
        /// _CompanyId and the invoice kind, then call the index-based versions.
        /// </summary>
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

        /// <summary>
        /// When nothing is stored yet, setting the default value (0 here) is skipped, so no row is
        /// created just to hold it. A nonzero value, or existing bytes, goes through UserField,
        /// which unpacks first. Example: SetUserFieldInt64(2, 0) on an invoice with no user data
        /// changes nothing.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same pattern as above, with DateTime.MinValue as the default that is skipped.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same pattern, with null as the skipped default.
        /// </summary>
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
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Same pattern, with false as the skipped default.
        /// </summary>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != false || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Null and empty strings both count as the default here.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// The table id comes from DCOrder.OrderClassId for this kind, not from ClassId.
        /// </summary>
        public int UserFieldTableId()
        {
            return DCOrder.OrderClassId(__DCType());
        }
        /// <summary>
        /// Field definitions depend on both _CompanyId and the invoice kind, so they are looked up
        /// on each call.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, DCOrder.OrderClassId(__DCType()));
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, DCOrder.OrderClassId(__DCType()), Name);
        }
        /// <summary>
        /// Passes UserField, which unpacks the bytes or builds a row on first use.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, DCOrder.OrderClassId(__DCType()), UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, DCOrder.OrderClassId(__DCType()), UserField, Name, value);
        }
        /// <summary>
        /// Unlike the typed setters, this always goes through UserField, so it unpacks or creates
        /// the row even for a default value.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }
        /// <summary>
        /// Lists the field definitions for this company and kind, not the stored values.
        /// </summary>
        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Reads the field as a string key and resolves it within this company through
        /// ClientHelper.GetRefForceLoad, here by table id; the next method does the same by type.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            var Value = GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, Value);
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            var Value = GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, Value);
        }

        /// <summary>
        /// Replaces all user data with a row built from Values and drops the packed bytes, so
        /// saveFields packs this row next time.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// On first access, unpacks the bytes and nulls them, so the row becomes the only copy;
        /// later accesses reuse it. The setter replaces the row without touching _CustomFields.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null) {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, DCOrder.OrderClassId(__DCType()));
                    _CustomFields = null;
                }
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }

        /// <summary>
        /// Takes the percentage of sum and rounds it with GLVat.Round, passing whether the round-to
        /// flag is set. A zero percentage returns 0 early. Example: sum 1000 at 10 percent gives
        /// 100 before rounding.
        /// </summary>
        public double _CalcEndDiscount(double sum)
        {
            if (_EndDiscountPct == 0d)
                return 0d;
            return GLVat.Round((sum * _EndDiscountPct) / 100d, (_Flags & (short)ONFLAG.ROUNDTO) != 0);
        }

        /// <summary>  _EndDiscount is _EndDiscountPct calculation = _LineTotal - _NoEndDiscountAmount * _EndDiscountPct /100 </summary> 
        public double _EndDiscount { get { return _CalcEndDiscount(_LineTotal - _NoEndDiscountAmount); } }

        /// <summary> VAT for _VatBase1 </summary>
        public double _VatTotal { get { return GLVat.Round((_VatBase * _VatPct) / 100d, (_Flags & (short)ONFLAG.ROUNDTO) != 0); } }

        /// <summary> VAT for _VatBase2 </summary>
        public double _VatTotal2 { get { return GLVat.Round((_VatBase2 * _VatPct2) / 100d, (_Flags & (short)ONFLAG.ROUNDTO) != 0); } }

        /// <summary> VAT for _VatBase3 </summary>
        public double _VatTotal3 { get { return GLVat.Round((_VatBase3 * _VatPct3) / 100d, (_Flags & (short)ONFLAG.ROUNDTO) != 0); } }

        /// <summary> _Withholding = _WithholdingPct * _NetAmount / 100  </summary>
        public double _Withholding { get { return GLVat.Round((_WithholdingPct * _NetAmount) / 100d, (_Flags & (short)ONFLAG.ROUNDTO) != 0); } }

        /// <summary> _NetAmountCur is the calculation _NetAmount * _ExchangeRate  </summary>
        public double _NetAmountCur { get { return Math.Round(_NetAmount * (_ExchangeRate != 0 ? _ExchangeRate : 1),2); } }

        /// <summary> _Margin is the calculation _NetAmountCur - _CostValue  </summary>
        public double _Margin { get { return _NetAmountCur - _CostValue; } }

        /// <summary> _Total is the calculation _LineTotal + _VatTotal + _VatTotal2 + _VatTotal3 - _EndDiscount - _Withholding  </summary>
        public double _Total
        {
            // Worked example with prices excluding VAT: _LineTotal 1000, _EndDiscountPct 10 and
            // _NoEndDiscountAmount 0 give _EndDiscount 100. _VatBase 900 at _VatPct 25 gives
            // _VatTotal 225. With no withholding the total is 1000 + 225 - 100 = 1125, if rounding
            // leaves those amounts unchanged.
            get
            {
                // If prices are not including vat
                if ((_Flags & DCOrder.PricesInclVatFlag) == 0)
                    return _LineTotal + _VatTotal + _VatTotal2 + _VatTotal3 - _EndDiscount - _Withholding;
                // When prices include VAT, the line total already contains it, so the VAT totals
                // are not added again.
                return _LineTotal - _EndDiscount - _Withholding;
            }
        }

        /// <summary> _NetAmount is the calculation _LineTotal - _EndDiscount </summary>
        public double _NetAmount
        {
            // The same figures give 900 when prices exclude VAT. With the inclusive flag the VAT
            // totals are subtracted instead: 1000 - 100 - 225 = 675. _Withholding and
            // _NetAmountCur are both based on this value.
            get 
            {
                // If prices are not including vat
                if ((_Flags & DCOrder.PricesInclVatFlag) == 0)
                   return _LineTotal - _EndDiscount;
                return _LineTotal - _EndDiscount - _VatTotal - _VatTotal2 - _VatTotal3; 
            }
        }

        public DCInvoice()
        {
        }

        /// <summary>
        /// Write-once: the setter takes effect only while the id is still 0. SetMaster and the
        /// streaming methods assign the field directly.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                _RowId = value;
            }
        }

        internal byte[] CustomFields { get { return _CustomFields; } }

        /// <summary>
        /// Replaces every flag bit at once, unlike the property setters, which change one bit each.
        /// </summary>
        public void SetFlags(short flags)
        {
            _Flags = flags;
        }

        /// <summary>
        /// Compares the code with the three VAT slots in order and returns the percentage of the
        /// first match. A null code or no match gives 0, and if two slots hold the same code the
        /// first one wins.
        /// </summary>
        public double GetVatPct(string vat)
        {
            if (vat != null)
            {
                if (vat == _Vat)
                    return _VatPct;
                if (vat == _Vat2)
                    return _VatPct2;
                if (vat == _Vat3)
                    return _VatPct3;
            }
            return 0d;
        }

        /// <summary>
        /// Prefers the alphanumeric form. Example: with _InvoiceAN null and _InvoiceNumber 1234, it
        /// returns the text of 1234. It is excluded from JSON because it is derived.
        /// </summary>
        [JsonIgnoreAttribute]
        public string InvoiceNum
        {
            get
            {
                return _InvoiceAN ?? NumberConvert.ToStringNull(_InvoiceNumber);
            }
        }
        /// <summary>
        /// Always sets the numeric part from NumberConvert.GetOnlyNumbers. The original text is
        /// kept only when that call reports non-numeric characters, so a purely numeric input
        /// leaves _InvoiceAN null and InvoiceNum falls back to the number.
        /// </summary>
        public void SetInvoice(string Invoice)
        {
            bool hasAlphaNum;
            _InvoiceNumber = NumberConvert.GetOnlyNumbers(Invoice, out hasAlphaNum);
            if (hasAlphaNum)
                _InvoiceAN = Invoice;
            else
                _InvoiceAN = null;
        }
    }
}

/*
 * Holds an inventory transaction line with the arithmetic for its amounts and access to
 * user-defined fields. saveFields and loadFields stream a 64-bit flag word and then only the
 * flagged fields. When clientParm holds the previous InvTrans, unchanged fields are left out and
 * the reader copies them from that record, and each call leaves the current record there for the
 * next one. User fields live either as raw bytes or as a row that UserField builds lazily. Amounts
 * fall back to the entered amounts when price times quantity is zero, and subclasses supply
 * __DCType.
 */
using Torlatec.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.Common.Utility;
using Torlatec.ClientTools;
using Newtonsoft.Json;
using Torlatec.ClientTools.DataModel;
namespace Torlatec.DataModel
{
    [Serializable]
    public class InvTrans : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 24;
        /// <summary>
        /// The parsed user-field row. While it is null the values may still sit unparsed in
        /// _CustomFields; loadFields clears it and SetUserFields replaces it.
        /// </summary>
        TableFieldDataRow userFields;
        /// <summary>
        /// Leave as is, this is used to hold SerieBatchNumbers from P&L Detail dynamics.
        /// </summary>
        public List<string> _SerieBatchNumbers;

        public double _QtyOrdered;
        public double _QtyInvoiced;
        public string _UserItemNumber;
        public string _EAN;
        protected int _CompanyId;
        public string _Item;
        public string _DCAccount;
        public string _Vat;
        public DateTime _Date;
        public int _LineNumber;
        /// <summary>
        /// Holds the bit properties of the Flags region; streams before format 9 carry it as a
        /// single byte.
        /// </summary>
        public short _Flags;
        public double _Qty;
        /// <summary>
        /// The cost value in hundredths; _CostValue converts to and from a double.
        /// </summary>
        public long _CostValueCent;
        public double _Price;
        public double _PriceCur;
        public double _PriceVatPart;
        public double _AmountEntered;
        public double _AmountEnteredCur;
        public byte _Week;
        public DateTime _DateOnOrder;
        public ItemUnit _Unit;
        /// <summary>
        /// Above 0 means a currency is set: CurrencyEnum is then non-null and _PriceCur is
        /// streamed.
        /// </summary>
        public byte _Currency;
        /// <summary>
        /// In loadFields, 1 reads _DCAccount as a debtor key and 2 as a creditor key; a full save
        /// that finds 0 here replaces it with __DCType().
        /// </summary>
        public byte _MovementType;
        public double _DiscountPct;
        public double _Discount;
        public double _EndDiscountPct;
        public int _OrderNumber;
        public int _InvoiceNumber;
        public int _InvoiceRowId;
        public int _JournalPostedId;
        public int _InvJournalPostedId;
        public string _Text;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _Warehouse;
        public string _Location;
        public string _Employee;
        public string _Project;
        public string _Task;
        public string _WorkSpace;
        public string _PrCategory;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public DateTime _ExpectedDate;
        public double _Remaining;
        public string _Note;
        public string _ReferenceNumber;
        public Guid _WWWGuid;
        public Guid _PhotoGuid;
        public Guid _InvoiceGuid;
        /// <summary>
        /// The user-field bytes as read from the stream, kept unparsed until UserField builds a row
        /// from them.
        /// </summary>
        byte[] _CustomFields;
        /// <summary>
        /// The full serial or batch records, streamed from format 10 on; loadFields also fills
        /// _SerieBatchNumbers from their numbers.
        /// </summary>
        public IEnumerable<InvSerieBatchClient> InvoiceSerieBatchLst;

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
        }

        /// <summary>
        /// Gets or sets the account type or movement type
        /// </summary>
        /// <value>The movement type.</value>
        [Newtonsoft.Json.JsonIgnore]
        public InvMovementType MovementTypeEnum
        {
            get { return (InvMovementType)_MovementType; }
            set { _MovementType = (byte)value; }
        }

        #region Flags
        /// <summary>
        /// Set this if you are going to change the Qty and you have UseLocations=true in the MasterAccount.
        /// If this flag is not set, Inventory item will be updated with the Qty. Changed and an new Inventory Transaction added to comply.
        /// </summary>
        public bool _NoItemUpdate { set { _Flags = (short)((_Flags & ~1) | (value ? 1 : 0)); } get { return (_Flags & 1) != 0; } }
        /// <summary>
        /// Set if the order is imported from another system this ensures that it is matched exactly
        /// </summary>
        public bool _Imported { set { _Flags = (short)((_Flags & ~2) | (value ? 2 : 0)); } get { return (_Flags & 2) != 0; } }
        /// <summary>
        /// true means that trans-has alreaady has been Restated
        /// </summary>
        public bool _CostRestated { get { return (_Flags & 4) != 0; } }
        /// <summary>
        /// Marked the transaction as a parts that is part of a BOM.
        /// </summary>
        public bool _PartOfBOM { set { _Flags = (short)((_Flags & ~8) | (value ? 8 : 0)); } get { return (_Flags & 8) != 0; } }
        /// <summary>
        /// in a BOM header it indicate that the related BOM parts are displayed in the Order lines..
        /// </summary>
        public bool _ShowBOMPart { set { _Flags = (short)((_Flags & ~16) | (value ? 16 : 0)); } get { return (_Flags & 16) != 0; } }
        /// <summary>
        /// if the transaction has a batch/serie or not
        /// </summary>
        public bool _HasSeriaBatch { set { _Flags = (short)((_Flags & ~32) | (value ? 32 : 0)); } get { return (_Flags & 32) != 0; } }
        /// <summary>
        /// if it is a subtotal only the text is allowed and does not influence the transaction
        /// </summary>
        public bool _Subtotal { set { _Flags = (short)((_Flags & ~64) | (value ? 64 : 0)); } get { return (_Flags & 64) != 0; } }
        /// <summary>
        /// set the total amount. This flag works for both order amount, invoice amount and voucher amount
        /// </summary>
        public bool _RoundTo100 { set { _Flags = (short)((_Flags & ~128) | (value ? 128 : 0)); } get { return (_Flags & 128) != 0; } }
        /// <summary>
        /// Returns true if the value has been booked to account
        /// </summary>
        public bool _CostPosted { set { _Flags = (short)((_Flags & ~256) | (value ? 256 : 0)); } get { return (_Flags & 256) != 0; } }
        /// <summary>
        /// Returns true if the value is a hidden BOM-Part
        /// </summary>
        public bool _InvisibleBOM { get { return (_Flags & (8+16)) == 8; } }        
        #endregion

        /// <summary>
        /// Maps the client API level to a format from 7 to 12 through nested thresholds. Below 59
        /// gives 7, 59 to 62 gives 8, 63 to 66 gives 9, 67 gives 10, 68 to 76 gives 11, and 77 or
        /// more gives 12. loadFields accepts the same range.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
            {
                if (ClientAPIVersion < 68)
                {
                    if (ClientAPIVersion < 67)
                    {
                        if (ClientAPIVersion < 63)
                        {
                            if (ClientAPIVersion < 59)
                            {
                                return 7;
                            }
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

        #region set/get
        public int ClassId()
        {
            return CLASS_ID;
        }

        /// <summary>
        /// Lines with a line number compare by it; when both are 0 the check goes to base.Equals.
        /// GetHashCode returns _LineNumber, so every unnumbered line shares hash 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as InvTrans;
            if (n != null && (n._LineNumber != 0 || _LineNumber != 0))
                return _LineNumber == n._LineNumber;
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return _LineNumber;
        }

        /// <summary>
        /// Writes the record relative to the previous one in the stream. With a previous record, a
        /// field bit is set only when the value differs; without one, all comparable fields are
        /// flagged. Value fields such as amounts and dates are flagged by their own content either
        /// way. Every write must stay in the order loadFields reads, and each bit must match its
        /// mask there.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            long flags;
            // The previous record comes from clientParm, which the last saveFields set at its end.
            // The reader must see the same sequence of records, or the fields it copies back will
            // not match.
            var comp = ((CustomReader)w).clientParm as InvTrans;
            if (comp != null)
            {
                flags = 0L;
                if (_Item != comp._Item) flags |= 1L;
                if (_DCAccount != comp._DCAccount) flags |= 2L;
                if (_Vat != comp._Vat) flags |= 4L;
                if (_Date != comp._Date) flags |= 8L;
                if (_OrderNumber != comp._OrderNumber) flags |= 16L;
                if (_InvoiceNumber != comp._InvoiceNumber) flags |= 32L;
                if (_InvoiceRowId != comp._InvoiceRowId) flags |= 64L;
                if (!StreamingManager.equal(_Text, comp._Text)) flags |= 128L;
                if (_DiscountPct != comp._DiscountPct) flags |= 1024L;
                if (_Currency != comp._Currency) flags |= 2048L;
                if (_MovementType != comp._MovementType) flags |= 4096L;
                if (_EndDiscountPct != comp._EndDiscountPct) flags |= 8192L;
                if (_Unit != comp._Unit) flags |= 2097152L;
                // The variant bit (16384) and the warehouse bit (32768) are always set in delta
                // mode, so the reader never copies those blocks from the previous record.
                flags |= 49152L;
                if (_Dim1 != comp._Dim1) flags |= 4194304L;
                if (_Dim2 != comp._Dim2) flags |= 8388608L;
                if (_Dim3 != comp._Dim3) flags |= 16777216L;
                if (_Dim4 != comp._Dim4) flags |= 33554432L;
                if (_Dim5 != comp._Dim5) flags |= 67108864L;
                if (_Employee != comp._Employee) flags |= 134217728L;
                if (_Project != comp._Project) flags |= 8589934592L;
                // Flags are compared only from format 9, because earlier formats write the flags
                // byte unconditionally.
                if (_Flags != comp._Flags && SaveVersion >= 9) flags |= 68719476736L;
                if (_Task != comp._Task) flags |= 17592186044416L;
                if (_WorkSpace != comp._WorkSpace) flags |= 70368744177664L;
                if (_PrCategory != comp._PrCategory) flags |= 1125899906842624L;
            }
            else
            {
                // In a full record, the constant sets the bit of every field the delta branch
                // compares except Employee, the project group and Flags, which are added below.
                // Task, WorkSpace and PrCategory are flagged only under a non-null project.
                flags = 132185343L;
                flags |= 134217728L;
                if (_Project != null)
                {
                    flags |= 8589934592L;
                    if (_Task != null)
                    {
                        flags |= 17592186044416L;
                    }
                    if (_WorkSpace != null)
                    {
                        flags |= 70368744177664L;
                    }
                    if (_PrCategory != null)
                    {
                        flags |= 1125899906842624L;
                    }
                }
                if (SaveVersion >= 9)
                    flags |= 68719476736L;
                // A full record with no movement type takes the subclass DC type, and this also
                // changes the object itself.
                if (_MovementType == 0) _MovementType = __DCType();
            }
            // A zero Qty sets neither 256 nor 512, and the reader restores 0. A whole Qty such as
            // 4 goes out as an integer, and a fractional one such as 2.5 goes out as a double.
            if (_Qty != 0d)
            {
                if (!StreamingManager.HasDecimals(_Qty))
                    flags |= 256L;
                else
                    flags |= 512L;
            }
            // From here the bits depend on the record's own values, not on the previous record,
            // and the reader resets most of these fields to zero, null or MinValue when their bit
            // is absent.
            if (Streaming.HasValue(_PriceVatPart))
                flags |= 65536L;
            if (Streaming.HasValue(_DateOnOrder))
                flags |= 131072L;
            if (Streaming.HasValue(_Week))
                flags |= 262144L;
            if (Streaming.HasValue(_AmountEntered))
                flags |= 524288L;
            if (Streaming.HasValue(_AmountEnteredCur))
                flags |= 1048576L;
            if (_Note != null)
                flags |= 268435456L;
            if (Streaming.HasValue(_JournalPostedId))
                flags |= 1073741824L;
            if (Streaming.HasValue(_ExpectedDate))
                flags |= 2147483648L;
            if (InvoiceSerieBatchLst != null)
                flags |= 536870912L;
            if (_CustomFields != null || userFields != null)
                flags |= 4294967296L;
            if (_Price != 0d)
                flags |= 17179869184L;
            if (_PriceCur != 0d)
                flags |= 34359738368L;
            if (Streaming.HasValue(_Remaining))
                flags |= 137438953472L;
            if (_QtyOrdered != 0d)
                flags |= 274877906944L;
            if (_QtyInvoiced != 0d)
                flags |= 549755813888L;
            // The user item number and the inventory journal posted id exist only from format 11.
            if (_UserItemNumber != null && SaveVersion >= 11)
                flags |= 1099511627776L;
            if (Streaming.HasValue(_InvJournalPostedId) && SaveVersion >= 11)
                flags |= 2199023255552L;
            if (_ReferenceNumber != null)
                flags |= 4398046511104L;
            if (Streaming.HasValue(_Discount))
                flags |= 8796093022208L;
            if (_EAN != null)
                flags |= 35184372088832L;
            // The three guids are streamed only for a line that has an item.
            if (_Item != null)
            {
                if (_InvoiceGuid != Guid.Empty)
                    flags |= 140737488355328L;
                if (_WWWGuid != Guid.Empty)
                    flags |= 281474976710656L;
                if (_PhotoGuid != Guid.Empty)
                    flags |= 562949953421312L;
            }
            // After the flag word the fields follow in a fixed order that loadFields repeats
            // exactly.
            w.writeNum(flags);
            if ((flags & 256L) != 0L)
                w.writeNum((long)this._Qty);
            else if ((flags & 512L) != 0L)
            {
                if (SaveVersion >= 12)
                    StreamingManager.writeDouble(_Qty, w);
                else
                    w.write(this._Qty);
            }
            if ((flags & 4096L) != 0L)
                w.writeByte(this._MovementType);
            // From format 9 the flags go out as a short id, and only under their bit; earlier
            // formats always write one byte.
            if (SaveVersion >= 9)
            {
                if ((flags & 68719476736L) != 0L)
                    StreamingManager.writeShortId(this._Flags, w);
            }
            else
                w.writeByte((byte)this._Flags);
            if ((flags & 2048L) != 0L)
                Streaming.writeNum(this._Currency, w);
            if ((flags & 1024L) != 0L)
                Streaming.writeMoney(this._DiscountPct, w);
            if ((flags & 8192L) != 0L)
                Streaming.writeMoney(this._EndDiscountPct, w);
            if ((flags & 65536L) != 0L)
                Streaming.writeMoneyNotNull(this._PriceVatPart, w);
            if ((flags & 131072L) != 0L)
                Streaming.writeSmallDate(this._DateOnOrder, w);
            if ((flags & 262144L) != 0L)
                w.writeByte(this._Week);
            if ((flags & 524288L) != 0L)
                Streaming.writeMoneyNotNull(this._AmountEntered, w);
            if ((flags & 1048576L) != 0L)
                Streaming.writeMoneyNotNull(this._AmountEnteredCur, w);
            if ((flags & 8796093022208L) != 0L)
                Streaming.writeMoneyNotNull(this._Discount, w);
            if ((flags & 35184372088832L) != 0L)
                w.write(this._EAN);
            if ((flags & 140737488355328L) != 0L)
                StreamingManager.write(_InvoiceGuid, w);
            if ((flags & 281474976710656L) != 0L)
                StreamingManager.write(_WWWGuid, w);
            if ((flags & 562949953421312L) != 0L)
                StreamingManager.write(_PhotoGuid, w);
            // The currency price has no presence bit: it is written whenever _Currency is above 0,
            // so the reader decides from _Currency, read earlier, whether it follows. A nonzero
            // _PriceCur is scaled by 1000 under bit 34359738368.
            if (_Currency > 0)
            {
                if ((flags & 34359738368L) != 0L)
                    Streaming.writeMoney(_PriceCur * 1000d, w);
                else
                    Streaming.writeMoney(_PriceCur, w);
            }
            if ((flags & 1L) != 0L)
                w.write(this._Item);
            if ((flags & 2L) != 0L)
                w.write(this._DCAccount);
            if ((flags & 4L) != 0L)
                w.write(this._Vat);
            // An empty warehouse is sent as a single zero byte with no location; otherwise the
            // warehouse and location go out together, so a location without a warehouse is not
            // kept.
            if ((flags & 32768L) != 0L)
            {
                if (!string.IsNullOrEmpty(this._Warehouse))
                {
                    w.write(this._Warehouse);
                    w.write(this._Location);
                }
                else
                    w.writeByte0();
            }
            if ((flags & 16384L) != 0L)
            {
                // From format 12, only the variants up to the highest non-null one are written, with
                // the count first; older formats always get Variant1 and Variant2. For example, if
                // only Variant2 is set, the count is 2 and Variant1 is written as null.
                int nVariants;
                if (_Variant5 != null) nVariants = 5;
                else if (_Variant4 != null) nVariants = 4;
                else if (_Variant3 != null) nVariants = 3;
                else if (_Variant2 != null) nVariants = 2;
                else if (_Variant1 != null) nVariants = 1;
                else nVariants = 0;
                if (SaveVersion >= 12)
                    w.writeByte((byte)(nVariants));
                else
                    nVariants = 2;
                if (nVariants >= 1)
                {
                    w.write(_Variant1);
                    if (nVariants >= 2)
                    {
                        w.write(_Variant2);
                        if (nVariants >= 3)
                        {
                            w.write(_Variant3);
                            if (nVariants >= 4)
                            {
                                w.write(_Variant4);
                                if (nVariants >= 5)
                                {
                                    w.write(_Variant5);
                                }
                            }
                        }
                    }
                }
            }
            if ((flags & 134217728L) != 0L)
                w.write(this._Employee);
            if ((flags & 4194304L) != 0L)
                w.write(this._Dim1);
            if ((flags & 8388608L) != 0L)
                w.write(this._Dim2);
            if ((flags & 16777216L) != 0L)
                w.write(this._Dim3);
            if ((flags & 33554432L) != 0L)
                w.write(this._Dim4);
            if ((flags & 67108864L) != 0L)
                w.write(this._Dim5);
            if ((flags & 8589934592L) != 0L)
                w.write(this._Project);
            if ((flags & 17592186044416L) != 0L)
                w.write(this._Task);
            if ((flags & 70368744177664L) != 0L)
                w.write(this._WorkSpace);
            if ((flags & 1125899906842624L) != 0L)
                w.write(this._PrCategory);
            if ((flags & 2097152L) != 0L)
                w.writeByte((byte)this._Unit);
            if ((flags & 8L) != 0L)
                Streaming.writeSmallDate(_Date, w);
            if ((flags & 16L) != 0L)
                Streaming.writeNum(_OrderNumber, w);
            if ((flags & 32L) != 0L)
                Streaming.writeNum(_InvoiceNumber, w);
            if ((flags & 64L) != 0L)
                Streaming.writeNum(_InvoiceRowId, w);
            if ((flags & 128L) != 0L)
                w.write(_Text);
            if ((flags & 268435456L) != 0L)
                w.writeNotNullStr(_Note);
            if ((flags & 536870912L) != 0L)
            {
                // From format 10 the full batch records are written first, then a count and the
                // number strings. The reader takes the records only from format 10 onward, but it
                // always reads the count and strings.
                if (SaveVersion >= 10)
                    w.ToStream(InvoiceSerieBatchLst, false);
                w.writeNum(InvoiceSerieBatchLst.Count());
                foreach (var serieBatch in InvoiceSerieBatchLst)
                    w.write(serieBatch._Number);
            }
            if ((flags & 1073741824L) != 0L)
                w.writeNum(_JournalPostedId);
            if ((flags & 2199023255552L) != 0L)
                w.writeNum(_InvJournalPostedId);
            if ((flags & 2147483648L) != 0L)
                Streaming.writeSmallDate(_ExpectedDate, w);
            // A parsed row is packed with the current field definitions, and the buffer is
            // released after writing; otherwise the raw bytes read earlier pass through unchanged.
            if ((flags & 4294967296L) != 0L)
            {
                var data = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                if (data != null)
                {
                    w.writeBytes(data);
                    data.Release();
                }
                else
                {
                    Streaming.writeBytes(_CustomFields, w);
                }
            }
            // Line number, cost value and price are always written. A nonzero price is scaled by
            // 1000 under bit 17179869184, and zero goes out unscaled.
            w.writeNum(_LineNumber);
            w.writeNum(_CostValueCent);
            if ((flags & 17179869184L) != 0L)
                Streaming.writeMoney(_Price * 1000d, w);
            else
                Streaming.writeMoney(_Price, w);

            // From format 12 these doubles use the StreamingManager form; earlier formats use a
            // plain double.
            if ((flags & 137438953472L) != 0L)
            {
                if (SaveVersion >= 12)
                    StreamingManager.writeDouble(_Remaining, w);
                else
                    w.write((double)_Remaining);
            }
            if ((flags & 274877906944L) != 0L)
            {
                if (SaveVersion >= 12)
                    StreamingManager.writeDouble(_QtyOrdered, w);
                else
                    w.write(_QtyOrdered);
            }
            if ((flags & 549755813888L) != 0L)
            {
                if (SaveVersion >= 12)
                    StreamingManager.writeDouble(_QtyInvoiced, w);
                else
                    w.write(_QtyInvoiced);
            }
            if ((flags & 1099511627776L) != 0L)
                w.writeNotNullStr(_UserItemNumber);
            if ((flags & 4398046511104L) != 0L)
                w.writeNotNullStr(_ReferenceNumber);

            ((CustomReader)w).clientParm = this;
        }

        /// <summary>
        /// Reads fields in the same order saveFields wrote them. A field whose bit is absent is
        /// either copied from comp or reset to a default, depending on how saveFields decides its
        /// bit. At the end the record is stored in clientParm for the next call.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only formats 7 to 12 are accepted, the range Version returns.
            if (SavedWithVersion < 7 || SavedWithVersion > 12)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            // Without a previous record comp is this object, so absent delta fields keep their
            // current values.
            var comp = (r.clientParm as InvTrans) ?? this;
            var flags = r.readNum();
            if ((flags & 256L) != 0L)
                _Qty = r.readNum();
            else if ((flags & 512L) != 0L)
            {
                if (SavedWithVersion >= 12)
                    _Qty = StreamingManager.readDouble(r);
                else
                    _Qty = r.readDouble();
            }
            else
                _Qty = 0d;

            // The movement type is read before _DCAccount, because it decides which key type the
            // account is read as.
            if ((flags & 4096L) != 0L)
                _MovementType = r.readByte();
            else
                _MovementType = comp._MovementType;

            // Before format 9 the flags byte is always present; from 9 on it is present only under
            // its bit and is otherwise copied.
            if (SavedWithVersion >= 9)
            {
                if ((flags & 68719476736L) != 0L)
                    _Flags = StreamingManager.readShortId(r);
                else
                    _Flags = comp._Flags;
            }
            else
                _Flags = r.readByte();

            if ((flags & 2048L) != 0L)
                _Currency = Streaming.readByteNull(r);
            else
                _Currency = comp._Currency;
            if ((flags & 1024L) != 0L)
                _DiscountPct = Streaming.readMoney16Null(r);
            else
                _DiscountPct = comp._DiscountPct;
            if ((flags & 8192L) != 0L)
                _EndDiscountPct = Streaming.readMoney16Null(r);
            else
                _EndDiscountPct = comp._EndDiscountPct;
            if ((flags & 65536L) != 0L)
                _PriceVatPart = Streaming.readMoney32Null(r);
            else
                _PriceVatPart = 0d;
            if ((flags & 131072L) != 0L)
                _DateOnOrder = Streaming.readSmallDateNull(r);
            else
                _DateOnOrder = DateTime.MinValue;
            if ((flags & 262144L) != 0L)
                _Week = Streaming.readByteNull(r);
            else
                _Week = 0;
            if ((flags & 524288L) != 0L)
                _AmountEntered = Streaming.readMoneyNull(r);
            else
                _AmountEntered = 0d;
            if ((flags & 1048576L) != 0L)
                _AmountEnteredCur = Streaming.readMoneyNull(r);
            else
                _AmountEnteredCur = 0d;
            if ((flags & 8796093022208L) != 0L)
                _Discount = Streaming.readMoney32Null(r);
            else
                _Discount = 0d;
            if ((flags & 35184372088832L) != 0L)
                _EAN = r.readString();
            else
                _EAN = null;
            if ((flags & 140737488355328L) != 0L)
            {
                _InvoiceGuid = r.GetGuid();
            }
            if ((flags & 281474976710656L) != 0L)
            {
                _WWWGuid = r.GetGuid();
            }
            if ((flags & 562949953421312L) != 0L)
            {
                _PhotoGuid = r.GetGuid();
            }
            // _Currency is read earlier, because it decides whether a currency price follows; with
            // no currency, _PriceCur is 0.
            if (_Currency > 0)
            {
                if ((flags & 34359738368L) != 0L)
                    _PriceCur = Streaming.readMoney(r, 1000);
                else
                    _PriceCur = Streaming.readMoney(r);
            }
            else
                _PriceCur = 0d;
            if ((flags & 1L) != 0L)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = comp._Item;
            // Movement type 1 reads a debtor key, 2 reads a creditor key, and any other type reads
            // a plain string.
            if ((flags & 2L) != 0L)
            {
                if (_MovementType == 1)
                    _DCAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
                else if (_MovementType == 2)
                    _DCAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
                else
                    _DCAccount = r.readString();
            }
            else
                _DCAccount = comp._DCAccount;
            if ((flags & 4L) != 0L)
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            else
                _Vat = comp._Vat;
            // Location is read only when the warehouse key comes back non-null; the writer sends
            // no location after an empty warehouse.
            if ((flags & 32768L) != 0L)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                if (_Warehouse != null)
                    _Location = r.readString(_Location);
                else
                    _Location = null;
            }
            else
            {
                _Warehouse = comp._Warehouse;
                _Location = comp._Location;
            }
            if ((flags & 16384L) != 0L)
            {
                int nVariants;
                // All variants are cleared first so that those past the count stay null; a count
                // of 2 leaves Variant3 to Variant5 null.
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;
                if (SavedWithVersion >= 12)
                    nVariants = r.readByte();
                else
                    nVariants = 2;
                if (nVariants >= 1)
                {
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                    if (nVariants >= 2)
                    {
                        _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                        if (nVariants >= 3)
                        {
                            _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                            if (nVariants >= 4)
                            {
                                _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                                if (nVariants >= 5)
                                {
                                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                _Variant1 = comp._Variant1;
                _Variant2 = comp._Variant2;
                _Variant3 = comp._Variant3;
                _Variant4 = comp._Variant4;
                _Variant5 = comp._Variant5;
            }
            if ((flags & 134217728L) != 0L)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = comp._Employee;
            if ((flags & 4194304L) != 0L)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = comp._Dim1;
            if ((flags & 8388608L) != 0L)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = comp._Dim2;
            if ((flags & 16777216L) != 0L)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = comp._Dim3;
            if ((flags & 33554432L) != 0L)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = comp._Dim4;
            if ((flags & 67108864L) != 0L)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = comp._Dim5;
            if ((flags & 8589934592L) != 0L)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = comp._Project;
            if ((flags & 17592186044416L) != 0L)
                _Task = r.readString();
            else
                _Task = comp._Task;
            if ((flags & 70368744177664L) != 0L)
                _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
            else
                _WorkSpace = comp._WorkSpace;
            if ((flags & 1125899906842624L) != 0L)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else
                _PrCategory = comp._PrCategory;
            if ((flags & 2097152L) != 0L)
                _Unit = (ItemUnit)r.readByte();
            else
                _Unit = comp._Unit;
            // Any parsed row from an earlier load is dropped; user fields come back below as raw
            // bytes and are parsed only when UserField is used.
            userFields = null;
            if ((flags & 8L) != 0L)
                _Date = Streaming.readSmallDate(r);
            else
                _Date = comp._Date;
            if ((flags & 16L) != 0L)
                _OrderNumber = Streaming.readNum32Null(r);
            else
                _OrderNumber = comp._OrderNumber;
            if ((flags & 32L) != 0L)
                _InvoiceNumber = Streaming.readNum32Null(r);
            else
                _InvoiceNumber = comp._InvoiceNumber;
            if ((flags & 64L) != 0L)
                _InvoiceRowId = Streaming.readNum32Null(r);
            else
                _InvoiceRowId = comp._InvoiceRowId;
            if ((flags & 128L) != 0L)
                _Text = r.readString();
            else
                _Text = comp._Text;
            if ((flags & 268435456L) != 0L)
                _Note = r.readString();
            else
                _Note = null;
            if ((flags & 536870912L) != 0L)
            {
                if (SavedWithVersion >= 10)
                    InvoiceSerieBatchLst = (InvSerieBatchClient[])r.ToArray(typeof(InvSerieBatchClient));
                var cnt = (int)r.readNum();
                // The list is sized by the count and the loop reads exactly that many strings, so
                // a count of 0 gives an empty list.
                _SerieBatchNumbers = new List<string>(cnt);
                while (--cnt >= 0)
                    _SerieBatchNumbers.Add(r.readString());
            }
            else
            {
                InvoiceSerieBatchLst = null;
                _SerieBatchNumbers = null;
            }
            if ((flags & 1073741824L) != 0L)
                _JournalPostedId = Streaming.readNum32Null(r);
            else
                _JournalPostedId = 0;
            if ((flags & 2199023255552L) != 0L)
                _InvJournalPostedId = Streaming.readNum32Null(r);
            else
                _InvJournalPostedId = 0;
            if ((flags & 2147483648L) != 0L)
                _ExpectedDate = Streaming.readSmallDateNull(r);
            else
                _ExpectedDate = DateTime.MinValue;
            if ((flags & 4294967296L) != 0L)
                _CustomFields = Streaming.readBytes(r);
            else
                _CustomFields = null;
            // Line number, cost value and price have no bits and are always present.
            _LineNumber = (int)r.readNum();
            _CostValueCent = r.readNum();
            if ((flags & 17179869184L) != 0L)
                _Price = Streaming.readMoney(r, 1000);
            else
                _Price = Streaming.readMoney(r);
            if ((flags & 137438953472L) != 0L)
            {
                if (SavedWithVersion >= 12)
                    _Remaining = StreamingManager.readDouble(r);
                else
                    _Remaining = r.readDouble();
            }
            else
                _Remaining = 0d;
            if ((flags & 274877906944L) != 0L)
            {
                if (SavedWithVersion >= 12)
                    _QtyOrdered = StreamingManager.readDouble(r);
                else
                    _QtyOrdered = r.readDouble();
            }
            else
                _QtyOrdered = 0d;
            if ((flags & 549755813888L) != 0L)
            {
                if (SavedWithVersion >= 12)
                    _QtyInvoiced = StreamingManager.readDouble(r);
                else
                    _QtyInvoiced = r.readDouble();
            }
            else
                _QtyInvoiced = 0d;
            if ((flags & 1099511627776L) != 0L)
                _UserItemNumber = r.readString();
            else
                _UserItemNumber = null;
            if ((flags & 4398046511104L) != 0L)
                _ReferenceNumber = r.readString();
            else
                _ReferenceNumber = null;

            r.clientParm = this;
        }

        /// <summary>
        /// A per-unit _Discount is applied in one of three ways: as a ratio of _PriceCur when there
        /// is a currency price, subtracted from _Price when there is no VAT part, and otherwise as
        /// a ratio of the VAT-inclusive price. Both percentage discounts then apply, and the result
        /// is rounded following flag 128. For example, Price 100, Qty 2, DiscountPct 10 and
        /// EndDiscountPct 5 give 200 × 90 × 95 / 10000 = 171.
        /// </summary>
        public double _NetAmount()
        {
            double orderamount;
            if (_Discount != 0)
            {
                if (_PriceCur != 0)
                {
                    orderamount = _Price * _Qty * (1d - _Discount / _PriceCur);
                }
                else if (_PriceVatPart == 0)
                {
                    orderamount = (_Price - _Discount) * _Qty;
                }
                else
                {
                    orderamount = _Price * _Qty * (1d - _Discount / (_Price + _PriceVatPart));
                }
            }
            else
                orderamount = _Price * _Qty;

            // When price times quantity is zero, the entered amount is used with only the end
            // discount applied; for example, AmountEntered 200 and EndDiscountPct 10 give 180.
            if (orderamount != 0d)
            {
                if (_DiscountPct != 0 || _EndDiscountPct != 0)
                    orderamount = orderamount * ((100d - _DiscountPct) * (100d - _EndDiscountPct)) / 10000d; // 10000=100*100
                return GLVat.Round(orderamount, (_Flags & 128) != 0);
            }
            else
            {
                if (_EndDiscountPct != 0)
                    return GLVat.Round((_AmountEntered * (100d - _EndDiscountPct)) / 100d, (_Flags & 128) != 0);
                else
                    return _AmountEntered;
            }
        }
        /// <summary>
        /// Price times quantity, rounded, with no discounts; zero falls back to _AmountEntered,
        /// unrounded.
        /// </summary>
        public double _GrossAmount()
        {
            var orderamount = _Price * _Qty;
            if (orderamount != 0)
                return GLVat.Round(orderamount, (_Flags & 128) != 0);
            else
                return _AmountEntered;
        }
        /// <summary>
        /// Adds the per-unit VAT part and applies only _DiscountPct, not the end discount. For
        /// example, Price 80, PriceVatPart 20, Qty 3 and DiscountPct 10 give 300 × 0.9 = 270. A
        /// zero line returns AmountEntered plus PriceVatPart.
        /// </summary>
        public double _InvoiceAmount()
        {
            double orderamount;
            if (_Discount != 0d)
            {
                if (_PriceCur != 0)
                {
                    orderamount = _Price * _Qty * (1d - _Discount / _PriceCur);
                }
                else
                {
                    orderamount = (_Price - _Discount) * _Qty;
                }
            }
            else
            {
                orderamount = _Price * _Qty;
            }
            if (orderamount != 0d)
            {
                // This recomputes from the unit prices instead of scaling the first result, so the
                // discount is taken before the VAT part is added.
                if (_PriceVatPart != 0d)
                {
                    if (_PriceCur != 0)
                    {
                        orderamount = (_Price * (1d - _Discount / _PriceCur) + _PriceVatPart) * _Qty;
                    }
                    else
                    {
                        orderamount = (_Price + _PriceVatPart - _Discount) * _Qty;
                    }
                }
                if (_DiscountPct != 0d)
                    orderamount = (orderamount * (100d - _DiscountPct)) / 100d;
                return GLVat.Round(orderamount, (_Flags & 128) != 0);
            }
            else
                return _AmountEntered + _PriceVatPart;
        }

        /// <summary>
        /// The currency counterpart of _InvoiceAmount, but here _Discount is subtracted from
        /// _PriceCur directly. It applies only when _PriceCur and the discounted amount are
        /// nonzero; otherwise AmountEnteredCur plus PriceVatPart is returned. For example, PriceCur
        /// 50, Discount 5 and Qty 2 give 90.
        /// </summary>
        public double _InvoiceAmountCur()
        {
            if (_PriceCur != 0d)
            {
                var orderamount = (_PriceCur - _Discount) * _Qty;
                if (orderamount != 0d)
                {
                    if (_PriceVatPart != 0d)
                        orderamount = (_PriceCur + _PriceVatPart - _Discount) * _Qty;
                    if (_DiscountPct != 0d)
                        orderamount = (orderamount * (100d - _DiscountPct)) / 100d;
                    return GLVat.Round(orderamount, (_Flags & 128) != 0);
                }
            }
            return _AmountEnteredCur + _PriceVatPart;
        }

        /// <summary>
        /// The discounted line amount without the VAT part or the end discount. For example, Price
        /// 100, PriceCur 200, Discount 20 and Qty 1 give 100 × (1 − 20/200) = 90. If the amount is
        /// zero, a line with a currency returns 0 and one with _Currency 0 returns _AmountEntered.
        /// </summary>
        public double _Amount
        {
            get
            {
                double orderamount;
                if (_Discount != 0d)
                {
                    if (_PriceCur != 0)
                    {
                        orderamount = _Price * _Qty * (1d - _Discount / _PriceCur);
                    }
                    else
                    {
                        orderamount = (_Price - _Discount) * _Qty;
                    }
                }
                else
                {
                    orderamount = _Price * _Qty;
                }
                if (orderamount != 0d)
                {
                    if (_DiscountPct != 0d)
                        orderamount = (orderamount * (100 - _DiscountPct)) / 100d;
                    return GLVat.Round(orderamount, (_Flags & 128) != 0);
                }
                else if (_Currency != 0)
                {
                    return 0d;
                }
                else
                    return _AmountEntered;
            }
        }

        /// <summary>
        /// The amount in foreign currency, including discounts.
        /// </summary>
        public double _AmountCur
        {
            // Rounds without the flag 128 rule. A zero result falls through and returns 0 when
            // _Currency is 0, otherwise _AmountEnteredCur.
            get
            {
                if (_PriceCur != 0d)
                {
                    var orderamount = (_PriceCur - _Discount) * _Qty;
                    if (orderamount != 0d)
                    {
                        if (_DiscountPct != 0d)
                            orderamount = (orderamount * (100d - _DiscountPct)) / 100d;
                        return GLVat.Round(orderamount);
                    }
                }
                if (_Currency == 0)
                    return 0d;
                else
                    return _AmountEnteredCur;
            }
        }

        /// <summary>
        /// Returns the net amount of the order line
        /// </summary>
        public double _AmountNet
        {
            get
            {
                double orderamount;
                if (_Discount != 0d)
                {
                    if (_PriceCur != 0)
                    {
                        // Only the price's share of the discount is deducted, as if the discount
                        // covered price plus VAT part. PriceCur 80, PriceVatPart 20 and Discount
                        // 10 give 8, and the amount is then Price × Qty × 0.9.
                        var lineCurDiscount = _PriceCur / (_PriceCur + _PriceVatPart) * _Discount;
                        orderamount = _Price * _Qty * (1d - lineCurDiscount / _PriceCur);
                    }
                    else if (_Price != 0)
                    {
                        // The same split in the main price: Price 80, PriceVatPart 20 and Discount
                        // 10 give (80 − 8) × Qty = 72 × Qty. A zero price with a discount yields
                        // 0.
                        orderamount = (_Price - _Price / (_Price + _PriceVatPart) * _Discount) * _Qty;
                    }
                    else
                        orderamount = 0;
                }
                else
                {
                    orderamount = _Price * _Qty;
                }
                if (orderamount != 0d)
                {
                    if (_DiscountPct != 0d)
                        orderamount = (orderamount * (100d - _DiscountPct)) / 100d;
                    // Without an end discount the result returns here. With one, the code falls
                    // through and the end discount is applied to the computed amount.
                    if (_EndDiscountPct == 0)
                        return GLVat.Round(orderamount, (_Flags & 128) != 0);
                }
                else if (_Currency != 0)
                    orderamount = 0d;
                else
                    orderamount = _AmountEntered;
                // The end discount is applied to the unrounded amount and rounded once. Price 100,
                // Qty 1, DiscountPct 10 and EndDiscountPct 5 give 90 and then 85.5. The
                // entered-amount fallback gets the end discount too, but is returned unrounded
                // when there is none.
                if (_EndDiscountPct != 0d)
                    return GLVat.Round(((100d - _EndDiscountPct) * orderamount) / 100d, (_Flags & 128) != 0);
                else
                    return orderamount;
            }
        }

        /// <summary>
        /// The amount in foreign currency, including discounts (DiscountPct and EndDiscountPct)
        /// </summary>
        public double _AmountCurNet
        {
            // Applies the end discount to _AmountCur, which is already rounded, and rounds again
            // without the flag 128 rule.
            get
            {
                if (_EndDiscountPct != 0d)
                    return GLVat.Round(((100d - _EndDiscountPct) * _AmountCur) / 100d);
                else
                    return _AmountCur;
            }
        }
        #endregion

        #region user fields get/set

        /// <summary>
        /// Uses the parsed row first. With only raw bytes it goes through UserField, which may
        /// build the row; with neither it returns null.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            return userFields != null ? userFields[index] : (_CustomFields != null ? UserField?[index] : null);
        }

        /// <summary>
        /// The typed getters choose a row the same way, so reading a value can parse _CustomFields
        /// into a row as a side effect.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getInt64(index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getDateTime(index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getDateTimeNull(index);
        }

        public double GetUserFieldDouble(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getDouble(index);
        }

        public float GetUserFieldSingle(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getSingle(index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getBoolean(index);
        }

        public string GetUserFieldString(int index)
        {
            return ((userFields != null) ? userFields : (_CustomFields != null ? UserField : null))._getString(index);
        }

        /// <summary>
        /// The name-based overloads find the index through GetUserFieldIndex, which depends on the
        /// company and on the table that __DCType selects.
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
        /// With no row and no raw bytes, a default value (0 here) is skipped, so no row is built
        /// just to hold a default; any other value goes through UserField. The other setters follow
        /// the same rule with their own defaults.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0L || _CustomFields != null)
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
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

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

        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// An empty string counts as a default, just like null.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if ((value != null && value != string.Empty) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// The user-field table is the order-line class for this line's DC type, so each subclass
        /// maps to its own table.
        /// </summary>
        public int UserFieldTableId()
        {
            return DCOrderLine.OrderLineClassId(__DCType());
        }

        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, DCOrderLine.OrderLineClassId(__DCType()));
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, DCOrderLine.OrderLineClassId(__DCType()), Name);
        }
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, DCOrderLine.OrderLineClassId(__DCType()), UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, DCOrderLine.OrderLineClassId(__DCType()), UserField, Name, value);
        }
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Looks up the referenced entity of RefType in this company, using the string stored at
        /// index.
        /// </summary>
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
        #endregion

        /// <summary>
        /// Replaces the user fields with a row built from Values and drops the raw bytes, so
        /// saveFields then packs this row.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// On first access, turns _CustomFields into a parsed row and clears the bytes; the setter
        /// assigns the row without touching _CustomFields.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    byte type = __DCType();
                    // A row is built only for these DC types. For any other type, _CustomFields is
                    // kept and null is returned.
                    if (type == 1 || type == 2 || type == 8 || type == 9)
                    {
                        userFields = new TableFieldDataRow(_CustomFields, _CompanyId, DCOrderLine.OrderLineClassId(type));
                        _CustomFields = null;
                    }
                }
                return userFields;
            }
            set { userFields = value; }
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// Returns 0 in the base class. Full saves give this value to a zero _MovementType, and the
        /// user-field table and the UserField row depend on it.
        /// </summary>
        public virtual byte __DCType()
        {
            // overriden in Sub classes Creditor,Debtors
            return 0;
        }

        public virtual Type BaseEntityType()
        {
            // overriden in Sub classes Creditor,Debtors
            return typeof(InvTrans);
        }

        #region ////Extra for client
        /// <summary>
        /// Gets or sets the cost value.
        /// </summary>
        /// <value>The cost value.</value>
        public double _CostValue
        {
            // Kept in hundredths: setting 12.34 stores 1234 through NumberConvert.ToLong, and
            // reading divides by 100, so 1234 reads back as 12.34.
            set { _CostValueCent = NumberConvert.ToLong(value * 100d); }
            get { return (double)_CostValueCent / 100.0; }
        }

        /// <summary>
        /// Gets or sets the currency enum.
        /// </summary>
        /// <value>The currency enum.</value>
        public Currencies? CurrencyEnum
        {
            get
            {
                // 0 means no currency and gives null; any other byte is cast to Currencies.
                return (_Currency > 0) ? (Currencies?)_Currency : null;
            }
        }

        [JsonIgnore]
        public long _MarkingId
        {
            get
            {
                // Packs the date into the upper 32 bits and adds the line number in the lower
                // bits, giving one 64-bit value for each date and line number.
                return (((long)SmallDate.Pack(_Date) << 32) + _LineNumber);
            }
        }
        #endregion
    }
}

/*
 * Represents one line of an order and serializes it to and from a compact versioned binary stream.
 * Each line also carries user-defined fields and derived amounts. saveFields first builds a 64-bit
 * options mask recording which optional fields are present and how numbers are encoded, writes
 * that mask, then writes fields in a fixed order. loadFields reads the mask and consumes fields in
 * exactly that order, so the two methods must change together. Currency and exchange rate are
 * shared across consecutive records through the writer's i1 and reader's i1/r1 slots, so records
 * must be read back in the order they were written. User fields live either as raw packed bytes or
 * as a parsed TableFieldDataRow, and the UserField property converts lazily from the first to the
 * second.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Torlatec.Common;
using Torlatec.ClientTools;
using static Torlatec.Script.parser;
using Torlatec.ClientTools.DataModel;


namespace Torlatec.DataModel
{
    [Serializable]
    public abstract class DCOrderLine : ITableFieldData, TorlatecStreamableEntity, ObjectWithUserDefinedFields
    {
        /// <summary>
        /// Parsed user-field values. When null, any user fields still sit unparsed in
        /// _CustomFields, and UserField parses them on first access.
        /// </summary>
        TableFieldDataRow userFields;


        public int _OrderNumber;

        /// <summary>
        /// Bit values stored in the _Flags byte. Each boolean property below clears its bit and
        /// then ORs it back in, so the other bits survive any setter call.
        /// </summary>
        const byte DoInvoice = 1, OnAccountInvoice = 2, Subtotal = 4, ROUND100 = 8, InvIgnoreBlocked = 16, FinishStatus = 32, DeepFinishStatus = 64, SerieBatchMarked = 128;

        /// <summary>
        /// Bits of the options mask that saveFields writes first and loadFields reads first. A set
        /// bit means the matching field follows in the stream, or selects its encoding: _D marks a
        /// value with decimals, _I an integral one. The mask uses bits 0 through 40, so it needs a
        /// long.
        /// </summary>
        const long _Qty_D = 1L << 0, _CostPrice_I = 1L << 1, _Price_I = 1L << 2, NegDscp = 1L << 3, _LocationOpt = 1L << 4,
            _Variants = 1L << 5, _QtyShipNow = 1L << 6, UFields = 1L << 7, _AmountOpt = 1L << 8, _Proj = 1L << 9, _PrjCat = 1L << 10,
            _VatOpt = 1L << 11, _UnitOpt = 1L << 12, _CurrencyOpt = 1L << 13, _PostingAccountOpt = 1L << 14, _DateOpt = 1L << 15,
            _WeekOpt = 1L << 16, _EmployeeOpt = 1L << 17, _EANOpt = 1L << 18, _SerieBatchOpt = 1L << 19, _Dim1Opt = 1L << 20,
            _Dim2Opt = 1L << 21, _Dim3Opt = 1L << 22, _Dim4Opt = 1L << 23, _Dim5Opt = 1L << 24, _NoteOpt = 1L << 25,
            _QtyDeliveredOpt = 1L << 26, _ExpectedDateOpt = 1L << 27, _LineNumber_Int = 1L << 28, _Price_D = 1L << 29,
            _CostPrice_D = 1L << 30, _Qty_I = 1L << 31, _QtyInvoicedOpt = 1L << 32, _ReferenceNumberOpt = 1L << 33,
            _OrderRefLineOpt = 1L << 34, _CostRefTransOpt = 1L << 35, _DiscountOpt = 1L << 36, _TaskOpt = 1L << 37,
            _PurchaseAccountOpt = 1L << 38, _SalesPriceOpt = 1L << 39, _WorkSpaceOpt = 1L << 40;


        /// <summary>
        /// A line counts as attached to an order once either the order's row id or its order number
        /// is non-zero.
        /// </summary>
        public bool MasterIsSet()
        {
            return _OrderRowId != 0 || _OrderNumber != 0;
        }

        /// <summary>
        /// Copies the company id from any master. A DCOrder master also supplies its row id, number
        /// and currency, and the date when none is set; _RowId is reset to 0. A DCOrderLine master
        /// supplies the same order keys and currency and copies its ROUND100 bit. ROUND100 is then
        /// set when the currency has no decimals. With no currency, the company's RoundTo100
        /// setting decides. Any other master type changes only the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as DCOrder;
            if (m != null)
            {
                _OrderRowId = m.RowId;
                // Clearing the row id here makes the line look new once it is attached to an
                // order.
                _RowId = 0;
                if (_Date == DateTime.MinValue)
                    _Date = m._DeliveryDate;
                _OrderNumber = m._OrderNumber;
                _Currency = m._Currency;
                if (_Currency != 0)
                {
                    var hasDecimal = CurrencyUtil.HasDecimals((byte)_Currency);
                    if (!hasDecimal)
                        _Flags |= ROUND100;
                    else
                        _Flags = (byte)(_Flags & ~ROUND100);
                }
                else {
                    var c = Company.Get(_CompanyId);
                    if (c != null && c.RoundTo100)
                        _Flags |= ROUND100;
                    else
                        _Flags = (byte)(_Flags & ~ROUND100);
                }
            }
            else
            {
                var line = MasterEntity as DCOrderLine;
                if (line != null)
                {
                    _OrderRowId = line._OrderRowId;
                    _OrderNumber = line._OrderNumber;
                    if (!Streaming.HasValue(_Date))
                        _Date = line._Date;
                    _Currency = line._Currency;
                    if ((line._Flags & ROUND100) != 0)
                        _Flags |= ROUND100;
                    else
                        _Flags = (byte)(_Flags & ~ROUND100);
                }
            }
        }

        /// <summary>
        /// The base class reports DC type 0; subclasses change the type only by overriding
        /// __DCType, since this is a constant.
        /// </summary>
        const byte _DCType = 0;
        int _CompanyId;
        /// <summary>
        /// Row id of this line. Equals, GetHashCode and _MarkingId all rely on it together with
        /// _OrderRowId.
        /// </summary>
        protected internal int _RowId;
        protected internal int _OrderRowId;

        public byte _Week;
        public DateTime _Date, _ExpectedDate, _UpdatedAt;
        public byte _Flags;
        public ItemUnit _Unit;
        public string _Item;
        public double _LineNumber;
        /// <summary>
        /// _QtyNow, _QtyDelivered and _QtyInvoiced are streamed as raw doubles, unlike _Qty, which
        /// may be packed as an integer.
        /// </summary>
        public double _Qty, _QtyNow, _QtyDelivered, _QtyInvoiced;
        public double _Price, _CostPrice, _AmountEntered, _DiscountPct, _Discount, _SalesPrice;
        public string _Text;
        public string _EAN;
        public string _SerieBatch, _ReferenceNumber, _Note;
        public double _ExchangeRate;
        public string _Vat;
        public string _Project, _PrCategory, _Employee, _PostingAccount, _Task, _PurchaseAccount, _WorkSpace;
        public string _Variant1, _Variant2, _Variant3, _Variant4, _Variant5, _Warehouse, _Location;
        public StorageRegister _Storage, StorageMove;
        public string _Dim1, _Dim2, _Dim3, _Dim4, _Dim5;
        internal long _OrderRefLine, _CostRefTrans;
        public Currencies _Currency;
        /// <summary>
        /// Raw packed user-field bytes as read from the stream. Once UserField parses them into
        /// userFields, this is set to null.
        /// </summary>
        byte[] _CustomFields;

        /// <summary>
        /// Maps a client API version to the stream format version to write: below 58 gives 9, 58
        /// gives 10, 59 to 66 give 11, 67 to 69 give 12, 70 to 76 give 13, 77 to 80 give 14, and 81
        /// or more gives 15. For example, API version 75 returns 13, so saveFields omits the
        /// _Discount and _UpdatedAt fields.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 81)
                if (ClientAPIVersion < 77)
                    if (ClientAPIVersion < 70)
                        if (ClientAPIVersion < 67)
                            if (ClientAPIVersion < 59)
                                if (ClientAPIVersion < 58)
                                    return 9;
                                else
                                    return 10;
                            else
                                return 11;
                        else
                            return 12;
                    else
                        return 13;
                else
                    return 14;
            else
                return 15;
        }

        /// <summary>
        /// Returns the class id for this line's DC type. This table differs from OrderLineClassId:
        /// DC type 3 gives 76 here but 74 there, type 6 gives 209 here but 74 there, and unknown
        /// types give 74 here but 0 there.
        /// </summary>
        public int ClassId()
        {
            switch (__DCType())
            {
                case 1: return 74;
                case 2: return 75;
                case 3: return 76;
                case 4:
                case 8:
                    return 206;
                case 6: return 209;
                default: return 74;
            }
        }

        /// <summary>
        /// Class id used for every user-field lookup in this class. Because the base DC type 0
        /// falls to default, a line that does not override __DCType resolves user fields with class
        /// id 0.
        /// </summary>
        public static int OrderLineClassId(byte DCType)
        {
            switch (DCType)
            {
                case 1: return 74;
                case 2: return 75;
                case 3: return 74;
                case 4:
                case 8:
                    return 206;
                case 6: return 74;
                default: return 0;
            }
        }

        /// <summary>
        /// Writes this line. Only fields whose options bit is set are emitted, and the order of
        /// writes must match loadFields. spriden holds the exchange rate scaled to a long and is
        /// written only when the currency changes.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            long options = 0, spriden = 0;

            // From version 11 on, each of qty, cost price and price picks an integer or a decimal
            // encoding. For example, qty 4.0 is written as the number 4, while qty 2.5 is written
            // as a double.
            if (SaveVersion >= 11)
            {
                if (_Qty != 0.0)
                {
                    if (StreamingManager.HasDecimals(_Qty))
                        options |= _Qty_D;
                    else
                        options |= _Qty_I;
                }

                if (Streaming.HasValue(_CostPrice))
                {
                    if (StreamingManager.HasDecimals((double)_CostPrice))
                        options |= _CostPrice_D;
                    else
                        options |= _CostPrice_I;
                }

                if (_Price != 0.0)
                    if (StreamingManager.HasDecimals(_Price))
                        options |= _Price_D;
                    else
                        options |= _Price_I;
            }
            else
            {
                // Versions before 11 have no decimal price bits, so qty always goes out as a
                // double and prices use plain writeMoney.
                if (_Qty != 0.0)
                    options |= _Qty_D;

                if (Streaming.HasValue(_CostPrice))
                    options |= _CostPrice_I;

                if (_Price != 0.0)
                    options |= _Price_I;
            }

            if (Streaming.HasValue(_DiscountPct))
                options |= NegDscp;

            if (_Warehouse != null && _Warehouse.Length > 0)
                options |= _LocationOpt;

            if (!String.IsNullOrEmpty(_Item) && (_Variant1 != null || _Variant2 != null
                || _Variant3 != null || _Variant4 != null || _Variant5 != null))
                options |= _Variants;

            if (Streaming.HasValue(_QtyNow))
                options |= _QtyShipNow;

            // User fields are streamed when either the parsed row or the raw bytes exist.
            if (userFields != null || _CustomFields != null)
                options |= UFields;

            if (Streaming.HasValue(_AmountEntered))
                options |= _AmountOpt;

            if (_Project != null)
                options |= _Proj;

            if (_PrCategory != null)
                options |= _PrjCat;

            if (_Vat != null)
                options |= _VatOpt;

            if ((int)_Unit != 0)
                options |= _UnitOpt; // ItemUnit.None;

            // w.i1 holds the currency of the previous record written through this writer. Only a
            // change emits the currency byte and the rate, scaled by 1,000,000; for example, a
            // rate of 7.4523 becomes 7452300. Updating w.i1 here makes the next record with the
            // same currency skip both fields.
            if ((int)_Currency != w.i1)
            {
                w.i1=(int)_Currency;
                spriden = (long)(_ExchangeRate * 1000000); // only translate this if currency has change
                options |= _CurrencyOpt;
            }

            if (_PostingAccount != null)
                options |= _PostingAccountOpt;

            if (Streaming.HasValue(_Date))
                options |= _DateOpt;

            if (Streaming.HasValue(_Week))
                options |= _WeekOpt;

            if (_Employee != null)
                options |= _EmployeeOpt;

            if (_EAN != null)
                options |= _EANOpt;

            if (_SerieBatch != null)
                options |= _SerieBatchOpt;

            if (_Dim1 != null)
                options |= _Dim1Opt;

            if (_Dim2 != null)
                options |= _Dim2Opt;

            if (_Dim3 != null)
                options |= _Dim3Opt;

            if (_Dim4 != null)
                options |= _Dim4Opt;

            if (_Dim5 != null)
                options |= _Dim5Opt;

            if (_Note != null)
                options |= _NoteOpt;

            if (Streaming.HasValue(_QtyDelivered))
                options |= _QtyDeliveredOpt;

            if (Streaming.HasValue(_ExpectedDate))
                options |= _ExpectedDateOpt;

            // A whole line number such as 3.0 goes out as the integer 3. A fractional one falls
            // through to the version-dependent double or float writes below.
            if (!StreamingManager.HasDecimals(_LineNumber) && SaveVersion >= 10)
                options |= _LineNumber_Int;

            // Fields in this block exist only from version 12, and _Discount and _Task only from
            // version 14. A version-13 save therefore drops them silently.
            if (SaveVersion >= 12)
            {
                if (Streaming.HasValue(_QtyInvoiced))
                    options |= _QtyInvoicedOpt;

                if (_ReferenceNumber != null)
                    options |= _ReferenceNumberOpt;

                if (Streaming.HasValue(_OrderRefLine))
                    options |= _OrderRefLineOpt;

                if (Streaming.HasValue(_CostRefTrans))
                    options |= _CostRefTransOpt;

                if (Streaming.HasValue(_Discount) && SaveVersion >= 14)
                    options |= _DiscountOpt;

                // _Task is written only inside the _Proj block below, so it also requires _Project
                // to be set.
                if (_Task != null && _Project != null && SaveVersion >= 14) // we also write _Project
                    options |= _TaskOpt;

                if (_PurchaseAccount != null)
                    options |= _PurchaseAccountOpt;

                if (Streaming.HasValue(_SalesPrice))
                    options |= _SalesPriceOpt;

                if (_WorkSpace != null)
                    options |= _WorkSpaceOpt;
            }

            // Fixed header: options mask, order row id, row id, update time from version 15, and
            // flags byte. Reading them starts loadFields.
            w.writeNum(options);
            w.writeNum(this._OrderRowId);
            w.writeNum(this._RowId);
            if (SaveVersion >= 15)
                Streaming.writeSmallDateTime(_UpdatedAt, w);
            w.writeByte(this._Flags);

            // The line-number encoding follows the same precedence as in loadFields: integer bit
            // first, then version 14 or later, then version 10 or later, else float. Versions
            // below 10 therefore lose double precision.
            if ((options & _LineNumber_Int) != 0)
                w.writeNum((long)this._LineNumber);
            else if (SaveVersion >= 14)
                StreamingManager.writeDouble(_LineNumber, w);
            else if (SaveVersion >= 10)
                w.write(this._LineNumber);
            else
                w.write((float)this._LineNumber);

            if ((options & _Qty_D) != 0)
                w.write(this._Qty);
            else if ((options & _Qty_I) != 0)
                w.writeNum((long)this._Qty);

            // Decimal prices and cost prices are multiplied by 1000 before writeMoney. loadFields
            // passes 1000 to readMoney to undo this, so 12.345 goes out as 12345 through
            // writeMoney.
            if ((options & _Price_I) != 0)
                Streaming.writeMoney(_Price, w);
            else if ((options & _Price_D) != 0)
                Streaming.writeMoney(_Price * 1000, w);

            if ((options & _CostPrice_I) != 0)
                Streaming.writeMoney(_CostPrice, w);
            else if ((options & _CostPrice_D) != 0)
                Streaming.writeMoney((double)_CostPrice * 1000, w);

            // _Text is written on every record, even when null, because it has no options bit.
            w.write(this._Text);
            if ((options & _EANOpt) != 0)
                w.writeNotNullStr(_EAN);
            if ((options & _SerieBatchOpt) != 0)
                w.writeNotNullStr(_SerieBatch);
            if ((options & _NoteOpt) != 0)
                w.writeNotNullStr(_Note);
            if ((options & _ReferenceNumberOpt) != 0)
                w.writeNotNullStr(_ReferenceNumber);
            if ((options & _OrderRefLineOpt) != 0)
                w.writeNum(_OrderRefLine);

            if ((options & _CostRefTransOpt) != 0)
                w.writeNum(_CostRefTrans);

            if ((options & NegDscp) != 0)
                Streaming.writeMoneyNotNull((double)_DiscountPct, w);

            if ((options & _AmountOpt) != 0)
                Streaming.writeMoneyNotNull((double)_AmountEntered, w);

            if ((options & _DiscountOpt) != 0)
                Streaming.writeMoneyNotNull((double)_Discount, w);

            if ((options & _SalesPriceOpt) != 0)
                Streaming.writeMoneyNotNull((double)_SalesPrice, w);

            if ((options & _DateOpt) != 0)
                Streaming.writeSmallDate(_Date, w);

            if ((options & _ExpectedDateOpt) != 0)
                Streaming.writeSmallDate(_ExpectedDate, w);

            if ((options & _WeekOpt) != 0)
                w.writeByte(_Week);

            if ((options & _UnitOpt) != 0)
                w.writeByte((byte)_Unit);

            if ((options & _QtyShipNow) != 0)
                w.write((double)_QtyNow);

            if ((options & _QtyDeliveredOpt) != 0)
                w.write((double)_QtyDelivered);

            if ((options & _QtyInvoicedOpt) != 0)
                w.write((double)_QtyInvoiced);

            // _Item and the storage byte are also unconditional. _Location travels only together
            // with _Warehouse.
            w.write(this._Item);
            if ((options & _LocationOpt) != 0)
            {
                w.write(this._Warehouse);
                w.write(_Location);
            }

            w.writeByte((byte)_Storage);

            // The variant count is the highest-numbered non-null variant, and every lower slot is
            // written even when null. For example, with _Variant1 and _Variant3 set, the count is
            // 3 and _Variant2 is written as null. The _Variants bit is set only when _Item is
            // non-empty.
            if ((options & _Variants) != 0)
            {
                var variants = 0;
                if (_Variant5 != null)
                    variants = 5;
                else if (_Variant4 != null)
                    variants = 4;
                else if (_Variant3 != null)
                    variants = 3;
                else if (_Variant2 != null)
                    variants = 2;
                else if (_Variant1 != null)
                    variants = 1;

                // Streams before version 14 carry no count byte and always hold exactly two
                // variant values.
                if (SaveVersion >= 14)
                    w.writeByte((byte)variants);
                else
                    variants = 2;
                // Each nested level writes one more variant in slot order, so the count written
                // above must match the number of strings that follow.
                if (variants >= 1)
                {
                    Streaming.writeString(_Variant1, w);
                    if (variants >= 2)
                    {
                        Streaming.writeString(_Variant2, w);
                        if (variants >= 3)
                        {
                            Streaming.writeString(_Variant3, w);
                            if (variants >= 4)
                            {
                                Streaming.writeString(_Variant4, w);
                                if (variants >= 5)
                                    Streaming.writeString(_Variant5, w);
                            }
                        }
                    }
                }
            }

            if ((options & _Proj) != 0)
            {
                w.writeNotNullStr(_Project);
                if ((options & _TaskOpt) != 0)
                    w.writeNotNullStr(_Task);
            }

            if ((options & _PurchaseAccountOpt) != 0)
                w.writeNotNullStr(_PurchaseAccount);

            if ((options & _PrjCat) != 0)
                w.writeNotNullStr(_PrCategory);

            if ((options & _VatOpt) != 0)
                w.writeNotNullStr(_Vat);

            if ((options & _PostingAccountOpt) != 0)
                w.writeNotNullStr(_PostingAccount);

            if ((options & _EmployeeOpt) != 0)
                w.writeNotNullStr(_Employee);

            if ((options & _Dim1Opt) != 0)
                w.writeNotNullStr(_Dim1);

            if ((options & _Dim2Opt) != 0)
                w.writeNotNullStr(_Dim2);

            if ((options & _Dim3Opt) != 0)
                w.writeNotNullStr(_Dim3);

            if ((options & _Dim4Opt) != 0)
                w.writeNotNullStr(_Dim4);

            if ((options & _Dim5Opt) != 0)
                w.writeNotNullStr(_Dim5);

            if ((options & _WorkSpaceOpt) != 0)
                w.writeNotNullStr(_WorkSpace);

            // Currency byte and scaled rate follow only when the currency changed. This matches
            // the reader, which otherwise reuses r.i1 and r.r1.
            if ((options & _CurrencyOpt) != 0)
            {
                w.writeByte((byte)_Currency);
                StreamingManager.writeNum(spriden, w);
            }

            // The order number is written unconditionally, near the end, after every optional key
            // field.
            w.writeNum(_OrderNumber);
            // With a parsed row, the writer's company id replaces _CompanyId before packing, so
            // UserFieldDef resolves definitions for that company. A packed buffer is written and
            // then released. A null pack result writes a single zero byte. Raw bytes that were
            // never parsed are copied through unchanged.
            if ((options & UFields) != 0)
            {
                if (userFields != null)
                {
                    _CompanyId = w.CompanyId; // CompanyId for saving, is coming from some where else
                    var fd = userFields.PackFieldsInStreamingManager(UserFieldDef());
                    if (fd != null)
                    {
                        w.writeBytes(fd);
                        fd.Release();
                        return;
                    }
                    w.writeByte0();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        /// <summary>
        /// Reads a record written by saveFields at format versions 9 through 15 and passes any
        /// other version to VersionException.Exit. Fields absent from the options mask are reset to
        /// defaults, so an instance reused across records keeps no stale values.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 9 || SavedWithVersion > 15)
            {
                VersionException.Exit(this, SavedWithVersion);
            }

            // The options mask must be read first, because it decides which fields follow and how
            // qty, prices and the line number are encoded.
            var options = r.readNum();
            _CompanyId = r.CompanyId;
            this._OrderRowId = (int)r.readNum();
            _RowId = (int)r.readNum();
            if (SavedWithVersion >= 15)
                _UpdatedAt = Streaming.readSmallDateTime(r);
            _Flags = r.readByte();

            if ((options & _LineNumber_Int) != 0)
                _LineNumber = r.readNum();
            else if (SavedWithVersion >= 14)
                _LineNumber = StreamingManager.readDouble(r);
            else if (SavedWithVersion >= 10)
                _LineNumber = r.readDouble();
            else
                _LineNumber = r.readSingle();

            if ((options & _Qty_D) != 0)
                _Qty = r.readDouble();
            else if ((options & _Qty_I) != 0)
                _Qty = r.readNum();
            else
                _Qty = 0;

            if ((options & _Price_I) != 0)
                _Price = Streaming.readMoney(r);
            else if ((options & _Price_D) != 0)
                _Price = Streaming.readMoney(r, 1000);
            else
                _Price = 0;

            if ((options & _CostPrice_I) != 0)
                _CostPrice = Streaming.readMoney(r);
            else if ((options & _CostPrice_D) != 0)
                _CostPrice = Streaming.readMoney(r, 1000);
            else
                _CostPrice = 0;

            // These fields are cleared before the optional reads, so a missing options bit leaves
            // them at null, 0 or DateTime.MinValue rather than at the previous record's value.
            _EAN = null;
            _SerieBatch = null;
            _Note = null;
            _ReferenceNumber = null;
            _OrderRefLine = 0L;
            _CostRefTrans = 0;
            _DiscountPct = 0;
            _AmountEntered = 0;
            _Discount = 0;
            _SalesPrice = 0;
            _Date = DateTime.MinValue;
            _ExpectedDate = DateTime.MinValue;
            _Week = 0;

            // _Text is read unconditionally, matching the unconditional write, and the current
            // value is passed in alongside it.
            _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            if ((options & _EANOpt) != 0)
                _EAN = Streaming.readStringClientOrg(r, _EAN, 20);
            if ((options & _SerieBatchOpt) != 0)
                _SerieBatch = Streaming.readStringClientOrg(r, _SerieBatch, 40);
            if ((options & _NoteOpt) != 0)
                _Note = Streaming.readStringClientOrg(r, _Note, 1000);
            if ((options & _ReferenceNumberOpt) != 0)
                _ReferenceNumber = Streaming.readStringClientOrg(r, _ReferenceNumber, 20);
            if ((options & _OrderRefLineOpt) != 0)
                _OrderRefLine = r.readNum();
            if ((options & _CostRefTransOpt) != 0)
                _CostRefTrans = r.readNum();
            if ((options & NegDscp) != 0)
                _DiscountPct = Streaming.readMoney16(r);

            if ((options & _AmountOpt) != 0)
                _AmountEntered = Streaming.readMoney(r);

            if ((options & _DiscountOpt) != 0)
                _Discount = Streaming.readMoney32(r);

            if ((options & _SalesPriceOpt) != 0)
                _SalesPrice = Streaming.readMoney32(r);

            if ((options & _DateOpt) != 0)
                _Date = Streaming.readSmallDate(r);

            if ((options & _ExpectedDateOpt) != 0)
                _ExpectedDate = Streaming.readSmallDate(r);

            if ((options & _WeekOpt) != 0)
                _Week = r.readByte();

            if ((options & _UnitOpt) != 0)
                _Unit = (ItemUnit)r.readByte();
            else
                _Unit = ItemUnit.None;

            if ((options & _QtyShipNow) != 0)
                _QtyNow = r.readDouble();
            else
                _QtyNow = 0;

            if ((options & _QtyDeliveredOpt) != 0)
                _QtyDelivered = r.readDouble();
            else
                _QtyDelivered = 0;

            if ((options & _QtyInvoicedOpt) != 0)
                _QtyInvoiced = r.readDouble();
            else
                _QtyInvoiced = 0;

            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            if ((options & _LocationOpt) != 0)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                // When the warehouse key reads as null, the location is set to null as well.
                _Location = _Warehouse != null ? r.readString(_Location) : _Location = null;
            }
            else
                _Warehouse = _Location = null;

            _Storage = (StorageRegister)r.readByte();

            // Versions before 14 carry no count byte and hold exactly two variants. Slots beyond
            // the count are set to null, so a count of 2 clears _Variant3 to _Variant5.
            if ((options & _Variants) != 0)
            {
                int variants;
                if (SavedWithVersion < 14)
                    variants = 2;
                else
                    variants = r.readByte();
                if (variants >= 1)
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                else
                    _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = _Variant1 = null;

                if (variants >= 2)
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                else
                    _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;

                if (variants >= 3)
                    _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                else
                    _Variant3 = _Variant4 = _Variant5 = null;

                if (variants >= 4)
                    _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                else
                    _Variant4 = _Variant5 = null;

                if (variants >= 5)
                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                else
                    _Variant5 = null;
            }
            else
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = _Variant1 = null;

            if ((options & _Proj) != 0)
            {
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
                // _Task can be present only when the project block is, and is cleared otherwise.
                if ((options & _TaskOpt) != 0)
                    _Task = Streaming.readStringClientOrg(r, _Task, 20);
                else
                    _Task = null;
            }
            else
                _Project = _Task = null;

            if ((options & _PurchaseAccountOpt) != 0)
                _PurchaseAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
            else
                _PurchaseAccount = null;

            if ((options & _PrjCat) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else
                _PrCategory = null;

            if ((options & _VatOpt) != 0)
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
            else
                _Vat = null;

            if ((options & _PostingAccountOpt) != 0)
                _PostingAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else
                _PostingAccount = null;

            if ((options & _EmployeeOpt) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = null;

            if ((options & _Dim1Opt) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = null;

            if ((options & _Dim2Opt) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = null;

            if ((options & _Dim3Opt) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = null;

            if ((options & _Dim4Opt) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = null;

            if ((options & _Dim5Opt) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = null;

            if ((options & _WorkSpaceOpt) != 0)
                _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace));
            else
                _WorkSpace = null;

            // When no currency bit is set, the currency and rate come from r.i1 and r.r1, left
            // there by an earlier record on this reader. The rate is divided back by 1,000,000;
            // for example, 7452300 becomes 7.4523.
            if ((options & _CurrencyOpt) != 0)
            {
                r.i1 = r.readByte();
                r.r1 = StreamingManager.readNum(r) / 1000000.0;
            }
            _Currency = (Currencies)r.i1;
            _ExchangeRate = r.r1;

            _OrderNumber = (int)r.readNum();
            // The already parsed userFields row is kept only when the reader is not for internal
            // use and readBytes reports the bytes unchanged. Otherwise it is dropped, so UserField
            // re-parses the new bytes.
            if ((options & UFields) != 0)
            {
                _CustomFields = Streaming.readBytes(_CustomFields, r, out bool unchanged);
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                _CustomFields = null;
                userFields = null;
            }
        }

        /// <summary>
        /// Returns the parsed value at index. If the line holds raw bytes only, UserField parses
        /// them first. A line with no user fields returns null.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
            {
                if (_CustomFields != null)
                    return UserField[index];
                return null;
            }
            return userFields[index];
        }

        /// <summary>
        /// Each typed getter passes the parsed row, or a freshly parsed one when only raw bytes
        /// exist, or null when neither exists. The TableFieldDataRow helper then produces the typed
        /// value.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
            return TableFieldDataRow._getInt64(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRow._getDouble(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRow._getSingle(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        public String GetUserFieldString(int index)
        {
            return TableFieldDataRow._getString(userFields ?? (_CustomFields != null ? UserField : null), index);
        }

        /// <summary>
        /// Name-based overloads resolve the index through GetUserFieldIndex, using the company and
        /// OrderLineClassId, and then delegate to the index overloads.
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

        public String GetUserFieldString(string Name)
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
        /// With no parsed row and no raw bytes, a default value such as 0 is skipped, so no empty
        /// row is created. Any other value goes through UserField, which creates and parses the
        /// row. The other typed setters below treat DateTime.MinValue, null, 0, false and an empty
        /// string the same way.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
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

        public void SetUserFieldSingle(int index, float value)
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
            else if (!String.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Table id for user fields. It is based on OrderLineClassId, not ClassId, so it follows
        /// the same DC type mapping as every other user-field lookup.
        /// </summary>
        public int UserFieldTableId()
        {
            return OrderLineClassId(__DCType());
        }

        /// <summary>
        /// Field definitions depend on _CompanyId, which saveFields overwrites from the writer
        /// before packing.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, OrderLineClassId(__DCType()));
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, OrderLineClassId(__DCType()), Name);
        }

        /// <summary>
        /// Unlike the typed getters, this always goes through UserField, so it parses any raw bytes
        /// even when the caller only reads.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, OrderLineClassId(__DCType()), UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, OrderLineClassId(__DCType()), UserField, Name, value);
        }

        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<UserDefinedField> UserFields
        {
            get { return UserFieldDef(); }
        }

        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces all user fields with a new row built from Values and discards any unparsed
        /// bytes, so later saves pack only the new row.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// Lazily parses _CustomFields into a row for this company and class id, then nulls the
        /// bytes. From then on the parsed row is the only copy saved. The setter replaces the row
        /// without touching _CustomFields.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, OrderLineClassId(__DCType()));
                    _CustomFields = null;
                }
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }

        public long _MarkingId
        {
            // Packs the order row id into the high 32 bits and the row id into the low bits. For
            // example, OrderRowId 5 and RowId 7 give 5 × 2^32 + 7 = 21474836487.
            get { return ((long)_OrderRowId << 32) + _RowId; }
        }

        public bool _DoInvoice
        {
            get { return (_Flags & DoInvoice) != 0; }
            set { _Flags = (byte)((_Flags & ~DoInvoice) | (value ? DoInvoice : 0)); }
        }

        public bool _OnAccountInvoice
        {
            get { return (_Flags & OnAccountInvoice) != 0; }
            set { _Flags = (byte)((_Flags & ~OnAccountInvoice) | (value ? OnAccountInvoice : 0)); }
        }

        public bool _Subtotal
        {
            get { return (_Flags & Subtotal) != 0; }
            set { _Flags = (byte)((_Flags & ~Subtotal) | (value ? Subtotal : 0)); }
        }

        /// <summary>
        /// Read-only here; SetMaster sets or clears this bit from the currency or company.
        /// </summary>
        public bool _RoundTo100
        {
            get { return (_Flags & ROUND100) != 0; }
        }

        public bool _IgnoreBlocked
        {
            get { return (_Flags & InvIgnoreBlocked) != 0; }
            set { _Flags = (byte)((_Flags & ~InvIgnoreBlocked) | (value ? InvIgnoreBlocked : 0)); }
        }

        public bool _ReportAsFinished
        {
            get { return (_Flags & FinishStatus) != 0; }
            set { _Flags = (byte)((_Flags & ~FinishStatus) | (value ? FinishStatus : 0)); }
        }

        public bool _ReportAsFinishedDeep
        {
            get { return (_Flags & DeepFinishStatus) != 0; }
            set { _Flags = (byte)((_Flags & ~DeepFinishStatus) | (value ? DeepFinishStatus : 0)); }
        }

        public bool _SerieBatchMarked
        {
            get { return (_Flags & SerieBatchMarked) != 0; }
            set { _Flags = (byte)((_Flags & ~SerieBatchMarked) | (value ? SerieBatchMarked : 0)); }
        }

        /// <summary>
        /// Subclasses override this to choose their DC type. ClassId, the user-field lookups and
        /// Ordertype all follow it.
        /// </summary>
        public virtual byte __DCType() { return _DCType; }
        public OrderType Ordertype { get { return (OrderType)__DCType(); } }

        /// <summary>
        /// Computes (price − discount) × qty, applies the percentage discount, and rounds with
        /// GLVat.Round using the ROUND100 bit. For example, price 100, discount 10 and qty 3 give
        /// 270, and 5 % then gives 256.5 before rounding. When the product is zero, the entered
        /// amount is returned instead.
        /// </summary>
        public double _Amount
        {
            get
            {
                var a = (this._Price - this._Discount) * this._Qty;
                if (a != 0)
                    return GLVat.Round(a * (100 - this._DiscountPct) / 100, (_Flags & ROUND100) != 0);
                else
                    return _AmountEntered;
            }
        }

        /// <summary>
        /// Converts _Amount by dividing by the exchange rate, rounded to 2 decimals. For example,
        /// 256.5 at rate 7.5 gives 34.2. A zero rate returns the amount unconverted.
        /// </summary>
        public double _SalesValue
        {
            get
            {
                if ((double)_ExchangeRate != 0)
                    return Math.Round(_Amount / (double)_ExchangeRate, 2);
                else
                    return _Amount;
            }
        }

        /// <summary>
        /// New lines start with the DoInvoice flag set.
        /// </summary>
        protected DCOrderLine()
        {
            _DoInvoice = true;
        }

        /// <summary>
        /// Lines with a row id on either side compare by row id, order row id and company.
        /// Otherwise all listed fields must match, and base.Equals then compares references. Two
        /// unsaved lines are therefore equal only when they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var line = obj as DCOrderLine;
            if (line != null)
            {
                if (line._RowId != 0 || _RowId != 0)
                    return line._RowId == _RowId && line._OrderRowId == _OrderRowId && line._CompanyId == _CompanyId;
                if (_LineNumber == line._LineNumber &&
                    _Flags == line._Flags &&
                    _Qty == line._Qty &&
                    _Price == line._Price &&
                    _QtyNow == line._QtyNow &&
                    _DiscountPct == line._DiscountPct &&
                    _Discount == line._Discount &&
                    _CompanyId == line._CompanyId &&
                    _Item == line._Item &&
                    _Warehouse == line._Warehouse &&
                    _Location == line._Location &&
                    _Employee == line._Employee &&
                    _PrCategory == line._PrCategory &&
                    _Variant1 == line._Variant1 &&
                    _Variant2 == line._Variant2 &&
                    _Variant3 == line._Variant3 &&
                    _Variant4 == line._Variant4 &&
                    _Variant5 == line._Variant5 &&
                    _Text == line._Text)
                    return base.Equals(obj);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines order row id, row id and company. The result is 0 whenever the row id or
            // the company id is 0, so all unsaved lines share one hash bucket.
            return (this._OrderRowId + 1) * this._RowId * _CompanyId;
        }

        /// <summary>
        /// The setter takes effect only while _CompanyId is still 0. SetMaster, loadFields and
        /// saveFields assign the field directly and can still change it.
        /// </summary>
        public int CompanyId { set { if (_CompanyId == 0) _CompanyId = value; } get { return _CompanyId; } }
        public int RowId { set { _RowId = value; } get { return _RowId; } }
        public int OrderRowId { get { return _OrderRowId; } }
    }
}

/*
 * Streams one delivery or invoice line to a compact binary form and reads it back, writing only
 * the parts that differ from the line streamed just before it. saveFields compares each field with
 * the line held in the writer's clientParm and builds a bit mask of the fields to send. It writes
 * that mask and then the selected fields in a fixed order. loadFields reads the mask and either
 * reads each field or copies it from the line held in the reader's clientParm. Both methods end by
 * storing the current line in clientParm, so lines must be written and read in the same order,
 * each one decoded against its predecessor; the layout version decides whether price, currency,
 * discounts and a variant count byte are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    /// <summary>
    /// All InvoiceLines on invoice header have this protocol. All Lines on delivery and invoice header will use this protocol when they own their own lines.
    /// </summary>
    [Serializable]
    public class DCDeliveryNoteLine
    {
        /// <summary>
        /// Each LM constant is one bit of the mask written at the start of a line. A set bit means
        /// the matching field follows in the stream; a clear bit means the reader copies the field
        /// from the previous line or leaves it empty. Writer and reader must use the same values.
        /// </summary>
        const long LMItem = 1L;
        const long LMFlags = 4L;
        const long LMDate = 8L;
        const long LMOrderNumber = 16L;
        const long LMDeliveryNoteNumber = 32L;
        const long LMInvoiceRowId = 64L;
        const long LMText = 128L;
        const long LMQtyNoDecimals = 256L;
        const long LMQty = 512L;
        const long LMDiscountPct = 1024L;
        const long LMCurrency = 2048L;
        const long LMVariants = 16384L;
        const long LMLocation = 32768L;
        const long LMDateOnOrder = 131072L;
        const long LMWeek = 262144L;
        const long LMAmountEntered = 524288L;
        const long LMUnit = 2097152L;
        const long LMDim1 = 4194304L;
        const long LMDim2 = 8388608L;
        const long LMDim3 = 16777216L;
        const long LMDim4 = 33554432L;
        const long LMDim5 = 67108864L;
        const long LMEmployee = 134217728L;
        /// <summary>
        /// Mask used when there is no previous line to compare against: a fixed set of bits plus
        /// the discount-percent and location bits, so those two fields are written for such a line.
        /// </summary>
        const long LMAll = 266406143L | LMDiscountPct | LMLocation;
        /// <summary>
        /// Like the quantity, date-on-order, week and entered-amount bits, the bits from here on
        /// are set by saveFields from whether the field holds a value. loadFields clears these
        /// fields before reading, so they are never inherited from the previous line.
        /// </summary>
        const long LMNote = 268435456L;
        const long LMSerieBatchLst = 536870912L;
        const long LMExpectedDate = 2147483648L;
        const long LMCustomFields = 4294967296L;
        const long LMRemaining = 137438953472L;
        const long LMUserItemNumber = 1099511627776L;
        const long LMReferenceNumber = 2199023255552L;
        const long LMDiscount = 8796093022208L;

        /// <summary>
        /// Filled by loadFields with the batch numbers read as plain strings; saveFields writes
        /// from InvoiceSerieBatchLst instead.
        /// </summary>
        public List<string> _SerieBatchNumbers;
        public string _UserItemNumber;
        /// <summary>
        /// Taken from the reader on every load; the CompanyId property only assigns it while it is
        /// still 0, so with 5 then 7 assigned it stays 5.
        /// </summary>
        protected int _CompanyId;
        public string _Item;
        public DateTime _Date;
        public int _LineNumber;
        /// <summary>
        /// Holds the bits used by the flag properties below (8, 16, 32, 64) and is streamed as a
        /// single byte, and those property setters cast to byte too, so only the low eight bits
        /// survive.
        /// </summary>
        public short _Flags;
        public double _Qty;
        public double _Price;
        public double _AmountEntered;
        public double _DiscountPct;
        public double _Discount;
        public byte _Week;
        public DateTime _DateOnOrder;
        public ItemUnit _Unit;
        public byte _Currency;
        public int _OrderNumber;
        public int _DeliveryNoteNumber;
        public int _InvoiceRowId;
        public string _Text;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _Warehouse;
        public string _Location;
        public string _Employee;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public DateTime _ExpectedDate;
        public double _Remaining;
        public string _Note;
        public string _ReferenceNumber;
        /// <summary>
        /// Raw bytes, written and read unchanged whenever they are not null.
        /// </summary>
        protected byte[] _CustomFields;
        protected TableFieldDataRow userFields;
        /// <summary>
        /// Entries whose _Number values saveFields streams; after loadFields it is filled only in
        /// the versioned branch there.
        /// </summary>
        public IEnumerable<InvSerieBatchClient> InvoiceSerieBatchLst;

        #region Properties
        /// <summary>
        /// Is PartOfBOM
        /// </summary>
        public bool _PartOfBOM { get { return (_Flags & 8) != 0; } set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); } }
        /// <summary>
        /// Has Parts
        /// </summary>
        public bool _HasParts { get { return (_Flags & 16) != 0; } set { _Flags = (byte)((_Flags & ~16) | (value ? 16 : 0)); } }
        /// <summary>
        /// set true if has Serial or BatchNumbers connected
        /// </summary>
        public bool _HasSeriaBatch { get { return (_Flags & 32) != 0; } set { _Flags = (byte)((_Flags & ~32) | (value ? 32 : 0)); } }
        /// <summary>
        /// set true if line is subtotal/header line
        /// </summary>
        public bool _Subtotal { get { return (_Flags & 64) != 0; } set { _Flags = (byte)((_Flags & ~64) | (value ? 64 : 0)); } }
        #endregion

        /// <summary>
        /// Maps a client API version to the layout version: below 77 gives 1, 77 to 86 gives 2, 87
        /// and above gives 3. For example 80 gives 2, so variants carry a count byte but price,
        /// currency and discounts are not streamed.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 87)
            {
                if (ClientAPIVersion < 77)
                    return 1;
                return 2;
            }
            return 3;
        }

        public int ClassId() { return 215; }
        public virtual byte __DCType() { return (byte)0; }

        /// <summary>
        /// When either line has a nonzero line number, two lines are equal if line number, date and
        /// invoice row id all match. When both line numbers are 0, only the same instance is equal.
        /// A null or non-line argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var readRow = obj as DCDeliveryNoteLine;
            if (readRow != null)
            {
                if (readRow._LineNumber != 0 || _LineNumber != 0)
                    return _LineNumber == readRow._LineNumber && _Date == readRow._Date && _InvoiceRowId == readRow._InvoiceRowId;
            }
            return this == (object)readRow;
        }
        /// <summary>
        /// Product of line number and invoice row id, so lines that Equals treats as equal hash
        /// alike; any line with line number 0 or row id 0 hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _LineNumber * _InvoiceRowId;
        }


        /// <summary>
        /// w.clientParm must hold the line written before this one, or something that is not a
        /// DCDeliveryNoteLine for the first line. SaveVersion must be the layout the reader will
        /// later be given.
        /// </summary>
        public void saveFields(CustomWriter w,int SaveVersion)
        {
            long macheMask;
            // The previous line written to this writer, if any; fields equal to it are left out of
            // the stream.
            DCDeliveryNoteLine cr = w.clientParm as DCDeliveryNoteLine;
            if (cr != null)
            {
                // Each field that differs from the previous line sets its bit. Strings compare by
                // value, and warehouse and location share one bit, so both are sent when either
                // changes.
                macheMask = 0;
                if (_Item != cr._Item) macheMask |= LMItem;
                if (_Flags != cr._Flags) macheMask |= LMFlags;
                if (_Date != cr._Date) macheMask |= LMDate;
                if (_OrderNumber != cr._OrderNumber) macheMask |= LMOrderNumber;
                if (_DeliveryNoteNumber != cr._DeliveryNoteNumber) macheMask |= LMDeliveryNoteNumber;
                if (_InvoiceRowId != cr._InvoiceRowId) macheMask |= LMInvoiceRowId;
                if (!StreamingManager.equal(_Text, cr._Text)) macheMask |= LMText;
                if (_DiscountPct != cr._DiscountPct) macheMask |= LMDiscountPct;
                if (_Currency != cr._Currency) macheMask |= LMCurrency;
                if (_Unit != cr._Unit) macheMask |= LMUnit;
                if ((_Warehouse != cr._Warehouse) || (_Location != cr._Location)) macheMask |= LMLocation;
                if (_Dim1 != cr._Dim1) macheMask |= LMDim1;
                if (_Dim2 != cr._Dim2) macheMask |= LMDim2;
                if (_Dim3 != cr._Dim3) macheMask |= LMDim3;
                if (_Dim4 != cr._Dim4) macheMask |= LMDim4;
                if (_Dim5 != cr._Dim5) macheMask |= LMDim5;
                if (_Employee != cr._Employee) macheMask |= LMEmployee;
            }
            else
                macheMask = LMAll;
            // All five variants share one bit, so any change sends the variants up to the last
            // non-null one.
            if (cr == null || _Variant1 != cr._Variant1 || _Variant2 != cr._Variant2 || _Variant3 != cr._Variant3 || _Variant4 != cr._Variant4 || _Variant5 != cr._Variant5)
                macheMask |= LMVariants;

            // A zero quantity sets neither bit and is read back as 0. A whole value such as 3.0
            // sets LMQtyNoDecimals and is written as the integer 3, while 2.5 sets LMQty and is
            // written as a double.
            if (_Qty != 0d)
            {
                if (!StreamingManager.HasDecimals(_Qty))
                    macheMask |= LMQtyNoDecimals;
                else
                    macheMask |= LMQty;
            }

            // These fields are sent whenever they hold a value, whatever the previous line held,
            // because loadFields clears them before reading.
            if (Streaming.HasValue(_DateOnOrder))
                macheMask |= LMDateOnOrder;
            if (Streaming.HasValue(_Week))
                macheMask |= LMWeek;
            if (Streaming.HasValue(_AmountEntered))
                macheMask |= LMAmountEntered;
            if (_Note != null)
                macheMask |= LMNote;
            if (Streaming.HasValue(_ExpectedDate))
                macheMask |= LMExpectedDate;
            if (InvoiceSerieBatchLst != null)
                macheMask |= LMSerieBatchLst;
            if (_CustomFields != null)
                macheMask |= LMCustomFields;
            if (Streaming.HasValue(_Remaining))
                macheMask |= LMRemaining;
            if (_UserItemNumber != null)
                macheMask |= LMUserItemNumber;
            if (_ReferenceNumber != null)
                macheMask |= LMReferenceNumber;
            if (Streaming.HasValue(_Discount))
                macheMask |= LMDiscount;

            // The mask goes first so the reader knows which fields follow; every write below must
            // stay in the same order as the reads in loadFields.
            w.writeNum(macheMask);

            if ((macheMask & LMQtyNoDecimals) != 0)
                w.writeNum((long)_Qty);
            else if ((macheMask & LMQty) != 0)
                w.write(_Qty);

            if ((macheMask & LMFlags) != 0)
                w.write((byte)_Flags);

            if ((macheMask & LMDateOnOrder) != 0)
                Streaming.writeSmallDate(_DateOnOrder, w);
            if ((macheMask & LMWeek) != 0)
                w.write(_Week);
            // Layout 3 writes the price on every line with no mask bit, then currency, discount
            // percent, entered amount and discount when their bits are set. Older layouts omit all
            // five even when the bits are set, and the reader skips them in the same way.
            if (SaveVersion >= 3)
            {
                StreamingManager.writeDouble(_Price, w);
                if ((macheMask & LMCurrency) != 0)
                    Streaming.writeNum(_Currency, w);
                if ((macheMask & LMDiscountPct) != 0)
                    Streaming.writeMoney(_DiscountPct, w);
                if ((macheMask & LMAmountEntered) != 0)
                    Streaming.writeMoneyNotNull(_AmountEntered, w);
                if ((macheMask & LMDiscount) != 0)
                    Streaming.writeMoneyNotNull(_Discount, w);
            }
            if ((macheMask & LMItem) != 0)
                Streaming.writeString(_Item, w);

            // A missing or empty warehouse is written as a single null string with no location;
            // the reader reads a location only after a non-null warehouse.
            if ((macheMask & LMLocation) != 0)
            {
                if (!String.IsNullOrEmpty(_Warehouse))
                {
                    Streaming.writeString(_Warehouse, w);
                    Streaming.writeString(_Location, w);
                }
                else
                    Streaming.writeString(null,w);
            }
            // LMVariants is not in LMAll; it is set above when there is no previous line or a
            // variant differs from it.
            if ((macheMask & LMVariants) != 0)
            {
                // n is the position of the last non-null variant, so trailing nulls are dropped
                // but gaps are kept: with only Variant1 and Variant3 set, n is 3 and Variant1, a
                // null Variant2 and Variant3 are written.
                int n;
                if (_Variant5 != null) n = 5;
                else if (_Variant4 != null) n = 4;
                else if (_Variant3 != null) n = 3;
                else if (_Variant2 != null) n = 2;
                else if (_Variant1 != null) n = 1;
                else n = 0;
                // Layout 1 stores exactly two variants with no count byte.
                if (SaveVersion >= 2)
                    w.write((byte)n);
                else
                    n = 2;
                if (n >= 1)
                {
                    Streaming.writeString(_Variant1, w);
                    if (n >= 2)
                    {
                        Streaming.writeString(_Variant2, w);
                        if (n >= 3)
                        {
                            Streaming.writeString(_Variant3, w);
                            if (n >= 4)
                            {
                                Streaming.writeString(_Variant4, w);
                                if (n >= 5)
                                {
                                    Streaming.writeString(_Variant5, w);
                                }
                            }
                        }
                    }
                }
            }

            // Employee, the five dimensions and the unit follow in this fixed order, each only
            // when its bit is set.
            if ((macheMask & LMEmployee) != 0)
                Streaming.writeString(_Employee, w);
            if ((macheMask & LMDim1) != 0)
                Streaming.writeString(_Dim1, w);
            if ((macheMask & LMDim2) != 0)
                Streaming.writeString(_Dim2, w);
            if ((macheMask & LMDim3) != 0)
                Streaming.writeString(_Dim3, w);
            if ((macheMask & LMDim4) != 0)
                Streaming.writeString(_Dim4, w);
            if ((macheMask & LMDim5) != 0)
                Streaming.writeString(_Dim5, w);
            if ((macheMask & LMUnit) != 0)
                w.write((byte)_Unit);
            if ((macheMask & LMDate) != 0)
                Streaming.writeSmallDate(_Date, w);
            if ((macheMask & LMOrderNumber) != 0)
                w.writeNum((long)_OrderNumber);
            if ((macheMask & LMDeliveryNoteNumber) != 0)
                w.writeNum((long)_DeliveryNoteNumber);
            if ((macheMask & LMInvoiceRowId) != 0)
                w.writeNum((long)_InvoiceRowId);
            if ((macheMask & LMText) != 0)
                w.write(_Text);
            if ((macheMask & LMNote) != 0)
                w.writeNotNullStr(_Note);

            // Written as a count followed by each entry's _Number, which loadFields reads back
            // into _SerieBatchNumbers.
            if ((macheMask & LMSerieBatchLst) != 0)
            {
                var lst = InvoiceSerieBatchLst;
                // The list is streamed as objects only for layouts 10 and up, then as a count
                // followed by each _Number, matching the reader.
                if (SaveVersion >= 10)
                    w.ToStream(lst, false);

                StreamingManager.writeNum(lst.Count(), w);
                foreach (var rec in lst)
                    Streaming.writeString(rec._Number, w);
            }

            if ((macheMask & LMExpectedDate) != 0)
                Streaming.writeSmallDate(_ExpectedDate, w);

            if ((macheMask & LMCustomFields) != 0)
                Streaming.writeBytes(_CustomFields, w);

            // The line number has no mask bit and is written for every line.
            w.writeNum((long)_LineNumber);

            if ((macheMask & LMRemaining) != 0)
                w.write((double)_Remaining);

            if ((macheMask & LMUserItemNumber) != 0)
                w.writeNotNullStr(_UserItemNumber);
            if ((macheMask & LMReferenceNumber) != 0)
                w.writeNotNullStr(_ReferenceNumber);

            // Makes this line the base for the next saveFields call on the same writer.
            w.clientParm = this;
        }

        /// <summary>
        /// Reads one line written by saveFields. SavedWithVersion must be the layout the writer
        /// used, and r.clientParm must hold the line read just before, so omitted fields can be
        /// copied from it.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Layouts outside 1 to 3 go to VersionException.Exit before anything is read.
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;

            // With no previous line, header is this object itself, so fields whose bits are clear
            // keep the values it already had.
            DCDeliveryNoteLine header = r.clientParm as DCDeliveryNoteLine;
            if (header == null)
                header = this;
            var macheMask = r.readNum();
            // Value-driven fields are cleared first, so a clear bit leaves them empty instead of
            // keeping data from an earlier load into this object.
            _ExpectedDate = DateTime.MinValue;
            _DateOnOrder = DateTime.MinValue;
            _Week = 0;
            _Discount = 0d;
            _AmountEntered = 0d;
            _Note = null;
            _Remaining = 0d;
            _UserItemNumber = null;
            _ReferenceNumber = null;
            _CustomFields = null;
            _SerieBatchNumbers = null;
            InvoiceSerieBatchLst = null;

            // Mirrors the writer: an integer for whole quantities, a double otherwise, and 0 when
            // neither bit is set.
            if ((macheMask & LMQtyNoDecimals) != 0)
                _Qty = r.readNum();
            else if ((macheMask & LMQty) != 0)
                _Qty = r.readDouble();
            else
                _Qty = 0;

            if ((macheMask & LMFlags) != 0)
                _Flags = r.readByte();
            else
                _Flags = header._Flags;

            if ((macheMask & LMDateOnOrder) != 0)
                _DateOnOrder = Streaming.readSmallDateNull(r);
            if ((macheMask & LMWeek) != 0)
                _Week = Streaming.readByteNull(r);
            // Layout 3 reads the price unconditionally, matching the writer. For older layouts,
            // currency and discount percent are not assigned and keep whatever value this object
            // held.
            if (SavedWithVersion >= 3)
            {
                _Price = StreamingManager.readDouble(r);
                if ((macheMask & LMCurrency) != 0)
                    _Currency = Streaming.readByteNull(r);
                else
                    _Currency = header._Currency;
                if ((macheMask & LMDiscountPct) != 0)
                    _DiscountPct = Streaming.readMoney16Null(r);
                else
                    _DiscountPct = header._DiscountPct;
                // Entered amount is reset above, so when the bit is clear it reads as no value.
                if ((macheMask & LMAmountEntered) != 0)
                    _AmountEntered = Streaming.readMoneyNull(r);
                if ((macheMask & LMDiscount) != 0)
                    _Discount = Streaming.readMoney32Null(r);
            }
            if ((macheMask & LMItem) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = header._Item;

            // When the bit is set, a null warehouse means no location follows in the stream.
            if ((macheMask & LMLocation) != 0)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                if (_Warehouse != null)
                    _Location = r.readString(_Location);
                else
                    _Location = null;
            }
            else
            {
                _Warehouse = header._Warehouse;
                _Location = header._Location;
            }

            // Variants are cleared before reading so positions past the stored count stay null;
            // layout 1 always holds two with no count byte.
            if ((macheMask & LMVariants) != 0)
            {
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;
                int n;
                if (SavedWithVersion >= 2)
                    n = r.readByte();
                else
                    n = 2;

                if (n >= 1)
                {
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                    if (n >= 2)
                    {
                        _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                        if (n >= 3)
                        {
                            _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                            if (n >= 4)
                            {
                                _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                                if (n >= 5)
                                {
                                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                                }
                            }
                        }
                    }
                }
            }
            else if (header != null)
            {
                _Variant1 = header._Variant1;
                _Variant2 = header._Variant2;
                _Variant3 = header._Variant3;
                _Variant4 = header._Variant4;
                _Variant5 = header._Variant5;
            }
            else
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;

            if ((macheMask & LMEmployee) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = header._Employee;

            if ((macheMask & LMDim1) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = header._Dim1;
            if ((macheMask & LMDim2) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = header._Dim2;
            if ((macheMask & LMDim3) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = header._Dim3;
            if ((macheMask & LMDim4) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = header._Dim4;
            if ((macheMask & LMDim5) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = header._Dim5;
            if ((macheMask & LMUnit) != 0)
                _Unit = (ItemUnit)r.readByte();
            else
                _Unit = header._Unit;

            userFields = null;

            if ((macheMask & LMDate) != 0)
                _Date = Streaming.readSmallDate(r);
            else
                _Date = header._Date;
            if ((macheMask & LMOrderNumber) != 0)
                _OrderNumber = (int)r.readNum();
            else
                _OrderNumber = header._OrderNumber;
            if ((macheMask & LMDeliveryNoteNumber) != 0)
                _DeliveryNoteNumber = (int)r.readNum();
            else
                _DeliveryNoteNumber = header._DeliveryNoteNumber;
            if ((macheMask & LMInvoiceRowId) != 0)
                _InvoiceRowId = (int)r.readNum();
            else
                _InvoiceRowId = header._InvoiceRowId;
            if ((macheMask & LMText) != 0)
                _Text = r.readString();
            else
                _Text = header._Text;

            // When the bit is clear the note stays null from the reset above, not copied from the
            // previous line.
            if ((macheMask & LMNote) != 0)
                _Note = r.readString();

            // A stored count of 0 yields an empty list, not null.
            if ((macheMask & LMSerieBatchLst) != 0)
            {
                if (SavedWithVersion >= 10)
                {
                    var lst = r.ToArray(typeof(InvSerieBatchClient)) as InvSerieBatchClient[];
                    InvoiceSerieBatchLst = lst;
                }
                var cnt = (int)r.readNum();
                _SerieBatchNumbers = new List<string>(cnt);
                // Pre-decrement runs the loop exactly cnt times: for a count of 2 it reads at 1
                // and 0 and stops at -1.
                while ((--cnt) >= 0)
                    _SerieBatchNumbers.Add(r.readString());
            }
            
            if ((macheMask & LMExpectedDate) != 0)
                _ExpectedDate = Streaming.readSmallDateNull(r);

            if ((macheMask & LMCustomFields) != 0)
                _CustomFields = Streaming.readBytes(r);

            // Always present, at the same position where saveFields put it.
            _LineNumber = (int)r.readNum();

            if ((macheMask & LMRemaining) != 0)
                _Remaining = r.readDouble();

            if ((macheMask & LMUserItemNumber) != 0)
                _UserItemNumber = r.readString();
            if ((macheMask & LMReferenceNumber) != 0)
                _ReferenceNumber = r.readString();

            // Makes this line the base for decoding the next line from the same reader.
            r.clientParm = this;
        }

        /// <summary>
        /// assign respectively CompanyId if not 0. This method is generated by T4 template
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }


    }
}

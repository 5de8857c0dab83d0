/*
 * Defines one project journal line: the record that carries the line's item, quantity, prices,
 * project, employee, dimensions and optional user-defined fields, linked to its journal by
 * _JournalId. saveFields and loadFields turn the line into a compact binary form and back. Both
 * methods start with a 64-bit presence mask, so absent values take no space. They must read and
 * write in exactly the same order, and the SaveVersion argument decides which parts of the layout
 * apply. User-defined fields are held either as packed bytes (_CustomFields) or as a parsed
 * TableFieldDataRow (userFields); the UserField property converts the bytes to the row on first
 * access.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Journal line entity. Its master is PrJournal. Equality and hashing are keyed on _RowId once
    /// a row id is assigned.
    /// </summary>
    [Serializable]
    public class PrJournalLine : ITableFieldData, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 114;
        /// <summary>
        /// If this Journal Lines is created for an Employee (`Employee!=null`), this PayrollCategory is the default EmpPayrollCategory gotten from the Employee and can be overwritten.
        /// </summary>
        public string _PayrollCategory;
        public string _Employee;

        /// <summary>
        /// Parsed user-defined field values. While it is null, any stored values are still in their
        /// packed form in _CustomFields.
        /// </summary>
        private TableFieldDataRow userFields;
        
        /// <summary>
        /// Copied from the master in SetMaster and from the reader or writer while streaming. The
        /// user-field lookups use it to find this company's field definitions for table 107.
        /// </summary>
        internal int _CompanyId;
        /// <summary>
        /// Automatically created, and contains the unique RowId of the Journal (PrJournal) it is part of. A journal can contains many journal lines so this id is shared for 
        /// all lines in a specific journal.
        /// </summary>
        internal int _JournalId;
        /// <summary>
        /// Unique Id for one specific Journal Line.
        /// </summary>
        protected internal int _RowId;
        public DateTime _Date;
        public float _LineNumber;
        /// <summary>
        /// Stored in bit 0x40 of _Flags. Each flag setter clears its bit, then ORs it back in when
        /// the value calls for it, so the other bits are left unchanged.
        /// </summary>
        public bool _CalculatePrices
        {
            get { return (_Flags & 0x40) != 0; }
            set { _Flags = (byte)((_Flags & ~0x40) | (value ? 0x40 : 0)); }
        }

        /// <summary>
        /// Packs seven booleans into one byte, one bit each: OnHold 1, Approved 2, IsInvoice 4,
        /// WIPPosted 8, Invoiceable 0x10, IsInvoiced 0x20, CalculatePrices 0x40. The whole byte is
        /// streamed as it is.
        /// </summary>
        public byte _Flags;
        public bool _OnHold
        {
            get { return (_Flags & 1) != 0; } 
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }
        public bool _Approved
        {
            get { return (_Flags & 2) != 0; }
            set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); }
        }
        public bool _IsInvoice
        {
            get { return (_Flags & 4) != 0; }
            set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); }
        }
        public bool _WIPPosted
        {
            get { return (_Flags & 8) != 0; }
            set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); }
        }
        /// <summary>
        /// Inverted bit: a cleared 0x10 means invoiceable. A freshly zeroed _Flags therefore reads
        /// as invoiceable, and setting true clears the bit. For example, _Flags = 0x10 gives false.
        /// </summary>
        public bool _Invoiceable
        {
            get { return (_Flags & 0x10) == 0; }
            set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0 : 0x10)); }
        }
        public bool _IsInvoiced
        {
            get { return (_Flags & 0x20) != 0; }
            set { _Flags = (byte)((_Flags & ~0x20) | (value ? 0x20 : 0)); }
        }
        /// <summary>
        /// Tells callers that PrJournal is the master type for this child entity.
        /// </summary>
        public Type GetMaster()
        {
            return typeof(PrJournal);
        }
        /// <summary>
        /// A line counts as attached once a nonzero journal row id has been set, either by
        /// SetMaster with a PrJournal or by loadFields.
        /// </summary>
        public bool MasterIsSet()
        {
            return _JournalId != 0;
        }

        /// <summary>
        /// The master's company id is copied whatever its type. Only the first matching type is
        /// applied. A journal sets _JournalId and resets _RowId to 0, a project fills _Project, and
        /// an employee fills _Employee and its payroll category. Any other type changes only the
        /// company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var journal = MasterEntity as PrJournal;
            if (journal != null)
            {
                _JournalId = journal.RowId;
                _RowId = 0;
                return;
            }
            var project = MasterEntity as Project;
            if (project != null)
            {
                _Project = project._Number;
                return;
            }
            var employee = MasterEntity as Employee;
            if (employee != null)
            {
                _Employee = employee._Number;
                _PayrollCategory = employee._PayrollCategory;
            }
        }

        public Type BaseEntityType()
        {
            return typeof(PrJournalLine);
        }

        /// <summary>
        /// Once either side has a row id, only row ids are compared, so two lines with equal ids
        /// are equal even if their other fields differ. When both ids are 0, the listed fields must
        /// all match, and the result then comes from base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PrJournalLine;
            if (other != null)
            {
                if (other._RowId != 0 || _RowId != 0)
                    return other._RowId == _RowId;
                if (_LineNumber == other._LineNumber && _Date == other._Date && _PurchasePrice == other._PurchasePrice && _CostPrice == other._CostPrice &&
                    _SalesPrice == other._SalesPrice && _DocumentRef == other._DocumentRef && _Project == other._Project && _PrCategory == other._PrCategory &&
                    _PayrollCategory == other._PayrollCategory && _TransType == other._TransType && _Item == other._Item && _Text == other._Text)
                    return base.Equals(obj);
            }
            return false;
        }

        /// <summary>
        /// Lines not yet given a row id all hash to 0. Equal lines still get equal hashes, because
        /// equality by id implies the same id.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Maps a client API version to the stream format version passed to saveFields and
        /// loadFields. For example, 77 gives 3 and 69 gives 1.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 80)
                return 4;
            if (ClientAPIVersion >= 77)
                return 3;
            if (ClientAPIVersion >= 70)
                return 2;
            return 1;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        public string _Item;
        public string _CreditorAccount;
        public double _Qty;
        public ItemUnit _Unit;
        public double _CostPrice;
        public double _PurchasePrice;
        public double _SalesPrice;
        /// <summary>
        /// When _Qty is 0, _SalesPrice is treated as the line amount. Otherwise price times
        /// quantity is reduced by the discount percent and rounded with GLVat.Round. For example,
        /// price 100, qty 3 and discount 10 give 100*3*90/100 = 270.
        /// </summary>
        public double _SalesAmount
        {
            get
            {
                if (_Qty == 0)
                {
                    if (_DiscountPct == 0)
                    {
                        return (_SalesPrice);
                    }
                    else
                    {
                        return (GLVat.Round(_SalesPrice * (100 - _DiscountPct) / 100));
                    }
                }
                else
                {
                    return (GLVat.Round(_SalesPrice * _Qty * (100 - _DiscountPct) / 100));
                }
            }
        }
        /// <summary>
        /// As with _SalesAmount, a zero quantity makes _CostPrice the amount itself. Otherwise the
        /// amount is _Qty * _CostPrice, rounded with GLVat.Round, with no discount applied.
        /// </summary>
        public double _CostAmount
        {
            get
            {
                if (_Qty == 0)
                {
                    return (_CostPrice);
                }
                else
                {
                    return (GLVat.Round(_Qty * _CostPrice));
                }
            }
        }
        /// <summary>
        /// Percent value: 10 means 10%. It is applied as (100 - pct) / 100 in _SalesAmount.
        /// </summary>
        public double _DiscountPct;
        public int _Voucher;
        public int _JournalPostedId;
        public string _Text;
        public string _ReferenceNumber;
        public string _SerieBatch;
        public string _EAN;
        public string _TransType;
        public int _DocumentRef;
        public short _TimeFrom;
        public short _TimeTo;
        public string _Project;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _Warehouse;
        public string _Location;
        public string _PrCategory;
        public string _Task;
        public string _WorkSpace;

        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;

        /// <summary>
        /// Packed user-field bytes as read from the stream. The UserField getter and SetUserFields
        /// set this to null once the data lives in userFields.
        /// </summary>
        byte[] _CustomFields;

        /// <summary>
        /// The order of writes here is the wire layout that loadFields reads back. Any field added
        /// or moved must change both methods in the same way, or every later field will be misread.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // Presence mask. Each bit records that one optional value follows in the stream, so
            // the reader knows what to read and what to reset.
            long sv = 0;
            if (_Item != null) sv |= 0x0000000000000001;
            // A single bit covers all five variants. The count written further down tells the
            // reader how many variants follow.
            if (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null) sv |= 0x0000000000000002; /* variant indicator */
            if (_Unit != ItemUnit.None) sv |= 0x0000000000001000;
            // Unlike most strings, which are checked only for null, warehouse and location are
            // skipped when empty. Location gets a bit only when a warehouse is also present,
            // because the reader looks for it only inside the warehouse block.
            if (!String.IsNullOrEmpty(_Warehouse))
            {
                sv |= 0x0000000020000000; /* is set */
                if (!String.IsNullOrEmpty(_Location)) 
                    sv |= 0x0000000040000000; /* is set */
            }

            if (_PayrollCategory != null) sv |= 0x0000000000000020;
            if (_Employee != null) sv |= 0x0000000000000040;
            if (_Text != null) sv |= 0x0000000000000080;
            if (_CreditorAccount != null) sv |= 0x0000000000000100;
            if (Streaming.HasValue(_DiscountPct)) sv |= 0x0000000000000200;
            if (Streaming.HasValue(_Qty)) sv |= 0x0000000000000400;
            if (_TransType != null) sv |= 0x0000000000002000;
            if (_Dim1 != null) sv |= 0x0000000001000000;
            if (_Dim2 != null) sv |= 0x0000000002000000;
            if (_Dim3 != null) sv |= 0x0000000004000000;
            if (_Dim4 != null) sv |= 0x0000000008000000;
            if (_Dim5 != null) sv |= 0x0000000010000000;
            if (Streaming.HasValue(_DocumentRef)) sv |= 0x0000000000010000;
            // Version 1 streams carry no task, so the bit is left clear and the value is not
            // written for them.
            if (_Task != null && SaveVersion >= 2) sv |= 0x0000000000020000; /* depends on version 2 */
            if (Streaming.HasValue(_CostPrice)) sv |= 0x0000000000040000;
            if (Streaming.HasValue(_SalesPrice)) sv |= 0x0000000000080000;
            if (Streaming.HasValue(_Voucher)) sv |= 0x0000000000100000;
            if (Streaming.HasValue(_PurchasePrice)) sv |= 0x0000000000400000;
            if (Streaming.HasValue(_TimeFrom) || Streaming.HasValue(_TimeTo)) sv |= 0x0000000000800000;
            if (_ReferenceNumber != null) sv |= 0x0000000080000000;
            // User fields are written only from version 4 on. For older versions the bit stays
            // clear and the custom field data is left out of the stream.
            if ((_CustomFields != null || userFields != null) && (SaveVersion >= 4)) sv |= 0x0000000100000000; /* has customfields */
            if (_SerieBatch != null) sv |= 0x0000000200000000;
            if (_EAN != null) sv |= 0x0000000400000000;
            if (_WorkSpace != null) sv |= 0x0000000800000000;

            // Fixed header, always present: mask, row id, journal id, line number, date and flags.
            w.writeNum(sv);
            w.writeNum(_RowId);
            w.writeNum(_JournalId);
            w.write(_LineNumber);
            Streaming.writeSmallDate(_Date, w);
            w.writeByte(_Flags);
            // Versions below 3 have one more byte after the flags. loadFields skips it for the
            // same versions.
            if (SaveVersion < 3) w.writeByte0();

            // Optional numeric values are written only when their mask bit is set, in the same
            // order loadFields tests the bits.
            if ((sv & 0x0000000000010000) != 0) w.writeNum(_DocumentRef);
            if ((sv & 0x0000000000040000) != 0) Streaming.writeMoneyNotNull(_CostPrice, w);
            if ((sv & 0x0000000000080000) != 0) Streaming.writeMoneyNotNull(_SalesPrice, w);
            if ((sv & 0x0000000000100000) != 0) w.writeNum(_Voucher);
            if ((sv & 0x0000000000400000) != 0) Streaming.writeMoneyNotNull(_PurchasePrice, w);
            if ((sv & 0x0000000000800000) != 0)
            {
                Streaming.writeNum(_TimeFrom, w);
                Streaming.writeNum(_TimeTo, w);
            }

            if ((sv & 0x0000000000000080) != 0) w.writeNotNullStr(_Text);
            if ((sv & 0x0000000080000000) != 0) w.writeNotNullStr(_ReferenceNumber);
            if ((sv & 0x0000000200000000) != 0) w.writeNotNullStr(_SerieBatch);
            if ((sv & 0x0000000400000000) != 0) w.writeNotNullStr(_EAN);
            // From version 3, quantity is written as a double. Earlier versions use the money
            // encoding, and the reader picks the matching decoder by version.
            if ((sv & 0x0000000000000400) != 0)
            {
                if (SaveVersion >= 3)
                    StreamingManager.writeDouble(_Qty, w);
                else
                    Streaming.writeMoney(_Qty, w);
            }
            if ((sv & 0x0000000000001000) != 0) w.writeByte((byte)_Unit);
            if ((sv & 0x0000000000020000) != 0) w.writeNotNullStr(_Task);
            if ((sv & 0x0000000000000200) != 0) Streaming.writeMoney(_DiscountPct, w);
            if ((sv & 0x0000000000000001) != 0) w.writeNotNullStr(_Item);
            // From version 3, writes the position of the highest non-null variant, then variants 1
            // up to that position. Versions 1 and 2 write no count and always write Variant1 and
            // Variant2. Lower variants are written even if null, so positions stay aligned.
            // Example: only _Variant3 set gives count 3 and writes Variant1, Variant2 and
            // Variant3.
            if ((sv & 0x0000000000000002) != 0)
            {
                int hasBits;
                if (_Variant5 != null)
                    hasBits = 5;
                else if (_Variant4 != null)
                    hasBits = 4;
                else if (_Variant3 != null)
                    hasBits = 3;
                else if (_Variant2 != null)
                    hasBits = 2;
                else if (_Variant1 != null)
                    hasBits = 1;
                else
                    hasBits = 0;
                if (SaveVersion >= 3)
                    w.writeByte((byte)hasBits);
                else
                    hasBits = 2;

                if (hasBits >= 1)
                {
                    Streaming.writeString(_Variant1, w);
                    if (hasBits >= 2)
                    {
                        Streaming.writeString(_Variant2, w);
                        if (hasBits >= 3)
                        {
                            Streaming.writeString(_Variant3, w);
                            if (hasBits >= 4)
                            {
                                Streaming.writeString(_Variant4, w);
                                if (hasBits >= 5)
                                    Streaming.writeString(_Variant5, w);
                            }
                        }
                    }
                }
            }

            // Project and project category have no mask bit and are written for every line, null
            // or not.
            Streaming.writeString(_Project, w);
            Streaming.writeString(_PrCategory, w);
            if ((sv & 0x0000000000000020) != 0) w.writeNotNullStr(_PayrollCategory);
            if ((sv & 0x0000000000000040) != 0) w.writeNotNullStr(_Employee);
            if ((sv & 0x0000000000000100) != 0) w.writeNotNullStr(_CreditorAccount);
            if ((sv & 0x0000000000002000) != 0) w.writeNotNullStr(_TransType);
            if ((sv & 0x0000000001000000) != 0) w.writeNotNullStr(_Dim1);
            if ((sv & 0x0000000002000000) != 0) w.writeNotNullStr(_Dim2);
            if ((sv & 0x0000000004000000) != 0) w.writeNotNullStr(_Dim3);
            if ((sv & 0x0000000008000000) != 0) w.writeNotNullStr(_Dim4);
            if ((sv & 0x0000000010000000) != 0) w.writeNotNullStr(_Dim5);
           
            // Location is nested inside the warehouse block, matching how the mask bits were set.
            if ((sv & 0x0000000020000000) != 0)
            {
                w.writeNotNullStr(_Warehouse);
                if ((sv & 0x0000000040000000) != 0)
                    w.writeNotNullStr(_Location);
            }

            if ((sv & 0x0000000800000000) != 0) w.writeNotNullStr(_WorkSpace);

            // The company id comes from the writer first, because UserFieldDef looks up
            // definitions by _CompanyId.
            if ((sv & 0x0000000100000000) != 0)
            {
                _CompanyId = w.CompanyId;
                // A parsed row takes priority and is packed with the current field definitions.
                // When there is no row, the raw bytes are written unchanged.
                var ums = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                if (ums != null)
                {
                    w.writeBytes(ums);
                    // The packed buffer is released once its bytes are in the stream.
                    ums.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        /// <summary>
        /// Rebuilds every field from a stream written by saveFields with the given version. Each
        /// optional field is set to null, 0 or None when its bit is clear, so values from an
        /// earlier load of the same instance do not carry over.
        /// </summary>
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Only format versions 1 to 4 are handled. Any other value goes to
            // VersionException.Exit before anything is read.
            if (SavedWithVersion < 1 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;

            // The mask must be read first. Every optional read below depends on its bits.
            long sv = r.readNum();
            _RowId = (int)r.readNum();
            _JournalId = (int)r.readNum();
            _LineNumber = r.readSingle();
            _Date = Streaming.readSmallDate(r);
            _Flags = r.readByte();
            // Skips the extra byte that versions below 3 write after the flags.
            if (SavedWithVersion < 3)
                r.Skip(1);
            // These are reset up front. _PurchasePrice has no else branch below, so this reset is
            // what makes it 0 when its bit is clear.
            _DocumentRef = 0; 
            _CostPrice = 0;
            _PurchasePrice = 0; 
            _SalesPrice = 0;
            _Voucher = 0;
            _TimeFrom = 0; 
            _TimeTo = 0;

            if ((sv & 0x0000000000010000) != 0) _DocumentRef = (int)r.readNum();
            if ((sv & 0x0000000000040000) != 0) _CostPrice = Streaming.readMoney(r); else _CostPrice = 0;
            if ((sv & 0x0000000000080000) != 0) _SalesPrice = Streaming.readMoney(r); else _SalesPrice = 0;
            if ((sv & 0x0000000000100000) != 0) _Voucher = (int)r.readNum(); else _Voucher = 0;
            if ((sv & 0x0000000000400000) != 0) _PurchasePrice = Streaming.readMoney(r);
            if ((sv & 0x0000000000800000) != 0)
            {
                _TimeFrom = Streaming.readNum16Null(r);
                _TimeTo = Streaming.readNum16Null(r);
            }
            else
            {
                _TimeFrom = 0;
                _TimeTo = 0;
            }

            // The current value and a number are passed along with the reader. The same pattern is
            // used for the other plain strings below.
            if ((sv & 0x0000000000000080) != 0)
                _Text = Streaming.readStringClientOrg(r, _Text, 1000);
            else _Text = null;

            if ((sv & 0x0000000080000000) != 0)
                _ReferenceNumber = Streaming.readStringClientOrg(r, _ReferenceNumber, 20);
            else
                _ReferenceNumber = null;

            if ((sv & 0x0000000200000000) != 0)
                _SerieBatch = Streaming.readStringClientOrg(r, _SerieBatch, 40);
            else
                _SerieBatch = null;

            if ((sv & 0x0000000400000000) != 0)
                _EAN = Streaming.readStringClientOrg(r, _EAN, 20);
            else
                _EAN = null;

            // The quantity decoder must match the one saveFields used for the same version: a
            // double from 3 on, money before that.
            if ((sv & 0x0000000000000400) != 0)
            {
                if (SavedWithVersion >= 3)
                    _Qty = Streaming.readDoubleNull(r);
                else
                    _Qty = Streaming.readMoneyNull(r);
            }
            else
                _Qty = 0;
            
            if ((sv & 0x0000000000001000) != 0)
                _Unit = (ItemUnit) r.readByte();
            else
                _Unit = ItemUnit.None;

            if ((sv & 0x0000000000020000) != 0)
                _Task = Streaming.readStringClientOrg(r, _Task, 20);
            else
                _Task = null;
            
            if ((sv & 0x0000000000000200) != 0)
                _DiscountPct = Streaming.readMoney(r);
            else
                _DiscountPct = 0;

            // Key strings are read with the type of the table they refer to, here the inventory
            // item.
            if ((sv & 0x0000000000000001) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvItem));
            else
                _Item = null;

            if ((sv & 0x0000000000000002) != 0)
            {
                int hasBits;
                // Version 3 and later store the variant count. Older streams always hold exactly
                // Variant1 and Variant2. Variants beyond the count are set to null.
                if (SavedWithVersion >= 3)
                    hasBits = r.readByte();
                else
                    hasBits = 2;

                if (hasBits >= 1)
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvVariant1));
                else
                    _Variant1 = null;

                if (hasBits >= 2)
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvVariant2));
                else
                    _Variant2 = null;

                if (hasBits >= 3)
                    _Variant3 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvVariant3));
                else
                    _Variant3 = null;

                if (hasBits >= 4)
                    _Variant4 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvVariant4));
                else
                    _Variant4 = null;

                if (hasBits >= 5)
                    _Variant5 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvVariant5));
                else
                    _Variant5 = null;
            }
            else
                _Variant5 = _Variant1 = _Variant2 = _Variant3 = _Variant4 = null;

            // These two values are read with no mask check, since saveFields always writes them.
            _Project = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Project));
            _PrCategory = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.PrCategory));
            
            if ((sv & 0x0000000000000020) != 0)
                _PayrollCategory = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.EmpPayrollCategory));
            else
                _PayrollCategory = null;
            
            if ((sv & 0x0000000000000040) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Employee));
            else
                _Employee = null;
            
            if ((sv & 0x0000000000000100) != 0)
                _CreditorAccount = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Creditor));
            else
                _CreditorAccount = null;
            
            if ((sv & 0x0000000000002000) != 0)
                _TransType = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLTransType));
            else
                _TransType = null;

            if ((sv & 0x0000000001000000) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType1));
            else
                _Dim1 = null;

            if ((sv & 0x0000000002000000) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType2));
            else
                _Dim2 = null;

            if ((sv & 0x0000000004000000) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType3));
            else
                _Dim3 = null;

            if ((sv & 0x0000000008000000) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType4));
            else
                _Dim4 = null;

            if ((sv & 0x0000000010000000) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType5));
            else
                _Dim5 = null;
            
            if ((sv & 0x0000000020000000) != 0)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvWarehouse));
                // Location is read as a plain string, not a key string. It is present only when
                // the warehouse bit is also set.
                if ((sv & 0x0000000040000000) != 0)
                    _Location = r.readString(_Location);
                else
                    _Location = null;
            }
            else
                _Location = _Warehouse = null;

            if ((sv & 0x0000000800000000) != 0)
                _WorkSpace = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.PrWorkSpace));
            else
                _WorkSpace = null;
            
            // The packed bytes are replaced. A cached parsed row is dropped, so it will be rebuilt
            // from the new bytes, when the reader is for internal use or the bytes changed.
            // Otherwise it is kept. When the bit is clear, both forms are cleared.
            if ((sv & 0x0000000100000000) != 0)
            {
                _CustomFields = Streaming.readBytes(_CustomFields, r, out var unchanged);
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                _CustomFields = null;
                userFields = null;
            }
        }

        /* methods below can be used to programmatically set/get userdefined fields */
        public object GetUserFieldIdx(int index)
        {
            // With no parsed row and no packed bytes, this returns null without creating a row.
            // Otherwise UserField parses the bytes on first use.
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }

        public Int64 GetUserFieldInt64(int index)
        {
            // Uses the parsed row if there is one and parses the packed bytes only when they
            // exist. Otherwise null is passed to the TableFieldDataRow helper. The other typed
            // getters follow the same pattern.
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getInt64(fld, index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getDateTime(fld, index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getDateTimeNull(fld, index);
        }

        public double GetUserFieldDouble(int index)
        {
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getDouble(fld, index);
        }

        public Single GetUserFieldSingle(int index)
        {
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getSingle(fld, index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getBoolean(fld, index);
        }

        public string GetUserFieldString(int index)
        {
            var fld = userFields ?? (_CustomFields != null ? UserField : null);
            return TableFieldDataRow._getString(fld, index);
        }
        /// <summary>
        /// The name-based overloads resolve the name to an index with GetUserFieldIndex, which
        /// depends on _CompanyId being set, and then call the index-based version.
        /// </summary>
        public Int64 GetUserFieldInt64(string Name)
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

        public Single GetUserFieldSingle(string Name)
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

        public void SetUserFieldInt64(string Name, Int64 value)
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

        public void SetUserFieldSingle(string Name, Single value)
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
        /// When no row exists yet and no bytes are stored, writing the type's empty value (0 here)
        /// is skipped, so no row is created. The typed setters below use the same rule with
        /// MinValue, null, false or an empty string.
        /// </summary>
        public void SetUserFieldInt64(int index, Int64 value)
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
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, Single value)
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

        public int UserFieldTableId()
        {
            return 107;  /* Tableid in rec file */
        }

        /// <summary>
        /// Field definitions come from this company's table 107, so a line with _CompanyId 0 looks
        /// up definitions for company 0.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, 107); /* Tableid in rec file */
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, 107, Name);  /* Tableid in rec file */
        }

        /// <summary>
        /// Goes through the UserField property, so the packed bytes are parsed into a row when this
        /// is called.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, 107, UserField, Name);  /* Tableid in rec file */
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, 107, UserField, Name, value);  /* Tableid in rec file */
        }

        public void SetUserFieldIdx(int index, object value)
        {
            // Unlike the typed setters, this always creates the parsed row through UserField, even
            // when the value is empty.
            UserField[index] = value; // This will always be != null
        }

        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields
        {
            get { return UserFieldDef(); }
        }

        /// <summary>
        /// Looks up the reference whose key is the user field's string value, in the table given by
        /// TableId for this company.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces all user-field values with a new row and discards the packed bytes, so the next
        /// save packs this row.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        public TableFieldDataRow UserField
        {
            get
            {
                // On first access the packed bytes are parsed into a row and then set to null.
                // From then on the row is the only copy, and saveFields packs it again.
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, 107);
                    _CustomFields = null;
                }
                return userFields;
            }
            set { userFields = value; }
        }

        public int CompanyId
        {
            get { return _CompanyId; }
            // Only the first nonzero assignment takes effect. Once _CompanyId is set, later
            // assignments through this property are ignored.
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        /// <summary>
        /// Read-only. It changes only through SetMaster with a PrJournal or through loadFields.
        /// </summary>
        public int JournalId
        {
            get { return _JournalId; }
        }

        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value; }
        }
    }
}

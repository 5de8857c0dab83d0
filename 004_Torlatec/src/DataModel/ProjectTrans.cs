/*
 * Holds one project transaction with its quantity, prices, date, flag bits, key strings that point
 * to other tables, and optional user fields, and streams it in a delta format. saveFields treats
 * the record left in the writer's clientParm as a baseline and builds a 64-bit mask of the fields
 * it writes, mostly the ones that changed; loadFields reads the mask and takes every field without
 * a bit from the reader's baseline. Both methods then put themselves in clientParm, so records
 * must be read in the same order they were written, and the field order must match on both sides.
 * User fields live either as packed bytes or as an unpacked row, and the row is built lazily from
 * the bytes. Sales, cost and purchase amounts are worked out from the stored price, quantity and
 * discount.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
using Torlatec.API.Project;
using Torlatec.ClientTools;
namespace Torlatec.DataModel
{
    /// <summary>
    /// Equality and the hash code both rest on _LineNumber, and the streaming methods keep a
    /// per-stream baseline, so the class mixes value data with protocol state.
    /// </summary>
    [Serializable]
    public class ProjectTrans : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Serves as the class id and also as the table id used to look up this type's user-field
        /// definitions.
        /// </summary>
        public const int CLASSID = 107;
        /// <summary>
        /// The unpacked user-field row; when it is set, every getter and setter uses it in
        /// preference to _CustomFields.
        /// </summary>
        TableFieldDataRow userFields;
        const Int32 bufferLen = 0;
        /// <summary>
        /// Set by SetMaster, saveFields and loadFields, and by the CompanyId setter only while it
        /// is still zero; the user-field definitions are looked up by this value.
        /// </summary>
        internal Int32 _CompanyId;
        public DateTime _Date;
        public Int32 _LineNumber;
        /// <summary>
        /// Bit 0x1 marks invoiced, bit 0x2 marks not invoiceable and bit 0x4 marks WIP posted; the
        /// whole byte is streamed under mask bit 0x8000.
        /// </summary>
        public Byte _Flags;
        public Byte _Unit;
        public double _Qty;
        public double _CostPrice;
        public double _PurchasePrice;
        public double _SalesPrice;
        public double _DiscountPct;
        public Int32 _Voucher;
        public Int32 _JournalPostedId;
        public Int32 _PrJournalPostedId;
        public Int64 _Invoice;
        public string _Text;
        public string _ReferenceNumber;
        public string _NumberSerie;
        public string _TransType;
        public Int32 _DocumentRef;
        public Int32 _InvLineNumber;
        public Int32 _SendToOrder;
        public Int32 _InvoicedOn;
        /// <summary>
        /// Streamed as a pair under one mask bit, and only in format version 3 or later.
        /// </summary>
        public Int16 _TimeFrom;
        public Int16 _TimeTo;
        public string _Project;
        public string _Item;
        public string _CreditorAccount;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _PrCategory;
        public string _PayrollCategory;
        public string _Employee;
        public string _WorkSpace;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _Task;
        /// <summary>
        /// Packed user-field bytes; the UserField getter unpacks them into userFields and then sets
        /// this to null.
        /// </summary>
        byte[] _CustomFields;
        /// <summary>
        /// Copies the company id from the master record and overwrites any id already held; a null
        /// master leaves it unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if ((object)MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
            }
        }
        /// <summary>
        /// The setter clears bit 0x1 and then ORs in the new value, so the other flag bits are
        /// kept.
        /// </summary>
        public bool _Invoiced
        {
            get { return ((int) _Flags & 0x1) != 0; }
            set
            {
                _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0)); 
            }
        }
        /// <summary>
        /// Inverted bit: 0x2 set means not invoiceable, so a zero _Flags reads as invoiceable. For
        /// example, setting false on _Flags 0x1 gives 0x3.
        /// </summary>
        public bool _Invoiceable 
        {
            get { return ((int) _Flags & 0x2) == 0; }
            set
            {
                _Flags = (byte)((_Flags & ~0x2) | (value ? 0 : 0x02)); 
            }
        }

        /// <summary>
        /// True only when bits 0x1 and 0x2 are both clear, meaning not invoiced and invoiceable;
        /// _Flags 0x4 gives true and 0x1 gives false.
        /// </summary>
        public bool _canInvoice { get { return (_Flags & 0x03) == 0; } }
        /// <summary>
        /// WIP-posted state is kept in bit 0x4 and changed without touching the other bits.
        /// </summary>
        public bool _WIPPosted
        {
            get { return ((int) _Flags & 0x4) != 0; }
            set { _Flags = (byte)((_Flags & ~0x4) | (value ? 0x4 : 0)); }
        }
        public Type BaseEntityType()
        {
            return typeof(ProjectTrans);
        }

        /// <summary>
        /// Maps a client API version to a stream format from 2 to 7: below 65 gives 2, 65–69 gives
        /// 3, 70–76 gives 4, 77–79 gives 5, 80–86 gives 6, and 87 or higher gives 7. For example,
        /// 75 gives 4. loadFields accepts exactly this range.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 87)
            {
                if (ClientAPIVersion < 80)
                {
                    if (ClientAPIVersion < 77)
                    {
                        if (ClientAPIVersion < 70)
                        {
                            if (ClientAPIVersion < 65)
                                return 2;
                            return 3;
                        }
                        return 4;
                    }
                    return 5;
                }
                return 6;
            }
            return 7;
        }
        public Int32 ClassId()
        {
            return CLASSID;
        }
        /// <summary>
        /// When either record has a nonzero line number, the two are equal only if their line
        /// numbers match. When both are zero, only the same instance is equal. A non-ProjectTrans
        /// argument gives null and so compares false. GetHashCode returns _LineNumber, which stays
        /// consistent with this.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as ProjectTrans;
            if (other != null)
            {
                if (other._LineNumber != 0 || _LineNumber != 0)
                    return _LineNumber == other._LineNumber;
            }
            return (object) this == (object) other;
        }
        public override int GetHashCode()
        {
            return _LineNumber;
        }

        /// <summary>
        /// Writes the mask and then each flagged field, in an order that loadFields reads back one
        /// for one. Adding a field means picking a free bit and placing the write and the read at
        /// the same point in both methods.
        /// </summary>
        public void saveFields(CustomWriter w, Int32 SaveVersion)
        {
            Int64 fieldsBlock;
            // The previous record becomes the comparison baseline, and this record becomes the
            // baseline for the next save on the same writer.
            var old = w.clientParm as ProjectTrans;
            w.clientParm = this;
            if (old != null)
            {
                // Delta path: most key and value fields get their bit only when they differ from
                // the baseline, since the reader copies unflagged ones from its own baseline.
                fieldsBlock = 0x0;
                if (_Item != old._Item) { fieldsBlock |= 0x0000000000000001; } ; 
                if (_Variant1 != old._Variant1 || _Variant2 != old._Variant2 || _Variant3 != old._Variant3 || _Variant4 != old._Variant4 || _Variant5 != old._Variant5) { fieldsBlock |= 0x0000000000000002; } ; 
                if (_Project != old._Project) { fieldsBlock |= 0x0000000000000004; } ; 
                if (_Date != old._Date) { fieldsBlock |= 0x0000000000000008; } ; 
                if (_PrCategory != old._PrCategory) { fieldsBlock |= 0x0000000000000010; } ; 
                if (_PayrollCategory != old._PayrollCategory) { fieldsBlock |= 0x0000000000000020; } ; 
                if (_Employee != old._Employee) { fieldsBlock |= 0x0000000000000040; } ; 
                if (_Text != old._Text) { fieldsBlock |= 0x0000000000000080; } ; 
                if (_CreditorAccount != old._CreditorAccount) { fieldsBlock |= 0x0000000000000100; } ; 
                if (_DiscountPct != old._DiscountPct) { fieldsBlock |= 0x0000000000000200; } ; 
                if (_Qty != old._Qty) { fieldsBlock |= 0x0000000000000400; } ; 
                if (_Unit != old._Unit) { fieldsBlock |= 0x0000000000001000; } ; 
                if (_TransType != old._TransType) { fieldsBlock |= 0x0000000000002000; } ; 
                if (_NumberSerie != old._NumberSerie) { fieldsBlock |= 0x0000000000004000; } ; 
                if (_Flags != old._Flags) { fieldsBlock |= 0x0000000000008000; } ; 
                if (_Dim1 != old._Dim1) { fieldsBlock |= 0x0000000001000000; } ; 
                if (_Dim2 != old._Dim2) { fieldsBlock |= 0x0000000002000000; } ; 
                if (_Dim3 != old._Dim3) { fieldsBlock |= 0x0000000004000000; } ; 
                if (_Dim4 != old._Dim4) { fieldsBlock |= 0x0000000008000000; } ; 
                if (_Dim5 != old._Dim5) { fieldsBlock |= 0x0000000010000000; } ; 
                if (_SendToOrder != old._SendToOrder) { fieldsBlock |=  0x0000008000000000; };
                if (_InvoicedOn != old._InvoicedOn) { fieldsBlock |=  0x0000010000000000; };
                // From version 7 the reader copies these ids from its baseline when their bit is
                // clear, so they can be compared against the baseline like the other fields.
                if (SaveVersion >= 7)
                {
                    if (_Task != old._Task) { fieldsBlock |= 0x0000000000020000; } ; 
                    if (_Voucher != old._Voucher) { fieldsBlock |= 0x0000000000100000; } ; 
                    if (_JournalPostedId != old._JournalPostedId) { fieldsBlock |= 0x0000000000200000; } ; 
                    if (_PrJournalPostedId != old._PrJournalPostedId) { fieldsBlock |= 0x0000000020000000; } ; 
                    if (_Invoice != old._Invoice) { fieldsBlock |= 0x0000000040000000; } ; 
                    if (_WorkSpace != old._WorkSpace) { fieldsBlock |= 0x0000020000000000; } ; 
                }
                else
                {
                    // Task is written only from version 4 on, and in this path only when it changed.
                    if ((_Task != old._Task) && (SaveVersion >= 4)) { fieldsBlock |=  0x0000000000020000; };
                    // Below version 7 the reader sets Voucher, journal ids and Invoice to 0 when
                    // their bit is clear, so each one is flagged whenever Streaming.HasValue
                    // reports a value, whatever the baseline holds.
                    if (_WorkSpace != old._WorkSpace) { fieldsBlock |= 0x0000020000000000; } ;
                    if (Streaming.HasValue(_Voucher)) { fieldsBlock |=  0x0000000000100000; };
                    if (Streaming.HasValue(_JournalPostedId)) { fieldsBlock |=  0x0000000000200000; };
                    if (Streaming.HasValue(_PrJournalPostedId)) { fieldsBlock |=  0x0000000020000000; };
                    if (Streaming.HasValue(_Invoice)) { fieldsBlock |=  0x0000000040000000; };
                }
            }
            else
            {
                // First record on the stream, with no baseline. 0x1F00F7FF sets every bit from 0x1
                // to 0x400, 0x1000 to 0x8000, and 0x01000000 to 0x10000000 (Dim1–Dim5), but not
                // 0x800, so all of those fields are written unconditionally.
                fieldsBlock  = 0x000000001F00F7FF;
                if (Streaming.HasValue(_SendToOrder)) { fieldsBlock |=  0x0000008000000000; };
                if (Streaming.HasValue(_InvoicedOn)) { fieldsBlock |=  0x0000010000000000; };
                // Task needs both a non-null value and version 4 or later.
                if ((_Task != null) && (SaveVersion >= 4)) { fieldsBlock |=  0x0000000000020000; };
                if (Streaming.HasValue(_Voucher)) { fieldsBlock |=  0x0000000000100000; };
                if (Streaming.HasValue(_JournalPostedId)) { fieldsBlock |=  0x0000000000200000; };
                if (Streaming.HasValue(_PrJournalPostedId)) { fieldsBlock |=  0x0000000020000000; };
                if (Streaming.HasValue(_Invoice)) { fieldsBlock |=  0x0000000040000000; };
                if (_WorkSpace != null) { fieldsBlock |= 0x0000020000000000; } ; 
            }
            // These fields are never compared with the baseline. loadFields resets them to 0
            // before reading, so they are flagged whenever they hold a value.
            if (Streaming.HasValue(_DocumentRef)) { fieldsBlock |=  0x0000000000010000; };
            if (Streaming.HasValue(_CostPrice)) { fieldsBlock |=  0x0000000000040000; };
            if (Streaming.HasValue(_SalesPrice)) { fieldsBlock |=  0x0000000000080000; };
            if (Streaming.HasValue(_PurchasePrice)) { fieldsBlock |=  0x0000000000400000; };
            if (Streaming.HasValue(_InvLineNumber)) { fieldsBlock |=  0x0000000000800000; };
            // Time range, reference number and user fields exist only from version 3, and user
            // fields from version 6.
            if (SaveVersion >= 3)
            {
                if ((Streaming.HasValue(_TimeFrom)) || (Streaming.HasValue(_TimeTo))) { fieldsBlock |=  0x0000002000000000; };
                if (_ReferenceNumber != null) { fieldsBlock |= 0x0000004000000000; } ; 
                if (_CustomFields != null || userFields != null)
                {
                    if (SaveVersion >= 6)
                        fieldsBlock |= 0x0000010000000000;
                }
            }
            // From version 3 the mask is a variable-length number. Older formats store a fixed
            // 32-bit value, and the AND also clears the high bits here, so the write steps below
            // skip fields the old reader could never see.
            if (SaveVersion >= 3)
                w.writeNum(fieldsBlock);
            else
            {
                fieldsBlock &= 0xFFFFFFFF;
                w.write((UInt32) fieldsBlock);
            }
            // The line number is always written, straight after the mask, and the reader reads it
            // unconditionally.
            w.writeNum(_LineNumber);
            // The write order below differs from the bit order and must stay identical to the read
            // order in loadFields.
            if ((fieldsBlock & 0x0000000000010000) != 0) { w.writeNum(_DocumentRef); };
            if ((fieldsBlock & 0x0000000000040000) != 0) { Streaming.writeMoneyNotNull(_CostPrice, w); };
            if ((fieldsBlock & 0x0000000000080000) != 0) { Streaming.writeMoneyNotNull(_SalesPrice, w); };
            if ((fieldsBlock & 0x0000000000100000) != 0) { Streaming.writeNum(_Voucher, w); };
            if ((fieldsBlock & 0x0000000000200000) != 0) { Streaming.writeNum(_JournalPostedId, w); };
            if ((fieldsBlock & 0x0000000000400000) != 0) { Streaming.writeMoneyNotNull(_PurchasePrice, w); };
            if ((fieldsBlock & 0x0000000000800000) != 0) { w.writeNum(_InvLineNumber); };
            if ((fieldsBlock & 0x0000000020000000) != 0) { Streaming.writeNum(_PrJournalPostedId, w); };
            if ((fieldsBlock & 0x0000000040000000) != 0) { Streaming.writeNum(_Invoice, w); };
            if ((fieldsBlock & 0x0000000000000008) != 0) { Streaming.writeSmallDate(_Date, w); };
            if ((fieldsBlock & 0x0000000000000080) != 0) { w.write(_Text); };
            if ((fieldsBlock & 0x0000004000000000) != 0) { w.writeNotNullStr(_ReferenceNumber); };
            if ((fieldsBlock & 0x0000008000000000) != 0) { Streaming.writeNum(_SendToOrder, w); };
            if ((fieldsBlock & 0x0000010000000000) != 0) { Streaming.writeNum(_InvoicedOn, w); };
            // Version 5 and later store the quantity as a double, older versions in the money
            // encoding, and loadFields branches the same way.
            if ((fieldsBlock & 0x0000000000000400) != 0) { if (SaveVersion >= 5) StreamingManager.writeDouble(_Qty, w); else Streaming.writeMoneyNotNull(_Qty, w); };
            if ((fieldsBlock & 0x0000000000008000) != 0) { w.writeByte(_Flags); };
            if ((fieldsBlock & 0x0000000000001000) != 0) { Streaming.writeNum(_Unit, w); };
            if ((fieldsBlock & 0x0000000000020000) != 0) { Streaming.writeString(_Task, w); };
            if ((fieldsBlock & 0x0000000000000200) != 0) { Streaming.writeMoney(_DiscountPct, w); };
            if ((fieldsBlock & 0x0000002000000000) != 0)
            {
                Streaming.writeNum(_TimeFrom, w);
                Streaming.writeNum(_TimeTo, w);
            }
            if ((fieldsBlock & 0x0000000000000001) != 0)
            {
                Streaming.writeString(_Item, w);
            }
            if ((fieldsBlock & 0x0000000000000002) != 0)
            {
                // From version 5, writes the count up to the last non-null variant, so trailing
                // nulls are dropped and inner nulls are kept in position. Older versions write no
                // count and always exactly two variants.
                int noVar;
                // For example, Variant1 and Variant3 set with Variant2 null gives noVar 3: the
                // count byte 3 is followed by Variant1, a null Variant2 and Variant3.
                if (_Variant5 != null)
                    noVar = 5;
                else if (_Variant4 != null)
                    noVar = 4;
                else if (_Variant3 != null)
                    noVar = 3;
                else if (_Variant2 != null)
                    noVar = 2;
                else if (_Variant1 != null)
                    noVar = 1;
                else
                    noVar = 0;
                if (SaveVersion >= 5)
                    w.writeByte((byte)noVar);
                else
                    noVar = 2;
                if (noVar >= 1)
                {
                    Streaming.writeString(_Variant1, w);
                    if (noVar >= 2)
                    {
                        Streaming.writeString(_Variant2, w);
                        if (noVar >= 3)
                        {
                            Streaming.writeString(_Variant3, w);
                            if (noVar >= 4)
                            {
                                Streaming.writeString(_Variant4, w);
                                if (noVar >= 5)
                                {
                                    Streaming.writeString(_Variant5, w);
                                }
                            }
                        }
                    }
                }
            }
            if ((fieldsBlock & 0x0000000000000004) != 0)
            {
                Streaming.writeString(_Project, w);
            }
            if ((fieldsBlock & 0x0000000000000010) != 0)
            {
                Streaming.writeString(_PrCategory, w);
            }
            if ((fieldsBlock & 0x0000000000000020) != 0)
            {
                Streaming.writeString(_PayrollCategory, w);
            }
            if ((fieldsBlock & 0x0000000000000040) != 0)
            {
                Streaming.writeString(_Employee, w);
            }
            if ((fieldsBlock & 0x0000000000000100) != 0)
            {
                Streaming.writeString(_CreditorAccount, w);
            }
            if ((fieldsBlock & 0x0000000000002000) != 0)
            {
                Streaming.writeString(_TransType, w);
            }
            if ((fieldsBlock & 0x0000000000004000) != 0)
            {
                Streaming.writeString(_NumberSerie, w);
            }
            if ((fieldsBlock & 0x0000000001000000) != 0)
            {
                Streaming.writeString(_Dim1, w);
            }
            if ((fieldsBlock & 0x0000000002000000) != 0)
            {
                Streaming.writeString(_Dim2, w);
            }
            if ((fieldsBlock & 0x0000000004000000) != 0)
            {
                Streaming.writeString(_Dim3, w);
            }
            if ((fieldsBlock & 0x0000000008000000) != 0)
            {
                Streaming.writeString(_Dim4, w);
            }
            if ((fieldsBlock & 0x0000000010000000) != 0)
            {
                Streaming.writeString(_Dim5, w);
            }
            // WorkSpace goes out through w.write, and loadFields reads it back with ReadKeyStr
            // against the workspace table.
            if ((fieldsBlock & 0x0000020000000000) != 0) { w.write(_WorkSpace); }
            // After saving, the record takes the writer's company id.
            _CompanyId = w.CompanyId;
            // An unpacked row is packed again using the current field definitions, and the pack is
            // released once written. Without a row, the raw bytes are written as they are.
            var pack = (fieldsBlock & 0x0000010000000000) != 0 ? userFields?.PackFieldsInStreamingManager(UserFieldDef()) : null;
            if (pack != null)
            {
                w.writeBytes(pack);
                pack.Release();
            }
            else if ((fieldsBlock & 0x0000010000000000) != 0)
            {
                Streaming.writeBytes(_CustomFields, w);
            }
        }


        /// <summary>
        /// Mirror of saveFields: it reads the mask, then each flagged field in the same order, and
        /// fills unflagged fields from the baseline, from zero or from null, depending on the field
        /// and version.
        /// </summary>
        public void loadFields(CustomReader r, Int32 SavedWithVersion)
        {
            // Formats outside 2..7 are passed to VersionException.Exit.
            if ((SavedWithVersion < 2) || (SavedWithVersion > 7))
                VersionException.Exit(this, SavedWithVersion);
            Int64 fieldsBlock;
            _CompanyId = r.CompanyId;
            // With no earlier record on this reader, the record itself is the baseline, so
            // unflagged fields keep the values they already hold.
            var old = r.clientParm as ProjectTrans ?? this;
            r.clientParm = this;
            // The mask width follows the same version rule as the writer, 32 bits before version
            // 3.
            if (SavedWithVersion >= 3)
                fieldsBlock = r.readNum();
            else
                fieldsBlock = r.readUInt32();
            _LineNumber = (Int32)r.readNum();
            // The writer flags these whenever they hold a value, so an absent bit must mean zero,
            // not the baseline's value.
            _DocumentRef = 0; _CostPrice = 0; _SalesPrice = 0; _PurchasePrice = 0; _InvLineNumber = 0; _SendToOrder = 0; _InvoicedOn = 0; _TimeFrom = 0; _TimeTo = 0; 
            if ((fieldsBlock & 0x0000000000010000) != 0) { _DocumentRef = Streaming.readNum32Null(r); } ;
            if ((fieldsBlock & 0x0000000000040000) != 0) { _CostPrice = Streaming.readMoneyNull(r); } ;
            if ((fieldsBlock & 0x0000000000080000) != 0) { _SalesPrice = Streaming.readMoneyNull(r); } ;
            // Version 7 writers compare these ids with their baseline, so an absent bit means copy
            // from the baseline. Older writers always send a nonzero value, so an absent bit means
            // 0.
            if ((fieldsBlock & 0x0000000000100000) != 0) { _Voucher = Streaming.readNum32Null(r); } else if (SavedWithVersion >= 7) _Voucher = old._Voucher; else _Voucher = 0; ;
            if ((fieldsBlock & 0x0000000000200000) != 0) { _JournalPostedId = Streaming.readNum32Null(r); } else if (SavedWithVersion >= 7) _JournalPostedId = old._JournalPostedId; else _JournalPostedId = 0; ;
            if ((fieldsBlock & 0x0000000000400000) != 0) { _PurchasePrice = Streaming.readMoneyNull(r); } ;
            if ((fieldsBlock & 0x0000000000800000) != 0) { _InvLineNumber = Streaming.readNum32Null(r); } ;
            if ((fieldsBlock & 0x0000000020000000) != 0) { _PrJournalPostedId = Streaming.readNum32Null(r); } else if (SavedWithVersion >= 7) _PrJournalPostedId = old._PrJournalPostedId; else _PrJournalPostedId = 0; ;
            if ((fieldsBlock & 0x0000000040000000) != 0) { _Invoice = Streaming.readNum64Null(r); } else if (SavedWithVersion >= 7) _Invoice = old._Invoice; else _Invoice = 0; ;  
            if ((fieldsBlock & 0x0000000000000008) != 0) { _Date = Streaming.readSmallDate(r); } else { _Date = old._Date; }; 
            if ((fieldsBlock & 0x0000000000000080) != 0) { _Text = Streaming.readStringClientOrg(r, _Text, 1000); } else { _Text = old._Text; }; 
            // The writer flags ReferenceNumber whenever it is non-null, so an absent bit means
            // null rather than the baseline value.
            if ((fieldsBlock & 0x0000004000000000) != 0) { _ReferenceNumber = Streaming.readStringClientOrg(r, old._ReferenceNumber, 20); } else { _ReferenceNumber = null; }; 
            if ((fieldsBlock & 0x0000008000000000) != 0) { _SendToOrder = Streaming.readNum32Null(r); } else { _SendToOrder = old._SendToOrder; }; 
            if ((fieldsBlock & 0x0000010000000000) != 0) { _InvoicedOn = Streaming.readNum32Null(r); } else { _InvoicedOn = old._InvoicedOn; }; 
            if ((fieldsBlock & 0x0000000000000400) != 0) { if (SavedWithVersion >= 5) _Qty = Streaming.readDoubleNull(r); else _Qty = Streaming.readMoneyNull(r); } else { _Qty = old._Qty; }; 
            if ((fieldsBlock & 0x0000000000008000) != 0) { _Flags = r.readByte(); } else { _Flags = old._Flags; }; 
            // Bit 0x800 carries one byte that is read past and discarded; saveFields here never
            // sets it.
            if ((fieldsBlock & 0x0000000000000800) != 0) { r.Skip(1); } ;
            if ((fieldsBlock & 0x0000000000001000) != 0) { _Unit = Streaming.readByteNull(r); } else { _Unit = old._Unit; }; 
            if ((fieldsBlock & 0x0000000000020000) != 0) { _Task = r.readString(); } else { _Task = old._Task; }; 
            if ((fieldsBlock & 0x0000000000000200) != 0) { _DiscountPct = Streaming.readMoney16Null(r); } else { _DiscountPct = old._DiscountPct; }; 
            // Bits 0x80000000 through 0x1000000000 each carry one number that is read and
            // discarded; saveFields here sets none of them.
            if ((fieldsBlock & 0x0000000080000000) != 0) { r.readNum(); } ;
            if ((fieldsBlock & 0x0000000100000000) != 0) { r.readNum(); } ;
            if ((fieldsBlock & 0x0000000200000000) != 0) { r.readNum(); } ;
            if ((fieldsBlock & 0x0000000400000000) != 0) { r.readNum(); } ;
            if ((fieldsBlock & 0x0000000800000000) != 0) { r.readNum(); } ;
            if ((fieldsBlock & 0x0000001000000000) != 0) { r.readNum(); } ;
            if ((fieldsBlock & 0x0000002000000000) != 0) { _TimeFrom = Streaming.readNum16Null(r); _TimeTo = Streaming.readNum16Null(r); } ;
            // Key strings are read with ReadKeyStr, given the type of the table each key points
            // to.
            if ((fieldsBlock & 0x0000000000000001) != 0) { _Item = Streaming.ReadKeyStr(r, typeof(InvItem)); } else { _Item = old._Item; }; 
            if ((fieldsBlock & 0x0000000000000002) != 0)
            {
                int noVar;
                // Before version 5 no count byte exists and exactly two variants follow, matching
                // the writer.
                if (SavedWithVersion >= 5)
                    noVar = r.readByte();
                else
                    noVar = 2;
                // Variants beyond the count are not assigned here and keep the values this object
                // already held.
                if (noVar >= 1)
                {
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                    if (noVar >= 2)
                    {
                        _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                        if (noVar >= 3)
                        {
                            _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                            if (noVar >= 4)
                            {
                                _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                                if (noVar >= 5)
                                {
                                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                                }
                            }
                        }
                    } 
                }
            }
            else if (old != null)
            {
                // With the variant bit clear, all five variants come from the baseline.
                _Variant1 = old._Variant1;
                _Variant2 = old._Variant2;
                _Variant3 = old._Variant3;
                _Variant4 = old._Variant4;
                _Variant5 = old._Variant5;
            }
            else
                this._Variant1 = this._Variant2 = this._Variant3 = this._Variant4 = this._Variant5 = null;
                
            if ((fieldsBlock & 0x0000000000000004) != 0) { _Project = Streaming.ReadKeyStr(r, typeof(Project)); } else { _Project = old._Project; }; 
            if ((fieldsBlock & 0x0000000000000010) != 0) { _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory)); } else { _PrCategory = old._PrCategory; }; 
            if ((fieldsBlock & 0x0000000000000020) != 0) { _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory)); } else { _PayrollCategory = old._PayrollCategory; }; 
            if ((fieldsBlock & 0x0000000000000040) != 0) { _Employee = Streaming.ReadKeyStr(r, typeof(Employee)); } else { _Employee = old._Employee; }; 
            if ((fieldsBlock & 0x0000000000000100) != 0) { _CreditorAccount = Streaming.ReadKeyStr(r, typeof(Creditor)); } else { _CreditorAccount = old._CreditorAccount; }; 
            if ((fieldsBlock & 0x0000000000002000) != 0) { _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType)); } else { _TransType = old._TransType; }; 
            if ((fieldsBlock & 0x0000000000004000) != 0) { _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie)); } else { _NumberSerie = old._NumberSerie; }; 
            if ((fieldsBlock & 0x0000000001000000) != 0) { _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1)); } else { _Dim1 = old._Dim1; }; 
            if ((fieldsBlock & 0x0000000002000000) != 0) { _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2)); } else { _Dim2 = old._Dim2; }; 
            if ((fieldsBlock & 0x0000000004000000) != 0) { _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3)); } else { _Dim3 = old._Dim3; }; 
            if ((fieldsBlock & 0x0000000008000000) != 0) { _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4)); } else { _Dim4 = old._Dim4; }; 
            if ((fieldsBlock & 0x0000000010000000) != 0) { _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5)); } else { _Dim5 = old._Dim5; }; 
            if ((fieldsBlock & 0x0000020000000000) != 0) { _WorkSpace = Streaming.ReadKeyStr(r, typeof(PrWorkSpace)); } else { _WorkSpace = old._WorkSpace; }; 
            // readBytes receives the current bytes and reports whether they stayed the same. The
            // cached row is dropped when they changed or the reader is marked InternalUse. An
            // absent bit clears both forms.
            if ((fieldsBlock & 0x0000010000000000) != 0) { bool unchanged; _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged); if (r.InternalUse || !unchanged) userFields = null; }
            else { _CustomFields = null; userFields = null; }
        }

        /// <summary>
        /// With no row and no bytes it returns null without building a row; otherwise the UserField
        /// getter unpacks the bytes first.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields == null ? null : UserField[index];
            return userFields[index];
        }

        public long GetUserFieldInt64(int index)
        {
            // Passes null to the helper when there is no user data, so reading does not build a
            // row; with bytes present, UserField unpacks them.
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getInt64(value, index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getDateTime(value, index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getDateTimeNull(value, index);
        }

        public double GetUserFieldDouble(int index)
        {
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getDouble(value, index);
        }

        public float GetUserFieldSingle(int index)
        {
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getSingle(value, index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getBoolean(value, index);
		}

        public string GetUserFieldString(int index)
        {
            var value = userFields ?? (_CustomFields == null ? null : UserField);
            return TableFieldDataRowBase._getString(value, index);
        }

        /// <summary>
        /// The name-based overloads turn the name into an index through GetUserFieldIndex, then
        /// call the index-based versions.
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
        /// With no row, one is built only for a nonzero value or when bytes exist. Writing 0 to a
        /// record without user data therefore leaves it with no row and nothing to stream.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// DateTime.MinValue counts as the empty value, so it alone does not build a row.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            // A null value alone does not build a row.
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

        public void SetUserFieldBoolean(int index, bool value)
        {
            // Only true, or existing bytes, causes a row to be built.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldString(int index, string value)
        {
            // Null and empty strings both count as empty and do not build a row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public int UserFieldTableId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Definitions are looked up by company id and CLASSID, so _CompanyId must be set before
        /// packing or index lookups.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }

        /// <summary>
        /// Goes through UserField, so it always unpacks the bytes into a row, even just to read.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }

        /// <summary>
        /// Always builds the row through UserField, whatever the value.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Reads the field as a string key and resolves it in the given table through
        /// ClientHelper.GetRefForceLoad, scoped to this record's company.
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
        /// Replaces all user data with a row built from the given values and drops the packed
        /// bytes.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// The getter builds the row from _CustomFields (null bytes included) and then clears them,
        /// so later saves pack from the row. The setter leaves _CustomFields as it is.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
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
        /// A zero quantity treats the sales price as the line amount. For example, price 200,
        /// quantity 3 and discount 10 give GLVat.Round(200*3*90/100) = 540; quantity 0 with
        /// discount 0 returns 200 without rounding.
        /// </summary>
        public double _SalesAmount
        {
            get
            {
                if (_Qty == 0)
                    return (_DiscountPct == 0) ? _SalesPrice : GLVat.Round(_SalesPrice * (100d - _DiscountPct) / 100d);
                else
                    return GLVat.Round((_SalesPrice * _Qty) * (100d - _DiscountPct) / 100d);
            }
        }

        /// <summary>
        /// A zero quantity returns the cost price as the amount; otherwise quantity times cost is
        /// rounded, for example 2.5 × 40 = 100.
        /// </summary>
        public double _CostAmount
        {
           get
            {
                if (_Qty == 0)
                    return _CostPrice;
                else
                    return GLVat.Round(_Qty * _CostPrice);
            }
        }

        /// <summary>
        /// A zero purchase price falls back to _CostAmount; for example, quantity 2 and cost 40
        /// give 80. Otherwise it follows the same zero-quantity rule as cost.
        /// </summary>
        public double _PurchaseAmount
        {
            get
            {
                if (_PurchasePrice == 0)
                    return _CostAmount;
                else if (_Qty == 0)
                    return _PurchasePrice;
                else
                    return GLVat.Round(_Qty * _PurchasePrice);
            }
        }

        /// <summary>
        /// The setter only fills an unset (zero) id; once the id is nonzero, only SetMaster,
        /// saveFields and loadFields change it.
        /// </summary>
        public Int32 CompanyId
        {
             get { return _CompanyId; }

            set
            {
                if(_CompanyId == 0) 
                    _CompanyId = value;
            }
        }
    }
}

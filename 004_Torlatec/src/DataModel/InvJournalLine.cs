/*
 * Holds one line of an inventory journal and streams it in a compact binary form. saveFields first
 * builds an int of presence and encoding bits from the field values and the target format, writes
 * it, and then writes only the fields those bits select, in a fixed order. loadFields reads the
 * bits back and walks the same order, resetting each absent field to null, zero or MinValue.
 * Version picks the format for a client API level, and save and load must agree on every bit and
 * every step of the order. SetMaster links the line to its journal.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A child entity of InvJournal: MasterIsSet, GetMaster and SetMaster tie it to the journal
    /// through _JournalId, and ClassId returns CLASS_ID.
    /// </summary>
    public class InvJournalLine : TorlatecChildEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 25;

        /// <summary>
        /// The CompanyId setter stores a value only while this is 0, but SetMaster and loadFields
        /// assign it directly.
        /// </summary>
        internal int _CompanyId;
        internal int _JournalId;
        /// <summary>
        /// Zero means the line has no row id; Equals and GetHashCode key on it, and SetMaster
        /// resets it to 0.
        /// </summary>
        protected internal int _RowId;

        public InvMovementType _MovementType;
        /// <summary>
        /// Bit 0x1 backs _ReportAsFinished and bit 0x2 backs _ReportAsFinishedDeep; the byte is
        /// streamed only when it is nonzero.
        /// </summary>
        public Byte _Flags;
        public DateTime _Date;
        public DateTime _Expire;
        public String _Item;
        public Double _LineNumber;
        public Double _Qty;
        public Double _Price;
        /// <summary>
        /// Null means no value: saveFields sets a presence bit only for non-null ones, and
        /// loadFields restores null when the bit is absent.
        /// </summary>
        public Double? _CostPrice, _CostValue;
        public String _Dim1, _Dim2, _Dim3, _Dim4, _Dim5;
        public String _Dim1To, _Dim2To, _Dim3To, _Dim4To, _Dim5To;
        public String _EAN, _SerieBatch, _Text, _ReferenceNumber;
        public String _Variant1, _Variant2, _Variant3, _Variant4, _Variant5;
        public String _Warehouse, _Location;
        public String _OffsetAccount;
        public String _Account;
        public String _DCAccount;
        public String _Employee;
        public String _WarehouseTo, _LocationTo;

        public bool _ReportAsFinished
        {
            get { return (_Flags & 0x1) != 0; }
            // Clears bit 0x1 and sets it again from value, leaving the other bits alone; for
            // example _Flags 0x2 with value true becomes 0x3.
            set { _Flags = (Byte)((_Flags & ~0x1) | (value ? 0x1 : 0)); }
        }

        public bool _ReportAsFinishedDeep
        {
            get { return (_Flags & 0x2) != 0; }
            set { _Flags = (Byte)((_Flags & ~0x2) | (value ? 0x2 : 0)); }
        }

        /// <summary>
        /// Price times Qty divided by 100, rounded to two decimals: Price 250 and Qty 3 give 7.5.
        /// </summary>
        public Double _Amount
        {
            get { return Math.Round(_Price * _Qty / 100d, 2); }
        }


        /// <summary>
        /// True once _JournalId is nonzero, which SetMaster with an InvJournal or loadFields sets.
        /// </summary>
        public bool MasterIsSet()
        {
            return _JournalId != 0;
        }

        public Type GetMaster()
        {
            return typeof(InvJournal);
        }

        /// <summary>
        /// The company is always copied; only an InvJournal master sets _JournalId, and then _RowId
        /// goes back to 0 so the line no longer carries the row id it had before.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            InvJournal journal = MasterEntity as InvJournal;
            if (journal != null)
            {
                _JournalId = journal.RowId;
                _RowId = 0;
            }
        }

        public Type BaseEntityType()
        {
            return typeof(InvJournalLine);
        }

        /// <summary>
        /// Lines with a row id compare by row id; when both ids are 0, only the same instance is
        /// equal. GetHashCode returns _RowId, so every line without a row id hashes to 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            InvJournalLine other = obj as InvJournalLine;
            if (other != null && (other._RowId != 0 || _RowId != 0))
                return _RowId == other._RowId;
            else
                return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        public int CompanyId
        {
            get { return _CompanyId; }
            set
            {
                // Only the first nonzero assignment sticks; later values are ignored once a
                // company is set.
                if (_CompanyId == 0)
                {
                    _CompanyId = value;
                }
            }
        }

        public int JournalId
        {
            get { return _JournalId; }
        }

        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value; }
        }

        /// <summary>
        /// Maps the client API level to a stream format from 5 to 8 by testing thresholds from the
        /// highest down. For example, level 80 fails 83 but passes 77 and gets format 7, and
        /// anything below 59 gets 5. loadFields accepts exactly this range.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 83)
                return 8;
            if (ClientAPIVersion >= 77)
                return 7;
            if (ClientAPIVersion >= 59)
                return 6;
            return 5;
        }

        public int ClassId() { return InvJournalLine.CLASS_ID; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // bits controls both which optional fields are present and how numbers are encoded.
            // loadFields tests the same masks in the same order, so a new bit must be added on
            // both sides and must not reuse a value taken here.
            int bits = 0;
            // From format 6, whole numbers are marked so they can be written as integers: 0x200000
            // for Qty, 0x100000 for LineNumber, 0x1 for Price and 0x2 for CostPrice. A fractional
            // Price or CostPrice gets 0x400000 or 0x800000 instead and is written multiplied by
            // 1000. A zero Price or a null CostPrice sets neither bit and is not written.
            if (SaveVersion >= 6)
            {
                if (!StreamingManager.HasDecimals(_Qty))
                    bits |= 0x200000;

                if (_Price != 0)
                {
                    if (StreamingManager.HasDecimals(_Price))
                        bits |= 0x400000;
                    else
                        bits |= 0x1;
                }

                if (_CostPrice != null)
                {
                    if (StreamingManager.HasDecimals(_CostPrice.Value))
                        bits |= 0x800000;
                    else
                        bits |= 0x2;
                }

                if (!StreamingManager.HasDecimals(_LineNumber))
                    bits |= 0x100000;


            }
            else
            {
                // Older formats have no encoding bits: any nonzero price sets 0x1 and any cost
                // price sets 0x2, and both are written as plain money values.
                if (_Price != 0)
                    bits |= 0x1;
                if (_CostPrice != null)
                    bits |= 0x2;
            }

            if (_CostValue != null)
                bits |= 0x4;
            if (_OffsetAccount != null)
                bits |= 0x8;
            if (_Account != null)
                bits |= 0x10;
            // A location is flagged only under a non-empty warehouse, because it is written nested
            // inside the warehouse block, so a location on a line with no warehouse is dropped.
            // _LocationTo follows the same rule under _WarehouseTo.
            if (!String.IsNullOrEmpty(_Warehouse))
            {
                bits |= 0x20;
                if (!String.IsNullOrEmpty(_Location))
                    bits |= 0x40;
            }
            if (!String.IsNullOrEmpty(_WarehouseTo))
            {
                bits |= 0x40000;
                if (!String.IsNullOrEmpty(_LocationTo))
                    bits |= 0x80000;
            }
            // Variant keys are streamed only when the line also has an item.
            if ((_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null) && !String.IsNullOrEmpty(_Item))
                bits |= 0x80;
            if (_Text != null)
                bits |= 0x20000;
            if (_Flags != 0)
                bits |= 0x1000000;
            if (_ReferenceNumber != null)
                bits |= 0x2000000;
            if (_EAN != null)
                bits |= 0x100;
            if (_SerieBatch != null)
                bits |= 0x200;
            if (_Dim1 != null)
                bits |= 0x400;
            if (_Dim2 != null)
                bits |= 0x800;
            if (_Dim3 != null)
                bits |= 0x1000;
            if (_Dim4 != null)
                bits |= 0x2000;
            if (_Dim5 != null)
                bits |= 0x4000;
            // A DC account is streamed only for Debtor or Creditor movements, because loadFields
            // picks the key type for it from _MovementType.
            if (_DCAccount != null)
                if (_MovementType == InvMovementType.Debtor || _MovementType == InvMovementType.Creditor)
                    bits |= 0x8000;
            if (_Employee != null)
                bits |= 0x10000;
            // The to-dimensions are streamed only for movement type 0 or types numbered 10 and
            // above; for any other type they are dropped even when set.
            if ((int)_MovementType == 0 || (int)_MovementType >= 10)
            {
                if (_Dim1To != null)
                    bits |= 0x4000000;
                if (_Dim2To != null)
                    bits |= 0x8000000;
                if (_Dim3To != null)
                    bits |= 0x10000000;
                if (_Dim4To != null)
                    bits |= 0x20000000;
                if (_Dim5To != null)
                    bits |= 0x40000000;
            }

            // The header is the bit set, the journal id and the row id, always in this order.
            w.writeNum(bits);
            w.writeNum(_JournalId);
            w.writeNum(_RowId);
            // LineNumber takes the most compact form the format allows. It is an integer when
            // whole; otherwise it is the StreamingManager double from format 7, a plain double in
            // format 6, and a float before that. For example, 3 goes out as the integer 3, and 2.5
            // in format 6 goes out as a double.
            if ((bits & 0x100000) != 0)
                w.writeNum((long)_LineNumber);
            else if (SaveVersion >= 7)
                StreamingManager.writeDouble(_LineNumber, w);
            else if (SaveVersion >= 6)
                w.write(_LineNumber);
            else
                w.write((float)_LineNumber);
            // From format 5 the movement type is written as it is; older formats shift every
            // nonzero type down by 2.
            if (SaveVersion >= 5 || (int)_MovementType == 0)
                w.writeByte((byte)_MovementType);
            else
                w.writeByte((byte)((byte)_MovementType - 2));
            Streaming.writeSmallDate(_Date, w);

            // Under 0x200000 Qty is written as an integer; otherwise it uses the double form of
            // the format.
            if ((bits & 0x200000) != 0)
                w.writeNum((long)_Qty);
            else if (SaveVersion >= 7)
                StreamingManager.writeDouble(_Qty, w);
            else
                w.write(_Qty);
            // Price is written only when one of its bits is set. A fractional price is scaled by
            // 1000, so 1.5 goes out as the money value 1500, and the reader passes 1000 to
            // readMoney for the same bit.
            if ((bits & 0x1) != 0)
                Streaming.writeMoney(_Price, w);
            else if ((bits & 0x400000) != 0)
                Streaming.writeMoney(_Price * 1000, w);

            if (SaveVersion < 5)
            {
                // to make it backwards compatible, we write 1 when we got a value, 0 if we did not, that took 1 bytes previous serialization, new takes 1 byte for each
                if (_CostPrice != null)
                {
                    w.writeByte(1);
                    Streaming.writeMoney((float)(long)_CostPrice.Value, w); 
                }
                else
                    w.writeByte(0);

                if (_CostValue != null)
                {
                    w.writeByte(1);
                    Streaming.writeMoney(_CostValue.Value, w); 
                }
                else
                    w.writeByte(0);

            }
            else
            {
                // From format 5, CostPrice follows the same whole-or-scaled rule as Price, and
                // CostValue is written only when it is non-null.
                if ((bits & 0x2) != 0)
                    Streaming.writeMoney(_CostPrice.Value, w);
                else if ((bits & 0x800000) != 0)
                    Streaming.writeMoney(_CostPrice.Value * 1000, w);
                if ((bits & 0x4) != 0)
                    Streaming.writeMoney(_CostValue.Value, w);
            }
            if ((bits & 0x100) != 0)
                Streaming.writeString(_EAN, w);
            // The expiry date travels only with a serial or batch number, and only from format 8.
            if ((bits & 0x200) != 0)
            {
                Streaming.writeString(_SerieBatch, w);
                if (SaveVersion >= 8)
                    Streaming.writeSmallDate(_Expire, w);
            }
            if ((bits & 0x20000) != 0)
                w.writeNotNullStr(_Text);
            if ((bits & 0x1000000) != 0)
                Streaming.writeNum(_Flags, w);
            if ((bits & 0x2000000) != 0)
                w.writeNotNullStr(_ReferenceNumber);
            // The item key has no bit and is always written, even when null.
            Streaming.writeString(_Item, w);
            if ((bits & 0x8) != 0)
                Streaming.writeString(_OffsetAccount, w);
            if ((bits & 0x10) != 0)
                Streaming.writeString(_Account, w);
            if ((bits & 0x8000) != 0)
                Streaming.writeString(_DCAccount, w);
            if ((bits & 0x10000) != 0)
                Streaming.writeString(_Employee, w);
            // The account, dimension, warehouse and variant blocks must keep this order, because
            // loadFields reads them in exactly this sequence.
            if ((bits & 0x400) != 0)
                Streaming.writeString(_Dim1, w);
            if ((bits & 0x800) != 0)
                Streaming.writeString(_Dim2, w);
            if ((bits & 0x1000) != 0)
                Streaming.writeString(_Dim3, w);
            if ((bits & 0x2000) != 0)
                Streaming.writeString(_Dim4, w);
            if ((bits & 0x4000) != 0)
                Streaming.writeString(_Dim5, w);

            if ((bits & 0x4000000) != 0)
                w.writeNotNullStr(_Dim1To);
            if ((bits & 0x8000000) != 0)
                w.writeNotNullStr(_Dim2To);
            if ((bits & 0x10000000) != 0)
                w.writeNotNullStr(_Dim3To);
            if ((bits & 0x20000000) != 0)
                w.writeNotNullStr(_Dim4To);
            if ((bits & 0x40000000) != 0)
                w.writeNotNullStr(_Dim5To);
            if ((bits & 0x20) != 0)
            {
                Streaming.writeString(_Warehouse, w);
                if ((bits & 0x40) != 0)
                    Streaming.writeString(_Location, w);
            }
            if ((bits & 0x40000) != 0)
            {
                w.writeNotNullStr(_WarehouseTo);
                if ((bits & 0x80000) != 0)
                    w.writeNotNullStr(_LocationTo);
            }
            if ((bits & 0x80) != 0)
            {
                int variants;
                // The count is the position of the highest non-null variant. If only Variant3 is
                // set, the count is 3 and Variant1 and Variant2 are written as null keys.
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
                else
                    variants = 0; // no variants, just VariantBits, item has variantgroup set up.

                // The count byte lets the reader know how many variant keys follow. Streams older
                // than version 7 carry no count byte and always hold exactly two variant keys.
                if (SaveVersion >= 7)
                    w.writeByte((byte)variants);
                else
                    variants = 2;
                // Writes variants in order up to the count; the nesting keeps them in the order
                // the reader expects.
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
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only formats 5 to 8 are accepted, the same range Version returns; any other value
            // goes to VersionException.Exit.
            if (SavedWithVersion < 5 || SavedWithVersion > 8)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the reader, not from the stream.
            _CompanyId = r.CompanyId;
            int bits = (int)r.readNum();
            _JournalId = (int)r.readNum();
            _RowId = (int)r.readNum();

            // Mirrors the write: an integer under 0x100000, otherwise the double form of the saved
            // format.
            if ((bits & 0x100000) != 0)
                _LineNumber = r.readNum();
            else if (SavedWithVersion >= 7)
                _LineNumber = StreamingManager.readDouble(r);
            else if (SavedWithVersion >= 6)
                _LineNumber = r.readDouble();
            else
                _LineNumber = r.readSingle();
            // The movement type must be read before the accounts, because the key type for
            // _DCAccount depends on it.
            _MovementType = (InvMovementType)r.readByte();
            _Date = Streaming.readSmallDate(r);

            if ((bits & 0x200000) != 0)
                _Qty = r.readNum();
            else if (SavedWithVersion >= 7)
                _Qty = StreamingManager.readDouble(r);
            else
                _Qty = r.readDouble();
            // With no price bit the price was zero, so 0 is restored; the 0x400000 form passes
            // 1000 so that the value scaled on write comes back.
            if ((bits & 0x1) != 0)
                _Price = Streaming.readMoney(r);
            else if ((bits & 0x400000) != 0)
                _Price = Streaming.readMoney(r, 1000);
            else
                _Price = 0;

            if (SavedWithVersion < 5)
            {
                if (r.readByte() != 0)
                    _CostPrice = Streaming.readMoney(r);
                else
                    _CostPrice = null;

                if (r.readByte() != 0)
                    _CostValue = Streaming.readMoney(r);
                else
                    _CostValue = null;
            }
            else
            {
                if ((bits & 0x2) != 0)
                    _CostPrice = Streaming.readMoney(r);
                else if ((bits & 0x800000) != 0)
                    _CostPrice = Streaming.readMoney(r, 1000);
                else
                    _CostPrice = null;

                if ((bits & 0x4) != 0)
                    _CostValue = Streaming.readMoney(r);
                else
                    _CostValue = null;
            }

            // Each optional field is reset to null or MinValue when its bit is absent, so an
            // object reused for another line keeps nothing from the previous one.
            if ((bits & 0x100) != 0)
                _EAN = Streaming.readStringClientOrg(r, _EAN, 20);
            else
                _EAN = null;

            if ((bits & 0x200) != 0)
            {
                _SerieBatch = Streaming.readStringClientOrg(r, _SerieBatch, 40);
                // The expiry is read only in format 8, right after the batch number, matching the
                // write.
                if (SavedWithVersion >= 8)
                    _Expire = Streaming.readSmallDateNull(r);
            }
            else
            {
                _SerieBatch = null;
                _Expire = DateTime.MinValue;
            }

            if ((bits & 0x20000) != 0)
                _Text = Streaming.readStringClientOrg(r, _Text, 60);
            else
                _Text = null;

            if ((bits & 0x1000000) != 0)
                _Flags = r.readByte();
            else
                _Flags = 0;

            if ((bits & 0x2000000) != 0)
                _ReferenceNumber = Streaming.readStringClientOrg(r, _ReferenceNumber, 20);
            else
                _ReferenceNumber = null;

            // Key fields are read with the entity type they refer to; the item key is always
            // present.
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));

            if ((bits & 0x8) != 0)
                _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else
                _OffsetAccount = null;
            if ((bits & 0x10) != 0)
                _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else
                _Account = null;
            // A Debtor movement reads a debtor key and any other movement reads a creditor key;
            // the writer sets this bit only for Debtor or Creditor.
            if ((bits & 0x8000) != 0)
                _DCAccount = Streaming.ReadKeyStr(r, _MovementType == InvMovementType.Debtor ? typeof(Debtor) : typeof(Creditor));
            else
                _DCAccount = null;
            if ((bits & 0x10000) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = null;
            if ((bits & 0x400) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = null;
            if ((bits & 0x800) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = null;
            if ((bits & 0x1000) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = null;
            if ((bits & 0x2000) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = null;
            if ((bits & 0x4000) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = null;
            if ((bits & 0x4000000) != 0)
                _Dim1To = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1To = null;
            if ((bits & 0x8000000) != 0)
                _Dim2To = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2To = null;
            if ((bits & 0x10000000) != 0)
                _Dim3To = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3To = null;
            if ((bits & 0x20000000) != 0)
                _Dim4To = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4To = null;
            if ((bits & 0x40000000) != 0)
                _Dim5To = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5To = null;
            // Location is read only inside the warehouse block, and both are nulled when the
            // warehouse bit is absent.
            if ((bits & 0x20) != 0)
            {
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                if ((bits & 0x40) != 0)
                    _Location = r.readString(_Location);
                else
                    _Location = null;
            }
            else
            {
                _Warehouse = null;
                _Location = null;
            }
            if ((bits & 0x40000) != 0)
            {
                _WarehouseTo = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                if ((bits & 0x80000) != 0)
                    _LocationTo = r.readString(_LocationTo);
                else
                    _LocationTo = null;
            }
            else
            {
                _WarehouseTo = null;
                _LocationTo = null;
            }
            if ((bits & 0x80) != 0)
            {
                int variants;
                if (SavedWithVersion >= 7)
                    variants = r.readByte();
                else
                    variants = 2;

                // Variants past the count are set to null, so a count of 1 leaves only Variant1.
                if (variants >= 1)
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                else
                    _Variant1 = null;
                if (variants >= 2)
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                else
                    _Variant2 = null;
                if (variants >= 3)
                    _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                else
                    _Variant3 = null;
                if (variants >= 4)
                    _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                else
                    _Variant4 = null;
                if (variants >= 5)
                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                else
                    _Variant5 = null;
            }
            else
            {
                // Without the variant bit, all five variants are cleared.
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;
            }
        }
    }
}

/*
 * Stores one bill-of-materials line of an item and streams it in a versioned binary layout.
 * Version picks a layout number from the client API version, and saveFields and loadFields mirror
 * each other field by field for that number. Rows are delta-coded: writer and reader keep the
 * previous InvBOM in clientParm, and a flag word marks which fields are present, including those
 * that differ from that row. Each method stores itself in clientParm when done, so rows must be
 * read back in the order they were written. Packed bits in _Flags and AttachmentFlags back the
 * enum and boolean properties, and user fields move between raw bytes and an unpacked row on
 * demand.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;

namespace Torlatec.DataModel
{
    /// <summary>
    /// GetMaster names InvItem as the master type, and CLASSID serves both as the class id and as
    /// the user-field table id.
    /// </summary>
    public class InvBOM : TorlatecChildEntity, ITableFieldData, IRowId
    {
        public const int CLASSID = 26;

        #region saveFields
        /// <summary>
        /// Maps a client API version to the layout number passed to saveFields. Example: API 86
        /// passes the 85 test but not 87, so it gets layout 9; anything below 53 gets layout 2.
        /// loadFields accepts only layouts 2 to 10, so a new branch here needs a matching load
        /// path.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if ( ClientAPIVersion >= 87)
                return 10;
            if (ClientAPIVersion >= 85)
                return 9;
            if (ClientAPIVersion >= 84)
                return 8;
            if (ClientAPIVersion >= 83)
                return 7;
            if (ClientAPIVersion >= 77)
                return 6;
            if (ClientAPIVersion >= 70)
                return 5;
            if (ClientAPIVersion >= 54)
                return 4;
            if (ClientAPIVersion >= 53)
                return 3;
            return 2;
        }
        public int ClassId() { return CLASSID; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The row written just before this one on the same writer, or null for the first row;
            // fields equal to it can be left out of the stream.
            var master = w.clientParm as InvBOM;
            int saveFlags;
            // Flag bits: 1 Qty, 2 UnitSize, 4 CostPriceFactor, 8 variants, 16 item master, 32 user
            // fields, 64 warehouse, 128 location, 256 attachments, 512 master variant. Each set
            // bit means that field follows in the stream.
            if (SaveVersion >= 4)
            {
                saveFlags = 0;
                if (Streaming.HasValue(_Qty))
                    saveFlags |= 1;
                if (Streaming.HasValue(_UnitSize))
                    saveFlags |= 2;
                if (Streaming.HasValue(_CostPriceFactor))
                    saveFlags |= 4;
                if (_Variant1 != null || _Variant2 != null
                    || _Variant3 != null || _Variant4 != null || _Variant5 != null)
                    saveFlags |= 8;
                if (_CustomFields != null || userFields != null)
                    saveFlags |= 32;

                // With no previous row the item master is always written, so the first row of a
                // stream does not depend on the reader's fallback for it.
                if (master == null || master._ItemMaster != _ItemMaster)
                    saveFlags |= 16;
                if (SaveVersion >= 7)
                {
                    // Warehouse, location and master variant are written only when they differ
                    // from the previous row; for the first row, only when they are set.
                    if (master != null)
                    {
                        if (master._Warehouse != _Warehouse) saveFlags |= 64;
                        if (master._Location != _Location) saveFlags |= 128;
                        if (master._MasterVariant != _MasterVariant && SaveVersion >= 10) saveFlags |= 512;
                    }
                    else
                    {
                        if (_Warehouse != null) saveFlags |= 64;
                        if (_Location != null) saveFlags |= 128;
                        if (_MasterVariant != 0 && SaveVersion >= 10) saveFlags |= 512;
                    }
                }
            }
            else
            {
                // Layouts 2 and 3 store no flag word. 23 is 1|2|4|16, so Qty, UnitSize,
                // CostPriceFactor and item master are always written, and layout 3 adds the
                // variants; loadFields rebuilds the same value.
                saveFlags = 23;
                if (SaveVersion >= 3)
                    saveFlags |= 8;
            }
            w.writeNum(_RowId);
            // From layout 8 the flags are written as a number so bits 256 and 512 fit. Layouts 4
            // to 7 fit in a byte because bit 256 is only set here from layout 8 and bit 512 only
            // from layout 10.
            if (SaveVersion >= 8)
            {
                if (AttachmentFlags != 0)
                    saveFlags |= 256;
                w.writeNum(saveFlags);
            }
            else if (SaveVersion >= 4)
                w.writeByte((byte)saveFlags);

            if ((saveFlags & 16) != 0)
                Streaming.writeString(_ItemMaster, w);
            Streaming.writeString(_ItemPart, w);
            if ((saveFlags & 8) != 0)
            {
                // From layout 6, writes only as many variants as the highest one set. Example: only
                // Variant3 set gives count 3, and Variant1 and Variant2 are written as empty. Older
                // layouts always write exactly two variants and no count.
                int no;
                if (SaveVersion < 6) no = 2;
                else if (_Variant5 != null) no = 5;
                else if (_Variant4 != null) no = 4;
                else if (_Variant3 != null) no = 3;
                else if (_Variant2 != null) no = 2;
                else if (_Variant1 != null) no = 1;
                else no = 0;
                if (SaveVersion >= 6)
                    w.writeByte((byte)no);
                if (no >= 1)
                {
                    Streaming.writeString(_Variant1, w);
                    if (no >= 2)
                    {
                        Streaming.writeString(_Variant2, w);
                        if (no >= 3)
                        {
                            Streaming.writeString(_Variant3, w);
                            if (no >= 4)
                            {
                                Streaming.writeString(_Variant4, w);
                                if (no >= 5)
                                {
                                    Streaming.writeString(_Variant5, w);
                                }
                            }
                        }
                    }
                }
            }

            if ((saveFlags & 64) != 0)
                w.write(_Warehouse);
            if ((saveFlags & 128) != 0)
                w.write(_Location);
            if ((saveFlags & 512) != 0)
                w.writeNum(_MasterVariant);

            // Before layout 9 _Flags is cut to a byte, so bit 8 (_ShowOnPicklist) does not survive
            // in older layouts.
            if (SaveVersion >= 9)
                w.writeNum(_Flags);
            else
                w.writeByte((byte)_Flags);
            w.write(_LineNumber);

            if ((saveFlags & 1) != 0)
            {
                // Qty format depends on the layout: from 6 through StreamingManager.writeDouble,
                // in 4 and 5 as a plain double, before 4 as a float. loadFields reads it through
                // three matching branches.
                if (SaveVersion >= 6)
                    StreamingManager.writeDouble(_Qty, w);
                else
                {
                    if (SaveVersion >= 4)
                        w.write(Torlatec.Common.Utility.Util.Value(_Qty));
                    else
                        w.write((float)Torlatec.Common.Utility.Util.Value(_Qty));
                }
            }
            if ((saveFlags & 2) != 0)
                Streaming.writeNum(_UnitSize, w);
            if ((saveFlags & 4) != 0)
                Streaming.writeNum(_CostPriceFactor, w);

            if ((saveFlags & 256) != 0)
                w.writeByte(AttachmentFlags);
            // Set before the user fields are written; the next row saved on this writer compares
            // itself against this one.
            w.clientParm = this;
            if ((saveFlags & 32) != 0)
            {
                // User-field definitions are looked up by company, so the company id is taken from
                // the writer before packing.
                _CompanyId = w.CompanyId;
                // If the user fields were unpacked, they are packed again using the current field
                // definitions, and the buffer is released after writing; otherwise the stored raw
                // bytes are written as they are.
                var bm = userFields?.PackFieldsInStreamingManager(UserFieldDef());

                if (bm != null)
                {
                    w.writeBytes(bm);
                    bm.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }
        
        #endregion

        #region loadFields
        /// <summary>
        /// Reads what saveFields wrote for the same layout number; a layout outside 2 to 10 goes to
        /// VersionException.Exit.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 10)
                VersionException.Exit(this, SavedWithVersion);

            // Previous row read from this reader. For the first row the object's own current
            // values stand in, so an omitted field keeps whatever the object already held.
            var master = r.clientParm as InvBOM ?? this;
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            int readFlags;
            if (SavedWithVersion >= 8)
                readFlags = (int)r.readNum();
            else if (SavedWithVersion >= 4)
                readFlags = r.readByte();
            else
            {
                // Same fixed flags that saveFields uses for layouts 2 and 3.
                readFlags = 23;
                if (SavedWithVersion >= 3)
                    readFlags |= 8;
            }
            if ((readFlags & 16) != 0)
                _ItemMaster = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _ItemMaster = master._ItemMaster;
            _ItemPart = Streaming.ReadKeyStr(r, typeof(InvItem));
            if ((readFlags & 8) != 0)
            {
                int no;
                // Before layout 6 exactly two variants are stored with no count; a count below
                // five sets the higher variants to null.
                if (SavedWithVersion >= 6)
                    no = r.readByte();
                else
                    no = 2;
                if (no >= 1)
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                else
                    _Variant1 = null;
                if (no >= 2)
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                else
                    _Variant2 = null;
                if (no >= 3)
                    _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                else
                    _Variant3 = null;
                if (no >= 4)
                    _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                else
                    _Variant4 = null;
                if (no >= 5)
                    _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                else
                    _Variant5 = null;
            }
            else
                _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;

            if ((readFlags & 64) != 0)
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            else
                _Warehouse = master._Warehouse;
            if ((readFlags & 128) != 0)
                _Location = r.readString(_Location);
            else
                _Location = master._Location;
            // Reset so that a quantity field whose flag bit is clear reads as zero instead of
            // keeping an older value.
            _Qty = 0; _UnitSize = 0; _CostPriceFactor = 0;
            if ((readFlags & 512) != 0)
                _MasterVariant = (int)r.readNum();
            else
                _MasterVariant = master._MasterVariant;

            // Layouts before 9 store only the low byte of _Flags.
            if (SavedWithVersion >= 9)
                _Flags = (short)r.readNum();
            else
                _Flags = r.readByte(); 
            _LineNumber = r.readSingle();
            if ((readFlags & 1) != 0)
            {
                if (SavedWithVersion >= 6)
                    _Qty = Streaming.readDoubleNull(r);
                else if (SavedWithVersion >= 4)
                    _Qty = r.readDouble();
                else
                    _Qty = Streaming.readNumFloatNull(r);
            }
            if ((readFlags & 2) != 0)
                _UnitSize = Streaming.readNumFloatNull(r);
            if ((readFlags & 4) != 0)
                _CostPriceFactor = Streaming.readNumFloatNull(r);

            if ((readFlags & 256) != 0)
                AttachmentFlags = r.readByte();
            else
                AttachmentFlags = 0;
            if ((readFlags & 32) != 0)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                // If the reader is InternalUse or the bytes differ from those already held, the
                // unpacked row is dropped and rebuilt from the new bytes on next access; otherwise
                // an existing unpacked row is kept.
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                // No user fields in the stream, so both forms are cleared.
                _CustomFields = null;
                userFields = null;
            }
            // Makes this row the comparison base for the next row read.
            r.clientParm = this;
        }

        #endregion
        /// <summary>
        /// Bit 0 backs HasNotes and bit 1 HasDocs; streamed only from layout 8.
        /// </summary>
        private byte AttachmentFlags;
        #region properties

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_ItemMaster);
        }

        public Type GetMaster()
        {
            return typeof(InvItem);
        }

        /// <summary>
        /// Points this line at its parent. The company is always copied, and the item master plus,
        /// per parent type, the master variant and row id. Example: a parent InvBOM makes its part
        /// item the master of this line and passes on its own master variant. An InvVariantCombi
        /// supplies its RowId as the variant. Any other entity type only sets the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is InvItem i)
            {
                _ItemMaster = i._Item;
                _RowId = 0;
                _MasterVariant = 0;
            }
            else if (MasterEntity is InvBOM bom)
            {
                _ItemMaster = bom._ItemPart;
                _MasterVariant = bom._MasterVariant;
            }
            else if (MasterEntity is ProductionOrder pOrder)
            {
                _ItemMaster = pOrder._ProdItem;
            }
            else if (MasterEntity is InvVariantDetail ivd)
            {
                _ItemMaster = ivd._Item;
                _MasterVariant = ivd._Variant;
                _RowId = 0;
            }
            else if (MasterEntity is InvVariantCombi ivc)
            {
                _ItemMaster = ivc._Item;
                _MasterVariant = ivc.RowId;
                _RowId = 0;
            }
        }

        public bool HasNotes
        {
            get { return (AttachmentFlags & 1) != 0; }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); }
        }

        public bool HasDocs
        {
            get { return (AttachmentFlags & 2) != 0; }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); }
        }

        /// <summary>
        /// _Flags layout: bits 0-1 quantity type, bits 2-3 move type, bit 4 invoice, bit 5 pack
        /// note, bit 6 include value on invoice, bit 7 unfold, bit 8 pick list. The enum setters
        /// mask values to two bits, so neighbouring bits stay intact.
        /// </summary>
        public BOMQtyType _QtyType
        {
            get { return (BOMQtyType)(_Flags & 3); }
            set { _Flags = (short)((_Flags & ~3) | ((int)value & 3)); }
        }

        public BOMMoveType _MoveType
        {
            get { return (BOMMoveType)((_Flags >> 2) & 3); }
            set { _Flags = (short)((_Flags & ~(3 << 2)) | (((int)value & 3) << 2)); }
        }
        public bool _ShowOnInvoice
        {
            get { return (_Flags & (1 << 4)) != 0; }
            set { _Flags = (short)((_Flags & ~(1 << 4)) | (value ? (1 << 4) : 0)); }
        }
        public bool _ShowOnPacknote
        {
            get { return (_Flags & (1 << 5)) != 0; }
            set { _Flags = (short)((_Flags & ~(1 << 5)) | (value ? (1 << 5) : 0)); }
        }

        public bool _InclValueOnInvoice
        {
            get { return (_Flags & (1 << 6)) != 0; }
            set { _Flags = (short)((_Flags & ~(1 << 6)) | (value ? (1 << 6) : 0)); }
        }

        public bool _UnfoldBOM
        {
            get { return (_Flags & (1 << 7)) != 0; }
            set { _Flags = (short)((_Flags & ~(1 << 7)) | (value ? (1 << 7) : 0)); }
        }

        public bool _ShowOnPicklist
        {
            get { return (_Flags & (1 << 8)) != 0; }
            set { _Flags = (short)((_Flags & ~(1 << 8)) | (value ? (1 << 8) : 0)); }
        }
        #endregion

        #region equal/hash
        public Type BaseEntityType()
        {
            return typeof(InvBOM);
        }

        /// <summary>
        /// Rows compare by _RowId once either has one; two rows both still at 0 are equal only if
        /// they are the same object. Company and item master take no part, in line with
        /// GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            var t = obj as InvBOM;
            if (t != null)
            {
                if (_RowId != 0 || t._RowId != 0)
                    return t._RowId == _RowId;
            }
            return ReferenceEquals(this, t);
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion

        #region Userfields
        public int UserFieldTableId() { return CLASSID; }
        /// <summary>
        /// Field definitions are found by company and CLASSID, so _CompanyId must be set before
        /// user fields are used.
        /// </summary>
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }

        /// <summary>
        /// Goes through UserField, so it unpacks the raw bytes, or creates a row, before writing.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        /// <summary>
        /// When there is neither an unpacked row nor raw bytes, this returns null without creating
        /// a row.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields == null ? null : UserField[index];
            return userFields[index];
        }

        public long GetUserFieldInt64(int index)
        {
            // When there is neither an unpacked row nor raw bytes, a null row is passed, so
            // reading does not create a row; the other typed getters below work the same way.
            return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
        }   
        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }       
        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public string GetUserFieldString(int index)
        {
            return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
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
        /// Writes into the unpacked row if there is one. With no row and no raw bytes, the default
        /// value (0 here) is skipped, so an entity without user fields stays without them.
        /// Otherwise UserField unpacks or creates the row first. The other typed setters follow
        /// this rule with their own defaults.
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
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields
        {
            get
            {
                return UserFieldDef();
            }
        }

        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(this._CompanyId, TableId, GetUserFieldString(index));
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
        /// <summary>
        /// Replaces all user values and drops the raw bytes, so the next saveFields packs these
        /// values.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// Unpacks _CustomFields into a TableFieldDataRow on first access and then clears the
        /// bytes, so only one form is held at a time. A row is created even when there are no
        /// bytes.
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
        #endregion

        public short _Flags;
        /// <summary>
        /// Component quantity for a parent quantity qty; a zero _Qty gives 0. Proportional: qty 5
        /// with _Qty 2 gives 10. Fixed: _Qty with the sign of qty, so qty -3 gives -2. PerUnit: qty
        /// is divided by _UnitSize when that is nonzero, its size is rounded up to whole units,
        /// then multiplied and the sign restored: qty 7, unit size 3, _Qty 2 gives 2.33, rounded up
        /// to 3, result 6. Any other type returns qty unchanged.
        /// </summary>
        public double GetBOMQty(double qty)
        {
            double bomQty = Torlatec.Common.Utility.Util.Value(_Qty);
            if (bomQty == 0)
                return 0;
            switch (_QtyType)
            {
                case BOMQtyType.Propertional:
                    return qty * bomQty;
                case BOMQtyType.Fixed:
                    return (qty >= 0) ? bomQty : -bomQty;
                case BOMQtyType.PerUnit:
                    double unitSize = NumberConvert.ToDouble(Torlatec.Common.Utility.Util.Value(_UnitSize));
                    if (unitSize != 0)
                        qty = qty / unitSize;
                    bool isNeg = false;
                    if (qty < 0)
                    {
                        qty = -qty;
                        isNeg = true;
                    }
                    double newQty = Math.Floor(qty);
                    if (newQty != qty)
                        newQty += 1; // if we have made any adjustment we need atleast 1 bom
                    qty = newQty * bomQty;
                    if (isNeg)
                        qty = -qty;
                    break;
            }

            return qty;
        }
        #region Key
        public InvBOM()
        {
        }

        public int RowId { set { _RowId = value; } get { return _RowId; } }

        int _CompanyId;
        /// <summary>
        /// Only the first nonzero assignment sticks; loadFields and SetMaster write _CompanyId
        /// directly.
        /// </summary>
        public int CompanyId
        {
            set { if (_CompanyId == 0) _CompanyId = value; }
            get { return _CompanyId; }
        }
        #endregion

        #region fields
        int _RowId;
        public string _ItemMaster;
        public string _ItemPart;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _Warehouse;
        public string _Location;
        public float _LineNumber;
        public float _UnitSize;
        public float _CostPriceFactor;
        public double _Qty;
        /// <summary>
        /// Packed user-field bytes as read from the stream; set to null once UserField has unpacked
        /// them.
        /// </summary>
        private byte[] _CustomFields;
        private TableFieldDataRow userFields;
        /// <summary>
        /// Row id of the master's variant, set by SetMaster and streamed with flag 512 from layout
        /// 10.
        /// </summary>
        private int _MasterVariant;
        #endregion
    }
}

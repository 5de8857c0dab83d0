/*
 * Describes a product catalog and the records attached to it: items, prices, suppliers, item
 * groups and discount groups. Each child type names its master through GetMaster. SetMaster copies
 * the master's company and row id into the child, so a ProdCatalog row id becomes the _ProdId of
 * items, suppliers and groups, and a ProdItem row id becomes the _Item of a price. Every type
 * writes and reads its fields in one fixed order behind a version check. ProdItem uses a delta
 * format that leaves out fields matching the item streamed just before it, so items must be read
 * back in the order they were written.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    #region ProdPrice

    /// <summary>
    /// A quantity and price for one item, attached to a ProdItem through _Item and streamed in
    /// format version 1.
    /// </summary>
    public class ProdPrice : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Unisave generated code

        private int _CompanyId;
        public int _Item, _ProdId;
        public double _Qty, _Price;

        /// <summary>
        /// The master counts as set once _Item has a value by the rule of Streaming.HasValue.
        /// </summary>
        public Boolean MasterIsSet() { return (Streaming.HasValue(_Item)); }
        public Type GetMaster() { return typeof(Torlatec.DataModel.ProdItem); }
        /// <summary>
        /// Copies the master's company. Only a ProdItem master also sets _Item, and _ProdId is left
        /// unchanged here.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var MyMaster = MasterEntity as Torlatec.DataModel.ProdItem;
            if (MyMaster != null)
                _Item = MyMaster.RowId;
        }
        public Type BaseEntityType() { return typeof(ProdPrice); }
        /// <summary>
        /// The check is on this object's _Item, not the argument's, and only _Item is compared, so
        /// two prices for the same item with different quantities count as equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ProdPrice;
            if (U != null && Streaming.HasValue(_Item))
                return _Item == U._Item;
            return (this == U);
        }
        public override int GetHashCode()
        {
            return Util.GetHashCode(_Item);
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ProdPrice;  }
        /// <summary>
        /// _ProdId is written before _Item, and quantity and price go through the money writer;
        /// loadFields reads them back in the same order with the matching money reader.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_ProdId);
            w.writeNum(_Item);
            Streaming.writeMoney(_Qty, w);
            Streaming.writeMoney(_Price, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _ProdId = (int)r.readNum();
            _Item = (int)r.readNum();
            _Qty = Streaming.readMoney(r);
            _Price = Streaming.readMoney(r);
        }

        /// <summary>
        /// The setter keeps the first nonzero company, while loadFields and SetMaster assign the
        /// field directly.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        #endregion

    }
    #endregion

    #region ProdSupplier
    /// <summary>
    /// A named supplier under a ProdCatalog, numbered by a short row number within that catalog.
    /// </summary>
    public class ProdSupplier : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {

        const int CLASSID = (int)UCEntities.ProdSupplier;
        private int _CompanyId;
        /// <summary>
        /// Unlike ProdPrice, this setter replaces the company whenever it is called.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }

        short _RowNo;
        public int _ProdId;
        public string _Name;

        public Boolean MasterIsSet() { return (Streaming.HasValue(_ProdId)); }
        public Type GetMaster() { return typeof(Torlatec.DataModel.ProdCatalog); }
        /// <summary>
        /// Attaching to a catalog takes its row id as _ProdId and clears _RowNo to 0, so the child
        /// has no row number until one is assigned through RowId. A master of any other type only
        /// changes the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var MyMaster = MasterEntity as Torlatec.DataModel.ProdCatalog;
            if (MyMaster != null)
            {
                _ProdId = MyMaster.RowId;
                _RowNo = 0; 
            }
        }

        public Type BaseEntityType() { return typeof(ProdSupplier); }
        /// <summary>
        /// Once either side has a nonzero row number, both row number and catalog id must match.
        /// Two rows still at 0 are compared with ==.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ProdSupplier;
            if (U != null)
            {
                if (U._RowNo != 0 || _RowNo != 0)
                    return _RowNo == U._RowNo && _ProdId == U._ProdId;
            }
            return (this == U);
        }
        public override int GetHashCode()
        {
            // Row 3 in catalog 7 hashes to 21, and any row with number 0 or catalog 0 hashes to 0.
            return _RowNo * _ProdId;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ProdSupplier;  }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The row number goes through the short-id writer and is read back with readShortId in
            // loadFields, before the catalog id and name.
            StreamingManager.writeShortId(_RowNo, w);
            w.writeNum(_ProdId);
            w.write(_Name);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            _ProdId = (int)r.readNum();
            _Name = r.readString(40);
        }
        #region interface IRow
        /// <summary>
        /// The setter casts to short, so in an unchecked context 70000 becomes 4464.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        #endregion
    }
    #endregion

    #region ItemGroup
    /// <summary>
    /// An item group under a ProdCatalog, with the same row numbering, equality and stream layout
    /// as ProdSupplier.
    /// </summary>
    public class ProdItemGroup : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        const int CLASSID = (int)UCEntities.ProdItemGroup;

        private int _CompanyId;
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }

        short _RowNo;
        public int _ProdId;
        public string _Name;

        public Boolean MasterIsSet() { return (Streaming.HasValue(_ProdId)); }
        public Type GetMaster() { return typeof(Torlatec.DataModel.ProdCatalog); }
        /// <summary>
        /// A catalog master supplies _ProdId and resets the row number. Any other master only
        /// changes the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var MyMaster = MasterEntity as Torlatec.DataModel.ProdCatalog;
            if (MyMaster != null)
            {
                _ProdId = MyMaster.RowId;
                _RowNo = 0; 
            }
        }

        public Type BaseEntityType() { return typeof(ProdItemGroup); }
        public override bool Equals(Object obj)
        {
            var U = obj as ProdItemGroup;
            if (U != null)
            {
                if (U._RowNo != 0 || _RowNo != 0)
                    return _RowNo == U._RowNo && _ProdId == U._ProdId;
            }
            return (this == U);
        }
        /// <summary>
        /// Objects that are equal by row number share row number and catalog id, so they get the
        /// same product here.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowNo * _ProdId;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ProdItemGroup;  }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.writeNum(_ProdId);
            w.write(_Name);
        }
        /// <summary>
        /// Reads the short row number, catalog id and name in the order saveFields writes them; the
        /// company comes from the reader.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            _ProdId = (int)r.readNum();
            _Name = r.readString(40);
        }
        #region interface IRow
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        #endregion
    }

    #endregion
    #region ProdCatalog
    /// <summary>
    /// Table <c>ProdCatalog</c> is the main table to keep products. 
    /// A catalog can either contain a lot of different products, or only one or a few products depending on how a catalog is used.
    /// </summary>
    /// <seealso cref="ProdItem"/>
    [Serializable]
    public class ProdCatalog : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        #region Unisave generated code

        private int _CompanyId;
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }

        public const int CLASSID = (int)UCEntities.ProdCatalog;
        int _RowId;
        public string _Name, _Www, _Email, _Contact;
        public CountryCode _Country;
        public byte _Flags, _BusinessType;
        public string _Mobil;
        public string _Weblink0, _Weblink1, _Weblink2;
        public int _Pid, _Uid;
        /// <summary>
        /// Bit 0 backs HasNotes and bit 1 backs HasDocs, and the whole byte is streamed as one
        /// value.
        /// </summary>
        byte AttachmentFlags;
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Name"; } }
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// &amp; binds tighter than |, so the setter clears bit 0 and then sets it from value. With
        /// flags at 3, setting HasNotes to false gives 2.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 0x1) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~0x1 | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 0x2) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~0x2 | (value ? 2 : 0)); } }
        public Object Attachment { get; set; }

        public Type BaseEntityType() { return typeof(ProdCatalog); }
        /// <summary>
        /// Identity is the row id. Once either side has a nonzero _RowId, they are equal only if
        /// the ids match, so catalogs 5 and 0 are unequal. Two catalogs both at 0 are compared with
        /// ==.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ProdCatalog;
            if (U != null)
            {
                if (U._RowId != 0 || _RowId != 0)
                    return _RowId == U._RowId;
            }
            return (this == U);
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ProdCatalog;  }
        /// <summary>
        /// The country enum is narrowed to a byte. The four single-byte fields come before the
        /// strings, and _Pid and _Uid go last through Streaming.writeNum.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write((byte)_Country);
            w.write(_BusinessType);
            w.write(_Flags);
            w.write(AttachmentFlags);
            w.write(_Name);
            w.write(_Www);
            w.write(_Email);
            w.write(_Contact);
            w.write(_Mobil);
            w.write(_Weblink0);
            w.write(_Weblink1);
            w.write(_Weblink2);
            Streaming.writeNum(_Pid, w);
            Streaming.writeNum(_Uid, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();

            // The row id must be read first because it is the key for the company cache lookup.
            // When no cached record exists, this object supplies the earlier values itself.
            ProdCatalog O = (ProdCatalog)Company.GetRecordFromCache(_CompanyId, typeof(Torlatec.DataModel.ProdCatalog), _RowId) ?? this;

            _Country = (CountryCode)r.readByte();
            _BusinessType = r.readByte();
            _Flags = r.readByte();
            AttachmentFlags = r.readByte();
            // Each string read also receives the matching field's current value from O, the cached
            // record or this object.
            _Name = Streaming.readString(r, O._Name, 40);
            _Www = Streaming.readString(r, O._Www, 100);
            _Email = Streaming.readString(r, O._Email, 60);
            _Contact = Streaming.readString(r, O._Contact, 60);
            _Mobil = Streaming.readString(r, O._Mobil, 20);
            _Weblink0 = Streaming.readString(r, O._Weblink0, 200);
            _Weblink1 = Streaming.readString(r, O._Weblink1, 200);
            _Weblink2 = Streaming.readString(r, O._Weblink2, 200);
            // _Pid and _Uid are read with readNum32Null, the reader used here for values written
            // by Streaming.writeNum.
            _Pid = Streaming.readNum32Null(r);
            _Uid = Streaming.readNum32Null(r);
        }
        #region interface IRow
        /// <summary>
        /// The row id is a full int here, unlike the short row numbers of the catalog's suppliers
        /// and groups.
        /// </summary>
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        #endregion
        #endregion

    }
    #endregion

    #region ProdDiscountGroup
    /// <summary>Table <c>ProdDiscountGroup</c>
    /// </summary>

    public class ProdDiscountGroup : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        const int CLASSID = (int)UCEntities.ProdDiscountGroup;

        private int _CompanyId;
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }

        /// <summary>
        /// The row number is a short counted within the catalog in _ProdId; RowId exposes it as an
        /// int.
        /// </summary>
        short _RowNo;
        public int _ProdId;
        public string _Name;

        public Boolean MasterIsSet() { return (Streaming.HasValue(_ProdId)); }
        public Type GetMaster() { return typeof(Torlatec.DataModel.ProdCatalog); }
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var MyMaster = MasterEntity as Torlatec.DataModel.ProdCatalog;
            if (MyMaster != null)
            {
                _ProdId = MyMaster.RowId;
                _RowNo = 0; 
            }
        }

        public Type BaseEntityType() { return typeof(ProdDiscountGroup); }
        /// <summary>
        /// As with the other catalog children, row number and catalog id decide equality once
        /// either row number is nonzero.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ProdDiscountGroup;
            if (U != null)
            {
                if (U._RowNo != 0 || _RowNo != 0)
                    return _RowNo == U._RowNo && _ProdId == U._ProdId;
            }
            return (this == U);
        }
        public override int GetHashCode()
        {
            return _RowNo * _ProdId;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ProdDiscountGroup;  }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.writeNum(_ProdId);
            w.write(_Name);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            _ProdId = (int)r.readNum();
            _Name = r.readString(40);
        }
        #region interface IRow
        /// <summary>
        /// Values beyond the short range wrap in an unchecked context; for example, 32768 becomes
        /// -32768.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        #endregion        
    }
    #endregion
    #region ProdItem
    /// <summary>
    /// Table <c>ProdItem</c> holds the product items. A product item can include both purchase attributes <see cref="ProdItem._Supplier"/> and sales attributes <see cref="ProdItem._SalesPrice"/>.
    /// The table also holds group or classification attributes.
    /// </summary>
    public class ProdItem : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IRowId
    {
        #region Unisave generated code

        private int _CompanyId;
        public int CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }

        const int CLASSID = (int)UCEntities.ProdItem;
        public int _ProdId;
        /// <summary>
        /// _RowId numbers the item within the catalog in _ProdId, and SetMaster resets it to 0.
        /// </summary>
        int _RowId;
        public string _Item;
        public ItemUnit _Unit;
        public byte _Flags;
        public int _AlternativeItem;
        public string _Name, _EAN, _ItemGroup, _DiscountGroup, _Supplier, _SupplierItemId;
        public double _SalesPrice;
        public byte _WeblinkId;
        /// <summary>
        /// Bit 0 backs HasNotes and bit 1 backs HasDocs. In the delta format the whole byte is one
        /// field, marked by flag bit 4.
        /// </summary>
        byte AttachmentFlags;
        public string _WebArg;
        public Boolean MasterIsSet() { return (Streaming.HasValue(_ProdId)); }
        public Type GetMaster() { return typeof(Torlatec.DataModel.ProdCatalog); }
        /// <summary>
        /// A catalog master supplies _ProdId and resets _RowId. A master of any other type only
        /// changes the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var MyMaster = MasterEntity as Torlatec.DataModel.ProdCatalog;
            if (MyMaster != null)
            {
                _ProdId = MyMaster.RowId;
                _RowId = 0; 
            }
        }

        public bool HasNotes { get { return (AttachmentFlags & 0x1) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~0x1 | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 0x2) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~0x2 | (value ? 2 : 0)); } }

        public Type BaseEntityType() { return typeof(ProdItem); }
        /// <summary>
        /// Equality uses row id and catalog id once either row id is nonzero, so a freshly attached
        /// item at 0 is compared with ==.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ProdItem;
            if (U != null)
            {
                if (U._RowId != 0 || _RowId != 0)
                    return _RowId == U._RowId && _ProdId == U._ProdId;
            }
            return (this == U);
        }
        public override int GetHashCode()
        {
            // Equal items share both numbers and therefore the product; any item with row 0 hashes
            // to 0.
            return _RowId * _ProdId;
        }
        /// <summary>
        /// Format version 2 is the only one loadFields accepts.
        /// </summary>
        public int Version(int ClientAPIVersion) { return (2); }
        public int ClassId() { return (int)UCEntities.ProdItem;  }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // w.clientParm2 holds the item written just before on this writer. Fields equal to it
            // are left out of the stream and marked by clear bits in flag.
            var O = w.clientParm2 as ProdItem;
            int flag;
            if (O != null)
            {
                // Bits 0 to 4 and 9 to 12 mark fields that differ from the previous item. For
                // example, if only the sales price changed and an EAN is present, flag ends as 1 |
                // 32 = 33.
                flag = 0;
                if (_SalesPrice != O._SalesPrice)
                    flag |= (1 << 0);
                if (_ItemGroup != O._ItemGroup)
                    flag |= (1 << 1);
                if (_DiscountGroup != O._DiscountGroup)
                    flag |= (1 << 2);
                if (_Supplier != O._Supplier)
                    flag |= (1 << 3);
                if (AttachmentFlags != O.AttachmentFlags)
                    flag |= (1 << 4);
                if (_Flags != O._Flags)
                    flag |= (1 << 10);
                if (_WeblinkId != O._WeblinkId)
                    flag |= (1 << 11);
                if (_Unit != O._Unit)
                    flag |= (1 << 9);
                if (_ProdId != O._ProdId)
                    flag |= (1 << 12);
            }
            else
                flag = (1 << 12)| (1 << 11) | (1 << 10) | (1 << 9) | (1 << 4) | (1 << 3) | (1 << 2) | (1 << 1) | (1 << 0);
            // With no previous item, every difference bit is set so the record stands alone.
            // Storing this item as the new previous one lets the next save compare against it, and
            // loadFields repeats the same step on the reader.
            w.clientParm2 = this;
            // Bits 5 to 8 are set by whether the EAN, supplier item id, web argument and
            // alternative item have a value, not by comparison, so these fields are written
            // whenever present.
            if (Streaming.HasValue(_EAN))
                flag |= (1 << 5);
            if (Streaming.HasValue(_SupplierItemId))
                flag |= (1 << 6);
            if (Streaming.HasValue(_WebArg))
                flag |= (1 << 7);
            if (Streaming.HasValue(_AlternativeItem))
                flag |= (1 << 8);

            // Row id and flag always come first, and _Item and _Name are always written. The
            // remaining fields follow in bit order 12, 10, 11, 4, 5, 6, 7, 8, 0, 9, 1, 2, 3, which
            // loadFields repeats exactly.
            w.writeNum(_RowId);
            w.writeNum(flag);
            if ((flag & (1 << 12)) != 0)
                w.writeNum(_ProdId);
            w.write(_Item);
            w.write(_Name);

            if ((flag & (1 << 10)) != 0)
                w.write(_Flags);
            if ((flag & (1 << 11)) != 0)
                Streaming.writeNum(_WeblinkId, w);
            if ((flag & (1 << 4)) != 0)
                w.write(AttachmentFlags);
            if ((flag & (1 << 5)) != 0)
                w.writeNotNullStr(_EAN);
            if ((flag & (1 << 6)) != 0)
                w.writeNotNullStr(_SupplierItemId);
            if ((flag & (1 << 7)) != 0)
                w.writeNotNullStr(_WebArg);
            if ((flag & (1 << 8)) != 0)
                Streaming.writeNum(_AlternativeItem, w);
            if ((flag & (1 << 0)) != 0)
                StreamingManager.writeDouble(_SalesPrice, w);
            if ((flag & (1 << 9)) != 0)
                w.write((byte)_Unit);
            if ((flag & (1 << 1)) != 0)
                w.write(_ItemGroup);
            if ((flag & (1 << 2)) != 0)
                w.write(_DiscountGroup);
            if ((flag & (1 << 3)) != 0)
                w.write(_Supplier);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);
            // O is the item read just before on this reader, and a clear difference bit copies the
            // value from O. The reader's previous item must therefore be the same one the writer
            // compared against.
            var O = r.clientParm2 as ProdItem;
            // This item becomes the previous one for the next read, mirroring the writer.
            r.clientParm2 = this;
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            int flag = (int)r.readNum();
            // When bit 12 is clear, the item belongs to the same catalog as the previous one.
            if ((flag & (1 << 12)) != 0)
                _ProdId = (int)r.readNum();
            else
                _ProdId = O._ProdId;
            _Item = r.readString(40);
            _Name = r.readString(150);
            if ((flag & (1 << 10)) != 0)
                _Flags = r.readByte();
            else
                _Flags = O._Flags;
            if ((flag & (1 << 11)) != 0)
                _WeblinkId = Streaming.readByteNull(r);
            else
                _WeblinkId = O._WeblinkId;
            if ((flag & (1 << 4)) != 0)
                AttachmentFlags = r.readByte();
            else
                AttachmentFlags = O.AttachmentFlags;
            // When one of the bits 5 to 8 is clear, that field is not assigned here and keeps
            // whatever value this object already holds.
            if ((flag & (1 << 5)) != 0)
                _EAN = r.readString(20);
            if ((flag & (1 << 6)) != 0)
                _SupplierItemId = r.readString(60);
            if ((flag & (1 << 7)) != 0)
                _WebArg = r.readString(60);
            if ((flag & (1 << 8)) != 0)
                _AlternativeItem = Streaming.readNum32Null(r);
            // The sales price is written with writeDouble and read back with readDoubleNull.
            if ((flag & (1 << 0)) != 0)
                _SalesPrice = Streaming.readDoubleNull(r);
            else
                _SalesPrice = O._SalesPrice;
            if ((flag & (1 << 9)) != 0)
                _Unit = (ItemUnit)r.readByte();
            else
                _Unit = O._Unit;
            if ((flag & (1 << 1)) != 0)
                _ItemGroup = r.readString();
            else
                _ItemGroup = O._ItemGroup;
            if ((flag & (1 << 2)) != 0)
                _DiscountGroup = r.readString();
            else
                _DiscountGroup = O._DiscountGroup;
            if ((flag & (1 << 3)) != 0)
                _Supplier = r.readString();
            else
                _Supplier = O._Supplier;
        }
        #region interface IRow
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        #endregion
        #endregion
    }
    #endregion
}

/*
 * Defines lookup-group entities that share one abstract base, and two order-line link records with
 * their stream formats. The group subclasses differ only in the byte returned by __DCType and the
 * type returned by BaseEntityType. That byte drives equality, hashing, ClassId, and through
 * ClassId the user-field definitions. DCOrderGroup writes and reads its fields in a fixed order
 * gated by a format version, and loadFields takes fallback values from a cached copy of the same
 * row. User fields are kept either as raw bytes or as a decoded TableFieldDataRow that is built on
 * demand. DCOrderLineSerieBatch ties an order line to a serial/batch row, and
 * DCOrderLineStorageRef carries per-line quantity, variant and warehouse data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;
using Torlatec.Common.Utility;
using static Torlatec.Script.parser;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Returning 16 gives ClassId 171 + 16 = 187. The group types in this file return 1 to 16, all
    /// distinct, so they map to class ids 172 to 187 and Equals can tell same-numbered rows of
    /// different group types apart.
    /// </summary>
    public class InvBrandGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 16; }
        /// <summary>
        /// loadFields passes this type to the record cache, so it must name the concrete class or
        /// the fallback record would come from another table.
        /// </summary>
        public Type BaseEntityType() { return typeof(InvBrandGroup); }
    }

    public class InvDiscountGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 15; }
        public Type BaseEntityType() { return typeof(InvDiscountGroup); }
    }

    public class ProductionOrderGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 14; }
        public Type BaseEntityType() { return typeof(ProductionOrderGroup); }
    }

    public class FAMCategory : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 13; }
        public Type BaseEntityType() { return typeof(FAMCategory); }
    }

    public class FAMLocation : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 12; }
        public Type BaseEntityType() { return typeof(FAMLocation); }
    }

    public class WorkInstallationGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 11; }
        public Type BaseEntityType() { return typeof(WorkInstallationGroup); }
    }

    public class DeliveryTerm : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 10; }
        public Type BaseEntityType() { return typeof(DeliveryTerm); }
    }

    public class EmployeeGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 9; }
        public Type BaseEntityType() { return typeof(EmployeeGroup); }
    }

    public class AttachmentGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 8; }
        public Type BaseEntityType() { return typeof(AttachmentGroup); }
    }

    public class NoteGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 7; }
        public Type BaseEntityType() { return typeof(NoteGroup); }
    }

    public class CrmCampaignGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 6; }
        public Type BaseEntityType() { return typeof(CrmCampaignGroup); }
    }

    public class CrmFollowUpGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 5; }
        public Type BaseEntityType() { return typeof(CrmFollowUpGroup); }
    }

    public class CrmGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 4; }
        public Type BaseEntityType() { return typeof(CrmGroup); }
    }


    public class ShipmentType : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 3; }
        public Type BaseEntityType() { return typeof(ShipmentType); }
    }

    public class CreditorOrderGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 2; }
        public Type BaseEntityType() { return typeof(CreditorOrderGroup); }
    }

    public class DebtorOrderGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 1; }
        public Type BaseEntityType() { return typeof(DebtorOrderGroup); }
    }

    /// <summary>
    /// Records with _RowNo 0 are matched only by reference. Saved records are matched by row number
    /// together with __DCType.
    /// </summary>
    [Serializable]
    public abstract class DCOrderGroup : ITableFieldData, TorlatecStreamableEntity, System.ComponentModel.INotifyPropertyChanged
    {
        const byte MAX_DCTYPE = 20;
        /// <summary>
        /// Decoded user-field row built from _CustomFields on first use. When set, it takes
        /// precedence over _CustomFields in every getter, typed setter and saveFields.
        /// </summary>
        private TableFieldDataRow userFields;
        const byte _DCType = 0;
        internal int _CompanyId;
        /// <summary>
        /// Stored as a short, so RowId narrows any int assigned to it to 16 bits.
        /// </summary>
        short _RowNo;
        /// <summary>
        /// Written and read only when the stream version is 4 or higher.
        /// </summary>
        internal byte _Flags;
        public string _Number;
        public string _Name;
        public string _Account;
        /// <summary>
        /// Raw user-field bytes as read from the stream, decoded lazily by UserField.
        /// </summary>
        byte[] _CustomFields;

        /// <summary>
        /// Copies the master's company and resets the row number to 0, so Equals treats the record
        /// as an unsaved one matched only by reference. A null master leaves both fields unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            { 
                _CompanyId = MasterEntity.CompanyId;
                _RowNo = 0;
            }
        }
        /// <summary>
        /// Base value 0; each concrete group type overrides it with its own code.
        /// </summary>
        internal virtual byte __DCType() { return 0; }

        public int RowId
        {
            get
            {
                return _RowNo;
            }
            set
            {
                _RowNo = (short)value;
            }
        }
        
        /// <summary>
        /// Same backing field as Number, but this setter raises no PropertyChanged notification.
        /// </summary>
        public string KeyStr
        {
            get { return _Number; }
            set { _Number = value; }
        }

        public string KeyName
        {
            get { return _Name; } 
        }

        /// <summary>
        /// Names the property that backs KeyStr, matching the [Key] attribute on Number.
        /// </summary>
        public string PropertyOfKeyStr
        {
            get
            {
                return "Number";
            }
        }
        
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Always reports false, and assignments are discarded.
        /// </summary>
        public bool HasNotes
        {
            get { return false; }
            set { }
        }

        public bool HasDocs
        {
            get { return false; }
            set { }
        }

        public object Attachment { get; set; }

        /// <summary>
        /// Two unsaved records (row 0) are equal only if they are the same object. Otherwise both
        /// row and type must match, so a CrmGroup (4) and a NoteGroup (7) that both have row 5 are
        /// not equal. A non-DCOrderGroup argument yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DCOrderGroup;
            if (other != null)
            {
                if (other._RowNo == 0 && _RowNo == 0)
                    return ReferenceEquals(this, other);
                return _RowNo == other._RowNo && __DCType() == other.__DCType();
            }
            else
                return ReferenceEquals(this, other);
        }
        /// <summary>
        /// Consistent with Equals, because equal records share row and type. Every unsaved record
        /// hashes to 0. A CrmGroup at row 5 gives 5 * 4 * 1024 = 20480.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowNo * __DCType() * 1024;
        }

        /// <summary>
        /// Maps a client API version to the stream format. For example, 70 gives 2, so saveFields
        /// writes no _Flags but does write custom fields only from 3 upward. Version 2 therefore
        /// carries neither.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 67)
                return 1;
            if (ClientAPIVersion < 80)
                return 2;
            if (ClientAPIVersion < 84)
                return 3;
            return 4;
        }

        /// <summary>
        /// Codes below 18 map to 171 + code, for example 1 to 172. Codes of 18 or more map to 302 +
        /// code, for example 18 to 320. The same id is used as the user-field table id.
        /// </summary>
        public int ClassId()
        {
            var cid = __DCType();
            if (cid < 18)
                return 171 + cid;
            else
                return 302 + cid;
        }

        /// <summary>
        /// The write order here must match the read order in loadFields exactly, including the
        /// version gates on _Flags (4+) and custom fields (3+).
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Number);
            w.write(_Name);
            if (SaveVersion >= 4)
                Streaming.writeNum(_Flags, w);
            w.write(_Account);
            // Saving also stamps the writer's company onto this record.
            _CompanyId = w.CompanyId;
            // If a decoded row exists, it is repacked so that edits are written. A null pack
            // result is written as a single zero byte. Without a decoded row, the original raw
            // bytes are written back unchanged.
            if (userFields != null && SaveVersion >= 3)
            {
                var manager = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (manager != null)
                {
                    w.writeBytes(manager);
                    // Released only after its bytes have been copied into the writer.
                    manager.Release();
                }
                else
                    w.writeByte0();
            }
            else if (SaveVersion >= 3)
                Streaming.writeBytes(_CustomFields, w);
        }
        /// <summary>
        /// Accepts versions 1 to 4 and hands anything else to VersionException.Exit. Fields are
        /// read in the same order saveFields writes them.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 4) VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // Uses the cached record with the same company, type and row as the source of fallback
            // values. If no cached record exists, this object's own current fields serve instead.
            var masterrecord = (DCOrderGroup)Company.GetRecordFromCache(_CompanyId, ((TorlatecBaseEntity)this).BaseEntityType(), _RowNo) ?? this;
            // The limits 20 and 40 match the StringLength attributes on Number and Name.
            _Number = Streaming.readString(r, masterrecord._Number, 20);
            _Name = Streaming.readString(r, masterrecord._Name, 40);
            if (SavedWithVersion >= 4)
                _Flags = Streaming.readByteNull(r);
            _Account = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLAccount));
            if (SavedWithVersion >= 3)
            {
                bool IsNull;
                _CustomFields = Streaming.readBytes(masterrecord._CustomFields, r, out IsNull);
                // When the stream carried null bytes and the reader is not for internal use, the
                // cached record's decoded row is reused. Otherwise the decoded row is dropped, so
                // UserField rebuilds it from the new _CustomFields.
                userFields = (IsNull && !r.InternalUse) ? masterrecord.userFields : null;
            }
        }

        /// <summary>
        /// With no decoded row and no bytes, returns null without building a row. When bytes exist,
        /// the UserField getter decodes them and caches the row.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields != null ? UserField[index] : null;
            return userFields[index];
        }
        /// <summary>
        /// Each typed getter passes the decoded row, or a freshly decoded one when bytes exist, or
        /// null when neither exists.
        /// </summary>
        public long GetUserFieldInt64(int index) { return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime GetUserFieldDateTime(int index) { return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public double GetUserFieldDouble(int index) { return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public Single GetUserFieldSingle(int index) { return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public bool GetUserFieldBoolean(int index) { return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public string GetUserFieldString(int index) { return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index); }

        /// <summary>
        /// These overloads resolve the name to an index on every call through the company's field
        /// definitions for this ClassId.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public Single GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// When no decoded row exists, a default value such as 0 is not stored unless bytes are
        /// present. SetUserFieldInt64(2, 0) on a record without custom fields therefore builds
        /// nothing, while a non-zero value creates the row through UserField.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != null || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, Single value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (value != false || _CustomFields != null) UserField.setValue(index, value);
        }
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null) UserField.setValue(index, value);
        }

        /// <summary>
        /// User-field definitions are looked up per company under ClassId, so changing __DCType
        /// would switch which definitions apply.
        /// </summary>
        public int UserFieldTableId() { return ClassId(); }
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, ClassId()); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, ClassId(), Name); }

        public object GetUserField(String Name) { return TableField.GetUserField(_CompanyId, ClassId(), UserField, Name); }
        public bool SetUserField(String Name, object value) { return TableField.SetUserField(_CompanyId, ClassId(), UserField, Name, value); }
        /// <summary>
        /// Unlike the typed setters, this always goes through UserField and builds a row even for
        /// default values.
        /// </summary>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        public Torlatec.Common.IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
        /// <summary>
        /// Replaces the decoded row outright. saveFields will then pack from these values rather
        /// than from _CustomFields.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        public TableFieldDataRow UserField
        {
            // Builds the row once from _CustomFields, which may be null, and caches it in
            // userFields.
            get { return userFields = userFields ?? new TableFieldDataRow(_CustomFields, _CompanyId, this.ClassId()); }
            set { userFields = value; }
        }

        protected DCOrderGroup() { }

        public int CompanyId
        {
            get { return this._CompanyId; }
            // Only a record whose company is still 0 accepts a new value. Later assignments are
            // ignored.
            set { if (_CompanyId == 0) _CompanyId = value; }
        }
        /// <summary>
        /// Serves as the key (KeyStr). Required, and capped at 20 characters, the same limit
        /// loadFields applies.
        /// </summary>
        [Key]
        [Display(Name = "Number", ResourceType = typeof(DCOrderGroupText))]
        [Required]
        [StringLength(20)]
        public string Number
        {
            get { return this._Number; }
            set
            {
                this._Number = value;
                this.NotifyPropertyChanged("Number");
            }
        }
        [Display(Name = "Name", ResourceType = typeof(DCOrderGroupText))]
        [StringLength(40)]
        public string Name
        {
            get { return this._Name; }
            set
            {
                this._Name = value;
                this.NotifyPropertyChanged("Name");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Returns the record itself. JsonIgnore keeps Newtonsoft.Json from following this
        /// self-reference while serializing.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields
        {
            get
            {
                return this;
            }
        }
        [Reporting]
        public CompanyClient CompanyRef
        {
            get
            {
                // Resolved through Global on every read, using the current CompanyId.
                return Global.CompanyRef(this.CompanyId);
            }
        }
    }

    /// <summary>
    /// Links one order line to one serial/batch row. SetMaster is called once with each kind of
    /// master, and MasterIsSet is true only after both row ids are non-zero.
    /// </summary>
    [Serializable]
    public class DCOrderLineSerieBatch : TorlatecChildEntity
    {
        int _CompanyId, _OrderLineRowId, _OrderRowId, _InvSerieBatchRowId;
        string _Item;
        public string _Warehouse, _Location;
        public byte _DCType;
        public double _Qty;

        public bool MasterIsSet()
        {
            return _InvSerieBatchRowId != 0 && _OrderLineRowId != 0;
        }

        public Type GetMaster()
        {
            return typeof(DCOrderLine);
        }
        /// <summary>
        /// An order-line master supplies order, line, type, item, warehouse and location. A
        /// serial/batch master supplies its row and item. _Item ends up as the value from whichever
        /// master was set last.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is DCOrderLine master)
            {
                _OrderLineRowId = master.RowId;
                _OrderRowId = master.OrderRowId;
                _DCType = master.__DCType();
                _Item = master._Item;

                _Warehouse = master._Warehouse;
                _Location = master._Location;
            }
            else if (MasterEntity is InvSerieBatch serie)
            {
                _InvSerieBatchRowId = serie.RowId;
                _Item = serie._Item;
            }
        }

        public Type BaseEntityType()
        {
            return typeof(DCOrderLineSerieBatch);
        }

        /// <summary>
        /// When the other link has no order-line row yet, only reference identity counts. Otherwise
        /// both the batch row and the line row must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DCOrderLineSerieBatch;
            if (other != null && other._OrderLineRowId != 0)
            {
                return _InvSerieBatchRowId == other._InvSerieBatchRowId &&
                    _OrderLineRowId == other._OrderLineRowId;
            }
            else
                return ReferenceEquals(this, other);
        }
        public override int GetHashCode()
        {
            return (_InvSerieBatchRowId + 1) * _OrderLineRowId;
        }

        /// <summary>
        /// Formats 2 to 4 exist. loadFields rejects anything else, so no client version maps below
        /// 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
                return 2;
            if (ClientAPIVersion < 88)
                return 3;
            return 4;
        }

        public int ClassId() { return 160; }

        /// <summary>
        /// The write order must match loadFields. Quantity is a double from version 3 upward. In
        /// older formats it is scaled by 100 before writeMoney, so 1.5 is passed as 150.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_OrderRowId);
            w.writeNum(_OrderLineRowId);
            w.writeNum(_InvSerieBatchRowId);
            w.write(_DCType);
            if (SaveVersion >= 3)
                StreamingManager.writeDouble(_Qty, w);
            else
                Streaming.writeMoney(_Qty * 100d, w);
            w.write(_Item);
            if (SaveVersion >= 4)
            {
                w.write(_Warehouse);
                w.write(_Location);
            }
            // Trailing zero byte, consumed by r.Skip(1) in loadFields.
            w.writeByte0();
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _OrderRowId = (int)r.readNum();
            _OrderLineRowId = (int)r.readNum();
            _InvSerieBatchRowId = (int)r.readNum();
            _DCType = r.readByte();
            if (SavedWithVersion >= 3)
                _Qty = StreamingManager.readDouble(r);
            else
                _Qty = Streaming.readMoney(r) / 100d;
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            if (SavedWithVersion >= 4)
            {
                // Warehouse and location exist only in version 4 streams. In older ones, both keep
                // whatever values the object already held.
                _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
                _Location = r.readString();
            }
            r.Skip(1);
        }

        public int CompanyId
        {
            get { return this._CompanyId; }
            set
            {
                if (this._CompanyId == 0)
                    this._CompanyId = value;
            }
        }
        public int OrderLineRowId { get { return _OrderLineRowId; } }
        public int OrderRowId { get { return _OrderRowId; } }
        public int InvSerieBatchRowId { get { return _InvSerieBatchRowId; } }
        public string Item { get { return _Item; } }
    }

    [Serializable]
    public class DCOrderLineStorageRef : TorlatecBaseEntity
    {
        public int _OrderNumber;
        private int _CompanyId;
        private int _OrderRowId;
        private int _OrderLineRowId;
        public OrderType _DCType;
        public byte _MoveType;
        public DateTime _LineDate;
        public DateTime _OrderDeliveryDate;
        public String _Item;
        public double _Qty, _QtyDelivered;
        public String _Variant1, _Variant2, _Variant3, _Variant4, _Variant5;
        public String _Warehouse, _Location;
        public Type BaseEntityType() { return typeof(DCOrderLineStorageRef); }

        /// <summary>
        /// Matched on the order-line row alone, so any two records with row 0 compare equal here,
        /// unlike in the other classes in this file.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DCOrderLineStorageRef;
            if (other != null)
            {
                return _OrderLineRowId == other._OrderLineRowId;
            }
            else
                return ReferenceEquals(this, other);
        }
        public override int GetHashCode()
        {
            return _OrderLineRowId;
        }

        /// <summary>
        /// Format 1 has no variant count, format 2 adds it, and format 3 adds the two dates.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77) return 1;
            if (ClientAPIVersion < 87) return 2;
            return 3;
        }
        public int ClassId() { return 223; }

        /// <summary>
        /// The write order must match loadFields. The delivery and line dates are written only in
        /// version 3.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_OrderRowId);
            w.writeNum(_OrderLineRowId);
            w.writeNum(_OrderNumber);
            w.write(_MoveType);
            if (SaveVersion >= 3)
            {
                Streaming.writeSmallDate(_OrderDeliveryDate, w);
                Streaming.writeSmallDate(_LineDate, w);
            }
            w.write((byte)_DCType);
            Streaming.writeMoney(_Qty * 100d, w);
            Streaming.writeMoney(_QtyDelivered * 100d, w);
            Streaming.writeString(_Item, w);
            // count is the highest variant slot that is not null, and every slot below it is
            // written even if null. With only _Variant3 set, count is 3 and slots 1 and 2 are
            // written as well.
            byte count;
            if (_Variant5 != null)
                count = 5;
            else if (_Variant4 != null)
                count = 4;
            else if (_Variant3 != null)
                count = 3;
            else if (_Variant2 != null)
                count = 2;
            else if (_Variant1 != null)
                count = 1;
            else
                count = 0;
            w.write(count);
            if (count >= 1)
            {
                Streaming.writeString(_Variant1, w);
                if (count >= 2)
                {
                    Streaming.writeString(_Variant2, w);
                    if (count >= 3)
                    {
                        Streaming.writeString(_Variant3, w);
                        if (count >= 4)
                        {
                            Streaming.writeString(_Variant4, w);
                            if (count >= 5)
                                Streaming.writeString(_Variant5, w);
                        }
                    }
                }
            }
            // Location is written only together with a non-empty warehouse. Otherwise a single
            // zero byte stands in for both.
            if (!string.IsNullOrEmpty(_Warehouse))
            {
                Streaming.writeString(_Warehouse, w);
                Streaming.writeString(_Location, w);
            }
            else
                w.writeByte0();
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _OrderRowId = (int)r.readNum();
            _OrderLineRowId = (int)r.readNum();
            _OrderNumber = (int)r.readNum();
            _MoveType = r.readByte();
            if (SavedWithVersion >= 3)
            {
                _OrderDeliveryDate = Streaming.readSmallDate(r);
                _LineDate = Streaming.readSmallDate(r);
            }
            _DCType = (OrderType)r.readByte();
            _Qty = r.readNum() / 10000d;
            _QtyDelivered = r.readNum() / 10000d;
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));

            // Cleared first so that slots beyond the stored count hold no values left over from
            // earlier use of this object.
            _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;
            byte count;
            // Version 1 streams carry no count byte and always hold exactly two variants.
            if (SavedWithVersion >= 2)
                count = r.readByte();
            else
                count = 2;
            if (count >= 1)
            {
                _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                if (count >= 2)
                {
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                    if (count >= 3)
                    {
                        _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                        if (count >= 4)
                        {
                            _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                            if (count >= 5)
                                _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                        }
                    }
                }
            }

            // Location is read only when a warehouse key was present, mirroring the write side.
            _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            if (_Warehouse != null)
                _Location = r.readString(_Location);
            else
                _Location = null;
        }

        public int CompanyId
        {
            get { return this._CompanyId; }
            set
            {
                if (this._CompanyId == 0)
                    this._CompanyId = value;
            }
        }
        public int OrderRowId { get { return _OrderRowId; } }
        public int OrderLineRowId { get { return _OrderLineRowId; } }
    }

    /// <summary>
    /// A project line on a project invoice, with class id 246 and type code 6, whose master type is
    /// ProjectInvoiceProposal.
    /// </summary>
    public class ProjectInvoiceProjectLine : DCOrderProjectLine
    {
        public const int CLASS_ID = 246;
        public override byte __DCType() { return 6; }

        public Type BaseEntityType() { return typeof(ProjectInvoiceProjectLine); }
        public Type GetMaster() { return typeof(ProjectInvoiceProposal); }
    }
}

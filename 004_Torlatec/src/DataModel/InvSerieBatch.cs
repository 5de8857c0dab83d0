/*
 * Holds one serial or batch record of an inventory item, with its warehouse, location, dates,
 * quantities, cost price and optional user-defined fields, and converts it to and from the binary
 * stream. Version picks a stream format from the client API level. saveFields and loadFields
 * branch on that same number, so both sides handle the same fields in the same order. SetMaster
 * fills the item key and company from a parent entity. User fields live either as raw bytes in
 * _CustomFields or as an unpacked TableFieldDataRow in userFields. The UserField property moves
 * them from the first to the second on first use, and saving packs the row back into bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Torlatec.Common;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
    public class InvSerieBatch : ITableFieldData, TorlatecChildEntity, IRowId
    {
        /// <summary>
        /// A batch counts as attached to a master once its item key has a value, which SetMaster
        /// supplies.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_Item); }
        public System.Type GetMaster() { return typeof(InvItem); }
        /// <summary>
        /// Copies the company from the master, then takes the item key from an InvItem, a
        /// DCOrderLine or an InvSerieBatchOpen, checked in that order, and resets RowId to 0. For
        /// any other master type only the company is set.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            InvItem invSer = MasterEntity as InvItem;
            if (invSer != null)
            {
                _Item = invSer._Item;
                _RowId = 0;
                return;
            }
            else
            {
                var order = MasterEntity as DCOrderLine;
                if (order != null)
                {
                    _Item = order._Item;
                    _RowId = 0;
                    return;
                }
            }
            var master = MasterEntity as InvSerieBatchOpen;
            if (master != null)
            {
                _Item = master._Item;
                _RowId = 0;
                return;
            }

        }
        /// <summary>
        /// Two batches are equal when the other one has an item key and both RowId and item match.
        /// If the other has no item key, only the same instance counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            InvSerieBatch o = obj as InvSerieBatch;
            if (o != null && Streaming.HasValue(o._Item))
                return ((_RowId == o._RowId) && (_Item == o._Item));
            else
                return (object)this == o;
        }
        /// <summary>
        /// Multiplies the item and RowId hashes, so two batches that are equal by item and RowId
        /// always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Util.GetHashCode(this._Item) * Util.GetHashCode(this._RowId);
        }
        public System.Type BaseEntityType() { return typeof(InvSerieBatch); }
        /// <summary>
        /// Maps the client API level to a stream format: 77 and above gives 5, 76 gives 4, 67 to 75
        /// gives 3, and anything lower gives 2. loadFields accepts exactly this range of 2 to 5.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 77)
                return 5;
            return ClientAPIVersion >= 76 ? 4 : (ClientAPIVersion >= 67 ? 3 : 2);
        }
        /// <summary>
        /// Table id shared by ClassId, UserFieldTableId and the user-field lookups, so user-field
        /// definitions are found under the same id as the entity.
        /// </summary>
        private const int CLASSID = 148;
        public int ClassId() { return CLASSID; }

        /// <summary>
        /// Unpacked user-field row. When set, it takes precedence over _CustomFields in every
        /// getter and in saveFields.
        /// </summary>
        private TableFieldDataRow userFields;

        int _CompanyId;
        /// <summary>
        /// The property setter only takes effect while the company is still 0, so the first
        /// non-zero company sticks. SetMaster, saveFields and loadFields write the field directly
        /// and can still change it.
        /// </summary>
        [Browsable(false)]
        public int CompanyId { get => _CompanyId; set { if (_CompanyId == 0) _CompanyId = value; } }
        int _RowId;
        [Key]
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        public byte _Flags;
        public string _Item;
        public string _Warehouse;
        public string _Location;
        public DateTime _Date;
        public DateTime _Expire;
        public string _Number;
        public string _Comment;
        public double _Qty;
        public double _QtySold;
        public double _QtyInitial;
        public double _CostPrice;
        public double _QtyMarked;
        /// <summary>
        /// Raw packed user-field bytes as read from the stream. They are set to null once UserField
        /// unpacks them into userFields.
        /// </summary>
        byte[] _CustomFields;

        /// <summary>
        /// Writes the fields in the fixed order loadFields reads them, choosing encodings by
        /// SaveVersion, with the RowId first as the primary key.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // Primary key
            w.writeNum(_RowId);

            Streaming.writeString(_Item, w);
            // With a warehouse, both warehouse and location are written. Without one, a single
            // zero byte stands in for both, and loadFields then skips reading a location.
            if (!String.IsNullOrEmpty(_Warehouse))
            {
                Streaming.writeString(_Warehouse, w);
                Streaming.writeString(_Location, w);
            }
            else
                w.writeByte0();
            // Version 5 stores quantities as doubles. Older versions store them as money values
            // counted in hundredths: 2.5 becomes 250 and reads back as 250 / 100 = 2.5, while
            // 1.234 reads back as 1.23, so digits past the second decimal are lost.
            if (SaveVersion >= 5)
            {
                StreamingManager.writeDouble(_Qty, w);
                StreamingManager.writeDouble(_QtySold, w);
            }
            else
            {
                Streaming.writeMoney((float)NumberConvert.ToLong(100d * _Qty), w);
                Streaming.writeMoney((float)NumberConvert.ToLong(100d * _QtySold), w);
            }
            Streaming.writeString(_Number, w);
            Streaming.writeString(_Comment, w);
            Streaming.writeNum(_Flags, w);
            Streaming.writeSmallDate(_Date, w);
            Streaming.writeSmallDate(_Expire, w);
            Streaming.writeMoney(_CostPrice, w);
            // The marked quantity follows the same version split. The initial quantity is written
            // from version 4 on, so a version 2 or 3 stream carries no initial quantity.
            if (SaveVersion >= 5)
            {
                StreamingManager.writeDouble(_QtyMarked, w);
                StreamingManager.writeDouble(_QtyInitial, w);
            }
            else
            {
                Streaming.writeMoney((float)NumberConvert.ToLong(100d * _QtyMarked), w);
                if (SaveVersion >= 4)
                    Streaming.writeMoney((float)NumberConvert.ToLong(100d * Util.Value(_QtyInitial)), w);
            }
            // Records the writer's company on the entity, which the user-field lookups below use
            // together with the table id.
            _CompanyId = w.CompanyId;
            // User fields exist only in version 5 streams, so older formats end here.
            if (SaveVersion < 5)
                return;
            // If the fields were unpacked, they are packed against the current field definitions,
            // those bytes are written, and the packing buffer is released. Otherwise the raw bytes
            // kept from loading are written back unchanged.
            var streamingManager = userFields?.PackFieldsInStreamingManager(UserFieldDef());
            if (streamingManager != null)
            {
                w.writeBytes(streamingManager);
                streamingManager.Release();
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Reads the fields back in the order saveFields writes them. Any version outside 2 to 5
        /// goes to VersionException.Exit before anything is read.
        /// </summary>
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Keys are read through ReadKeyStr with the referenced type: InvItem for the item and
            // InvWarehouse for the warehouse.
            _Item = (string)Streaming.ReadKeyStr(r, typeof(InvItem));
            _Warehouse = (string)Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            // A location is only present in the stream after a non-null warehouse key. With no
            // warehouse, the location is cleared to null.
            if (_Warehouse != null) 
                _Location = r.readString(_Location);
            else
            {
                _Location = null;
            }

            if (SavedWithVersion >= 5)
            {
                _Qty = StreamingManager.readDouble(r);
                _QtySold = StreamingManager.readDouble(r);
            }
            else
            {
                // Pre-version-5 quantities are stored in hundredths, so dividing by 100 restores
                // the value; for example, 250 becomes 2.5.
                _Qty = Streaming.readMoney(r) / 100d;
                _QtySold = Streaming.readMoney(r) / 100d;

            }
            // Number and comment are read with length limits of 40 and 60, with their current
            // values passed in.
            _Number = Streaming.readStringClientOrg(r, _Number, 40);
            _Comment = Streaming.readStringClientOrg(r, _Comment, 60);
            _Flags = Streaming.readByteNull(r);
            _Date = Streaming.readSmallDateNull(r);
            _Expire = Streaming.readSmallDateNull(r);
            _CostPrice = Streaming.readMoney(r);
            if (SavedWithVersion >= 5)
            {
                _QtyMarked = StreamingManager.readDouble(r);
                _QtyInitial = Streaming.readDoubleNull(r);
                bool unchanged;
                // Only version 5 carries custom-field bytes. A row unpacked earlier is dropped for
                // internal reads or when the bytes changed, so it cannot hide the newly
                // loaded bytes.
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                _QtyMarked = Streaming.readMoney(r) / 100d;
                // Version 4 added the initial quantity. For versions 2 and 3, _QtyInitial keeps
                // whatever value it had before the call.
                if (SavedWithVersion >= 4)
                    _QtyInitial = Streaming.readMoneyNull(r) / 100d;
            }
        }

        #region UserFields-handling
        /// <summary>
        /// Tries to get a user-field with a specific index. 
        /// This is used by the script-engine and shouldn't be confused with GetUserField(string Name). 
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            // Prefers the unpacked row. If only raw bytes exist, reading UserField unpacks them
            // first. With neither, it returns null.
            return userFields != null ? userFields[index] : _CustomFields != null ? UserField[index] : null;
        }
        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public long GetUserFieldInt64(int index) { return TableFieldDataRow._getInt64((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public DateTime GetUserFieldDateTime(int index) { return TableFieldDataRow._getDateTime((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public DateTime? GetUserFieldDateTimeNull(int index) { return TableFieldDataRow._getDateTimeNull((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public double GetUserFieldDouble(int index) { return TableFieldDataRow._getDouble((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public float GetUserFieldSingle(int index) { return TableFieldDataRow._getSingle((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public bool GetUserFieldBoolean(int index) { return TableFieldDataRow._getBoolean((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public string GetUserFieldString(int index) { return TableFieldDataRow._getString((TableFieldDataRow)userFields ?? (_CustomFields != null ? UserField : null), index); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Use only from generated code.
        /// </summary>
        public void SetUserFieldInt64(string Name, long value) {
            // The name-based setters resolve the name to an index with GetUserFieldIndex and defer
            // to the index-based overloads.
            SetUserFieldInt64(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldDateTime(string Name, DateTime value) { 
            SetUserFieldDateTime(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) {
            SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldDouble(string Name, double value) {
            SetUserFieldDouble(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code.  
        /// </summary>
        public void SetUserFieldSingle(string Name, float value) {
            SetUserFieldSingle(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldBoolean(string Name, bool value) {
            SetUserFieldBoolean(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code.
        /// </summary>
        public void SetUserFieldString(string Name, string value) {
            SetUserFieldString(GetUserFieldIndex(Name), value); 
        }

        /// <summary>
        /// Use only from generated code.
        /// </summary>
        public void SetUserFieldInt64(int index, long value) {
            // An existing row is written directly. Without one, a row is only created through
            // UserField when the value is non-zero or raw bytes already exist. On an entity with
            // no user fields, SetUserFieldInt64(2, 0) changes nothing, while SetUserFieldInt64(2,
            // 5) creates the row and sets index 2.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null) 
                UserField.setValue(index, value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value) {
            // Same rule as the Int64 setter, with DateTime.MinValue as the value that does not
            // create a row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null) 
                UserField.setValue(index, value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value) { 
            // Same rule, where a null value does not create a row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null) 
                UserField.setValue(index, value); 
        }


        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldDouble(int index, double value) { 
            // Same rule, where 0 does not create a row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null) 
                UserField.setValue(index, value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldSingle(int index, float value) { 
            // Same rule, where 0 does not create a row.
            if (userFields != null) 
                userFields.setValue(index, value); 
            else if (value != 0 || _CustomFields != null) 
                UserField.setValue(index, value); 
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldBoolean(int index, bool value) { 
            // Same rule, where false does not create a row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null) 
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFieldString(int index, string value) {
            // Same rule, where a null or empty string does not create a row.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public int UserFieldTableId() { return CLASSID; }

        /// <summary>
        /// Field definitions are looked up by company and table id, so the result depends on
        /// _CompanyId having been set by SetMaster, loadFields or the property.
        /// </summary>
        [NoSQL]
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }

        /// <summary>
        /// Tries to set a user-field with a specific index. 
        /// This is used by the script-engine and shouldn't be confused with SetUserField(string Name). 
        /// </summary>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        
        /// <summary>
        /// Exposes the same definitions as UserFieldDef to the script parser.
        /// </summary>
        [NoSQL]
        public IEnumerable<Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public Common.IdKey FieldUserMasterRef(int index, int TableId)
        {
            // Reads the user field at index as a string and resolves it through GetRefForceLoad to
            // a record of the given table for this company.
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public Common.IdKey FieldMasterRef (int index, Type RefType)
        {
            // Same as FieldUserMasterRef, with the referenced table given as a type.
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Use only from generated code. 
        /// </summary>
        public void SetUserFields(object[] Values) { userFields = new TableFieldDataRow(Values); _CustomFields = null; }
        /// <summary>
        /// Unpacks the raw bytes into a row on first read and then drops the bytes, so later reads
        /// and saveFields use the row. A row is created even when _CustomFields is null.
        /// </summary>
        [NoSQL]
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
            // Assigning replaces the row but leaves _CustomFields as it is.
            set { userFields = value; }
        }
        #endregion UserFields-handling
        /// <summary>
        /// Stores raw bytes without clearing userFields. While a row exists, the getters and
        /// saveFields keep using the row instead of these bytes.
        /// </summary>
        public void SetCustomField(byte[] CustomFields)
        {
            _CustomFields = CustomFields;
        }
    }
}

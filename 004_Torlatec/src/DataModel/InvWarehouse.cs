/*
 * Defines two streamable entities with company-scoped user fields: an inventory warehouse and a
 * posted production line. Each class writes its fields in saveFields and reads them back in
 * loadFields in the same order, and Version picks which fields take part from the client API
 * version. User fields are held either as packed bytes (_CustomFields) or as a parsed
 * TableFieldDataRow (userFields). Getters and setters parse the bytes on first need, and saving
 * repacks the parsed row when one exists. The warehouse also caches its locations, loaded
 * synchronously in FindLocation or asynchronously in LoadLocations, where concurrent callers share
 * one pending task.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
namespace Torlatec.DataModel
{
    /// <summary>
    /// A warehouse row that is keyed by its code string through KeyStr and stored under a short row
    /// number. Equality and hashing use that row number.
    /// </summary>
    public class InvWarehouse : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        /// <summary>
        /// This is the warehouse
        /// </summary>
        public string _Warehouse;
        /// <summary>
        /// This is the name of the warehouse
        /// </summary>
        public string _Name;
        /// <summary>
        /// Specify how this warehouse must be used
        /// </summary>
        public WarehouseType _UseFor;
        /// <summary>
        /// This specifies the sorting of the warehouse
        /// </summary>
        public int _Sorting;
        /// <summary>
        /// Parsed user-field row, built lazily from _CustomFields by UserField. When it is set,
        /// saveFields packs from it instead of writing the raw bytes.
        /// </summary>
        TableFieldDataRow userFields;
        /// Id for the Company that owns this row
        int _CompanyId;
        short _RowNo;
        /// <summary>
        /// Packed user-field bytes as read from the stream. They stay in place after parsing, so
        /// the lazy UserField getter can rebuild from them.
        /// </summary>
        byte[] _CustomFields;
        /// <summary>
        /// A null master is ignored. Otherwise the company is taken from the master and the row
        /// number is reset to 0, which makes the row compare by identity in Equals until it gets a
        /// number.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                    _RowNo = (short)0;
            }
        }
        /// <summary>
        /// The row number is kept as a short, so the setter truncates larger values. For example,
        /// 70000 is stored as 4464 (70000 − 65536).
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        /// <summary>
        /// Id of each warehouse. This will be used as  key in all relations
        /// </summary>
        public string KeyStr { get { return _Warehouse; } set { _Warehouse = value; } }
        /// <summary>
        /// name of the warehouse
        /// </summary>
        public string KeyName { get { return _Name; } }
        /// <summary>
        /// Names the property that KeyStr maps to, so callers can refer to the key column by name.
        /// </summary>
        public string PropertyOfKeyStr
        {
            get{return "Warehouse";}
        }

        /// <summary>
        /// Auto-property that saveFields and loadFields never write or read, so it does not survive
        /// streaming.
        /// </summary>
        public DateTime UpdatedAt
        {
            get;
            set;
        }

        /// <summary>
        /// Serves both as the streaming class id and as the table id under which user-field
        /// definitions and indexes are looked up.
        /// </summary>
        const int CLASSID = 132;
        /// <summary>
        /// Does the current row have notes?
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        /// <summary>
        /// Does the current row have attached documents?
        /// </summary>
        public bool HasDocs { get { return false; } set {} }
        /// <summary>
        /// Free slot for callers. It is not streamed.
        /// </summary>
        public object Attachment { get; set; }
        public Type BaseEntityType() { return typeof(InvWarehouse); }
        /// <summary>
        /// If either row has a nonzero row number, the numbers decide. For example, a stored row 5
        /// against an unsaved row 0 gives 5 == 0, which is false. Two unsaved rows are equal only
        /// when they are the same instance, which keeps this consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as InvWarehouse;
            // Normal database entries have RowId != 0
            if (other != null && ((other._RowNo != 0) || (_RowNo != 0)))
                return _RowNo == other._RowNo;

            return (object)this == other; // By Identity
        }
        public override int GetHashCode() { return _RowNo; }
        /// <summary>
        /// Maps the client API version to a save format: below 68 gives 1, 68 to 76 gives 2, and 77
        /// or more gives 3. For example, client 70 gets version 2, which writes _Sorting but no
        /// user fields.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
            {
                if (ClientAPIVersion < 68)
                    return 1;

            return 2;
            }

            return 3;

        }
        public int ClassId() { return CLASSID; }
        /// <summary>
        /// Write order is row id, code, name, usage byte, then sorting from version 2 and user
        /// fields from version 3. loadFields reads in exactly this order, so any new field must be
        /// added at the same point in both methods under a new version.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The row id goes first because loadFields needs it before anything else to look up
            // the cached copy of this row.
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Warehouse, w);
            Streaming.writeString(_Name, w);
            w.write((byte)_UseFor);
            if (SaveVersion >= 2)
                Streaming.writeNum(_Sorting, w);
            // The entity adopts the writer's company id, so the user-field definitions fetched
            // below belong to that company.
            _CompanyId = w.CompanyId;
            // From version 3 on, a parsed row is repacked against the current field definitions.
            // If packing yields nothing, a single zero byte is written in place of the bytes.
            // Without a parsed row, the stored bytes are written as they are.
            if (SaveVersion >= 3 && userFields != null)
            {
                var msMemoryRef = userFields.PackFieldsInStreamingManager(this.UserFieldDef());
                if (msMemoryRef != null)
                {
                    w.writeBytes(msMemoryRef);
                    // The packed buffer is released only after its bytes have been copied to the
                    // writer.
                    msMemoryRef.Release();
                }
                else
                    w.writeByte0();
            }
            else if (SaveVersion >= 3)
                Streaming.writeBytes(_CustomFields, w);
        }
        /// <summary>
        /// Reads the fields in the order saveFields wrote them. The cached row with the same
        /// company and row number supplies the default values passed to the string and byte
        /// readers.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            switch (SavedWithVersion)
            {
                default:
                    // Versions other than 1 to 3 are handed to VersionException.Exit. The three
                    // known versions fall through to the shared reading code below.
                    Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
                    break;
                case 1:
                case 2:
                case 3:
                    break;
            }
            // The company must be set before the cache lookup, because cached records are looked
            // up per company.
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // Falls back to this instance when the cache holds no row with this number, so the
            // defaults are then the row's own current values.
            var defval = (InvWarehouse)Company.GetRecordFromCache(_CompanyId, typeof(InvWarehouse), _RowNo) ?? this;
            _Warehouse = Streaming.readString(r, defval._Warehouse, 10);
            _Name = Streaming.readString(r, defval._Name, 40);
            // The usage byte is cast straight to WarehouseType with no range check.
            _UseFor = (WarehouseType)r.readByte();
            if (SavedWithVersion >= 2)
                _Sorting = Streaming.readNum16Null(r);
            if (SavedWithVersion >= 3)
            {
                bool unchanged;
                // The cached row's bytes are passed in as the default, and the reader reports
                // through unchanged whether the result equals them.
                _CustomFields = Streaming.readBytes(defval._CustomFields, r, out unchanged);
                // When the reader reports unchanged and the read is not internal, the parsed
                // user fields of the cached row are kept. Otherwise any parsed row is dropped, so
                // the next access reparses _CustomFields.
                if (unchanged && !r.InternalUse)
                    userFields = defval.userFields;
                else
                    userFields = null;
            }
        }
        /// <summary>
        /// Returns null without creating a parsed row when no packed bytes exist. Otherwise it
        /// reads through UserField, which parses the bytes on first use.
        /// </summary>
        public object GetUserFieldIdx(int index) 
        {
            if (userFields == null)
                return (_CustomFields == null) ? null : UserField[index];
            return userFields[index];
        }
        /// <summary>
        /// Typed getters prefer the parsed row. Only when that is absent and packed bytes exist do
        /// they go through UserField, which parses and caches the row.
        /// </summary>
        public long GetUserFieldInt64(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getInt64(index); }
        public DateTime GetUserFieldDateTime(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getDateTime(index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getDateTimeNull(index); }
        public double GetUserFieldDouble(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getDouble(index); }
        public float GetUserFieldSingle(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getSingle(index); }
        public bool GetUserFieldBoolean(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getBoolean(index); }
        public string GetUserFieldString(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getString(index); }
        /// <summary>
        /// Name-based getters resolve the name to an index through this company's field definitions
        /// for CLASSID, then delegate to the index overloads.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Name-based setters resolve the index in the same way as the getters, then delegate to
        /// the index overloads below.
        /// </summary>
        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }
        
        /// <summary>
        /// When no parsed row or bytes exist and the value is the type's default (0, MinValue,
        /// null, false or empty string), the setter does nothing. That avoids creating an empty
        /// row. For example, SetUserFieldInt64(2, 0) on a fresh row leaves both fields null.
        /// </summary>
        public void SetUserFieldInt64(int index, long value) { if (userFields != null) userFields.setValue(index, value); else if (value != 0 || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldDateTime(int index, DateTime value) { if (userFields != null) userFields.setValue(index, value); else if (value != DateTime.MinValue || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldDateTimeNull(int index, DateTime? value) { if (userFields != null) userFields.setValue(index, value); else if (value != null || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldDouble(int index, double value) { if (userFields != null) userFields.setValue(index, value); else if (value != 0 || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldSingle(int index, float value) { if (userFields != null) userFields.setValue(index, value); else if (value != 0 || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldBoolean(int index, bool value) { if (userFields != null) userFields.setValue(index, value); else if (value || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldString(int index, string value) { if (userFields != null) userFields.setValue(index, value); else if (!string.IsNullOrEmpty(value) || _CustomFields != null) UserField.setValue(index, value); }

        public int UserFieldTableId() { return CLASSID; }
        /// <summary>
        /// Definitions come from the row's company, so _CompanyId must be set before packing or
        /// resolving names.
        /// </summary>
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name); }
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value); }
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        /// <summary>
        /// Exposes the field definitions, not the field values.
        /// </summary>
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <summary>
        /// Treats the user field at the index as a key string and resolves it to a record of the
        /// given table, loading it if needed.
        /// </summary>
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId) { return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index)); }
        public Torlatec.Common.IdKey FieldMasterRef(int index, Type RefType) { return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index)); }
        /// <summary>
        /// Replaces the parsed row outright. _CustomFields is left as it is, but saveFields packs
        /// from the new row because it takes precedence.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        public TableFieldDataRow UserField
        {
            // The lazy parse keeps _CustomFields, so later code that checks for bytes still sees
            // them.
            get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID)); }
            set { userFields = value; }
        }

        /// Id for the Company the current row belongs to
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// Null means locations have not been loaded. Once set, it holds the array sorted by
        /// KeyStr.
        /// </summary>
        IEnumerable<InvLocationClient> _Locations;
        public IEnumerable<InvLocationClient> Locations { get { return _Locations; } set { _Locations = value; } }
        /// <summary>
        /// Non-null only while an asynchronous load started by LoadLocations is pending.
        /// </summary>
        TaskCompletionSource<IEnumerable<InvLocationClient>> tcs;

        public bool IsLoading()
        {
            return tcs != null;
        }

        /// <summary>
        /// Loads the warehouse's locations synchronously on first call, then looks up Id in the
        /// sorted array. It returns null when the id is not found or nothing could be loaded.
        /// </summary>
        public InvLocationClient FindLocation(string Id)
        {
            if (_Locations == null)
            {
                var comp = Company.Get(_CompanyId);
                // If the company is not in the cache or there is no global session, _Locations
                // stays null and a later call tries the query again.
                if (comp != null && Session.GlobalSession != null)
                {
                    var locattype = comp.CreateUserType<InvLocationClient>();
                    var api = new QueryAPI(Session.GlobalSession, comp);
                    var loccs = api.QuerySync <InvLocationClient>(locattype, new InvWarehouse[] { this }, null);
                    _Locations = loccs;
                    // Sorting with KeyStrSorter puts the array in the KeyStr order that
                    // SQLCache.Find is used with below.
                    if (loccs != null)
                        Array.Sort(loccs, SQLCache.KeyStrSorter);
                }
            }
            // The cast succeeds only when _Locations holds an array. Any other IEnumerable
            // assigned through Locations makes the lookup return null.
            var locarr = _Locations as IdKey[];
            if (locarr != null)
            {
                var ix = SQLCache.Find(Id, locarr, locarr.Length);
                if (ix >= 0)
                    return (InvLocationClient)locarr[ix];
            }
            return null;
        }
        /// <summary>
        /// Returns the cached locations as an already completed task. Otherwise it starts one
        /// query, and callers that arrive while it runs get the same task.
        /// </summary>
        public Task<IEnumerable<InvLocationClient>> LoadLocations(QueryAPI qapi)
        {
            // Reads the field once into a local, so the check and the returned task refer to the
            // same source even if the field changes.
            var tcs = this.tcs;
            if (tcs != null)
                return tcs.Task;
            tcs = new TaskCompletionSource<IEnumerable<InvLocationClient>>();
            // A completed source for cached data is not stored in the field, so IsLoading stays
            // false.
            if (_Locations != null)
                tcs.TrySetResult(_Locations);
            else
            {
                // Published before the query starts so that concurrent calls and IsLoading see the
                // pending load.
                this.tcs = tcs;
                var locattype = qapi.CompanyEntity.CreateUserType<InvLocationClient>();
                qapi.Query<InvLocationClient>(locattype, new InvWarehouse[] { this }, null).ContinueWith((r) =>
                {
                    // On fault or cancel the field is cleared before the task completes, so the
                    // next call starts a fresh query instead of reusing the failed one. Faults
                    // pass on the query's inner exceptions.
                    if (r.IsFaulted || r.IsCanceled)
                    {
                        this.tcs = null;
                        if (r.IsFaulted)
                            tcs.TrySetException(r.Exception.InnerExceptions);
                        else
                            tcs.TrySetCanceled();
                        return;
                    }
                    var locs = r.Result;
                    if (locs != null)
                        Array.Sort(locs, SQLCache.KeyStrSorter);
                    // The sorted result is stored before the pending marker is cleared and the
                    // task completed, so anyone who sees the load finish also finds _Locations
                    // filled.
                    _Locations = locs;
                    this.tcs = null;
                    tcs.TrySetResult(locs);
                });
            }
            return tcs.Task;
        }
    }

    /// <summary>
    /// A posted production line identified by its line number. It carries quantity, item, debtor
    /// account and project, and can carry an attached inventory transaction that is streamed after
    /// the user fields.
    /// </summary>
    public class ProductionPosted : TorlatecBaseEntity, TorlatecStreamableEntity, ITableFieldData, IRowId
    {
        /// <summary>
        /// Used as the streaming class id only. User-field definitions for this class are looked up
        /// under table id 205.
        /// </summary>
        public const int CLASS_ID = 222;


        public DateTime _Date;
        public int _LineNumber;
        /// <summary>
        /// This is the order number saved
        /// </summary>
        public int _OrderNumber;
        public int _JournalPostedId;
        public int _Voucher;
        public int _RelatedOrder;
        public string _BatchNumber;
        public double _Qty;
        public string _Item;
        /// <summary>
        /// Refers to a debtor account
        /// </summary>
        public string _Account;
        public string _Project;
        public string _Remark;

        /// <summary>
        /// Optional transaction that is streamed inline. loadFields always replaces it with a new
        /// instance.
        /// </summary>
        public InvTransClient Trans;
        /// <summary>
        /// Copies only the company id. The line number is not changed.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
        }
        /// <summary>
        /// Read-only: the line number can be set only through _LineNumber or by loading.
        /// </summary>
        public int RowId { get { return _LineNumber; } }
        public Type BaseEntityType() { return typeof(ProductionPosted); }
        public override bool Equals(object obj)
        {
            var other = obj as ProductionPosted;
            // Normal database entries have RowId != 0
            if (other != null && ((other._LineNumber != 0) && (_LineNumber != 0)))
                return _LineNumber == other._LineNumber;

            return (object)this == other; // By Identity
        }
        public override int GetHashCode() { return _LineNumber; }
        /// <summary>
        /// Below 75 gives 1, 75 to 76 gives 2, 77 to 83 gives 3, and 84 or more gives 4. For
        /// example, client 80 gets version 3, which writes the batch number but not project or
        /// related order.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
            {
                if (ClientAPIVersion < 77)
                {
                    if (ClientAPIVersion < 75)
                        return 1;
                    return 2;
                }

            return 3;
            }

            return 4;

        }
        public int ClassId() { return CLASS_ID; }
        /// <summary>
        /// Write order is the four numbers, a filler byte before version 3, date, remark, quantity
        /// (and batch from version 3), item, account, then project and related order from version
        /// 4, then user fields and the transaction block. loadFields mirrors this order.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_LineNumber);
            w.writeNum(_OrderNumber);
            w.writeNum(_JournalPostedId);
            w.writeNum(_Voucher);
            // Formats before version 3 keep one extra value at this position, which loadFields
            // reads and discards.
            if (SaveVersion < 3)
                w.writeByte0(); 
            Streaming.writeSmallDate(_Date, w);
            Streaming.writeString(_Remark, w);
            // Quantity encoding depends on version. Version 3 and later use
            // StreamingManager.writeDouble followed by the batch number, version 2 writes a raw
            // double, and version 1 scales by 100 to a whole number. For example, 2.5 is stored as
            // 250.
            if (SaveVersion >= 3)
            {
                StreamingManager.writeDouble(_Qty, w);
                Streaming.writeString(_BatchNumber, w);
            }
            else if (SaveVersion >= 2)
                w.write((double)_Qty);
            else
                Streaming.writeMoney((float)Torlatec.Common.Utility.NumberConvert.ToLong(_Qty * 100), w);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_Account, w);
            // Project and related order exist only in version 4 streams.
            if (SaveVersion >= 4)
            {
                Streaming.writeString(_Project, w);
                Streaming.writeNum(_RelatedOrder, w);
            }
            _CompanyId = w.CompanyId;
            // User fields are written in every version. A parsed row is repacked, and if packing
            // yields nothing, whatever _CustomFields currently holds is written instead.
            if (userFields != null)
            {
                var msMemoryRef = userFields.PackFieldsInStreamingManager(this.UserFieldDef());
                if (msMemoryRef != null)
                {
                    w.writeBytes(msMemoryRef);
                    msMemoryRef.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
            else
                Streaming.writeBytes(_CustomFields, w);
            
            // A flag byte tells loadFields whether a transaction follows. It is 1 only when Trans
            // exists and has a nonzero line number.
            if (Trans != null && Trans._LineNumber != 0)
            {
                w.writeByte(1);
                // The transaction's format is fixed by asking it for its version at API level 88,
                // and loadFields asks the same way to read it back.
                var savever = Trans.Version(88);
                Trans.saveFields(w, savever);
            }
            else
                w.writeByte0();
        }
        /// <summary>
        /// Versions 1 to 4 are accepted. Each optional field is read under the same version test
        /// that saveFields used to write it.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            switch (SavedWithVersion)
            {
                default:
                    Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    break;
            }
            _CompanyId = r.CompanyId;
            _LineNumber = (int)r.readNum();
            _OrderNumber = (int)r.readNum();
            _JournalPostedId = (int)r.readNum();
            _Voucher = (int)r.readNum();
            if (SavedWithVersion < 3)
                r.readNum();
            _Date = Streaming.readSmallDate(r);
            _Remark = r.readString();
            // The version 1 branch reverses the scaling, so a stored 250 becomes 250 / 100d = 2.5.
            if (SavedWithVersion >= 3)
            {
                _Qty = StreamingManager.readDouble(r);
                _BatchNumber = r.readString();
            }
            else if (SavedWithVersion >= 2)
                _Qty = r.readDouble();
            else
                _Qty = Torlatec.Common.StreamingManager.readNum(r) / 100d;

            // Item and account are read as key strings tied to the InvItem and Debtor types.
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
            if (SavedWithVersion >= 4)
            {
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
                // Read only from version 4 streams. Older streams leave _RelatedOrder unchanged.
                _RelatedOrder = Streaming.readNum32Null(r);
            }
            // A new transaction is created on every load, even when the stream has none, so Trans
            // is never null after loading.
            Trans = new InvTransClient();
            bool unchanged;
            // The row's previous bytes are the default here, whereas the warehouse uses a cached
            // row's bytes. The parsed row is kept only when the bytes are unchanged and the read
            // is not internal.
            _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
            // Internal reads, or changed bytes, drop the parsed row so it is
            // rebuilt from the new bytes.
            if (r.InternalUse || !unchanged)
                userFields = null;
            // The flag byte written by saveFields decides whether a transaction body follows.
            if (r.readByte() != 0)
            {
                var savever = Trans.Version(88);
                Trans.loadFields(r, savever);
            }
        }

        /// <summary>
        /// Parsed user fields. Once they exist, _CustomFields is cleared, so this becomes the only
        /// copy of the values.
        /// </summary>
        TableFieldDataRow userFields;
        /// Id for the Company that owns this row
        int _CompanyId;
        byte[] _CustomFields;
        /// <summary>
        /// Returns null without parsing when there are no bytes and no parsed row.
        /// </summary>
        public object GetUserFieldIdx(int index) 
        {
            if (userFields == null)
                return (_CustomFields == null) ? null : UserField[index];
            return userFields[index];
        }
        /// <summary>
        /// Typed getters first use the parsed row, and otherwise parse through UserField only when
        /// bytes exist.
        /// </summary>
        public long GetUserFieldInt64(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getInt64(index); }
        public DateTime GetUserFieldDateTime(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getDateTime(index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getDateTimeNull(index); }
        public double GetUserFieldDouble(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getDouble(index); }
        public float GetUserFieldSingle(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getSingle(index); }
        public bool GetUserFieldBoolean(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getBoolean(index); }
        public string GetUserFieldString(int index) { return (userFields ?? (_CustomFields == null ? null : UserField))._getString(index); }
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        /// <summary>
        /// Name-based setters resolve the index under table id 205 and delegate to the index
        /// overloads.
        /// </summary>
        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }
        
        /// <summary>
        /// As in the warehouse, setting a default value on a row with no parsed fields and no bytes
        /// does nothing.
        /// </summary>
        public void SetUserFieldInt64(int index, long value) { if (userFields != null) userFields.setValue(index, value); else if (value != 0 || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldDateTime(int index, DateTime value) { if (userFields != null) userFields.setValue(index, value); else if (value != DateTime.MinValue || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldDateTimeNull(int index, DateTime? value) { if (userFields != null) userFields.setValue(index, value); else if (value != null || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldDouble(int index, double value) { if (userFields != null) userFields.setValue(index, value); else if (value != 0 || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldSingle(int index, float value) { if (userFields != null) userFields.setValue(index, value); else if (value != 0 || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldBoolean(int index, bool value) { if (userFields != null) userFields.setValue(index, value); else if (value || _CustomFields != null) UserField.setValue(index, value); }
        public void SetUserFieldString(int index, string value) { if (userFields != null) userFields.setValue(index, value); else if (!string.IsNullOrEmpty(value) || _CustomFields != null) UserField.setValue(index, value); }

        /// <summary>
        /// User-field definitions, names and lookups all use table id 205, not CLASS_ID.
        /// </summary>
        public int UserFieldTableId() { return 205; }
        public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, 205); }
        public int GetUserFieldIndex(string Name) { return TableField.GetUserFieldIndex(_CompanyId, 205, Name); }
        public object GetUserField(string Name) { return TableField.GetUserField(_CompanyId, 205, UserField, Name); }
        public bool SetUserField(string Name, object value) { return TableField.SetUserField(_CompanyId, 205, UserField, Name, value); }
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId) { return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index)); }
        public Torlatec.Common.IdKey FieldMasterRef(int index, Type RefType) { return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index)); }
        /// <summary>
        /// The new row becomes the only copy of the values, so the old bytes are dropped.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }
        /// <summary>
        /// Parsing moves the data out of _CustomFields and then clears it. From then on, a save
        /// that gets nothing from packing writes null bytes instead of the original ones.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, 205);
                    _CustomFields = null;
                }
                return userFields;
            }
            set { userFields = value; }
        }

        /// Id for the Company the current row belongs to
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

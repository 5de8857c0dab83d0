/*
 * Holds one company's record and the shared per-company state that client code looks up by company
 * id. A static registry of weak references, keyed by row id, has a last-used shortcut, so Get and
 * the static cache routes find a company only after AddCompany has registered it. Each instance
 * keeps row caches per entity type and per user table, loaded once through the query API while
 * concurrent callers share one pending TaskCompletionSource. It also keeps a weak byte cache for
 * attachments, user-defined field access, and feature switches packed into bit fields. Binary
 * save/load must write and read fields in the same order, and payment reference strings get check
 * digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using Torlatec.API.System;
using static Torlatec.Script.parser;
using Torlatec.Common.User;
using Torlatec.ClientTools;
using Torlatec.API.Service;
using System.Threading.Tasks;
using Torlatec.ClientTools.Util;

namespace Torlatec.DataModel
{
    /// <summary>
    /// The company entity, which also acts as the owner of all client-side caches for that company.
    /// Two instances are equal when they carry the same non-zero row id, so a fresh instance read
    /// from the server can stand in for the registered one in equality checks.
    /// </summary>
    public class Company : IdKey, ITableFieldData
    {
        public const int CLASS_ID = 1;
        /// <summary>
        /// Class ids compared against a record's ClassId() to detect user-defined table rows and
        /// table transaction rows, which need special cache keys and special TableValue class ids.
        /// </summary>
        const int USERTABLE_CLASS_ID = 61;
        const int TABLETRANS_CLASS_ID = 400;

        #region CachedAndUserFields

        /// <summary>
        /// Most recently registered or fetched company, shared by all threads. Get checks it before
        /// the dictionary, and GetGlobalCompanyId falls back to it when the calling thread has not
        /// set a company.
        /// </summary>
        internal static Company LastCompany;
        /// <summary>
        /// When set, cache loads for a user-extended type are stored under the type's base entity
        /// type, so the base type and its extension share one cache entry.
        /// </summary>
        static public bool SaveCacheOnBaseType;
        /// <summary>
        /// Registry of companies by row id. Weak references let a company be collected once no
        /// other code holds it, so a lookup can find an entry whose target is already gone.
        /// </summary>
        static Dictionary<int, WeakReference> WfCompanies;

        /// <summary>
        /// Creates the registry the first time it is called. Later calls leave the existing
        /// dictionary, and its entries, untouched.
        /// </summary>
        public static void Init(bool UseWeekReferenceForCompanyCache)
        {
            if (WfCompanies == null)
                WfCompanies = new Dictionary<int, WeakReference>();
        }

        /// <summary>
        /// Registers a company and returns the instance to use from now on, which is always the
        /// argument. If a different live instance is already registered for the same id, its table
        /// caches, logo and document cache move onto the new instance before the weak reference is
        /// pointed at it, so loaded data survives a re-read of the company.
        /// </summary>
        internal static Company AddCompany(Company Comp)
        {
            WeakReference wc;
            // The lookup runs without the lock. The lock below only guards the add path, where a
            // second thread could otherwise insert the same key and make Add throw.
            if (WfCompanies.TryGetValue(Comp._RowId, out wc))
            {
                var comp = (Company)wc.Target;
                if (comp == Comp)
                {
                    LastCompany = comp;
                    return comp;
                }
                // The old instance may have been collected, in which case there is nothing to
                // carry over and the new instance starts with its own empty caches.
                if (comp != null)
                {
                    if (comp.StandardTableCache != null)
                        Comp.StandardTableCache = comp.StandardTableCache;
                    if (comp.UserTableCache != null)
                        Comp.UserTableCache = comp.UserTableCache;
                    if (comp.Logo != null)
                        Comp.Logo = comp.Logo;
                    if (comp._docCache != null)
                        Comp._docCache = comp._docCache;
                }
                // Reuses the existing weak reference instead of replacing the dictionary entry, so
                // readers holding the reference see the new target.
                wc.Target = Comp;
            }
            else
            {
                // Double-checked inside the lock. If another thread added the id in between, this
                // instance is not stored and does not get EmptyRows, but it still becomes
                // LastCompany below.
                lock (WfCompanies)
                {
                    if (!WfCompanies.ContainsKey(Comp._RowId))
                    {
                        // EmptyRows is created only when a company is first registered. An
                        // instance that only replaces the target of an existing entry keeps
                        // whatever EmptyRows it already had.
                        Comp.EmptyRows = new Dictionary<Type, IdKey>();
                        wc = new WeakReference(Comp);
                        WfCompanies.Add(Comp._RowId, wc);
                    }
                }
            }
            // Every successful registration becomes the fast-path company for Get and
            // GetGlobalCompanyId.
            LastCompany = Comp;
            return Comp;
        }

        public void SetGlobalCompanyId()
        {
            SetGlobalCompanyId(this.CompanyId);
        }

        /// <summary>
        /// Each thread has its own copy. It starts at 0 on a new thread, which GetGlobalCompanyId
        /// treats as unset.
        /// </summary>
        [ThreadStatic]
        static int GlobalCompanyId; // Global CompanyId in current thread

        public static void SetGlobalCompanyId(int CompanyId)
        {
            GlobalCompanyId = CompanyId;
        }

        /// <summary>
        /// Very fast way to get companyId, but no guarrantety as GlobalCompanyId might have been set
        /// to some other company, so only use this to clear cache where the last used is the correct company
        /// </summary>
        public static int GetGlobalCompanyId()
        {
            // Order of preference: the value this thread set, then the process-wide last company,
            // then 0 when neither is available.
            var lastCompany = GlobalCompanyId;   // threadstatic and faster way to get last company
            if (lastCompany != 0)
                return lastCompany;
            var comp = LastCompany;
            if (comp != null)
                return comp.CompanyId;
            return 0;
        }

        /// <summary>
        /// This is a rapid way to get a company in C#
        /// </summary>
        public static Company Get(int CompanyId)
        {
            // Fast path: repeated lookups for the same company skip the dictionary and the
            // weak-reference dereference.
            var comp = LastCompany;
            if (comp != null && comp._RowId == CompanyId)
                return comp;
            WeakReference wr;
            // A found reference whose target was collected counts as not found, so the method
            // returns null rather than reloading.
            if (WfCompanies.TryGetValue(CompanyId, out wr))
            {
                comp = (Company)wr.Target;
                if (comp != null)
                {
                    LastCompany = comp;
                    return comp;
                }
            }
            return null;
        }

        #region Attachment
        /// <summary>
        /// No attachment is kept on the company row. Reads always give null and writes are
        /// discarded.
        /// </summary>
        public object Attachment
        {
            get { return null; }
            set { }
        }

        #endregion

        #region plugin data
        Dictionary<string, object> _FreePluginData;
        /// <summary>
        /// Created on first read, so reading PluginData always allocates the dictionary, while
        /// HasPluginData checks for it without creating it.
        /// </summary>
        public Dictionary<string, object> PluginData
        {
            get { return _FreePluginData ?? (_FreePluginData = new Dictionary<string, object>()); }
        }

        /// <summary>
        /// Replaces the whole dictionary, including with null, which makes HasPluginData false
        /// again until PluginData is next read.
        /// </summary>
        public void SetPluginData(Dictionary<string, object> value)
        {
            _FreePluginData = value;
        }

        public bool HasPluginData
        {
            get { return (_FreePluginData != null); }
        }
        #endregion

        #region AD
        /// <summary>
        /// Directory-control settings, filled inside the assembly and exposed read-only through the
        /// properties below.
        /// </summary>
        internal bool _HasADControl;
        internal Guid _ADClientId;
        internal Guid _ADTenantId;
        public bool HasADControl { get { return _HasADControl; } }
        public Guid ADClientId { get { return _ADClientId; } }
        public Guid ADTenantId { get { return _ADTenantId; } }
        #endregion

        #region caches
        /// <summary>
        /// Caches and lists that callers assign and read directly. This class does not load or
        /// clear them itself.
        /// </summary>
        public List<int> ControlAccessList;

        public IRowIdCache<DebtorInvoiceClient> DebtorInvoices;
        public IRowIdCache<CreditorInvoiceClient> CreditorInvoices;
        public IRowIdCache<ProductionPostedClient> ProductionsPosted;
        public IRowIdCache<GLDailyJournalPostedClient> GLPosted;

        /// <summary>
        /// Per-type placeholder rows, created only when AddCompany first registers this instance.
        /// </summary>
        internal Dictionary<Type, IdKey> EmptyRows;
        /// <summary>
        /// Entity type to table cache. Locked when entries are added or removed, but several
        /// readers (GetCache, HasCache and the static routes) look it up without the lock.
        /// </summary>
        Dictionary<Type, TableCache> StandardTableCache;
        /// <summary>
        /// User-defined table number to table cache, with the same load protocol as
        /// StandardTableCache. UpdateCache recreates it if it has been set to null.
        /// </summary>
        Dictionary<int, TableCache> UserTableCache = new Dictionary<int, TableCache>();

        /// <summary>
        /// Attachment bytes keyed by attachment identity, held weakly so unused documents can be
        /// collected. The dictionary is also the lock object for group reads in AttachmentLoad.
        /// </summary>
        Dictionary<GlobalRowId, WeakReference> _docCache;

        /// <summary>
        /// Lazily creates the document dictionary. Cache getters read _docCache directly instead,
        /// so a read never creates it.
        /// </summary>
        Dictionary<GlobalRowId, WeakReference> DocCache
        {
            get { return _docCache ?? (_docCache = new Dictionary<GlobalRowId, WeakReference>()); }
        }

        /// <summary>
        /// Key for the attachment cache. Equality uses only RowId and TableRowId. The other fields
        /// carry the attachment's metadata, so AttachmentCacheGet can restore it from the stored
        /// key.
        /// </summary>
        class GlobalRowId
        {
            public int RowId, TableRowId;
            public string Comments, UserName, Url;
            public DateTime Created;
            public bool IsEmpty;
            public FileextensionsTypes DocumentType;
            /// <summary>
            /// Takes a snapshot of the attachment's metadata when the key is built. Later changes
            /// to the attachment do not reach an already stored key.
            /// </summary>
            public GlobalRowId(TableAddOnData doc)
            {
                this.RowId = doc._RowId;
                this.DocumentType = doc._DocumentType;
                this.TableRowId = doc._TableRowId;
                this.Comments = doc._Text;
                this.UserName = doc._UserName;
                this.Url = doc._Url;
                this.Created = doc._Created;
                this.IsEmpty = doc.IsEmpty;
            }

            /// <summary>
            /// Casts without a type check, so the key must only be compared with other GlobalRowId
            /// instances, which is all the dictionary does.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = (GlobalRowId)obj;
                return this.RowId == other.RowId && this.TableRowId == other.TableRowId;
            }

            /// <summary>
            /// Equal keys give equal products, which the hash contract requires. Keys such as (2,3)
            /// and (3,2) share a hash bucket, but Equals still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return RowId * TableRowId;
            }
        }

        /// <summary>
        /// Copies the field into a local first, so a concurrent swap of _docCache cannot turn the
        /// null check and the lock into two different objects.
        /// </summary>
        public void DocumentCacheClear()
        {
            var tmp = _docCache;
            if (tmp != null)
            {
                lock (tmp)
                {
                    tmp.Clear();
                }
            }
        }

        /// <summary>
        /// Removes by identity only. The metadata in the temporary key does not matter for the
        /// match.
        /// </summary>
        public void AttachmentCacheDelete(TableAddOnData p)
        {
            var tmp = _docCache;
            if (tmp != null)
            {
                lock (tmp)
                {
                    tmp.Remove(new GlobalRowId(p));
                }
            }
        }
        /// <summary>
        /// Fills the attachment from the cache and returns true when usable data is there. The
        /// bytes come from the weak target, and the metadata comes from the stored key, because the
        /// lookup key only carries the caller's own metadata.
        /// </summary>
        public bool AttachmentCacheGet(TableAddOnData p)
        {
            var tmp = _docCache;
            if (tmp != null)
            {
                lock (tmp)
                {
                    WeakReference wc;
                    if (tmp.TryGetValue(new GlobalRowId(p), out wc))
                    {
                        // The target is null once the garbage collector has reclaimed the bytes,
                        // so a hit can still yield no data.
                        var data = (byte[])wc.Target;
                        p._Data = data;
                        // Dictionary lookup gives only the value, so the keys are scanned for the
                        // stored key object to read back the metadata saved with the first
                        // insertion.
                        foreach (var rec in tmp.Keys)
                        {
                            if (rec.RowId == p._RowId && rec.TableRowId == p._TableRowId)
                            {
                                p._DocumentType = rec.DocumentType;
                                p._Created = rec.Created;
                                p._Text = rec.Comments;
                                p._UserName = rec.UserName;
                                p._Url = rec.Url;
                                p.IsEmpty = rec.IsEmpty;
                                break;
                            }
                        }
                        // An empty attachment or a web URL needs no bytes, so either one counts as
                        // a hit even when the data is null.
                        if (data != null || p.IsEmpty || p.IsWebUrl)
                            return true;
                        // The bytes were collected and nothing else makes the entry usable, so the
                        // stale entry is dropped and the caller reloads.
                        tmp.Remove(new GlobalRowId(p));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Caches an attachment's bytes weakly. Rows without both ids are skipped because they
        /// cannot form a stable key. When the key already exists, only the weak target is replaced.
        /// The stored key, and so the metadata AttachmentCacheGet copies back, stays as it was
        /// first added.
        /// </summary>
        public void AttachmentCacheSet(TableAddOnData p)
        {
            if (p._RowId == 0 || p._TableRowId == 0)
                return;
            var tmp = DocCache;
            lock (tmp)
            {
                WeakReference wc;
                var key = new GlobalRowId(p);
                // Updating the existing WeakReference in place avoids allocating a new one for
                // every reload of the same attachment.
                if (tmp.TryGetValue(key, out wc))
                {
                    wc.Target = p._Data;
                }
                else
                {
                    tmp.Add(key, new WeakReference(p._Data));
                }
            }
        }

        /// <summary>
        /// Returns the arrays still alive at the moment of the call, skipping entries whose bytes
        /// were collected. The result is a new list the caller owns.
        /// </summary>
        public List<byte[]> AttachmentGetAll()
        {
            var list = new List<byte[]>();
            var tmp = _docCache;
            if (tmp != null)
            {
                foreach (var wc in tmp.Values)
                {
                    var data = (byte[])wc.Target;
                    if (data != null)
                        list.Add(data);
                }
            }
            return list;
        }

        /// <summary>
        /// Shared state for group reads: readList collects attachments waiting for one batched
        /// read, and DelayTask is the pending read they all await. Both are set and cleared
        /// together under the DocCache lock.
        /// </summary>
        List<TableAddOnData> readList;
        Task DelayTask;

        /// <summary>
        /// Makes sure the attachment has data, a URL, or is marked empty, then caches it. With
        /// groupRead, calls arriving within the same 50 ms window are combined into one server
        /// read. For example, 12 thumbnails requested together cause one Read of a 12-element list
        /// instead of 12 reads.
        /// </summary>
        public async Task AttachmentLoad(TableAddOnData p, CrudAPI api, bool groupRead = false)
        {
            // Only attachments in an unknown state go to the server. One already marked empty, or
            // one holding data or a URL, skips straight to the file and cache steps.
            if (p._Data == null && p._Url == null && !p.IsEmpty)
            {
                ErrorCodes err;
                // When groupRead is true and api is null, the code below creates a CrudAPI on the
                // global session. The non-group path uses api directly, so it needs a non-null
                // api.
                if (groupRead)
                {
                    var dict = this.DocCache;
                    Task task;
                    lock (dict)
                    {
                        // A batch is already forming: this attachment joins it and awaits the same
                        // delayed task instead of starting its own read.
                        if (readList != null)
                        {
                            readList.Add(p);
                            task = DelayTask;
                        }
                        else
                        {
                            // The first caller opens a batch and schedules the read 50 ms later.
                            // The continuation captures this caller's api, so a batch is read
                            // through whichever api opened it.
                            readList = new List<TableAddOnData>(20) { p };
                            task = Task.Delay(50).ContinueWith(t =>
                            {
                                List<TableAddOnData> list;
                                // The list is taken and both fields are cleared under the same
                                // lock that appends to it. An attachment arriving after this point
                                // therefore starts a new batch rather than joining a list already
                                // sent.
                                lock (dict)
                                {
                                    list = readList;
                                    readList = null;
                                    DelayTask = null;
                                }
                                // Blocking on the Read task inside the continuation makes the
                                // continuation itself produce the error code, which callers read
                                // from the shared task below.
                                if (api == null)
                                    api = new CrudAPI(Session.GlobalSession, this);
                                return api.Read(list).GetAwaiter().GetResult();
                            });
                            this.DelayTask = task;
                        }
                    }
                    // All callers in one batch get the same error code, even though the failure
                    // may concern only some of the attachments.
                    if (task != null)
                    {
                        await task.ConfigureAwait(false);
                        // A batched read reports its error code as the result of the shared task.
                        var readTask = task as Task<ErrorCodes>;
                        err = readTask != null ? readTask.Result : (ErrorCodes)0;
                    }
                    else
                    {
                        if (api == null)
                            api = new CrudAPI(Session.GlobalSession, this);
                        err = await api.Read(p).ConfigureAwait(false);
                    }
                }
                else
                    err = await api.Read(p).ConfigureAwait(false);
                // A successful read that returned neither bytes nor a URL marks the attachment
                // empty, so later calls return early instead of asking the server again.
                if (err == 0 && p._Data == null && p._Url == null)
                    p.IsEmpty = true;
            }
            // A non-web URL refers to a file that UtilFunctions.LoadFile can read into the data
            // bytes. A web URL is left as a link.
            if (p._Data == null && p._Url != null && !p.IsWebUrl)
                p._Data = await UtilFunctions.LoadFile(p._Url).ConfigureAwait(false);
            // Anything resolved, including an empty marker, is cached so AttachmentCacheGet can
            // answer without a reload.
            if (p._Data != null || p._Url != null || p.IsEmpty)
                this.AttachmentCacheSet(p);
        }

        /// <summary>
        /// One cache slot. cache is the loaded rows or null, and tcs is non-null while a load is
        /// pending. Loaders swap tcs out with Interlocked.Exchange so that each pending source is
        /// completed once.
        /// </summary>
        class TableCache
        {
            public SQLCache cache;
            public TaskCompletionSource<SQLCache> tcs;

            public TableCache(TaskCompletionSource<SQLCache> tcs)
            {
                this.tcs = tcs;
            }
        }

        /// <summary>
        /// Any new instance makes sure the static registry exists, so Get and AddCompany can be
        /// called without an explicit Init.
        /// </summary>
        public Company()
        {
            StandardTableCache = new Dictionary<Type, TableCache>();
            if (WfCompanies == null)
                Company.Init(false);
        }

        #region Cache Route calls
        /// <summary>
        /// Static route: looks up the registered company, then its already loaded cache for the
        /// type, and returns null if either is missing. It never triggers a load.
        /// </summary>
        public static IdKey GetRecordFromCache(int CompanyId, Type ObjectType, int Key)
        {
            var cache = Company.Get(CompanyId)?.GetCache(ObjectType);
            if (cache == null)
                return null;
            return cache.Get(Key);
        }

        public static IdKey GetRecordFromCache(int CompanyId, Type ObjectType, string Key)
        {
            var cache = Company.Get(CompanyId)?.GetCache(ObjectType);
            if (cache == null)
                return null;
            return cache.Get(Key);
        }

        /// <summary>
        /// Clears without the lock that other writers take. Pending loads still hold their
        /// TableCache objects and complete them, but those objects are no longer reachable from the
        /// dictionary.
        /// </summary>
        public void ClearCache()
        {
            StandardTableCache.Clear();
        }

        /// <summary>
        /// Removes the type's slot, so the next LoadCache or GetOrLoadCache queries the server
        /// again.
        /// </summary>
        public void ClearCache(Type ObjectType)
        {
            lock (StandardTableCache)
                StandardTableCache.Remove(ObjectType);
        }

        /// <summary>
        /// True while a load is pending as well as after it finished, because the slot is added
        /// before the query starts.
        /// </summary>
        public bool HasCache(Type ObjectType)
        {
            return StandardTableCache.ContainsKey(ObjectType);
        }

        /// <summary>
        /// Replaces a type's cached rows with the given records, whose type is taken from the first
        /// element. An empty array changes nothing. Waiters on a pending load for that slot are
        /// completed with the updated cache.
        /// </summary>
        public void UpdateCache(TorlatecBaseEntity[] lst)
        {
            if (lst.Length == 0)
                return;
            var Rec = lst[0];
            var type = Rec.BaseEntityType();
            Type cacheType = type;
            TableCache tableCache;
            bool existing;
            int tableId;

            // User-table rows share a CLR type across tables, so they are keyed by table number
            // instead of by type. A row that is not a TableDataWithKey cannot supply the number
            // and is ignored.
            bool isUserTable = Rec.ClassId() == USERTABLE_CLASS_ID;
            if (isUserTable)
            {
                var tableKey = Rec as TableDataWithKey;
                if (tableKey == null)
                    return;
                tableId = tableKey.TableNo;
                // The user-table dictionary can have been set to null. It is recreated here, so
                // the add path below has a dictionary to lock and fill.
                if (UserTableCache != null)
                    existing = UserTableCache.TryGetValue(tableId, out tableCache);
                else
                {
                    UserTableCache = new Dictionary<int, TableCache>();
                    tableCache = null;
                    existing = false;
                }
                cacheType = typeof(TableDataWithKey);
            }
            else
            {
                existing = StandardTableCache.TryGetValue(type, out tableCache);
                tableId = 0;
            }
            // An existing cache fixes the element type. New rows are copied into an array of that
            // type, so SQLCache always holds one uniform array type.
            if (tableCache?.cache != null)
                cacheType = tableCache.cache.ArrayType;

            // The copy has the cache type as its runtime element type, which the (IdKey[]) casts
            // below rely on. The caller's array is never stored.
            lst = CopyArray(cacheType, lst);
            if (existing)
            {
                if (tableCache.cache != null)
                    tableCache.cache.UpdateAllValues((IdKey[])lst);
                else
                    tableCache.cache = new SQLCache((IdKey[])lst, true);
                // Exchange makes sure a concurrent loader and this update do not both complete the
                // same source.
                var tcs = Interlocked.Exchange(ref tableCache.tcs, null);
                if (tcs != null)
                    tcs.TrySetResult(tableCache.cache);
            }
            else
            {
                // A new slot is built complete and then swapped in. Remove before Add makes the
                // insert succeed even if another thread added the key after the lookup above.
                tableCache = new TableCache(null) { cache = new SQLCache((IdKey[])lst, true) };
                if (tableId == 0)
                {
                    lock (StandardTableCache)
                    {
                        StandardTableCache.Remove(type);
                        StandardTableCache.Add(type, tableCache);
                    }
                }
                else
                {
                    lock (UserTableCache)
                    {
                        UserTableCache.Remove(tableId);
                        UserTableCache.Add(tableId, tableCache);
                    }
                }
            }
        }

        /// <summary>
        /// Creates an array whose runtime element type is ObjectType and copies the records into
        /// it. Array.Copy throws if any record cannot be stored as that type.
        /// </summary>
        internal static TorlatecBaseEntity[] CopyArray(Type ObjectType, TorlatecBaseEntity[] records)
        {
            var count = records.Length;
            var copy = (TorlatecBaseEntity[])Array.CreateInstance(ObjectType, count);
            Array.Copy(records, copy, count);
            return copy;
        }

        /// <summary>
        /// Returns null, not a completed task, when a slot exists, whether it is loaded or still
        /// pending. Callers must check for null before awaiting.
        /// </summary>
        public Task<SQLCache> LoadCacheIfNotLoaded(Type ObjectType, QueryAPI api)
        {
            if (HasCache(ObjectType))
                return null;
            return LoadCache(ObjectType, api);
        }

        /// <summary>
        /// Same as LoadCache with force false: an already loaded cache is returned as is.
        /// </summary>
        public Task<SQLCache> LoadCache(Type ObjectType, QueryAPI api)
        {
            return this.LoadCache(ObjectType, api, false);
        }

        /// <summary>
        /// Returns a task for the type's cache and starts at most one server query per slot. A
        /// pending load is shared even when force is true. A loaded cache is returned unless force
        /// is set. Otherwise a new pending source is installed under the lock and the query is
        /// started after the lock is released.
        /// </summary>
        public Task<SQLCache> LoadCache(Type ObjectType, QueryAPI api, bool force)
        {
            TableCache tableCache;
            TableCache baseCache;
            TaskCompletionSource<SQLCache> tcs;
            TorlatecBaseEntity Rec;

            lock (StandardTableCache)
            {
                // The loop runs again only when SaveCacheOnBaseType redirects the lookup to the
                // base type. All other paths break out or return on the first pass.
                for (;;)
                {
                    if (StandardTableCache.TryGetValue(ObjectType, out tableCache))
                    {
                        // Another caller is already loading this slot, so this call waits on the
                        // same task instead of issuing a second query.
                        tcs = tableCache.tcs;
                        if (tcs != null)
                            return tcs.Task;
                        else if (tableCache.cache != null && !force)
                        {
                            tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                            tcs.SetResult(tableCache.cache);
                            return tcs.Task;
                        }
                    }
                    else
                        tableCache = null;

                    // find usertype, if user-resolver has not been defined, create one
                    var userType = api.CompanyEntity.GetUserTypeNotNull(ObjectType);
                    // A throwaway instance of the company's user type decides whether the type is
                    // a user table, an extension of a base type, or the base type itself.
                    Rec = (TorlatecBaseEntity)Activator.CreateInstance(userType);
                    if (Rec.BaseEntityType() != ObjectType)
                    {
                        var classId = Rec.ClassId();
                        // User tables live in UserTableCache and are loaded by table number. If
                        // that route gives no task, the code falls through and creates a standard
                        // slot.
                        if (classId == USERTABLE_CLASS_ID)
                        {
                            var tableRec = (TableData)Rec;
                            var result = LoadUserTableCache(userType, tableRec.TableNo, api);
                            if (result != null)
                                return result;
                        }
                        else if (SaveCacheOnBaseType)
                        {
                            // Retries with the base type, so the extended and base types end up
                            // sharing one slot.
                            ObjectType = Rec.BaseEntityType();
                            continue;
                        }
                        else if (StandardTableCache.TryGetValue(Rec.BaseEntityType(), out baseCache))
                        {
                            // Without SaveCacheOnBaseType an existing base-type slot still
                            // answers. A new load on it is installed on that base slot, while a
                            // slot missing for ObjectType is created under ObjectType.
                            tableCache = baseCache;
                            tcs = tableCache.tcs;
                            if (tcs != null)
                                return tcs.Task;
                            else if (tableCache.cache != null && !force)
                            {
                                tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                                tcs.SetResult(tableCache.cache);
                                return tcs.Task;
                            }
                        }
                    }
                    break;
                }

                // RunContinuationsAsynchronously keeps awaiting code from running inline inside
                // the loader's continuation that completes the source.
                tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                if (tableCache == null)
                {
                    tableCache = new TableCache(tcs);
                    StandardTableCache.Add(ObjectType, tableCache);
                }
                else
                    tableCache.tcs = tcs;
            }

            // Called outside the lock so that no query starts while other threads are blocked on
            // the cache dictionary.
            loadCache(Rec, tableCache, tcs, api);

            return tcs.Task;
        }

        /// <summary>
        /// Get cache, possibly load it without await
        /// </summary>
        public SQLCache GetOrLoadCache(Type ObjectType, QueryAPI api)
        {
            // Synchronous variant: returns an existing cache immediately, or, for a new slot,
            // returns an empty placeholder SQLCache that the background query fills later through
            // UpdateAllValues. The result can be null while a slot exists but has nothing loaded.
            TableCache tableCache;
            TorlatecBaseEntity Rec;
            lock (StandardTableCache)
            {
                for (;;)
                {
                    // Any existing slot returns its current cache, even null for a load in
                    // progress, and never starts a second load.
                    if (StandardTableCache.TryGetValue(ObjectType, out tableCache))
                        return tableCache.cache;
                    // find usertype, if user-resolver has not been defined, create one
                    var userType = api.CompanyEntity.GetUserTypeNotNull(ObjectType);
                    Rec = (TorlatecBaseEntity)Activator.CreateInstance(userType);
                    if (Rec.BaseEntityType() != ObjectType)
                    {
                        var classId = Rec.ClassId();
                        if (classId == USERTABLE_CLASS_ID)
                        {
                            var tableRec = (TableData)Rec;
                            // User tables are served from UserTableCache. When missing, a load is
                            // started but null is returned, because this method does not wait.
                            var userCache = GetUserTableCache(tableRec.TableNo);
                            if (userCache != null)
                                return userCache;
                            LoadUserTableCache(userType, tableRec.TableNo, api);
                            return null;
                        }
                        else if (SaveCacheOnBaseType)
                        {
                            ObjectType = Rec.BaseEntityType();
                            continue;
                        }
                    }
                    // Checked again because the loop may have switched ObjectType to the base type
                    // after the first lookup.
                    if (StandardTableCache.TryGetValue(ObjectType, out tableCache))
                        return tableCache.cache;
                    break;
                }

                if (tableCache == null)
                {
                    // This source is created without RunContinuationsAsynchronously, unlike the
                    // async loaders, so waiters may continue on the thread that completes it.
                    tableCache = new TableCache(new TaskCompletionSource<SQLCache>());
                    StandardTableCache.Add(ObjectType, tableCache);
                }
                // The placeholder has the requested element type, so the rows loadCache delivers
                // can be merged into it rather than replacing an object callers already hold.
                var cache = new SQLCache((IdKey[])null, ObjectType, true);
                if (tableCache.cache == null)
                    tableCache.cache = cache;
            }

            // The pending source is kept in the slot, so LoadCache callers arriving before the
            // query ends await this same load.
            loadCache(Rec, tableCache, tableCache.tcs, api);

            return tableCache.cache;
        }

        /// <summary>
        /// Starts the query for all rows of the record's type and completes the pending sources
        /// when it ends. Faulted or cancelled queries leave the cache as it was but still release
        /// the waiters, with the current cache or null.
        /// </summary>
        static void loadCache(TorlatecBaseEntity ObjectType, TableCache tcache, TaskCompletionSource<SQLCache> tcs, QueryAPI api)
        {
            // Only rows with an IdKey can be cached by key, so any other type completes at once
            // with null and issues no query.
            if (!(ObjectType is IdKey))
            {
                tcs.SetResult(null);
                return;
            }
            // The flag is turned off only while the query is issued and restored right after, so
            // the API is back in its caller's setting before any results arrive.
            var origUpdateOnQuery = api.UpdateCacheOnQuery;
            api.UpdateCacheOnQuery = false;

            var task = api.Query<TorlatecBaseEntity>(ObjectType, null, null);
            api.UpdateCacheOnQuery = origUpdateOnQuery;
            task.ContinueWith(t =>
            {
                // Status is checked before reading Result because Result would throw for a faulted
                // or cancelled task.
                var result = t.Status == TaskStatus.RanToCompletion ? t.Result : null;
                if (result != null)
                {
                    Type cacheType;
                    if (ObjectType.ClassId() == USERTABLE_CLASS_ID)
                        cacheType = typeof(TableDataWithKey);
                    else
                        cacheType = ObjectType.BaseEntityType();
                    // Rows of an extended type are copied into an array of the cache type, so the
                    // cache keeps one element type, for example base rows, whatever user type was
                    // queried.
                    if (cacheType != ObjectType.GetType())
                        result = CopyArray(cacheType, result);
                    if (tcache.cache != null)
                        tcache.cache.UpdateAllValues((IdKey[])result);
                    else
                        tcache.cache = new SQLCache((IdKey[])result, cacheType, true);
                }
                // A later call (for example a forced LoadCache) may have put its own source into
                // the slot. That one is completed as well, so its waiters do not hang, and the
                // local source is completed last.
                var tcs2 = Interlocked.Exchange(ref tcache.tcs, null);
                if (tcs2 != null && tcs != tcs2)
                    tcs2.TrySetResult(tcache.cache);
                tcs.TrySetResult(tcache.cache);
            });
        }

        #region usertable cache
        /// <summary>
        /// Drops the slot for one user table. The next LoadUserTableCache queries it again.
        /// </summary>
        public void ClearUserTableCache(int TableId)
        {
            if (UserTableCache != null)
            {
                lock (UserTableCache)
                    UserTableCache.Remove(TableId);
            }
        }

        /// <summary>
        /// Returns the loaded rows, or null when the table is unknown or its load has not finished.
        /// </summary>
        public SQLCache GetUserTableCache(int TableId)
        {
            TableCache cache;
            if (UserTableCache != null && UserTableCache.TryGetValue(TableId, out cache))
                return cache.cache;
            return null;
        }

        public Task<SQLCache> LoadUserTableCache(int TableId, QueryAPI api)
        {
            return LoadUserTableCache(null, TableId, api);
        }

        public Task<SQLCache> LoadUserTableCache(Type UserType, QueryAPI api)
        {
            return LoadUserTableCache(UserType, 0, api);
        }

        /// <summary>
        /// Finds a table's row id by its user-defined id when the record type has no fixed table
        /// number. Returns 0 when no header matches or when UserDefinedId itself is 0.
        /// </summary>
        int GetTableId(TableDataWithKey rec)
        {
            var userDefinedId = rec.UserDefinedId;
            if (userDefinedId == 0)
                return 0;
            var list = UserTables;
            if (list != null)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i]._UserDefinedId == userDefinedId)
                        return list[i].RowId;
                }
            }
            return 0;
        }

        /// <summary>
        /// Loads a user table's rows with the same pending-source protocol as LoadCache. The table
        /// is given by number or by user type, and the result replaces the cache instead of merging
        /// into it. Returns null when no table number can be found.
        /// </summary>
        public Task<SQLCache> LoadUserTableCache(Type UserType, int TableId, QueryAPI api)
        {
            TableCache tableCache;
            TaskCompletionSource<SQLCache> tcs;
            TableDataWithKey rec = null;

            lock (UserTableCache)
            {
                // With only a type, the table number comes from the record's TableNo, or from its
                // user-defined id. If both give 0, there is no slot key and nothing is loaded.
                if (TableId == 0)
                {
                    rec = Activator.CreateInstance(UserType) as TableDataWithKey;
                    if (rec == null)
                        return null;
                    TableId = rec.TableNo;
                    if (TableId == 0)
                        TableId = GetTableId(rec);
                    if (TableId == 0)
                        return null;
                }
                // Unlike LoadCache, there is no force flag: a loaded user table is always returned
                // as it is.
                if (UserTableCache.TryGetValue(TableId, out tableCache))
                {
                    tcs = tableCache.tcs;
                    if (tcs != null)
                        return tcs.Task;
                    else if (tableCache.cache != null)
                    {
                        tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                        tcs.SetResult(tableCache.cache);
                        return tcs.Task;
                    }
                }
                else
                    tableCache = null;

                // A slot is created or reused before the lock is released, so concurrent callers
                // find this pending source and share the query.
                tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                if (tableCache == null)
                {
                    tableCache = new TableCache(tcs);
                    UserTableCache.Add(TableId, tableCache);
                }
                else
                    tableCache.tcs = tcs;
            }

            // The plain base type carries no table binding of its own, so it is treated like no
            // type and the registered type for the table is looked up below.
            if (UserType == typeof(TableDataWithKey))
            {
                UserType = null;
                rec = null;
            }
            if (rec == null)
            {
                // Uses the generated type of the matching user-table header when there is one, so
                // rows are created with their typed properties.
                if (UserType == null && UserTables != null)
                {
                    foreach (var rec2 in UserTables)
                    {
                        if (rec2.RowId == TableId)
                        {
                            UserType = rec2.UserType;
                            break;
                        }
                    }
                }
                // Without a registered type, a generic row bound to the table number is used as
                // the query template.
                if (UserType == null)
                    rec = new TableDataWithKey(TableId);
                else
                {
                    rec = Activator.CreateInstance(UserType) as TableDataWithKey;
                    // The pending source is cleared from the slot and completed before this return.
                    if (rec == null)
                    {
                        Interlocked.CompareExchange(ref tableCache.tcs, null, tcs);
                        tcs.TrySetResult(tableCache.cache);
                        return null;
                    }
                }
            }

            // As in loadCache, the flag is off only while the query is issued.
            var origUpdateOnQuery = api.UpdateCacheOnQuery;
            api.UpdateCacheOnQuery = false;

            var task = api.Query<TableDataWithKey>(rec, null);
            api.UpdateCacheOnQuery = origUpdateOnQuery;
            task.ContinueWith(t =>
            {
                var result = t.Status == TaskStatus.RanToCompletion ? t.Result : null;
                // Success replaces the whole cache object. Failure keeps the previous cache, which
                // the waiters then receive.
                if (result != null)
                    tableCache.cache = new SQLCache(result, typeof(TableDataWithKey), true);
                // A newer source installed in the meantime is completed too, so no waiter is left
                // behind.
                var tcs2 = Interlocked.Exchange(ref tableCache.tcs, null);
                if (tcs2 != null && tcs != tcs2)
                    tcs2.TrySetResult(tableCache.cache);
                tcs.TrySetResult(tableCache.cache);
            });

            return tcs.Task;
        }
        #endregion

        #region Static Level
        /// <summary>
        /// Exposes the standard cache dictionary as an opaque object. Callers pass it back to
        /// GetCache(object, Type) and never touch TableCache themselves.
        /// </summary>
        public static object GetStandardTableCache(int CompanyId)
        {
            var comp = Company.Get(CompanyId);
            return comp?.StandardTableCache;
        }

        /// <summary>
        /// Returns null if the object is not the dictionary type or the type has no slot. Holding
        /// the dictionary lets a caller do repeated lookups without going through the company
        /// registry each time.
        /// </summary>
        public static SQLCache GetCache(object Cache, Type ObjectType)
        {
            TableCache cache;
            var dict = Cache as Dictionary<Type, TableCache>;
            if (dict != null && dict.TryGetValue(ObjectType, out cache))
                return cache.cache;
            return null;
        }

        /// <summary>
        /// Static route by company id. It reads without the lock and never loads.
        /// </summary>
        public static SQLCache GetCache(int CompanyId, Type ObjectType)
        {
            var comp = Company.Get(CompanyId);
            if (comp != null)
            {
                TableCache cache;
                if (comp.StandardTableCache.TryGetValue(ObjectType, out cache))
                    return cache.cache;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns the loaded cache for a type. When nothing is loaded and the company's feature
        /// for that type is switched off, it returns a new empty cache instead of null, so lookups
        /// against disabled modules find nothing without a server query. These empty caches are not
        /// stored.
        /// </summary>
        public SQLCache GetCache(Type ObjectType)
        {
            TableCache cache;
            if (StandardTableCache.TryGetValue(ObjectType, out cache))
                return cache.cache;
            IdKey[] locationLst;
            // Each branch below pairs an entity type with its feature switch. A type whose feature
            // is on, and any type not listed, falls through to the final null, meaning the caller
            // must load it.
            if (ObjectType == typeof(InvWarehouse))
            {
                if (!this.Warehouse)
                {
                    locationLst = new InvWarehouse[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvLocation))
            {
                if (!this.Location)
                {
                    locationLst = new InvLocation[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvItem))
            {
                if (!this.Inventory)
                {
                    locationLst = new InvItem[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(Creditor))
            {
                if (!this.Creditor)
                {
                    locationLst = new Creditor[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(Debtor))
            {
                if (!this.Debtor)
                {
                    locationLst = new Debtor[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(GLDimType1))
            {
                // Dimensions are cut off by count. For example, with NumberOfDimensions 2,
                // GLDimType1 and GLDimType2 fall through to null while GLDimType3 to GLDimType5
                // get empty caches.
                if (this.NumberOfDimensions < 1)
                {
                    locationLst = new GLDimType1[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(GLDimType2))
            {
                if (this.NumberOfDimensions < 2)
                {
                    locationLst = new GLDimType2[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(GLDimType3))
            {
                if (this.NumberOfDimensions < 3)
                {
                    locationLst = new GLDimType3[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(GLDimType4))
            {
                if (this.NumberOfDimensions < 4)
                {
                    locationLst = new GLDimType4[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(GLDimType5))
            {
                if (this.NumberOfDimensions < 5)
                {
                    locationLst = new GLDimType5[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(Project))
            {
                if (!this.Project)
                {
                    locationLst = new Project[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(PrCategory))
            {
                if (!this.Project)
                {
                    locationLst = new PrCategory[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvVariant1))
            {
                // NumberOfVariants is already 0 when ItemVariants is off and at least 1 when it is
                // on. So with variants on and a stored count of 0, InvVariant1 falls through while
                // InvVariant2 to InvVariant5 get empty caches.
                if (!this.ItemVariants || this.NumberOfVariants < 1)
                {
                    locationLst = new InvVariant1[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvVariant2))
            {
                if (!this.ItemVariants || this.NumberOfVariants < 2)
                {
                    locationLst = new InvVariant2[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvVariant3))
            {
                if (!this.ItemVariants || this.NumberOfVariants < 3)
                {
                    locationLst = new InvVariant3[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvVariant4))
            {
                if (!this.ItemVariants || this.NumberOfVariants < 4)
                {
                    locationLst = new InvVariant4[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvVariant5))
            {
                if (!this.ItemVariants || this.NumberOfVariants < 5)
                {
                    locationLst = new InvVariant5[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvStandardVariant))
            {
                if (!this.ItemVariants)
                {
                    locationLst = new InvStandardVariant[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvItemNameGroup))
            {
                if (!this.InvClientName)
                {
                    locationLst = new InvItemNameGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvUnitGroup))
            {
                if (!this.UnitConversion)
                {
                    locationLst = new InvUnitGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvDutyGroup))
            {
                if (!this.InvDuty)
                {
                    locationLst = new InvDutyGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(DebtorPriceList))
            {
                if (!this.InvPrice)
                {
                    locationLst = new DebtorPriceList[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(ShipmentType))
            {
                if (!this.Shipments)
                {
                    locationLst = new ShipmentType[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(CrmProspect))
            {
                if (!this.CRM)
                {
                    locationLst = new CrmProspect[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(CrmGroup))
            {
                if (!this.CRM)
                {
                    locationLst = new CrmGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(CrmInterest))
            {
                if (!this.CRM)
                {
                    locationLst = new CrmInterest[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(CrmProduct))
            {
                if (!CRM)
                {
                    locationLst = new CrmProduct[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(CrmCampaignGroup))
            {
                if (!CRM)
                {
                    locationLst = new CrmCampaignGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(CreditorPriceList))
            {
                if (!this.CreditorPrice)
                {
                    locationLst = new CreditorPriceList[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(InvDiscountGroup))
            {
                // Discount groups are used by both sales and purchase prices, so they are empty
                // only when both price features are off.
                if (!this.InvPrice && !this.CreditorPrice)
                {
                    locationLst = new InvDiscountGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(TMEmpCalendar))
            {
                // Calendar and budget groups need the project module plus their own sub-feature,
                // so either switch being off gives an empty cache.
                if (!this.Project || !this.TimeManagement)
                {
                    locationLst = new TMEmpCalendar[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(ProjectBudgetGroup))
            {
                if (!this.Project || !this.ProjectBudget)
                {
                    locationLst = new ProjectBudgetGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(PrWorkSpace))
            {
                if (!this.Project)
                {
                    locationLst = new PrWorkSpace[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(PrTaskGroup))
            {
                if (!this.Project || !this.ProjectTask)
                {
                    locationLst = new PrTaskGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(FAM))
            {
                if (!this.FixedAsset)
                {
                    locationLst = new FAM[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(FAMGroup))
            {
                if (!this.FixedAsset)
                {
                    locationLst = new FAMGroup[0];
                    return new SQLCache(locationLst);
                }
            }
            else if (ObjectType == typeof(ProjectTask))
            {
                // Project tasks get an empty cache whenever none is loaded, whatever the feature
                // switches say.
                locationLst = new ProjectTask[0];
                return new SQLCache(locationLst);
            }
            else if (ObjectType == typeof(InvLocation))
            {
                locationLst = new InvLocation[0];
                return new SQLCache(locationLst);
            }
            // Null means nothing is loaded and the type's feature does not rule it out. Callers
            // decide whether to load.
            return null;
        }

        /// <summary>
        /// Finds the cache for a record instance. User-table rows go to their table number. Other
        /// rows try the base entity type first, then the runtime type, matching the two keys
        /// LoadCache may have used.
        /// </summary>
        public SQLCache GetCache(TorlatecBaseEntity rec)
        {
            if (rec.ClassId() == USERTABLE_CLASS_ID)
            {
                var tbl = rec as TableData;
                return this.GetUserTableCache(tbl.TableNo);
            }
            TableCache cache;
            if (StandardTableCache.TryGetValue(rec.BaseEntityType(), out cache))
                return cache.cache;
            if (StandardTableCache.TryGetValue(rec.GetType(), out cache))
                return cache.cache;
            return null;
        }

        /// <summary>
        /// Blocking variant that always returns a loaded cache or null. If another load is pending
        /// it waits for it. Otherwise it runs a synchronous query itself and publishes the result
        /// to the slot and to any waiters.
        /// </summary>
        public SQLCache GetCache(Type ObjectType, QueryAPI qapi)
        {
            TableCache cache;
            TaskCompletionSource<SQLCache> tcs;
            Task<SQLCache> task=null;
            lock (StandardTableCache)
            {
                // A slot with neither cache nor pending source gets a new source, so concurrent
                // async callers wait on this synchronous load rather than starting their own.
                if (StandardTableCache.TryGetValue(ObjectType, out cache))
                {
                    if (cache.cache != null)
                        return cache.cache;
                    tcs = cache.tcs;
                    if (tcs != null)
                        task = tcs.Task;
                    else
                        cache.tcs = tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
                else
                {
                    tcs = new TaskCompletionSource<SQLCache>(TaskCreationOptions.RunContinuationsAsynchronously);
                    cache = new TableCache(tcs);
                    StandardTableCache.Add(ObjectType, cache);
                }
            }
            // Blocks the calling thread until the other load finishes, then returns what that load
            // produced.
            if (task != null)
                return task.GetAwaiter().GetResult();
            SQLCache newCache = null;

            // The query uses the company's user type, so user-defined fields come back with the
            // rows.
            var userType = qapi.CompanyEntity.GetUserTypeNotNull(ObjectType);
            var rec = Activator.CreateInstance(userType);
            if (rec is IdKey)
            {
                var origUpdateOnQuery = qapi.UpdateCacheOnQuery;
                qapi.UpdateCacheOnQuery = false;
                // Runs outside the lock, so other threads can still read other slots while this
                // query blocks.
                var result = qapi.QuerySync<TorlatecBaseEntity>((TorlatecBaseEntity)rec, null, null);
                qapi.UpdateCacheOnQuery = origUpdateOnQuery;
                if (result != null)
                {
                    // User-type rows are copied into an array of the requested type, so the cache
                    // element type matches the slot key.
                    if (userType != ObjectType)
                        result = CopyArray(ObjectType, result);
                    newCache = new SQLCache((IdKey[])result, ObjectType, true);
                    cache.cache = newCache;
                }
            }
            // Completes both the source this call installed and any newer one, with the same
            // result, null on failure.
            var tcs2 = Interlocked.Exchange(ref cache.tcs, null);
            if (tcs2 != null && tcs != tcs2)
                tcs2.TrySetResult(newCache);
            tcs.TrySetResult(newCache);
            return newCache;
        }

        /// <summary>
        /// Creates T, or its user-defined subtype when the company has one, so callers get a row
        /// that can hold user fields without knowing the generated type.
        /// </summary>
        public T CreateUserType<T>() where T : class, TorlatecBaseEntity, new()
        {
            var type = GetUserType(typeof(T));
            if (type != null)
                return (T)Activator.CreateInstance(type);
            else
                return new T();
        }

        /// <summary>
        /// Same as GetUserType but never null: a type with no mapping maps to itself.
        /// </summary>
        public Type GetUserTypeNotNull(Type ObjectType)
        {
            return GetUserType(ObjectType) ?? ObjectType;
        }

        Dictionary<Type, Type> Base2UserTypes;
        Dictionary<Type, Type> Client2UserTypes;
        /// <summary>
        /// Lookup order: exact client-type mapping, then base-type mapping, then the global
        /// base-to-client mapping. For example, a client type registered by GenerateUserType
        /// resolves through the first map without the global fallback.
        /// </summary>
        public Type GetUserType(Type BaseType)
        {
            Type tp;
            if (Client2UserTypes != null && Client2UserTypes.TryGetValue(BaseType, out tp))
                return tp;
            if (Base2UserTypes != null && Base2UserTypes.TryGetValue(BaseType, out tp))
                return tp;
            return Global.BaseType2ClientRefType(BaseType);
        }

        /// <summary>
        /// Null until GenerateUserType has found at least one table with user fields.
        /// </summary>
        public IEnumerable<Type> GetUserTypes()
        {
            return Base2UserTypes?.Values;
        }

        /// <summary>
        /// Prepares user types for user tables, then rebuilds the maps from standard tables to
        /// their user-field types. The new maps are built in locals and assigned only at the end.
        /// </summary>
        public void GenerateUserType()
        {
            var userTables = this.UserTables;
            if (userTables != null)
            {
                var exit = false;
                // Up to ten passes. The non-short-circuit & decrements countMax on every test, so
                // passes run with countMax 9 down to 0, and the loop stops early once a pass finds
                // no pending dependency.
                for (var countMax = 10; --countMax >= 0 & exit == false; )
                {
                    exit = true;
                    foreach (var rec in userTables)
                    {
                        if (rec._generatedType != null)
                            continue;
                        if (!rec._HasPrimaryKey)
                            continue;
                        // On the last pass (countMax 0) the dependency check is skipped, so every
                        // remaining table with a primary key gets its user type read even if a
                        // referenced table is still pending.
                        if (countMax != 0)
                        {
                            var flds = this.GetUserField(BaseUserTable.GetClassIdSpecial(rec.RowId));
                            if (flds != null)
                            {
                                bool foundRelation = false;
                                foreach (var f in flds)
                                {
                                    var refTable = f._RefTable;
                                    if (refTable != null)
                                    {
                                        // A table is postponed while any field references another
                                        // user table whose type has not been generated yet, so
                                        // referenced tables are handled in an earlier pass.
                                        if (userTables.Where(r => r._generatedType == null && r._Name == refTable).Any())
                                        {
                                            foundRelation = true;
                                            exit = false;
                                            break;
                                        }
                                    }
                                }
                                if (foundRelation)
                                    continue;
                            }
                        }
                        // The value is not used. Only the read of rec.UserType matters here.
                        var type = rec.UserType;
                    }
                }
            }

            // Both maps stay null when no standard table has user fields, which GetUserType and
            // GetUserTypes treat as no mapping.
            Dictionary<Type, Type> base2UserTypes = null;
            Dictionary<Type, Type> client2UserTypes = null;
            foreach (var tp in Global.Tables)
            {
                TorlatecBaseEntity rec;
                var clientType = Global.GetTableWithUserFields(this, tp, out rec);
                if (clientType != null)
                {
                    if (base2UserTypes == null)
                    {
                        base2UserTypes = new Dictionary<Type, Type>();
                        client2UserTypes = new Dictionary<Type, Type>();
                    }
                    // Several client types can share a base type. The first one found keeps the
                    // base-type mapping, while every client type gets its own entry. Add below
                    // throws if two tables report the same runtime record type.
                    if (!base2UserTypes.ContainsKey(rec.BaseEntityType()))
                        base2UserTypes.Add(rec.BaseEntityType(), clientType);
                    client2UserTypes.Add(rec.GetType(), clientType);
                }
            }
            // Assigned only after both maps are complete, so readers never see a half-built map.
            Base2UserTypes = base2UserTypes;
            Client2UserTypes = client2UserTypes;
        }
        #endregion

        #endregion

        #endregion

        #region NONCACHED FIELDS
        public API.DynamicsProperty UserProps;

        /// <summary>
        /// Company logo bytes. AddCompany moves it to a replacing instance, so it is kept across
        /// re-reads of the company.
        /// </summary>
        public byte[] Logo;
        public List<UserMenu> userMenuDefs;

        /// <summary>
        /// Optional XML menu definition that is used in stead of userMenuDefs, SaveMenu can generate the definition, LoadMenu will overwrite
        /// </summary>
        public string XmlMenu;

        /// <summary>
        /// This is a set of flags, local to the client in C# called MenuFlags, it is used to hide menu points not relevant
        /// </summary>
        public int menuFlags;

        public object ODataModel;
        internal bool LoadedInGetCompany;

        /// <summary>
        /// Headers of the company's user-defined tables. Table-number resolution, user-type lookup
        /// and GenerateUserType all scan this list, and treat null as no tables.
        /// </summary>
        public List<TableHeader> UserTables;

        /// <summary>
        /// Per-table copies of field definitions sorted by name, built lazily by GetUserFieldIndex
        /// and cleared whenever SetUserField installs new definitions.
        /// </summary>
        SQLCacheTemplateRow<SortedFields> _sortedFields;
        /// <summary>
        /// Field definitions per table id as last given to SetUserField. These arrays keep their
        /// original order, since sorting works on clones.
        /// </summary>
        Dictionary<int, TableField[]> Fields;

        /// <summary>
        /// Sorted copy of one table's fields, keyed by table id through RowId. The constructor
        /// sorts the array it is given in place, which is why callers pass a clone.
        /// </summary>
        class SortedFields : IRowId
        {
            public readonly TableField[] Flds;
            public int RowId { get; set;  }

            public SortedFields(int TableId, TableField[] Flds)
            {
                this.Flds = Flds;
                this.RowId = TableId;
                // Uses the static sorter that SetUserField creates. If SetUserField has never run,
                // Array.Sort gets a null comparer and falls back to the elements' default
                // comparison.
                Array.Sort<TableField>(Flds, sorter);
            }
        }

        /// <summary>
        /// Orders fields by name with String.Compare, the same comparison the binary search in
        /// GetUserFieldIndex uses, so search order matches sort order.
        /// </summary>
        class sortTableField : IComparer<TableField>
        {
            public int Compare(TableField x, TableField y)
            {
                return String.Compare(x._Name, y._Name);
            }
        }
        static sortTableField sorter;

        /// <summary>
        /// This is a definition of methods and runtime modifications done on the field UserTables
        /// </summary>
        public API.DynamicTriggers UserTriggers;

        #endregion

        /// <summary>
        /// Key and KeyName expose the row id and name as the entity's lookup key.
        /// </summary>
        public int Key { get { return _RowId; } }
        public string KeyName { get { return _Name; } }

        /// <summary>
        /// TableValues is optional and typically contain form validation rules at client that is used until server side validation is done
        /// </summary>
        public TableValue[] TableValues;

        /// <summary>
        /// Load TableValues that are used in UI to validate form, this is only optional but contains rules that can be ignored for some special cases
        /// Speak to your partner before calling this method as it is only thought for certain special cases
        /// </summary>
        public Task LoadTableValues(QueryAPI api)
        {
            // The returned task is the query, not the continuation. Awaiting it does not guarantee
            // that TableValues has been assigned and sorted yet.
            var getTableValues = api.Query<TableValue>();
            getTableValues.ContinueWith(tableValue =>
            {
                if (!tableValue.IsFaulted)
                {
                    TableValues = tableValue.Result;
                    if (TableValues != null)
                        Array.Sort(TableValues, new TableValueSort());
                }
            });
            // A faulted query leaves TableValues unchanged, so GetTableValues keeps starting new
            // loads while it stays null.
            return getTableValues;
        }

        /// <summary>
        /// Returns a reader over the TableValue rows for a class, or null when none apply. The
        /// api's company overrides comp. When no rules are loaded yet, it starts a background load
        /// and returns null, so the first call for a company never sees rules.
        /// </summary>
        public static TableValueReader GetTableValues(QueryAPI api, object rec, int ClassId, Company comp = null)
        {
            var company = comp;
            if (api != null)
                company = api.CompanyEntity;
            if (company == null)
                return null;
            if (company.TableValues != null)
            {
                // User-table and table-transaction rows share one class id each, so they are
                // swapped for the row's table-specific id before matching.
                if (ClassId == USERTABLE_CLASS_ID)
                    ClassId = (rec as TableData).GetClassIdSpecial();
                else if (ClassId == TABLETRANS_CLASS_ID)
                    ClassId = (rec as TableTrans).GetClassIdSpecial();
                var vTbls = company.TableValues;
                // Linear scan. The reader starts at the first row whose TableId matches, and it is
                // handed the whole array.
                for (int Length = vTbls.Length, i = 0; i < Length; i++)
                {
                    var tbl = vTbls[i];
                    if (tbl.TableId == ClassId)
                        return new TableValueReader(vTbls, i, ClassId);
                }
                return null;
            }
            else
            {
                // The load is started and not awaited. A later call finds the values once the
                // query has finished.
                if (api != null)
                    company.LoadTableValues(api);
                // If there are no table values defining the mandatory fields yet (when TableValues is null), we need to go to server side to validate the needed fields
                return null;
            }
        }

        ///<summary>
        /// Check if a certain field is marked with mandatory in the TableValue table. Write all required fields to Torlatec C# code and localize the string
        ///</summary>
        public static string CheckTableValueMandatoryFields(object rec, int ClassId, QueryAPI api, System.Reflection.PropertyInfo[] properties)
        {
            // Returns the name of the first mandatory property found empty, or null when all are
            // filled, when no rules apply, or when any exception occurs while checking.
            var valueRdr = GetTableValues(api, rec, ClassId);
            if (valueRdr == null)
                return null;
            // Any exception, for example from a getter or a wrong rec type, is swallowed and
            // reported as nothing missing.
            try
            {
                foreach (var d in valueRdr)
                {
                    if (d._Mandatory)
                    {
                        var propName = d._Property;
                        // Locate Property in the properties array. Check first prop type and than test if the value is not filled out
                        var prop = properties.Where(i => i.Name == propName).FirstOrDefault();
                        // A mandatory rule naming a property that is not in the array is skipped.
                        if (prop != null)
                        {
                            var propVal = prop.GetValue(rec, null);
                            var type = prop.PropertyType;
                            if (type == typeof(string))
                            {
                                var strVal = propVal as string;
                                if (string.IsNullOrEmpty(strVal))
                                {
                                    // For a dimension property, the company's display name for
                                    // that dimension is reported instead of the property name.
                                    if (propName.StartsWith("Dim"))
                                    {
                                        // Find the dimension name if the dim0x value is empty, else return the property
                                        propName = GetDimensionDisplayName(propName, api.CompanyEntity);
                                    }
                                    return propName;
                                }
                            }
                            else if (type == typeof(DateTime))
                            {
                                // A DateTime goes through a string round-trip. A value that fails
                                // to parse, like the default date, leaves MinValue and counts as
                                // missing.
                                var dateVal = DateTime.MinValue;
                                DateTime.TryParse(Convert.ToString(propVal), out dateVal);
                                if (dateVal == DateTime.MinValue)
                                    return propName;
                            }
                            else if (type == typeof(DateTime?))
                            {
                                DateTime? dateVal = propVal as DateTime?;
                                if (dateVal == null)
                                    return propName;
                                if (dateVal.Value == DateTime.MinValue)
                                    return propName;
                            }
                            else if (type == typeof(int))
                            {
                                // Zero counts as missing for numbers, so a mandatory integer or
                                // double that is legitimately 0 is reported as unfilled. Property
                                // types not listed, such as bool or long, are never reported.
                                int intVal = 0;
                                int.TryParse(Convert.ToString(propVal), out intVal);
                                if (intVal == 0)
                                    return propName;
                            }
                            else if (type == typeof(int?))
                            {
                                int? intVal = propVal as int?;
                                if (intVal == null)
                                    return propName;
                                if (intVal.Value == 0)
                                    return propName;
                            }
                            else if (type == typeof(Double))
                            {
                                double dblVal = 0;
                                double.TryParse(Convert.ToString(propVal), out dblVal);
                                if (dblVal == 0)
                                    return propName;
                            }
                            else if (type == typeof(Double?))
                            {
                                double? dblVal = propVal as double?;
                                if (dblVal == null)
                                    return propName;
                                if (dblVal.Value == 0)
                                    return propName;
                            }
                        }
                    }
                }
                // No mandatory property was empty.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Last-character codes that map Dim1 to Dim5 property names to the company's dimension
        /// display names.
        /// </summary>
        const string Dimension5Number = "5";
        const string Dimension4Number = "4";
        const string Dimension3Number = "3";
        const string Dimension2Number = "2";
        const string Dimension1Number = "1";

        /// <summary>
        /// Maps a Dim property to its configured dimension name by its final character. For
        /// example, "Dim3" gives comp._Dim3, and a name not ending in 1 to 5 is returned unchanged.
        /// </summary>
        private static string GetDimensionDisplayName(string dimProp, Company comp)
        {
            string result = string.Empty;
            switch (dimProp.Substring(dimProp.Length - 1, 1))
            {
                case Dimension1Number:
                    result = comp._Dim1;
                    break;
                case Dimension2Number:
                    result = comp._Dim2;
                    break;
                case Dimension3Number:
                    result = comp._Dim3;
                    break;
                case Dimension4Number:
                    result = comp._Dim4;
                    break;
                case Dimension5Number:
                    result = comp._Dim5;
                    break;
                default:
                    result = dimProp;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds a per-company mailbox name from the row id through a fixed arithmetic formula.
        /// The long literals make the multiplication 64-bit, so large row ids do not overflow int
        /// before NumberConvert.ToString formats the value.
        /// </summary>
        public string ScanEmail { get { return "scan" + NumberConvert.ToString((this._RowId + 113L) * 11017L + 7L) + "@docscan.example"; } }

        /// <summary>
        /// The company is always read again from the server before it is edited.
        /// </summary>
        public bool RereadOnEdit { get { return true;  } }
        #region _Fields

        /// <summary>
        /// Write-once: the setter has an effect only while the row id is 0. For example, setting 7
        /// on a new company gives 7, and a later attempt to set 9 is ignored. RowId below has no
        /// such guard.
        /// </summary>
        public int CompanyId { get { return _RowId; } set {  if (this._RowId == 0) this._RowId = value; } }

        /// <summary>
        /// Decoded user-field values. When null, UserField decodes them from _CustomFields on first
        /// use.
        /// </summary>
        TableFieldDataRow userFields;
        /// <summary>
        /// Attachment bit field: bit 1 is HasNotes and bit 2 is HasDocs.
        /// </summary>
        byte AttachmentFlags;
        byte _ident;
        /// <summary>
        /// Row id that identifies the company everywhere: registry key, equality, hash code and the
        /// user-field definition lookup.
        /// </summary>
        int _RowId;

        public int _OwnerUid;
        public string _Name;
        public string _Address1, _Address2, _Address3;
        public string _Id;
        public string _Duns;
        public string _GLN;
        public string _ClientId;
        public string _EORI;
        public long _MobilePay;

        public int _BackupFrom;
        /// <summary>
        /// Rights as read by loadFields. A zero value on the stream leaves the previous rights in
        /// place.
        /// </summary>
        long _Rights;

        public CompanyTypeType _CompanyType;
        public byte _Country;
        public byte _Currency;
        public byte _VatPeriod;
        byte _FlagsAdmin;
        /// <summary>
        /// Feature switches packed into two 64-bit fields and exposed through the properties in the
        /// Flags region. SetFlags and CopyFunctions assign them in bulk.
        /// </summary>
        long _Flags, _Flags2;

        public DateTime _Created;
        public DateTime _Deleted;
        public DateTime _Deactivated;
        public DateTime _LastInvoice;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _Director;
        public string _Chairman;
        public string _VatNumber;
        public string _CreditorIdNumber;
        public string _Court;
        public string _Www;
        public string _StartupUrl, _ForwardEmail, _Email;
        public string _Fax;
        public string _Phone;
        public string _NationalBank;
        public string _BankName;
        public string _SWIFT;
        public string _IBAN;
        public string _FIK;
        public byte _FIKDebtorIdPart;
        public string _Withholding;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;

        /// <summary>
        /// _TransInYear is streamed in hundreds, so only multiples of 100 survive a save and load.
        /// </summary>
        public int _Accountant;
        public int _TransInYear;
        /// <summary>
        /// This field is for internal use only, use UserField to get access to data, do not use CustomFields
        /// </summary>
        byte[] _CustomFields;

        #endregion
            
        /// <summary>
        /// The company has no update timestamp: reads give MinValue and writes are ignored.
        /// </summary>
        public DateTime UpdatedAt { get { return DateTime.MinValue; } set { } }
        public string PropertyOfKeyStr { get { return "Name"; } }
        public string KeyStr { get { return _Name; } set { _Name = value; } }

        #region Property
        /// <summary>
        /// Each setter clears its own bit and ORs in the new value, leaving the other bit alone.
        /// For example, flags 3 with HasNotes set to false gives (3 &amp; ~1) | 0 = 2, so HasDocs
        /// stays true.
        /// </summary>
        public bool HasNotes { get { return (this.AttachmentFlags & 1)!=0; } set { this.AttachmentFlags = (byte)((this.AttachmentFlags & (~1)) | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (this.AttachmentFlags & 2)!=0; } set { this.AttachmentFlags = (byte)((this.AttachmentFlags & (~2)) | (value ? 2 : 0)); } }
        /// <summary>
        /// Exposes the byte that loadFields reads into _ident, which saveFields writes as a
        /// constant.
        /// </summary>
        public byte IdKey { get { return _ident; } }

        #endregion

        #region Get/Set Functions for Company

        #region Columns

        /// <summary>
        /// Reads decoded values when present. Otherwise it returns null without decoding when there
        /// is no packed data, and decodes through UserField when there is.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (this.userFields != null)
                return userFields[index];
            return _CustomFields == null ? null : UserField[index];
        }
        /// <summary>
        /// The typed getters read from decoded values when present, or from UserField when packed
        /// data exists, and call the row's typed reader on that source.
        /// </summary>
        public long GetUserFieldInt64(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getInt64(index); }
        public DateTime GetUserFieldDateTime(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getDateTime(index); }
        public DateTime? GetUserFieldDateTimeNull(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getDateTimeNull(index); }
        public double GetUserFieldDouble(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getDouble(index); }
        public float GetUserFieldSingle(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getSingle(index); }
        public bool GetUserFieldBoolean(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getBoolean(index); }
        public string GetUserFieldString(int index) { return ((TableFieldDataRowBase)userFields ?? (_CustomFields == null ? null : UserField))._getString(index); }

        /// <summary>
        /// It is better to use index based methods since a name lookup is required
        /// </summary>
        public long GetUserFieldInt64(string Name)
        {
            // Each named getter resolves the name to an index first, so repeated reads should
            // cache the index.
            var index = GetUserFieldIndex(Name);
            return GetUserFieldInt64(index);
        }
        public DateTime GetUserFieldDateTime(string Name)
        {
            var index = GetUserFieldIndex(Name);
            return GetUserFieldDateTime(index);
        }
        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            var index = GetUserFieldIndex(Name);
            return GetUserFieldDateTimeNull(index);
        }
        public double GetUserFieldDouble(string Name)
        {
            var index = GetUserFieldIndex(Name);
            return GetUserFieldDouble(index);
        }
        public float GetUserFieldSingle(string Name)
        {
            var index = GetUserFieldIndex(Name);
            return GetUserFieldSingle(index);
        }
        public bool GetUserFieldBoolean(string Name)
        {
            var index = GetUserFieldIndex(Name);
            return GetUserFieldBoolean(index);
        }
        public string GetUserFieldString(string Name)
        {
            var index = GetUserFieldIndex(Name);
            return GetUserFieldString(index);
        }

        /// <summary>
        /// It is better to use index based methods since a name lookup is required
        /// </summary>
        public void SetUserFieldInt64(string Name, long value)
        {
            // The named setters resolve the index the same way and then use the index-based
            // setters below.
            var index = GetUserFieldIndex(Name);
            SetUserFieldInt64(index, value);
        }
        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            var index = GetUserFieldIndex(Name);
            SetUserFieldDateTime(index, value);
        }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            var index = GetUserFieldIndex(Name);
            SetUserFieldDateTimeNull(index, value);
        }
        public void SetUserFieldDouble(string Name, double value)
        {
            var index = GetUserFieldIndex(Name);
            SetUserFieldDouble(index, value);
        }
        public void SetUserFieldSingle(string Name, float value)
        {
            var index = GetUserFieldIndex(Name);
            SetUserFieldSingle(index, value);
        }
        public void SetUserFieldBoolean(string Name, bool value)
        {
            var index = GetUserFieldIndex(Name);
            SetUserFieldBoolean(index, value);
        }
        public void SetUserFieldString(string Name, string value)
        {
            var index = GetUserFieldIndex(Name);
            SetUserFieldString(index, value);
        }

        /// <summary>
        /// When nothing is decoded and no packed data exists, writing the type's default value is
        /// skipped, so a company with no user fields does not create a field row just to store a
        /// zero. Any other value creates the row through UserField.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if(value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if (value != 0f || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            // For booleans only true forces the row to be created. false with no data leaves the
            // company without a field row.
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldString(int index, string value)
        {
            // Null and empty strings are treated alike, so neither creates a field row when none
            // exists.
            if (this.userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        #endregion

        #region Form Methods

        /// <summary>
        /// User fields of the company itself are registered under the company class id.
        /// </summary>
        public int UserFieldTableId() { return CLASS_ID; }
        public TableField[] UserFieldDef()
        {
            // Definitions are looked up by company row id and class id, so the row id must be set
            // before user fields are used.
            return TableFieldDataRow.GetFieldDef(_RowId, CLASS_ID);
        }

        /// <summary>
        /// Name lookup through the shared field registry, not through the per-table sorted index
        /// below. That one is the GetUserFieldIndex overload taking a table id.
        /// </summary>
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_RowId, CLASS_ID, Name);
        }

        /// <summary>
        /// Going through UserField decodes the packed data when it is not decoded yet.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_RowId, CLASS_ID, UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_RowId, CLASS_ID, UserField, Name, value);
        }

        /// <summary>
        /// Always goes through UserField, so the row is created even for default values, unlike the
        /// typed index setters.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Resolves a reference stored as a string user field to its master record, loading it if
        /// necessary, for a user table given by id.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(this._RowId, TableId, this.GetUserFieldString(index));
        }

        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(this._RowId, RefType, this.GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces the decoded values outright. Packed _CustomFields is kept, but saveFields packs
        /// from these values while they exist.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        #endregion

        #region ITableFieldData

        /// <summary>
        /// Decodes the packed data the first time it is read, using the company's row id and class
        /// id to find the field layout.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _RowId, CLASS_ID)); }
            set { userFields = value; }
        }

        #endregion

        /// <summary>
        /// Unlike CompanyId, this setter overwrites an existing row id.
        /// </summary>
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public string Name { get { return _Name; } }

        /// <summary>
        /// A null master leaves the row id unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
                this._RowId = MasterEntity.CompanyId;
        }

        public void SetCompanyId(Company Comp)
        {
            this._RowId = Comp._RowId;
        }

        /// <summary>
        /// Rights as last loaded. saveFields(w, version) streams this value back out.
        /// </summary>
        public long Rights { get { return _Rights; } }
        #region Flags

        /// <summary>
        /// RoundTo100 is the inverse of HasDecimals: true when the company currency has no
        /// decimals.
        /// </summary>
        public bool RoundTo100 { get { return !CurrencyUtil.HasDecimals(_Currency); } }
        public bool HasDecimals { get { return CurrencyUtil.HasDecimals(_Currency); } }
        /// <summary>
        /// Currency 0 means unspecified and matches the company currency. For example, with company
        /// currency 5: (0,5) is true, (3,5) is false, and (3,3) is true because equal codes always
        /// match.
        /// </summary>
        public bool SameCurrency(byte cur, byte cur2)
        {
            if (cur != cur2)
                return SameCurrency(cur) && SameCurrency(cur2);
            return true;
        }

        public bool SameCurrency(Currencies cur, Currencies cur2)
        {
            if (cur != cur2)
                return SameCurrency((byte)cur) && SameCurrency((byte)cur2);
            return true;
        }

        /// <summary>
        /// True for 0 or for the company's own currency. This single-code check is what the
        /// two-argument overloads apply to each side when the codes differ.
        /// </summary>
        public bool SameCurrency(Currencies cur)
        {
            return cur == 0 || (int)cur == _Currency;
        }

        public bool SameCurrency(byte cur)
        {
            return cur == 0 || cur == _Currency;
        }

        /// <summary>
        /// Withholding applies only to two country codes, checked as raw byte values.
        /// </summary>
        public bool _HasWithholding { get { return _Country == 202 || _Country == 213; }  }
        /// <summary>
        /// Use this method to get a simply code usefull for testing purposes
        /// </summary>
        public CountryCode _CountryId { get { return (CountryCode)_Country; } set { _Country = (byte)value; } }
        /// <summary>
        /// Use this method to get a simply code usefull for testing purposes
        /// </summary>
        public Currencies _CurrencyId { get { return (Currencies)_Currency; } set { _Currency = (byte)value; } }

        /// <summary>
        /// _FlagsAdmin bits 0x01 and 0x02 are read-only here. The bits below have setters that
        /// touch only their own bit.
        /// </summary>
        public bool Standard { get { return ((_FlagsAdmin & 0x01) != 0); } } // Standard A/S Template Company
        public bool DemoView { get { return ((_FlagsAdmin & 0x02) != 0); } } // Is demo company
        /// <summary>
        /// Setter pattern: clear the bit with &amp; ~mask, then OR it back in when value is true.
        /// For example, _FlagsAdmin 0x15 with _DoInvoice set to false gives 0x11.
        /// </summary>
        public bool _DoInvoice { get { return ((_FlagsAdmin & 0x04) != 0); } set { _FlagsAdmin = (byte)((value ? 0x04 : 0) | (_FlagsAdmin & ~0x04)); } } // Allow debtor invoice
        public bool _Delete { get { return ((_FlagsAdmin & 0x10) != 0); } set { _FlagsAdmin = (byte)((value ? 0x10 : 0) | (_FlagsAdmin & ~0x10)); } } // Allow person to delete
        public bool _Deactive { get { return ((_FlagsAdmin & 0x20) != 0); } set { _FlagsAdmin = (byte)((value ? 0x20 : 0) | (_FlagsAdmin & ~0x20)); } }  // Allow person to deactive

        /// <summary>
        /// returns max 7
        /// </summary>
        public int NumberOfDimensions
        {
            get
            {
                // The low three bits hold the count, so the value ranges 0–7. The setter masks the
                // input: setting 9 stores 9 & 7 = 1.
                return (int)(_Flags & 0x07); // 0111b
            }
            set { _Flags = (_Flags & ~0x07) | (value & 0x07); }
        }
        /// <summary>
        /// Many _Flags switches are inverted, meaning a clear bit means on, so a default of 0 turns
        /// them on. Watch the == 0 in each getter. Warehouse and Location also need the Storage bit
        /// set (0x400000), and StorageOnAll does too, although their setters change only their own
        /// bit.
        /// </summary>
        public bool _ResellerAccess { get { return (_Flags & 0x08) == 0; } set { _Flags = (_Flags & ~0x08) | (value ? 0 : 0x08); } }
        /// <summary>
        /// Normal-sense switch: a set bit means on.
        /// </summary>
        public bool _LogTableChanges { get { return (_Flags & 0x10) != 0; } set { _Flags = (_Flags & ~0x10) | (value ? 0x10 : 0); } }
        /// <summary>
        /// Codes: 
        /// 0 = Automatic,
        /// 1 = OCR scanning only,
        /// 2 = FIK only,
        /// 3 = Personal code  only
        /// </summary>
        public int _PaymentCodeOption { get { return (int)(_Flags >> 6) & 0x03; } set { _Flags = (_Flags & ~0xC0) | ((value & 0x03) << 6); } }
        /// <summary>
        /// If true ledger is visible else hidden
        /// </summary>
        public bool Ledger { get { return (_Flags & 0x100) == 0; } set { _Flags = (_Flags & ~0x100) | (value ? 0 : (0x100)); } }
        /// <summary>
        /// If true bank account is visible else hidden
        /// </summary>
        public bool BankStatement { get { return (_Flags & 0x200) == 0; } set { _Flags = (_Flags & ~0x200) | (value ? 0 : (0x200)); } }
        /// <summary>
        /// If true physical vouchers is visible else hidden
        /// </summary>
        public bool PhycicalVoucher { get { return (_Flags & 0x400) == 0; } set { _Flags = (_Flags & ~0x400) | (value ? 0 : (0x400)); } }
        /// <summary>
        /// If true contact are visible on ledger else hidden
        /// </summary>
        public bool Contacts { get { return (_Flags & 0x800) == 0; } set { _Flags = (_Flags & ~0x800) | (value ? 0 : (0x800)); } }
        /// <summary>
        /// If true attachments are visible on ledger else hidden
        /// </summary>
        public bool Attachments { get { return (_Flags & 0x1000) == 0; } set { _Flags = (_Flags & ~0x1000) | (value ? 0 : (0x1000)); } }
        /// <summary>
        /// If true debtor are visible else hidden
        /// </summary>
        public bool Debtor { get { return (_Flags & 0x2000) == 0; } set { _Flags = (_Flags & ~0x2000) | (value ? 0 : (0x2000)); } }
        /// <summary>
        /// If true no debtor order button will be visible else shown
        /// </summary>
        public bool Order { get { return (_Flags & 0x4000) == 0; } set { _Flags = (_Flags & ~0x4000) | (value ? 0 : (0x4000)); } }
        /// <summary>
        /// If true creditor are visible else hidden
        /// </summary>
        public bool Creditor { get { return (_Flags & 0x8000) == 0; } set { _Flags = (_Flags & ~0x8000) | (value ? 0 : (0x8000)); } }
        /// <summary>
        /// If true purchase are visible else hidden
        /// </summary>
        public bool Purchase { get { return (_Flags & 0x10000) == 0; } set { _Flags = (_Flags & ~0x10000) | (value ? 0 : (0x10000)); } }
        /// <summary>
        /// If true inventory are visible else hidden
        /// </summary>
        public bool Inventory { get { return (_Flags & 0x20000) == 0; } set { _Flags = (_Flags & ~0x20000) | (value ? 0 : (0x20000)); } }
        /// <summary>
        /// If true inventory with BOM is visible else hidden
        /// </summary>
        public bool InvBOM { get { return (_Flags & 0x40000) == 0; } set { _Flags = (_Flags & ~0x40000) | (value ? 0 : (0x40000)); } }
        /// <summary>
        /// If true Customer price is visible else hidden
        /// </summary>
        public bool InvPrice { get { return (_Flags & 0x80000) == 0; } set { _Flags = (_Flags & ~0x80000) | (value ? 0 : (0x80000)); } }
        /// <summary>
        /// If true Customer items and client references in sales transactions is visible else hidden
        /// </summary>
        public bool InvClientName { get { return (_Flags & 0x100000) == 0; } set { _Flags = (_Flags & ~0x100000) | (value ? 0 : (0x100000)); } }
        /// <summary>
        /// If true project are visible else hidden
        /// </summary>
        public bool Project { get { return (_Flags & 0x200000) != 0; } set { _Flags = (_Flags & ~0x200000) | (value ? 0x200000 : 0); } }
        /// <summary>
        /// If true Storage Location are visible else hidden
        /// </summary>
        public bool Storage { get { return (_Flags & 0x400000) != 0; } set { _Flags = (_Flags & ~0x400000) | (value ? 0x400000 : 0); } }
        /// <summary>
        /// If true then warehouse is visible else hidden
        /// </summary>
        public bool Warehouse { get { return (_Flags & 0xC00000) == 0xC00000; } set { _Flags = (_Flags & ~0x800000) | (value ? 0x800000 : 0); } }
        /// <summary>
        /// If true then warehouse is visible else hidden
        /// </summary>
        public bool Location { get { return (_Flags & 0x1C00000) == 0x1C00000; } set { _Flags = (_Flags & ~0x1000000) | (value ? 0x1000000 : 0); } }
        /// <summary>
        /// If true then item variants are visible else hidden
        /// </summary>
        public bool ItemVariants { get { return (_Flags & 0x2000000) != 0; } set { _Flags = (_Flags & ~0x2000000) | (value ? 0x2000000 : 0); } }
        /// <summary>
        /// If true then CRM prospects are visible else hidden
        /// </summary>
        public bool CRM { get { return (_Flags & 0x4000000) != 0; } set { _Flags = (_Flags & ~0x4000000) | (value ? 0x4000000 : 0); } }
        /// <summary>
        /// If true then Serial and batchnumbers are enable
        /// </summary>
        public bool SerialBatchNumbers { get { return (_Flags & 0x8000000) != 0; } set { _Flags = (_Flags & ~0x8000000) | (value ? 0x8000000 : 0); } }
        /// <summary>
        /// If true creditor prices are visible else hidden
        /// </summary>
        public bool CreditorPrice { get { return (_Flags & 0x10000000) != 0; } set { _Flags = (_Flags & ~0x10000000) | (value ? 0x10000000 : 0); } }
        /// <summary>
        /// If true shipments are visible else hidden
        /// </summary>
        public bool Shipments { get { return (_Flags & 0x20000000) != 0; } set { _Flags = (_Flags & ~0x20000000) | (value ? 0x20000000 : 0); } }
        /// <summary>
        /// True if every inventory has its own storage locations
        /// </summary>
        public bool StorageOnAll { get { return (_Flags & 0x40400000) == 0x40400000; } set { _Flags = (_Flags & ~0x40000000) | (value ? 0x40000000 : 0); } }
        /// <summary>
        /// deliveryaddress
        /// </summary>
        public bool DeliveryAddress { get { return (_Flags & 0x80000000) == 0; } set { _Flags = (_Flags & ~0x80000000L) | (value ? 0 :0x80000000); } }
        /// <summary>
        /// Check EAN code in inventory
        /// </summary>
        public bool CheckEAN { get { return (_Flags & 0x100000000) == 0; } set { _Flags = (_Flags & ~0x100000000) | (value ? 0 : 0x100000000); } }
        /// <summary>
        /// Purchase charges
        /// </summary>
        public bool PurchaseCharges { get { return (_Flags & 0x200000000) != 0; } set { _Flags = (_Flags & ~0x200000000) | (value ? 0x200000000 : 0); } }
        /// <summary>
        /// Allow Minus on debtor/creditor invoices
        /// </summary>
        public bool AllowMinusDebCre { get { return (_Flags & 0x400000000) == 0; } set { _Flags = (_Flags & ~0x400000000) | (value ? 0 : 0x400000000); } }
        /// <summary>
        /// Restate cost per location
        /// </summary>
        public bool _RestateCostPerLocation { get { return (_Flags & 0x800000000) != 0; } set { _Flags = (_Flags & ~0x800000000) | (value ? 0x0800000000 : 0); } }
        /// <summary>
        /// Update cost price on product when recieving from purchase order
        /// </summary>
        public bool _UpdateCostOnPurchase { get { return (_Flags & 0x1000000000) == 0; } set { _Flags = (_Flags & ~0x1000000000) | (value ? 0 : 0x1000000000); } }
        /// <summary>
        /// Allow negativ stock
        /// </summary>
        public bool _AllowNegativStock { get { return (_Flags & 0x2000000000) == 0; } set { _Flags = (_Flags & ~0x2000000000) | (value ? 0 : 0x2000000000); } }
        
        /// <summary>
        /// If true packnote are visible else hidden
        /// </summary>
        public bool Packnote { get { return (_Flags & 0x4000000000) != 0; } set { _Flags = (_Flags & ~0x4000000000) | (value ? 0x4000000000 : 0); } }
        /// <summary>
        /// If true production are visible else hidden
        /// </summary>
        public bool Production { get { return (_Flags & 0x8000000000) != 0; } set { _Flags = (_Flags & ~0x8000000000) | (value ? 0x8000000000 : 0); } }

        /// <summary>
        /// Two 2-bit register fields at bits 40–41 and 42–43. The setter masks the value to two
        /// bits, so values above 3 wrap.
        /// </summary>
        public StorageRegister _OrderLineStorage { get { return (StorageRegister)(int)((_Flags >> 40) & 3); } set { _Flags = (_Flags & ~(3L << 40)) | (((int)value & 3L) << 40); } }
        public StorageRegister _PurchaseLineStorage { get { return (StorageRegister)(int)((_Flags >> 42) & 3); } set { _Flags = (_Flags & ~(3L << 42)) | (((int)value & 3L) << 42); } }

        /// <summary>
        /// _OrderLineOne is inverted (clear bit means true), while _PurchaseLineOne below uses the
        /// normal sense.
        /// </summary>
        public bool _OrderLineOne { get { return (_Flags & 0x100000000000) == 0; } set { _Flags = (_Flags & ~0x100000000000) | (value ? 0 : 0x100000000000); } }
        public bool _PurchaseLineOne { get { return (_Flags & 0x200000000000) != 0; } set { _Flags = (_Flags & ~0x200000000000) | (value ? 0x200000000000 : 0); } }

        /// <summary>
        /// If true then onhand open on order screen
        /// </summary>
        public bool _OnHandScreenInOrder { get { return (_Flags & 0x2000000000000) != 0; } set { _Flags = (_Flags & ~0x2000000000000) | (value ? 0x2000000000000 : 0); } }
        /// <summary>
        /// If true then edit delivered on open on order screen
        /// </summary>
        public bool _OrderLineEditDelivered { get { return (_Flags & 0x400000000000) == 0; } set { _Flags = (_Flags & ~0x400000000000) | (value ? 0 : 0x400000000000); } }
        /// <summary>
        /// If true then edit delivered on open on purchase screen
        /// </summary>
        public bool _PurchaseLineEditDelivered { get { return (_Flags & 0x800000000000) == 0; } set { _Flags = (_Flags & ~0x800000000000) | (value ? 0 : 0x800000000000); } }
        /// <summary>
        /// If true then onhand open on purchase screen
        /// </summary>
        public bool _OnHandScreenInPurchase { get { return (_Flags & 0x4000000000000) != 0; } set { _Flags = (_Flags & ~0x4000000000000) | (value ? 0x4000000000000 : 0); } }
        /// <summary>
        /// Auto settlement instructions, 0 = Off, 1 = Instruction 2= ..
        /// </summary>
        public int _AutoSettlement { get { return (int)((_Flags >> 51) & 3); } set { _Flags = (_Flags & ~(3L << 51)) | (((long)value & 3) << 51); } }
        /// <summary>
        /// Invoice account on inventory transaction (false = WarehouseAccount true=PayerAccount)
        /// </summary>
        public bool _InvoiceAccountOnInvTrans { get { return (_Flags & 0x1000000000000) == 0; } set { _Flags = (_Flags & ~0x1000000000000) | (value ? 0 : 0x1000000000000); } }

        /// <summary>
        /// Three bits at 53–55, range 0–7, masked on write.
        /// </summary>
        public int _ConvertedFrom { get { return (int)((_Flags >> 53) & 0x7); } set { _Flags = (_Flags & ~(7L << 53)) | (((long)value & 0x7) << 53); } }

        /// <summary>
        /// true if emails are blocked to be send
        /// </summary>
        public bool _BlockSendEmail { get { return (_Flags & 0x0100000000000000) != 0; } set { _Flags = (_Flags & ~0x0100000000000000) | (value ? 0x0100000000000000 : 0); } }
        /// <summary>
        /// Show claim page
        /// </summary>
        public bool Claims { get { return (_Flags & 0x0200000000000000) != 0; } set { _Flags = (_Flags & ~0x0200000000000000) | (value ? 0x0200000000000000 : 0); } }


        /// <summary>
        /// Use qty now instead of qty from the waiting list - Debtor invoice
        /// </summary>
        public bool _InvoiceUseQtyNow { get { return (_Flags & 0x0400000000000000) != 0; } set { _Flags = (_Flags & ~0x0400000000000000) | (value ? 0x0400000000000000 : 0); } }

        /// <summary>
        /// Show lines with quantity 0 when running Debtor invoice
        /// </summary>
        public bool _InvoiceShowEmptyLines { get { return (_Flags & 0x0800000000000000) != 0; } set { _Flags = (_Flags & ~0x0800000000000000) | (value ? 0x0800000000000000 : 0); } }
        
        /// <summary>
        /// No local bank account and fiktype,for invoiced debtor, do nothing
        /// </summary>
        public bool FirstInvoice { get { return (_Flags2 & 0x1) != 0; } set { _Flags2 = (_Flags2 & ~0x1) | (value ? 0x1 : 0); } }

        /// <summary>
        /// Use tasks when using project
        /// </summary>
        public bool ProjectTask { get { return (_Flags2 & 0x2) != 0; } set { _Flags2 = (_Flags2 & ~0x2) | (value ? 0x2 : 0); } }
        /// <summary>
        /// Use project budget 
        /// </summary>
        public bool ProjectBudget { get { return (_Flags2 & 0x4) != 0; } set { _Flags2 = (_Flags2 & ~0x4) | (value ? 0x4 : 0); } }
        /// <summary>
        /// true if payroll is visible else hidden
        /// </summary>
        public bool Payroll { get { return (_Flags2 & 0x8) != 0; } set { _Flags2 = (_Flags2 & ~0x8) | (value ? 0x8 : 0); } }
        
        /// <summary>
        /// Use cost price instead of std cost price when calculating profit (define cost price on staff level) 
        /// </summary>
        public bool _UseActualCostPrice { get { return (_Flags2 & 0x10) != 0; } set { _Flags2 = (_Flags2 & ~0x10) | (value ? 0x10 : 0); } }
        /// <summary>
        /// Whether to convert qty to stock qty in inventory ledger
        /// </summary>
        public bool _UseQtyInLedger { get { return (_Flags2 & 0x20) != 0; } set { _Flags2 = (_Flags2 & ~0x20) | (value ? 0x20 : 0); } }

        /// <summary>
        /// Whether to use vat operations based on zones (EU, worldwide, etc)
        /// </summary>
        public bool _UseVatOperation { get { return (_Flags2 & 0x40) != 0; } set { _Flags2 = (_Flags2 & ~0x40) | (value ? 0x40 : 0); } }

        /// <summary>
        /// Whether to Direct Debit Payments via DK Plusgiro
        /// </summary>
        public bool _DirectDebit { get { return (_Flags2 & 0x80) != 0; } set { _Flags2 = (_Flags2 & ~0x80) | (value ? 0x80 : 0); } }

        /// <summary>
        /// Create unrealized vat on project
        /// </summary>
        public bool _UseUnrealizedVat { get { return (_Flags2 & 0x100) != 0; } set { _Flags2 = (_Flags2 & ~0x100) | (value ? 0x100 : 0); } }

        /// <summary>
        /// Unit conversion on number to unit.
        /// </summary>
        public bool UnitConversion { get { return (_Flags2 & 0x200) != 0; } set { _Flags2 = (_Flags2 & ~0x200) | (value ? 0x200 : 0); } }

        /// <summary>
        /// if 0 or ItemVariants is false, then there are not an number variants , a value from 1 to 5 (if more than 1 then ItemVariants must be true)
        /// </summary>
        public int NumberOfVariants { get { return ItemVariants ? Math.Max((int)((_Flags2 >> 10) & 0x7), 1) : 0; } set { _Flags2 = (_Flags2 & ~(0x7 << 10)) | (((long)value & 0x7) << 10); } }
        
        /// <summary>
        /// true if TimeManagement is visible else hidden
        /// </summary>
        public bool TimeManagement { get { return (_Flags2 & 0x2000) != 0; } set { _Flags2 = (_Flags2 & ~0x2000) | (value ? 0x2000 : 0); } }

        /// <summary>
        /// If true purchase article account is visible else hidden
        /// </summary>
        public bool PurchaseAccounts { get { return (_Flags2 & 0x4000) != 0; } set { _Flags2 = (_Flags2 & ~0x4000) | (value ? 0x4000 : 0); } }

        /// <summary>
        /// If true Then Order with lines is removed else warning and cancel
        /// </summary>
        public bool _AllowDeleteOrderWithLines { get { return (_Flags2 & 0x8000) == 0; } set { _Flags2 = (_Flags2 & ~0x8000) | (value ? 0 : 0x8000); } }

        /// <summary>
        /// If true Then Purchase with lines is removed else warning and cancel
        /// </summary>
        public bool _AllowDeletePurchaseWithLines { get { return (_Flags2 & 0x10000) == 0; } set { _Flags2 = (_Flags2 & ~0x10000) | (value ? 0 : 0x10000); } }

        /// <summary>
        /// Trace field changes
        /// </summary>
        public bool TraceFieldChanges { get { return (_Flags2 & 0x20000) != 0; } set { _Flags2 = (_Flags2 & ~0x20000) | (value ? 0x20000 : 0); } }

        /// <summary>
        /// Inventory duty groups
        /// </summary>
        public bool InvDuty { get { return (_Flags2 & 0x40000) != 0; } set { _Flags2 = (_Flags2 & ~0x40000) | (value ? 0x40000 : 0); } }
        /// <summary>
        /// Company profiles
        /// </summary>
        public bool Profiles { get { return (_Flags2 & 0x80000) != 0; } set { _Flags2 = (_Flags2 & ~0x80000) | (value ? 0x80000 : 0); } }
        /// <summary>
        /// Fixed asset
        /// </summary>
        public bool FixedAsset { get { return (_Flags2 & 0x100000) != 0; } set { _Flags2 = (_Flags2 & ~0x100000) | (value ? 0x100000 : 0); } }

        /// <summary>
        /// From here on the switches live in _Flags2. Most use the normal sense, but the getters
        /// that test == 0 are inverted.
        /// </summary>
        public bool ProjectMaterial { get { return (_Flags2 & 0x200000) != 0; } set { _Flags2 = (_Flags2 & ~0x200000) | (value ? 0x200000 : 0); } }

        /// <summary>
        /// Use qty now instead of qty from the waiting list - Creditor invoice
        /// </summary>
        public bool _InvoiceUseQtyNowCre { get { return (_Flags2 & 0x400000) != 0; } set { _Flags2 = (_Flags2 & ~0x400000) | (value ? 0x400000 : 0); } }
        /// <summary>
        /// SendApproveReminder below keeps an hour count of 0–127 in the seven bits from bit 31,
        /// and InvBOMVariant is true only when InvBOM and ItemVariants are also on.
        /// </summary>
        public bool Bilagscan { get { return (_Flags2 & 0x800000) != 0; } set { _Flags2 = (_Flags2 & ~0x800000) | (value ? 0x800000 : 0); } }
        /// <summary>
        /// If true creditor packnote is visible else hidden
        /// </summary>
        public bool CreditorPacknote { get { return (_Flags2 & 0x1000000) != 0; } set { _Flags2 = (_Flags2 & ~0x1000000) | (value ? 0x1000000 : 0); } }
        /// <summary>
        /// True if Inventory SetupSizes button on Ribbon is visible, else hide
        /// </summary>
        public bool SetupSizes { get { return (_Flags2 & 0x2000000) != 0; } set { _Flags2 = (_Flags2 & ~0x2000000) | (value ? 0x2000000 : 0); } }
        /// <summary>
        /// True if Sales Order selection screen on Ribbon is visible, else hide
        /// </summary>
        public bool ApproveSalesOrders { get { return (_Flags2 & 0x4000000) != 0; } set { _Flags2 = (_Flags2 & ~0x4000000) | (value ? 0x4000000 : 0); } }
        /// <summary>
        /// True if Purchase Order selection screen on Ribbon is visible, else hide
        /// </summary>
        public bool ApprovePurchaseOrders { get { return (_Flags2 & 0x8000000) != 0; } set { _Flags2 = (_Flags2 & ~0x8000000) | (value ? 0x8000000 : 0); } }

        /// <summary>
        ///Include all variants in inventory counting. Load all variants or only current variant combination.
        /// </summary>
        public bool _LoadVariantsInCounting { get { return (_Flags2 & 0x10000000) == 0; } set { _Flags2 = (_Flags2 & ~0x10000000) | (value ? 0x0 : 0x10000000); } }
        /// <summary>
        /// When loading accounts in Debtor Invoice, override dimension with project dimension if the account have a project
        /// </summary>
        public bool _DimFromProject { get { return (_Flags2 & 0x20000000) != 0; } set { _Flags2 = (_Flags2 & ~0x20000000) | (value ? 0x20000000 : 0); } }
        /// <summary>
        /// True if Debtor Invoice UBL send on Server else send at start.
        /// </summary>
        public bool _OIOUBLSendOnServer { get { return (_Flags2 & 0x40000000) != 0; } set { _Flags2 = (_Flags2 & ~0x40000000) | (value ? 0x40000000 : 0); } }

        /// <summary>
        /// Remind to approve receipts, if not approved for x hours
        /// </summary>
        public int SendApproveReminder { get { return (int)(_Flags2 >> 31) & 0x7F; } set { _Flags2 = (_Flags2 & ~(0x7FL << 31)) | (((long)value & 0x7F) << 31); } }
        /// <summary>
        /// Show Product Cataplog
        /// </summary>
        public bool ProductCatalog { get { return (_Flags2 & 0x4000000000) != 0; } set { _Flags2 = (_Flags2 & ~0x4000000000) | (value ? 0x4000000000 : 0); } }
        /// <summary>
        /// Variant based BOM
        /// </summary>
        public bool InvBOMVariant { get { return (_Flags2 & 0x8000000000) != 0 && InvBOM && ItemVariants; } set { _Flags2 = (_Flags2 & ~0x8000000000) | (value ? 0x8000000000 : 0); } }

        /// <summary>
        /// Get all open projects for the user logged in (if the user is not su user)
        /// </summary>
        public bool MyProjects { get { return (_Flags2 & 0x10000000000) != 0; } set { _Flags2 = (_Flags2 & ~0x10000000000) | (value ? 0x10000000000 : 0); } }

        /// <summary>
        /// Show lines with quantity 0 in packnote
        /// </summary>
        public bool _PacknoteShowEmptyLines { get { return (_Flags2 & 0x20000000000) != 0; } set { _Flags2 = (_Flags2 & ~0x20000000000) | (value ? 0x20000000000 : 0); } }

        /// <summary>
        /// Update delivery date on orders and invoices from purchase and production
        /// </summary>
        public bool _UpdateDeliveryDate { get { return (_Flags2 & 0x40000000000) == 0; } set { _Flags2 = (_Flags2 & ~0x40000000000) | (value ? 0x0 : 0x40000000000); } }

        /// <summary>
        /// Project invoice accont add option to show pct invoice based on project own invoices
        /// true = show these rules
        /// false = do not show pct accont on these rules
        /// </summary>
        public bool _ProjShowPctAcontoInvoice { get { return (_Flags2 & 0x0800000000000) == 0; } set { _Flags2 = (_Flags2 & ~0x0800000000000) | (value ? 0x0 : 0x0800000000000); } }
        /// <summary>
        /// Valid rule for project invoice accont: Will be used on 0 settlements, previous 0% settlements
        /// true = show these rules
        /// false = do not show pct accont on these rules
        /// </summary>
        public bool _ProjZeroInvoice { get { return (_Flags2 & 0x100000000000) == 0; } set { _Flags2 = (_Flags2 & ~0x100000000000) | (value ? 0x0 : 0x100000000000); } }
        /// <summary>
        /// Valid rule for project invoice accont: Forskud til debitorer / acount for debtor
        /// true = show these rules
        /// false = do not show pct accont on these rules
        /// </summary>
        public bool _ProjOrderInvoice { get { return (_Flags2 & 0x200000000000) == 0; } set { _Flags2 = (_Flags2 & ~0x200000000000) | (value ? 0x0 : 0x200000000000); } }
        /// <summary>
        /// Store the integration guid on documents ex. debtor invoice, creditor invoice etc.
        /// </summary>
        public bool _AllowDocumentGuid { get { return (_Flags2 & 0x400000000000) != 0; } set { _Flags2 = (_Flags2 & ~0x400000000000) | (value ? 0x400000000000 : 0); } }

        #endregion

        #endregion

        /// <summary>
        /// Copies only the first feature word. _Flags2 and the admin flags stay as they were.
        /// </summary>
        public void CopyFunctions(Company FromCompany)
        {
            this._Flags = FromCompany._Flags;
        }
        /// <summary>
        /// Replaces all three flag words at once, for example with values received from the server.
        /// </summary>
        public void SetFlags(byte FlagsAdmin, long Flags, long Flags2)
        {
            this._FlagsAdmin = FlagsAdmin;
            this._Flags = Flags;
            this._Flags2 = Flags2;
        }

        #region Menu flags
        /// <summary>
        /// menuFlags is inverted: a set bit hides the menu, so 0 shows every menu.
        /// </summary>
        public bool ShowLedger { get { return (menuFlags & 0x2) == 0; } }
        public bool ShowDebtor { get { return (menuFlags & 0x4) == 0; } }
        public bool ShowCreditor { get { return (menuFlags & 0x8) == 0; } }
        public bool ShowInventory { get { return (menuFlags & 0x10) == 0; } }
        public bool ShowProject { get { return (menuFlags & 0x20) == 0; } }
        public bool ShowCompany { get { return (menuFlags & 0x80) == 0; } }
        public bool ShowTools { get { return (menuFlags & 0x100) == 0; } }
        public bool ShowCrm { get { return (menuFlags & 0x200) == 0; } }
        public bool ShowDashboard { get { return (menuFlags & 0x400) == 0; } }
        #endregion

        /// <summary>
        /// Total number of user field definitions over all tables, 0 before SetUserField has run.
        /// </summary>
        public int CountUserFields
        {
            get
            {
                int count = 0;
                if (Fields != null)
                {
                    foreach (var recs in Fields.Values)
                        count += recs.Length;
                }
                return count;
            }
        }

        /// <summary>
        /// Installs new user-field definitions. For enum fields it reuses the already split value
        /// list from the previous definitions when the format at the same index is unchanged, and
        /// otherwise splits the format on semicolons. Then it swaps the dictionary and resets the
        /// sorted name index.
        /// </summary>
        public void SetUserField(Dictionary<int, TableField[]> Fields)
        {
            if (Fields != null)
            {
                foreach(var recs in Fields.Values)
                {
                    for (int i = 0; i < recs.Length; i++)
                    {
                        var recLhs = recs[i];
                        // Only enum fields with a format string get an EnumLst. Other fields are
                        // left as they came.
                        if (recLhs._FieldType == CustomTypeCode.Enum && recLhs._Format != null)
                        {
                            // Reads the definitions still installed, because this.Fields is
                            // replaced only after the loop, so lists are compared old against new
                            // by table and position.
                            var rhsTbl = GetUserField(recLhs.TableId);
                            if (rhsTbl != null && rhsTbl.Length > i)
                            {
                                var rec2 = rhsTbl[i];
                                // Formats are compared as references, not by content. Only an
                                // identical string object counts as unchanged.
                                if (rec2._Format == recLhs._Format)
                                {
                                    recLhs._Format = rec2._Format;
                                    if (rec2.EnumLst != null)
                                    {
                                        recLhs.EnumLst = rec2.EnumLst;
                                        continue;
                                    }
                                }
                            }
                            // Reached when no list could be reused: differing format, missing old
                            // table, or an old field without a list.
                            recLhs.EnumLst = recLhs._Format.Split(IdObject.SemicolonArr);
                        }
                    }
                }
            }
            // The old sorted index refers to the previous definitions and must be cleared,
            // otherwise GetUserFieldIndex would return stale field numbers.
            this.Fields = Fields;
            if (_sortedFields != null)
                _sortedFields.Clear();
            // Creates the shared comparer that SortedFields relies on, so SetUserField must run
            // before the first indexed name lookup.
            if (sorter == null)
                sorter = new sortTableField();
        }

        /// <summary>
        /// Returns the definitions for one table id, or null when none are installed.
        /// </summary>
        public TableField[] GetUserField(int TableId)
        {
            TableField[] recs;
            if (Fields != null && Fields.TryGetValue(TableId, out recs))
                return recs;
            return null;
        }

        #region Optimized method

        /// <summary>
        /// Returns the zero-based index of a named user field in a table, or -1 when the table or
        /// the name is unknown. The sorted copy of the table's fields is built on first use and
        /// kept until SetUserField clears it.
        /// </summary>
        public int GetUserFieldIndex(int TableId, string Name)
        {
            var rec = _sortedFields?.Get(TableId);
            var sortedFlds = rec;
            if (rec == null)
            {
                var recs = GetUserField(TableId);
                if (recs != null)
                {
                    // Sorting works on a clone, so the arrays in Fields keep their declared order.
                    sortedFlds = new SortedFields(TableId, recs.Clone() as TableField[]);
                    if (_sortedFields != null)
                        _sortedFields.Add(sortedFlds);
                    else
                    {
                        // The first sorted table creates the cache object itself.
                        var add = new SQLCacheTemplateRow<SortedFields>(new SortedFields[] { sortedFlds });
                        if (_sortedFields == null)
                            _sortedFields = add;
                        else
                            _sortedFields.Add(sortedFlds);
                    }
                }
            }
            if (sortedFlds != null)
            {
                var flds = sortedFlds.Flds;
                int max = flds.Length - 1;
                // Binary search in which max stays a candidate. The loop ends when min meets max,
                // and the last candidate is checked after the loop. For example, with names
                // [A,B,C] and a search for C, index 1 gives B, then min becomes 2 and the loop
                // exits, and flds[2] matches.
                for (int min = 0; min < max; )
                {
                    var index = ((max - min) >> 1) + min;
                    var fld2 = flds[index];
                    int res = String.Compare(Name, fld2._Name);
                    if (res < 0)
                        max = index;
                    else if (res > 0)
                        min = index + 1;
                    else
                        return fld2.FieldNo - 1;
                }
                // An empty table gives max = -1, so the loop and this check are both skipped and
                // the result is -1.
                if (max >= 0)
                {
                    var fld2 = flds[max];
                    if (String.Compare(Name, fld2._Name) == 0)
                        return fld2.FieldNo - 1;
                }
            }
            return -1;
        }

        #endregion

        #region Streaming

        /// <summary>
        /// Company has no derived base type, so it is its own base entity type.
        /// </summary>
        public Type BaseEntityType() { return typeof(Company); }

        /// <summary>
        /// When either id is non-zero, ids decide equality. Two unsaved companies with id 0 are
        /// equal only when they are the same object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Company;
            if (other != null && (other._RowId != 0 || this._RowId != 0))
                return this._RowId == other._RowId;
            return ReferenceEquals(this, other);
        }

        /// <summary>
        /// Equal companies share a row id, so returning it keeps the hash consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Maps the client API version to the newest save format it understands. For example, API
        /// 70 gives format 11, API 76 gives 12, and anything below 47 gives 7. loadFields accepts
        /// formats 7–13.
        /// </summary>
        public static int _version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 77)
                return 13;
            if (ClientAPIVersion >= 76)
                return 12;
            if (ClientAPIVersion >= 70)
                return 11;
            if (ClientAPIVersion >= 68)
                return 10;
            if (ClientAPIVersion >= 67)
                return 9;
            if (ClientAPIVersion >= 47)
                return 8;
            return 7;
        }

        public int Version(int ClientAPIVersion) { return _version(ClientAPIVersion); }
        public int ClassId() { return CLASS_ID; }

        /// <summary>
        /// Saves all fields with the company's own rights.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            saveFields(w, SaveVersion, true, _Rights);
        }

        /// <summary>
        /// Writes the company in the given format. From format 8 on, a leading mask marks which
        /// optional fields follow. Older formats use a fixed mask that is not written. loadFields
        /// reads the same items in the same order, so a change here needs the matching change
        /// there.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion, bool AllFields, long UserRights)
        {
            long mask;
            // Identity and status bits are set whatever AllFields says. The address and contact
            // bits below only when the full record is written.
            if (SaveVersion >= 8)
            {
                mask = 0;
                if (_Id != null) mask |= 0x8;
                if (Streaming.HasValue(_Deactivated)) mask |= 0x40000;
                if (Streaming.HasValue(_Accountant)) mask |= 0x80000;
                if (Streaming.HasValue(_Deleted)) mask |= 0x100000;
                if (Streaming.HasValue(_BackupFrom)) mask |= 0x200000;
                if (AttachmentFlags != 0) mask |= 0x400000;
                if (_ClientId != null) mask |= 0x100000000;
                if (_EORI != null) mask |= 0x200000000;
                if (AllFields)
                {
                    if (_Address1 != null) mask |= 0x1;
                    if (_Address2 != null) mask |= 0x2;
                    if (_Address3 != null) mask |= 0x4;
                    if (_Dim1 != null) mask |= 0x10;
                    if (_Dim2 != null) mask |= 0x20;
                    if (_Dim3 != null) mask |= 0x40;
                    if (_Dim4 != null) mask |= 0x80;
                    if (_Dim5 != null) mask |= 0x100;
                    if (_Phone != null) mask |= 0x200;
                    if (_NationalBank != null) mask |= 0x400;
                    if (_SWIFT != null) mask |= 0x800;
                    if (_IBAN != null) mask |= 0x1000;
                    if (_FIK != null) mask |= 0x2000;
                    if (_Duns != null) mask |= 0x4000;
                    if (_Variant1 != null) mask |= 0x8000;
                    if (_Variant2 != null) mask |= 0x10000;
                    if (_Withholding != null) mask |= 0x20000;
                    // Each field added in a later format gets its bit only at that format or
                    // above, so an older reader never sees bits it cannot parse.
                    if (SaveVersion >= 9)
                    {
                        if (_Director != null) mask |= 0x800000;
                        if (_Chairman != null) mask |= 0x1000000;
                        if (_VatNumber != null) mask |= 0x2000000;
                        if (_CreditorIdNumber != null) mask |= 0x4000000;
                        if (_Www != null) mask |= 0x8000000;
                        if (_Email != null) mask |= 0x10000000;
                        if (_Fax != null) mask |= 0x20000000;
                    }
                    if (_Court != null && SaveVersion >= 10) mask |= 0x40000000;
                    if (_GLN != null && SaveVersion >= 11) mask |= 0x80000000;
                    if (SaveVersion >= 13)
                    {
                        if (_BankName != null) mask |= 0x400000000;
                        if (_CustomFields != null || userFields != null) mask |= 0x800000000;
                        if (_Variant3 != null) mask |= 0x1000000000;
                        if (_Variant4 != null) mask |= 0x2000000000;
                        if (_Variant5 != null) mask |= 0x4000000000;
                        if (_StartupUrl != null) mask |= 0x8000000000;
                        if (Streaming.HasValue(_MobilePay)) mask |= 0x10000000000;
                        if (_ForwardEmail != null) mask |= 0x20000000000;
                    }
                }
                // Format 7 readers expect no mask, so it is written only from format 8 on.
                w.writeNum(mask);
            }
            else
                mask = 0x1FBFFF;

            // The fixed header that every format shares. Its order must match the reads at the
            // start of loadFields.
            w.writeNum((long)_RowId);
            w.writeNum((long)_OwnerUid);
            w.writeByte(_Country);
            w.writeByte(_Currency);
            w.writeByte(_FlagsAdmin);
            w.writeNum(_Flags);
            Streaming.writeString(_Name, w);
            // loadFields stores this byte into _ident.
            w.writeByte((byte)123);
            // The rights written are the caller's, which lets the same company be sent with
            // different rights.
            w.writeNum(UserRights);
            w.writeByte((byte)_CompanyType);
            Streaming.writeSmallDate(_Created, w);
            if ((mask & 0x100000) != 0)
                Streaming.writeSmallDate(_Deleted, w);
            if ((mask & 0x40000) != 0)
                Streaming.writeSmallDate(_Deactivated, w);
            if ((mask & 0x80000) != 0)
                Streaming.writeNum(_Accountant, w);
            Streaming.writeSmallDate(_LastInvoice, w);
            if ((mask & 0x200000) != 0)
                Streaming.writeNum(_BackupFrom, w);
            if ((mask & 0x400000) != 0)
                w.writeByte(AttachmentFlags);
            // From format 12, _VatPeriod and the identifier strings live in the short part, so
            // they reach readers even when AllFields is false.
            if (SaveVersion >= 12)
            {
                w.writeByte(_VatPeriod);
                if ((mask & 0x8) != 0)
                    Streaming.writeString(_Id, w);
                if ((mask & 0x100000000) != 0)
                    Streaming.writeString(_ClientId, w);
                if ((mask & 0x200000000) != 0)
                    Streaming.writeString(_EORI, w);
            }
            // Tells the reader whether the full record follows. The reader stops here when this
            // byte is 0.
            w.writeByte(AllFields ? (byte)1 : (byte)0);
            if (!AllFields)
                return;

            if (SaveVersion >= 11)
                w.writeNum(_Flags2);
            // Saved in hundreds and multiplied back on load. For example, 12345 is written as 123
            // and read back as 12300.
            if (SaveVersion >= 10)
                w.writeNum((long)(_TransInYear / 100));
            if ((mask & 0x1) != 0) Streaming.writeString(_Address1, w);
            if ((mask & 0x2) != 0) Streaming.writeString(_Address2, w);
            if ((mask & 0x4) != 0) Streaming.writeString(_Address3, w);
            // Before format 12 the _Id string is part of the full record at this position instead
            // of the short part.
            if (SaveVersion < 12 && (mask & 0x8) != 0) Streaming.writeString(_Id, w);
            if ((mask & 0x10) != 0) Streaming.writeString(_Dim1, w);
            if ((mask & 0x20) != 0) Streaming.writeString(_Dim2, w);
            if ((mask & 0x40) != 0) Streaming.writeString(_Dim3, w);
            if ((mask & 0x80) != 0) Streaming.writeString(_Dim4, w);
            if ((mask & 0x100) != 0) Streaming.writeString(_Dim5, w);
            if ((mask & 0x200) != 0) Streaming.writeString(_Phone, w);
            if ((mask & 0x400) != 0) Streaming.writeString(_NationalBank, w);
            if ((mask & 0x800) != 0) Streaming.writeString(_SWIFT, w);
            if ((mask & 0x1000) != 0) Streaming.writeString(_IBAN, w);
            if ((mask & 0x2000) != 0) Streaming.writeString(_FIK, w);
            if ((mask & 0x4000) != 0) Streaming.writeString(_Duns, w);
            w.writeByte(_FIKDebtorIdPart);
            if ((mask & 0x20000) != 0) Streaming.writeString(_Withholding, w);
            // The creation date appears a second time in the full record. loadFields reads it
            // again and keeps the later value.
            Streaming.writeSmallDate(_Created, w);
            if ((mask & 0x8000) != 0) Streaming.writeString(_Variant1, w);
            if ((mask & 0x10000) != 0) Streaming.writeString(_Variant2, w);
            // Fields from format 9 on use writeNotNullStr, the mask bit having already shown that
            // they are non-null.
            if ((mask & 0x800000) != 0) w.writeNotNullStr(_Director);
            if ((mask & 0x1000000) != 0) w.writeNotNullStr(_Chairman);
            if ((mask & 0x2000000) != 0) w.writeNotNullStr(_VatNumber);
            if ((mask & 0x4000000) != 0) w.writeNotNullStr(_CreditorIdNumber);
            if ((mask & 0x8000000) != 0) w.writeNotNullStr(_Www);
            if ((mask & 0x10000000) != 0) w.writeNotNullStr(_Email);
            if ((mask & 0x20000000) != 0) w.writeNotNullStr(_Fax);
            if ((mask & 0x40000000) != 0) w.writeNotNullStr(_Court);
            if ((mask & 0x80000000) != 0) w.writeNotNullStr(_GLN);
            if ((mask & 0x400000000) != 0) w.writeNotNullStr(_BankName);
            if ((mask & 0x1000000000) != 0) w.writeNotNullStr(_Variant3);
            if ((mask & 0x2000000000) != 0) w.writeNotNullStr(_Variant4);
            if ((mask & 0x4000000000) != 0) w.writeNotNullStr(_Variant5);
            if ((mask & 0x8000000000) != 0) w.writeNotNullStr(_StartupUrl);
            if ((mask & 0x10000000000) != 0) w.writeNum(_MobilePay);
            if ((mask & 0x20000000000) != 0) w.writeNotNullStr(_ForwardEmail);
            // Decoded values are packed from the current definitions. Otherwise the raw packed
            // bytes are written as loaded.
            if ((mask & 0x800000000) != 0)
            {
                if (userFields != null)
                {
                    // The packed buffer is released once written, so it must not be used after
                    // this block. A null result writes an empty marker byte instead.
                    var packed = userFields.PackFieldsInStreamingManager(UserFieldDef());
                    if (packed != null)
                    {
                        w.writeBytes((Unistream)packed);
                        packed.Release();
                    }
                    else
                        w.writeByte0();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }

        /// <summary>
        /// Reads a company in formats 7–13, mirroring saveFields item by item. Optional fields
        /// whose mask bit is clear are reset to null, zero or MinValue, so loading into a reused
        /// instance leaves no stale values.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Formats outside the supported range are handed to VersionException.Exit before any
            // bytes are read.
            if (SavedWithVersion < 7 || SavedWithVersion > 13)
                VersionException.Exit(this, SavedWithVersion);

            // Format 7 carries no mask, so the same fixed mask that saveFields assumes is used.
            long mask = SavedWithVersion >= 8 ? r.readNum() : 0x1FBFFF;

            _RowId = (int)r.readNum();
            // The registered instance with this id, or this instance when none is registered,
            // supplies the current value that is passed into each string read alongside its
            // maximum length.
            var cached = Company.Get(_RowId) ?? this;
            _OwnerUid = (int)r.readNum();
            _Country = r.readByte();
            _Currency = r.readByte();
            _FlagsAdmin = r.readByte();
            _Flags = r.readNum();
            // The second argument to each readString is the matching field of the cached instance,
            // and the number is the maximum length.
            _Name = Streaming.readString(r, cached._Name, 60);
            _ident = r.readByte();
            var rights = r.readNum();
            // Zero rights on the stream keep the rights this instance already had.
            if (rights != 0)
                _Rights = rights;
            _CompanyType = (CompanyTypeType)r.readByte();
            // Reset before the optional reads, so a field whose bit is clear ends up at its
            // default.
            _Deleted = DateTime.MinValue;
            _Deactivated = DateTime.MinValue;
            _Accountant = 0;
            _BackupFrom = 0;
            AttachmentFlags = 0;
            _Created = Streaming.readSmallDate(r);
            if ((mask & 0x100000) != 0)
                _Deleted = Streaming.readSmallDateNull(r);
            if ((mask & 0x40000) != 0)
                _Deactivated = Streaming.readSmallDateNull(r);
            if ((mask & 0x80000) != 0)
                _Accountant = Streaming.readNum32Null(r);
            _LastInvoice = Streaming.readSmallDateNull(r);
            if ((mask & 0x200000) != 0)
                _BackupFrom = Streaming.readNum32Null(r);
            if ((mask & 0x400000) != 0)
                AttachmentFlags = r.readByte();
            // Format 12 and later put the VAT period and identifier strings in the short part,
            // matching where saveFields writes them.
            if (SavedWithVersion >= 12)
            {
                _VatPeriod = r.readByte();
                _Id = (mask & 0x8) != 0 ? Streaming.readString(r, cached._Id, 20) : null;
                _ClientId = (mask & 0x100000000) != 0 ? Streaming.readString(r, cached._ClientId, 20) : null;
                _EORI = (mask & 0x200000000) != 0 ? Streaming.readString(r, cached._EORI, 20) : null;
            }
            // A zero byte means the writer sent only the short part. The full-record fields keep
            // their previous values.
            if (r.readByte() == 0)
                return;

            if (SavedWithVersion >= 11)
                _Flags2 = r.readNum();
            // Read back in hundreds, matching the division in saveFields.
            if (SavedWithVersion >= 10)
                _TransInYear = (int)r.readNum() * 100;
            _Address1 = (mask & 0x1) != 0 ? Streaming.readString(r, cached._Address1, 40) : null;
            _Address2 = (mask & 0x2) != 0 ? Streaming.readString(r, cached._Address2, 40) : null;
            _Address3 = (mask & 0x4) != 0 ? Streaming.readString(r, cached._Address3, 40) : null;
            if (SavedWithVersion < 12 && (mask & 0x8) != 0)
                _Id = Streaming.readString(r, cached._Id, 20);
            _Dim1 = (mask & 0x10) != 0 ? Streaming.readString(r, cached._Dim1, 15) : null;
            _Dim2 = (mask & 0x20) != 0 ? Streaming.readString(r, cached._Dim2, 15) : null;
            _Dim3 = (mask & 0x40) != 0 ? Streaming.readString(r, cached._Dim3, 15) : null;
            _Dim4 = (mask & 0x80) != 0 ? Streaming.readString(r, cached._Dim4, 15) : null;
            _Dim5 = (mask & 0x100) != 0 ? Streaming.readString(r, cached._Dim5, 15) : null;
            _Phone = (mask & 0x200) != 0 ? Streaming.readString(r, cached._Phone, 20) : null;
            _NationalBank = (mask & 0x400) != 0 ? Streaming.readString(r, cached._NationalBank, 30) : null;
            _SWIFT = (mask & 0x800) != 0 ? Streaming.readString(r, cached._SWIFT, 11) : null;
            _IBAN = (mask & 0x1000) != 0 ? Streaming.readString(r, cached._IBAN, 40) : null;
            _FIK = (mask & 0x2000) != 0 ? Streaming.readString(r, cached._FIK, 10) : null;
            _Duns = (mask & 0x4000) != 0 ? Streaming.readString(r, cached._Duns, 9) : null;
            _FIKDebtorIdPart = r.readByte();
            // Withholding is read as a key string of the Withholding type, not as a plain
            // length-limited string.
            _Withholding = (mask & 0x20000) != 0 ? Streaming.ReadKeyStr(r, typeof(Withholding)) : null;
            // Second copy of the creation date, which overrides the one read in the header.
            _Created = Streaming.readSmallDate(r);
            _Variant1 = (mask & 0x8000) != 0 ? Streaming.readString(r, cached._Variant1, 15) : null;
            _Variant2 = (mask & 0x10000) != 0 ? Streaming.readString(r, cached._Variant2, 15) : null;
            _Director = (mask & 0x800000) != 0 ? Streaming.readString(r, cached._Director, 100) : null;
            _Chairman = (mask & 0x1000000) != 0 ? Streaming.readString(r, cached._Chairman, 60) : null;
            _VatNumber = (mask & 0x2000000) != 0 ? Streaming.readString(r, cached._VatNumber, 20) : null;
            _CreditorIdNumber = (mask & 0x4000000) != 0 ? Streaming.readString(r, cached._CreditorIdNumber, 20) : null;
            _Www = (mask & 0x8000000) != 0 ? Streaming.readString(r, cached._Www, 50) : null;
            _Email = (mask & 0x10000000) != 0 ? Streaming.readString(r, cached._Email, 60) : null;
            _Fax = (mask & 0x20000000) != 0 ? Streaming.readString(r, cached._Fax, 20) : null;
            _Court = (mask & 0x40000000) != 0 ? Streaming.readString(r, cached._Court, 40) : null;
            _GLN = (mask & 0x80000000) != 0 ? Streaming.readString(r, cached._GLN, 13) : null;
            _BankName = (mask & 0x400000000) != 0 ? Streaming.readString(r, cached._BankName, 50) : null;
            _Variant3 = (mask & 0x1000000000) != 0 ? Streaming.readString(r, cached._Variant3, 15) : null;
            _Variant4 = (mask & 0x2000000000) != 0 ? Streaming.readString(r, cached._Variant4, 15) : null;
            _Variant5 = (mask & 0x4000000000) != 0 ? Streaming.readString(r, cached._Variant5, 15) : null;
            _StartupUrl = (mask & 0x8000000000) != 0 ? Streaming.readString(r, cached._StartupUrl, 200) : null;
            _MobilePay = (mask & 0x10000000000) != 0 ? r.readNum() : 0;
            _ForwardEmail = (mask & 0x20000000000) != 0 ? Streaming.readString(r, cached._ForwardEmail, 60) : null;
            // readBytes reports whether the bytes match the cached instance's. In that case the
            // already decoded values are reused, unless the reader is for internal use, so
            // unchanged user fields are not decoded again.
            if ((mask & 0x800000000) != 0)
            {
                bool sameData;
                _CustomFields = Streaming.readBytes(cached._CustomFields, r, out sameData);
                if (sameData && !r.InternalUse)
                    userFields = cached.userFields;
                else
                    userFields = null;
            }
            else
                _CustomFields = null;
        }

        #endregion

        #region Payment codes

        /// <summary>
        /// The three countries whose payment references get the prefixed, fixed-length form built
        /// in GenerateFIK.
        /// </summary>
        static bool UsesFIK(CountryCode country)
        {
            return country == CountryCode.Denmark || country == CountryCode.FaroeIslands || country == CountryCode.Greenland;
        }

        /// <summary>
        /// Builds the full payment reference. For the countries handled by UsesFIK, the instruction
        /// is wrapped as prefix + instruction + '+' + creditor number or eight zeros + '&lt;'. For
        /// any other country the plain instruction is returned.
        /// </summary>
        public string GenerateFIK(string Account, long InvoiceNumber)
        {
            var sb = this.GenerateFIKInstruction(Account, InvoiceNumber);
            if (UsesFIK(_CountryId))
            {
                string prefix;
                // The prefix is chosen by the payment code option. Unknown options fall back to
                // the default case, like option 0.
                switch (_PaymentCodeOption)
                {
                    case 1: prefix = "+73<"; break;
                    case 2: prefix = "+75<"; break;
                    case 3: prefix = "+04<"; break;
                    default: prefix = "+71<"; break;
                }
                sb.Insert(0, prefix);
                sb.Append('+');
                // Without a configured creditor number, eight zero digits keep the length of the
                // reference fixed.
                if (_FIK != null)
                    sb.Append(_FIK);
                else
                    sb.Append('0', 8);
                sb.Append('<');
            }
            return sb.ToStringAndRelease();
        }

        /// <summary>
        /// Uses the company's account length, payment option and country.
        /// </summary>
        public StringBuilderReuse GenerateFIKInstruction(string Account, long InvoiceNumber)
        {
            return GenerateFIKInstruction((int)_FIKDebtorIdPart, _PaymentCodeOption, Account, InvoiceNumber, _CountryId);
        }

        /// <summary>
        /// Builds a digit string of account part + invoice number + check digit. For example, in a
        /// UsesFIK country with Acclen 3, option 0, Account "42" and invoice 7: "42" is padded to
        /// "042", 7 is appended, zeros are inserted after the account to reach 14 digits
        /// ("04200000000007" with the 7 last), and the mod-10 check digit 5 is appended.
        /// </summary>
        public static StringBuilderReuse GenerateFIKInstruction(int Acclen, int _PaymentCodeOption, string Account, long InvoiceNumber, CountryCode country)
        {
            var sb = StringBuilderReuse.Create();
            var isFIK = UsesFIK(country);
            // The account is used only when it has at most Acclen characters, all of them digits.
            // A longer or non-numeric account is replaced by zeros. An empty account yields only
            // zeros.
            if (Acclen > 0 && Account != null)
            {
                if (isFIK)
                {
                    // For these countries the account part is capped so that it fits the fixed
                    // total length, which is 14 for options 0–1 and 15 otherwise.
                    var maxLen = _PaymentCodeOption <= 1 ? 14 : 15;
                    if (Acclen > maxLen)
                        Acclen = maxLen;
                }
                // Scans from the end. pos drops below 0 only when every character is a digit.
                var pos = Account.Length;
                if (pos <= Acclen)
                {
                    while (--pos >= 0)
                    {
                        var ch = Account[pos];
                        if (ch < '0' || ch > '9')
                            break;
                    }
                    if (pos < 0)
                        sb.Append(Account);
                }
            }
            // Left-pads the account part with zeros to exactly Acclen digits.
            while (sb.Length < Acclen)
                sb.Insert(0, '0');
            // The invoice number follows the account part with no separator.
            sb.AppendNum(InvoiceNumber);

            int checkDigit;
            if (isFIK)
            {
                // Too long a string is cut from the right, dropping trailing invoice digits. Too
                // short a string gets zeros inserted between account and invoice, so the invoice
                // number stays right-aligned.
                var totalLen = _PaymentCodeOption <= 1 ? 14 : 15;
                if (sb.Length > totalLen)
                    sb.Length = totalLen;
                else
                {
                    while (sb.Length < totalLen)
                        sb.Insert(Acclen, '0');
                }
                // Mod-10 weighting from the rightmost digit, doubling it and then every second
                // digit to its left. A doubled value above 9 has 9 subtracted. For example, 7
                // doubled is 14, which counts as 5.
                int sum = 0, shift = 1, i = totalLen;
                while (--i >= 0)
                {
                    int digit = (sb[i] - '0') << shift;
                    if (digit > 9)
                        digit -= 9;
                    sum += digit;
                    shift = 1 - shift;
                }
                // The check digit brings the sum up to a multiple of 10. For example, a sum of 15
                // gives 10 - 5 = 5, and a sum ending in 0 gives 0, not 10.
                checkDigit = 10 - sum % 10;
                if (checkDigit == 10)
                    checkDigit = 0;
            }
            else if (country == CountryCode.Norway)
            {
                // Same weighting over the whole string, which has no fixed length here. For
                // example, invoice "123" with no account: 3→6, 2→2, 1→2, sum 10.
                int sum = 0, shift = 1, i = sb.Length;
                while (--i >= 0)
                {
                    int digit = (sb[i] - '0') << shift;
                    if (digit > 9)
                        digit -= 9;
                    sum += digit;
                    shift = 1 - shift;
                }
                // Same result as the branch above written another way. For a sum of 10 this is ((1
                // + 1) * 10 - 10) % 10 = 0, so "123" becomes "1230".
                checkDigit = ((sum / 10 + 1) * 10 - sum) % 10;
            }
            else
                return sb;

            // Countries other than the ones above returned earlier without a check digit.
            sb.Append((char)('0' + checkDigit));
            return sb;
        }

        #endregion
    }
}

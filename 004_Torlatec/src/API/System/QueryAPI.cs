/*
 * Sends query requests to a remote service and turns the replies into entity arrays, master-detail
 * arrays or streaming readers, and also manages the company's per-type caches. Every request
 * starts with InitCall and a call id, then PackWhere writes the table type, the master records and
 * the filter elements, and Call or CallSync sends the stream. The reply bytes go to the unpack
 * helpers. Async methods wrap the reply in a TaskCompletionSource and share one fault pattern:
 * _LastError is set, then the task either completes with null or carries the exception. The public
 * flag fields change how every later call on the same instance behaves.
 */
namespace Torlatec.API.System
{
    using Torlatec.API.Service;
    using Torlatec.DataModel;
    using Torlatec.Common;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Reflection;
    using global::System.Threading.Tasks;

    public class QueryAPI : BaseAPI
    {
        public override byte Version { get { return 3; } }

        /// <summary>
        /// Each call-id property builds a new Guid from a constant string on every access; InitCall
        /// takes one of these to pick the remote operation that the rest of the stream belongs to.
        /// </summary>
        public static Guid ValidateGuid { get { return new Guid("bf936681-c091-4580-aad4-686dc6daf631"); } }
        public static Guid GetKeyValuesGuid { get { return new Guid("e2db6586-a42c-438c-807a-f321a5919433"); } }
        public static Guid QueryGuid { get { return new Guid("19e8a654-eb75-48c0-bf31-f508ac8db792"); } }
        public static Guid QueryMasterDetailGuid { get { return new Guid("29705b6e-444f-45d5-b67d-f83e348a110d"); } }

        /// <summary>
        /// When true, a faulted async call completes its task with null instead of the exception;
        /// _LastError is set to SomethingWentWrong in both cases.
        /// </summary>
        public bool ReturnNullOnException;
        /// <summary>
        /// Seeded from TorlatecConnection in both constructors. It enables the cache refresh in
        /// Query and QuerySync for full-table IdKey queries, and its negation is passed as the last
        /// argument of UnpackCompression.
        /// </summary>
        public bool UpdateCacheOnQuery;
        /// <summary>
        /// When false, a cache-refreshing query runs on the type returned by
        /// CompanyEntity.GetUserType, and the results are copied back to the caller's type.
        /// </summary>
        public bool KeepTypeInQuery;
        /// <summary>
        /// Passed to PackWhere for the main select section, where it adds 2 to the leading mode
        /// byte.
        /// </summary>
        public bool ForcePrimarySQL;

        /// <summary>
        /// Holds the in-flight Call task of the Query overloads and is cleared in their
        /// continuation; QueryReader never sets it. Overlapping queries on one instance overwrite
        /// each other's value.
        /// </summary>
        public Task BaseQueryTask;

        public QueryAPI(BaseAPI api) : base(api)
        {
            UpdateCacheOnQuery = TorlatecConnection.UpdateCacheOnQuery;
        }

        public QueryAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity)
        {
            UpdateCacheOnQuery = TorlatecConnection.UpdateCacheOnQuery;
        }

        /// <summary>
        /// Wraps the company's untyped cache in a typed view; returns null when no cache has been
        /// loaded for T, and loads nothing itself.
        /// </summary>
        public SQLTableCache<T> GetCache<T>() where T : TorlatecBaseEntity, IdKey, new()
        {
            var cache = CompanyEntity.GetCache(typeof(T));
            return cache != null ? new SQLTableCache<T>(cache) : null;
        }

        public SQLCache GetCache(Type ObjectType)
        {
            return CompanyEntity.GetCache(ObjectType);
        }

        /// <summary>
        /// Starts a load only when no cache exists yet; the returned task is discarded, so its
        /// outcome is not observed here.
        /// </summary>
        public void LoadCacheInBackground(Type ObjectType)
        {
            if (CompanyEntity.GetCache(ObjectType) == null)
                CompanyEntity.LoadCache(ObjectType, this);
        }

        public Task<SQLCache> LoadCache(Type ObjectType)
        {
            return LoadCache(ObjectType, false);
        }

        /// <summary>
        /// With force, the load runs even when a cache exists. Otherwise an existing cache comes
        /// back as an already-completed task, so callers can always await the result.
        /// </summary>
        public Task<SQLCache> LoadCache(Type ObjectType, bool force)
        {
            var SQLCache = CompanyEntity.GetCache(ObjectType);
            if (SQLCache == null || force)
                return CompanyEntity.LoadCache(ObjectType, this, force);

            var tcs = new TaskCompletionSource<SQLCache>();
            tcs.SetResult(SQLCache);
            return tcs.Task;
        }

        public Task<SQLTableCache<T>> LoadCache<T>() where T : TorlatecBaseEntity, IdKey, new()
        {
            return LoadCache<T>(false);
        }

        /// <summary>
        /// Takes one of three paths: an existing cache without force completes at once; a loader
        /// task that has already finished is wrapped synchronously; otherwise a continuation wraps
        /// the result once the load ends.
        /// </summary>
        public Task<SQLTableCache<T>> LoadCache<T>(bool force) where T : TorlatecBaseEntity, IdKey, new()
        {
            var tcs = new TaskCompletionSource<SQLTableCache<T>>(TaskCreationOptions.RunContinuationsAsynchronously); // Ensure the returned Task is not blocked by user code.

            SQLCache sqlcache = CompanyEntity.GetCache(typeof(T));
            if (sqlcache != null && !force)
            {
                tcs.SetResult(new SQLTableCache<T>(sqlcache));
                return tcs.Task;
            }

            var task = CompanyEntity.LoadCache(typeof(T), this, force);
            if (task.IsCompleted)
                tcs.SetResult(new SQLTableCache<T>(task.Result));
            else
                task.ContinueWith(e =>
                {
                    // Same fault handling as the other async methods: _LastError is set first,
                    // then ReturnNullOnException chooses between a null result and the exception.
                    if (e.IsFaulted)
                    {
                        _LastError = ErrorCodes.SomethingWentWrong;
                        if (ReturnNullOnException)
                            tcs.TrySetResult(null);
                        else
                            tcs.TrySetException(e.Exception);
                        return;
                    }
                    tcs.SetResult(new SQLTableCache<T>(e.Result));

                }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Passes every element of MasterEntities to the child, in order. With a null list, the
        /// company entity itself becomes the master. Nothing happens when the child is null, which
        /// is the case whenever the queried type is not a TorlatecChildEntity.
        /// </summary>
        public void SetMaster(TorlatecChildEntity Child, IEnumerable<TorlatecBaseEntity> MasterEntities)
        {
            if (Child != null)
            {
                if (MasterEntities != null)
                {
                    foreach (var rec in MasterEntities)
                        Child.SetMaster(rec);
                }
                else
                    Child.SetMaster(CompanyEntity);
            }
        }

        /// <summary>
        /// Only the simple type name is written, without namespace, so the receiving side has to
        /// resolve the table by that name.
        /// </summary>
        static internal void StreamType(CustomWriter w, Type TableType)
        {
            w.write(TableType.Name);
        }

        /// <summary>
        /// Writes the type name before the record so the reader knows how to decode the record that
        /// follows.
        /// </summary>
        static internal void StreamTypeAndRecord(CustomWriter w, TorlatecBaseEntity record)
        {
            StreamType(w, record.BaseEntityType());
            w.ToStream(record);
        }

        /// <summary>
        /// Validates of the KeyStr, is a valid unique key for the pass table type
        /// </summary>
        /// <param name="KeyStr">The Key string derived from using: string KeyStr = TorlatecBaseEntity.new().Key</param>
        /// <param name="TableType">The type of the table which the unique key should be validated for</param>
        public Task<ErrorCodes> ValidateKeyStr(string KeyStr, Type TableType)
        {
            // The request is the call id, the table type name and then the key string; the reply
            // is read back as an ErrorCodes value.
            var cs = InitCall(ValidateGuid);
            StreamType(cs, TableType);
            cs.write(KeyStr);
            return CallErrorCode(cs);
        }

        /// <summary>
        /// The request is the type name, then MaxRecords as a number, then the filter string; the
        /// raw reply bytes are returned unparsed.
        /// </summary>
        internal Task<byte[]> CallKeyValues(Type TableType, int MaxRecords, string Filter)
        {
            var cs = InitCall(GetKeyValuesGuid);
            StreamType(cs, TableType);
            cs.writeNum(MaxRecords);
            cs.write(Filter);

            return Call(cs);
        }

        public Task<KeyNamePair[]> GetKeyValues(Type TableType, int MaxRecords, string Filter)
        {
            TaskCompletionSource<KeyNamePair[]> tcs = new TaskCompletionSource<KeyNamePair[]>();
            var query = CallKeyValues(TableType, MaxRecords, Filter);
            query.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.SomethingWentWrong;
                    if (ReturnNullOnException)
                        tcs.TrySetResult(null);
                    else
                        tcs.TrySetException(e.Exception);
                    return;
                }

                KeyNamePair[] result;
                // When unpack returns null, the task completes with null rather than an empty
                // array.
                var ar = unpack(e.Result);
                if (ar != null)
                    result = (KeyNamePair[])StreamingManager.ToArray(typeof(KeyNamePair), ar, 88, CompanyId);
                else
                    result = null;
                tcs.TrySetResult(result);

            }, TaskContinuationOptions.None);

            return tcs.Task;
        }

        /// <summary>
        /// Used with Array.Sort in Query and QuerySync. Keys are compared in the order they were
        /// added, and the first key that differs decides the order.
        /// </summary>
        public class Sorter : global::System.Collections.IComparer
        {
            List<props> sortingProperties;
            readonly Type TableType;
            /// <summary>
            /// Holds either a PropertyInfo or a FieldInfo for one sort key, never both; Compare
            /// checks propInfo first.
            /// </summary>
            class props
            {
                public FieldInfo fieldInfo;
                public PropertyInfo propInfo;
                public bool Ascending;
            }
            
            public bool HasSorting { get { return sortingProperties.Count > 0; } }
            public Sorter(Type TableType)
            {
                sortingProperties = new List<props>();
                this.TableType = TableType;
            }
            
            public void Add(PropValuePair Sort)
            {
                this.Add(Sort.Prop, Sort.Descending);
            }
            /// <summary>
            /// Looks for a public property first, then a public field with the same name, then a
            /// field with a leading underscore. An unknown name is ignored without error, so
            /// HasSorting can stay false after Add.
            /// </summary>
            public void Add(string Property, bool Descending = false)
            {
                var Info = TableType.GetProperty(Property);
                if (Info != null)
                    sortingProperties.Add(new props() { propInfo = Info, Ascending = !Descending });
                else
                {
                    var finfo = TableType.GetField(Property);
                    if (finfo == null)
                        finfo = TableType.GetField("_" + Property);
                    if (finfo != null)
                        sortingProperties.Add(new props() { fieldInfo = finfo, Ascending = !Descending });
                }
            }
            /// <summary>
            /// Values taken from x are cast to IComparable. A non-null x against a null y gives -1,
            /// and a null x against a non-null y gives 1, so in ascending order nulls go last and
            /// in descending order first; two nulls tie and the next key is tried. For example,
            /// with Name ascending, x.Name="A" and y.Name=null returns -1, so x sorts before y.
            /// </summary>
            public int Compare(object x, object y)
            {
                for (int i = 0; i < sortingProperties.Count; i++)
                {
                    var p = sortingProperties[i];
                    object valy;
                    IComparable valx;
                    if (p.propInfo != null)
                    {
                        valy = p.propInfo.GetValue(y);
                        valx = (IComparable)p.propInfo.GetValue(x);
                    }
                    else
                    {
                        valy = p.fieldInfo.GetValue(y);
                        valx = (IComparable)p.fieldInfo.GetValue(x);
                    }
                    if (valx != null)
                    {
                        int res = valy != null ? valx.CompareTo(valy) : -1;
                        if (res != 0)
                        {
                            if (p.Ascending)
                                return res;
                            return -res;
                        }
                    }
                    else if (valy != null)
                    {
                        if (p.Ascending)
                            return 1;
                        return -1;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Writes three sections in this order: a mode byte with the type (or type plus record),
        /// the master list, and the filter list. It returns a Sorter only when LocalSort is set and
        /// at least one Order element resolved to a member.
        /// </summary>
        static Sorter PackWhere(StreamingManager cs, TorlatecBaseEntity SelectType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere, bool LocalSort = false, bool forcePrimarySQL = false)
        {
            // For the listed class ids the whole SelectType record is streamed after its type and
            // the mode byte is odd (1, or 3 with forcePrimarySQL). For every other class only the
            // base type name is streamed, with 0 or 2.
            switch (SelectType.ClassId())
            {
                case PackageCompaniesClasses.GLAccountClientClassId:
                case PackageCompaniesClasses.InvSalesOrderClassId:
                case PackageCompaniesClasses.InvUnitGroupPriceClassId:
                case PackageCompaniesClasses.InvDimPriceClassId:
                case PackageCompaniesClasses.InvDimLinePriceClassId:
                case PackageCompaniesClasses.InvDimLineClassId:
                    cs.writeByte((forcePrimarySQL ? (byte)3 : (byte)1)); // Only way to activate inheritance And Only one object with wanted properties... can be checked on server for execution of generic code
                    StreamTypeAndRecord(cs, SelectType);
                    break;
                default:
                    cs.writeByte((forcePrimarySQL ? (byte)2 : (byte)0)); // Only way to activate inheritance And Only one object with wanted properties... can be checked on server for execution of generic code
                    StreamType(cs, SelectType.BaseEntityType());
                    break;
            }


            // Null masters are counted first so that the number written matches the records
            // streamed afterwards. Masters is enumerated twice, so it must yield the same items
            // both times. A null list is written as a single zero byte, and an empty list as a
            // count of 0.
            if (Masters != null)
            {
                int len = 0;
                foreach (var master in Masters)
                {
                    if (master != null)
                        ++len;
                }
                cs.writeNum(len);
                if (len > 0)
                {
                    // The limit is checked after the count has been written, so an exception
                    // leaves a partly built stream behind.
                    if (len > BaseDocument.MaxMaster)
                        throw new TorlatecException("Too many Masters");
                    foreach (var master in Masters)
                    {
                        if (master != null)
                            StreamTypeAndRecord(cs, master);
                    }
                }
            }
            else
                cs.writeByte0();

            Sorter sorter = null;
            if (PropWhere != null)
            {
                // The array is allocated when the first non-null element arrives; if every element
                // is null, count stays 0 and only a zero byte is written.
                PropValuePair[] ar = null;
                int count = 0;
                foreach (var p in PropWhere)
                {
                    if (p == null)
                        continue;
                    if (ar == null)
                        ar = new PropValuePair[BaseDocument.MaxDepth + 1];

                    // With LocalSort, Order elements go to the Sorter and are not sent. Without it
                    // they fall through and are streamed like any other element, so the server
                    // does the sorting.
                    if (p.Nodetype == Torlatec.Common.SelectType.Order)
                    {
                        if (LocalSort)
                        {
                            if (sorter == null)
                                sorter = new Sorter(SelectType.GetType());
                            sorter.Add(p);
                            continue;
                        }
                    }
                    else if (p.Nodetype <= Torlatec.Common.SelectType.And)
                    {
                        var pname = p.Prop;
                        if (string.IsNullOrEmpty(pname))
                            continue;
                        if (pname[0] == '_')
                            p.Prop = pname = pname.Remove(0, 1);
                        bool found = false;
                        // Scans backward over the elements already kept, looking for the same
                        // property, so that repeated conditions on one property are merged into
                        // the earlier element.
                        for (int i = count; (--i) >= 0; )
                        {
                            var wp = ar[i];
                            if (wp.Prop == pname)
                            {
                                // If the earlier element has no OR list, it takes over the new
                                // element's list, which may itself be null.
                                if (wp.OrList == null || wp.OrList.Count == 0)
                                    wp.OrList = p.OrList;
                                else if (p.OrList != null)
                                {
                                    // Range merge: if the earlier element's last OR node is
                                    // GreaterTHAN with no secondary value and the new element has
                                    // exactly one LowerTHEN node, the upper bound is copied into
                                    // that node, so Amount > 10 then Amount < 100 gives one node
                                    // carrying both bounds. The continue here belongs to the
                                    // backward scan, so found stays false unless an older element
                                    // matches.
                                    var firstOr = wp.OrList[wp.OrList.Count - 1];
                                    if (firstOr.Opr == CompareOperator.GreaterTHAN && firstOr.SecundaryObjectValue == null && firstOr.SecundaryValue == null && p.OrList.Count == 1)
                                    {
                                        var secNode = p.OrList[0];
                                        if (secNode.Opr == CompareOperator.LowerTHEN)
                                        {
                                            firstOr.SecundaryObjectValue = secNode.SecundaryObjectValue;
                                            firstOr.SecundaryValue = secNode.SecundaryValue;
                                            continue;
                                        }
                                    }

                                    // Otherwise the two OR lists are joined into a new list, and
                                    // the combined length is checked against
                                    // MaxPropValuePairInOrList.
                                    var combinedList = wp.OrList.ToList();
                                    combinedList.AddRange(p.OrList);
                                    wp.OrList = combinedList;
                                    if (combinedList.Count > BaseDocument.MaxPropValuePairInOrList)
                                        throw new TorlatecException("Too many OR/AND in where element");
                                }
                                found = true;
                                break;
                            }
                        }
                        if (found)
                            continue;
                        // When a property appears for the first time, its OR list is size-checked
                        // before the element is kept.
                        if (p.OrList != null && p.OrList.Count > BaseDocument.MaxPropValuePairInOrList)
                            throw new TorlatecException("Too many OR/AND in where element");
                    }
                    // Every element that is not merged or handed to the Sorter lands here. The
                    // count is checked after the increment, so the element that goes past
                    // MaxPropValuePair causes the throw.
                    ar[count++] = p;
                    if (count > BaseDocument.MaxPropValuePair)
                        throw new TorlatecException("Too many PropValuePair in query");
                    // A WhereFromString argument is test-parsed with System.Linq.Dynamic.Core
                    // unless NoCheck is set, and a parse error is rethrown with guidance on which
                    // builder to use.
                    if (p.Nodetype == Torlatec.Common.SelectType.WhereFromString && !p.NoCheck && !String.IsNullOrEmpty(p.Arg))
                    {
                        try
                        {
                            // The array is created with the runtime type, so the test query
                            // resolves names in Arg against the concrete entity class rather than
                            // T.
                            var arr = Array.CreateInstance(SelectType.GetType(), 1);
                            arr.SetValue(SelectType, 0);
                            var qab = ((Array)arr).AsQueryable();
                            global::System.Linq.Dynamic.Core.DynamicQueryableExtensions.Where(qab, p.Arg, SelectType is IdKey);
                        }
                        catch (Exception ex)
                        {
                            throw new TorlatecException("Use method 'PropValuePair.GenereteWhereElements()' instead of 'PropValuePair.GenereteWhere()'", ex);
                        }
                        // A string with a single '=' (no second '=' from the character after it
                        // onward) is turned away, and the caller is directed to the element-based
                        // builder instead.
                        var indx = p.Arg.IndexOf('=');
                        // For example, "Qty=5" is rejected because no second '=' follows, while
                        // "Qty==5" passes. An '=' at position 0 is not checked.
                        if (indx > 0 && p.Arg.IndexOf('=', indx + 1) < 0)
                            throw new TorlatecException("Use method 'PropValuePair.GenereteWhereElements()' instead of 'PropValuePair.GenereteWhere()'");
                    }
                }
                // The filter section is a flag byte of 1 followed by the packed array, or a single
                // zero byte when nothing was kept.
                if (count > 0)
                {
                    cs.writeByte(1);
                    cs.ToStream(ar, false);
                }
                else
                    cs.writeByte0();
            }
            else
                cs.writeByte0();

            // An empty Sorter is reported as null so callers can skip sorting.
            return sorter != null && sorter.HasSorting ? sorter : null;
        }

        /// <summary>
        /// When the session is not logged in, the method completes with null and sets
        /// NoSessionOrContext without sending anything.
        /// </summary>
        public Task<T[]> Query<T>(T SelectType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere ) where T : class, TorlatecBaseEntity
        {
            if (!session._LoggendIn)
            {
                _LastError = ErrorCodes.NoSessionOrContext;
                var tcs = new TaskCompletionSource<T[]>();
                tcs.TrySetResult(null);
                return tcs.Task;
            }

            var orgType = SelectType.GetType();
            bool newLoadType = false;

            // The cache is refreshed only for a full-table IdKey query: no masters, no filter
            // elements, and UpdateCacheOnQuery on. PropWhere.Count() enumerates the sequence once
            // more.
            bool SetCache = Masters == null && (PropWhere == null || PropWhere.Count() == 0) && UpdateCacheOnQuery && (SelectType is IdKey);
            if (SetCache && !KeepTypeInQuery)
            { // query on derived br37 instead of br37_
                // The query runs on an instance of the user type; newLoadType records this so the
                // results can be copied back to the caller's original type.
                var UserType = CompanyEntity.GetUserType(orgType);
                if (UserType != null)
                {
                    SelectType = (T)Activator.CreateInstance(UserType);
                    newLoadType = true;
                }
            }

            var cs = InitCall(QueryGuid);
            // LocalSort is true here, so Order elements are applied on the client after unpacking
            // rather than sent to the server.
            var sorter = PackWhere(cs, SelectType, Masters, PropWhere, true, ForcePrimarySQL);

            TaskCompletionSource<T[]> tcsT = new TaskCompletionSource<T[]>(TaskCreationOptions.RunContinuationsAsynchronously); // Ensure the returned Task is not blocked by user code.

            var query = Call(cs);
            BaseQueryTask = query;
            query.ContinueWith(e =>
            {
                BaseQueryTask = null;
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.SomethingWentWrong;
                    if (ReturnNullOnException)
                        tcsT.TrySetResult(null);
                    else
                        tcsT.TrySetException(e.Exception);
                    return;
                }

                _checkWarning = true;
                // SetMaster changes the SelectType prototype before it is used for unpacking, and
                // does so only when that prototype is a child entity.
                if (Masters != null)
                    SetMaster(SelectType as TorlatecChildEntity, Masters);
                var ts = (T[])UnpackCompression(SelectType, e.Result, null, !UpdateCacheOnQuery);

                // Sort local
                if(sorter != null && ts != null)
                    Array.Sort(ts, sorter);

                _checkWarning = false;
                // The caller's task completes before CompanyEntity.UpdateCache runs; the cache
                // gets the unpacked array, which is of the user type when one was swapped in.
                if (ts != null && SetCache)
                {
                    if (newLoadType)
                        tcsT.TrySetResult((T[])Company.CopyArray(orgType, ts));
                    else
                        tcsT.TrySetResult(ts);

                    CompanyEntity.UpdateCache(ts);
                    return;
                }
                tcsT.TrySetResult(ts);

            }, TaskContinuationOptions.None);

            // The event runs after the continuation is attached and receives the pending task
            // together with the query arguments.
            if (hasEventHandler)
                callEvent(tcsT.Task, new object[] { SelectType, Masters, PropWhere });

            return tcsT.Task;
        }

        /// <summary>
        /// These overloads create a fresh T as the prototype. A single master is wrapped in a
        /// one-element array, while a null master means no masters, which keeps the cache path
        /// open.
        /// </summary>
        public Task<T[]> Query<T>(IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            return Query<T>(new T(), null, PropWhere);
        }

        public Task<T[]> Query<T>(TorlatecBaseEntity Masters) where T : class, TorlatecBaseEntity, new()
        {
            if (Masters != null)
                return Query<T>(new T(), new TorlatecBaseEntity[] { Masters }, null);
            return Query<T>(new T(), null, null);
        }

        public Task<T[]> Query<T>(TorlatecBaseEntity Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            if (Masters != null)
                return Query<T>(new T(), new TorlatecBaseEntity[] { Masters }, PropWhere);
            return Query<T>(new T(), null, PropWhere);
        }

        public Task<T[]> Query<T>(IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()    
        {
            return Query<T>(new T(), Masters, PropWhere);
        }

        public Task<T[]> Query<T>() where T : class, TorlatecBaseEntity, new()
        {
            return Query<T>(new T(), null, null);
        }

        /// <summary>
        /// The child section is packed first with LocalSort off, so its Order elements go to the
        /// server. The master section follows, then Flags. The result of PackWhere is ignored, so
        /// no local sorting happens.
        /// </summary>
        public Task<TorlatecMasterDetail[]> Query(TorlatecBaseEntity MasterType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> MasterWhere, TorlatecBaseEntity ChildType, IEnumerable<PropValuePair> ChildWhere, int Flags = 0)
        {
            if (!session._LoggendIn)
            {
                _LastError = ErrorCodes.NoSessionOrContext;
                var tcs0 = new TaskCompletionSource<TorlatecMasterDetail[]>();
                tcs0.TrySetResult(null);
                return tcs0.Task;
            }

            var cs = InitCall(QueryMasterDetailGuid);
            PackWhere(cs, ChildType, null, ChildWhere, false, ForcePrimarySQL);
            // The master section uses PackWhere's default arguments, so ForcePrimarySQL applies
            // only to the child section.
            PackWhere(cs, MasterType, Masters, MasterWhere);
            cs.writeNum(Flags);

            TaskCompletionSource<TorlatecMasterDetail[]> tcs = new TaskCompletionSource<TorlatecMasterDetail[]>(TaskCreationOptions.RunContinuationsAsynchronously); // Ensure the returned Task is not blocked by user code.

            var query = Call(cs);
            BaseQueryTask = query;
            query.ContinueWith(e =>
            {
                BaseQueryTask = null;
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.SomethingWentWrong;
                    if (ReturnNullOnException)
                        tcs.TrySetResult(null);
                    else
                        tcs.TrySetException(e.Exception);
                    return;
                }

                // MasterDetailParm gives the unpacker the concrete master and child types, and a
                // new TorlatecMasterDetail serves as the prototype.
                var parm = new MasterDetailParm();
                parm.MasterType = MasterType.GetType();
                parm.ChildType = ChildType.GetType();

                var ts = (TorlatecMasterDetail[])UnpackCompression(new TorlatecMasterDetail(), e.Result, parm, false);
                tcs.TrySetResult(ts);

            }, TaskContinuationOptions.None);

            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { MasterType, Masters, MasterWhere, ChildType, ChildWhere, Flags });

            return tcs.Task;
        }

        /// <summary>
        /// Unlike Query, there is no login check, no cache path and no BaseQueryTask. Order
        /// elements are sent to the server, and the reply is wrapped in a streaming reader for the
        /// runtime type.
        /// </summary>
        public Task<StreamingQueryReader<T>> QueryReader<T>(T SelectType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity
        {
            var cs = InitCall(QueryGuid);
            PackWhere(cs, SelectType, Masters, PropWhere, false, ForcePrimarySQL);

            TaskCompletionSource<StreamingQueryReader<T>> tcs = new TaskCompletionSource<StreamingQueryReader<T>>(TaskCreationOptions.RunContinuationsAsynchronously); // Ensure the returned Task is not blocked by user code.

            var query = Call(cs);
            query.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.SomethingWentWrong;
                    if (ReturnNullOnException)
                        tcs.TrySetResult(null);
                    else
                        tcs.TrySetException(e.Exception);
                    return;
                }

                var ts = UnpackCompressionReader<T>(SelectType.GetType(), e.Result);
                tcs.TrySetResult(ts);

            }, TaskContinuationOptions.None);

            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { SelectType, Masters, PropWhere });

            return tcs.Task;
        }

        public Task<StreamingQueryReader<T>> QueryReader<T>(IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            return QueryReader<T>(new T(), null, PropWhere);
        }

        public Task<StreamingQueryReader<T>> QueryReader<T>(TorlatecBaseEntity Masters) where T : class, TorlatecBaseEntity, new()
        {
            if (Masters != null)
                return QueryReader<T>(new T(), new TorlatecBaseEntity[] { Masters }, null);
            return QueryReader<T>(new T(), null, null);
        }

        public Task<StreamingQueryReader<T>> QueryReader<T>(TorlatecBaseEntity Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            if (Masters != null)
                return QueryReader<T>(new T(), new TorlatecBaseEntity[] { Masters }, PropWhere);
            return QueryReader<T>(new T(), null, PropWhere);
        }

        public Task<StreamingQueryReader<T>> QueryReader<T>(IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            return QueryReader<T>(new T(), Masters, PropWhere);
        }

        public Task<StreamingQueryReader<T>> QueryReader<T>() where T : class, TorlatecBaseEntity, new()
        {
            return QueryReader<T>(new T(), null, null);
        }

        /// <summary>
        /// Same request layout as the async master-detail query, but Flags is written through
        /// cs.WriteStream. There is no login check, and ReturnNullOnException is not consulted, so
        /// errors from CallSync reach the caller.
        /// </summary>
        public TorlatecMasterDetail[] QuerySync(TorlatecBaseEntity MasterType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> MasterWhere, TorlatecBaseEntity ChildType, IEnumerable<PropValuePair> ChildWhere, int Flags = 0)
        {
            var cs = InitCall(QueryMasterDetailGuid);
            PackWhere(cs, ChildType, null, ChildWhere, false, ForcePrimarySQL);
            PackWhere(cs, MasterType, Masters, MasterWhere);
            cs.WriteStream.writeNum(Flags);
            var arr = CallSync(cs);

            var parm = new MasterDetailParm();
            parm.MasterType = MasterType.GetType();
            parm.ChildType = ChildType.GetType();

            var ts = (TorlatecMasterDetail[])UnpackCompression(new TorlatecMasterDetail(), arr, parm, false);

            return ts;
        }

        /// <summary>
        /// Follows Query&lt;T&gt; synchronously, without a login check. Here the cache is updated
        /// first, and only then is ts replaced by a copy in the caller's original type.
        /// </summary>
        public T[] QuerySync<T>(T SelectType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity
        {
            Type orgType = SelectType.GetType();
            bool newLoadType = false;

            bool SetCache = Masters == null && (PropWhere == null || PropWhere.Count() == 0) && UpdateCacheOnQuery && (SelectType is IdKey);
            if (SetCache && !KeepTypeInQuery)
            { // query on derived br37 instead of br37_
                var UserType = CompanyEntity.GetUserType(orgType);
                if (UserType != null)
                {
                    SelectType = (T)Activator.CreateInstance(UserType);
                    newLoadType = true;
                }
            }

            var cs = InitCall(QueryGuid);
            var sorter = PackWhere(cs, SelectType, Masters, PropWhere, true, ForcePrimarySQL);
            var arr = CallSync(cs);
            _checkWarning = true;
            if (Masters != null)
                SetMaster(SelectType as TorlatecChildEntity, Masters);
            var ts = (T[])UnpackCompression(SelectType, arr, null, !UpdateCacheOnQuery);

            // Sort local
            if (sorter != null && ts != null)
                Array.Sort(ts, sorter);

            _checkWarning = false;
            if (ts != null && SetCache)
            {
                CompanyEntity.UpdateCache(ts);

                if (newLoadType)
                    ts = (T[])Company.CopyArray(orgType, ts);
            }

            return ts;
        }

        public T[] QuerySync<T>(IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            return QuerySync(new T(), Masters, PropWhere);
        }

        public T[] QuerySync<T>() where T : class, TorlatecBaseEntity, new()
        {
            return QuerySync(new T(), null, null);
        }

        /// <summary>
        /// The SelectType argument is not used; a new T becomes the prototype and no masters are
        /// sent.
        /// </summary>
        public StreamingQueryReader<T> QueryReaderSync<T>(T SelectType, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity, new()
        {
            return QueryReaderSync<T>(new T(), null, PropWhere);
        }

        /// <summary>
        /// Synchronous counterpart of QueryReader: no local sorting, and the reader is built for
        /// SelectType's runtime type.
        /// </summary>
        public StreamingQueryReader<T> QueryReaderSync<T>(T SelectType, IEnumerable<TorlatecBaseEntity> Masters, IEnumerable<PropValuePair> PropWhere) where T : class, TorlatecBaseEntity
        {
            var cs = InitCall(QueryGuid);
            PackWhere(cs, SelectType, Masters, PropWhere, false, ForcePrimarySQL);
            var arr = CallSync(cs);
            return UnpackCompressionReader<T>(SelectType.GetType(), arr);
        }
    }
}

using System;
using System.Runtime.CompilerServices;
using Torlatec.API.System;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public static class ClientHelper
    {
        public delegate SQLCache GetCache(int CompanyId, Type TableType);
        public delegate TorlatecBaseEntity GetClientType(int CompanyId, IdKey baseRec, Type ClientType);
        public delegate TorlatecBaseEntity GetRecordCache(int CompanyId, Type TableType, string KeyStr);
        public delegate TorlatecBaseEntity GetRecordCacheRowId(int CompanyId, Type TableType, int RowId);
        
        public static bool ReturnEmptyRecord;

        static GetClientType dlgGetType;
        public static GetRecordCacheRowId dlgGetRecordCacheRowId;
        public static GetRecordCache dlgGetRecordCache;
        public static GetCache dlgGetCache;

        public static void Init(GetCache _dlgGetCache, GetRecordCache _dlgGetRecordCache, GetRecordCacheRowId _dlgGetRecordCacheRowId)
        {
            Init(_dlgGetCache);
            dlgGetRecordCache = _dlgGetRecordCache;
            dlgGetRecordCacheRowId = _dlgGetRecordCacheRowId;
        }
        
        public static void Init(GetCache _dlgGetCache)
        {
            Global.InitTypes();
            dlgGetCache = _dlgGetCache;
            dlgGetRecordCache = ApiGetRecordCache;
            dlgGetRecordCacheRowId = ApiGetRecordCacheRowId;
        }

        public static void Init()  // If no api
        {
            Global.InitTypes();
            if (dlgGetCache == null)
            {
                dlgGetCache = ApiGetCache;
                dlgGetRecordCache = ApiGetRecordCache;
                dlgGetRecordCacheRowId = ApiGetRecordCacheRowId;
            }
        }

        public static void SetClientTypeGet(GetClientType _dlgGetType)
        {
            dlgGetType = _dlgGetType;
        }

        static SQLCache ApiGetCache(int CompanyId, Type TableType)
        {
            return Company.GetCache(CompanyId, TableType);
        }

        static TorlatecBaseEntity ApiGetRecordCache(int CompanyId, Type TableType, string KeyStr)
        {
            return (TorlatecBaseEntity)GetRefForceLoad(CompanyId, TableType, KeyStr);
        }

        static TorlatecBaseEntity ApiGetRecordCacheRowId(int CompanyId, Type TableType, int Key)
        {
            return (TorlatecBaseEntity)GetRefForceLoad(CompanyId, TableType, Key);
        }

        internal static TorlatecBaseEntity GetRecord(int CompanyId, Type TableType, string Key)
        {
            return dlgGetRecordCache(CompanyId, TableType, Key);
        }

        internal static TorlatecBaseEntity GetRecord(int CompanyId, Type TableType, int Key)
        {
            return dlgGetRecordCacheRowId(CompanyId, TableType, Key);
        }

        public static IdKey GetRefForceLoad(int CompanyId, Type TableType, string Key)
        {
            if (Key != null)
            {
                var tableCache = dlgGetCache(CompanyId, TableType);
                if (tableCache != null)
                    return tableCache.Get(Key);

                var session = Session.GlobalSession;
                if (session != null)
                {
                    var comp = Company.Get(CompanyId);
                    var cache = comp?.GetCache(TableType, new QueryAPI(session, comp));
                    return cache?.Get(Key);
                }
            }

            return null;
        }

        public static IdKey GetRefForceLoad(int CompanyId, Type TableType, int Key)
        {
            if (Key != 0)
            {
                var tableCache = dlgGetCache(CompanyId, TableType);
                if (tableCache != null)
                    return tableCache.Get(Key);

                var session = Session.GlobalSession;
                if (session != null)
                {
                    var comp = Company.Get(CompanyId);
                    var cache = comp?.GetCache(TableType, new QueryAPI(session, comp));
                    return cache?.Get(Key);
                }
            }

            return null;
        }

        public static IdKey GetRefForceLoad(int CompanyId, int TableId, string Key)
        {
            if (Key != null && TableId != 0)
            {
                var comp = Company.Get(CompanyId);
                if (comp != null) // Company might overthere not be in memory
                {
                    var cache = comp.GetUserTableCache(TableId);
                    if (cache == null)
                    {
                        var session = Session.GlobalSession;
                        if (session == null)
                            return null;
                        cache = comp.LoadUserTableCache(null, TableId, new QueryAPI(session, comp)).GetAwaiter().GetResult();
                        if (cache == null)
                            return null;
                    }
                    return cache.Get(Key);
                }
            }

            return null;
        }

        public static IdKey GetRefForceLoad(int CompanyId, int TableId, int Key)
        {
            if (Key != 0 && TableId != 0)
            {
                var comp = Company.Get(CompanyId);
                if (comp != null) // Company might overthere not be in memory
                {
                    var cache = comp.GetUserTableCache(TableId);
                    if (cache == null)
                    {
                        var session = Session.GlobalSession;
                        if (session == null)
                            return null;
                        cache = comp.LoadUserTableCache(null, TableId, new QueryAPI(session, comp)).GetAwaiter().GetResult();
                        if (cache == null)
                            return null;
                    }
                    return cache.Get(Key);
                }
            }
            return null;
        }

#if !SILVERLIGHT
        public static IdKey GetRef(int CompanyId, Type TableType, string Key)
        {
            if (Key != null)
            {
                var rec = dlgGetCache(CompanyId, TableType)?.Get(Key);
                if (rec != null)
                {
                    if (dlgGetType == null)
                        return rec;
                    return (IdKey)dlgGetType(CompanyId, rec, null);
                }
            }
            return null;
        }

        public static IdKey GetRef(int CompanyId, int TableId, string Key)
        {
            if (Key != null)
            {
                var comp = Company.Get(CompanyId);
                var cache = comp?.GetUserTableCache(TableId);
                return cache?.Get(Key);
            }
            return null;
        }
#endif

        public static IdKey GetRef(int CompanyId, Type TableType, int Key)
        {
            return dlgGetCache(CompanyId, TableType)?.Get(Key);
        }

        internal static T GetEmptyRow<T>(int CompanyId, Type TableType) where T : class, IdKey, TorlatecBaseEntity, new()
        {
            var comp = Company.Get(CompanyId);
            var dict = comp?.EmptyRows;
            if (dict == null)
                return null;

            lock (dict)
            {
                if (dict.TryGetValue(TableType, out var val))
                    return val as T;

                var newRec = comp.CreateUserType<T>();
                ((dynamic)newRec).CompanyId = CompanyId;
                dict.Add(TableType, newRec);
                return newRec;
            }

        }

        internal static T GetRecordClient<T>(int CompanyId, Type TableType, int Key) where T : class, IdKey, TorlatecBaseEntity, new()
        {
            var newRec = dlgGetRecordCacheRowId(CompanyId, TableType, Key);
            if (newRec == null)
            {
                if (ReturnEmptyRecord)
                    return GetEmptyRow<T>(CompanyId, TableType);
                return null;
            }

            if (newRec is T t)
                return t;

            var old = new T();
            StreamingManager.Copy(newRec, old);
            return old;
        }

        internal static T GetRecordClient<T>(int CompanyId, Type TableType, string Key) where T : class, IdKey, TorlatecBaseEntity, new()
        {
            var newRec = dlgGetRecordCache(CompanyId, TableType, Key);
            if (newRec == null)
            {
                if (ReturnEmptyRecord)
                    return GetEmptyRow<T>(CompanyId, TableType);
                return null;
            }

            if (newRec is T)
                return newRec as T;

            var old = new T();
            StreamingManager.Copy(newRec, old);
            return old;
        }

        public static T GetRefClient<T>(int CompanyId, Type TableType, string Key) where T : class, IdKey, TorlatecBaseEntity, new()
        {
            if (Key == null)
            {
                if (ReturnEmptyRecord)
                    return GetEmptyRow<T>(CompanyId, TableType);
                return null;
            }

            var tableCache = dlgGetCache(CompanyId, TableType);
            if (tableCache == null)
                return GetRecordClient<T>(CompanyId, TableType, Key);

            var rec = tableCache.Get(Key);
            if (rec == null)
                return null;

            if (rec is T)
                return rec as T;

            if (!tableCache.ReadOnly)
                return (T)tableCache.Get(Key, typeof(T));

            if (dlgGetType != null)
            {
                var newRec = dlgGetType(CompanyId, rec, typeof(T));
                return (T)newRec;
            }

            var old = new T();
            StreamingManager.Copy((TorlatecBaseEntity)rec, old);  
            return old;
        }

        public static T GetRefClient<T>(int CompanyId, Type TableType, int Key) where T : class, IdKey, TorlatecBaseEntity, new()
        {
            if (Key == 0)
                return null;

            var tableCache = dlgGetCache(CompanyId, TableType);
            if (tableCache == null)
                return GetRecordClient<T>(CompanyId, TableType, Key);

            var rec = tableCache.Get(Key);
            if (rec == null)
                return null;

            if (rec is T)
                return rec as T;

            if (!tableCache.ReadOnly)
                return (T)tableCache.Get(Key, typeof(T));

            if (dlgGetType != null)
                return (T)dlgGetType(CompanyId, rec, typeof(T));

            var old = new T();
            StreamingManager.Copy((TorlatecBaseEntity)rec, old);
            return old;
        }

        public static T GetServerRef<T>(IdKey MasterKey, Type TableType, string Key) where T : class, IdKey, TorlatecBaseEntity, new()
        {
            if (String.IsNullOrEmpty(Key))
                return null;

            var tableCache = dlgGetCache(MasterKey.CompanyId, TableType);
            if (tableCache != null)
            {
                var buf = NumberConvert.ToString(((IRowId)MasterKey).RowId) + "_" + Key;
                var rec = tableCache.Get(buf);
                if (rec != null)
                {
                    if (dlgGetType != null)
                    {
                        var newRec = dlgGetType(MasterKey.CompanyId, rec, typeof(T));
                        return (T)newRec;
                    }

                    var old = new T();
                    StreamingManager.Copy((TorlatecBaseEntity)rec, old);
                    return old;
                }
            }
            return null;
        }

        public static SQLCache ForceLoadCache(int CompanyId, Type TableType)
        {
            Company comp = Company.Get(CompanyId);
            if (comp != null)
            { 
                var cache = comp.GetCache(TableType);
                if (cache == null)
                {
                    var session = Session.GlobalSession;
                    if (session == null)
                        return null;

                    cache = comp.GetCache(TableType, new QueryAPI(session, comp) {  UpdateCacheOnQuery = false} );
                }
                return cache;
            }

            return null;
        }

        public static string GetNameKey(int CompanyId, Type TableType, string Key)
        {
            if (Key != null)
                return GetRefForceLoad(CompanyId, TableType, Key)?.KeyName;
            return null;
        }

        public static string GetName(int CompanyId, Type TableType, string Key)
        {
            return GetRefForceLoad(CompanyId, TableType, Key)?.KeyName;
        }

        public static string GetName(int CompanyId, Type TableType, int Key)
        {
            return GetRefForceLoad(CompanyId, TableType, Key)?.KeyName;
        }

        public static string GetKey(int CompanyId, Type TableType, int Key)
        {
            return GetRefForceLoad(CompanyId, TableType, Key)?.KeyStr;
        }

        public static object GetProperty(Object rec, string Prop)
        {
            var field = rec.GetType().GetProperty(Prop);
            return field?.GetValue(rec);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTime? DateTestNull(DateTime Date)
        {
            if (Date == DateTime.MinValue)
                return null;
            return Date;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double? DoubleTestNull(double Num)
        {
            if (Num == 0)
                return null;
            return Num;
        }

        public static bool KeyEqual(string s1, string s2)
        {
            if (s1 == null && String.IsNullOrEmpty(s2))
                return true;

            return s1 == s2;
        }

    }

    public class DocumentHelper
    {
        public CrudAPI Api;
        public int PhotoId;
        public int TableRowId;
        public string WebUrl;
        public int TableId;

        public DocumentHelper(CrudAPI api, int photoId, int tableRowId)
        {
            Api = api;
            PhotoId = photoId;
            TableRowId = tableRowId;
        }

        public DocumentHelper(CrudAPI api, int photoId, int tableRowId, int tableId): this(api, photoId, tableRowId)
        {
            TableId = tableId;
        }

        public virtual byte[] LoadDocument()
        {
            if (PhotoId == 0 || TableRowId == 0)
                return null;

            var addFile = new TableAddOnData();
            addFile._RowId = PhotoId;
            addFile._TableRowId = TableRowId;
            addFile._TableId = TableId != 0 ? TableId : 23;
            var comp = Api.CompanyEntity;
            if (!comp.AttachmentCacheGet(addFile))
                comp.AttachmentLoad(addFile, Api, false).GetAwaiter().GetResult();

            if (addFile._Data != null)
                return addFile._Data;

            if (addFile.IsWebUrl)
                WebUrl = addFile._Url;

            return null;
        }
    }
}

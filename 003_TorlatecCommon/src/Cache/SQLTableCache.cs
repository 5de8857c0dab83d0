using System.Collections;
using System.Collections.Generic;

namespace Torlatec.Common
{
    /// <summary>
    /// Typed view of an SQLCache: lookups give T, and the records can be enumerated as T.
    /// </summary>
    public class SQLTableCache<T> : IEnumerable<T> where T : IdKey
    {
        public readonly SQLCache Cache;

        public SQLTableCache(SQLCache Cache)
        {
            this.Cache = Cache;
        }

        public T Get(string Key) { return (T)Cache.Get(Key, typeof(T)); }
        public T Get(int RowId) { return (T)Cache.Get(RowId, typeof(T)); }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var rec in Cache.GetKeyStrRecords)
                yield return rec is T t ? t : (T)Cache.Get(rec.KeyStr, typeof(T));
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Limits the records of a cache that are offered for a field; derived filters decide in
    /// IsValid.
    /// </summary>
    public class SQLCacheFilter
    {
        public readonly SQLCache Cache;

        public SQLCacheFilter(SQLCache Cache)
        {
            this.Cache = Cache;
        }

        public virtual bool IsValid(object rec)
        {
            return true;
        }
    }

    /// <summary>
    /// Small cache of rows found by RowId.
    /// </summary>
    public class SQLCacheTemplateRow<T> where T : class, IRowId
    {
        readonly Dictionary<int, T> rows = new Dictionary<int, T>();

        public SQLCacheTemplateRow(T[] arr)
        {
            if (arr != null)
                foreach (var rec in arr)
                    Add(rec);
        }

        public T Get(int RowId)
        {
            lock (rows)
            {
                T rec;
                return rows.TryGetValue(RowId, out rec) ? rec : null;
            }
        }

        public void Add(T rec)
        {
            if (rec != null)
                lock (rows)
                    rows[rec.RowId] = rec;
        }

        public void Clear()
        {
            lock (rows)
                rows.Clear();
        }
    }
}

using System;
using System.Collections.Generic;

namespace Torlatec.Common
{
    /// <summary>
    /// Binary search over arrays of T sorted by KeyStr with ordinal order, the order of KeyStrSorter.
    /// </summary>
    public class SQLCacheTemplate<T> where T : class, IdKey
    {
        /// <summary>
        /// Index of Id among the first len entries of arr, or -1.
        /// </summary>
        public static int Find(string Id, T[] arr, int len)
        {
            if (Id == null || arr == null)
                return -1;
            int min = 0, max = len - 1;
            while (min <= max)
            {
                int mid = (min + max) >> 1;
                int c = string.CompareOrdinal(arr[mid].KeyStr, Id);
                if (c == 0)
                    return mid;
                if (c < 0)
                    min = mid + 1;
                else
                    max = mid - 1;
            }
            return -1;
        }
    }

    /// <summary>
    /// Cache of one table of a company: the records sorted by KeyStr, found by key or by RowId.
    /// The array keeps the element type of the table (ArrayType), so callers can cast it to their
    /// class. Update copies a change into the cached instance.
    /// </summary>
    public class SQLCache : SQLCacheTemplate<IdKey>
    {
        class KeyStrComparer : IComparer<IdKey>
        {
            public int Compare(IdKey x, IdKey y)
            {
                return string.CompareOrdinal(x?.KeyStr, y?.KeyStr);
            }
        }

        public static readonly IComparer<IdKey> KeyStrSorter = new KeyStrComparer();

        IdKey[] records;
        Dictionary<int, IdKey> byRowId;
        readonly object lockObj = new object();

        public readonly Type ArrayType;
        /// <summary>
        /// Set when the table changed on the server, so the cache should be loaded again.
        /// </summary>
        public bool IsUpdated;
        /// <summary>
        /// A shared cache whose entries must not be swapped for instances of another class.
        /// </summary>
        public bool ReadOnly;

        public SQLCache(IdKey[] records) : this(records, null, true) { }
        public SQLCache(IdKey[] records, bool Sort) : this(records, null, Sort) { }

        /// <summary>
        /// ArrayType defaults to the element type of records. With Sort false the records must
        /// already be in KeyStr order.
        /// </summary>
        public SQLCache(IdKey[] records, Type ArrayType, bool Sort)
        {
            this.ArrayType = ArrayType ?? records?.GetType().GetElementType() ?? typeof(IdKey);
            SetRecords(records, Sort);
        }

        void SetRecords(IdKey[] recs, bool Sort)
        {
            var arr = (IdKey[])Array.CreateInstance(ArrayType, recs != null ? recs.Length : 0);
            int n = 0;
            if (recs != null)
                foreach (var rec in recs)
                    if (rec != null)
                        arr[n++] = AsArrayType(rec);
            if (n != arr.Length)
                arr = Resize(arr, n);
            if (Sort)
                Array.Sort(arr, KeyStrSorter);
            records = arr;
            byRowId = null;
        }

        IdKey[] Resize(IdKey[] arr, int n)
        {
            var res = (IdKey[])Array.CreateInstance(ArrayType, n);
            Array.Copy(arr, res, Math.Min(n, arr.Length));
            return res;
        }

        IdKey AsArrayType(IdKey rec)
        {
            if (ArrayType.IsInstanceOfType(rec))
                return rec;
            var copy = (IdKey)Activator.CreateInstance(ArrayType);
            StreamingManager.Copy(rec, copy);
            return copy;
        }

        public int Count { get { return records.Length; } }

        /// <summary>
        /// The records in KeyStr order, as an array of ArrayType.
        /// </summary>
        public IdKey[] GetKeyStrRecords { get { return records; } }
        public IdKey[] GetNotNullArray { get { return records; } }
        public IdKey[] GetRecords { get { return records; } }

        public IdKey Get(string Key)
        {
            var arr = records;
            var i = Find(Key, arr, arr.Length);
            return i >= 0 ? arr[i] : null;
        }

        /// <summary>
        /// Looks a key up without making a string of it.
        /// </summary>
        public unsafe IdKey Get(char* Key, int len)
        {
            var arr = records;
            int min = 0, max = arr.Length - 1;
            while (min <= max)
            {
                int mid = (min + max) >> 1;
                var s = arr[mid].KeyStr ?? string.Empty;
                int c = 0, n = Math.Min(s.Length, len);
                for (int i = 0; i < n && c == 0; i++)
                    c = s[i] - Key[i];
                if (c == 0)
                    c = s.Length - len;
                if (c == 0)
                    return arr[mid];
                if (c < 0)
                    min = mid + 1;
                else
                    max = mid - 1;
            }
            return null;
        }

        public IdKey Get(int RowId)
        {
            var dict = byRowId;
            if (dict == null)
            {
                dict = new Dictionary<int, IdKey>(records.Length);
                foreach (var rec in records)
                    dict[rec.RowId] = rec;
                byRowId = dict;
            }
            IdKey res;
            return dict.TryGetValue(RowId, out res) ? res : null;
        }

        /// <summary>
        /// The record as an instance of type. Unless the cache is ReadOnly, a record of another
        /// class is replaced in the cache by the converted one.
        /// </summary>
        public IdKey Get(string Key, Type type)
        {
            return Convert(Get(Key), type);
        }

        public IdKey Get(int RowId, Type type)
        {
            return Convert(Get(RowId), type);
        }

        IdKey Convert(IdKey rec, Type type)
        {
            if (rec == null || type.IsInstanceOfType(rec))
                return rec;
            var copy = (IdKey)Activator.CreateInstance(type);
            StreamingManager.Copy(rec, copy);
            if (!ReadOnly && ArrayType.IsInstanceOfType(copy))
            {
                lock (lockObj)
                {
                    var i = Array.IndexOf(records, rec);
                    if (i >= 0)
                    {
                        records[i] = copy;
                        byRowId = null;
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// Index in GetKeyStrRecords of the key, or -1.
        /// </summary>
        public int GetIndex(string Key)
        {
            var arr = records;
            return Find(Key, arr, arr.Length);
        }

        public int GetIndex(int RowId)
        {
            var rec = Get(RowId);
            return rec != null ? Array.IndexOf(records, rec) : -1;
        }

        public void Add(IdKey rec)
        {
            if (rec == null)
                return;
            lock (lockObj)
            {
                var arr = records;
                var add = AsArrayType(rec);
                var res = Resize(arr, arr.Length + 1);
                int pos = arr.Length;
                while (pos > 0 && string.CompareOrdinal(res[pos - 1].KeyStr, add.KeyStr) > 0)
                {
                    res[pos] = res[pos - 1];
                    pos--;
                }
                res[pos] = add;
                records = res;
                byRowId = null;
            }
        }

        /// <summary>
        /// Copies rec into the cached record found by OrgKey, or by rec's RowId or key. False when
        /// there is none.
        /// </summary>
        public bool Update(IdKey rec, string OrgKey = null)
        {
            if (rec == null)
                return false;
            lock (lockObj)
            {
                var cached = (OrgKey != null ? Get(OrgKey) : null) ?? (rec.RowId != 0 ? Get(rec.RowId) : null) ?? Get(rec.KeyStr);
                if (cached == null)
                    return false;
                if (!ReferenceEquals(cached, rec))
                    StreamingManager.Copy(rec, cached);
                var arr = (IdKey[])records.Clone();
                Array.Sort(arr, KeyStrSorter);
                records = arr;
                byRowId = null;
                return true;
            }
        }

        public void Delete(IdKey rec)
        {
            if (rec == null)
                return;
            lock (lockObj)
            {
                var cached = (rec.RowId != 0 ? Get(rec.RowId) : null) ?? Get(rec.KeyStr);
                var i = cached != null ? Array.IndexOf(records, cached) : -1;
                if (i < 0)
                    return;
                var arr = records;
                var res = (IdKey[])Array.CreateInstance(ArrayType, arr.Length - 1);
                Array.Copy(arr, 0, res, 0, i);
                Array.Copy(arr, i + 1, res, i, arr.Length - i - 1);
                records = res;
                byRowId = null;
            }
        }

        /// <summary>
        /// Replaces the content with a newly loaded table.
        /// </summary>
        public void UpdateAllValues(IdKey[] recs)
        {
            lock (lockObj)
            {
                SetRecords(recs, true);
                IsUpdated = false;
            }
        }
    }
}

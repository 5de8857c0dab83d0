using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.System;

namespace Torlatec.Common
{
    /// <summary>
    /// Records of one table found by RowId, loaded once with a query of the whole table. Get
    /// returns null until the load has finished.
    /// </summary>
    public class IRowIdCache<T> where T : class, TorlatecBaseEntity, IRowId, new()
    {
        Dictionary<int, T> rows;

        public Task Load(QueryAPI api)
        {
            return api.Query<T>().ContinueWith(t =>
            {
                var dict = new Dictionary<int, T>();
                if (!t.IsFaulted && t.Result != null)
                    foreach (var rec in t.Result)
                        dict[rec.RowId] = rec;
                rows = dict;
            });
        }

        public T Get(int RowId)
        {
            var dict = rows;
            T rec;
            return dict != null && dict.TryGetValue(RowId, out rec) ? rec : null;
        }
    }
}

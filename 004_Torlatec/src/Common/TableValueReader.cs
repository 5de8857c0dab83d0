using System.Collections;
using System.Collections.Generic;
using Torlatec.DataModel;

namespace Torlatec.Common
{
    /// <summary>
    /// Orders table values by table, so the values of one table stand together.
    /// </summary>
    public class TableValueSort : IComparer<TableValue>
    {
        public int Compare(TableValue x, TableValue y)
        {
            var c = x.TableId.CompareTo(y.TableId);
            return c != 0 ? c : string.CompareOrdinal(x._Property, y._Property);
        }
    }

    /// <summary>
    /// The table values of one table, read from a TableValueSort ordered array from the first
    /// value of the table on.
    /// </summary>
    public class TableValueReader : IEnumerable<TableValue>
    {
        readonly TableValue[] values;
        readonly int start;
        readonly int tableId;

        public TableValueReader(TableValue[] values, int start, int tableId)
        {
            this.values = values;
            this.start = start;
            this.tableId = tableId;
        }

        public IEnumerator<TableValue> GetEnumerator()
        {
            for (int i = start; i < values.Length && values[i].TableId == tableId; i++)
                yield return values[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Orders variant combinations by their variants, first to fifth.
    /// </summary>
    public class InvStandardVariantCombiSort : IComparer<InvStandardVariantCombi>
    {
        public int Compare(InvStandardVariantCombi x, InvStandardVariantCombi y)
        {
            int c = string.CompareOrdinal(x._Variant1, y._Variant1);
            if (c == 0) c = string.CompareOrdinal(x._Variant2, y._Variant2);
            if (c == 0) c = string.CompareOrdinal(x._Variant3, y._Variant3);
            if (c == 0) c = string.CompareOrdinal(x._Variant4, y._Variant4);
            if (c == 0) c = string.CompareOrdinal(x._Variant5, y._Variant5);
            return c;
        }
    }
}

/*
 * Keeps a record's user defined field values in an object array that grows on write. Writes go
 * through setValue, directly or via the indexer. Reads go through the indexer, which gives null
 * outside the array, and each typed getter turns that null into its type's default.
 */
using System;

namespace Torlatec.Common
{
    /// <summary>
    /// Values of the user defined fields of one record, by field index. A missing row, index or
    /// value reads as the default of the type (0, DateTime.MinValue, null or false).
    /// </summary>
    public class TableFieldDataRowBase
    {
        public object[] _data;

        /// <summary>
        /// Writing past the end makes room for the index.
        /// </summary>
        public object this[int index]
        {
            get
            {
                // The array is read once into a local, so the bounds check and the read use the
                // same array even if _data is replaced.
                var v = _data;
                return (v != null && index >= 0 && index < v.Length) ? v[index] : null;
            }
            set { setValue(index, value); }
        }

        public void setValue(int index, object value)
        {
            // A negative index is dropped without error; reading it gives null.
            if (index < 0)
                return;
            // For example, setValue(5, x) on an empty row makes 6 slots. On a 3 slot array,
            // Array.Resize keeps the three values and leaves slots 3 and 4 null.
            if (_data == null)
                _data = new object[index + 1];
            else if (index >= _data.Length)
                Array.Resize(ref _data, index + 1);
            _data[index] = value;
        }

        public long _getInt64(int index) { var v = this[index]; return v != null ? Convert.ToInt64(v) : 0L; }
        public double _getDouble(int index) { var v = this[index]; return v != null ? Convert.ToDouble(v) : 0d; }
        public float _getSingle(int index) { var v = this[index]; return v != null ? Convert.ToSingle(v) : 0f; }
        /// <summary>
        /// Null reads false; other values go through Convert.ToBoolean, so a non-zero number is
        /// true.
        /// </summary>
        public bool _getBoolean(int index) { var v = this[index]; return v != null && Convert.ToBoolean(v); }
        public string _getString(int index) { var v = this[index]; return v?.ToString(); }
        /// <summary>
        /// Only a boxed DateTime counts; any other stored value reads as MinValue.
        /// </summary>
        public DateTime _getDateTime(int index) { var v = this[index]; return v is DateTime d ? d : DateTime.MinValue; }
        public DateTime? _getDateTimeNull(int index) { var v = this[index]; return v is DateTime d ? d : (DateTime?)null; }

        /// <summary>
        /// These accept a null row and return the default, so callers need no row check.
        /// </summary>
        public static long _getInt64(TableFieldDataRowBase row, int index) { return row != null ? row._getInt64(index) : 0L; }
        public static double _getDouble(TableFieldDataRowBase row, int index) { return row != null ? row._getDouble(index) : 0d; }
        public static float _getSingle(TableFieldDataRowBase row, int index) { return row != null ? row._getSingle(index) : 0f; }
        public static bool _getBoolean(TableFieldDataRowBase row, int index) { return row != null && row._getBoolean(index); }
        public static string _getString(TableFieldDataRowBase row, int index) { return row?._getString(index); }
        public static DateTime _getDateTime(TableFieldDataRowBase row, int index) { return row != null ? row._getDateTime(index) : DateTime.MinValue; }
        public static DateTime? _getDateTimeNull(TableFieldDataRowBase row, int index) { return row?._getDateTimeNull(index); }
    }
}

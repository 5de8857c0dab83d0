/*
 * An IComparer that orders objects by a list of SortingProperties, reading each property value
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Torlatec.ClientTools.Controls
{
    public class FilterSorter : IComparer
    {
        public IEnumerable<SortingProperties> sortingProperties;
        public FilterSorter(IEnumerable<SortingProperties> sortingProperties)
        {
            this.sortingProperties = sortingProperties;
        }

        /// <summary>
        /// Tries each sort property in order and returns the first non-zero result, negated for
        /// descending; entries without propInfo are skipped, and 0 means equal on all of them.
        /// Values read from x must implement IComparable. Nulls sort first when ascending: x null
        /// and y 5 gives -1, x 5 and y null gives 1, and both null moves on to the next property.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            foreach (var s in sortingProperties)
            {
                var prop = s.propInfo;
                if (prop == null)
                    continue;

                var y1 = prop.GetValue(y, null);
                var x1 = (IComparable)prop.GetValue(x, null);
                if (x1 != null)
                {
                    var res = y1 != null ? x1.CompareTo(y1) : 1;
                    if (res == 0)
                        continue;
                    return s.Ascending ? res : -res;
                }
                else if (y1 != null)
                    return s.Ascending ? -1 : 1;
            }
            return 0;
        }
    }
}

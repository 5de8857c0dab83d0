/*
 * Orders journal lines by line number and uses row id to break ties between lines with equal
 * numbers.
 */
using System.Collections.Generic;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class InvJournalLineSort : System.Collections.IComparer
    {
        public int Compare(object _x, object _y)
        {
            InvJournalLine x = (InvJournalLine)_x;
            InvJournalLine y = (InvJournalLine)_y;

            if (x._LineNumber > y._LineNumber)
                return 1;
            else if (x._LineNumber < y._LineNumber)
                return -1;

            // The sign of the difference gives the order; for example, RowId 5 against 9 yields
            // -4.
            return x.RowId - y.RowId;
        }
    }
}

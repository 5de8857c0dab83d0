/*
 * Orders ledger transactions by account, ignoring case under the current culture, then by date,
 * then with first-in-year entries ahead of the rest, then by journal posted id, voucher and
 * voucher line; a tie at one key falls through to the next.
 */
using System;
using System.Collections.Generic;
using Torlatec.DataModel;

namespace Torlatec.API.GeneralLedger
{
    class GLTransDateSort : IComparer<GLTrans>
    {
        public int Compare(GLTrans x, GLTrans y)
        {
            int sort = string.Compare(x._Account, y._Account, StringComparison.CurrentCultureIgnoreCase);
            if (sort != 0)
                return sort;

            sort = DateTime.Compare(x._Date, y._Date);
            if (sort != 0)
                return sort;

            if (x._FirstInYear != y._FirstInYear)
                return x._FirstInYear ? -1 : 1;

            sort = x._JournalPostedId - y._JournalPostedId;
            if (sort != 0)
                return sort;

            sort = x._Voucher - y._Voucher;
            if (sort != 0)
                return sort;

            return x._VoucherLine - y._VoucherLine;
        }
    }
}

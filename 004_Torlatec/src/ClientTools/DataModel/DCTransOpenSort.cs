/*
 * Orders open debtor/creditor items by due date, then voucher number, then account code, for sorts
 * that take a non-generic IComparer.
 */
using System.Collections;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class DCTransOpenSort : IComparer
    {
        #region IComparer Members

        public int Compare(object _x, object _y)
        {
            var x = (DCTransOpen)_x;
            var y = (DCTransOpen)_y;
            if (x._DueDate > y._DueDate)
                return 1;
            if (x._DueDate < y._DueDate)
                return -1;
            // A positive difference places x after y; equal vouchers fall through to the account
            // comparison.
            var v = x.Trans._Voucher - y.Trans._Voucher;
            if (v != 0)
                return v;
            return string.Compare(x.Trans._Account, y.Trans._Account);
        }

        #endregion
    }
}

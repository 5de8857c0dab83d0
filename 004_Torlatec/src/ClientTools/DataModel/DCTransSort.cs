/*
 * Orders debtor/creditor transactions by date, then voucher, then account code. The voucher step
 * returns the raw difference, so vouchers 10 and 7 give 3.
 */
using System.Collections;
using Torlatec.DataModel;
namespace Torlatec.ClientTools.DataModel
{
    public class DCTransSort : IComparer
    {
        #region IComparer Members
        public int Compare(object _x, object _y)
        {
            var x = (DCTrans)_x;
            var y = (DCTrans)_y;
            if (x._Date > y._Date)
                return 1;
            if (x._Date < y._Date)
                return -1;
            var v = x._Voucher - y._Voucher;
            if (v != 0)
                return v;
            return string.Compare(x._Account, y._Account);
        }
        #endregion
    }
}

/*
 * Orders EmployeeCommission records through both the generic and the non-generic IComparer, so
 * typed and untyped sort calls give the same order. Records sort by employee, then item, item
 * group, account, debtor group and start date. Each tier is consulted only when all earlier ones
 * tie.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torlatec.ClientTools.DataModel
{
    public class EmployeeCommissionClientSort : IComparer<Torlatec.DataModel.EmployeeCommission>, IComparer
    {
        /// <summary>
        /// Null sorts before any string. Otherwise the culture-sensitive string.Compare decides,
        /// and it returns 0 for two nulls.
        /// </summary>
        private static int Cmp(string x, string y)
        {
            if (x == null && y != null)
                return -1;
            if (x != null && y == null)
                return 1;
            return string.Compare(x, y);
        }

        public int Compare(Torlatec.DataModel.EmployeeCommission _x, Torlatec.DataModel.EmployeeCommission _y){
            {
                var res = string.Compare(_x._Employee, _y._Employee);
                if (res != 0) return res;
            }
            // Unlike Cmp, a missing item sorts after a set one, so a record with Item "A" comes
            // before one without an item. Account below follows the same rule.
            if (_x._Item == null && _y._Item != null) return 1;
            if (_x._Item != null && _y._Item == null) return -1;
            { 
            var res = Cmp(_x._Item, _y._Item);
                if (res != 0) return res;
            }
            { 
                var res = Cmp(_x._ItemGroup, _y._ItemGroup);
                if (res != 0) return res;
            }
            if (_x._Account == null && _y._Account != null) return 1;
            if (_x._Account != null && _y._Account == null) return -1;
            { 
                var res = Cmp(_x._Account, _y._Account);
                if (res != 0) return res;
            }
            { 
                var res = Cmp(_x._DebGroup, _y._DebGroup);
                if (res != 0) return res;
            }
            // An unset FromDate (DateTime.MinValue) sorts before any set date.
            if (_x._FromDate == DateTime.MinValue && _y._FromDate != DateTime.MinValue) return -1;
            if (_x._FromDate != DateTime.MinValue && _y._FromDate == DateTime.MinValue) return 1;
            { 
                var res = System.DateTime.Compare(_x._FromDate, _y._FromDate);
                if (res != 0) return res;
            }
            if (_x._FixedPrice < _y._FixedPrice) return -1;
            return 0;
        }

        public int Compare(object _x, object _y)
        {
            // An argument that is not an EmployeeCommission makes the cast throw
            // InvalidCastException.
            return Compare((Torlatec.DataModel.EmployeeCommission)_x, (Torlatec.DataModel.EmployeeCommission)_y);
        }
    }
}

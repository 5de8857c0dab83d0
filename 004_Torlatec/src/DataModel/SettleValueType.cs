/*
 * Settle value kinds, numbered in order: Invoice 0, Voucher 1, RowId 2.
 */
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    public enum SettleValueType
    {
        Invoice,
        Voucher,
        RowId
    }
}

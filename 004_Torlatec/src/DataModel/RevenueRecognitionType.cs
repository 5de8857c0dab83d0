/*
 * Revenue recognition kinds: NonBillable 0, Billable 1, BillableSubtotals 2.
 */
namespace Torlatec.DataModel
{
    public enum RevenueRecognitionType
    {
        NonBillable,
        Billable,
        BillableSubtotals
    }
}

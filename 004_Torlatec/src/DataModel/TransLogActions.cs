/*
 * Byte-backed log actions numbered 0 to 8, Cancel through ChangeDC, in order.
 */
namespace Torlatec.DataModel
{
    public enum TransLogActions : byte
    {
        Cancel,
        Reverse,
        ChangeAccount,
        DeleteVoucher,
        DeleteJournal,
        ChangeDate,
        RemoveVAT,
        AddVAT,
        ChangeDC
    }
}

/*
 * Payment outcome codes with fixed values: Success 0 and Error 1.
 */
namespace Torlatec.DirectDebitPayment
{
    public enum DirectPaymentResults
    {
        Success = 0,
        Error = 1
    }
}

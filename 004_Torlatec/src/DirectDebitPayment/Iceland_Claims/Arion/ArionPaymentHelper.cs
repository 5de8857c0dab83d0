/*
 * Sets up the Iceland claims payment helper for Arion with its bank number and name.
 */
namespace Torlatec.DirectDebitPayment.Iceland_Claims.Arion
{
    public class ArionPaymentHelper : IcelandClaimsPaymentHelper
    {
        public ArionPaymentHelper()
        {
            BankNumber = "BI01";
            BankName = "Arion";
        }
    }
}

/*
 * Sets the savings banks' code and name that go into claim batches and file names.
 */
namespace Torlatec.DirectDebitPayment.Iceland_Claims.Spar
{
    public class SparPaymentHelper : IcelandClaimsPaymentHelper
    {
        public SparPaymentHelper()
        {
            BankNumber = "SP01";
            BankName = "Sparisjóðir";
        }
    }
}

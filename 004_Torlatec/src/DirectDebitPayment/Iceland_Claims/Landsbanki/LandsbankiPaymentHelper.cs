/*
 * Sets the Landsbanki bank code and name that the shared claims helper writes into batches and
 * file names.
 */
namespace Torlatec.DirectDebitPayment.Iceland_Claims.Landsbanki
{
    public class LandsbankiPaymentHelper : IcelandClaimsPaymentHelper
    {
        public LandsbankiPaymentHelper()
        {
            BankNumber = "LI01";
            BankName = "Landsbanki";
        }
    }
}

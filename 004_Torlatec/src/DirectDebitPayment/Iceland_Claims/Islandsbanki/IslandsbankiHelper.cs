/*
 * Sets the Islandsbanki bank code and name that go into claim batches and file names.
 */
namespace Torlatec.DirectDebitPayment.Iceland_Claims.Islandsbanki
{
    public class IslandsbankiHelper : IcelandClaimsPaymentHelper
    {
        public IslandsbankiHelper()
        {
            BankNumber = "IS01";
            BankName = "Islandsbanki";
        }
    }
}

/*
 * Mandate outcomes fixed at Success 0 and Error 1; cancellation reasons end with None as 2.
 */
namespace Torlatec.DirectDebitPayment
{
    public enum DirectMandateResults
    {
        Success = 0,
        Error = 1
    }

    public enum CancellationReason
    {
        CessationOfCustomerRelationship,
        UnknownCustomerNumber,
        None
    }
}

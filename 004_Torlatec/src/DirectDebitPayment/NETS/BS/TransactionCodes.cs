/*
 * Numeric transaction codes with explicit, non-contiguous values: 200, 230 to 234, 253, 257, 258,
 * 263 and 272; casting another integer yields an unnamed enum value.
 */
namespace Torlatec.DirectDebitPayment.NETS.BS
{
    public enum TransactionCodes
    {
        RegistrationOfMandate = 200,
        ActiveMandate = 230,
        MandateRegistered = 231,
        MandateCancelledByBank = 232,
        MandateCancelledByCreditor = 233,
        MandateCancelledByBetalingsservice = 234,
        StoppageOfAutomaticPayments = 253,
        CancellationOfMandate_DueToCessationOfCustomerRelationship = 257,
        CancellationOfMandate_DueToUnknownCustomerNumber = 258,
        RegistrationOfMandateBasedOnExistingMandate = 263,
        ChangeOfCustomerNumber = 272
    }
}

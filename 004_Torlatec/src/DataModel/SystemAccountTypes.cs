/*
 * Byte-backed codes for system account roles, numbered 0 to 22 in declaration order, so inserting
 * a member changes every later numeric value.
 */
namespace Torlatec.DataModel
{
    public enum SystemAccountTypes : byte
    {
        /// <summary>
        /// Blank is 0, the default of an unset field; None is the separate value 1.
        /// </summary>
        Blank,
        None,
        EndYearResultTransfer,
        OtherTax,
        SalesTaxPayable,
        SalesTaxReceiveable,
        ExchangeDif,
        PennyDif,
        VatRounding,
        InvRevaluation,
        InvLossProfit,
        WithholdingSales,
        WithholdingBuy,
        SalesTaxOffset,
        ExpenseFixedAssets,
        ErrorAccount,
        VatToPay,
        VatToReceive,
        VatDue,
        RoundingExpense,
        RoundingReceive,
        RoundingPurchase,
        ForReconciliation
    }

}

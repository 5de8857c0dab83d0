namespace Torlatec.Common
{
    /// <summary>
    /// Account type of a journal line (two bits in the journal flags). 0 is a ledger account;
    /// Finans, GLAccount and LedgerAccount all name it.
    /// </summary>
    public enum GLJournalAccountType : byte
    {
        Finans = 0,
        GLAccount = Finans,
        LedgerAccount = Finans,
        Debtor = 1,
        Creditor = 2,
        Asset = 3,
    }

    /// <summary>
    /// Kind of the account a posted transaction refers to (two bits of the mask).
    /// </summary>
    public enum GLTransRefType : byte
    {
        GLAccount = 0,
        Debtor = 1,
        Creditor = 2,
        Asset = 3,
    }

    /// <summary>
    /// Whether a VAT code is for sales (0) or purchases (1). Sale, Sales and Salg are one value.
    /// </summary>
    public enum GLVatSaleBuy : byte
    {
        Sale = 0,
        Sales = Sale,
        Salg = Sale,
        Buy = 1,
    }

    /// <summary>
    /// How VAT is found from an amount (two bits of the VAT flags).
    /// </summary>
    public enum GLVatCalculationMethod : byte
    {
        Netto,
        Inclusive_VAT,
        Exclusive_VAT,
    }

    /// <summary>
    /// Date a journal posts with (two bits of the journal flags); 0 is none.
    /// </summary>
    public enum GLJournalDate : byte
    {
        None = 0,
        Today = 1,
        Fixed = 2,
    }

    /// <summary>
    /// State of a financial year or period, two bits each: 1 open, 2 and 3 blocked, 3 closed.
    /// </summary>
    public enum FinancePeriodeState : byte
    {
        Open = 1,
        Closed = 3,
    }

    /// <summary>
    /// What a posted journal comes from.
    /// </summary>
    public enum GLDailyJournalPostedReference : byte
    {
        DailyJournal,
    }

    /// <summary>
    /// Journal kind sent with a posting; 0 is the plain journal check.
    /// </summary>
    public enum PostingJournalType : byte
    {
        Daily = 1,
        Employee = 2,
    }

    /// <summary>
    /// Use of a dimension on an account.
    /// </summary>
    public enum DimActive : byte
    {
        NotActive,
        Active,
        Mandatory,
    }

    /// <summary>
    /// The five dimensions.
    /// </summary>
    public enum DimensionType : byte
    {
        Dim1 = 1,
        Dim2 = 2,
        Dim3 = 3,
        Dim4 = 4,
        Dim5 = 5,
    }

    public enum BalanceColumnFormat : byte
    {
    }

    public enum BalanceColumnMethod : byte
    {
    }

    public enum AssetDepreciationMethod : byte
    {
    }

    public enum AssetStatusType : byte
    {
    }

    public enum DistributeType : byte
    {
    }
}

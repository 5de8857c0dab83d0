namespace Torlatec.Common
{
    /// <summary>
    /// How an account or document is paid. 0, the bank account, is the default; PaymentMethod3 to
    /// PaymentMethod6 are the giro card types.
    /// </summary>
    public enum PaymentTypes : byte
    {
        VendorBankAccount = 0,
        IBAN = 1,
        PaymentMethod3 = 2,
        PaymentMethod4 = 3,
        PaymentMethod5 = 4,
        PaymentMethod6 = 5,
    }

    /// <summary>
    /// Payment method of a debtor, in the values of PaymentTypes.
    /// </summary>
    public static class DebtorPaymentType
    {
        public const PaymentTypes BankAccount = PaymentTypes.VendorBankAccount;
    }

    /// <summary>
    /// How a payment term finds the due date.
    /// </summary>
    public enum PaymentMethodTypes : byte
    {
        NetDays,
        EndMonth,
        EndWeek,
    }

    /// <summary>
    /// State of a direct debit payment.
    /// </summary>
    public enum PaymentStatusLevel : byte
    {
        None,
        FileSent,
        Processed,
        PaymentReceived,
        Rejected,
        Reversed,
        Error,
        Information,
        StopPayment,
        OnHold,
        Resend,
        Unsubscribed,
        Difference,
    }

    /// <summary>
    /// State of a direct debit payment file (two bits).
    /// </summary>
    public enum DebtorPaymentStatus : byte
    {
        Pending,
        Ok,
        Error,
    }

    /// <summary>
    /// Scheme of a direct debit mandate (two bits); 0 is none.
    /// </summary>
    public enum DirectDebitScheme : byte
    {
        None = 0,
        CORE = 1,
    }

    /// <summary>
    /// Kind of a Betalingsservice agreement.
    /// </summary>
    public enum NetsBSType : byte
    {
        Basis,
        Total,
    }

    /// <summary>
    /// Format of a creditor payment file; held in one byte.
    /// </summary>
    public enum ExportFormatType : byte
    {
        NETS_Norge,
        ISO20022_DK,
        ISO20022_NO,
        ISO20022_NL,
        ISO20022_DE,
        ISO20022_EE,
        ISO20022_SE,
        ISO20022_UK,
        ISO20022_LT,
        ISO20022_CH,
    }

    public enum PaymentGroupingType : byte
    {
    }

    /// <summary>
    /// Bank of a SEPA direct debit format.
    /// </summary>
    public enum SEPABank : byte
    {
        Nordea,
        Deutsche_Kreditwirtschaft,
    }

    /// <summary>
    /// Bank of an Icelandic claims format.
    /// </summary>
    public enum IcelandBank : byte
    {
        Arion,
        Landsbanki,
        Íslandbanki,
        Sparisjóðir,
    }

    public enum dkBank : byte
    {
    }

    public enum noBank : byte
    {
    }

    public enum nlBank : byte
    {
    }

    public enum deBank : byte
    {
    }

    public enum eeBank : byte
    {
    }

    public enum seBank : byte
    {
    }

    public enum ukBank : byte
    {
    }

    public enum ltBank : byte
    {
    }

    public enum chBank : byte
    {
    }

    public enum MapTypeEnum : byte
    {
    }
}

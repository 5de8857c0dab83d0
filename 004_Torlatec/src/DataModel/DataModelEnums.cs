using Torlatec.DirectDebitPayment;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Type of a user field or table property, streamed as one byte. The numbers are the type codes
    /// TableFieldDataRow packs (1 string, 2 boolean, 3 integer, 4 money, 5 date, 6 date and time,
    /// 7 double, 8 float, 9 instance, 10 row id). The Type… names are the same codes as the editor
    /// shows them, the CT… names as a stored procedure call declares its arguments.
    /// </summary>
    public enum CustomTypeCode : byte
    {
        String = 1,
        Boolean = 2,
        Integer = 3,
        Money = 4,
        Date = 5,
        DateTime = 6,
        Double = 7,
        Float = 8,
        Enum = 9,
        Long10 = 10,

        Bool = Boolean,
        Long = Integer,
        Single = Float,

        TypeString = String,
        TypeBool = Boolean,
        TypeInt = Integer,
        TypeCurrency = Money,
        TypeDate = Date,
        TypeTime = DateTime,
        TypePrice = Double,
        TypePercent = Float,
        TypeHtml = Enum,
        TypeTimeStamp = Long10,

        CTString = String,
        CTBool = Boolean,
        CTLong = Integer,
        // Sent as money.
        CTDouble = Money,
        CTDate = Date,
        CTDateTime = DateTime,
        // Sent as a plain double.
        CTDouble2 = Double,
        CTFloat = Float,
        CTStringFixed = Enum,
        CTByte = 11
    }

    /// <summary>
    /// Unit of an item or line. NA is no unit, like None; documents then fall back to pieces.
    /// </summary>
    public enum ItemUnit : byte
    {
        None,
        Pcs,
        Qty,
        NA = None
    }

    /// <summary>
    /// State of a debtor's payment mandate: what is to be sent to the bank (Register, Change,
    /// Unregister) and what the bank has answered.
    /// </summary>
    public enum MandateStatus : byte
    {
        None,
        Register,
        Registered,
        Change,
        Changed,
        Unregister,
        Unregistered,
        Pending,
        Error
    }

    /// <summary>
    /// Movement of an inventory journal line or transaction. 1 and 2 are the debtor and creditor
    /// movements (the DC type of the line); a journal saved before version 5 had neither and
    /// stored the later types two lower.
    /// </summary>
    public enum InvMovementType : byte
    {
        Inventory = 0,
        Debtor = 1,
        Out = Debtor,
        Sale = Debtor,
        Creditor = 2,
        In = Creditor,
        Buy = Creditor,
        Cost = 3,
        AccumulatedCost = 4,
        ProdOrderStarted = 7,
        ProdOrderCompletion = 8
    }

    /// <summary>
    /// Document a layout is used for.
    /// </summary>
    public enum CompanyLayoutType : byte
    {
        Invoice
    }

    /// <summary>
    /// Type of a ledger account. Types up to GroupEnd (headers, sums, profit and loss) take no
    /// postings; every type above it is a posting account.
    /// </summary>
    public enum GLAccountTypes : byte
    {
        Header = 0,
        Sum = 1,
        ProfitAndLoss = 2,
        GroupEnd = ProfitAndLoss,
        // A calculated line takes no postings either; ReportAPI.Format uses 3 for its posting dummies.
        CalculationExpression = 2,
        HeadlineDebit = 4,
        HeadlineCredit = 5,
        DebtorsControlAccount = 6,
        CreditorsControlAccount = 7,
        CreditorsTax_WHD = 8,
        TaxRecTaxPayCostProd = 9,
        DebtorsEURBalance = 10,
        CreditorsNonEURBalance = 11,
        CostAccount = 12,
        CostAccountPO = 13,
        FixedAssetsAccount = 14,
        ExpenseAccountPO = 15
    }

    /// <summary>
    /// Kind of a project category. Revenue and on-account invoicing are the revenue kinds (0 and
    /// 1); every kind above 1 except Header is a cost.
    /// </summary>
    public enum CategoryType : byte
    {
        OnAccountInvoicing = 0,
        Revenue = 1,
        Header = 2,
        Adjustment = 3
    }

    public enum FollowUpAction : byte
    {
        None
    }

    /// <summary>
    /// Kind of order, by the DC type byte of the order classes.
    /// </summary>
    public enum OrderType : byte
    {
        SalesOrder = 1,
        PurchaseOrder = 2,
        Production = 4
    }

    /// <summary>
    /// What a journal line posts on a debtor or creditor; Other is the default, not streamed.
    /// </summary>
    public enum DCPostType : byte
    {
        Other,
        Payment
    }

    /// <summary>
    /// Kind of debtor e-mail or message; the names come from AppEnums.DebtorEmailType.
    /// </summary>
    public enum DebtorEmailType : byte
    {
    }

    public enum InternalType : byte
    {
        None,
        Mileage
    }

    /// <summary>
    /// Title of a contact; the names come from AppEnums.ContactTitle.
    /// </summary>
    public enum ContactTitle : byte
    {
    }

    /// <summary>
    /// Export format of a debtor payment format: the same byte as DirectDebitPaymentExportFormat.
    /// </summary>
    public enum DebtorPaymFormatType : byte
    {
        NetsBS = (byte)DirectDebitPaymentExportFormat.Betalingsservice,
        SEPA = (byte)DirectDebitPaymentExportFormat.ISO20022,
        Iceland = (byte)DirectDebitPaymentExportFormat.FinanceStatementIceland
    }

    public enum FAMTransCodes : byte
    {
        None
    }

    /// <summary>
    /// Kind of item; every kind from BOM on is a bill of materials.
    /// </summary>
    public enum ItemType : byte
    {
        Service = 1,
        BOM = 2
    }

    /// <summary>
    /// What a payment due on a non-banking day does; the names come from AppEnums.NoneBankDayAction.
    /// </summary>
    public enum NoneBankDayAction : byte
    {
    }

    public enum CloseReasonType : byte
    {
        None
    }

    /// <summary>
    /// How a project category is charged (two bits); the names come from AppEnums.PctChargeType.
    /// </summary>
    public enum PrCategoryChargeType : byte
    {
    }

    public enum BankImportFormatType : byte
    {
    }

    /// <summary>
    /// Legal form of a company; the names come from AppEnums.CompanyTypeType.
    /// </summary>
    public enum CompanyTypeType : byte
    {
    }

    public enum PayrollType : byte
    {
    }

    public enum CampaignStatus : byte
    {
    }

    public enum CampaignType : byte
    {
    }

    /// <summary>
    /// Format of a sent document (bit 1 of the log flags).
    /// </summary>
    public enum DCDocType : byte
    {
        oioubl = 1
    }

    /// <summary>
    /// Side an account is normally posted on (two bits); the names come from AppEnums.DebetCreditPref.
    /// </summary>
    public enum DebitCreditPreference : byte
    {
    }

    /// <summary>
    /// System a company was converted from (three bits of the company flags).
    /// </summary>
    public enum ConvertFromType : byte
    {
    }

    /// <summary>
    /// Values of Company._PaymentCodeOption, the FIK card type (0 to 3).
    /// </summary>
    public static class PaymentCodeOptions
    {
        /// <summary>
        /// The option a payment id made by a direct debit needs.
        /// </summary>
        public const int Manual = 3;
    }
}

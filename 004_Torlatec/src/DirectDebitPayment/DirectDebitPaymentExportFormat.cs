namespace Torlatec.DirectDebitPayment
{
    /// <summary>
    /// The file format a debtor payment format exports (DCPaymentFormat._ExportFormat); it picks the
    /// payment and mandate helper in Common.DirectPaymentHelperInstance and MandateHelperInstance.
    /// </summary>
    public enum DirectDebitPaymentExportFormat : byte
    {
        NetsDK = 0,
        Betalingsservice = 1,
        ISO20022 = 2,
        FinanceStatementIceland = 3
    }
}

/*
 * Holds localized label text for journal screens as read-only static properties. Each property
 * calls Localization.lookup with a key every time it is read, so the text follows whatever the
 * lookup returns at that moment. The Display attributes in GLDailyJournalClient name these
 * properties through ResourceType, which is how, for example, NextLineField shows the FirstField
 * text. Many properties pass their own name as the key, but several read a different key or build
 * a label from two lookups. The property name is therefore not a safe guide to the key it uses.
 */
namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Has only static members, and none of them caches a value, so each read repeats the lookup.
    /// </summary>
    public class GLDailyJournalText
    {
        public static string Journal { get { return Torlatec.ClientTools.Localization.lookup("Journal"); } }
        public static string AccountType { get { return Torlatec.ClientTools.Localization.lookup("AccountType"); } }
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        public static string OffsetAccount { get { return Torlatec.ClientTools.Localization.lookup("OffsetAccount"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        /// <summary>
        /// Serves as the label for DefaultAccountType through its Display attribute. The offset
        /// variant on the next line serves DefaultOffsetAccountType.
        /// </summary>
        public static string PostAccountType { get { return Torlatec.ClientTools.Localization.lookup("PostAccountType"); } }
        public static string PostOffsetAccountType { get { return Torlatec.ClientTools.Localization.lookup("PostOffsetAccountType"); } }
        public static string Vat { get { return Torlatec.ClientTools.Localization.lookup("Vat"); } }
        public static string VatOperation { get { return Torlatec.ClientTools.Localization.lookup("VatOperation"); } }
        public static string NumberSerie { get { return Torlatec.ClientTools.Localization.lookup("NumberSerie"); } }
        public static string Blocked { get { return Torlatec.ClientTools.Localization.lookup("Blocked"); } }
        /// <summary>
        /// Referenced by the DeleteLines property's Display attribute, so renaming either side
        /// breaks that link.
        /// </summary>
        public static string DeletePostedLines { get { return Torlatec.ClientTools.Localization.lookup("DeletePostedLines"); } }
        public static string GenerateVoucher { get { return Torlatec.ClientTools.Localization.lookup("GenerateVoucher"); } }
        public static string OneVoucherForAll { get { return Torlatec.ClientTools.Localization.lookup("OneVoucherForAll"); } }
        public static string Voucher { get { return Torlatec.ClientTools.Localization.lookup("Voucher"); } }
        public static string Invoice { get { return Torlatec.ClientTools.Localization.lookup("Invoice"); } }
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        public static string TransType { get { return Torlatec.ClientTools.Localization.lookup("TransType"); } }
        /// <summary>
        /// Reads the key Sum, not Total.
        /// </summary>
        public static string Total { get { return Torlatec.ClientTools.Localization.lookup("Sum"); } }
        public static string TotalCur { get { return Torlatec.ClientTools.Localization.lookup("TotalCur"); } }
        public static string Amount { get { return Torlatec.ClientTools.Localization.lookup("Amount"); } }
        public static string AmountCur { get { return Torlatec.ClientTools.Localization.lookup("AmountCur"); } }
        public static string VatAmount { get { return Torlatec.ClientTools.Localization.lookup("VATamount"); } }
        /// <summary>
        /// Joins two lookups with a comma and a space. If they return "A" and "B", the label is "A,
        /// B".
        /// </summary>
        public static string VatAmountOffset { get { return Torlatec.ClientTools.Localization.lookup("VATamount") + ", " + Torlatec.ClientTools.Localization.lookup("OffsetAccount"); } }
        public static string AmountBase { get { return Torlatec.ClientTools.Localization.lookup("AmountBase"); } }
        public static string Debit { get { return Torlatec.ClientTools.Localization.lookup("Debit"); } }
        public static string Credit { get { return Torlatec.ClientTools.Localization.lookup("Credit"); } }
        /// <summary>
        /// DateFunction is labelled from the PostingDatePrinciple key.
        /// </summary>
        public static string DateFunction { get { return Torlatec.ClientTools.Localization.lookup("PostingDatePrinciple"); } }
        public static string ReferenceId { get { return Torlatec.ClientTools.Localization.lookup("ReferenceId"); } }
        /// <summary>
        /// Reuses the Name key, so it shows the same text as Name.
        /// </summary>
        public static string ReferenceName { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Reference { get { return Torlatec.ClientTools.Localization.lookup("Reference"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string TransactionType { get { return Torlatec.ClientTools.Localization.lookup("TransactionType"); } }
        public static string Settlements { get { return Torlatec.ClientTools.Localization.lookup("Settlements"); } }
        public static string Withholding { get { return Torlatec.ClientTools.Localization.lookup("Withholding"); } }
        public static string SettleValue { get { return Torlatec.ClientTools.Localization.lookup("SettlementValue"); } }
        public static string DocumentDate { get { return Torlatec.ClientTools.Localization.lookup("DocumentDate"); } }
        /// <summary>
        /// Appends a literal X directly after the Voucher text, with no separator.
        /// </summary>
        public static string VoucherPrefix { get { return Torlatec.ClientTools.Localization.lookup("Voucher") + "X"; } }
        public static string Open { get { return Torlatec.ClientTools.Localization.lookup("Open"); } }
        public static string Correction { get { return Torlatec.ClientTools.Localization.lookup("Correction"); } }
        public static string Primo { get { return Torlatec.ClientTools.Localization.lookup("Primo"); } }
        public static string PrimoTrans { get { return Torlatec.ClientTools.Localization.lookup("PrimoTrans"); } }
        public static string JournalPostedId { get { return Torlatec.ClientTools.Localization.lookup("JournalPostedId"); } }
        public static string PostedOn { get { return Torlatec.ClientTools.Localization.lookup("PostedOn"); } }
        public static string PostedBy { get { return Torlatec.ClientTools.Localization.lookup("PostedBy"); } }
        /// <summary>
        /// Reads the Lines key. This is the label for the client's NumberOfLines property.
        /// </summary>
        public static string NumberOfLines { get { return Torlatec.ClientTools.Localization.lookup("Lines"); } }
        /// <summary>
        /// VoucherLine and BankLine both read LineNo, so the two labels are always identical.
        /// </summary>
        public static string VoucherLine { get { return Torlatec.ClientTools.Localization.lookup("LineNo"); } }
        public static string BankLine { get { return Torlatec.ClientTools.Localization.lookup("LineNo"); } }
        public static string Currency { get { return Torlatec.ClientTools.Localization.lookup("Currency"); } }
        /// <summary>
        /// Puts the Currency text in parentheses right after the Debit text, with no space, for
        /// example "A(B)". CreditCur below builds its label the same way.
        /// </summary>
        public static string DebitCur { get { return Torlatec.ClientTools.Localization.lookup("Debit") + "(" + Torlatec.ClientTools.Localization.lookup("Currency") + ")"; } }
        public static string CreditCur { get { return Torlatec.ClientTools.Localization.lookup("Credit") + "(" + Torlatec.ClientTools.Localization.lookup("Currency") + ")"; } }
        public static string HasVoucher { get { return Torlatec.ClientTools.Localization.lookup("HasVoucher"); } }
        public static string Canceled { get { return Torlatec.ClientTools.Localization.lookup("Canceled"); } }
        public static string Simulated { get { return Torlatec.ClientTools.Localization.lookup("Simulated"); } }
        public static string Allocated { get { return Torlatec.ClientTools.Localization.lookup("Allocated"); } }
        public static string YearTransfer { get { return Torlatec.ClientTools.Localization.lookup("YearTransfer"); } }
        public static string Allocation { get { return Torlatec.ClientTools.Localization.lookup("Allocation"); } }
        public static string Accrued { get { return Torlatec.ClientTools.Localization.lookup("Accrued"); } }
        public static string Reconciled { get { return Torlatec.ClientTools.Localization.lookup("Reconciled"); } }
        public static string Void { get { return Torlatec.ClientTools.Localization.lookup("Void"); } }
        public static string PostCalculated { get { return Torlatec.ClientTools.Localization.lookup("PostCalculated"); } }
        /// <summary>
        /// Reads the key Marked, while the property named Marked further down reads SelectedRows
        /// instead.
        /// </summary>
        public static string SumMarked { get { return Torlatec.ClientTools.Localization.lookup("Marked"); } }
        public static string Dif { get { return Torlatec.ClientTools.Localization.lookup("Dif"); } }
        public static string ManualAllocation { get { return Torlatec.ClientTools.Localization.lookup("ManualAllocation"); } }
        public static string TraceAccount { get { return Torlatec.ClientTools.Localization.lookup("TraceAccount"); } }
        /// <summary>
        /// TraceAccount2 to TraceAccount6 append a space and their digit to the TraceAccount text.
        /// For "T" this gives "T 2" through "T 6".
        /// </summary>
        public static string TraceAccount2 { get { return Torlatec.ClientTools.Localization.lookup("TraceAccount") + " 2"; } }
        public static string TraceAccount3 { get { return Torlatec.ClientTools.Localization.lookup("TraceAccount") + " 3"; } }
        public static string TraceAccount4 { get { return Torlatec.ClientTools.Localization.lookup("TraceAccount") + " 4"; } }
        public static string TraceAccount5 { get { return Torlatec.ClientTools.Localization.lookup("TraceAccount") + " 5"; } }
        public static string TraceAccount6 { get { return Torlatec.ClientTools.Localization.lookup("TraceAccount") + " 6"; } }
        /// <summary>
        /// Inserts the UseSettleAmount text as argument 0 of the ConfirmOBJ text through
        /// string.Format. If that text holds no {0} placeholder, the inserted text does not appear.
        /// </summary>
        public static string AskOverwriteAmount { get { return string.Format(Localization.lookup("ConfirmOBJ"), Localization.lookup("UseSettleAmount")); } }
        public static string TraceBalance { get { return Torlatec.ClientTools.Localization.lookup("TraceBalance"); } }
        public static string FromDate { get { return Torlatec.ClientTools.Localization.lookup("FromDate"); } }
        public static string ToDate { get { return Torlatec.ClientTools.Localization.lookup("ToDate"); } }
        public static string Deleted { get { return Torlatec.ClientTools.Localization.lookup("Deleted"); } }
        public static string DeletedBy { get { return Torlatec.ClientTools.Localization.lookup("DeletedBy"); } }
        public static string TwoVATCodes { get { return Torlatec.ClientTools.Localization.lookup("TwoVATCodes"); } }
        public static string EmptyAccountOnHold { get { return Torlatec.ClientTools.Localization.lookup("EmptyAccountOnHold"); } }
        /// <summary>
        /// Label behind the client's NextLineField property.
        /// </summary>
        public static string FirstField { get { return Torlatec.ClientTools.Localization.lookup("FirstField"); } }
        public static string ShowUnbalance { get { return Torlatec.ClientTools.Localization.lookup("ShowUnbalance"); } }
        public static string JumpOnUnbalance { get { return Torlatec.ClientTools.Localization.lookup("JumpOnUnbalance"); } }
        /// <summary>
        /// Reads DebtorAndCreditor, not DCAccount.
        /// </summary>
        public static string DCAccount { get { return Torlatec.ClientTools.Localization.lookup("DebtorAndCreditor"); } }
        public static string UseDCVat { get { return Torlatec.ClientTools.Localization.lookup("UseDCVat"); } }
        public static string EnteredVatAmount { get { return Torlatec.ClientTools.Localization.lookup("EnteredVatAmount"); } }
        public static string VatEntered { get { return Torlatec.ClientTools.Localization.lookup("VatEntered"); } }
        public static string LookupId { get { return Torlatec.ClientTools.Localization.lookup("LookupId"); } }
        public static string DateMustBeZero { get { return Torlatec.ClientTools.Localization.lookup("DateMustBeZero"); } }
        public static string VoucherMustBeZero { get { return Torlatec.ClientTools.Localization.lookup("VoucherMustBeZero"); } }
        /// <summary>
        /// Labels the client's CheckForInvoice property but reads the key CheckInvoiceUsed.
        /// </summary>
        public static string CheckForInvoice { get { return Torlatec.ClientTools.Localization.lookup("CheckInvoiceUsed"); } }
        public static string LineNumber { get { return Torlatec.ClientTools.Localization.lookup("LineNumber"); } }
        public static string SaveDocumentOnPayment { get { return Torlatec.ClientTools.Localization.lookup("SaveDocumentOnPayment"); } }
        public static string AutoSave { get { return Torlatec.ClientTools.Localization.lookup("AutoSave"); } }
        public static string GenOffsetAmount { get { return Torlatec.ClientTools.Localization.lookup("GenOffsetAmount"); } }
        /// <summary>
        /// Labels UseApproved from the LinesNeedApproval key.
        /// </summary>
        public static string UseApproved { get { return Torlatec.ClientTools.Localization.lookup("LinesNeedApproval"); } }
        public static string Marked { get { return Torlatec.ClientTools.Localization.lookup("SelectedRows"); } }
        public static string NoVATCalculation { get { return Torlatec.ClientTools.Localization.lookup("NoVATCalculation"); } }
        public static string SeqNumber { get { return Torlatec.ClientTools.Localization.lookup("SeqNumber"); } }
        public static string SourceAccount { get { return Torlatec.ClientTools.Localization.lookup("SourceAccount"); } }
        /// <summary>
        /// Label for the client's AssignVoucher property, which combines NewVoucherPerLine and
        /// OneVoucherForAll.
        /// </summary>
        public static string AssignVoucherNumber { get { return Torlatec.ClientTools.Localization.lookup("AssignVoucherNumber"); } }
        public static string NewVoucherPerLine { get { return Torlatec.ClientTools.Localization.lookup("NewVoucherPerLine"); } }
        public static string OriginalText { get { return Torlatec.ClientTools.Localization.lookup("OriginalText"); } }
        /// <summary>
        /// Labels the composite VATCalcMethod property of the client.
        /// </summary>
        public static string VATCalcMethod { get { return Torlatec.ClientTools.Localization.lookup("VATCalcMethod"); } }
        public static string Info { get { return Torlatec.ClientTools.Localization.lookup("Info"); } }
        public static string ProjectText { get { return Torlatec.ClientTools.Localization.lookup("ProjectText"); } }
        public static string VoucherTotal { get { return Torlatec.ClientTools.Localization.lookup("VoucherTotal"); } }
        public static string LedgerAccount { get { return Torlatec.ClientTools.Localization.lookup("LedgerAccount"); } }
        /// <summary>
        /// Like most of the properties just above, this passes its own name as the lookup key.
        /// </summary>
        public static string HasBankMatch { get { return Torlatec.ClientTools.Localization.lookup("HasBankMatch"); } }
    }
}

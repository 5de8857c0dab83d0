/*
 * Supplies translated field labels for the client data model. Each class gathers the labels for
 * one kind of record. Each static read-only property passes a string literal identical to its own
 * name to Localization.lookup and returns the answer unchanged. Nothing is cached or stored, so
 * the classes keep no state of their own. What they share is the lookup and, in many cases, the
 * key itself, because literals such as Name, Group, Vat or Approved appear in more than one class.
 * No call order is imposed here; a label reflects whatever lookup returns at the moment it is
 * read.
 */
namespace Torlatec.ClientTools.DataModel
{
    // Label sources for Display(Name = ..., ResourceType = typeof(...)). Each property looks up the
    // key of its own name on every read, so the labels follow the current language.
    public class CompanyClientText
    {
        /// <summary>
        /// Traced example: a member annotated Display(Name = "BankName", ResourceType =
        /// typeof(CompanyClientText)) makes DisplayAttribute find the public static property
        /// BankName on this class by reflection and read it. That read runs lookup("BankName") and
        /// returns the text as the label. The attribute holds only the name string. If the property
        /// is renamed without updating every attribute that names it, DisplayAttribute can no
        /// longer find it and throws InvalidOperationException when the label is requested.
        /// </summary>
        public static string BankName { get { return Torlatec.ClientTools.Localization.lookup("BankName"); } }
        /// <summary>
        /// None of these getters catches anything. An exception thrown by lookup goes straight to
        /// the code that read the label, such as the DisplayAttribute call that asked for it.
        /// </summary>
        public static string VatNumber { get { return Torlatec.ClientTools.Localization.lookup("VatNumber"); } }
        public static string OwnerId { get { return Torlatec.ClientTools.Localization.lookup("OwnerId"); } }
        /// <summary>
        /// InvPriceListClientText.Currency passes the same "Currency" literal, so one translation
        /// entry labels both this field and the price list field.
        /// </summary>
        public static string Currency { get { return Torlatec.ClientTools.Localization.lookup("Currency"); } }
        public static string CompanyId { get { return Torlatec.ClientTools.Localization.lookup("CompanyId"); } }
        public static string CompanyName { get { return Torlatec.ClientTools.Localization.lookup("CompanyName"); } }
        public static string Country { get { return Torlatec.ClientTools.Localization.lookup("Country"); } }
        public static string PaymentCodeOption { get { return Torlatec.ClientTools.Localization.lookup("PaymentCodeOption"); } }
        /// <summary>
        /// Address1, Address2 and Address3 are three distinct keys. Each getter names its own
        /// literal, so each address line can carry its own label.
        /// </summary>
        public static string Address1 { get { return Torlatec.ClientTools.Localization.lookup("Address1"); } }
        public static string Address2 { get { return Torlatec.ClientTools.Localization.lookup("Address2"); } }
        public static string Address3 { get { return Torlatec.ClientTools.Localization.lookup("Address3"); } }
        public static string CompanyRegNo { get { return Torlatec.ClientTools.Localization.lookup("CompanyRegNo"); } }
        public static string BankAccount { get { return Torlatec.ClientTools.Localization.lookup("BankAccount"); } }
        public static string BankGiro { get { return Torlatec.ClientTools.Localization.lookup("BankGiro"); } }
        public static string Phone { get { return Torlatec.ClientTools.Localization.lookup("Phone"); } }
        public static string ScanEmail { get { return Torlatec.ClientTools.Localization.lookup("ScanEmail"); } }
        /// <summary>
        /// AccountantClientInfoClientText.CompanyCreated passes "CompanyCreated", a different
        /// literal, so that label and this one come from separate entries.
        /// </summary>
        public static string Created { get { return Torlatec.ClientTools.Localization.lookup("Created"); } }
        public static string LastInvoice { get { return Torlatec.ClientTools.Localization.lookup("LastInvoice"); } }
        public static string ResellerAccess { get { return Torlatec.ClientTools.Localization.lookup("ResellerAccess"); } }
        /// <summary>
        /// AccountantClientInfoClientText.Deleted asks for the same "Deleted" key, so changing that
        /// translation relabels both classes at once.
        /// </summary>
        public static string Deleted { get { return Torlatec.ClientTools.Localization.lookup("Deleted"); } }
        /// <summary>
        /// Deactivate and Deactivated are separate keys, one per getter, so the two labels may
        /// differ even though the names are close.
        /// </summary>
        public static string Deactivate { get { return Torlatec.ClientTools.Localization.lookup("Deactivate"); } }
        public static string Deactivated { get { return Torlatec.ClientTools.Localization.lookup("Deactivated"); } }
        public static string DoInvoice { get { return Torlatec.ClientTools.Localization.lookup("DoInvoice"); } }
        public static string LogTableChanges { get { return Torlatec.ClientTools.Localization.lookup("LogTableChanges"); } }
        public static string DebtorAccountLen { get { return Torlatec.ClientTools.Localization.lookup("DebtorAccountLen"); } }
        /// <summary>
        /// The "CompanyType" key is also read by AccountantClientInfoClientText.CompanyType, so
        /// both classes show whatever text that single key yields.
        /// </summary>
        public static string CompanyType { get { return Torlatec.ClientTools.Localization.lookup("CompanyType"); } }
        public static string ConvertedFrom { get { return Torlatec.ClientTools.Localization.lookup("ConvertedFrom"); } }
        public static string AllowMinusDebCre { get { return Torlatec.ClientTools.Localization.lookup("AllowMinusDebCre"); } }
        public static string AutoSettlement { get { return Torlatec.ClientTools.Localization.lookup("AutoSettlement"); } }
        public static string RestateCostPerLocation { get { return Torlatec.ClientTools.Localization.lookup("RestateCostPerLocation"); } }
        public static string Duns { get { return Torlatec.ClientTools.Localization.lookup("Duns"); } }
        public static string SetQtyToOne { get { return Torlatec.ClientTools.Localization.lookup("SetQtyToOne"); } }
        public static string OrderLineEditDelivered { get { return Torlatec.ClientTools.Localization.lookup("OrderLineEditDelivered"); } }
        public static string PurchaseLineEditDelivered { get { return Torlatec.ClientTools.Localization.lookup("PurchaseLineEditDelivered"); } }
        public static string InvoiceAccountOnInvTrans { get { return Torlatec.ClientTools.Localization.lookup("InvoiceAccountOnInvTrans"); } }
        public static string Checkean { get { return Torlatec.ClientTools.Localization.lookup("Checkean"); } }
        public static string BackupFrom { get { return Torlatec.ClientTools.Localization.lookup("BackupFrom"); } }
        public static string OnHandScreenInOrder { get { return Torlatec.ClientTools.Localization.lookup("OnHandScreenInOrder"); } }
        public static string UpdateCostOnPurchase { get { return Torlatec.ClientTools.Localization.lookup("UpdateCostOnPurchase"); } }
        public static string Director { get { return Torlatec.ClientTools.Localization.lookup("Director"); } }
        public static string Chairman { get { return Torlatec.ClientTools.Localization.lookup("Chairman"); } }
        public static string CreditorIdNumber { get { return Torlatec.ClientTools.Localization.lookup("CreditorIdNumber"); } }
        public static string Email { get { return Torlatec.ClientTools.Localization.lookup("Email"); } }
        public static string Fax { get { return Torlatec.ClientTools.Localization.lookup("Fax"); } }
        public static string Court { get { return Torlatec.ClientTools.Localization.lookup("Court"); } }
        /// <summary>
        /// The literal is the key exactly as written. Changing it in any way makes lookup search
        /// for a different key, while any Display attribute still reaches the getter by its name.
        /// </summary>
        public static string NegativStock { get { return Torlatec.ClientTools.Localization.lookup("NegativStock"); } }
        public static string BlockSendEmail { get { return Torlatec.ClientTools.Localization.lookup("BlockSendEmail"); } }
        /// <summary>
        /// InvoiceUseQtyNow and InvoiceUseQtyNowCre pass different literals, so each of the two
        /// settings has its own label entry.
        /// </summary>
        public static string InvoiceUseQtyNow { get { return Torlatec.ClientTools.Localization.lookup("InvoiceUseQtyNow"); } }
        public static string InvoiceUseQtyNowCre { get { return Torlatec.ClientTools.Localization.lookup("InvoiceUseQtyNowCre"); } }
        /// <summary>
        /// InvoiceShowEmptyLines and PacknoteShowEmptyLines are separate keys. Editing the text for
        /// one leaves the other unchanged.
        /// </summary>
        public static string InvoiceShowEmptyLines { get { return Torlatec.ClientTools.Localization.lookup("InvoiceShowEmptyLines"); } }
        public static string PacknoteShowEmptyLines { get { return Torlatec.ClientTools.Localization.lookup("PacknoteShowEmptyLines"); } }
        public static string UseActualCostPrice { get { return Torlatec.ClientTools.Localization.lookup("UseActualCostPrice"); } }
        public static string UseQtyInLedger { get { return Torlatec.ClientTools.Localization.lookup("UseQtyInLedger"); } }
        public static string UpdateDeliveryDate { get { return Torlatec.ClientTools.Localization.lookup("UpdateDeliveryDate"); } }
        public static string ClientId { get { return Torlatec.ClientTools.Localization.lookup("ClientId"); } }
        public static string Accountant { get { return Torlatec.ClientTools.Localization.lookup("Accountant"); } }
        public static string StartupUrl { get { return Torlatec.ClientTools.Localization.lookup("StartupUrl"); } }
        public static string UseVatOperation { get { return Torlatec.ClientTools.Localization.lookup("UseVatOperation"); } }
        public static string UseUnrealizedVat { get { return Torlatec.ClientTools.Localization.lookup("UseUnrealizedVat"); } }
        public static string VatPeriod { get { return Torlatec.ClientTools.Localization.lookup("VatPeriod"); } }
        public static string NumberOfDimensions { get { return Torlatec.ClientTools.Localization.lookup("NumberOfDimensions"); } }
        public static string SetupSizes { get { return Torlatec.ClientTools.Localization.lookup("SetupSizes"); } }
        /// <summary>
        /// ApproveSalesOrders and ApprovePurchaseOrders each pass their own literal, giving the
        /// sales and purchase approval settings independent labels.
        /// </summary>
        public static string ApproveSalesOrders { get { return Torlatec.ClientTools.Localization.lookup("ApproveSalesOrders"); } }
        public static string ApprovePurchaseOrders { get { return Torlatec.ClientTools.Localization.lookup("ApprovePurchaseOrders"); } }
        public static string LoadVariantsInCounting { get { return Torlatec.ClientTools.Localization.lookup("LoadVariantsInCounting"); } }
        public static string DimFromProject { get { return Torlatec.ClientTools.Localization.lookup("DimFromProject"); } }
        public static string OIOUBLSendOnServer { get { return Torlatec.ClientTools.Localization.lookup("OIOUBLSendOnServer"); } }
        public static string ProjShowPctAcontoInvoice { get { return Torlatec.ClientTools.Localization.lookup("ProjShowPctAcontoInvoice"); } }
        public static string ProjZeroInvoice { get { return Torlatec.ClientTools.Localization.lookup("ProjZeroInvoice"); } }
        public static string ProjOrderInvoice { get { return Torlatec.ClientTools.Localization.lookup("ProjOrderInvoice"); } }
        public static string AllowDocumentGuid { get { return Torlatec.ClientTools.Localization.lookup("AllowDocumentGuid"); } }
        public static string ApprovalReminders { get { return Torlatec.ClientTools.Localization.lookup("ApprovalReminders"); } }
        public static string MobilePay { get { return Torlatec.ClientTools.Localization.lookup("MobilePay"); } }
        public static string ForwardEmail { get { return Torlatec.ClientTools.Localization.lookup("ForwardEmail"); } }
        public static string BankPart1 { get { return Torlatec.ClientTools.Localization.lookup("BankPart1"); } }
        public static string ContractId { get { return Torlatec.ClientTools.Localization.lookup("ContractId"); } }
        /// <summary>
        /// BankCompanyId and CompanyId are distinct literals, so this label does not follow the one
        /// produced for CompanyId.
        /// </summary>
        public static string BankCompanyId { get { return Torlatec.ClientTools.Localization.lookup("BankCompanyId"); } }
    }
    /// <summary>
    /// Labels for voucher records, built the same way: one lookup per read, with the key equal to
    /// the getter name. Several keys here recur elsewhere. CreateDate and UserName also appear in
    /// UserNotesClientText, and UserName again in UserDocsClientText. Text and Note appear in
    /// DeliveryNoteLineText, Amount in ProjectOnAccountInvoiceLineText and Approved in
    /// GLDailyJournalLineText. Editing one of those translations changes every class that asks for
    /// it.
    /// </summary>
    public class VouchersClientText
    {
        public static string RowId { get { return Torlatec.ClientTools.Localization.lookup("RowId"); } }
        public static string Sent { get { return Torlatec.ClientTools.Localization.lookup("Sent"); } }
        public static string ApproverName { get { return Torlatec.ClientTools.Localization.lookup("ApproverName"); } }
        public static string UserName { get { return Torlatec.ClientTools.Localization.lookup("UserName"); } }
        /// <summary>
        /// UserDocsClientText.UserLoginId passes "UserLoginId", a different literal from the one
        /// here, so the two labels come from separate entries.
        /// </summary>
        public static string UserLogidId { get { return Torlatec.ClientTools.Localization.lookup("UserLogidId"); } }
        public static string InEnvelope { get { return Torlatec.ClientTools.Localization.lookup("InEnvelope"); } }
        public static string Envelope { get { return Torlatec.ClientTools.Localization.lookup("Envelope"); } }
        public static string CreateDate { get { return Torlatec.ClientTools.Localization.lookup("CreateDate"); } }
        public static string VoucherAttachment { get { return Torlatec.ClientTools.Localization.lookup("VoucherAttachment"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        public static string Fileextension { get { return Torlatec.ClientTools.Localization.lookup("Fileextension"); } }
        public static string Content { get { return Torlatec.ClientTools.Localization.lookup("Content"); } }
        /// <summary>
        /// ProjectOnAccountInvoiceLineText.Amount asks for the same "Amount" key, so both amount
        /// columns share one label text.
        /// </summary>
        public static string Amount { get { return Torlatec.ClientTools.Localization.lookup("Amount"); } }
        public static string DocumentDate { get { return Torlatec.ClientTools.Localization.lookup("DocumentDate"); } }
        public static string PostingDate { get { return Torlatec.ClientTools.Localization.lookup("PostingDate"); } }
        public static string PaymentDate { get { return Torlatec.ClientTools.Localization.lookup("PaymentDate"); } }
        /// <summary>
        /// InvGroupText uses CostAccount0 through CostAccount4 and has no plain "CostAccount" key.
        /// This key therefore belongs to this class alone.
        /// </summary>
        public static string CostAccount { get { return Torlatec.ClientTools.Localization.lookup("CostAccount"); } }
        public static string CostAccountName { get { return Torlatec.ClientTools.Localization.lookup("CostAccountName"); } }
        public static string PayAccount { get { return Torlatec.ClientTools.Localization.lookup("PayAccount"); } }
        public static string PayAccountName { get { return Torlatec.ClientTools.Localization.lookup("PayAccountName"); } }
        public static string CreditorAccount { get { return Torlatec.ClientTools.Localization.lookup("CreditorAccount"); } }
        public static string CreditorName { get { return Torlatec.ClientTools.Localization.lookup("CreditorName"); } }
        /// <summary>
        /// Approved is shared with GLDailyJournalLineText. Approved2, on the next line, is its own
        /// key and is not derived from it.
        /// </summary>
        public static string Approved { get { return Torlatec.ClientTools.Localization.lookup("Approved"); } }
        public static string Approved2 { get { return Torlatec.ClientTools.Localization.lookup("Approved2"); } }
        /// <summary>
        /// Approver1, Approver1Name, Approver2, Approver2Name, ApprovedOn1, ApprovedOn2 and the
        /// plain Approver further down are seven separate keys. Each is fetched on its own read.
        /// </summary>
        public static string Approver1 { get { return Torlatec.ClientTools.Localization.lookup("Approver1"); } }
        public static string Approver1Name { get { return Torlatec.ClientTools.Localization.lookup("Approver1Name"); } }
        public static string Approver2 { get { return Torlatec.ClientTools.Localization.lookup("Approver2"); } }
        public static string Approver2Name { get { return Torlatec.ClientTools.Localization.lookup("Approver2Name"); } }
        public static string ApprovedOn1 { get { return Torlatec.ClientTools.Localization.lookup("ApprovedOn1"); } }
        public static string ApprovedOn2 { get { return Torlatec.ClientTools.Localization.lookup("ApprovedOn2"); } }
        public static string PaymentMethod { get { return Torlatec.ClientTools.Localization.lookup("PaymentMethod"); } }
        public static string PaymentId { get { return Torlatec.ClientTools.Localization.lookup("PaymentId"); } }
        public static string Note { get { return Torlatec.ClientTools.Localization.lookup("Note"); } }
        public static string PurchaseNumber { get { return Torlatec.ClientTools.Localization.lookup("PurchaseNumber"); } }
        public static string SentToBilagscan { get { return Torlatec.ClientTools.Localization.lookup("SentToBilagscan"); } }
        public static string InJournal { get { return Torlatec.ClientTools.Localization.lookup("InJournal"); } }
        public static string Size { get { return Torlatec.ClientTools.Localization.lookup("Size"); } }
        /// <summary>
        /// DeliveryNoteLineText.ReferenceNumber passes "ReferenceNumber", so that label is separate
        /// from this "Reference" entry.
        /// </summary>
        public static string Reference { get { return Torlatec.ClientTools.Localization.lookup("Reference"); } }
        public static string Folder { get { return Torlatec.ClientTools.Localization.lookup("Folder"); } }
        public static string Sender { get { return Torlatec.ClientTools.Localization.lookup("Sender"); } }
        public static string Action { get { return Torlatec.ClientTools.Localization.lookup("Action"); } }
        public static string Approver { get { return Torlatec.ClientTools.Localization.lookup("Approver"); } }
    }
    /// <summary>
    /// Labels for payment format settings, fetched per read by getter-named key. Name is also read
    /// by InvPriceListClientText, DCGroupText and InvGroupText. BankAccount is also read by
    /// CompanyClientText, and Bank by GLDailyJournalLineText. A translation change to any of those
    /// three keys shows up in every class that uses it.
    /// </summary>
    public class PaymentFormatText
    {
        public static string InvoiceText { get { return Torlatec.ClientTools.Localization.lookup("InvoiceText"); } }
        public static string PaymentFormat { get { return Torlatec.ClientTools.Localization.lookup("PaymentFormat"); } }
        public static string ExtendedDeliveryDeadline { get { return Torlatec.ClientTools.Localization.lookup("ExtendedDeliveryDeadline"); } }
        /// <summary>
        /// InvoiceTextTemplate and InvoiceTextTemplateNoLines are two keys. Neither falls back to
        /// the other inside this code; each getter asks only for its own literal.
        /// </summary>
        public static string InvoiceTextTemplate { get { return Torlatec.ClientTools.Localization.lookup("InvoiceTextTemplate"); } }
        public static string InvoiceTextTemplateNoLines { get { return Torlatec.ClientTools.Localization.lookup("InvoiceTextTemplateNoLines"); } }
        public static string Type { get { return Torlatec.ClientTools.Localization.lookup("Type"); } }
        public static string Debtorgroup { get { return Torlatec.ClientTools.Localization.lookup("Debtorgroup"); } }
        public static string CreatePaymentId { get { return Torlatec.ClientTools.Localization.lookup("CreatePaymentId"); } }
        public static string Bank { get { return Torlatec.ClientTools.Localization.lookup("Bank"); } }
        public static string TestMarked { get { return Torlatec.ClientTools.Localization.lookup("TestMarked"); } }
        public static string BatchBooking { get { return Torlatec.ClientTools.Localization.lookup("BatchBooking"); } }
        /// <summary>
        /// CutoffDays and CutoffTime are separate literals, so the two cutoff fields can be
        /// labelled independently.
        /// </summary>
        public static string CutoffDays { get { return Torlatec.ClientTools.Localization.lookup("CutoffDays"); } }
        public static string CutoffTime { get { return Torlatec.ClientTools.Localization.lookup("CutoffTime"); } }
        public static string Format { get { return Torlatec.ClientTools.Localization.lookup("Format"); } }
        /// <summary>
        /// Name is the most widely shared key in these classes. Exactly four getters pass "Name":
        /// this one and those in InvPriceListClientText, DCGroupText and InvGroupText.
        /// </summary>
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        /// <summary>
        /// CompanyClientText.BankAccount passes the same "BankAccount" literal, so this label
        /// always matches what that key returns there.
        /// </summary>
        public static string BankAccount { get { return Torlatec.ClientTools.Localization.lookup("BankAccount"); } }
        public static string Message { get { return Torlatec.ClientTools.Localization.lookup("Message"); } }
        public static string DirectDebitId { get { return Torlatec.ClientTools.Localization.lookup("DirectDebitId"); } }
        public static string AutoPosting { get { return Torlatec.ClientTools.Localization.lookup("AutoPosting"); } }
        public static string UseDebtorAccAsMandate { get { return Torlatec.ClientTools.Localization.lookup("UseDebtorAccAsMandate"); } }
        public static string NoneBankDayAction { get { return Torlatec.ClientTools.Localization.lookup("NoneBankDayAction"); } }
        public static string PaymentGrouping { get { return Torlatec.ClientTools.Localization.lookup("PaymentGrouping"); } }
        public static string OurMessage { get { return Torlatec.ClientTools.Localization.lookup("OurMessage"); } }
        public static string ExtendedText { get { return Torlatec.ClientTools.Localization.lookup("ExtendedText"); } }
        public static string Code { get { return Torlatec.ClientTools.Localization.lookup("Code"); } }
        public static string RecievedDefaultInterestAccount { get { return Torlatec.ClientTools.Localization.lookup("RecievedDefaultInterestAccount"); } }
        public static string CapitalAccount { get { return Torlatec.ClientTools.Localization.lookup("CapitalAccount"); } }
        public static string ClaimFeeAccount { get { return Torlatec.ClientTools.Localization.lookup("ClaimFeeAccount"); } }
        public static string ClearingBank { get { return Torlatec.ClientTools.Localization.lookup("ClearingBank"); } }
        public static string IdentificationMark { get { return Torlatec.ClientTools.Localization.lookup("IdentificationMark"); } }
        public static string FinalDueDateDays { get { return Torlatec.ClientTools.Localization.lookup("FinalDueDateDays"); } }
        public static string CancelClaimInterval { get { return Torlatec.ClientTools.Localization.lookup("CancelClaimInterval"); } }
        public static string MinAmount { get { return Torlatec.ClientTools.Localization.lookup("MinAmount"); } }
    }
    /// <summary>
    /// Labels for general ledger journal lines, fetched per read by getter-named key. Vat is shared
    /// with DCGroupText, Approved with VouchersClientText and Bank with PaymentFormatText. The
    /// remaining keys appear only in this class.
    /// </summary>
    public class GLDailyJournalLineText
    {
        public static string UsedCachDiscount { get { return Torlatec.ClientTools.Localization.lookup("UsedCachDiscount"); } }
        public static string DocumentRef { get { return Torlatec.ClientTools.Localization.lookup("DocumentRef"); } }
        public static string OffsetAccountName { get { return Torlatec.ClientTools.Localization.lookup("OffsetAccountName"); } }
        /// <summary>
        /// Vat, VatOperation, OffsetVat and VatOffsetOperation are four distinct keys. Each getter
        /// asks only for its own, so relabelling one leaves the others as they are.
        /// </summary>
        public static string Vat { get { return Torlatec.ClientTools.Localization.lookup("Vat"); } }
        public static string VatOperation { get { return Torlatec.ClientTools.Localization.lookup("VatOperation"); } }
        public static string OffsetVat { get { return Torlatec.ClientTools.Localization.lookup("OffsetVat"); } }
        public static string VatOffsetOperation { get { return Torlatec.ClientTools.Localization.lookup("VatOffsetOperation"); } }
        public static string OnHold { get { return Torlatec.ClientTools.Localization.lookup("OnHold"); } }
        public static string Split { get { return Torlatec.ClientTools.Localization.lookup("Split"); } }
        /// <summary>
        /// SplitFromDate and SplitToDate each pass their own literal. The from and to labels are
        /// separate entries, not one text reused.
        /// </summary>
        public static string SplitFromDate { get { return Torlatec.ClientTools.Localization.lookup("SplitFromDate"); } }
        public static string SplitToDate { get { return Torlatec.ClientTools.Localization.lookup("SplitToDate"); } }
        public static string ForceSettlement { get { return Torlatec.ClientTools.Localization.lookup("ForceSettlement"); } }
        public static string Approved { get { return Torlatec.ClientTools.Localization.lookup("Approved"); } }
        public static string AssetPostType { get { return Torlatec.ClientTools.Localization.lookup("AssetPostType"); } }
        /// <summary>
        /// Same "Bank" key as PaymentFormatText.Bank, so both classes show the text that one entry
        /// yields.
        /// </summary>
        public static string Bank { get { return Torlatec.ClientTools.Localization.lookup("Bank"); } }
        public static string PostedDate { get { return Torlatec.ClientTools.Localization.lookup("PostedDate"); } }
        public static string Void { get { return Torlatec.ClientTools.Localization.lookup("Void"); } }
        public static string MultiLine { get { return Torlatec.ClientTools.Localization.lookup("MultiLine"); } }
        public static string Reconciled { get { return Torlatec.ClientTools.Localization.lookup("Reconciled"); } }
        public static string OpeningBalance { get { return Torlatec.ClientTools.Localization.lookup("OpeningBalance"); } }
        public static string LastDate { get { return Torlatec.ClientTools.Localization.lookup("LastDate"); } }
    }
    /// <summary>
    /// Labels for price list records, fetched per read by getter-named key. Name and Currency are
    /// shared with other classes. PriceList and LinkToPricelist are separate literals, so the two
    /// price list labels come from different entries.
    /// </summary>
    public class InvPriceListClientText
    {
        public static string PriceList { get { return Torlatec.ClientTools.Localization.lookup("PriceList"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string RowNumber { get { return Torlatec.ClientTools.Localization.lookup("RowNumber"); } }
        public static string Item { get { return Torlatec.ClientTools.Localization.lookup("Item"); } }
        /// <summary>
        /// ValidFrom and ValidTo are separate keys, giving the start and end of the validity range
        /// independent labels.
        /// </summary>
        public static string ValidFrom { get { return Torlatec.ClientTools.Localization.lookup("ValidFrom"); } }
        public static string ValidTo { get { return Torlatec.ClientTools.Localization.lookup("ValidTo"); } }
        public static string LinkToPricelist { get { return Torlatec.ClientTools.Localization.lookup("LinkToPricelist"); } }
        public static string Currency { get { return Torlatec.ClientTools.Localization.lookup("Currency"); } }
        public static string Active { get { return Torlatec.ClientTools.Localization.lookup("Active"); } }
        public static string InclVat { get { return Torlatec.ClientTools.Localization.lookup("InclVat"); } }
        public static string RoundMargin { get { return Torlatec.ClientTools.Localization.lookup("RoundMargin"); } }
        public static string SalesCharge { get { return Torlatec.ClientTools.Localization.lookup("SalesCharge"); } }
        public static string FirstMatch { get { return Torlatec.ClientTools.Localization.lookup("FirstMatch"); } }
        public static string PriceUpdate { get { return Torlatec.ClientTools.Localization.lookup("PriceUpdate"); } }
        public static string UseDeliveryDate { get { return Torlatec.ClientTools.Localization.lookup("UseDeliveryDate"); } }
        public static string PriceAndDiscount { get { return Torlatec.ClientTools.Localization.lookup("PriceAndDiscount"); } }
        public static string DiscountGroupFirst { get { return Torlatec.ClientTools.Localization.lookup("DiscountGroupFirst"); } }
    }
    /// <summary>
    /// Labels for DCGroup records, fetched per read by getter-named key. Group is also read by
    /// InvGroupText and InvSumsText, Name by three other classes and Vat by GLDailyJournalLineText.
    /// The remaining keys, including Vat1 to Vat4, appear only here.
    /// </summary>
    public class DCGroupText
    {
        public static string IsDefault { get { return Torlatec.ClientTools.Localization.lookup("IsDefault"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Group { get { return Torlatec.ClientTools.Localization.lookup("Group"); } }
        public static string PaymentFee { get { return Torlatec.ClientTools.Localization.lookup("PaymentFee"); } }
        public static string CompressPosting { get { return Torlatec.ClientTools.Localization.lookup("CompressPosting"); } }
        public static string SummeryAccount { get { return Torlatec.ClientTools.Localization.lookup("SummeryAccount"); } }
        public static string UseFirstIfBlank { get { return Torlatec.ClientTools.Localization.lookup("UseFirstIfBlank"); } }
        public static string EndDiscountAccount { get { return Torlatec.ClientTools.Localization.lookup("EndDiscountAccount"); } }
        public static string SettlementDiscountAccount { get { return Torlatec.ClientTools.Localization.lookup("SettlementDiscountAccount"); } }
        public static string AutoNumber { get { return Torlatec.ClientTools.Localization.lookup("AutoNumber"); } }
        public static string CurrencyAdjustment { get { return Torlatec.ClientTools.Localization.lookup("CurrencyAdjustment"); } }
        public static string MandatoryItem { get { return Torlatec.ClientTools.Localization.lookup("MandatoryItem"); } }
        public static string ExemptDuty { get { return Torlatec.ClientTools.Localization.lookup("ExemptDuty"); } }
        /// <summary>
        /// DiscountAccount and DiscountAccountOffset pass different literals, so the account and
        /// its offset each get their own label.
        /// </summary>
        public static string DiscountAccount { get { return Torlatec.ClientTools.Localization.lookup("DiscountAccount"); } }
        public static string DiscountAccountOffset { get { return Torlatec.ClientTools.Localization.lookup("DiscountAccountOffset"); } }
        public static string InvGroup { get { return Torlatec.ClientTools.Localization.lookup("InvGroup"); } }
        /// <summary>
        /// Vat, Vat1, Vat2, Vat3 and Vat4 make five keys. Only the unnumbered Vat is shared; each
        /// numbered getter looks up its own literal.
        /// </summary>
        public static string Vat { get { return Torlatec.ClientTools.Localization.lookup("Vat"); } }
        public static string Vat1 { get { return Torlatec.ClientTools.Localization.lookup("Vat1"); } }
        public static string Vat2 { get { return Torlatec.ClientTools.Localization.lookup("Vat2"); } }
        public static string Vat3 { get { return Torlatec.ClientTools.Localization.lookup("Vat3"); } }
        public static string Vat4 { get { return Torlatec.ClientTools.Localization.lookup("Vat4"); } }
    }
    /// <summary>
    /// Labels for inventory group records, fetched per read by getter-named key. Group and Name are
    /// shared keys. The rest come in families of five: PurchaseAccount, PurchaseVat, PurchaseVatOpr
    /// and RevenueAccount each have an unnumbered key plus numbers 1 to 4, and CostAccount runs
    /// from 0 to 4. That makes 25 family keys, each fetched on its own read.
    /// </summary>
    public class InvGroupText
    {
        public static string Group { get { return Torlatec.ClientTools.Localization.lookup("Group"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Factor { get { return Torlatec.ClientTools.Localization.lookup("Factor"); } }
        /// <summary>
        /// Each numbered getter passes its full literal, so "PurchaseAccount1" and
        /// "PurchaseAccount" are unrelated keys to lookup.
        /// </summary>
        public static string PurchaseAccount { get { return Torlatec.ClientTools.Localization.lookup("PurchaseAccount"); } }
        public static string PurchaseAccount1 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseAccount1"); } }
        public static string PurchaseAccount2 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseAccount2"); } }
        public static string PurchaseAccount3 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseAccount3"); } }
        public static string PurchaseAccount4 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseAccount4"); } }
        public static string PurchaseVat { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVat"); } }
        public static string PurchaseVat1 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVat1"); } }
        public static string PurchaseVat2 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVat2"); } }
        public static string PurchaseVat3 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVat3"); } }
        public static string PurchaseVat4 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVat4"); } }
        public static string PurchaseVatOpr { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVatOpr"); } }
        public static string PurchaseVatOpr1 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVatOpr1"); } }
        public static string PurchaseVatOpr2 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVatOpr2"); } }
        public static string PurchaseVatOpr3 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVatOpr3"); } }
        public static string PurchaseVatOpr4 { get { return Torlatec.ClientTools.Localization.lookup("PurchaseVatOpr4"); } }
        public static string RevenueAccount { get { return Torlatec.ClientTools.Localization.lookup("RevenueAccount"); } }
        public static string RevenueAccount1 { get { return Torlatec.ClientTools.Localization.lookup("RevenueAccount1"); } }
        public static string RevenueAccount2 { get { return Torlatec.ClientTools.Localization.lookup("RevenueAccount2"); } }
        public static string RevenueAccount3 { get { return Torlatec.ClientTools.Localization.lookup("RevenueAccount3"); } }
        public static string RevenueAccount4 { get { return Torlatec.ClientTools.Localization.lookup("RevenueAccount4"); } }
        /// <summary>
        /// The literal ends in 0, so it is a different key from VouchersClientText's "CostAccount"
        /// and yields its own label.
        /// </summary>
        public static string CostAccount0 { get { return Torlatec.ClientTools.Localization.lookup("CostAccount0"); } }
        public static string CostAccount1 { get { return Torlatec.ClientTools.Localization.lookup("CostAccount1"); } }
        public static string CostAccount2 { get { return Torlatec.ClientTools.Localization.lookup("CostAccount2"); } }
        public static string CostAccount3 { get { return Torlatec.ClientTools.Localization.lookup("CostAccount3"); } }
        public static string CostAccount4 { get { return Torlatec.ClientTools.Localization.lookup("CostAccount4"); } }
        /// <summary>
        /// FromUnit, ToUnit, FromTo and ToFrom are four separate keys. Each getter fetches only its
        /// own entry.
        /// </summary>
        public static string FromUnit { get { return Torlatec.ClientTools.Localization.lookup("FromUnit"); } }
        public static string ToUnit { get { return Torlatec.ClientTools.Localization.lookup("ToUnit"); } }
        public static string FromTo { get { return Torlatec.ClientTools.Localization.lookup("FromTo"); } }
        public static string ToFrom { get { return Torlatec.ClientTools.Localization.lookup("ToFrom"); } }
    }
    /// <summary>
    /// Labels for delivery note lines, fetched per read by getter-named key. Date and Qty are
    /// shared with InvSumsText, and Text and Note with VouchersClientText. The other keys are found
    /// only here.
    /// </summary>
    public class DeliveryNoteLineText
    {
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string LineNumber { get { return Torlatec.ClientTools.Localization.lookup("LineNumber"); } }
        public static string Qty { get { return Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string Week { get { return Torlatec.ClientTools.Localization.lookup("Week"); } }
        public static string DateOnOrder { get { return Torlatec.ClientTools.Localization.lookup("DateOnOrder"); } }
        public static string Unit { get { return Torlatec.ClientTools.Localization.lookup("Unit"); } }
        public static string OrderNumber { get { return Torlatec.ClientTools.Localization.lookup("OrderNumber"); } }
        public static string DeliveryNoteNumber { get { return Torlatec.ClientTools.Localization.lookup("DeliveryNoteNumber"); } }
        /// <summary>
        /// InvoiceRowId is its own key, separate from VouchersClientText's "RowId", so the two row
        /// labels can differ.
        /// </summary>
        public static string InvoiceRowId { get { return Torlatec.ClientTools.Localization.lookup("InvoiceRowId"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        public static string ExpectedDate { get { return Torlatec.ClientTools.Localization.lookup("ExpectedDate"); } }
        public static string Remaining { get { return Torlatec.ClientTools.Localization.lookup("Remaining"); } }
        public static string Note { get { return Torlatec.ClientTools.Localization.lookup("Note"); } }
        public static string ReferenceNumber { get { return Torlatec.ClientTools.Localization.lookup("ReferenceNumber"); } }
    }
    /// <summary>
    /// Labels for user notes, fetched per read by getter-named key. CreateDate and UserName are
    /// shared with VouchersClientText, and UserName also with UserDocsClientText. UserNote appears
    /// only in this class.
    /// </summary>
    public class UserNotesClientText
    {
        public static string CreateDate { get { return Torlatec.ClientTools.Localization.lookup("CreateDate"); } }
        public static string UserName { get { return Torlatec.ClientTools.Localization.lookup("UserName"); } }
        public static string UserNote { get { return Torlatec.ClientTools.Localization.lookup("UserNote"); } }
    }
    /// <summary>
    /// Labels for accountant client information, fetched per read by getter-named key. CompanyType
    /// and Deleted are shared with CompanyClientText. CompanyCreated is a separate literal from
    /// CompanyClientText's Created.
    /// </summary>
    public class AccountantClientInfoClientText
    {
        public static string ForCompany { get { return Torlatec.ClientTools.Localization.lookup("ForCompany"); } }
        public static string CompanyType { get { return Torlatec.ClientTools.Localization.lookup("CompanyType"); } }
        public static string TAXReturnDate { get { return Torlatec.ClientTools.Localization.lookup("TAXReturnDate"); } }
        public static string VatStatement { get { return Torlatec.ClientTools.Localization.lookup("VatStatement"); } }
        public static string AccountingYear { get { return Torlatec.ClientTools.Localization.lookup("AccountingYear"); } }
        public static string Responsible { get { return Torlatec.ClientTools.Localization.lookup("Responsible"); } }
        public static string Working { get { return Torlatec.ClientTools.Localization.lookup("Working"); } }
        public static string Lead { get { return Torlatec.ClientTools.Localization.lookup("Lead"); } }
        public static string CompanyCreated { get { return Torlatec.ClientTools.Localization.lookup("CompanyCreated"); } }
        public static string SeedCapital { get { return Torlatec.ClientTools.Localization.lookup("SeedCapital"); } }
        public static string IndustryCode { get { return Torlatec.ClientTools.Localization.lookup("IndustryCode"); } }
        public static string Entered { get { return Torlatec.ClientTools.Localization.lookup("Entered"); } }
        public static string Left { get { return Torlatec.ClientTools.Localization.lookup("Left"); } }
        public static string Deleted { get { return Torlatec.ClientTools.Localization.lookup("Deleted"); } }
    }
    /// <summary>
    /// Labels for user document records, fetched per read by getter-named key. UserName is shared
    /// with two other classes and KeyName with InvBaseText. UserLoginId differs from
    /// VouchersClientText's UserLogidId, so those two are separate entries.
    /// </summary>
    public class UserDocsClientText
    {
        public static string Attachment { get { return Torlatec.ClientTools.Localization.lookup("Attachment"); } }
        public static string UserId { get { return Torlatec.ClientTools.Localization.lookup("UserId"); } }
        public static string TableId { get { return Torlatec.ClientTools.Localization.lookup("TableId"); } }
        /// <summary>
        /// KeyStr and KeyName are distinct literals. Only KeyName is shared, with InvBaseText.
        /// </summary>
        public static string KeyStr { get { return Torlatec.ClientTools.Localization.lookup("KeyStr"); } }
        public static string KeyName { get { return Torlatec.ClientTools.Localization.lookup("KeyName"); } }
        public static string Url { get { return Torlatec.ClientTools.Localization.lookup("Url"); } }
        public static string UserName { get { return Torlatec.ClientTools.Localization.lookup("UserName"); } }
        public static string UserLoginId { get { return Torlatec.ClientTools.Localization.lookup("UserLoginId"); } }
    }
    /// <summary>
    /// Labels for inventory sums, fetched per read by getter-named key. Date and Qty are shared
    /// with DeliveryNoteLineText, and Group with DCGroupText and InvGroupText. The item and value
    /// keys appear only here.
    /// </summary>
    public class InvSumsText
    {
        public static string ItemNumber { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        public static string ItemName { get { return Torlatec.ClientTools.Localization.lookup("ItemName"); } }
        /// <summary>
        /// ItemGroup and the plain Group a few lines down are separate keys. Only Group is shared
        /// with other classes.
        /// </summary>
        public static string ItemGroup { get { return Torlatec.ClientTools.Localization.lookup("ItemGroup"); } }
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string Group { get { return Torlatec.ClientTools.Localization.lookup("Group"); } }
        public static string VatName { get { return Torlatec.ClientTools.Localization.lookup("VatName"); } }
        public static string Qty { get { return Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string CostValue { get { return Torlatec.ClientTools.Localization.lookup("CostValue"); } }
        public static string SalesValue { get { return Torlatec.ClientTools.Localization.lookup("SalesValue"); } }
    }
    /// <summary>
    /// Labels for project on-account invoice lines, fetched per read by getter-named key. Amount is
    /// shared with VouchersClientText. Completed and CompletedNew, and LineAmount and
    /// LineAmountNew, are separate pairs of keys, so each old and new column has its own label.
    /// </summary>
    public class ProjectOnAccountInvoiceLineText
    {
        public static string Completed { get { return Torlatec.ClientTools.Localization.lookup("Completed"); } }
        public static string CompletedNew { get { return Torlatec.ClientTools.Localization.lookup("CompletedNew"); } }
        public static string Amount { get { return Torlatec.ClientTools.Localization.lookup("Amount"); } }
        public static string LineAmountNew { get { return Torlatec.ClientTools.Localization.lookup("LineAmountNew"); } }
        public static string LineAmount { get { return Torlatec.ClientTools.Localization.lookup("LineAmount"); } }
    }
    /// <summary>
    /// Labels for number series: two keys, Blocked and Serie, neither passed by any other class
    /// here. Serie is a separate key from InvSerieBatchText's SerieBatch.
    /// </summary>
    public class NumberSerieText
    {
        public static string Blocked { get { return Torlatec.ClientTools.Localization.lookup("Blocked"); } }
        public static string Serie { get { return Torlatec.ClientTools.Localization.lookup("Serie"); } }
    }
    /// <summary>
    /// Expire and SerieBatch are looked up on each read like the rest. SerieBatch is its own
    /// literal and shares nothing with NumberSerieText's Serie.
    /// </summary>
    public class InvSerieBatchText
    {
        public static string Expire { get { return Torlatec.ClientTools.Localization.lookup("Expire"); } }
        public static string SerieBatch { get { return Torlatec.ClientTools.Localization.lookup("SerieBatch"); } }
    }
    /// <summary>
    /// KeyName is the same key UserDocsClientText.KeyName reads, so both show one text.
    /// AllowAllCombinations appears only here.
    /// </summary>
    public class InvBaseText
    {
        public static string KeyName { get { return Torlatec.ClientTools.Localization.lookup("KeyName"); } }
        public static string AllowAllCombinations { get { return Torlatec.ClientTools.Localization.lookup("AllowAllCombinations"); } }
    }
    /// <summary>
    /// A single label. Adding another means adding a static getter whose name and literal match, so
    /// a Display attribute can reach it by name and lookup receives that same key.
    /// </summary>
    public class CompanySettingsClientText
    {
        public static string MaxPennyDif { get { return Torlatec.ClientTools.Localization.lookup("MaxPennyDif"); } }
    }
    /// <summary>
    /// A single label, built the same way as every other getter here: one lookup per read, with the
    /// key spelled exactly as the property name.
    /// </summary>
    public class DebtorMandateText
    {
        public static string OldMandateId { get { return Torlatec.ClientTools.Localization.lookup("OldMandateId"); } }
    }
}

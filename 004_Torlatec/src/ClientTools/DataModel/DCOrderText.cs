/*
 * Supplies localized caption text for order, delivery, invoice, inventory and production fields.
 * Each static property calls Localization.lookup with a fixed key on every read, so the text
 * follows whatever language the lookup resolves at that moment and is not captured once. Display
 * attributes elsewhere name this class as ResourceType, and their Name strings resolve against
 * these property names, so renaming or removing a property breaks every label that refers to it.
 * Most properties use a key equal to their own name, some read a different key, and a few compose
 * two lookups or append a suffix.
 */
namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Holds no state; every member is a static read-only property, so the class only groups
    /// labels. ProductionOrderClient, for example, declares Display(Name = "ProductionNumber",
    /// ResourceType = typeof(DCOrderText)), which reaches the ProductionNumber property below.
    /// </summary>
    public class DCOrderText
    {
        /// <summary>
        /// The lookup runs on every get; for a key missing from the localization tables, whatever
        /// lookup returns is passed through unchanged.
        /// </summary>
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        /// <summary>
        /// ProductionOrderClient labels its Account property with this name, so that column shows
        /// this caption rather than Account.
        /// </summary>
        public static string DAccount { get { return Torlatec.ClientTools.Localization.lookup("DAccount"); } }
        public static string CAccount { get { return Torlatec.ClientTools.Localization.lookup("CAccount"); } }
        public static string EndDiscountPct { get { return Torlatec.ClientTools.Localization.lookup("EndDiscountPct"); } }
        public static string OrderNumber { get { return Torlatec.ClientTools.Localization.lookup("OrderNumber"); } }
        /// <summary>
        /// Property name and key differ here: PurchaseNumber reads the CreditorOrderSerie key, so
        /// trace a caption by its key, not by the property name.
        /// </summary>
        public static string PurchaseNumber { get { return Torlatec.ClientTools.Localization.lookup("CreditorOrderSerie"); } }
        public static string ItemNumber { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        public static string DiscountPct { get { return Torlatec.ClientTools.Localization.lookup("DiscountPct"); } }
        public static string Qty { get { return Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string DeliverNow { get { return Torlatec.ClientTools.Localization.lookup("DeliverNow"); } }
        public static string ReceiveNow { get { return Torlatec.ClientTools.Localization.lookup("ReceiveNow"); } }
        /// <summary>
        /// QtyDelivered, QtyReceived and QtyInvoiced read the shorter keys Delivered, Received and
        /// Invoiced.
        /// </summary>
        public static string QtyDelivered { get { return Torlatec.ClientTools.Localization.lookup("Delivered"); } }
        public static string QtyReceived { get { return Torlatec.ClientTools.Localization.lookup("Received"); } }
        public static string QtyInvoiced { get { return Torlatec.ClientTools.Localization.lookup("Invoiced"); } }
        /// <summary>
        /// ProductionOrderClient.ProducedQty is not labelled by this property; it uses PutOnStock
        /// instead.
        /// </summary>
        public static string ProducedQty { get { return Torlatec.ClientTools.Localization.lookup("ProducedQty"); } }
        /// <summary>
        /// ProductionOrderClient.Remaining takes its header from this property.
        /// </summary>
        public static string Remaining { get { return Torlatec.ClientTools.Localization.lookup("Remaining"); } }
        public static string DeliveryDate { get { return Torlatec.ClientTools.Localization.lookup("DeliveryDate"); } }
        public static string ToOrder { get { return Torlatec.ClientTools.Localization.lookup("ToOrder"); } }
        public static string ProjectTotal { get { return Torlatec.ClientTools.Localization.lookup("ProjectTotal"); } }
        public static string ProjectCost { get { return Torlatec.ClientTools.Localization.lookup("ProjectCost"); } }
        public static string Price { get { return Torlatec.ClientTools.Localization.lookup("Price"); } }
        public static string CostPrice { get { return Torlatec.ClientTools.Localization.lookup("CostPrice"); } }
        /// <summary>
        /// Total reads the TotalAmount key.
        /// </summary>
        public static string Total { get { return Torlatec.ClientTools.Localization.lookup("TotalAmount"); } }
        /// <summary>
        /// DeleteLines reads DeleteLinesOrder, a key distinct from the DeleteOrder caption below.
        /// </summary>
        public static string DeleteLines { get { return Torlatec.ClientTools.Localization.lookup("DeleteLinesOrder"); } }
        public static string DeleteOrder { get { return Torlatec.ClientTools.Localization.lookup("DeleteOrder"); } }
        public static string DoInvoice { get { return Torlatec.ClientTools.Localization.lookup("DoInvoice"); } }
        public static string LineTotal { get { return Torlatec.ClientTools.Localization.lookup("LineTotal"); } }
        /// <summary>
        /// DeliveryAddress and the three numbered captions below all share the DeliveryAddr key.
        /// </summary>
        public static string DeliveryAddress { get { return Torlatec.ClientTools.Localization.lookup("DeliveryAddr"); } }
        /// <summary>
        /// The suffix is appended after the lookup and is not localized: if DeliveryAddr resolves
        /// to "Delivery address", this returns "Delivery address 1", and the next two return the
        /// same text ending in 2 and 3.
        /// </summary>
        public static string DeliveryAddress1 { get { return Torlatec.ClientTools.Localization.lookup("DeliveryAddr") + " 1"; } }
        public static string DeliveryAddress2 { get { return Torlatec.ClientTools.Localization.lookup("DeliveryAddr") + " 2"; } }
        public static string DeliveryAddress3 { get { return Torlatec.ClientTools.Localization.lookup("DeliveryAddr") + " 3"; } }
        public static string DeliveryCountry { get { return Torlatec.ClientTools.Localization.lookup("DeliveryCountry"); } }
        public static string DeliveryAccount { get { return Torlatec.ClientTools.Localization.lookup("DeliveryAccount"); } }
        public static string DeliveryZipCode { get { return Torlatec.ClientTools.Localization.lookup("DeliveryZipCode"); } }
        public static string DeliveryCity { get { return Torlatec.ClientTools.Localization.lookup("DeliveryCity"); } }
        public static string DeliveryName { get { return Torlatec.ClientTools.Localization.lookup("DeliveryName"); } }
        public static string DeliveryTerm { get { return Torlatec.ClientTools.Localization.lookup("DeliveryTerm"); } }
        public static string BatchNumber { get { return Torlatec.ClientTools.Localization.lookup("BatchNumber"); } }
        public static string CustomsNo { get { return Torlatec.ClientTools.Localization.lookup("CustomsNo"); } }
        public static string LastPackNote { get { return Torlatec.ClientTools.Localization.lookup("LastPackNote"); } }
        public static string PackNote { get { return Torlatec.ClientTools.Localization.lookup("PackNote"); } }
        /// <summary>
        /// PicklistPrinted reads PickinglistPrinted, which is spelled differently from the
        /// property.
        /// </summary>
        public static string PicklistPrinted { get { return Torlatec.ClientTools.Localization.lookup("PickinglistPrinted"); } }
        public static string OrderType { get { return Torlatec.ClientTools.Localization.lookup("OrderType"); } }
        public static string Reservation { get { return Torlatec.ClientTools.Localization.lookup("Reservation"); } }
        public static string PutOnStock { get { return Torlatec.ClientTools.Localization.lookup("PutOnStock"); } }
        public static string SerieBatchMarked { get { return Torlatec.ClientTools.Localization.lookup("SerieBatchMarked"); } }
        public static string OrderGroup { get { return Torlatec.ClientTools.Localization.lookup("OrderGroup"); } }
        /// <summary>
        /// CashPayment reads the NetCash key.
        /// </summary>
        public static string CashPayment { get { return Torlatec.ClientTools.Localization.lookup("NetCash"); } }
        public static string Changed { get { return Torlatec.ClientTools.Localization.lookup("Changed"); } }
        public static string ApprovedOn { get { return Torlatec.ClientTools.Localization.lookup("ApprovedOn"); } }
        public static string YourRef { get { return Torlatec.ClientTools.Localization.lookup("YourRef"); } }
        public static string OurRef { get { return Torlatec.ClientTools.Localization.lookup("OurRef"); } }
        public static string Remark { get { return Torlatec.ClientTools.Localization.lookup("Remark"); } }
        public static string Created { get { return Torlatec.ClientTools.Localization.lookup("Created"); } }
        /// <summary>
        /// ProductionOrderClient.Warehouse and ProductionOrderClient.Location take their headers
        /// from Warehouse and Location here.
        /// </summary>
        public static string Warehouse { get { return Torlatec.ClientTools.Localization.lookup("Warehouse"); } }
        public static string Storage { get { return Torlatec.ClientTools.Localization.lookup("Storage"); } }
        public static string Location { get { return Torlatec.ClientTools.Localization.lookup("Location"); } }
        /// <summary>
        /// Group labels ProductionOrderClient.Group.
        /// </summary>
        public static string Group { get { return Torlatec.ClientTools.Localization.lookup("Group"); } }
        public static string NextInvoice { get { return Torlatec.ClientTools.Localization.lookup("NextInvoice"); } }
        public static string LastInvoice { get { return Torlatec.ClientTools.Localization.lookup("LastInvoice"); } }
        public static string InvoiceDate { get { return Torlatec.ClientTools.Localization.lookup("InvoiceDate"); } }
        public static string InvoiceAmount { get { return Torlatec.ClientTools.Localization.lookup("InvoiceAmount"); } }
        public static string InvoiceNumber { get { return Torlatec.ClientTools.Localization.lookup("InvoiceNumber"); } }
        public static string CostAccount { get { return Torlatec.ClientTools.Localization.lookup("CostAccount"); } }
        public static string RevenueAccount { get { return Torlatec.ClientTools.Localization.lookup("RevenueAccount"); } }
        public static string Vat { get { return Torlatec.ClientTools.Localization.lookup("Vat"); } }
        /// <summary>
        /// Week reads the WeekView key.
        /// </summary>
        public static string Week { get { return Torlatec.ClientTools.Localization.lookup("WeekView"); } }
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string PackNotePrinted { get { return Torlatec.ClientTools.Localization.lookup("PackNotePrinted"); } }
        public static string ConfirmPrinted { get { return Torlatec.ClientTools.Localization.lookup("ConfirmPrinted"); } }
        public static string RequisitionPrinted { get { return Torlatec.ClientTools.Localization.lookup("RequisitionPrinted"); } }
        public static string Shipment { get { return Torlatec.ClientTools.Localization.lookup("Shipment"); } }
        public static string Subtotal { get { return Torlatec.ClientTools.Localization.lookup("Subtotal"); } }
        public static string Cartons { get { return Torlatec.ClientTools.Localization.lookup("Cartons"); } }
        public static string SalesValue { get { return Torlatec.ClientTools.Localization.lookup("SalesValue"); } }
        public static string PurchaseValue { get { return Torlatec.ClientTools.Localization.lookup("PurchaseValue"); } }
        public static string CostValue { get { return Torlatec.ClientTools.Localization.lookup("CostValue"); } }
        /// <summary>
        /// Difference reads the abbreviated key Dif.
        /// </summary>
        public static string Difference { get { return Torlatec.ClientTools.Localization.lookup("Dif"); } }
        public static string Counted { get { return Torlatec.ClientTools.Localization.lookup("Counted"); } }
        public static string Requisition { get { return Torlatec.ClientTools.Localization.lookup("Requisition"); } }
        /// <summary>
        /// SubscriptionEnded reads SubscriptionEndDate.
        /// </summary>
        public static string SubscriptionEnded { get { return Torlatec.ClientTools.Localization.lookup("SubscriptionEndDate"); } }
        public static string Note { get { return Torlatec.ClientTools.Localization.lookup("Note"); } }
        public static string OfferNumber { get { return Torlatec.ClientTools.Localization.lookup("OfferNumber"); } }
        public static string Offer { get { return Torlatec.ClientTools.Localization.lookup("Offer"); } }
        public static string Approved { get { return Torlatec.ClientTools.Localization.lookup("Approved"); } }
        public static string Approver { get { return Torlatec.ClientTools.Localization.lookup("Approver"); } }
        public static string Contact { get { return Torlatec.ClientTools.Localization.lookup("Contact"); } }
        public static string ContactName { get { return Torlatec.ClientTools.Localization.lookup("ContactName"); } }
        /// <summary>
        /// UpdatedAt reads Updatedon, with a lower-case "on"; keys are passed to lookup verbatim.
        /// </summary>
        public static string UpdatedAt { get { return Torlatec.ClientTools.Localization.lookup("Updatedon"); } }
        public static string Settlement { get { return Torlatec.ClientTools.Localization.lookup("Settlement"); } }
        public static string SalesOrder { get { return Torlatec.ClientTools.Localization.lookup("SalesOrder"); } }
        public static string PurchaseOrder { get { return Torlatec.ClientTools.Localization.lookup("PurchaseOrder"); } }
        public static string IgnoreBlocked { get { return Torlatec.ClientTools.Localization.lookup("IgnoreBlocked"); } }
        public static string Lines { get { return Torlatec.ClientTools.Localization.lookup("Lines"); } }
        /// <summary>
        /// ProdItem and ItemNumber read the same ItemNumber key, so their captions always match;
        /// ProductionOrderClient.ProdItem names ProdItem in its Display attribute and resolves
        /// here.
        /// </summary>
        public static string ProdItem { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        /// <summary>
        /// Caption for ProductionOrderClient's ProductionNumber key column.
        /// </summary>
        public static string ProductionNumber { get { return Torlatec.ClientTools.Localization.lookup("ProductionNumber"); } }
        /// <summary>
        /// Used by ProductionOrderClient.AccountName, which shows the debtor name next to the
        /// account.
        /// </summary>
        public static string AccountName { get { return Torlatec.ClientTools.Localization.lookup("AccountName"); } }
        /// <summary>
        /// ProdQty and Qty share the Qty key; ProductionOrderClient.ProdQty is labelled through
        /// this one.
        /// </summary>
        public static string ProdQty { get { return Torlatec.ClientTools.Localization.lookup("Qty"); } }
        public static string Consumed { get { return Torlatec.ClientTools.Localization.lookup("Consumed"); } }
        public static string Deduct { get { return Torlatec.ClientTools.Localization.lookup("Deduct"); } }
        public static string ItemIssueAccount { get { return Torlatec.ClientTools.Localization.lookup("ItemIssueAccount"); } }
        /// <summary>
        /// ReferenceNumber reads the shorter Reference key.
        /// </summary>
        public static string ReferenceNumber { get { return Torlatec.ClientTools.Localization.lookup("Reference"); } }
        public static string DeliveryIsInvoiceAddress { get { return Torlatec.ClientTools.Localization.lookup("DeliveryIsInvoiceAddress"); } }
        /// <summary>
        /// Combines two lookups as "{0} ({1})": if CashDiscount gives "Cash discount" and Amount
        /// gives "Amount", the caption is "Cash discount (Amount)". Each part is localized on its
        /// own, so the bracketed layout is the same in every language.
        /// </summary>
        public static string CashDiscount { get { return string.Format("{0} ({1})", Torlatec.ClientTools.Localization.lookup("CashDiscount"), Torlatec.ClientTools.Localization.lookup("Amount")); } }
        public static string Discount { get { return Torlatec.ClientTools.Localization.lookup("Discount"); } }
        /// <summary>
        /// Built as "{0} - {1}" from SumLine and Discount; if those resolve to "Line sum" and
        /// "Discount", the result is "Line sum - Discount". Neither key mentions VAT, although the
        /// property name does.
        /// </summary>
        public static string TotalBeforeVAT { get { return string.Format("{0} - {1}", Torlatec.ClientTools.Localization.lookup("SumLine"), Torlatec.ClientTools.Localization.lookup("Discount")); } }
        /// <summary>
        /// Joins the Batch and RowId captions with a single space; "Batch" and "RowId" give "Batch
        /// RowId".
        /// </summary>
        public static string BatchRowId { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Batch"), Torlatec.ClientTools.Localization.lookup("RowId")); } }
        public static string DeliveryCountryName { get { return Torlatec.ClientTools.Localization.lookup("DeliveryCountryName"); } }
        public static string SalesPrice { get { return Torlatec.ClientTools.Localization.lookup("SalesPrice"); } }

        /// <summary>
        /// ShipmentName is separate from Shipment above and reads its own ShipmentName key.
        /// </summary>
        public static string ShipmentName { get { return Torlatec.ClientTools.Localization.lookup("ShipmentName"); } }

        public static string UpdatingItems { get { return Torlatec.ClientTools.Localization.lookup("UpdatingItems"); } }
        public static string Debtor { get { return Torlatec.ClientTools.Localization.lookup("Debtor"); } }
        public static string Creditor { get { return Torlatec.ClientTools.Localization.lookup("Creditor"); } }
        public static string DeliveryDateConfirmed { get { return Torlatec.ClientTools.Localization.lookup("DeliveryDateConfirmed"); } }
        /// <summary>
        /// PostingText reads the TransactionText key.
        /// </summary>
        public static string PostingText { get { return Torlatec.ClientTools.Localization.lookup("TransactionText"); } }
    }
}

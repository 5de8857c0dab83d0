/*
 * Supplies localized caption strings for account fields as static, read-only properties, each
 * computed by passing a fixed resource key to Localization.lookup. Nothing is cached, so every
 * read performs a fresh lookup and the text follows whatever language Localization uses at that
 * moment. Most properties map one key to one string. A few build their text by appending a digit,
 * or by inserting one looked-up word into a looked-up format string. There is no instance state,
 * so the properties can be read in any order.
 */
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.Common.User;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// The class has no fields or instance members, so adding a caption means adding another getter
    /// with its resource key.
    /// </summary>
    public class DCAccountText
    {
        /// <summary>
        /// The three address captions share the single "Address" key and differ only by the
        /// appended suffix. If lookup("Address") returns "Adresse", these getters yield "Adresse
        /// 1", "Adresse 2" and "Adresse 3"; the digit itself is never localized.
        /// </summary>
        public static string Address1 { get { return Localization.lookup("Address") + " 1"; } }
        public static string Address2 { get { return Localization.lookup("Address") + " 2"; } }
        public static string Address3 { get { return Localization.lookup("Address") + " 3"; } }
        public static string ZipCode { get { return Localization.lookup("ZipCode"); } }
        public static string City { get { return Localization.lookup("City"); } }
        public static string Country { get { return Localization.lookup("Country"); } }
        /// <summary>
        /// Here the property name and the resource key differ, as they do for several captions
        /// below. Renaming the property leaves the shown text unchanged; only editing the key
        /// string changes it.
        /// </summary>
        public static string Currency { get { return Localization.lookup("CurrencyCode"); } }
        public static string Phone { get { return Localization.lookup("PhoneNo"); } }
        public static string BlockedInJournal { get { return Localization.lookup("BlockedInJournal"); } }
        public static string VatZone { get { return Localization.lookup("VATZone"); } }
        public static string Closed { get { return Localization.lookup("Closed"); } }
        /// <summary>
        /// PriceGroup reads the "SalesPrice" key rather than a key matching its own name.
        /// </summary>
        public static string PriceGroup { get { return Localization.lookup("SalesPrice"); } }
        public static string CurBalance { get { return Localization.lookup("CurBalance"); } }
        public static string Overdue { get { return Localization.lookup("Overdue"); } }
        public static string CurBalanceCur { get { return Localization.lookup("CurBalanceCur"); } }
        public static string OverdueCur { get { return Localization.lookup("OverdueCur"); } }
        public static string LineTotal { get { return Localization.lookup("LineTotal"); } }
        public static string CompanyRegNo { get { return Localization.lookup("CompanyRegNo"); } }
        public static string VatOperation { get { return Localization.lookup("VatOperation"); } }
        public static string PayType { get { return Localization.lookup("PayType"); } }
        public static string PaymentId { get { return Localization.lookup("PaymentId"); } }
        public static string InvoiceAccount { get { return Localization.lookup("InvoiceAccount"); } }
        /// <summary>
        /// The "Contact" key is also the word that ContactEmail inserts into its format string, so
        /// editing that one resource changes both captions.
        /// </summary>
        public static string ContactPerson { get { return Localization.lookup("Contact"); } }
        public static string CreditMax { get { return Localization.lookup("CreditMax"); } }
        public static string MobilPhone { get { return Localization.lookup("MobilPhone"); } }
        public static string PricesInclVat { get { return Localization.lookup("InclVat"); } }
        public static string ItemNameGroup { get { return Localization.lookup("ItemNameGroup"); } }
        /// <summary>
        /// The "EmailForOBJ" text serves as the format string, and the second lookup fills its
        /// first placeholder. If that text has no {0}, the inserted word is dropped. If it
        /// references {1} or higher, string.Format throws a FormatException when the property is
        /// read.
        /// </summary>
        public static string PurchaseEmail { get { return string.Format(Localization.lookup("EmailForOBJ"), Localization.lookup("Vendor")); } }
        public static string InvoiceEmail { get { return string.Format(Localization.lookup("EmailForOBJ"), Localization.lookup("Invoice")); } }
        public static string ContactEmail { get { return string.Format(Localization.lookup("EmailForOBJ"), Localization.lookup("Contact")); } }
        public static string State { get { return Localization.lookup("State"); } }
        public static string UniqueId { get { return Localization.lookup("UniqueId"); } }
        public static string SeqNumber { get { return Localization.lookup("SeqNumber"); } }
        public static string Journal { get { return Localization.lookup("Journal"); } }
        public static string InvoiceCompanyId { get { return Localization.lookup("InvoiceCompany"); } }
        public static string LayoutGroup { get { return Localization.lookup("LayoutGroup"); } }
        public static string NextInvoice { get { return Localization.lookup("NextInvoice"); } }
        /// <summary>
        /// InvoiceMessage reads "EmailSetup", and that key, not the property name, decides the text
        /// that appears.
        /// </summary>
        public static string InvoiceMessage { get { return Localization.lookup("EmailSetup"); } }
        public static string DebitorAccountIfBlank { get { return Localization.lookup("DebitorAccountIfBlank"); } }
        public static string Blocked { get { return Localization.lookup("Blocked"); } }
        /// <summary>
        /// The EAN caption comes from the "GLNnumber" key.
        /// </summary>
        public static string EAN { get { return Localization.lookup("GLNnumber"); } }
        public static string InvoiceInXML { get { return Localization.lookup("InvoiceInXML"); } }
        public static string Interests { get { return Localization.lookup("Interests"); } }
        public static string Products { get { return Localization.lookup("Products"); } }
        public static string CrmGroup { get { return Localization.lookup("CRMGroup"); } }
        public static string Code { get { return Localization.lookup("Code"); } }
        public static string Group { get { return Localization.lookup("Group"); } }
        public static string BankAccount { get { return Localization.lookup("BankAccount"); } }
        public static string BankAccountType { get { return Localization.lookup("AccountType"); } }
        public static string OurAccount { get { return Localization.lookup("OurAccount"); } }
        public static string LastInvoice { get { return Localization.lookup("LastInvoice"); } }
        public static string DirectDebitActive { get { return Localization.lookup("DirectDebitActive"); } }
        public static string Declaration { get { return Localization.lookup("Declaration"); } }
        public static string CustomerReference { get { return Localization.lookup("CustomerReference"); } }
        public static string VendorReference { get { return Localization.lookup("VendorReference"); } }
        public static string UserLangaugeId { get { return Localization.lookup("LanguageId"); } }
        public static string EmailDocuments { get { return Localization.lookup("EmailDocuments"); } }
        public static string BalanceMethod { get { return Localization.lookup("BalanceMethod"); } }
        public static string CountryName { get { return Localization.lookup("CountryName"); } }
        public static string DeliveryId { get { return Localization.lookup("DeliveryId"); } }
        public static string Debtor { get { return Localization.lookup("Debtor"); } }
        public static string RefInPayment { get { return Localization.lookup("RefInPayment"); } }
        /// <summary>
        /// As with every getter here, the result is whatever lookup returns for the key at read
        /// time, and nothing is stored in the class.
        /// </summary>
        public static string LineDiscountPct { get { return Localization.lookup("LineDiscountPct"); } }
    }
}

/*
 * Maps the parts of UBL 2.0 Invoice, CreditNote and Order documents that the import reads onto
 * plain classes, so XmlSerializer can fill them without any hand-written parsing. Each of the
 * three root classes binds its root element to the document's own namespace. Every child element
 * is placed in the Cac namespace (aggregates that hold other elements) or the Cbc namespace
 * (leaves that hold text and attributes). That namespace is either named in XmlElement or
 * inherited from the XmlType of the class that declares the field. The leaf types turn element
 * text into string, decimal, bool, DateTime or byte[] values, so malformed text makes
 * deserialization fail rather than yield a default.
 */
using System;
using System.Xml.Serialization;

namespace FromXSDFile.OIOUBL.ExportImport
{
    // UBL 2.0 documents (Invoice, CreditNote, Order) as OIOUBL.ReadInvoiceCreditNoteOrOrder reads
    // them with XmlSerializer: element names and namespaces of the public UBL 2.0 schemas, holding
    // only the elements the import uses; everything else in a document is skipped.

    internal static class UblNs
    {
        /// <summary>
        /// These three namespaces appear only on the root classes. A document whose root element
        /// has another name or namespace cannot be read with that root class, because XmlSerializer
        /// rejects a root it does not expect.
        /// </summary>
        public const string Invoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
        public const string CreditNote = "urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2";
        public const string Order = "urn:oasis:names:specification:ubl:schema:xsd:Order-2";
        /// <summary>
        /// Cac holds aggregate elements and Cbc holds basic ones. A field with no Namespace of its
        /// own takes the namespace of its declaring XmlType, which is why fields inside Cac classes
        /// often leave it out.
        /// </summary>
        public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    }

    #region basic components

    /// <summary>
    /// Only the element's text is read into Value; no attribute is mapped, so any attribute on the
    /// element is ignored.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class TextType
    {
        [XmlText]
        public string Value;
    }

    /// <summary>
    /// schemeID is read from an unqualified attribute of the same name; Value is the element text.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class IdentifierType
    {
        [XmlAttribute]
        public string schemeID;
        [XmlText]
        public string Value;
    }

    /// <summary>
    /// Adds no members; the element reads exactly like IdentifierType, including schemeID.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class EndpointIDType : IdentifierType
    {
    }

    /// <summary>
    /// Adds no members; PartyLegalEntityType.CompanyID reads its text and schemeID through
    /// IdentifierType.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class CompanyIDType : IdentifierType
    {
    }

    /// <summary>
    /// DataType "date" parses the text as xs:date (for example 2020-01-31), leaving the time part
    /// at midnight. Text that is not a valid date makes deserialization fail.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class DateType
    {
        [XmlText(DataType = "date")]
        public DateTime Value;
    }

    /// <summary>
    /// The amount is parsed in XML number format, so "1234.50" gives 1234.50m while "1.234,50"
    /// fails. currencyID is kept as raw text.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class AmountType
    {
        [XmlAttribute]
        public string currencyID;
        [XmlText]
        public decimal Value;
    }

    /// <summary>
    /// unitCode is kept as raw text, and the quantity is a decimal parsed like AmountType.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class QuantityType
    {
        [XmlAttribute]
        public string unitCode;
        [XmlText]
        public decimal Value;
    }

    /// <summary>
    /// Used for percentages and multipliers; for example, a SettlementDiscountPercent of 2.5 stays
    /// 2.5, not 0.025.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class NumericType
    {
        [XmlText]
        public decimal Value;
    }

    /// <summary>
    /// Parsed as xs:boolean, which accepts "true", "false", "1" and "0".
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class IndicatorType
    {
        [XmlText]
        public bool Value;
    }

    /// <summary>
    /// The element text is base64-decoded into Value. A mimeCode outside the enum list makes
    /// deserialization fail. A missing mimeCode leaves the enum at its zero value, applicationhttp.
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public class EmbeddedDocumentBinaryObjectType
    {
        [XmlAttribute]
        public BinaryObjectMimeCodeContentType mimeCode;
        [XmlAttribute]
        public string filename;
        [XmlText(DataType = "base64Binary")]
        public byte[] Value;
    }

    /// <summary>
    /// MIME types of embedded attachments (UBL BinaryObjectMimeCodeContentType).
    /// </summary>
    [XmlType(Namespace = UblNs.Cbc)]
    public enum BinaryObjectMimeCodeContentType
    {
        /// <summary>
        /// XmlEnum gives the exact attribute text each member matches. Matching is case-sensitive,
        /// so "application/PDF" does not match applicationpdf.
        /// </summary>
        [XmlEnum("application/http")] applicationhttp,
        [XmlEnum("application/pdf")] applicationpdf,
        [XmlEnum("application/rtf")] applicationrtf,
        [XmlEnum("application/vnd.contact.cmsg")] applicationvndcontactcmsg,
        [XmlEnum("application/vnd.httphone")] applicationvndhttphone,
        [XmlEnum("application/vnd.japannet-directory-service")] applicationvndjapannetdirectoryservice,
        [XmlEnum("application/vnd.ms-excel")] applicationvndmsexcel,
        [XmlEnum("application/vnd.noblenet-directory")] applicationvndnoblenetdirectory,
        [XmlEnum("application/vnd.sealed.doc")] applicationvndsealeddoc,
        [XmlEnum("application/vnd.sealed.eml")] applicationvndsealedeml,
        [XmlEnum("application/vnd.sealedmedia.softseal.html")] applicationvndsealedmediasoftsealhtml,
        [XmlEnum("application/vnd.sealed.mht")] applicationvndsealedmht,
        [XmlEnum("application/vnd.sealed.xls")] applicationvndsealedxls,
        [XmlEnum("application/xml")] applicationxml,
        [XmlEnum("application/zip")] applicationzip,
        [XmlEnum("image/gif")] imagegif,
        [XmlEnum("image/ief")] imageief,
        [XmlEnum("image/jpeg")] imagejpeg,
        [XmlEnum("image/png")] imagepng,
        [XmlEnum("image/tiff")] imagetiff,
        [XmlEnum("image/tiff-fx")] imagetifffx,
        [XmlEnum("image/vnd.sealedmedia.softseal.gif")] imagevndsealedmediasoftsealgif,
        [XmlEnum("image/vnd.sealed.png")] imagevndsealedpng,
        [XmlEnum("image/vnd.wap.wbmp")] imagevndwapwbmp,
        [XmlEnum("message/http")] messagehttp,
        [XmlEnum("message/s-http")] messageshttp,
        [XmlEnum("multipart/form-data")] multipartformdata,
        [XmlEnum("text/csv")] textcsv,
        [XmlEnum("text/directory")] textdirectory,
        [XmlEnum("text/html")] texthtml,
        [XmlEnum("text/plain")] textplain,
        [XmlEnum("text/rtf")] textrtf,
        [XmlEnum("text/xml")] textxml,
        [XmlEnum("video/BMPEG")] videoBMPEG,
        [XmlEnum("video/JPEG")] videoJPEG,
    }

    #endregion

    #region documents

    /// <summary>
    /// Root class for cbc/cac content under an Invoice element. Fields mapped from repeatable
    /// elements are arrays that stay null, not empty, when the document has none of them.
    /// </summary>
    [XmlType(Namespace = UblNs.Invoice)]
    [XmlRoot("Invoice", Namespace = UblNs.Invoice, IsNullable = false)]
    public class InvoiceType
    {
        /// <summary>
        /// Cbc must be named explicitly here, because this class's own namespace is the Invoice
        /// namespace.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public DateType IssueDate;
        /// <summary>
        /// Each cbc:Note sibling becomes one array entry, with no wrapper element around them.
        /// </summary>
        [XmlElement("Note", Namespace = UblNs.Cbc)] public TextType[] Note;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType DocumentCurrencyCode;
        /// <summary>
        /// The Cac namespace is named explicitly for the same reason as Cbc above.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public OrderReferenceType OrderReference;
        [XmlElement("AdditionalDocumentReference", Namespace = UblNs.Cac)] public DocumentReferenceType[] AdditionalDocumentReference;
        [XmlElement(Namespace = UblNs.Cac)] public SupplierPartyType AccountingSupplierParty;
        [XmlElement(Namespace = UblNs.Cac)] public CustomerPartyType AccountingCustomerParty;
        /// <summary>
        /// Delivery, PaymentMeans and PaymentTerms may each repeat in an invoice, so all three are
        /// arrays.
        /// </summary>
        [XmlElement("Delivery", Namespace = UblNs.Cac)] public DeliveryType[] Delivery;
        [XmlElement("PaymentMeans", Namespace = UblNs.Cac)] public PaymentMeansType[] PaymentMeans;
        [XmlElement("PaymentTerms", Namespace = UblNs.Cac)] public PaymentTermsType[] PaymentTerms;
        [XmlElement("AllowanceCharge", Namespace = UblNs.Cac)] public AllowanceChargeType[] AllowanceCharge;
        /// <summary>
        /// Each cac:InvoiceLine sibling becomes one InvoiceLineType, in document order.
        /// </summary>
        [XmlElement("InvoiceLine", Namespace = UblNs.Cac)] public InvoiceLineType[] InvoiceLine;
    }

    /// <summary>
    /// Same header fields as InvoiceType, but without Delivery, PaymentMeans or PaymentTerms; lines
    /// come from cac:CreditNoteLine.
    /// </summary>
    [XmlType(Namespace = UblNs.CreditNote)]
    [XmlRoot("CreditNote", Namespace = UblNs.CreditNote, IsNullable = false)]
    public class CreditNoteType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public DateType IssueDate;
        [XmlElement("Note", Namespace = UblNs.Cbc)] public TextType[] Note;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType DocumentCurrencyCode;
        [XmlElement(Namespace = UblNs.Cac)] public OrderReferenceType OrderReference;
        [XmlElement("AdditionalDocumentReference", Namespace = UblNs.Cac)] public DocumentReferenceType[] AdditionalDocumentReference;
        [XmlElement(Namespace = UblNs.Cac)] public SupplierPartyType AccountingSupplierParty;
        [XmlElement(Namespace = UblNs.Cac)] public CustomerPartyType AccountingCustomerParty;
        [XmlElement("AllowanceCharge", Namespace = UblNs.Cac)] public AllowanceChargeType[] AllowanceCharge;
        /// <summary>
        /// Each line carries its quantity in CreditedQuantity rather than InvoicedQuantity.
        /// </summary>
        [XmlElement("CreditNoteLine", Namespace = UblNs.Cac)] public CreditNoteLineType[] CreditNoteLine;
    }

    /// <summary>
    /// The XmlType name keeps the schema type name OrderType while the C# class has a different
    /// name; the root element is Order.
    /// </summary>
    [XmlType("OrderType", Namespace = UblNs.Order)]
    [XmlRoot("Order", Namespace = UblNs.Order, IsNullable = false)]
    public class OrderTypeUBL
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType SalesOrderID;
        [XmlElement(Namespace = UblNs.Cbc)] public DateType IssueDate;
        [XmlElement("Note", Namespace = UblNs.Cbc)] public TextType[] Note;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType DocumentCurrencyCode;
        /// <summary>
        /// CustomerReference is a plain text element at the order header.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public TextType CustomerReference;
        [XmlElement("AdditionalDocumentReference", Namespace = UblNs.Cac)] public DocumentReferenceType[] AdditionalDocumentReference;
        /// <summary>
        /// The Order uses buyer and seller parties in place of the invoice's accounting parties,
        /// reusing the same party classes.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public CustomerPartyType BuyerCustomerParty;
        [XmlElement(Namespace = UblNs.Cac)] public SupplierPartyType SellerSupplierParty;
        [XmlElement(Namespace = UblNs.Cac)] public CustomerPartyType AccountingCustomerParty;
        [XmlElement("Delivery", Namespace = UblNs.Cac)] public DeliveryType[] Delivery;
        /// <summary>
        /// Unlike the invoice, PaymentMeans is a single element here, not an array.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cac)] public PaymentMeansType PaymentMeans;
        [XmlElement("AllowanceCharge", Namespace = UblNs.Cac)] public AllowanceChargeType[] AllowanceCharge;
        [XmlElement("OrderLine", Namespace = UblNs.Cac)] public OrderLineType[] OrderLine;
    }

    #endregion

    #region aggregate components

    [XmlType(Namespace = UblNs.Cac)]
    public class OrderReferenceType
    {
        /// <summary>
        /// Holds a reference to the order an invoice or credit note answers.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType SalesOrderID;
        [XmlElement(Namespace = UblNs.Cbc)] public DateType IssueDate;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class DocumentReferenceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public DateType IssueDate;
        /// <summary>
        /// With no Namespace given, Attachment is read from the Cac namespace of this class.
        /// </summary>
        public AttachmentType Attachment;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AttachmentType
    {
        /// <summary>
        /// Only an embedded attachment is mapped; any other content of cac:Attachment is ignored.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public EmbeddedDocumentBinaryObjectType EmbeddedDocumentBinaryObject;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class SupplierPartyType
    {
        /// <summary>
        /// CustomerAssignedAccountID is the one Cbc field kept at this level; the rest of the
        /// supplier's data is under Party.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public TextType CustomerAssignedAccountID;
        public PartyType Party;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CustomerPartyType
    {
        public PartyType Party;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public EndpointIDType EndpointID;
        /// <summary>
        /// PartyName and PartyLegalEntity may repeat, so each is an array of Cac elements.
        /// </summary>
        [XmlElement("PartyName")] public PartyNameType[] PartyName;
        /// <summary>
        /// PostalAddress and Contact take the Cac namespace from this class.
        /// </summary>
        public AddressType PostalAddress;
        [XmlElement("PartyLegalEntity")] public PartyLegalEntityType[] PartyLegalEntity;
        public ContactType Contact;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyNameType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Name;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PartyLegalEntityType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public CompanyIDType CompanyID;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ContactType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Name;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Telephone;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ElectronicMail;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AddressType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType StreetName;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType BuildingNumber;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType MarkAttention;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType CityName;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType PostalZone;
        /// <summary>
        /// Each cac:AddressLine wraps one cbc:Line, so the free address lines are read as
        /// AddressLine[i].Line.Value.
        /// </summary>
        [XmlElement("AddressLine")] public AddressLineType[] AddressLine;
        public CountryType Country;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AddressLineType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Line;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CountryType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType IdentificationCode;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class DeliveryType
    {
        /// <summary>
        /// Only the delivery location is mapped, with its ID and address.
        /// </summary>
        public LocationType DeliveryLocation;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class LocationType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        public AddressType Address;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PaymentMeansType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType PaymentMeansCode;
        [XmlElement(Namespace = UblNs.Cbc)] public DateType PaymentDueDate;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType InstructionID;
        /// <summary>
        /// PaymentID may repeat, so it is an array.
        /// </summary>
        [XmlElement("PaymentID", Namespace = UblNs.Cbc)] public TextType[] PaymentID;
        /// <summary>
        /// PayeeFinancialAccount and CreditAccount are two separate places an account number may
        /// come from.
        /// </summary>
        public FinancialAccountType PayeeFinancialAccount;
        public CreditAccountType CreditAccount;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class FinancialAccountType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
        public BranchType FinancialInstitutionBranch;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class BranchType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CreditAccountType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType AccountID;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PaymentTermsType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType PaymentMeansID;
        [XmlElement(Namespace = UblNs.Cbc)] public NumericType SettlementDiscountPercent;
        [XmlElement(Namespace = UblNs.Cbc)] public AmountType Amount;
        /// <summary>
        /// SettlementPeriod holds only its EndDate.
        /// </summary>
        public PeriodType SettlementPeriod;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PeriodType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public DateType EndDate;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class AllowanceChargeType
    {
        /// <summary>
        /// In UBL, ChargeIndicator true marks a charge and false marks an allowance (a discount);
        /// Amount holds the value either way.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public IndicatorType ChargeIndicator;
        [XmlElement(Namespace = UblNs.Cbc)] public TextType AllowanceChargeReason;
        /// <summary>
        /// The multiplier is kept as given and is not converted to a fraction.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public NumericType MultiplierFactorNumeric;
        [XmlElement(Namespace = UblNs.Cbc)] public AmountType Amount;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class InvoiceLineType
    {
        /// <summary>
        /// Note is a single element per line, not an array as on the document header.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Note;
        [XmlElement(Namespace = UblNs.Cbc)] public QuantityType InvoicedQuantity;
        public ItemType Item;
        public PriceType Price;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class CreditNoteLineType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Note;
        [XmlElement(Namespace = UblNs.Cbc)] public QuantityType CreditedQuantity;
        public ItemType Item;
        public PriceType Price;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class OrderLineType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType Note;
        /// <summary>
        /// Order lines keep their quantity, price and item inside LineItem rather than on the line
        /// itself.
        /// </summary>
        public LineItemType LineItem;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class LineItemType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public QuantityType Quantity;
        public PriceType Price;
        public ItemType Item;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ItemType
    {
        /// <summary>
        /// Description may repeat; the three identifications are buyer's, seller's and standard
        /// item numbers, each with a single ID.
        /// </summary>
        [XmlElement("Description", Namespace = UblNs.Cbc)] public TextType[] Description;
        [XmlElement(Namespace = UblNs.Cbc)] public QuantityType PackQuantity;
        public ItemIdentificationType BuyersItemIdentification;
        public ItemIdentificationType SellersItemIdentification;
        public ItemIdentificationType StandardItemIdentification;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class ItemIdentificationType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public TextType ID;
    }

    [XmlType(Namespace = UblNs.Cac)]
    public class PriceType
    {
        [XmlElement(Namespace = UblNs.Cbc)] public AmountType PriceAmount;
        /// <summary>
        /// In UBL, PriceAmount is the price per BaseQuantity, so 100 with a BaseQuantity of 10
        /// means 10 per unit. These classes only carry the two values.
        /// </summary>
        [XmlElement(Namespace = UblNs.Cbc)] public QuantityType BaseQuantity;
        /// <summary>
        /// Price-level allowances and charges are Cac elements, read from this class's namespace.
        /// </summary>
        [XmlElement("AllowanceCharge")] public AllowanceChargeType[] AllowanceCharge;
    }

    #endregion
}

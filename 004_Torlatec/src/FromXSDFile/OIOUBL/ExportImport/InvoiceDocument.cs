/*
 * Builds OIOUBL (UBL 2.0) invoice and credit-note XML from plain objects and, optionally,
 * validates it against XSD schemas embedded in the assembly. Each part class holds its values and
 * has an internal ToXml that returns an XElement in the cac or cbc namespace through the Ubl
 * helpers. When a part has nothing to write, ToXml returns null, and LINQ to XML drops null
 * content, so optional parts vanish from the output. InvoiceDocument gathers the parts and the
 * payment means, and CreateXmlDocument puts them in a fixed element order under an Invoice or
 * CreditNote root. It then loads the result into an XmlDocument and validates it, collecting
 * messages in Errors. The document, each line and each quantity carry their own CreditNote flag,
 * so callers must set them alike. DueDate must be set before payment means are added, because each
 * payment means reads it when it is added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace FromXSDFile.OIOUBL.ExportImport
{
    /// <summary>
    /// UBL 2.0 / OIOUBL namespaces and the small XML helpers the document parts share.
    /// </summary>
    public static class Ubl
    {
        public static readonly XNamespace Invoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
        public static readonly XNamespace CreditNote = "urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2";
        public static readonly XNamespace Order = "urn:oasis:names:specification:ubl:schema:xsd:Order-2";
        /// <summary>
        /// Cac holds nested aggregate elements and Cbc holds basic value elements. Agg and Basic
        /// choose between them, so building an element with the wrong helper gives it a namespace
        /// the schema does not expect.
        /// </summary>
        public static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public static readonly XNamespace Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

        /// <summary>
        /// The content goes straight to the XElement constructor, which skips null items and
        /// flattens enumerables such as Select results. Every ToXml relies on this to leave out
        /// optional children by passing null.
        /// </summary>
        internal static XElement Agg(string name, params object[] content)
        {
            return new XElement(Cac + name, content);
        }

        /// <summary>
        /// A null value becomes an empty element rather than no element, so required elements are
        /// always present: Basic("ID", null) yields an empty cbc:ID. Null entries in attributes, as
        /// returned by Scheme, are ignored.
        /// </summary>
        internal static XElement Basic(string name, string value, params XAttribute[] attributes)
        {
            return new XElement(Cbc + name, attributes, value ?? string.Empty);
        }

        /// <summary>
        /// The element, or nothing when the value is null or empty.
        /// </summary>
        internal static XElement Opt(string name, string value, params XAttribute[] attributes)
        {
            // Only null and empty are tested, so a whitespace-only value is still written.
            return string.IsNullOrEmpty(value) ? null : Basic(name, value, attributes);
        }

        /// <summary>
        /// DateTime.MinValue stands for "no date" and gives null, so the element is left out.
        /// Otherwise only the date part is written, in invariant yyyy-MM-dd form, and the time of
        /// day is dropped.
        /// </summary>
        internal static XElement Date(string name, DateTime value)
        {
            return value == DateTime.MinValue ? null : Basic(name, value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Rounds and formats through Number. A null currency still writes the currencyID
        /// attribute, with an empty value.
        /// </summary>
        internal static XElement Amount(string name, double value, string currency, int decimals = 2)
        {
            return Basic(name, Number(value, decimals), new XAttribute("currencyID", currency ?? string.Empty));
        }

        /// <summary>
        /// Math.Round rounds midpoints to even, then the F format pads trailing zeros with an
        /// invariant dot and no group separators. For example, Number(1234.5, 2) gives "1234.50"
        /// and Number(2.5, 0) gives "2". Math.Round throws when decimals is below 0 or above 15.
        /// </summary>
        internal static string Number(double value, int decimals)
        {
            return Math.Round(value, decimals).ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null gives a null attribute, which Basic drops, so schemeID is left out. An empty string
        /// still writes schemeID="".
        /// </summary>
        internal static XAttribute Scheme(string schemeId)
        {
            return schemeId == null ? null : new XAttribute("schemeID", schemeId);
        }
    }

    /// <summary>
    /// UN/ECE Recommendation 20 unit codes under the numeric values of Torlatec.DataModel.ItemUnit,
    /// so a unit converts by value (Pcs is EA, each).
    /// </summary>
    public enum ItemUnitUNCode : byte
    {
        EA = 1
    }

    /// <summary>
    /// The OIOUBL profile a document is sent under.
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// The constructor is private, so the static instances declared in this class are the only
        /// profiles that can exist.
        /// </summary>
        public static readonly Profile NES_UBL_PROFILE5_VER20 = new Profile("urn:www.nesubl.eu:profiles:profile5:ver2.0");

        public string Id { get; }

        Profile(string id)
        {
            // The only caller is the static initializer above, so a failing prefix check here
            // would throw when the Profile type is first initialized.
            if (!id.StartsWith("urn:www.nesubl.eu:profiles:"))
                throw new InvalidProfileException(id);
            Id = id;
        }

        internal XElement ToXml()
        {
            // ProfileID always carries fixed schemeAgencyID and schemeID attributes next to the
            // profile URN.
            return Ubl.Basic("ProfileID", Id, new XAttribute("schemeAgencyID", "320"), new XAttribute("schemeID", "urn:oioubl:id:profileid-1.2"));
        }
    }

    /// <summary>
    /// An error found before the document is built (missing endpoint, deleted invoice).
    /// </summary>
    public class PrecheckError
    {
        public string Message { get; }

        public PrecheckError(string message)
        {
            Message = message;
        }

        public override string ToString()
        {
            return Message;
        }
    }

    /// <summary>
    /// The built document and every error found: schema errors of the document and pre-check
    /// errors. The document is there even when HasErrors is set.
    /// </summary>
    public class CreationResult
    {
        public XmlDocument Document { get; }
        public bool HasErrors { get; }
        public List<string> Errors { get; }
        public List<PrecheckError> PrecheckErrors { get; }

        /// <summary>
        /// HasErrors is stored as passed and is not derived from the lists. Null lists are replaced
        /// by empty ones, so callers can enumerate Errors and PrecheckErrors without null checks.
        /// </summary>
        public CreationResult(XmlDocument document, bool hasErrors, List<string> errors, List<PrecheckError> precheckErrors)
        {
            Document = document;
            HasErrors = hasErrors;
            Errors = errors ?? new List<string>();
            PrecheckErrors = precheckErrors ?? new List<PrecheckError>();
        }
    }

    /// <summary>
    /// A VAT category (OIOUBL taxcategoryid-1.1). The instances are shared, so callers group by
    /// reference.
    /// </summary>
    public class TaxCategory
    {
        /// <summary>
        /// ZeroMoms and ReverseCharge both have 0 percent and differ only in Id. Comparing by
        /// reference keeps them apart, while comparing by Percent would merge them.
        /// </summary>
        public static readonly TaxCategory Moms = new TaxCategory("StandardRated", 25);
        public static readonly TaxCategory ZeroMoms = new TaxCategory("ZeroRated", 0);
        public static readonly TaxCategory ReverseCharge = new TaxCategory("ReverseCharge", 0);

        public string Id { get; }
        public double Percent { get; }

        TaxCategory(string id, double percent)
        {
            Id = id;
            Percent = percent;
        }

        /// <summary>
        /// Always nests the Moms tax scheme, whatever the category. The percent is written with two
        /// decimals, so 25 becomes "25.00".
        /// </summary>
        internal XElement ToXml()
        {
            return Ubl.Agg("TaxCategory",
                Ubl.Basic("ID", Id, new XAttribute("schemeAgencyID", "320"), new XAttribute("schemeID", "urn:oioubl:id:taxcategoryid-1.1")),
                Ubl.Basic("Percent", Ubl.Number(Percent, 2)),
                TaxScheme.Moms.ToXml());
        }
    }

    /// <summary>
    /// A tax scheme (OIOUBL taxschemeid-1.1); Moms is Danish VAT, id 63.
    /// </summary>
    public class TaxScheme
    {
        public static readonly TaxScheme Moms = new TaxScheme("63", "Moms");

        public string Id { get; }
        public string Name { get; }

        TaxScheme(string id, string name)
        {
            Id = id;
            Name = name;
        }

        internal XElement ToXml()
        {
            return Ubl.Agg("TaxScheme",
                Ubl.Basic("ID", Id, new XAttribute("schemeAgencyID", "320"), new XAttribute("schemeID", "urn:oioubl:id:taxschemeid-1.1")),
                Ubl.Basic("Name", Name));
        }
    }

    /// <summary>
    /// A party's VAT registration: a company id with an optional schemeID attribute and the tax
    /// scheme it is registered under.
    /// </summary>
    public class PartyTaxScheme
    {
        public string SchemeId { get; }
        public string CompanyId { get; }
        public TaxScheme TaxScheme { get; }

        public PartyTaxScheme(string schemeId, string companyId, TaxScheme taxScheme)
        {
            SchemeId = schemeId;
            CompanyId = companyId;
            TaxScheme = taxScheme;
        }

        internal XElement ToXml()
        {
            // TaxScheme is used without a null check, so it must be set for ToXml to succeed.
            return Ubl.Agg("PartyTaxScheme", Ubl.Basic("CompanyID", CompanyId, Ubl.Scheme(SchemeId)), TaxScheme.ToXml());
        }
    }

    /// <summary>
    /// A postal address. Unstructured writes the address lines; otherwise street, zip code and city.
    /// </summary>
    public class PostalAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string StreetName { get; set; }
        public string ZipCode { get; set; }
        public string CityName { get; set; }
        public string CountryId { get; set; }
        /// <summary>
        /// InhouseMail is not part of IsEmpty, so an address holding only InhouseMail counts as
        /// empty and is not written unless CountryId is set.
        /// </summary>
        public string InhouseMail { get; set; }
        public string MarkAttention { get; set; }
        /// <summary>
        /// Selects which field set is written: AddressLine elements when true, or StreetName,
        /// CityName and PostalZone when false. The fields of the set not selected are ignored.
        /// </summary>
        public bool Unstructured { get; set; }

        bool IsEmpty
        {
            // String concatenation treats null as empty, so this is true when all seven fields are
            // null or empty. CountryId and InhouseMail are not considered.
            get { return string.IsNullOrEmpty(AddressLine1 + AddressLine2 + AddressLine3 + StreetName + ZipCode + CityName + MarkAttention); }
        }

        internal XElement ToXml(string name)
        {
            // Returning null lets the parent leave out the address. CountryId alone is enough to
            // write an address that holds only the format code and Country.
            if (IsEmpty && CountryId == null)
                return null;
            // Children are added in a fixed order matching the UBL address sequence. The schema
            // checks element order, so moving one risks validation errors.
            return Ubl.Agg(name,
                Ubl.Basic("AddressFormatCode", Unstructured ? "Unstructured" : "StructuredDK", new XAttribute("listAgencyID", "320"), new XAttribute("listID", "urn:oioubl:codelist:addressformatcode-1.1")),
                Unstructured ? null : Ubl.Opt("StreetName", StreetName),
                Ubl.Opt("InhouseMail", InhouseMail),
                Ubl.Opt("MarkAttention", MarkAttention),
                Unstructured ? null : Ubl.Opt("CityName", CityName),
                Unstructured ? null : Ubl.Opt("PostalZone", ZipCode),
                Unstructured ? new[] { AddressLine1, AddressLine2, AddressLine3 }.Where(s => !string.IsNullOrEmpty(s)).Select(s => Ubl.Agg("AddressLine", Ubl.Basic("Line", s))) : null,
                CountryId == null ? null : Ubl.Agg("Country", Ubl.Basic("IdentificationCode", CountryId)));
        }
    }

    public class PartyContact
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Always returns a Contact element, even when all four fields are null or empty, because
        /// Agg is used unconditionally.
        /// </summary>
        internal XElement ToXml()
        {
            return Ubl.Agg("Contact", Ubl.Opt("ID", Id), Ubl.Opt("Name", Name), Ubl.Opt("Telephone", Phone), Ubl.Opt("ElectronicMail", Email));
        }
    }

    /// <summary>
    /// A supplier or customer party: endpoint, name, address, tax schemes, legal entity (when a
    /// company id is given) and contact.
    /// </summary>
    public class Party
    {
        public string EndpointId { get; }
        public string Name { get; }
        public PostalAddress Address { get; }
        public EndpointIdType EndpointType { get; }
        public string PartyIdentificationId { get; }
        public string CompanyId { get; }
        /// <summary>
        /// Starts empty and is filled by the caller after construction. Each scheme becomes its own
        /// PartyTaxScheme element, in list order.
        /// </summary>
        public List<PartyTaxScheme> PartyTaxSchemes { get; } = new List<PartyTaxScheme>();
        /// <summary>
        /// Created with the party so callers can set its properties directly. Party.ToXml always
        /// writes it.
        /// </summary>
        public PartyContact ContactPerson { get; } = new PartyContact();

        /// <summary>
        /// Leaves both ids null, so neither PartyIdentification nor PartyLegalEntity is written.
        /// </summary>
        public Party(string endpointId, string name, PostalAddress address, EndpointIdType endpointType)
            : this(endpointId, name, address, endpointType, null, null)
        {
        }

        public Party(string endpointId, string name, PostalAddress address, EndpointIdType endpointType, string partyIdentificationId, string companyId)
        {
            EndpointId = endpointId;
            Name = name;
            Address = address;
            EndpointType = endpointType;
            PartyIdentificationId = partyIdentificationId;
            CompanyId = companyId;
        }

        internal XElement ToXml()
        {
            return Ubl.Agg("Party",
                EndpointId == null ? null : Ubl.Basic("EndpointID", EndpointType.FormatId(EndpointId), Ubl.Scheme(EndpointType.SchemeID)),
                PartyIdentificationId == null ? null : Ubl.Agg("PartyIdentification", Ubl.Basic("ID", PartyIdentificationId)),
                Ubl.Agg("PartyName", Ubl.Basic("Name", Name)),
                Address?.ToXml("PostalAddress"),
                PartyTaxSchemes.Select(s => s.ToXml()),
                CompanyId == null ? null : Ubl.Agg("PartyLegalEntity", Ubl.Basic("RegistrationName", Name), Ubl.Basic("CompanyID", CompanyId, Ubl.Scheme(EndpointIdType.DK_CVR.SchemeID))),
                ContactPerson.ToXml());
        }
    }

    public class Delivery
    {
        public DateTime DeliveryDate { get; }
        public string DeliveryLocationId { get; }
        public PostalAddress Address { get; }
        public string GoodsReceiptId { get; }
        public bool GoodsReceiptScalable { get; }

        /// <summary>
        /// goodsReceiptId is a CPR number when scalable is set, else a P number.
        /// </summary>
        public Delivery(DateTime deliveryDate, string deliveryLocationId, PostalAddress address, string goodsReceiptId, bool goodsReceiptScalable)
        {
            DeliveryDate = deliveryDate;
            DeliveryLocationId = deliveryLocationId;
            Address = address;
            GoodsReceiptId = goodsReceiptId;
            GoodsReceiptScalable = goodsReceiptScalable;
        }

        internal XElement ToXml()
        {
            // The address is built first so the location can be left out when both the location id
            // and the address are empty.
            var address = Address?.ToXml("Address");
            var location = string.IsNullOrEmpty(DeliveryLocationId) && address == null ? null : Ubl.Agg("DeliveryLocation", Ubl.Opt("ID", DeliveryLocationId), address);
            // Delivery is left out only when there is no date, no location and GoodsReceiptId is
            // null. An empty GoodsReceiptId still writes a DeliveryParty.
            if (DeliveryDate == DateTime.MinValue && location == null && GoodsReceiptId == null)
                return null;
            return Ubl.Agg("Delivery",
                Ubl.Date("ActualDeliveryDate", DeliveryDate),
                location,
                GoodsReceiptId == null ? null : Ubl.Agg("DeliveryParty", Ubl.Agg("PartyIdentification", Ubl.Basic("ID", GoodsReceiptId, Ubl.Scheme(GoodsReceiptScalable ? "DK:CPR" : "DK:P")))));
        }
    }

    public class PaymentTerms
    {
        public double Amount { get; }
        public string Currency { get; }
        public double SettlementDiscountPercent { get; }
        public DateTime SettlementDate { get; }
        public string Note { get; }
        public DateTime DueDate { get; }

        public PaymentTerms(double amount, string currency, double settlementDiscountPercent, DateTime settlementDate, string note, DateTime dueDate)
        {
            Amount = amount;
            Currency = currency;
            SettlementDiscountPercent = settlementDiscountPercent;
            SettlementDate = settlementDate;
            Note = note;
            DueDate = dueDate;
        }

        internal XElement ToXml()
        {
            // The settlement discount needs both a non-zero percent and a date. For example, a 2
            // percent discount with no date writes neither the percent nor the SettlementPeriod.
            var discount = SettlementDiscountPercent != 0 && SettlementDate != DateTime.MinValue;
            // Note, the discount, Amount and the periods are added in this fixed order. Amount is
            // always written, even when it is 0.
            return Ubl.Agg("PaymentTerms",
                Ubl.Opt("Note", Note),
                discount ? Ubl.Basic("SettlementDiscountPercent", Ubl.Number(SettlementDiscountPercent, 2)) : null,
                Ubl.Amount("Amount", Amount, Currency),
                discount ? Ubl.Agg("SettlementPeriod", Ubl.Date("EndDate", SettlementDate)) : null,
                DueDate == DateTime.MinValue ? null : Ubl.Agg("PenaltyPeriod", Ubl.Date("StartDate", DueDate)));
        }
    }

    /// <summary>
    /// A discount (allowance) with its base amount; written only when the amount is not zero.
    /// </summary>
    public class AllowanceCharge
    {
        public double Amount { get; }
        public double BaseAmount { get; }
        public double MultiplierFactor { get; }
        public string Currency { get; }
        public TaxCategory TaxCategory { get; }

        public AllowanceCharge(double amount, double baseAmount, double multiplierFactor, string currency, TaxCategory taxCategory)
        {
            Amount = amount;
            BaseAmount = baseAmount;
            MultiplierFactor = multiplierFactor;
            Currency = currency;
            TaxCategory = taxCategory;
        }

        internal XElement ToXml()
        {
            if (Amount == 0)
                return null;
            return Ubl.Agg("AllowanceCharge",
                Ubl.Basic("ChargeIndicator", "false"),
                Ubl.Basic("AllowanceChargeReason", "Rabat"),
                MultiplierFactor == 0 ? null : Ubl.Basic("MultiplierFactorNumeric", Ubl.Number(MultiplierFactor, 4)),
                Ubl.Amount("Amount", Amount, Currency),
                Ubl.Amount("BaseAmount", BaseAmount, Currency),
                TaxCategory?.ToXml());
        }
    }

    public class TaxSubTotal
    {
        public double TaxableAmount { get; }
        public double TaxAmount { get; }
        public string Currency { get; }
        public TaxCategory TaxCategory { get; }

        public TaxSubTotal(double taxableAmount, double taxAmount, string currency, TaxCategory taxCategory)
        {
            TaxableAmount = taxableAmount;
            TaxAmount = taxAmount;
            Currency = currency;
            TaxCategory = taxCategory;
        }

        internal XElement ToXml()
        {
            // The amounts use the default two decimals. The category is left out when it is null.
            return Ubl.Agg("TaxSubtotal", Ubl.Amount("TaxableAmount", TaxableAmount, Currency), Ubl.Amount("TaxAmount", TaxAmount, Currency), TaxCategory?.ToXml());
        }
    }

    public class TaxTotal
    {
        public double TaxAmount { get; }
        public string Currency { get; }
        /// <summary>
        /// Filled by the caller. TaxAmount is written exactly as given, and nothing here checks it
        /// against the sum of SubTotals.
        /// </summary>
        public List<TaxSubTotal> SubTotals { get; } = new List<TaxSubTotal>();

        public TaxTotal(double taxAmount, string currency)
        {
            TaxAmount = taxAmount;
            Currency = currency;
        }

        internal XElement ToXml()
        {
            return Ubl.Agg("TaxTotal", Ubl.Amount("TaxAmount", TaxAmount, Currency), SubTotals.Select(s => s.ToXml()));
        }
    }

    /// <summary>
    /// Document totals. OIOUBL carries the total VAT in TaxExclusiveAmount.
    /// </summary>
    public class LegalMonetaryTotal
    {
        public double LineExtensionAmount { get; }
        public double TaxExclusiveAmount { get; }
        public double TaxInclusiveAmount { get; }
        public double PayableAmount { get; }
        public double AllowanceTotalAmount { get; }
        public string Currency { get; }

        public LegalMonetaryTotal(double lineExtensionAmount, double taxExclusiveAmount, double taxInclusiveAmount, double payableAmount, double allowanceTotalAmount, string currency)
        {
            LineExtensionAmount = lineExtensionAmount;
            TaxExclusiveAmount = taxExclusiveAmount;
            TaxInclusiveAmount = taxInclusiveAmount;
            PayableAmount = payableAmount;
            AllowanceTotalAmount = allowanceTotalAmount;
            Currency = currency;
        }

        internal XElement ToXml()
        {
            return Ubl.Agg("LegalMonetaryTotal",
                Ubl.Amount("LineExtensionAmount", LineExtensionAmount, Currency),
                Ubl.Amount("TaxExclusiveAmount", TaxExclusiveAmount, Currency),
                Ubl.Amount("TaxInclusiveAmount", TaxInclusiveAmount, Currency),
                AllowanceTotalAmount == 0 ? null : Ubl.Amount("AllowanceTotalAmount", AllowanceTotalAmount, Currency),
                Ubl.Amount("PayableAmount", PayableAmount, Currency));
        }
    }

    /// <summary>
    /// Invoiced quantity, or credited quantity on a credit note, in a UN/ECE unit code.
    /// </summary>
    public class InvoicedQuantity
    {
        public string UnitCode { get; }
        public double Quantity { get; }
        public bool CreditNote { get; }
        public int Decimals { get; }

        public InvoicedQuantity(string unitCode, double quantity, bool creditNote, int decimals)
        {
            UnitCode = unitCode;
            Quantity = quantity;
            CreditNote = creditNote;
            Decimals = decimals;
        }

        internal XElement ToXml()
        {
            // The element name follows CreditNote, and a null unit code falls back to "EA". For
            // example, Quantity 3 with Decimals 0 gives "3".
            return Ubl.Basic(CreditNote ? "CreditedQuantity" : "InvoicedQuantity", Ubl.Number(Quantity, Decimals), new XAttribute("unitCode", UnitCode ?? "EA"));
        }
    }

    /// <summary>
    /// A line's item: our item number (seller's id), the customer's item number (buyer's id), the
    /// EAN (standard id) and serial or batch numbers.
    /// </summary>
    public class Item
    {
        public string SellersItemId { get; }
        public string Name { get; }
        public string StandardItemId { get; }
        public string BuyersItemId { get; }
        public List<string> SerialNumbers { get; }

        public Item(string sellersItemId, string name, string standardItemId, string buyersItemId, List<string> serialNumbers)
        {
            SellersItemId = sellersItemId;
            Name = name;
            StandardItemId = standardItemId;
            BuyersItemId = buyersItemId;
            SerialNumbers = serialNumbers;
        }

        internal XElement ToXml()
        {
            return Ubl.Agg("Item",
                Ubl.Opt("Description", Name),
                Ubl.Basic("Name", string.IsNullOrEmpty(Name) ? "na" : Name),
                string.IsNullOrEmpty(BuyersItemId) ? null : Ubl.Agg("BuyersItemIdentification", Ubl.Basic("ID", BuyersItemId)),
                string.IsNullOrEmpty(SellersItemId) ? null : Ubl.Agg("SellersItemIdentification", Ubl.Basic("ID", SellersItemId)),
                string.IsNullOrEmpty(StandardItemId) ? null : Ubl.Agg("StandardItemIdentification", Ubl.Basic("ID", StandardItemId, Ubl.Scheme("GTIN"))),
                SerialNumbers?.Where(s => !string.IsNullOrEmpty(s)).Select(s => Ubl.Agg("ItemInstance", Ubl.Basic("SerialID", s))));
        }
    }

    public class Price
    {
        public double Amount { get; }
        public string Currency { get; }
        public int Decimals { get; }
        public AllowanceCharge AllowanceCharge { get; }

        public Price(double amount, string currency, int decimals, AllowanceCharge allowanceCharge)
        {
            Amount = amount;
            Currency = currency;
            Decimals = decimals;
            AllowanceCharge = allowanceCharge;
        }

        internal XElement ToXml()
        {
            // PriceAmount uses the price's own Decimals, so a unit price can carry more than two
            // decimals. The optional allowance is nested inside Price.
            return Ubl.Agg("Price", Ubl.Amount("PriceAmount", Amount, Currency, Decimals), AllowanceCharge?.ToXml());
        }
    }

    /// <summary>
    /// An invoice line, written as CreditNoteLine on a credit note (which has no line allowance;
    /// the discount then goes on the price).
    /// </summary>
    public class InvoiceLine
    {
        public string Id { get; }
        public InvoicedQuantity Quantity { get; }
        public double LineExtensionAmount { get; }
        public string Currency { get; }
        public AllowanceCharge AllowanceCharge { get; }
        public TaxTotal TaxTotal { get; }
        public Item Item { get; }
        public Price Price { get; }
        public string DeliveryLocationId { get; }
        public DateTime DeliveryDate { get; }
        public PostalAddress DeliveryAddress { get; }
        public string Note { get; }
        public string OrderLineReference { get; }
        public bool CreditNote { get; }
        public int Decimals { get; }

        public InvoiceLine(string id, InvoicedQuantity quantity, double lineExtensionAmount, string currency, AllowanceCharge allowanceCharge, TaxTotal taxTotal, Item item, Price price,
                           string deliveryLocationId, DateTime deliveryDate, PostalAddress deliveryAddress, string note, string orderLineReference, bool creditNote, int decimals)
        {
            Id = id;
            Quantity = quantity;
            LineExtensionAmount = lineExtensionAmount;
            Currency = currency;
            AllowanceCharge = allowanceCharge;
            TaxTotal = taxTotal;
            Item = item;
            Price = price;
            DeliveryLocationId = deliveryLocationId;
            DeliveryDate = deliveryDate;
            DeliveryAddress = deliveryAddress;
            Note = note;
            OrderLineReference = orderLineReference;
            CreditNote = creditNote;
            Decimals = decimals;
        }

        internal XElement ToXml()
        {
            return Ubl.Agg(CreditNote ? "CreditNoteLine" : "InvoiceLine",
                Ubl.Basic("ID", Id),
                Ubl.Opt("Note", Note),
                Quantity.ToXml(),
                Ubl.Amount("LineExtensionAmount", LineExtensionAmount, Currency, Math.Max(2, Decimals)),
                CreditNote || OrderLineReference == null ? null : Ubl.Agg("OrderLineReference", Ubl.Basic("LineID", OrderLineReference)),
                DeliveryDate == DateTime.MinValue ? null : new Delivery(DeliveryDate, DeliveryLocationId, DeliveryAddress, null, false).ToXml(),
                CreditNote ? null : AllowanceCharge?.ToXml(),
                TaxTotal?.ToXml(),
                Item.ToXml(),
                Price?.ToXml());
        }
    }

    /// <summary>
    /// An OIOUBL invoice or credit note (CreditNote set). The parts are filled by the caller;
    /// CreateXmlDocument writes them in UBL order and, when Validate is set, checks the result
    /// against the schemas shipped in this folder, collecting the messages in Errors.
    /// </summary>
    public class InvoiceDocument
    {
        /// <summary>
        /// Written as ProfileID by CreateXmlDocument and is used there without a null check.
        /// </summary>
        readonly Profile profile;
        readonly List<EmbeddedDocument> attachments = new List<EmbeddedDocument>();
        /// <summary>
        /// Payment means are built into XElements when they are added, so later changes to DueDate
        /// do not reach them.
        /// </summary>
        readonly List<XElement> paymentMeans = new List<XElement>();

        public InvoiceDocument(Profile profile)
        {
            this.profile = profile;
            // Validation is on by default. Setting Validate to false skips loading the schemas.
            Validate = true;
        }

        public bool CreditNote { get; set; }
        public string InvoiceId { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime DueDate { get; set; }
        public string Note { get; set; }
        public string CurrencyCode { get; set; }
        public int NumberDecimalDigits { get; set; }
        public double EndDiscount { get; set; }
        public double CashDiscount { get; set; }
        public DateTime CashDiscountDate { get; set; }
        public string SalesOrderId { get; set; }
        public DateTime SalesOrderIssueDate { get; set; }
        public string RequisitionNumber { get; set; }
        public string DebtorCvr { get; set; }
        public string DebtorDlvCvr { get; set; }

        public Party SupplierParty { get; set; }
        public Party SellerSupplierParty { get; set; }
        public Party CustomerParty { get; set; }
        public Party BuyerCustomerParty { get; set; }
        public Delivery Delivery { get; set; }
        public PaymentTerms PaymentTerms { get; set; }
        public AllowanceCharge AllowanceCharge { get; set; }
        public TaxTotal TaxTotal { get; set; }
        public LegalMonetaryTotal LegalMonetaryTotal { get; set; }
        public List<InvoiceLine> Lines { get; } = new List<InvoiceLine>();

        public bool Validate { get; set; }
        /// <summary>
        /// Errors is never cleared here, so a second CreateXmlDocument call appends its messages to
        /// those of the first.
        /// </summary>
        public List<string> Errors { get; } = new List<string>();
        public bool HasErrors { get { return Errors.Count > 0; } }

        public void SetAttachedInvoiceMultiple(List<EmbeddedDocument> documents)
        {
            // Appends to any attachments already added. Attachments are written in the order
            // received, and a null list makes AddRange throw ArgumentNullException.
            attachments.AddRange(documents);
        }

        /// <summary>
        /// FIK payment (code 93): the payment id as instruction, the card type from the company's
        /// payment code option (71, 73, 75 or 04) and the FIK creditor number.
        /// </summary>
        public void AddPaymentMeansFIK(string instructionId, string creditorNumber, int paymentCodeOption)
        {
            string cardType;
            // Option 1 gives "73", 2 gives "75" and 3 gives "04". Any other value, including 0 or
            // a negative one, gives "71".
            switch (paymentCodeOption)
            {
                case 1: cardType = "73"; break;
                case 2: cardType = "75"; break;
                case 3: cardType = "04"; break;
                default: cardType = "71"; break;
            }
            // FIK payment means have no payee account. The creditor number goes in CreditAccount
            // instead.
            AddPaymentMeans("93", "DK:FIK", instructionId,
                Ubl.Basic("PaymentID", cardType, new XAttribute("schemeAgencyID", "320"), new XAttribute("schemeID", "urn:oioubl:id:paymentid-1.1")),
                null,
                Ubl.Agg("CreditAccount", Ubl.Basic("AccountID", creditorNumber)));
        }

        /// <summary>
        /// Bank transfer (code 42) to a national account: registration number as branch id; an
        /// Icelandic branch code goes in front of the account number.
        /// </summary>
        public void AddPaymentMeansBBAN(string accountNumber, string paymentId, string registrationNumber, string bankName, string branchCode)
        {
            AddPaymentMeans("42", "DK:BANK", paymentId, null,
                Ubl.Agg("PayeeFinancialAccount", Ubl.Basic("ID", (branchCode ?? string.Empty) + accountNumber),
                    Ubl.Agg("FinancialInstitutionBranch", Ubl.Basic("ID", registrationNumber), Ubl.Opt("Name", bankName))),
                null);
        }

        /// <summary>
        /// International transfer (code 31): the IBAN with the BIC as branch id.
        /// </summary>
        public void AddPaymentMeansIBAN(string iban, string paymentId, string bic, string bankName)
        {
            AddPaymentMeans("31", "IBAN", paymentId, null,
                Ubl.Agg("PayeeFinancialAccount", Ubl.Basic("ID", iban),
                    Ubl.Agg("FinancialInstitutionBranch", Ubl.Basic("ID", bic), Ubl.Opt("Name", bankName))),
                null);
        }

        void AddPaymentMeans(string code, string channel, string instructionId, XElement paymentId, XElement payeeAccount, XElement creditAccount)
        {
            // The ID is the 1-based position at the time of adding: the first call writes "1" and
            // the second "2". The due date is read now and left out when it is MinValue.
            paymentMeans.Add(Ubl.Agg("PaymentMeans",
                Ubl.Basic("ID", (paymentMeans.Count + 1).ToString(CultureInfo.InvariantCulture)),
                Ubl.Basic("PaymentMeansCode", code),
                Ubl.Date("PaymentDueDate", DueDate),
                Ubl.Basic("PaymentChannelCode", channel, new XAttribute("listAgencyID", "320"), new XAttribute("listID", "urn:oioubl:codelist:paymentchannelcode-1.1")),
                Ubl.Opt("InstructionID", instructionId),
                paymentId,
                payeeAccount,
                creditAccount));
        }

        XElement AttachmentXml(EmbeddedDocument document)
        {
            XElement content;
            // A URL takes precedence: when it is set, the encoded content, MIME code and filename
            // are not written.
            if (document.URL != null)
                content = Ubl.Agg("ExternalReference", Ubl.Basic("URI", document.URL));
            else
                content = Ubl.Basic("EmbeddedDocumentBinaryObject", document.EncodedDocument,
                    document.MimeCode == null ? null : new XAttribute("mimeCode", document.MimeCode),
                    document.Filename == null ? null : new XAttribute("filename", document.Filename));
            // ID is always written, even when empty, while DocumentType is optional.
            return Ubl.Agg("AdditionalDocumentReference", Ubl.Basic("ID", document.ID), Ubl.Opt("DocumentType", document.DocumentType), Ubl.Agg("Attachment", content));
        }

        public XmlDocument CreateXmlDocument()
        {
            var rootNs = CreditNote ? Ubl.CreditNote : Ubl.Invoice;
            // The root name and its namespace both follow CreditNote. The cac and cbc prefixes are
            // declared once on the root so that all descendants use them.
            var root = new XElement(rootNs + (CreditNote ? "CreditNote" : "Invoice"),
                new XAttribute(XNamespace.Xmlns + "cac", Ubl.Cac),
                new XAttribute(XNamespace.Xmlns + "cbc", Ubl.Cbc),
                Ubl.Basic("UBLVersionID", "2.0"),
                Ubl.Basic("CustomizationID", "OIOUBL-2.02"),
                profile.ToXml(),
                Ubl.Basic("ID", InvoiceId),
                Ubl.Date("IssueDate", IssueDate),
                CreditNote ? null : Ubl.Basic("InvoiceTypeCode", "380", new XAttribute("listAgencyID", "320"), new XAttribute("listID", "urn:oioubl:codelist:invoicetypecode-1.1")),
                Ubl.Opt("Note", Note),
                Ubl.Basic("DocumentCurrencyCode", CurrencyCode),
                Ubl.Agg("OrderReference", Ubl.Basic("ID", RequisitionNumber ?? "na"), Ubl.Opt("SalesOrderID", SalesOrderId), Ubl.Date("IssueDate", SalesOrderIssueDate)),
                attachments.Select(AttachmentXml),
                Ubl.Agg("AccountingSupplierParty", SupplierParty?.ToXml()),
                Ubl.Agg("AccountingCustomerParty", CustomerParty?.ToXml()),
                BuyerCustomerParty == null ? null : Ubl.Agg("BuyerCustomerParty", BuyerCustomerParty.ToXml()),
                SellerSupplierParty == null ? null : Ubl.Agg("SellerSupplierParty", SellerSupplierParty.ToXml()),
                Delivery?.ToXml(),
                paymentMeans,
                PaymentTerms?.ToXml(),
                AllowanceCharge?.ToXml(),
                TaxTotal?.ToXml(),
                LegalMonetaryTotal?.ToXml(),
                Lines.Select(l => l.ToXml()));

            // The tree is loaded into an XmlDocument through a reader, because validation runs
            // against XmlDocument.Schemas and XmlDocument.Validate.
            var document = new XmlDocument();
            using (var reader = root.CreateReader())
                document.Load(reader);

            if (Validate)
            {
                document.Schemas = OioublSchemas.Get();
                // With a handler given, Validate reports errors and warnings to it instead of
                // throwing. Every message is appended to Errors, and the document is returned
                // either way.
                document.Validate((sender, e) => Errors.Add(e.Message));
            }
            return document;
        }
    }

    /// <summary>
    /// The schemas documents are validated against, loaded once from the .xsd files embedded in
    /// this assembly (UBL-Invoice-2.0, UBL-CreditNote-2.0, UBL-Order-2.0 and the common component
    /// schemas they import).
    /// </summary>
    public static class OioublSchemas
    {
        /// <summary>
        /// Caches the compiled schema set, so the embedded resources are read and compiled only
        /// once.
        /// </summary>
        static XmlSchemaSet schemas;

        public static XmlSchemaSet Get()
        {
            if (schemas == null)
            {
                var set = new XmlSchemaSet();
                var assembly = typeof(OioublSchemas).Assembly;
                // Takes every manifest resource whose name ends in ".xsd" and contains "OIOUBL".
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xsd") && n.Contains("OIOUBL")))
                {
                    using (var stream = assembly.GetManifestResourceStream(name))
                        set.Add(null, XmlReader.Create(stream));
                }
                // Compiling here surfaces schema problems as exceptions on the first Get. The
                // cache is assigned only after a successful compile, so after a failure the next
                // call tries again.
                set.Compile();
                schemas = set;
            }
            return schemas;
        }
    }
}

/*
 * Builds a Danish invoice or credit note through OIOUBL.GenerateOioXML and checks the UBL XML it
 * produces, both by XPath over the raw document and by deserializing it into the generated
 * InvoiceType and CreditNoteType classes. Every test goes through Export. Its sign argument flips
 * the quantities and the VAT base, so the same data yields either an invoice or a credit note. Its
 * optional parameters let a test drop the endpoint ids, edit the invoice header or supply its own
 * lines. Text and Read are the two ways results are inspected, and the constructor's startup calls
 * run before any export.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using FromXSDFile.OIOUBL.ExportImport;
using Torlatec.API.DebtorCreditor;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Xunit;

namespace TorlatecClient.Tests;

/// <summary>OIOUBL export and reading the document back as the import does.</summary>
public class OioublJobTests
{
    /// <summary>
    /// Attachment payload; the import test compares the deserialized binary object with this same
    /// array, so its contents only have to survive the round trip.
    /// </summary>
    static readonly byte[] Pdf = { 37, 80, 68, 70 };

    /// <summary>
    /// xUnit creates a new instance for each test, so these startup steps run again before every
    /// test, ahead of any export.
    /// </summary>
    public OioublJobTests()
    {
        Torlatec.WindowsAPI.Startup.OnLoad();
        Torlatec.ClientTools.Localization.SetLocalizationStrings(null);
        Torlatec.API.Service.IdObject.Init();
    }

    /// <summary>
    /// sign multiplies the default line's quantity and the invoice VAT base. Export(1) gives 2 × 50
    /// = 100 net plus 25% VAT = 125, and Export(-1) gives the same amounts negated. _LineTotal is
    /// summed from the lines before edit runs, so an edit can change VAT fields without the total
    /// following. The VAT cache maps both S25 and S25B to sales type s1, and EU to s8 with no rate.
    /// </summary>
    static CreationResult Export(double sign, string debtorCvr = "87 65 43 21", string companyCvr = "12345678", Action<DebtorInvoiceClient> edit = null, params InvTransClient[] lines)
    {
        var company = new CompanyClient { _Name = "Firma ApS", _Id = companyCvr, _CountryId = CountryCode.Denmark, _CurrencyId = Currencies.DKK };
        var debtor = new DebtorClient { _Account = "1001", _Name = "Kunde A/S", _LegalIdent = debtorCvr, _Country = CountryCode.Denmark, _Address1 = "Gade 1", _ZipCode = "8000", _City = "Aarhus" };
        var invoice = new DebtorInvoiceClient { _InvoiceNumber = 1001, _OrderNumber = 55, _DCAccount = "1001", _Date = new DateTime(2019, 4, 23), _DueDate = new DateTime(2019, 5, 23),
            _Vat = "S25", _VatPct = 25, _VatBase = 100 * sign };
        // When a test passes no lines, one line of 2 (times sign) at 50 with code S25 is used,
        // which matches the header's VAT base of 100 (times sign).
        if (lines.Length == 0)
            lines = new[] { new InvTransClient { _Text = "Konsulent", _Qty = 2 * sign, _Price = 50, _Vat = "S25", _LineNumber = 1 } };
        invoice._LineTotal = lines.Sum(l => l.InvoiceTotal);
        edit?.Invoke(invoice);
        var vats = new SQLCache(new[] { new GLVat { _Vat = "S25", _Rate = 25, _TypeSales = "s1" }, new GLVat { _Vat = "S25B", _Rate = 25, _TypeSales = "s1" }, new GLVat { _Vat = "EU", _TypeSales = "s8" } });
        // The add-on row id 5 and its text become the attachment's ID and file name, as the first
        // test asserts.
        var pdf = new TableAddOnData { _RowId = 5, _Text = "Bilag", _DocumentType = FileextensionsTypes.PDF, _Data = Pdf };
        return OIOUBL.GenerateOioXML(company, debtor, null, invoice, lines, new SQLCache(new IdKey[0]), vats, null, null, new[] { pdf }, true);
    }

    /// <summary>
    /// Evaluates an XPath relative to the root element, with the cac and cbc prefixes bound to the
    /// UBL namespaces, and joins every matched node's text with '|'. No match gives an empty
    /// string, which the tests use to assert that an element is absent.
    /// </summary>
    static string Text(XmlDocument doc, string path)
    {
        var ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("cac", Ubl.Cac.NamespaceName);
        ns.AddNamespace("cbc", Ubl.Cbc.NamespaceName);
        return string.Join("|", doc.DocumentElement.SelectNodes(path, ns).Cast<XmlNode>().Select(n => n.InnerText));
    }

    /// <summary>
    /// Deserializes the document through its UTF-8 text with XmlSerializer, so the XML has to fit
    /// the generated UBL class T or deserialization fails.
    /// </summary>
    static T Read<T>(XmlDocument doc)
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(doc.OuterXml)));
    }

    [Fact]
    public void InvoiceExportsValidOioublWithTotalsAndAttachment()
    {
        var res = Export(1);
        // Schema errors and precheck messages are joined into the failure text, so a failing run
        // shows why.
        Assert.False(res.HasErrors, string.Join("\n", res.Errors.Concat(res.PrecheckErrors.Select(e => e.Message))));
        var doc = res.Document;
        Assert.Equal("Invoice", doc.DocumentElement.LocalName);
        Assert.Equal("1001", Text(doc, "cbc:ID"));
        // The debtor's CVR is given with spaces; the endpoint is expected without them and with a
        // DK prefix.
        Assert.Equal("DK87654321", Text(doc, "cac:AccountingCustomerParty/cac:Party/cbc:EndpointID"));
        // The four LegalMonetaryTotal children in order: 100 net, 25 VAT (25% of the VAT base of
        // 100), then 125 twice.
        Assert.Equal("100.00|25.00|125.00|125.00", Text(doc, "cac:LegalMonetaryTotal/*"));
        Assert.Equal("2.00|50.00", Text(doc, "cac:InvoiceLine/cbc:InvoicedQuantity|cac:InvoiceLine/cac:Price/cbc:PriceAmount"));
        Assert.Equal("StandardRated", Text(doc, "cac:TaxTotal/cac:TaxSubtotal/cac:TaxCategory/cbc:ID"));
        // The attachment ID is the add-on row id, and the file name is the add-on text plus the
        // PDF extension.
        Assert.Equal("5|Bilag.pdf", Text(doc, "cac:AdditionalDocumentReference/cbc:ID") + "|" + doc.GetElementsByTagName("cbc:EmbeddedDocumentBinaryObject")[0].Attributes["filename"].Value);
    }

    [Fact]
    public void NegativeInvoiceBecomesCreditNoteWithPositiveAmounts()
    {
        // With sign -1 the quantity and VAT base are negative; the root switches to CreditNote,
        // and amounts and quantity are written as positive numbers.
        var doc = Export(-1).Document;
        Assert.Equal("CreditNote", doc.DocumentElement.LocalName);
        Assert.Equal("100.00|25.00|125.00|125.00", Text(doc, "cac:LegalMonetaryTotal/*"));
        Assert.Equal("2.00", Text(doc, "cac:CreditNoteLine/cbc:CreditedQuantity"));
        // The credit note carries no PaymentTerms element.
        Assert.Equal("", Text(doc, "cac:PaymentTerms"));
    }

    [Fact]
    public void MissingEndpointsFailPrecheckAndSchema()
    {
        // Null CVR numbers for both parties give two precheck errors, the second naming the
        // receiver endpoint, plus schema errors, because the customer party ends up empty.
        var res = Export(1, debtorCvr: null, companyCvr: null);
        Assert.True(res.HasErrors);
        Assert.Equal(2, res.PrecheckErrors.Count);
        Assert.Contains("modtager Endpoint Id", res.PrecheckErrors[1].Message);
        Assert.NotEmpty(res.Errors);
        Assert.Equal("", Text(res.Document, "cac:AccountingCustomerParty/*"));
    }

    [Fact]
    public void TaxSubtotalsPerCategory()
    {
        // Three lines with different VAT. S25 maps to StandardRated at 25% of 100, a line with no
        // code to ZeroRated, and EU (sales type s8 without a rate) to ReverseCharge. Each gets its
        // own subtotal, in line order.
        var doc = Export(1, lines: new[]
        {
            new InvTransClient { _Text = "Moms", _Qty = 1, _Price = 100, _Vat = "S25", _LineNumber = 1 },
            new InvTransClient { _Text = "Uden moms", _Qty = 1, _Price = 40, _LineNumber = 2 },
            new InvTransClient { _Text = "EU", _Qty = 1, _Price = 60, _Vat = "EU", _LineNumber = 3 },
        }).Document;
        Assert.Equal("StandardRated|ZeroRated|ReverseCharge", Text(doc, "cac:TaxTotal/cac:TaxSubtotal/cac:TaxCategory/cbc:ID"));
        Assert.Equal("100.00|40.00|60.00", Text(doc, "cac:TaxTotal/cac:TaxSubtotal/cbc:TaxableAmount"));
        Assert.Equal("25.00|0.00|0.00", Text(doc, "cac:TaxTotal/cac:TaxSubtotal/cbc:TaxAmount"));
    }

    [Fact]
    public void LineDiscountAndTwoStandardVatCodesKeepTheirAmounts()
    {
        // The header VAT bases 81 and 100 are set by edit after the line total is computed.
        // Because S25 and S25B share sales type s1, a single subtotal is expected: 81 + 100 = 181,
        // with 25% tax of 45.25.
        var doc = Export(1, edit: inv => { inv._VatBase = 81; inv._Vat2 = "S25B"; inv._VatBase2 = 100; inv._VatPct2 = 25; }, lines: new[]
        {
            new InvTransClient { _Text = "Rabat", _Qty = 1, _Price = 100, _Discount = 10, _DiscountPct = 10, _Vat = "S25", _LineNumber = 1 },
            new InvTransClient { _Text = "Moms B", _Qty = 1, _Price = 100, _Vat = "S25B", _LineNumber = 2 },
        }).Document;
        // The line's discount of 10 and discount percentage of 10 are expected to come out as one
        // line allowance of 19.00.
        Assert.Equal("19.00", Text(doc, "cac:InvoiceLine/cac:AllowanceCharge/cbc:Amount"));
        Assert.Equal("181.00 45.25", Text(doc, "cac:TaxTotal/cac:TaxSubtotal/cbc:TaxableAmount") + " " + Text(doc, "cac:TaxTotal/cac:TaxSubtotal/cbc:TaxAmount"));
    }

    [Fact]
    public void ImportReadsTheExportedInvoiceAndCreditNote()
    {
        var doc = Export(1).Document;
        Assert.Contains("invoice", doc.OuterXml);
        // Reading the document back through the generated classes checks that the export fits the
        // types the import deserializes into.
        var inv = Read<InvoiceType>(doc);
        Assert.Equal("1001", inv.ID.Value);
        Assert.Equal("DKK", inv.DocumentCurrencyCode.Value);
        Assert.Equal("55", inv.OrderReference.SalesOrderID.Value);
        var receiver = inv.AccountingCustomerParty.Party.EndpointID;
        // Both parties use scheme DK:CVR with a DK-prefixed number; the supplier's number comes
        // from the company id.
        Assert.Equal("DK:CVR DK87654321", receiver.schemeID + " " + receiver.Value);
        var supplier = inv.AccountingSupplierParty.Party.PartyLegalEntity[0].CompanyID;
        Assert.Equal("DK:CVR DK12345678", supplier.schemeID + " " + supplier.Value);
        Assert.Equal(2m, inv.InvoiceLine.Single().InvoicedQuantity.Value);
        var attachment = inv.AdditionalDocumentReference.Single().Attachment.EmbeddedDocumentBinaryObject;
        // The attachment keeps its PDF mime code and exactly the bytes of Pdf.
        Assert.Equal(BinaryObjectMimeCodeContentType.applicationpdf, attachment.mimeCode);
        Assert.Equal(Pdf, attachment.Value);

        // The credit note reads back too, with a single line and the spaced debtor CVR normalized.
        var credit = Read<CreditNoteType>(Export(-1).Document);
        Assert.Equal("1001", credit.ID.Value);
        Assert.Equal("DK87654321", credit.AccountingCustomerParty.Party.EndpointID.Value);
        Assert.Single(credit.CreditNoteLine);
    }
}

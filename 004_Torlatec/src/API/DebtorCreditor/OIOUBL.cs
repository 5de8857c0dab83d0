/*
 * Converts between the program's sales invoice records and OIOUBL XML, in both directions. The
 * GenerateOioXML overloads all lead to one method. It copies the inputs into client types, then
 * builds an InvoiceDocument in this order: header, supplier, customer and buyer parties, payment
 * means and terms, delivery, lines with their tax, tax subtotals and monetary totals. It returns
 * the XML together with precheck and schema errors; a negative invoice total makes a credit note
 * whose amounts have their signs flipped. ReadInvoiceCreditNoteOrOrder picks a deserializer by
 * searching the text for a substring and passes the result to a private importer. The importer
 * checks the receiver endpoint against the company, finds or creates the creditor, builds a
 * CreditorOrderClient with lines, and then the embedded attachments are stored as vouchers.
 * Message boxes appear only when oneOrMultiple is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.API.System;
using FromXSDFile.OIOUBL.ExportImport;
using Torlatec.API.Service;
namespace Torlatec.API.DebtorCreditor
{
    /// <summary>
    /// Holds only static methods and the private TaxInfo record, with no static fields, so separate
    /// calls share no state.
    /// </summary>
    public class OIOUBL
    {
        /// <summary>
        /// Record made for each written invoice line and later grouped by TaxCategory into the
        /// document-level tax subtotals. TaxableAmount holds the line's net amount before the sign
        /// flip, and TaxAmount holds the VAT computed for that line.
        /// </summary>
        private class TaxInfo
        {
            public TaxCategory TaxCategory;
            public double TaxableAmount;
            public double TaxAmount;
        }

        /// <summary>
        /// Maps the internal country enum to an ISO name. The byte value goes through IdObject.get,
        /// and the result is named in CountryISOCode. Enum.GetName gives null when that enum has no
        /// member for the value; callers compare the result with "DK" or "IS" and also write it as
        /// the country id.
        /// </summary>
        static string TorlatecCountryToISO(CountryCode code)
        {
            return Enum.GetName(typeof(CountryISOCode), IdObject.get((byte)code));
        }

        /// <summary>
        /// Returns the UN unit code for an item unit. It cleans the unit first, then uses the same
        /// byte mapping through IdObject.get as the country helper, but takes the name from
        /// ItemUnitUNCode.
        /// </summary>
        static string TorlatecItemUnitToUNCode(ItemUnit code)
        {
            // If the enum value is undefined set it to Pcs
            code = Enum.IsDefined(typeof(ItemUnit), code) ? code : ItemUnit.Pcs;

            // There is no Qty in UN codelist set it to Pcs instead
            code = code == ItemUnit.Qty ? ItemUnit.Pcs : code;

            // The numeric value that IdObject.get returns is turned into the member name of
            // ItemUnitUNCode, and that name is the code written to the document.
            var conversion = Enum.GetName(typeof(ItemUnitUNCode), IdObject.get((byte)code));

            // Handle linenes, etc
            if (conversion.Length > 2 && conversion.StartsWith("EA"))
            {
                // Any UN name longer than two characters that begins with "EA" is written as plain
                // "EA". Names of two characters or fewer are returned unchanged.
                return "EA";
            }
            return conversion;
        }

        /// <summary>
        /// Applies the sign to amounts, quantities and prices written to the document. For a credit
        /// note (negative invoice total) it negates the value, so a total of -500 is written as 500
        /// and a line quantity of -2 as 2. For an ordinary invoice the value passes through
        /// unchanged.
        /// </summary>
        static double convertAmount(double amount, bool creditNote)
        {
            if (creditNote)
                return -amount;
            return amount;
        }

        /// <summary>
        /// Document currency: the invoice's own currency when it is not 0, otherwise the company's
        /// currency. The same code goes on every amount in the document.
        /// </summary>
        static string TorlatecCurrencyISO(Company company, DebtorInvoiceClient invoice)
        {
            if (invoice._Currency == 0)
            {
                return CurrencyUtil.GetStringFromId(company._CurrencyId);
            }

            else
            {
                return CurrencyUtil.GetStringFromId(invoice._Currency);
            }
        }

        /// <summary>
        /// Chooses the tax category from the VAT code and a tax amount. Sales type "s8" is tested
        /// first, so it gives ReverseCharge even when the tax is zero. Next, a missing VAT code,
        /// sales type "s2" or zero tax gives ZeroMoms. Anything else gives Moms.
        /// </summary>
        static TaxCategory GetTaxCategory(GLVat vat, double taxAmount, Company company)
        {
            if (vat?._TypeSales == "s8")
            {
                return TaxCategory.ReverseCharge;
            }

            if (vat == null || vat._TypeSales == "s2" || taxAmount == 0)
            {
                return TaxCategory.ZeroMoms;
            }

            return TaxCategory.Moms;
        }

        /// <summary>
        /// Shortest overload: no attachments, no layout group cache and no work installation, with
        /// schema validation on. It calls the full overload directly.
        /// </summary>
        static public CreationResult GenerateOioXML(
            Company company,
            Debtor debtor, 
            Debtor deliveryAccount, 
            DebtorInvoiceClient invoice,
            InvTransClient[] invoiceLines,
            SQLCache items,
            SQLCache vats,
            InvItemText[] invItemText, 
            Contact contactPerson)
        {
            return GenerateOioXML(company, debtor, deliveryAccount, invoice, invoiceLines, items, vats, invItemText, contactPerson, null, (Torlatec.Common.SQLCache)null, null, true);
        }
/// <summary>
/// Forwards to the overload that takes a layout cache, with that cache null. The (SQLCache)null
/// cast chooses that overload over the one ending in a bool, because both take eleven arguments and
/// a typed SQLCache null cannot convert to bool.
/// </summary>
public static CreationResult GenerateOioXML(
            Company company,
            Debtor debtor, 
            Debtor deliveryAccount, 
            DebtorInvoiceClient invoice,
            InvTransClient[] invoiceLines,
            SQLCache items,
            SQLCache vats,
            InvItemText[] invItemText, 
            Contact contactPerson,
            TableAddOnData[] attachments)
        {
            return GenerateOioXML(company, debtor, deliveryAccount, invoice, invoiceLines, items, vats, invItemText, contactPerson, attachments, (Torlatec.Common.SQLCache)null);
        }
/// <summary>
/// Wraps each TableAddOnData in an EmbeddedDocument, in the same order, and forwards with the
/// caller's schemaValidation flag. A null array gives an empty list, and the full overload adds no
/// attachments for an empty list.
/// </summary>
public static CreationResult GenerateOioXML(
            Company company,
            Debtor debtor, 
            Debtor deliveryAccount, 
            DebtorInvoiceClient invoice,
            InvTransClient[] invoiceLines,
            SQLCache items,
            SQLCache vats,
            InvItemText[] invItemText, 
            Contact contactPerson,
            TableAddOnData[] attachments, bool schemaValidation)
        {
            var attachmentList = new List<EmbeddedDocument>();
            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    attachmentList.Add(new EmbeddedDocument(attachment));
                }
            }
            return GenerateOioXML(company, debtor, deliveryAccount, invoice, invoiceLines, items, vats, invItemText, contactPerson, attachmentList, null, null, schemaValidation);
        }
/// <summary>
/// Same wrapping as the overload above. This one passes the layout group cache on, which can
/// replace the company bank details, and turns schema validation on.
/// </summary>
public static CreationResult GenerateOioXML(
            Company company,
            Debtor debtor, 
            Debtor deliveryAccount, 
            DebtorInvoiceClient invoice,
            InvTransClient[] invoiceLines,
            SQLCache items,
            SQLCache vats,
            InvItemText[] invItemText, 
            Contact contactPerson,
            TableAddOnData[] attachments,
            SQLCache layoutGrpCache)
        {
           var attachmentList = new List<EmbeddedDocument>();
            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    attachmentList.Add(new EmbeddedDocument(attachment));
                }
            }
            return GenerateOioXML(company, debtor, deliveryAccount, invoice, invoiceLines, items, vats, invItemText, contactPerson, attachmentList, layoutGrpCache, null, true);
        }
/// <summary>
/// Adds the work installation. Its delivery id comes before those of the delivery account and the
/// debtor when the delivery location is chosen. Otherwise it works like the layout-cache overload,
/// with schema validation on.
/// </summary>
static public CreationResult GenerateOioXML(
            Company company,
            Debtor debtor, 
            Debtor deliveryAccount, 
            DebtorInvoiceClient invoice,
            InvTransClient[] invoiceLines,
            SQLCache items,
            SQLCache vats,
            InvItemText[] invItemText, 
            Contact contactPerson,
            TableAddOnData[] attachments,
            SQLCache layoutGrpCache,
            WorkInstallation workInstallation)
        {
           var attachmentList = new List<EmbeddedDocument>();
                 if (attachments != null)
                 {
                     foreach (var attachment in attachments)
                        {
                        attachmentList.Add( new EmbeddedDocument(attachment));
                        }
                }
        return GenerateOioXML(company, debtor, deliveryAccount, invoice, invoiceLines, items, vats, invItemText, contactPerson, attachmentList, layoutGrpCache, workInstallation, true);
          }
/// <summary>
/// Builds the whole invoice or credit note. Precheck errors, such as a deleted invoice or a missing
/// endpoint, do not stop the build; they are returned next to the XML in the CreationResult. The
/// caller's invoice object is also changed when it has a delivery name but no delivery address.
/// </summary>
public static CreationResult GenerateOioXML(
            Company _company,
            Debtor _debtor, 
            Debtor _deliveryAccount, 
            DebtorInvoiceClient invoice,
            InvTransClient[] invoiceLines,
            SQLCache items,
            SQLCache vats,
            InvItemText[] invItemText, 
            Contact _contactPerson,
            List<EmbeddedDocument> attachments,
            SQLCache layoutGrpCache,
            WorkInstallation _workInstallation,
            bool schemaValidation)
        {
            /*
            * Clone if not by client
            */
            CompanyClient company = _company as CompanyClient;

            // Company and debtor are copied into a new client object whenever they are not already
            // the client subclass. The optional delivery account, contact and work installation
            // are copied the same way but stay null when not supplied, so later code tests them
            // with ?. .
            if (company == null)
            {
                company = new CompanyClient();
                StreamingManager.Copy(_company, company);
            }
            DebtorClient debtor = _debtor as DebtorClient;

            if (debtor == null)
            {
                debtor = new DebtorClient();
                StreamingManager.Copy(_debtor, debtor);
            }
            DebtorClient deliveryAccount = _deliveryAccount as DebtorClient;

            if (deliveryAccount == null && _deliveryAccount != null)
            {
                deliveryAccount = new DebtorClient();
                StreamingManager.Copy(_deliveryAccount, deliveryAccount);
            }
            ContactClient contactPerson = _contactPerson as ContactClient;

            if (contactPerson == null && _contactPerson != null)
            {
                contactPerson = new ContactClient();
                StreamingManager.Copy(_contactPerson, contactPerson);
            }      
            WorkInstallationClient workInstallation = _workInstallation as WorkInstallationClient;

            if (workInstallation == null && _workInstallation != null)
            {
                workInstallation = new WorkInstallationClient();
                StreamingManager.Copy(_workInstallation, workInstallation);
            }
            
            /*
             * Clone not done
             */

            // Clean and build GLN/EAN/CVR
            string debtorCVRNumber = debtor._LegalIdent ?? string.Empty;
            // The delivery account's CVR, or empty when there is no delivery account or it has
            // none. It is cleaned and given its DK prefix only on the invoice path that builds the
            // buyer party.
            string debtorDLVCVRNumber = deliveryAccount?._LegalIdent ?? string.Empty;
            // Decides the supplier contact person below. A null reference, or one whose RowId is
            // 0, falls back to the invoice's own reference and the company's contact data.
            EmployeeClient employeeRef = invoice.EmployeeRef;

            // Main invoice document 
            var invoiceDoc = new InvoiceDocument(Profile.NES_UBL_PROFILE5_VER20);

            // Pre-checker for errors
            var genErrors = new List<PrecheckError>();

            // Check if invoice is deleted
            if (invoice.Deleted)
            {
                // A deleted invoice is only reported as an error; the document is still built and
                // returned.
                genErrors.Add(new PrecheckError("Fakturaen er slettet"));
            }

            // Attachments
            if (attachments != null && attachments.Count > 0)
            {
                // Attachments are passed on only when the list has entries, so an empty list adds
                // nothing to the document.
                invoiceDoc.SetAttachedInvoiceMultiple(attachments);
            }

            // Keeps only digits and adds "DK" in front for Danish debtors, e.g. "12 34-56 78"
            // becomes "DK12345678". An empty CVR stays empty; when there is also no EAN, the
            // customer party is not built.
            if (debtorCVRNumber != string.Empty)
            {
                // Only numbers
                debtorCVRNumber = Regex.Replace(debtorCVRNumber, "[^0-9]", "");

                // If DK append DK to CVR
                var country = TorlatecCountryToISO(debtor.Country);
                if (country == "DK")
                {
                    debtorCVRNumber = "DK" + debtorCVRNumber;
                }
            }

            /*
             * Invoice language, document ids and dates
             */
            invoiceDoc.DebtorCvr = debtorCVRNumber;
            // When the invoice carries an EAN, it is used as the customer endpoint in place of the
            // CVR below.
            var debtorEAN = invoice._EAN;

            // Credit note or not ?
            invoiceDoc.CreditNote = invoice._Total < 0;

            // Invoice numbers
            invoiceDoc.InvoiceId = NumberConvert.ToString(invoice._InvoiceNumber);
            invoiceDoc.IssueDate = invoice._Date;
            invoiceDoc.DueDate = invoice._DueDate;
            invoiceDoc.Note = invoice._Remark;
            // Amounts are written with two decimals. Line prices carry their own precision, worked
            // out in the line loop.
            invoiceDoc.NumberDecimalDigits = 2;
            invoiceDoc.EndDiscount = invoice.EndDiscount;

            /*
             * Ordernumbers related to invoice
             */
            invoiceDoc.SalesOrderId = NumberConvert.ToString(invoice._OrderNumber);
            // The sales order reference uses the invoice date as its issue date.
            invoiceDoc.SalesOrderIssueDate = invoice._Date;
            // For a company whose GLN is the marker "FACTORING", the requisition reference is the
            // debtor account. Otherwise it is the requisition, then the project, then "na". The ?:
            // operator binds more loosely than ??, so the whole ?? chain forms the else branch. A
            // requisition that starts with "CPR:" may be changed to "na" later.
            invoiceDoc.RequisitionNumber = (company.GLN == "FACTORING") ? invoice._DCAccount : invoice._Requisition ?? invoice._Project ?? "na";

            // Cash discount in percentage
            invoiceDoc.CashDiscount = invoice._CashDiscount;
            invoiceDoc.CashDiscountDate = invoice._CashDiscountDate;
            // The company's ISO country decides the DK prefix on the CVR, whether DUNS may be
            // used, the tax scheme type and how the bank number is split.
            var country_iso = TorlatecCountryToISO(company.Country);
            var currency_iso = TorlatecCurrencyISO(company, invoice);
            invoiceDoc.CurrencyCode = currency_iso;

            /*
             * Company address fallback
             */
            var companyPostalAddress = new PostalAddress
            {
                AddressLine1 = company.Address1,
                AddressLine2 = company.Address2,
                AddressLine3 = company.Address3,
                CountryId = country_iso,
                Unstructured = true
            };

            /*
             * Company building since OIO does not accept CVR+GLN combi
             */
            string companyEndpointId = null;
            string companyCVR = null;
            // ZZZ stays as the endpoint type only when no identifier is found below; that case
            // also adds a precheck error.
            EndpointIdType companyEndpointType = EndpointIdType.ZZZ;

            // Fallback to CVR when others unavailable
            if (company.Id != null)
            {
                // The company Id serves as its CVR. For a Danish company it is cut to digits and
                // prefixed, e.g. "12 34 56 78" becomes "DK12345678"; for other countries it is
                // kept as it is.
                companyCVR = company.Id;
                if (country_iso == "DK")
                {
                    companyCVR = "DK" + Regex.Replace(companyCVR, "[^0-9]", "");
                }
            }

            // GLN > DUNS > DK:CVR
            if (company.Duns != null && country_iso != "DK")
            {
                // Endpoint order: DUNS for a non-Danish company that has one, then the GLN unless
                // it is the factoring marker, then the CVR. A Danish company with both a DUNS and
                // a GLN uses the GLN. A foreign company with a DUNS uses the DUNS digits even when
                // it also has a GLN.
                companyEndpointId = Regex.Replace(company.Duns, "[^0-9]", "");
                companyEndpointType = EndpointIdType.DUNS;
            }
            else if ((company.GLN != null) && company.GLN != "FACTORING")
            {
                companyEndpointId = company.GLN;
                companyEndpointType = EndpointIdType.GLN;

                /*
                * In case of factoring company invoice will be sent to DC account
                *  and EAN number will be DC GLN so in order to pass EAN check / EndpointID
                * 
                */
            }
            else if (companyCVR != null)
            {
                // CVR is the last choice for the endpoint. companyCVR is also passed to the party
                // and the tax scheme as the legal id, whichever endpoint was chosen.
                companyEndpointId = companyCVR;
                companyEndpointType = EndpointIdType.DK_CVR;
            }

            if (companyEndpointId == null)
            {
                // Without any endpoint id the supplier party is still built, with a null endpoint,
                // and the error is returned in the result.
                genErrors.Add(new PrecheckError("Der mangler angivelse af Endpoint Id under Firmaoplysninger (CVR-nummer eller GLN-nummmer)"));
            }

            // Supplier i.e company
            var supplierParty = new Party(
                companyEndpointId,
                company.Name,
                companyPostalAddress,
                companyEndpointType,
                null,
                companyCVR);

            // Building tax stuff
            String supplierTypeSchema = String.Empty;
            // The tax scheme type is "DK:SE" for a Danish supplier and "ZZZ" for all others. Both
            // use the company CVR as the registration id, and it is null when the company has no
            // Id.
            if (country_iso == "DK")
            {
                supplierTypeSchema = "DK:SE";
            }
            else
            {
                supplierTypeSchema = "ZZZ";
            }

            supplierParty.PartyTaxSchemes.Add(new PartyTaxScheme(supplierTypeSchema, companyCVR, TaxScheme.Moms));
            invoiceDoc.SupplierParty = supplierParty;

            /*
             * Supplier contact person
             */
            if (employeeRef == null || employeeRef.RowId == 0)
            {
                // No linked employee: the contact id is the invoice's own reference, then the
                // company e-mail, and "na" when both are blank. The e-mail field gets the company
                // e-mail only when the invoice reference is set; the phone is the company phone.
                var employeeId = invoice._OurRef ?? company.Email;

                invoiceDoc.SupplierParty.ContactPerson.Id =
                    string.IsNullOrWhiteSpace(employeeId) ? "na" : employeeId;

                // Employee
                invoiceDoc.SupplierParty.ContactPerson.Email =
                    (invoice._OurRef == null) ? string.Empty : company.Email;
                invoiceDoc.SupplierParty.ContactPerson.Phone = company.Phone;
            }
            else
            {
                // Linked employee: their e-mail becomes the contact id ("na" if missing), and
                // their mobile is the phone, with the company phone as fallback.
                invoiceDoc.SupplierParty.ContactPerson.Id = employeeRef.Email ?? "na";
                invoiceDoc.SupplierParty.ContactPerson.Name = employeeRef.Name;
                invoiceDoc.SupplierParty.ContactPerson.Phone = employeeRef.Mobil ?? company.Phone;
            }

            /*
             * This should be the invoice create / sender
             */
            if (!invoiceDoc.CreditNote)
            {
                var sellerParty = new Party(
                    companyEndpointId,
                    company.Name,
                    companyPostalAddress,
                    companyEndpointType,
                    null,
                    companyCVR);

                // Credit notes get no seller party. For invoices the seller is assigned the same
                // Party object as the supplier, so both have the same contact details.
                invoiceDoc.SellerSupplierParty = supplierParty;
                invoiceDoc.SellerSupplierParty.ContactPerson.Id = invoiceDoc.SupplierParty.ContactPerson.Id;
                invoiceDoc.SellerSupplierParty.ContactPerson.Email = invoiceDoc.SupplierParty.ContactPerson.Email;
                invoiceDoc.SellerSupplierParty.ContactPerson.Phone = invoiceDoc.SupplierParty.ContactPerson.Phone;
            }

            /*
             * Customer address
             */
            if (!string.IsNullOrEmpty(debtorEAN) || !string.IsNullOrEmpty(invoiceDoc.DebtorCvr))
            {
                // The customer party is built only when an EAN or a cleaned CVR can serve as its
                // endpoint. Otherwise a precheck error is added and the document has no customer
                // party.
                var customerPostalAddress = new PostalAddress();

                // With a zip code the address is structured: the address lines are joined into one
                // street name with ", ", e.g. "Main St 1" and "Floor 2" give "Main St 1, Floor 2".
                // Without a zip code the three lines are sent as an unstructured address.
                if (debtor.ZipCode != null)
                {
                    var streetName = (debtor.Address1 ?? string.Empty);

                    if (debtor.Address2 != null)
                    {
                        streetName = streetName + ", " + debtor.Address2;
                    }

                    if (debtor.Address3 != null)
                    {
                        streetName = streetName + ", " + debtor.Address3;
                    }

                    customerPostalAddress.ZipCode = debtor.ZipCode;
                    customerPostalAddress.CityName = debtor.City;
                    customerPostalAddress.StreetName = streetName;
                }
                else
                {
                    customerPostalAddress.AddressLine1 = debtor.Address1;
                    customerPostalAddress.AddressLine2 = debtor.Address2;
                    customerPostalAddress.AddressLine3 = debtor.Address3;
                    customerPostalAddress.Unstructured = true;
                }

                // A debtor country of 0 takes the company's country.
                customerPostalAddress.CountryId = TorlatecCountryToISO(debtor.Country != 0 ? debtor.Country : company.Country);

                if (!String.IsNullOrEmpty(debtorEAN))
                {
                    // An EAN makes the customer a GLN endpoint and is chosen over the CVR.
                    invoiceDoc.CustomerParty = new Party(
                        debtorEAN,
                        debtor.Name,
                        customerPostalAddress,
                        EndpointIdType.GLN);
                }
                else
                {
                    // The CVR endpoint type follows the customer's country: DK gives DK_CVR, IS
                    // gives IS_KT, and any other country keeps ZZZ.
                    var endpointIdtype = EndpointIdType.ZZZ;

                    switch (customerPostalAddress.CountryId)
                    {
                        case "DK":
                            endpointIdtype = EndpointIdType.DK_CVR;
                            break;

                        case "IS":
                            endpointIdtype = EndpointIdType.IS_KT;
                            break;
                    }

                    invoiceDoc.CustomerParty = new Party(
                        invoiceDoc.DebtorCvr,
                        debtor.Name,
                        customerPostalAddress,
                        endpointIdtype);
                }

                // Use our reference as customer contact and default to contact person
                var contactId = invoice._YourRef ?? invoice._ContactName ?? debtor.ContactPerson;
                // The contact id comes from the invoice's your-reference, then its contact name,
                // then the debtor's contact person, and is "na" when all are blank. The phone uses
                // the contact person's mobile first, then the debtor's mobile. The e-mail uses the
                // contact's ReferenceId, then the contact's e-mail, then the debtor's contact
                // e-mail, and is empty when none is set.
                invoiceDoc.CustomerParty.ContactPerson.Id = string.IsNullOrWhiteSpace(contactId) ? "na" : contactId;
                invoiceDoc.CustomerParty.ContactPerson.Phone = (contactPerson?.Mobil ?? debtor.MobilPhone ?? string.Empty);
                invoiceDoc.CustomerParty.ContactPerson.Email = contactPerson?.ReferenceId ?? contactPerson?.Email ?? debtor.ContactEmail ?? string.Empty;
            }
            else
            {
                genErrors.Add(new PrecheckError("Der mangler angivelse af modtager Endpoint Id (CVR-nummer eller GLN-nummer)"));
            }

            /*
             * Buyer i.e deliver to
             */
            if (!invoiceDoc.CreditNote && deliveryAccount != null)
            {
                // The buyer party is added only to invoices that have a delivery account. The
                // delivery account's CVR gets the same cleaning (digits only, DK prefix for Danish
                // accounts) as the debtor's.
                var deliveryAccountEAN = deliveryAccount.EAN ?? string.Empty;

                if (debtorDLVCVRNumber != string.Empty)
                {
                    debtorDLVCVRNumber = Regex.Replace(debtorDLVCVRNumber, "[^0-9]", "");

                    var country = TorlatecCountryToISO(deliveryAccount.Country);
                    if (country == "DK")
                    {
                        debtorDLVCVRNumber = "DK" + debtorDLVCVRNumber;
                    }
                }

                invoiceDoc.DebtorDlvCvr = debtorDLVCVRNumber;
                // Same rule as for the customer: with no EAN and no CVR there is no buyer party.
                // Unlike the customer case, no precheck error is added.
                if (deliveryAccountEAN != string.Empty || invoiceDoc.DebtorDlvCvr != string.Empty)
                {
                    var buyerPostalAddess = new PostalAddress();

                    // Address rule as for the customer: with a zip code the lines are joined into
                    // a street name, without one they are sent as unstructured lines. A country of
                    // 0 takes the company's country.
                    if (deliveryAccount.ZipCode != null)
                    {
                        var streetName = (deliveryAccount.Address1 ?? string.Empty);

                        if (deliveryAccount.Address2 != null)
                        {
                            streetName = streetName + ", " + deliveryAccount.Address2;
                        }

                        if (deliveryAccount.Address3 != null)
                        {
                            streetName = streetName + ", " + deliveryAccount.Address3;
                        }

                        buyerPostalAddess.ZipCode = deliveryAccount.ZipCode;
                        buyerPostalAddess.CityName = deliveryAccount.City;
                        buyerPostalAddess.StreetName = streetName;
                    }
                    else
                    {
                        buyerPostalAddess.AddressLine1 = deliveryAccount.Address1;
                        buyerPostalAddess.AddressLine2 = deliveryAccount.Address2;
                        buyerPostalAddess.AddressLine3 = deliveryAccount.Address3;
                        buyerPostalAddess.Unstructured = true;
                    }

                    buyerPostalAddess.CountryId =
                        TorlatecCountryToISO(
                            deliveryAccount.Country != 0 ? deliveryAccount.Country : company.Country);

                    if (deliveryAccountEAN != string.Empty)
                    {
                        invoiceDoc.BuyerCustomerParty = new Party(
                            deliveryAccountEAN, deliveryAccount.Name, buyerPostalAddess, EndpointIdType.GLN);
                    }
                    else
                    {
                        // For the buyer, only DK is mapped (to DK_CVR); an Icelandic buyer keeps
                        // ZZZ here.
                        var endpointIdtype = EndpointIdType.ZZZ;

                        switch (buyerPostalAddess.CountryId)
                        {
                            case "DK":
                                endpointIdtype = EndpointIdType.DK_CVR;
                                break;
                        }

                        invoiceDoc.BuyerCustomerParty = new Party(
                            invoiceDoc.DebtorDlvCvr,
                            deliveryAccount.Name,
                            buyerPostalAddess,
                            endpointIdtype);
                    }

                    // The buyer contact id is the delivery account's contact person or "na". The
                    // phone uses the fixed phone before the mobile, and the e-mail is the contact
                    // e-mail or empty.
                    invoiceDoc.BuyerCustomerParty.ContactPerson.Id = deliveryAccount.ContactPerson ?? "na";
                    invoiceDoc.BuyerCustomerParty.ContactPerson.Phone =
                        deliveryAccount.Phone ?? deliveryAccount.MobilPhone ?? string.Empty;
                    invoiceDoc.BuyerCustomerParty.ContactPerson.Email =
                        deliveryAccount.ContactEmail ?? string.Empty;
                }
            }

            // Payment means and payment terms are written only for invoices, not for credit notes.
            if (!invoiceDoc.CreditNote)
            {
                var companyFIK = company.FIK;
                var companySWIFT = company.SWIFT;
                var companyIBAN = company.IBAN;
                var companyNationalBank = company.NationalBank;
                var companyBankName = company.BankName;

                // Bank details can come from a debtor layout group: the invoice's group is tried
                // first, then the debtor's. If the group has any of FIK, SWIFT, IBAN or national
                // bank set, all five company values are replaced with the group's, including the
                // null ones. A group that sets only a FIK therefore also removes the company's
                // IBAN and SWIFT.
                if (layoutGrpCache != null)
                {
                    var grp = (layoutGrpCache.Get(invoice._LayoutGroup) as DebtorLayoutGroup) ?? (layoutGrpCache.Get(debtor.LayoutGroup) as DebtorLayoutGroup);
                    if (grp != null)
                    {
                        var _grp = grp;
                        if (_grp._FIK != null || _grp._SWIFT != null || _grp._IBAN != null || _grp._NationalBank != null)
                        {
                            companyFIK = _grp._FIK;
                            companySWIFT = _grp._SWIFT;
                            companyIBAN = _grp._IBAN;
                            companyNationalBank = _grp._NationalBank;
                            companyBankName = _grp._BankName;
                        }
                    }
                }

                /*
                * FIK / Danish payment instructions
                */
                if (companyFIK != null)
                {
                    // The FIK instruction text is built from the debtor account and the invoice
                    // number. It is added together with the FIK creditor number and the company's
                    // payment code option.
                    var fikText = company.GenerateFIKInstruction(invoice._DCAccount, invoice._InvoiceNumber);

                    invoiceDoc.AddPaymentMeansFIK(fikText.ToStringAndRelease(), companyFIK, company._PaymentCodeOption);
                }

                /*
                * Account numbers / national bank and IBAN
                */
                if (companyNationalBank != null)
                {
                    // The national bank number is cut to digits and split. For Iceland the first
                    // four digits are the registration number, the next two the branch code and
                    // the rest the account, e.g. "0101-26-123456" gives 0101, 26 and 123456.
                    // Elsewhere the first four digits are the registration number and the rest the
                    // account, e.g. "1234 5678901" gives 1234 and 5678901. A number that is too
                    // short leaves every part empty, but the BBAN payment means is still added.
                    var regNumber = string.Empty;
                    var accountNumber = string.Empty;
                    var branchCode = string.Empty;

                    var _bankNumber = companyNationalBank;
                    var bankNumber = Regex.Replace(_bankNumber, "[^0-9]", "");
                    if (country_iso == "IS")
                    {
                        if (bankNumber.Length >= 6)
                        {
                            regNumber = bankNumber.Substring(0, 4);
                            branchCode = bankNumber.Substring(4, 2);
                            accountNumber = bankNumber.Remove(0, 6);
                        }
                    }
                    else
                    {
                        if (bankNumber.Length >= 4)
                        {
                            regNumber = bankNumber.Substring(0, 4);
                            accountNumber = bankNumber.Remove(0, 4);
                        }
                    }

                    // The invoice id is passed as the payment reference for the bank transfer.
                    invoiceDoc.AddPaymentMeansBBAN(accountNumber, invoiceDoc.InvoiceId, regNumber, string.Empty, branchCode);
                }

                // An IBAN payment means needs both IBAN and SWIFT; with only one of them nothing
                // is added.
                if (companyIBAN != null && companySWIFT != null)
                {
                    invoiceDoc.AddPaymentMeansIBAN(companyIBAN, invoiceDoc.InvoiceId, companySWIFT, string.Empty);
                }

                /*
                * Payment terms
                */
                var cashDiscounPct = (invoice._LineTotal != 0) ?
                            (invoiceDoc.CashDiscount / invoice._LineTotal) * 100 : 0;

                // The cash discount amount becomes a percentage of the line total, e.g. 20 on a
                // line total of 1000 gives 2. A line total of 0 gives 0, so no division by zero
                // happens. The terms carry the total, the currency, that percentage, the discount
                // date, the payment text and the due date.
                invoiceDoc.PaymentTerms = new PaymentTerms(
                    convertAmount(invoice._Total, invoiceDoc.CreditNote),
                    currency_iso,
                    cashDiscounPct,
                    invoiceDoc.CashDiscountDate,
                    invoice.PaymentText,
                    invoiceDoc.DueDate);
            }

            /*
             * Delivery address
             * If only the name is set, it is used as address line 1.
             */
            var deliveryPostAddress = new PostalAddress();

            if (invoice._DeliveryName != null && invoice._DeliveryAddress1 == null)
            {
                invoice._DeliveryAddress1 = invoice._DeliveryName;
                invoice._DeliveryName = null;
            }

            if (invoice._DeliveryAddress1 != null)
            {
                if (invoice._DeliveryZipCode != null)
                {
                    var address = invoice._DeliveryAddress1 ?? string.Empty;
                    var addre2 = (invoice._DeliveryAddress2 == null) ? string.Empty : ", " + invoice._DeliveryAddress2;
                    var addre3 = (invoice._DeliveryAddress3 == null) ? string.Empty : ", " + invoice._DeliveryAddress3;
                    var street = (address + addre2 + addre3);
                    
                    deliveryPostAddress.InhouseMail = deliveryAccount?.ContactEmail ?? string.Empty;
                    deliveryPostAddress.MarkAttention = invoice._DeliveryName;
                    deliveryPostAddress.ZipCode = invoice._DeliveryZipCode;
                    deliveryPostAddress.CityName = invoice._DeliveryCity;
                    deliveryPostAddress.StreetName = street;

                    if (invoice._DeliveryCountry != 0)
                    {
                        deliveryPostAddress.CountryId = TorlatecCountryToISO(invoice._DeliveryCountry);
                    }
                    else
                    {
                        deliveryPostAddress.CountryId = TorlatecCountryToISO(company.Country);
                    }
                }
                else
                {
                    deliveryPostAddress.MarkAttention = invoice._DeliveryName;
                    deliveryPostAddress.AddressLine1 = invoice._DeliveryAddress1;
                    deliveryPostAddress.AddressLine2 = invoice._DeliveryAddress2;
                    deliveryPostAddress.AddressLine3 = invoice._DeliveryAddress3;
                    deliveryPostAddress.Unstructured = true;
                }
            }

            /*
             * CPR for consumer
             */
            var goodsReceiptId = (string)null;
            var goodsReceiptScalable = false;
            // The delivery location id comes from the work installation, then the delivery
            // account, then the debtor.
            var deliveryLocationId = workInstallation?.DeliveryId ?? deliveryAccount?.DeliveryId ?? debtor?.DeliveryId;

            // A "CPR:" prefix: the digits become the goods receipt id, marked scalable, and no
            // delivery location id is sent, e.g. "CPR:123456-7890" gives "1234567890". A "P:"
            // prefix gives the digits padded on the left to ten, e.g. "P:12345" gives
            // "0000012345", not scalable. If neither applies, a requisition that starts with
            // "CPR:" is used the same way and the requisition becomes "na".
            if (deliveryLocationId != null && deliveryLocationId.StartsWith("CPR:"))
            {
                goodsReceiptId = Regex.Replace(deliveryLocationId, @"[^0-9]", "");
                goodsReceiptScalable = true;
                deliveryLocationId = null;
            }
            else if (deliveryLocationId != null && deliveryLocationId.StartsWith("P:"))
            {
                goodsReceiptId = Regex.Replace(deliveryLocationId, @"[^0-9]", "");
                goodsReceiptId = goodsReceiptId.PadLeft(10, '0');
                deliveryLocationId = null;
            }
            else if (invoiceDoc.RequisitionNumber.StartsWith("CPR:"))
            {
                goodsReceiptId = Regex.Replace(invoiceDoc.RequisitionNumber, @"[^0-9]", "");
                goodsReceiptScalable = true;
                invoiceDoc.RequisitionNumber = "na";
            }

            // Create delivery and use EAN numbers
            var deliveryParty = deliveryLocationId ?? deliveryAccount?.EAN ?? deliveryAccount?.Account ?? String.Empty;

            // Delivery date should be zero when a line has its own date
            var showerrorOnDate = false;
            // Only invoices get a Delivery element. If any line has its own order date, the header
            // delivery date is cleared, and showerrorOnDate makes lines without a date use the
            // invoice delivery date. Otherwise the header date is used and each line keeps its own
            // date field.
            if (!invoiceDoc.CreditNote)
            {
                var deliveryDate = invoice._DeliveryDate;

                foreach (var row in invoiceLines)
                {
                    if (row._DateOnOrder != DateTime.MinValue)
                    {
                        deliveryDate = DateTime.MinValue;
                        showerrorOnDate = true;
                        break;
                    }
                }

                // The delivery party is the location id left after the CPR/P handling, else the
                // delivery account's EAN, then its account number, else empty. The same value is
                // repeated on each line.
                invoiceDoc.Delivery = new Delivery(deliveryDate, deliveryParty, deliveryPostAddress, goodsReceiptId, goodsReceiptScalable);
            }

            /*
             * Invoice lines and tax aggregated
             */
            var globalVatAmt = 0.0;
            // Three VAT buckets, one for each of the invoice's three header VAT codes. They are
            // filled from the lines only when prices include VAT; otherwise they are replaced
            // after the loop by the invoice's stored VAT totals.
            var taxAmount1 = 0.0;
            var taxAmount2 = 0.0;
            var taxAmount3 = 0.0;
            var endDiscountTotal = 0.0;
            var taxBaseTotal = 0.0;

            // Take the VAT from the invoice
            GLVat invVAT1 = (GLVat)vats.Get(invoice._Vat);
            // The header VAT codes are looked up in the VAT cache. Lines are matched to them by
            // object identity, so a line counts toward a bucket only when the cache returns the
            // very same object for its code.
            GLVat invVAT2 = (GLVat)vats.Get(invoice._Vat2);
            GLVat invVAT3 = (GLVat)vats.Get(invoice._Vat3);
            // Both the line total and the header total start from the invoice total, and this
            // method does not change them afterwards.
            var linesTotalNet = invoice._Total;
            var headerTotalNet = invoice._Total;
            // totalNet starts at the invoice's end discount when prices exclude VAT. When prices
            // include VAT it starts at 0 and collects the end discount worked out for each line in
            // the loop.
            var totalNet = invoice._PricesInclVat == true ? 0 : invoice._EndDiscount;
            // noLines stays true until the first line that is written, so notes on leading blank,
            // subtotal or hidden BOM lines can become the invoice note.
            var noLines = true;
            var lineCount = 0;
            int numberOfTaxItems = 0;
            List<TaxInfo> taxInfos = new List<TaxInfo>();
            // Lines are processed in line-number order, which also sets the running count used for
            // lines without a number.
            foreach (var row in invoiceLines.OrderBy(s => s._LineNumber))
            {
                // The text is trimmed so that whitespace-only text counts as blank. A row is
                // skipped when it has no item, blank text, zero quantity and zero amount, or is a
                // subtotal, or is a BOM part that is not shown. && binds tighter than ||, so the
                // subtotal and BOM tests apply on their own.
                var rowtext = row._Text ?? string.Empty;
                rowtext = rowtext.Trim();

                // Only when line is an item / free-text line or information
                if ((row._Item == null) && (rowtext == string.Empty)
                    && row._Qty == 0 && row._Amount == 0
                    || (row._Subtotal || (row._PartOfBOM && !row._ShowBOMPart))
                    )
                {
                    // This creates some text in the end of the document
                    if (row._Note != null && noLines)
                    {
                        // Each skipped row with a note that comes before the first written line
                        // replaces the invoice note, so the last such note wins. Newlines become
                        // spaces and carriage returns are removed.
                        var headerNote = row._Note;
                        invoiceDoc.Note = headerNote.Replace('\n', ' ').Replace("\r", string.Empty);
                    }
                    continue;
                }

                noLines = false;

                // Necessary in for invoice line count / build price
                var item = (InvItemClient)items.Get(row._Item);
                // The line's VAT code. When it is null, the line gets no VAT and falls into
                // ZeroMoms.
                var vat = (GLVat)vats.Get(row._Vat);

                // Batch SerieNumbers
                List<string> serieBatch = row._SerieBatchNumbers;

                // Calculate total for line based on price incl.
                // Calculate tax amount for line
                var rowVat = 0.0;
                // Starts as the line's invoice total. When prices include VAT it is reduced to the
                // net amount below.
                double invoiceLineAmount = row.InvoiceTotal;
                double endDiscount = 0.0;

                // Always sum it's half way there
                lineCount++;

                // Prices including VAT: net = gross / (1 + rate/100), end discount = net × end
                // discount %, VAT = (net − end discount) × rate/100. E.g. gross 125, rate 25 and
                // 10% end discount give net 100, discount 10 and VAT 22.5. The 22.5 goes to the
                // bucket of the matching header code, and the 10 is added to totalNet.
                if (invoice._PricesInclVat)
                {
                    if (vat != null)
                    {
                        double vatRate = vat._Rate;
                        if (vatRate != 0)
                            invoiceLineAmount = row.InvoiceTotal / ((vatRate / 100.0) + 1);

                        // End discount as well
                        if (invoice._EndDiscountPct != 0)
                        {
                            endDiscount = (invoiceLineAmount * (invoice._EndDiscountPct / 100));
                        }

                        if (vatRate != 0)
                            rowVat = (invoiceLineAmount - endDiscount) * (vatRate / 100);

                        // VAT on a line whose code is none of the three header codes is added to
                        // no bucket, but it still appears in that line's own tax total.
                        if ((object)vat == (object)invVAT1)
                        {
                            taxAmount1 = taxAmount1 + rowVat;
                        }
                        else if ((object)vat == (object)invVAT2)
                        {
                            taxAmount2 = taxAmount2 + rowVat;
                        }

                        if ((object)vat == (object)invVAT3)
                        {
                            taxAmount3 = taxAmount3 + rowVat;
                        }

                        if (invoiceLineAmount != 0)
                        {
                            numberOfTaxItems += 1;
                        }
                    }
                    else if (invoice._EndDiscountPct != 0)
                    {
                        // Without a VAT code the gross amount is kept as the net amount, but the
                        // end discount is still taken from it and added to totalNet.
                        endDiscount = (invoiceLineAmount * (invoice._EndDiscountPct / 100));
                    }

                    if (endDiscount != 0)
                    {
                        totalNet = totalNet + endDiscount;
                    }
                }

                // The net amount is rounded to six decimals before it is summed and written, so
                // the line amount and the tax base use the same value.
                invoiceLineAmount = Math.Round(invoiceLineAmount, 6);
                taxBaseTotal = taxBaseTotal + invoiceLineAmount;
                // End-discount base: the line amount counts only when the invoice has an end
                // discount and the line has an end-discount percentage.
                endDiscountTotal = endDiscountTotal + (double)(invoice._EndDiscount != 0 && row._EndDiscountPct != 0 ? invoiceLineAmount : 0);

                /*
                 * Tax totals
                 */
                var taxableAmount = 0.0;

                // Despite its name, taxableAmount holds the line's VAT. With prices including VAT
                // it is the rowVat worked out above. Otherwise it comes from the VAT code's
                // VatAmount on the net amount using the exclusive method. A missing VAT code, a
                // zero rate or a line with no VAT key gives 0.
                if (invoice._PricesInclVat)
                {
                    taxableAmount = rowVat;
                }
                else
                {
                    if (vat != null)
                    {
                        if (vat._Rate != 0 && row._Vat != null)
                            taxableAmount = vat.VatAmount(
                                invoiceLineAmount,
                                invoice._Date,
                                false,
                                invoice._PricesInclVat ? GLVatCalculationMethod.Inclusive_VAT : GLVatCalculationMethod.Exclusive_VAT);
                        else
                            taxableAmount =  0; 
                    }
                    else
                    {
                        taxableAmount = 0;
                    }
                }

                // The line tax total and its one subtotal carry the net amount and the VAT with
                // the credit-note sign applied.
                var invoiceLineTaxTotal = new TaxTotal(convertAmount(taxableAmount, invoiceDoc.CreditNote), currency_iso);
                // The category depends on this line's VAT, so a line under a taxed code that ends
                // with zero VAT becomes ZeroMoms.
                var lineTaxCategory = GetTaxCategory(vat, taxableAmount, company);

                invoiceLineTaxTotal.SubTotals.Add(new TaxSubTotal(
                    convertAmount(invoiceLineAmount, invoiceDoc.CreditNote),
                    convertAmount(taxableAmount, invoiceDoc.CreditNote),
                    currency_iso,
                    lineTaxCategory));

                // The values are stored before the sign flip; the document-level subtotals apply
                // the sign themselves when they are written.
                taxInfos.Add(new TaxInfo() { TaxCategory = lineTaxCategory, TaxableAmount = invoiceLineAmount, TaxAmount = taxableAmount });

                /*
                 * Item names and price
                 */      
                var unitCode = TorlatecItemUnitToUNCode(item != null && item._Unit != ItemUnit.NA ? item._Unit : ItemUnit.Pcs);
                // The unit is Pcs when the item is unknown or its unit is NA. Quantity decimals
                // come from the item setting but are never fewer than two. The quantity then
                // becomes the sign-adjusted invoice quantity, or 1 when it is 0.
                var numberOfDecimals = (item != null) ? Math.Max(2, Util.Value(item.Decimals)) : 2;

                /*
                 * Set qty
                 */
                var invQty = row.InvoiceQty != 0 ? convertAmount(row.InvoiceQty, invoiceDoc.CreditNote) : 1;

                /*
                * Calc price also really mess with the numbers
                */
                var price = 0.0;
                var priceRounded = 0.0;
                var pricePrecision = 2;

                // Unit price = net amount / quantity. Precision starts at two decimals and rises
                // until price × quantity is within 0.02 of the net amount, or until it passes ten.
                // E.g. net 123 over 10000 units: 0.01 gives 100, 0.012 gives 120, 0.0123 gives
                // 123, so four decimals are used. Net 100 over 3 stops at 33.33, because 99.99 is
                // within 0.02.
                price = invoiceLineAmount / invQty;
                priceRounded = Math.Round(price, pricePrecision);

                while (Math.Abs(Math.Round(priceRounded * invQty - invoiceLineAmount, 2)) > 0.02
                        && pricePrecision <= 10)
                {
                    pricePrecision = pricePrecision + 1;
                    priceRounded = Math.Round(price, pricePrecision);
                }

                // When prices include VAT, the extra line precision passed to the line is fixed at
                // four decimals; otherwise it is the price precision found above.
                price = priceRounded;

                // With prices incl -> up the prec from the invoiceLine
                var pricePrecisionUp = invoice._PricesInclVat ? 4 : pricePrecision;

                /*
                 *  Item line disc
                 */
                var itemdiscountAmount = row._Discount;
                // The discount percentage is held as a fraction, e.g. 5 becomes 0.05.
                var itemdiscountPct = (row._DiscountPct != 0) ?
                        row._DiscountPct / 100 : 0;

                /*
                * Convert discount pct into discount amt
                */
                if (itemdiscountPct != 0 && itemdiscountAmount != 0)
                {
                    // With both an amount and a percentage, the percentage applies to the price
                    // after the amount and is folded into it, leaving only an amount. E.g. price
                    // 100, discount 10 and 5% give 10 + 90 × 0.05 = 14.5. With only a percentage,
                    // amount = price × fraction and the fraction is kept, e.g. 10% of 200 gives 20
                    // with 0.1.
                    itemdiscountAmount = itemdiscountAmount + (row._Price - itemdiscountAmount ) * itemdiscountPct;
                    itemdiscountPct = 0;
                }
                else if (itemdiscountPct != 0)
                {
                    itemdiscountAmount = row._Price * itemdiscountPct;
                }

                /*
                 * Item names - from the item texts when the item is known,
                 * otherwise from the line itself
                 */
                string itemId = null;
                string itemUserNumber = null;
                string itemEAN = null;
                string itemName = null;                

                // When the item is found and item texts are supplied, the first text for this item
                // gives the number, EAN and name. itemId stays null in that case, so the line is
                // written with the generic "Item" identifier and only the name. Otherwise the
                // row's own item id, user number, EAN (falling back to the item's) and text
                // (falling back to the item name) are used.
                if (item != null && invItemText != null)
                {
                    foreach (var ItItem in invItemText)
                    {
                        if (row._Item == ItItem._Item)
                        {
                            itemUserNumber = ItItem._Number;

                            if (ItItem._EAN != null)
                            {
                                itemEAN = ItItem._EAN;
                            }

                            if (ItItem._Text != null)
                            {
                                itemName = ItItem._Text;
                            }

                            break;
                        }
                    }
                }
                else
                {
                    itemId = row._Item;
                    itemUserNumber = row._UserItemNumber;
                    itemEAN = row._EAN ?? item?.EAN;
                    itemName = row.Text ?? item?.Name;
                }

                // Remove inline notes
                var rowNote = row._Note;
                if (rowNote != null)
                {
                    // Line notes have newlines replaced in the same way as the header note.
                    rowNote = rowNote.Replace('\n', ' ').Replace("\r", string.Empty);
                }

                // Lines without their own date take the invoice delivery date only when another
                // line had a date. Otherwise they keep their own date field.
                var lineDeliveryDate = showerrorOnDate && row._DateOnOrder == DateTime.MinValue ? invoice._DeliveryDate : row._DateOnOrder;
                // A line number of 0 is replaced by the running count of written lines, e.g. the
                // third written line with number 0 becomes "3".
                var lineNumberInInt = row._LineNumber == 0 ? lineCount : row._LineNumber;
                // For invoices the line discount goes on the line; for credit notes it goes on the
                // price.
                var itemAllowanceCharge = new AllowanceCharge(itemdiscountAmount, row._Price, itemdiscountPct, currency_iso, lineTaxCategory);

                // Trimmed here; a null name stays null.
                itemName = itemName?.Trim();

                // The line amount and price have the sign applied. The quantity object gets the
                // already adjusted quantity together with the credit-note flag and the number of
                // decimals.
                invoiceDoc.Lines.Add(new InvoiceLine(
                    NumberConvert.ToString(lineNumberInInt),
                    new InvoicedQuantity(unitCode, invQty, invoiceDoc.CreditNote, numberOfDecimals),
                    convertAmount(invoiceLineAmount, invoiceDoc.CreditNote),
                    currency_iso,
                    (invoiceDoc.CreditNote) ? null : itemAllowanceCharge,
                    invoiceLineTaxTotal,
                    (itemId != null) ?
                        new Item(
                            itemId,
                            itemName,
                            itemEAN,
                            itemUserNumber,
                            serieBatch) :
                        new Item("Item", itemName, "", "", null),
                    new Price(
                        convertAmount(price, invoiceDoc.CreditNote),
                        currency_iso, 
                        pricePrecision,
                        (invoiceDoc.CreditNote) ? itemAllowanceCharge : null),
                    deliveryParty,
                    lineDeliveryDate,
                    deliveryPostAddress,
                    rowNote,
                    null,
                    invoiceDoc.CreditNote,
                    pricePrecisionUp
                ));
            }

            // With prices excluding VAT the loop left the buckets empty, so the invoice's three
            // stored VAT totals are used as they are.
            if (invoice._PricesInclVat == false)
            {
                taxAmount1 = invoice._VatTotal;
                taxAmount2 = invoice._VatTotal2;
                taxAmount3 = invoice._VatTotal3;
            }

            /*
            * Tax total for all lines
            */
            globalVatAmt = taxAmount1 + taxAmount2 + taxAmount3;

            /*
            * Calculate the tax amount for lines
            */
            TaxCategory tCat1 = null;
            TaxCategory tCat2 = null;
            TaxCategory tCat3 = null;
            // A header category is computed only for header VAT codes that exist, using that
            // bucket's total. A bucket of zero tax gives ZeroMoms even under a taxed code.
            if (invVAT1 != null)
            {
                tCat1 = GetTaxCategory(invVAT1, taxAmount1, company);
            }
            if (invVAT2 != null)
            {
                tCat2 = GetTaxCategory(invVAT2, taxAmount2, company);
            }
            if (invVAT3 != null)
            {
                tCat3 = GetTaxCategory(invVAT3, taxAmount3, company);        
            }                       

            // The document tax total is the sum of the three buckets, not the sum of the line VAT
            // amounts.
            invoiceDoc.TaxTotal = new TaxTotal(convertAmount(globalVatAmt, invoiceDoc.CreditNote), currency_iso);
            // Line records are grouped by category. Each group's taxable amount is the sum of the
            // net amounts of its lines.
            var groupByTaxCategory = taxInfos
                .GroupBy(s => s.TaxCategory)
                .Select(g => new { TaxCat = g.Key, TaxAmountTotal = g.Sum(e => e.TaxAmount), TaxableAmountTotal = g.Sum(e => e.TaxableAmount) });

            foreach(var key in groupByTaxCategory)
            {
                // A group whose category is the same instance as one of the header VAT categories
                // takes the header tax amounts of every slot sharing that category, while its taxable amount is still the
                // sum of its lines. Other groups use the summed line tax.
                if ((object)key.TaxCat == (object)tCat1)
                {
                    // E.g. tCat1 and tCat2 are the same Moms object with buckets 250 and 50: the
                    // Moms group gets 300 as its tax and matches this first branch, so the branch
                    // for tCat2 is never reached for it.
                    invoiceDoc.TaxTotal.SubTotals.Add(new TaxSubTotal(
                        convertAmount(key.TaxableAmountTotal, invoiceDoc.CreditNote),
                        convertAmount(taxAmount1 + ((object)tCat2 == (object)tCat1 ? taxAmount2 : 0) + ((object)tCat3 == (object)tCat1 ? taxAmount3 : 0), invoiceDoc.CreditNote),
                        currency_iso,
                        tCat1));
                }
                else if((object)key.TaxCat == (object)tCat2)
                {
                    invoiceDoc.TaxTotal.SubTotals.Add(new TaxSubTotal(
                        convertAmount(key.TaxableAmountTotal, invoiceDoc.CreditNote),
                        convertAmount(taxAmount2 + ((object)tCat3 == (object)tCat2 ? taxAmount3 : 0), invoiceDoc.CreditNote),
                        currency_iso,
                        tCat2));
                }
                else if((object)key.TaxCat == (object)tCat3)
                {
                    invoiceDoc.TaxTotal.SubTotals.Add(new TaxSubTotal(
                        convertAmount(key.TaxableAmountTotal, invoiceDoc.CreditNote),
                        convertAmount(taxAmount3, invoiceDoc.CreditNote),
                        currency_iso,
                        tCat3));
                }
                else
                {
                    // A group that matches no header slot uses the summed VAT of its own lines.
                    invoiceDoc.TaxTotal.SubTotals.Add(new TaxSubTotal(
                        convertAmount(key.TaxableAmountTotal, invoiceDoc.CreditNote),
                        convertAmount(key.TaxAmountTotal, invoiceDoc.CreditNote),
                        currency_iso,
                        key.TaxCat));
                }
            }
            
            /*
            * Monetary totals at the bottom of the document
            */
            var endDiscountPct = (invoice._EndDiscountPct / 100);

            // Document allowance: the end-discount total (totalNet) against the end-discount base,
            // with the percentage as a fraction, e.g. 10 becomes 0.1. Its category is the first
            // header category, which is null when the invoice has no first VAT code.
            invoiceDoc.AllowanceCharge = new AllowanceCharge(
                convertAmount(totalNet, invoiceDoc.CreditNote),
                convertAmount((double)endDiscountTotal, invoiceDoc.CreditNote),
                endDiscountPct,
                currency_iso,
                tCat1);

            // Monetary totals: the tax base, the VAT, the invoice total twice (as the line total
            // and as the header total) and the allowance total, each with the credit-note sign
            // applied.
            invoiceDoc.LegalMonetaryTotal = new LegalMonetaryTotal(
                convertAmount(taxBaseTotal, invoiceDoc.CreditNote),
                convertAmount(globalVatAmt, invoiceDoc.CreditNote),
                convertAmount(linesTotalNet, invoiceDoc.CreditNote),
                convertAmount(headerTotalNet, invoiceDoc.CreditNote),
                convertAmount(totalNet, invoiceDoc.CreditNote),
                currency_iso);

            // The flag is set before CreateXmlDocument, so it applies to that call.
            invoiceDoc.Validate = schemaValidation;           
            var result = invoiceDoc.CreateXmlDocument();

            // HasErrors in the result is true when the document reported errors or any precheck
            // error was collected; the XML is returned either way.
            var allErrors = new CreationResult(result, invoiceDoc.HasErrors || genErrors.Count > 0, invoiceDoc.Errors, genErrors);

            return allErrors;
        }

        /// <summary>
        /// Imports an OIOUBL credit note, invoice or order text as a creditor order. The branch is
        /// chosen by ordinal, case-sensitive substring tests in this order: "CreditNote", then
        /// "invoice", then "order", anywhere in the text. Each branch deserializes from a UTF-8
        /// stream of the same text, calls the matching importer and, if an order comes back, stores
        /// each embedded attachment as a voucher. Returns null when no marker matches or the import
        /// fails.
        /// </summary>
        public static async Task<CreditorOrderClient> ReadInvoiceCreditNoteOrOrder(string oioublXMLText, Torlatec.Common.SQLCache creditorCache, CrudAPI api, bool oneOrMultiple)
        {
            var byteArray = Encoding.UTF8.GetBytes(oioublXMLText);
            // Loading into an XmlDocument makes text that is not well-formed XML throw here,
            // before any deserializer runs. The null resolver stops external resources from being
            // resolved during the load.
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(oioublXMLText);
            // The deserializers read from this byte stream, not from the XmlDocument loaded above.
            MemoryStream stream = new MemoryStream(byteArray);
            if (oioublXMLText.Contains("CreditNote"))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CreditNoteType));
                CreditNoteType c = (CreditNoteType)serializer.Deserialize(stream);
                if (c == null)
                {
                    if (oneOrMultiple) global::System.Windows.MessageBox.Show("The file is not a valid XSD schemas. For more information (validation info) use www.oioubl.net/validator/");
                    return null;
                }
                // A credit note without an accounting supplier party returns null with no message,
                // because the importer reads that party for the creditor lookup.
                if (c.AccountingSupplierParty == null)
                    return null;

                // Attachments are taken here but stored only after the importer has returned an
                // order.
                var vouchers = c.AdditionalDocumentReference;
                var order = await ImportOIOUBLFileCreditNote(c, creditorCache, api, oneOrMultiple);

                if (order != null && vouchers != null && vouchers.Length > 0)
                {
                    List<VouchersClient> multiVouchersClient = new List<VouchersClient>();
                    for (int i = 0; i < vouchers.Length; i++)
                    {
                        DocumentReferenceType dr = vouchers[i];
                        // References without an embedded binary object are skipped. Each other one
                        // becomes a purchase-invoice voucher with the order's number, creditor
                        // (invoice account before DC account), amount, invoice number, date and
                        // currency.
                        if (dr?.Attachment?.EmbeddedDocumentBinaryObject != null)
                        {
                            var xsdType = dr.Attachment.EmbeddedDocumentBinaryObject;
                            var voucher = new VouchersClient();
                            multiVouchersClient.Add(voucher);

                            voucher._Content = ContentTypes.PurchaseInvoice;
                            voucher._PurchaseNumber = order._OrderNumber;
                            voucher._CreditorAccount = order._InvoiceAccount ?? order._DCAccount;
                            voucher._Amount = order._InvoiceAmount;
                            voucher._Invoice = order._InvoiceNumber;
                            voucher._DocumentDate = order._InvoiceDate;
                            voucher.Currency = order.Currency;

                            // MIME codes map to file extensions. Any code not listed becomes
                            // OIOUBL when its enum name contains "xml", and PDF otherwise.
                            switch (xsdType.mimeCode)
                            {
                                case BinaryObjectMimeCodeContentType.texthtml:
                                case BinaryObjectMimeCodeContentType.applicationhttp:
                                case BinaryObjectMimeCodeContentType.applicationvndhttphone:
                                case BinaryObjectMimeCodeContentType.applicationvndsealedmediasoftsealhtml:
                                case BinaryObjectMimeCodeContentType.messageshttp:
                                case BinaryObjectMimeCodeContentType.messagehttp:
                                    voucher.Fileextension = Common.FileextensionsTypes.HTML;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedxls: voucher.Fileextension = Common.FileextensionsTypes.XLS;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealeddoc: voucher.Fileextension = Common.FileextensionsTypes.DOC;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagejpeg:
                                case BinaryObjectMimeCodeContentType.videoJPEG: voucher.Fileextension = Common.FileextensionsTypes.JPEG;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagegif:
                                case BinaryObjectMimeCodeContentType.imagevndsealedmediasoftsealgif: voucher.Fileextension = Common.FileextensionsTypes.GIF;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagetiff:
                                case BinaryObjectMimeCodeContentType.imagetifffx: voucher.Fileextension = Common.FileextensionsTypes.TIFF;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagepng:
                                case BinaryObjectMimeCodeContentType.imagevndsealedpng: voucher.Fileextension = Common.FileextensionsTypes.PNG;
                                    break;
                                case BinaryObjectMimeCodeContentType.imageief: voucher.Fileextension = Common.FileextensionsTypes.IEF;
                                    break;
                                case BinaryObjectMimeCodeContentType.videoBMPEG:
                                case BinaryObjectMimeCodeContentType.imagevndwapwbmp: voucher.Fileextension = Common.FileextensionsTypes.BMP;
                                    break;
                                case BinaryObjectMimeCodeContentType.multipartformdata:
                                case BinaryObjectMimeCodeContentType.applicationrtf:
                                case BinaryObjectMimeCodeContentType.textrtf : voucher.Fileextension = Common.FileextensionsTypes.RTF;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedmht: voucher.Fileextension = Common.FileextensionsTypes.MHT;
                                    break;
                                case BinaryObjectMimeCodeContentType.textcsv: voucher.Fileextension = Common.FileextensionsTypes.CSV;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationzip: voucher.Fileextension = Common.FileextensionsTypes.ZIP;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedeml: voucher.Fileextension= FileextensionsTypes.EML;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndcontactcmsg: voucher.Fileextension = FileextensionsTypes.Vcard;
                                    break;
                                case BinaryObjectMimeCodeContentType.textdirectory:
                                case BinaryObjectMimeCodeContentType.applicationvndnoblenetdirectory:
                                case BinaryObjectMimeCodeContentType.applicationvndjapannetdirectoryservice: voucher.Fileextension = FileextensionsTypes.Employee;
                                    break;
                                default:
                                    if (xsdType.mimeCode.ToString().Contains("xml"))
                                    {
                                        voucher.Fileextension = FileextensionsTypes.OIOUBL;
                                    }
                                    else
                                    {
                                        voucher.Fileextension = FileextensionsTypes.PDF;
                                    }
                                    break;
                            }

                            // The voucher gets the raw embedded data and the reference id as its
                            // text. The reference's issue date, when present, replaces the invoice
                            // date copied above.
                            voucher._Data = xsdType.Value;
                            voucher._Text = dr.ID?.Value;
                            if (dr.IssueDate != null)
                                voucher._DocumentDate = dr.IssueDate.Value;
                        }
                    }
                    if (multiVouchersClient.Count > 0)
                    {
                        // All vouchers go in one insert. On success the order points to the first
                        // voucher's RowId; on failure the order is still returned, without a
                        // document reference.
                        var val = await api.Insert(multiVouchersClient);
                        if (val == ErrorCodes.Succes)
                            order._DocumentRef = multiVouchersClient[0].RowId;
                        else if (oneOrMultiple) global::System.Windows.MessageBox.Show(val.ToString());
                    }
                }
                return order;
            }
            else if (oioublXMLText.Contains("invoice"))
            {
                // The invoice branch repeats the credit-note branch step for step: deserialize,
                // require a supplier party, import, then store attachments as vouchers.
                XmlSerializer serializer = new XmlSerializer(typeof(InvoiceType));
                InvoiceType c = (InvoiceType)serializer.Deserialize(stream);
                if (c == null)
                {
                    if (oneOrMultiple) global::System.Windows.MessageBox.Show("The file is not a valid XSD schemas. For more information (validation info) use www.oioubl.net/validator/");
                    return null;
                }
                if (c.AccountingSupplierParty == null)
                    return null;

                var vouchers = c.AdditionalDocumentReference;
                // The invoice importer can return null, e.g. when the receiver does not match or
                // the creditor insert fails; no vouchers are stored then.
                var order = await ImportOIOUBLFileInvoice(c, creditorCache, api, oneOrMultiple);

                if (order != null && vouchers != null && vouchers.Length > 0)
                {
                    List<VouchersClient> multiVouchersClient = new List<VouchersClient>();
                    for (int i = 0; i < vouchers.Length; i++)
                    {
                        DocumentReferenceType dr = vouchers[i];
                        if (dr?.Attachment?.EmbeddedDocumentBinaryObject != null)
                        {
                            var xsdType = dr.Attachment.EmbeddedDocumentBinaryObject;
                            var voucher = new VouchersClient();
                            multiVouchersClient.Add(voucher);

                            voucher._Content = ContentTypes.PurchaseInvoice;
                            voucher._PurchaseNumber = order._OrderNumber;
                            voucher._CreditorAccount = order._InvoiceAccount ?? order._DCAccount;
                            voucher._Amount = order._InvoiceAmount;
                            voucher._Invoice = order._InvoiceNumber;
                            voucher._DocumentDate = order._InvoiceDate;
                            voucher.Currency = order.Currency;

                            switch (xsdType.mimeCode)
                            {
                                case BinaryObjectMimeCodeContentType.texthtml:
                                case BinaryObjectMimeCodeContentType.applicationhttp:
                                case BinaryObjectMimeCodeContentType.applicationvndhttphone:
                                case BinaryObjectMimeCodeContentType.applicationvndsealedmediasoftsealhtml:
                                case BinaryObjectMimeCodeContentType.messageshttp:
                                case BinaryObjectMimeCodeContentType.messagehttp:
                                    voucher.Fileextension = Common.FileextensionsTypes.HTML;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedxls: voucher.Fileextension = Common.FileextensionsTypes.XLS;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealeddoc: voucher.Fileextension = Common.FileextensionsTypes.DOC;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagejpeg:
                                case BinaryObjectMimeCodeContentType.videoJPEG: voucher.Fileextension = Common.FileextensionsTypes.JPEG;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagegif:
                                case BinaryObjectMimeCodeContentType.imagevndsealedmediasoftsealgif: voucher.Fileextension = Common.FileextensionsTypes.GIF;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagetiff:
                                case BinaryObjectMimeCodeContentType.imagetifffx: voucher.Fileextension = Common.FileextensionsTypes.TIFF;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagepng:
                                case BinaryObjectMimeCodeContentType.imagevndsealedpng: voucher.Fileextension = Common.FileextensionsTypes.PNG;
                                    break;
                                case BinaryObjectMimeCodeContentType.imageief: voucher.Fileextension = Common.FileextensionsTypes.IEF;
                                    break;
                                case BinaryObjectMimeCodeContentType.videoBMPEG:
                                case BinaryObjectMimeCodeContentType.imagevndwapwbmp: voucher.Fileextension = Common.FileextensionsTypes.BMP;
                                    break;
                                case BinaryObjectMimeCodeContentType.multipartformdata:
                                case BinaryObjectMimeCodeContentType.applicationrtf:
                                case BinaryObjectMimeCodeContentType.textrtf: voucher.Fileextension = Common.FileextensionsTypes.RTF;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedmht: voucher.Fileextension = Common.FileextensionsTypes.MHT;
                                    break;
                                case BinaryObjectMimeCodeContentType.textcsv: voucher.Fileextension = Common.FileextensionsTypes.CSV;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationzip: voucher.Fileextension = Common.FileextensionsTypes.ZIP;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedeml: voucher.Fileextension = FileextensionsTypes.EML;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndcontactcmsg: voucher.Fileextension = FileextensionsTypes.Vcard;
                                    break;
                                case BinaryObjectMimeCodeContentType.textdirectory:
                                case BinaryObjectMimeCodeContentType.applicationvndnoblenetdirectory:
                                case BinaryObjectMimeCodeContentType.applicationvndjapannetdirectoryservice:
                                    voucher.Fileextension = FileextensionsTypes.Employee;
                                    break;
                                default:
                                    if (xsdType.mimeCode.ToString().Contains("xml"))
                                    {
                                        voucher.Fileextension = FileextensionsTypes.OIOUBL;
                                    }
                                    else
                                    {
                                        voucher.Fileextension = FileextensionsTypes.PDF;
                                    }
                                    break;
                            }

                            voucher._Data = xsdType.Value;
                            voucher._Text = dr.ID?.Value;
                            if (dr.IssueDate != null)
                                voucher._DocumentDate = dr.IssueDate.Value;
                        }
                    }
                    if (multiVouchersClient.Count > 0)
                    {
                        var val = await api.Insert(multiVouchersClient);
                        if (val == ErrorCodes.Succes)
                            order._DocumentRef = multiVouchersClient[0].RowId;
                        else if (oneOrMultiple) global::System.Windows.MessageBox.Show(val.ToString());
                    }
                }
                return order;
            }
            else if (oioublXMLText.Contains("order"))
            {
                // The order branch has no supplier-party check here; the order importer reads the
                // seller supplier party instead.
                XmlSerializer serializer = new XmlSerializer(typeof(OrderTypeUBL));
                OrderTypeUBL order = (OrderTypeUBL)serializer.Deserialize(stream);
                if (order == null)
                {
                    if (oneOrMultiple) global::System.Windows.MessageBox.Show("The file is not a valid XSD schemas. For more information (validation info) use www.oioubl.net/validator/");
                    return null;
                }
                var vouchers = order.AdditionalDocumentReference;
                // Attachments on an imported order are stored as purchase-invoice vouchers, just
                // as for invoices.
                var importedOrder = await ImportOIOUBLFileOrder(order, creditorCache, api, oneOrMultiple);

                if (importedOrder != null && vouchers != null && vouchers.Length > 0)
                {
                    List<VouchersClient> multiVouchersClient = new List<VouchersClient>();
                    for (int i = 0; i < vouchers.Length; i++)
                    {
                        DocumentReferenceType dr = vouchers[i];
                        if (dr?.Attachment?.EmbeddedDocumentBinaryObject != null)
                        {
                            var xsdType = dr.Attachment.EmbeddedDocumentBinaryObject;
                            var voucher = new VouchersClient();
                            multiVouchersClient.Add(voucher);
                            voucher._Content = ContentTypes.PurchaseInvoice;
                            voucher._PurchaseNumber = importedOrder._OrderNumber;
                            voucher._CreditorAccount = importedOrder._InvoiceAccount ?? importedOrder._DCAccount;
                            voucher._Amount = importedOrder._InvoiceAmount;
                            voucher._Invoice = importedOrder._InvoiceNumber;
                            voucher._DocumentDate = importedOrder._InvoiceDate;
                            voucher.Currency = importedOrder.Currency;

                            switch (xsdType.mimeCode)
                            {
                                case BinaryObjectMimeCodeContentType.texthtml:
                                case BinaryObjectMimeCodeContentType.applicationhttp:
                                case BinaryObjectMimeCodeContentType.applicationvndhttphone:
                                case BinaryObjectMimeCodeContentType.applicationvndsealedmediasoftsealhtml:
                                case BinaryObjectMimeCodeContentType.messageshttp:
                                case BinaryObjectMimeCodeContentType.messagehttp:
                                    voucher.Fileextension = Common.FileextensionsTypes.HTML;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedxls: voucher.Fileextension = Common.FileextensionsTypes.XLS;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealeddoc: voucher.Fileextension = Common.FileextensionsTypes.DOC;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagejpeg:
                                case BinaryObjectMimeCodeContentType.videoJPEG: voucher.Fileextension = Common.FileextensionsTypes.JPEG;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagegif:
                                case BinaryObjectMimeCodeContentType.imagevndsealedmediasoftsealgif: voucher.Fileextension = Common.FileextensionsTypes.GIF;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagetiff:
                                case BinaryObjectMimeCodeContentType.imagetifffx: voucher.Fileextension = Common.FileextensionsTypes.TIFF;
                                    break;
                                case BinaryObjectMimeCodeContentType.imagepng:
                                case BinaryObjectMimeCodeContentType.imagevndsealedpng: voucher.Fileextension = Common.FileextensionsTypes.PNG;
                                    break;
                                case BinaryObjectMimeCodeContentType.imageief: voucher.Fileextension = Common.FileextensionsTypes.IEF;
                                    break;
                                case BinaryObjectMimeCodeContentType.videoBMPEG:
                                case BinaryObjectMimeCodeContentType.imagevndwapwbmp: voucher.Fileextension = Common.FileextensionsTypes.BMP;
                                    break;
                                case BinaryObjectMimeCodeContentType.multipartformdata:
                                case BinaryObjectMimeCodeContentType.applicationrtf:
                                case BinaryObjectMimeCodeContentType.textrtf: voucher.Fileextension = Common.FileextensionsTypes.RTF;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedmht: voucher.Fileextension = Common.FileextensionsTypes.MHT;
                                    break;
                                case BinaryObjectMimeCodeContentType.textcsv: voucher.Fileextension = Common.FileextensionsTypes.CSV;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationzip: voucher.Fileextension = Common.FileextensionsTypes.ZIP;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndsealedeml: voucher.Fileextension = FileextensionsTypes.EML;
                                    break;
                                case BinaryObjectMimeCodeContentType.applicationvndcontactcmsg: voucher.Fileextension = FileextensionsTypes.Vcard;
                                    break;
                                case BinaryObjectMimeCodeContentType.textdirectory:
                                case BinaryObjectMimeCodeContentType.applicationvndnoblenetdirectory:
                                case BinaryObjectMimeCodeContentType.applicationvndjapannetdirectoryservice:
                                    voucher.Fileextension = FileextensionsTypes.Employee;
                                    break;
                                default:
                                    if (xsdType.mimeCode.ToString().Contains("xml"))
                                    {
                                        voucher.Fileextension = FileextensionsTypes.OIOUBL;
                                    }
                                    else
                                    {
                                        voucher.Fileextension = FileextensionsTypes.PDF;
                                    }
                                    break;
                            }

                            voucher._Data = xsdType.Value;
                            voucher._Text = dr.ID?.Value;
                            if (dr.IssueDate != null)
                                voucher._DocumentDate = dr.IssueDate.Value;
                        }
                    }
                    if (multiVouchersClient.Count > 0)
                    {
                        var val = await api.Insert(multiVouchersClient);
                        if (val == ErrorCodes.Succes)
                            importedOrder._DocumentRef = multiVouchersClient[0].RowId;
                        else if (oneOrMultiple)
                            global::System.Windows.MessageBox.Show(val.ToString());
                    }
                }
                return importedOrder;
            }
            // Text that contains none of the three markers is rejected.
            if (oneOrMultiple) global::System.Windows.MessageBox.Show("Torlatec kan kun læse kredit nota, faktura og ordre.");
            return null;
        }

        /// <summary>
        /// Builds a creditor order from a credit note. It checks the receiving endpoint, finds or
        /// inserts the creditor, copies the header, discount or fee and delivery data, then maps
        /// each line with a negated quantity. Unlike the invoice and order importers, it inserts a
        /// new creditor at once and reads no payment means.
        /// </summary>
        private static async Task<CreditorOrderClient> ImportOIOUBLFileCreditNote(CreditNoteType creditNoteXml, Torlatec.Common.SQLCache creditorCache, CrudAPI api, bool oneOrMultiple)
        {
            var orderLines = new List<CreditorOrderLineClient>();
            var creditorOrder = new CreditorOrderClient();
            Creditor creditor = null;
            double orderFee = 0;
            string orderFeeText = null;
            // The string-keyed records of the creditor cache; every creditor search below runs in
            // memory over this array.
            var creditors = creditorCache.GetKeyStrRecords as Creditor[];

            /*
             * Check if endpoint id is company id
             */
            EndpointIDType receiverPartyId =
            creditNoteXml.AccountingCustomerParty == null || creditNoteXml.AccountingCustomerParty.Party == null ? null : creditNoteXml.AccountingCustomerParty?.Party?.EndpointID;
            var company = api.CompanyEntity;

            // Receiver check: a scheme containing "gln" (in any case) must equal the company GLN
            // exactly, and one containing "duns" the company DUNS. Any other scheme is compared
            // with the company Id, first as text and then as digits only, so "DK12345678" matches
            // an Id of "12345678". With no endpoint, or with another scheme and no company Id, the
            // check is skipped. A mismatch returns null.
            if (receiverPartyId != null)
            {
                if (receiverPartyId.schemeID.ToLower().Contains("gln"))
                {
                    if (receiverPartyId.Value != company._GLN)
                    {
                        if (oneOrMultiple)
                        {
                            var str = String.Concat("Receiver EndPointID GLN: ", receiverPartyId.Value, " is unknown");
                            global::System.Windows.MessageBox.Show(str);
                        }
                        return null;
                    }
                }
                else if (receiverPartyId.schemeID.ToLower().Contains("duns"))
                {
                    if (receiverPartyId.Value != company._Duns)
                    {
                        if (oneOrMultiple)
                        {
                            var str = String.Concat("Receiver EndPointID DUNS: ", receiverPartyId.Value, " is unknown");
                            global::System.Windows.MessageBox.Show(str);
                        }
                        return null;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(company._Id))
                {
                    if (receiverPartyId.Value != company._Id && receiverPartyId.Value != company._Id)
                    {
                        var compPrt = Regex.Replace(receiverPartyId.Value, "[^0-9]", "");
                        var filePrt = Regex.Replace(company._Id, "[^0-9]", "");
                        if (filePrt != compPrt)
                        {
                            if (oneOrMultiple)
                            {
                                var str = String.Concat("Receiver EndPointID DK:CVR: ", receiverPartyId.Value, " is unknown");
                                global::System.Windows.MessageBox.Show(str);
                            }
                            return null;
                        }
                    }
                }
            }

            /*
             * Try to find the creditor, check first on our account, then GLN, CVR and account
             */
            EndpointIDType creditorGLNNum =
            creditNoteXml.AccountingSupplierParty == null || creditNoteXml.AccountingSupplierParty.Party == null ? null : creditNoteXml.AccountingSupplierParty?.Party?.EndpointID;
            // The supplier CVR is used only when its scheme is exactly "DK:CVR"; otherwise the
            // placeholder "NotFound" is kept. The GLN is used only when the endpoint scheme is
            // exactly "GLN".
            CompanyIDType creditorCVRNum =
            creditNoteXml.AccountingSupplierParty == null || creditNoteXml.AccountingSupplierParty.Party == null ? null : creditNoteXml.AccountingSupplierParty?.Party?.PartyLegalEntity[0]?.CompanyID;
            var creditorCVRNumber = creditorCVRNum?.schemeID == "DK:CVR" ? creditorCVRNum.Value : "NotFound";
            var creditorGLN = creditorGLNNum?.schemeID == "GLN" ? creditorGLNNum.Value : null;

            var ourAccount = creditNoteXml.AccountingSupplierParty.CustomerAssignedAccountID == null ? null : creditNoteXml.AccountingSupplierParty.CustomerAssignedAccountID;
            var ourAccountId = ourAccount?.Value;

            // Creditor search order: the supplier-assigned our-account number, then an EAN equal
            // to the GLN, then the legal id compared with digits and dots only, then an account
            // equal to the uncleaned CVR text. At each step the first record found wins.
            if (ourAccountId != null)
                creditor = creditors.Where(s => s._OurAccount == ourAccountId).FirstOrDefault();

            if (creditor == null && creditorGLN != null)
                creditor = creditors.Where(s => s._EAN == creditorGLN).FirstOrDefault();

            var creditorCVRNumClean = creditorCVRNumber ?? string.Empty;
            // Keeps digits and dots, e.g. "DK12345678" gives "12345678". With the placeholder the
            // result is empty, so the legal-id step is skipped and the account step looks for
            // "NotFound".
            creditorCVRNumber = Regex.Replace(creditorCVRNumClean, "[^0-9.]", "");

            if (creditor == null && creditorCVRNumber != string.Empty)
                creditor = creditors.Where(s => Regex.Replace(s._LegalIdent ?? string.Empty, "[^0-9.]", "") == creditorCVRNumber).FirstOrDefault();

            if (creditor == null)
                creditor = creditors.Where(s => s._Account == creditorCVRNumClean).FirstOrDefault();

            /*
             * Invoice header and delivery data
             */
            creditorOrder._InvoiceDate = creditNoteXml.IssueDate.Value;
            creditorOrder._InvoiceNumber = creditNoteXml.ID?.Value;
            // A missing currency code gives 0; Enum.Parse throws for a code that is not a
            // Currencies member.
            creditorOrder._Currency = creditNoteXml.DocumentCurrencyCode == null ?
                0 : (Currencies)Enum.Parse(typeof(Currencies), creditNoteXml.DocumentCurrencyCode?.Value);
            // For credit notes the order reference's issue date is stored as the delivery date,
            // and MinValue when it is absent.
            creditorOrder._DeliveryDate = creditNoteXml.OrderReference == null || creditNoteXml.OrderReference.IssueDate == null
                ? DateTime.MinValue
                : creditNoteXml.OrderReference.IssueDate.Value;
            // The sales order id is cut to digits and dots, e.g. "SO-1042" gives "1042". "0" or no
            // order reference gives empty.
            var clearedOrderNumber = creditNoteXml.OrderReference != null
                ? creditNoteXml.OrderReference?.SalesOrderID?.Value != "0"
                    ? Regex.Replace(creditNoteXml.OrderReference?.SalesOrderID?.Value ?? string.Empty, "[^0-9.]", "")
                    : string.Empty
                : string.Empty;
            // Your-reference is the supplier contact id when it has at least three characters,
            // otherwise the cleaned sales order id.
            var contactPersonID = creditNoteXml.AccountingSupplierParty?.Party?.Contact != null && !string.IsNullOrWhiteSpace(creditNoteXml.AccountingSupplierParty?.Party?.Contact?.ID?.Value) && creditNoteXml.AccountingSupplierParty?.Party?.Contact?.ID?.Value.Length >= 3
                ? creditNoteXml.AccountingSupplierParty?.Party?.Contact?.ID?.Value
                : clearedOrderNumber;
            creditorOrder._YourRef = contactPersonID;
            creditorOrder._Remark = creditNoteXml.Note == null || creditNoteXml.Note.Length == 0 ? string.Empty : creditNoteXml.Note[0]?.Value;
            // Requisition from the order reference id; our-reference from the customer contact id,
            // empty when blank.
            creditorOrder._Requisition = creditNoteXml.OrderReference == null ? string.Empty : creditNoteXml.OrderReference?.ID?.Value;
            creditorOrder._OurRef = creditNoteXml.AccountingCustomerParty?.Party?.Contact != null && !string.IsNullOrWhiteSpace(creditNoteXml.AccountingCustomerParty?.Party?.Contact?.ID?.Value) ? creditNoteXml.AccountingCustomerParty?.Party?.Contact?.ID?.Value : string.Empty;

            /*
             * Order fee or header discount
             */
            if (creditNoteXml.AllowanceCharge != null)
            {
                // Only the first header allowance or charge is read. A charge becomes an extra fee
                // line with its amount and reason. An allowance becomes the end-discount
                // percentage from its multiplier, e.g. 0.05 gives 5.
                var taxType = creditNoteXml.AllowanceCharge[0];
                if (taxType.ChargeIndicator.Value)
                {
                    // In case of Good order tax
                    orderFee = Convert.ToDouble(creditNoteXml.AllowanceCharge[0]?.Amount?.Value);
                    orderFeeText = creditNoteXml.AllowanceCharge[0]?.AllowanceChargeReason?.Value;
                }
                else
                {
                    /*
                    * In case of header discounts 
                    */
                    creditorOrder._EndDiscountPct = Convert.ToDouble(creditNoteXml.AllowanceCharge[0]?.MultiplierFactorNumeric?.Value) * 100;
                }
            }

            // This method has set no delivery fields yet, so a known creditor's delivery address
            // is copied first. The customer party's address is used only if the result is still
            // blank.
            if (creditor != null && string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1 + creditorOrder._DeliveryZipCode + creditorOrder._DeliveryZipCode))
            {
                creditorOrder._DeliveryName = creditor._DeliveryName;
                creditorOrder._DeliveryAddress1 = creditor._DeliveryAddress1;
                creditorOrder._DeliveryAddress2 = creditor._DeliveryAddress2;
                creditorOrder._DeliveryAddress3 = creditor._DeliveryAddress3;
                creditorOrder._DeliveryCity = creditor._DeliveryCity;
                creditorOrder._DeliveryZipCode = creditor._DeliveryZipCode;
                creditorOrder._DeliveryCountry = creditor._DeliveryCountry;
            }

            if (creditNoteXml.AccountingCustomerParty != null && creditNoteXml.AccountingCustomerParty.Party?.PostalAddress != null && string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1 + creditorOrder._DeliveryZipCode + creditorOrder._DeliveryZipCode))
            {
                var adress = creditNoteXml.AccountingCustomerParty?.Party?.PostalAddress;
                // The delivery name is the first customer party name, empty when there is none.
                creditorOrder._DeliveryName = creditNoteXml.AccountingCustomerParty?.Party?.PartyName != null && creditNoteXml.AccountingCustomerParty?.Party?.PartyName.Length > 0 ? creditNoteXml.AccountingCustomerParty?.Party?.PartyName[0]?.Name?.Value : string.Empty;

                // Street address: building number and street joined with a space, e.g. "12" and
                // "High St" give "12 High St", or the street alone. If that stays blank and
                // address lines exist, up to three lines fill the three address fields. Otherwise
                // city and postal zone are taken, so line-based and city/zip addresses are never
                // filled together.
                if (!string.IsNullOrWhiteSpace(adress.StreetName?.Value) && !string.IsNullOrWhiteSpace(adress.BuildingNumber?.Value))
                    creditorOrder._DeliveryAddress1 = adress.BuildingNumber?.Value + " " + adress.StreetName?.Value;
                else if (!string.IsNullOrWhiteSpace(adress.StreetName?.Value))
                    creditorOrder._DeliveryAddress1 = adress.StreetName?.Value;

                if (string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1) && adress.AddressLine != null && adress.AddressLine.Length > 0)
                {
                    creditorOrder._DeliveryAddress1 = adress.AddressLine.Length >= 1 && adress.AddressLine[0]?.Line != null ? adress.AddressLine[0]?.Line.Value : "";
                    creditorOrder._DeliveryAddress2 = adress.AddressLine.Length >= 2 && adress.AddressLine[1]?.Line != null ? adress.AddressLine[1]?.Line.Value : "";
                    creditorOrder._DeliveryAddress3 = adress.AddressLine.Length >= 3 && adress.AddressLine[2]?.Line != null ? adress.AddressLine[2]?.Line.Value : "";
                }
                else
                {
                    creditorOrder._DeliveryCity = adress.CityName?.Value;
                    creditorOrder._DeliveryZipCode = adress.PostalZone?.Value;
                }

                var country = adress.Country;

                if (country != null)
                {
                    // The ISO code is parsed in upper case and its numeric value is used as the
                    // CountryCode. Enum.Parse throws for an unknown code, and no country gives 0.
                    var country_iso = (CountryISOCode)Enum.Parse(typeof(CountryISOCode), country.IdentificationCode.Value.ToUpper());
                    creditorOrder._DeliveryCountry = (CountryCode)(byte)country_iso;
                }
                else
                {
                    creditorOrder._DeliveryCountry = 0;
                }
            }

            /*
             * Primary create a new creditor if creditor does not exist
             */
            if (creditor == null)
            {
                // New creditor from the supplier party. Account and legal id both get the cleaned
                // CVR, which is empty when there was none. It also gets our account, the GLN as
                // EAN, name, contact details and an address built as for delivery.
                creditor = new CreditorClient();
                var supplierParty = creditNoteXml.AccountingSupplierParty;

                creditor._Account = creditorCVRNumber;
                creditor._OurAccount = ourAccountId;
                creditor._EAN = creditorGLN;
                creditor._Name = supplierParty.Party?.PartyName != null && supplierParty.Party?.PartyName.Length > 0 ? supplierParty.Party?.PartyName[0]?.Name?.Value : string.Empty;
                creditor._ContactPerson = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.Name?.Value;
                creditor._ContactEmail = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.ElectronicMail?.Value;
                creditor._Phone = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.Telephone?.Value;

                if (supplierParty.Party?.PostalAddress != null && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.StreetName?.Value) && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.BuildingNumber?.Value))
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.BuildingNumber?.Value + " " + supplierParty.Party?.PostalAddress?.StreetName?.Value;
                else if (supplierParty.Party?.PostalAddress != null && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.StreetName?.Value))
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.StreetName?.Value;

                if (string.IsNullOrWhiteSpace(creditor._Address1) && supplierParty.Party?.PostalAddress?.AddressLine != null && supplierParty.Party?.PostalAddress?.AddressLine.Length > 0)
                {
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 1 && supplierParty.Party?.PostalAddress?.AddressLine[0]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[0]?.Line.Value : "";
                    creditor._Address2 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 2 && supplierParty.Party?.PostalAddress?.AddressLine[1]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[1]?.Line.Value : "";
                    creditor._Address3 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 3 && supplierParty.Party?.PostalAddress?.AddressLine[2]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[2]?.Line.Value : "";
                }
                else if (supplierParty.Party?.PostalAddress != null)
                {
                    creditor._City = supplierParty.Party?.PostalAddress?.CityName?.Value;
                    creditor._ZipCode = supplierParty.Party?.PostalAddress?.PostalZone?.Value;
                }

                creditor._Currency = creditNoteXml.DocumentCurrencyCode == null ? 0 : (Currencies)Enum.Parse(typeof(Currencies), creditNoteXml.DocumentCurrencyCode?.Value);

                var countryStr = supplierParty.Party?.PostalAddress != null && supplierParty.Party?.PostalAddress.Country != null ? supplierParty.Party?.PostalAddress?.Country?.IdentificationCode?.Value : null;

                // The country is Denmark when the code is missing or is not a CountryISOCode name
                // (compared without case).
                var country = CountryCode.Denmark;
                if (Enum.TryParse(countryStr, true, out CountryISOCode country_iso))
                    country = (CountryCode)(byte)country_iso;

                creditor._Country = country;
                creditor._LegalIdent = creditorCVRNumber;
                // For a credit note the new creditor is inserted at once; a failed insert stops
                // the import with null.
                var val = await api.Insert(creditor);

                if (val != ErrorCodes.Succes)
                {
                    if (oneOrMultiple) global::System.Windows.MessageBox.Show(val.ToString());
                    return null;
                }

                creditorOrder._DCAccount = creditor._Account;
            }
            else
            {
                creditorOrder._DCAccount = creditor._Account;
            }


            // The item and item-text tables are loaded on the first line that carries any item
            // identifier and reused for later lines. An empty result is queried again on the next
            // such line.
            InvItemClient[] items = null;
            InvItemTextClient[] itemText = null;
            foreach (CreditNoteLineType invoiceLine in creditNoteXml.CreditNoteLine)
            {
                CreditorOrderLineClient orderLine = new CreditorOrderLineClient();
                var buyersItemIdentification =
                    invoiceLine.Item != null && invoiceLine.Item?.BuyersItemIdentification?.ID?.Value != null
                    ? invoiceLine.Item?.BuyersItemIdentification?.ID?.Value
                    : string.Empty;
                var sellersItemIdentification =
                    invoiceLine.Item != null && invoiceLine.Item?.SellersItemIdentification?.ID?.Value != null
                    ? invoiceLine.Item?.SellersItemIdentification?.ID?.Value
                    : string.Empty;
                var standardItemIdentification =
                    invoiceLine.Item != null && invoiceLine.Item?.StandardItemIdentification?.ID?.Value != null
                    ? invoiceLine.Item?.StandardItemIdentification?.ID?.Value
                    : string.Empty;

                if (!string.IsNullOrWhiteSpace(buyersItemIdentification) || !string.IsNullOrWhiteSpace(sellersItemIdentification) || !string.IsNullOrWhiteSpace(standardItemIdentification))
                {

                    if (items == null || items.Length == 0)
                        items = await api.Query<InvItemClient>();
                    // Each item is tested against all three ids before the next item, so the first
                    // item in table order wins if its number equals the buyer id, its EAN the
                    // standard id, or its number the seller id. A standard-id match also records
                    // the EAN.
                    foreach (var item in items)
                    {
                        if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && buyersItemIdentification == item._Item)
                        {
                            orderLine._Item = item._Item;
                            break;
                        }
                        else if (!string.IsNullOrWhiteSpace(standardItemIdentification) && standardItemIdentification == item._EAN)
                        {
                            orderLine._Item = item._Item;
                            orderLine._EAN = standardItemIdentification;
                            break;
                        }
                        else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && sellersItemIdentification == item._Item)
                        {
                            orderLine._Item = item._Item;
                            break;
                        }
                    }

                    // Item texts are searched only for a creditor with an item name group and only
                    // when no item matched. For each text the text number, EAN and item number are
                    // tried in the order shown.
                    if (!string.IsNullOrWhiteSpace(creditor._ItemNameGroup) && string.IsNullOrWhiteSpace(orderLine._Item))
                    {
                        if (itemText == null || itemText.Length == 0)
                            itemText = await api.Query<InvItemTextClient>();

                        foreach (var item in itemText)
                        {
                            if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && item._Number == buyersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(standardItemIdentification) && item._EAN == standardItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                orderLine._EAN = standardItemIdentification;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && item._Number == sellersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && item._Item == buyersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && item._Item == sellersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                        }
                    }
                }

                // A line with no item match gets a marker prefix, and the description is appended
                // to it.
                if (string.IsNullOrWhiteSpace(orderLine._Item))
                    orderLine._Text = "<ITEM NOT FOUND> ";

                // Text rule: with a description and non-blank text, text plus description; with a
                // description and blank text, the description; without a description, the text is
                // kept, or empty when blank. E.g. an unmatched line described "Bolt M8" becomes
                // "<ITEM NOT FOUND> Bolt M8"; a matched line with no description gets empty text.
                orderLine._Text = invoiceLine.Item?.Description != null && invoiceLine.Item?.Description.Length != 0 || string.IsNullOrWhiteSpace(orderLine._Text) ?
                                  invoiceLine.Item?.Description != null && invoiceLine.Item?.Description.Length != 0 && !string.IsNullOrWhiteSpace(orderLine._Text) ?
                                  orderLine._Text + invoiceLine.Item?.Description[0]?.Value :
                                  invoiceLine.Item?.Description != null && invoiceLine.Item?.Description.Length != 0 ?
                                  invoiceLine.Item?.Description[0]?.Value : string.Empty : orderLine._Text;

                // A description of "na", in any case, is replaced with a fixed sentence.
                if (orderLine._Text.ToLower() == "na")
                    orderLine._Text = "No item description is given";
                orderLine._OrderNumber = creditorOrder._OrderNumber;
                // The credited quantity, or else the pack quantity, is negated, e.g. 3 becomes -3;
                // with neither the quantity is 0.
                orderLine._Qty = (invoiceLine.CreditedQuantity != null ? (Convert.ToDouble(invoiceLine.CreditedQuantity?.Value) * -1.0D)
                    : invoiceLine.Item == null || invoiceLine.Item?.PackQuantity == null ? 0.0D
                    : Convert.ToDouble(invoiceLine.Item?.PackQuantity?.Value) * -1.0D);
                // The price comes from PriceAmount or is 0; the line currency is parsed from its
                // currency id, as for the header.
                orderLine._Price = invoiceLine.Price != null && invoiceLine.Price.PriceAmount != null ? Convert.ToDouble(invoiceLine?.Price?.PriceAmount?.Value) : 0.0D;
                orderLine._Currency = invoiceLine.Price == null || invoiceLine.Price.PriceAmount == null ? 0 : (Currencies)Enum.Parse(typeof(Currencies), invoiceLine?.Price?.PriceAmount?.currencyID.ToString());
                orderLine._Note = invoiceLine.Note != null ? invoiceLine.Note?.Value : string.Empty;
                // The line discount percentage is the first price allowance's multiplier times
                // 100, e.g. 0.1 gives 10.
                orderLine._DiscountPct = invoiceLine.Price != null && invoiceLine.Price?.AllowanceCharge != null && invoiceLine.Price?.AllowanceCharge.Length != 0 ?
                    Convert.ToDouble(invoiceLine.Price?.AllowanceCharge[0].MultiplierFactorNumeric?.Value) * 100 : 0.0D;

                orderLines.Add(orderLine);
            }

            if (orderFee != 0)
            {
                // The header charge becomes a fee line with quantity -1 on credit notes; the
                // invoice and order importers use +1.
                var fee = new CreditorOrderLineClient();
                fee._OrderNumber = creditorOrder._OrderNumber;
                fee._Text = orderFeeText ?? "Fee";
                fee._Price = orderFee;
                fee._Qty = -1.0D;
                orderLines.Add(fee);
            }

            creditorOrder.Lines = orderLines;
            return creditorOrder;
        }

        /// <summary>
        /// Invoice version of the credit-note importer, with the same receiver check, creditor
        /// search and line mapping. It also reads the cash discount, the delivery location and the
        /// payment means. A new creditor is inserted only after the payment data has been worked
        /// out, and the payment found is stored on the creditor when it has none.
        /// </summary>
        private static async Task<CreditorOrderClient> ImportOIOUBLFileInvoice(InvoiceType invoiceXml, Torlatec.Common.SQLCache creditorCache, CrudAPI api, bool oneOrMultiple)
        {
            var orderLines = new List<CreditorOrderLineClient>();
            var creditorOrder = new CreditorOrderClient();
            Creditor creditor = null;
            double orderFee = 0;
            string orderFeeText = null;
            var creditors = creditorCache.GetKeyStrRecords as Creditor[];

            /*
             * Check if endpoint id is company id
             */
            EndpointIDType receiverPartyId =
            invoiceXml.AccountingCustomerParty == null || invoiceXml.AccountingCustomerParty.Party == null ? null : invoiceXml.AccountingCustomerParty?.Party?.EndpointID;
            var company = api.CompanyEntity;

            // Same receiver rules as for credit notes, except the text comparison with the company
            // Id is made once; a mismatch returns null.
            if (receiverPartyId != null)
            {
                if (receiverPartyId.schemeID.ToLower().Contains("gln"))
                {
                    if (receiverPartyId.Value != company._GLN)
                    {
                        if (oneOrMultiple)
                        {
                            var str = String.Concat("Receiver EndPointID GLN: ", receiverPartyId.Value, " is unknown");
                            global::System.Windows.MessageBox.Show(str);
                        }
                        return null;
                    }
                }
                else if (receiverPartyId.schemeID.ToLower().Contains("duns"))
                {
                    if (receiverPartyId.Value != company._Duns)
                    {
                        if (oneOrMultiple)
                        {
                            var str = String.Concat("Receiver EndPointID DUNS: ", receiverPartyId.Value, " is unknown");
                            global::System.Windows.MessageBox.Show(str);
                        }
                        return null;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(company._Id))
                {
                    if (receiverPartyId.Value != company._Id)
                    {
                        var compPrt = Regex.Replace(receiverPartyId.Value, "[^0-9]", "");
                        var filePrt = Regex.Replace(company._Id, "[^0-9]", "");
                        if (filePrt != compPrt)
                        {
                            if (oneOrMultiple)
                            {
                                var str = String.Concat("Receiver EndPointID DK:CVR: ", receiverPartyId.Value, " is unknown");
                                global::System.Windows.MessageBox.Show(str);
                            }
                            return null;
                        }
                    }
                }
            }

            /*
             * Try to find the creditor, check first on our account, then GLN, CVR and account
             */
            EndpointIDType creditorGLNNum =
            invoiceXml.AccountingSupplierParty == null || invoiceXml.AccountingSupplierParty.Party == null ? null : invoiceXml.AccountingSupplierParty?.Party?.EndpointID;
            CompanyIDType creditorCVRNum =
            invoiceXml.AccountingSupplierParty == null || invoiceXml.AccountingSupplierParty.Party == null ? null : invoiceXml.AccountingSupplierParty?.Party?.PartyLegalEntity[0]?.CompanyID;
            var creditorCVRNumber = creditorCVRNum?.schemeID == "DK:CVR" ? creditorCVRNum.Value : "NotFound";
            var creditorGLN = creditorGLNNum?.schemeID == "GLN" ? creditorGLNNum.Value : null;

            var ourAccount = invoiceXml.AccountingSupplierParty.CustomerAssignedAccountID == null ? null : invoiceXml.AccountingSupplierParty.CustomerAssignedAccountID;
            var ourAccountId = ourAccount?.Value;

            // The creditor search follows the credit-note importer step for step, including the
            // "NotFound" placeholder when the CVR scheme is not DK:CVR.
            if (ourAccountId != null)
                creditor = creditors.Where(s => s._OurAccount == ourAccountId).FirstOrDefault();
            if (creditor == null && creditorGLN != null)
                creditor = creditors.Where(s => s._EAN == creditorGLN).FirstOrDefault();

            var creditorCVRNumClean = creditorCVRNumber ?? string.Empty;
            creditorCVRNumber = Regex.Replace(creditorCVRNumClean, "[^0-9.]", "");

            if (creditor == null && creditorCVRNumber != string.Empty)
                creditor = creditors.Where(s => Regex.Replace(s._LegalIdent ?? string.Empty, "[^0-9.]", "") == creditorCVRNumber).FirstOrDefault();

            if (creditor == null)
                creditor = creditors.Where(s => s._Account == creditorCVRNumClean).FirstOrDefault();

            creditorOrder._InvoiceDate = invoiceXml.IssueDate.Value;
            creditorOrder._InvoiceNumber = invoiceXml.ID?.Value;
            creditorOrder._Currency = invoiceXml.DocumentCurrencyCode == null ?
                0 : (Currencies)Enum.Parse(typeof(Currencies), invoiceXml.DocumentCurrencyCode?.Value);
            var clearedOrderNumber = invoiceXml.OrderReference != null ?
                invoiceXml.OrderReference?.SalesOrderID?.Value != "0" ?
                Regex.Replace(invoiceXml.OrderReference?.SalesOrderID?.Value ?? string.Empty, "[^0-9.]", "") : string.Empty : string.Empty;
            var contactPersonID =
                invoiceXml.AccountingSupplierParty?.Party?.Contact != null && !string.IsNullOrWhiteSpace(invoiceXml.AccountingSupplierParty?.Party?.Contact?.ID?.Value) && invoiceXml.AccountingSupplierParty?.Party?.Contact?.ID?.Value.Length >= 3
                ? invoiceXml.AccountingSupplierParty?.Party?.Contact?.ID?.Value : clearedOrderNumber;
            creditorOrder._YourRef = contactPersonID;
            creditorOrder._Remark = invoiceXml.Note == null || invoiceXml.Note.Length == 0 ? string.Empty : invoiceXml.Note[0]?.Value;
            creditorOrder._Requisition = invoiceXml.OrderReference == null ? string.Empty : invoiceXml.OrderReference?.ID?.Value;
            creditorOrder._OurRef = invoiceXml.AccountingCustomerParty?.Party?.Contact != null && !string.IsNullOrWhiteSpace(invoiceXml.AccountingCustomerParty?.Party?.Contact?.ID?.Value) ? invoiceXml.AccountingCustomerParty?.Party?.Contact?.ID?.Value : string.Empty;

            if (invoiceXml.AllowanceCharge != null)
            {
                var taxType = invoiceXml.AllowanceCharge[0];
                if (taxType.ChargeIndicator.Value)
                {
                    // In case of Good order tax
                    orderFee = Convert.ToDouble(invoiceXml.AllowanceCharge[0]?.Amount?.Value);
                    orderFeeText = invoiceXml.AllowanceCharge[0]?.AllowanceChargeReason?.Value;
                }
                else
                {
                    /*
                    * In case of header discounts 
                    */
                    creditorOrder._EndDiscountPct = Convert.ToDouble(invoiceXml.AllowanceCharge[0]?.MultiplierFactorNumeric?.Value) * 100;
                }
            }

            // The cash discount date is the first payment terms' settlement period end date, and
            // MinValue otherwise.
            creditorOrder._CashDiscountDate = Convert.ToDateTime(invoiceXml.PaymentTerms != null && invoiceXml.PaymentTerms.Length != 0 && invoiceXml.PaymentTerms[0]?.SettlementPeriod != null ? invoiceXml.PaymentTerms[0]?.SettlementPeriod?.EndDate?.Value : DateTime.MinValue);
            // Cash discount = terms amount × settlement discount % / 100, e.g. 1000 at 2 gives 20.
            // Without a percentage it is 0.
            var cashDiscount = invoiceXml.PaymentTerms != null && invoiceXml.PaymentTerms.Length != 0 && invoiceXml.PaymentTerms[0]?.SettlementDiscountPercent != null ? invoiceXml.PaymentTerms[0]?.Amount?.Value * (invoiceXml.PaymentTerms[0]?.SettlementDiscountPercent.Value / (decimal)100) : 0;
            creditorOrder.CashDiscount = (double)(cashDiscount ?? 0);
            if (invoiceXml.Delivery != null)
            {
                // Only the first delivery's location is read. Its id names the delivery, else the
                // address's mark-attention, else empty. The address is filled as for the customer
                // address.
                var deliveryLocation = invoiceXml.Delivery[0]?.DeliveryLocation;
                if (deliveryLocation != null)
                {
                    creditorOrder._DeliveryName = deliveryLocation.ID != null ? deliveryLocation.ID?.Value : deliveryLocation.Address != null && deliveryLocation.Address.MarkAttention != null ? deliveryLocation.Address.MarkAttention.Value : string.Empty;
                    if (deliveryLocation.Address != null && !string.IsNullOrWhiteSpace(deliveryLocation.Address?.StreetName?.Value) && !string.IsNullOrWhiteSpace(deliveryLocation.Address?.BuildingNumber?.Value))
                        creditorOrder._DeliveryAddress1 = deliveryLocation.Address?.BuildingNumber?.Value + " " + deliveryLocation.Address?.StreetName?.Value;
                    else if (deliveryLocation.Address != null && !string.IsNullOrWhiteSpace(deliveryLocation.Address?.StreetName?.Value))
                        creditorOrder._DeliveryAddress1 = deliveryLocation.Address?.StreetName?.Value;

                    if (string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1) && deliveryLocation.Address?.AddressLine != null && deliveryLocation.Address?.AddressLine.Length > 0)
                    {
                        creditorOrder._DeliveryAddress1 = deliveryLocation.Address?.AddressLine.Length >= 1 && deliveryLocation.Address?.AddressLine[0]?.Line != null ? deliveryLocation.Address?.AddressLine[0]?.Line.Value : "";
                        creditorOrder._DeliveryAddress2 = deliveryLocation.Address?.AddressLine.Length >= 2 && deliveryLocation.Address?.AddressLine[1]?.Line != null ? deliveryLocation.Address?.AddressLine[1]?.Line.Value : "";
                        creditorOrder._DeliveryAddress3 = deliveryLocation.Address?.AddressLine.Length >= 3 && deliveryLocation.Address?.AddressLine[2]?.Line != null ? deliveryLocation.Address?.AddressLine[2]?.Line.Value : "";
                    }
                    else
                    {
                        creditorOrder._DeliveryCity = deliveryLocation.Address?.CityName?.Value;
                        creditorOrder._DeliveryZipCode = deliveryLocation.Address?.PostalZone?.Value;
                    }

                    var country = deliveryLocation.Address?.Country;

                    if (country != null)
                    {
                        var country_iso = (CountryISOCode)Enum.Parse(typeof(CountryISOCode), country.IdentificationCode.Value.ToUpper());
                        creditorOrder._DeliveryCountry = (CountryCode)(byte)country_iso;
                    }
                    else
                    {
                        creditorOrder._DeliveryCountry = 0;
                    }
                }
            }
            // Unlike for credit notes, the delivery location can fill the address first. A known
            // creditor's delivery address then applies only when it stayed blank, and the customer
            // party address comes last.
            if (creditor != null && string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1 + creditorOrder._DeliveryZipCode + creditorOrder._DeliveryZipCode))
            {
                creditorOrder._DeliveryName = creditor._DeliveryName;
                creditorOrder._DeliveryAddress1 = creditor._DeliveryAddress1;
                creditorOrder._DeliveryAddress2 = creditor._DeliveryAddress2;
                creditorOrder._DeliveryAddress3 = creditor._DeliveryAddress3;
                creditorOrder._DeliveryCity = creditor._DeliveryCity;
                creditorOrder._DeliveryZipCode = creditor._DeliveryZipCode;
                creditorOrder._DeliveryCountry = creditor._DeliveryCountry;
            }
            if (invoiceXml.AccountingCustomerParty != null && string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1 + creditorOrder._DeliveryZipCode + creditorOrder._DeliveryZipCode))
            {
                var adress = invoiceXml.AccountingCustomerParty?.Party?.PostalAddress;
                if (adress != null)
                {
                    creditorOrder._DeliveryName = invoiceXml.AccountingCustomerParty?.Party?.PartyName != null && invoiceXml.AccountingCustomerParty?.Party?.PartyName.Length > 0 ? invoiceXml.AccountingCustomerParty?.Party?.PartyName[0]?.Name?.Value : string.Empty;
                    if (!string.IsNullOrWhiteSpace(adress.StreetName?.Value) && !string.IsNullOrWhiteSpace(adress.BuildingNumber?.Value))
                        creditorOrder._DeliveryAddress1 = adress.BuildingNumber?.Value + " " + adress.StreetName?.Value;
                    else if (!string.IsNullOrWhiteSpace(adress.StreetName?.Value))
                        creditorOrder._DeliveryAddress1 = adress.StreetName?.Value;

                    if (string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1) && adress.AddressLine != null && adress.AddressLine.Length > 0)
                    {
                        creditorOrder._DeliveryAddress1 = adress.AddressLine.Length >= 1 && adress.AddressLine[0]?.Line != null ? adress.AddressLine[0]?.Line.Value : "";
                        creditorOrder._DeliveryAddress2 = adress.AddressLine.Length >= 2 && adress.AddressLine[1]?.Line != null ? adress.AddressLine[1]?.Line.Value : "";
                        creditorOrder._DeliveryAddress3 = adress.AddressLine.Length >= 3 && adress.AddressLine[2]?.Line != null ? adress.AddressLine[2]?.Line.Value : "";
                    }
                    else
                    {
                        creditorOrder._DeliveryCity = adress.CityName?.Value;
                        creditorOrder._DeliveryZipCode = adress.PostalZone?.Value;
                    }

                    var country = adress.Country;

                    if (country != null)
                    {
                        var country_iso = (CountryISOCode)Enum.Parse(typeof(CountryISOCode), country.IdentificationCode.Value.ToUpper());
                        creditorOrder._DeliveryCountry = (CountryCode)(byte)country_iso;
                    }
                    else
                    {
                        creditorOrder._DeliveryCountry = 0;
                    }
                }
            }

            // newCreditor postpones the insert until the payment data is known, so an import that
            // stops before then adds no creditor.
            bool newCreditor = false;
            if (creditor == null)
            {
                creditor = new CreditorClient();
                var supplierParty = invoiceXml.AccountingSupplierParty;

                creditor._Account = creditorCVRNumber;
                creditor._OurAccount = ourAccountId;
                creditor._EAN = creditorGLN;
                creditor._Name = supplierParty.Party?.PartyName != null && supplierParty.Party?.PartyName.Length > 0 ? supplierParty.Party?.PartyName[0]?.Name?.Value : string.Empty;
                creditor._ContactPerson = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.Name?.Value;
                creditor._ContactEmail = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.ElectronicMail?.Value;
                creditor._Phone = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.Telephone?.Value;
                if (supplierParty.Party?.PostalAddress != null && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.StreetName?.Value) && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.BuildingNumber?.Value))
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.BuildingNumber?.Value + " " + supplierParty.Party?.PostalAddress?.StreetName?.Value;
                else if (supplierParty.Party?.PostalAddress != null && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.StreetName?.Value))
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.StreetName?.Value;

                if (string.IsNullOrWhiteSpace(creditor._Address1) && supplierParty.Party?.PostalAddress?.AddressLine != null && supplierParty.Party?.PostalAddress?.AddressLine.Length > 0)
                {
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 1 && supplierParty.Party?.PostalAddress?.AddressLine[0]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[0]?.Line.Value : "";
                    creditor._Address2 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 2 && supplierParty.Party?.PostalAddress?.AddressLine[1]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[1]?.Line.Value : "";
                    creditor._Address3 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 3 && supplierParty.Party?.PostalAddress?.AddressLine[2]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[2]?.Line.Value : "";
                }
                else if (supplierParty.Party?.PostalAddress != null)
                {
                    creditor._City = supplierParty.Party?.PostalAddress?.CityName?.Value;
                    creditor._ZipCode = supplierParty.Party?.PostalAddress?.PostalZone?.Value;
                }

                creditor._Currency = invoiceXml.DocumentCurrencyCode == null ? 0 : (Currencies)Enum.Parse(typeof(Currencies), invoiceXml.DocumentCurrencyCode?.Value);

                var countryStr = supplierParty.Party?.PostalAddress != null && supplierParty.Party?.PostalAddress.Country != null ? supplierParty.Party?.PostalAddress?.Country?.IdentificationCode?.Value : null;

                var country = CountryCode.Denmark;
                if (Enum.TryParse(countryStr, true, out CountryISOCode country_iso))
                    country = (CountryCode)(byte)country_iso;

                creditor._Country = country;
                creditor._LegalIdent = creditorCVRNumber;
                newCreditor = true;
            }

            // The first payment terms' means id picks which payment means to read; without one,
            // every means is considered in document order. The first means that gives a payment id
            // wins, and its due date is stored as the delivery date.
            var paymientwayID = invoiceXml.PaymentTerms == null || invoiceXml.PaymentTerms.Length == 0 ? string.Empty : invoiceXml.PaymentTerms[0]?.PaymentMeansID?.Value;
            PaymentMeansType[] paymentMeans = invoiceXml.PaymentMeans ?? new PaymentMeansType[0];
            foreach (var paymientMean in paymentMeans)
            {
                var paymentMeanID = paymientMean.ID?.Value;
                if (string.IsNullOrWhiteSpace(paymientwayID) || paymentMeanID == paymientwayID)
                {
                    switch ((paymientMean.PaymentMeansCode?.Value))
                    {
                        // Code 42: branch id and account id, both required, give the vendor bank
                        // account id "branch-account", e.g. "1234-5678901".
                        case "42":
                            var securityIdentification = paymientMean.PayeeFinancialAccount?.ID?.Value;
                            var branchId = paymientMean.PayeeFinancialAccount?.FinancialInstitutionBranch?.ID?.Value;
                            if (!string.IsNullOrWhiteSpace(securityIdentification) && !string.IsNullOrWhiteSpace(branchId))
                            {
                                creditorOrder._PaymentMethod = PaymentTypes.VendorBankAccount;
                                creditorOrder._PaymentId = branchId + "-" + securityIdentification;
                                if (string.IsNullOrWhiteSpace(creditor._PaymentId))
                                {
                                    creditor._PaymentMethod = creditorOrder._PaymentMethod;
                                    creditor._PaymentId = creditorOrder._PaymentId;
                                }
                            }
                            break;
                        // Code 31: IBAN and SWIFT, both required. The order stores "SWIFT IBAN" in
                        // one field, while a creditor without a payment id gets SWIFT and IBAN in
                        // separate fields.
                        case "31":
                            var iban = paymientMean.PayeeFinancialAccount?.ID?.Value;
                            var swiftCode = paymientMean.PayeeFinancialAccount?.FinancialInstitutionBranch?.ID?.Value;
                            if (!string.IsNullOrWhiteSpace(iban) && !string.IsNullOrWhiteSpace(swiftCode))
                            {
                                creditorOrder._PaymentMethod = PaymentTypes.IBAN;
                                creditorOrder._PaymentId = swiftCode + " " + iban;
                                if (string.IsNullOrWhiteSpace(creditor._PaymentId))
                                {
                                    creditor._PaymentMethod = creditorOrder._PaymentMethod;
                                    creditor._SWIFT = swiftCode;
                                    creditor._PaymentId = iban;
                                }
                            }
                            break;
                        // Codes 93 and 50: the instruction id, the first payment id and the credit
                        // account form "+tag<instruction+account<". Tags 71, 73 and 75 map to
                        // PaymentMethod3, 4 and 5, and any other tag to PaymentMethod6.
                        case "93":
                        case "50":
                            var instructionId = paymientMean.InstructionID?.Value;
                            var paymentTypeTag = paymientMean.PaymentID[0].Value;
                            var accountId = paymientMean.CreditAccount.AccountID.Value;
                            if (!string.IsNullOrWhiteSpace(instructionId) && !string.IsNullOrWhiteSpace(paymentTypeTag) && !string.IsNullOrWhiteSpace(accountId))
                            {
                                switch (paymentTypeTag)
                                {
                                    case "71":
                                        creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod3;
                                        break;
                                    case "73":
                                        creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod4;
                                        break;
                                    case "75":
                                        creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod5;
                                        break;
                                    case "01":
                                    case "04":
                                    case "15":
                                    default:
                                        creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod6;
                                        break;
                                }
                                creditorOrder._PaymentId = "+" + paymentTypeTag + "<" + instructionId + "+" + accountId + "<";
                                if (string.IsNullOrWhiteSpace(creditor._PaymentId))
                                {
                                    creditor._PaymentMethod = creditorOrder._PaymentMethod;
                                    creditor._PaymentId = creditorOrder._PaymentId;
                                }
                            }
                            break;
                    }
                    if (!string.IsNullOrWhiteSpace(creditorOrder._PaymentId))
                    {
                        creditorOrder._DeliveryDate = paymientMean.PaymentDueDate == null ? DateTime.MinValue : paymientMean.PaymentDueDate.Value;
                        break;
                    }
                }
            }

            // If the document gives no payment id, the creditor's stored method and id are used.
            if (string.IsNullOrWhiteSpace(creditorOrder._PaymentId) && creditor != null)
            {
                creditorOrder._PaymentMethod = creditor._PaymentMethod;
                creditorOrder._PaymentId = creditor._PaymentId;
            }
            else if (string.IsNullOrWhiteSpace(creditorOrder._PaymentId))
            {
                return null;
            }

            // Only a new creditor is inserted; in both cases the order is bound to the creditor's
            // account.
            if (newCreditor)
            {
                var val = await api.Insert(creditor);
                if (val != ErrorCodes.Succes)
                {
                    if (oneOrMultiple) global::System.Windows.MessageBox.Show(val.ToString());
                    return null;
                }
                else
                {
                    creditorOrder._DCAccount = creditor._Account;
                }
            }
            else
            {
                creditorOrder._DCAccount = creditor._Account;
            }

            InvItemClient[] items = null;
            InvItemTextClient[] itemText = null;
            foreach (InvoiceLineType invoiceLine in invoiceXml.InvoiceLine)
            {
                CreditorOrderLineClient orderLine = new CreditorOrderLineClient();
                var buyersItemIdentification = invoiceLine.Item != null && invoiceLine.Item?.BuyersItemIdentification?.ID?.Value != null ? invoiceLine.Item?.BuyersItemIdentification?.ID?.Value : string.Empty;
                var sellersItemIdentification = invoiceLine.Item != null && invoiceLine.Item?.SellersItemIdentification?.ID?.Value != null ? invoiceLine.Item?.SellersItemIdentification?.ID?.Value : string.Empty;
                var standardItemIdentification = invoiceLine.Item != null && invoiceLine.Item?.StandardItemIdentification?.ID?.Value != null ? invoiceLine.Item?.StandardItemIdentification?.ID?.Value : string.Empty;

                if (!string.IsNullOrWhiteSpace(buyersItemIdentification) || !string.IsNullOrWhiteSpace(sellersItemIdentification) || !string.IsNullOrWhiteSpace(standardItemIdentification))
                {

                    if (items == null || items.Length == 0)
                        items = await api.Query<InvItemClient>();

                    foreach (var item in items)
                    {
                        if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && buyersItemIdentification == item._Item)
                        {
                            orderLine._Item = item._Item;
                            break;
                        }
                        else if (!string.IsNullOrWhiteSpace(standardItemIdentification) && standardItemIdentification == item._EAN)
                        {
                            orderLine._Item = item._Item;
                            orderLine._EAN = standardItemIdentification;
                            break;
                        }
                        else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && sellersItemIdentification == item._Item)
                        {
                            orderLine._Item = item._Item;
                            break;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(creditor._ItemNameGroup) && string.IsNullOrWhiteSpace(orderLine._Item))
                    {
                        if (itemText == null || itemText.Length == 0)
                            itemText = await api.Query<InvItemTextClient>();

                        foreach (var item in itemText)
                        {
                            if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && item._Number == buyersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(standardItemIdentification) && item._EAN == standardItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                orderLine._EAN = standardItemIdentification;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && item._Number == sellersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && item._Item == buyersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && item._Item == sellersItemIdentification)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(orderLine._Item))
                    orderLine._Text = "<ITEM NOT FOUND> ";

                orderLine._Text = invoiceLine.Item?.Description != null && invoiceLine.Item?.Description.Length != 0 || string.IsNullOrWhiteSpace(orderLine._Text) ?
                            invoiceLine.Item?.Description != null && invoiceLine.Item?.Description.Length != 0 && !string.IsNullOrWhiteSpace(orderLine._Text) ?
                            orderLine._Text + invoiceLine.Item?.Description[0]?.Value :
                            invoiceLine.Item?.Description != null && invoiceLine.Item?.Description.Length != 0 ?
                            invoiceLine.Item?.Description[0]?.Value : string.Empty : orderLine._Text;

                if (orderLine._Text.ToLower() == "na")
                    orderLine._Text = "No item description is given";
                orderLine._OrderNumber = creditorOrder._OrderNumber;
                // Quantity: the invoiced quantity, else the pack quantity, else the price's base
                // quantity, else 0. It is not negated as on credit notes.
                orderLine._Qty = (invoiceLine.InvoicedQuantity != null ? Convert.ToDouble(invoiceLine.InvoicedQuantity?.Value)
                : (invoiceLine.Item == null || invoiceLine.Item?.PackQuantity == null ? (invoiceLine.Price == null || invoiceLine.Price?.BaseQuantity == null ? 0.0D : Convert.ToDouble(invoiceLine?.Price?.BaseQuantity?.Value))
                : Convert.ToDouble(invoiceLine.Item?.PackQuantity?.Value)));
                orderLine._Price = invoiceLine.Price != null && invoiceLine.Price.PriceAmount != null ? Convert.ToDouble(invoiceLine?.Price?.PriceAmount?.Value) : 0.0D;
                orderLine._Currency = invoiceLine.Price == null || invoiceLine.Price.PriceAmount == null ? 0 : (Currencies)Enum.Parse(typeof(Currencies), invoiceLine?.Price?.PriceAmount?.currencyID.ToString());
                orderLine._Note = invoiceLine.Note != null ? invoiceLine.Note?.Value : string.Empty;
                orderLine._DiscountPct = invoiceLine.Price != null && invoiceLine.Price?.AllowanceCharge != null && invoiceLine.Price?.AllowanceCharge.Length != 0 ?
                    Convert.ToDouble(invoiceLine.Price?.AllowanceCharge[0].MultiplierFactorNumeric?.Value) * 100 : 0.0D;

                orderLines.Add(orderLine);
            }

            if (orderFee != 0)
            {
                var fee = new CreditorOrderLineClient();
                fee._OrderNumber = creditorOrder._OrderNumber;
                fee._Text = orderFeeText ?? "Fee";
                fee._Price = orderFee;
                fee._Qty = 1.0D;
                orderLines.Add(fee);
            }

            creditorOrder.Lines = orderLines;
            return creditorOrder;
        }

        /// <summary>
        /// Order version of the importer. The receiver check falls back to the buyer party, the
        /// creditor comes from the seller supplier party, the requisition from the customer
        /// reference, and only one payment means is read. Lines without a line item are still
        /// added, with no fields set.
        /// </summary>
        private static async Task<CreditorOrderClient> ImportOIOUBLFileOrder(OrderTypeUBL orderXml, Torlatec.Common.SQLCache creditorCache, CrudAPI api, bool oneOrMultiple)
        {
            var orderLines = new List<CreditorOrderLineClient>();
            var creditorOrder = new CreditorOrderClient();
            Creditor creditor = null;
            double orderFee = 0;
            string orderFeeText = null;
            var creditors = creditorCache.GetKeyStrRecords as Creditor[];

            /*
             * Check if endpoint id is company id
             */
            EndpointIDType receiverPartyId =
                (orderXml.AccountingCustomerParty == null || orderXml.AccountingCustomerParty.Party == null ? null : orderXml.AccountingCustomerParty?.Party?.EndpointID);
            // If the accounting customer endpoint is missing or blank, the buyer customer endpoint
            // is checked instead.
            if (receiverPartyId == null || string.IsNullOrWhiteSpace(receiverPartyId.Value))
            {
                receiverPartyId = orderXml.BuyerCustomerParty == null || orderXml.BuyerCustomerParty.Party == null ? null : orderXml.BuyerCustomerParty?.Party?.EndpointID;
            }
            var company = api.CompanyEntity;

            if (receiverPartyId != null)
            {
                if (receiverPartyId.schemeID.ToLower().Contains("gln"))
                {
                    if (receiverPartyId.Value != company._GLN)
                    {
                        if (oneOrMultiple)
                        {
                            var str = String.Concat("Receiver EndPointID GLN: ", receiverPartyId.Value, " is unknown");
                            global::System.Windows.MessageBox.Show(str);

                        }
                        return null;
                    }
                }
                else if (receiverPartyId.schemeID.ToLower().Contains("duns"))
                {
                    if (receiverPartyId.Value != company._Duns)
                    {
                        if (oneOrMultiple)
                        {
                            var str = String.Concat("Receiver EndPointID DUNS: ", receiverPartyId.Value, " is unknown");
                            global::System.Windows.MessageBox.Show(str);

                        }
                        return null;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(company._Id))
                {
                    if (receiverPartyId.Value != company._Id && receiverPartyId.Value != company._Id)
                    {
                        var compPrt = Regex.Replace(receiverPartyId.Value, "[^0-9]", "");
                        var filePrt = Regex.Replace(company._Id, "[^0-9]", "");
                        if (filePrt != compPrt)
                        {
                            if (oneOrMultiple)
                            {
                                var str = String.Concat("Receiver EndPointID DK:CVR: ", receiverPartyId.Value, " is unknown");
                                global::System.Windows.MessageBox.Show(str);

                            }
                            return null;
                        }
                    }
                }
            }

              /*
             * Try to find the creditor, check first on our account, then GLN, CVR and account
             */
            EndpointIDType creditorGLNNum =
            (orderXml.SellerSupplierParty == null || orderXml.SellerSupplierParty.Party == null ? null : orderXml.SellerSupplierParty.Party.EndpointID);
            CompanyIDType creditorCVRNum =
            (orderXml.SellerSupplierParty == null || orderXml.SellerSupplierParty.Party == null ? null : orderXml.SellerSupplierParty?.Party?.PartyLegalEntity[0]?.CompanyID);
            var creditorCVRNumber = creditorCVRNum?.schemeID == "DK:CVR" ? creditorCVRNum.Value : "NotFound";
            var creditorGLN = creditorGLNNum?.schemeID == "GLN" ? creditorGLNNum.Value : null;

            var ourAccount = orderXml.SellerSupplierParty.CustomerAssignedAccountID == null ? null : orderXml.SellerSupplierParty.CustomerAssignedAccountID;
            var ourAccountId = ourAccount?.Value;

            
            if (ourAccountId != null)
                creditor = creditors.Where(s => s._OurAccount == ourAccountId).FirstOrDefault();
            if (creditor == null && creditorGLN != null)
                creditor = creditors.Where(s => s._EAN == creditorGLN).FirstOrDefault();

            var creditorCVRNumClean = creditorCVRNumber ?? string.Empty;
            creditorCVRNumber = Regex.Replace(creditorCVRNumClean, "[^0-9.]", "");

            if (creditor == null && creditorCVRNumber != string.Empty)
                creditor = creditors.Where(s => Regex.Replace(s._LegalIdent ?? string.Empty, "[^0-9.]", "") == creditorCVRNumber).FirstOrDefault();

            if (creditor == null)
                creditor = creditors.Where(s => s._Account == creditorCVRNumClean).FirstOrDefault();

            creditorOrder._InvoiceDate = orderXml.IssueDate.Value;
            creditorOrder._InvoiceNumber = orderXml.ID == null ? string.Empty : orderXml.ID?.Value;
            creditorOrder._Currency = orderXml.DocumentCurrencyCode == null ?
                0 : (Currencies)Enum.Parse(typeof(Currencies), orderXml.DocumentCurrencyCode?.Value);
            // The sales order id is read at document level and cut to digits and dots.
            var clearedOrderNumber = orderXml.SalesOrderID != null ? orderXml.SalesOrderID?.Value != "0" ?
                Regex.Replace(orderXml.SalesOrderID?.Value, "[^0-9.]", "") : string.Empty : string.Empty;
            // Your-reference is empty when there is no seller party. Otherwise it is the contact
            // id when it has at least three characters, else the cleaned sales order id.
            var contactPersonID = orderXml.SellerSupplierParty == null || orderXml.SellerSupplierParty.Party == null ? string.Empty :
                orderXml.SellerSupplierParty?.Party?.Contact != null && !string.IsNullOrWhiteSpace(orderXml.SellerSupplierParty?.Party?.Contact?.ID?.Value) && orderXml.SellerSupplierParty?.Party?.Contact?.ID?.Value.Length >= 3
                ? orderXml.SellerSupplierParty?.Party?.Contact?.ID?.Value : clearedOrderNumber;
            creditorOrder._YourRef = contactPersonID;
            creditorOrder._Remark = orderXml.Note == null || orderXml.Note.Length == 0 ? string.Empty : orderXml.Note[0]?.Value;
            // The requisition comes from the customer reference, and is null when that is absent.
            creditorOrder._Requisition = orderXml.CustomerReference == null ? null : orderXml.CustomerReference?.Value;
            creditorOrder._OurRef = orderXml.BuyerCustomerParty?.Party?.Contact != null && !string.IsNullOrWhiteSpace(orderXml.BuyerCustomerParty?.Party?.Contact?.ID?.Value) ? orderXml.BuyerCustomerParty?.Party?.Contact?.ID?.Value : string.Empty;

            if (orderXml.AllowanceCharge != null)
            {
                var taxType = orderXml.AllowanceCharge[0];
                if (taxType.ChargeIndicator.Value)
                {
                    // In case of Good order tax
                    orderFee = Convert.ToDouble(orderXml.AllowanceCharge[0]?.Amount?.Value);
                    orderFeeText = orderXml.AllowanceCharge[0]?.AllowanceChargeReason?.Value;
                }
                else
                {
                    /*
                    * In case of header discounts 
                    */
                    creditorOrder._EndDiscountPct = Convert.ToDouble(orderXml.AllowanceCharge[0]?.MultiplierFactorNumeric?.Value) * 100;
                }
            }

            // First delivery location only: its id becomes the delivery name, and the address is
            // filled as for invoices.
            if (orderXml.Delivery != null && orderXml.Delivery[0].DeliveryLocation != null)
            {
                var deliveryLocation = orderXml.Delivery[0].DeliveryLocation;
                creditorOrder._DeliveryName = deliveryLocation.ID?.Value;

                if (deliveryLocation.Address != null && !string.IsNullOrWhiteSpace(deliveryLocation.Address?.StreetName?.Value) && !string.IsNullOrWhiteSpace(deliveryLocation.Address?.BuildingNumber?.Value))
                    creditorOrder._DeliveryAddress1 = deliveryLocation.Address?.BuildingNumber?.Value + " " + deliveryLocation.Address?.StreetName?.Value;
                else if (deliveryLocation.Address != null && !string.IsNullOrWhiteSpace(deliveryLocation.Address?.StreetName?.Value))
                    creditorOrder._DeliveryAddress1 = deliveryLocation.Address?.StreetName?.Value;

                if (string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1) && deliveryLocation.Address?.AddressLine != null && deliveryLocation.Address?.AddressLine.Length > 0)
                {
                    creditorOrder._DeliveryAddress1 = deliveryLocation.Address?.AddressLine.Length >= 1 && deliveryLocation.Address?.AddressLine[0]?.Line != null ? deliveryLocation.Address?.AddressLine[0]?.Line.Value : "";
                    creditorOrder._DeliveryAddress2 = deliveryLocation.Address?.AddressLine.Length >= 2 && deliveryLocation.Address?.AddressLine[1]?.Line != null ? deliveryLocation.Address?.AddressLine[1]?.Line.Value : "";
                    creditorOrder._DeliveryAddress3 = deliveryLocation.Address?.AddressLine.Length >= 3 && deliveryLocation.Address?.AddressLine[2]?.Line != null ? deliveryLocation.Address?.AddressLine[2]?.Line.Value : "";
                }
                else
                {
                    creditorOrder._DeliveryCity = deliveryLocation.Address?.CityName?.Value;
                    creditorOrder._DeliveryZipCode = deliveryLocation.Address?.PostalZone?.Value;
                }

                var country = deliveryLocation.Address?.Country;

                if (country != null)
                {
                    var country_iso = (CountryISOCode)Enum.Parse(typeof(CountryISOCode), country.IdentificationCode.Value.ToUpper());
                    creditorOrder._DeliveryCountry = (CountryCode)(byte)country_iso;
                }
                else
                {
                    creditorOrder._DeliveryCountry = 0;
                }
            }
            if (creditor != null && string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1 + creditorOrder._DeliveryZipCode + creditorOrder._DeliveryZipCode))
            {
                creditorOrder._DeliveryName = creditor._DeliveryName;
                creditorOrder._DeliveryAddress1 = creditor._DeliveryAddress1;
                creditorOrder._DeliveryAddress2 = creditor._DeliveryAddress2;
                creditorOrder._DeliveryAddress3 = creditor._DeliveryAddress3;
                creditorOrder._DeliveryCity = creditor._DeliveryCity;
                creditorOrder._DeliveryZipCode = creditor._DeliveryZipCode;
                creditorOrder._DeliveryCountry = creditor._DeliveryCountry;
            }
            if (orderXml.AccountingCustomerParty != null && orderXml.AccountingCustomerParty.Party?.PostalAddress != null && string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1 + creditorOrder._DeliveryZipCode + creditorOrder._DeliveryZipCode))
            {
                var adress = orderXml.AccountingCustomerParty?.Party?.PostalAddress;
                creditorOrder._DeliveryName = orderXml.AccountingCustomerParty?.Party?.PartyName != null && orderXml.AccountingCustomerParty?.Party?.PartyName.Length > 0 ? orderXml.AccountingCustomerParty?.Party?.PartyName[0]?.Name?.Value : string.Empty;

                if (!string.IsNullOrWhiteSpace(adress.StreetName?.Value) && !string.IsNullOrWhiteSpace(adress.BuildingNumber?.Value))
                    creditorOrder._DeliveryAddress1 = adress.BuildingNumber?.Value + " " + adress.StreetName?.Value;
                else if (!string.IsNullOrWhiteSpace(adress.StreetName?.Value))
                    creditorOrder._DeliveryAddress1 = adress.StreetName?.Value;

                if (string.IsNullOrWhiteSpace(creditorOrder._DeliveryAddress1) && adress.AddressLine != null && adress.AddressLine.Length > 0)
                {
                    creditorOrder._DeliveryAddress1 = adress.AddressLine.Length >= 1 && adress.AddressLine[0]?.Line != null ? adress.AddressLine[0]?.Line.Value : "";
                    creditorOrder._DeliveryAddress2 = adress.AddressLine.Length >= 2 && adress.AddressLine[1]?.Line != null ? adress.AddressLine[1]?.Line.Value : "";
                    creditorOrder._DeliveryAddress3 = adress.AddressLine.Length >= 3 && adress.AddressLine[2]?.Line != null ? adress.AddressLine[2]?.Line.Value : "";
                }
                else
                {
                    creditorOrder._DeliveryCity = adress.CityName?.Value;
                    creditorOrder._DeliveryZipCode = adress.PostalZone?.Value;
                }

                var country = adress.Country;

                if (country != null)
                {
                    var country_iso = (CountryISOCode)Enum.Parse(typeof(CountryISOCode), country.IdentificationCode.Value.ToUpper());
                    creditorOrder._DeliveryCountry = (CountryCode)(byte)country_iso;
                }
                else
                {
                    creditorOrder._DeliveryCountry = 0;
                }
            }


            /*
             * Primary create a new creditor if creditor does not exist
             */
            bool newCreditor = false;
            if (creditor == null)
            {
                creditor = new CreditorClient();
                var supplierParty = orderXml.SellerSupplierParty;

                creditor._Account = creditorCVRNumber;
                creditor._OurAccount = ourAccountId;
                creditor._EAN = creditorGLN;
                creditor._Name = supplierParty.Party?.PartyName != null && supplierParty.Party?.PartyName.Length > 0 ? supplierParty.Party?.PartyName[0]?.Name?.Value : string.Empty;
                creditor._ContactPerson = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.Name?.Value;
                creditor._ContactEmail =  supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.ElectronicMail?.Value;
                creditor._Phone = supplierParty.Party?.Contact == null ? string.Empty : supplierParty.Party?.Contact?.Telephone?.Value;
                if (supplierParty.Party?.PostalAddress != null && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.StreetName?.Value) && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.BuildingNumber?.Value))
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.BuildingNumber?.Value + " " + supplierParty.Party?.PostalAddress?.StreetName?.Value;
                else if (supplierParty.Party?.PostalAddress != null && !string.IsNullOrWhiteSpace(supplierParty.Party?.PostalAddress?.StreetName?.Value))
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.StreetName?.Value;

                if (string.IsNullOrWhiteSpace(creditor._Address1) && supplierParty.Party?.PostalAddress?.AddressLine != null && supplierParty.Party?.PostalAddress?.AddressLine.Length > 0)
                {
                    creditor._Address1 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 1 && supplierParty.Party?.PostalAddress?.AddressLine[0]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[0]?.Line.Value : "";
                    creditor._Address2 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 2 && supplierParty.Party?.PostalAddress?.AddressLine[1]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[1]?.Line.Value : "";
                    creditor._Address3 = supplierParty.Party?.PostalAddress?.AddressLine.Length >= 3 && supplierParty.Party?.PostalAddress?.AddressLine[2]?.Line != null ? supplierParty.Party?.PostalAddress?.AddressLine[2]?.Line.Value : "";
                }
                else if (supplierParty.Party?.PostalAddress != null)
                {
                    creditor._City = supplierParty.Party?.PostalAddress?.CityName?.Value;
                    creditor._ZipCode = supplierParty.Party?.PostalAddress?.PostalZone?.Value;
                }

                creditor._Currency = orderXml.DocumentCurrencyCode == null ? 0 : (Currencies)Enum.Parse(typeof(Currencies), orderXml.DocumentCurrencyCode?.Value);

                var countryStr = supplierParty.Party?.PostalAddress != null && supplierParty.Party?.PostalAddress.Country != null ? supplierParty.Party?.PostalAddress?.Country?.IdentificationCode?.Value : null;
                var country = CountryCode.Denmark;
                if (Enum.TryParse(countryStr, true, out CountryISOCode country_iso))
                    country = (CountryCode)(byte)country_iso;

                creditor._Country = country;
                creditor._LegalIdent = creditorCVRNumber;
                newCreditor = true;
            }

            // The order carries one payment means; a null means matches no case in the switch
            // below.
            PaymentMeansType paymentMeans = orderXml.PaymentMeans;
            if (paymentMeans == null && creditor == null)
            {
                return null;
            }
            // Same codes, formats and creditor updates as in the invoice importer.
            switch (paymentMeans?.PaymentMeansCode?.Value)
            {
                case "42":
                    var securityIdentification = paymentMeans.PayeeFinancialAccount.ID.Value;
                    var branchId = paymentMeans.PayeeFinancialAccount.FinancialInstitutionBranch.ID.Value;
                    if (!string.IsNullOrWhiteSpace(securityIdentification) && !string.IsNullOrWhiteSpace(branchId))
                    {
                        creditorOrder._PaymentMethod = PaymentTypes.VendorBankAccount;
                        creditorOrder._PaymentId = branchId + "-" + securityIdentification;
                        if (string.IsNullOrWhiteSpace(creditor._PaymentId))
                        {
                            creditor._PaymentMethod = creditorOrder._PaymentMethod;
                            creditor._PaymentId = creditorOrder._PaymentId;
                        }
                    }
                    break;
                case "31":
                    var iban = paymentMeans.PayeeFinancialAccount.ID.Value;
                    var swiftCode = paymentMeans.PayeeFinancialAccount.FinancialInstitutionBranch.ID.Value;
                    if (!string.IsNullOrWhiteSpace(iban) && !string.IsNullOrWhiteSpace(swiftCode))
                    {
                        creditorOrder._PaymentMethod = PaymentTypes.IBAN;
                        creditorOrder._PaymentId = swiftCode + " " + iban;
                        if (string.IsNullOrWhiteSpace(creditor._PaymentId))
                        {
                            creditor._PaymentMethod = creditorOrder._PaymentMethod;
                            creditor._SWIFT = swiftCode;
                            creditor._PaymentId = iban;
                        }
                    }
                    break;
                case "93":
                case "50":
                    var instructionId = paymentMeans.InstructionID?.Value;
                    var paymentTypeTag = paymentMeans.PaymentID[0].Value;
                    var accountId = paymentMeans.CreditAccount.AccountID.Value;
                    if (!string.IsNullOrWhiteSpace(instructionId) && !string.IsNullOrWhiteSpace(paymentTypeTag) && !string.IsNullOrWhiteSpace(accountId))
                    {
                        switch (paymentTypeTag)
                        {
                            case "71":
                                creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod3;
                                break;
                            case "73":
                                creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod4;
                                break;
                            case "75":
                                creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod5;
                                break;
                            case "01":
                            case "04":
                            case "15":
                            default:
                                creditorOrder._PaymentMethod = PaymentTypes.PaymentMethod6;
                                break;
                        }
                        creditorOrder._PaymentId = "+" + paymentTypeTag + "<" + instructionId + "+" + accountId + "<";
                        if (string.IsNullOrWhiteSpace(creditor._PaymentId))
                        {
                            creditor._PaymentMethod = creditorOrder._PaymentMethod;
                            creditor._PaymentId = creditorOrder._PaymentId;
                        }
                    }
                    break;
            }

            // If the document gives no payment id, the creditor's stored method and id are used.
            if (string.IsNullOrWhiteSpace(creditorOrder._PaymentId) && creditor != null)
            {
                creditorOrder._PaymentMethod = creditor._PaymentMethod;
                creditorOrder._PaymentId = creditor._PaymentId;
            }
            else if (string.IsNullOrWhiteSpace(creditorOrder._PaymentId))
            {
                return null;
            }
            if (newCreditor)
            {
                var val = await api.Insert(creditor);
                if (val != ErrorCodes.Succes)
                {
                    if (oneOrMultiple) global::System.Windows.MessageBox.Show(val.ToString());
                    return null;
                }
                else
                {
                    creditorOrder._DCAccount = creditor._Account;
                }
            }
            else
            {
                creditorOrder._DCAccount = creditor._Account;
            }

            InvItemClient[] items = null;
            InvItemTextClient[] itemText = null;
            foreach (OrderLineType orderLineType in orderXml.OrderLine)
            {
                CreditorOrderLineClient orderLine = new CreditorOrderLineClient();
                var lineItem = orderLineType.LineItem;
                // Order lines hold the item data inside LineItem; a line without one is added with
                // no fields set.
                if (lineItem != null)
                {
                    var buyersItemIdentification = lineItem.Item != null && lineItem.Item?.BuyersItemIdentification?.ID?.Value != null ? lineItem.Item?.BuyersItemIdentification?.ID?.Value : string.Empty;
                    var standardItemIdentification = lineItem.Item != null && lineItem.Item.StandardItemIdentification != null ? lineItem.Item?.StandardItemIdentification?.ID?.Value : string.Empty;
                    var sellersItemIdentification = lineItem.Item != null && lineItem.Item.SellersItemIdentification != null ? lineItem.Item?.SellersItemIdentification?.ID?.Value : string.Empty;

                    if (!string.IsNullOrWhiteSpace(buyersItemIdentification) || !string.IsNullOrWhiteSpace(standardItemIdentification) || !string.IsNullOrWhiteSpace(sellersItemIdentification))
                    {

                        if (items == null || items.Length == 0)
                            items = await api.Query<InvItemClient>();

                        // Matching works as for invoices, except that a standard-id match does not
                        // record the EAN.
                        foreach (var item in items)
                        {
                            if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && buyersItemIdentification == item._Item)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(standardItemIdentification) && standardItemIdentification == item._EAN)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                            else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && sellersItemIdentification == item._Item)
                            {
                                orderLine._Item = item._Item;
                                break;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(creditor._ItemNameGroup) && string.IsNullOrWhiteSpace(orderLine._Item))
                        {
                            if (itemText == null || itemText.Length == 0)
                                itemText = await api.Query<InvItemTextClient>();

                            foreach (var item in itemText)
                            {
                                if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && item._Number == buyersItemIdentification)
                                {
                                    orderLine._Item = item._Item;
                                    break;
                                }
                                else if (!string.IsNullOrWhiteSpace(standardItemIdentification) && item._EAN == standardItemIdentification)
                                {
                                    orderLine._Item = item._Item;
                                    break;
                                }
                                else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && item._Number == sellersItemIdentification)
                                {
                                    orderLine._Item = item._Item;
                                    break;
                                }
                                else if (!string.IsNullOrWhiteSpace(buyersItemIdentification) && item._Item == buyersItemIdentification)
                                {
                                    orderLine._Item = item._Item;
                                    break;
                                }
                                else if (!string.IsNullOrWhiteSpace(sellersItemIdentification) && item._Item == sellersItemIdentification)
                                {
                                    orderLine._Item = item._Item;
                                    break;
                                }
                            }
                        }
                    }

                    if (string.IsNullOrWhiteSpace(orderLine._Item))
                        orderLine._Text = "<ITEM NOT FOUND> ";

                    orderLine._Text = lineItem.Item != null && lineItem.Item?.Description != null && lineItem.Item?.Description.Length != 0 || string.IsNullOrWhiteSpace(orderLine._Text) ?
                                        lineItem.Item?.Description != null && lineItem.Item?.Description.Length != 0 && !string.IsNullOrWhiteSpace(orderLine._Text) ?
                                        orderLine._Text + lineItem.Item?.Description[0]?.Value :
                                        lineItem.Item?.Description != null && lineItem.Item?.Description.Length != 0 ?
                                        lineItem.Item?.Description[0]?.Value : string.Empty : orderLine._Text;

                    if (orderLine._Text.ToLower() == "na")
                        orderLine._Text = "No item description is given";
                    orderLine._OrderNumber = creditorOrder._OrderNumber;
                    // Quantity: the line quantity, else the pack quantity, else the base quantity,
                    // else 0.
                    orderLine._Qty = (lineItem.Quantity != null ? Convert.ToDouble(lineItem.Quantity?.Value)
                        : (lineItem.Item == null || lineItem.Item?.PackQuantity == null ? (lineItem.Price == null || lineItem.Price?.BaseQuantity == null ? 0.0D : Convert.ToDouble(lineItem?.Price?.BaseQuantity?.Value))
                        : Convert.ToDouble(lineItem.Item?.PackQuantity?.Value)));
                    orderLine._Price = lineItem.Price != null && lineItem.Price.PriceAmount != null ? Convert.ToDouble(lineItem?.Price?.PriceAmount?.Value) : 0.0D;
                    orderLine._Currency = lineItem.Price == null || lineItem.Price.PriceAmount == null ? 0 : (Currencies)Enum.Parse(typeof(Currencies), lineItem?.Price?.PriceAmount?.currencyID.ToString());
                    // The note comes from the order line, not from the line item.
                    orderLine._Note = orderLineType.Note != null ? orderLineType.Note?.Value : string.Empty;
                    orderLine._DiscountPct = lineItem.Price != null && lineItem.Price?.AllowanceCharge != null && lineItem.Price?.AllowanceCharge.Length != 0 ?
                        Convert.ToDouble(lineItem.Price?.AllowanceCharge[0].MultiplierFactorNumeric?.Value) * 100 : 0.0D;
                }

                orderLines.Add(orderLine);
            }

            // The header charge becomes a fee line with quantity +1.
            if (orderFee != 0)
            {
                var fee = new CreditorOrderLineClient();
                fee._OrderNumber = creditorOrder._OrderNumber;
                fee._Text = orderFeeText ?? "Fee";
                fee._Price = orderFee;
                fee._Qty = 1.0D;
                orderLines.Add(fee);
            }

            creditorOrder.Lines = orderLines;
            return creditorOrder;

        }
    }
}

/*
 * Builds the totals rows printed under an invoice and the localized texts that reports need. Both
 * language-aware methods choose the account's language, else the language of the account's
 * country, else that of the company's country, and resolve text in that language.
 * CreateSumFieldLines turns invoice totals into SummationFields rows in a fixed order: end
 * discount, net before VAT, up to three VAT rows, then withholding.
 */
using Torlatec.DataModel;
using Torlatec.Common.Enums;
using Torlatec.Common.Utility;
using System.Collections.Generic;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.ClientTools;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// One row of a totals block. Label is the printed text, and PlainLabel keeps the text without
    /// the percentage.
    /// </summary>
    public class SummationFields
    {
        [Display(Name = "FieldCustomLabel", ResourceType = typeof(StandardReportClientText))]
        public string Label { get; set; }

        [Display(Name = "FieldLabel", ResourceType = typeof(StandardReportClientText))]
        public string PlainLabel { get; set; }

        [Display(Name = "FieldSum", ResourceType = typeof(StandardReportClientText))]
        public double Sum { get; set; }

        [Display(Name = "FieldCode", ResourceType = typeof(StandardReportClientText))]
        public string Code { get; set; }

        [Display(Name = "FieldBaseSum", ResourceType = typeof(StandardReportClientText))]
        public double BaseAmount { get; set; }

        [Display(Name = "Pct", ResourceType = typeof(StandardReportClientText))]
        public double Pct { get; set; }

        /// <summary>
        /// A row without a rate: Code becomes empty, PlainLabel stays null, and Pct and BaseAmount
        /// stay zero.
        /// </summary>
        public SummationFields(string label, double sum)
        {
            this.Label = label;
            this.Sum = sum;
            this.Code = string.Empty;
        }
        /// <summary>
        /// A row with a rate appends the percentage to the label. For example, label VAT with pct
        /// 25 gives Label "VAT (25%)" and PlainLabel "VAT". The pct value is formatted with the
        /// current culture.
        /// </summary>
        public SummationFields(string label, double sum, string code, double pct, double baseAmount)
        {
            this.PlainLabel = label;
            this.Label = string.Format("{0} ({1}%)", label, pct);
            this.Sum = sum;
            this.Code = code;
            this.BaseAmount = baseAmount;
            this.Pct = pct;
        }
    }

    public static class StandardReportClientText
    {
        public static string Pct { get { return Localization.lookup("Percentage"); } }

        public static string FieldSum { get { return Localization.lookup("Sum"); } }

        public static string FieldCode { get { return Localization.lookup("Vat"); } }

        public static string ToDate { get { return Localization.lookup("ToDate"); } }

        public static string DueDate { get { return Localization.lookup("DueDate"); } }

        public static string FieldLabel { get { return Localization.lookup("Label"); } }

        /// <summary>
        /// Appends a literal percent sign, not a localized symbol, to the localized Label word.
        /// </summary>
        public static string FieldCustomLabel { get { return string.Format("{0} {1}", Localization.lookup("Label"), "%"); } }
        public static string FromDate { get { return Localization.lookup("FromDate"); } }

        public static string ReportName { get { return Localization.lookup("DocName"); } }

        public static string ReportMessage { get { return Localization.lookup("Message"); } }

        public static string CompanyLogo { get { return Localization.lookup("CompanyLogo"); } }

        public static string FieldBaseSum { get { return Localization.lookup("AmountBase"); } }

        public static string Message { get { return Localization.lookup("Message"); } }

        public static string Country { get { return Localization.lookup("Country"); } }

        public static string DefaultDate
        {
            get { return string.Format("{0} {1}", Localization.lookup("Default"), Localization.lookup("Date")); }
        }

        public static string FrontPageText { get { return string.Format("{0} {1}", Localization.lookup("FrontPage"), Localization.lookup("Text")); } }
    }

    public static class StandardReportUtility
    {
        /// <summary>
        /// Translates reportName into the account's document language rather than the user's
        /// current language. The company's country is used only when the account has neither a
        /// language nor a country.
        /// </summary>
        public static string GetLocalizedReportName(DCAccount dcAccount, CompanyClient compClient, string reportName)
        {
            Language language;
            if (dcAccount._Language != Language.None)
                language = dcAccount._Language;
            else
            {
                var country = (dcAccount._Country != CountryCode.None) ? dcAccount._Country : compClient._CountryId;
                language = Country2Language.Convert(country);
            }

            var langText = Localization.GetLocalization(language);
            return langText.Lookup(reportName);
        }

        /// <summary>
        /// Returns at most six rows (discount, net, three VAT rows, withholding), which is the
        /// list's initial capacity.
        /// </summary>
        public static SummationFields[] CreateSumFieldLines(DCInvoiceClient invoiceClient, DCAccount dcAccount, Company company, double LineTotalWithEndDiscount)
        {
            Language language;
            if (dcAccount._Language != Language.None)
                language = dcAccount._Language;
            else
            {
                var country = (dcAccount._Country != CountryCode.None) ? dcAccount._Country : company._CountryId;
                language = Country2Language.Convert(country);
            }
            var langText = Localization.GetLocalization(language);

            List<SummationFields> sumFields = new List<SummationFields>(6);
            // Zero means the caller supplied no base. The discountable base is then the line total
            // minus the amount exempt from end discount, e.g. 1000 - 200 = 800.
            if (LineTotalWithEndDiscount == 0)
                LineTotalWithEndDiscount = invoiceClient._LineTotal - invoiceClient._NoEndDiscountAmount;


            var eDisc = invoiceClient._CalcEndDiscount(LineTotalWithEndDiscount);
            // When the end discount works out to zero, neither the discount row nor the
            // net-before-VAT row is added.
            if (eDisc != 0)
            {
                sumFields.Add(new SummationFields(langText.Lookup("EndDiscount"), -eDisc, string.Empty, invoiceClient._EndDiscountPct, LineTotalWithEndDiscount));
                // The net row appears only when prices exclude VAT and at least one of the three
                // rates is nonzero. It subtracts the discount from the full _LineTotal, not from
                // the discountable base.
                if (!invoiceClient._PricesInclVat)
                {
                    if (invoiceClient._VatPct != 0 || invoiceClient._VatPct2 != 0 || invoiceClient._VatPct3 != 0)
                        sumFields.Add(new SummationFields(langText.Lookup("NetBeforeVAT"), invoiceClient._LineTotal - eDisc));
                }
            }

            // The same label serves all three VAT rows and depends only on whether prices include
            // VAT.
            var vatExpLablel = invoiceClient._PricesInclVat ? langText.Lookup("VatOfThis") : langText.Lookup("VatAmount");
            // A VAT row is added for each non-null VAT code, even when its total is zero.
            if (invoiceClient._Vat != null)
            {
                sumFields.Add(new SummationFields(vatExpLablel, invoiceClient._VatTotal, invoiceClient._Vat, invoiceClient._VatPct, invoiceClient._VatBase));
            }
            if (invoiceClient._Vat2 != null)
            {
                sumFields.Add(new SummationFields(vatExpLablel, invoiceClient._VatTotal2, invoiceClient._Vat2, invoiceClient._VatPct2, invoiceClient._VatBase2));
            }
            if (invoiceClient._Vat3 != null)
            {
                sumFields.Add(new SummationFields(vatExpLablel, invoiceClient._VatTotal3, invoiceClient._Vat3, invoiceClient._VatPct3, invoiceClient._VatBase3));
            }
            var wh = invoiceClient._Withholding;
            // The withholding row is added only for a nonzero amount, and it carries no code or
            // rate.
            if (wh != 0)
            {
                sumFields.Add(new SummationFields(langText.Lookup("Withholding"), wh));
            }
            return sumFields.ToArray();
        }

        public static string GetCountryName(DCAccount dcAccount, CompanyClient company)
        {
            // Returns the account country's name only when it differs from the company's country;
            // for the same country the result is null.
            return (dcAccount._Country != company._CountryId) ? UtilFunctions.CountryName(dcAccount._Country) : null;
        }
    }
}

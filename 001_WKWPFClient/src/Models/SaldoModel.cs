/*
 * Holds one balance row per account and financial year, all as preformatted strings, and turns it
 * into a fully quoted semicolon-separated CSV line.
 */
using WKWPFClient.Util;

namespace WKWPFClient.Models
{
    public class SaldoModel
    {
        public string DataSet { get; set; }
        public string LedgerNumber { get; set; }
        public string Account { get; set; }
        public string Amount { get; set; }
        public string RoundedAmount { get; set; }
        public string ColumnNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Text { get; set; }
        public string AccountType { get; set; }

        public string ToCSVLine()
        {
            // Replaces null with empty on the object itself, so these two properties stay non-null
            // after a call; AddQuotes already turns any other null into an empty quoted pair.
            DataSet = DataSet ?? "";
            LedgerNumber = LedgerNumber ?? "";

            return DataSet.AddQuotes() + ";" + LedgerNumber.AddQuotes() + ";" + Account.AddQuotes() + ";" + Amount.AddQuotes() + ";" + RoundedAmount.AddQuotes() + ";" + ColumnNumber.AddQuotes() + ";" + FromDate.AddQuotes() + ";" + ToDate.AddQuotes() + ";" + Text.AddQuotes() + ";" + AccountType.AddQuotes();
        }

    }
}

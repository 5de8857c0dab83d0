/*
 * Carries one ledger transaction and its account name, and renders it as a semicolon-separated CSV
 * line.
 */
using System;
using WKWPFClient.Util;

namespace WKWPFClient.Models
{
    public class PostingModel
    {
        public string Account { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public double Amount { get; set; }
        public string Description { get; set; }
        public int Voucher { get; set; }

        /// <summary>
        /// Text fields are quoted but Amount and Voucher are not; date and amount use
        /// current-culture formatting, and no separator follows the last column.
        /// </summary>
        public string ToCSVLine()
        {
            string line = "";
            line += Account.AddQuotes() + ";";
            line += Name.AddQuotes() + ";";
            line += Date.ToShortDateString().AddQuotes() + ";";
            line += Amount +
                    ";";
            line += Description.AddQuotes() + ";";
            line += Voucher;

            return line;
        }

    }
}

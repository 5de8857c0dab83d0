/*
 * Holds one account's rounded total and type, rendered as a CSV line where only AccountType is
 * quoted.
 */
using WKWPFClient.Util;

namespace WKWPFClient.Models
{
    public class WKIBModel
    {
        public string Account { get; set; }
        public string RoundedAmount { get; set; }
        public string AccountType { get; set; }

        public string ToCSVLine()
        {
            return Account + ";" + RoundedAmount + ";" + AccountType.AddQuotes();
        }
    }
}

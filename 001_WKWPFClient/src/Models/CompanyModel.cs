/*
 * Holds one company's contact and registration fields and flattens them into one
 * semicolon-separated line for the company CSV export.
 */
namespace WKWPFClient.Models
{
    public class CompanyModel
    {
        public string CVR { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zip { get; set; }
        public string KommuneNr { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Fields are written unquoted in declaration order, each followed by a semicolon, so the
        /// line ends with a trailing separator; null properties give empty columns.
        /// </summary>
        public string ToCSVLine()
        {
            string line = "";

            line += CVR + ";";
            line += Name + ";";
            line += Address1 + ";";
            line += Address2 + ";";
            line += Zip + ";";
            line += KommuneNr + ";";
            line += Phone + ";";
            line += Fax + ";";
            line += Website + ";";
            line += Email + ";";

            return line;
        }
    }
}

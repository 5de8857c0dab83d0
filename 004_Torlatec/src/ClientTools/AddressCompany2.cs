/*
 * Holds one address as loose text fields: street and its code, number and letter ranges, floor,
 * door, zip code, city names, country code, coname, municipality code and name, mailbox and free
 * text. Every field is an unchecked string that may be null or empty.
 */
namespace Torlatec.ClientTools
{
    public class AddressCompany2
    {
        public string street { get; set; }
        public string streetcode { get; set; }
        public string numberfrom { get; set; }
        public string numberto { get; set; }
        public string letterfrom { get; set; }        
        public string letterto { get; set; }
        public string floor { get; set; }
        public string door { get; set; }
        public string zipcode { get; set; }
        public string cityname { get; set; }
        public string altcityname { get; set; }
        public string countrycode { get; set; }
        public string coname { get; set; }
        public string freetext { get; set; }
        public string municode { get; set; }
        public string muniname { get; set; }
        public string mailbox { get; set; }
    }
}

/*
 * Maps a CountryCode to the Language used for it, through one switch with a fixed case for each
 * listed country.
 */
namespace Torlatec.Common.Enums
{
    /// <summary>
    /// Language spoken in a country, used when an account has no language of its own.
    /// </summary>
    public static class Country2Language
    {
        /// <summary>
        /// No country, or one without a language, gives Undefined.
        /// </summary>
        public static Language Convert(CountryCode country)
        {
            switch (country)
            {
                // Countries that share a language fall through to one return; Denmark and
                // Greenland both give da.
                case CountryCode.Denmark:
                case CountryCode.Greenland: return Language.da;
                case CountryCode.Norway: return Language.nb;
                case CountryCode.Sweden: return Language.sv;
                case CountryCode.Finland: return Language.fi;
                // The @ lets the C# keyword is be used as the member name.
                case CountryCode.Iceland: return Language.@is;
                case CountryCode.FaroeIslands: return Language.fo;
                case CountryCode.Germany: return Language.de;
                // Austria and Switzerland get their own German variants rather than de.
                case CountryCode.Austria: return Language.German_Austria;
                case CountryCode.Switzerland: return Language.German_Switzerland;
                case CountryCode.Netherlands: return Language.nl;
                // Belgium gets the Belgian French variant, while France and Luxembourg share plain
                // fr.
                case CountryCode.Belgium: return Language.French_Belgium;
                case CountryCode.France:
                case CountryCode.Luxembourg: return Language.fr;
                // These four share en; Canada gets its own English variant.
                case CountryCode.UnitedKingdom:
                case CountryCode.Ireland:
                case CountryCode.UnitedStates:
                case CountryCode.SouthAfrica: return Language.en;
                case CountryCode.Canada: return Language.English_Canada;
                case CountryCode.Spain: return Language.es;
                case CountryCode.Portugal: return Language.pt;
                case CountryCode.Italy: return Language.it;
                case CountryCode.Poland: return Language.pl;
                case CountryCode.Estonia: return Language.et;
                case CountryCode.Latvia: return Language.lv;
                case CountryCode.Lithuania: return Language.lt;
                case CountryCode.Slovenia: return Language.Slovenian;
                case CountryCode.China: return Language.ChineseSimple;
                // Any CountryCode without a case here, including a number cast to CountryCode with
                // no member, gives Undefined.
                default: return Language.Undefined;
            }
        }
    }
}

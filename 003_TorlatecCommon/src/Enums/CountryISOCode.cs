namespace Torlatec.Common
{
    /// <summary>
    /// ISO 3166 alpha-2 code of each country. Every member has the value of its CountryCode, so
    /// a CountryCode cast to this enum gives the ISO code as its name.
    /// </summary>
    public enum CountryISOCode : byte
    {
        NO = CountryCode.Norway,
        DK = CountryCode.Denmark,
        SE = CountryCode.Sweden,
        DE = CountryCode.Germany,
        FI = CountryCode.Finland,
        IS = CountryCode.Iceland,
        FO = CountryCode.FaroeIslands,
        GL = CountryCode.Greenland,
        AT = CountryCode.Austria,
        CH = CountryCode.Switzerland,
        NL = CountryCode.Netherlands,
        BE = CountryCode.Belgium,
        LU = CountryCode.Luxembourg,
        GB = CountryCode.UnitedKingdom,
        IE = CountryCode.Ireland,
        FR = CountryCode.France,
        ES = CountryCode.Spain,
        PT = CountryCode.Portugal,
        IT = CountryCode.Italy,
        PL = CountryCode.Poland,
        EE = CountryCode.Estonia,
        LV = CountryCode.Latvia,
        LT = CountryCode.Lithuania,
        SI = CountryCode.Slovenia,
        CN = CountryCode.China,
        US = CountryCode.UnitedStates,
        CA = CountryCode.Canada,
        ZA = CountryCode.SouthAfrica,
    }
}

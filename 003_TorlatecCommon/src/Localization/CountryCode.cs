namespace Torlatec.Common
{
    /// <summary>
    /// Country of a company, debtor or creditor, streamed as one byte. Unknown (0) is no
    /// country. Denmark is 2 and Germany 4, the values the register lookup takes.
    /// </summary>
    public enum CountryCode : byte
    {
        Unknown,
        None = Unknown,
        Norway,
        Denmark,
        Sweden,
        Germany,
        Finland,
        Iceland,
        FaroeIslands,
        Greenland,
        Austria,
        Switzerland,
        Netherlands,
        Belgium,
        Luxembourg,
        UnitedKingdom,
        Ireland,
        France,
        Spain,
        Portugal,
        Italy,
        Poland,
        Estonia,
        Latvia,
        Lithuania,
        Slovenia,
        China,
        UnitedStates,
        Canada,
        SouthAfrica,
    }
}

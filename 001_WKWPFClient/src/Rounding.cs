/*
 * Selects the unit that CalculateRounding rounds account sums to.
 */
namespace WKWPFClient
{
    public enum Rounding
    {
        HeleKroner,
        Tusinder,
        Millioner
    }
}

namespace Torlatec.Common.Utility
{
    /// <summary>
    /// Order of day, month and year in a date text. FromSettings takes the order of the current culture.
    /// </summary>
    public enum DateFormat
    {
        FromSettings,
        ymd,
        DDMMYY,
    }
}

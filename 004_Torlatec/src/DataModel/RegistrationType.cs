namespace Torlatec.DataModel
{
    /// <summary>
    /// Positional values: Hours is 0 and Mileage is 1, so reordering changes their meaning.
    /// </summary>
    public enum RegistrationType
    {
        Hours,
        Mileage,
        // Time postings are the hours registrations.
        TimePosting = Hours
    }
}

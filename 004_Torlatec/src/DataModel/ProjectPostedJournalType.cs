/*
 * Posted journal kinds for projects: Journal is 0, Time is 1.
 */
namespace Torlatec.DataModel
{
    public enum ProjectPostedJournalType
    {
        Journal,
        Time
    }
}

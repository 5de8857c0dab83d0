/*
 * Project phases numbered in declaration order, Created 0 through Paused 6.
 */
namespace Torlatec.DataModel
{
    public enum ProjectPhase
    {
        Created,
        Offer,
        Accepted,
        InProgress,
        ReportedAsFinished,
        Completed,
        Paused
    }
}

/*
 * Recurrence choices: Never is 0, then Month1 through Month36 rising.
 */
namespace Torlatec.DataModel
{
    public enum RecurringMethod
    {
        Never,
        Month1,
        Month2,
        Month3,
        Month4,
        Month6,
        Month12,
        Month24,
        Month36
    }
}

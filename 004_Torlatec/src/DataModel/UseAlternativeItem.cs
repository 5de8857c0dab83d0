/*
 * Alternative-item choices: Never 0, Always 1, ZeroOnStock 2, in order.
 */
namespace Torlatec.DataModel
{
    public enum UseAlternativeItem
    {
        Never, Always, ZeroOnStock
    }
}

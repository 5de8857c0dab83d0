/*
 * Support request kinds, numbered from Question 0 through Error 4.
 */
namespace Torlatec.DataModel
{
    public enum SupportType
    {
        Question,
        Help,
        Remark,
        Suggestion,
        Error
    }
}

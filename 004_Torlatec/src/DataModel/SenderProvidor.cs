/*
 * Sender choices, with Default as 0 and so the unset value.
 */
namespace Torlatec.DataModel
{
    public enum SenderProvidor
    {
        Default,
        Microsoft,
        EmailManager
    }
}

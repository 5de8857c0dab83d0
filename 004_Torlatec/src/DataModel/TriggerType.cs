/*
 * Trigger kinds in declaration order, Init 0 through OnUpdate 7.
 */
namespace Torlatec.DataModel
{
    public enum TriggerType
    {
        Init, PageClose,

        PageLoad,

        OnEnter,

        OnLeave,

        OnDelete,

        OnInsert, OnUpdate
    }
}

/*
 * Storage choices where None is 0, followed by Register and Move.
 */
namespace Torlatec.DataModel
{
    public enum StorageRegister
    {
        None,
        Register,
        Move
    }
}

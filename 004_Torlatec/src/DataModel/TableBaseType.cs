/*
 * Byte-backed table kinds: Standard is 0, Transaction is 1.
 */
namespace Torlatec.DataModel
{
    public enum TableBaseType : byte { Standard, Transaction, }
}

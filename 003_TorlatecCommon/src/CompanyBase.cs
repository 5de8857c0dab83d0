/*
 * Defines a contract requiring implementers to expose an integer RowId through a getter.
 */
namespace Torlatec.Common
{
    public interface CompanyBase
    {
        int RowId { get; }
    }
}

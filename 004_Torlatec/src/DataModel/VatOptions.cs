/*
 * Byte-backed VAT options: Optional 0, Mandatory 1, Fixed 2, NoVat 3.
 */
namespace Torlatec.DataModel
{
    public enum VatOptions : byte { Optional, Mandatory, Fixed, NoVat }
}

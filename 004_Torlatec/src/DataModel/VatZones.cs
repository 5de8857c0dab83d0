/*
 * Byte-backed VAT zones numbered 0 to 4, Domestic through VatFree.
 */
namespace Torlatec.DataModel
{
    public enum VatZones : byte { Domestic, EU, Foreign, NoVatReg, VatFree }
}

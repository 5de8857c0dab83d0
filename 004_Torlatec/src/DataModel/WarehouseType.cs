/*
 * Warehouse kinds in declaration order; Normal is 0, the default of an unset value.
 */
using System;


namespace Torlatec.DataModel
{
    public enum WarehouseType
    {
        Normal,
        PickingLocation,
        Quarantine,
        Buffer,
        EnvironmentCold,
        ReducedDurability,
        Bonded,
        TransitWarehouse
    }

}

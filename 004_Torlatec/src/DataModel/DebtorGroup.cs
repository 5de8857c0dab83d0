/*
 * Makes a DCGroup with type code 1 that reports its own type as its base entity type.
 */
using System;

namespace Torlatec.DataModel
{
    public class DebtorGroup : DCGroup, Torlatec.Common.IdKey
    {
        internal override byte __DCType() { return 1; }
        public System.Type BaseEntityType()
        {
            return typeof(DebtorGroup);
        }
    }
}

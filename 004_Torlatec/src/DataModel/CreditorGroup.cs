/*
 * Makes a DCGroup with type code 2 that reports its own type as its base entity type.
 */
using System;

namespace Torlatec.DataModel
{
    public class CreditorGroup : DCGroup, Torlatec.Common.IdKey
    {
        internal override byte __DCType() { return 2; }
        public System.Type BaseEntityType()
        {
            return typeof(CreditorGroup);
        }
    }
}

/*
 * Dimension 1: __DimType returns 1, giving class id 141, and BaseEntityType reports GLDimType1 for
 * cache lookups.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLDimType1 : GLDimType, TorlatecBaseEntity, IdKey
    {
        public override byte __DimType()
        {
            return 1;
        }

        public System.Type BaseEntityType()
        {
            return typeof(GLDimType1);
        }
    }
}

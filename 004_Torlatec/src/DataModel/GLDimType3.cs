/*
 * Dimension 3: __DimType returns 3, giving class id 143, and BaseEntityType reports GLDimType3 for
 * cache lookups.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLDimType3 : GLDimType, TorlatecBaseEntity, IdKey
    {
        public override byte __DimType()
        {
            return 3;
        }
        public System.Type BaseEntityType()
        {
            return typeof(GLDimType3);
        }
    }
}

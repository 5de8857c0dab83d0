/*
 * Dimension 4: __DimType returns 4, giving class id 144, and BaseEntityType reports GLDimType4 for
 * cache lookups.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLDimType4 : GLDimType, TorlatecBaseEntity, IdKey
    {
        public override byte __DimType()
        {
            return 4;
        }
        public System.Type BaseEntityType()
        {
            return typeof(GLDimType4);
        }
    }
}

/*
 * Dimension 2: __DimType returns 2, giving class id 142, and BaseEntityType reports GLDimType2 for
 * cache lookups.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLDimType2 : GLDimType, TorlatecBaseEntity, IdKey
    {
        public override byte __DimType()
        {
            return 2;
        }
        public System.Type BaseEntityType()
        {
            return typeof(GLDimType2);
        }
    }
}

/*
 * Dimension 5: __DimType returns 5, giving class id 145, and BaseEntityType reports GLDimType5 for
 * cache lookups.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public partial class GLDimType5 : GLDimType, TorlatecBaseEntity, IdKey
    {
        public override byte __DimType()
        {
            return 5;
        }
        public System.Type BaseEntityType()
        {
            return typeof(GLDimType5);
        }
    }
}

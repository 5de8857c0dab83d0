/*
 * Group type 2 of CrmMember, giving ClassId 192; loadFields uses this cache for every group other
 * than 1.
 */
using Torlatec;
using Torlatec.Common;
using System;
using Torlatec.API.Service;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    public class CrmProduct : CrmMember, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        public override byte __GrpType() { return 2; }
        public Type BaseEntityType() { return typeof(CrmProduct); }
    }
}

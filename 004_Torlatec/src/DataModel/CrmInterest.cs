/*
 * Group type 1 of CrmMember, so its ClassId is 191 and CrmMember.loadFields consults its cache.
 */
using Torlatec;
using Torlatec.Common;
using System;
using Torlatec.API.Service;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    public class CrmInterest : CrmMember, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        public override byte __GrpType() { return 1; }
        public Type BaseEntityType() { return typeof(CrmInterest); }
    }
}

using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Group of projects (Project._Group), kept like the other order groups: type code 17, so
    /// ClassId 188.
    /// </summary>
    public class ProjectGroup : DCOrderGroup, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        internal override byte __DCType() { return 17; }
        public Type BaseEntityType() { return typeof(ProjectGroup); }
    }
}

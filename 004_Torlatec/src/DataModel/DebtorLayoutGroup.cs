/*
 * Debtor layout group: setup type 1 selects the sales branch of DCLayoutGroup serialization and
 * gives ClassId 161.
 */
using Torlatec.Common;
using System;

namespace Torlatec.DataModel
{
    public class DebtorLayoutGroup : DCLayoutGroup, TorlatecBaseEntity, IdKey, IRowId
    {
        public override byte __SetupType() { return 1; }
        public Type BaseEntityType()
        {
            return typeof(DebtorLayoutGroup);
        }
    }
}

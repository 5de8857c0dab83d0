/*
 * Creditor layout group: setup type 2 selects the purchase branch of DCLayoutGroup serialization
 * and gives ClassId 162.
 */
using Torlatec.Common;
using System;

namespace Torlatec.DataModel
{
    public class CreditorLayoutGroup : DCLayoutGroup, TorlatecBaseEntity, IdKey, IRowId
    {
        public override byte __SetupType() { return 2; }
        public Type BaseEntityType()
        {
            return typeof(CreditorLayoutGroup);
        }
    }
}

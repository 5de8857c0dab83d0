/*
 * Marks price lists of kind 1 and reports DebtorPriceList as the entity type.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class DebtorPriceList : InvPriceList, IdKey
    {
        public override byte __DCType() { return 1; }
        public override Type BaseEntityType()
        {
            return typeof(DebtorPriceList);
        }
    }
}

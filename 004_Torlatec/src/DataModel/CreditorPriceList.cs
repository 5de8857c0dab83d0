/*
 * Marks price lists of kind 2 and reports CreditorPriceList as the entity type.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class CreditorPriceList : InvPriceList, IdKey
    {
        public override byte __DCType() { return 2; }
        public override Type BaseEntityType()
        {
            return typeof(CreditorPriceList);
        }
    }
}

/*
 * Gives a DCInvoice subclass the type code 8 and reports its own type as its base entity type.
 */
using System;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class DebtorDeliveryNote : DCInvoice
    {
        public override byte __DCType() { return 8; }
        public override System.Type BaseEntityType()
        {
            return typeof(DebtorDeliveryNote);
        }
    }
}

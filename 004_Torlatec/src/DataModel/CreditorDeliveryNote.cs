/*
 * Gives a DCInvoice subclass the type code 9 and reports its own type as its base entity type.
 */
using System;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class CreditorDeliveryNote : DCInvoice
    {
        public override byte __DCType() { return 9; }
        public override System.Type BaseEntityType()
        {
            return typeof(CreditorDeliveryNote);
        }
    }
}

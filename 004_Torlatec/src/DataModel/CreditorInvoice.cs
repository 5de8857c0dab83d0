/*
 * A DCInvoice subclass with class id 78 and type code 2 that reports its own type as its base
 * entity type.
 */
using System;

namespace Torlatec.DataModel
{
    public class CreditorInvoice : DCInvoice
    {
        public const int CLASSID = 78;
        public override byte __DCType() { return 2; }
        public override System.Type BaseEntityType()
        {
            return typeof(CreditorInvoice);
        }
    }
}

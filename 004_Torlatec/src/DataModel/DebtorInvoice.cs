/*
 * A DCInvoice subclass with class id 77 and type code 1 that reports its own type as its base
 * entity type.
 */
using System;

namespace Torlatec.DataModel
{
    public class DebtorInvoice : DCInvoice
    {
        public const int CLASSID = 77;
        public override byte __DCType() { return 1; }
        public override System.Type BaseEntityType()
        {
            return typeof(DebtorInvoice);
        }
    }
}

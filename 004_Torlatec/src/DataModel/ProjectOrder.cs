/*
 * A DCInvoice subclass with class id 79 and type code 12 that reports its own type as its base
 * entity type.
 */
using System;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class ProjectOrder : DCInvoice
    {
        public const int CLASSID = 79;
        public override byte __DCType() { return 12; }
        public override System.Type BaseEntityType()
        {
            return typeof(ProjectOrder);
        }
    }
}

/*
 * Holds, with no behavior, a property's display name and name, its Type, a ForeignKey type and an
 * enum name.
 */
using Torlatec.Common;
using System;

namespace Torlatec.ClientTools.Controls
{
    public class DisplayProperties
    {
        public string DisplayName { get; set; }
        public string PropertyName { get; set; }
        public Type PropertyType;
        public Type ForeignKey;
        public string EnumName;
    }
}

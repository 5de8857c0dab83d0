using System;

namespace Torlatec.Common.DataModelAttribute
{
    /// <summary>
    /// Marks a member the crud API handles in a special way; ReadOnly members are sent to the
    /// client but never written back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class CrudAPIAttribute : Attribute
    {
        public bool ReadOnly { get; set; }
    }
}

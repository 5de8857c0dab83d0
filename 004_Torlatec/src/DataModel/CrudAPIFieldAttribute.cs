using System;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Marks a member of a record for the crud API; SkipCol members are no column of their own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class CrudAPIFieldAttribute : Attribute
    {
        public bool SkipCol { get; set; }
    }
}

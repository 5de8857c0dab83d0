using System;

namespace Torlatec.Common.Attributes
{
    /// <summary>
    /// Column type of a field where the type of the member does not tell it.
    /// </summary>
    public enum SQLColumnType
    {
        MONEY,
        COMMENT,
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class SQLTypeAttribute : Attribute
    {
        public SQLTypeAttribute(SQLColumnType columnType) { ColumnType = columnType; }

        public SQLColumnType ColumnType { get; }
    }
}

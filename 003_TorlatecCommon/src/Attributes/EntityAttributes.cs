using System;

namespace Torlatec.Common
{
    /// <summary>
    /// Marks a property whose value is a key of another table (ForeignKeyTable), so lookups,
    /// filters and validation can find the referenced records.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute() { }
        public ForeignKeyAttribute(Type foreignKeyTable) { ForeignKeyTable = foreignKeyTable; }

        /// <summary>Table the key refers to; null when it depends on another field.</summary>
        public Type ForeignKeyTable { get; set; }
        /// <summary>SQLCacheFilter type that limits the records offered for the key.</summary>
        public Type CacheFilter { get; set; }
        /// <summary>False when the key is not checked against the table.</summary>
        public bool IsValidate { get; set; } = true;
        /// <summary>True when the property name is shown instead of the table name.</summary>
        public bool ShowPropertyName { get; set; }
    }

    /// <summary>
    /// Marks a property that has no column: it is computed or looked up, so it is not filtered
    /// or sorted on by the server.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, Inherited = true)]
    public class NoSQLAttribute : Attribute
    {
    }

    /// <summary>
    /// The same as NoSQLAttribute, under the name some entities use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, Inherited = true)]
    public class NoSqlAttribute : NoSQLAttribute
    {
    }

    /// <summary>
    /// Marks a member that the management database does not store.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class NoSqlManagementAttribute : Attribute
    {
    }

    /// <summary>
    /// Tells whether a member is left out of the mapping to columns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class NotMappedAttribute : Attribute
    {
        public NotMappedAttribute(bool notMapped) { NotMapped = notMapped; }

        public bool NotMapped { get; }
    }

    /// <summary>
    /// Marks a price property; Mask is the number format it is shown with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class PriceAttribute : Attribute
    {
        public string Mask { get; set; }
    }

    /// <summary>
    /// Marks a property that holds one of the dimensions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DimensionAttribute : Attribute
    {
        public DimensionType Type { get; set; }
    }

    /// <summary>
    /// Marks a property whose column information is set from the table definition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class SetColumnInfoAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property that the client refreshes when the record changes on the server.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class AutoRefreshAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property the user fills in when data is entered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class InputFieldDataAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property that is a column the user defined.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class UserColumnAttribute : Attribute
    {
    }

    /// <summary>
    /// Text of a setting or class, shown where no localized label is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class LabelAttribute : Attribute
    {
        public LabelAttribute() { }
        public LabelAttribute(string label) { Label = label; }

        public string Label { get; }
    }

    /// <summary>
    /// Names the table an entity class is stored in. IsAbstract marks a class that is only the
    /// base of the classes that use the table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TorlatecBaseAttribute : Attribute
    {
        public TorlatecBaseAttribute(string tableName) { TableName = tableName; }
        public TorlatecBaseAttribute(string tableName, bool isAbstract) { TableName = tableName; IsAbstract = isAbstract; }

        public string TableName { get; }
        public bool IsAbstract { get; }
    }

    /// <summary>
    /// Marks an entity whose table holds the company id inline, with the column of the company
    /// id and the number of key columns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class InlineCompanyAttribute : Attribute
    {
        public InlineCompanyAttribute(int companyColumn, int keyColumns) { CompanyColumn = companyColumn; KeyColumns = keyColumns; }

        public int CompanyColumn { get; }
        public int KeyColumns { get; }
    }

    /// <summary>
    /// Name the key of an entity is known under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class UniKeyAliasAttribute : Attribute
    {
        public UniKeyAliasAttribute(string alias) { Alias = alias; }

        public string Alias { get; }
    }

    /// <summary>
    /// Number of the leading columns that together are unique.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class UniqueColumnsAttribute : Attribute
    {
        public UniqueColumnsAttribute(int columns) { Columns = columns; }

        public int Columns { get; }
    }
}

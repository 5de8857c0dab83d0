using System;

namespace Torlatec.Common
{
    /// <summary>
    /// Operator of one node of a filter. The text operators StartsWith2, Contains2 and
    /// EndsWith2 stand next to each other, since they are tested as a range. The other names are
    /// the forms the older callers use for the same operators.
    /// </summary>
    public enum CompareOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual,
        StartsWith2,
        Contains2,
        EndsWith2,
        And,

        GreaterThanOrEqual = GreaterThanEqual,
        LessThanOrEqual = LessThanEqual,
        BeginsWith = StartsWith2,
        Contains = Contains2,
        EndsWith = EndsWith2,
        /// <summary>Lower bound of a range; an upper bound may be joined to it.</summary>
        GreaterTHAN = GreaterThanEqual,
        /// <summary>Upper bound of a range.</summary>
        LowerTHEN = LessThanEqual,
    }

    /// <summary>
    /// Kind of a filter element. Or and And are the conditions (up to And); everything after
    /// Sort is a setting of the query, not a condition.
    /// </summary>
    public enum SelectType
    {
        Or,
        And,
        WhereFromString,
        Aggregate,
        Sort,
        Order = Sort,
        Take,
        Skip,
        GenerateSQL,
        Distinct,
    }

    /// <summary>
    /// Limits of a query. MaxPropValuePair may not pass MaxDepth, since the filter entries are
    /// collected in MaxDepth + 1 slots; the server evaluates at most 100 comparisons.
    /// </summary>
    public static class BaseDocument
    {
        /// <summary>Most masters one query may be restricted to.</summary>
        public const int MaxMaster = 100;
        public const int MaxDepth = 50;
        public const int MaxPropValuePair = MaxDepth;
        public const int MaxPropValuePairInOrList = 100;
    }

    /// <summary>
    /// Class ids whose query streams the whole select record, so the server can read its
    /// property values.
    /// </summary>
    public static class PackageCompaniesClasses
    {
        public const int GLAccountClientClassId = 4;
        public const int InvSalesOrderClassId = 520;
        public const int InvUnitGroupPriceClassId = 521;
        public const int InvDimPriceClassId = 522;
        public const int InvDimLinePriceClassId = 523;
        public const int InvDimLineClassId = 524;
    }

    /// <summary>
    /// Method ids of the inventory, posting and production calls.
    /// </summary>
    public static class MethodId
    {
        public static readonly Guid InventoryAPI_JoinTwoItems = new Guid("46108FCD-9445-4BC1-A720-F3D40F46FDCB");
        public static readonly Guid InventoryAPI_JoinTwoWarehouses = new Guid("439C99AD-BD7C-465C-BEC0-30BE65CC6F4E");
        public static readonly Guid InventoryAPI_JoinTwoLocations = new Guid("6E233970-E69D-4A40-B70B-15F6537D7273");
        public static readonly Guid InventoryAPI_RecalculateBOMPrices = new Guid("0EA764B5-E128-4FBC-9763-CED4A6061842");
        public static readonly Guid PostingAPI_PostJournal = new Guid("B36AF8E3-3405-4DDC-95AC-466755AD1574");
        public static readonly Guid PostingAPI_DeleteJournalLines = new Guid("FDC9BF27-F8BA-476F-B0FC-94BE1E37693E");
        public static readonly Guid PostingAPI_ReStateCost = new Guid("5B4D4F1C-AB54-4637-9A2D-1F4DEB372347");
        public static readonly Guid PostingAPI_RecalcStorage = new Guid("4A036922-A3E7-4728-8756-4D02C4E1E3CB");
        public static readonly Guid PostingAPI_RecalcSeriaBatch = new Guid("0F6FC342-90DE-476E-97B0-43DB79E20580");
        public static readonly Guid PostingAPI_DeletePostedJournal = new Guid("D52E9AD8-27D0-449D-BFE0-F2A5B3B77D48");
        public static readonly Guid ProductionAPI_CreateProductionLines = new Guid("5D056C7E-520A-4052-A2F1-DC64534C01BA");
        public static readonly Guid ProductionAPI_ReportAsFinished = new Guid("F61F3035-A0F6-4FA0-9F17-97202CC62C83");
        public static readonly Guid ProductionAPI_CreateProductionFromProduction = new Guid("F025B068-0CC8-48E5-A36D-065E2B9430F1");
        public static readonly Guid ProductionAPI_DeletePostedProduction = new Guid("A0DE1CC7-7C35-40E5-B23B-F8B6F2A9331C");
    }
}

using System;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Marks a property that report designers may use; UtilFunctions lists them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ReportingAttribute : Attribute
    {
    }

    /// <summary>
    /// A text property whose values are the list AppEnums.[EnumName]; Enumtype is the enum behind
    /// it, and MinSelectedIndex the first position that may be chosen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class AppEnumAttribute : Attribute
    {
        public string EnumName { get; set; }
        public Type Enumtype { get; set; }
        public int MinSelectedIndex { get; set; }
    }

    /// <summary>
    /// A row that carries an item and up to five variants, read and written as one
    /// ';'-separated text by InvVariant.
    /// </summary>
    public interface IVariant
    {
        string Item { get; }
        string Variant1 { get; set; }
        string Variant2 { get; set; }
        string Variant3 { get; set; }
        string Variant4 { get; set; }
        string Variant5 { get; set; }
        string Variant1Name { get; }
        string Variant2Name { get; }
        string Variant3Name { get; }
        string Variant4Name { get; }
        string Variant5Name { get; }
    }

    // Data roots of the standard reports; the report designer reads their public properties.
    public interface IStandardReportClient { }
    public interface IDebtorStandardReport { }
    public interface ICreditorStandardReport { }
    public interface IProductionStandardReport { }
    public interface IStandardBalanceReportClient { }
}

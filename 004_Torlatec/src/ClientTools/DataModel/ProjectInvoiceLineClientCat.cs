/*
 * Read-only client view of a project invoice line. Each property hides the ProjectInvoiceLineCat
 * member with new and returns its backing field, and there are no setters, so nothing can be
 * edited through this type. Display attributes take their captions from ProjectInvoiceLineCatText.
 * ForeignKey attributes on Category, Employee and the five dimensions name the table each stored
 * code refers to.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Common.User;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Every property performs a fresh Localization lookup on each read. InvoiceCategory and
    /// SalesAmount combine two keys with a single space, so lookups "Invoice" and "Category" become
    /// "&lt;Invoice caption&gt; &lt;Category caption&gt;".
    /// </summary>
    public class ProjectInvoiceLineCatText
    {
        public static string Date { get { return Localization.lookup("Date"); } }
        public static string Unit { get { return Localization.lookup("Unit"); } }
        public static string Origin { get { return Localization.lookup("Origin"); } }
        public static string Qty { get { return Localization.lookup("Qty"); } }
        public static string Duty { get { return Localization.lookup("Duty"); } }
        public static string CostPrice { get { return Localization.lookup("CostPrice"); } }
        public static string Price { get { return Localization.lookup("Price"); } }
        public static string DiscountPct { get { return Localization.lookup("DiscountPct"); } }
        public static string JournalPostedId { get { return Localization.lookup("JournalPostedId"); } }
        public static string Voucher { get { return Localization.lookup("Voucher"); } }
        public static string Text { get { return Localization.lookup("Text"); } }
        public static string TransType { get { return Localization.lookup("TransType"); } }
        public static string HasVoucher { get { return Localization.lookup("HasVoucher"); } }
        public static string Project { get { return Localization.lookup("Project"); } }
        /// <summary>
        /// The Item caption comes from the "ItemNumber" key, not from a key named "Item".
        /// </summary>
        public static string Item { get { return Localization.lookup("ItemNumber"); } }
        public static string Employee { get { return Localization.lookup("Employee"); } }
        public static string InvoiceCategory { get { return Localization.lookup("Invoice") + " " + Localization.lookup("Category"); } }
        /// <summary>
        /// Looks up "Category" alone. This is the short caption used on the Category property,
        /// while InvoiceCategory uses the two-word caption.
        /// </summary>
        public static string PrCategory { get { return Localization.lookup("Category"); } }
        public static string SalesAmount { get { return Localization.lookup("Sales") + " " + Localization.lookup("Amount"); } }
    }

    public class ProjectInvoiceLineCatClient : ProjectInvoiceLineCat, INotifyPropertyChanged
    {
        #region Properties

        [Display(Name = "Date", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new DateTime Date { get { return _Date; } }

        [Display(Name = "Unit", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new byte Unit { get { return _Unit; } }

        [Display(Name = "Origin", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new byte Origin { get { return _Origin; } }

        [Display(Name = "Qty", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new double Qty { get { return _Qty; } }

        [Display(Name = "Duty", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new double Duty { get { return _Duty; } }

        [Display(Name = "CostPrice", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new double CostPrice { get { return _CostPrice; } }

        [Display(Name = "Price", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new double Price { get { return _Price; } }

        [Display(Name = "DiscountPct", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new double DiscountPct { get { return _DiscountPct; } }

        [Display(Name = "Voucher", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new int Voucher { get { return _Voucher; } }

        [Display(Name = "JournalPostedId", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new int JournalPostedId { get { return _JournalPostedId; } }

        [Display(Name = "Text", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new string Text { get { return _Text; }}

        [Display(Name = "TransType", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new string TransType { get { return _TransType; } }

        /// <summary>
        /// The DocumentRef value is shown under the HasVoucher caption. The stored int is returned
        /// unchanged.
        /// </summary>
        [Display(Name = "HasVoucher", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new int DocumentRef { get { return _DocumentRef; } }

        [Display(Name = "Project", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new string Project { get { return _Project; } }

        [Display(Name = "Item", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new string Item { get { return _Item; } }

        /// <summary>
        /// Category takes the PrCategory caption and is linked to the PrCategory table.
        /// </summary>
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectInvoiceLineCatText))]
        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        public new string Category { get { return _Category; } }

        [Display(Name = "InvoiceCategory", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new string InvoiceCategory { get { return _InvoiceCategory; } }

        [Display(Name = "Employee", ResourceType = typeof(ProjectInvoiceLineCatText))]
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        public new string Employee { get { return _Employee; } }

        [Display(Name = "SalesAmount", ResourceType = typeof(ProjectInvoiceLineCatText))]
        public new double SalesAmount { get { return _SalesAmount; } }

        #endregion

        /// <summary>
        /// Dimension1 to Dimension5 read the backing fields _Dim1 to _Dim5. Each is linked to its
        /// own GLDimType table, and unlike the members above they carry no Display attribute.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public new string Dimension1 { get { return _Dim1; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public new string Dimension2 { get { return _Dim2; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public new string Dimension3 { get { return _Dim3; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public new string Dimension4 { get { return _Dim4; } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public new string Dimension5 { get { return _Dim5; } }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Declared with new, so it hides the base event of the same name. Handlers attached
        /// through a ProjectInvoiceLineCat reference subscribe to the base event and are not
        /// reached by the notifier below.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscriber on this class's event, it returns without raising anything.
        /// </summary>
        public new void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

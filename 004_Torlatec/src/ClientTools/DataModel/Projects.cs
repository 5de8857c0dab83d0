/*
 * Client-side binding classes for project data. Two classes wrap ProjectCategory and
 * ProjectCategoryCharge rows: their properties read and write the inherited backing fields and
 * raise PropertyChanged on each set, and read-only properties look up related records through
 * ClientHelper and Global using the row's CompanyId. Setting a key field also raises change
 * notices for the computed properties built from it, so bound views reread them. A static class
 * builds localized labels from Localization.lookup, a comparer sorts projects by number from
 * highest to lowest, and a cache filter keeps the projects of one debtor account.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.Util;
using Torlatec.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Bindable row for a project's category, identified by the pair Project plus PrCategory; the
    /// charge figures are exposed read-only.
    /// </summary>
    [ClientTable(LabelKey = "ProjectCategory")]
    public class ProjectCategoryClient : ProjectCategory, INotifyPropertyChanged
    {
        #region Properties (8) 

        /// <summary>
        /// Key part one; its setter raises only the "Project" notice, so ProjectRef is not
        /// announced as changed.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Project)), Display(Name = "Project", ResourceType = typeof(ProjectTransClientText)), Required, Key]
        public string Project
        {
            get { return _Project; }
            set
            {
                _Project = value;
                NotifyPropertyChanged("Project");
            }
        }

        /// <summary>
        /// Key part two, and the source for CategoryName, CatType and PrCategoryRef, which are all
        /// computed from _PrCategory on each read.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(PrStandardCategoryText)), Required, Key]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                _PrCategory = value;
                // CategoryName and CatType hold no state of their own, so these extra notices are
                // the only way bound views learn that their values moved with the new category.
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
                NotifyPropertyChanged("CatType");
            }
        }

        ///<summary>CategoryName</summary>
        ///<Label>CategoryName</Label>
        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public String CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory); } }

        /// <summary>
        /// Text form of the referenced category's type, resolved again on every read.
        /// </summary>
        [AppEnum(EnumName = "CategoryType")]
        [NoSQL]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        public string CatType
        {
            get
            {
                // Looks up the PrCategory record for this company by key; an unset or unknown
                // category key gives no record.
                var rec = (PrCategory)ClientHelper.GetRef(CompanyId, typeof(PrCategory), _PrCategory);
                if (rec != null)
                    return AppEnums.CategoryType.ToString((int)rec._CatType);
                // With no record there is no type to show, so bound views get null rather than a
                // default enum name.
                return null;
            }
        }

        /// <summary>
        /// The four charge values have no setter here and raise no notices; they show whatever the
        /// base fields hold when the row is loaded.
        /// </summary>
        [Display(Name = "CostPctCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double CostPctCharge { get { return _CostPctCharge; } }
        [Display(Name = "CostAmountCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double CostAmountCharge { get { return _CostAmountCharge; } }
        [Display(Name = "SalesPctCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double SalesPctCharge { get { return _SalesPctCharge; } }
        [Display(Name = "SalesAmountCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double SalesAmountCharge { get { return _SalesAmountCharge; } }
        #endregion Properties 
        #region INotifyPropertyChanged members (1 event, 1 method) 

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can tell bound views to reread any property, including the
        /// computed ones.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region CalculatedFields (4 properties) 

        /// <summary>
        /// JsonIgnore keeps this self-reference out of serialized output, where it would point back
        /// at the same object.
        /// </summary>
        [JsonIgnore]
        public Object CalculatedFields { get { return this; } } // JSon consistency - we need a fake property that we are able to reference


        /// <summary>
        /// Resolved through Global on every read for the row's CompanyId; nothing is cached on the
        /// row.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        [Reporting]
        public ProjectClient ProjectRef
        {
            get
            {
                // Looked up on each access from _Project, so the result always matches the current
                // Project value.
                return ClientHelper.GetRefClient<ProjectClient>(this.CompanyId, typeof(Project), _Project);
            }
        }

        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(this.CompanyId, typeof(PrCategory), _PrCategory); } }

        #endregion
    }

    /// <summary>
    /// Bindable charge line for a project and category. RowId joins Project and PrCategory in the
    /// key, which lets one project and category pair hold several lines.
    /// </summary>
    [ClientTable(LabelKey = "CategoryCharge")]
    public class ProjectCategoryChargeClient : ProjectCategoryCharge, INotifyPropertyChanged
    {
        #region Properties (7) 

        /// <summary>
        /// Gets or sets Project.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Project)), Display(Name = "Project", ResourceType = typeof(ProjectTransClientText)), Required, Key]
        public string Project
        {
            get { return _Project; }
            set
            {
                _Project = value;
                // Only the Project notice is raised; ProjectRef is recomputed on the next read
                // without an announcement.
                NotifyPropertyChanged("Project");
            }
        }

        /// <summary>
        /// Gets or sets PrCategory.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(PrStandardCategoryText)), Required, Key]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                _PrCategory = value;
                // This class has no CatType, so CategoryName is the only computed property to
                // announce here.
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
            }
        }

        ///<summary>RowId</summary>
        ///<Label>RowId</Label>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText)), Key]
        public int PrimaryKeyId
        {
            // The getter reads the base RowId while the setter writes _RowId directly, and the
            // change is announced under the name PrimaryKeyId.
            get { return RowId; }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }

        ///<summary>CategoryName</summary>
        ///<Label>CategoryName</Label>
        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public String CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory); } }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [Display(Name = "Comment", ResourceType = typeof(PrStandardCategoryText))]
        public string Name
        {
            get { return _Name; }
            set
            {
                // Free text shown with the Comment label.
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        [Display(Name = "Value", ResourceType = typeof(PrStandardCategoryText))]
        public double Value
        {
            get { return _Value; }
            set
            {
                // Its meaning depends on ChargeType, which selects among the PctChargeType
                // entries.
                _Value = value;
                NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets ChargeType.
        /// </summary>
        [AppEnum(EnumName = "PctChargeType"), Display(Name = "ChargeType", ResourceType = typeof(PrStandardCategoryText))]
        public string ChargeType
        {
            // The stored enum value is turned into its name through the PctChargeType list, so
            // bound controls work with names, not numbers.
            get { return AppEnums.PctChargeType.ToString((int)_ChargeType); }
            // A null name is ignored and the current value stays. Otherwise the name's index in
            // PctChargeType becomes the enum value; for example, the second name in the list gives
            // index 1, which is stored as PrCategoryChargeType 1.
            set { if (value == null) return; _ChargeType = (PrCategoryChargeType)AppEnums.PctChargeType.IndexOf(value); RefreshChartType(); }
        }

        /// <summary>
        /// Public so callers can make bound views reread ChargeType, for example after _ChargeType
        /// is set without going through the property.
        /// </summary>
        public void RefreshChartType() { NotifyPropertyChanged("ChargeType"); }

        #endregion Properties 
        #region INotifyPropertyChanged members (1 event, 1 method) 

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected here, unlike ProjectCategoryClient, so only this class and subclasses can
        /// raise notices.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region CalculatedFields (4 properties) 

        /// <summary>
        /// Computed from _Project on each read, with no caching.
        /// </summary>
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(this.CompanyId, typeof(Project), _Project); } }

        /// <summary>
        /// Computed from _PrCategory on each read, with no caching.
        /// </summary>
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(this.CompanyId, typeof(PrCategory), _PrCategory); } }

        /// <summary>
        /// JsonIgnore keeps the self-reference out of serialized output.
        /// </summary>
        [JsonIgnore]
        public Object CalculatedFields { get { return this; } } // JSon consistency - we need a fake property that we are able to reference


        /// <summary>
        /// Resolved through Global from CompanyId on every read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #endregion
    }

    /// <summary>
    /// Label source for project fields; each property calls Localization.lookup on every access, so
    /// nothing is cached.
    /// </summary>
    public class ProjectText
    {
        #region Properties (42) 

        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string Group { get { return Torlatec.ClientTools.Localization.lookup("Group"); } }
        public static string ProjectNumber { get { return Torlatec.ClientTools.Localization.lookup("ProjectNumber"); } }
        /// <summary>
        /// The three work-address labels share one lookup key and differ only in the appended
        /// number, giving the translation of WorkAddress followed by " 1", " 2" or " 3".
        /// </summary>
        public static string WorkAddress1 { get { return Torlatec.ClientTools.Localization.lookup("WorkAddress") + " 1"; } }
        public static string WorkAddress2 { get { return Torlatec.ClientTools.Localization.lookup("WorkAddress") + " 2"; } }
        public static string WorkAddress3 { get { return Torlatec.ClientTools.Localization.lookup("WorkAddress") + " 3"; } }
        /// <summary>
        /// Uses the general Country key, so this label reads the same as other country fields.
        /// </summary>
        public static string WorkCountry { get { return Torlatec.ClientTools.Localization.lookup("Country"); } }
        public static string Description { get { return Torlatec.ClientTools.Localization.lookup("Description"); } }
        public static string StartDate { get { return Torlatec.ClientTools.Localization.lookup("StartDate"); } }
        public static string EndDate { get { return Torlatec.ClientTools.Localization.lookup("EndDate"); } }
        public static string PersonInCharge { get { return Torlatec.ClientTools.Localization.lookup("PersonInCharge"); } }
        public static string Purchaser { get { return Torlatec.ClientTools.Localization.lookup("Purchaser"); } }
        /// <summary>
        /// Here and in a few other properties the lookup key differs from the property name:
        /// PrStandard reads MarkupGroup, ItemPriceCalculation reads MaterialSalesPrice, PrType
        /// reads ProjectType and OnAccountSales reads OnAccount. Change the key, not the name, to
        /// alter the text, since the names are what callers refer to.
        /// </summary>
        public static string PrStandard { get { return Torlatec.ClientTools.Localization.lookup("MarkupGroup"); } }
        public static string ItemPriceCalculation { get { return Torlatec.ClientTools.Localization.lookup("MaterialSalesPrice"); } }
        public static string Amount { get { return Torlatec.ClientTools.Localization.lookup("Amount"); } }
        public static string Phase { get { return Torlatec.ClientTools.Localization.lookup("Phase"); } }
        public static string MasterProject { get { return Torlatec.ClientTools.Localization.lookup("MasterProject"); } }
        public static string PrType { get { return Torlatec.ClientTools.Localization.lookup("ProjectType"); } }
        public static string Installation { get { return Torlatec.ClientTools.Localization.lookup("Installation"); } }
        public static string FixedPrice { get { return Torlatec.ClientTools.Localization.lookup("FixedPrice"); } }
        public static string Completion { get { return Torlatec.ClientTools.Localization.lookup("Completion"); } }
        public static string Revenue { get { return Torlatec.ClientTools.Localization.lookup("Revenue"); } }
        public static string OnAccountSales { get { return Torlatec.ClientTools.Localization.lookup("OnAccount"); } }
        /// <summary>
        /// Cost and sales labels join two lookups, the category then Cost or Sales in parentheses,
        /// so with English lookups this yields "Materials (Cost)".
        /// </summary>
        public static string MaterialsCost { get { return Torlatec.ClientTools.Localization.lookup("Materials") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string ExternalWorkCost { get { return Torlatec.ClientTools.Localization.lookup("ExternalWork") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string LabourCost { get { return Torlatec.ClientTools.Localization.lookup("Labour") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string ExpensesCost { get { return Torlatec.ClientTools.Localization.lookup("Expenses") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string MiscellaneousCost { get { return Torlatec.ClientTools.Localization.lookup("Miscellaneous") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string OtherCost { get { return Torlatec.ClientTools.Localization.lookup("Other") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string AdjustmentCost { get { return Torlatec.ClientTools.Localization.lookup("Adjustment") + " (" + Torlatec.ClientTools.Localization.lookup("Cost") + ")"; } }
        public static string MaterialsSales { get { return Torlatec.ClientTools.Localization.lookup("Materials") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        public static string ExternalWorkSales { get { return Torlatec.ClientTools.Localization.lookup("ExternalWork") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        public static string LabourSales { get { return Torlatec.ClientTools.Localization.lookup("Labour") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        public static string ExpensesSales { get { return Torlatec.ClientTools.Localization.lookup("Expenses") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        public static string MiscellaneousSales { get { return Torlatec.ClientTools.Localization.lookup("Miscellaneous") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        public static string OtherSales { get { return Torlatec.ClientTools.Localization.lookup("Other") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        public static string AdjustmentSales { get { return Torlatec.ClientTools.Localization.lookup("Adjustment") + " (" + Torlatec.ClientTools.Localization.lookup("Sales") + ")"; } }
        /// <summary>
        /// The WIP property is labelled with the NotInvoiced key.
        /// </summary>
        public static string WIP { get { return Torlatec.ClientTools.Localization.lookup("NotInvoiced"); } }
        public static string InvoicingMethod { get { return Torlatec.ClientTools.Localization.lookup("InvoicingMethod"); } }
        public static string InvoiceAble { get { return Torlatec.ClientTools.Localization.lookup("InvoiceAble"); } }
        public static string RootProject { get { return Torlatec.ClientTools.Localization.lookup("RootProject"); } }
        #endregion Properties 
    }
    /// <summary>
    /// Non-generic comparer for sorting collections that hold Project objects.
    /// </summary>
    public class ProjectSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // The arguments are reversed, comparing y to x, which gives descending order. The
            // comparison is a culture-aware text comparison, not a numeric one: "P2" comes before
            // "P10" because "2" sorts after "1". Objects that are not Project throw on the cast,
            // and null arguments throw when their _Number is read.
            return string.Compare(((Project)y)._Number, ((Project)x)._Number);
        }
    }

    /// <summary>
    /// Cache filter that keeps only the projects whose account is the given debtor.
    /// </summary>
    public class DebtorProjectFilter : SQLCacheFilter
    {
        /// <summary>
        /// Set once in the constructor and only read afterwards.
        /// </summary>
        readonly string DebtorAccount;
        public DebtorProjectFilter(SQLCache cache, string DebtorAccount)
            : base(cache)
        {
            this.DebtorAccount = DebtorAccount;
        }

        public override bool IsValid(object rec)
        {
            // Uses string equality, which is exact and case-sensitive; a null DebtorAccount keeps
            // only projects whose _DCAccount is null. A record that is not a Project throws on the
            // cast.
            return ((Project)rec)._DCAccount == DebtorAccount;
        }
    }
}

/*
 * Wraps a Project record for client-side data binding. Most settable properties write the
 * inherited backing field and then raise PropertyChanged under their own name. Currency, Phase and
 * InvoicingMethod convert between stored values and the text entries of the AppEnums lists. Cost,
 * sales, WIP and margin figures are recomputed from the stored fields on every read. Reference
 * properties look up related records through ClientHelper, using CompanyId and the stored key.
 * Child collections are assigned from outside and kept in a six-slot array that is only created
 * when first needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common.Attributes;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// The attributes on each property supply the label resource, the maximum length, the key,
    /// whether it is required and the foreign-key table for that field.
    /// </summary>
    [ClientTable(LabelKey = "Projects")]
    public class ProjectClient : Project, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the six child collections, from Transactions at index 0 to Employees at index 5.
        /// It stays null until the first collection is assigned, so a project with no children
        /// carries no array.
        /// </summary>
        object[] refs;
        /// <summary>
        /// Hides the base Number with "new", so the attributes and notification apply only when the
        /// object is accessed as a ProjectClient. The attributes make it the key, capped at 40
        /// characters.
        /// </summary>
        [Display(Name = "ProjectNumber", ResourceType = typeof(ProjectText))]
        [StringLength(40)]
        [Key]
        public new string Number { get { return _Number; } set { _Number = value; NotifyPropertyChanged("Number"); } }
        [Display(Name = "Name", ResourceType = typeof(ProjectText))]
        [StringLength(60)]
        public new string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        /// <summary>
        /// Raises DebtorName as well as Account, because DebtorName is computed from _DCAccount and
        /// has no setter that could notify on its own.
        /// </summary>
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Required]
        public new string Account { get { return _DCAccount; } set { _DCAccount = value; NotifyPropertyChanged("Account"); NotifyPropertyChanged("DebtorName"); } }
        /// <summary>
        /// Looked up through ClientHelper.GetName on every read, using the company, the Debtor
        /// table and the current account key; nothing is cached here.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string DebtorName { get { return ClientHelper.GetName(CompanyId, typeof(Debtor), _DCAccount); } }
        [Display(Name = "EndDiscountPct", ResourceType = typeof(DCOrderText))]
        public new double EndDiscountPct { get { return _EndDiscountPct; } set { _EndDiscountPct = value; NotifyPropertyChanged("EndDiscountPct"); } }
        [Display(Name = "Payment", ResourceType = typeof(PaymentText))]
        [ForeignKey(ForeignKeyTable = typeof(PaymentTerm))]
        public new string Payment { get { return _Payment; } set { _Payment = value; NotifyPropertyChanged("Payment"); } }
        [Display(Name = "Group", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(ProjectGroup))]
        public new string Group { get { return _Group; } set { _Group = value; NotifyPropertyChanged("Group"); } }
        [Display(Name = "Vat", ResourceType = typeof(GLTableText))]
        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public new string Vat { get { return _Vat; } set { _Vat = value; NotifyPropertyChanged("Vat"); } }
        [Display(Name = "Blocked", ResourceType = typeof(GLTableText))]
        public new bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }
        [Display(Name = "Currency", ResourceType = typeof(DCAccountText))]
        [AppEnum(EnumName = "Currencies")]
        public new string Currency
        {
            // Uses the stored enum's numeric value as the index into the Currencies text list, so
            // the list order must match the enum values.
            get
            {
                return AppEnums.Currencies.ToString((int)_Currency);
            }
            set
            {
                // A null assignment is ignored: the stored currency is kept and no notification is
                // raised.
                if (value == null)
                    return;
                else
                {
                    // Turns the text back into an enum by its position in the Currencies list,
                    // casting through byte.
                    var currency = (Currencies)(byte)AppEnums.Currencies.IndexOf(value);
                    // Notifies only on an actual change, so assigning the current currency text
                    // again raises nothing.
                    if (currency != _Currency)
                    {
                        _Currency = currency;
                        NotifyPropertyChanged("Currency");
                    }
                }
            }
        }
        [Display(Name = "Phase", ResourceType = typeof(ProjectText))]
        [AppEnum(EnumName = "ProjectPhase")]
        public new string Phase
        {
            get
            {
                // Returns the ProjectPhase list entry at the position given by the stored phase's
                // numeric value.
                return AppEnums.ProjectPhase.ToString((int)_Phase);
            }
            set
            {
                if (value != null)
                {
                    // Maps the text back to a phase by its list position, casting through int. A
                    // null value is skipped entirely.
                    var phase = (ProjectPhase)(int)AppEnums.ProjectPhase.IndexOf(value);
                    if (phase != _Phase)
                    {
                        _Phase = phase;
                        NotifyPropertyChanged("Phase");
                    }
                }
            }
        }
        [Display(Name = "MasterProject", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        public new string MasterProject { get { return _MasterProject; } set { _MasterProject = value; NotifyPropertyChanged("MasterProject"); } }
        [Display(Name = "RootProject", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        public new string RootProject { get { return _RootProject; } }
        [Display(Name = "InvoiceAble", ResourceType = typeof(ProjectText))]
        public new bool InvoiceAble { get { return _InvoiceAble; } set { _InvoiceAble = value; NotifyPropertyChanged("InvoiceAble"); } }
        /// <summary>
        /// Has no backing field of its own. It is derived from, and written back into, the
        /// _InvoiceAble and _InvoiceOnMaster flags.
        /// </summary>
        [Display(Name = "InvoicingMethod", ResourceType = typeof(ProjectText))]
        [AppEnum(EnumName = "InvoicingMethod")]
        public string InvoicingMethod
        {
            get
            {
                int inv;
                // The three list positions are: 2 for not invoiceable, 1 for invoicing on the
                // master project, and 0 for invoicing the project itself. For example,
                // _InvoiceAble true with _InvoiceOnMaster true but no _MasterProject reads as 0.
                if (!_InvoiceAble)
                    inv = 2;
                else
                {
                    // Invoicing on the master only counts while a master project is set, so
                    // clearing MasterProject makes the method read back as 0 without either flag
                    // changing.
                    if (_InvoiceOnMaster && _MasterProject != null)
                        inv = 1;
                    else
                        inv = 0;
                }
                return AppEnums.InvoicingMethod.ToString(inv);
            }
            set
            {
                if (value != null)
                {
                    // The text is resolved to its position in the InvoicingMethod list and mapped
                    // to the two flags.
                    var i = AppEnums.InvoicingMethod.IndexOf(value);
                    if (i == 2)
                    {
                        _InvoiceAble = false;
                        _InvoiceOnMaster = false;
                    }
                    else if (i == 1)
                    {
                        _InvoiceAble = true;
                        // Choosing position 1 with no master project sets _InvoiceOnMaster false,
                        // so the property then reads back as 0.
                        _InvoiceOnMaster = (_MasterProject != null);
                    }
                    else
                    {
                        _InvoiceAble = true;
                        _InvoiceOnMaster = false;
                    }
                    // Raised on every non-null assignment, even when the resulting flags are the
                    // same as before.
                    NotifyPropertyChanged("InvoicingMethod");
                }
            }
        }
        [Display(Name = "WorkAddress1", ResourceType = typeof(ProjectText))]
        [StringLength(40)]
        public new string WorkAddress1 { get { return _WorkAddress1; } set { _WorkAddress1 = value; NotifyPropertyChanged("WorkAddress1"); } }
        [Display(Name = "WorkAddress2", ResourceType = typeof(ProjectText))]
        [StringLength(40)]
        public new string WorkAddress2 { get { return _WorkAddress2; } set { _WorkAddress2 = value; NotifyPropertyChanged("WorkAddress2"); } }
        [Display(Name = "WorkAddress3", ResourceType = typeof(ProjectText))]
        [StringLength(40)]
        public new string WorkAddress3 { get { return _WorkAddress3; } set { _WorkAddress3 = value; NotifyPropertyChanged("WorkAddress3"); } }
        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
        [StringLength(12)]
        public new string ZipCode { get { return _ZipCode; } set { if (_ZipCode != value) { _ZipCode = value; NotifyPropertyChanged("ZipCode"); } } }
        [Display(Name = "City", ResourceType = typeof(DCAccountText))]
        [StringLength(30)]
        public new string City { get { return _City; } set { _City = value; NotifyPropertyChanged("City"); } }
        [Display(Name = "WorkCountry", ResourceType = typeof(ProjectText))]
        public new CountryCode? WorkCountry { get { return _WorkCountry == 0 ? (CountryCode?)null : _WorkCountry; } set { _WorkCountry = value ?? 0; NotifyPropertyChanged("WorkCountry"); } }
        [Display(Name = "YourRef", ResourceType = typeof(DCOrderText))]
        [StringLength(60)]
        public new string YourRef { get { return _YourRef; } set { _YourRef = value; NotifyPropertyChanged("YourRef"); } }
        [Display(Name = "OurRef", ResourceType = typeof(DCOrderText))]
        [StringLength(30)]
        public new string OurRef { get { return _OurRef; } set { _OurRef = value; NotifyPropertyChanged("OurRef"); } }
        [Display(Name = "Email", ResourceType = typeof(UserClientText))]
        [StringLength(60)]
        public new string Email { get { return _Email; } set { _Email = value; NotifyPropertyChanged("Email"); } }
        [Display(Name = "Mobil", ResourceType = typeof(ContactClientText))]
        [StringLength(20)]
        public new string Mobil { get { return _Mobil; } set { _Mobil = value; NotifyPropertyChanged("Mobil"); } }
        [Display(Name = "Description", ResourceType = typeof(ProjectText))]
        [StringLength(500)]
        public new string Description { get { return _Description; } set { _Description = value; NotifyPropertyChanged("Description"); } }
        [Display(Name = "StartDate", ResourceType = typeof(ProjectText))]
        public new DateTime StartDate { get { return _StartDate; } set { _StartDate = value; NotifyPropertyChanged("StartDate"); } }
        [Display(Name = "EndDate", ResourceType = typeof(ProjectText))]
        public new DateTime EndDate { get { return _EndDate; } set { _EndDate = value; NotifyPropertyChanged("EndDate"); } }
        [Display(Name = "PersonInCharge", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        public new string PersonInCharge { get { return _PersonInCharge; } set { _PersonInCharge = value; NotifyPropertyChanged("PersonInCharge"); } }
        [Display(Name = "Purchaser", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        public new string Purchaser { get { return _Purchaser; } set { _Purchaser = value; NotifyPropertyChanged("Purchaser"); } }
        [Display(Name = "PrStandard", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(PrStandard))]
        public new string PrStandard { get { return _PrStandard; } set { _PrStandard = value; NotifyPropertyChanged("PrStandard"); } }
        [Display(Name = "PrType", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(PrType))]
        public new string PrType { get { return _PrType; } set { _PrType = value; NotifyPropertyChanged("PrType"); } }
        [Display(Name = "Installation", ResourceType = typeof(ProjectText))]
        [ForeignKey(ForeignKeyTable = typeof(WorkInstallation))]
        public new string Installation { get { return _Installation; } set { _Installation = value; NotifyPropertyChanged("Installation"); } }
        [Display(Name = "FixedPrice", ResourceType = typeof(ProjectText))]
        public new double FixedPrice { get { return _FixedPrice; } set { _FixedPrice = value; NotifyPropertyChanged("FixedPrice"); } }
        [Display(Name = "Completion", ResourceType = typeof(ProjectText))]
        public new double Completion { get { return _Completion; } set { _Completion = value; NotifyPropertyChanged("Completion"); } }
        [Display(Name = "SalesPrice", ResourceType = typeof(ProjectTransClientText))]
        public new double SalesPrice { get { return _SalesPrice; } set { _SalesPrice = value; NotifyPropertyChanged("SalesPrice"); } }
        [Display(Name = "Requisition", ResourceType = typeof(DCOrderText))]
        [StringLength(30)]
        public new string Requisition { get { return _Requisition; } set { _Requisition = value; NotifyPropertyChanged("Requisition"); } }
        /// <summary>
        /// Revenue, on-account sales and the cost and sales breakdowns below are read-only here;
        /// they expose the stored totals unchanged.
        /// </summary>
        [Display(Name = "Revenue", ResourceType = typeof(ProjectText))]
        public new double Revenue { get { return _Revenue; } }
        [Display(Name = "OnAccountSales", ResourceType = typeof(ProjectText))]
        public new double OnAccountSales { get { return _OnAccountSales; } }
        [Display(Name = "MaterialsCost", ResourceType = typeof(ProjectText))]
        public new double MaterialsCost { get { return _MaterialsCost; } }
        [Display(Name = "ExternalWorkCost", ResourceType = typeof(ProjectText))]
        public new double ExternalWorkCost { get { return _ExternalWorkCost; } }
        [Display(Name = "LabourCost", ResourceType = typeof(ProjectText))]
        public new double LabourCost { get { return _LabourCost; } }
        [Display(Name = "ExpensesCost", ResourceType = typeof(ProjectText))]
        public new double ExpensesCost { get { return _ExpensesCost; } }
        [Display(Name = "MiscellaneousCost", ResourceType = typeof(ProjectText))]
        public new double MiscellaneousCost { get { return _MiscellaneousCost; } }
        [Display(Name = "OtherCost", ResourceType = typeof(ProjectText))]
        public new double OtherCost { get { return _OtherCost; } }
        [Display(Name = "AdjustmentCost", ResourceType = typeof(ProjectText))]
        public new double AdjustmentCost { get { return _AdjustmentCost; } }
        [Display(Name = "MaterialsSales", ResourceType = typeof(ProjectText))]
        public new double MaterialsSales { get { return _MaterialsSales; } }
        [Display(Name = "ExternalWorkSales", ResourceType = typeof(ProjectText))]
        public new double ExternalWorkSales { get { return _ExternalWorkSales; } }
        [Display(Name = "LabourSales", ResourceType = typeof(ProjectText))]
        public new double LabourSales { get { return _LabourSales; } }
        [Display(Name = "ExpensesSales", ResourceType = typeof(ProjectText))]
        public new double ExpensesSales { get { return _ExpensesSales; } }
        [Display(Name = "MiscellaneousSales", ResourceType = typeof(ProjectText))]
        public new double MiscellaneousSales { get { return _MiscellaneousSales; } }
        [Display(Name = "OtherSales", ResourceType = typeof(ProjectText))]
        public new double OtherSales { get { return _OtherSales; } }
        [Display(Name = "AdjustmentSales", ResourceType = typeof(ProjectText))]
        public new double AdjustmentSales { get { return _AdjustmentSales; } }
        [Display(Name = "CostValue", ResourceType = typeof(DCOrderText))]
        public double CostValue { get { return _MaterialsCost + _ExternalWorkCost + _LabourCost + _ExpensesCost + _MiscellaneousCost + _OtherCost + _AdjustmentCost; } }
        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        public double SalesValue { get { return _MaterialsSales + _ExternalWorkSales + _LabourSales + _ExpensesSales + _MiscellaneousSales + _OtherSales + _AdjustmentSales; } }
        [Display(Name = "WIP", ResourceType = typeof(ProjectText))]
        public double WIP { get { return SalesValue - _Revenue - _OnAccountSales; } }
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        public double Margin { get { return SalesValue - CostValue; } }
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        public double MarginRatio
        {
            get
            {
                var sale = SalesValue;
                // Returns 0 when there are no sales, which avoids dividing by zero.
                if (sale == 0d)
                    return 0;
                // Gives the margin as a percentage of sales, rounded to two decimals. For example,
                // sales 200 and cost 150 give (50 × 100) / 200 = 25.
                return Math.Round(((sale - CostValue) * 100) / sale, 2);
            }
        }

        [Display(Name = "UserNote", ResourceType = typeof(UserNotesClientText))]
        public bool UserNote { get { return HasNotes; } }
        [Display(Name = "Attachment", ResourceType = typeof(UserDocsClientText))]
        public bool UserAttachment { get { return HasDocs; } }

        /// <summary>
        /// The five dimension properties carry no Display attribute, only the foreign key to their
        /// own GLDimType table.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }

        #region Propertychanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when there are subscribers. It is public so that callers can
        /// also signal changes to derived properties.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Propertychanged

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #region properties - from foreign keys

        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _DCAccount); } }
        [Reporting]
        public EmployeeClient PurchaserRecord { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Purchaser); } }
        [Reporting]
        public EmployeeClient PersonInChargeRecord { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _PersonInCharge); } }
        [Reporting]
        public PaymentTermClient PaymentGroup { get { return ClientHelper.GetRefClient<PaymentTermClient>(CompanyId, typeof(PaymentTerm), _Payment); } }
        [Reporting]
        public WorkInstallationClient InstallationRef { get { return ClientHelper.GetRefClient<WorkInstallationClient>(CompanyId, typeof(WorkInstallation), _Installation); } }
        [Reporting]
        public ProjectGroupClient ProjectGroup { get { return ClientHelper.GetRefClient<ProjectGroupClient>(CompanyId, typeof(ProjectGroup), _Group); } }
        /// <summary>
        /// The master and root references both look in the Project table and return the result
        /// typed as ProjectClient.
        /// </summary>
        [Reporting]
        public ProjectClient MasterProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _MasterProject); } }
        [Reporting]
        public ProjectClient RootProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _RootProject); } }

        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(GLDimType1), _Dim1); } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(GLDimType2), _Dim2); } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(GLDimType3), _Dim3); } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(GLDimType4), _Dim4); } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(GLDimType5), _Dim5); } }

        #endregion
        /// <summary>
        /// Creates the array on the first assignment. The position must be 0 to 5; any other value
        /// throws IndexOutOfRangeException.
        /// </summary>
        private void setRef(object obj, int pos)
        {
            if (refs == null)
                refs = new Object[6];
            refs[pos] = obj;
        }
        /// <summary>
        /// Returns null for every slot until some collection has been assigned.
        /// </summary>
        private object getRef(int pos)
        {
            return refs == null ? null : refs[pos];
        }

        /// <summary>
        /// Each collection property uses a fixed slot and casts it back on read. The setters raise
        /// no PropertyChanged.
        /// </summary>
        public IEnumerable<ProjectTransClient> Transactions { get { return (IEnumerable<ProjectTransClient>)getRef(0); } set { setRef(value, 0); } }
        public IEnumerable<ProjectBudgetClient> Budgets { get { return (IEnumerable<ProjectBudgetClient>)getRef(1); } set { setRef(value, 1); } }
        public IEnumerable<TMJournalLineClient> TMJournalLines { get { return (IEnumerable<TMJournalLineClient>)getRef(2); } set { setRef(value, 2); } }
        public IEnumerable<UserDocsClient> Attachments { get { return (IEnumerable<UserDocsClient>)getRef(3); } set { setRef(value, 3); } }

        public IEnumerable<UserNotesClient> Notes { get { return (IEnumerable<UserNotesClient>)getRef(4); } set { setRef(value, 4); } }

        public IEnumerable<ProjectEmployeeClient> Employees { get { return (IEnumerable<ProjectEmployeeClient>)getRef(5); } set { setRef(value, 5); } }
    }
}

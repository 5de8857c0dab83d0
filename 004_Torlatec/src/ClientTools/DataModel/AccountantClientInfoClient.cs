/*
 * Wraps an AccountantClientInfo record so it can be bound in the client. Each property reads or
 * writes a backing field inherited from the base type and raises PropertyChanged so bound views
 * refresh. CompanyName and Name are not stored: they are looked up through ClientHelper.GetName
 * from ForCompanyId and Account on every read. The setters of those two source properties
 * therefore raise a second notification for the derived value. Byte-coded fields are shown as text
 * through AppEnums lists. The Ref properties resolve related Debtor, Employee, IndustryCode and
 * Company records from CompanyId and the stored keys.
 */
using Torlatec.Common.Utility;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "AccountantClientInfo")]
    public class AccountantClientInfoClient : Torlatec.DataModel.AccountantClientInfo, INotifyPropertyChanged
    {
        [Display(Name = "ForCompany", ResourceType = typeof(AccountantClientInfoClientText))]
        public int ForCompanyId
        {
            get { return _ForCompanyId; }
            // Also raises CompanyName, because that value is looked up from _ForCompanyId on each
            // read and has no field of its own to notify.
            set { _ForCompanyId = value; NotifyPropertyChanged("ForCompanyId"); NotifyPropertyChanged("CompanyName"); }
        }

        [Display(Name = "CompanyName", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string CompanyName { get { return ClientHelper.GetName(CompanyId, typeof(Company), _ForCompanyId); } }

        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [Required]
        public string Account
        {
            get { return _Account; }
            // Raising Name here keeps the debtor name display in step, since Name is derived from
            // _Account.
            set { _Account = value; NotifyPropertyChanged("Account"); NotifyPropertyChanged("Name"); }
        }

        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name { get { return ClientHelper.GetName(CompanyId, typeof(Debtor), _Account); } }


        [AppEnum(EnumName = "CompanyTypeType")]
        [Display(Name = "CompanyType", ResourceType = typeof(AccountantClientInfoClientText))]
        public string CompanyType
        {
            // The stored byte is treated as a position in the CompanyTypeType list. The getter
            // passes it to ToString, and the setter stores IndexOf of the chosen text, so both
            // sides must use the same list.
            get { return (AppEnums.CompanyTypeType.ToString((int)_CompanyType)); }
            // A null value is ignored entirely: the field keeps its old value and no change
            // notification is raised.
            set { if (value != null) { _CompanyType = (byte)AppEnums.CompanyTypeType.IndexOf(value); NotifyPropertyChanged("CompanyType"); } }
        }

        [AppEnum(EnumName = "Months")]
        [Display(Name = "TAXReturnDate", ResourceType = typeof(AccountantClientInfoClientText))]
        public string TAXReturnDate
        {
            get { return (AppEnums.Months.ToString((int)_TAXReturnDate)); }
            // Same pattern as CompanyType but over the Months list; the byte holds the list
            // position of the chosen month text.
            set { if (value != null) { _TAXReturnDate = (byte)AppEnums.Months.IndexOf(value); NotifyPropertyChanged("TAXReturnDate"); } }
        }
        [AppEnum(EnumName = "VatPeriod")]
        [Display(Name = "VatStatement", ResourceType = typeof(AccountantClientInfoClientText))]
        public string VatStatement
        {
            get { return (AppEnums.VatPeriod.ToString((int)_VatStatement)); }
            // Uses the VatPeriod list. Months, CompanyTypeType and VatPeriod are separate lists,
            // so a stored byte is meaningful only with the list its own property uses.
            set { if (value != null) { _VatStatement = (byte)AppEnums.VatPeriod.IndexOf(value); NotifyPropertyChanged("VatStatement"); } }
        }

        [AppEnum(EnumName = "Months")]
        [Display(Name = "AccountingYear", ResourceType = typeof(AccountantClientInfoClientText))]
        public string AccountingYear
        {
            get { return (AppEnums.Months.ToString((int)_AccountingYear)); }
            set { if (value != null) { _AccountingYear = (byte)AppEnums.Months.IndexOf(value); NotifyPropertyChanged("AccountingYear"); } }
        }

        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Responsible", ResourceType = typeof(AccountantClientInfoClientText))]
        public string Responsible
        {
            // Holds an Employee key; ResponsibleRef resolves the full employee record from this
            // value.
            get { return _Responsible; }
            set { _Responsible = value; NotifyPropertyChanged("Responsible"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Working", ResourceType = typeof(AccountantClientInfoClientText))]
        public string Working
        {
            get { return _Working; }
            set { _Working = value; NotifyPropertyChanged("Working"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Lead", ResourceType = typeof(AccountantClientInfoClientText))]
        public string Lead
        {
            get { return _Lead; }
            set { _Lead = value; NotifyPropertyChanged("Lead"); }
        }

        [Display(Name = "CompanyCreated", ResourceType = typeof(AccountantClientInfoClientText))]
        public DateTime CompanyCreated
        {
            get { return _CompanyCreated; }
            set { _CompanyCreated = value; NotifyPropertyChanged("CompanyCreated"); }
        }

        [Display(Name = "SeedCapital", ResourceType = typeof(AccountantClientInfoClientText))]
        public double SeedCapital
        {
            get { return _SeedCapital; }
            set { _SeedCapital = value; NotifyPropertyChanged("SeedCapital"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(IndustryCode))]
        [Display(Name = "IndustryCode", ResourceType = typeof(AccountantClientInfoClientText))]
        public string IndustryCode
        {
            get { return _IndustryCode; }
            set { _IndustryCode = value; NotifyPropertyChanged("IndustryCode"); }
        }

        [Display(Name = "Entered", ResourceType = typeof(AccountantClientInfoClientText))]
        public DateTime Entered
        {
            get { return _Entered; }
            set { _Entered = value; NotifyPropertyChanged("Entered"); }
        }

        [Display(Name = "Left", ResourceType = typeof(AccountantClientInfoClientText))]
        public DateTime Left
        {
            get { return _Left; }
            set { _Left = value; NotifyPropertyChanged("Left"); }
        }

        [Display(Name = "Deleted", ResourceType = typeof(AccountantClientInfoClientText))]
        public bool Deleted
        {
            get { return _Deleted; }
            set { _Deleted = value; NotifyPropertyChanged("Deleted"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // Raises only when a handler is attached. Setters call this after storing the field,
            // so handlers read the new value.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public DebtorClient Debtor
        {
            // Resolves the DebtorClient for _Account through ClientHelper.GetRefClient, scoped by
            // CompanyId; each read repeats the lookup.
            get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _Account); }
        }
        [Reporting]
        public EmployeeClient ResponsibleRef
        {
            // Working and Lead follow the same pattern with their own Employee keys.
            get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Responsible); }
        }

        [Reporting]
        public EmployeeClient WorkingRef
        {
            get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Working); }
        }

        [Reporting]
        public EmployeeClient LeadRef
        {
            get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Lead); }
        }

        [Reporting]
        public IndustryCodeClient IndustryCodeRef
        {
            get { return ClientHelper.GetRefClient<IndustryCodeClient>(CompanyId, typeof(IndustryCode), _IndustryCode); }
        }

        [JsonIgnore]
        public object CalculatedFields
        {
            // Returns the object itself. JsonIgnore keeps it out of JSON, since serializing it
            // would recurse into the same instance.
            get { return this; }
        }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

/*
 * Client-side, bindable record for an installation site, holding address, contact and delivery
 * details and an account that may be a debtor or a creditor. Setters write the inherited fields
 * and raise PropertyChanged. Derived display properties (CountryName, AccountName, ContactName)
 * are notified together with the key they depend on. _DCType decides which table the account key
 * belongs to. A value of 2 selects Creditor and any other value selects Debtor; this applies to
 * the AccountName lookup and to which of DebtorRef and CreditorRef can return a record.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Installation")]
    public class WorkInstallationClient : WorkInstallation, INotifyPropertyChanged
    {
        /// <summary>
        /// The required key of the record, at most 20 characters long.
        /// </summary>
        [Display(Name = "Code", ResourceType = typeof(DCAccountText)), Key, Required, StringLength(20)]
        public string Code
        {
            get { return _Code; }
            set { _Code = value; NotifyPropertyChanged("Code"); }
        }

        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(DCGroupText)), StringLength(60)]
        public string Name
        {
            set { _Name = value; NotifyPropertyChanged("Name"); }
            get { return _Name; }
        }

        [Display(Name = "Address1", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address1
        {
            set { _Address1 = value; NotifyPropertyChanged("Address1"); }
            get { return _Address1; }
        }

        [Display(Name = "Address2", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address2
        {
            set { _Address2 = value; NotifyPropertyChanged("Address2"); }
            get { return _Address2; }
        }

        [Display(Name = "Address3", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address3
        {
            set { _Address3 = value; NotifyPropertyChanged("Address3"); }
            get { return _Address3; }
        }

        [Display(Name = "City", ResourceType = typeof(DCAccountText)), StringLength(30)]
        public string City
        {
            set { _City = value; NotifyPropertyChanged("City"); }
            get { return _City; }
        }

        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText)), StringLength(12)]
        public string ZipCode
        {
            // An assignment equal to the current value returns early, so PropertyChanged is not
            // raised for it.
            set { if (_ZipCode == value) return; _ZipCode = value; NotifyPropertyChanged("ZipCode"); }
            get { return _ZipCode; }
        }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public Torlatec.Common.CountryCode Country
        {
            // CountryName is computed from _Country, so it is announced too.
            set { _Country = value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); }
            get { return _Country; }
        }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public String CountryName
        {
            // Setting the country by name passes the text and the current country to
            // UtilFunctions.SetCountry and stores the code it returns.
            set { _Country = UtilFunctions.SetCountry(value,_Country); NotifyPropertyChanged("CountryName"); }
            get { return UtilFunctions.CountryName(_Country); }
        }

        [ForeignKey(ForeignKeyTable = typeof(DeliveryTerm)), Display(Name = "DeliveryTerm", ResourceType = typeof(DCOrderText))]
        public string DeliveryTerm
        {
            set { _DeliveryTerm = value; NotifyPropertyChanged("DeliveryTerm"); }
            get { return _DeliveryTerm; }
        }
        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText)), StringLength(20)]
        public string CompanyRegNo
        {
            set
            {
                // The registration number is kept in _LegalIdent, so the property name and the
                // backing field differ.
                _LegalIdent = value;
                NotifyPropertyChanged("CompanyRegNo");
            }
            get
            {
                return _LegalIdent;
            }
        }
        /// <summary>
        /// Shown under the EAN label and limited to 13 characters.
        /// </summary>
        [Display(Name = "EAN", ResourceType = typeof(DCAccountText)), StringLength(13)]
        public string GLN
        {
            set { _GLN = value; NotifyPropertyChanged("GLN"); }
            get { return _GLN; }
        }
        [Display(Name = "ContactEmail", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string ContactEmail
        {
            set { _ContactEmail = value; NotifyPropertyChanged("ContactEmail"); }
            get { return _ContactEmail; }
        }
        [Display(Name = "ContactPerson", ResourceType = typeof(DCAccountText)), StringLength(30)]
        public string ContactPerson
        {
            set { _ContactPerson = value; NotifyPropertyChanged("ContactPerson"); }
            get { return _ContactPerson; }
        }
        [Display(Name = "Phone", ResourceType = typeof(DCAccountText)), StringLength(20)]
        public string Phone
        {
            set { _Phone = value; NotifyPropertyChanged("Phone"); }
            get { return _Phone; }
        }

        [ForeignKey(ForeignKeyTable = typeof(WorkInstallationGroup)), Display(Name = "Group", ResourceType = typeof(DCAccountText))]
        public string Group
        {
            set { _Group = value; NotifyPropertyChanged("Group"); }
            get { return _Group; }
        }

        [Display(Name = "Blocked", ResourceType = typeof(DCAccountText))]
        public bool Blocked
        {
            set { _Blocked = value; NotifyPropertyChanged("Blocked"); }
            get { return _Blocked; }
        }

        [ForeignKey(ForeignKeyTable = typeof(Debtor)), Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        public string DCAccount
        {
            // AccountName depends on _DCAccount, so it is notified with the key.
            set { _DCAccount = value; NotifyPropertyChanged("DCAccount"); NotifyPropertyChanged("AccountName"); }
            get { return _DCAccount; }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string AccountName
        {
            // A _DCType of 2 resolves the key in the Creditor table, and any other value resolves
            // it in Debtor. For example, type 2 with account 1000 looks up creditor 1000, while
            // type 1 with the same key looks up debtor 1000.
            get { return ClientHelper.GetName(CompanyId, (_DCType == 2 ? typeof(Creditor) : typeof(Debtor)), _DCAccount); }
        }
        [Display(Name = "DeliveryId", ResourceType = typeof(DCAccountText))]
        public string DeliveryId
        {
            set { _DeliveryId = value; NotifyPropertyChanged("DeliveryId"); }
            get { return _DeliveryId; }
        }
        [AppEnum(EnumName = "DebtorCreditor"), Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        public String DCType
        {
            get
            {
                // A zero type returns null instead of an enum text, so an unset type shows as
                // empty. A positive value maps to the DebtorCreditor text at that index.
                return _DCType <= 0 ? null : AppEnums.DebtorCreditor.ToString(_DCType);
            }
            set
            {
                // Null is ignored, so the stored type keeps its value.
                if (value == null)
                    return;
                // The index of the chosen text in DebtorCreditor becomes the stored byte.
                // PropertyChanged is raised only when that byte differs from the current type.
                var v = (byte)AppEnums.DebtorCreditor.IndexOf(value);
                if (v != _DCType)
                {
                    _DCType = v;
                    NotifyPropertyChanged("DCType");
                }
            }
        }

        [Reporting]
        public DebtorClient DebtorRef { get { return (_DCType == 2) ? null : ClientHelper.GetRefClient<DebtorClient>(this.CompanyId, typeof(Debtor), _DCAccount); } }
        [Reporting]
        public CreditorClient CreditorRef { get { return (_DCType == 2) ? ClientHelper.GetRefClient<CreditorClient>(this.CompanyId, typeof(Creditor), _DCAccount) : null; } }
        /// <summary>
        /// Resolved from _Contact regardless of the account type.
        /// </summary>
        [Reporting]
        public ContactClient ContactRef { get { return ClientHelper.GetRefClient<ContactClient>(this.CompanyId, typeof(Contact), _Contact); } }
        [ForeignKey(ForeignKeyTable = typeof(Contact)), Display(Name = "Contact", ResourceType = typeof(DCOrderText))]
        public string Contact
        {
            // ContactName is derived from _Contact, so it is announced alongside.
            set { _Contact = value; NotifyPropertyChanged("Contact"); NotifyPropertyChanged(nameof(ContactName)); }
            get { return _Contact; }
        }

        [Display(Name = "ContactName", ResourceType = typeof(DCOrderText)), NoSQL]
        public string ContactName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Contact), _Contact); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself and is excluded from Json.NET serialization, so the
        /// self-reference is not written.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }

}

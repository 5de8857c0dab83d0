/*
 * Client-side CRM records: follow-up activities, interests and products. The follow-up class wraps
 * its base fields with change notifications. It keeps the creation time in UTC and shows it in
 * local time, and it turns the stored action and account type to and from the text names in
 * AppEnums. It fetches the linked account through ClientHelper.GetRef only when a property needs
 * it, choosing the table by account type and caching the result in public fields. When the link is
 * a contact, it also fetches the contact's owning account so that address fields have a source.
 * Setting the account clears these caches, refills them and raises change events for the dependent
 * contact and address properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.DataModel;
using Newtonsoft.Json;
using Torlatec.ClientTools.Util;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Follow-up activity row. The dc, pros, cont and proj fields cache the records resolved for
    /// the current account; the DCAccount setter is the one place that clears them.
    /// </summary>
    [ClientTable(LabelKey="FollowUpActivities")]
    public class CrmFollowUpClient : CrmFollowUp, INotifyPropertyChanged
    {
        public DCAccount dc;
        public CrmProspect pros;
        public Torlatec.DataModel.Contact cont;
        public Project proj;
        public object accntSource;
        private string dCAccountContact;
        public object contactSource;

        #region properties

        /// <summary>
        /// Reads through the base RowId but writes the _RowId field directly.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText)), Key]
        public int PrimaryKeyId { get { return RowId; } set { _RowId = value; NotifyPropertyChanged("PrimaryKeyId"); } }

        /// <summary>
        /// Stored in UTC and returned in local time. DateTime.MinValue passes through unconverted
        /// both ways, so an unset date stays MinValue instead of being shifted by the time-zone
        /// offset.
        /// </summary>
        [Display(Name = "CreateDate", ResourceType = typeof(UserNotesClientText)), Key]
        public DateTime Created { get { return _Created != DateTime.MinValue ? _Created.ToLocalTime() : DateTime.MinValue; } set {if (value != DateTime.MinValue) { _Created = value.ToUniversalTime(); } else {_Created = DateTime.MinValue;} NotifyPropertyChanged("Created"); } }

        [Display(Name = "UserName", ResourceType = typeof(UserNotesClientText))]
        public string UserName { get { return _UserName; } }

        [Display(Name = "Uid")]
        public int Uid { get { return _Uid; } }

        [Display(Name = "FollowUpDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime FollowUp { get { return _FollowUp; } set { _FollowUp = value; NotifyPropertyChanged("FollowUp"); } }

        [Display(Name = "EndDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime Ended { get { return _Ended; } set { _Ended = value; NotifyPropertyChanged("Ended"); } }

        /// <summary>
        /// The setter casts to byte, so in the default unchecked context values outside 0–255 wrap;
        /// for example, 300 is stored as 44.
        /// </summary>
        [Display(Name = "Probability", ResourceType = typeof(CrmFollowUpClientText))]
        public int Probability { get { return _Probability; } set { _Probability = (byte)value; NotifyPropertyChanged("Probability"); } }

        [Display(Name = "Amount", ResourceType = typeof(CrmFollowUpClientText))]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged("Amount"); } }

        [ForeignKey(ForeignKeyTable = typeof(CrmFollowUpGroup))]
        [Display(Name = "Group", ResourceType = typeof(CrmFollowUpClientText))]
        public string Group { get { return _Group; } set { _Group = value; NotifyPropertyChanged("Group"); } }

        /// <summary>
        /// Not stored. It is looked up by group key on each read, so it follows Group with no
        /// setter of its own.
        /// </summary>
        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText))]
        [NoSQL]
        public string GroupName { get { return ClientHelper.GetName(CompanyId, typeof(CrmFollowUpGroup), _Group); } }

        [StringLength(1000)]
        [Display(Name = "UserNote", ResourceType = typeof(UserNotesClientText))]
        public string Text { get { return _Text; } set { _Text = value; NotifyPropertyChanged("Text"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        public string Employee { get { return _Employee; } set { _Employee = value; NotifyPropertyChanged("Employee"); } }

        [AppEnum(EnumName = "FollowUpAction", Enumtype = typeof(FollowUpAction))]
        [Display(Name = "FollowUpAction", ResourceType = typeof(CrmFollowUpClientText))]
        public string FollowUpAction
        { 
          // Uses the numeric value of _Action as an index into the AppEnums.FollowUpAction name
          // list.
          get { return AppEnums.FollowUpAction.ToString((int)_Action); }
          // Maps the text back to its index in the same list. A null value is ignored and raises
          // no event.
          set { if (value != null) { _Action = (FollowUpAction)AppEnums.FollowUpAction.IndexOf(value); NotifyPropertyChanged("FollowUpAction"); } }
        }

        [AppEnum(EnumName = "DebtorCreditorProspectContact")]
        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        public string DCType
        {
            get
            {
                // Zero means no account type, so the getter returns null instead of the name at
                // index 0.
                if (_DCType == 0)
                    return null;
                return AppEnums.DebtorCreditorProspectContact.ToString((int)_DCType);
            }
            set
            {
                if (value != null)
                {
                    var val = (CrmCampaignMemberType)AppEnums.DebtorCreditorProspectContact.IndexOf(value);
                    // Raises a change only when the parsed type really differs, which avoids
                    // redundant notifications.
                    if (val != _DCType)
                    {
                        _DCType = val;
                        NotifyPropertyChanged("DCType");
                    }
                }
            }
        }

        [ForeignKey(ForeignKeyTable = null, IsValidate = false)]
        [Display(Name = "Account", ResourceType = typeof(GLDailyJournalText))]
        public string DCAccount 
        { 
          get { return _Account; } 
          set 
            {
              // Blank and whitespace-only input become null, so they count as equal to an unset
              // account and trigger no reload.
              if (string.IsNullOrWhiteSpace(value))
                  value = null;
              // Returns early when the value is unchanged, so the caches and events below run only
              // on a real change.
              if (StreamingManager.equal(_Account, value))
                  return;

              _Account = value;
              NotifyPropertyChanged("Account");
              // Clears all four caches because they belong to the previous account. loadContRef
              // then refills them using the current _DCType, so set DCType before DCAccount, or
              // the new key is looked up in the old type's table.
              dc = null;
              pros = null;
              cont = null;
              proj = null;
              loadContRef();
              // These computed properties read the caches cleared above, so bound views must
              // re-read them.
              NotifyPropertyChanged("ContactEmail");
              NotifyPropertyChanged("ContactPerson");
              NotifyPropertyChanged("Phone");
              NotifyPropertyChanged("Address1");
              NotifyPropertyChanged("Address2");
              NotifyPropertyChanged("Address3");
              NotifyPropertyChanged("City");
              NotifyPropertyChanged("ZipCode");
              NotifyPropertyChanged("Country");
            } 
        }

        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name { get { load(); return cont != null ? cont._Name : pros != null ? pros._Name : proj != null ? proj._Name : dc?._Name;} }

        /// <summary>
        /// Fills only the cache that matches _DCType, and only if that cache is empty. Debtor and
        /// Creditor share dc. Changing DCType alone keeps the old caches, because only the
        /// DCAccount setter clears them.
        /// </summary>
        void load()
        {
            switch (_DCType)
            {
                case CrmCampaignMemberType.Debtor:
                    if (dc == null)
                        dc = (DCAccount) ClientHelper.GetRef(CompanyId, typeof(Debtor), _Account);
                    break;
                case CrmCampaignMemberType.Creditor:
                    if (dc == null)
                        dc = (DCAccount) ClientHelper.GetRef(CompanyId, typeof(Creditor), _Account);
                    break;
                case CrmCampaignMemberType.Prospect:
                    if (pros == null)
                        pros = (CrmProspect) ClientHelper.GetRef(CompanyId, typeof(CrmProspect), _Account);
                    break;
                case CrmCampaignMemberType.Contact:
                    if (cont == null)
                        cont = (Torlatec.DataModel.Contact)ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Contact), _Account);
                    break;
                case CrmCampaignMemberType.Project:
                    if (proj == null)
                        proj = (Project) ClientHelper.GetRef(CompanyId, typeof(Project), _Account);
                    break;
            }

        }

        /// <summary>
        /// After load, a contact leads on to the account that owns it. Following the cases below,
        /// the contact's _DCType 1 loads a Debtor, 2 a Creditor, 3 a prospect and 5 a project, each
        /// keyed by the contact's _DCAccount. Any other value, or no contact at all, leaves only
        /// what load filled.
        /// </summary>
        void loadContRef()
        {
            load();
            if (cont == null)
                return;
            switch (cont._DCType)
            {
                case 1: 
                    if (dc == null)
                        dc = (DCAccount)ClientHelper.GetRef(CompanyId, typeof(Debtor), cont._DCAccount);
                    break;
                case 2:
                    if (dc == null)
                        dc = (DCAccount)ClientHelper.GetRef(CompanyId, typeof(Creditor), cont._DCAccount);
                    break;
                case 3:
                    if (pros == null)
                        pros = (CrmProspect)ClientHelper.GetRef(CompanyId, typeof(CrmProspect), cont._DCAccount);
                    break;
                case 5:
                    if (proj == null)
                        proj = (Project)ClientHelper.GetRef(CompanyId, typeof(Project), cont._DCAccount);
                    break;
            }
        }

        [Display(Name = "UpdatedAt", ResourceType = typeof(DCOrderText))]
        public DateTime UpdatedAt { get { return _UpdatedAt != DateTime.MinValue ? _UpdatedAt.ToLocalTime() : DateTime.MinValue; }  }

        [ForeignKey(ForeignKeyTable = typeof(DebtorOffer))]
        [Display(Name="OfferNumber", ResourceType=typeof(DCOrderText))]
        public string OfferNumber 
        { 
          // Zero means no offer, so the getter shows null instead of "0".
          get { return _OfferNumber == 0 ? null : NumberConvert.ToString(_OfferNumber); }
          // Parses the text with NumberConvert.ToInt and stores it as int.
          set { _OfferNumber = (int)NumberConvert.ToInt(value); NotifyPropertyChanged("OfferNumber"); }
        }

        [NoSQL]
        [Display(Name = "ContactEmail", ResourceType = typeof(DCAccountText))]
        public string ContactEmail { get { load();  return cont != null ? cont._Email : pros != null ? pros._ContactEmail : dc?._ContactEmail; } }

        [NoSQL]
        [Display(Name = "ContactPerson", ResourceType = typeof(DCAccountText))]
        public string ContactPerson { get { load(); return cont != null ? cont._Name : pros != null ? pros._ContactPerson : dc?._ContactPerson; } }

        [NoSQL]
        [Display(Name = "Phone", ResourceType = typeof(DCAccountText))]
        public string Phone { get { load(); return cont != null ? cont._Mobil : pros != null ? pros._Phone : dc?._Phone; } }

        [NoSQL]
        [Display(Name = "Address1", ResourceType = typeof(DCAccountText))]
        public string Address1 { get { loadContRef(); return dc != null ? dc._Address1 : pros?._Address1; } }

        [NoSQL]
        [Display(Name = "Address2", ResourceType = typeof(DCAccountText))]
        public string Address2 { get { loadContRef(); return dc != null ? dc._Address2 : pros?._Address2; } }

        [NoSQL]
        [Display(Name = "Address3", ResourceType = typeof(DCAccountText))]
        public string Address3 { get { loadContRef(); return dc != null ? dc._Address3 : pros?._Address3; } }

        [NoSQL]
        [Display(Name = "City", ResourceType = typeof(DCAccountText))]
        public string City { get { loadContRef(); return dc != null ? dc._City : pros?._City; } }

        [NoSQL]
        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
        public string ZipCode { get { loadContRef(); return dc != null ? dc._ZipCode : pros?._ZipCode; } }

        [NoSQL]
        [Display(Name = "WWW")]
        public string Www { get { loadContRef(); return dc != null ? dc._Www : pros?._Www; } }

        [NoSQL]
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country { get { loadContRef(); return dc != null ? dc._Country : pros != null ? pros._Country : (CountryCode)0; } }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName { get { return UtilFunctions.CountryName(Country); } }


        [Reporting]
        public CreditorClient Creditor { get { if (_DCType == CrmCampaignMemberType.Creditor && _Account != null) { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _Account); } return null; } }

        [Reporting]
        public DebtorClient Debtor { get { if (_DCType == CrmCampaignMemberType.Debtor && _Account != null) { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _Account); } return null; } }

        [Reporting]
        public CrmProspectClient Prospect { get { if (_DCType == CrmCampaignMemberType.Prospect && _Account != null) { return ClientHelper.GetRefClient<CrmProspectClient>(CompanyId, typeof(CrmProspect), _Account); } return null; } }

        [Reporting]
        public ContactClient Contact { get { if (_DCType == CrmCampaignMemberType.Contact && _Account != null) { return ClientHelper.GetRefClient<ContactClient>(CompanyId, typeof(Torlatec.DataModel.Contact), _Account); } return null; } }

        [Reporting]
        public ProjectClient Project { get { if (_DCType == CrmCampaignMemberType.Project && _Account != null) { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Account); } return null; } }

        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Reporting]
        public DebtorOfferClient Offer { get { return _OfferNumber != 0 ? ClientHelper.GetRefClient<DebtorOfferClient>(CompanyId, typeof(DebtorOffer), NumberConvert.ToString(_OfferNumber)) : null; } }

        public IEnumerable<UserDocsClient> Attachments { get; set; }
        public IEnumerable<UserNotesClient> Notes { get; set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers, the call does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        [JsonIgnore]
        public object CalculatedFields
        {
          get { return this; }
        }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public object AccountSource
        {
          get { return accntSource; }
        }

        [Display(Name = "Contact", ResourceType = typeof(DCOrderText))]
        public string DCAccountContact
        {
          // Each read overwrites the backing field from _Account, so a value set through the
          // setter lasts only until the next get. The result is non-null only when the account
          // type is Contact.
          get { return dCAccountContact = (_DCType == CrmCampaignMemberType.Contact ? _Account : null); }
          set 
          {
            dCAccountContact = value;
            NotifyPropertyChanged("DCAccountContact");
          }
        }
        public object ContactSource
        {
          get { return contactSource;  }
        }
    }

    /// <summary>
    /// Interest lookup row, keyed by a required name of at most 40 characters. Change notification
    /// comes from the base class.
    /// </summary>
    [ClientTable(LabelKey="Interests")]    
    public class CrmInterestClient : CrmInterest
    {
        #region properties

        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(DCOrderGroupText)), Key, Required]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        #endregion
    }

    /// <summary>
    /// Product lookup row with the same required 40-character name key as the interest row.
    /// </summary>
    [ClientTable(LabelKey = "Products")]
    public class CrmProductClient : CrmProduct
    {
        #region properties

        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(DCOrderGroupText)), Key, Required]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        #endregion
    }
}

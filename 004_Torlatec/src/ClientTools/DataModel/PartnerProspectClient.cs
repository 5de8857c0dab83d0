/*
 * Wraps a PartnerProspect record for client-side binding and adds a comparer for sorting
 * follow-ups. PartnerProspectClient exposes inherited backing fields as notifying properties,
 * sometimes under another name, such as SeqNumber over _RowId, CompanyRegNo over _LegalIdent and
 * Pid as text over an int. Some properties convert their values: Created moves between UTC and
 * local time, and enum lists are shown as strings. Reseller and subscription records are resolved
 * by key through ClientHelper. GetInformationFromVAT hands the registration number and country to
 * CVR.CheckCountry. PartnerProspectFollowUpSort orders PartnerProspectFollowUp objects by their
 * end, follow-up and creation dates.
 */
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Torlatec Prospect")]
    public class PartnerProspectClient : Torlatec.DataModel.PartnerProspect, INotifyPropertyChanged
    {
        [Display(Name = "SeqNumber", ResourceType = typeof(DCAccountText))]
        [Key]
        public int SeqNumber { get { return _RowId; } set { _RowId = value; NotifyPropertyChanged("SeqNumber"); } }

        [StringLength(60)]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        [StringLength(60)]
        [Display(Name = "Address1", ResourceType = typeof(DCAccountText))]
        public string Address1 { get { return _Address1; } set { _Address1 = value; NotifyPropertyChanged("Address1"); } }
        [StringLength(60)]
        [Display(Name = "Address2", ResourceType = typeof(DCAccountText))]
        public string Address2 { get { return _Address2; } set { _Address2 = value; NotifyPropertyChanged("Address2"); } }

        [StringLength(60)]
        [Display(Name = "Address3", ResourceType = typeof(DCAccountText))]
        public string Address3 { get { return _Address3; } set { _Address3 = value; NotifyPropertyChanged("Address3"); } }

        [Display(Name = "Area", ResourceType = typeof(CrmFollowUpClientText))]
        public string Area { get { return _Area; } set { _Area = value; NotifyPropertyChanged("Area"); } }

        [Display(Name = "City", ResourceType = typeof(DCAccountText))]
        public string City { get { return _City; } set { _City = value; NotifyPropertyChanged("City"); } }

        [StringLength(12)]
        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
        public string ZipCode
        {
            get { return _ZipCode; }
            // Unlike the other setters, this one compares first, so assigning the same zip code
            // again raises no notification.
            set { if (_ZipCode != value) { _ZipCode = value; NotifyPropertyChanged("ZipCode"); } }
        }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country { get { return _Country; } set { _Country = value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); } }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName { get { return UtilFunctions.CountryName(_Country); } set { _Country = UtilFunctions.SetCountry(value, _Country); NotifyPropertyChanged("CountryName"); } }

        [StringLength(20)]
        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText))]
        public string CompanyRegNo { get { return _LegalIdent; } set { _LegalIdent = value; NotifyPropertyChanged("CompanyRegNo"); } }

        [StringLength(20)]
        [Display(Name = "Phone", ResourceType = typeof(DCAccountText))]
        public string Phone { get { return _Phone; } set { _Phone = value; NotifyPropertyChanged("Phone"); } }

        [Display(Name = "Blocked", ResourceType = typeof(DCAccountText))]
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }

        [Display(Name = "InActive", ResourceType = typeof(CrmFollowUpClientText))]
        public bool InActive { get { return _InActive; } set { _InActive = value; NotifyPropertyChanged("InActive"); } }

        [AppEnum(EnumName = "Language")]
        [Display(Name = "Language", ResourceType = typeof(UserClientText))]
        public string UserLanguage
        {
            get { return (AppEnums.Language.ToString((int)_Language)); }
            // Stores the list position of the chosen language text as a Language value. A null
            // assignment is ignored and raises nothing.
            set { if (value != null) { _Language = (Language)AppEnums.Language.IndexOf(value); NotifyPropertyChanged("UserLanguage"); } }
        }

        [StringLength(60)]
        [Display(Name = "ContactEmail", ResourceType = typeof(DCAccountText))]
        public string ContactEmail { get { return _ContactEmail; } set { _ContactEmail = value; NotifyPropertyChanged("ContactEmail"); } }
        [StringLength(30)]
        [Display(Name = "ContactPerson", ResourceType = typeof(DCAccountText))]
        public string ContactPerson { get { return _ContactPerson; } set { _ContactPerson = value; NotifyPropertyChanged("ContactPerson"); } }
        [StringLength(20)]
        [Display(Name = "MobilPhone", ResourceType = typeof(DCAccountText))]
        public string MobilPhone { get { return _MobilPhone; } set { _MobilPhone = value; NotifyPropertyChanged("MobilPhone"); } }
        [StringLength(60)]
        [Display(Name = "WWW")]
        public string Www { get { return _Www; } set { _Www = value; NotifyPropertyChanged("Www"); } }

        [Display(Name = "CurrentERP", ResourceType = typeof(CrmFollowUpClientText))]
        public ERPSystem CurrentERP { get { return _CurrentERP; } set { _CurrentERP = value; NotifyPropertyChanged("CurrentERP"); } }

        [Display(Name = "CompanyType", ResourceType = typeof(CrmFollowUpClientText))]
        public CompanyType CompanyType { get { return _CompanyType; } set { _CompanyType = value; NotifyPropertyChanged("CompanyType"); } }

        [Display(Name = "Reference", ResourceType = typeof(CrmFollowUpClientText))]
        public ContactFrom CommingFrom { get { return _CommingFrom; } set { _CommingFrom = value; NotifyPropertyChanged("CommingFrom"); } }

        [Display(Name = "NumberOfUsers", ResourceType = typeof(CrmFollowUpClientText))]
        public int NumberOfUsers { get { return _NumberOfUsers; } set { _NumberOfUsers = value; NotifyPropertyChanged("NumberOfUsers"); } }

        [Display(Name = "LinkedToUid", ResourceType = typeof(CrmFollowUpClientText))]
        public int LinkedToUid { get { return _LinkedToUid; } set { _LinkedToUid = value; NotifyPropertyChanged("LinkedToUid"); } }

        [Display(Name = "LinkedToUserName", ResourceType = typeof(CrmFollowUpClientText))]
        public string LinkedToUserName { get { return _LinkedToUserName; } }

        [ForeignKey(ForeignKeyTable = typeof(Reseller))]
        [Display(Name = "Reseller", ResourceType = typeof(SubscriptionClientText))]
        public string Pid { get { return Torlatec.Common.Utility.NumberConvert.ToStringNull(_Pid); } set { _Pid = (int)Torlatec.Common.Utility.NumberConvert.ToInt(value); NotifyPropertyChanged("Pid"); NotifyPropertyChanged("ResellerName"); } }

        [Display(Name = "ResellerName", ResourceType = typeof(SubscriptionClientText))]
        public string ResellerName { get { return ClientHelper.GetName(CompanyId, typeof(Reseller), _Pid); } }

        [Display(Name = "CreatedUid", ResourceType = typeof(CrmFollowUpClientText))]
        public int CreatedUid { get { return _CreatedUid; } set { _CreatedUid = value; NotifyPropertyChanged("CreatedUid"); } }
        [Display(Name = "UserName", ResourceType = typeof(CrmFollowUpClientText))]
        public string UserName { get { return _UserName; } }

        [Display(Name = "CreateDate", ResourceType = typeof(UserNotesClientText))]
        public DateTime Created { get { return _Created == DateTime.MinValue ? DateTime.MinValue : _Created.ToLocalTime(); } set { if (value != DateTime.MinValue) _Created = value.ToUniversalTime(); else _Created = DateTime.MinValue; NotifyPropertyChanged("Created"); } }

        [AppEnum(EnumName = "FollowUpAction", Enumtype = typeof(FollowUpAction))]
        [Display(Name = "FollowUpAction", ResourceType = typeof(CrmFollowUpClientText))]
        public string FollowUpAction
        {
            get { return (AppEnums.FollowUpAction.ToString((int)_Action)); }
            // Same list-position pattern as UserLanguage, over the FollowUpAction list, cast to
            // the FollowUpAction enum; a null value is ignored.
            set { if (value != null) { _Action = (FollowUpAction)AppEnums.FollowUpAction.IndexOf(value); NotifyPropertyChanged("FollowUpAction"); } }
        }

        [Display(Name = "CloseReason", ResourceType = typeof(CrmFollowUpClientText))]
        public CloseReasonType CloseReason { get { return _CloseReason; } set { _CloseReason = value; NotifyPropertyChanged("CloseReason"); } }

        [Display(Name = "Probability", ResourceType = typeof(CrmFollowUpClientText))]
        public int Probability { get { return _Probability; } set { _Probability = (byte)value; NotifyPropertyChanged("Probability"); } }

        [Display(Name = "Subscriptionid", ResourceType = typeof(SubscriptionClientText))]
        [Key]
        public int Sid { get { return _Sid; } set { _Sid = value; NotifyPropertyChanged("Sid"); } }

        [Display(Name = "Ledger", ResourceType = typeof(CrmFollowUpClientText))]
        public bool Ledger { get { return _Ledger; } set { _Ledger = value; NotifyPropertyChanged("Ledger"); } }
        [Display(Name = "Logistic", ResourceType = typeof(CrmFollowUpClientText))]
        public bool Logistic { get { return _Logistic; } set { _Logistic = value; NotifyPropertyChanged("Logistic"); } }
        [Display(Name = "Production", ResourceType = typeof(SubscriptionClientText))]
        public bool Production { get { return _Production; } set { _Production = value; NotifyPropertyChanged("Production"); } }
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        public bool Project { get { return _Project; } set { _Project = value; NotifyPropertyChanged("Project"); } }
        [Display(Name = "Time", ResourceType = typeof(CrmFollowUpClientText))]
        public bool Time { get { return _Time; } set { _Time = value; NotifyPropertyChanged("Time"); } }
        [Display(Name = "Crm", ResourceType = typeof(SubscriptionClientText))]
        public bool Crm { get { return _Crm; } set { _Crm = value; NotifyPropertyChanged("Crm"); } }
        [Display(Name = "Asset", ResourceType = typeof(FamText))]
        public bool Asset { get { return _Asset; } set { _Asset = value; NotifyPropertyChanged("Asset"); } }

        [Display(Name = "Mobil", ResourceType = typeof(ContactClientText))]
        public bool Mobil { get { return _Mobil; } set { _Mobil = value; NotifyPropertyChanged("Mobil"); } }

        [Reporting]
        public ResellerClient ResellerRef { get { return ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Reseller), _Pid); } }

        [Reporting]
        public SubscriptionClient SubscriptionRef { get { return ClientHelper.GetRefClient<SubscriptionClient>(CompanyId, typeof(Subscription), _Sid); } }

        /// <summary>
        /// Plain auto-properties with no change notification and no backing field in the base
        /// record; whatever fills them must assign whole collections.
        /// </summary>
        public IEnumerable<UserDocsClient> Attachments { get; set; }
        public IEnumerable<UserNotesClient> Notes { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        public Task<CompanyInfo> GetInformationFromVAT()
        {
            // Returns the CVR.CheckCountry task without awaiting it, so the caller awaits the
            // company information. It reads _LegalIdent and _Country as they are at call time.
            return CVR.CheckCountry(_LegalIdent, _Country);
        }
    }

    public class PartnerProspectFollowUpSort : IComparer
    {
        /// <summary>
        /// Sorts ascending by _Ended, then _FollowUp, then _Created; a later key is consulted only
        /// when the earlier ones tie. Both arguments must be PartnerProspectFollowUp, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            PartnerProspectFollowUp x = (PartnerProspectFollowUp)_x, y = (PartnerProspectFollowUp)_y;

            int comp = DateTime.Compare(x._Ended, y._Ended);
            if (comp != 0)
                return comp;
            // Example: two follow-ups with equal _Ended, where x's _FollowUp is a day earlier than
            // y's. This compare returns a negative value, so x sorts first.
            comp = DateTime.Compare(x._FollowUp, y._FollowUp);
            if (comp != 0)
                return comp;
            // Only when both _Ended and _FollowUp match does creation time decide; equal creation
            // times give 0, leaving the pair's order to the sort algorithm.
            return DateTime.Compare(x._Created, y._Created);
        }
    }
}

/*
 * Client-side wrappers for partner-prospect follow-ups, subscription charges, subscription
 * pricelists and their lines, CRM campaigns and campaign members, plus two sort comparers and
 * label classes. Most wrappers subclass a data-model record and expose its underscore fields as
 * properties whose setters write the field and then raise PropertyChanged through the class's own
 * NotifyPropertyChanged. Display attributes name a key and a text class, and those text classes
 * return the value of Localization.lookup for that key. Enum-backed fields are shown as strings,
 * mapped through the matching AppEnums list, and Created timestamps are kept in UTC but read back
 * in local time. Campaign members draw most display values from an attached contact, prospect or
 * account record, in a set order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using Torlatec.Common.Attributes;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Follow-up entry for a partner prospect: PPRowId points at the prospect, and the prospect's
    /// _Pid points in turn at the reseller, which the computed name and reference properties below
    /// follow.
    /// </summary>
    [ClientTable(LabelKey = "FollowUpActivities")]
    public class PartnerProspectFollowUpClient : PartnerProspectFollowUp, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Reads through the inherited RowId but writes the _RowId field directly, then notifies
        /// under the name "PrimaryKeyId".
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKeyId
        {
            get => RowId;
            set
            {
                this._RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }

        /// <summary>
        /// Stored in UTC and shown in local time, with DateTime.MinValue kept as the "not set"
        /// marker. For example, in a UTC+2 zone, setting 10:00 local stores 08:00 UTC, and the
        /// getter returns 10:00 again.
        /// </summary>
        [Display(Name = "CreateDate", ResourceType = typeof(UserNotesClientText))]
        [Key]
        public DateTime Created
        {
            get
            {
                if (_Created == DateTime.MinValue)
                    return DateTime.MinValue;
                return _Created.ToLocalTime();
            }
            set
            {
                // MinValue is stored unconverted so the getter's MinValue test still matches;
                // converting it in a zone west of UTC would move it forward and lose the marker.
                if (value != DateTime.MinValue)
                    this._Created = value.ToUniversalTime();
                else
                    this._Created = DateTime.MinValue;

                NotifyPropertyChanged("Created");
            }
        }

        /// <summary>
        /// Computed on every read by resolving the prospect's name from CompanyId and PPRowId;
        /// there is no setter.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name => ClientHelper.GetName(CompanyId, typeof(PartnerProspect), PPRowId);

        /// <summary>
        /// Two lookups: first the prospect row by PPRowId, then the reseller name by the prospect's
        /// _Pid. Returns null when the prospect cannot be resolved. It shares the "Name" label with
        /// the property above.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string ResellerName
        {
            get
            {
                var prospect = (PartnerProspect)ClientHelper.GetRef(CompanyId, typeof(PartnerProspect), PPRowId);
                return prospect == null ? null : ClientHelper.GetName(CompanyId, typeof(Reseller), prospect._Pid);
            }
        }

        /// <summary>
        /// Read-only views of the stored user id and user name; nothing here sets them.
        /// </summary>
        [Display(Name = "Uid")]
        public int Uid => _Uid;

        [Display(Name = "UserName", ResourceType = typeof(UserNotesClientText))]
        public string UserName => _UserName;

        /// <summary>
        /// FollowUp and Ended are stored exactly as given, with none of the UTC/local conversion
        /// that Created uses.
        /// </summary>
        [Display(Name = "FollowUpDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime FollowUp
        {
            get => _FollowUp;
            set
            {
                this._FollowUp = value;
                NotifyPropertyChanged("FollowUp");
            }
        }
        [Display(Name = "EndDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime Ended
        {
            get => _Ended;
            set
            {
                this._Ended = value;
                NotifyPropertyChanged("Ended");
            }
        }

        /// <summary>
        /// The setter narrows to byte. In C#'s default unchecked context, values outside 0–255
        /// wrap: 300 stores 44 and -1 stores 255.
        /// </summary>
        [Display(Name = "Probability", ResourceType = typeof(CrmFollowUpClientText))]
        public int Probability
        {
            get => _Probability;
            set
            {
                this._Probability = (byte)value;
                NotifyPropertyChanged("Probability");
            }
        }
        [Display(Name = "Amount", ResourceType = typeof(CrmFollowUpClientText))]
        public double Amount
        {
            get => _Amount;
            set
            {
                this._Amount = value;
                NotifyPropertyChanged("Amount");
            }
        }
        /// <summary>
        /// The StringLength annotation limits the note to 1000 characters for validation; the
        /// setter itself does not enforce it.
        /// </summary>
        [StringLength(1000)]
        [Display(Name = "UserNote", ResourceType = typeof(UserNotesClientText))]
        public string Text
        {
            get => _Text;
            set
            {
                this._Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Shown as a name from the AppEnums.FollowUpAction list: the getter maps the enum's int
        /// value to its name, and the setter maps a name back to its index. A null assignment is
        /// ignored and raises no notification.
        /// </summary>
        [AppEnum(EnumName = "FollowUpAction", Enumtype = typeof(FollowUpAction))]
        [Display(Name = "FollowUpAction", ResourceType = typeof(CrmFollowUpClientText))]
        public string FollowUpAction
        {
            get => AppEnums.FollowUpAction.ToString((int)_Action);
            set
            {
                if (value != null)
                {
                    _Action = (FollowUpAction)AppEnums.FollowUpAction.IndexOf(value);
                    NotifyPropertyChanged("FollowUpAction");
                }
            }
        }
        /// <summary>
        /// Read-only. It converts to local time unless the value is the MinValue marker, like
        /// Created.
        /// </summary>
        [Display(Name = "UpdatedAt", ResourceType = typeof(DCOrderText))]
        public DateTime UpdatedAt
        {
            get
            {
                if (_UpdatedAt == DateTime.MinValue)
                    return DateTime.MinValue;
                return _UpdatedAt.ToLocalTime();
            }
        }

        /// <summary>
        /// Resolved on each read from CompanyId and PPRowId as a client-side prospect object, for
        /// use in reports.
        /// </summary>
        [Reporting]
        public PartnerProspectClient Prospect => ClientHelper.GetRefClient<PartnerProspectClient>(CompanyId, typeof(PartnerProspect), PPRowId);

        /// <summary>
        /// Same two-step path as ResellerName, but it returns the reseller's client object instead
        /// of its name, and null when no prospect is found.
        /// </summary>
        [Reporting]
        public ResellerClient PartnerRef
        {
            get
            {
                var prospect = (PartnerProspect)ClientHelper.GetRef(CompanyId, typeof(PartnerProspect), PPRowId);
                return prospect == null ? null : ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Reseller), prospect._Pid);
            }
        }

        /// <summary>
        /// Attachments and Notes are plain collections that the caller fills; nothing in this class
        /// loads them.
        /// </summary>
        public IEnumerable<UserDocsClient> Attachments { get; set; }
        public IEnumerable<UserNotesClient> Notes { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. The name passed must match a property
        /// name exactly for bound views to refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself. JsonIgnore keeps this self-reference out of Newtonsoft
        /// serialization, where it would point back at the same object.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields
        {
            get { return this; }
        }
    }

    /// <summary>
    /// Single charge line on a subscription, keyed by Line, with an amount, a required text, a
    /// charge type, a product and two flags.
    /// </summary>
    [ClientTable(LabelKey = "Charges", Backup = false)]
    public class SubscriptionChargeClient : SubscriptionCharge, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Line is a byte key, so it ranges from 0 to 255.
        /// </summary>
        [Display(Name = "Line", ResourceType = typeof(SubscriptionClientText))]
        [Key]
        public byte Line
        {
            get { return _Line; }
            set
            {
                this._Line = value;
                NotifyPropertyChanged("Line");
            }
        }

        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount
        {
            get { return _Amount; }
            set
            {
                this._Amount = value;
                NotifyPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Required, and validated to at most 100 characters.
        /// </summary>
        [StringLength(100)]
        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText)), Required]
        public string Text
        {
            get { return _Text; }
            set
            {
                this._Text = value;
                NotifyPropertyChanged("Text");
            }
        }
        [Display(Name = "ChargeType", ResourceType = typeof(SubscriptionClientText))]
        public ChargeTypeNames ChargeType
        {
            get { return _ChargeType; }
            set
            {
                this._ChargeType = value;
                NotifyPropertyChanged("ChargeType");
            }
        }

        [Display(Name = "Disabled", ResourceType = typeof(SubscriptionClientText))]
        public bool Disabled
        {
            get { return _Disabled; }
            set
            {
                this._Disabled = value;
                NotifyPropertyChanged("Disabled");
            }
        }
        /// <summary>
        /// This flag is only stored and notified here; no code in this file acts on it.
        /// </summary>
        [Display(Name = "DeleteOnInvoice", ResourceType = typeof(SubscriptionClientText))]
        public bool DeleteOnInvoice
        {
            get { return _DeleteOnInvoice; }
            set
            {
                this._DeleteOnInvoice = value;
                NotifyPropertyChanged("DeleteOnInvoice");
            }
        }
        [Display(Name = "Product", ResourceType = typeof(SubscriptionClientText))]
        public SubscriptionProduct Product
        {
            get { return _Product; }
            set
            {
                this._Product = value;
                NotifyPropertyChanged("Product");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Subscription pricelist keyed by country, carrying a currency, a VAT percentage and its
    /// lines.
    /// </summary>
    [ClientTable(LabelKey = "Pricelist", Backup = false)]
    public class SubscriptionPricelistClient : SubscriptionPricelist, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Also notifies CountryName, because that property is derived from _Country; a view bound
        /// to the name would go stale otherwise.
        /// </summary>
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        [Key]
        public CountryCode Country
        {
            get { return _Country; }
            set
            {
                _Country = value;
                NotifyPropertyChanged("Country");
                NotifyPropertyChanged("CountryName");
            }
        }

        /// <summary>
        /// The getter turns _Country into a display name. The setter passes the name and the
        /// current _Country to UtilFunctions.SetCountry and stores the result, then notifies only
        /// CountryName, not Country.
        /// </summary>
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            get { return UtilFunctions.CountryName(_Country); }
            set
            {
                _Country = UtilFunctions.SetCountry(value, _Country);
                NotifyPropertyChanged("CountryName");
            }
        }

        /// <summary>
        /// The getter maps the stored currency to its name in AppEnums.Currencies. A null
        /// assignment is ignored; otherwise the list index is narrowed to byte before it is cast to
        /// Currencies.
        /// </summary>
        [AppEnum(EnumName = "Currencies", Enumtype = typeof(Torlatec.Common.Currencies))]
        [Display(Name = "Currency", ResourceType = typeof(CompanyClientText))]
        public string Currency
        {
            get { return AppEnums.Currencies.ToString((int)_Currency); }
            set
            {
                if (value == null)
                    return;
                _Currency = (Currencies)(byte)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("Currency");
            }
        }

        [Display(Name = "VatPct", ResourceType = typeof(DCInvoiceText))]
        public double VatPct
        {
            get { return _VatPct; }
            set
            {
                _VatPct = value;
                NotifyPropertyChanged("VatPct");
            }
        }

        /// <summary>
        /// Lines is filled by the caller; this class does not load it.
        /// </summary>
        public IEnumerable<SubscriptionPricelistLineClient> Lines { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Pricelist line with a composite key of Package plus Product, so each package/product pair
    /// identifies one line.
    /// </summary>
    [ClientTable(LabelKey = "Lines", Backup = false)]
    public class SubscriptionPricelistLineClient : SubscriptionPricelistLine, System.ComponentModel.INotifyPropertyChanged
    {
        [Display(Name = "Package", ResourceType = typeof(SubscriptionClientText))]
        [Key]
        public SubscriptionPackage Package
        {
            get { return _Package; }
            set
            {
                this._Package = value;
                NotifyPropertyChanged("Package");
            }
        }
        [Display(Name = "Product", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        [Key]
        public SubscriptionProduct Product
        {
            get { return _Product; }
            set
            {
                this._Product = value;
                NotifyPropertyChanged("Product");
            }
        }

        [Display(Name = "Price", ResourceType = typeof(DCOrderText))]
        public double Price
        {
            get { return _Price; }
            set
            {
                this._Price = value;
                NotifyPropertyChanged("Price");
            }
        }

        /// <summary>
        /// Required for validation, with no length limit declared, unlike the charge text.
        /// </summary>
        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText)), Required]
        public string Text
        {
            get { return _Text; }
            set
            {
                this._Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Stored and notified as given; no range check happens here.
        /// </summary>
        [Display(Name = "UnitSize", ResourceType = typeof(InvBOMClientText))]
        public int UnitSize
        {
            get { return _UnitSize; }
            set
            {
                this._UnitSize = value;
                NotifyPropertyChanged("UnitSize");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Non-generic comparer that sorts campaigns in ascending order by end date, then start date,
    /// then creation time. Both arguments must be CrmCampaign instances: the casts throw for any
    /// other type.
    /// </summary>
    public class CrmCampaignSort : System.Collections.IComparer
    {
        public int Compare(Object _x, Object _y)
        {
            var x = (CrmCampaign)_x;
            var y = (CrmCampaign)_y;
            // Each later key breaks ties only when the earlier one is equal. For example, two
            // campaigns ending on the same day are ordered by start date, and if that is also
            // equal, by _Created.
            int result = DateTime.Compare(x._Ended, y._Ended);
            if (result != 0)
                return result;
            result = DateTime.Compare(x._StartDate, y._StartDate);
            if (result != 0)
                return result;
            return DateTime.Compare(x._Created, y._Created);
        }
    }
    /// <summary>
    /// Label texts for campaign columns. Each read calls Localization.lookup again, and Status uses
    /// the key "CampaignStatus".
    /// </summary>
    public class CrmCampaignClientText
    {
        public static string StartDate => Localization.lookup("StartDate");
        public static string Name => Localization.lookup("Name");
        public static string Status => Localization.lookup("CampaignStatus");
        public static string CampaignType => Localization.lookup("CampaignType");
    }

    /// <summary>
    /// CRM campaign record with dates, status, type, name, group, employee and a note. Same
    /// change-notification and Created handling as the follow-up class above.
    /// </summary>
    [ClientTable(LabelKey = "CrmCampaigns")]
    public class CrmCampaignClient : CrmCampaign, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Reads through RowId but writes _RowId directly, as in the follow-up class.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKeyId
        {
            get => RowId;
            set
            {
                this._RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }

        /// <summary>
        /// UTC storage with a MinValue "not set" marker. A 10:00 local value in a UTC+2 zone is
        /// stored as 08:00 UTC and returned as 10:00.
        /// </summary>
        [Display(Name = "CreateDate", ResourceType = typeof(UserNotesClientText))]
        [Key]
        public DateTime Created
        {
            get
            {
                if (_Created == DateTime.MinValue)
                    return DateTime.MinValue;
                return _Created.ToLocalTime();
            }
            set
            {
                if (value != DateTime.MinValue)
                    this._Created = value.ToUniversalTime();
                else
                    this._Created = DateTime.MinValue;

                NotifyPropertyChanged("Created");
            }
        }

        /// <summary>
        /// StartDate and Ended are stored unconverted. The campaign sort compares these raw fields
        /// directly.
        /// </summary>
        [Display(Name = "StartDate", ResourceType = typeof(CrmCampaignClientText))]
        public DateTime StartDate
        {
            get => _StartDate;
            set
            {
                this._StartDate = value;
                NotifyPropertyChanged("StartDate");
            }
        }

        [Display(Name = "EndDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime Ended
        {
            get => _Ended;
            set
            {
                this._Ended = value;
                NotifyPropertyChanged("Ended");
            }
        }

        /// <summary>
        /// Name-to-index mapping through AppEnums.CampaignStatus; a null assignment is ignored.
        /// </summary>
        [AppEnum(EnumName = "CampaignStatus")]
        [Display(Name = "Status", ResourceType = typeof(CrmCampaignClientText))]
        public string Status
        {
            get => AppEnums.CampaignStatus.ToString((int)_Status);
            set
            {
                if (value == null)
                    return;
                _Status = (Torlatec.DataModel.CampaignStatus)AppEnums.CampaignStatus.IndexOf(value);
                NotifyPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Same mapping as Status, through AppEnums.CampaignType, with the same null handling.
        /// </summary>
        [AppEnum(EnumName = "CampaignType")]
        [Display(Name = "CampaignType", ResourceType = typeof(CrmCampaignClientText))]
        public string CampaignType
        {
            get => AppEnums.CampaignType.ToString((int)_CampaignType);
            set
            {
                if (value == null)
                    return;
                _CampaignType = (Torlatec.DataModel.CampaignType)AppEnums.CampaignType.IndexOf(value);
                NotifyPropertyChanged("CampaignType");
            }
        }

        [Display(Name = "Name", ResourceType = typeof(CrmCampaignClientText))]
        [Required]
        public string Name
        {
            get => _Name;
            set
            {
                this._Name = value;
            }
        }

        /// <summary>
        /// The value is a key into the CrmCampaignGroup table, as declared by the ForeignKey
        /// attribute.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(CrmCampaignGroup))]
        [Display(Name = "Group", ResourceType = typeof(CrmFollowUpClientText))]
        public string Group
        {
            get => _Group;
            set
            {
                this._Group = value;
                NotifyPropertyChanged("Group");
            }
        }

        /// <summary>
        /// The value is a key into the Employee table.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        public string Employee
        {
            get => _Employee;
            set
            {
                this._Employee = value;
                NotifyPropertyChanged("Employee");
            }
        }

        [StringLength(1000)]
        [Display(Name = "UserNote", ResourceType = typeof(UserNotesClientText))]
        public string Text
        {
            get => _Text;
            set
            {
                this._Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        [JsonIgnore]
        public object CalculatedFields
        {
            get { return this; }
        }

        /// <summary>
        /// Company of this row, looked up through Global by CompanyId on each read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef => Global.CompanyRef(CompanyId);
    }

    /// <summary>
    /// Sorts members by the resolved Name property rather than the stored _Name, using a
    /// case-insensitive comparison under the current culture.
    /// </summary>
    public class CrmCampaignMemberSort : IComparer<CrmCampaignMemberClient>
    {
        /// <summary>
        /// Because Name prefers an attached contact, prospect or account, two members with the same
        /// stored _Name can sort apart once different records are attached.
        /// </summary>
        public int Compare(CrmCampaignMemberClient x, CrmCampaignMemberClient y)
        {
            return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
    /// <summary>
    /// Campaign member shown as a read-only list row: the ClientTable attribute sets CanDelete and
    /// CanUpdate to false, and the class raises no change notifications.
    /// </summary>
    [ClientTable(LabelKey = "EmailList", CanDelete = false, CanUpdate = false)]
    public class CrmCampaignMemberClient : CrmCampaignMember
    {
        /// <summary>
        /// dc, pros and cont are optional source records that the caller attaches. When one is set,
        /// the getters below return its values instead of the member's own stored copies.
        /// </summary>
        public DCAccount dc;
        public CrmProspect pros;
        public Contact cont;
        /// <summary>
        /// Checks contact, then prospect, then account, then the stored _Name. With both cont and
        /// dc attached, the contact's name wins.
        /// </summary>
        [NoSQL, Display(Name = "Name", ResourceType = typeof(ContactClientText))]
        public string Name
        {
            get
            {
                if (cont != null)
                    return cont._Name;
                else if (pros != null)
                    return pros._Name;
                else if (dc != null)
                    return dc._Name;
                return this._Name;
            }
        }
        /// <summary>
        /// Same order as Name. A contact supplies its _Email, while prospects and accounts supply
        /// _ContactEmail.
        /// </summary>
        [NoSQL, Display(Name = "ContactEmail", ResourceType = typeof(DCAccountText))]
        public string ContactEmail
        {
            get
            {
                if (cont != null)
                    return cont._Email;
                else if (pros != null)
                    return pros._ContactEmail;
                else if (dc != null)
                    return dc._ContactEmail;
                return this._ContactEmail;
            }
        }
        /// <summary>
        /// For a contact, the contact person is the contact's own _Name, since the contact is
        /// itself the person.
        /// </summary>
        [NoSQL, Display(Name = "ContactPerson", ResourceType = typeof(DCAccountText))]
        public string ContactPerson
        {
            get
            {
                if (cont != null)
                    return cont._Name;
                else if (pros != null)
                    return pros._ContactPerson;
                else if (dc != null)
                    return dc._ContactPerson;
                return this._ContactPerson;
            }
        }
        /// <summary>
        /// Same order as Name. A contact supplies its mobile number (_Mobil), while prospects and
        /// accounts supply _Phone.
        /// </summary>
        [NoSQL, Display(Name = "Phone", ResourceType = typeof(DCAccountText))]
        public string Phone
        {
            get
            {
                if (cont != null)
                    return cont._Mobil;
                else if (pros != null)
                    return pros._Phone;
                else if (dc != null)
                    return dc._Phone;
                return this._Phone;
            }
        }
        /// <summary>
        /// The address fields check the account first and then the prospect, the reverse of the
        /// name fields, and never consult the contact. With only cont attached, the stored values
        /// are returned.
        /// </summary>
        [NoSQL, Display(Name = "Address1", ResourceType = typeof(DCAccountText))]
        public string Address1
        {
            get
            {
                if (dc != null)
                    return dc._Address1;
                else if (pros != null)
                    return pros._Address1;
                return this._Address1;
            }
        }
        [NoSQL, Display(Name = "Address2", ResourceType = typeof(DCAccountText))]
        public string Address2
        {
            get
            {
                if (dc != null)
                    return dc._Address2;
                else if (pros != null)
                    return pros._Address2;
                return this._Address2;
            }
        }
        [NoSQL, Display(Name = "Address3", ResourceType = typeof(DCAccountText))]
        public string Address3
        {
            get
            {
                if (dc != null)
                    return dc._Address3;
                else if (pros != null)
                    return pros._Address3;
                return this._Address3;
            }
        }
        [NoSQL, Display(Name = "City", ResourceType = typeof(DCAccountText))]
        public string City
        {
            get
            {
                if (dc != null)
                    return dc._City;
                else if (pros != null)
                    return pros._City;
                return this._City;
            }
        }
        [NoSQL, Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
        public string ZipCode
        {
            get
            {
                if (dc != null)
                    return dc._ZipCode;
                else if (pros != null)
                    return pros._ZipCode;
                return this._ZipCode;
            }
        }
        /// <summary>
        /// Account country first, then prospect country, then the stored _Country; the contact is
        /// ignored.
        /// </summary>
        [NoSQL, Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country
        {
            get
            {
                if (dc != null)
                    return dc._Country;
                else if (pros != null)
                    return pros._Country;
                return this._Country;
            }
        }
        /// <summary>
        /// The getter names the resolved Country. The setter writes only the member's own _Country,
        /// passing the resolved Country to SetCountry as its second argument, so while dc or pros
        /// is attached the getter keeps showing their country.
        /// </summary>
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            get { return UtilFunctions.CountryName(Country); }
            set
            {
                _Country = UtilFunctions.SetCountry(value, Country);
            }
        }

        /// <summary>
        /// Has no stored fallback: it returns null when neither an account nor a prospect is
        /// attached, even if the member has one stored.
        /// </summary>
        [NoSQL, Display(Name = "WWW")]
        public string Www
        {
            get
            {
                if (dc != null)
                    return dc._Www;
                return pros?._Www;
            }
        }

       
        /// <summary>
        /// A contact has no account number, so null is returned. A prospect supplies its RowId as
        /// text, e.g. 4711 becomes "4711". An account supplies its _Account, and otherwise the
        /// stored _Account is returned.
        /// </summary>
        [Display(Name = "DAccount", ResourceType = typeof(GLTableText))]
        public string Account
        {
            get
            {
                if (cont != null)
                    return null;
                else if (pros != null)
                    return NumberConvert.ToString(pros.RowId);
                else if (dc != null)
                    return dc._Account;
                return this._Account;
            }
        }

        /// <summary>
        /// Display name of the member's type from AppEnums.DebtorCreditorProspectContact; it is
        /// read-only.
        /// </summary>
        [AppEnum(EnumName = "DebtorCreditorProspectContact")]
        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        public string DCType => AppEnums.DebtorCreditorProspectContact.ToString((int)this._DCType);
       
        /// <summary>
        /// An attached dc is used only when its __DCType() is 1, and the result is null if that dc
        /// is not a DebtorClient instance. Otherwise, a member of type Debtor is looked up by
        /// _DCRowId.
        /// </summary>
        [Reporting] public DebtorClient Debtor
        {
            get
            {
                if (dc != null && dc.__DCType() == 1)
                    return dc as DebtorClient;
                else if (this._DCType == CrmCampaignMemberType.Debtor)
                    return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _DCRowId);
                return null;
            }
        }
        /// <summary>
        /// Mirrors Debtor, with __DCType() 2, CreditorClient and the Creditor member type.
        /// </summary>
        [Reporting] public CreditorClient Creditor
        {
            get
            {
                if (dc != null && dc.__DCType() == 2)
                    return dc as CreditorClient;
                else if (this._DCType == CrmCampaignMemberType.Creditor)
                    return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _DCRowId);
                return null;
            }
        }

        /// <summary>
        /// Uses the attached cont when it is a ContactClient. Otherwise it looks the contact up by
        /// _DCRowId, but only for members whose type is Contact; for any other type it returns
        /// null.
        /// </summary>
        [Reporting] public ContactClient ContactRef
        {
            get
            {
                var c = cont as ContactClient;
                if (c == null)
                {
                    if (this._DCType != CrmCampaignMemberType.Contact)
                        return null;
                    c = ClientHelper.GetRefClient<ContactClient>(CompanyId, typeof(Contact), _DCRowId);
                }
                return c;
            }
        }

        /// <summary>
        /// Same pattern as ContactRef: it uses the attached pros when it is a CrmProspectClient,
        /// and otherwise looks it up only for members of type Prospect.
        /// </summary>
        [Reporting] public CrmProspectClient ProspectRef
        {
            get
            {
                var c = pros as CrmProspectClient;
                if (c == null)
                {
                    if (this._DCType != CrmCampaignMemberType.Prospect)
                        return null;
                    c = ClientHelper.GetRefClient<CrmProspectClient>(CompanyId, typeof(CrmProspect), _DCRowId);
                }
                return c;
            }
        }

        [Reporting] public CompanyClient CompanyRef => Global.CompanyRef(CompanyId);
    }

    /// <summary>
    /// Orders follow-ups in ascending order by end date, then follow-up date, then creation time.
    /// Both arguments must be CrmFollowUp instances, or the casts throw.
    /// </summary>
    public class CrmFollowUpSort : System.Collections.IComparer
    {
        public int Compare(Object _x, Object _y)
        {
            var x = (CrmFollowUp)_x;
            var y = (CrmFollowUp)_y;
            int result = DateTime.Compare(x._Ended, y._Ended);
            if (result != 0)
                return result;
            result = DateTime.Compare(x._FollowUp, y._FollowUp);
            if (result != 0)
                return result;
            return DateTime.Compare(x._Created, y._Created);
        }
    }
    /// <summary>
    /// Label texts shared by several classes above for follow-up, campaign and prospect columns.
    /// Each property calls Localization.lookup again on every read.
    /// </summary>
    public class CrmFollowUpClientText
    {
        public static string Group => Localization.lookup("Group");
        public static string CreateDate => Localization.lookup("CreateDate");
        public static string FollowUpDate => Localization.lookup("FollowUpDate");
        public static string EndDate => Localization.lookup("EndDate");
        public static string FollowUpAction => Localization.lookup("FollowUpAction");
        public static string Probability => Localization.lookup("Probability");
        public static string Amount => Localization.lookup("Amount");
        public static string InActive => Localization.lookup("InActive");
        public static string CurrentERP => Localization.lookup("CurrentERP");
        public static string CompanyType => Localization.lookup("CompanyType");
        public static string Reference => Localization.lookup("Reference");
        public static string NumberOfUsers => Localization.lookup("NumberOfUsers");
        public static string Area => Localization.lookup("Area");
        public static string LinkedToUid => Localization.lookup("LinkedToUid");
        public static string LinkedToUserName => Localization.lookup("LinkedToUserName");
        public static string CreatedUid => Localization.lookup("CreatedUid");
        public static string UserName => Localization.lookup("UserName");
        public static string CloseReason => Localization.lookup("CloseReason");
        public static string Logistic => Localization.lookup("Logistic");
        public static string Time => Localization.lookup("Time");
        public static string Ledger => Localization.lookup("Ledger");
    }
}

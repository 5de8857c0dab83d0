/*
 * Client-side row wrappers for subscription billing, support tickets, app access, and labels for
 * bill-of-materials rows. Each row class derives from a data-model type and exposes its
 * underscore-prefixed backing fields as properties. Each property carries a Display attribute
 * whose ResourceType names a static text class. Those text classes call Localization.lookup on
 * every read, so captions follow the language in force at that moment. Editable properties write
 * the backing field and then raise PropertyChanged through the class's own NotifyPropertyChanged.
 * Two comparers give fixed orderings: Subscription rows by descending Sid, and InvBOM rows by
 * master, line number and part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Torlatec.API.System;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Invoice lines are read-only on the client: the table attribute turns off backup, delete,
    /// insert and update, and every property in the class has only a getter.
    /// </summary>
    [ClientTable(LabelKey = "InvoiceLines", Backup = false, CanDelete = false, CanInsert = false, CanUpdate = false)]
    public class SubscriptionInvoiceLineClient : SubscriptionInvoiceLine
    {
        /// <summary>
        /// Subscription, Date and LineNumber all carry Key, so a line is identified by the three
        /// together. The same subscription and date can hold several numbered lines.
        /// </summary>
        [Display(Name = "Subscription", ResourceType = typeof(SubscriptionInvoiceLineClientText)), Key]
        public int Subscription { get { return Sid; } }
        [Display(Name = "Date", ResourceType = typeof(SubscriptionInvoiceLineClientText)), Key]
        public DateTime Date { get { return _Date; } }
        [Display(Name = "LineNumber", ResourceType = typeof(SubscriptionInvoiceLineClientText)), Key]
        public int LineNumber { get { return _LineNumber; } }

        [Display(Name = "Company", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public int Company { get { return _Comp; } }
        [Display(Name = "User", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string User { get { return _UserName; } }
        [Display(Name = "UserId", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public int Uid { get { return _Uid; } }
        /// <summary>
        /// The localization object is null until SetLoc supplies one. Package and Product read it
        /// on every access, so calling SetLoc later changes what they return from then on.
        /// </summary>
        Localization locOb;
        [Display(Name = "Package", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string Package { get { if (locOb == null) return _Package.ToString(); else return locOb.Lookup(_Package.ToString()); } }
        [Display(Name = "Product", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string Product { get { if (locOb == null) return _Product.ToString(); else return locOb.Lookup(_Product.ToString()); } }
        /// <summary>
        /// Falls back to Product only when _Text is null. An empty _Text is not null, so it is
        /// returned as is. The fallback inherits Product's localized-or-raw behaviour.
        /// </summary>
        [Display(Name = "InvoiceText", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string InvoiceText { get { return _Text ?? Product; } }
        /// <summary>
        /// Unlike InvoiceText, this returns _Text unchanged and may be null.
        /// </summary>
        [Display(Name = "Text", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string Text { get { return _Text; } }
        [Display(Name = "CompanyName", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public string CompanyName { get { return _CompanyName; } }
        [Display(Name = "Amount", ResourceType = typeof(SubscriptionInvoiceLineClientText))]
        public double Amount { get { return _Amount; } }

        /// <summary>
        /// Setting null returns Package and Product to their raw ToString output. No change
        /// notification is raised, because this class does not implement INotifyPropertyChanged.
        /// </summary>
        public void SetLoc(Localization locOb)
        {
            this.locOb = locOb;
        }
    }
    /// <summary>
    /// Non-generic comparer that puts Subscription rows in descending Sid order. It subtracts x's
    /// id from y's. Example: x has Sid 5 and y has Sid 9, so the result is 9 - 5 = 4. A positive
    /// result places x after y, putting higher ids first. Arguments of any other type fail at the
    /// cast.
    /// </summary>
    public class SubscriptionSort : IComparer
    {
        public int Compare(object x, object y)
        {
            return (int)((Subscription)y)._Sid - (int)((Subscription)x)._Sid;
        }
    }

    /// <summary>
    /// Label source for SubscriptionClient's Display attributes: each property name matches a
    /// Display Name. Several lookup keys differ from the property names: Order uses
    /// "SalesAndPurchage", OwnerUid uses "Owner", Start uses "StartDate" and DeleteOnInvoice uses
    /// "Delete".
    /// </summary>
    public class SubscriptionClientText
    {
        public static string CompanyName { get { return Torlatec.ClientTools.Localization.lookup("InvoiceCompany"); } }
        public static string Package { get { return Torlatec.ClientTools.Localization.lookup("BasePackage"); } }
        public static string Logistic { get { return Torlatec.ClientTools.Localization.lookup("LogisticModule"); } }
        public static string Project { get { return Torlatec.ClientTools.Localization.lookup("Project"); } }
        public static string Crm { get { return Torlatec.ClientTools.Localization.lookup("CRM"); } }
        public static string Order { get { return Torlatec.ClientTools.Localization.lookup("SalesAndPurchage"); } }
        public static string Production { get { return Torlatec.ClientTools.Localization.lookup("Production"); } }
        public static string Users { get { return Torlatec.ClientTools.Localization.lookup("Users"); } }
        public static string Companies { get { return Torlatec.ClientTools.Localization.lookup("Companies"); } }
        public static string Subscriptionid { get { return Torlatec.ClientTools.Localization.lookup("Subscriptionid"); } }
        public static string OwnerUid { get { return Torlatec.ClientTools.Localization.lookup("Owner"); } }
        public static string UserName { get { return Torlatec.ClientTools.Localization.lookup("UserName"); } }
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string Reseller { get { return Torlatec.ClientTools.Localization.lookup("Reseller"); } }
        public static string Cancel { get { return Torlatec.ClientTools.Localization.lookup("Cancel"); } }
        public static string Start { get { return Torlatec.ClientTools.Localization.lookup("StartDate"); } }
        public static string UnivisorOwner { get { return Torlatec.ClientTools.Localization.lookup("UnivisorOwner"); } }
        public static string Region { get { return Torlatec.ClientTools.Localization.lookup("Region"); } }
        public static string Yearly { get { return Torlatec.ClientTools.Localization.lookup("Yearly"); } }
        public static string Distributor { get { return Torlatec.ClientTools.Localization.lookup("Distributor"); } }
        public static string Line { get { return Torlatec.ClientTools.Localization.lookup("Line"); } }
        public static string ChargeType { get { return Torlatec.ClientTools.Localization.lookup("ChargeType"); } }
        public static string Disabled { get { return Torlatec.ClientTools.Localization.lookup("Disabled"); } }
        public static string DeleteOnInvoice { get { return Torlatec.ClientTools.Localization.lookup("Delete"); } }
        public static string Product { get { return Torlatec.ClientTools.Localization.lookup("Product"); } }
        /// <summary>
        /// Built from two lookups in the pattern "{0} ({1})". If "Name" resolves to Name and
        /// "Reseller" to Reseller, the caption is "Name (Reseller)".
        /// </summary>
        public static string ResellerName { get { return string.Format("{0} ({1})", Torlatec.ClientTools.Localization.lookup("Name"), Torlatec.ClientTools.Localization.lookup("Reseller")); } }
        public static string FreeTime { get { return Torlatec.ClientTools.Localization.lookup("FreeTime"); } }
        public static string FixedPrice { get { return Torlatec.ClientTools.Localization.lookup("FixedPrice"); } }
        public static string Master { get { return Torlatec.ClientTools.Localization.lookup("Master"); } }
        public static string MasterName { get { return Torlatec.ClientTools.Localization.lookup("MasterName"); } }
        public static string ADClientId { get { return Torlatec.ClientTools.Localization.lookup("AzureClientId"); } }
        public static string ADTenantId { get { return Torlatec.ClientTools.Localization.lookup("AzureTenantId"); } }
    }

    /// <summary>
    /// Unlike the invoice line table, only Backup is switched off here. Insert, update and delete
    /// are left at the attribute's defaults. Setters raise PropertyChanged so bound views refresh.
    /// </summary>
    [ClientTable(LabelKey = "Subscriptions", Backup = false)]
    public class SubscriptionClient : Subscription, System.ComponentModel.INotifyPropertyChanged
    {
        #region TorlatecFields - Do not delete these proprties. These are used for filter

        /// <summary>
        /// Key column for the subscription. It reads and writes the inherited _Sid that
        /// SubscriptionSort orders by.
        /// </summary>
        [Display(Name = "Subscriptionid", ResourceType = typeof(SubscriptionClientText)), Key]
        public int Subscriptionid
        {
            get { return _Sid; }
            set { _Sid = value; NotifyPropertyChanged("Subscriptionid"); }
        }
        /// <summary>
        /// Reseller exposes the raw _Pid number. ResellerName below resolves that number to a
        /// display name.
        /// </summary>
        [Display(Name = "Reseller", ResourceType = typeof(SubscriptionClientText))]
        public int Reseller { get { return _Pid; } }
        [Display(Name = "ResellerName", ResourceType = typeof(SubscriptionClientText))]
        public string ResellerName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Reseller), _Pid); } }
        [Display(Name = "OwnerUid", ResourceType = typeof(SubscriptionClientText))]
        public int OwnerUid
        {
            get { return _OwnerUid; }
            set { _OwnerUid = value; NotifyPropertyChanged("OwnerUid"); }
        }
        [Display(Name = "UserName", ResourceType = typeof(SubscriptionClientText))]
        public string UserName { get { return _UserName; } }
        /// <summary>
        /// Shown with the CompanyName caption but backed by _Name. StringLength and Required are
        /// metadata for validators; the setter itself stores any value, including null or longer
        /// text.
        /// </summary>
        [Display(Name = "CompanyName", ResourceType = typeof(SubscriptionClientText))]
        [StringLength(40), Required]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }
        /// <summary>
        /// The address and contact fields take their captions from DCAccountText and
        /// UserClientText, not SubscriptionClientText. Renaming a key there changes these labels
        /// too.
        /// </summary>
        [Display(Name = "Address1", ResourceType = typeof(DCAccountText))]
        [StringLength(40)]
        public string Address1
        {
            get { return _Address1; }
            set { _Address1 = value; NotifyPropertyChanged("Address1"); }
        }
        [Display(Name = "Address2", ResourceType = typeof(DCAccountText))]
        [StringLength(40)]
        public string Address2
        {
            get { return _Address2; }
            set { _Address2 = value; NotifyPropertyChanged("Address2"); }
        }
        [Display(Name = "City", ResourceType = typeof(DCAccountText))]
        [StringLength(30)]
        public string City
        {
            get { return _City; }
            set { _City = value; NotifyPropertyChanged("City"); }
        }
        [Display(Name = "State", ResourceType = typeof(DCAccountText))]
        [StringLength(30)]
        public string State
        {
            get { return _State; }
            set { _State = value; NotifyPropertyChanged("State"); }
        }
        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText))]
        [StringLength(23)]
        public string LegalIdent
        {
            get { return _LegalIdent; }
            set { _LegalIdent = value; NotifyPropertyChanged("LegalIdent"); }
        }
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country
        {
            get { return _Country; }
            // Raises CountryName as well as Country, because CountryName is derived from _Country
            // and a bound view would otherwise show the old name.
            set { _Country = value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); }
        }
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            get { return UtilFunctions.CountryName(_Country); }
            // The current _Country is passed into UtilFunctions.SetCountry together with the typed
            // name, and the result replaces it. Only CountryName is announced, not Country.
            set { _Country = UtilFunctions.SetCountry(value, _Country); NotifyPropertyChanged("CountryName"); }
        }
        [AppEnum(EnumName = "Currencies", Enumtype = typeof(Currencies))]
        [Display(Name = "Currency", ResourceType = typeof(CompanyClientText))]
        public string Currency { get { return AppEnums.Currencies.ToString((int)_Currency); } set { if (value == null) return; _Currency = (Currencies)AppEnums.Currencies.IndexOf(value); NotifyPropertyChanged("Currency"); } }
        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
        [StringLength(12)]
        public string ZipCode { get { return _ZipCode; } set { if (_ZipCode == value) return; _ZipCode = value; NotifyPropertyChanged("ZipCode"); } }
        [Display(Name = "Phone", ResourceType = typeof(DCAccountText))]
        [StringLength(20)]
        public string Phone { get { return _Phone; } set { _Phone = value; NotifyPropertyChanged("Phone"); } }
        /// <summary>
        /// Caption borrowed from EmployeeJournalLineClientText. The value is stored as given, with
        /// no range check on the percentage.
        /// </summary>
        [Display(Name = "DiscountPct", ResourceType = typeof(EmployeeJournalLineClientText))]
        public double DiscountPct { get { return _DiscountPct; } set { _DiscountPct = value; NotifyPropertyChanged("DiscountPct"); } }
        [Display(Name = "Email", ResourceType = typeof(UserClientText))]
        [StringLength(100)]
        public string ContactEmail { get { return _ContactEmail; } set { _ContactEmail = value; NotifyPropertyChanged("ContactEmail"); } }
        [Display(Name = "InvoiceEmail", ResourceType = typeof(DCAccountText))]
        [StringLength(100)]
        public string InvoiceEmail { get { return _InvoiceEmail; } set { _InvoiceEmail = value; NotifyPropertyChanged("InvoiceEmail"); } }
        [Display(Name = "Contact", ResourceType = typeof(UserClientText))]
        [StringLength(30)]
        public string ContactPerson { get { return _ContactPerson; } set { _ContactPerson = value; NotifyPropertyChanged("ContactPerson"); } }
        [Display(Name = "Account", ResourceType = typeof(SubscriptionClientText))]
        [StringLength(20)]
        public string Account { get { return _Account; } set { _Account = value; NotifyPropertyChanged("Account"); } }
        [Display(Name = "Comment", ResourceType = typeof(SubscriptionClientText))]
        [StringLength(50)]
        public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }
        /// <summary>
        /// Read-only text form of _Package, produced by AppEnums.Package from its integer value.
        /// </summary>
        [AppEnum(EnumName = "Package")]
        [Display(Name = "Package", ResourceType = typeof(SubscriptionClientText))]
        public string Package { get { return AppEnums.Package.ToString((int)_Package); } }
        /// <summary>
        /// The module flags are read-only views of the inherited booleans. They can be filtered and
        /// displayed but not changed through this wrapper.
        /// </summary>
        [Display(Name = "Logistic", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleLogistic { get { return _ModuleLogistic; } }
        [Display(Name = "Project", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleProject { get { return _ModuleProject; } }
        [Display(Name = "Production", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleProduction { get { return _ModuleProduction; } }
        [Display(Name = "Crm", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleCrm { get { return _ModuleCrm; } }
        [Display(Name = "Order", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleOrder { get { return _ModuleOrder; } }
        /// <summary>
        /// Users and Companies carry AppEnum attributes naming enum lists, yet they return the
        /// stored integers directly.
        /// </summary>
        [AppEnum(EnumName = "Users")]
        [Display(Name = "Users", ResourceType = typeof(SubscriptionClientText))]
        public int Users { get { return _Users; } }
        [AppEnum(EnumName = "Companies")]
        [Display(Name = "Companies", ResourceType = typeof(SubscriptionClientText))]
        public int Companies { get { return _Companies; } }
        [Display(Name = "TransCount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int TransCount { get { return _TransCount; } }
        [Display(Name = "Cancel", ResourceType = typeof(SubscriptionClientText))]
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; NotifyPropertyChanged("Cancel"); } }
        [Display(Name = "Created", ResourceType = typeof(DCOrderText))]
        public DateTime Created { get { return _Created; } }
        [Display(Name = "Start", ResourceType = typeof(SubscriptionClientText))]
        public DateTime Start { get { return _Start; } set { _Start = value; NotifyPropertyChanged("Start"); } }
        [Display(Name = "EndDate", ResourceType = typeof(CrmFollowUpClientText))]
        public DateTime Ended { get { return _Ended; } set { _Ended = value; NotifyPropertyChanged("Ended"); } }
        [Display(Name = "InvoiceCompanyId", ResourceType = typeof(DCAccountText))]
        public int InvoiceCompany
        {
            get { return _InvoiceCompany; }
            set { _InvoiceCompany = value; NotifyPropertyChanged("InvoiceCompany"); }
        }
        [Display(Name = "UnivisorOwner", ResourceType = typeof(SubscriptionClientText))]
        public int UnivisorOwner
        {
            get { return _UnivisorOwner; }
            set { _UnivisorOwner = value; NotifyPropertyChanged("UnivisorOwner"); }
        }
        [Display(Name = "CreatedBy", ResourceType = typeof(UserClientText))]
        public int CreatedBy { get { return _CreatedBy; } }
        [Display(Name = "Blocked", ResourceType = typeof(DCAccountText))]
        public bool Blocked
        {
            get { return _Blocked; }
            set { _Blocked = value; NotifyPropertyChanged("Blocked"); }
        }
        [Display(Name = "Yearly", ResourceType = typeof(SubscriptionClientText))]
        public bool Yearly
        {
            get { return _Yearly; }
            set { _Yearly = value; NotifyPropertyChanged("Yearly"); }
        }
        [Display(Name = "LastInvoice", ResourceType = typeof(DCOrderText))]
        public DateTime LastInvoice { get { return _LastInvoice; } }
        [Display(Name = "UpdatedBy", ResourceType = typeof(UserClientText))]
        public int UpdatedBy
        { get { return _UpdatedBy; } }
        [Display(Name = "UpdatedAt", ResourceType = typeof(DCOrderText))]
        public DateTime UpdatedOn
        {
            // An unset timestamp equal to DateTime.MinValue is returned untouched. This keeps it
            // recognisable as empty instead of converting it with ToLocalTime. Any other value is
            // converted to local time on every read.
            get { return (_UpdatedAt == DateTime.MinValue ? DateTime.MinValue : _UpdatedAt.ToLocalTime()); }
        }
        [Display(Name = "FreeTime", ResourceType = typeof(SubscriptionClientText))]
        public bool FreeTime { get { return _FreeTime; } set { _FreeTime = value; NotifyPropertyChanged("FreeTime"); } }
        [Display(Name = "FixedPrice", ResourceType = typeof(SubscriptionClientText))]
        public bool FixedPrice { get { return _FixedPrice; } set { _FixedPrice = value; NotifyPropertyChanged("FixedPrice"); } }
        [Display(Name = "ADClientId", ResourceType = typeof(SubscriptionClientText))]
        public string ADClientId
        {
            // The stored Guid is turned into text with Convert.ToString on each read.
            get { return Convert.ToString(_ADClientId);  }
            // Guid.TryParse assigns its out argument even on failure, so null or unparsable text
            // resets the field to the default Guid. PropertyChanged is raised either way.
            set { Guid.TryParse(value, out _ADClientId); NotifyPropertyChanged("ADClientId"); }
        }
        [Display(Name = "ADTenantId", ResourceType = typeof(SubscriptionClientText))]
        public string ADTenantId
        {
            get { return Convert.ToString(_ADTenantId); }
            // Same parse-and-notify behaviour as ADClientId, applied to the tenant id field.
            set { Guid.TryParse(value, out _ADTenantId); NotifyPropertyChanged("ADTenantId"); }
        }
        #endregion

        #region Properties not used by mobile, do not delete this region. This is used for reporting and intellisense

        [Reporting]
        public ResellerClient ResellerRef { get { return ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Torlatec.DataModel.Reseller), _Pid); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so callers can raise notifications for names other than the setters' own. With
        /// no subscribers, the null-conditional invoke does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region Calculated Fields
        /// <summary>
        /// Returns the object itself. JsonIgnore keeps Newtonsoft.Json from following a property
        /// that points back at the same instance.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        /// <summary>
        /// Invoices, InvoiceLines and Charges are plain auto-properties with no notification. They
        /// stay null until a caller assigns them.
        /// </summary>
        public IEnumerable<SubscriptionInvoiceClient> Invoices { get; set; }
        public IEnumerable<SubscriptionInvoiceLineClient> InvoiceLines { get; set; }
        public IEnumerable<SubscriptionChargeClient> Charges { get; set; }
        #endregion
    }

    public class SupportLineClientText
    {
        public static string Comment { get { return Localization.lookup("Comment"); } }
        public static string Created { get { return Localization.lookup("Created"); } }
        public static string Answer { get { return Localization.lookup("Answer"); } }
        public static string AttachmentName { get { return Localization.lookup("AttachmentName"); } }
    }
    /// <summary>
    /// Wraps SupportLine for display and editing. Comment reads and writes the inherited _Text, and
    /// NotifyPropertyChanged reports the name "Comment", not "Text".
    /// </summary>
    public class SupportLineClient : SupportLine, System.ComponentModel.INotifyPropertyChanged
    {
        #region TorlatecFields - Do not delete these proprties. These are used for filter

        [Display(Name = "Comment", ResourceType = typeof(SupportLineClientText))]
        [StringLength(1000)]
        public string Comment
        {
            get { return _Text; }
            set { _Text = value; NotifyPropertyChanged("Comment"); }
        }
        [Display(Name = "Created", ResourceType = typeof(SupportLineClientText))]
        public DateTime Created
        {
            // Converted with ToLocalTime on every read. Unlike SubscriptionClient.UpdatedOn, this
            // getter has no MinValue guard.
            get { return _Created.ToLocalTime(); }
        }
        #endregion
        /// <summary>
        /// UserName and UserDocData are auto-properties that raise no PropertyChanged. A view bound
        /// to them or to AttachmentName does not refresh when they are reassigned.
        /// </summary>
        public string UserName { get; set; }
        public UserDocsClient UserDocData { get; set; }
        public string AttachmentName
        {
            get
            {
                // Gives an empty string rather than null when no document is attached, so callers
                // can use the result without a null check.
                if (UserDocData != null)
                    return UserDocData.Text;
                else
                    return string.Empty;
            }
        }

        #region IPropertyChange

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, so raising a change with no listeners is a no-op.
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
    public class SupportTicketClientText
    {
        public static string Title { get { return Localization.lookup("Title"); } }
        public static string Created { get { return Localization.lookup("Created"); } }
        public static string TicketType { get { return Localization.lookup("TicketType"); } }
        public static string Closed { get { return Localization.lookup("Closed"); } }
    }
    /// <summary>
    /// Wraps SupportTicket. The editable Title, TicketType and Closed raise PropertyChanged, while
    /// Created is computed from the stored UTC-style value.
    /// </summary>
    public class SupportTicketClient : SupportTicket, System.ComponentModel.INotifyPropertyChanged
    {
        #region TorlatecFields - Do not delete these proprties. These are used for filter

        [Display(Name = "Title", ResourceType = typeof(SupportTicketClientText))]
        [StringLength(100)]
        public string Title
        {
            get { return _Title; }
            set { _Title = value; NotifyPropertyChanged("Title"); }
        }
        [Display(Name = "Created", ResourceType = typeof(SupportTicketClientText))]
        public DateTime Created
        {
            // Returned in local time through ToLocalTime on every read, with no special case for
            // an unset date.
            get { return _Created.ToLocalTime(); }
        }
        [AppEnum(EnumName = "SupportType", Enumtype = typeof(SupportType))]
        [Display(Name = "TicketType", ResourceType = typeof(SupportTicketClientText))]
        public string TicketType { get { return AppEnums.SupportType.ToString((int)_TicketType); } set { if (value == null) return; _TicketType = (SupportType)AppEnums.SupportType.IndexOf(value); NotifyPropertyChanged("TicketType"); } }
        #endregion

        /// <summary>
        /// Plain auto-property that does not notify, unlike Closed below.
        /// </summary>
        public string UserName { get; set; }
        [Display(Name = "Closed", ResourceType = typeof(SupportTicketClientText))]
        public bool Closed
        {
            get { return _Closed; }
            set { _Closed = value; NotifyPropertyChanged("Closed"); }
        }

        #region Properties not used by mobile, do not delete this region. This is used for reporting and intellisense

        /// <summary>
        /// Child support lines are not loaded by this class. The property stays null until
        /// assigned.
        /// </summary>
        public IEnumerable<SupportLineClient> Lines { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    public class UserAppAccessClientText
    {
        public static string UserId { get { return Localization.lookup("UserId"); } }
        public static string UserName { get { return Localization.lookup("UserName"); } }
        public static string LoginId { get { return Localization.lookup("LoginId"); } }
    }
    /// <summary>
    /// Wraps UserAppAccess. UserId is a read-only view of the inherited Uid, while UserName and
    /// LoginId write their backing fields and notify.
    /// </summary>
    public class UserAppAccessClient : UserAppAccess, System.ComponentModel.INotifyPropertyChanged
    {
        #region TorlatecFields - Do not delete these proprties. These are used for filter

        /// <summary>
        /// No setter, so the user id cannot be changed through this wrapper.
        /// </summary>
        [Display(Name = "UserId", ResourceType = typeof(UserAppAccessClientText))]
        public int UserId { get { return Uid; } }
        [Display(Name = "UserName", ResourceType = typeof(UserAppAccessClientText))]
        [StringLength(50)]
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; NotifyPropertyChanged("UserName"); }
        }
        [Display(Name = "LoginId", ResourceType = typeof(UserAppAccessClientText))]
        public string LoginId
        {
            get { return _LoginId; }
            set { _LoginId = value; NotifyPropertyChanged("LoginId"); }
        }
        #endregion

        #region IPropertyChange

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    /// <summary>
    /// Implements both comparer interfaces, so the same ordering serves typed and untyped sorts.
    /// The object overload casts and delegates to the typed one.
    /// </summary>
    public class InvBOMSort : IComparer<InvBOM>, IComparer
    {
        public int Compare(object _x, object _y)
        {
            return Compare((InvBOM)_x, (InvBOM)_y);
        }

        public int Compare(InvBOM x, InvBOM y)
        {
            // The first key is _ItemMaster via string.Compare, which is culture-sensitive and
            // places a null master before any non-null one.
            int result = string.Compare(x._ItemMaster, y._ItemMaster);
            if (result != 0)
                return result;
            if (x._LineNumber > y._LineNumber)
                return 1;
            if (x._LineNumber < y._LineNumber)
                return -1;
            // Only rows with the same master and line number reach this step; they are then
            // ordered by _ItemPart.
            return string.Compare(x._ItemPart, y._ItemPart);
        }

    }

    /// <summary>
    /// Captions for InvBOM columns. ItemMaster looks up "MasterRecord", ItemPart looks up
    /// "ItemNumber" and MoveType looks up "Usage"; the other keys match their property names.
    /// </summary>
    public class InvBOMClientText
    {
        public static string ItemMaster { get { return Localization.lookup("MasterRecord"); } }
        public static string ItemPart { get { return Localization.lookup("ItemNumber"); } }
        public static string Qty { get { return Localization.lookup("Qty"); } }
        public static string UnitSize { get { return Localization.lookup("UnitSize"); } }
        public static string CostPriceFactor { get { return Localization.lookup("CostPriceFactor"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string QtyType { get { return Localization.lookup("QtyType"); } }
        public static string MoveType { get { return Localization.lookup("Usage"); } }
        public static string CostValue { get { return Localization.lookup("CostValue"); } }
        public static string SalesValue { get { return Localization.lookup("SalesValue"); } }
        public static string ShowOnInvoice { get { return Localization.lookup("ShowOnInvoice"); } }
        public static string ShowOnPacknote { get { return Localization.lookup("ShowOnPacknote"); } }
        public static string InclValueOnInvoice { get { return Localization.lookup("InclValueOnInvoice"); } }
        public static string UnfoldBOM { get { return Localization.lookup("UnfoldBOM"); } }
        public static string ShowOnPicklist { get { return Localization.lookup("ShowOnPicklist"); } }
    }
}

/*
 * Describes stored report layouts for the client UI. UserReportDevExpressClientText provides
 * localized captions. UserReportDevExpressClient exposes the inherited UserReportDevExpress fields
 * as bindable properties that raise PropertyChanged on every set. Each subclass carries its own
 * ClientTable label key and differs only in the fixed byte that its __ReportVersion override
 * returns, and every subclass shown returns a different value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools.Controls;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    public static class UserReportDevExpressClientText
    {
        /// <summary>
        /// Combines the localized Report and Name words with a space, in a fixed order.
        /// </summary>
        public static string Name
        {
            get { return string.Format("{0} {1}", Localization.lookup("Report"), Localization.lookup("Name")); }
        }

        public static string OpenForEdit
        {
            get { return Localization.lookup("Edit"); }
        }

        /// <summary>
        /// The AllUsers caption is read from the Run key rather than a key named after the
        /// property.
        /// </summary>
        public static string AllUsers
        {
            get { return Localization.lookup("Run"); }
        }

        public static string AllCompanies
        {
            get { return Localization.lookup("AllCompanies"); }
        }

        public static string Comment
        {
            get { return Localization.lookup("Comment"); }
        }

        /// <summary>
        /// ForCompany and ForSubscription read the CompanyId and SubscriptionId keys.
        /// </summary>
        public static string ForCompany
        {
            get { return Localization.lookup("CompanyId"); }
        }

        public static string ForSubscription
        {
            get { return Localization.lookup("SubscriptionId"); }
        }

        public static string CustomSource { get { return Localization.lookup("CustomSource"); } }
    }

    /// <summary>
    /// Every setter writes the inherited underscore field and then raises PropertyChanged with the
    /// property's own name, so a binding on that name refreshes.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "UserReport")]
    public class UserReportDevExpressClient : UserReportDevExpress, System.ComponentModel.INotifyPropertyChanged
    {
        [Display(Name = "Name", ResourceType = typeof(UserReportDevExpressClientText))]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        [Display(Name = "OpenForEdit", ResourceType = typeof(UserReportDevExpressClientText))]
        public bool OpenForEdit { get { return _OpenForEdit; } set { _OpenForEdit = value; NotifyPropertyChanged("OpenForEdit"); } }

        [Display(Name = "AllUsers", ResourceType = typeof(UserReportDevExpressClientText))]
        public bool AllUsers { get { return _AllUsers; } set { _AllUsers = value; NotifyPropertyChanged("AllUsers"); } }

        [Display(Name = "AllCompanies", ResourceType = typeof(UserReportDevExpressClientText))]
        public bool AllCompanies { get { return _AllCompanies; } set { _AllCompanies = value; NotifyPropertyChanged("AllCompanies"); } }

        [Display(Name = "Comment", ResourceType = typeof(UserReportDevExpressClientText))]
        public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }

        [Display(Name = "ForSubscription", ResourceType = typeof(UserReportDevExpressClientText))]
        public int ForSubId { get { return _ForSubId; } set { _ForSubId = value; NotifyPropertyChanged("ForSubId"); } }

        [Display(Name = "ForCompany", ResourceType = typeof(UserReportDevExpressClientText))]
        public int ForCompanyId { get { return _ForCompanyId; } set { _ForCompanyId = value; NotifyPropertyChanged("ForCompanyId"); } }

        /// <summary>
        /// Converts the stored time to local time, except DateTime.MinValue, which is returned
        /// unchanged so an unset timestamp is not shifted. The caption is borrowed from
        /// DCOrderText.
        /// </summary>
        [Display(Name = "UpdatedAt", ResourceType = typeof(DCOrderText))]
        public DateTime UpdatedAt { get { return (_UpdatedAt == DateTime.MinValue) ? DateTime.MinValue : _UpdatedAt.ToLocalTime(); } }

        [Display(Name = "CustomSource", ResourceType = typeof(UserReportDevExpressClientText))]
        public bool CustomSource { get { return _CustomSource; } set { _CustomSource = value; NotifyPropertyChanged("CustomSource"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This notifier is protected, unlike the public ones in the partner DLL classes, so only
        /// this class and its subclasses can raise the event. Nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Layout has no Display attribute, unlike the properties above, so it carries no localized
        /// caption.
        /// </summary>
        public byte[] Layout { get { return _Layout; } set { _Layout = value; NotifyPropertyChanged("Layout"); } }

        /// <summary>
        /// Returns the object itself. JsonIgnore keeps Json.NET from serializing this
        /// self-reference, which would otherwise point back to the same instance.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields
        {
            get { return this; }
        }

        /// <summary>
        /// Calls Global.CompanyRef with the current CompanyId on every read, so the result follows
        /// changes to CompanyId and nothing is cached here.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }

    /// <summary>
    /// Each subclass below only overrides __ReportVersion with a constant. The values do not follow
    /// declaration order: StandardRequisitionClient returns 19, while the class before it returns
    /// 20.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "AccountStatement")]
    public class StandardStatementReportClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 10;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "CollectionLetter")]
    public class StandardCollectionReportClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 11;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "InterestNote")]
    public class StandardInterestNoteReportClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 15;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "StatementCurrency")]
    public class StandardStatementCurrencyReportClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 12;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "Invoice")]
    public class StandardInvoiceReportClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 13;
        }
    }


    /// <summary>
    /// This class is tagged with the Offer label key, not Quotation.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "Offer")]
    public class StandardQuotationReportClient : UserReportDevExpressClient
    {

        public override byte __ReportVersion()
        {
            return 16;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "OrderConfirmation")]
    public class StandardOrderConfirmationClient : UserReportDevExpressClient
    {

        public override byte __ReportVersion()
        {
            return 17;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "PackNote")]
    public class StandardPackNoteClient : UserReportDevExpressClient
    {

        public override byte __ReportVersion()
        {
            return 18;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "PurchaseOrder")]
    public class StandardPurchaseOrderClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 20;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "Requisition")]
    public class StandardRequisitionClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 19;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "CreditorPackNote")]
    public class StandardPurchasePackNoteClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 21;
        }
    }

    /// <summary>
    /// The dashboard shares the base with the document reports and returns 14.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "DashBoard")]
    public class DashboardClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 14;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "CollectionLetterCurrency")]
    public class StandardCollectionCurrencyClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 22;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "InterestNoteCurrency")]
    public class StandardInterestNoteCurrencyClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 23;
        }
    }
    
    [Torlatec.ClientTools.ClientTable(LabelKey = "PurchaseInvoice")]
    public class StandardPurchaseInvoiceClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 24;
        }
    }

    /// <summary>
    /// The sixteen values 10 through 25 are each used once in this file, so a new subclass needs a
    /// byte not yet taken here.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "PickingList")]
    public class StandardSalesPickingListClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 25;
        }
    }

    /// <summary>
    /// BalanceFrontPage returns 50 and ProductionOrder below returns 75, outside the 10 to 25 run
    /// used by the others.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "BalanceFrontPage")]
    public class StandardBalanceFrontPageClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 50;
        }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "ProductionOrder")]
    public class StandardProductionOrderClient : UserReportDevExpressClient
    {
        public override byte __ReportVersion()
        {
            return 75;
        }
    }
}

using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.DataModel;
using System.Windows;

#if !SILVERLIGHT
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
#endif
namespace Torlatec.ClientTools.DataModel
{
    public class SubscriptionInvoiceClientText
    {
        public static string Date { get { return Localization.lookup("Date"); } }
        public static string Send { get { return Localization.lookup("Send"); } }
        public static string Invoice { get { return Localization.lookup("Invoice"); } }
        public static string LineAmount { get { return Localization.lookup("LineAmount"); } }
        public static string DiscountPct { get { return Localization.lookup("DiscountPct"); } }
        public static string VatPct { get { return Localization.lookup("Vatpct"); } }
        public static string VatAmount { get { return Localization.lookup("VatAmount"); } }
        public static string Amount { get { return Localization.lookup("Amount"); } }
        public static string Total { get { return Localization.lookup("Total"); } }
        public static string Clients { get { return Localization.lookup("Clients"); } }
        public static string Users { get { return Localization.lookup("Users"); } }
        public static string Companies { get { return Localization.lookup("Companies"); } }
        public static string TransCount { get { return Localization.lookup("Transactions"); } }

        public static string ResellerCharge { get { return String.Format("{0} {1}", Localization.lookup("Charge"), Localization.lookup("Reseller")); } }
        public static string DistributorCharge { get { return String.Format("{0} {1}", Localization.lookup("Charge"), Localization.lookup("Distributor")); } }
        public static string AdminCharge { get { return String.Format("{0} {1}", Localization.lookup("Charge"), Localization.lookup("Admin")); } }
    }
    public class SubscriptionInvoiceSort : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            int res = ((SubscriptionInvoice)x)._Sid - ((SubscriptionInvoice)y)._Sid;
            if (res != 0)
                return res;
            return DateTime.Compare(((SubscriptionInvoice)x)._Date, ((SubscriptionInvoice)y)._Date);
        }
    }
    [ClientTable(LabelKey = "SubscriptionInvoices", Backup = false, CanDelete = false, CanInsert = false, CanUpdate = false)]
    public class SubscriptionInvoiceClient : SubscriptionInvoice
    {
        #region
        [Display(Name = "Subscriptionid", ResourceType = typeof(SubscriptionClientText))]
        [Key]
        public int Subscriptionid { get { return this._Sid; } }

        [Display(Name = "Reseller", ResourceType = typeof(SubscriptionClientText))]
        public int Reseller { get { return this._Pid; } }

        [Display(Name = "ResellerName", ResourceType = typeof(SubscriptionClientText))]
        public string ResellerName { get { return ClientHelper.GetName(CompanyId, typeof(Reseller), this._Pid); } }

        [Display(Name = "Date", ResourceType = typeof(SubscriptionInvoiceClientText))]
        [Key]
        public DateTime Date { get { return this._Date; } }

        [Display(Name = "Invoice", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int Invoice { get { return this._Invoice; } }

        [Display(Name = "LineAmount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double LineAmount { get { return this._LineAmount; } }

        [Display(Name = "DiscountPct", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double DiscountPct { get { return this._DiscountPct; } }

        [Display(Name = "Amount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double Amount { get { return this._Amount; } }

        [Display(Name = "Total", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double Total { get { return this._Amount + this._VatAmount; } }

        [Display(Name = "VatAmount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double VatAmount { get { return this._VatAmount; } }

        [Display(Name = "Send", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public DateTime Send { get { return this._Send; } }

        [Display(Name = "AdminCharge", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double AdminCharge { get { return this._AdminCharge; } }

        [Display(Name = "DistributorCharge", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double DistributorCharge { get { return this._DistributorCharge; } }

        [Display(Name = "ResellerCharge", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double ResellerCharge { get { return this._ResellerCharge; } }

        [Display(Name = "UserName", ResourceType = typeof(SubscriptionClientText))]
        [NoSQL]
        public string UserName { get { return ClientHelper.GetRef(CompanyId, typeof(Subscription), this._Sid)?.KeyName; } }

        [Display(Name = "CompanyName", ResourceType = typeof(SubscriptionClientText))]
        [NoSQL]
        public string CompanyName { get { return ClientHelper.GetKey(CompanyId, typeof(Subscription), this._Sid); } }
                
        [Display(Name = "Users", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int Users { get { return this._Users; } }

        [Display(Name = "Companies", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int Companies { get { return this._Companies; } }

        [Display(Name = "TransCount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int TransCount { get { return this._TransCount; } }

        [Display(Name = "Logistic", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleLogistic { get { return this._ModuleLogistic; } }
        [Display(Name = "Project", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleProject { get { return this._ModuleProject; } }
        [Display(Name = "Production", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleProduction { get { return this._ModuleProduction; } }
        [Display(Name = "Crm", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleCrm { get { return this._ModuleCrm; } }
        [Display(Name = "Order", ResourceType = typeof(SubscriptionClientText))]
        public bool ModuleOrder { get { return this._ModuleOrder; } }

        public IEnumerable<SubscriptionInvoiceLineClient> InvoiceLines { get; set; }
        #endregion

        #region GetRef

        [Reporting]
        public SubscriptionClient Subscription { get { return ClientHelper.GetRefClient<SubscriptionClient>(CompanyId, typeof(Torlatec.DataModel.Subscription), this._Sid); } }

        [Reporting]
        public ResellerClient ResellerRef { get { return ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Torlatec.DataModel.Reseller), this._Pid); } }
        #endregion
    }
    [ClientTable(LabelKey = "PartnerInvoices", Backup = false, CanDelete = false, CanInsert = false, CanUpdate = false)]
    public class PartnerInvoiceClient : PartnerInvoice
    {
        [Display(Name = "Reseller", ResourceType = typeof(SubscriptionClientText))]
        [Key]
        public int Reseller { get { return this._Pid; } }

        [Display(Name = "ResellerName", ResourceType = typeof(SubscriptionClientText))]
        public string ResellerName { get { return ClientHelper.GetName(CompanyId, typeof(Reseller), this._Pid); } }

        [Display(Name = "Date", ResourceType = typeof(SubscriptionInvoiceClientText))]
        [Key]
        public DateTime Date { get { return this._Date; } }

        [Display(Name = "Invoice", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int Invoice { get { return this._Invoice; } }

        [Display(Name = "Clients", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int Clients { get { return this._Clients; } }

        [Display(Name = "LineAmount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double LineAmount { get { return this._LineAmount; } }

        [Display(Name = "DiscountPct", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double DiscountPct { get { return this._DiscountPct; } }

        [Display(Name = "Amount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double Amount { get { return this._Amount; } }

        [Display(Name = "Total", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double Total { get { return this._Amount + this._VatAmount; } }

        [Display(Name = "VatAmount", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public double VatAmount { get { return this._VatAmount; } }

        [Display(Name = "Send", ResourceType = typeof(SubscriptionInvoiceClientText))]
        public DateTime Send { get { return this._Send; } }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country { get { return this._Country; } }
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName 
        { 
            get { return Torlatec.ClientTools.Util.UtilFunctions.CountryName(this._Country); } 
            set { this._Country = Torlatec.ClientTools.Util.UtilFunctions.SetCountry(value, this._Country); }
        }

        public IEnumerable<SubscriptionInvoiceClient> InvoiceLines { get; set; }

        [Reporting]
        public ResellerClient ResellerRef { get { return ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Torlatec.DataModel.Reseller), this._Pid); } }
    }

    public class SubscriptionInvoiceLineClientText
    {
        public static string Date { get { return Localization.lookup("Date"); } }
        public static string Subscription { get { return Localization.lookup("Subscription"); } }
        public static string Company { get { return Localization.lookup("Company"); } }
        public static string User { get { return Localization.lookup("User"); } }
        public static string UserId { get { return Localization.lookup("UserId"); } }
        public static string Package { get { return Localization.lookup("Package"); } }
        public static string Product { get { return Localization.lookup("Product"); } }
        public static string Amount { get { return Localization.lookup("Amount"); } }
        public static string LineNumber { get { return Localization.lookup("LineNumber"); } }
        public static string Text { get { return Localization.lookup("Text"); } }
        public static string InvoiceText { get { return Localization.lookup("Product"); } }

        public static string CompanyName { get { return string.Format("{0} {1}", Localization.lookup("Company"), Localization.lookup("Name")); } }
}
}

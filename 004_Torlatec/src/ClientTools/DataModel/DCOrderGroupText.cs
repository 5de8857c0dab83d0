using Torlatec.Common;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
    #region DCOrderGroupText

    public class DCOrderGroupText
    {
        public static string Name { get { string v = Torlatec.ClientTools.Localization.lookup("Name"); return v; } } // Name
        public static string Number { get { string v = Torlatec.ClientTools.Localization.lookup("Number"); return v; } } // Number
        public static string GroupName { get { string v = Torlatec.ClientTools.Localization.lookup("GroupName"); return v; } } // GroupName
        public static string Account { get { string v = Torlatec.ClientTools.Localization.lookup("Account"); return v; } } // Account

    } 
    #endregion
    #region DebtorOrderGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "DebtorOrderGroups")]
    public class DebtorOrderGroupClient : Torlatec.DataModel.DebtorOrderGroup
    {
    }
    #endif                
    #endregion
    #region CreditorOrderGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "CreditorOrderGroups")]
    public class CreditorOrderGroupClient : Torlatec.DataModel.CreditorOrderGroup
    {
    }
    #endif                
    #endregion
    #region ShipmentType
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "Shipments")]
    public class ShipmentTypeClient : Torlatec.DataModel.ShipmentType
    {
    }
    #endif                
    #endregion
    #region CrmGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "CRMGroups")]
    public class CrmGroupClient : Torlatec.DataModel.CrmGroup
    {
    }
    #endif                
    #endregion
    #region CrmFollowUpGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "FollowUpGroups")]
    public class CrmFollowUpGroupClient : Torlatec.DataModel.CrmFollowUpGroup
    {
    }
    #endif                
    #endregion
    #region CrmCampaignGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "CampaignGroups")]
    public class CrmCampaignGroupClient : Torlatec.DataModel.CrmCampaignGroup
    {
    }
    #endif                
    #endregion
    #region NoteGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "NoteGroups")]
    public class NoteGroupClient : Torlatec.DataModel.NoteGroup
    {
    }
    #endif                
    #endregion
    #region AttachmentGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "AttachmentGroups")]
    public class AttachmentGroupClient : Torlatec.DataModel.AttachmentGroup
    {
    }
    #endif                
    #endregion
    #region EmployeeGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "EmployeeGroups")]
    public class EmployeeGroupClient : Torlatec.DataModel.EmployeeGroup
    {
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount)), 
         Display(ResourceType = typeof(DCOrderGroupText), Name = nameof(Account))]
        public string Account { get { return _Account; } set { _Account = value; NotifyPropertyChanged(nameof(Account)); } } // Account
    }
    #endif                
    #endregion
    #region DeliveryTerm
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "DeliveryTerms")]
    public class DeliveryTermClient : Torlatec.DataModel.DeliveryTerm
    {
    }
    #endif                
    #endregion
    #region WorkInstallationGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "InstallationGroup")]
    public class WorkInstallationGroupClient : Torlatec.DataModel.WorkInstallationGroup
    {
    }
    #endif                
    #endregion
    #region ProductionOrderGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "ProductionGroups")]
    public class ProductionOrderGroupClient : Torlatec.DataModel.ProductionOrderGroup
    {
    }
    #endif                
    #endregion
    #region InvDiscountGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "DiscountGroups")]
    public class InvDiscountGroupClient : Torlatec.DataModel.InvDiscountGroup
    {
    }
    #endif                
    #endregion
    #region InvBrandGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "BrandGroups")]
    public class InvBrandGroupClient : Torlatec.DataModel.InvBrandGroup
    {
    }
    #endif                
    #endregion
    #region InvCategoryGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "ItemCategoryGroups")]
    public class InvCategoryGroupClient : Torlatec.DataModel.InvCategoryGroup
    {
    }
    #endif                
    #endregion
    #region ProjectBudgetGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "ProjectBudgetGroup")]
    public class ProjectBudgetGroupClient : Torlatec.DataModel.ProjectBudgetGroup
    {
        [Display(ResourceType = typeof(DCAccountText), Name = nameof(Blocked))] // Blocked
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged(nameof(Blocked)); } }
     }
    #endif                
    #endregion
    #region PrWorkSpace
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "Workspace")]
    public class PrWorkSpaceClient : Torlatec.DataModel.PrWorkSpace
    {
        [Display(ResourceType = typeof(DCGroupText), Name = nameof(IsDefault))]
        public bool IsDefault { get { return _Default; } set { _Default = value; NotifyPropertyChanged(nameof(IsDefault)); } }
    }
    #endif                
    #endregion
    #region PrTaskGroup
    #if !SILVERLIGHT
    [Torlatec.ClientTools.ClientTable(LabelKey = "TaskGroups")]
    public class PrTaskGroupClient : Torlatec.DataModel.PrTaskGroup
    {
    }
    #endif                
    #endregion
    // End
}

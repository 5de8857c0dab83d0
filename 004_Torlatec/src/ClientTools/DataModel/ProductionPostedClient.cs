/*
 * Presents a posted production record as a mostly read-only row. Keys, quantities and numbers come
 * straight from inherited fields, and only BatchNumber and Remark have setters, each raising
 * PropertyChanged. The table attribute sets CanInsert to false. Name columns and the Ref
 * properties resolve account, project and item through ClientHelper by CompanyId on every read,
 * not from stored copies. Decimals looks up the item to get its precision. Lines and BOMs are
 * plain collections that stay empty until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "ProductionPosted", CanInsert = false)]
    public class ProductionPostedClient : ProductionPosted, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Item, Date and LineNumber carry Key attributes, so together they identify a posted row;
        /// Item is also a foreign key into InvItem.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvItem))]
        [Key]
        [Display(Name = "Item", ResourceType = typeof(InventoryText))]
        public string Item { get { return _Item; } }
        [Display(Name = "Qty", ResourceType = typeof(DCOrderText))]
        public double Qty { get { return _Qty; } }
        [Display(Name = "Date", ResourceType = typeof(DCOrderText))]
        [Key]
        public DateTime Date { get { return _Date; } }
        [Display(Name = "LineNumber", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public int LineNumber { get { return _LineNumber; } }
        /// <summary>
        /// OrderNumber is shown under the ProductionNumber caption.
        /// </summary>
        [Display(Name = "ProductionNumber", ResourceType = typeof(DCOrderText))]
        public int OrderNumber { get { return _OrderNumber; } }
        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public int JournalPostedId { get { return _JournalPostedId; } }
        [Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
        public int Voucher { get { return _Voucher; } }
        [Display(Name = "BatchNumber", ResourceType = typeof(DCOrderText))]
        public string BatchNumber { get { return _BatchNumber; } set { _BatchNumber = value; NotifyPropertyChanged("BatchNumber"); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        public string Account { get { return _Account; } }
        /// <summary>
        /// This is not a stored column: each read looks up the debtor name for _Account, so it
        /// reflects the current debtor data.
        /// </summary>
        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string AccountName { get { return ClientHelper.GetName(CompanyId, typeof(Debtor), _Account); } }
        [Display(Name = "Remark", ResourceType = typeof(DCOrderText))]
        public string Remark { get { return _Remark; } set { _Remark = value; NotifyPropertyChanged("Remark"); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectTransClientText))]
        public string Project { get { return _Project; } }
        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }
        /// <summary>
        /// This is a foreign key into DebtorOrder, shown under the SalesOrder caption.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(DebtorOrder))]
        [Display(Name = "SalesOrder", ResourceType = typeof(DCOrderText))]
        public int RelatedOrder { get { return _RelatedOrder; } }
        #endregion

      
        #region Other
        /// <summary>
        /// Precision for quantity display. It returns the item's own _Decimals when an item key is
        /// set and the lookup finds an InvItem; otherwise it returns 2. Example: a row whose _Item
        /// is null, or names an item that cannot be resolved, gets 2.
        /// </summary>
        public int Decimals
        {
            get
            {
                if (_Item != null)
                {
                    // The "as" cast gives null when the lookup returns nothing or an object of
                    // another type, and the code then falls through to the default of 2.
                    var item = ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item) as InvItem;
                    if (item != null)
                        return item._Decimals;
                }
                return 2;
            }
        }
        #endregion

        #region LoadType
        /// <summary>
        /// These collections are not derived from the record; they are null until the loading code
        /// assigns them.
        /// </summary>
        public IEnumerable<ProductionPostedTransClient> Lines { get; set; }
        public IEnumerable<InvBOMClient> BOMs { get; set; }
        #endregion

        #region Reference
        [Reporting]
        public InvTransClient Transaction { get { return this.Trans; } }
        [Reporting]
        public InvItemClient ItemRef { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item); } }
        /// <summary>
        /// Resolves the debtor client from _Account on each read, like the other reference
        /// properties here.
        /// </summary>
        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _Account); } }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }
        #endregion
    
        #region property
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
        #endregion
    
        #region Virtual
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #endregion
    }
}

/*
 * Wraps a PrStandardCategory record, which links a markup group (PrStandard) to a category, for
 * client editing and display. PrStandard and PrCategory are editable and raise PropertyChanged.
 * The category name and type are derived from the referenced PrCategory on every read. The four
 * charge figures are read-only views of inherited fields, and the reference properties resolve
 * related objects by CompanyId.
 */
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{ 
  [ClientTable(LabelKey = "Category")]
    public class PrStandardCategoryClient : Torlatec.DataModel.PrStandardCategory, INotifyPropertyChanged
    {
        #region Properties

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrStandard))]
        [Display(Name = "PrStandard", ResourceType = typeof(PrStandardCategoryText))]
        [Required]
        [System.ComponentModel.DataAnnotations.Key]
        public string PrStandard { get { return _PrStandard; } set { _PrStandard = value; NotifyPropertyChanged("PrStandard"); } }
        #endregion
        #region Properties

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(PrStandardCategoryText))]
        [Required]
        [System.ComponentModel.DataAnnotations.Key]
        public string PrCategory { 
            get { return _PrCategory; } 
            // CategoryName and CatType are raised too, since both are looked up from this code.
            set { _PrCategory = value; NotifyPropertyChanged("PrCategory"); NotifyPropertyChanged("CategoryName"); NotifyPropertyChanged("CatType"); } }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(this.CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [AppEnum(EnumName = "CategoryType")]
        [NoSQL]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        public string CatType
        {
            get
            {
                // Looks up the PrCategory record for this company and code. If none is found,
                // CatType is null; otherwise the record's _CatType is turned into text by its
                // position in AppEnums.CategoryType.
                var prCat = (Torlatec.DataModel.PrCategory)ClientHelper.GetRef(this.CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory);
                return prCat != null ? AppEnums.CategoryType.ToString((int)prCat._CatType) : null;
            }
        }
        #endregion
        #region Properties
        #endregion
        #region Properties
        /// <summary>
        /// The charge figures have no setters, so they can only be shown here, not edited.
        /// </summary>
        [Display(Name = "CostPctCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double CostPctCharge { get { return _CostPctCharge; } }
        #endregion
        #region Properties
        [Display(Name = "CostAmountCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double CostAmountCharge { get { return _CostAmountCharge; } }
        #endregion
        #region Properties
        [Display(Name = "SalesPctCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double SalesPctCharge { get { return _SalesPctCharge; } }
        #endregion
        #region Properties
        [Display(Name = "SalesAmountCharge", ResourceType = typeof(PrStandardCategoryText))]
        public double SalesAmountCharge { get { return _SalesAmountCharge; } }
        #endregion
        #region Properties
        #endregion
        #region INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the name, or does nothing without a handler.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public PrStandardClient PrStandardRef { get { return ClientHelper.GetRefClient<PrStandardClient>(this.CompanyId, typeof(Torlatec.DataModel.PrStandard), _PrStandard); } }

        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(this.CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }
}

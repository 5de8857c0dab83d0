/*
 * Wraps a PrStandardCategoryCharge record for client editing. Each property reads or writes an
 * inherited field and raises PropertyChanged, and labels come from the Text classes named in the
 * Display attributes. The category name and referenced objects are looked up through ClientHelper
 * and Global by CompanyId on every read. PrStandardCategorySort orders PrStandardCategory records
 * by category code.
 */
using System;
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "CategoryCharge")]
    public class PrStandardCategoryChargeClient : Torlatec.DataModel.PrStandardCategoryCharge, INotifyPropertyChanged
    {
        #region Properties
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [System.ComponentModel.DataAnnotations.Key]
        public int PrimaryKeyId { get { return RowId; } set { _RowId = value; NotifyPropertyChanged("PrimaryKeyId"); } }
        #endregion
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
        public string PrCategory { get { return _PrCategory; } set { _PrCategory = value; NotifyPropertyChanged("PrCategory"); NotifyPropertyChanged("CategoryName"); ; } }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName { get { return ClientHelper.GetName(this.CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        #endregion
        #region Properties

        [Display(Name = "Comment", ResourceType = typeof(PrStandardCategoryText))]
      public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        

        #endregion
        #region Properties

        [Display(Name = "Value", ResourceType = typeof(PrStandardCategoryText))]
      public double Value { get { return _Value; } set { _Value = value; NotifyPropertyChanged("Value"); } }

        

        #endregion
        #region Properties

        [AppEnum(EnumName = "PctChargeType")]
        [Display(Name = "ChargeType", ResourceType = typeof(PrStandardCategoryText))]
        public string ChargeType
        {
            get
            {
                // Converts the stored enum to text through its integer position in
                // AppEnums.PctChargeType.
                return AppEnums.PctChargeType.ToString((int)_ChargeType);
            }
            set 
            { 
                // A null value is ignored. Otherwise the text's position in the PctChargeType list
                // is cast to PrCategoryChargeType, and the change is raised.
                if (value != null) 
                { 
                    _ChargeType = (PrCategoryChargeType)AppEnums.PctChargeType.IndexOf(value); 
                    RefreshChartType(); 
                }
            }
        }

        /// <summary>
        /// Raises ChargeType; the ChargeType setter calls it after the enum field changes.
        /// </summary>
        public void RefreshChartType()
        {
            NotifyPropertyChanged("ChargeType");
        }
        #endregion

        #region Properties

        #endregion

        #region INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(this.CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }
    }

    public class PrStandardCategorySort : System.Collections.IComparer
    {
        /// <summary>
        /// Orders by _PrCategory using String.Compare, which puts null before any text. Both
        /// arguments must be PrStandardCategory instances, or the cast throws.
        /// </summary>
        public int Compare(object x, object y)
        {
            return String.Compare(((Torlatec.DataModel.PrStandardCategory)x)._PrCategory, ((Torlatec.DataModel.PrStandardCategory)y)._PrCategory);
        }
    }
}

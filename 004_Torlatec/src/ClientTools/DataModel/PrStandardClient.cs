/*
 * Wraps a PrStandard markup-group record for client editing. Each property reads or writes an
 * inherited field, and labels come from PrStandardText.
 */
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "MarkupGroups")]
    public class PrStandardClient : Torlatec.DataModel.PrStandard, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Name is required, limited to 30 characters and marked as the key.
        /// </summary>
        [StringLength(30)]
        [Display(Name = "Name", ResourceType = typeof(PrStandardText))]
        [System.ComponentModel.DataAnnotations.Key]
        [Required]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        #endregion
        #region Properties

        /// <summary>
        /// Comment allows up to 100 characters.
        /// </summary>
        [StringLength(100)]
        [Display(Name = "Comment", ResourceType = typeof(PrStandardText))]
        public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }
        #endregion
        #region Properties

        [AppEnum(EnumName = "ItemPriceCalcMethods")]
        [Display(Name = "ItemPriceCalculation", ResourceType = typeof(PrStandardText))]
        public string ItemPriceCalculation
        {
            get
            {
                // Turns the stored enum into text by its integer position in
                // AppEnums.ItemPriceCalcMethods. The setter does the reverse with IndexOf and
                // ignores null.
                return AppEnums.ItemPriceCalcMethods.ToString((int)_ItemPriceCalculation);
            }
            set { if (value != null) _ItemPriceCalculation = (ItemPriceCalcMethods)AppEnums.ItemPriceCalcMethods.IndexOf(value); }
        }
        #endregion

        #region INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the name when a handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

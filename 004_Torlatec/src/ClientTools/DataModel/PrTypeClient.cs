/*
 * Wraps a PrType project-type record for client editing. Code and Name read and write inherited
 * fields and raise PropertyChanged, with labels from PrTypeText.
 */
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
 
    
namespace Torlatec.ClientTools.DataModel
{
  [ClientTable(LabelKey = "ProjectType")]
  public class PrTypeClient : Torlatec.DataModel.PrType, INotifyPropertyChanged
  {

        #region Properties

        /// <summary>
        /// Code is the required key, up to 10 characters.
        /// </summary>
        [StringLength(10)]
      [Display(Name = "Code", ResourceType = typeof(PrTypeText))]
       [System.ComponentModel.DataAnnotations.Key]
       [Required]
      public string Code { get { return _Code; } set { _Code = value; NotifyPropertyChanged("Code"); } }

        

        #endregion

        #region Properties

        /// <summary>
        /// Name has no Required attribute and is limited to 40 characters.
        /// </summary>
        [StringLength(40)]
      [Display(Name = "Name", ResourceType = typeof(PrTypeText))]

      public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        

    #endregion
        #region INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, skipping the call when no handler is
        /// attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}

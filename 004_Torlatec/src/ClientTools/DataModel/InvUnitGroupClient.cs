/*
 * Wraps a unit group record for client data binding. Group and Name write the inherited fields and
 * then raise PropertyChanged under the property's own name, so bound views refresh after each
 * assignment. CompanyRef resolves the owning company from CompanyId on every read.
 */
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "UnitConversion")]
    public class InvUnitGroupClient : InvUnitGroup, System.ComponentModel.INotifyPropertyChanged
    {
        [StringLength(10)]
        [Display(Name = "Group", ResourceType = typeof(InvGroupText))]
        [Key]
        [Required]
        public string Group
        {
            // Group stores into _UnitGroup, the same field name the line class uses for its
            // UnitGroup key; that line's UnitGroupRef looks up this type by that value.
            get { return _UnitGroup; }  
            set
            {
                _UnitGroup = value;
                NotifyPropertyChanged("Group");
            }
        }
           
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvGroupText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        #region property
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }

        /// <summary>
        /// Returns the object itself and is kept out of JSON, so serialization does not follow a
        /// reference back into the same instance.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
        #endregion

        #region Virtual
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #endregion
    }
}

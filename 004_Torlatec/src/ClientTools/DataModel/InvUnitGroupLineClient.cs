/*
 * Represents one conversion line of a unit group: a factor linking a from-unit to a to-unit. Both
 * units are stored as byte indexes into the ItemUnit enum and exposed as their text names. Setting
 * Factor, FromUnit or ToUnit raises that property's own notice and then calls updateCalc.
 * updateCalc also announces FromTo and ToFrom, because those read-only texts are rebuilt from the
 * three values on each read. UnitGroupRef fetches the owning group through the shared _UnitGroup
 * key.
 */
using System;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "UnitConversionList")]
    public class InvUnitGroupLineClient : InvUnitGroupLine, System.ComponentModel.INotifyPropertyChanged
    {
        [Display(Name = "Group", ResourceType = typeof(InvGroupText))]
        [Key]
        [Required]
        public string UnitGroup
        {
            get { return _UnitGroup; }
            set 
            {
                _UnitGroup = value;
                NotifyPropertyChanged("UnitGroup");
            }
        }
           
        [Price]
        [Display(Name = "Factor", ResourceType = typeof(InvGroupText))]
        [Required]
        public double Factor
        {
            get { return _Factor; }
            set
            {
                _Factor = value;
                NotifyPropertyChanged("Factor");
                updateCalc();
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "FromUnit", ResourceType = typeof(InvGroupText))]
        [Key]
        public string FromUnit
        {
            // The stored byte index is turned back into its unit name on each read, so the name
            // always matches the current index.
            get { return AppEnums.ItemUnit.ToString((int)_FromUnit); }
            // A null assignment returns at once, leaving the stored unit unchanged and raising no
            // notice. Any other name is converted to its ItemUnit index and kept as a byte.
            set { if (value == null) return; _FromUnit = (byte)AppEnums.ItemUnit.IndexOf(value);
                NotifyPropertyChanged("FromUnit");
                updateCalc();
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "ToUnit", ResourceType = typeof(InvGroupText))]
        [Key]
        public string ToUnit
        {
            get { return AppEnums.ItemUnit.ToString((int)_ToUnit); }
            // This has the same null handling and name-to-index storage as FromUnit, mirrored for
            // the target unit.
            set { if (value == null) return; _ToUnit = (byte)AppEnums.ItemUnit.IndexOf(value);
                NotifyPropertyChanged("ToUnit");
                updateCalc();
            }
        }
        
        /// <summary>
        /// Both derived texts contain the factor and both unit names, so a change to any of the
        /// three must refresh both.
        /// </summary>
        void updateCalc()
        {
            NotifyPropertyChanged("FromTo");
            NotifyPropertyChanged("ToFrom");
        }

        [NoSQL]
        [Display(Name = "FromTo", ResourceType = typeof(InvGroupText))]
        public string FromTo
        {
            get
            {
                // A zero factor yields null instead of a text, which also keeps ToFrom from
                // dividing by zero. Example: with factor 12 and units A to B, this reads "1 A = 12
                // B".
                if (_Factor != 0)
                    return "1 " + FromUnit + " = " + Convert.ToString(_Factor) + ' ' + ToUnit;
                return null;
            }
        }

        [NoSQL]
        [Display(Name = "ToFrom", ResourceType = typeof(InvGroupText))]
        public string ToFrom
        {
            get
            {
                // This uses the reciprocal of the factor: a factor of 4 gives "1 B = 0.25 A".
                // Convert.ToString formats the double with the current culture, so the decimal
                // separator follows the user's settings.
                if (_Factor != 0)
                    return "1 " + ToUnit + " = " + Convert.ToString(1d / _Factor) + ' ' + FromUnit;
                return null;
            }
        }

        #region Reference
        [Reporting]
        public InvUnitGroupClient UnitGroupRef { get { return ClientHelper.GetRefClient<InvUnitGroupClient>(CompanyId, typeof(InvUnitGroup), _UnitGroup); } }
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

/*
 * Supplies localized labels for duty-related fields and a bindable duty group row keyed by its
 * code. The row raises a notification on every set and offers a company reference for reporting.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    public class InvDutyClientText
    {
        /// <summary>
        /// Each label calls Localization.lookup on every access instead of caching a string.
        /// </summary>
        public static string DutyGroup { get { return Localization.lookup("DutyGroup"); } }
        public static string DutyAccount { get { return Localization.lookup("DutyAccount"); } }
        public static string DutyCalculation { get { return Localization.lookup("DutyCalculation"); } }
        /// <summary>
        /// Reads the "ShowOnInvoice" key rather than a key named after the property.
        /// </summary>
        public static string DutyShowOnInvoice { get { return Localization.lookup("ShowOnInvoice"); } }
        public static string Sales { get { return Localization.lookup("Sales"); } }
        public static string Purchase { get { return Localization.lookup("Purchase"); } }
        public static string ValidFrom { get { return Localization.lookup("ValidFrom"); } }
        public static string ValidTo { get { return Localization.lookup("ValidTo"); } }
        public static string DeliveryDate { get { return Localization.lookup("DeliveryDate"); } }

    }

    [ClientTable(LabelKey = "DutyGroups")]
    public class InvDutyGroupClient : InvDutyGroup, INotifyPropertyChanged
    {
        /// <summary>
        /// The code is the key: it is required and at most 10 characters, while Name below allows
        /// 40.
        /// </summary>
        [StringLength(10)]
        [Display(Name = "DutyGroup", ResourceType = typeof(InvDutyClientText))]
        [Key]
        [Required]
        public string DutyGroup { get { return _DutyGroup; } set { _DutyGroup = value; NotifyPropertyChanged("DutyGroup"); } }
        [StringLength(40)]
        [Display(Name="Name", ResourceType=typeof(InvGroupText))]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

/*
 * Provides localized labels for project cost category fields, along with a client wrapper over
 * PrCategory. The wrapper exposes the key Number and the Name with display attributes, plus
 * notification support and a company reference. Each label is looked up again on every read.
 */
using Torlatec.DataModel;
using Torlatec.Common.Attributes;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    public class ProjectCostCategoryText
    {
        public static string CostGroup { get { return Localization.lookup("CostGroup"); } }
        public static string CostType { get { return Localization.lookup("CostType"); } }
        /// <summary>
        /// Builds the label by inserting the localized CostAccount text into the localized
        /// OffsetAccountFor format string.
        /// </summary>
        public static string OffsetCostAccount { get { return string.Format(Localization.lookup("OffsetAccountFor"), Localization.lookup("CostAccount")); } }
        public static string CostAccount { get { return Localization.lookup("CostAccount"); } }
    }

    public class ProjectCostCategoryClient : PrCategory, INotifyPropertyChanged
    {
        /// <summary>
        /// Number is the required key, capped at 10 characters. Its setter, like Name's, writes the
        /// field without calling NotifyPropertyChanged, so bound views are not told about the
        /// change.
        /// </summary>
        [Display(Name = "Number", ResourceType = typeof(InventoryText))]
        [StringLength(10)]
        [Key]
        [Required]
        public new string Number { get { return _Number; } set { _Number = value; } }
        [Display(Name = "Name", ResourceType = typeof(InventoryText))]
        [StringLength(40)]
        public new string Name { get { return _Name; } set { _Name = value; } }

        #region Propertychanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when there are subscribers. Nothing in this class calls it.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Propertychanged

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

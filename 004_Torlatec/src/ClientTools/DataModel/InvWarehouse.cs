/*
 * Client-side warehouse record that wraps the InvWarehouse fields in bindable properties, each
 * setter raising PropertyChanged with its own name. Display and length attributes drive grids and
 * forms, with captions resolved at read time through InvWarehouseClientText.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using Newtonsoft.Json;
using JetBrains.Annotations;
using Torlatec.Common.Utility;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Warehouses")]
    public class InvWarehouseClient : InvWarehouse, INotifyPropertyChanged
    {
        [StringLength(10)]
        [Display(Name = "Warehouse", ResourceType = typeof(InvWarehouseClientText))]
        [Key]
        [Required]
        public string Warehouse { get { return _Warehouse; } set { _Warehouse = value; NotifyPropertyChanged("Warehouse"); } }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvWarehouseClientText))]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        /// <summary>
        /// Shown as the WarehouseType text for the stored numeric value; setting stores the text's
        /// IndexOf position as the enum, and a null value is ignored without notification.
        /// </summary>
        [AppEnum(EnumName = "WarehouseType")]
        [Display(Name = "WarehouseType", ResourceType = typeof(InvWarehouseClientText))]
        public string UseFor { get { return AppEnums.WarehouseType.ToString((int)_UseFor); } set { if (value != null) { _UseFor = (WarehouseType)AppEnums.WarehouseType.IndexOf(value); NotifyPropertyChanged("UseFor"); } } }
        [Display(Name = "Sorting", ResourceType = typeof(InvWarehouseClientText))]
        public int Sorting { get { return _Sorting; } set { _Sorting = value; NotifyPropertyChanged("Sorting"); } }

        /// <summary>
        /// Returns the record itself and is excluded from JSON serialization.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [UsedImplicitly]
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// Caption source for the Display attributes: each static property looks up the localization
    /// key of its own name on each read.
    /// </summary>
    public class InvWarehouseClientText
    {
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Warehouse { get { return Torlatec.ClientTools.Localization.lookup("Warehouse"); } }
        public static string Location { get { return Torlatec.ClientTools.Localization.lookup("Location"); } }
        public static string Sorting { get { return Torlatec.ClientTools.Localization.lookup("Sorting"); } }
        public static string WarehouseType { get { return Torlatec.ClientTools.Localization.lookup("WarehouseType"); } }
    }
}

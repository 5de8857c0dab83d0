/*
 * Client-side support for item variants: a comparer that orders InvVariant rows, a caption class
 * for variant fields, and five bindable wrappers, one per variant level, over InvVariant1 to
 * InvVariant5. Each wrapper exposes Variant as the required key of at most 20 characters and Name
 * of at most 40, raising PropertyChanged from its setters. Captions come from
 * InvVariantClientsText at read time, and four of the wrappers also expose a company reference for
 * reporting.
 */
using System.Collections;
using System.Collections.Generic;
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
    /// <summary>
    /// Non-generic IComparer for sorting InvVariant rows; passing any other object makes the casts
    /// throw.
    /// </summary>
    public class InvVariantSort : IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (InvVariant)_x;
            var y = (InvVariant)_y;

            if (x._LineNumber > y._LineNumber) return 1;
            if (x._LineNumber < y._LineNumber) return -1;
            // Ties fall back to string.Compare, which is culture-sensitive and places a null code
            // before any non-null one.
            return string.Compare(x._Variant, y._Variant);
        }
    }

    /// <summary>
    /// Caption source for the variant Display attributes, each property looking up its text on
    /// every read.
    /// </summary>
    public class InvVariantClientsText
    {
        public static string Variant { get { return Torlatec.ClientTools.Localization.lookup("Variant"); } }
        /// <summary>
        /// The numbered captions append a digit to the one Variant label, so if it reads Variant
        /// they give Variant1 to Variant5.
        /// </summary>
        public static string Variant1 { get { return Torlatec.ClientTools.Localization.lookup("Variant") + "1"; } }
        public static string Variant2 { get { return Torlatec.ClientTools.Localization.lookup("Variant") + "2"; } }
        public static string Variant3 { get { return Torlatec.ClientTools.Localization.lookup("Variant") + "3"; } }
        public static string Variant4 { get { return Torlatec.ClientTools.Localization.lookup("Variant") + "4"; } }
        public static string Variant5 { get { return Torlatec.ClientTools.Localization.lookup("Variant") + "5"; } }
        public static string VariantNames { get { return Torlatec.ClientTools.Localization.lookup("VariantNames"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Code { get { return Torlatec.ClientTools.Localization.lookup("Code"); } }
        public static string Nvariants { get { return Torlatec.ClientTools.Localization.lookup("Count"); } }
        public static string StandardVariant { get { return Torlatec.ClientTools.Localization.lookup("StandardVariant"); } }
        /// <summary>
        /// Combines the Name and Variant labels as "Name. Variant1"; the four lines after differ
        /// only in the digit.
        /// </summary>
        public static string Variant1Name { get { return string.Format("{0}. {1}1", Torlatec.ClientTools.Localization.lookup("Name"), Torlatec.ClientTools.Localization.lookup("Variant")); } }
        public static string Variant2Name { get { return string.Format("{0}. {1}2", Torlatec.ClientTools.Localization.lookup("Name"), Torlatec.ClientTools.Localization.lookup("Variant")); } }
        public static string Variant3Name { get { return string.Format("{0}. {1}3", Torlatec.ClientTools.Localization.lookup("Name"), Torlatec.ClientTools.Localization.lookup("Variant")); } }
        public static string Variant4Name { get { return string.Format("{0}. {1}4", Torlatec.ClientTools.Localization.lookup("Name"), Torlatec.ClientTools.Localization.lookup("Variant")); } }
        public static string Variant5Name { get { return string.Format("{0}. {1}5", Torlatec.ClientTools.Localization.lookup("Name"), Torlatec.ClientTools.Localization.lookup("Variant")); } }
        public static string AllowAllCombinations { get { return Torlatec.ClientTools.Localization.lookup("AllowAllCombinations"); } }
    }

    /// <summary>
    /// First variant level; unlike the other four wrappers it exposes no CalculatedFields or
    /// CompanyRef.
    /// </summary>
    [ClientTable(LabelKey = "ItemVariants")]
    public class InvVariant1Client : InvVariant1, INotifyPropertyChanged
    {
        [StringLength(20)]
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [Key]
        [Required]
        public string Variant
        {
            get { return _Variant; }
            set { _Variant = value; NotifyPropertyChanged("Variant"); }
        }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvVariantClientsText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; setters pass their own property
        /// name.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Second variant level, same key and name handling as InvVariant1Client.
    /// </summary>
    [ClientTable(LabelKey = "ItemVariants")]
    public class InvVariant2Client : InvVariant2, INotifyPropertyChanged
    {
        [StringLength(20)]
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [Key]
        [Required]
        public string Variant
        {
            get { return _Variant; }
            set { _Variant = value; NotifyPropertyChanged("Variant"); }
        }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvVariantClientsText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the wrapper itself and is excluded from JSON serialization.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolves the owning company through Global from CompanyId on each read.
        /// </summary>
        [UsedImplicitly]
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Third variant level, same shape as InvVariant2Client.
    /// </summary>
    [ClientTable(LabelKey = "ItemVariants")]
    public class InvVariant3Client : InvVariant3, INotifyPropertyChanged
    {
        [StringLength(20)]
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [Key]
        [Required]
        public string Variant
        {
            get { return _Variant; }
            set { _Variant = value; NotifyPropertyChanged("Variant"); }
        }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvVariantClientsText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [UsedImplicitly]
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Fourth variant level, same shape as InvVariant2Client.
    /// </summary>
    [ClientTable(LabelKey = "ItemVariants")]
    public class InvVariant4Client : InvVariant4, INotifyPropertyChanged
    {
        [StringLength(20)]
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [Key]
        [Required]
        public string Variant
        {
            get { return _Variant; }
            set { _Variant = value; NotifyPropertyChanged("Variant"); }
        }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvVariantClientsText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [UsedImplicitly]
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Fifth variant level, same shape as InvVariant2Client.
    /// </summary>
    [ClientTable(LabelKey = "ItemVariants")]
    public class InvVariant5Client : InvVariant5, INotifyPropertyChanged
    {
        [StringLength(20)]
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [Key]
        [Required]
        public string Variant
        {
            get { return _Variant; }
            set { _Variant = value; NotifyPropertyChanged("Variant"); }
        }
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(InvVariantClientsText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [UsedImplicitly]
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

/*
 * Binds partner DLL records, and the companies they are shared with, to the client UI.
 * PartnerDLLClientText supplies localized captions that the Display attributes find by property
 * name. The two client classes expose the inherited underscore fields as properties, and each
 * setter raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;
using System;
using Torlatec.ClientTools;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Controls;
using Torlatec.Common;
using Torlatec.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Each getter calls Localization.lookup on every read, and nothing is cached. A Display
    /// attribute whose Name matches no property here cannot resolve its caption.
    /// </summary>
    public class PartnerDLLClientText
    {
        public static string Updated
        {
            get { return Localization.lookup("Updated"); }
        }

        public static string Name
        {
            get { return Localization.lookup("Name"); }
        }

        public static string DllType
        {
            get { return Localization.lookup("DllType"); }
        }

        public static string UserDocFile
        {
            get { return Localization.lookup("UserDocFile"); }
        }

        public static string Disable
        {
            get { return Localization.lookup("Disable"); }
        }

        public static string Comment
        {
            get { return Localization.lookup("Comment"); }
        }


        /// <summary>
        /// The SharedToCompany caption is read from the CompanyId key, not from a key with its own
        /// name.
        /// </summary>
        public static string SharedToCompany
        {
            get { return Localization.lookup("CompanyId"); }
        }

        public static string CompanyName
        {
            get { return Localization.lookup("CompanyName"); }
        }

        public static string RowId
        {
            get { return Localization.lookup("RowId"); }
        }

        public static string VersionDLL1 { get { return Localization.lookup("VersionDLL1"); } }
        public static string VersionDLL2 { get { return Localization.lookup("VersionDLL2"); } }
    }


    /// <summary>
    /// Storage is inherited from PartnerDLL. Every setter writes the underscore field before
    /// raising PropertyChanged, so listeners already see the new value.
    /// </summary>
    public class PartnerDLLClient : Torlatec.DataModel.PartnerDLL, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// This property is read-only. The stored time goes through ToLocalTime, except
        /// DateTime.MinValue, which is returned as is so an unset date is not shifted by the local
        /// offset.
        /// </summary>
        [Display(Name = "Updated", ResourceType = typeof(PartnerDLLClientText))]
        public DateTime Updated { get { return (_Updated == DateTime.MinValue) ? DateTime.MinValue : _Updated.ToLocalTime(); } }

        [Display(Name = "Name", ResourceType = typeof(PartnerDLLClientText))]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        [Display(Name = "DllType", ResourceType = typeof(PartnerDLLClientText))]
        public byte DllType { get { return _DLLType; } set { _DLLType = value; NotifyPropertyChanged("DllType"); } }

        [Display(Name = "UserDocFile", ResourceType = typeof(PartnerDLLClientText))]
        public Byte[] DllData { get { return _Data; } set { _Data = value; NotifyPropertyChanged("DllData"); } }

        [Display(Name = "Disable", ResourceType = typeof(PartnerDLLClientText))]
        public bool Disable { get { return _Disable; } set { _Disable = value; NotifyPropertyChanged("Disable"); } }

        [StringLength(200)]
        [Display(Name = "Comment", ResourceType = typeof(PartnerDLLClientText))]
        public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }

        /// <summary>
        /// The setter narrows to Int16, and VersionDLL2 does the same. In an unchecked context an
        /// int outside -32768..32767 wraps: 40000 is stored and read back as -25536.
        /// </summary>
        [Display(Name = "VersionDLL1", ResourceType = typeof(PartnerDLLClientText))]
        public int VersionDLL1 { get { return _VersionDLL1; } set { _VersionDLL1 = (Int16)value; NotifyPropertyChanged("VersionDLL1"); } }       
        
        [Display(Name = "VersionDLL2", ResourceType = typeof(PartnerDLLClientText))]
        public int VersionDLL2 { get { return _VersionDLL2; } set { _VersionDLL2 = (Int16)value; NotifyPropertyChanged("VersionDLL2"); } }

        /// <summary>
        /// This is the [Key] property, and it reads and writes the inherited RowId.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKeyId { get { return RowId; } set { RowId = value; NotifyPropertyChanged("RowId"); } }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with none the call does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wraps PartnerDLLShare. SharedToCompany and RowId are settable and notify on change, while
    /// CompanyName only returns the stored field.
    /// </summary>
    public class PartnerDLLShareClient : Torlatec.DataModel.PartnerDLLShare, System.ComponentModel.INotifyPropertyChanged
    {
        [Display(Name = "SharedToCompany", ResourceType = typeof(PartnerDLLClientText))]
        public int SharedToCompany { get { return _CompanyId; } set { _CompanyId = value; NotifyPropertyChanged("SharedToCompany"); } }

        [Display(Name = "CompanyName", ResourceType = typeof(PartnerDLLClientText))]
        public string CompanyName { get { return _CompanyName; } }

        [Display(Name = "RowId", ResourceType = typeof(PartnerDLLClientText))]
        public int RowId { get { return _RowId; } set { _RowId = value; NotifyPropertyChanged("PartnerDLLRowId"); } }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

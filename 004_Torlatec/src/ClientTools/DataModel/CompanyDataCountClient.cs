/*
 * Supplies bindable, localized properties over a set of company data counters held in inherited
 * fields. The text class holds static properties that resolve display labels through
 * Localization.lookup at each read, and the Display attributes on the client point at those
 * properties by name. The client reads and writes the inherited fields directly and raises
 * PropertyChanged after each write, so a bound view refreshes. The two date properties map
 * DateTime.MinValue to null in both directions, while the counters pass values through unchanged.
 */
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    using System;
    
    
    /// <summary>
    /// Each property does a fresh lookup on every read, so labels follow the current localization
    /// state rather than a cached copy. A Display attribute with ResourceType set resolves its Name
    /// against a public static property of this type.
    /// </summary>
    public class CompanyDataCountClientText
    {
        public static string Date { get { return Localization.lookup("Date"); } }
        public static string LastPosting { get { return Localization.lookup("LastPosting"); } }
        public static string MaxJournal { get { return Localization.lookup("MaxJournal"); } }
        public static string GLTrans { get { return Localization.lookup("GLTrans"); } }
        public static string DCAccount { get { return Localization.lookup("DCAccount"); } }
        public static string DCTrans { get { return Localization.lookup("DCTrans"); } }
        public static string Invoices { get { return Localization.lookup("Invoices"); } }
        public static string Inventory { get { return Localization.lookup("Inventory"); } }
        /// <summary>
        /// The property name differs from its lookup key, which is how the InvTrans Display
        /// attribute ends up showing the text stored under InvTransactions.
        /// </summary>
        public static string InvTrans { get { return Localization.lookup("InvTransactions"); } }
        public static string Storage { get { return Localization.lookup("Storage"); } }
    }

    public class CompanyDataCountClient : CompanyDataCount , System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The Name values here match property names on CompanyDataCountClientText, not
        /// localization keys.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Date", ResourceType = typeof(CompanyDataCountClientText))]
        public System.Nullable<System.DateTime> Date
        {
            get
            {
                // DateTime.MinValue stands for no date, so the view sees an empty value instead of
                // year one.
                if (_Date == DateTime.MinValue)
                    return null;
                return _Date;
            }
            set
            {
                // Null is stored as DateTime.MinValue, so a caller that assigns DateTime.MinValue
                // itself reads back null. Notification follows the write, so listeners see the new
                // value.
                _Date = (value == null) ? DateTime.MinValue : (DateTime)value;
                NotifyPropertyChanged("Date");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "LastPosting", ResourceType = typeof(CompanyDataCountClientText))]
        public System.Nullable<System.DateTime> LastPosting
        {
            get
            {
                if (_LastPosting == DateTime.MinValue)
                    return null;
                return _LastPosting;
            }
            set
            {
                _LastPosting = (value == null) ? DateTime.MinValue : (DateTime)value;
                NotifyPropertyChanged("LastPosting");
            }
        }
        /// <summary>
        /// Counters have no range check here; whatever integer is assigned, negative included, is
        /// stored and announced.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "MaxJournal", ResourceType = typeof(CompanyDataCountClientText))]
        public int MaxJournal
        {
            get
            {
                return _MaxJournal;
            }
            set
            {
                _MaxJournal = value;
                NotifyPropertyChanged("MaxJournal");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "GLTrans", ResourceType = typeof(CompanyDataCountClientText))]
        public int GLTrans
        {
            get
            {
                return _GLTrans;
            }
            set
            {
                _GLTrans = value;
                NotifyPropertyChanged("GLTrans");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "DCAccount", ResourceType = typeof(CompanyDataCountClientText))]
        public int DCAccount
        {
            get
            {
                return _DCAccount;
            }
            set
            {
                _DCAccount = value;
                NotifyPropertyChanged("DCAccount");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "DCTrans", ResourceType = typeof(CompanyDataCountClientText))]
        public int DCTrans
        {
            get
            {
                return _DCTrans;
            }
            set
            {
                _DCTrans = value;
                NotifyPropertyChanged("DCTrans");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "Invoices", ResourceType = typeof(CompanyDataCountClientText))]
        public int Invoices
        {
            get
            {
                return _Invoices;
            }
            set
            {
                _Invoices = value;
                NotifyPropertyChanged("Invoices");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "Inventory", ResourceType = typeof(CompanyDataCountClientText))]
        public int Inventory
        {
            get
            {
                return _Inventory;
            }
            set
            {
                _Inventory = value;
                NotifyPropertyChanged("Inventory");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "InvTrans", ResourceType = typeof(CompanyDataCountClientText))]
        public int InvTrans
        {
            get
            {
                return _InvTrans;
            }
            set
            {
                _InvTrans = value;
                NotifyPropertyChanged("InvTrans");
            }
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "Storage", ResourceType = typeof(CompanyDataCountClientText))]
        public int Storage
        {
            get
            {
                return _Storage;
            }
            set
            {
                _Storage = value;
                NotifyPropertyChanged("Storage");
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on every assignment, with no comparison against the old value;
        /// the null test skips the call when nothing is subscribed.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

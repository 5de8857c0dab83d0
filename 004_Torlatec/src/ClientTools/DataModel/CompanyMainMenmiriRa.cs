/*
 * Client-side view of CompanyMainMenu that exposes Name and Menu with localized captions and
 * raises PropertyChanged when either is written. The static text class feeds the Display
 * attributes, and each caption is looked up through Localization every time it is read.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class CompanyMainMenmiriRaText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Menu { get { return Localization.lookup("Menu"); } }
    }
    /// <summary>
    /// These members hide the base ones with new, so only writes through a CompanyMainMenmiriRa
    /// reference raise PropertyChanged. Writes through a CompanyMainMenu reference bypass the
    /// notification.
    /// </summary>
    public class CompanyMainMenmiriRa : CompanyMainMenu, INotifyPropertyChanged
    {
        [Display(Name = "Name", ResourceType = typeof(CompanyMainMenmiriRaText))]
        public new string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        [Display(Name = "Menu", ResourceType = typeof(CompanyMainMenmiriRaText))]
        public new string Menu
        {
            get { return _Menu; }
            set { _Menu = value; NotifyPropertyChanged("Menu"); }
        }
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event with this instance as sender. When no handler is attached, it returns
        /// without doing anything.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

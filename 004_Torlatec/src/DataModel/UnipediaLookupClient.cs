/*
 * Adapts UnipediaLookup for data binding. Control and Page wrap the inherited _Control and
 * _Keyword fields and raise PropertyChanged on each set. Their Display attributes take localized
 * captions from the static properties of UnipediaLookClientText.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace Torlatec.DataModel
{
    public static class UnipediaLookClientText
    {
        public static string Control {
            get {return Torlatec.ClientTools.Localization.lookup("Control"); }
        }
        public static string Page
        {
            // The Page caption is looked up under the SearchText key, not under Page.
            get { return Torlatec.ClientTools.Localization.lookup("SearchText"); }
        }

    }


    public class UnipediaLookupClient: UnipediaLookup, INotifyPropertyChanged
    {
        [Display(Name = "Control", ResourceType = typeof(UnipediaLookClientText))]
        public string Control
        {
            get { return _Control; }
            set { _Control = value; NotifyPropertyChanged(nameof(Control)); }
        }

        [Display(Name = "Page", ResourceType = typeof(UnipediaLookClientText))]
        public string Page
        {
            get { return _Keyword; }
            set { _Keyword = value; NotifyPropertyChanged(nameof(Page)); }        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Supplies localized captions and bindable wrappers for the first two dimension tables.
 * GLDimTypeText looks its captions up through Localization on each access, and the Display
 * attributes on the wrappers name it as their resource type. GLDimType1Client and GLDimType2Client
 * differ only in their base types. Each exposes the dimension code as a required key of up to 10
 * characters, a name of up to 30 characters and a blocked flag, and each setter stores its value
 * and notifies without comparing.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    // GLDimType

    public class GLDimTypeText
    {
        /// <summary>
        /// The Dimension caption is read from the "Key" localization entry.
        /// </summary>
        public static string Dimension { get { return Torlatec.ClientTools.Localization.lookup("Key"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
    }

    [Torlatec.ClientTools.ClientTable(LabelKey = "Dimensions")]
    public class GLDimType1Client : GLDimType1, INotifyPropertyChanged
    {
        /// <summary>
        /// Hides the base event with new; only handlers attached through this type receive these
        /// notifications.
        /// </summary>
        new public event PropertyChangedEventHandler PropertyChanged;
        new public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

        /// <summary>
        /// The code is the record's key; Key, Required and StringLength are only declared as
        /// attributes, and the setter stores any value it receives, null included.
        /// </summary>
        [StringLength(10), Display(Name = "Dimension", ResourceType = typeof(GLDimTypeText)), Key, Required]
        public string Dimension
        {
            get { return _Dim; }
            set
            {
                _Dim = value;
                NotifyPropertyChanged("Dimension");
            }
        }

        [StringLength(30), Display(Name = "Name", ResourceType = typeof(GLDimTypeText))]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Blocked takes its caption from GLTableText rather than GLDimTypeText.
        /// </summary>
        [Display(Name = "Blocked", ResourceType = typeof(GLTableText))]
        public bool Blocked
        {
            get { return _Blocked; }
            set
            {
                _Blocked = value;
                NotifyPropertyChanged("Blocked");
            }
        }

    }

    /// <summary>
    /// Same shape as GLDimType1Client, built on GLDimType2.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "Dimensions")]
    public class GLDimType2Client : GLDimType2, INotifyPropertyChanged
    {
        new public event PropertyChangedEventHandler PropertyChanged;
        new public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

        [StringLength(10), Display(Name = "Dimension", ResourceType = typeof(GLDimTypeText)), Key, Required]
        public string Dimension
        {
            get { return _Dim; }
            set
            {
                _Dim = value;
                NotifyPropertyChanged("Dimension");
            }
        }

        [StringLength(30), Display(Name = "Name", ResourceType = typeof(GLDimTypeText))]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Display(Name = "Blocked", ResourceType = typeof(GLTableText))]
        public bool Blocked
        {
            get { return _Blocked; }
            set
            {
                _Blocked = value;
                NotifyPropertyChanged("Blocked");
            }
        }

    }

}

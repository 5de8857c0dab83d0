/*
 * Supplies display texts and a bindable client view of a table change event.
 * TableChangeEventClientText looks each label up through Localization on every access, and the
 * Display attributes on TableChangeEventClient name those properties. TableChangeEventClient reads
 * and writes its base class's backing fields and raises PropertyChanged when Url or Argument is
 * set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Torlatec.WindowsAPI.ClientTools.DataModel.System
{
    public class TableChangeEventClientText
    {
        public static string Url { get { return Torlatec.ClientTools.Localization.lookup("Url"); } }
        public static string Argument { get { return Torlatec.ClientTools.Localization.lookup("Argument"); } }
        public static string Table { get { return Torlatec.ClientTools.Localization.lookup("Table"); } }
        public static string HasError { get { return Torlatec.ClientTools.Localization.lookup("HasError"); } }
        /// <summary>
        /// Joins the looked-up Error and Message texts with a space.
        /// </summary>
        public static string ErrorMessage { get { return string.Format("{0} {1}", Torlatec.ClientTools.Localization.lookup("Error"), Torlatec.ClientTools.Localization.lookup("Message")); } }
    }
    public class TableChangeEventClient : Torlatec.DataModel.TableChangeEvent, INotifyPropertyChanged
    {
		/// <summary>
		/// Setting TableId raises no PropertyChanged, unlike Url and Argument.
		/// </summary>
		public int TableId
        {
            get { return _TableId; }
            set { _TableId = value; }
        }

		[Display(Name = "Url", ResourceType = typeof(TableChangeEventClientText))]
        public string Url
        {
            get { return _Url; }
            // The notification fires on every set, even when the value is unchanged.
            set { _Url = value; NotifyPropertyChanged("Url"); }
        }
		[Display(Name = "Argument", ResourceType = typeof(TableChangeEventClientText))]
        public string Argument
        {
            get { return _Arg; }
            set { _Arg = value; NotifyPropertyChanged("Argument"); }
        }

		/// <summary>
		/// There is no setter, so this class raises no PropertyChanged for HasError or
		/// ErrorMessage.
		/// </summary>
		[Display(Name = "HasError", ResourceType = typeof(TableChangeEventClientText))]
        public bool HasError { get { return _HasError; } }

		[Display(Name = "ErrorMessage", ResourceType = typeof(TableChangeEventClientText))]
        public string ErrorMessage { get { return _ErrorMessage; } }
        

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            // Checks for subscribers first, because invoking the event with none attached would
            // throw a NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

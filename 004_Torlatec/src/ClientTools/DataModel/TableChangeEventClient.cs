/*
 * Client-side types for table change events and field change logs. Two static text classes supply
 * localized captions, which Display attributes reference by property name. A bindable client wraps
 * the inherited change event fields, and a comparer orders change log entries by time with the
 * newest first.
 */
using System;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows.Controls;
using Torlatec.API.Service;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.Util;
using System.Windows;
using static Torlatec.ClientTools.Localization;

namespace Torlatec.ClientTools.DataModel
{
    public class TableChangeEventClientText
    {
        public static string Url { get { return Torlatec.ClientTools.Localization.lookup("Url"); } }
        public static string Argument { get { return Torlatec.ClientTools.Localization.lookup("Argument"); } }
        public static string Table { get { return Torlatec.ClientTools.Localization.lookup("Table"); } }
        public static string HasError { get { return Torlatec.ClientTools.Localization.lookup("HasError"); } }
        /// <summary>
        /// Built from two lookups joined by a space.
        /// </summary>
        public static string ErrorMessage { get { return Torlatec.ClientTools.Localization.lookup("Error") + " " + Torlatec.ClientTools.Localization.lookup("Message"); } }
    }

    public class TableChangeEventClient : Torlatec.DataModel.TableChangeEvent, INotifyPropertyChanged
    {
        /// <summary>
        /// TableId raises no change event, unlike Url and Argument.
        /// </summary>
        public int TableId
        {
            get { return _TableId; }
            set { _TableId = value; }
        }

        [StringLength(200)]
        [Display(Name = "Url", ResourceType = typeof(TableChangeEventClientText))]
        public string Url
        {
            get { return _Url; }
            set { _Url = value; NotifyPropertyChanged("Url"); }
        }

        [Display(Name = "Argument", ResourceType = typeof(TableChangeEventClientText))]
        public string Argument
        {
            // Argument is backed by the inherited _Arg field.
            get { return _Arg; }
            set { _Arg = value; NotifyPropertyChanged("Argument"); }
        }

        /// <summary>
        /// HasError and ErrorMessage are read-only and come from the inherited fields.
        /// </summary>
        [Display(Name = "HasError", ResourceType = typeof(TableChangeEventClientText))]
        public bool HasError { get { return _HasError; } }

        [Display(Name = "ErrorMessage", ResourceType = typeof(TableChangeEventClientText))]
        public string ErrorMessage { get { return _ErrorMessage; } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class TableFieldChangeLogText
    {
        public static string RowId { get { return Torlatec.ClientTools.Localization.lookup("RowId"); } }
        public static string OldClientValue { get { return Torlatec.ClientTools.Localization.lookup("OldValue"); } }
        public static string NewClientValue { get { return Torlatec.ClientTools.Localization.lookup("NewValue"); } }
        public static string PropertyName { get { return Torlatec.ClientTools.Localization.lookup("PropertyName"); } }
        /// <summary>
        /// The server-side value captions reuse the old and new value words with a fixed " (SQL)"
        /// suffix, so they differ from the client value columns.
        /// </summary>
        public static string OldServerValue { get { return Torlatec.ClientTools.Localization.lookup("OldValue") + " (SQL)"; } }
        public static string NewServerValue { get { return Torlatec.ClientTools.Localization.lookup("NewValue")  + " (SQL)"; } }
        public static string Operation { get { return Torlatec.ClientTools.Localization.lookup("Operation"); } }
    }

    public class TableFieldChangeLogTimeSort : System.Collections.IComparer
    {
        /// <summary>
        /// Compares y against x, which reverses the usual order so later times sort first. For
        /// example, if x is later than y, DateTime.Compare(y, x) is negative and x is placed first.
        /// Both arguments must be TableFieldChangeLogClient instances, otherwise the cast throws.
        /// </summary>
        public int Compare(object x, object y)
        {
            return DateTime.Compare(((TableFieldChangeLogClient)y)._Time, ((TableFieldChangeLogClient)x)._Time);
        }
    }
}

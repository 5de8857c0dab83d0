/*
 * Supplies localized column captions and a change-notifying wrapper for GLTransExported records.
 * The Display attributes on GLTransExportedClient name static properties of
 * GLTransExportedClientText, which DataAnnotations reads to get each caption, so each Name string
 * must match a property of that class. The wrapper's setters store into backing fields inherited
 * from the base type, then raise PropertyChanged with the property name so bound views refresh.
 * Nothing in the wrapper is derived or looked up from other records.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.Controls;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Every getter calls Localization.lookup on each read rather than caching, so a caption
    /// reflects the lookup result at the moment it is read.
    /// </summary>
    public class GLTransExportedClientText
    {
        public static string FromDate { get { return Torlatec.ClientTools.Localization.lookup("FromDate"); } }
        public static string ToDate { get { return Torlatec.ClientTools.Localization.lookup("ToDate"); } }
        public static string Lines { get { return Torlatec.ClientTools.Localization.lookup("Lines"); } }
        public static string MaxJournalPostedId { get { return Torlatec.ClientTools.Localization.lookup("MaxJournalPostedId"); } }
        public static string ExportedBy { get { return Torlatec.ClientTools.Localization.lookup("ExportedBy"); } }
        public static string SuppLines { get { return Torlatec.ClientTools.Localization.lookup("SuppLines"); } }
        public static string SuppJournalPostedId { get { return string.Format("{0} (1)", Torlatec.ClientTools.Localization.lookup("MaxJournalPostedId"), Torlatec.ClientTools.Localization.lookup("Supplement")); } }
        /// <summary>
        /// Reuses the ExportedBy key, so SupplementBy shows the same caption text as ExportedBy.
        /// </summary>
        public static string SupplementBy { get { return Torlatec.ClientTools.Localization.lookup("ExportedBy"); } }
        public static string Exported { get { return Torlatec.ClientTools.Localization.lookup("Exported"); } }
        /// <summary>
        /// Looks up the LastOBJ text and uses it as a composite format pattern, inserting the
        /// localized Supplement text as argument {0}.
        /// </summary>
        public static string LastSupplement { get { return string.Format(Torlatec.ClientTools.Localization.lookup("LastOBJ"), Torlatec.ClientTools.Localization.lookup("Supplement")); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
    }

    public class GLTransExportedClient : Torlatec.DataModel.GLTransExported, INotifyPropertyChanged
    {
        /// <summary>
        /// Each Display Name here must equal a static property name on GLTransExportedClientText,
        /// or the caption cannot be resolved.
        /// </summary>
        [Display(Name = "FromDate", ResourceType = typeof(GLTransExportedClientText))]
        public DateTime FromDate
        {
            get { return _FromDate; }
            set { _FromDate = value; NotifyPropertyChanged("FromDate"); }
        }

        [Display(Name = "ToDate", ResourceType = typeof(GLTransExportedClientText))]
        public DateTime ToDate
        {
            get { return _ToDate; }
            set { _ToDate = value; NotifyPropertyChanged("ToDate"); }
        }

        [Display(Name = "Lines", ResourceType = typeof(GLTransExportedClientText))]
        public int Lines
        {
            get { return _Lines; }
            set { _Lines = value; NotifyPropertyChanged("Lines"); }
        }
        
        [Display(Name = "MaxJournalPostedId", ResourceType = typeof(GLTransExportedClientText))]
        public int MaxJournalPostedId
        {
            get { return _MaxJournalPostedId; }
            set { _MaxJournalPostedId = value; NotifyPropertyChanged("MaxJournalPostedId"); }
        }

        /// <summary>
        /// ExportedBy is held as an int; this class does not resolve it to a user or name.
        /// </summary>
        [Display(Name = "ExportedBy", ResourceType = typeof(GLTransExportedClientText))]
        public int ExportedBy
        {
            get { return _ExportedBy; }
            set { _ExportedBy = value; NotifyPropertyChanged("ExportedBy"); }
        }

        [Display(Name = "SuppLines", ResourceType = typeof(GLTransExportedClientText))]
        public int SuppLines
        {
            get { return _SuppLines; }
            set { _SuppLines = value; NotifyPropertyChanged("SuppLines"); }
        }

        [Display(Name = "SuppJournalPostedId", ResourceType = typeof(GLTransExportedClientText))]
        public int SuppJournalPostedId
        {
            get { return _SuppJournalPostedId; }
            set { _SuppJournalPostedId = value; NotifyPropertyChanged("SuppJournalPostedId"); }
        }

        /// <summary>
        /// SupplementBy is likewise a plain int, paired with SuppLines and SuppJournalPostedId as
        /// separate fields from the main export counts.
        /// </summary>
        [Display(Name = "SupplementBy", ResourceType = typeof(GLTransExportedClientText))]
        public int SupplementBy
        {
            get { return _SupplementBy; }
            set { _SupplementBy = value; NotifyPropertyChanged("SupplementBy"); }
        }

        [Display(Name = "Exported", ResourceType = typeof(GLTransExportedClientText))]
        public DateTime Exported
        {
            get { return _Exported; }
            set { _Exported = value; NotifyPropertyChanged("Exported"); }
        }

        [Display(Name = "LastSupplement", ResourceType = typeof(GLTransExportedClientText))]
        public DateTime LastSupplement
        {
            get { return _LastSupplement; }
            set { _LastSupplement = value; NotifyPropertyChanged("LastSupplement"); }
        }

        [Display(Name = "Comment", ResourceType = typeof(GLTransExportedClientText))]
        public string Comment
        {
            get { return _Comment; }
            set { _Comment = value; NotifyPropertyChanged("Comment"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is subscribed. The name passed must match the
        /// property name for bindings to react.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Supplies localized labels for report template fields and the editable template header. Each
 * static property of GLReportTemplateText calls Localization.lookup on every read, so labels
 * follow the current language; TextSize, AmountSize and Accounts compose their label from two
 * lookups. Display attributes here and in GLReportLineClient refer to these properties by name, so
 * a renamed property breaks those labels. GLReportTemplateClient is keyed by Name, raises
 * PropertyChanged from each setter, and carries its lines in Lines, which this class never fills.
 */
using Torlatec.DataModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Newtonsoft.Json;
using Torlatec.ClientTools.Util;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Property names must match the Name strings used in Display attributes, such as "LineSpacing"
    /// for the line's LineSpace field.
    /// </summary>
    public class GLReportTemplateText
    {
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Font { get { return Torlatec.ClientTools.Localization.lookup("Font"); } }
        public static string FontSize { get { return Torlatec.ClientTools.Localization.lookup("FontSize"); } }
        /// <summary>
        /// Inserts the looked-up word for text into the "LengthOfOBJ" format; AmountSize does the
        /// same with the word for amount.
        /// </summary>
        public static string TextSize { get { return string.Format(Torlatec.ClientTools.Localization.lookup("LengthOfOBJ"), Torlatec.ClientTools.Localization.lookup("Text")); } }
        public static string AmountSize { get { return string.Format(Torlatec.ClientTools.Localization.lookup("LengthOfOBJ"), Torlatec.ClientTools.Localization.lookup("Amount")); } }
        public static string Hide { get { return Torlatec.ClientTools.Localization.lookup("Hide"); } }
        public static string Bold { get { return Torlatec.ClientTools.Localization.lookup("Bold"); } }
        public static string Italic { get { return Torlatec.ClientTools.Localization.lookup("Italic"); } }
        public static string Underline { get { return Torlatec.ClientTools.Localization.lookup("Underline"); } }
        public static string NewLine { get { return Torlatec.ClientTools.Localization.lookup("NewLine"); } }
        public static string NewPage { get { return Torlatec.ClientTools.Localization.lookup("NewPage"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        /// <summary>
        /// Joins the accounts label and the calculation-expression label with " / ", as a line's
        /// Accounts holds either kind of content.
        /// </summary>
        public static string Accounts { get { return string.Format("{0} / {1}", Torlatec.ClientTools.Localization.lookup("Accounts"), Torlatec.ClientTools.Localization.lookup("CalculationExpression")); } }
        public static string Indent { get { return Torlatec.ClientTools.Localization.lookup("Indent"); } }
        public static string InvertSign { get { return Torlatec.ClientTools.Localization.lookup("InvertSign"); } }
        public static string LineType { get { return Torlatec.ClientTools.Localization.lookup("LineType"); } }
        public static string LineSpacing { get { return Torlatec.ClientTools.Localization.lookup("LineSpacing"); } }
        public static string OffsetAccountTemplate { get { return Torlatec.ClientTools.Localization.lookup("OffsetAccountTemplate"); } }
        /// <summary>
        /// The property is named Report but reads the "ReportTemplate" text.
        /// </summary>
        public static string Report { get { return Torlatec.ClientTools.Localization.lookup("ReportTemplate"); } }
    }

    [ClientTable(LabelKey = "CompanyAccountTemplates")]
    public class GLReportTemplateClient : GLReportTemplate, INotifyPropertyChanged
    {

        /// <summary>
        /// Name is the template's key, required and at most 40 characters;
        /// GLReportLineClient.Report resolves templates by this string.
        /// </summary>
        [StringLength(40)]
        [Display(Name = nameof(Name), ResourceType = typeof(GLReportTemplateText))]
        [Key]
        [Required]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged(nameof(Name)); } }

        [Display(Name = nameof(Font), ResourceType = typeof(GLReportTemplateText))]
        public string Font { get { return _Font; } set { _Font = value; NotifyPropertyChanged(nameof(Font)); } }

        [Display(Name = nameof(FontSize), ResourceType = typeof(GLReportTemplateText))]
        public byte FontSize { get { return _FontSize; } set { _FontSize = value; NotifyPropertyChanged(nameof(FontSize)); } }

        [Display(Name = "LineSpacing", ResourceType = typeof(GLReportTemplateText))]
        public byte LineSpace { get { return _LineSpace; } set { _LineSpace = value; NotifyPropertyChanged(nameof(LineSpace)); } }
        /// <summary>
        /// Has no backing field; stays null until a caller assigns the template's lines.
        /// </summary>
        public IEnumerable<GLReportLineClient> Lines { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Editable form of one line in a GL report template, bound to the UI through
 * INotifyPropertyChanged. Each setter writes the base record's underscore field and then raises
 * PropertyChanged with the property's name. The owning template is held as ReportRowId; Report
 * translates between that id and the template's key string through ClientHelper, switching to the
 * global company when CompanyId is zero. Several int properties are narrowed to the smaller type
 * of their field when set.
 */
using Torlatec.DataModel;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{

    [ClientTable(LabelKey = "ReportLines")]
    public class GLReportLineClient : GLReportLine, INotifyPropertyChanged
    {
        /// <summary>
        /// Together with LineNumber this forms the line's key: the template's row id plus the
        /// line's own row id.
        /// </summary>
        [Key]
        [NoSQL]
        public int PrimaryKey1Id { get { return ReportRowId; } }

        [Display(Name = nameof(LineNumber), ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public int LineNumber { get { return _RowId; } set { _RowId = value; NotifyPropertyChanged(nameof(LineNumber)); } }

        [Display(Name = nameof(Report), ResourceType = typeof(GLReportTemplateText))]
        public string Report
        {
            // A CompanyId of 0 is replaced by the global company id before the lookup, so even
            // reading this property can change CompanyId; it returns null when no template has
            // that row id.
            get { if (CompanyId == 0) CompanyId = Company.GetGlobalCompanyId(); return ClientHelper.GetRefForceLoad(CompanyId, typeof(GLReportTemplate), ReportRowId)?.KeyStr; }
            set
            {
                if (CompanyId == 0) CompanyId = Company.GetGlobalCompanyId();
                // Looks the template up by its key string instead of by row id.
                var id = ClientHelper.GetRefForceLoad(CompanyId, typeof(GLReportTemplate), value);

                // An unknown template name leaves the line unchanged and raises no event.
                if (id != null)
                {
                    // ReportRowId is read before and after SetMaster, so the change is announced
                    // only when the line moves to another template; assigning the current name is
                    // silent.
                    var oldId = ReportRowId;
                    SetMaster((TorlatecBaseEntity)id);
                    if (oldId != ReportRowId)
                        NotifyPropertyChanged(nameof(Report));
                }
            }
        }

        [Display(Name = nameof(Name), ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string Name { get { return ClientHelper.GetKey(CompanyId, typeof(GLReportTemplateClient), ReportRowId); } }

        [StringLength(200)]
        [Display(Name = nameof(Accounts), ResourceType = typeof(GLReportTemplateText))]
        public string Accounts { get { return _Accounts; } set { _Accounts = value; NotifyPropertyChanged(nameof(Accounts)); } }

        [StringLength(100)]
        [Display(Name = nameof(Text), ResourceType = typeof(GLReportTemplateText))]
        public string Text { get { return _Text; } set { _Text = value; NotifyPropertyChanged(nameof(Text)); } }

        [Display(Name = nameof(SaveTotal), ResourceType = typeof(GLTableText))]
        public int SaveTotal { get { return _SaveTotal; } set { _SaveTotal = value; NotifyPropertyChanged(nameof(SaveTotal)); } }

        [AppEnum(EnumName = "GLTemplateType")]
        [Display(Name = nameof(LineType), ResourceType = typeof(GLReportTemplateText))]
        public string LineType { get { return AppEnums.GLTemplateType.ToString(_ExpressionSum ? 1 : 0); } set { if (value == null) return; _ExpressionSum = AppEnums.GLTemplateType.IndexOf(value) == 1; NotifyPropertyChanged(nameof(LineType)); } }

        [Display(Name = nameof(InvertSign), ResourceType = typeof(GLReportTemplateText))]
        public bool InvertSign { get { return _InvertSign; } set { _InvertSign = value; NotifyPropertyChanged(nameof(InvertSign)); } }

        [Display(Name = nameof(Hide), ResourceType = typeof(GLReportTemplateText))]
        public bool Hide { get { return _Hide; } set { _Hide = value; NotifyPropertyChanged(nameof(Hide)); } }

        [Display(Name = nameof(Bold), ResourceType = typeof(GLReportTemplateText))]
        public bool Bold { get { return _Bold; } set { _Bold = value; NotifyPropertyChanged(nameof(Bold)); } }

        [Display(Name = nameof(Italic), ResourceType = typeof(GLReportTemplateText))]
        public bool Italic { get { return _Italic; } set { _Italic = value; NotifyPropertyChanged(nameof(Italic)); } }

        [Display(Name = nameof(Underline), ResourceType = typeof(GLReportTemplateText))]
        public bool Underline { get { return _Underline; } set { _Underline = value; NotifyPropertyChanged(nameof(Underline)); } }

        [Display(Name = nameof(NewLine), ResourceType = typeof(GLReportTemplateText))]
        public bool NewLine { get { return _NewLine; } set { _NewLine = value; NotifyPropertyChanged(nameof(NewLine)); } }

        [Display(Name = nameof(NewPage), ResourceType = typeof(GLReportTemplateText))]
        public bool NewPage { get { return _NewPage; } set { _NewPage = value; NotifyPropertyChanged(nameof(NewPage)); } }

        /// <summary>
        /// Narrowed to the short field; in the default unchecked context 40000 would be stored as
        /// -25536.
        /// </summary>
        [Display(Name = nameof(Indent), ResourceType = typeof(GLReportTemplateText))]
        public int Indent { get { return _Indent; } set { _Indent = (short)value; NotifyPropertyChanged(nameof(Indent)); } }

        /// <summary>
        /// Narrowed to the byte field; in the default unchecked context 300 would be stored as 44.
        /// </summary>
        [Display(Name = nameof(FontSize), ResourceType = typeof(GLReportTemplateText))]
        public int FontSize { get { return _FontSize; } set { _FontSize = (byte)value; NotifyPropertyChanged(nameof(FontSize)); } }

        /// <summary>
        /// Narrowed to a short like Indent, while its label comes from the template's "LineSpacing"
        /// text.
        /// </summary>
        [Display(Name = "LineSpacing", ResourceType = typeof(GLReportTemplateText))]
        public int LineSpace { get { return _LineSpace; } set { _LineSpace = (short)value; NotifyPropertyChanged(nameof(LineSpace)); } }
        [Reporting]
        public GLReportTemplateClient Master { get { return ClientHelper.GetRefClient<GLReportTemplateClient>(CompanyId, typeof(GLReportTemplate), ReportRowId); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached, so setters work on lines with no
        /// binding.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns the object itself; JsonIgnore keeps the self reference out of JSON
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

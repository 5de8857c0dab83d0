/*
 * Wraps one field definition of a table for editing in a grid. Each setter stores its value and
 * raises PropertyChanged under its own property name. Labels are resolved through TableFieldsText.
 * Several properties translate between stored forms and shown forms: enum codes become AppEnums
 * texts, the stored _HideInGrid flag is shown inverted as ShowInGrid, and the one-based FieldNo is
 * also shown as a zero-based Index. FieldNumber and Index have no setters, so the field number can
 * only be set through the inherited record. StringLength caps the name at 20, the prompt at 50,
 * the format at 200 and the group name at 30 characters.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class TableFieldsClient : TableField, INotifyPropertyChanged
    {
        /// <summary>
        /// Public field holding a base entity. It is not read or written anywhere in this class.
        /// </summary>
        public TorlatecBaseEntity master;

        [StringLength(20)]
        [Display(Name = nameof(TableFieldsText.Name), ResourceType = typeof(TableFieldsText))]
        public String Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [StringLength(50)]
        [Display(Name = nameof(TableFieldsText.Prompt), ResourceType = typeof(TableFieldsText))]
        public String Prompt
        {
            get { return _Prompt; }
            set
            {
                _Prompt = value;
                NotifyPropertyChanged("Prompt");
            }
        }

        /// <summary>
        /// The AppEnum attribute offers CustomTypeCodes with MinSelectedIndex 1, so choosing begins
        /// at the second entry. The getter shows the stored _FieldType as text. The setter converts
        /// text back with IndexOf and ignores null without raising the event.
        /// </summary>
        [AppEnum(EnumName = "CustomTypeCodes", Enumtype = typeof(CustomTypeCode), MinSelectedIndex = 1)]
        [Display(Name = nameof(TableFieldsText.Type), ResourceType = typeof(TableFieldsText))]
        public string Type
        {
            get { return AppEnums.CustomTypeCodes.ToString((int)_FieldType); }
            set
            {
                if (value == null)
                    return;
                _FieldType = (CustomTypeCode)AppEnums.CustomTypeCodes.IndexOf(value);
                NotifyPropertyChanged("Type");
            }
        }

        [Display(Name = nameof(TableFieldsText.FieldNumber), ResourceType = typeof(TableFieldsText))]
        public Int32 FieldNumber
        {
            // Read-only display of the inherited FieldNo, so a grid can show the number but not
            // edit it.
            get { return FieldNo; }
        }

        [Display(Name = nameof(TableFieldsText.Delete), ResourceType = typeof(TableFieldsText))]
        public Boolean Delete
        {
            get { return _Delete; }
            set
            {
                _Delete = value;
                NotifyPropertyChanged("Delete");
            }
        }

        [Display(Name = nameof(TableFieldsText.Mandatory), ResourceType = typeof(TableFieldsText))]
        public Boolean Mandatory
        {
            get { return _Mandatory; }
            set
            {
                _Mandatory = value;
                NotifyPropertyChanged("Mandatory");
            }
        }

        [Display(Name = nameof(TableFieldsText.Hide), ResourceType = typeof(TableFieldsText))]
        public Boolean Hide
        {
            get { return _Hide; }
            set
            {
                _Hide = value;
                NotifyPropertyChanged("Hide");
            }
        }

        [Display(Name = nameof(TableFieldsText.ReadOnly), ResourceType = typeof(TableFieldsText))]
        public Boolean ReadOnly
        {
            get { return _ReadOnly; }
            set
            {
                _ReadOnly = value;
                NotifyPropertyChanged("ReadOnly");
            }
        }

        [StringLength(200)]
        [Display(Name = nameof(TableFieldsText.Format), ResourceType = typeof(TableFieldsText))]
        public String Format
        {
            get { return _Format; }
            set
            {
                _Format = value;
                NotifyPropertyChanged("Format");
            }
        }

        [StringLength(30)]
        [Display(Name = nameof(TableFieldsText.GroupName), ResourceType = typeof(TableFieldsText))]
        public String GroupName
        {
            get { return _GroupName; }
            set
            {
                _GroupName = value;
                NotifyPropertyChanged("GroupName");
            }
        }

        [Display(Name = nameof(TableFieldsText.Index), ResourceType = typeof(TableFieldsText))]
        public Int32 Index
        {
            // Zero-based position derived from the one-based field number. For example, FieldNo 1
            // gives Index 0 and FieldNo 5 gives Index 4.
            get { return FieldNo - 1; }
        }

        [Display(Name = nameof(TableFieldsText.RefTable), ResourceType = typeof(TableFieldsText))]
        public String RefTable
        {
            get { return _RefTable; }
            set
            {
                _RefTable = value;
                NotifyPropertyChanged("RefTable");
            }
        }

        [Display(Name = nameof(TableFieldsText.Multiline), ResourceType = typeof(TableFieldsText))]
        public Boolean MultiLine
        {
            get { return _MultiLine; }
            set
            {
                _MultiLine = value;
                NotifyPropertyChanged("MultiLine");
            }
        }

        [Display(Name = nameof(TableFieldsText.Length), ResourceType = typeof(TableFieldsText))]
        public Int32 Length
        {
            get { return _Length; }
            set
            {
                _Length = value;
                NotifyPropertyChanged("Length");
            }
        }

        /// <summary>
        /// Unicode, NullValues, IntSize and DateType give a plain Display Name with no
        /// ResourceType, so their labels stay fixed and are not localized.
        /// </summary>
        [Display(Name = "Unicode")]
        public Boolean Unicode
        {
            get { return _Unicode; }
            set
            {
                _Unicode = value;
                NotifyPropertyChanged("Unicode");
            }
        }

        [Display(Name = "Null values")]
        public Boolean NullValues
        {
            get { return _NullValues; }
            set
            {
                _NullValues = value;
                NotifyPropertyChanged("NullValues");
            }
        }

        [AppEnum(EnumName = "IntSize")]
        [Display(Name = "Integer Size")]
        public string IntSize
        {
            // IntSize and DateType keep an index into their AppEnums lists. A null value leaves
            // the index unchanged, but unlike Type the event is still raised.
            get { return AppEnums.IntSize.ToString(_IntSize); }
            set
            {
                if (value != null)
                    _IntSize = AppEnums.IntSize.IndexOf(value);
                NotifyPropertyChanged("IntSize");
            }
        }

        [AppEnum(EnumName = "DateType")]
        [Display(Name = "Date type")]
        public string DateType
        {
            get { return AppEnums.DateType.ToString(_DateType); }
            set
            {
                if (value != null)
                    _DateType = AppEnums.DateType.IndexOf(value);
                NotifyPropertyChanged("DateType");
            }
        }

        [Display(Name = nameof(TableFieldsText.Width), ResourceType = typeof(TableFieldsText))]
        public Int32 MaxWidth
        {
            get { return _MaxWidth; }
            set
            {
                _MaxWidth = value;
                NotifyPropertyChanged("MaxWidth");
            }
        }

        [Display(Name = nameof(TableFieldsText.Math), ResourceType = typeof(TableFieldsText))]
        public bool Math
        {
            get { return _Math; }
            set
            {
                _Math = value;
                NotifyPropertyChanged("Math");
            }
        }

        [Display(Name = nameof(TableFieldsText.MultiSelection), ResourceType = typeof(TableFieldsText))]
        public bool MultiSelection
        {
            get { return _MultiSelection; }
            set
            {
                _MultiSelection = value;
                NotifyPropertyChanged("MultiSelection");
            }
        }

        [Display(Name = nameof(TableFieldsText.Order), ResourceType = typeof(TableFieldsText))]
        public int Order
        {
            // _Order is a byte. The setter casts without a range check, so in an unchecked context
            // 300 is stored as 44 and -1 as 255. The getter widens the byte back to int.
            get { return (int)_Order; }
            set
            {
                _Order = (byte)value;
                NotifyPropertyChanged("Order");
            }
        }

        [Display(Name = nameof(TableFieldsText.ShowInGrid), ResourceType = typeof(TableFieldsText))]
        public bool ShowInGrid
        {
            // The stored flag is the inverse of what is shown. Setting ShowInGrid to true writes
            // _HideInGrid false, and the event is raised under "ShowInGrid", not the stored name.
            get { return !_HideInGrid; }
            set
            {
                _HideInGrid = !value;
                NotifyPropertyChanged("ShowInGrid");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers are called only when at least one is attached, with this field as sender.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Exposes the instance itself as the calculated-fields object. JsonIgnore keeps this
        /// self-reference out of JSON output.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields => this;

        /// <summary>
        /// Resolved through Global on every read for reporting.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef => Global.CompanyRef(CompanyId);
    }
}

/*
 * Wraps one scripted property of a custom table for editing. Each setter stores its value and
 * raises PropertyChanged with the property name. Type shows the CustomTypeCode as AppEnums text
 * and stores it back through a byte. StringLength caps the name at 20, the prompt at 50, the
 * format at 20, the group name at 30, the script at 2000 and the OnPropertyChange text at 200
 * characters. Labels come from TableFieldsText, the same class the field definitions use.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class TablePropertyClient : TableProperty, INotifyPropertyChanged
    {
        /// <summary>
        /// Public field holding a base entity. It is not used anywhere in this class.
        /// </summary>
        public Torlatec.Common.TorlatecBaseEntity master;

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

        [AppEnum(EnumName = "CustomTypeCodes", Enumtype = typeof(CustomTypeCode), MinSelectedIndex = 1)]
        [Display(Name = nameof(TableFieldsText.Type), ResourceType = typeof(TableFieldsText))]
        public string Type
        {
            // Same scheme as the field type: CustomTypeCodes offers entries from index 1. The
            // setter ignores null and narrows the IndexOf result to byte before casting to
            // CustomTypeCode.
            get { return AppEnums.CustomTypeCodes.ToString((int)_PropertyType); }
            set
            {
                if (value == null)
                    return;
                _PropertyType = (CustomTypeCode)(byte)AppEnums.CustomTypeCodes.IndexOf(value);
                NotifyPropertyChanged("Type");
            }
        }

        [StringLength(20)]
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

        /// <summary>
        /// The script text may hold up to 2000 characters. IsCSharp below is a separate flag stored
        /// with it.
        /// </summary>
        [StringLength(2000)]
        [Display(Name = nameof(TableFieldsText.Script), ResourceType = typeof(TableFieldsText))]
        public String Script
        {
            get { return _Script; }
            set
            {
                _Script = value;
                NotifyPropertyChanged("Script");
            }
        }

        [StringLength(200)]
        [Display(Name = nameof(TableFieldsText.OnPropertyChange), ResourceType = typeof(TableFieldsText))]
        public String OnPropertyChange
        {
            get { return _OnPropertyChange; }
            set
            {
                _OnPropertyChange = value;
                NotifyPropertyChanged("OnPropertyChange");
            }
        }

        [Display(Name = nameof(TableFieldsText.OnlyRunOnPropertyChange), ResourceType = typeof(TableFieldsText))]
        public Boolean OnlyRunOnPropertyChange
        {
            get { return _OnlyRunOnPropertyChange; }
            set
            {
                _OnlyRunOnPropertyChange = value;
                NotifyPropertyChanged("OnlyRunOnPropertyChange");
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

        [Display(Name = nameof(TableFieldsText.IsCSharp), ResourceType = typeof(TableFieldsText))]
        public Boolean IsCSharp
        {
            get { return _IsCSharp; }
            set
            {
                _IsCSharp = value;
                NotifyPropertyChanged("IsCSharp");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Unlike the other client classes, this method has no access modifier, so it is private.
        /// Only this class can raise the event, and it skips the call when no handler is attached.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns this instance as the calculated-fields object. JsonIgnore keeps it out of JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields => this;

        [Reporting]
        public CompanyClient CompanyRef => Global.CompanyRef(CompanyId);
    }
}

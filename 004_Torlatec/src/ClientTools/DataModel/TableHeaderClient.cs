/*
 * Wraps a custom table definition for editing. TableHeaderClientText supplies its labels, and
 * TableFieldsText supplies the ones shared with fields. Each setter stores its value and raises
 * PropertyChanged under the property name. Name is made safe as an identifier by turning spaces
 * into underscores. Enum-backed settings such as the menu position and the base table type are
 * shown as AppEnums texts and stored as byte codes, and TableId shows the inherited RowId without
 * a setter. The Fields collection holds the table's field definitions as TableFieldsClient objects
 * and does not raise change events when it is replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Labels for table headers and shares. PkPrompt is composed from two lookups, and several keys
    /// such as "SubTable", "Position" and "CompanyId" differ from the property names.
    /// </summary>
    public class TableHeaderClientText
    {
        public static string HasPrimaryKey { get { return Localization.lookup("PrimaryKey"); } }
        /// <summary>
        /// Joins the "PrimaryKey" and "Name" texts with one space, in that order, whatever the
        /// language.
        /// </summary>
        public static string PkPrompt { get { return string.Format("{0} {1}", Localization.lookup("PrimaryKey"), Localization.lookup("Name")); } }
        public static string Detail { get { return Localization.lookup("SubTable"); } }
        public static string Master { get { return Localization.lookup("Master"); } }
        public static string Attachment { get { return Localization.lookup("Attachments"); } }
        public static string AccessGroup { get { return Localization.lookup("AccessGroup"); } }
        public static string MenuPosition { get { return Localization.lookup("Position"); } }
        public static string TableId { get { return Localization.lookup("TableId"); } }
        public static string UserDefinedId { get { return Localization.lookup("UserDefinedId"); } }
        public static string EditLines { get { return Localization.lookup("EditLines"); } }
        public static string AutomaticAllocation { get { return Localization.lookup("AutomaticAllocation"); } }
        public static string MasterName { get { return Localization.lookup("Name"); } }
        public static string MasterKey { get { return Localization.lookup("Key"); } }
        public static string MandatoryMaster { get { return Localization.lookup("MandatoryMaster"); } }
        public static string SharedToCompany { get { return Localization.lookup("CompanyId"); } }
        public static string CompanyName { get { return Localization.lookup("CompanyName"); } }
        public static string RowId { get { return Localization.lookup("RowId"); } }
        public static string SharedFromCompany { get { return Localization.lookup("SharedFromCompany"); } }
        public static string TableBaseType { get { return Localization.lookup("TableBaseType"); } }
    }

    public class TableHeaderClient : TableHeader, INotifyPropertyChanged
    {
        [StringLength(30)]
        [Display(Name = nameof(TableHeaderClientText.PkPrompt), ResourceType = typeof(TableHeaderClientText))]
        public String PKprompt
        {
            get { return _PKprompt; }
            set
            {
                _PKprompt = value;
                NotifyPropertyChanged("PKprompt");
            }
        }

        /// <summary>
        /// Name is the Key and is required, with at most 30 characters.
        /// </summary>
        [StringLength(30)]
        [Display(Name = nameof(TableFieldsText.Name), ResourceType = typeof(TableFieldsText))]
        [Key]
        [Required]
        public String Name
        {
            get { return _Name; }
            set
            {
                // Spaces are replaced with underscores before storing, so "Sales Orders" becomes
                // "Sales_Orders". Other characters are kept, and null stays null through the
                // null-conditional call. The event is still raised either way.
                _Name = value?.Replace(' ', '_');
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

        [Display(Name = nameof(TableHeaderClientText.Detail), ResourceType = typeof(TableHeaderClientText))]
        public Boolean Detail
        {
            get { return _Detail; }
            set
            {
                _Detail = value;
                NotifyPropertyChanged("Detail");
            }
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

        [Display(Name = nameof(TableHeaderClientText.Attachment), ResourceType = typeof(TableHeaderClientText))]
        public Boolean Attachment
        {
            get { return _Attachment; }
            set
            {
                _Attachment = value;
                NotifyPropertyChanged("Attachment");
            }
        }

        /// <summary>
        /// The access group is kept as a raw byte, so values 0 to 255 are stored as entered.
        /// </summary>
        [Display(Name = nameof(TableHeaderClientText.AccessGroup), ResourceType = typeof(TableHeaderClientText))]
        public byte AccessGroup
        {
            get { return _AccessGroup; }
            set
            {
                _AccessGroup = value;
                NotifyPropertyChanged("AccessGroup");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.TableId), ResourceType = typeof(TableHeaderClientText))]
        public Int32 TableId
        {
            // Read-only display of the inherited RowId under a table-id label.
            get { return RowId; }
        }

        [Display(Name = nameof(TableHeaderClientText.UserDefinedId), ResourceType = typeof(TableHeaderClientText))]
        public int UserDefinedId
        {
            get { return _UserDefinedId; }
            set
            {
                _UserDefinedId = value;
                NotifyPropertyChanged("UserDefinedId");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.EditLines), ResourceType = typeof(TableHeaderClientText))]
        public Boolean EditLines
        {
            get { return _EditLines; }
            set
            {
                _EditLines = value;
                NotifyPropertyChanged("EditLines");
            }
        }

        [AppEnum(EnumName = "Menus")]
        [Display(Name = nameof(TableHeaderClientText.MenuPosition), ResourceType = typeof(TableHeaderClientText))]
        public string MenuPosition
        {
            // Shows the stored byte code as its Menus text. The setter ignores null, and otherwise
            // casts the IndexOf result to byte before storing it.
            get { return AppEnums.Menus.ToString((int)_MenuPosition); }
            set
            {
                if (value == null)
                    return;
                _MenuPosition = (byte)AppEnums.Menus.IndexOf(value);
                NotifyPropertyChanged("MenuPosition");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.HasPrimaryKey), ResourceType = typeof(TableHeaderClientText))]
        public Boolean HasPrimaryKey
        {
            get { return _HasPrimaryKey; }
            set
            {
                _HasPrimaryKey = value;
                NotifyPropertyChanged("HasPrimaryKey");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.AutomaticAllocation), ResourceType = typeof(TableHeaderClientText))]
        public Boolean AutoKey
        {
            get { return _AutoKey; }
            set
            {
                _AutoKey = value;
                NotifyPropertyChanged("AutoKey");
            }
        }

        /// <summary>
        /// The ForeignKey attribute ties the value to the NumberSerie table, and the label is taken
        /// from DCGroupText.
        /// </summary>
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(NumberSerie))]
        [Display(Name = "AutoNumber", ResourceType = typeof(DCGroupText))]
        public String AutoNumber
        {
            get { return _AutoNumber; }
            set
            {
                _AutoNumber = value;
                NotifyPropertyChanged("AutoNumber");
            }
        }

        /// <summary>
        /// Uses a fixed Display Name with no resource type, so this label is not localized.
        /// </summary>
        [Display(Name = "SQL Ident in RowId")]
        public Boolean SQLIdent
        {
            get { return _SQLIdent; }
            set
            {
                _SQLIdent = value;
                NotifyPropertyChanged("SQLIdent");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.Master), ResourceType = typeof(TableHeaderClientText))]
        public String MasterTable
        {
            get { return _MasterTable; }
            set
            {
                _MasterTable = value;
                NotifyPropertyChanged("MasterTable");
            }
        }

        [Display(Name = nameof(TableHeaderClientText.MandatoryMaster), ResourceType = typeof(TableHeaderClientText))]
        public Boolean MandatoryMaster
        {
            get { return _MandatoryMaster; }
            set
            {
                _MandatoryMaster = value;
                NotifyPropertyChanged("MandatoryMaster");
            }
        }

        /// <summary>
        /// An auto-property with no change notification, so replacing the collection does not
        /// refresh bindings on it.
        /// </summary>
        public IEnumerable<TableFieldsClient> Fields { get; set; }

        [Display(Name = nameof(TableHeaderClientText.SharedFromCompany), ResourceType = typeof(TableHeaderClientText))]
        public Int32 SharedFromCompanyId
        {
            get { return _SharedFromCompanyId; }
            set
            {
                _SharedFromCompanyId = value;
                NotifyPropertyChanged("SharedFromCompanyId");
            }
        }

        [AppEnum(EnumName = "TableBaseType")]
        [Display(Name = nameof(TableHeaderClientText.TableBaseType), ResourceType = typeof(TableHeaderClientText))]
        public string TableBaseType
        {
            // The getter shows _TableType as its TableBaseType text. The setter ignores null, and
            // converts the IndexOf result to byte and then to the TableBaseType enum, so the code
            // is stored in one byte.
            get { return AppEnums.TableBaseType.ToString((int)_TableType); }
            set
            {
                if (value == null)
                    return;
                _TableType = (Torlatec.DataModel.TableBaseType)(byte)AppEnums.TableBaseType.IndexOf(value);
                NotifyPropertyChanged("TableBaseType");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gives the object itself as calculated fields. JsonIgnore keeps it out of JSON
        /// serialization.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields => this;

        /// <summary>
        /// Looked up through Global for the current CompanyId on each read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef => Global.CompanyRef(CompanyId);
    }
}

/*
 * Editable client view of a user menu line, plus UserMenuLineSort, which orders lines by ascending
 * line number. Module and ModuleNode both edit the same _ModuleNode byte: Module as a number and
 * ModuleNode as a name from the Menus enum list. ControlType works the same way for _ControlType
 * against ControlTypes. Each setter raises PropertyChanged under its own property name, and only
 * ModuleNode and ControlType ignore null and skip unchanged values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    public class UserMenmiriRaText
    {
        public static string ModuleNode { get { return Localization.lookup("ModuleNode"); } }
        public static string RibbonMenu { get { return Localization.lookup("RibbonMenu"); } }
        public static string ChildNode { get { return Localization.lookup("ChildNode"); } }
        public static string LineNumber { get { return Localization.lookup("LineNumber"); } }
        public static string Prompt { get { return Localization.lookup("Prompt"); } }
        public static string ControlType { get { return Localization.lookup("ControlType"); } }
        public static string Control { get { return Localization.lookup("Control"); } }
        public static string Argument { get { return Localization.lookup("Argument"); } }
        public static string Disable { get { return Localization.lookup("Disable"); } }
        public static string MenuId { get { return Localization.lookup("MenuId"); } }
        public static string CompanyId { get { return Localization.lookup("CompanyId"); } }
        public static string OpenNewWindow { get { return Localization.lookup("OpenNewWindow"); } }
        public static string Expanded { get { return Localization.lookup("Expanded"); } }
    }

    public class UserMenuLineSort : System.Collections.IComparer, IComparer<UserMenu>
    {
        /// <summary>
        /// The non-generic overload casts and forwards. Passing anything that is not a UserMenu
        /// throws on the cast.
        /// </summary>
        public int Compare(object _x, object _y) { return Compare((UserMenu)_x, (UserMenu)_y); }

        public int Compare(UserMenu x, UserMenu y)
        {
            return x._LineNumber - y._LineNumber;
        }
    }

    public class UserMenmiriRa : UserMenu, INotifyPropertyChanged
    {
        [AppEnum(EnumName="Menus")]
        [Display(Name = "ModuleNode", ResourceType = typeof(UserMenmiriRaText))]
        public string ModuleNode { get { return AppEnums.Menus.ToString((int)_ModuleNode); } set { if (value == null) return; var v = (byte)AppEnums.Menus.IndexOf(value); if (v != _ModuleNode) { _ModuleNode = v; NotifyPropertyChanged("ModuleNode"); } } }
        /// <summary>
        /// The cast to byte wraps values above 255, so 257 is stored as 1. The setter notifies only
        /// "Module", even though ModuleNode reads the same field.
        /// </summary>
        public int Module { get { return _ModuleNode; } set { _ModuleNode = (byte)value; NotifyPropertyChanged("Module"); } }
        [StringLength(50)]
        [Display(Name = "RibbonMenu", ResourceType = typeof(UserMenmiriRaText))]
        public new string RibbonMenu { get { return _RibbonMenu; } set { _RibbonMenu = value; NotifyPropertyChanged("RibbonMenu"); } }
        [StringLength(50)]
        [Display(Name = "ChildNode", ResourceType = typeof(UserMenmiriRaText))]
        public new string ChildNode { get { return _ChildNode; } set { _ChildNode = value; NotifyPropertyChanged("ChildNode"); } }
        [Display(Name = "LineNumber", ResourceType = typeof(UserMenmiriRaText))]
        public new int LineNumber { get { return _LineNumber; } set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); } }
        [StringLength(50)]
        [Display(Name = "Prompt", ResourceType = typeof(UserMenmiriRaText))]
        public new string Prompt { get { return _Prompt; } set { _Prompt = value; NotifyPropertyChanged("Prompt"); } }
        [AppEnum(EnumName="ControlTypes")]
        [Display(Name = "ControlType", ResourceType = typeof(UserMenmiriRaText))]
        public string ControlType { get { return AppEnums.ControlTypes.ToString((int)_ControlType); } set { if (value == null) return; var v = (byte)AppEnums.ControlTypes.IndexOf(value); if (v != _ControlType) { _ControlType = v; NotifyPropertyChanged("ControlType"); } } }
        [StringLength(50)]
        [Display(Name = "Control", ResourceType = typeof(UserMenmiriRaText))]
        public new string Control { get { return _Control; } set { _Control = value; NotifyPropertyChanged("Control"); } }
        [StringLength(1000)]
        [Display(Name = "Argument", ResourceType = typeof(UserMenmiriRaText))]
        public new string Argument { get { return _Args; } set { _Args = value; NotifyPropertyChanged("Argument"); } }
        [Display(Name = "Disable", ResourceType = typeof(UserMenmiriRaText))]
        public new bool Disable { get { return _Disable; } set { _Disable = value; NotifyPropertyChanged("Disable"); } }
        [Display(Name = "MenuId", ResourceType = typeof(UserMenmiriRaText))]
        public new byte MenuId { get { return _MenuId; } set { _MenuId = value; NotifyPropertyChanged("MenuId"); } }
        [Display(Name = "CompanyId", ResourceType = typeof(UserMenmiriRaText))]
        public new int OpenInCompanyId { get { return _OpenInCompanyId; } set { _OpenInCompanyId = value; NotifyPropertyChanged("OpenInCompanyId"); } }
        [Display(Name = "OpenNewWindow", ResourceType = typeof(UserMenmiriRaText))]
        public new bool OpenNewWindow { get { return _OpenNewWindow; } set { _OpenNewWindow = value; NotifyPropertyChanged("OpenNewWindow"); } }
        [Display(Name = "Expanded", ResourceType = typeof(UserMenmiriRaText))]
        public bool Expanded { get { return _Expanded; } set { _Expanded = value; NotifyPropertyChanged("Expanded"); } }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        [JsonIgnore]
        public object CalculatedFields
        {
            // Returns the instance itself. JsonIgnore keeps this self-reference out of JSON
            // output.
            get { return this; }
        }
        [Reporting]
        public CompanyClient CompanyRef
        {
            // Resolves the owning company through the inherited CompanyId, which is separate from
            // OpenInCompanyId above.
            get { return Global.CompanyRef(CompanyId); }
        }
    }
}

/*
 * Editable client views of user profiles and their per-control lines. UserProfileClient wraps the
 * profile code, name and two flags. UserProfileControlClient links a profile code to a control id
 * with a rights byte. A control line can be edited either by id or by control name; both store
 * _Controlid and announce Controlid, ControlName and ControlHeader together, because the name and
 * header are derived from the id through UserControlPropertiesBase's ControlIdMap and ControlList.
 */
using System;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.User;
using Torlatec.Common;
using System.ComponentModel;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    public class UserProfileText
    {
        public static string Profile { get { return Localization.lookup("Profile"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Controlid { get { return Localization.lookup("Controlid"); } }
        public static string Rights { get { return Localization.lookup("UserRights"); } }
        public static string ExcludeList { get { return Localization.lookup("ExcludeList"); } }
        public static string Disable { get { return Localization.lookup("Disable"); } }
        public static string UserName { get { return Localization.lookup("UserName"); } }
        public static string LoginId { get { return Localization.lookup("LoginId"); } }
        public static string UserId { get { return Localization.lookup("UserId"); } }
        public static string Text { get { return Localization.lookup("Text"); } }
    }

    [ClientTable(LabelKey="Profiles")]
    public class UserProfileClient : UserProfile, INotifyPropertyChanged
    {

        #region Properties
        [Key]
        [Display(Name = "Profile", ResourceType = typeof(UserProfileText))]
        public new string Profile
        {
            get { return _Profile; }
            set { _Profile = value; NotifyPropertyChanged("Profile"); }
        }

        [Required]
        [Display(Name = "Name", ResourceType = typeof(UserProfileText))]
        public new string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        [Display(Name = "ExcludeList", ResourceType = typeof(UserProfileText))]
        public new bool ExcludeList
        {
            get { return _ExcludeList; }
            set { _ExcludeList = value; NotifyPropertyChanged("ExcludeList"); }
        }

        [Display(Name = "Disable", ResourceType = typeof(UserProfileText))]
        public new bool Disable
        {
            get { return _Disable; }
            set { _Disable = value; NotifyPropertyChanged("Disable"); }
        }

        #endregion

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
            get { return Global.CompanyRef(CompanyId); }
        }
    }
    [ClientTable(LabelKey = "ProfileLines")]
    public class UserProfileControlClient : UserProfileControl, INotifyPropertyChanged
    {


        #region Properties
        /// <summary>
        /// Key together with Controlid. The profile code must exist in the UserProfile table.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(UserProfile))]
        [Key]
        [Display(Name = "Profile", ResourceType = typeof(UserProfileText))]
        public new string Profile
        {
            get { return _Profile; }
            set { _Profile = value; NotifyPropertyChanged("Profile"); }
        }

        [Key]
        [Display(Name = "Controlid", ResourceType = typeof(UserProfileText))]
        public new int Controlid
        {
            get { return _Controlid; }
            // All three names are raised because ControlName and ControlHeader have no fields of
            // their own. Both are recomputed from _Controlid.
            set { _Controlid = value; NotifyPropertyChanged("Controlid"); NotifyPropertyChanged("ControlName"); NotifyPropertyChanged("ControlHeader"); }
        }

        [Display(Name = "Name", ResourceType = typeof(UserProfileText))]
        public string ControlName
        {
            get { return GetControlName(_Controlid); }
            // A null or unknown name stores id 0 and does not keep the previous id. The same three
            // notifications follow.
            set { var p = GetControl(value); _Controlid = p == null ? 0 : p.ControlId;  NotifyPropertyChanged("Controlid"); NotifyPropertyChanged("ControlName"); NotifyPropertyChanged("ControlHeader");}
        }

        [Display(Name = "Text", ResourceType = typeof(UserProfileText))]
        public string ControlHeader
        {
            get 
            {
                string text;
                // Goes from id to name through ControlIdMap, then from name to properties through
                // ControlList. A header appears only if both lookups succeed.
                var p = GetControl(ControlName);
                if (p == null)
                    return null;
                // DefaultHeader holds comma-separated localization keys. A null DefaultHeader
                // leaves header null, and the getter then returns null.
                var header = p.DefaultHeader?.Split(',');
                if (header != null && header.Length > 1)
                {
                    // If the first key ends in "obj" (any case), its caption is used as a format
                    // string that receives the second caption. Otherwise the two captions are
                    // joined with a space. Any keys after the second are ignored.
                    if (header[0].ToLower().EndsWith("obj"))
                        text = string.Format(Localization.lookup(header[0]), Localization.lookup(header[1]));
                    else
                        text = string.Format("{0} {1}", Localization.lookup(header[0]), Localization.lookup(header[1]));
                }
                else
                    text = header != null ? Localization.lookup(header[0]) : null;
                return text;
            }
        }

        private string GetControlName(int id)
        {
            UserControlPropertiesBase props = null;
            // TryGetValue leaves props null when the id is not in ControlIdMap, so an unknown id,
            // including 0, gives a null name.
            UserControlPropertiesBase.ControlIdMap.TryGetValue(id, out props);
            if (props == null)
                return null;
            return props.Control;
        }

        private UserControlPropertiesBase GetControl(string name)
        {
            UserControlPropertiesBase props = null;
            // A null name returns null before the ControlList lookup is attempted.
            if (name == null)
                return null;
            UserControlPropertiesBase.ControlList.TryGetValue(name, out props);
            return props;
        }


        [Display(Name = "Rights", ResourceType = typeof(UserProfileText))]
        public new byte Rights
        {
            get { return _Rights; }
            // Rights is stored and notified as a raw byte, with no check on its range.
            set { _Rights = value; NotifyPropertyChanged("Rights"); }
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        [Reporting]
        public UserProfileClient ProfileRef { get { return ClientHelper.GetRefClient<UserProfileClient>(CompanyId, typeof(UserProfile), _Profile); } }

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
            get { return Global.CompanyRef(CompanyId); }
        }
    }

}

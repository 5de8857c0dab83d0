/*
 * Wraps the AppIdent data record for client editing and display. Each public property reads or
 * writes an inherited backing field, and most setters then raise PropertyChanged with their own
 * name so bound views refresh. AppIndentClientText supplies the labels: each Display attribute
 * names one of its static properties, which DataAnnotations reads by that name, so a label
 * property has to keep the same name as the attribute's Name. Country and CountryName share one
 * byte field, so writing either one changes what the other returns.
 */
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Torlatec.API.System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Label source for AppIndentClient. Every property calls Localization.lookup with its key on
    /// each read, and nothing is cached.
    /// </summary>
    public class AppIndentClientText
    {
        public static string Comment { get { return Localization.lookup("Comment"); } }
        /// <summary>
        /// Built from the "Comment" key plus a suffix, so both comment fields share one
        /// translation. For example, a lookup result of "Comment" gives "Comment 2".
        /// </summary>
        public static string Comment2 { get { return Localization.lookup("Comment") + " 2"; } }
        public static string Blocked { get { return Localization.lookup("Blocked"); } }
        public static string NeedRights { get { return Localization.lookup("NeedRights"); } }
        public static string IgnoreLog { get { return Localization.lookup("IgnoreLog"); } }
        public static string AccessKey { get { return Localization.lookup("AccessKey"); } }
        public static string PrimaryKey { get { return Localization.lookup("PrimaryKey"); } }
        public static string Project { get { return Localization.lookup("Project"); } }
        public static string UserId { get { return Localization.lookup("UserId"); } }
        /// <summary>
        /// Here, and for ServerApp and ClientApp, the property name and the lookup key differ. The
        /// Display attribute uses the property name, while lookup gets "Public".
        /// </summary>
        public static string PublicSolution { get { return Localization.lookup("Public"); } }
        public static string ServerApp { get { return Localization.lookup("Server"); } }
        public static string ClientApp { get { return Localization.lookup("Client"); } }
        public static string Delay { get { return Localization.lookup("Delay"); } }
        public static string Trusted { get { return Localization.lookup("Trusted"); } }
    }

  public class AppIndentClient : Torlatec.DataModel.AppIdent, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// StringLength limits the comment to 50 characters for DataAnnotations validation; the
        /// setter itself stores any length.
        /// </summary>
        [StringLength(50)]
        [Display(Name = "Comment", ResourceType = typeof(AppIndentClientText))]
      public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }

        #endregion
        #region Properties

        [Display(Name = "Blocked", ResourceType = typeof(AppIndentClientText))]
      public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }

        #endregion
        #region Properties

        [Display(Name = "NeedRights", ResourceType = typeof(AppIndentClientText))]
      public bool NeedRights { get { return _NeedRights; } set { _NeedRights = value; NotifyPropertyChanged("NeedRights"); } }

        #endregion
        #region Properties

        [Display(Name = "IgnoreLog", ResourceType = typeof(AppIndentClientText))]
      public bool IgnoreLog { get { return _IgnoreLog; } set { _IgnoreLog = value; NotifyPropertyChanged("IgnoreLog"); } }

        #endregion
        #region Properties

        /// <summary>
        /// Read-only. It exposes the inherited _AccessKey as text through its ToString.
        /// </summary>
        [Display(Name = "AccessKey", ResourceType = typeof(AppIndentClientText))]
      public string AccessKey { get { return _AccessKey.ToString(); } }

        #endregion
        #region Properties

        /// <summary>
        /// Read-only aliases: PrimaryKey shows RowId, and Project below shows Pid from the base
        /// record.
        /// </summary>
        [Display(Name = "PrimaryKey", ResourceType = typeof(AppIndentClientText))]
      public int PrimaryKey { get { return RowId; } }

        #endregion
        #region Properties

        [Display(Name = "Project", ResourceType = typeof(AppIndentClientText))]
      public int Project { get { return Pid; } }

        #endregion
        #region Properties

        [Display(Name = "UserId", ResourceType = typeof(AppIndentClientText))]
      public int UserId { get { return _Uid; } set { _Uid = value; } }

        #endregion
        #region Properties

        [StringLength(50)]
        [Display(Name = "Comment2", ResourceType = typeof(AppIndentClientText))]
      public string Comment2 { get { return _Comment2; } set { _Comment2 = value; NotifyPropertyChanged("Comment2"); } }

        #endregion
        #region Properties

        /// <summary>
        /// Stored as a byte in _Country and cast to CountryCode on read. The setter raises both
        /// Country and CountryName because the name is derived from the same field. Labels here
        /// come from DCAccountText.
        /// </summary>
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
      public CountryCode Country { get { return (CountryCode)_Country; } set { _Country = (byte)value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); } }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
      public string CountryName
        {
          get
          {
              // Derived from the current Country on every read.
              return UtilFunctions.CountryName(this.Country);
          }
          set
          {
              // UtilFunctions.SetCountry turns the text, together with the current Country, back
              // into a country, and the result overwrites the shared byte field.
              _Country = (byte)UtilFunctions.SetCountry(value, this.Country);
              NotifyPropertyChanged("CountryName");
          }
      }
        #endregion
        #region Properties

        [Display(Name = "PublicSolution", ResourceType = typeof(AppIndentClientText))]
      public bool PublicSolution { get { return _PublicSolution; } set { _PublicSolution = value; NotifyPropertyChanged("PublicSolution"); } }

        #endregion
        #region Properties

        [Display(Name = "ServerApp", ResourceType = typeof(AppIndentClientText))]
      public bool ServerApp { get { return _ServerApp; } set { _ServerApp = value; NotifyPropertyChanged("ServerApp"); } }

        #endregion
        #region Properties

        [Display(Name = "ClientApp", ResourceType = typeof(AppIndentClientText))]
      public bool ClientApp { get { return _ClientApp; } set { _ClientApp = value; NotifyPropertyChanged("ClientApp"); } }

        #endregion
        #region Properties

        [Display(Name = "Delay", ResourceType = typeof(AppIndentClientText))]
      public bool Delay { get { return _Delay; } set { _Delay = value; NotifyPropertyChanged("Delay"); } }

        #endregion
        #region Properties

        [Display(Name = "Trusted", ResourceType = typeof(AppIndentClientText))]
      public bool Trusted { get { return _Trusted; } set { _Trusted = value; NotifyPropertyChanged("Trusted"); } }

        #endregion

        #region INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, or does nothing when no handler is attached.
        /// Setters call it after storing, so listeners read the new value.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

/*
 * Gives labelled, bindable views of a user's access to a company. CompanyAccessClientText resolves
 * header text, and CompanyUserAccessClient wraps the CompanyUserAccess base fields, adding a text
 * summary of the user's rights per company task.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using System.ComponentModel;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    public class CompanyAccessClientText
    {
        /// <summary>
        /// Each getter calls Localization.lookup on every read, so a Display label using this type
        /// shows whatever lookup returns at that moment.
        /// </summary>
        public static string UserId { get { return Torlatec.ClientTools.Localization.lookup("UserId"); } }
        public static string UserName { get { return Torlatec.ClientTools.Localization.lookup("UserName"); } }
        public static string UserLoginId { get { return Torlatec.ClientTools.Localization.lookup("LoginId"); } }
        public static string UserRights { get { return Torlatec.ClientTools.Localization.lookup("UserRights"); } }
    }

    public class CompanyUserAccessClient : CompanyUserAccess, INotifyPropertyChanged
    {
        /// <summary>
        /// Userid has no setter, so the id changes only through the base field and never raises
        /// PropertyChanged.
        /// </summary>
        [Display(Name = nameof(CompanyAccessClientText.UserId), ResourceType = typeof(CompanyAccessClientText))]
        public int Userid { get { return _Uid; } }
        [Display(Name = nameof(CompanyAccessClientText.UserName), ResourceType = typeof(CompanyAccessClientText))]
        public string UserName { get { return _Name; } set { _Name = value; NotifyPropertyChanged("UserName"); } }
        [Display(Name = nameof(CompanyAccessClientText.UserLoginId), ResourceType = typeof(CompanyAccessClientText))]
        public string UserLoginId { get { return _LoginId; } set { _LoginId = value; NotifyPropertyChanged("LoginId"); } }
        /// <summary>
        /// The summary is rebuilt from _Rights on every read, and no event announces a change to
        /// it.
        /// </summary>
        [Display(Name = nameof(CompanyAccessClientText.UserRights), ResourceType = typeof(CompanyAccessClientText))]
        public string UserTasks { get { return GenerateTaskString(); } }

        /// <summary>
        /// Walks the CompanyTasks values in the order Enum.GetValues returns them and appends one
        /// "task=level;" entry per value, with both parts rendered by AppEnums from int values. For
        /// two tasks the result has the shape "a=x;b=y;", always ending in ";". An enum with no
        /// values gives an empty string.
        /// </summary>
        public string GenerateTaskString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (Torlatec.Common.User.CompanyTasks Task in Enum.GetValues(typeof(Torlatec.Common.User.CompanyTasks)))
            {
                builder.Append(AppEnums.CompanyTasks.ToString((int)Task)); builder.Append("=");
                builder.Append(AppEnums.CompanyPermissions.ToString((int)Torlatec.Common.User.AccessLevel.Get(_Rights, Task))); builder.Append(";");
            }
            return builder.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}

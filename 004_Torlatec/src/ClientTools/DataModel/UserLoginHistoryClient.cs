/*
 * Presents login history records as read-only rows with localized column labels.
 * UserLoginHistoryDateSort orders them newest first, breaking ties by user id and then by origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class UserLoginHistoryClientText
    {
        /// <summary>
        /// The Origin label uses the "AppKeys" key.
        /// </summary>
        public static string Origin { get { return Localization.lookup("AppKeys"); } }
        public static string LoginTime { get { return Localization.lookup("LoginTime"); } }
        public static string UserName { get { return Localization.lookup("UserName"); } }
        public static string Mode { get { return Localization.lookup("Mode"); } }

        public static string Operation { get { return Localization.lookup("Operation"); } }
        public static string Duration { get { return Localization.lookup("Duration"); } }
        public static string ClientAPIVersion { get { return Localization.lookup("ClientAPIVersion"); } }
        public static string ToTime { get { return Localization.lookup("ToTime"); } }
        public static string RetVal { get { return Localization.lookup("RetVal"); } }
        public static string PcUser { get { return Localization.lookup("PcUser"); } }
        public static string Count { get { return Localization.lookup("Count"); } }
        public static string Size { get { return Localization.lookup("Size"); } }
    }
    public class UserLoginHistoryDateSort : IComparer<UserLoginHistoryClient>, IComparer
    {
        /// <summary>
        /// This non-generic overload lets the comparer serve APIs that take a plain IComparer. It
        /// casts both arguments, so anything other than UserLoginHistoryClient throws
        /// InvalidCastException.
        /// </summary>
        public int Compare(object x, object y){ return Compare((UserLoginHistoryClient)x, (UserLoginHistoryClient)y); }
        public int Compare(UserLoginHistoryClient x, UserLoginHistoryClient y)
        {
            // The arguments are swapped so that later logins sort first. At equal times, Uid 3
            // comes before Uid 7, and after that the lower origin comes first.
            int ret = DateTime.Compare(y._Login, x._Login);
            if (ret != 0)
                return ret;
            ret = x.Uid - y.Uid;
            if (ret != 0)
                return ret;
            return x._Origin - y._Origin;
        }
   }


    public class UserLoginHistoryClient : UserLogin
    {
        [Display(Name = "Origin", ResourceType = typeof(UserLoginHistoryClientText))]
        public Int16 Origin { get { return _Origin; } }
        [Display(Name = "LoginTime", ResourceType = typeof(UserLoginHistoryClientText))]
        public DateTime Login { get { return _Login.ToLocalTime(); } }
        [Display(Name = "UserName", ResourceType = typeof(UserLoginHistoryClientText))]
        public string UserName { get { return _UserName; } }
        [Display(Name = "Mode", ResourceType = typeof(UserLoginHistoryClientText))]
        public LoginType Mode { get { return _Mode; } }
        [Display(Name = "ClientAPIVersion", ResourceType = typeof(UserLoginHistoryClientText))]
        public int ClientAPIVersion { get { return _ClientAPIVersion; } }
        [Display(Name = "PcUser", ResourceType = typeof(UserLoginHistoryClientText))]
        public string PcUser { get { return _PcUser; } }
        [Display(Name = "Uid")]
        public int Uid { get { return _Uid; } }
   }
}

/*
 * Static properties return localized labels for name and code; each getter calls
 * Localization.lookup with its fixed key on every read, caching nothing.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Torlatec.ClientTools.Util;
using System.Collections.Concurrent;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class PrTypeText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Code { get { return Localization.lookup("Code"); } }
    }
}

/*
 * Holds the API consumer credentials and a base address. A file in the current working directory
 * can override that address.
 */
using System;
using System.IO;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source
{
    public static class Constants
    {
        public const string Key = "YOUR_CONSUMER_KEY";
        public const string Secret = "YOUR_CONSUMER_SECRET";
        public static string baseUrl = "";

        private const string AddressOverrideOvr = "AddressOverride.ovr";

        public static string BaseUrl
        {
            get
            {
                try
                {
                    string overridePath = Environment.CurrentDirectory;
                    // A backslash is added as the separator, which gives a Windows-style path.
                    overridePath = (overridePath.EndsWith("\\") ? overridePath : overridePath + "\\") + AddressOverrideOvr;
                    if (File.Exists(overridePath))
                    {
                        // The file text is returned as-is, with no trimming, so a trailing newline
                        // stays in the address.
                        return File.ReadAllText(overridePath);
                    }
                    return baseUrl;
                }
                catch
                {
                    // Any failure while checking or reading the file falls back to the field
                    // value.
                    return baseUrl;
                }
            }
        }
    }
}

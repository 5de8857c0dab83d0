namespace Torlatec.Common
{
    /// <summary>
    /// API version of the common library. It must equal Torlatec.Version.APIVersion, which the
    /// client checks at start.
    /// </summary>
    public static class APIVersion
    {
        public const int CurrentVersion = 88;

        public static int GetVersion()
        {
            return CurrentVersion;
        }
    }
}

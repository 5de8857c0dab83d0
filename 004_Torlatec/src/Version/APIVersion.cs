/*
 * Reports client API version 88 and accepts versions 56 through 88 inclusive.
 */
namespace Torlatec.Version
{
	public static class APIVersion
	{
		public const int CurrentVersion = 88;

		public static int GetVersion()
		{
			return CurrentVersion;
		}

		public static bool VersionSupported(int version)
		{
			return version >= 56 && version <= CurrentVersion;
		}
	}
}

namespace Torlatec.Common
{
    /// <summary>
    /// Settings of the logged in user. Flags travel beside the record, in the login reply and in
    /// UpdateUserPreference; the record itself follows only when the user has saved preferences.
    /// </summary>
    public class UserPreference : TorlatecStreamableEntity
    {
        public const int CLASSID = 2578;

        public long Flags;
        /// <summary>
        /// Set when a preference changed and is not sent yet; not streamed.
        /// </summary>
        public bool Updated;

        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
        }
    }
}

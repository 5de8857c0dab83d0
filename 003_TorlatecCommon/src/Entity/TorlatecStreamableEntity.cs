namespace Torlatec.Common
{
    /// <summary>
    /// An object that streams itself. saveFields writes the fields in the layout of SaveVersion and
    /// loadFields reads the layout of SavedWithVersion; both sides pick the version from the
    /// client API version with Version, and the stream carries it in front of the fields.
    /// </summary>
    public interface TorlatecStreamableEntity
    {
        int ClassId();
        int Version(int ClientAPIVersion);
        void saveFields(CustomWriter w, int SaveVersion);
        void loadFields(CustomReader r, int SavedWithVersion);
    }
}

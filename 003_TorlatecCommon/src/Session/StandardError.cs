/*
 * Carries one server error as three strings, which saveFields and loadFields handle in the same
 * order: message, inFunction, inProperty. Only version 1 is accepted, and any other saved version
 * goes to VersionException.Exit.
 */
namespace Torlatec.Common
{
    /// <summary>
    /// One error the server reports for the last call: the message and where it arose.
    /// </summary>
    public class StandardError : TorlatecStreamableEntity
    {
        public const int CLASSID = 2576;

        public string message;
        public string inFunction;
        public string inProperty;

        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(message);
            w.write(inFunction);
            w.write(inProperty);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The stream holds no field names, so this order must match saveFields exactly.
            message = r.readString();
            inFunction = r.readString();
            inProperty = r.readString();
        }
    }
}

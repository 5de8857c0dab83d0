/*
 * Streams a standard account as its number, name and type byte, writing and reading them in that
 * same order; only format 1 is accepted on load, and any other format throws.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    public class StandardGLAccount : TorlatecStreamableEntity
    {
        public string _Account;
        public string _Name;
        public byte _AccountType;
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 125; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Account, w);
            Streaming.writeString(_Name, w);
            // The type is a single raw byte, read back with readByte.
            w.write(_AccountType);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) throw new VersionException(this, SavedWithVersion);
            _Account = r.readString();
            _Name = r.readString();
            _AccountType = r.readByte();
        }
    }
}

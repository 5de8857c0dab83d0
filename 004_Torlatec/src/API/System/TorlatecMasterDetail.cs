/*
 * Streams one master entity followed by an array of detail entities; loading needs the reader's
 * client parameter to be a MasterDetailParm naming both element types.
 */
using System;
using System.Linq;
using Torlatec.Common;

namespace Torlatec.API.System
{
    class MasterDetailParm
    {
        internal Type MasterType;
        internal Type ChildType;
        internal object SaveParm;
    }

    public class TorlatecMasterDetail : TorlatecStreamableEntity
    {
        public const int CLASSID = 2573;

        public TorlatecStreamableEntity Master { get; set; }
        public TorlatecStreamableEntity[] Details { get; set; }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only saved version 1 is accepted; any other version goes to VersionException.Exit.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            var newClientParm = r.clientParm as MasterDetailParm;

            // Any other client parameter leaves Master and Details unset.
            if (newClientParm == null)
                return;

            // Nested reads get the inner parameter; afterwards whatever they left goes back into
            // SaveParm and the wrapper is restored.
            r.clientParm = newClientParm.SaveParm;

            Master = r.ToObject(newClientParm.MasterType);
            Details = r.ToArray(newClientParm.ChildType);

            newClientParm.SaveParm = r.clientParm;
            r.clientParm = newClientParm;
            return;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Master must precede Details to match the read order in loadFields.
            w.ToStream(Master);
            w.ToStream(Details, false);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return TorlatecMasterDetail.CLASSID;
        }
    }
}

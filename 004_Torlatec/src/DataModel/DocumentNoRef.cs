using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class DocumentNoRef : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// The company is taken from the master in SetMaster and from the reader on load. The
        /// CompanyId setter only takes a value while it is still zero.
        /// </summary>
        private int _CompanyId;
        public int _DocumentRef;
        private byte _Flags;

        // User code begin: Torlatec.Client.DataModel.DocumentNoRef.CS
        public bool MasterIsSet()
        {
            // A zero reference means no document has been linked yet.
            return _DocumentRef !=0;
        }
        // User code end

        public Type GetMaster()
        {
            return typeof(Document);
        }

        /// <summary>
        /// The company is copied from any master, but the document reference is set only when the
        /// master is a Document.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;

            // User code begin: Torlatec.Client.DataModel.DocumentNoRef.SetMaster
            Document m = MasterEntity as Document;
            if (m != null)
                _DocumentRef = m.RowId;
            // User code end
        }

        public bool _Attached
        {
            get { return ((_Flags & 1) != 0); }
            set { _Flags = (Byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }


        // User code begin: Torlatec.Client.DataModel.DocumentNoRef.CS

        // User code end

        public override bool Equals(Object obj)
        {
            // User code begin: Torlatec.Client.DataModel.DocumentNoRef.Equals
            DocumentNoRef x = (obj as DocumentNoRef);
            // Unlinked records (reference 0) are equal only to themselves, so several new unlinked
            // records can live in one set.
            if (x == null || x._DocumentRef == 0)
                return this == x;
            return _DocumentRef == x._DocumentRef;
            // User code end
        }
        public override int GetHashCode()
        {
            return _DocumentRef;
        }
        public Type BaseEntityType()
        {
            return typeof(DocumentNoRef);
        }
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 68;
        }

        /// <summary>
        /// Fixed layout after the number: a byte 15, the flags byte, a zero byte and a zero Int32.
        /// loadFields skips the same bytes, so both sides must change together.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // User code begin: Torlatec.Client.DataModel.DocumentNoRef.beforesave

            // User code end

            Streaming.writeNum(_DocumentRef, w);
            w.write((byte)15);
            w.write(_Flags);
            w.writeByte0();
            w.write(0);

            // User code begin: Torlatec.Client.DataModel.DocumentNoRef.aftersave
		
            // User code end
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Only version 1 exists. Any other version throws instead of misreading the stream.
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _DocumentRef = (Int32)r.readNum();
            r.readByte();
            _Flags = r.readByte();
            r.readByte();
            r.readInt32();

            // User code begin: Torlatec.Client.DataModel.DocumentNoRef.loadFields

            // User code end

            // User code begin: Torlatec.Client.DataModel.DocumentNoRef.afterloadfields

            // User code end

        }


        // User code begin: Torlatec.Client.DataModel.DocumentNoRef.CS

        public DocumentNoRef()
        {

        }

        // User code end 

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

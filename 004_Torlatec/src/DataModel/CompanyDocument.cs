/*
 * Holds one stored document file for a company: a usage kind kept as a byte, a file-extension type
 * and the raw file bytes. saveFields writes these three values in that order and loadFields reads
 * them back in the same order. The company id is not part of the streamed data; loadFields takes
 * it from the reader instead. Equality between two documents depends only on the usage kind.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class CompanyDocument : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        byte _UseFor;

        public FileextensionsTypes _Fileextension;

        public byte[] _Data;

        public Type BaseEntityType()
        {
            return typeof(Torlatec.DataModel.CompanyDocument);
        }

        public override bool Equals(object obj)
        {
            var cf = obj as CompanyDocument;
            if (cf != null)
                return _UseFor == cf._UseFor;
            return this == cf;
        }

        public override int GetHashCode()
        {
            return (_UseFor + 1) * _CompanyId;
        }

        #region Unistream

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 32;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_UseFor);
            w.write((byte)_Fileextension);
            StreamingManager.writeBytes(_Data, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            // The company id comes from the reader, because saveFields never writes it.
            _CompanyId = r.CompanyId;

            _UseFor = r.readByte();
            _Fileextension = (FileextensionsTypes)r.readByte();
            _Data = Streaming.readBytes(r);
        }
        #endregion

        #region Property Accessors
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                // The id can be set only while it is zero, so later assignments are ignored;
                // setting 5 and then 7 leaves 5.
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        public CompanyDocumentUse UseFor
        {
            get { return (CompanyDocumentUse)_UseFor; }
            set { _UseFor = (byte)value; }
        }
        #endregion   
    }
}

/*
 * Carries a document's row id, file extension, content type and text as a streamable entity, built
 * empty or copied from a Document. saveFields writes the id, extension, text and content in that
 * order, and loadFields reads them back in the same order. The content type is read only from
 * version 2 streams. Equality uses the row id when either side has a nonzero id, and reference
 * identity otherwise.
 */
using System;
using System.ComponentModel;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class DocumentEnvelope : TorlatecStreamableEntity
   {
        [Browsable(false)]
        int _RowId;
        public FileextensionsTypes _Fileextension;
        public ContentTypes _Content;
        public string _Text;

        public DocumentEnvelope()
        {
        }

        public DocumentEnvelope(Document doc)
        {
            _RowId = doc.RowId;
            _Fileextension = doc._Fileextension;
            _Content = doc._Content;
            _Text = doc._Text;
        }

       public int RowId { get { return _RowId; } set { _RowId = value; } }

       #region Equals
       public override bool Equals(object obj)
       {
           var envelope = obj as DocumentEnvelope;
           // An envelope with id 5 therefore differs from one with id 0; only when both ids are 0
           // does reference equality decide.
           if (envelope != null && (_RowId != 0 || envelope._RowId != 0))
               return _RowId == envelope._RowId;
           return this == envelope;
       }

       public override int GetHashCode()
       {
           return _RowId;
       }
       #endregion
         

        #region Entity Info

        public Type BaseEntityType()
        {
            return typeof(DocumentEnvelope);
        }

        public int Version(int ClientAPIVersion)
        {
            // Always version 2, so saveFields always writes the content byte.
            return 2;
        }

        public int ClassId()
        {
            return 166;
        }

        #endregion
        #region Row operations
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeByte((byte)_Fileextension);
            Streaming.writeString(_Text, w);
            w.writeByte((byte)_Content);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // loadFields will be called with version logic as it was on that version
            if (SavedWithVersion < 1 || SavedWithVersion > 2) 
                VersionException.Exit(this, SavedWithVersion);
            // Text is read with readString here, while saveFields writes it with
            // Streaming.writeString.
            _RowId = (int)r.readNum();
            _Fileextension = (FileextensionsTypes)r.readByte();
            _Text = r.readString();
            // Version 1 streams end after the text, so _Content keeps its prior value.
            if (SavedWithVersion>=2) 
                _Content = (ContentTypes)r.readByte();
       }
       #endregion
   }
}

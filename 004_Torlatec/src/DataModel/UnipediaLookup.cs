/*
 * Maps a control in a given language to a lookup keyword. Equals treats two lookups with the same
 * language and control as one. saveFields and loadFields stream the language, control and keyword
 * for format version 2, taking the company from the reader. _Page is neither streamed nor
 * compared.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class UnipediaLookup : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Variables
        #pragma warning disable 169
        public string _Page;
        int _CompanyId;
        public byte _Language;
        public string _Control;
        public string _Keyword;
#pragma warning restore 169
        #endregion
        #region Equals
        override public Boolean Equals(Object obj)
        {
            UnipediaLookup other = obj as UnipediaLookup;
            // Both controls must be non-null for the value comparison; otherwise only the same
            // instance is equal.
            if (other != null && other._Control != null && _Control != null)
                return this._Language == other._Language && this._Control == other._Control;
            return this == other;
        }
        public override int GetHashCode()
        {
            // Hashing only the control is enough, because equal lookups always share it. Lookups
            // in different languages with the same control share a hash but stay unequal.
            return Util.GetHashCode(_Control);
        }
        #endregion
        public Type BaseEntityType()
        {
            return typeof(UnipediaLookup);
        }

        #region Read Write
        public int Version(int ClientAPIVersion)
        {
            return 2;
        }

        public int ClassId()
        {
            return 317;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_Language);
            Streaming.writeString(_Control, w);
            Streaming.writeString(_Keyword, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 2 is accepted, matching what Version returns for every client.
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Language = r.readByte();
            _Control = r.readString(50);
            _Keyword = r.readString(50);
        }
        #endregion
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

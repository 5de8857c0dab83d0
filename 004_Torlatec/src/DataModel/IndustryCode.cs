/*
 * Holds one industry classification code and its name, keyed by a country byte and a row number,
 * and streams them in format version 1. RowId and KeyStr expose the row number and code through
 * the shared key interfaces. Notes and documents are always reported as absent, and setting them
 * has no effect.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    /// <summary>
    ///  Table <c>IndustryCode</c> hold Industry Classification codes
    ///  Industry codes according to a classification system such as DB07 (Denmark), WZ2008 (Germany) or one of the EU standards such as NACE Rev. 2.
    /// </summary>
    public class IndustryCode : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        #region Unisave generated code

        int _CompanyId;
        public byte _Country;
        public byte _RowNo;
        public string _Code, _Name;

        /// <summary>
        /// The setter casts to byte, so in an unchecked context a row id of 300 is stored as 44.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }
        public string KeyStr { get { return _Code; } set { _Code = value; } }
        public string PropertyOfKeyStr { get { return "Code"; } }
        public string KeyName { get { return _Name; } }
        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public Object Attachment { get; set; }

        public Type BaseEntityType() { return typeof(IndustryCode); }
        /// <summary>
        /// Equality needs a nonzero country on the argument and then compares both country and row
        /// number; otherwise == decides.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as IndustryCode;
            if (U != null && U._Country != 0)
                return _Country == U._Country && _RowNo == U._RowNo;
            return (this == U);
        }
        public override int GetHashCode()
        {
            // Shifts the country into the bits above 16 and keeps the row number in the low byte,
            // so country 2 with row 5 gives 131077.
            return (int)_Country << 16 | _RowNo;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.IndustryCode;  }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_Country);
            w.write(_RowNo);
            w.write(_Code);
            w.write(_Name);
        }
        /// <summary>
        /// Reads country, row number, code and name in the order saveFields writes them. The
        /// company comes from the reader, not from the stream.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Country = r.readByte();
            _RowNo = r.readByte();
            _Code = r.readString(10);
            _Name = r.readString(100);
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        #endregion    
    }
    
}

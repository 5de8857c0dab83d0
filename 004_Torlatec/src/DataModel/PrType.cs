/*
 * Holds a code-and-name record keyed by a short row number. saveFields writes the row number, code
 * and name, and loadFields reads them back in that order, passing the cached record's code and
 * name when the same row is already cached.
 */
using System;
using Torlatec.Common;
#nullable enable
namespace Torlatec.DataModel
{
    public class PrType : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        int _CompanyId;
        short _RowNo;
        public string _Code;
        public string _Name;

        public Type BaseEntityType() { return typeof(PrType); }

        /// <summary>
        /// Records compare by row number when either side's is nonzero; unsaved records (row 0) are
        /// equal only to themselves.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as PrType;
            if (other != null && (other._RowNo != 0 || _RowNo != 0))
                return _RowNo == other._RowNo;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return _RowNo; }

        /// <summary>
        /// The value is kept as a short, so it must fit in 16 bits.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value;  } }

        /// <summary>
        /// The code serves as the record's key string, matching the "Code" named by
        /// PropertyOfKeyStr.
        /// </summary>
        public string KeyStr { get { return _Code; } set { _Code = value; } }

        public string KeyName { get { return _Name; } }

        public string PropertyOfKeyStr { get { return "Code"; } }

        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object? Attachment { get; set; }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 106; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Code, w);
            Streaming.writeString(_Name, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            var cached = (PrType)Company.GetRecordFromCache(_CompanyId, typeof(PrType), _RowNo) ?? this;
            _Code = Streaming.readString(r, cached._Code, 10);
            _Name = Streaming.readString(r, cached._Name, 30);
        }

        /// <summary>
        /// Only the first nonzero assignment is kept.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

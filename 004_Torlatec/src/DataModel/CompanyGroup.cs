/*
 * Base for company setup rows that are keyed by a short row number and a name and carry an opaque
 * byte payload. Each subclass returns its own setup type from __SetupType, and that byte drives
 * equality, hashing, the class id and a check on load. saveFields writes the row number, setup
 * type, flags, name and the _Data blob in that order, and loadFields reads them back in the same
 * order. Subclasses must therefore fill _Data before calling the base save and parse it after the
 * base load.
 */
using Torlatec.Common;
using Torlatec.Common.Attributes;
using System;

namespace Torlatec.DataModel
{
    public abstract class CompanyGroup : TorlatecStreamableEntity
    {
        int _CompanyId;
        short _RowNo; // index and incremental
        public string _Name;
        protected internal byte[] _Data;
        protected internal byte _Flags;
        /// <summary>
        /// The setter narrows to short, so a value above 32767 wraps; 40000, for example, is stored
        /// as -25536.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }

        public string KeyStr 
        {
            get { return _Name;  }
            set { _Name = value; }
        }
        public string KeyName
        {
            get { return _Name; }
        }
        public string PropertyOfKeyStr
        {
            get { return "Name"; }
        }
        public DateTime UpdatedAt { get; set; }
        public bool HasNotes
        {
            set { }
            get { return false; }

        }
        public bool HasDocs
        {
            set { }
            get { return false; }
        }
        public object Attachment { get; set; }

        /// <summary>
        /// Bit 0 of _Flags; the setter clears that bit and ORs in the new value, leaving the other
        /// bits untouched.
        /// </summary>
        public bool _Default { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }

        public override bool Equals(object obj)
        {
            var other = obj as CompanyGroup;
            if (other != null)
            {
                // Once either side has a row number, rows match only on the same number and the
                // same setup type, so a debtor group and a creditor group with row 5 differ.
                if (other._RowNo != 0 || _RowNo != 0)
                    return (_RowNo == other._RowNo && __SetupType() == other.__SetupType());
            }
            return (this == other);
        }

        /// <summary>
        /// Row number times ClassId, so row 5 of setup type 2 hashes to 5 * 162 = 810, and every
        /// row numbered 0 hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowNo * ClassId();
        }

        /// <summary>
        /// Maps the client API version to a stream format version from 2 to 9, the range loadFields
        /// accepts. For example, 70 is below 81 and 77 but not below 68, which gives 7; version 4
        /// is never returned.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 81)
            {
                if (ClientAPIVersion < 77)
                {
                    if (ClientAPIVersion < 68)
                    {
                        if (ClientAPIVersion < 66)
                        {
                            if (ClientAPIVersion < 54)
                            {
                                if (ClientAPIVersion < 47)
                                    return 2;
                                else
                                    return 3;
                            }
                            else
                                return 5;
                        }
                        else
                            return 6;
                    }
                    else
                        return 7;
                }
                else
                    return 8;
            }
            else
                return 9;
        }

        public int ClassId()
        {
            // Setup type 0 gives 160, type 1 gives 161 and type 2 gives 162.
            return __SetupType() + 160;
        }

        public virtual void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(__SetupType());
            w.write(_Flags);
            w.write(_Name);
            Streaming.writeBytes(_Data, w);
        }

        public virtual void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 9)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);

            var SetupType = r.readByte();
            // A record written by another subclass carries a different setup type byte and is
            // rejected here rather than misread.
            if (SetupType != __SetupType())
                VersionException.Exit(this, SavedWithVersion);

            _Flags = r.readByte();
            _Name = Streaming.readString(r, _Name, 30);
            _Data = Streaming.readBytes(r);
        }

        public virtual byte __SetupType() { return 0; }
        /// <summary>
        /// Only the first non-zero assignment sticks; later sets are ignored while _CompanyId is
        /// non-zero.
        /// </summary>
        public int CompanyId { set { if (_CompanyId == 0) _CompanyId = value; } get { return _CompanyId; } }
    }

}

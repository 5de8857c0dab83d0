/*
 * One IP address that a company allows, held as an int with an optional comment and a disabled
 * flag. Stream version 1 holds only the address; version 2 adds the flags byte and the comment,
 * and clients below API 84 are sent version 1.
 */
using Torlatec.Common;
using Torlatec.Common.Attributes;
using System;

namespace Torlatec.DataModel
{
    public class CompanyIPRestriction : TorlatecBaseEntity
    {
        public int _CompanyId;

        public int _IPAddress;

        [SQLType(SQLColumnType.COMMENT)]
        public string _Comment;
        byte _Flags;

        public override bool Equals(object obj)
        {
            var other = obj as CompanyIPRestriction;
            // Compares by address only when the other side's address is non-zero; otherwise it
            // falls back to this == other.
            if (other != null && other._IPAddress != 0)
                return (_IPAddress == other._IPAddress);
            return (this == other);
        }

        public override int GetHashCode()
        {
            // The address itself serves as the hash, which agrees with Equals comparing addresses.
            return (_IPAddress);
        }

        public Type BaseEntityType()
        {
            return typeof(CompanyIPRestriction);
        }

        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
                return 1;
            return 2;
        }

        public int ClassId()
        {
            return 253;
        }

        /// <summary>
        /// Bit 0 of _Flags; it is saved and loaded only from version 2.
        /// </summary>
        public bool _Disabled { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_IPAddress);
            if (SaveVersion >= 2)
            {
                w.write(_Flags);
                w.write(_Comment);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are accepted, matching what Version returns.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _IPAddress = (int)r.readNum();
            if (SavedWithVersion >= 2)
            {
                _Flags = r.readByte();
                _Comment = Streaming.readString(r, _Comment, 100);
            }
        }

        public int CompanyId { set { if (_CompanyId == 0) _CompanyId = value;  } get { return _CompanyId; } }
    }
}

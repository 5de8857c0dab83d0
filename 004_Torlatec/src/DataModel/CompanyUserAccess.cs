/*
 * Holds one user's access record for a company and streams it through CustomWriter and
 * CustomReader. Module access is packed into the bits of _Flags. _IsRequest reads a set bit as
 * true, while every module property reads a cleared bit as true, so a zeroed _Flags grants all
 * modules. Version 2, chosen for client API 85 and above, appends the flags, the menu and a
 * combined role and server-user byte after the rights; version 1 ends at the rights. Equality and
 * hashing key on _Uid.
 */
using System;
using Torlatec.Common;
namespace Torlatec.DataModel
{
    public class CompanyUserAccess : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public string _LoginId;
        public string _Name;
        int _CompanyId;
        public int _Uid;
        public long _Rights;
        internal short _Flags;
        public byte _Menu;
        public byte _Role;
        public bool _ServerUser;

        /// <summary>
        /// Direct sense: bit 1 set means true.
        /// </summary>
        public bool _IsRequest
        {
            get { return (_Flags & 1) != 0; }
            set { _Flags = (short)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        /// <summary>
        /// Inverted sense: clearing bit 2 makes this true, and setting true clears it. The module
        /// properties below follow the same pattern, each on its own bit.
        /// </summary>
        public bool _Ledger
        {
            get { return (_Flags & 2) == 0; }
            set { _Flags = (short)((_Flags & ~2) | (value ? 0 : 2)); }
        }

        public bool _Debtor
        {
            get { return (_Flags & 4) == 0; }
            set { _Flags = (short)((_Flags & ~4) | (value ? 0 : 4)); }
        }

        public bool _Creditor
        {
            get { return (_Flags & 8) == 0; }
            set { _Flags = (short)((_Flags & ~8) | (value ? 0 : 8)); }
        }

        public bool _Inventory
        {
            get { return (_Flags & 16) == 0; }
            set { _Flags = (short)((_Flags & ~16) | (value ? 0 : 16)); }
        }

        public bool _Project
        {
            get { return (_Flags & 32) == 0; }
            set { _Flags = (short)((_Flags & ~32) | (value ? 0 : 32)); }
        }

        public bool _Company
        {
            get { return (_Flags & 128) == 0; }
            set { _Flags = (short)((_Flags & ~128) | (value ? 0 : 128)); }
        }

        public bool _Tools
        {
            get { return (_Flags & 256) == 0; }
            set { _Flags = (short)((_Flags & ~256) | (value ? 0 : 256)); }
        }

        public bool _Crm
        {
            get { return (_Flags & 512) == 0; }
            set { _Flags = (short)((_Flags & ~512) | (value ? 0 : 512)); }
        }

        public bool _Dashboard
        {
            get { return (_Flags & 1024) == 0; }
            set { _Flags = (short)((_Flags & ~1024) | (value ? 0 : 1024)); }
        }

        /// <summary>
        /// Two records compare by _Uid only when the other one has a nonzero _Uid. Otherwise the
        /// check falls back to base equality.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as CompanyUserAccess;
            if (other != null && other._Uid != 0)
                return _Uid == other._Uid;
            return base.Equals(obj);
        }

        /// <summary>
        /// Every record with _Uid 0 lands in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return _Uid;
        }

        public Type BaseEntityType() { return typeof(CompanyUserAccess); }
        /// <summary>
        /// A client at API 84 gets the version 1 layout without flags, menu and role. A client at
        /// API 85 gets version 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 85)
                return 1;
            return 2;
        }
        public int ClassId()
        {
            return 1112;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_Uid);
            w.write(_LoginId);
            w.write(_Name);
            w.writeNum(_Rights);
            if (SaveVersion >= 2)
            {
                w.writeNum(_Flags);
                w.write(_Menu);

                // Role and server user share one byte, with 0x40 marking a server user. For
                // example, role 3 on a server user is written as 0x43. loadFields keeps only the
                // low four bits as the role, so only roles 0 to 15 survive a round trip.
                byte b = _Role;
                if (_ServerUser)
                    b |= 0x40; /* _ServerUser */
                w.write(b);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layouts 1 and 2 are accepted.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the reader's context, not from the stream.
            _CompanyId = r.CompanyId;
            _Uid = (int)r.readNum();
            _LoginId = r.readString();
            _Name = r.readString();
            _Rights = r.readNum();
            // Version 1 data leaves flags, menu, role and server user at their current values.
            if (SavedWithVersion >= 2)
            {
                _Flags = (short)r.readNum();
                _Menu = r.readByte();
                byte b = r.readByte();
                // For example, a stored 0x43 gives role 3 and sets _ServerUser.
                _Role = (byte)(b & 0xf); /* get first 4 bits */
                _ServerUser = ((b & 0x40) != 0); /* 7th bit */
            }
        }
     
        /// <summary>
        /// Write-once: after a nonzero company is assigned, later sets are ignored.
        /// </summary>
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
    }
}

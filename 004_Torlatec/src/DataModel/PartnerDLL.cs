/*
 * PartnerDLL is a streamable record that carries a binary payload in _Data along with its name,
 * comment, type byte, load byte and two version numbers. It links to a master either by partner id
 * or by row id. SetMaster fills the link from a Partner or a UserPlugin, and MasterIsSet reports
 * whether either link is present. saveFields and loadFields share one field order, in which
 * versions 2 and 3 add blocks in the middle and _Data always comes last.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class PartnerDLL : TorlatecBaseEntity, Torlatec.Common.TorlatecStreamableEntity
    {
        public byte _LoadedDLL;
        public byte[] _Data;
        int _CompanyId;

        int _RowId;
        int _Pid;
        public DateTime _Updated;
        public string _Name;
        public string _Comment;
        public byte _DLLType; // distribution type
        public short _VersionDLL1;
        public short _VersionDLL2;

        byte _Flags;

        public bool MasterIsSet()
        {
            // True once either link is filled, so a new record with both at 0 has no master.
            return _Pid!=0 || _RowId!=0;
        }
        public Type GetMaster()
        {
            return typeof(Partner);
        }
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // A Partner supplies _Pid. Otherwise a UserPlugin supplies _RowId through Util.Value
            // on its PartnerDLLRowId, and any other entity leaves both links unchanged.
            Partner p = MasterEntity as Partner;
            if (p != null)
                _Pid = p.Pid;
            else
            {
                UserPlugin up = MasterEntity as UserPlugin;
                if (up != null)
                    _RowId = Torlatec.Common.Utility.Util.Value(up.PartnerDLLRowId);
            }
        }
        public bool _Disable
        {
            get { return (_Flags & 1) != 0; }
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        #region TorlatecBaseEntity interface
        public Type BaseEntityType() { return typeof(PartnerDLL); }

        public override bool Equals(object obj)
        {
            var other = obj as PartnerDLL;
            // Compared by _RowId when either side has one, so a saved row never equals an unsaved
            // one, and two unsaved rows match only by reference.
            return (other != null && (other._RowId != 0 || this._RowId != 0)) ? (this._RowId == other._RowId) : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion


        #region TorlatecStreamableEntity interface
        public int Version(int ClientAPIVersion)
        {
            // Example: client API 70 gets version 2, which has the comment block but not the load
            // and version block.
            if (ClientAPIVersion < 64) return 1;
            if (ClientAPIVersion < 81) return 2;
            return 3;
        }

        public int ClassId()
        {
            return 153;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeNum(_Pid);
            w.write(_Flags);
            w.write(_DLLType);
            StreamingManager.writeSmallDateTime(_Updated, w);
            Streaming.writeString(_Name, w);
            if (SaveVersion >= 2)
            {
                // Placeholder byte kept in the version 2 layout, which loadFields consumes with
                // readNum before the comment.
                w.writeByte0(); // old _Note fields
                Streaming.writeString(_Comment, w);
            }
            if (SaveVersion >= 3)         
            {
                w.write(_LoadedDLL);
                w.writeNum(_VersionDLL1);
                w.writeNum(_VersionDLL2);
            }          
            // _Data follows all version-gated blocks, so both sides must agree on the version
            // before reaching it.
            StreamingManager.writeBytes(_Data, w);
        }


        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            // The company id comes from the reader context and bypasses the set-once CompanyId
            // setter.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Pid = (int)r.readNum();
            _Flags = r.readByte();
            _DLLType = r.readByte();
            this._Updated = StreamingManager.readSmallDateTime(r);
            _Name = r.readString(50);
            if (SavedWithVersion >= 2)
            {
                r.readNum(); // skip old note fields
                _Comment = r.readString(200);
            }
            if (SavedWithVersion >= 3)
            {
                _LoadedDLL = r.readByte();
                _VersionDLL1 = (short)r.readNum();
                _VersionDLL2 = (short)r.readNum();               
            }
            _Data = StreamingManager.readBytes(r);
        }
        #endregion

        #region IRowIdKey interface

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } } // no update

        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public int Pid { get { return _Pid; } }
        #endregion
    }
}

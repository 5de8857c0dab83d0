/*
 * Holds a project budget header that belongs to a Project and is streamed in a fixed field order.
 * SetMaster takes the project key and company from the parent. Two booleans are packed into one
 * flags byte. saveFields writes, and loadFields reads, RowId, project, group, name, comment,
 * creation date, flags and revision in the same order, so the two methods must change together.
 * Equality and hashing go by RowId.
 */
using System;
using Torlatec.Common;
using static Torlatec.Script.parser;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class ProjectBudget : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        int _RowId;

        public String _Project;
        public String _Group;
        public String _Name;
        public String _Comment;
        public DateTime _Created;
        public byte _Revision;
        /// <summary>
        /// Bit 0x1 backs _Current and bit 0x2 backs _Blocked; the whole byte is streamed as it is.
        /// </summary>
        byte _Flags;

        #region GetMaster, SetMaster, ParentMaster

        /// <summary>
        /// The master counts as set only when a project key is present.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_Project); }

        public Type GetMaster()
        {
            return typeof(Project);
        }

        public void SetMaster(Common.TorlatecBaseEntity MasterEntity)
        {
            // The company is copied from any master, but only a Project master fills _Project; any
            // other master type leaves it unchanged.
            _CompanyId = MasterEntity.CompanyId;
            var lmet = MasterEntity as Project;
            if (lmet != null)
            {
                _Project = lmet._Number;
                return;
            }
        }
        #endregion

        #region _Current
        public bool _Current
        {
            get { return (_Flags & 0x1) != 0; }
            // The setter clears the bit, then ORs it back in when true, so other bits survive:
            // _Flags 0x2 with _Current = true gives 0x3.
            set { _Flags = (byte)((_Flags & ~0x1) | (value ? 0x1 : 0)); }
        }
        #endregion

        #region _Blocked
        public bool _Blocked
        {
            get { return (_Flags & 0x2) != 0; }
            set { _Flags = (byte)((_Flags & ~0x2) | (value ? 0x2 : 0)); }
        }
        #endregion

        #region BaseEntityType
        public Type BaseEntityType() { return typeof(ProjectBudget); }
        #endregion

        #region Equals && GetHashCode

        public override bool Equals(object obj)
        {
            ProjectBudget eq = obj as ProjectBudget;
            // When the other object's RowId is nonzero the RowIds decide; when it is zero, only
            // the same instance is equal.
            if (eq != null && eq._RowId != 0)
                return (_RowId == eq._RowId);
            return this == (object)eq;
        }

        /// <summary>
        /// Gets a unique HashCode for the dataobject, based Rowid
        /// </summary>
        public override int GetHashCode()
        {
            // All records whose RowId is still 0 share hash 0.
            return _RowId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The company can be set only while it is still 0; later assignments are ignored.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        [System.ComponentModel.Browsable(false)]
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        #endregion


        #region Write Methods

        public int Version(int ClientAPIVersion)
            {
                // Clients below API version 84 get stream version 1; all others get 2.
                if (ClientAPIVersion < 84) return 1;
                return 2;
        }
        

        public int ClassId() { return 116; }
        
        /// <summary>
        /// The write order here must match the read order in loadFields field for field.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            Streaming.writeString(_Project, w);
            Streaming.writeString(_Group, w);
            w.write(_Name);
            w.write(_Comment);
            Streaming.writeSmallDate(_Created, w);
            w.write(_Flags);
            w.write(_Revision);
        }
        #endregion

        #region Read Methods
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are accepted, and both are read with the same layout.
            if (SavedWithVersion > 2 || SavedWithVersion < 1)
                VersionException.Exit(this, SavedWithVersion);

            // The company comes from the reader, not from the stream.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Project = Streaming.ReadKeyStr(r, typeof(Project));
            _Group = Streaming.ReadKeyStr(r, typeof(ProjectBudgetGroup));
            // The name is read with a limit of 30 and the comment with a limit of 50, and the
            // current value is passed in.
            _Name = Streaming.readStringClientOrg(r, _Name, 30);
            _Comment = Streaming.readStringClientOrg(r, _Comment, 50);
            _Created = Streaming.readSmallDate(r);
            _Flags = r.readByte();
            _Revision = r.readByte();
        }
        #endregion
    }
}

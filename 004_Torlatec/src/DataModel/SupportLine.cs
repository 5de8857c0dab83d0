/*
 * Stores one message within a support ticket: its text, its creation time and a byte of
 * SupportDataFlags bits, tied to the ticket by _SupportRowId. SetMaster links a line to a
 * SupportTicket. Once a line has a row id, Equals and GetHashCode identify it by that id.
 * saveFields and loadFields stream the row id, ticket row id, time, flags and text in that order
 * for version 1.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [Flags]
    public enum SupportDataFlags { none = 0, HasAnswer = 1, HasAttachment = 2, NoSLALine = 4, InternalPostedListLine = 8, SMSSendt = 16 }
    public class SupportLine : TorlatecChildEntity, TorlatecStreamableEntity, IRowId
    {
        #region Variables
        #pragma warning disable 169
        int _RowId;
        int _SupportRowId;
        public string _Text;
        public DateTime _Created;
        public byte _Flags;
        #pragma warning restore 169
        #endregion
        /// <summary>
        /// Each setter clears its bit with 255 minus the bit, then ORs the bit back only for true;
        /// for example _Flags 3 with _Answer set false becomes 3 &amp; 254 = 2, leaving
        /// HasAttachment untouched.
        /// </summary>
        public bool _Answer { get { return (_Flags & (byte)SupportDataFlags.HasAnswer) != 0; } set { _Flags &= 255 - (byte)SupportDataFlags.HasAnswer; _Flags |= value ? (byte)SupportDataFlags.HasAnswer : (byte)0; } }
        public bool _HasAttachment { get { return (_Flags & (byte)SupportDataFlags.HasAttachment) != 0; } set { _Flags &= 255 - (byte)SupportDataFlags.HasAttachment; _Flags |= value ? (byte)SupportDataFlags.HasAttachment : (byte)0; } }
        public bool MasterIsSet()
        {
            return _SupportRowId != 0;
        }

        public Type GetMaster()
        {
            return typeof(SupportTicket);
        }

        /// <summary>
        /// Only a SupportTicket master is accepted, and the row id is reset to 0 so the line counts
        /// as new under that ticket. Any other master leaves both ids unchanged.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            SupportTicket m = MasterEntity as SupportTicket;
            if (m != null)
            {
                _SupportRowId = m.RowId;
                _RowId = 0;
            }
        }
        #region Equals
        override public Boolean Equals(Object obj)
        {
            SupportLine other = obj as SupportLine;
            if (other != null)
            {
                // As soon as either side has a row id, the ids alone decide, so a line with an id
                // never equals one without. Two lines without ids are equal only as the same
                // instance.
                if (other._RowId != 0 || _RowId != 0)
                    return _RowId == other._RowId;
            }
            return this == other;
        }
        public override int GetHashCode()
        {
            // Lines without a row id all hash to 0, which is consistent with Equals because those
            // lines compare by reference.
            return _RowId;
        }
        #endregion
        public Type BaseEntityType()
        {
            return typeof(SupportLine);
        }
        /// <summary>
        /// This company is neither streamed nor set by SetMaster or loadFields, so it keeps
        /// whatever a caller assigns.
        /// </summary>
        public int CompanyId { get; set; }

        #region Read Write
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 302;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            StreamingManager.writeNum(_SupportRowId, w);
            StreamingManager.writeSmallDateTime(_Created, w);
            w.write(_Flags);
            Streaming.writeString(_Text, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any saved version other than 1 raises VersionException before a single field is
            // read.
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            // Reads must mirror the order in saveFields exactly, since nothing in the stream
            // labels the fields.
            _RowId = (int)r.readNum();
            _SupportRowId = (int)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _Flags = r.readByte();
            _Text = r.readString(1000);
        }
        #endregion

        [Key]
        [AutoRefresh]
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        [AutoRefresh]
        public int SupportRowId { get { return _SupportRowId; } }
    }
}

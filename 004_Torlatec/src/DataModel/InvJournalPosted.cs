/*
 * Holds a posted journal record and streams it in a versioned binary format, where saveFields and
 * loadFields must write and read the same fields in the same order. Version picks the format from
 * the client API version, and format 2 adds _Voucher. The deletion time and name are streamed only
 * when a deleting user is set. Equality and the hash use the row id, and the company id can be
 * assigned only once.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class InvJournalPosted : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        private int _RowId;
        public int _JournalId;
        public string _NumberSerie;
        public int _Lines;
        public DateTime _Posted;
        public int _PostedByUser;
        public DateTime _DateMin;
        public DateTime _DateMax;
        public int _JournalPostedId;
        public int _Voucher;
        public string _Comment;
        public string _ReferenceName;
        public string _PostedBy;
        public int _DeletedByUser;
        public string _DeletedBy;
        public DateTime _Deleted;
        private int _ItemMin;
        private int _ItemMax;

        /// <summary>
        /// The setter works only while the id is still 0 and ignores later values; loadFields
        /// bypasses it by writing the field directly.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public Type BaseEntityType()
        {
            return typeof(InvJournalPosted);
        }
        /// <summary>
        /// Rows compare by RowId when either has a nonzero RowId. When both are 0 only the same
        /// instance is equal, and null or another type is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var q1 = obj as InvJournalPosted;
            if (q1 != null)
            {
                if (q1._RowId != 0 || _RowId != 0)
                    return _RowId == q1._RowId;
            }
            return (object)this == (object)q1;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        /// <summary>
        /// Clients below API version 77 get format 1, which leaves out _Voucher; every other client
        /// gets format 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
                return 1;
            return 2;
        }
        public int ClassId()
        {
            return 27;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            StreamingManager.writeNum(_JournalId, w);
            StreamingManager.writeNum(_Lines, w);
            StreamingManager.writeSmallDateTime(_Posted, w);
            StreamingManager.writeNum(_PostedByUser, w);
            Streaming.writeSmallDate(_DateMin, w);
            Streaming.writeSmallDate(_DateMax, w);
            StreamingManager.writeNum(_ItemMin, w);
            StreamingManager.writeNum(_ItemMax, w);
            Streaming.writeNum(_JournalPostedId, w);
            if (SaveVersion >= 2)
                Streaming.writeNum(_Voucher, w);
            Streaming.writeString(_Comment, w);
            Streaming.writeNum(_DeletedByUser, w);
            Streaming.writeString(_PostedBy, w);
            // loadFields tests the deleting user it has just read, so these two values must follow
            // that number and come only when it is nonzero.
            if (_DeletedByUser != 0)
            {
                StreamingManager.writeSmallDateTime(_Deleted, w);
                Streaming.writeString(_DeletedBy, w);
            }
            Streaming.writeString(_NumberSerie, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _JournalId = (int)r.readNum();
            var linesVal = (int)r.readNum();
            _Posted = StreamingManager.readSmallDateTime(r);
            _PostedByUser = (int)r.readNum();
            _DateMin = Streaming.readSmallDate(r);
            _DateMax = Streaming.readSmallDate(r);
            _ItemMin = (int)r.readNum();
            _ItemMax = (int)r.readNum();
            _JournalPostedId = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 2)
                _Voucher = Streaming.readNum32Null(r);
            _Comment = r.readString();
            _DeletedByUser = Streaming.readNum32Null(r);
            // When no name is stored, a nonzero posting user keeps the name already held by this
            // object; only a zero user clears it.
            var pb = r.readString();
            if (pb != null)
                _PostedBy = pb;
            else if (_PostedByUser == 0)
                _PostedBy = null;

            if (_DeletedByUser == 0)
            {
                _Deleted = DateTime.MinValue;
                _DeletedBy = null;
            }
            else
            {
                _Deleted = StreamingManager.readSmallDateTime(r);
                _DeletedBy = r.readString();
            }
            _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));

            // A negative stored count is reread as a 16-bit value, and above 65000 each extra unit
            // counts 1000 lines. For example -500 becomes 65036, giving 65000 + 36 * 1000 =
            // 101000, while -1000 becomes 64536 and is kept as is.
            if (linesVal < 0)
            {
                var lines = (ushort)linesVal;
                if (lines > 65000)
                    _Lines = 65000 + (lines - 65000) * 1000;
                else
                    _Lines = lines;
            }
            else
                _Lines = linesVal;
        }
    }
}

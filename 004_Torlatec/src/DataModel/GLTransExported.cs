/*
 * Records one export of ledger transactions over a date range: the line count, the highest posted
 * journal id, who exported it and when, and optional supplement details. Identity rests on _ToDate
 * rather than a row id. The supplement block is streamed only when _LastSupplement has a value, so
 * saveFields and loadFields must test it the same way.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class GLTransExported: TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        public DateTime _ToDate;
        public DateTime _FromDate;
        public int _Lines;
        public int _MaxJournalPostedId;
        public int _ExportedBy;
        public int _SuppLines;
        public int _SuppJournalPostedId;
        public int _SupplementBy;
        public DateTime _Exported;
        public DateTime _LastSupplement;
        public string _ExportedByUser;
        public string _SupplementByUser;
        public string _Comment;

        /// <summary>
        /// Only the company id is taken from the master, which must not be null.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
        }

        public Type BaseEntityType() { return typeof(GLTransExported); }
        /// <summary>
        /// End dates are compared when the other record has one or this record has none. Example:
        /// two records without a date compare equal. A record with a date against one without falls
        /// back to reference equality.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var exported = obj as GLTransExported;
            if (exported != null && (Streaming.HasValue(exported._ToDate) || !Streaming.HasValue(_ToDate)))
                return _ToDate == exported._ToDate;
            return this == exported;
        }
        public override int GetHashCode() { return Util.GetHashCode(_ToDate); }

        public int Version(int ClientAPIVersion) { return 1; }

        public int ClassId() { return 252; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeSmallDate(_ToDate);
            w.writeSmallDate(_FromDate);
            w.writeNum(_Lines);
            w.writeNum(_MaxJournalPostedId);
            w.writeSmallDateTime(_Exported);
            w.writeString(_Comment);
            w.writeNum(_ExportedBy);
            w.writeString(_ExportedByUser);
            w.writeSmallDateTime(_LastSupplement);
            // _LastSupplement itself is always written, so loadFields can read it first and decide
            // whether the four supplement fields follow.
            if (Streaming.HasValue(_LastSupplement))
            {
                w.writeNum(_SuppLines);
                w.writeNum(_SupplementBy);
                w.writeNum(_SuppJournalPostedId);
                w.writeString(_SupplementByUser);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _ToDate = r.readSmallDate();
            _FromDate = r.readSmallDate();
            _Lines = (int)r.readNum();
            _MaxJournalPostedId = (int)r.readNum();
            _Exported = r.readSmallDateTime();
            // The comment is read with a 50-character limit, while the user names are read with no
            // length argument.
            _Comment = r.readString(50);
            _ExportedBy = (int)r.readNum();
            _ExportedByUser = r.readString();
            _LastSupplement = r.readSmallDateTimeNull();
            if (Streaming.HasValue(_LastSupplement))
            {
                _SuppLines = (int)r.readNum();
                _SupplementBy = (int)r.readNum();
                _SuppJournalPostedId = (int)r.readNum();
                _SupplementByUser = r.readString();
            }
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

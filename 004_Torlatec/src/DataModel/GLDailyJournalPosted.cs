/*
 * Holds one posted journal summary row and streams it through CustomWriter and CustomReader in a
 * version-dependent layout. saveFields writes every field in a fixed order, and with version 2 it
 * first writes a presence mask with all bits set. loadFields reads that mask, or assumes all bits
 * for version 1. For each bit it either reads the field from the stream or copies it from the row
 * the reader last loaded, taken from r.clientParm. Both methods store this row in clientParm, so
 * consecutive rows on one reader or writer must be processed in order.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Immutable table. Overview of posted transactions.
    /// </summary>
    public partial class GLDailyJournalPosted : IRowId, TorlatecBaseEntity
    {
        #region ClientPrvMembers
        private int _CompanyId;
        private int _RowId;
        public int _ReferenceId;
        public string _NumberSerie;
        public int _ExternalNumber;
        public int _Lines;
        public DateTime _Posted;
        public int _PostedByUser;
        public byte _Reference;
        /// <summary>
        /// On load _DateMax falls back to this row's own _DateMin, not the previous row's, when
        /// mask bit 2 is clear.
        /// </summary>
        public DateTime _DateMin, _DateMax;
        public int _Voucher, _InvoiceNumber;
        public string _Comment;
        public string _ReferenceName;
        public string _PostedBy;
        public int _DeletedByUser;
        public string _DeletedBy;
        public DateTime _Deleted;

        #endregion

        #region RelationsEnum
        /// <summary>
        /// Typed view over the raw _Reference byte; both directions are plain casts with no range
        /// check.
        /// </summary>
        public GLDailyJournalPostedReference _ReferenceType
        {
            get { return (GLDailyJournalPostedReference)_Reference; }
            set { _Reference = (byte)value; }
        }
        #endregion

        #region getTypeMethods
        public System.Type BaseEntityType()
        {
            return typeof(GLDailyJournalPosted);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Rows compare by _RowId once either side has one; two rows that both have _RowId 0 fall
        /// back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as GLDailyJournalPosted;
            if (o != null && (o._RowId != 0 || this._RowId != 0))
                return (_RowId == o._RowId);
            return base.Equals(obj);
        }
        /// <summary>
        /// Equal rows always share a _RowId, so this agrees with Equals; every row with _RowId 0
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion

        #region TorlatecStreamableInterfaceMembers
        
        /// <summary>
        /// Clients below API 88 get layout 1, which has no presence mask; API 88 and up get layout
        /// 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 88 ? 1 : 2;
        }

        public int ClassId()
        {
            return 48;
        }

        /// <summary>
        /// The write order here must match the read order in loadFields field for field, including
        /// the conditional deletion block and reference slot.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            var ut = (w.clientParm as GLDailyJournalPosted);
            w.clientParm = this;
            if (SaveVersion == 2)
                w.writeNum(2047);
            w.writeNum(_RowId);

            w.writeNum(_ReferenceId);
            Streaming.writeNum(_ExternalNumber, w);
            w.writeNum(_Lines);
            StreamingManager.writeSmallDateTime(_Posted, w);
            w.writeNum(_PostedByUser);
            Streaming.writeSmallDate(_DateMin, w);
            Streaming.writeSmallDate(_DateMax, w);
            Streaming.writeNum(_Voucher, w);
            Streaming.writeNum(_InvoiceNumber, w);
            w.write(_Comment);
            w.writeByte(_Reference);

            Streaming.writeNum(_DeletedByUser, w);
            Streaming.writeString(_PostedBy, w);
            // The deletion time and name are only written when a deleting user is set; loadFields
            // tests the same condition before reading them.
            if (_DeletedByUser != 0)
            {
                StreamingManager.writeSmallDateTime(_Deleted, w);
                w.write(_DeletedBy);
            }
            // These are exactly the reference codes for which loadFields reads a key name in this
            // slot; a zero byte is written there.
            if (_Reference>=1 && _Reference<=4 || _Reference==6 || _Reference==9 || _Reference==12)
                w.writeByte0();
            Streaming.writeString(_NumberSerie, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            var ut = (r.clientParm as GLDailyJournalPosted);
            r.clientParm = this;
            // pl is the presence mask; l is the raw line count, decoded at the end.
            int pl, l;
            if (SavedWithVersion == 2)
                pl = (int)r.readNum();
            else if (SavedWithVersion==1)
                pl = 2047;
            else
            {
                // After Exit returns, pl = 0 keeps pl definitely assigned, so every masked field
                // is copied from the previous row.
                VersionException.Exit(this, SavedWithVersion);
                pl = 0;
            }
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();

            // Bit 256 governs three fields together: _ReferenceId, _Reference and _ReferenceName.
            if ((pl&256)!=0)
                _ReferenceId = (int)r.readNum();
            else
                _ReferenceId = ut._ReferenceId;
            // When bit 32 is clear, _ExternalNumber is left as it was, not copied from the
            // previous row; the same holds for bits 1, 4, 8 and 16 below.
            if ((pl & 32) != 0)
                _ExternalNumber = Torlatec.DataModel.Streaming.readNum32Null(r);
            // The line count is always in the stream whatever the mask says.
            l = (int)r.readNum();
            if ((pl & 128) != 0)
                _Posted = StreamingManager.readSmallDateTime(r);
            else
                _Posted = ut._Posted;
            // Bit 64 covers both _PostedByUser and _PostedBy.
            if ((pl & 64) != 0)
                _PostedByUser = (int)r.readNum();
            else
                _PostedByUser = ut._PostedByUser;
            if ((pl & 1024) != 0)
                _DateMin = Streaming.readSmallDate(r);
            else
                _DateMin = ut._DateMin;
            if ((pl & 2) != 0)
                _DateMax = Streaming.readSmallDate(r);
            else
                _DateMax = _DateMin;
            if ((pl & 1) != 0)
                _Voucher = Torlatec.DataModel.Streaming.readNum32Null(r);
            if ((pl & 4) != 0)
                _InvoiceNumber = Torlatec.DataModel.Streaming.readNum32Null(r);
            if ((pl & 8) != 0)
                _Comment = (string)r.readString((ut == null) ? null : ut._Comment);
            if ((pl & 256) != 0)
                _Reference = (byte)r.readByte();
            else
                _Reference = ut._Reference;
            if ((pl & 16)!=0)
                _DeletedByUser = Streaming.readNum32Null(r);
            if ((pl & 64) != 0)
                _PostedBy = (string)r.readString();
            else
                _PostedBy = ut._PostedBy;
            if (_DeletedByUser != 0)
            {
                _Deleted = StreamingManager.readSmallDateTime(r);
                // _PostedBy, just read, is passed to readString when reading the deleting user's
                // name.
                _DeletedBy = (String)r.readString(_PostedBy);
            }
            // The reference code picks which entity type the key name is read as. For example,
            // _Reference 3 reads a Creditor key. Codes outside the listed set give a null name.
            if ((pl & 256) != 0)
            {
                if (_Reference >= 1 && _Reference <= 4 || _Reference == 6 || _Reference == 9 || _Reference == 12)
                {
                    switch (_Reference)
                    {
                        case 1: _ReferenceName = Streaming.ReadKeyStr(r, typeof(GLDailyJournal)); break;
                        case 2: _ReferenceName = Streaming.ReadKeyStr(r, typeof(Debtor)); break;
                        case 3: _ReferenceName = Streaming.ReadKeyStr(r, typeof(Creditor)); break;
                        case 4: _ReferenceName = Streaming.ReadKeyStr(r, typeof(GLClosingSheet)); break;
                        case 6: _ReferenceName = Streaming.ReadKeyStr(r, typeof(PrJournal)); break;
                        case 9: _ReferenceName = Streaming.ReadKeyStr(r, typeof(Employee)); break;
                        case 12: _ReferenceName = Streaming.ReadKeyStr(r, typeof(Project)); break;
                    }
                }
                else _ReferenceName = null;
            }
            else
                _ReferenceName = ut._ReferenceName;
            if ((pl & 512) != 0)
                _NumberSerie = Torlatec.DataModel.Streaming.ReadKeyStr(r,typeof(NumberSerie));
            else
                _NumberSerie = ut._NumberSerie;
            // A negative count is reinterpreted as its low 16 bits, unsigned. Values above 65000
            // are expanded by 1000 per step. For example, l = -500 gives 65036, so _Lines = 65000
            // + 36 × 1000 = 101000. l = -1000 gives 64536, which is kept as is.
            if (l >= 0)
                _Lines = l;
            else
            {
                var lp = (ushort)l;
                if (lp > 65000)
                    _Lines = 65000 + ((lp - 65000) * 1000);
                else
                    _Lines = lp;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter only takes effect while _CompanyId is 0, so the first non-zero company
        /// sticks.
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
        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                this._RowId = value;
            }
        }
        #endregion
    }
}

/*
 * Holds one posted project journal record and converts it to and from a versioned binary stream.
 * saveFields writes the fields in a fixed order and loadFields reads them back in that same order,
 * so the two methods must be changed together. The deletion time and deleter name are present only
 * when a deleting user is set, and the reference type byte only from stream version 2. Equality
 * and hashing rest on the row id, and the company id comes from the reader during load rather than
 * from the stream.
 */
namespace Torlatec.DataModel
{
    public class PrJournalPosted : Torlatec.Common.TorlatecBaseEntity, Torlatec.Common.TorlatecStreamableEntity
    {
        private int _CompanyId;
        private int _RowId;
        public Torlatec.DataModel.ProjectPostedJournalType _Reference;
        public string _ReferenceId;
        public string _NumberSerie;
        public int _GLJournalPostedId;
        public short _Lines;
        public System.DateTime _Posted;
        public int _PostedByUser;
        public System.DateTime _DateMin;
        public System.DateTime _DateMax;
        public int _Voucher;
        public string _Comment;
        public string _PostedBy;
        public int _DeletedByUser;
        public string _DeletedBy;
        public System.DateTime _Deleted;
        #pragma warning disable CS1591
        public System.Type BaseEntityType()
        {
            return typeof(Torlatec.DataModel.PrJournalPosted);
        }
        
        /// <summary>
        /// Two records are equal when their row ids match, as long as at least one id is nonzero.
        /// When both ids are 0, the comparison falls back to the base class.
        /// </summary>
        public override bool Equals(object obj)
        {
            PrJournalPosted other = obj as PrJournalPosted;
            if (((other != null) && ((other._RowId != 0) || (this._RowId != 0))))
            {
                return (this._RowId == other._RowId);
            }
            return base.Equals(obj);
        }
        
        public override int GetHashCode()
        {
            // Uses the row id as the hash, which agrees with Equals for saved rows. All records
            // whose row id is 0 share the hash 0.
            return this._RowId;
        }
        
        /// <summary>
        /// Picks the stream layout for a client. A client API of 80 or lower gets version 1, which
        /// has no reference type byte, and 81 or higher gets version 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if ((ClientAPIVersion < 81))
            {
                return 1;
            }
            return 2;
        }
        
        public int ClassId()
        {
            return 115;
        }
        
        /// <summary>
        /// Writes no company id, because loadFields takes that from the reader. Every write here
        /// must stay in step with the matching read in loadFields.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            ((Torlatec.Common.Unistream)(w)).writeNum(_RowId);
            ((Torlatec.Common.Unistream)(w)).writeNum(_Lines);
            Torlatec.Common.StreamingManager.writeSmallDateTime(this._Posted, w);
            ((Torlatec.Common.Unistream)(w)).writeNum(_PostedByUser);
            Torlatec.DataModel.Streaming.writeSmallDate(this._DateMin, w);
            Torlatec.DataModel.Streaming.writeSmallDate(this._DateMax, w);
            Torlatec.DataModel.Streaming.writeNum(this._GLJournalPostedId, w);
            Torlatec.DataModel.Streaming.writeNum(this._Voucher, w);
            Torlatec.DataModel.Streaming.writeString(this._Comment, w);
            Torlatec.DataModel.Streaming.writeNum(this._DeletedByUser, w);
            Torlatec.DataModel.Streaming.writeString(this._PostedBy, w);
            // loadFields makes the same test on the _DeletedByUser it has just read, so a reader
            // skips these two fields whenever the writer skipped them.
            if ((_DeletedByUser != 0))
            {
                Torlatec.Common.StreamingManager.writeSmallDateTime(this._Deleted, w);
                Torlatec.DataModel.Streaming.writeString(this._DeletedBy, w);
            }
            if ((SaveVersion >= 2))
            {
                ((Torlatec.Common.Unistream)(w)).write(((byte)(this._Reference)));
            }
            // These two strings are written in every version, after the optional reference type
            // byte.
            Torlatec.DataModel.Streaming.writeString(this._ReferenceId, w);
            Torlatec.DataModel.Streaming.writeString(this._NumberSerie, w);
        }
        
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are accepted. Any other version goes to VersionException.Exit
            // before a single field is read.
            if (((SavedWithVersion < 1) 
                        || (SavedWithVersion > 2)))
            {
                Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
            }
            // The company id is taken from the reader, not from the stream.
            _CompanyId = ((Torlatec.Common.Unistream)(r)).CompanyId;
            _RowId = ((int)(((Torlatec.Common.Unistream)(r)).readNum()));
            _Lines = ((short)(((Torlatec.Common.Unistream)(r)).readNum()));
            this._Posted = Torlatec.Common.StreamingManager.readSmallDateTime(r);
            _PostedByUser = ((int)(((Torlatec.Common.Unistream)(r)).readNum()));
            this._DateMin = Torlatec.DataModel.Streaming.readSmallDate(r);
            this._DateMax = Torlatec.DataModel.Streaming.readSmallDate(r);
            this._GLJournalPostedId = Torlatec.DataModel.Streaming.readNum32Null(r);
            this._Voucher = Torlatec.DataModel.Streaming.readNum32Null(r);
            this._Comment = ((Torlatec.Common.Unistream)(r)).readString();
            this._DeletedByUser = Torlatec.DataModel.Streaming.readNum32Null(r);
            // A non-null name from the stream is always used. A null name clears _PostedBy only
            // when no posting user is set; otherwise _PostedBy keeps its previous value.
            string tmpPostedBy = ((Torlatec.Common.Unistream)(r)).readString();
            if ((tmpPostedBy != null))
            {
                this._PostedBy = tmpPostedBy;
            }
            else
            {
                if ((_PostedByUser == 0))
                {
                    this._PostedBy = null;
                }
            }
            if ((_DeletedByUser != 0))
            {
                this._Deleted = Torlatec.Common.StreamingManager.readSmallDateTime(r);
                this._DeletedBy = ((Torlatec.Common.Unistream)(r)).readString();
            }
            // Version 1 streams carry no Reference byte, so _Reference keeps its prior value;
            // saveFields writes it only when SaveVersion is 2 or above, which matches Version
            // returning 2 for client API 81 and above.
            if ((SavedWithVersion >= 2))
            {
                this._Reference = ((Torlatec.DataModel.ProjectPostedJournalType)(((Torlatec.Common.Unistream)(r)).readByte()));
            }
            this._ReferenceId = ((Torlatec.Common.Unistream)(r)).readString(this._ReferenceId);
            this._NumberSerie = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.NumberSerie));
        }
        public int CompanyId
        {
            get
            {
                return this._CompanyId;
            }
            set
            {
                // The company id can be set only once, while it is still 0. Any later assignment
                // is ignored.
                if ((_CompanyId == 0))
                {
                    _CompanyId = value;
                }
            }
        }
        
        public int RowId
        {
            get
            {
                return this._RowId;
            }
            set
            {
                // Setting the row id has no guard, and a new value changes the results of Equals
                // and GetHashCode.
                _RowId = value;
            }
        }
        #pragma warning restore CS1591
    }
}

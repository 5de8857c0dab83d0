/*
 * Holds one claim batch for a company: its due dates, batch number, description, bank account,
 * time sent to the bank and creator. It streams these in binary form. saveFields and loadFields
 * share one field order, and loadFields accepts only version 1. Equality and hashing work on the
 * row id, with reference identity when both ids are zero.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Attributes;

namespace Torlatec.DataModel
{
    [Serializable]
    public class IOBSClaimBatch : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId; public int CompanyId { get { return _CompanyId; } }
        int _RowId; public int RowId { get { return _RowId; } }

        public DateTime _DueDate;
    public DateTime _FinalDueDate;
    public string _BatchNumber;
    public string _Description;
    public DateTime _DateAndTimeSentToBank;
        /// <summary>
        /// The bank account and creator fields are private, with no accessor in this class, so they
        /// leave it only through the stream.
        /// </summary>
        string _BankAccount;
        int _CreatedBy;
        public Type BaseEntityType() { return (typeof(IOBSClaimBatch)); }
        /// <summary>
        /// Non-zero row ids decide equality; when both ids are zero, only the same instance is
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            IOBSClaimBatch m = (obj as IOBSClaimBatch);
            if (m != null && (_RowId != 0 || m._RowId != 0))
            {
                return (_RowId == m._RowId);
            }
            else
            {
                return ((object) this == (object) m);
            }
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 353; }
        /// <summary>
        /// Stream order is row id, due date, bank account, batch number, final due date,
        /// description, time sent and creator. loadFields reads the same sequence.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Torlatec.Common.StreamingManager.writeNum(_RowId, w);
            Torlatec.Common.Streaming.writeSmallDate(_DueDate, w);
            Torlatec.Common.StreamingManager.writeString(_BankAccount, w);
            Torlatec.Common.StreamingManager.writeString(_BatchNumber, w);
            Torlatec.Common.Streaming.writeSmallDate(_FinalDueDate, w);
            Torlatec.Common.StreamingManager.writeString(_Description, w);
            Torlatec.Common.Streaming.writeSmallDateTime(_DateAndTimeSentToBank, w);
            Torlatec.Common.StreamingManager.writeNum(_CreatedBy, w);

        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)Torlatec.Common.StreamingManager.readNum(r);
            // The due date uses the plain small-date reader, while the final due date and the time
            // sent use the Null variants.
            _DueDate = Torlatec.Common.Streaming.readSmallDate(r);
            _BankAccount = Torlatec.Common.StreamingManager.readString(r);
            _BatchNumber = Torlatec.Common.StreamingManager.readString(r);
            _FinalDueDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _Description = Torlatec.Common.StreamingManager.readString(r);
            _DateAndTimeSentToBank = Torlatec.Common.Streaming.readSmallDateTimeNull(r);
            _CreatedBy = (int)Torlatec.Common.StreamingManager.readNum(r);
           
        }
    }
}

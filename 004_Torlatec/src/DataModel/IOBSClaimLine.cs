/*
 * Holds one line of a claim batch as a child entity. The parent batch's row id, kept in
 * _ClaimNumber, together with a line number identifies the line. SetMaster links a new line to its
 * batch. saveFields and loadFields stream the parent id, line number, voucher, remaining amount,
 * dates, invoice and transaction type in one shared order, after a version-1 check.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Attributes;

namespace Torlatec.DataModel
{
    [Serializable]
    public class IOBSClaimLine : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId; public int CompanyId { get { return _CompanyId; } }
        int _LineNumber; public int LineNumber { get { return _LineNumber; } }

        #region Parent
        /// <summary>
        /// Row id of the parent IOBSClaimBatch. Zero means no master is linked, which both
        /// HasValues and MasterIsSet test.
        /// </summary>
        public int _ClaimNumber;
        #endregion
        public bool HasValues() { return _ClaimNumber != 0; }
        public bool MasterIsSet() { return _ClaimNumber != 0; }
        public Type GetMaster() { return (typeof(IOBSClaimBatch)); }
        /// <summary>
        /// MasterEntity must not be null, because its CompanyId is read before the type check. Any
        /// master supplies the company id, but only an IOBSClaimBatch sets the claim number and
        /// resets the line number to 0.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var m = MasterEntity as IOBSClaimBatch;
            if (m != null)
            {
                _ClaimNumber = m.RowId;
                _LineNumber = 0;
            }
        }
        public DateTime _DueDate;
        public DateTime _Date;
    public int _Voucher;
    public string _Invoice;
    public string _TransactionType;
    /// <summary>
    /// Private, with no accessor here, so it is only streamed.
    /// </summary>
    double _Remaining;

        public Type BaseEntityType() { return (typeof(IOBSClaimLine)); }

        /// <summary>
        /// Once either side has a claim number, identity is the pair (claim number, line number);
        /// otherwise only the same instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            IOBSClaimLine m = (obj as IOBSClaimLine);
            if (m != null && (_ClaimNumber != 0 || m._ClaimNumber != 0))
            {
                return (_ClaimNumber == m._ClaimNumber && _LineNumber == m._LineNumber);
            }
            else
            {
                return ((object) this == (object) m);
            }
        }
        public override int GetHashCode()
        {
            return (_ClaimNumber * (_LineNumber + 1));
        }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 354; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Torlatec.Common.StreamingManager.writeNum(_ClaimNumber, w);
            Torlatec.Common.StreamingManager.writeNum(_LineNumber, w);
            Torlatec.Common.StreamingManager.writeNum(_Voucher, w);
            Torlatec.Common.Streaming.writeMoney(_Remaining, w);
            Torlatec.Common.Streaming.writeSmallDate(_Date, w);
            Torlatec.Common.Streaming.writeSmallDate(_DueDate, w);
            Torlatec.Common.StreamingManager.writeString(_Invoice, w);
            Torlatec.Common.StreamingManager.writeString(_TransactionType, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) Torlatec.Common.VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _ClaimNumber = (int)Torlatec.Common.StreamingManager.readNum(r);
            _LineNumber = (int)Torlatec.Common.StreamingManager.readNum(r);
            _Voucher = (int)Torlatec.Common.StreamingManager.readNum(r);
            _Remaining = Torlatec.Common.Streaming.readMoneyNull(r);
            _Date = Torlatec.Common.Streaming.readSmallDate(r);
            _DueDate = Torlatec.Common.Streaming.readSmallDateNull(r);
            _Invoice = Torlatec.Common.StreamingManager.readString(r);
            _TransactionType = Torlatec.Common.StreamingManager.readString(r);
           
        }
    }
}

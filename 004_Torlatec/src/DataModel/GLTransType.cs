using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class GLTransType : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
    {
        #region Meta information internally used by Luma Framework
        /// <summary>
        /// The Luma Framework uses this identifier to determine the Table the entity relates to
        /// </summary>
        /// <returns></returns>
        public int ClassId() { return 7; }
        /// <summary>
        /// The Luma Framework uses the following method when determining the version of the streaming of an entity.
        /// To determine server to client compabitility.
        /// </summary>
        /// <param name="ClientAPIVersion"></param>
        /// <returns></returns>
        public int Version(int ClientAPIVersion)
        {
            // Clients below API version 50 get format 1 with no code field, clients 50 to 54 get
            // format 2 with the code always present, and 55 and up get format 3, which has a flags
            // byte.
            return ClientAPIVersion < 50 ? 1 :
                (ClientAPIVersion < 55 ? 2 : 3);
        }

        /// <summary>
        /// The Luma Framework uses this method to save the contents of the entities.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="SaveVersion"></param>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_TransType);
            int flags;
            // From version 3 on, a flag bit is set only for a field with content to write, so
            // empty fields cost nothing on the stream. An account counts as present if either its
            // key or its type differs from the Finans default.
            if (SaveVersion >= 3)
            {
                flags = 0;
                if (_Code != null)
                    flags |= pCode;
                if (_Account != null || _AccountType != GLJournalAccountType.Finans)
                    flags |= pAccount;
                if (_OffsetAccount != null || _OffsetAccountType != GLJournalAccountType.Finans)
                    flags |= pOffsetAccount;
            }
            else if (SaveVersion >= 2)
                flags = pCode;
            else
                flags = 0;
            // The flags byte is written only for version 3 and above, where loadFields reads it
            // back.
            if (SaveVersion >= 3)
                w.writeByte((byte)flags);
            // Each field must be written in the same order in which loadFields tests the bits
            // (code, account, offset account), or the reader loses its place.
            if ((flags & pCode) != 0)
                w.write(_Code);
            if ((flags & pAccount) != 0)
            {
                w.writeByte((byte)_AccountType);
                Streaming.writeString(_Account, w);
            }
            if ((flags & pOffsetAccount) != 0)
            {
                w.writeByte((byte)_OffsetAccountType);
                Streaming.writeString(_OffsetAccount, w);
            }
        }


        /// <summary>
        /// Torlatec Framework uses this method to load the contents of the entities.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="SavedVersion"></param>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 to 3 are understood; a stream written by a newer format cannot be
            // read field by field.
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // The cached copy of this row is passed as the previous value when strings are read,
            // so the reader can keep the existing string instead of building a new one.
            var obj = (GLTransType)Company.GetRecordFromCache(_CompanyId, typeof(GLTransType), _RowNo);
            if (obj == null)
              obj = this;
            _TransType = Streaming.readString(r, obj._TransType, 40);
            int flags;
            // This mirrors saveFields: only version 3 carries a flags byte, and older versions
            // have their flags inferred from the version number.
            if (SavedWithVersion >= 3)
                flags = r.readByte();
            else if (SavedWithVersion >= 2)
                flags = pCode;
            else
                flags = 0;
            if ((flags & pCode) != 0)
                _Code = Streaming.readString(r, obj._Code, 10);
            else
                _Code = null;
            // If a flag is clear, the field goes back to its default (null, with type Finans). An
            // entity reused for loading then keeps no values from an earlier record.
            if ((flags & pAccount) != 0)
            {
                _AccountType = (GLJournalAccountType)r.readByte();
                _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            }
            else
            {
                _AccountType = GLJournalAccountType.Finans;
                _Account = null;
            }
            if ((flags & pOffsetAccount) != 0)
            {
                _OffsetAccountType = (GLJournalAccountType)r.readByte();
                _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            }
            else
            {
                _OffsetAccountType = GLJournalAccountType.Finans;
                _OffsetAccount = null;
            }
        }
        #endregion

        /// <summary>
        /// These are bit values in the flags byte of the version 3 format. Changing any of them
        /// breaks streams already written.
        /// </summary>
        const int pCode = 1;
        const int pAccount = 2;
        const int pOffsetAccount = 4;

        int _CompanyId;
        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the company the entity relates to
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        short _RowNo;
        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the record within the company, could be the RowNumber or a field like AccountNumber.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }

        public string _TransType;
        public string _Code;
        public GLJournalAccountType _AccountType;
        public GLJournalAccountType _OffsetAccountType;
        public string _Account;
        public string _OffsetAccount;

        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the record within the company, could be the RowNumber or a field like AccountNumber.
        /// This property should not be used for long or decimal fields, strings is being used for backward compatibility with 32-bit versions that does not supports these values.
        /// </summary>
        public string KeyStr
        {
            get { return _TransType; }
            set { _TransType = value; }
        }

        /// <summary>
        /// Returns Account name of the KeyStr row within the company, could be the name of the account, the search name of the debtor etc.
        /// </summary>
        public string KeyName { get { return _Code; } }

        /// <summary>
        /// Returns the property name of the table that uniquely identifies the record within the company, such as "Number" or "RowNumber"
        /// </summary>
        public string PropertyOfKeyStr { get { return "TransType"; } }

        #region IUpdateAndNotes implementation
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// The Luma Framework uses the property value of the entity to determine if notes exists for this entity, could be a timestamp, createdAt or a boolean
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        /// <summary>
        /// The Luma Framework uses the property value of the entity to determine if documents exists for this entity, could be a timestamp, createdAt or a boolean
        /// </summary>
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        /// <summary>
        /// used to link a cached row to its subcache.
        /// </summary>
        /// <returns>Type of the master-most entity</returns>
        public Type BaseEntityType() { return typeof(GLTransType); }

        public override bool Equals(object obj)
        {
            var b = obj as GLTransType;
            // The condition tests this instance's row number twice, so an argument with a nonzero
            // row is never compared by number when this row is zero. If both rows are zero, only
            // reference equality counts.
            if (b != null && (_RowNo != 0 || this._RowNo != 0)) // if both RowId is zero then we test for reference equality
                return _RowNo == b._RowNo;
            return object.ReferenceEquals(this, b);
        }

        public override int GetHashCode()
        {
            // The hash is the row number, which matches equality by row number. All unsaved rows
            // (row 0) fall into the same bucket.
            return _RowNo;
        }
    }

}

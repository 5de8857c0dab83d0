/*
 * Holds one cost row identified by a short row number and a code, with an account, an amount, a
 * currency and two flag bits packed in one byte. Equality and hashing go by row number once one is
 * set. saveFields and loadFields stream the fields in the same fixed order. Version 2 appends
 * amount, currency and flags, and Version picks 1 for clients below API version 77, so those
 * clients never receive them.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    [Serializable]
    public class CreditorOrderCost : TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IRowId
    {
        #region Fields
        public int _CompanyId;
        /// <summary>
        /// Identifier
        /// </summary>
        short _RowNo;
        public string _Code;
        public string _Name;
        public string _Account;
        public double _Amount;
        byte _Flags;
        public Currencies _Currency;
        #endregion

        #region Row interfaces
        /// <summary>
        /// Uses field: RowNo 
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        /// <summary>
        /// Uses field: Code 
        /// </summary>
        public string KeyStr { get { return _Code; } set { _Code = value; } }

        public string KeyName { get { return _Name; } }

        public string PropertyOfKeyStr { get { return "Code"; } }
        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        #region IRowId

        public Type BaseEntityType()
        {
            return typeof(CreditorOrderCost);
        }
        #endregion

        public override bool Equals(object obj)
        {
            var x = obj as CreditorOrderCost;
            if (x != null)
            {
                // If either row number is nonzero, only the row numbers decide equality; two rows
                // that both have row number 0 are equal only when they are the same instance.
                if (x._RowNo != 0 || _RowNo != 0)
                    return (_RowNo == x._RowNo);
            }
            return object.ReferenceEquals(this, x);
        }
        public override int GetHashCode()
        {
            // Matches Equals: every row still at row number 0 hashes to 0.
            return _RowNo;
        }
        public int Version(int ClientAPIVersion)
        {
            // A client at API version 76 gets save version 1 and loses amount, currency and flags;
            // a client at 77 or later gets version 2.
            if (ClientAPIVersion < 77)
                return 1;
            return 2;
        }


        public int ClassId() { return 196; }

        /// <summary>
        /// Is Value a percentage?
        /// </summary>
        public bool _IsPct
        {
            get { return (Util.Value(_Flags) & 1) != 0; }
            // Clears bit 0, then sets it from value and keeps the other bits; with _Flags 2,
            // setting true gives (2 & ~1) | 1 = 3.
            set { _Flags = (byte)((Util.Value(_Flags) & ~1) | (value ? 1 : 0)); }
        }

        /// <summary>
        /// Should cost be on on same creditor invoice
        /// </summary>
        public bool _PostOnCreditor
        {
            get { return (Util.Value(_Flags) & 2) != 0; }
            // Same pattern on bit 1; with _Flags 3, setting false gives (3 & ~2) | 0 = 1.
            set { _Flags = (byte)((Util.Value(_Flags) & ~2) | (value ? 2 : 0)); }
        }

        #region Streaming

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Amount, currency and flags are written only for version 2 or later. The order must
            // match loadFields: row number, code, name, account, amount, currency, flags.
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Code, w);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Account, w);
            if (SaveVersion >= 2)
            {
                Streaming.writeMoney(_Amount, w);
                w.write((byte)_Currency);
                w.write(_Flags);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are readable; any other value goes to VersionException.Exit.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // A cached record with the same company and row number supplies the defaults for the
            // string reads; without one, this record's own current values are used.
            var defValue = (CreditorOrderCost)(Company.GetRecordFromCache(_CompanyId, typeof(CreditorOrderCost), _RowNo) ?? this);
            _Code = Streaming.readString(r, defValue._Code, 10);
            _Name = Streaming.readString(r, defValue._Name, 50);
            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            // For version 1 data, amount, currency and flags keep whatever values they held before
            // the load.
            if (SavedWithVersion >= 2)
            {
                _Amount = Streaming.readMoney(r);
                _Currency = (Currencies)r.readByte();
                _Flags = r.readByte();
            }
        }
        #endregion

        #region Row Interfaces

        /// <summary>
        /// The company can be set only while it is still 0, and later sets are ignored; loadFields
        /// assigns the field directly instead.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        #endregion

    }
}

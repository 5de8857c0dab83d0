/*
 * Defines a fixed asset group under a company. It holds the group's code, name and number series.
 * It also holds the ledger account and offset account for acquisition, write-up, write-down,
 * depreciation, sales and write-off. A short row number drives equality and hashing, while _Group
 * is the key string and _Name the display name. saveFields and loadFields use one positional
 * layout, and versions 2 to 4 all load the same fields in the same order. On load, a cached group
 * with the same row number is passed to the string reader for the code and name.
 */
using System;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class FAMGroup : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        /// <summary>
        /// Set from the master, from the reader on load, or once through CompanyId while it is
        /// zero.
        /// </summary>
        internal int _CompanyId;
        /// <summary>
        /// Row number stored as a short; RowId exposes it as an int.
        /// </summary>
        short _RowNo;
        public string _Group;
        public string _AutoNumber;
        public string _Name;
        byte _Flags;
	    public string _AcquisitionAccount;
        public string _WriteUpAccount;
        public string _WriteDownAccount;
        public string _DepreciationAccount;
        public string _SalesAccount;
        public string _WriteOffAccount;
        public string _AcquisitionOffset;
        public string _WriteUpOffset;
        public string _WriteDownOffset;
        public string _DepreciationOffset;
        public string _SalesOffset;
        public string _WriteOffOffset;


        /// <summary>
        /// Returns true unconditionally, because the master is the company and no key is needed to
        /// link to it.
        /// </summary>
        public bool MasterIsSet()
        {
            return true;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        /// <summary>
        /// Set the referenced master. Set CompanyId if needed
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // A null master leaves the record unchanged; otherwise the company is copied and the
            // row number is reset to 0, marking a new group.
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                _RowNo = 0;
            }
        }

        public int RowId
        {
            get { return _RowNo; }
            // The cast keeps only the low 16 bits; for example, 70000 becomes 4464.
            set { _RowNo = (short)value; }
        }

        public string KeyStr
        {
            get { return _Group; }
            set { _Group = value; }
        }

        public string KeyName
        {
            get { return _Name; }
        }

        public string PropertyOfKeyStr { get { return "Group"; } }

        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }

        public bool _Default
        {
            get { return (_Flags & 1) != 0; }
            // Bit 0 of _Flags; the other bits are left as they are.
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        public Type BaseEntityType()
        {
            return typeof(FAMGroup);
        }

        public override bool Equals(object obj)
        {
            if (obj is FAMGroup other)
            {
                // When either group has a row number, the numbers decide; two zero row numbers
                // compare by reference.
                if (other != null && ((other._RowNo != 0) || (this._RowNo != 0)))
                    return this._RowNo == other._RowNo;
            }
            return Object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }

        public int Version(int ClientAPIVersion)
        {
            // For example, client API 81 gives 2, 82 or 83 gives 3, and 84 and above gives 4.
            if (ClientAPIVersion < 82)
                return 2;
            return ClientAPIVersion < 84 ? 3 : 4;
        }

        public int ClassId() { return 201; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Write order must match loadFields; _AutoNumber comes after _SalesAccount rather than
            // next to _Group.
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Group);
            w.write(_Name);
            w.write(_Flags);
            Streaming.writeString(_AcquisitionAccount, w);
            Streaming.writeString(_WriteUpAccount, w);
            Streaming.writeString(_WriteDownAccount, w);
            Streaming.writeString(_DepreciationAccount, w);
            Streaming.writeString(_SalesAccount, w);

            Streaming.writeString(_AutoNumber, w);
            Streaming.writeString(_WriteOffAccount, w);
            Streaming.writeString(_AcquisitionOffset, w);
            Streaming.writeString(_WriteUpOffset, w);
            Streaming.writeString(_WriteDownOffset, w);
            Streaming.writeString(_DepreciationOffset, w);
            Streaming.writeString(_SalesOffset, w);
            Streaming.writeString(_WriteOffOffset, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // A cached group with this company and row number supplies the earlier _Group and
            // _Name to readString, with limits of 10 and 40; if no cached group exists, this
            // record is used.
            var lastReadRecord = (FAMGroup)Company.GetRecordFromCache(_CompanyId, typeof(FAMGroup), _RowNo) ?? this;
            _Group = Streaming.readString(r, lastReadRecord._Group, 10);
            _Name = Streaming.readString(r, lastReadRecord._Name, 40);
            _Flags = r.readByte();
            // Each account field is read as a GLAccount key and _AutoNumber as a NumberSerie key,
            // in the order saveFields wrote them.
            _AcquisitionAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _WriteUpAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _WriteDownAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _DepreciationAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _SalesAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _AutoNumber = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            _WriteOffAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _AcquisitionOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _WriteUpOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _WriteDownOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _DepreciationOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _SalesOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _WriteOffOffset = Streaming.ReadKeyStr(r, typeof(GLAccount));
        
	    }

        /// <summary>
        /// Assigns only while the id is still zero; later values are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

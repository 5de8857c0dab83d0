/*
 * Holds duty groups and their lines and streams both in binary layouts. An InvDutyGroup is keyed
 * by a short row number and by its group code, and its name serves as display text. An
 * InvDutyGroupLine belongs to a group through that code and adds two accounts, an item, an amount,
 * a packed flag byte and, from layout 2, a validity period. Loading a group uses the cached record
 * with the same row number as the base for its strings.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;

namespace Torlatec.DataModel
{
    public class InvDutyGroup : TorlatecBaseEntity, IdKeyName, IRowId
    {
        private byte AttachmentFlags;

        #region Saving and Loading
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId() { return 247; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_DutyGroup, w);
            Streaming.writeString(_Name, w);
            // The flag byte holds _Flags in bits 0-5 and AttachmentFlags in bits 6-7, because <<
            // binds before |. Example: _Flags 5 with HasDocs set gives 5 | 2<<6 = 133, which
            // loadFields splits back into 5 and 2.
            w.writeByte((byte)(this._Flags | AttachmentFlags << 6));
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layout 1 exists, so any other number is rejected.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // The cached group with the same row number, or this object if there is none, supplies
            // the previous values passed to readString.
            var master = (InvDutyGroup)Company.GetRecordFromCache(_CompanyId, typeof(InvDutyGroup), _RowNo) ?? this;
            _DutyGroup = Streaming.readString(r, master._DutyGroup, 10);
            _Name = Streaming.readString(r, master._Name, 40);

            int saveData = r.readByte();
            _Flags = (byte)(saveData & 63);
            AttachmentFlags = (byte)(saveData >> 6);
        }
        
        #endregion

        #region Properties
        public int RowId
        {
            // Cast to short, so values outside the short range wrap.
            set { _RowNo = (short)value; }
            get { return _RowNo; }
        }

        public bool HasNotes
        {
            get { return (AttachmentFlags & 1) != 0; }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); }
        }
        public bool HasDocs
        {
            get { return (AttachmentFlags & 2) != 0; }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); }
        }
        public Object Attachment { get; set; }

        public DateTime UpdatedAt { get; set; }
        #endregion

        #region Equals and Hashcode
        public Type BaseEntityType()
        {
            return typeof(InvDutyGroup);
        }

        /// <summary>
        /// Groups with a row number compare by it; two groups both still at 0 are equal only when
        /// they are the same object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var t = obj as InvDutyGroup;
            if (t != null)
            {
                if (_RowNo != 0 || t._RowNo != 0)
                    return t._RowNo == _RowNo;
            }
            return ReferenceEquals(this, t);
        }
        public override int GetHashCode()
        {
            return _RowNo;
        }
        #endregion

        #region IDKey
        public string KeyStr
        {
            get { return _DutyGroup; }
            set
            {
                _DutyGroup = value;
            }
        }

        public string KeyName
        {
            get { return _Name; }
        }

        public string PropertyOfKeyStr
        {
            get { return "DutyGroup"; }
        }

        public int CompanyId
        {
            set { if (_CompanyId == 0) _CompanyId = value; }
            get { return _CompanyId; }
        }
        #endregion

        #region fields
        int _CompanyId;
        short _RowNo;
        public string _DutyGroup;
        public string _Name;
        byte _Flags;
        #endregion
    }

    public class InvDutyGroupLine : TorlatecChildEntity
    {
        #region Saving and Loading
        /// <summary>
        /// API 87 and later get layout 2, which adds the validity dates.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 87)
                return 2;
            return 1;
        }
        public int ClassId() { return 248; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeString(_DutyGroup, w);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_OffsetAccount, w);
            Streaming.writeString(_Item, w);
            // Amount is stored times 100 and divided back on load: 12.5 is written as 1250.
            StreamingManager.writeDouble(_Amount*100, w);

            w.writeByte(_Flags);
            if (SaveVersion >= 2)
            {
                Streaming.writeSmallDate(_ValidFrom, w);
                Streaming.writeSmallDate(_ValidTo, w);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _DutyGroup = Streaming.ReadKeyStr(r, typeof(InvDutyGroup));
            _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _Amount = StreamingManager.readDouble(r)/100;
            
            _Flags = r.readByte();
            // A layout 1 record leaves _ValidFrom and _ValidTo as they already were on this
            // object.
            if (SavedWithVersion >= 2)
            {
                _ValidFrom = Streaming.readSmallDateNull(r);
                _ValidTo = Streaming.readSmallDateNull(r);
            }
        }

        #endregion

        #region properties

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_DutyGroup);
        }

        public Type GetMaster()
        {
            return typeof(InvDutyGroup);
        }

        /// <summary>
        /// The company is always copied; the group code is copied only when the parent is an
        /// InvDutyGroup.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is InvDutyGroup dg)
            {
                _DutyGroup = dg._DutyGroup;
            }
        }

        /// <summary>
        /// _Flags layout: bits 0-2 calculation type, bit 3 delivery date, bits 4-5 invoice display,
        /// bit 6 sales, bit 7 purchase.
        /// </summary>
        public DutyCalculateType _DutyCalculation
        {
            get { return (DutyCalculateType)(_Flags & 7); }
            set { _Flags = (byte)((_Flags & ~7) | ((int)value & 7)); }
        }
        public DutyShowOnInvoice _DutyShow
        {
            get { return (DutyShowOnInvoice)((_Flags & 48) >> 4); }
            set { _Flags = (byte)((_Flags & ~48) | (((int)value) << 4)); }
        }
        public bool _DeliveryDate
        {
            get { return (_Flags & 8) != 0; }
            set { _Flags = (byte)((_Flags & ~8) | (value ? 8 : 0)); }
        }
        public bool _Sales
        {
            get { return (_Flags & 64) != 0; }
            set { _Flags = (byte)((_Flags & ~64) | (value ? 64 : 0)); }
        }
        public bool _Purchase
        {
            get { return (_Flags & 128) != 0; }
            set { _Flags = (byte)((_Flags & ~128) | (value ? 128 : 0)); }
        }

        #endregion

        #region equal/hash
        public Type BaseEntityType()
        {
            return typeof(InvDutyGroupLine);
        }

        /// <summary>
        /// With a group code, lines are equal when both group and row id match; without one, the
        /// comparison falls back to ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as InvDutyGroupLine;

            if (other != null && Streaming.HasValue(_DutyGroup))
                return (_DutyGroup == other._DutyGroup && this._RowId == other._RowId );
            return this == other;
        }
        /// <summary>
        /// Every line whose _RowId is 0 hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId * Util.GetHashCode(_DutyGroup);
        }
        #endregion

        public int CompanyId
        {
            set { if (_CompanyId == 0) _CompanyId = value; }
            get { return _CompanyId; }
        }

        #region fields
        int _CompanyId;
        public int _RowId;
        public string _DutyGroup;
        public string _Account;
        public string _OffsetAccount;
        public string _Item;
        public double _Amount;
        public DateTime _ValidFrom;
        public DateTime _ValidTo;
        byte _Flags;
        #endregion

        public int RowId { set { _RowId = value; } get { return _RowId; } }
    }
}

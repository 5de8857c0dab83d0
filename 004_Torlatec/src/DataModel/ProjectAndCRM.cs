using Torlatec.Common;
using Torlatec.Common.Utility;
using System;

namespace Torlatec.DataModel
{
    public class PartnerProspect : TorlatecChildEntity, IdKey, IRowId, IdKeyName
    {
        public const int CLASSID = 309;
        public DateTime _UpdatedAt;
        int _CompanyId;
        public int _RowId;
        public int _CreatedUid;
        public int _Pid;
        public int _LinkedToUid;
        public string _Name;
        public string _UserName;
        public string _LinkedToUserName;
        public string _Address1;
        public string _Address2;
        public string _Address3;
        public string _ZipCode;
        public string _City;
        public string _Area;
        public string _Phone;
        public string _LegalIdent;
        public string _Www;
        public string _ContactPerson;
        public string _ContactEmail;
        public string _MobilPhone;
        public string _Comment;
        public CountryCode _Country;
        public Language _Language;
        public Torlatec.Common.CompanyType _CompanyType;
        public Torlatec.Common.ContactFrom _CommingFrom;
        public Torlatec.Common.ERPSystem _CurrentERP;
        public int _NumberOfUsers;
        public int _Group;
        public DateTime _Created;
        public FollowUpAction _Action;
        public CloseReasonType _CloseReason;
        public byte _UniEmployee;
        public byte _Probability;
        public int _Sid;
        short _Modules;
        byte _Flags;

        public bool MasterIsSet()
        {
            return true;
        }

        public Type GetMaster()
        {
            return typeof(Partner);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            var p = MasterEntity as Partner;
            if (p != null)
            {
                _Country = p._CountryId;
                if (p.__PType() == 2) _Pid = p.Pid;
            }
        }

#if !SILVERLIGHT
        public string KeyStr { get { return NumberConvert.ToStringNull((long)this._RowId); } set { _RowId = (int)NumberConvert.ToInt(value); } }
        public string KeyName { get { return _Name; } }
#endif
        public string PropertyOfKeyStr { get { return "RowId"; } }

        public DateTime UpdatedAt { get { return _UpdatedAt; } set { _UpdatedAt = value; } }

        public object Attachment { get; set; }
        internal byte AttachmentFlags;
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
        public Type BaseEntityType() { return typeof(PartnerProspect); }
        public override bool Equals(object obj)
        {
            var o = obj as PartnerProspect;
            if (o != null)
            {
                if (o._RowId != 0 || this._RowId != 0)
                    return (this._RowId == o._RowId);
            }
            return Object.ReferenceEquals(this, o);
        }
        public override int GetHashCode() { return this._RowId; }

        public bool _Blocked
        {
            get { return (_Flags & 1) != 0; }
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        public bool _InActive
        {
            get { return (_Flags & 2) != 0; }
            set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); }
        }

        public bool _Ledger
        {
            get { return (_Modules & 1) != 0; }
            set { _Modules = (short)((_Modules & ~1) | (value ? 1 : 0)); }
        }

        public bool _Logistic
        {
            get { return (_Modules & 2) != 0; }
            set { _Modules = (short)((_Modules & ~2) | (value ? 2 : 0)); }
        }

        public bool _Production
        {
            get { return (_Modules & 4) != 0; }
            set { _Modules = (short)((_Modules & ~4) | (value ? 4 : 0)); }
        }

        public bool _Project
        {
            get { return (_Modules & 8) != 0; }
            set { _Modules = (short)((_Modules & ~8) | (value ? 8 : 0)); }
        }

        public bool _Time
        {
            get { return (_Modules & 16) != 0; }
            set { _Modules = (short)((_Modules & ~16) | (value ? 16 : 0)); }
        }

        public bool _Crm
        {
            get { return (_Modules & 32) != 0; }
            set { _Modules = (short)((_Modules & ~32) | (value ? 32 : 0)); }
        }

        public bool _Asset
        {
            get { return (_Modules & 64) != 0; }
            set { _Modules = (short)((_Modules & ~64) | (value ? 64 : 0)); }
        }

        public bool _Mobil
        {
            get { return (_Modules & 128) != 0; }
            set { _Modules = (short)((_Modules & ~128) | (value ? 128 : 0)); }
        }

        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int fieldFlags = 0;
            if (_Address1 != null) fieldFlags |= 2;
            if (_Address2 != null) fieldFlags |= 4;
            if (_Address3 != null) fieldFlags |= 8;
            if (_City != null) fieldFlags |= 16;
            if (_Phone != null) fieldFlags |= 32;
            if (_ZipCode != null) fieldFlags |= 64;
            if (_CompanyType != 0) fieldFlags |= 128;
            if (_CurrentERP != 0) fieldFlags |= 256;
            if (_CommingFrom != 0) fieldFlags |= 512;
            if (_Language != 0) fieldFlags |= 1024;
            if (_Area != null) fieldFlags |= 2048;
            if (_NumberOfUsers != 0) fieldFlags |= 4096;
            if (AttachmentFlags != 0) fieldFlags |= 8192;
            if (_Www != null) fieldFlags |= 16384;
            if (_LegalIdent != null) fieldFlags |= 32768;
            if (_ContactPerson != null) fieldFlags |= 65536;
            if (_ContactEmail != null) fieldFlags |= 131072;
            if (_Comment != null) fieldFlags |= 262144;
            if (_MobilPhone != null) fieldFlags |= 524288;
            if (Streaming.HasValue(_LinkedToUid)) fieldFlags |= 1048576;
            if (_Group != 0) fieldFlags |= 2097152;
            if (_Action != FollowUpAction.None) fieldFlags |= 4194304;
            if (_CloseReason != CloseReasonType.None) fieldFlags |= 8388608;
            if (_UniEmployee != 0) fieldFlags |= 16777216;
            if (_Modules != 0) fieldFlags |= 33554432;
            if (Streaming.HasValue(_Probability)) fieldFlags |= 67108864;
            if (Streaming.HasValue(_Sid)) fieldFlags |= 134217728;

            w.writeNum(fieldFlags);
            w.writeNum(_RowId);
            w.writeNum(_Pid);
            w.writeNum(_CreatedUid);
            Streaming.writeSmallDateTime(_Created, w);
            Streaming.writeString(_Name, w);
            if ((fieldFlags & 2) != 0) Streaming.writeString(_Address1, w);
            if ((fieldFlags & 4) != 0) Streaming.writeString(_Address2, w);
            if ((fieldFlags & 8) != 0) Streaming.writeString(_Address3, w);
            if ((fieldFlags & 16) != 0) Streaming.writeString(_City, w);
            if ((fieldFlags & 32) != 0) Streaming.writeString(_Phone, w);
            if ((fieldFlags & 64) != 0) Streaming.writeString(_ZipCode, w);
            if ((fieldFlags & 2048) != 0) Streaming.writeString(_Area, w);
            if ((fieldFlags & 4096) != 0) StreamingManager.writeNum(_NumberOfUsers, w);
            if ((fieldFlags & 8192) != 0) w.writeByte(AttachmentFlags);
            if ((fieldFlags & 16384) != 0) Streaming.writeString(_Www, w);
            if ((fieldFlags & 32768) != 0) Streaming.writeString(_LegalIdent, w);
            if ((fieldFlags & 65536) != 0) Streaming.writeString(_ContactPerson, w);
            if ((fieldFlags & 131072) != 0) Streaming.writeString(_ContactEmail, w);
            if ((fieldFlags & 262144) != 0) Streaming.writeString(_Comment, w);
            if ((fieldFlags & 524288) != 0) Streaming.writeString(_MobilPhone, w);
            if ((fieldFlags & 2097152) != 0) StreamingManager.writeNum(_Group, w);

            w.writeByte(_Flags);
            w.writeByte((byte)_Country);
            if ((fieldFlags & 128) != 0) w.writeByte((byte)_CompanyType);
            if ((fieldFlags & 256) != 0) w.writeByte((byte)_CurrentERP);
            if ((fieldFlags & 512) != 0) w.writeByte((byte)_CommingFrom);
            if ((fieldFlags & 1024) != 0) w.writeByte((byte)_Language);
            if ((fieldFlags & 1048576) != 0)
            {
                w.writeNum(_LinkedToUid);
                Streaming.writeString(_LinkedToUserName, w);
            }
            Streaming.writeString(_UserName, w);
            if ((fieldFlags & 4194304) != 0) w.writeByte((byte)_Action);
            if ((fieldFlags & 8388608) != 0) w.writeByte((byte)_CloseReason);
            if ((fieldFlags & 16777216) != 0) w.writeByte(_UniEmployee);
            if ((fieldFlags & 33554432) != 0) w.writeNum(_Modules);
            if ((fieldFlags & 67108864) != 0) w.writeByte(_Probability);
            if ((fieldFlags & 134217728) != 0) w.writeNum(_Sid);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            var fieldFlags = (int)r.readNum();
            _RowId = (int)r.readNum();
            _Pid = (int)r.readNum();
            _CreatedUid = (int)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _Name = r.readString(60);
            if ((fieldFlags & 2) != 0) _Address1 = r.readString(60); else _Address1 = null;
            if ((fieldFlags & 4) != 0) _Address2 = r.readString(60); else _Address2 = null;
            if ((fieldFlags & 8) != 0) _Address3 = r.readString(60); else _Address3 = null;
            if ((fieldFlags & 16) != 0) _City = r.readString(30); else _City = null;
            if ((fieldFlags & 32) != 0) _Phone = r.readString(20); else _Phone = null;
            if ((fieldFlags & 64) != 0) _ZipCode = r.readString(12); else _ZipCode = null;
            if ((fieldFlags & 2048) != 0) _Area = r.readString(30); else _Area = null;
            if ((fieldFlags & 4096) != 0) _NumberOfUsers = (short)r.readNum(); else _NumberOfUsers = 0;
            if ((fieldFlags & 8192) != 0) AttachmentFlags = r.readByte();
            if ((fieldFlags & 16384) != 0) _Www = r.readString(60); else _Www = null;
            if ((fieldFlags & 32768) != 0) _LegalIdent = r.readString(20); else _LegalIdent = null;
            if ((fieldFlags & 65536) != 0) _ContactPerson = r.readString(60); else _ContactPerson = null;
            if ((fieldFlags & 131072) != 0) _ContactEmail = r.readString(60); else _ContactEmail = null;
            if ((fieldFlags & 262144) != 0) _Comment = r.readString(500); else _Comment = null;
            if ((fieldFlags & 524288) != 0) _MobilPhone = r.readString(20); else _MobilPhone = null;
            if ((fieldFlags & 2097152) != 0) _Group = (short)r.readNum(); else _Group = 0;

            _Flags = r.readByte();
            _Country = (CountryCode)r.readByte();
            if ((fieldFlags & 128) != 0) _CompanyType = (CompanyType)r.readByte();
            if ((fieldFlags & 256) != 0) _CurrentERP = (ERPSystem)r.readByte();
            if ((fieldFlags & 512) != 0) _CommingFrom = (ContactFrom)r.readByte();
            if ((fieldFlags & 1024) != 0) _Language = (Language)r.readByte();
            if ((fieldFlags & 1048576) != 0)
            {
                _LinkedToUid = (int)r.readNum();
                _LinkedToUserName = r.readString();
            } else
                _LinkedToUid = 0;
            _UserName = r.readString();

            if ((fieldFlags & 4194304) != 0) _Action = (FollowUpAction)r.readByte();
            if ((fieldFlags & 8388608) != 0) _CloseReason = (CloseReasonType)r.readByte();
            if ((fieldFlags & 16777216) != 0) _UniEmployee = r.readByte();
            if ((fieldFlags & 33554432) != 0) _Modules = (short)r.readNum();
            if ((fieldFlags & 67108864) != 0) _Probability = r.readByte();
            if ((fieldFlags & 134217728) != 0) _Sid = (int)r.readNum();
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }

    [Serializable]
    public class PartnerProspectFollowUp : TorlatecChildEntity, IRowId
    {
        const int CLASSID = 314;
        int _CompanyId;
        int _PPRowId;
        protected internal int _RowId;
        public int _Uid;
        public DateTime _Created;
        public DateTime _FollowUp;
        public DateTime _Ended;
        public DateTime _UpdatedAt;
        public FollowUpAction _Action;
        public byte _Probability;
        public string _UserName;
        public string _Text;
        public double _Amount;

        public bool MasterIsSet()
        {
            return _PPRowId != 0;
        }

        public Type GetMaster()
        {
            return typeof(PartnerProspect);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            var o = (MasterEntity as PartnerProspect);
            if (o != null)
                _PPRowId = o.RowId;
        }

        public override bool Equals(object obj)
        {
            var o = obj as PartnerProspectFollowUp;
            if (o != null)
            {
                if (o._RowId != 0 || this._RowId != 0)
                    return (this._RowId == o._RowId);
            }
            return Object.ReferenceEquals(this, o);
        }
        public override int GetHashCode() { return this._RowId; }

        public Type BaseEntityType() { return typeof(PartnerProspectFollowUp); }
        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return CLASSID; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_PPRowId, w);
            StreamingManager.writeNum(_RowId, w);
            StreamingManager.writeNum(_Uid, w);
            StreamingManager.writeSmallDateTime(_Created, w);
            StreamingManager.writeSmallDateTime(_FollowUp, w);
            Streaming.writeSmallDate(_Ended, w);
            Streaming.writeString(_Text, w);
            StreamingManager.writeSmallDateTime(_UpdatedAt, w);
            w.writeByte(_Probability);
            Streaming.writeMoney(_Amount, w);
            w.writeByte((byte)_Action);
            Streaming.writeString(_UserName, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _PPRowId = (int)r.readNum();
            _RowId = (int)r.readNum();
            _Uid = (int)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _FollowUp = Streaming.readSmallDateTimeNull(r);
            _Ended = Streaming.readSmallDateNull(r);
            _Text = r.readString(1000);
            _UpdatedAt = Streaming.readSmallDateTimeNull(r);
            _Probability = r.readByte();
            _Amount = Streaming.readMoneyNull(r);
            _Action = (FollowUpAction)r.readByte();
            var str = r.readString();
            if (str != null)
                _UserName = str;
            else if (_Uid == 0)
                _UserName = null;
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int PPRowId { get { return _PPRowId; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}

/*
 * A user account that the client streams in a versioned binary form, where the version decides
 * which trailing fields are present. Most preferences are packed into a 16-bit _Flags. Three bits
 * are inverted (a clear bit means true), and bits 7 and 8 hold a two-bit user type. saveFields and
 * loadFields must write and read the same sequence. Identity and hashing are based on _Uid.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using System;
using System.Runtime.Serialization;

#nullable enable

namespace Torlatec.DataModel
{
    /// <summary>
    /// RowId and Uid both return _Uid, so the user id serves as the row key.
    /// </summary>
    public class User : TorlatecBaseEntity, IRowId
    {
        public const int MaxLengthLogin = 50;
        public const int CLASS_ID = 2;

        int _CompanyId;
        [DataMember(Order = 1)]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        [DataMember(Order = 2)]
        int _Uid;
        [DataMember(Order = 3)]
        [NoSqlManagement]
        [NotMapped(false)]
        public int Uid
        {
            get { return _Uid; }
            internal set { _Uid = value; }
        }
        [DataMember(Order = 4)]
        int _Pid;
        [NoSqlManagement]
        [NotMapped(false)]
        public int RowId
        {
            get { return _Uid; }
        }

        [NoSqlManagement]
        [NotMapped(false)]
        public int Pid
        {
            get { return _Pid; }
        }

        [DataMember]
        public string _LoginId;

        [DataMember]
        public string _Name;

        [DataMember]
        public string? _CompanyName;

        [DataMember]
        public string? _Printer;

        [DataMember]
        public string? _StoragePath;

        [DataMember]
        public string? _AppDocPath;

        [DataMember]
        public string? _Email;

        [DataMember]
        public byte _Status;

        [DataMember]
        public byte _Role;

        [DataMember]
        public DateTime _Created;

        [DataMember]
        public DateTime _ExitAsPartner;

        public CountryCode _Nationality;

        [NoSqlManagement]
        [NotMapped(false)]
        public short _CountryCode;

        [NoSqlManagement]
        [NotMapped(false)]
        public long _Phone;

        /// <summary>
        /// The initial value 4 sets the inverted 0x4 bit, so a new user has _MultiplyLogin false
        /// while _AutoDropDown and _ClosePageOnEsc start true.
        /// </summary>
        short _Flags = 4;
        /// <summary>
        /// Holds HasNotes (bit 1) and HasDocs (bit 2); streamed only from version 7 on.
        /// </summary>
        byte AttachmentFlags;

        [NoSqlManagement]
        [NotMapped(false)]
        public bool HasNotes { get { return 0 != (AttachmentFlags & 1); } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x1) | (value ? 1 : 0)); } }
        [NoSqlManagement]
        [NotMapped(false)]
        public bool HasDocs { get { return 0 != (AttachmentFlags & 2); } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x2) | (value ? 2 : 0)); } }

        [DataMember]
        public byte _Theme = 3;

        [DataMember]
        public byte _Language;

        [DataMember]
        public byte _DelayUser;

        [NoSqlManagement]
        [NotMapped(false)]
        public int _DefaultCompany;
        
        [DataMember(Order = 16)] 
        public int _Belongs2Pid;

        [DataMember(Order = 17)]
        public int _CreatedBy;

        /// <summary>
        /// Only a Partner master has any effect; it supplies _Pid.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity is Partner perm)
                _Pid = perm.Pid;
        }

        #region streaming
        /// <summary>
        /// _AutoDropDown, _ClosePageOnEsc and _MultiplyLogin are stored inverted: a set bit means
        /// false, so a zero flags value turns them all on.
        /// </summary>
        public bool _AutoDropDown
        {
            get { return (_Flags & 0x1) == 0; }
            set { _Flags = (short)((_Flags & ~0x1) | (value ? 0 : 0x1)); }
        }

        public bool _ClosePageOnEsc
        {
            get { return (_Flags & 0x2) == 0; }
            set { _Flags = (short)((_Flags & ~0x2) | (value ? 0 : 0x2)); }
        }

        public bool _MultiplyLogin
        {
            get { return (_Flags & 0x4) == 0; }
            set { _Flags = (short)((_Flags & ~0x4) | (value ? 0 : 0x4)); }
        }

        public bool _AllowMathExpression
        {
            get { return (_Flags & 0x8) != 0; }
            set { _Flags = (short)((_Flags & ~0x8) | (value ? 0x8 : 0)); }
        }

        public bool _TermsAccepted
        {
            get { return (_Flags & 0x10) != 0; }
            set { _Flags = (short)((_Flags & ~0x10) | (value ? 0x10 : 0)); }
        }

        public bool _AutoSave
        {
            get { return (_Flags & 0x20) != 0; }
            set { _Flags = (short)((_Flags & ~0x20) | (value ? 0x20 : 0)); }
        }

        public bool _ColumnFilter
        {
            get { return (_Flags & 0x40) != 0; }
            set { _Flags = (short)((_Flags & ~0x40) | (value ? 0x40 : 0)); }
        }

        public bool _ServerUser
        {
            // True only when the two-bit user type is exactly 1 (0x80). Setting it writes type 1
            // or type 0, which overwrites any other type. Example: type 2 (0x100) reads false, and
            // assigning false resets it to type 0.
            get { return (_Flags & 0x180) == 0x80; }
            set { _Flags = (short)((_Flags & ~0x180) | (value ? 0x80 : 0)); }
        }

        public UserType _UserType
        {
            get { return (UserType)((_Flags >> 7) & 0x3); }
            // The value is masked to two bits, so for example 5 is stored as 1.
            set { _Flags = (short)((_Flags & ~0x180) | (((int)value & 0x3) << 7)); }
        }

        public bool _UnlimitedSpeed
        {
            get { return (_Flags & 0x200) != 0; }
            set { _Flags = (short)((_Flags & ~0x200) | (value ? 0x200 : 0)); }
        }

        public bool _ShowGridLines
        {
            get { return (_Flags & 0x400) != 0; }
            set { _Flags = (short)((_Flags & ~0x400) | (value ? 0x400 : 0)); }
        }

        public bool _Delay
        {
            get { return (_Flags & 0x800) != 0; }
            set { _Flags = (short)((_Flags & ~0x800) | (value ? 0x800 : 0)); }
        }

        public bool _ConfirmDelete
        {
            get { return (_Flags & 0x1000) != 0; }
            set { _Flags = (short)((_Flags & ~0x1000) | (value ? 0x1000 : 0)); }
        }

        public bool _UseDefaultBrowser
        {
            get { return (_Flags & 0x2000) != 0; }
            set { _Flags = (short)((_Flags & ~0x2000) | (value ? 0x2000 : 0)); }
        }

        public bool _IsAzureUser
        {
            get { return (_Flags & 0x4000) != 0; }
            set { _Flags = (short)((_Flags & ~0x4000) | (value ? 0x4000 : 0)); }
        }

        public Type BaseEntityType()
        {
            return typeof(User);
        }

        /// <summary>
        /// Maps the client API version to the stream version. Example: API 77 gives 9, which adds
        /// the app document path; below 51 gives 6.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 81)
                return 11;
            if (ClientAPIVersion >= 78)
                return 10;
            if (ClientAPIVersion >= 77)
                return 9;
            if (ClientAPIVersion >= 76)
                return 8;
            if (ClientAPIVersion >= 51)
                return 7;
            return 6;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_Uid);
            Streaming.writeString(_LoginId, w);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Email, w);
            w.writeByte(_Status);
            w.writeByte(_Role);
            StreamingManager.writeSmallDateTime(_Created, w);
            // From version 7 on, nationality and attachment flags take one byte each; older
            // streams store nationality as a number, which loadFields reads back as a number.
            if (SaveVersion >= 7)
            {
                w.writeByte((byte)_Nationality);
                w.writeByte(AttachmentFlags);
            }
            else
                w.writeNum((long)(uint)_Nationality);
            Streaming.writeNum(_CountryCode, w);
            Streaming.writeNum(_Phone, w);
            Streaming.writeNum(_Pid, w);
            // Before version 10 only the low byte of _Flags is written, so bits 0x100 and up are
            // lost. Example: 0x0204 goes out as 0x04. The exit-as-partner date is also dropped.
            if (SaveVersion >= 10)
            {
                w.write(_Flags);
                Streaming.writeSmallDate(_ExitAsPartner, w);
            }
            else
                w.writeByte((byte)_Flags);
            // Written unconditionally, matching loadFields' fixed order for default company,
            // theme, language, company name, owner and creator.
            w.writeNum(_DefaultCompany);
            w.writeByte(_Theme);
            w.writeByte(_Language);
            Streaming.writeString(_CompanyName, w);
            Streaming.writeNum(_Belongs2Pid, w);
            Streaming.writeNum(_CreatedBy, w);
            if (SaveVersion >= 8)
            {
                Streaming.writeString(_Printer, w);
                Streaming.writeString(_StoragePath, w);
            }
            if (SaveVersion >= 9)
                Streaming.writeString(_AppDocPath, w);
            // Writes a zero byte in the position loadFields reads as _DelayUser, so a loaded user
            // always gets _DelayUser 0.
            w.writeByte0();
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Accepts only versions 6 to 11, the range Version can produce.
            if (SavedWithVersion < 6 || SavedWithVersion > 11)
                VersionException.Exit(this, SavedWithVersion);

            _Uid = (int)r.readNum();
            // Login, name and email are all read with the MaxLengthLogin limit of 50, as is the
            // company name later.
            _LoginId = Streaming.readString(r, _LoginId, MaxLengthLogin);
            _Name = Streaming.readString(r, _Name, MaxLengthLogin);
            _Email = Streaming.readString(r, _Email, MaxLengthLogin);
            _Status = r.readByte();
            _Role = r.readByte();
            _Created = StreamingManager.readSmallDateTime(r);
            // The company comes from the reader, not the stream.
            _CompanyId = r.CompanyId;
            if (SavedWithVersion >= 7)
            {
                _Nationality = (CountryCode)r.readByte();
                AttachmentFlags = r.readByte();
            }
            else
                _Nationality = (CountryCode)r.readNum();
            _CountryCode = Streaming.readNum16Null(r);
            _Phone = Streaming.readNum64Null(r);
            _Pid = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 10)
            {
                _Flags = r.readInt16();
                _ExitAsPartner = Streaming.readSmallDateNull(r);
            }
            else
                _Flags = r.readByte();
            _DefaultCompany = (int)r.readNum();
            _Theme = r.readByte();
            _Language = r.readByte();
            _CompanyName = Streaming.readString(r, _CompanyName, MaxLengthLogin);
            _Belongs2Pid = Streaming.readNum32Null(r);
            _CreatedBy = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 8)
            {
                // Printer is limited to 200 characters and the storage path to 250; both exist
                // only from version 8.
                _Printer = Streaming.readString(r, _Printer, 200);
                _StoragePath = Streaming.readString(r, _StoragePath, 250);
            }
            if (SavedWithVersion >= 9)
                _AppDocPath = Streaming.readString(r, _AppDocPath, 250);
            _DelayUser = r.readByte();
        }
        #endregion

        #region equal

        public override bool Equals(object? obj)
        {
            // Users with a nonzero id in the argument are equal when their ids match; otherwise
            // only the same instance counts as equal.
            if (obj is User user && user._Uid != 0)
                return _Uid == user._Uid;
            return ReferenceEquals(this, obj);
        }
        public override int GetHashCode()
        {
            return _Uid;
        }
        #endregion
    }
}

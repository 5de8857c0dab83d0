/*
 * Represents one row of a country's standard chart of accounts, keyed by its reference code and
 * displayed by its short description. Boolean attributes and a level value are packed into the
 * single integer _Flags through bit properties. The stream has two versions: clients at API
 * version 69 or later get version 2, which adds _VersionNo, and loadFields accepts either version.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.API.System;

namespace Torlatec.DataModel
{
    public class GLStandardCharOfAccount : TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName
    {
        int _CompanyId;
        public int _RowId;
        public CountryCode _Country;
        public int _Flags;
        public string _RefCode;
        public string _RefLookupCode;
        public string _Sorting;
        public string _RefNumber;
        public string _DescriptionShort;
        public string _Description;
        public double _VersionNo;

        public string KeyStr { get { return _RefCode; } set { _RefCode = value; } }
        public string KeyName { get { return _DescriptionShort; } }

        public string PropertyOfKeyStr {get { return "RefCode"; } }
        public DateTime UpdatedAt { get; set; }

        public Boolean HasNotes { get { return false; } set { } }
        public Boolean HasDocs { get { return false; } set { } }

        public object Attachment { get; set; }

        public Type BaseEntityType() { return typeof(GLStandardCharOfAccount); }
        public override bool Equals(Object obj)
        {
            var account = obj as GLStandardCharOfAccount;
            if (account != null && (account._RowId != 0 || _RowId != 0))
                return _RowId == account._RowId;
            return this == account;
        }
        public override int GetHashCode() { return _RowId; }

        /// <summary>
        /// Example: a client at API version 68 gets version 1, so saveFields omits _VersionNo.
        /// </summary>
        public int Version(int ClientAPIVersion) { return (ClientAPIVersion >= 69) ? 2 : 1; }

        public int ClassId() { return 194; }

        /// <summary>
        /// _Nivo occupies bits 16 to 19, using mask 983040; -983041 is that mask's complement. It
        /// therefore holds 0 to 15, and a larger value keeps only its low four bits: setting 20
        /// stores 4.
        /// </summary>
        public int _Nivo { get { return (_Flags & 983040) >> 16; } set { _Flags = _Flags & -983041 | (value & 15) << 16; } }
        /// <summary>
        /// Each of the following properties owns one bit, with values from 2 up to 32768, and its
        /// setter clears and sets only that bit.
        /// </summary>
        public bool _Nwe { get { return (_Flags & 2) != 0; } set { _Flags = _Flags & ~2 | (value ? 2 : 0); } }
        public bool _Ongew { get { return (_Flags & 4) != 0; } set { _Flags = _Flags & ~4 | (value ? 4 : 0); } }
        public bool _Aangep { get { return (_Flags & 8) != 0; } set { _Flags = _Flags & ~8 | (value ? 8 : 0); } }
        public bool _Ctrl { get { return (_Flags & 16) != 0; } set { _Flags = _Flags & ~16 | (value ? 16 : 0); } }
        public bool _BB { get { return (_Flags & 32) != 0; } set { _Flags = _Flags & ~32 | (value ? 32 : 0); } }
        public bool _ZZP { get { return (_Flags & 64) != 0; } set { _Flags = _Flags & ~64 | (value ? 64 : 0); } }
        public bool _Agro { get { return (_Flags & 128) != 0; } set { _Flags = _Flags & ~128 | (value ? 128 : 0); } }
        public bool _WKR { get { return (_Flags & 256) != 0; } set { _Flags = _Flags & ~256 | (value ? 256 : 0); } }
        public bool _EZVOF { get { return (_Flags & 512) != 0; } set { _Flags = _Flags & ~512 | (value ? 512 : 0); } }
        public bool _BV { get { return (_Flags & 1024) != 0; } set { _Flags = _Flags & ~1024 | (value ? 1024 : 0); } }
        public bool _WoCo { get { return (_Flags & 2048) != 0; } set { _Flags = _Flags & ~2048 | (value ? 2048 : 0); } }
        public bool _Bank { get { return (_Flags & 4096) != 0; } set { _Flags = _Flags & ~4096 | (value ? 4096 : 0); } }
        public bool _OZW { get { return (_Flags & 8192) != 0; } set { _Flags = _Flags & ~8192 | (value ? 8192 : 0); } }
        public bool _Nivo5 { get { return (_Flags & 16384) != 0; } set { _Flags = _Flags & ~16384 | (value ? 16384 : 0); } }
        public bool _Uitbr5 { get { return (_Flags & 32768) != 0; } set { _Flags = _Flags & ~32768 | (value ? 32768 : 0); } }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// The field order must match loadFields, and _VersionNo is appended only for version 2
        /// streams.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write((byte)_Country);
            w.writeNum(_RowId);
            w.writeNum(_Flags);
            w.writeString(_RefCode);
            w.writeString(_RefLookupCode);
            w.writeString(_Sorting);
            w.writeString(_RefNumber);
            w.writeString(_DescriptionShort);
            w.writeString(_Description);
            if (SaveVersion >= 2)
                w.writeMoney(_VersionNo);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are accepted.
            if(SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Country = (CountryCode)r.readByte();
            _RowId = (int)r.readNum();
            _Flags = (int)r.readNum();
            // String reads carry length limits: 20 for the two codes, 10 for sorting and number,
            // and 100 and 200 for the descriptions.
            _RefCode = r.readString(20);
            _RefLookupCode = r.readString(20);
            _Sorting = r.readString(10);
            _RefNumber = r.readString(10);
            _DescriptionShort = r.readString(100);
            _Description = r.readString(200);
            if (SavedWithVersion >= 2)
                _VersionNo = r.readMoney16Null();

            // A Netherlands row whose _VersionNo is still 0 after loading gets 3. This covers a
            // new object read from a version 1 stream, which never sets the field.
            if (_Country == CountryCode.Netherlands && _VersionNo == 0)
                _VersionNo = 3;
        }

        #region properties
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        #endregion
    }
}

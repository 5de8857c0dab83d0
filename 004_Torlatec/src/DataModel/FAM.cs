/*
 * Holds one fixed-asset record and converts it to and from a compact binary stream. saveFields
 * first builds a 64-bit presence mask from the fields that carry a value. It then writes the mask,
 * row id, asset key and name, and after that only the flagged fields, in a fixed order and with
 * some blocks depending on the save version. loadFields reads the same order back, resets any
 * field that was absent, and passes the values of a cached copy of the same row to the string and
 * byte readers. User-defined fields exist either as raw bytes or as a parsed TableFieldDataRow
 * that is built on first access; every user-field accessor works through that pair, scoped by
 * _CompanyId and CLASSID.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using static Torlatec.Script.parser;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A record's identity is _RowId within _CompanyId, and its key string is _Asset; Equals,
    /// GetHashCode and the streaming code all rely on those two numbers.
    /// </summary>
    public class FAM : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, ITableFieldData, IdKeyName
    {
        /// <summary>
        /// Streamed only when it differs from DateTime.MinValue (mask bit 0x1000), and loadFields
        /// resets it to MinValue when that bit is absent.
        /// </summary>
        public DateTime _UpdatedAt;
        public string _Asset;
        public string _Name;
        public string _Category;
        public string _Group;
        public string _Location;
        public string _Employee;
        public string _Insurer;
        public string _SoldTo;
        public string _Parent;
        /// <summary>
        /// Each nullable string below gets its own mask bit; null means "not written", and the
        /// loader turns an absent bit back into null.
        /// </summary>
        public string _Description;
        public string _SerialNo;
        public string _Manufacturer;
        public string _Model;
        public string _InsuranceNo;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        /// <summary>
        /// Streaming.HasValue decides whether these amounts and the dates below are flagged; an
        /// unflagged one is not written and loads as 0 or MinValue.
        /// </summary>
        public double _InsuranceAmount;
        public double _NonDepreciableAmount;
        public double _DepreciationPercent;
        public double _ResidualValue;
        public double _DecommissionCost;
        public DateTime _PurchaseDate;
        public DateTime _CapitalizationDate;
        public DateTime _DisposalDate;
        public DateTime _LastDepreciation;
        /// <summary>
        /// Bit 0 is exposed as _Blocked; the whole byte is streamed unconditionally after the
        /// amounts.
        /// </summary>
        public byte _Flags;
        public byte _AssetType;
        public byte _DepreciationPeriod;
        /// <summary>
        /// Both enums go to the stream as single bytes through casts, so their underlying values
        /// must fit in a byte.
        /// </summary>
        public AssetDepreciationMethod _DepreciationMethod;
        public AssetStatusType _Status;
        /// <summary>
        /// Raw user-field bytes as they were read from the stream; UserField parses them into
        /// userFields on demand, and saveFields writes them back unchanged when no parsed row
        /// exists.
        /// </summary>
        byte[] _CustomFields;
        /// <summary>
        /// These amounts are flagged by a plain comparison with zero rather than HasValue, and they
        /// are written only when the save version is 3 or higher.
        /// </summary>
        public double _CostValue;
        public double _Depreciation;
        public double _ManualDepreciation;
        public double _WriteUp;
        public double _WriteDown;
        public double _WriteOff;
        public double _Sale;
        public double _ReversedDepreciation;
        /// <summary>
        /// Saved as a single byte through a cast, so values above 255 wrap, for example 300 is
        /// stored as 44.
        /// </summary>
        public int _Years;

        public bool MasterIsSet()
        {
            return true;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        /// <summary>
        /// Copies the master's company id and zeroes _RowId, so the record counts as unsaved. When
        /// the master is itself a FAM, this record takes over the master's _Parent value, not the
        /// master's own key.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                _CompanyId = MasterEntity.CompanyId;
                _RowId = 0;
                var _FAM = MasterEntity as FAM;
                if (_FAM != null)
                {
                    _Parent = _FAM._Parent;
                }
            }
        }

        /// <summary>
        /// The key string maps to _Asset, and PropertyOfKeyStr reports that property under the name
        /// "Asset".
        /// </summary>
        public string KeyStr { get { return _Asset; } set { _Asset = value; } }
        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Asset"; } }

        public const int CLASSID = 200;
        /// <summary>
        /// Parsed user fields. They stay null until the UserField getter, SetUserFields or
        /// loadFields (by sharing a cached record's row) provides them; when set, they take
        /// precedence over _CustomFields.
        /// </summary>
        TableFieldDataRow userFields;
        /// <summary>
        /// Set from the reader or writer during streaming and from SetMaster; the CompanyId setter
        /// only fills it while it is still 0.
        /// </summary>
        internal int _CompanyId;

        private int _RowId;
        /// <summary>
        /// Bit 0 backs HasNotes and bit 1 backs HasDocs; the byte is always streamed right after
        /// the status byte.
        /// </summary>
        byte AttachmentFlags;

        public DateTime UpdatedAt
        {
            get
            {
                return _UpdatedAt;
            }
            set
            {
                _UpdatedAt = value;
            }
        }

        public bool HasNotes
        {
            get
            {
                return (AttachmentFlags & 1) != 0;
            }
            set
            {
                // Clears bit 0 and then ORs in the new value; for example, AttachmentFlags 2 with
                // HasNotes set to true becomes (2 & ~1) | 1 = 3.
                AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0));
            }
        }

        public bool HasDocs
        {
            get
            {
                return (AttachmentFlags & 2) != 0;
            }
            set
            {
                // Same pattern on bit 1; for example, 3 with HasDocs set to false becomes 3 & ~2 =
                // 1.
                AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0));
            }
        }
        public object Attachment { get; set; }

        public Type BaseEntityType()
        {
            return typeof(FAM);
        }
        /// <summary>
        /// When either record has a nonzero row id, the row ids decide. Two records that both have
        /// row id 0 fall back to this == rec.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as FAM;
            if (rec != null && (rec._RowId != 0 || _RowId != 0))
                return _RowId == rec._RowId;
            return this == rec;
        }
        /// <summary>
        /// Returns the row id, which matches Equals for saved records; every unsaved record hashes
        /// to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Reads and writes bit 0 of _Flags with the same clear-then-OR pattern as HasNotes.
        /// </summary>
        public bool _Blocked { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }

        /// <summary>
        /// Maps a client API version to the save format: 84 and above gives 4, 82 and 83 give 3,
        /// anything lower gives 2. For example, 83 yields 3, so the version-3 amount block is
        /// written but no version-4 bits are set.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 84)
                return 4;
            if (ClientAPIVersion >= 82)
                return 3;
            return 2;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// The write order here must match loadFields field for field, because the stream carries
        /// no field tags, only the mask.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The mask is a long because the dimension and reversed-depreciation bits lie above
            // bit 31; for example, 0x1000000000 is bit 36.
            long mask = 0;
            if (_Description != null) mask |= 0x1;
            if (_SerialNo != null) mask |= 0x2;
            if (_Manufacturer != null) mask |= 0x4;
            if (_Model != null) mask |= 0x8;
            if (_InsuranceNo != null) mask |= 0x10;
            if (_Category != null) mask |= 0x20;
            if (_DepreciationPeriod != 0) mask |= 0x40;
            if (_Location != null) mask |= 0x80;
            if (_Employee != null) mask |= 0x100;
            if (_Insurer != null) mask |= 0x200;
            if (_SoldTo != null) mask |= 0x400;
            if (_Parent != null) mask |= 0x800;
            if (_UpdatedAt != DateTime.MinValue) mask |= 0x1000;
            if (Streaming.HasValue(_InsuranceAmount)) mask |= 0x2000;
            if (Streaming.HasValue(_PurchaseDate)) mask |= 0x4000;
            if (Streaming.HasValue(_CapitalizationDate)) mask |= 0x8000;
            if (Streaming.HasValue(_DisposalDate)) mask |= 0x10000;
            if (Streaming.HasValue(_LastDepreciation)) mask |= 0x20000;
            if (Streaming.HasValue(_DepreciationPercent)) mask |= 0x100000;
            if (Streaming.HasValue(_NonDepreciableAmount)) mask |= 0x400000;
            if (Streaming.HasValue(_ResidualValue)) mask |= 0x800000;
            if (Streaming.HasValue(_DecommissionCost)) mask |= 0x1000000;
            if (Streaming.HasValue(_Depreciation)) mask |= 0x2000000;
            if (Streaming.HasValue(_ManualDepreciation)) mask |= 0x4000000;
            if (_CostValue != 0d) mask |= 0x8000000;
            // The version-4 bits are set only here. With SaveVersion 3, the flagged blocks for the
            // write-downs, write-ups, write-offs, sales and dimensions stay empty even though the
            // code that writes them is not itself version-gated.
            if (SaveVersion >= 4)
            {
                if (_WriteDown != 0d) mask |= 0x10000000;
                if (_WriteUp != 0d) mask |= 0x20000000;
                if (_WriteOff != 0d) mask |= 0x40000000;
                if (_Sale != 0d) mask |= 0x80000000;
                if (_Dim1 != null) mask |= 0x1000000000;
                if (_Dim2 != null) mask |= 0x2000000000;
                if (_Dim3 != null) mask |= 0x4000000000;
                if (_Dim4 != null) mask |= 0x8000000000;
                if (_Dim5 != null) mask |= 0x10000000000;
                if (Streaming.HasValue(_ReversedDepreciation)) mask |= 0x20000000000;
            }
            // Mask, row id, asset and name always come first; asset and name go through w.write
            // even when null, while the optional strings rely on the mask.
            w.writeNum(mask);
            w.writeNum(_RowId);
            w.write(_Asset);
            w.write(_Name);

            // A flagged string is known to be non-null, so writeNotNullStr is used; the loader
            // reads these back with length limits of 1000, 50, 100, 100 and 20.
            if ((mask & 0x1L) != 0)
                w.writeNotNullStr(_Description);
            if ((mask & 0x2L) != 0)
                w.writeNotNullStr(_SerialNo);
            if ((mask & 0x4L) != 0)
                w.writeNotNullStr(_Manufacturer);
            if ((mask & 0x8L) != 0)
                w.writeNotNullStr(_Model);
            if ((mask & 0x10L) != 0)
                w.writeNotNullStr(_InsuranceNo);
            if ((mask & 0x40L) != 0)
                w.write(_DepreciationPeriod);
            if ((mask & 0x2000L) != 0)
                Streaming.writeMoneyNotNull(_InsuranceAmount, w);
            if ((mask & 0x4000L) != 0)
                Streaming.writeSmallDate(_PurchaseDate, w);
            if ((mask & 0x8000L) != 0)
                Streaming.writeSmallDate(_CapitalizationDate, w);
            if ((mask & 0x10000L) != 0)
                Streaming.writeSmallDate(_DisposalDate, w);
            if ((mask & 0x20000L) != 0)
                Streaming.writeSmallDate(_LastDepreciation, w);
            // Written with writeMoneyNotNull, but loadFields reads it with readMoney16Null, so the
            // two calls must be changed together.
            if ((mask & 0x100000L) != 0)
                Streaming.writeMoneyNotNull(_DepreciationPercent, w);
            if ((mask & 0x400000L) != 0)
                Streaming.writeMoneyNotNull(_NonDepreciableAmount, w);
            if ((mask & 0x800000L) != 0)
                Streaming.writeMoneyNotNull(_ResidualValue, w);
            if ((mask & 0x1000000L) != 0)
                Streaming.writeMoneyNotNull(_DecommissionCost, w);

            // Version 3 adds the _Years byte, which is written unconditionally, followed by the
            // flagged amount fields in this exact order.
            if (SaveVersion >= 3)
            {
                w.writeByte((byte)_Years);
                if ((mask & 0x2000000L) != 0)
                    Streaming.writeMoney(_Depreciation, w);
                if ((mask & 0x4000000L) != 0)
                    Streaming.writeMoneyNotNull(_ManualDepreciation, w);
                if ((mask & 0x8000000L) != 0)
                    Streaming.writeMoney(_CostValue, w);
                if ((mask & 0x10000000L) != 0)
                    Streaming.writeMoney(_WriteDown, w);
                if ((mask & 0x20000000L) != 0)
                    Streaming.writeMoney(_WriteUp, w);
                if ((mask & 0x40000000L) != 0)
                    Streaming.writeMoney(_WriteOff, w);
                if ((mask & 0x80000000L) != 0)
                    Streaming.writeMoney(_Sale, w);
                // Besides its mask bit, the reversed depreciation also requires the writer's
                // ClientAPIVersion to be at least 87; loadFields checks only the mask bit.
                if ((mask & 0x20000000000L) != 0 && w.ClientAPIVersion >= 87) 
                    Streaming.writeMoney(_ReversedDepreciation, w);
            }

            // Five single bytes are always present: flags, asset type, depreciation method, status
            // and attachment flags.
            w.writeByte(_Flags);
            w.writeByte(_AssetType);
            w.writeByte((byte)_DepreciationMethod);
            w.writeByte((byte)_Status);
            w.writeByte(AttachmentFlags);

            // The update time comes after the fixed bytes and is written only when its bit 0x1000
            // was set, that is, when it is not MinValue.
            if ((mask & 0x1000L) != 0)
                StreamingManager.writeSmallDateTime(_UpdatedAt, w);

            // Reference keys follow; _Group has no mask bit and is always written through w.write,
            // the rest only when flagged.
            if ((mask & 0x20L) != 0)
                w.writeNotNullStr(_Category);
            w.write(_Group);
            if ((mask & 0x80L) != 0)
                w.writeNotNullStr(_Location);
            if ((mask & 0x100L) != 0)
                w.writeNotNullStr(_Employee);
            if ((mask & 0x200L) != 0)
                w.writeNotNullStr(_Insurer);
            if ((mask & 0x400L) != 0)
                w.writeNotNullStr(_SoldTo);
            if ((mask & 0x800L) != 0)
                w.writeNotNullStr(_Parent);
            if ((mask & 0x1000000000L) != 0)
                w.writeNotNullStr(_Dim1);
            if ((mask & 0x2000000000L) != 0)
                w.writeNotNullStr(_Dim2);
            if ((mask & 0x4000000000L) != 0)
                w.writeNotNullStr(_Dim3);
            if ((mask & 0x8000000000L) != 0)
                w.writeNotNullStr(_Dim4);
            if ((mask & 0x10000000000L) != 0)
                w.writeNotNullStr(_Dim5);


            // _CompanyId is taken from the writer before UserFieldDef runs, because the field
            // definitions are looked up by that company id.
            _CompanyId = w.CompanyId;
            // A parsed row is repacked against the current definitions; if packing yields null, a
            // single zero byte is written instead. Without a parsed row, the original
            // _CustomFields bytes are written back unchanged.
            if (userFields != null)
            {
                StreamingManagerReuse usObj = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (usObj != null)
                {
                    w.writeBytes(usObj);
                    // The packed buffer is released right after its bytes are written, so it must
                    // not be used after this point.
                    usObj.Release();
                }
                else
                    w.writeByte0();
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Accepts save versions 2 to 4 only; anything else goes to VersionException.Exit before
        /// any field is touched.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            long mask = r.readNum();
            _RowId = (int)r.readNum();
            // Looks up a cached record with the same company, type and row id, falling back to
            // this; its values are handed to readString and readBytes below.
            var org = (FAM)Company.GetRecordFromCache(_CompanyId, typeof(FAM), _RowId) ?? this;
            // The flagged branches below only assign when their bit is set, so these fields are
            // reset first. _PurchaseDate is not reset, and neither is _Years when the version is
            // 2, so an absent value keeps whatever the object held before.
            _CapitalizationDate = DateTime.MinValue;
            _DisposalDate = DateTime.MinValue;
            _LastDepreciation = DateTime.MinValue;
            _InsuranceAmount = 0.0D;
            _DepreciationPercent = 0.0D;
            _NonDepreciableAmount = 0.0D;
            _ResidualValue = 0.0D;
            _DecommissionCost = 0.0D;
            _Depreciation = 0.0D;
            _ManualDepreciation = 0.0D;
            _CostValue = 0.0D;
            _WriteDown = 0.0D;
            _WriteUp = 0.0D;
            _WriteOff = 0.0D;
            _Sale = 0.0D;
            _ReversedDepreciation = 0.0D;
            // The numbers passed to readString are the maximum lengths for each field: 40 for the
            // asset key and 100 for the name.
            _Asset = Streaming.readString(r, org._Asset, 40);
            _Name = Streaming.readString(r, org._Name, 100);
            if ((mask & 0x1L) != 0)
                _Description = Streaming.readString(r, org._Description, 1000);
            else
                _Description = null;
            if ((mask & 0x2L) != 0)
                _SerialNo = Streaming.readString(r, org._SerialNo, 50);
            else
                _SerialNo = null;
            if ((mask & 0x4L) != 0)
                _Manufacturer = Streaming.readString(r, org._Manufacturer, 100);
            else
                _Manufacturer = null;
            if ((mask & 0x8L) != 0)
                _Model = Streaming.readString(r, org._Model, 100);
            else
                _Model = null;
            if ((mask & 0x10L) != 0)
                _InsuranceNo = Streaming.readString(r, org._InsuranceNo, 20);
            else
                _InsuranceNo = null;
            // An absent period is reset to 0, mirroring saveFields, which flags it only when it is
            // nonzero.
            if ((mask & 0x40L) != 0)
                _DepreciationPeriod = r.readByte();
            else
                _DepreciationPeriod = 0;
            if ((mask & 0x2000L) != 0)
                _InsuranceAmount = Streaming.readMoney(r);
            if ((mask & 0x4000L) != 0)
                _PurchaseDate = Streaming.readSmallDate(r);
            if ((mask & 0x8000L) != 0)
                _CapitalizationDate = Streaming.readSmallDate(r);
            if ((mask & 0x10000L) != 0)
                _DisposalDate = Streaming.readSmallDate(r);
            if ((mask & 0x20000L) != 0)
                _LastDepreciation = Streaming.readSmallDate(r);
            // Read with readMoney16Null to mirror writeMoneyNotNull in saveFields; the other
            // amounts use readMoney.
            if ((mask & 0x100000L) != 0)
                _DepreciationPercent = Streaming.readMoney16Null(r);
            if ((mask & 0x400000L) != 0)
                _NonDepreciableAmount = Streaming.readMoney(r);
            if ((mask & 0x800000L) != 0)
                _ResidualValue = Streaming.readMoney(r);
            if ((mask & 0x1000000L) != 0)
                _DecommissionCost = Streaming.readMoney(r);

            // The version-3 block must be read only when the writer produced it; _Years is always
            // present inside that block.
            if (SavedWithVersion >= 3)
            {
                _Years = r.readByte();
                if ((mask & 0x2000000L) != 0)
                    _Depreciation = Streaming.readMoney(r);
                if ((mask & 0x4000000L) != 0)
                    _ManualDepreciation = Streaming.readMoney(r);
                if ((mask & 0x8000000L) != 0)
                    _CostValue = Streaming.readMoney(r);
                if ((mask & 0x10000000L) != 0)
                    _WriteDown = Streaming.readMoney(r);
                if ((mask & 0x20000000L) != 0)
                    _WriteUp = Streaming.readMoney(r);
                if ((mask & 0x40000000L) != 0)
                    _WriteOff = Streaming.readMoney(r);
                if ((mask & 0x80000000L) != 0)
                    _Sale = Streaming.readMoney(r);
                if ((mask & 0x20000000000L) != 0)
                    _ReversedDepreciation = Streaming.readMoney(r);
            }

            // These five bytes are read unconditionally, in the same order saveFields writes them.
            _Flags = r.readByte();
            _AssetType = r.readByte();
            _DepreciationMethod = (AssetDepreciationMethod)r.readByte();
            _Status = (AssetStatusType)r.readByte();
            AttachmentFlags = r.readByte();

            if ((mask & 0x1000L) != 0)
                _UpdatedAt = StreamingManager.readSmallDateTime(r);
            else
                _UpdatedAt = DateTime.MinValue;

            // Each reference key is read with the type of the record it points to, such as
            // FAMCategory, Employee, Creditor, Debtor, FAM or a GL dimension type.
            if ((mask & 0x20L) != 0)
                _Category = Streaming.ReadKeyStr(r, typeof(FAMCategory));
            else
                _Category = null;
            // _Group has no mask bit, so it is always read, just as it is always written.
            _Group = Streaming.ReadKeyStr(r, typeof(FAMGroup));
            if ((mask & 0x80L) != 0)
                _Location = Streaming.ReadKeyStr(r, typeof(FAMLocation));
            else
                _Location = null;
            if ((mask & 0x100L) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = null;
            if ((mask & 0x200L) != 0)
                _Insurer = Streaming.ReadKeyStr(r, typeof(Creditor));
            else
                _Insurer = null;
            if ((mask & 0x400L) != 0)
                _SoldTo = Streaming.ReadKeyStr(r, typeof(Debtor));
            else
                _SoldTo = null;
            if ((mask & 0x800L) != 0)
                _Parent = Streaming.ReadKeyStr(r, typeof(FAM));
            else
                _Parent = null;
            if ((mask & 0x1000000000L) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = null;
            if ((mask & 0x2000000000L) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = null;
            if ((mask & 0x4000000000L) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = null;
            if ((mask & 0x8000000000L) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = null;
            if ((mask & 0x10000000000L) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = null;
            bool copyFields;
            // readBytes receives the cached record's bytes and reports through copyFields whether
            // they were reused. Only then, and only when the reader is not for internal use, is
            // the cached parsed row shared; otherwise userFields is cleared so that UserField
            // parses the fresh bytes on demand.
            _CustomFields = Streaming.readBytes(org._CustomFields, r, out copyFields);
            if (!r.InternalUse && copyFields)
                userFields = org.userFields;
            else
                userFields = null;
        }

        /// <summary>
        /// With nothing parsed and no raw bytes, returns null without creating a row; otherwise it
        /// goes through UserField, which may parse _CustomFields first.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields == null)
                return _CustomFields == null ? null : UserField[index];
            else
                return userFields[index];
        }

        /// <summary>
        /// Each typed getter passes null as the row when nothing is stored and leaves the default
        /// value to the TableFieldDataRow helper, so it never forces parsing when _CustomFields is
        /// null.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
            return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public string GetUserFieldString(int index)
        {
            return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        /// <summary>
        /// The name overloads resolve the index through GetUserFieldIndex, keyed by company and
        /// CLASSID, and delegate to the index versions.
        /// </summary>
        public long GetUserFieldInt64(string Name)
        {
            return GetUserFieldInt64(GetUserFieldIndex(Name));
        }
        public DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(GetUserFieldIndex(Name));
        }
        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));
        }
        public double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(GetUserFieldIndex(Name));
        }
        public float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(GetUserFieldIndex(Name));
        }
        public bool GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(GetUserFieldIndex(Name));
        }
        public string GetUserFieldString(string Name)
        {
            return GetUserFieldString(GetUserFieldIndex(Name));
        }
        /// <summary>
        /// Setter by name; like every name overload, it depends on _CompanyId already being set, or
        /// the index lookup runs against company 0.
        /// </summary>
        public void SetUserFieldInt64(string Name, long value)
        {
            SetUserFieldInt64(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldBoolean(string Name, bool value)
        {
            SetUserFieldBoolean(GetUserFieldIndex(Name), value);
        }
        public void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(GetUserFieldIndex(Name), value);
        }
        /// <summary>
        /// A default value written to a record that has neither parsed nor raw fields is dropped,
        /// so no row is created. For example, SetUserFieldInt64(3, 0) on a new record leaves
        /// userFields null, while 5 would create the row through UserField.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0L || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// For the nullable date, null is the default that is skipped when no fields exist yet.
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != null || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0f || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Both null and the empty string count as the default here.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// User fields share the class id, 200, as their table id.
        /// </summary>
        public int UserFieldTableId()
        {
            return CLASSID;
        }
        /// <summary>
        /// Field definitions are scoped by company and CLASSID, so they depend on _CompanyId being
        /// set before the call.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }
        public object GetUserField(string Name)
        {
            // Both GetUserField and SetUserField pass UserField, so calling them creates the
            // parsed row even when no value is stored.
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }
        /// <summary>
        /// Goes through the UserField getter, so it always creates the parsed row, unlike the typed
        /// setters.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }
        public IEnumerable<UserDefinedField> UserFields
        {
            get
            {
                return UserFieldDef();
            }
        }
        /// <summary>
        /// Reads the field as a string key and resolves the referenced record by table id;
        /// FieldMasterRef below does the same by type.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
        /// <summary>
        /// Replaces the parsed row with the given values; _CustomFields stays as it was, but
        /// saveFields writes the new row because it prefers userFields.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        /// <summary>
        /// Builds the parsed row from _CustomFields, which may be null, together with company and
        /// class id the first time it is read, then caches it; the setter can replace or clear it.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID));
            }
            set
            {
                userFields = value;
            }
        }

        public FAM()
        {
        }

        /// <summary>
        /// The setter only takes effect while _CompanyId is 0, so a record cannot be moved to
        /// another company through it; SetMaster and streaming assign the field directly.
        /// </summary>
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        /// <summary>
        /// Unlike CompanyId, the row id can be overwritten freely; changing it alters Equals and
        /// GetHashCode, so it should not change while the record sits in a hashed collection.
        /// </summary>
        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                _RowId = value;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    #region Class CrmProspect

    public class CrmProspect : TorlatecBaseEntity, TorlatecStreamableEntity, ITableFieldData, IdKey, IRowId, Torlatec.Script.parser.ObjectWithUserDefinedFields
    {
        // class and database constants
        public DateTime _UpdatedAt;

        internal byte AttachmentFlags;

        public const int CLASSID = 184;

        // internal variable for fields 

        private TableFieldDataRow userFields;


        // field values 

        private const byte _DCType = 0; // db only

        private int _CompanyId;

        /// <summary>
        /// Identifier
        /// </summary>
        public int _RowId;
        /// <summary>
        /// Name
        /// </summary>
        public string _Name;
        /// <summary>
        /// Address1
        /// The address can be left empty if it is unknown. It must always be updated to reflect changes in the address.
        /// </summary>
        public string _Address1;
        /// <summary>
        /// Address2
        /// The address can be left empty if it is unknown. It must always be updated to reflect changes in the address.
        /// </summary>
        public string _Address2;
        public string _Address3;
        public string _City;
        public CountryCode _Country;
        /// <summary>
        /// ZIP Code
        /// </summary>
        public string _ZipCode;
        /// <summary>
        /// Default Currency. Used to convert client currency to company currency
        /// Note that DebtorInvoice.CurrencyType and CreditorInvoice.CurrencyType should be set to this value to determine exchange rate.
        /// <see cref="T:Torlatec.API.DebtorAPI.Invoice" />
        /// <see cref="T:Torlatec.API.CreditorAPI.Invoice" />
        /// </summary>
        public Currencies _Currency;
        /// <summary>
        /// Collection of phone numbers
        /// </summary>
        public string _Phone;
        public string _Group;
        public VatZones _VatZone;
        public byte _PriceGroup;
        public double _EndDiscountPct;
        private byte _Flags;
        public string _LegalIdent;
        public string _EAN;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _InvoiceEmail;
        public string _Www;
        public string _PriceList;
        public string _Employee;
        public string _ItemNameGroup;
        public string _LayoutGroup;
        public string _DebGroup;
        public Language _Language;
        public string _ContactPerson;
        public string _ContactEmail;
        public string _MobilPhone;
        public long _Interests;
        public long _Products;

        private byte[] _CustomFields; // not to read/write as memory variable, we use userFields in stead

        // Parent relations
        public bool MasterIsSet()
        {
            return true;
        }
        public Type GetMaster()
        {
            return typeof(Company);
        }
        /// <summary>
        /// Clears the row id, so the record is treated as a new row under the master's company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            _RowId = 0;
        }
        // Key and Name/Value properties

        /// <summary>
        /// Uses field: RowId 
        /// </summary>
        public string KeyStr
        {
            // The row id is rendered through NumberConvert.ToStringNull, and the setter parses the
            // key string back with NumberConvert.ToInt.
            get { return Torlatec.Common.Utility.NumberConvert.ToStringNull(_RowId); }
            set { _RowId = (int)Torlatec.Common.Utility.NumberConvert.ToInt(value); }
        }

        public string KeyName { get { return _Name; } }

        public string PropertyOfKeyStr { get { return "RowId"; } }
        public DateTime UpdatedAt { get { return _UpdatedAt; } set { _UpdatedAt = value; } }
        public object Attachment { get; set; }
        /// <summary>
        /// Bit 1 of AttachmentFlags is notes and bit 2 is docs. The whole byte is streamed under
        /// mask bit 0x100000000000.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); } }

        public Type BaseEntityType()
        {
            return typeof(CrmProspect);
        }

        /// <summary>
        /// Two records with a non-zero row id compare by id only. When both ids are 0, only the
        /// same instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var x = obj as CrmProspect;
            if (x != null)
            {
                if (x._RowId != 0 || _RowId != 0)
                    return (_RowId == x._RowId);
            }
            return object.ReferenceEquals(this, x);
        }
        public override int GetHashCode()
        {
            // Consistent with Equals: records with equal ids share a hash. All unsaved records
            // hash to 0.
            return _RowId;
        }
        public int ClassId()
        {
            return CLASSID;
        }


        public bool _Blocked
        {
            get
            {
                return (_Flags & 0x1) != 0;
            }
            set
            {
                // Only bit 0x1 of _Flags is used here. Other bits are preserved and are streamed
                // as a whole byte.
                _Flags = (byte)((_Flags & ~(0x1)) | (value ? 1 : 0));
            }
        }


        // streaming methods

        public int Version(int ClientAPIVersion)
        {
            // Always 1, whatever the client API version. loadFields accepts only this value.
            return 1;
        }

        /// <summary>
        /// Writes the version 1 layout: row id, name, a 64-bit presence mask, then only the values
        /// whose mask bit is set. loadFields reads them back in exactly this order, so the order of
        /// writes and the bit each value uses must change in both methods together.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {

            w.writeNum(_RowId);

            w.write(_Name);

            // A bit is set only when the value differs from its default (null, 0, Domestic or
            // DateTime.MinValue). The reader restores that default when the bit is clear. For
            // example, a prospect with only Address1 and City filled in gives a mask of 0x2 | 0x10
            // = 0x12.
            long hasValuesFlag = 0;
            if (_InvoiceEmail != null)
                hasValuesFlag |= 0x1;
            if (_Address1 != null)
                hasValuesFlag |= 0x2;
            if (_Address2 != null)
                hasValuesFlag |= 0x4;
            if (_Address3 != null)
                hasValuesFlag |= 0x8;
            if (_City != null)
                hasValuesFlag |= 0x10;
            if (_Phone != null)
                hasValuesFlag |= 0x20;
            if (_ZipCode != null)
                hasValuesFlag |= 0x40;
            // Bits 0x800, 0x2000 to 0x10000, 0x400000, 0x800000, 0x10000000 to 0x80000000,
            // 0x400000000, 0x800000000 and 0x20000000000 are not assigned in this class. Giving
            // one a meaning changes the stream format on both sides.
            if (_PriceGroup != 0)
                hasValuesFlag |= 0x100;
            if (_EndDiscountPct != 0)
                hasValuesFlag |= 0x400;
            if (_Currency != 0)
                hasValuesFlag |= 0x80;
            if (_VatZone != VatZones.Domestic)
                hasValuesFlag |= 0x200;
            // This bit and every later one lie above 32 bits, so the mask must stay a long. With
            // an int mask these values could not be represented.
            if (_Language != 0)
                hasValuesFlag |= 0x100000000;
            if (_PriceList != null)
                hasValuesFlag |= 0x1000;
            if (_Employee != null)
                hasValuesFlag |= 0x20000;
            if (_ItemNameGroup != null)
                hasValuesFlag |= 0x40000;
            if (_Group != null)
                hasValuesFlag |= 0x80000;
            if (_LegalIdent != null)
                hasValuesFlag |= 0x100000;
            if (_ContactPerson != null)
                hasValuesFlag |= 0x1000000;
            if (_ContactEmail != null)
                hasValuesFlag |= 0x2000000;
            if (_MobilPhone != null)
                hasValuesFlag |= 0x4000000;
            if (_EAN != null)
                hasValuesFlag |= 0x8000000;
            if (_LayoutGroup != null)
                hasValuesFlag |= 0x200000000;
            if (_Dim1 != null)
                hasValuesFlag |= 0x1000000000;
            if (_Dim2 != null)
                hasValuesFlag |= 0x2000000000;
            if (_Dim3 != null)
                hasValuesFlag |= 0x4000000000;
            if (_Dim4 != null)
                hasValuesFlag |= 0x8000000000;
            if (_Dim5 != null)
                hasValuesFlag |= 0x10000000000;
            // Interests and Products are decided by Streaming.HasValue and not by a compare with
            // null, because they are numbers rather than references.
            if (Streaming.HasValue(_Interests))
                hasValuesFlag |= 0x40000000000;
            if (Streaming.HasValue(_Products))
                hasValuesFlag |= 0x80000000000;
            if (AttachmentFlags != 0)
                hasValuesFlag |= 0x100000000000;
            if (_DebGroup != null)
                hasValuesFlag |= 0x200000000000;
            if (_UpdatedAt != DateTime.MinValue)
                hasValuesFlag |= 0x400000000000;
            if (_Www != null)
                hasValuesFlag |= 0x800000000000;
            w.writeNum((long)hasValuesFlag);
            // The write order follows the layout and not the bit order. InvoiceEmail (0x1) is
            // written near the end, and Currency (0x80) is written before PriceGroup (0x100).
            if ((hasValuesFlag & 0x2) != 0)
                w.writeNotNullStr(_Address1);
            if ((hasValuesFlag & 0x4) != 0)
                w.writeNotNullStr(_Address2);
            if ((hasValuesFlag & 0x8) != 0)
                w.writeNotNullStr(_Address3);
            if ((hasValuesFlag & 0x10) != 0)
                w.writeNotNullStr(_City);
            if ((hasValuesFlag & 0x20) != 0)
                w.writeNotNullStr(_Phone);
            if ((hasValuesFlag & 0x40) != 0)
                w.writeNotNullStr(_ZipCode);
            if ((hasValuesFlag & 0x80) != 0)
                w.writeByte((byte)_Currency);
            if ((hasValuesFlag & 0x100) != 0)
                w.writeByte(_PriceGroup);
            if ((hasValuesFlag & 0x400) != 0)
                Streaming.writeMoneyNotNull(_EndDiscountPct, w);
            // Flags and Country have no mask bit and are always written, even when zero.
            w.writeByte(_Flags);
            w.writeByte((byte)_Country);
            if ((hasValuesFlag & 0x200) != 0)
                w.writeByte((byte)_VatZone);
            if ((hasValuesFlag & 0x1000) != 0)
                w.writeNotNullStr(_PriceList);
            if ((hasValuesFlag & 0x200000000) != 0)
                w.writeNotNullStr(_LayoutGroup);
            if ((hasValuesFlag & 0x1000000000) != 0)
                w.writeNotNullStr(_Dim1);
            if ((hasValuesFlag & 0x2000000000) != 0)
                w.writeNotNullStr(_Dim2);
            if ((hasValuesFlag & 0x4000000000) != 0)
                w.writeNotNullStr(_Dim3);
            if ((hasValuesFlag & 0x8000000000) != 0)
                w.writeNotNullStr(_Dim4);
            if ((hasValuesFlag & 0x10000000000) != 0)
                w.writeNotNullStr(_Dim5);
            if ((hasValuesFlag & 0x20000) != 0)
                w.writeNotNullStr(_Employee);
            if ((hasValuesFlag & 0x40000) != 0)
                w.writeNotNullStr(_ItemNameGroup);
            if ((hasValuesFlag & 0x80000) != 0)
                w.writeNotNullStr(_Group);
            if ((hasValuesFlag & 0x200000000000) != 0)
                w.writeNotNullStr(_DebGroup);
            if ((hasValuesFlag & 0x100000) != 0)
                w.writeNotNullStr(_LegalIdent);
            if ((hasValuesFlag & 0x8000000) != 0)
                w.writeNotNullStr(_EAN);
            if ((hasValuesFlag & 0x1) != 0)
                w.writeNotNullStr(_InvoiceEmail);
            if ((hasValuesFlag & 0x100000000) != 0)
                w.writeByte((byte)_Language);
            if ((hasValuesFlag & 0x1000000) != 0)
                w.writeNotNullStr(_ContactPerson);
            if ((hasValuesFlag & 0x2000000) != 0)
                w.writeNotNullStr(_ContactEmail);
            if ((hasValuesFlag & 0x4000000) != 0)
                w.writeNotNullStr(_MobilPhone);
            if ((hasValuesFlag & 0x40000000000) != 0)
                w.writeNum(_Interests);
            if ((hasValuesFlag & 0x80000000000) != 0)
                w.writeNum(_Products);
            if ((hasValuesFlag & 0x100000000000) != 0)
                w.writeByte(AttachmentFlags);
            if ((hasValuesFlag & 0x400000000000) != 0)
                StreamingManager.writeSmallDateTime(_UpdatedAt, w);
            if ((hasValuesFlag & 0x800000000000) != 0)
                w.writeNotNullStr(_Www);

            // The company id is taken from the writer before the user fields are packed, because
            // UserFieldDef looks up the field layout by _CompanyId.
            _CompanyId = w.CompanyId;
            // A materialised user-field row takes precedence over the raw bytes, because edits
            // made through UserField or SetUserFields exist only there. When packing gives no
            // stream, a single zero byte is written.
            if (userFields != null)
            {
                var stream = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (stream != null)
                {
                    w.writeBytes(stream);
                    // The packed stream is released only after its bytes have been copied into the
                    // writer.
                    stream.Release();
                }
                else
                    w.writeByte(0);
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }
        /// <summary>
        /// Reads the layout written by saveFields. Any version other than 1 is passed to
        /// VersionException.Exit.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            // The company id comes from the reader, so records loaded from a stream belong to the
            // reader's company.
            _CompanyId = r.CompanyId;

            _RowId = (int)(long)r.readNum();

            // The cached record with the same row id, or this object when none is cached, supplies
            // the reference values handed to the string and byte readers.
            var defValue = Company.GetRecordFromCache(_CompanyId, BaseEntityType(), _RowId) as CrmProspect;
            if (defValue == null)
                defValue = this;

            _Name = Streaming.readStringClientOrg(r, defValue._Name, 60);

            // Each branch below must consume exactly the bytes that saveFields wrote for the same
            // bit, and in the same sequence. A mismatch shifts every following value.
            long hasValuesFlag = r.readNum();
            if ((hasValuesFlag & 0x2) != 0)
                _Address1 = Streaming.readStringClientOrg(r, defValue._Address1, 60);
            else
                _Address1 = null;
            if ((hasValuesFlag & 0x4) != 0)
                _Address2 = Streaming.readStringClientOrg(r, defValue._Address2, 60);
            else
                _Address2 = null;
            if ((hasValuesFlag & 0x8) != 0)
                _Address3 = Streaming.readStringClientOrg(r, defValue._Address3, 60);
            else
                _Address3 = null;
            if ((hasValuesFlag & 0x10) != 0)
                _City = Streaming.readStringClientOrg(r, defValue._City, 30);
            else
                _City = null;
            if ((hasValuesFlag & 0x20) != 0)
                _Phone = Streaming.readStringClientOrg(r, defValue._Phone, 20);
            else
                _Phone = null;
            if ((hasValuesFlag & 0x40) != 0)
                _ZipCode = Streaming.readStringClientOrg(r, defValue._ZipCode, 12);
            else
                _ZipCode = null;
            if ((hasValuesFlag & 0x80) != 0)
                _Currency = (Currencies)r.readByte();
            else
                _Currency = 0;

            // PriceGroup and EndDiscountPct have no else branch below, so they are cleared here
            // first. Without this, values from a previous load would survive when the bit is
            // clear.
            _PriceGroup = 0;
            _EndDiscountPct = 0;

            if ((hasValuesFlag & 0x100) != 0)
                _PriceGroup = r.readByte();
            if ((hasValuesFlag & 0x400) != 0)
                _EndDiscountPct = Streaming.readMoney16(r);
            // Flags and Country are always present in the stream, matching the unconditional
            // writes in saveFields.
            _Flags = r.readByte();
            _Country = (CountryCode)r.readByte();
            if ((hasValuesFlag & 0x200) != 0)
                _VatZone = (VatZones)r.readByte();
            else
                _VatZone = VatZones.Domestic;
            if ((hasValuesFlag & 0x1000) != 0)
                _PriceList = Streaming.ReadKeyStr(r, typeof(DebtorPriceList));
            else
                _PriceList = null;
            if ((hasValuesFlag & 0x200000000) != 0)
                _LayoutGroup = Streaming.ReadKeyStr(r, typeof(DebtorLayoutGroup));
            else
                _LayoutGroup = null;
            if ((hasValuesFlag & 0x1000000000) != 0)
                _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dim1 = null;
            if ((hasValuesFlag & 0x2000000000) != 0)
                _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dim2 = null;
            if ((hasValuesFlag & 0x4000000000) != 0)
                _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dim3 = null;
            if ((hasValuesFlag & 0x8000000000) != 0)
                _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dim4 = null;
            if ((hasValuesFlag & 0x10000000000) != 0)
                _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dim5 = null;
            if ((hasValuesFlag & 0x20000) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = null;
            if ((hasValuesFlag & 0x40000) != 0)
                _ItemNameGroup = Streaming.ReadKeyStr(r, typeof(InvItemNameGroup));
            else
                _ItemNameGroup = null;
            if ((hasValuesFlag & 0x80000) != 0)
                _Group = Streaming.ReadKeyStr(r, typeof(CrmGroup));
            else
                _Group = null;
            if ((hasValuesFlag & 0x200000000000) != 0)
                _DebGroup = Streaming.ReadKeyStr(r, typeof(DebtorGroup));
            else
                _DebGroup = null;
            if ((hasValuesFlag & 0x100000) != 0)
                _LegalIdent = Streaming.readStringClientOrg(r, defValue._LegalIdent, 20);
            else
                _LegalIdent = null;
            if ((hasValuesFlag & 0x8000000) != 0)
                _EAN = Streaming.readStringClientOrg(r, defValue._EAN, 13);
            else
                _EAN = null;
            if ((hasValuesFlag & 0x1) != 0)
                _InvoiceEmail = Streaming.readStringClientOrg(r, defValue._InvoiceEmail, 60);
            else
                _InvoiceEmail = null;
            if ((hasValuesFlag & 0x100000000) != 0)
                _Language = (Language)r.readByte();
            else
                _Language = 0;

            // These three have no else branch below either, so they are reset before their
            // optional reads.
            _UpdatedAt = DateTime.MinValue;
            _Interests = 0;
            _Products = 0;

            if ((hasValuesFlag & 0x1000000) != 0)
                _ContactPerson = Streaming.readStringClientOrg(r, defValue._ContactPerson, 30);
            else
                _ContactPerson = null;
            if ((hasValuesFlag & 0x2000000) != 0)
                _ContactEmail = Streaming.readStringClientOrg(r, defValue._ContactEmail, 60);
            else
                _ContactEmail = null;
            if ((hasValuesFlag & 0x4000000) != 0)
                _MobilPhone = Streaming.readStringClientOrg(r, defValue._MobilPhone, 20);
            else
                _MobilPhone = null;
            if ((hasValuesFlag & 0x40000000000) != 0)
                _Interests = r.readNum();
            if ((hasValuesFlag & 0x80000000000) != 0)
                _Products = r.readNum();
            if ((hasValuesFlag & 0x100000000000) != 0)
                AttachmentFlags = r.readByte();
            else
                AttachmentFlags = 0;
            if ((hasValuesFlag & 0x400000000000) != 0)
                this._UpdatedAt = StreamingManager.readSmallDateTime(r);
            if ((hasValuesFlag & 0x800000000000) != 0)
                _Www = Streaming.readStringClientOrg(r, defValue._Www, 60);
            else
                _Www = null;

            // unchanged is reported by Streaming.readBytes while it reads the custom-field
            // bytes against the cached record's bytes.
            bool unchanged;
            _CustomFields = Streaming.readBytes(defValue._CustomFields, r, out unchanged);

            // When the bytes changed, or the reader is for internal use, the cached row is
            // dropped. UserField then rebuilds it lazily from _CustomFields. Otherwise the cached
            // record's row object is reused, so both records refer to the same instance.
            if (!r.InternalUse && unchanged)
                userFields = defValue.userFields; // point to the same as default, to not spend more memory 
            else
                userFields = null;
        }


        /// <summary>
        /// No metadata available, returned should then be casted  by the user to the right type: <see cref="CrmProspect.GetUserFieldInt64"/>, <see cref="CrmProspect.GetUserFieldDateTime"/>, <see cref="CrmProspect.GetUserFieldDateTimeNull"/>, <see cref="CrmProspect.GetUserFieldDouble"/>, <see cref="CrmProspect.GetUserFieldSingle"/>, <see cref="CrmProspect.GetUserFieldBoolean"/>, <see cref="CrmProspect.GetUserFieldString"/>
        /// For Metadata, see <see cref="CrmProspect.GetUserField(string)"/> and <see cref="CrmProspect.SetUserField(string, object)"/>
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>The object saved </returns>
        public object GetUserFieldIdx(int index)
        {
            // When neither a row nor raw bytes exist, null is returned without creating an empty
            // row.
            return userFields == null ? (_CustomFields == null ? null : UserField[index]) : userFields[index];
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns 0. If saved value is not 64, then conversion is done
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public long GetUserFieldInt64(int index)
        {
            // The same null rule applies here: with no row and no bytes, the helper receives null
            // and returns its default instead of allocating a row.
            return (long)TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns DateTime.MinValue. 
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>DateTime stored, if not available, returns 0</returns>
        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns null. 
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>DateTime stored, if not available, returns 0</returns>
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns 0. If saved value is not double, then conversion is done
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns 0. If saved value is not float, then conversion is done
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns false. 
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>Value stored, if not available, returns false </returns>
        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns null. 
        /// </summary>
        /// <param name="index">The index of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public string GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns 0. If saved value is not 64, then conversion is done
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public long GetUserFieldInt64(string Name)
        {
            return GetUserFieldInt64(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns DateTime.MinValue. 
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns DateTime.MinValue </returns>
        public DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(GetUserFieldIndex(Name));
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns null
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns null</returns>
        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(GetUserFieldIndex(Name));
        }

        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns 0. If saved value is not double, then conversion is done
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(GetUserFieldIndex(Name));
        }
        /// <summary>
        /// No metadata available (<see cref="GetUserField(string)"/> to get it), If not set (null) returns 0. If saved value is not float, then conversion is done
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(GetUserFieldIndex(Name));
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns false. If saved value is not boolean, then conversion is done, except for strings, '0' and 'false' converts to false, other non-empty strings to true
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns false </returns>
        public bool GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(GetUserFieldIndex(Name));
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), If not set (null) returns null. 
        /// </summary>
        /// <param name="Name">The name of value to get</param>
        /// <returns>Value stored, if not available, returns 0</returns>
        public string GetUserFieldString(string Name)
        {
            return GetUserFieldString(GetUserFieldIndex(Name));
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it),Doesn't change anything, if user dataset is not present and value is 0
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldInt64(string Name, long value)
        {
            SetUserFieldInt64(GetUserFieldIndex(Name), value);
        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it),Doesn't change anything, if user dataset is not present and value is DateTime.MinValue
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(GetUserFieldIndex(Name), value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is null
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is 0
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(GetUserFieldIndex(Name), value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it),Doesn't change anything, if user dataset is not present and value is 0
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(GetUserFieldIndex(Name), value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is false
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldBoolean(string Name, bool value)
        {
            SetUserFieldBoolean(GetUserFieldIndex(Name), value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is null or empty string
        /// </summary>
        /// <param name="Name">The name of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(GetUserFieldIndex(Name), value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it),Doesn't change anything, if user dataset is not present and value is 0
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldInt64(int index, long value)
        {
            // With no row and no stored bytes, a default value (here 0) is not stored. A row is
            // created only when there is something to keep. The same rule applies in the other
            // typed setters.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it),Doesn't change anything, if user dataset is not present and value is DateTime.MinValue
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is null 
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value.HasValue || _CustomFields != null)
                UserField.setValue(index, value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is 0
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);

        }
        /// <summary>
        /// No metadata available (<see cref="CrmProspect.GetUserField(string)"/> to get it), Doesn't change anything, if user dataset is not present and value is 0
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);

        }
        /// <summary>
        /// No metadata available, Doesn't change anything, if user dataset is not present and value is false
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != false || _CustomFields != null)
                UserField.setValue(index, value);

        }
        /// <summary>
        /// No metadata available, Doesn't change anything, if user dataset is not present and value is null or empty string
        /// </summary>
        /// <param name="index">The index of value to set</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldString(int index, string value)
        {
            // An empty string counts as a default here, just like null.
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);

        }


        // data row metadata support funcions

        /// <summary>
        /// Gets the class Id associated with the user fields
        /// </summary>
        /// <returns>the ClassId <see cref="CrmProspect.CLASSID"/></returns>
        public int UserFieldTableId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Gives an array with metadata on fields, sorted by field index, with enumeration disabled flagged as not visible
        /// </summary>
        /// <returns>metadata array on fields</returns>
        public TableField[] UserFieldDef()
        {
            // The layout is looked up by company and CLASSID, so the result depends on _CompanyId
            // having been set.
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }

        /// <summary>
        /// Gets the index of a specific user defined field
        /// </summary>
        /// <param name="Name">Field name as defined in table layout</param>
        /// <returns>the index of the field defined as user field, -1 if not found</returns>
        public int GetUserFieldIndex(string Name)
        {
            // Returns -1 when the name is not defined. The name-based accessors pass that index on
            // unchanged.
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }

        /// <summary>
        /// Gets the value of a specific user defined field
        /// </summary>
        /// <param name="Name">Field name as defined in table layout</param>
        /// <returns>The saved value, null if none or not found</returns>
        public object GetUserField(string Name)
        {
            // Goes through UserField, so a row is created even for a read.
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        /// <summary>
        /// Sets the value of a specific user defined field, (objects conversion done if needed)
        /// </summary>
        /// <param name="Name">Field name as defined in table layout</param>
        /// <param name="value">The value to be saved</param>
        /// <returns>true if changed</returns>
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }
        /// <summary>
        /// Sets the value of a specific user defined field, (objects conversion done if needed)
        /// </summary>
        /// <param name="index">Field index as defined in table layout, first is index 0</param>
        /// <param name="value">The value to be saved</param>
        public void SetUserFieldIdx(int index, object value)
        {
            // Goes through UserField, so the row is created on first use even when the value is a
            // default.
            UserField[index] = value;
        }
        /// <summary>
        /// Sequential list of defined user table.
        /// </summary>
        /// <returns>Array of fields defined</returns>
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Gets the user field value of putative reference of a specific index (IdKey)
        /// </summary>
        /// <param name="index">Field index as defined in table layout, first is index 0</param>
        /// <param name="TableId">The table Id of the putative reference <see cref="CrmProspect.UserFieldTableId"/></param>
        /// <returns>The reference if found</returns>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        /// <summary>
        /// Gets the user field value of putative reference of a specific index (IdKey)
        /// </summary>
        /// <param name="index">Field index as defined in table layout, first is index 0</param>
        /// <param name="RefType">The type of the putative reference <see cref="Type"/></param>
        /// <returns>The reference if found</returns>
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces all user attached fields in the row with the given values
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            // This replaces any row loaded earlier. _CustomFields is left as it is, but saveFields
            // prefers this row whenever it is set.
            userFields = new TableFieldDataRow(Values);
        }


        /// <summary>
        /// Gets or sets all user attached fields in the row
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                // Built lazily from the stored bytes and then cached. Later reads and writes all
                // go to this one object until it is replaced.
                return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID));
            }
            set
            {
                userFields = value;
            }
        }

        #region Row Interfaces

        /// <summary>
        /// The company id can be assigned only while it is 0. After that, setting it has no effect.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }
        #endregion

    }

    #endregion
}

/*
 * Holds the per-combination detail of an item: up to five variant keys, EAN, cost price, photo id,
 * flags and user-defined fields. It streams them in a versioned format. saveFields and loadFields
 * share a leading mask byte; item and flags are delta-coded against the previous record kept in
 * clientParm. Cost, photo and user fields are present or zero. User fields live either as raw
 * bytes in _CustomFields or as a parsed TableFieldDataRow. The UserField property parses the raw
 * bytes on first use and then clears them, so the getters and setters all pass through that one
 * row. The key string joins item and variants with semicolons.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class InvVariantDetail : TorlatecBaseEntity, TorlatecStreamableEntity, ITableFieldData, IRowId, IdKey
    {
        /// <summary>
        /// Used both as the stream class id and as the table id that user-field definitions are
        /// looked up under.
        /// </summary>
        public const int CLASSID = 156;// Constant Id for the TableAPI.
        /// <summary>
        /// Parsed user fields. When non-null they take precedence over _CustomFields, which is then
        /// usually null.
        /// </summary>
        private TableFieldDataRow userFields;

        /// <summary>
        /// Bits of the leading mask byte. Item and Flags are set only when they changed from the
        /// previous record; Cost, UserField and Photo are set only when a value exists.
        /// </summary>
        enum SaveMask
        {
            Item = 1,
            Flags = 2,
            Cost = 4,
            UserField = 8,
            Photo = 16,
        }

        int _CompanyId;
        byte _Flags;
        public string _Variant1, _Variant2, _Variant3, _Variant4, _Variant5;
        public string _Item;
        public string _EAN;
        public double _CostPrice;
        public int _Photo;
        /// <summary>
        /// Exposed as RowId and streamed only from save version 4 on.
        /// </summary>
        internal int _Variant;
        /// <summary>
        /// Raw serialized user fields as read from the stream; kept unparsed until a user-field
        /// accessor needs them.
        /// </summary>
        byte[] _CustomFields;

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
        }
        public Type BaseEntityType()
        {
            return typeof(InvVariantDetail);
        }
        /// <summary>
        /// When the other object has an item key, equality is item plus all five variants.
        /// Otherwise only reference equality counts.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var o = obj as InvVariantDetail;
            if (o != null && Streaming.HasValue(o._Item))
                return _Item == o._Item && _Variant1 == o._Variant1 
                    && _Variant2 == o._Variant2 && _Variant3 == o._Variant3
                    && _Variant4 == o._Variant4 && _Variant5 == o._Variant5;
            return this == o;
        }
        /// <summary>
        /// There is no setter; the value changes only when a version-4 stream is loaded.
        /// </summary>
        public int RowId
        {
            get { return _Variant; }
        }
        /// <summary>
        /// Product of the hashes of the same six fields that Equals compares, so equal records give
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return Util.GetHashCode(_Item) * Util.GetHashCode(_Variant1) * Util.GetHashCode(_Variant2) 
                * Util.GetHashCode(_Variant3) * Util.GetHashCode(_Variant4) * Util.GetHashCode(_Variant5);
        }


        /// <summary>
        /// Maps the client API to a save version: below 54 gives 1, 54–76 gives 2, 77–85 gives 3,
        /// and 86 or above gives 4. For example, 80 gives 3.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 77 ? (ClientAPIVersion < 54 ? 1 : 2)
                : ClientAPIVersion < 86 ? 3 : 4; 
        }
        public int ClassId()
        {
            return CLASSID;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Item and Flags are diffed against the previous record on this writer; with none,
            // both are always written.
            int ssMask;
            var m = w.clientParm as InvVariantDetail;
            if (m != null)
            {
                ssMask = 0;
                if (_Item != m._Item)
                    ssMask += (int)SaveMask.Item;
                if (_Flags != m._Flags)
                    ssMask += (int)SaveMask.Flags;
            }
            else
                ssMask = (int)(SaveMask.Item | SaveMask.Flags);

            // Set before writing, because m already holds the previous record for the comparison
            // above.
            w.clientParm = this;

            // Cost and photo are not delta-coded. Their bit depends only on this record, and
            // loadFields resets them to 0 when the bit is clear.
            if (Streaming.HasValue(_CostPrice))
                ssMask += (int)SaveMask.Cost;
            if (Streaming.HasValue(_Photo) && SaveVersion >= 4)
                ssMask += (int)SaveMask.Photo;
            // The user-field bit is set when either the raw or the parsed form exists, even if the
            // row holds no values.
            if (_CustomFields != null || userFields != null)
                ssMask += (int)SaveMask.UserField;


            w.writeByte((byte)ssMask);
            // RowId follows the mask byte only for version 4, which matches the read order in
            // loadFields.
            if (SaveVersion >= 4)
                w.writeNum(_Variant);

            if ((ssMask & (int)SaveMask.Item) != 0)
                Streaming.writeString(_Item, w);

            // The count is the highest non-null variant slot, not the number of non-null slots.
            // With only Variant3 set the count is 3, and Variant1 and Variant2 are written as
            // nulls.
            int noVariants;
            if (_Variant5 != null) noVariants = 5;
            else if (_Variant4 != null) noVariants = 4;
            else if (_Variant3 != null) noVariants = 3;
            else if (_Variant2 != null) noVariants = 2;
            else if (_Variant1 != null) noVariants = 1;
            else noVariants = 0;
            // Versions 1 and 2 have no count byte, and the reader assumes exactly two variants. So
            // two are always written and any Variant3–5 is dropped.
            if (SaveVersion < 3)
                noVariants = 2;
            if (SaveVersion >= 3)
                w.write((byte)noVariants);
            // Writes the first noVariants slots in order; loadFields reads back the same number in
            // the same nesting.
            if (noVariants >= 1)
            {
                Streaming.writeString(_Variant1, w);
                if (noVariants >= 2)
                {
                    Streaming.writeString(_Variant2, w);
                    if (noVariants >= 3)
                    {
                        Streaming.writeString(_Variant3, w);
                        if (noVariants >= 4)
                        {
                            Streaming.writeString(_Variant4, w);
                            if (noVariants >= 5)
                                Streaming.writeString(_Variant5, w);
                        }
                    }
                }
            }

            // The EAN has no mask bit and is written for every record.
            Streaming.writeString(_EAN, w);

            if ((ssMask & (int)SaveMask.Flags) != 0)
                Streaming.writeNum(_Flags, w);
            if ((ssMask & (int)SaveMask.Cost) != 0)
                Streaming.writeMoneyNotNull(_CostPrice, w);
            if ((ssMask & (int)SaveMask.Photo) != 0)
                w.writeNum(_Photo);
            if ((ssMask & (int)SaveMask.UserField) != 0)
            {
                // UserFieldDef looks up definitions by _CompanyId, so the writer's company is
                // copied in before packing. This bypasses the write-once CompanyId setter.
                _CompanyId = w.CompanyId;
                // Parsed fields are packed against the current definitions and their buffer is
                // released after copying. Without a parsed row, the raw bytes are passed through
                // unchanged.
                var mw = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                if (mw != null)
                {
                    w.writeBytes(mw);
                    mw.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }
        /// <summary>
        /// Accepts versions 1–4 and reads fields in exactly the order saveFields wrote them.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            // The previous record on this reader supplies the item and flags whenever their bits
            // are clear.
            var m = r.clientParm as InvVariantDetail;
            r.clientParm = this;

            int masterMask = r.readByte();
            if (SavedWithVersion >= 4)
                _Variant = (int)r.readNum();
            if ((masterMask & (int)SaveMask.Item) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = m._Item;

            // Variants are cleared first, so slots beyond the stored count end up null and not
            // left over from an earlier load.
            _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;

            // The variant count is read from the stream for version 3 and up, and is fixed at 2
            // for older versions.
            int bits;
            if (SavedWithVersion >= 3)
                bits = r.readByte();
            else
                bits = 2;

            if (bits >= 1)
            {
                _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                if (bits >= 2)
                {
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                    if (bits >= 3)
                    {
                        _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                        if (bits >= 4)
                        {
                            _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                            if (bits >= 5)
                                _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                        }
                    }
                }
            }

            // The EAN is read with the current value and a length of 20 passed to the helper.
            _EAN = Streaming.readStringClientOrg(r, _EAN, 20);

            if ((masterMask & (int)SaveMask.Flags) != 0)
                _Flags = Streaming.readByteNull(r);
            else
                _Flags = m._Flags;

            // Absent cost and photo mean zero, not the previous record's value.
            if ((masterMask & (int)SaveMask.Cost) != 0)
                _CostPrice = Streaming.readMoney32(r);
            else
                _CostPrice = 0;

            if ((masterMask & (int)SaveMask.Photo) != 0)
                _Photo = (int)r.readNum();
            else
                _Photo = 0;

            // The raw bytes are always refreshed from the stream; whether the parsed row survives
            // is decided next.
            if ((masterMask & (int)SaveMask.UserField) != 0)
            {
                bool unchanged;
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                // Parsed fields are dropped unless the bytes are unchanged and this
                // is not internal use, so a stale parse never hides newer raw bytes.
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                // With no user-field data, both forms are cleared, so no stale values survive.
                _CustomFields = null;
                userFields = null;
            }
        }
        #region UserFields methods
        /// <summary>
        /// Gets value of available UserFields using indexing, 
        /// </summary>
        /// <param name="index">index, corraspond to Column order in the Grid.</param>
        /// <returns>Returns value of userfield</returns>
        public object GetUserFieldIdx(int index)
        {
            // Reading the UserField property parses the raw bytes and clears _CustomFields as a
            // side effect. With neither form present, the result is null.
            if (userFields == null && _CustomFields != null)
                return UserField[index];
            return userFields == null ? null : userFields[index];
        }

        public long GetUserFieldInt64(int index)
        {
            // The typed getters pick the parsed row, or parse the raw bytes if they exist, and
            // otherwise pass null to the shared _get helper.
            return TableFieldDataRowBase._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public DateTime GetUserFieldDateTime(int index)
        {
            return TableFieldDataRowBase._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            return TableFieldDataRowBase._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public double GetUserFieldDouble(int index)
        {
            return TableFieldDataRowBase._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public float GetUserFieldSingle(int index)
        {
            return TableFieldDataRowBase._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public bool GetUserFieldBoolean(int index)
        {
            return TableFieldDataRowBase._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public string GetUserFieldString(int index)
        {
            return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
        }

        public long GetUserFieldInt64(string Name)
        {
            return GetUserFieldInt64(this.GetUserFieldIndex(Name));
        }

        public DateTime GetUserFieldDateTime(string Name)
        {
            return GetUserFieldDateTime(this.GetUserFieldIndex(Name));
        }

        public DateTime? GetUserFieldDateTimeNull(string Name)
        {
            return GetUserFieldDateTimeNull(this.GetUserFieldIndex(Name));
        }

        public double GetUserFieldDouble(string Name)
        {
            return GetUserFieldDouble(this.GetUserFieldIndex(Name));
        }

        public float GetUserFieldSingle(string Name)
        {
            return GetUserFieldSingle(this.GetUserFieldIndex(Name));
        }

        public bool GetUserFieldBoolean(string Name)
        {
            return GetUserFieldBoolean(this.GetUserFieldIndex(Name));
        }

        public string GetUserFieldString(string Name)
        {
            return GetUserFieldString(this.GetUserFieldIndex(Name));
        }

        /// <summary>
        /// Support to set values to UserFields
        /// </summary>
        /// <param name="Name">Name, corraspond to Column name in the Grid.</param>
        /// <param name="value">Value to set</param>
        public void SetUserFieldInt64(string Name, Int64 value)
        {
            SetUserFieldInt64(this.GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldDateTime(string Name, DateTime value)
        {
            SetUserFieldDateTime(this.GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldDateTimeNull(string Name, DateTime? value)
        {
            SetUserFieldDateTimeNull(this.GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldDouble(string Name, double value)
        {
            SetUserFieldDouble(this.GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldSingle(string Name, float value)
        {
            SetUserFieldSingle(this.GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldBoolean(string Name, Boolean value)
        {
            SetUserFieldBoolean(this.GetUserFieldIndex(Name), value);
        }

        public void SetUserFieldString(string Name, string value)
        {
            SetUserFieldString(this.GetUserFieldIndex(Name), value);
        }

        /// <summary>
        /// The typed index setters create a row only when needed. A default value (0, MinValue,
        /// null, false or an empty string) on a record with no user fields is a no-op. For example,
        /// SetUserFieldInt64(2, 0) with both forms null leaves everything null.
        /// </summary>
        public void SetUserFieldInt64(int index, Int64 value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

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
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldBoolean(int index, Boolean value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != false || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }
        /// <summary>
        /// Return TableId for this entity that support UserDefine fields
        /// </summary>
        /// <returns>Id as integer</returns>
        public int UserFieldTableId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Definitions are resolved per company and per CLASSID, so an unset company id looks them
        /// up under 0.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, InvVariantDetail.CLASSID);
        }

        /// <summary>
        /// Turns a column name into the index that the index-based accessors expect.
        /// </summary>
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, InvVariantDetail.CLASSID, Name);
        }

        public Object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, InvVariantDetail.CLASSID, UserField, Name);
        }

        public Boolean SetUserField(string Name, Object value)
        {
            return TableField.SetUserField(_CompanyId, InvVariantDetail.CLASSID, UserField, Name, value);
        }

        public void SetUserFieldIdx(int index, Object value)
        {
            this.UserField[index] = value;
        }

        /// <summary>
        /// Gets enumarable of available UserFields
        /// </summary>
        /// <returns>IEnumerable of type UserDefinedField</returns>
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields
        {
            get
            {
                return this.UserFieldDef();
            }
        }

        /// <summary>
        /// Reads the user field at the index as a string key and resolves it through ClientHelper
        /// for the given table id.
        /// </summary>
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, Int32 TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }

        public Torlatec.Common.IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces the user fields outright with a new parsed row built from the values; any raw
        /// bytes are discarded.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// Lazy bridge between the two forms. The getter parses the raw bytes once, even when they
        /// are null, and then drops them. The setter replaces the row and leaves _CustomFields as
        /// it is.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, InvVariantDetail.CLASSID);
                    _CustomFields = null;
                }

                return userFields;
            }
            set
            {
                userFields = value;
            }
        }
        #endregion 

        /// <summary>
        /// Combining the variants of multiple rows can create a unique key, use this creation here for uniformity
        /// </summary>
        public static string CreateKey(string Item, string Variant1, string Variant2, string Variant3, string Variant4, string Variant5)
        {
            // string.Format renders null as empty text, so CreateKey("A","R","L",null,null,null)
            // gives "A;R;L;;;".
            return string.Format("{0};{1};{2};{3};{4};{5}", Item, Variant1, Variant2, Variant3, Variant4, Variant5);
        }
        public static string CreateKey(IVariant rec)
        {
            return string.Format("{0};{1};{2};{3};{4};{5}", rec.Item, rec.Variant1, rec.Variant2, rec.Variant3, rec.Variant4, rec.Variant5);
        }
        public string KeyName
        {
            get { return KeyStr; }
        }

        public string PropertyOfKeyStr
        {
            get { return "Item"; }
        }
        /// <summary>
        /// Fixed values for the interface: the getter always returns MinValue and the setter
        /// discards its input; HasNotes, HasDocs and Attachment below work the same way.
        /// </summary>
        public DateTime UpdatedAt
        {
            get { return DateTime.MinValue; }
            set { }
        }

        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }

        public object Attachment { get { return null; } set { } }

        /// <summary>
        /// Derived from the item and variant fields each time it is read; the setter ignores its
        /// value.
        /// </summary>
        public string KeyStr { get { return CreateKey(_Item, _Variant1, _Variant2, _Variant3, _Variant4, _Variant5); } set { } }

        /// <summary>
        /// Obtain the CompanyId
        /// </summary>
        /// <value>The CompanyId</value>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}

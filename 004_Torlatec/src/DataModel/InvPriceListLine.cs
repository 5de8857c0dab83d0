/*
 * Holds one price-list line, keyed to a price list (with its debtor or creditor type) and to an
 * item, item group or discount group, plus optional variants, validity dates and user-defined
 * fields. SetMaster fills the key fields from whichever master entity is passed in. saveFields and
 * loadFields stream the line behind a bitmask that says which fields follow. Some fields are left
 * out when they equal the previous line on the same stream (kept in clientParm) and are copied
 * back from it on load, so lines must be read in the order they were written. User fields live
 * either as packed bytes in _CustomFields or unpacked in userFields; UserField unpacks on demand,
 * and the getters and setters use whichever form is present.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class InvPriceListLine : ITableFieldData, TorlatecChildEntity
    {
        public bool _FirstMatch;
        /// <summary>
        /// Serves both as this entity's class id and as the table id for user-field definitions and
        /// lookups.
        /// </summary>
        public const int CLASSID = 28;
        /// <summary>
        /// Unpacked user fields; stays null until UserField or SetUserFields creates it, and
        /// loadFields clears it when the packed bytes change.
        /// </summary>
        TableFieldDataRow userFields;

        public InvPriceList pList;

        private int _CompanyId;
		
		public int _RowId;
        /// <summary>
        /// A value of 2 makes loadFields read _PriceList as a creditor price-list key, any other
        /// value as a debtor one; MasterIsSet needs it non-zero.
        /// </summary>
        public byte _DCType;
        /// <summary>
        /// bit0 = _FixedContributionRate, 1 = _DoNotUpdatePrice
        /// </summary>
        public byte _Flags; 
        public ItemUnit _Unit;
        public string _PriceList;
        public string _Item;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        public string _ItemGroup;
        public string _DiscountGroup;
        public string _EAN;
        public double _Price;
        public double _Pct;
        public double _Qty;
        public double _ContributionRate;
        public double _Discount;
        public double _SalesCharge;
        public DateTime _ValidFrom;
        public DateTime _ValidTo;
        public Int32 _prioritet;

        public bool _FixedContributionRate
        {
            // Bit 0 of _Flags; for example, setting true on _Flags = 2 gives (2 & ~1) | 1 = 3.
            get { return (((int)_Flags & 1) != 0); }
            set { _Flags = (byte)(((int)_Flags & ~1) | (value ? 1 : 0)); }
        }
        public bool _PriceUpdate
        {
            // Inverted bit 1: true while the bit is clear, so setting true on _Flags = 3 clears it
            // and leaves 1.
            get { return (((int)_Flags & 2) == 0); }
            set { _Flags = (byte)(((int)_Flags & ~2) | (value ? 0 : 2)); }
        }
        /// <summary>
        /// Packed user-field bytes as read from the stream; set to null once UserField unpacks
        /// them, so only one form holds data at a time.
        /// </summary>
        byte[] _CustomFields;

        public bool MasterIsSet()
        {
            // An item needs a real value, but a group or discount group only needs to be non-null
            // to count.
            return _DCType != 0 && Streaming.HasValue(_PriceList) && (Streaming.HasValue(_Item) || _ItemGroup != null || _DiscountGroup != null);
        }
        public Type GetMaster()
        {
            return typeof(InvPriceList);
        }

        /// <summary>
        /// Company id is always copied; each master type then fills only the key fields it knows
        /// and resets _RowId to 0 so Equals treats the line as new, and an unmatched master changes
        /// nothing else.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var pList = MasterEntity as InvPriceList;
            if (pList != null)
            {
                _DCType = pList.__DCType();
                _PriceList = pList._Name;
                _RowId = 0; 
                return;
            }
            var _InvItem = MasterEntity as InvItem;
            if (_InvItem != null)
            {
                _Item = _InvItem._Item;
                _RowId = 0;
                return;
            }
            var dc = MasterEntity as DCAccount;
            if (dc != null)
            {
                _DCType = dc.__DCType();
                _PriceList = dc._PriceList;
                _RowId = 0;
                return;
            }
            var ivg = MasterEntity as InvGroup;
            if (ivg != null)
            {
                _ItemGroup = ivg._Group;
                _RowId = 0;
                return;
            }
            var dig = MasterEntity as InvDiscountGroup;
            if (dig != null)
            {
                _DiscountGroup = dig._Number;
                _RowId = 0;
                return;
            }
        }
        public Type BaseEntityType()
        {
            return typeof(InvPriceListLine);
        }

        public override bool Equals(object obj)
        {
            // When either line has a row id, identity is row id plus price list; two lines that
            // both have row id 0 are equal only if they are the same object.
            var o = obj as InvPriceListLine;
            if (o != null)
            {
                if (o._RowId != 0 || _RowId != 0)
                {
                    return _RowId == o._RowId && _PriceList == o._PriceList;
                }
            }
            return this == o;
        }
        public override int GetHashCode()
        {
            // Consistent with Equals, since equal lines share a row id; every unsaved line hashes
            // to 0.
            return _RowId;
        }

        /// <summary>
        /// Maps the client API version to a stream layout: below 54 gives 5, 54 to 78 gives 6, 79
        /// to 82 gives 7, 83 to 85 gives 8, and 86 or more gives 9.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 86)
            {
                if (ClientAPIVersion < 83)
                {
                    if (ClientAPIVersion < 79)
                    {
                        if (ClientAPIVersion < 54)
                            return 5;
                        else
                            return 6;
                    }
                    else
                        return 7;
                }
                else
                    return 8;
            }
            else
                return 9;
        }

        public int ClassId()
        {
            return CLASSID;
        }
        /// <summary>
        /// Writes the mask first and then each present field in a fixed order that loadFields reads
        /// back in the same order; layout 6 adds contribution rate, 7 the scaled price, 8 the EAN
        /// and user fields, and 9 the unit and validity dates.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The line written just before on this writer; only fields that differ from it get
            // their mask bit in this delta-coded group.
            var clientParm = w.clientParm as InvPriceListLine;
            int savemask;
            if (clientParm != null)
            {
                savemask = 0;
                if (_PriceList != clientParm._PriceList) savemask |= 1;
                if (_Item != clientParm._Item) savemask |= 2;
                if (_Price != clientParm._Price) savemask |= 4;
                if (_Pct != clientParm._Pct) savemask |= 8;
                if (_Qty != clientParm._Qty) savemask |= 16;
                if (_DCType != clientParm._DCType) savemask |= 128;
                if (SaveVersion >= 9)
                {
                    if (_ValidFrom != clientParm._ValidFrom || _ValidTo != clientParm._ValidTo) savemask |= 2048;
                    if (_Unit != clientParm._Unit) savemask |= 4096;
                }
            }
            else
            {
                // No previous line, so every delta-coded field is written in full.
                savemask = 1 | 2 | 4 | 8 | 16 | 128;
                if (SaveVersion >= 9)
                    savemask |= 2048 | 4096;
            }
            // Variants are written only when an item is set, so variants on a group line are
            // dropped and load back as null.
            if (Streaming.HasValue(_Item))
            {
                if (_Variant1 != null) savemask |= 32;
                if (_Variant2 != null) savemask |= 64;
                if (_Variant3 != null) savemask |= 16384;
                if (_Variant4 != null) savemask |= 32768;
                if (_Variant5 != null) savemask |= 65536;
            }
            // A discount group takes precedence: if both groups are set, the item group is not
            // written and reads back as null.
            if (_DiscountGroup != null)
                savemask |= 1024;
            else if (_ItemGroup != null)
                savemask |= 256;
            // These fields are not delta-coded; their bit is set only when a value is present, and
            // loadFields resets them to 0 or null when the bit is clear.
            if (Streaming.HasValue(_ContributionRate) && SaveVersion >= 6) savemask |= 512;
            if (Streaming.HasValue(_Discount)) savemask |= 8192;
            if (Streaming.HasValue(_SalesCharge)) savemask |= 131072;
            if (SaveVersion >= 8)
            {
                if (_EAN != null) savemask |= 262144;
                // Either packed bytes or an unpacked row is enough to mark user fields for
                // writing.
                if (_CustomFields != null) savemask |= 524288;
                else if (userFields != null) savemask |= 524288;
            }
            // The mask goes first so the reader knows which fields follow.
            w.writeNum(savemask);
            if ((savemask & 128) != 0)
                w.write((byte)_DCType);
            if ((savemask & 512) != 0)
                Streaming.writeMoneyNotNull(_ContributionRate, w);
            if ((savemask & 8192) != 0)
                Streaming.writeMoneyNotNull(_Discount, w);
            if ((savemask & 131072) != 0)
                Streaming.writeMoneyNotNull(_SalesCharge, w);
            if ((savemask & 262144) != 0)
                w.writeNotNullStr(_EAN);

            if ((savemask & 1) != 0)
                w.write((string)_PriceList);
            if ((savemask & 2) != 0)
                w.write((string)_Item);
            if ((savemask & 32) != 0)
                w.writeNotNullStr(_Variant1);
            if ((savemask & 64) != 0)
                w.writeNotNullStr(_Variant2);

            if ((savemask & 16384) != 0)
                w.writeNotNullStr(_Variant3);
            if ((savemask & 32768) != 0)
                w.writeNotNullStr(_Variant4);
            if ((savemask & 65536) != 0)
                w.writeNotNullStr(_Variant5);

            if ((savemask & 256) != 0)
                w.writeNotNullStr(_ItemGroup);
            if ((savemask & 1024) != 0)
                w.writeNotNullStr(_DiscountGroup);
            if ((savemask & 4096) != 0)
                w.write((byte)_Unit);
            // From layout 7 price is sent in hundredths rounded to 3 decimals, so 12.345678 is
            // written as 1234.568 and read back as 12.34568; older layouts use the money encoding.
            if ((savemask & 4) != 0)
                if (SaveVersion >= 7)
                    StreamingManager.writeDouble(Math.Round(_Price * 100D, 3), w);
                else
                    Streaming.writeMoney(_Price, w);
            if ((savemask & 8) != 0)
                Streaming.writeMoney(_Pct, w);
            if ((savemask & 16) != 0)
                Streaming.writeMoney(_Qty, w);
            // Row id and flags are written for every line, whatever the mask.
            w.writeNum(_RowId);
            Streaming.writeNum(_Flags, w);
            if ((savemask & 2048) != 0)
            {
                Streaming.writeSmallDate(_ValidFrom, w);
                Streaming.writeSmallDate(_ValidTo, w);
            }
            // Set after the comparisons above so the next line written is diffed against this one.
            w.clientParm = this;
            if ((savemask & 524288) != 0)
            {
                // Takes the writer's company so UserFieldDef finds that company's field
                // definitions when repacking.
                _CompanyId = w.CompanyId;
                // An unpacked row is repacked and its buffer released after writing; otherwise the
                // raw bytes are written as they were read.
                var tfs = userFields?.PackFieldsInStreamingManager(UserFieldDef());
                if (tfs != null)
                {
                    w.writeBytes(tfs);
                    tfs.Release();
                }
                else
                    Streaming.writeBytes(_CustomFields, w);
            }
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layouts 5 to 9 are accepted.
            if (SavedWithVersion < 5 || SavedWithVersion > 9)
                VersionException.Exit(this, SavedWithVersion);
            // The line read just before on this reader; delta-coded fields whose bit is clear are
            // copied from it.
            var lastKey = r.clientParm as InvPriceListLine;
            int savemask = (int)r.readNum();
            _CompanyId = r.CompanyId;
            // The type is read before the price list because it chooses which key type the price
            // list is read as.
            if ((savemask & 128) != 0) _DCType = r.readByte(); else _DCType = lastKey._DCType;
            if ((savemask & 512) != 0) _ContributionRate = Streaming.readMoney16Null(r); else _ContributionRate = 0.0;
            if ((savemask & 8192) != 0) _Discount = Streaming.readMoney32Null(r); else _Discount = 0;
            if ((savemask & 131072) != 0) _SalesCharge = Streaming.readMoney32Null(r); else _SalesCharge = 0;
            if ((savemask & 262144) != 0) _EAN = Streaming.readStringClientOrg(r, _EAN, 20); else _EAN = null;

            if ((savemask & 1) != 0) _PriceList = Streaming.ReadKeyStr(r, _DCType==2 ? typeof(CreditorPriceList):typeof(DebtorPriceList)); else _PriceList = lastKey._PriceList;
            if ((savemask & 2) != 0) _Item = Streaming.ReadKeyStr(r, typeof(InvItem)); else _Item = lastKey._Item;
            if ((savemask & 32) != 0) _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1)); else _Variant1 = null;
            if ((savemask & 64) != 0) _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2)); else _Variant2 = null; 
            if ((savemask & 16384) != 0) _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3)); else _Variant3 = null;
            if ((savemask & 32768) != 0) _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4)); else _Variant4 = null;
            if ((savemask & 65536) != 0) _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5)); else _Variant5 = null; 
            if ((savemask & 256) != 0) _ItemGroup = Streaming.ReadKeyStr(r, typeof(InvGroup)); else _ItemGroup = null;
            if ((savemask & 1024) != 0) _DiscountGroup = Streaming.ReadKeyStr(r, typeof(InvDiscountGroup)); else _DiscountGroup = null;
            if ((savemask & 4096) != 0) _Unit = (ItemUnit)r.readByte(); else _Unit = lastKey._Unit;
            // Layout 7 and later divide by 100 to undo the scaling applied in saveFields.
            if ((savemask & 4) != 0)
                if (SavedWithVersion >= 7)
                    _Price = StreamingManager.readDouble(r) / 100d;
                else
                    _Price = Streaming.readMoney(r);
            else
                _Price = lastKey._Price;
            if ((savemask & 8) != 0) _Pct = Streaming.readMoney(r); else _Pct = lastKey._Pct;
            if ((savemask & 16) != 0) _Qty = Streaming.readMoney(r); else _Qty = lastKey._Qty;
            // Always present, matching the unconditional writes in saveFields.
            _RowId = (int)r.readNum();
            _Flags = r.readByte();
            // Layouts before 9 never carry dates, so the fields keep whatever they held before
            // this load.
            if ((savemask & 2048) != 0)
            {
                _ValidFrom = Streaming.readSmallDateNull(r);
                _ValidTo = Streaming.readSmallDateNull(r);
            }
            else if (SavedWithVersion >= 9)
            {
                _ValidFrom = lastKey._ValidFrom;
                _ValidTo = lastKey._ValidTo;
            }

            // Makes this line the reference for the next delta-coded read.
            r.clientParm = this;
            if ((savemask & 524288) != 0)
            {
                bool unchanged;
                // The existing buffer is passed in so the reader can report unchanged bytes; the
                // unpacked row is kept only when the bytes are unchanged and InternalUse is off,
                // otherwise UserField will unpack the new bytes.
                _CustomFields = Streaming.readBytes(_CustomFields, r, out unchanged);
                if (r.InternalUse || !unchanged)
                    userFields = null;
            }
            else
            {
                // No user data in this record, so both forms are cleared.
                _CustomFields = null; userFields = null;
            }
        }
        public object GetUserFieldIdx(int index)
        {
            // With no user data at all this returns null without creating a row; otherwise
            // UserField unpacks the bytes.
            if (userFields == null) return _CustomFields == null ? null : UserField[index];
            return userFields[index];
        }
        public long GetUserFieldInt64(int index)
        {
            // Passes a null row rather than creating one when the line has no user data; the other
            // typed getters follow the same pattern.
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
            // Each by-name overload resolves the index through GetUserFieldIndex on every call and
            // then uses the index overload.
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
        public void SetUserFieldInt64(string Name, Int64 value)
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
        /// Avoids creating a row just to store a default: SetUserFieldInt64(3, 0) on a line with no
        /// user data does nothing, while 5 makes UserField create one.
        /// </summary>
        public void SetUserFieldInt64(int index, Int64 value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                // DateTime.MinValue counts as the default here.
                if (value != DateTime.MinValue || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                // Null counts as the default here.
                if (value.HasValue || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value != 0 || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                if (value || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else
            {
                // Both null and empty strings count as the default, so neither creates a row.
                if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                    UserField.setValue(index, value);
            }
        }


        public int UserFieldTableId()
        {
            return InvPriceListLine.CLASSID;
        }

        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, InvPriceListLine.CLASSID, Name);
        }
        public object GetUserField(string Name)
        {
            // Unlike the typed getters, this goes through UserField and so unpacks or creates a
            // row even when no user data exists.
            return TableField.GetUserField(_CompanyId, InvPriceListLine.CLASSID, UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            // Goes through UserField, so the row is created even when the value is a default.
            return TableField.SetUserField(_CompanyId, InvPriceListLine.CLASSID, UserField, Name, value);
        }
        public void SetUserFieldIdx(int index, object value)
        {
            // Creates the row if needed before storing, whatever the value.
            UserField[index] = value;
        }
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields
        {
            get
            {
                // The definitions for this line's company and class id.
                return (TableField[])this.UserFieldDef();
            }
        }
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            // Reads the field as a key string and resolves it against the given table id for this
            // company.
            var keyStr = this.GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, keyStr);
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            var keyStr = this.GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, keyStr);
        }



        /* utility functions */
        public void SetUserFields(object[] Values)
        {
            // Replaces all user data with the given values and drops the packed bytes, so
            // saveFields writes from this row.
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        public TableFieldDataRow UserField
        {
            set { userFields = value; }
            // Unpacks the bytes on first access and clears them, so later reads and writes go to
            // the row alone.
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, InvPriceListLine.CLASSID);
                    _CustomFields = null;
                }
                return userFields;
            }
        }

        /// <summary>
        /// The setter only takes effect while the id is still 0; SetMaster and loadFields write the
        /// field directly.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}

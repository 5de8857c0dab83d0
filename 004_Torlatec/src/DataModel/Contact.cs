/*
 * Holds a contact record linked to an account, order or prospect master, and streams it in a
 * versioned binary layout. SetMaster copies the master's company, account key and account type.
 * saveFields writes the fields in a fixed order, adding later parts only for higher save versions,
 * and loadFields reads them back in that same order. Document options are packed as bits in one
 * byte behind boolean properties. User-defined fields live either as a packed byte block or as an
 * unpacked row built on first use; once the row exists, it takes precedence for reads, writes and
 * saving.
 */
using System;
using System.Collections.Generic;

using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using static Torlatec.Script.parser;

namespace Torlatec.DataModel
{
    [Serializable]
    public class Contact : TorlatecChildEntity, IdKey, ITableFieldData, ObjectWithUserDefinedFields
    {
        /// <summary>
        /// Bit 1 records notes and bit 2 records documents (see HasNotes and HasDocs). It is
        /// written and read only for save version 6 or later, so older streams do not touch it.
        /// </summary>
        private byte AttachmentFlags;

        /// <summary>
        /// Bit masks for _Flags. The eight values cover bits 0 to 7, so every flag fits in the
        /// byte. Each boolean property below clears its bit and then ORs it back in when set; this
        /// works because &amp; binds tighter than |.
        /// </summary>
        public const int InvoiceFlag = 1;
        public const int AccountStatementFlag = 2;
        public const int InterestNoteFlag = 4;
        public const int CollectionLetterFlag = 8;
        public const int PacknoteFlag = 1 << 4;
        public const int ConfirmationFlag = 1 << 5;
        public const int OfferFlag = 1 << 6;
        /// <summary>
        /// Unlike the others, this bit is stored inverted: a clear bit means _GetEmailIfContact is
        /// true. A contact whose _Flags is 0 therefore reports true, and setting the property to
        /// false stores 128.
        /// </summary>
        public const int GetEmailIfContactFlag = 1 << 7;

        /// <summary>
        /// Returned by ClassId and used as the table id for user-field definitions and user-field
        /// index lookups.
        /// </summary>
        public const int CLASS_ID = 60;

        /// <summary>
        /// Unpacked user-field row, built lazily from _CustomFields by UserField. While it is
        /// non-null, it is the copy that reads, writes and saveFields use.
        /// </summary>
        private TableFieldDataRow userFields;

        int _CompanyId;
        protected internal int _RowId;
        public byte _DCType;
        public string _DCAccount;
        public string _Name;
        public string _Email;
        public string _Mobil;
        public string _EAN;
        public string _ReferenceId;

        public ContactTitle _Title;

        private byte _Flags;
        public bool _Invoice { get { return (_Flags & InvoiceFlag) != 0; } set { _Flags = (byte)(_Flags & ~InvoiceFlag | (value ? InvoiceFlag : 0)); } }
        public bool _AccountStatement { get { return (_Flags & AccountStatementFlag) != 0; } set { _Flags = (byte)(_Flags & ~AccountStatementFlag | (value ? AccountStatementFlag : 0)); } }
        public bool _InterestNote { get { return (_Flags & InterestNoteFlag) != 0; } set { _Flags = (byte)(_Flags & ~InterestNoteFlag | (value ? InterestNoteFlag : 0)); } }
        public bool _CollectionLetter { get { return (_Flags & CollectionLetterFlag) != 0; } set { _Flags = (byte)(_Flags & ~CollectionLetterFlag | (value ? CollectionLetterFlag : 0)); } }
        public bool _Packnote { get { return (_Flags & PacknoteFlag) != 0; } set { _Flags = (byte)(_Flags & ~PacknoteFlag | (value ? PacknoteFlag : 0)); } }
        public bool _Confirmation { get { return (_Flags & ConfirmationFlag) != 0; } set { _Flags = (byte)(_Flags & ~ConfirmationFlag | (value ? ConfirmationFlag : 0)); } }
        public bool _Offer { get { return (_Flags & OfferFlag) != 0; } set { _Flags = (byte)(_Flags & ~OfferFlag | (value ? OfferFlag : 0)); } }
        public bool _GetEmailIfContact { get { return (_Flags & GetEmailIfContactFlag) == 0; } set { _Flags = (byte)(_Flags & ~GetEmailIfContactFlag | (value ? 0 : GetEmailIfContactFlag)); } }

        /// <summary>
        /// User fields in packed form, as read from the stream. saveFields writes this block back
        /// as is only when no unpacked row exists.
        /// </summary>
        private byte[] _CustomFields;
        public long _Interests;
        public long _Products;

        public bool MasterIsSet() { return true; }

        public Type GetMaster()
        {
            return typeof(DCAccount);
        }

        /// <summary>
        /// Copies the company and the account link from the master. An account supplies its own
        /// number and __DCType, an order supplies its _DCAccount and its __DCType, and a prospect
        /// supplies its RowId as text with type 3. Any other master sets only the company. In every
        /// case _RowId is reset to 0, so Equals treats the contact as unsaved until a row id is
        /// assigned.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;

            if (MasterEntity is DCAccount)
            {
                var account = (DCAccount)MasterEntity;
                _DCAccount = account._Account;
                _DCType = account.__DCType();
            }
            else if (MasterEntity is DCOrder)
            {
                var order = (DCOrder)MasterEntity;
                _DCAccount = order._DCAccount;
                _DCType = order.__DCType();
            }
            else if (MasterEntity is CrmProspect)
            {
                _DCAccount = NumberConvert.ToString(((CrmProspect)MasterEntity).RowId);
                _DCType = 3;
            }
            _RowId = 0;
        }

        public string KeyStr { get { return NumberConvert.ToStringNull(_RowId); } set { _RowId = (int)NumberConvert.ToInt(value); } }
        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Name"; } }

        /// <summary>
        /// Contacts compare by row id when either one is non-zero, so a saved contact never equals
        /// one with row id 0; when both are 0, the base comparison decides. Example: row ids 5 and
        /// 5 are equal, while 5 and 0 are not.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Contact;
            if (other != null && (_RowId != 0 || other._RowId != 0))
            {
                return (_RowId == other._RowId);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes on the row id alone, so saved contacts that are equal by row id share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }

        public Type BaseEntityType()
        {
            return typeof(Contact);
        }

        /// <summary>
        /// Maps the client API version to the stream layout used by saveFields and loadFields:
        /// below 50 gives 4, 50 to 53 gives 5, 54 to 76 gives 6, and 77 or higher gives 7. Example:
        /// client 60 fails 60 &lt; 54 and gets 6, which writes EAN and attachment flags but no
        /// reference id.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 77)
                return ClientAPIVersion < 54 ? ClientAPIVersion < 50 ? 4 : 5 : 6;
            return 7;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }
		
		// @Saves
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Fields are written in the exact order loadFields reads them. The account text
            // follows the type only when _DCType is non-zero.
            w.writeNum(_RowId);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Email, w);
            Streaming.writeString(_Mobil, w);
            w.write((byte)_Title);
            w.write(_Flags);
            // Both values are written as numbers and read back with readNum64Null.
            Streaming.writeNum(_Interests, w);
            Streaming.writeNum(_Products, w);
            if (SaveVersion >= 5)
                Streaming.writeString(_EAN, w);
            if (SaveVersion >= 6)
                w.write(AttachmentFlags);
            if (SaveVersion >= 7)
                Streaming.writeString(_ReferenceId, w);
            Streaming.writeNum(_DCType, w);
            if (_DCType != 0)
                Streaming.writeString(_DCAccount, w);
            // The company must be set before user fields are packed, because UserFieldDef looks up
            // definitions by _CompanyId. This assigns the field directly, so it replaces any id
            // already held, unlike the CompanyId property.
            _CompanyId = w.CompanyId;
            // An unpacked row is packed against the current field definitions. A null result is
            // written as a single zero byte; otherwise the packed bytes are written and then
            // released. Without a row, the stored byte block is written unchanged.
            if (userFields != null)
            {
                var usr = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (usr == null)
                    w.writeByte0();
                else
                {
                    w.writeBytes(usr);
                    usr.Release();
                }
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }
        // @Loads
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only layouts 4 through 7 are accepted; any other version goes to
            // VersionException.Exit. The company and row id must be read first, because they key
            // the cache lookup that follows.
            if (SavedWithVersion < 4 || SavedWithVersion > 7)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();

            // Uses the cached contact with the same company and row id, or this instance if none
            // is cached. Its current values are passed to each string read and to the byte block
            // read below.
            var memberCache = Company.GetRecordFromCache(_CompanyId, typeof(Contact), _RowId) as Contact ?? this;

            _Name = Streaming.readString(r, memberCache._Name, Contact.CLASS_ID);
            _Email = Streaming.readString(r, memberCache._Email, Contact.CLASS_ID);
            _Mobil = Streaming.readString(r, memberCache._Mobil, 20);
            // The title takes a single byte, matching the cast in saveFields.
            _Title = (ContactTitle)r.readByte();
            _Flags = r.readByte();
            _Interests = Streaming.readNum64Null(r);
            _Products = Streaming.readNum64Null(r);
            // The version checks mirror saveFields. For older streams, the EAN, attachment flags
            // and reference id keep whatever this instance already held.
            if (SavedWithVersion >= 5)
                _EAN = Streaming.readString(r, memberCache._EAN, 13);
            if (SavedWithVersion >= 6)
                AttachmentFlags = r.readByte();
            if (SavedWithVersion >= 7)
                _ReferenceId = Streaming.readString(r, memberCache._ReferenceId, 20);
            // Type 1 reads the account as a Debtor key and type 2 as a Creditor key. Any other
            // non-zero type, such as a prospect's 3, reads plain text, and type 0 reads no account
            // at all.
            _DCType = Streaming.readByteNull(r);
            if (_DCType != 0)
            {
                if (_DCType == 1)
                    _DCAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
                else if (_DCType == 2)
                    _DCAccount = Streaming.ReadKeyStr(r, typeof(Creditor));
                else
                    _DCAccount = Streaming.readString(r, memberCache._DCAccount, 20);
            }
            bool unchanged;
            _CustomFields = Streaming.readBytes(memberCache._CustomFields, r, out unchanged);
            // The cached unpacked row is reused only when the byte block is unchanged and the reader is
            // not for internal use; otherwise it is unpacked again on demand.
            if (!r.InternalUse && unchanged)
                userFields = memberCache.userFields;
            else
                userFields = null;
        }

        /// <summary>
        /// Reads from the unpacked row when one exists. With neither a row nor a byte block it
        /// returns null without unpacking; otherwise UserField unpacks the bytes and keeps the row.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            return userFields != null ? userFields[index] : _CustomFields == null ? null : UserField[index];
        }
        /// <summary>
        /// Each typed getter hands the row to the matching TableFieldDataRowBase helper. When there
        /// is neither a row nor a byte block, it passes null, so nothing is unpacked.
        /// </summary>
        public long GetUserFieldInt64(int index)
        {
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
        public Single GetUserFieldSingle(int index)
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

        /// <summary>
        /// These overloads resolve the index by name through the company's field definitions, then
        /// call the index overloads.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public Single GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, Single value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// Without a row, one is built only if the value differs from the type default or packed
        /// bytes exist, so storing a default on a contact with no user fields changes nothing.
        /// Example: SetUserFieldInt64(i, 0) with both null does nothing, while a value of 5 builds
        /// a row through UserField and sets it. The other typed setters follow the same rule.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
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
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, value);
        }
        public void SetUserFieldSingle(int index, Single value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || _CustomFields != null)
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
        /// Here both null and empty strings count as the default.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!(string.IsNullOrEmpty(value) && _CustomFields == null))
                UserField.setValue(index, value);
        }

        public int UserFieldTableId()
        {
            return Contact.CLASS_ID;
        }

        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, Contact.CLASS_ID);
        }

        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, Contact.CLASS_ID, Name);
        }

        /// <summary>
        /// Unlike the typed accessors, these name-based and index-based object accessors always go
        /// through UserField, so they build the row if needed.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, Contact.CLASS_ID, UserField, Name);
        }

        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, Contact.CLASS_ID, UserField, Name, value);
        }
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<UserDefinedField> UserFields
        {
            get { return UserFieldDef(); }
        }

#pragma warning disable 1591
        /// <summary>
        /// Reads the field as a string key and passes it to ClientHelper.GetRefForceLoad for this
        /// company, by table id here and by type in FieldMasterRef.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }
#pragma warning restore 1591

        /// <summary>
        /// Replaces the row outright, so saveFields packs these values instead of the stored byte
        /// block.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }

        /// <summary>
        /// Built on first read from the byte block, the company and CLASS_ID, then kept. Assigning
        /// null makes the next read unpack the bytes again.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, Contact.CLASS_ID);
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }

        public int CompanyId
        {
            get { return _CompanyId; }
            // Takes effect only while the id is still 0, so a company can be assigned through this
            // property just once. SetMaster, saveFields and loadFields write the field directly
            // instead.
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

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

        public byte Flags { get { return _Flags; } }

        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// HasNotes and HasDocs are backed by bits 1 and 2 of AttachmentFlags, using the same
        /// clear-then-set pattern as the document flags.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~1 | (value ? 1 : 0)); } }

        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)(AttachmentFlags & ~2 | (value ? 2 : 0)); } }

        public object Attachment { get; set; }
    }
}

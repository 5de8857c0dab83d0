/*
 * Holds an item text, such as a description, number, EAN and note, for an item name group, an item
 * and up to five variants, together with per-company user-defined fields. saveFields and
 * loadFields stream formats 2 to 6: the variant count byte appears from format 5, the EAN from
 * format 3, and the note plus user fields from format 6. User fields live either as raw bytes in
 * _CustomFields or as an unpacked TableFieldDataRow in userFields. The UserField property unpacks
 * the bytes on first use and then clears them, and the typed getters and setters work on whichever
 * form is present. Field definitions and indexes are looked up by company id and CLASSID, so the
 * company id must be set before they are used.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using static Torlatec.Script.parser;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
 public class InvItemText : ITableFieldData, TorlatecChildEntity
  {
    private const int CLASSID = 135;
    /// <summary>
    /// Unpacked user fields; when this is null, any values are still held in _CustomFields.
    /// </summary>
    TableFieldDataRow userFields;
    int _CompanyId;
    public string _Item;
    public string _Variant1;
    public string _Variant2;
    public string _Variant3;
    public string _Variant4;
    public string _Variant5;
    public string _Text; // 1000
    public string _Note; // 4000
    public string _ItemNameGroup; // 30
    public string _Number; // 40
    public string _EAN; // 20
    /// <summary>
    /// Raw user field bytes as read from the stream; set to null once they are unpacked.
    /// </summary>
    byte[] _CustomFields;

    /// <summary>
    /// Both the name group and the item must be set.
    /// </summary>
    public bool MasterIsSet() { return Streaming.HasValue(_ItemNameGroup) && Streaming.HasValue(_Item); }
    public Type GetMaster() { return typeof(InvItemNameGroup); }
    /// <summary>
    /// Always takes the company id, then fills one key from the first master type that matches: an
    /// item, a name group, or a DCAccount whose own name group is copied.
    /// </summary>
    public void SetMaster(TorlatecBaseEntity MasterEntity)
    {
      _CompanyId = MasterEntity.CompanyId;
      var oitem = MasterEntity as InvItem;
      if (oitem != null)
      {
        this._Item = oitem._Item;
        return;
      }
      var omaster = MasterEntity as InvItemNameGroup;
      if (omaster != null)
      {
        _ItemNameGroup = omaster._Name;
        return;
      }
      var dc = MasterEntity as DCAccount;
      if (dc != null)
      {
        _ItemNameGroup = dc._ItemNameGroup;
      }
    }
    public Type BaseEntityType() { return typeof(InvItemText); }
    public override bool Equals(Object obj)
    {
      InvItemText other = obj as InvItemText;
      if (other != null && (Streaming.HasValue(other._ItemNameGroup) || Streaming.HasValue(_Item))) return _Item == other._Item && _Variant1 == other._Variant1 && _Variant2 == other._Variant2 && _Variant3 == other._Variant3 && _Variant4 == other._Variant4 && _Variant5 == other._Variant5 && _ItemNameGroup == other._ItemNameGroup;
      return (object)this == (object)other;
    }
    public override int GetHashCode() { return Torlatec.Common.Utility.Util.GetHashCode(_ItemNameGroup) * Torlatec.Common.Utility.Util.GetHashCode(_Item) * Torlatec.Common.Utility.Util.GetHashCode(_Variant1) * Torlatec.Common.Utility.Util.GetHashCode(_Variant2) * Torlatec.Common.Utility.Util.GetHashCode(_Variant3) * Torlatec.Common.Utility.Util.GetHashCode(_Variant4) * Torlatec.Common.Utility.Util.GetHashCode(_Variant5); }
    /// <summary>
    /// An API below 50 gets format 2, 50 to 54 format 3, 55 to 76 format 4, 77 to 80 format 5, and
    /// 81 and up format 6.
    /// </summary>
    public int Version(int ClientAPIVersion)
    {
      if (ClientAPIVersion < 81)
      {
        if (ClientAPIVersion < 77)
        {
          if (ClientAPIVersion < 55)
          {
            if (ClientAPIVersion < 50)
              return 2;
            else
              return 3;
          }
          else
            return 4;
        }
        else
          return 5;
      }
      else
        return 6;
    }
    public int ClassId() { return CLASSID; }
    public void saveFields(CustomWriter w, int SaveVersion)
    {
      Streaming.writeString(_ItemNameGroup, w);
      Streaming.writeString(_Item, w);

      int numVar;
      // Formats before 5 always write Variant1 and Variant2 and never the others. For example,
      // with only Variant3 set, format 6 gives a count of 3 and writes null, null and then the
      // value.
      if (SaveVersion < 5) numVar = 2;
      else if (_Variant5 != null) numVar = 5;
      else if (_Variant4 != null) numVar = 4;
      else if (_Variant3 != null) numVar = 3;
      else if (_Variant2 != null) numVar = 2;
      else if (_Variant1 != null) numVar = 1;
      else numVar = 0;
      // Variant count byte from version 5; variants after the last non-null one are not written.
      if (SaveVersion >= 5)
        w.write((byte)numVar);
      if (numVar >= 1)
      {
        Streaming.writeString(_Variant1, w);
        if (numVar >= 2)
        {
          Streaming.writeString(_Variant2, w);
          if (numVar >= 3)
          {
            Streaming.writeString(_Variant3, w);
            if (numVar >= 4)
            {
              Streaming.writeString(_Variant4, w);
              if (numVar >= 5)
                Streaming.writeString(_Variant5, w);
            }
          }
        }
      }

      Streaming.writeString(_Text, w);
      Streaming.writeString(_Number, w);
      if (SaveVersion >= 3)
        Streaming.writeString(_EAN, w);
      // The writer's company id is stored first, because UserFieldDef on the next line looks up
      // the definitions by _CompanyId.
      _CompanyId = w.CompanyId;
      // From format 6, an unpacked row is packed against the current field definitions; the packed
      // buffer is written and then released.
      var userFields = SaveVersion >= 6 ? this.userFields?.PackFieldsInStreamingManager(UserFieldDef()) : null;
            if (userFields != null)
            {
                Streaming.writeString(_Note, w);
                w.writeBytes(userFields);
                userFields.Release();
            }
      else if (SaveVersion >= 6)
      {
        // When no unpacked row exists, the raw bytes are passed through unchanged.
        Streaming.writeString(_Note, w);
        Streaming.writeBytes(_CustomFields, w);
      }
    }
    public void loadFields(CustomReader r, int SavedWithVersion)
    {
      if (SavedWithVersion < 2 || SavedWithVersion > 6)
        VersionException.Exit(this, SavedWithVersion);
      _CompanyId = r.CompanyId;
      // Keys are read in the same order they were saved: name group, item, then variants.
      _ItemNameGroup = Streaming.ReadKeyStr(r, typeof(InvItemNameGroup));
      _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
      int numVar;
      // Older formats always hold two variants; any variant past the count is set to null.
      if (SavedWithVersion >= 5)
        numVar = r.readByte();
      else
        numVar = 2;
      if (numVar >= 1)
        _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
      else
        _Variant1 = null;
      if (numVar >= 2)
        _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
      else
        _Variant2 = null;
      if (numVar >= 3)
        _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
      else
        _Variant3 = null;
      if (numVar >= 4)
        _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
      else
        _Variant4 = null;
      if (numVar >= 5)
        _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
      else
        _Variant5 = null;
      // Text, number, EAN and note are read with maximum lengths of 1000, 40, 20 and 4000. Below
      // format 3 the EAN is left as it was, and below format 6 the note and user fields are left
      // as they were.
      _Text = Streaming.readStringClientOrg(r, _Text, 1000);
      _Number = Streaming.readStringClientOrg(r, _Number, 40);
      if (SavedWithVersion >= 3)
        _EAN = Streaming.readStringClientOrg(r, _EAN, 20);
      if (SavedWithVersion >= 6)
      {
        _Note = Streaming.readStringClientOrg(r, _Note, 4000);
        // readBytes receives the previous bytes and sets unchanged, which decides below whether
        // the unpacked row is kept.
        _CustomFields = Streaming.readBytes(_CustomFields, r, out bool unchanged);
        // The unpacked row is dropped for internal reads or when the raw bytes changed;
        // otherwise it is kept.
        if (r.InternalUse || !unchanged)
          this.userFields = null;
      }
    }
    /// <summary>
    /// Uses the unpacked row if there is one; with only raw bytes, it unpacks them through
    /// UserField; with neither, it returns null.
    /// </summary>
    public object GetUserFieldIdx(int index)
    {
      return userFields != null ? userFields[index] : _CustomFields != null ? UserField[index] : null;
    }
    public long GetUserFieldInt64(int index)
    {
      // Each typed getter passes one of three things to the shared TableFieldDataRowBase helpers:
      // the unpacked row, a newly unpacked row if only raw bytes exist, or null when there are no
      // user fields.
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
    public String GetUserFieldString(int index)
    {
      return TableFieldDataRowBase._getString(userFields ?? (_CustomFields == null ? null : UserField), index);
    }

    /// <summary>
    /// The name-based accessors find the index with GetUserFieldIndex and then call the index-based
    /// versions.
    /// </summary>
    public long GetUserFieldInt64(String Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
    public DateTime GetUserFieldDateTime(String Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
    public DateTime? GetUserFieldDateTimeNull(String Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
    public double GetUserFieldDouble(String Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
    public float GetUserFieldSingle(String Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
    public bool GetUserFieldBoolean(String Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
    public string GetUserFieldString(String Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

    public void SetUserFieldInt64(String Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
    public void SetUserFieldDateTime(String Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }

    public void SetUserFieldDateTimeNull(String Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
    public void SetUserFieldDouble(String Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
    public void SetUserFieldSingle(String Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
    public void SetUserFieldBoolean(String Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
    public void SetUserFieldString(String Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

    /// <summary>
    /// Setting a default value (0 here) on a record that has no user fields at all does nothing, so
    /// no row is created. In every other case the value is stored through UserField, which unpacks
    /// the row if needed.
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
    /// <summary>
    /// A null value on a record without user fields is skipped in the same way.
    /// </summary>
    public void SetUserFieldDateTimeNull(int index, DateTime? value)
    {
      if (userFields != null)
        userFields.setValue(index, value);
      else if (value.HasValue || _CustomFields != null)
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
    public void SetUserFieldBoolean(int index, bool value)
    {
      if (userFields != null)
        userFields.setValue(index, value);
      else if (value != false || _CustomFields != null)
        UserField.setValue(index, value);
    }
    /// <summary>
    /// Null and empty strings count as the default value here.
    /// </summary>
    public void SetUserFieldString(int index, string value)
    {
      if (userFields != null)
        userFields.setValue(index, value);
      else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
        UserField.setValue(index, value);
    }
    public int UserFieldTableId()
    {
      return CLASSID;
    }
    /// <summary>
    /// The definitions depend on _CompanyId, so they are returned for the company set on this
    /// record.
    /// </summary>
    public TableField[] UserFieldDef() { return TableFieldDataRow.GetFieldDef(_CompanyId, InvItemText.CLASSID); }
    public int GetUserFieldIndex(String Name) { return TableField.GetUserFieldIndex(_CompanyId, InvItemText.CLASSID, Name); }
    public Object GetUserField(String Name) { return TableField.GetUserField(_CompanyId, InvItemText.CLASSID, UserField, Name); }
    public bool SetUserField(String Name, Object value) { return TableField.SetUserField(_CompanyId, InvItemText.CLASSID, UserField, Name, value); }
    /// <summary>
    /// Goes through UserField, so any raw bytes are unpacked before the value is stored.
    /// </summary>
    public void SetUserFieldIdx(Int32 index, Object value) { UserField[index] = value; }
    public IEnumerable<UserDefinedField> UserFields { get { return UserFieldDef(); } }
    /// <summary>
    /// Reads the user field at index as a string key and loads the referenced record of the given
    /// table for this company.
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
    /// Replaces the user fields with a row built from Values and drops any raw bytes, so the next
    /// save packs this new row.
    /// </summary>
    public void SetUserFields(object[] Values) { userFields = new TableFieldDataRow(Values); _CustomFields = null; }
    public TableFieldDataRow UserField
    {
      get
      {
        if (userFields == null)
        {
          // The raw bytes, which may be null, are unpacked with this record's company and table id
          // and then released, so only one form is kept.
          userFields = new TableFieldDataRow(_CustomFields, _CompanyId, InvItemText.CLASSID);
          _CustomFields = null;
        }
        return userFields;
      }
      set { userFields = value; }
    }
    public InvItemText()
    {
    }
    /// <summary>
    /// Only a zero company id can be changed; loadFields and saveFields assign _CompanyId directly.
    /// </summary>
    public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
  }
}

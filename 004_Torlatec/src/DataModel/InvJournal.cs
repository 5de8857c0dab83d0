/*
 * Holds a journal definition keyed by its name, with an int row id. It stores option flags packed
 * into one short and default posting keys: transaction type, number series, dimensions, accounts
 * and a fixed movement type. saveFields and loadFields use the same field order for formats 1 and
 * 2; only the format number differs. Equality and hashing go by row id.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
 public class InvJournal : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId
  {
    public int RowId { get { return _RowId; } set { _RowId = value; } }
    int _RowId;
    public string _Journal; // 30
    public string KeyStr { get { return _Journal; } set { _Journal = value; } }
    public string KeyName { get { return _Journal; } }
    public string PropertyOfKeyStr { get { return "Journal"; } }
    public DateTime UpdatedAt{ get; set; }
    /// <summary>
    /// Notes and docs are always reported as absent, and setting them has no effect.
    /// </summary>
    public bool HasNotes { get { return false; } set {}  }
    public bool HasDocs { get { return false; } set {} }
    public object Attachment { get; set; }


    /// <summary>
    /// Option bits: 0x10 blocked, 0x20 delete lines, 0x40 generate voucher, 0x80 one voucher for
    /// all, 0x1000 auto save, 0x2000 posting not compressed.
    /// </summary>
    short _Flags;
    public bool _Blocked { get { return ((_Flags & 0x10) != 0); } set { _Flags = (short)((_Flags & (~0x10)) | (value ? 0x10 : 0)); } }
    public bool _DeleteLines { get { return ((_Flags & 0x20) != 0); } set { _Flags = (short)((_Flags & (~0x20)) | (value ? 0x20 : 0)); } }
    public bool _GenerateVoucher { get { return (_Flags & 0x40) == 0x40; } set { _Flags = (short)((_Flags & (~0x40)) | (value ? 0x40 : 0)); } }
    /// <summary>
    /// The getter is true only when 0x40 and 0x80 are both set, while the setter changes 0x80
    /// alone, so this reads true only while _GenerateVoucher is also true.
    /// </summary>
    public bool _OneVoucherForAll { get { return (_Flags & 0xC0) == 0xC0; } set { _Flags = (short)((_Flags & (~0x80)) | (value ? 0x80 : 0)); } }
    public bool _AutoSave { get { return ((_Flags & 0x1000) != 0); } set { _Flags = (short)((_Flags & (~0x1000)) | (value ? 0x1000 : 0)); } }
    /// <summary>
    /// This bit is inverted: a clear 0x2000 means compression is on, so a new journal with no flags
    /// compresses postings.
    /// </summary>
    public bool _CompressPosting { get { return ((_Flags & 0x2000) == 0); } set { _Flags = (short)((_Flags & (~0x2000)) | (value ? 0 : 0x2000)); } }

public string _TransType;
public string _NumberSerie;
public string _Account;
public string _OffsetAccount;
public InvMovementType _FixedMovement; //Byte
public string _Dim1;
public string _Dim2;
public string _Dim3;
public string _Dim4;
public string _Dim5;
    public Type BaseEntityType() { return typeof(InvJournal); }
    public override bool Equals(Object obj)
    {
      InvJournal other = obj as InvJournal;
      // Journals that have a row id compare by it; when both ids are zero, only the same instance
      // is equal.
      if (other != null && (other._RowId != 0 || _RowId != 0)) return _RowId == other._RowId;
      return (object)this == (object)other;
    }
    public override int GetHashCode() { return _RowId; }
    public int Version(int ClientAPIVersion)
    {
      // An API below 68 gets format 1; any other gets format 2.
      if (ClientAPIVersion < 68) return 1;
      return 2;
    }
    public int ClassId() { return 21; }
    public void saveFields(CustomWriter w, int SaveVersion)
    {
      w.writeNum(_RowId);
      Streaming.writeString(_Journal, w);
      // The short flags are written as a number and cast back to short on load.
      w.writeNum(_Flags);
      Streaming.writeString(_TransType, w);
      Streaming.writeString(_NumberSerie, w);
      Streaming.writeString(_Dim1, w);
      Streaming.writeString(_Dim2, w);
      Streaming.writeString(_Dim3, w);
      Streaming.writeString(_Dim4, w);
      Streaming.writeString(_Dim5, w);
      Streaming.writeString(_Account, w);
      Streaming.writeString(_OffsetAccount, w);
      w.write((byte)_FixedMovement);
    }
    public void loadFields(CustomReader r, int SavedWithVersion)
    {
      if (SavedWithVersion < 1 || SavedWithVersion > 2)
        VersionException.Exit(this, SavedWithVersion);
      _CompanyId = r.CompanyId;
      _RowId = (int)r.readNum();
      // The cached journal with this row id, or this instance if there is none, provides the
      // current name that is passed to readString along with the limit of 30.
      var owner = Company.GetRecordFromCache(_CompanyId, typeof(InvJournal), _RowId) as InvJournal ?? this;
      this._Journal = Streaming.readString(r, owner._Journal, 30);
      this._Flags = (short)r.readNum();
      _TransType = Streaming.ReadKeyStr(r, typeof(GLTransType));
      _NumberSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
      _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
      _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
      _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
      _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
      _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
      _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
      _OffsetAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
      _FixedMovement = (InvMovementType)r.readByte();
    }
    int _CompanyId;
    
/// <summary>
/// A new journal starts with _DeleteLines set, which means flags 0x20.
/// </summary>
public InvJournal() 
{
  this._DeleteLines = true;
}
    public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
  }
}

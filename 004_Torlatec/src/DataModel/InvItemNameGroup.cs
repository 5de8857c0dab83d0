/*
 * Holds one item name group keyed by its name, with a 16-bit row number, and streams it in a
 * single format version. saveFields writes the row id, the name, one combined flag byte and the
 * language byte, and loadFields reads them back in the same order. Equality and hashing go by row
 * number. The company id comes from the reader and can only be set once.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
 public class InvItemNameGroup : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey , IRowId, IdKeyName
  {
    /// <summary>
    /// The setter narrows the value to short, so a row id outside the 16-bit range does not keep
    /// its value.
    /// </summary>
    public int RowId { get { return _RowNo;} set { _RowNo = (short)value; } }
    short _RowNo;
    public string _Name; // 30
    public string KeyStr { get { return _Name; } set { _Name = value; } }
    public string PropertyOfKeyStr { get { return "Name"; } }
    public DateTime UpdatedAt{ get; set; }

    byte AttachmentFlags;
    public bool HasNotes { get { return (AttachmentFlags & 1) != 0 ; } set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); } }
    public bool HasDocs { get { return (AttachmentFlags & 2) != 0 ; } set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); } }
    public object Attachment { get; set; }

    byte _Flags;
    public Language _Language;
    public Type BaseEntityType() { return typeof(InvItemNameGroup); }
    public override bool Equals(Object obj)
    {
      InvItemNameGroup other = obj as InvItemNameGroup;
      // Two groups that have a row number are equal when the numbers match; when both numbers are
      // zero, only the same instance is equal.
      if (other != null && (other._RowNo != 0 || _RowNo != 0)) return _RowNo == other._RowNo;
      return (object)this == (object)other;
    }
    public override int GetHashCode() { return _RowNo; }
    public int Version(int ClientAPIVersion) { return 1; }
    public int ClassId() { return 161; }
    public void saveFields(CustomWriter w, int SaveVersion)
    {
      w.writeShortId(_RowNo);
      Streaming.writeString(_Name, w);
      // The low six bits carry _Flags and the top two carry AttachmentFlags: _Flags 0x05 with
      // HasNotes set gives 0x05 | (1 << 6) = 0x45.
      w.writeByte((byte) (_Flags | (AttachmentFlags << 6)));
      w.writeByte((byte)_Language);
    }
    public void loadFields(CustomReader r, int SavedWithVersion)
    {
      if (SavedWithVersion != 1)
        VersionException.Exit(this, SavedWithVersion);
      _CompanyId = r.CompanyId;
      _RowNo = r.readShortId();
      // The cached record with this row number, or this instance if there is none, provides the
      // current name that is passed to readString along with the length limit of 30.
      var owner = Company.GetRecordFromCache(_CompanyId, typeof(InvItemNameGroup), _RowNo) as InvItemNameGroup ?? this;
      _Name = Streaming.readString(r, owner._Name, 30);
      var flags = r.readByte();
      // Reverses the packing done on save: 0x45 gives _Flags 0x05 and AttachmentFlags 1.
      _Flags = (byte) (flags & 0x3F);
      AttachmentFlags = (byte) (flags >> 6);
      _Language = (Language)r.readByte();
    }
    public string KeyName { get { return _Language.ToString(); } }

    int _CompanyId;
    public InvItemNameGroup()
    {
    }
    public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
   
  }
}

/*
 * Holds the stock figures of one item, optionally per warehouse, location and up to five variants,
 * and streams them in formats 3 to 5. saveFields builds a bitmask of the fields that are present,
 * writes it, and then writes only those fields; loadFields reads the mask and resets the fields it
 * does not find. From format 5 the item key is left out when the record saved just before this one
 * in the same stream has the same item. For this, the writer's and reader's clientParm carry the
 * previous record, so records must be loaded in the order they were saved. Quantities travel as
 * their values times 100.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
 public class InvItemStorage : TorlatecChildEntity
  {
    public const int CLASSID = 134;
    public string _Variant1;
    public string _Variant2;
    public string _Variant3;
    public string _Variant4;
    public string _Variant5;
    public string _Item;
    public string _Warehouse;
    public string _Location;
    public double _Qty;
    public double _QtyReserved;
    public double _QtyOrdered;
    public double _MinStockLevel;
    public double _MaxStockLevel;
    public bool MasterIsSet() { return Streaming.HasValue(_Item); }
    public Type GetMaster() { return typeof(InvItem); }
    /// <summary>
    /// Copies the company id from any master, but copies the item key only when the master is an
    /// InvItem.
    /// </summary>
    public void SetMaster(TorlatecBaseEntity MasterEntity)
    {
      _CompanyId = MasterEntity.CompanyId;
      var oitem = MasterEntity as InvItem;
      if (oitem != null)
      {
        _Item = oitem._Item;
      }
    }
    public Type BaseEntityType() { return typeof(InvItemStorage); }
    public override bool Equals(Object obj)
    {
      InvItemStorage other = obj as InvItemStorage;
      // Once the other record has an item, equality compares the item, warehouse, location and all
      // five variants; otherwise only the same instance is equal.
      if (other != null && Streaming.HasValue(other._Item)) return _Item == other._Item && _Warehouse == other._Warehouse && _Location == other._Location && _Variant1 == other._Variant1 && _Variant2 == other._Variant2 && _Variant3 == other._Variant3 && _Variant4 == other._Variant4 && _Variant5 == other._Variant5;
      return (object)this == (object)other;
    }
    public override int GetHashCode() { return Torlatec.Common.Utility.Util.GetHashCode(_Item) * Torlatec.Common.Utility.Util.GetHashCode(_Warehouse) * Torlatec.Common.Utility.Util.GetHashCode(_Location) * Torlatec.Common.Utility.Util.GetHashCode(_Variant1) * Torlatec.Common.Utility.Util.GetHashCode(_Variant2) * Torlatec.Common.Utility.Util.GetHashCode(_Variant3) * Torlatec.Common.Utility.Util.GetHashCode(_Variant4) * Torlatec.Common.Utility.Util.GetHashCode(_Variant5); }
    /// <summary>
    /// An API below 77 gets format 3, 77 to 87 gets format 4, and 88 and up gets format 5.
    /// </summary>
    public int Version(int ClientAPIVersion)
    {
      if (ClientAPIVersion < 88)
      {
        if (ClientAPIVersion < 77)
          return 3;
        return 4;
      }
      return 5;
    }
    public int ClassId() { return CLASSID; }
    public void saveFields(CustomWriter w, int SaveVersion)
    {
      long keys;
      // The previous record written to this writer is replaced by this one before the item check
      // below.
      var lastItem = w.clientParm as InvItemStorage;
      w.clientParm = this;
      // In format 5, a record that follows one with the same item starts with mask 0, and its item
      // is not written.
      if (SaveVersion >= 5 && lastItem != null && lastItem._Item == _Item) keys = 0; else keys = StreamingSave.Key_Item;
      if (_Warehouse != null)
      {
        keys |= StreamingSave.Key_Warehouse;
        // A location is flagged only when a warehouse is present, and variants are flagged only
        // when an item is present.
        if (_Location != null)
          keys |= StreamingSave.Key_Location;
      }
      if (_Item != null)
      {
        if (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null)
          keys |= StreamingSave.Key_Variant1;
      }
      if (_Qty != 0)
        keys |= StreamingSave.Key_Qty;
      if (_QtyReserved != 0)
        keys |= StreamingSave.Key_QtyReserved;
      if (_QtyOrdered != 0)
        keys |= StreamingSave.Key_QtyOrdered;
      if (Streaming.HasValue(_MinStockLevel))
        keys |= StreamingSave.Key_MinStockLevel;
      if (Streaming.HasValue(_MaxStockLevel))
        keys |= StreamingSave.Key_MaxStockLevel;
      // Before format 5 the mask is written as a byte, which drops Key_Item 0x100: a mask of 0x105
      // is written as 0x05, and loadFields adds the item bit back.
      if (SaveVersion >= 5)
        w.writeNum(keys);
      else
        w.writeByte((byte)keys);

      if ((keys & StreamingSave.Key_Item) != 0)
        w.write(_Item);
      if ((keys & StreamingSave.Key_Warehouse) != 0)
        w.writeNotNullStr(_Warehouse);
      if ((keys & StreamingSave.Key_Location) != 0)
        w.writeNotNullStr(_Location);
      if ((keys & StreamingSave.Key_Variant1) != 0)
      {
        int numVar;
        // Format 3 always writes two variant strings and no count byte. From format 4 the count is
        // the position of the last non-null variant, so any nulls before it are still written.
        if (SaveVersion < 4) numVar = 2;
        else if (_Variant5 != null) numVar = 5;
        else if (_Variant4 != null) numVar = 4;
        else if (_Variant3 != null) numVar = 3;
        else if (_Variant2 != null) numVar = 2;
        else if (_Variant1 != null) numVar = 1;
        else numVar = 0;
        if (SaveVersion >= 4)
          w.writeByte((byte)numVar);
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
      }
      if ((keys & StreamingSave.Key_Qty) != 0)
        Streaming.writeMoney(_Qty * 100, w);
      if ((keys & StreamingSave.Key_QtyReserved) != 0)
        Streaming.writeMoney(_QtyReserved * 100, w);
      if ((keys & StreamingSave.Key_QtyOrdered) != 0)
        Streaming.writeMoney(_QtyOrdered * 100, w);
      if ((keys & StreamingSave.Key_MinStockLevel) != 0)
        Streaming.writeMoneyNotNull(_MinStockLevel, w);
      if ((keys & StreamingSave.Key_MaxStockLevel) != 0)
        Streaming.writeMoneyNotNull(_MaxStockLevel, w);
    }
    /// <summary>
    /// Mask bits for the saved fields; Key_Item is the only bit above the low byte.
    /// </summary>
    static class StreamingSave
    {
      public const long Key_Item = 0x100;
      public const long Key_Warehouse = 1;
      public const long Key_Location = 2;
      public const long Key_Variant1 = 0x20;
      public const long Key_Qty = 4;
      public const long Key_QtyReserved = 8;
      public const long Key_QtyOrdered = 0x10;
      public const long Key_MinStockLevel = 0x40;
      public const long Key_MaxStockLevel = 0x80;
    }
    public void loadFields(CustomReader r, int SavedWithVersion)
    {
      if (SavedWithVersion < 3 || SavedWithVersion > 5)
        VersionException.Exit(this, SavedWithVersion);
      // This must be the record that the same reader loaded just before, since an absent item bit
      // copies that record's item.
      var lastItem = r.clientParm as InvItemStorage;
      r.clientParm = this;
      _CompanyId = r.CompanyId;
      long keys;
      if (SavedWithVersion >= 5)
        keys = r.readNum();
      else
        keys = ((int)r.readByte()) | 0x100;

      if ((keys & StreamingSave.Key_Item) != 0)
        _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
      else
        _Item = lastItem._Item;
      if ((keys & StreamingSave.Key_Warehouse) != 0)
      {
        _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
        if ((keys & StreamingSave.Key_Location) != 0)
          _Location = r.readString(_Location);
        else
          _Location = null;
      }
      else
        _Warehouse = _Location = null;
      // Variants and quantities are cleared first, so fields missing from the mask do not keep
      // values from an earlier load.
      _Variant1 = _Variant2 = _Variant3 = _Variant4 = _Variant5 = null;
      if ((keys & StreamingSave.Key_Variant1) != 0)
      {
        int numVar;
        if (SavedWithVersion >= 4)
          numVar = r.readByte();
        else
          numVar = 2;
        if (numVar >= 1)
        {
          _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
          if (numVar >= 2)
          {
            _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
            if (numVar >= 3)
            {
              _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
              if (numVar >= 4)
              {
                _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                if (numVar >= 5)
                  _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
              }
            }
          }
        }
      }
      _Qty = _QtyReserved = _QtyOrdered = 0;
      if ((keys & StreamingSave.Key_Qty) != 0)
        _Qty = Streaming.readMoney(r) / 100d;
      if ((keys & StreamingSave.Key_QtyReserved) != 0)
        _QtyReserved = Streaming.readMoney(r) / 100d;
      if ((keys & StreamingSave.Key_QtyOrdered) != 0)
        _QtyOrdered = Streaming.readMoney(r) / 100d;
      if ((keys & StreamingSave.Key_MinStockLevel) != 0)
        _MinStockLevel = Streaming.readMoney32(r);
      else
        _MinStockLevel = 0d;
      if ((keys & StreamingSave.Key_MaxStockLevel) != 0)
        _MaxStockLevel = Streaming.readMoney32(r);
      else
        _MaxStockLevel = 0d;
    }

    int _CompanyId;
    public InvItemStorage()
    {
    }
    /// <summary>
    /// The company id can only be set while it is still zero.
    /// </summary>
    public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
   
  }
}

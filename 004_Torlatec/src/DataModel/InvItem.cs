using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
#if !SILVERLIGHT
using System.Collections;
#endif
namespace Torlatec.DataModel
{
    [Serializable]
    public class InvItem : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, ITableFieldData, IdKeyName, Script.parser.ObjectWithUserDefinedFields
    {
        public System.DateTime _UpdatedAt;
        byte AttachmentFlags;
    public const int CLASSID = 23;
    TableFieldDataRow userFields;
    int _CompanyId;
        int _RowId;
        public string _Item;
        public string _Name;
        public byte _ItemType;
        int _Flags;
        public double _Qty;
        public double _CostValue;
        public double _PurchasePrice;
        public double _CostPrice;
        public double _SalesPrice1;
        public double _SalesPrice2;
        public double _SalesPrice3;
        public double _Cartons;
        public byte _Decimals;
        public ItemUnit _Unit;
        public ItemUnit _SalesUnit;
        public ItemUnit _PurchaseUnit;
        public int _IntraUnit;
        public CountryCode _CountryOfOrigin;
        public byte _PurchaseCurrency;
        public byte _Currency1;
        public byte _Currency2;
        public byte _Currency3;
        public double _Weight;
        public double _Volume;
        public double _MinStockLevel;
        public double _MaxStockLevel;
        public double _PurchaseQty;
        public double _PurchaseMin;
        public double _SalesQty;
        public DateTime _LastCounted;
        public int _DeliveryTime;
        public int _Photo;
        public int _ProdCatalogItem;
        public short _URL;
        public short _InvoiceAttachment;
        public string _PurchaseAccount;
        public string _PrCategory;
        public string _PayrollCategory;
        public string _StandardVariant;
        public string _Group;
        public string _Warehouse;
        public string _Location;
        public string _AlternativeItem;
        public string _DiscountGroup;
        public string _BrandGroup;
        public string _CategoryGroup;
        public string _UnitGroup;
        public string _DutyGroup;
        public string _EAN;
        public string _StockPosition;
        public string _TariffNumber;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        byte[] _CustomFields;
        public double _qtyOnStock;
        public double _qtyReserved;
        public double _qtyOrdered;
        #region Properties

        #region Implemented interfaces

        public bool MasterIsSet()
        {
            return true;
        }


        /// <returns>Master type assiocated with this record</returns>
        public Type GetMaster()
        {
            return typeof(Company);
        }

        /// <summary>
        /// Sets TorlatecBaseEntity master (CompanyId field) to this record
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            _RowId = 0;
        }
        /// <summary>
        /// Sets keyvalue (_Item)
        /// </summary>
        /// <value>Represents the value _Item </value>
        /// <remarks>
        /// Id Property
        /// Alias of _Item field
        /// </remarks>
        public string KeyStr
        {
            get => _Item;
            set => _Item = value;
        }
        /// <summary>
        /// Name field
        /// </summary>
        /// <value>Gets _Name field</value>
        public string KeyName => _Name;

        /// <summary>
        /// PropertyOfKeyStr
        /// </summary>
        /// <value> name of property of _Item </value>
        public string PropertyOfKeyStr => "Item";

        /// <summary>
        /// Returns or sets the value of _UpdatedAt field
        /// </summary>
        public DateTime UpdatedAt { get => _UpdatedAt; set => _UpdatedAt = value; }




        #endregion

        #region Field properties
        public object Attachment { get; set; }
        public bool HasNotes
        {
            get => (AttachmentFlags & 1) != 0;
            set
            {
                AttachmentFlags &= unchecked((byte)~1);
                if (value)
                    AttachmentFlags |= (byte)1;
            }
        }
        public bool HasDocs
        {
            get => (AttachmentFlags & 2) != 0;
            set
            {
                AttachmentFlags &= unchecked((byte)~2);
                if (value)
                    AttachmentFlags |= (byte)2;
            }
        }

        public CostType _CostModel { get { return (CostType)(byte)((_Flags) & 3); } set { _Flags = (_Flags & ~(3)) | ((byte)value & 3); } }
        /// <remarks>Stores a 1-bit state value. Returns "true" if the bit is set; otherwise, "false".</remarks>
        public bool _Blocked { get { return ((_Flags) & 4) != 0; } set { _Flags = (_Flags & ~4) | ((value) ? 4 : 0); } }
        /// <remarks>Stores a 1-bit state value. Returns "true" if the bit is set; otherwise, "false".</remarks>
        public bool _UseStorage { get { return ((_Flags) & 8) != 0; } set { _Flags = (_Flags & ~8) | ((value) ? 8 : 0); } }
        /// <remarks>Stores a 1-bit state value. Returns "true" if the bit is set; otherwise, "false".</remarks>
        public bool _UseVariants { get { return ((_Flags) & 16) != 0; } set { _Flags = (_Flags & ~16) | ((value) ? 16 : 0); } }
        public bool _UseSerialBatch { get { return ((_Flags) & (32 + 64)) != 0; } }
        public int _SerialOrBatch { get { return ((_Flags) >> 5) & 3; } set { _Flags = ((_Flags) & ~(32 + 64)) | ((value & 3) << 5); } }
        /// <remarks>Stores a 1-bit state value. Returns "true" if the bit is set; otherwise, "false".</remarks>
        public bool _UseSerial { get { return ((_Flags) & 32) != 0; } set { _Flags = ((_Flags) & ~(32 + 64)) | ((value) ? 32 : 0); } }
        /// <remarks>Stores a 1-bit state value. Returns "true" if the bit is set; otherwise, "false".</remarks>
        public bool _UseBatch { get { return ((_Flags) & 64) != 0; } set { _Flags = ((_Flags) & ~(32 + 64)) | ((value) ? 64 : 0); } }
        /// <remarks>Stores a mask state value. Returns "true" if the mask is set; otherwise, "false".</remarks>
        public bool _MandatoryVariant { get { return ((_Flags) & (16 + 128)) == (16 + 128); } set { _Flags = ((_Flags) & ~128) | ((value) ? 128 : 0); } }
        public bool _MandatorySerialBatch { get { return ((_Flags) & (256)) == 0 && (_Flags & (32 + 64)) != 0; } set { _Flags = ((_Flags) & ~256) | ((value) ? 0 : 256); } }
        public bool _MandatorySerialBatchMarking { get { return ((_Flags) & (512)) == 0 && (_Flags & (32 + 64)) != 0; } set { _Flags = ((_Flags) & ~512) | ((value) ? 0 : 512); } }
        public bool _IncludeInDiscount { get { return ((_Flags) & 1024) == 0; } set { _Flags = ((_Flags) & ~1024) | ((value) ? 0 : 1024); } }
        public bool _BOMCostOfLines { get { return ((_Flags) & 2048) != 0; } set { _Flags = ((_Flags) & ~(2048)) | ((value) ? (2048) : 0); } }
        public bool _ItemIncludedInBOM { get { return _ItemType >= 2 && ((_Flags) & 4096) == 0; } set { _Flags = ((_Flags) & ~(4096)) | ((value) ? 0 : 4096); } }
        public bool _HideInSales { get { return ((_Flags) & 8192) != 0; } set { _Flags = ((_Flags) & ~8192) | ((value) ? 8192 : 0); } }
        public bool _HideInPurchase { get { return ((_Flags) & 16384) != 0; } set { _Flags = ((_Flags) & ~16384) | ((value) ? 16384 : 0); } }
        public UseAlternativeItem _UseAlternative { get { return (UseAlternativeItem)(((_Flags) >> 16) & 3); } set { _Flags = ((_Flags) & ~(196608)) | ((((int)value) & 3) << 16); } }
        public static long[] DecimalFactor = new long[] { 1, 10, 100, 1000, 10000, 100000,
            1000000, 10000000, 100000000, 1000000000, 10000000000 };
        #endregion
        #endregion

        public override bool Equals(object obj)
        {
            InvItem l = obj as InvItem;
            if (l != null)
            {
                if (l._RowId != 0 || _RowId != 0)
                    return _RowId == l._RowId;
            }
            return this == l;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 87)
                return 10;
            if (ClientAPIVersion >= 84)
                return 9;
            if (ClientAPIVersion >= 81)
                return 8;
            if (ClientAPIVersion >= 68)
                return 7;
            if (ClientAPIVersion >= 59)
                return 6;
            return 5;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(_Item);
            w.write(_Name);
            if (SaveVersion < 8)
                w.writeByte(_ItemType);
            w.writeNum(_Flags);
            if (SaveVersion < 7)
                w.write(_Qty);
            long buildBits = 0;
            if (_CostValue != 0.0d) buildBits |= 1;
            var o = w.clientParm2 as InvItem;
            if (SaveVersion >= 6)
            {
                if (Streaming.HasValue(_CostPrice))
                {
                    if (StreamingManager.HasDecimals(_CostPrice))
                        buildBits |= 1L << 35;
                    else
                        buildBits |= 2;
                }
                if (Streaming.HasValue(_SalesPrice1))
                {
                    if (StreamingManager.HasDecimals(_SalesPrice1))
                        buildBits |= 1L << 36;
                    else
                        buildBits |= (1 << 2);
                }
                if (Streaming.HasValue(_SalesPrice2))
                {
                    if (StreamingManager.HasDecimals(_SalesPrice2))
                        buildBits |= 1L << 37;
                    else
                        buildBits |= (1 << 3);
                }
                if (Streaming.HasValue(_SalesPrice3))
                {
                    if (StreamingManager.HasDecimals(_SalesPrice3))
                        buildBits |= 1L << 38;
                    else
                        buildBits |= (1 << 4);
                }
                if (Streaming.HasValue(_PurchasePrice))
                {
                    if (StreamingManager.HasDecimals(_PurchasePrice))
                        buildBits |= 1L << 39;
                    else
                        buildBits |= (1 << 27);
                }
            }
            else
            {
                if (Streaming.HasValue(_CostPrice)) buildBits |= 2;
                if (Streaming.HasValue(_SalesPrice1)) buildBits |= 4;
                if (Streaming.HasValue(_SalesPrice2)) buildBits |= 8;
                if (Streaming.HasValue(_SalesPrice3)) buildBits |= 16;
                if (Streaming.HasValue(_PurchasePrice)) buildBits |= 1 << 27; ;
            }
            if (_TariffNumber != null) buildBits |= 1L << 30;
            if (_CountryOfOrigin != 0) buildBits |= 1L << 31;
            if (AttachmentFlags != 0)
                buildBits |= 1L << 34;
            if (Streaming.HasValue(_Weight)) buildBits |= 2048;
            if (Streaming.HasValue(_Volume)) buildBits |= 4096;
            if (Streaming.HasValue(_MinStockLevel)) buildBits |= 8192;
            if (Streaming.HasValue(_MaxStockLevel)) buildBits |= 0x4000;
            if (Streaming.HasValue(_PurchaseQty)) buildBits |= 0x8000;
            if (_EAN != null) buildBits |= 1 << 25;
            if (_StockPosition != null) buildBits |= 1 << 26;
            if (Streaming.HasValue(_SalesQty)) buildBits |= 1 << 29;
            if (_AlternativeItem != null) buildBits |= 1L << 40;

            if (o != null)
            {
                if (_Currency1 != o._Currency1) buildBits |= 0x20;
                if (_Currency2 != o._Currency2) buildBits |= 0x40;
                if (_Currency3 != o._Currency3) buildBits |= 0x80;
                if (_Dim1 != o._Dim1) buildBits |= 1 << 16;
                if (_Dim2 != o._Dim2) buildBits |= 1 << 17;
                if (_Dim3 != o._Dim3) buildBits |= 1 << 18;
                if (_Dim4 != o._Dim4) buildBits |= 1 << 19;
                if (_Dim5 != o._Dim5) buildBits |= 1 << 20;
                if (_Group != o._Group) buildBits |= 1L << (8 + 43);
                if (_Decimals != o._Decimals) buildBits |= 1 << 10;
                if (_ItemType != o._ItemType) buildBits |= 1L << 52;
                if (_Unit != o._Unit) buildBits |= 1 << 9;
                if (_PurchaseCurrency != o._PurchaseCurrency) buildBits |= 1 << 28;
                if (_StandardVariant != o._StandardVariant) buildBits |= 1 << 21;
                if (_Cartons != o._Cartons) buildBits |= 1 << 8;
                if (_DiscountGroup != o._DiscountGroup) buildBits |= 1L << 42;
                if (_BrandGroup != o._BrandGroup) buildBits |= 1L << 44;
                if (_CategoryGroup != o._CategoryGroup) buildBits |= 1L << 45;
                if (_PurchaseAccount != o._PurchaseAccount) buildBits |= 1 << 22;
                if (_PrCategory != o._PrCategory) buildBits |= 1 << 23;
                if (_PayrollCategory != o._PayrollCategory) buildBits |= 1 << 24;
                if (_Warehouse != o._Warehouse)
                {
                    if (_Warehouse == null || (_Location == null && _Location == o._Location))
                        buildBits |= 1L << 32;
                    else
                        buildBits |= ((1L + (1L << 1)) << 32);
                }
                else if ((_Location != o._Location) && (_Warehouse != null))
                    buildBits |= 1L << (1 + 32);
                if (_DutyGroup != o._DutyGroup) buildBits |= 1L << 47;
            }
            else
            {
                buildBits |= 1L << (8 + 43); // this is always transffered
                if (_Dim1 != null) buildBits |= 1 << 16; if (_Dim2 != null) buildBits |= 1 << 17; if (_Dim3 != null) buildBits |= 1 << 18; if (_Dim4 != null) buildBits |= 1 << 19; if (_Dim5 != null) buildBits |= 1 << 20;
                if (Streaming.HasValue(_Decimals)) buildBits |= 1 << 10;
                if ((byte)_Unit != 0) buildBits |= 1 << 9;
                if (!string.IsNullOrEmpty(_Warehouse))
                {
                    buildBits |= 1L << 32;
                    if (!string.IsNullOrEmpty(_Location)) buildBits |= 1L << 33;
                }
                if (Streaming.HasValue(_Currency1)) buildBits |= 0x20; if (Streaming.HasValue(_Currency2)) buildBits |= 0x40; if (Streaming.HasValue(_Currency3)) buildBits |= 0x80;
                if (Streaming.HasValue(_PurchaseCurrency)) buildBits |= 1 << 28;
                if (_ItemType != 0 && SaveVersion >= 8) buildBits |= 1L << 52;
                if (_StandardVariant != null) buildBits |= 1 << 21;
                if (Streaming.HasValue(_Cartons)) buildBits |= 1 << 8;
                if (_DiscountGroup != null && SaveVersion >= 7) buildBits |= 1L << 42;
                if (_BrandGroup != null) buildBits |= 1L << 44;
                if (_CategoryGroup != null) buildBits |= 1L << 45;
                if (_PurchaseAccount != null) buildBits |= 1 << 22;
                if (_PrCategory != null) buildBits |= 1 << 23;
                if (_PayrollCategory != null) buildBits |= 1 << 24;
                if (_DutyGroup != null) buildBits |= 1L << 47;
            }

            if (SaveVersion >= 7)
            {
                if (_qtyOnStock != 0 || _qtyOrdered != 0 || _qtyReserved != 0) buildBits |= 1L << 41;
                if (_UpdatedAt != DateTime.MinValue) buildBits |= 1L << 43;
                if (_UnitGroup != null) buildBits |= 1L << (46 + 0);
                if (Streaming.HasValue(_LastCounted)) buildBits |= 1L << (48 + 0);
                if (Streaming.HasValue(_PurchaseMin)) buildBits |= 1L << (49 + 0);
                if (Streaming.HasValue(_DeliveryTime)) buildBits |= 1L << (50 + 0);
                if (Streaming.HasValue(_Photo)) buildBits |= 1L << 53;
                if (Streaming.HasValue(_URL)) buildBits |= 1L << 54;
                if (Streaming.HasValue(_ProdCatalogItem)) buildBits |= 1L << 55;
                if (Streaming.HasValue(_IntraUnit) && SaveVersion >= 10) buildBits |= 1L << 56;
                if (Streaming.HasValue(_InvoiceAttachment)) buildBits |= 1L << 57;
            }
            w.writeNum(buildBits);
            if ((buildBits & (1L << 52)) != 0) w.writeByte(_ItemType);
            if ((buildBits & (1 << 25)) != 0) w.writeNotNullStr(_EAN);
            if ((buildBits & (1 << 26)) != 0) w.writeNotNullStr(_StockPosition);
            if ((buildBits & (1 << 30)) != 0) w.writeNotNullStr(_TariffNumber);
            if ((buildBits & (1L << 34)) != 0) w.writeByte(AttachmentFlags);
            if ((buildBits & (1L << 43)) != 0) StreamingManager.writeSmallDateTime(_UpdatedAt, w);
            if ((buildBits & (1L << 53)) != 0) w.writeNum(_Photo);
            if ((buildBits & (1L << 54)) != 0) w.writeNum(_URL);
            if ((buildBits & (1L << 55)) != 0) w.writeNum(_ProdCatalogItem);
            if ((buildBits & (1L << 56)) != 0) w.writeNum(_IntraUnit);
            if ((buildBits & (1L << 57)) != 0) w.writeNum(_InvoiceAttachment);
            if ((buildBits & 1L) != 0) Streaming.writeMoney(_CostValue, w);
            if ((buildBits & 2) != 0)
                Streaming.writeMoney(_CostPrice, w);
            else if ((buildBits & (1L << 35)) != 0)
                Streaming.writeMoney(_CostPrice * 1000d, w);
            if ((buildBits & (1 << 2)) != 0)
                Streaming.writeMoney(_SalesPrice1, w);
            else if ((buildBits & (1L << 36)) != 0)
                Streaming.writeMoney(_SalesPrice1 * 1000d, w);
            if ((buildBits & (1 << 3)) != 0)
                Streaming.writeMoney(_SalesPrice2, w);
            else if ((buildBits & (1L << 37)) != 0)
                Streaming.writeMoney(_SalesPrice2 * 1000d, w);
            if ((buildBits & (1 << 4)) != 0)
                Streaming.writeMoney(_SalesPrice3, w);
            else if ((buildBits & (1L << 38)) != 0)
                Streaming.writeMoney(_SalesPrice3 * 1000d, w);
            if ((buildBits & 0x20) != 0) Streaming.writeNum(_Currency1, w);
            if ((buildBits & 0x40) != 0) Streaming.writeNum(_Currency2, w);
            if ((buildBits & 0x80) != 0) Streaming.writeNum(_Currency3, w);
            if ((buildBits & (1 << 27)) != 0)
                Streaming.writeMoney(_PurchasePrice, w);
            else if ((buildBits & (1L << 39)) != 0)
                Streaming.writeMoney(_PurchasePrice * 1000d, w);
            if ((buildBits & (1 << 28)) != 0) Streaming.writeNum(_PurchaseCurrency, w);
            if ((buildBits & (1 << 29)) != 0) Streaming.writeMoneyNotNull(_SalesQty, w);

            if ((buildBits & 2048) != 0)
            {
                if (SaveVersion >= 10)
                    StreamingManager.writeDouble(_Weight * 1000d, w);
                else
                    w.writeNum(NumberConvert.ToLong(_Weight * 1000d));
            }
            if ((buildBits & 4096) != 0)
            {
                if (SaveVersion >= 10)
                    StreamingManager.writeDouble(_Volume * 100d, w);
                else
                    Streaming.writeMoney(_Volume, w);
            }

            if ((buildBits & 8192) != 0) Streaming.writeMoneyNotNull(_MinStockLevel, w);
            if ((buildBits & 0x4000) != 0) Streaming.writeMoneyNotNull(_MaxStockLevel, w);
            if ((buildBits & 0x8000) != 0) Streaming.writeMoneyNotNull(_PurchaseQty, w);
            if ((buildBits & (1L << 49)) != 0) Streaming.writeMoneyNotNull(_PurchaseMin, w);
            if ((buildBits & 256) != 0)
            {
                if (SaveVersion >= 10)
                    StreamingManager.writeDouble(_Cartons * 1000d, w);
                else
                    w.writeNum(NumberConvert.ToLong(_Cartons * 1000d));
            }
            if ((buildBits & (1L << 48)) != 0) Streaming.writeSmallDate(_LastCounted, w);
            if ((buildBits & (1L << 50)) != 0) w.writeByte((byte)_DeliveryTime);
            if ((buildBits & (1 << 9)) != 0) w.writeByte((byte)_Unit);
            if ((buildBits & (1 << 10)) != 0) w.writeByte(_Decimals);
            if ((buildBits & (1 << 16)) != 0) Streaming.writeString(_Dim1, w);
            if ((buildBits & (1 << 17)) != 0) Streaming.writeString(_Dim2, w);
            if ((buildBits & (1 << 18)) != 0) Streaming.writeString(_Dim3, w);
            if ((buildBits & (1 << 19)) != 0) Streaming.writeString(_Dim4, w);
            if ((buildBits & (1 << 20)) != 0) Streaming.writeString(_Dim5, w);
            if ((buildBits & (1 << 21)) != 0) Streaming.writeString(_StandardVariant, w);
            if ((buildBits & (1 << 22)) != 0) Streaming.writeString(_PurchaseAccount, w);
            if ((buildBits & (1 << 23)) != 0) Streaming.writeString(_PrCategory, w);
            if ((buildBits & (1 << 24)) != 0) Streaming.writeString(_PayrollCategory, w);
            if ((buildBits & (1L << 31)) != 0) w.writeByte((byte)_CountryOfOrigin);
            if ((buildBits & (1L << 32)) != 0) Streaming.writeString(_Warehouse, w);
            if ((buildBits & (1L << 33)) != 0) Streaming.writeString(_Location, w);
            if ((buildBits & (1L << 40)) != 0) Streaming.writeString(_AlternativeItem, w);
            if ((buildBits & (1L << (8 + 43))) != 0) Streaming.writeString(_Group, w);

            if (SaveVersion >= 7)
            {
                var decimals = Math.Min(10, (int)_Decimals);
                var DecimalMultiplier = DecimalFactor[decimals];
                w.writeNum(NumberConvert.ToLong(_Qty * DecimalMultiplier));
                if ((buildBits & (1L << 41)) != 0)
                {
                    w.writeNum(NumberConvert.ToLong(_qtyOnStock * DecimalMultiplier));
                    w.writeNum(NumberConvert.ToLong(_qtyOrdered * DecimalMultiplier));
                    w.writeNum(NumberConvert.ToLong(_qtyReserved * DecimalMultiplier));
                }
                if ((buildBits & (1L << 42)) != 0) Streaming.writeString(_DiscountGroup, w);
                if ((buildBits & (1L << 44)) != 0) Streaming.writeString(_BrandGroup, w);
                if ((buildBits & (1L << 45)) != 0) Streaming.writeString(_CategoryGroup, w);
                if ((buildBits & (1L << 46)) != 0)
                {
                    Streaming.writeString(_UnitGroup, w);
                    w.writeByte((byte)_SalesUnit);
                    w.writeByte((byte)_PurchaseUnit);
                }
                if ((buildBits & (1L << 47)) != 0) Streaming.writeString(_DutyGroup, w);
            }

            if (SaveVersion >= 8)
                w.clientParm2 = this;

            _CompanyId = w.CompanyId;
            if (userFields != null)
            {
                var pck = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (pck != null)
                {
                    w.writeBytes(pck);
                    pck.Release();
                }
                else
                    w.writeByte0();
            }
            else
                Streaming.writeBytes(_CustomFields, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 5 || SavedWithVersion > 10)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            var o = r.clientParm2 as InvItem ?? new InvItem();
            var stable = (InvItem)Company.GetRecordFromCache(_CompanyId, typeof(InvItem), _RowId) ?? this;
            _Item = Streaming.readString(r, stable._Item, 40);
            _Name = Streaming.readString(r, stable._Name, 150);
            if (SavedWithVersion < 8)
                _ItemType = r.readByte();
            _Flags = (int)r.readNum();
            if (SavedWithVersion < 7)
                _Qty = r.readDouble();
            var buildBits = r.readNum();
            if ((buildBits & (1L << 52)) != 0)
                _ItemType = r.readByte();
            else if (SavedWithVersion >= 8)
                _ItemType = o._ItemType;
            if ((buildBits & (1 << 25)) != 0)
                _EAN = Streaming.readString(r, stable._EAN, 20);
            else
                _EAN = null;
            if ((buildBits & (1 << 26)) != 0)
                _StockPosition = Streaming.readString(r, stable._StockPosition, 30);
            else
                _StockPosition = null;
            if ((buildBits & (1 << 30)) != 0)
                _TariffNumber = Streaming.readString(r, stable._TariffNumber, 12);
            else
                _TariffNumber = null;
            if ((buildBits & (1L << 34)) != 0)
                AttachmentFlags = r.readByte();
            else
                AttachmentFlags = 0;
            if ((buildBits & (1L << 43)) != 0)
                _UpdatedAt = StreamingManager.readSmallDateTime(r);
            else
                _UpdatedAt = DateTime.MinValue;
            if ((buildBits & (1L << 53)) != 0)
                _Photo = (int)r.readNum();
            else
                _Photo = 0;
            if ((buildBits & (1L << 54)) != 0)
                _URL = (Int16)r.readNum();
            else
                _URL = 0;
            if ((buildBits & (1L << 55)) != 0)
                _ProdCatalogItem = (int)r.readNum();
            else
                _ProdCatalogItem = 0;
            if ((buildBits & (1L << 56)) != 0)
                _IntraUnit = (int)r.readNum();
            else
                _IntraUnit = 0;
            if ((buildBits & (1L << 57)) != 0)
                _InvoiceAttachment = (Int16)r.readNum();
            else
                _InvoiceAttachment = 0;

            if ((buildBits & 1) != 0)
                _CostValue = Streaming.readMoney(r);
            else
                _CostValue = 0;
            if ((buildBits & 2) != 0)
                _CostPrice = Streaming.readMoney(r);
            else if ((buildBits & (1L << 35)) != 0)
                _CostPrice = Streaming.readMoney(r, 1000);
            else
                _CostPrice = 0;

            if ((buildBits & (1 << 2)) != 0)
                _SalesPrice1 = Streaming.readMoney(r);
            else if ((buildBits & (1L << 36)) != 0)
                _SalesPrice1 = Streaming.readMoney(r, 1000);
            else
                _SalesPrice1 = 0;

            if ((buildBits & (1 << 3)) != 0)
                _SalesPrice2 = Streaming.readMoney(r);
            else if ((buildBits & (1L << 37)) != 0)
                _SalesPrice2 = Streaming.readMoney(r, 1000);
            else
                _SalesPrice2 = 0;

            if ((buildBits & (1 << 4)) != 0)
                _SalesPrice3 = Streaming.readMoney(r);
            else if ((buildBits & (1L << 38)) != 0)
                _SalesPrice3 = Streaming.readMoney(r, 1000);
            else
                _SalesPrice3 = 0;

            if ((buildBits & 0x20) != 0) _Currency1 = Streaming.readByteNull(r); else _Currency1 = o._Currency1;
            if ((buildBits & 0x40) != 0) _Currency2 = Streaming.readByteNull(r); else _Currency2 = o._Currency2;
            if ((buildBits & 0x80) != 0) _Currency3 = Streaming.readByteNull(r); else _Currency3 = o._Currency3;

            if ((buildBits & (1 << 27)) != 0)
                _PurchasePrice = Streaming.readMoney(r);
            else if ((buildBits & (1L << 39)) != 0)
                _PurchasePrice = Streaming.readMoney(r, 1000);
            else
                _PurchasePrice = 0;

            if ((buildBits & (1 << 28)) != 0) _PurchaseCurrency = Streaming.readByteNull(r); else _PurchaseCurrency = o._PurchaseCurrency;
            if ((buildBits & (1 << 29)) != 0) _SalesQty = Streaming.readMoney32Null(r); else _SalesQty = 0;
            if ((buildBits & 2048) != 0)
            {
                if (SavedWithVersion >= 10)
                    _Weight = (double)StreamingManager.readDouble(r) / 1000;
                else
                    _Weight = (double)r.readNum() / 1000;
            }
            else _Weight = 0;
            if ((buildBits & 4096) != 0)
            {
                if (SavedWithVersion >= 10)
                    _Volume = (double)StreamingManager.readDouble(r) / 100;
                else
                    _Volume = Streaming.readMoney(r);
            }
            else _Volume = 0;
            if ((buildBits & 8192) != 0) _MinStockLevel = Streaming.readMoney(r); else _MinStockLevel = 0;
            if ((buildBits & 0x4000) != 0) _MaxStockLevel = Streaming.readMoney(r); else _MaxStockLevel = 0;
            if ((buildBits & 0x8000) != 0) _PurchaseQty = Streaming.readMoney(r); else _PurchaseQty = 0;
            if ((buildBits & (1L << 49)) != 0) _PurchaseMin = Streaming.readMoney(r); else _PurchaseMin = 0;
            if ((buildBits & 256) != 0)
            {
                if (SavedWithVersion >= 10)
                    _Cartons = (double)StreamingManager.readDouble(r) / 1000;
                else
                    _Cartons = (double)r.readNum() / 1000;
            }
            else _Cartons = o._Cartons;
            if ((buildBits & (1L << 48)) != 0) _LastCounted = Streaming.readSmallDate(r); else _LastCounted = DateTime.MinValue;
            if ((buildBits & (1L << 50)) != 0) _DeliveryTime = r.readByte(); else _DeliveryTime = 0;

            if ((buildBits & (1 << 9)) != 0) _Unit = (ItemUnit)r.readByte(); else _Unit = o._Unit;
            if ((buildBits & (1 << 10)) != 0) _Decimals = r.readByte(); else _Decimals = o._Decimals;
            if ((buildBits & (1 << 16)) != 0) _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1)); else _Dim1 = o._Dim1;
            if ((buildBits & (1 << 17)) != 0) _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2)); else _Dim2 = o._Dim2;
            if ((buildBits & (1 << 18)) != 0) _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3)); else _Dim3 = o._Dim3;
            if ((buildBits & (1 << 19)) != 0) _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4)); else _Dim4 = o._Dim4;
            if ((buildBits & (1 << 20)) != 0) _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5)); else _Dim5 = o._Dim5;
            if ((buildBits & (1 << 21)) != 0) _StandardVariant = Streaming.ReadKeyStr(r, typeof(InvStandardVariant)); else _StandardVariant = o._StandardVariant;
            if ((buildBits & (1 << 22)) != 0) _PurchaseAccount = Streaming.ReadKeyStr(r, typeof(Creditor)); else _PurchaseAccount = o._PurchaseAccount;
            if ((buildBits & (1 << 23)) != 0) _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory)); else _PrCategory = o._PrCategory;
            if ((buildBits & (1 << 24)) != 0) _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory)); else _PayrollCategory = o._PayrollCategory;
            if ((buildBits & (1L << 31)) != 0) _CountryOfOrigin = (CountryCode)r.readByte(); else _CountryOfOrigin = default(CountryCode);

            if ((buildBits & (1L << 32)) != 0) _Warehouse = Streaming.ReadKeyStr(r, typeof(InvWarehouse));
            else _Warehouse = o._Warehouse;
            if ((buildBits & (1L << 33)) != 0) _Location = Streaming.readString(r, stable._Location, 20);
            else if (_Warehouse != null)
                _Location = o._Location;
            else
                _Location = null;
            if ((buildBits & (1L << 40)) != 0) _AlternativeItem = Streaming.readString(r, stable._AlternativeItem, 40);
            else _AlternativeItem = null;
            if ((buildBits & (1L << (8 + 43))) != 0) _Group = Streaming.ReadKeyStr(r, typeof(InvGroup)); else _Group = o._Group;

            if (SavedWithVersion >= 7)
            {
                var decimals = Math.Min(10, (int)_Decimals);
                double DecimalMultiplier = DecimalFactor[decimals];
                _Qty = r.readNum() / DecimalMultiplier;
                if ((buildBits & (1L << 41)) != 0)
                {
                    _qtyOnStock = r.readNum() / DecimalMultiplier;
                    _qtyOrdered = r.readNum() / DecimalMultiplier;
                    _qtyReserved = r.readNum() / DecimalMultiplier;
                }
                else
                    _qtyOnStock = _qtyOrdered = _qtyReserved = 0;

                if ((buildBits & (1L << 42)) != 0) _DiscountGroup = Streaming.ReadKeyStr(r, typeof(InvDiscountGroup)); else _DiscountGroup = o._DiscountGroup;
                if ((buildBits & (1L << 44)) != 0) _BrandGroup = Streaming.ReadKeyStr(r, typeof(InvBrandGroup)); else _BrandGroup = o._BrandGroup;
                if ((buildBits & (1L << 45)) != 0) _CategoryGroup = Streaming.ReadKeyStr(r, typeof(InvCategoryGroup)); else _CategoryGroup = o._CategoryGroup;
                if ((buildBits & (1L << 46)) != 0)
                {
                    _UnitGroup = Streaming.ReadKeyStr(r, typeof(InvUnitGroup));
                    _SalesUnit = (ItemUnit)r.readByte();
                    _PurchaseUnit = (ItemUnit)r.readByte();
                }
                else
                {
                    _UnitGroup = null;
                    _SalesUnit = _PurchaseUnit = ItemUnit.None;
                }
                if ((buildBits & (1L << 47)) != 0) _DutyGroup = Streaming.ReadKeyStr(r, typeof(InvDutyGroup)); else _DutyGroup = o._DutyGroup;
            }

            bool unchanged;
            _CustomFields = Streaming.readBytes(stable._CustomFields, r, out unchanged);
            if (!r.InternalUse & unchanged)
                this.userFields = stable.userFields;
            else
                userFields = null;
            r.clientParm2 = SavedWithVersion >= 8 ? this : o;
        }
        public object GetUserFieldIdx(int index)
        {
            if (userFields != null)
                return userFields[index];
            if (_CustomFields != null)
                return UserField[index];
            return null;
        }
        public long GetUserFieldInt64(int index)
        {
            if (userFields != null)
                return userFields._getInt64(index);
            if (_CustomFields != null)
                return UserField._getInt64(index);
            return 0;
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            if (userFields != null)
                return userFields._getDateTime(index);
            if (_CustomFields != null)
                return UserField._getDateTime(index);
            return DateTime.MinValue;
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            if (userFields != null)
                return userFields._getDateTimeNull(index);
            if (_CustomFields != null)
                return UserField._getDateTimeNull(index);
            return null;
        }
        public double GetUserFieldDouble(int index)
        {
            if (userFields != null)
                return userFields._getDouble(index);
            if (_CustomFields != null)
                return UserField._getDouble(index);
            return 0d;
        }
        public Single GetUserFieldSingle(int index)
        {
            if (userFields != null)
                return userFields._getSingle(index);
            if (_CustomFields != null)
                return UserField._getSingle(index);
            return 0f;
        }
        public bool GetUserFieldBoolean(int index)
        {
            if (userFields != null)
                return userFields._getBoolean(index);
            if (_CustomFields != null)
                return UserField._getBoolean(index);
            return false;
        }
        public string GetUserFieldString(int index)
        {
            if (userFields != null)
                return userFields._getString(index);
            if (_CustomFields != null)
                return UserField._getString(index);
            return null;
        }
        public Int64 GetUserFieldInt64(string Name)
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
        public Single GetUserFieldSingle(string Name)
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
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }

        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public IEnumerable<Script.parser.UserDefinedField> UserFields => UserFieldDef();
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            var keystr = GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, keystr);
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            var keystr = GetUserFieldString(index);
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, keystr);
        }

        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }
        public Type BaseEntityType()
        {
            return typeof(InvItem);
        }

        public InvItem()
        {
            _Flags = 4096;
        }

        public int CompanyId { get => _CompanyId; set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get => _RowId; set => _RowId = value; }
        public double _AverageCost
        {
            get
            {
                if (_Qty == 0)
                    return 0;
                return Math.Round(_CostValue / _Qty, 2);
            }
        }
    }
}

/*
 * Wraps an inventory item record from the base InvItem class as a bindable client object. Most
 * editable properties write an underscore field inherited from InvItem and then raise
 * PropertyChanged with their own name, so bound views refresh. Enum-backed properties are exposed
 * as strings and translated to and from stored indexes through AppEnums lookups. Foreign-key
 * properties hold plain keys, and the matching Ref properties resolve the referenced client
 * objects through ClientHelper by CompanyId. Child collections share one lazily created
 * eleven-slot array, and the photo properties share one TorlatecPhoto cache keyed by the Photo
 * number. Read-only stock figures feed the Available values and GetReorderQty, which works out a
 * purchase quantity for an order line.
 */
using Torlatec.DataModel;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.ClientTools;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Most setters here follow one pattern: write the inherited field, then notify with a string
    /// that must match the property name. Bindings listening for a differently spelled name would
    /// not refresh.
    /// </summary>
    [ClientTable(LabelKey = "InventoryItems")]
    public class InvItemClient : InvItem, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Photo object shared by Image and ImageReport. It is reused only while its _photo number
        /// equals the current Photo value, so changing Photo makes the next read build a new one.
        /// </summary>
        TorlatecPhoto _img;

        /// <summary>
        /// Backing store for the child collections, indexed 0 to 10 by the navigation properties
        /// below. It stays null until the first setter runs, so every getter returns null before
        /// then.
        /// </summary>
        object[] refs;

        public InvItemClient()
        {
            // FIFO is the default cost model for a new item; other fields are left as the base
            // class initializes them.
            _CostModel = CostType.FIFO;
        }

        /// <summary>
        /// [Key] marks Item as the record identity, and StringLength limits it to 40 characters
        /// during validation.
        /// </summary>
        [StringLength(40)]
        [Display(Name = "Item", ResourceType = typeof(InventoryText))]
        [Key()]
        public string Item
        {
            get { return _Item; }
            set
            {
                _Item = value;
                NotifyPropertyChanged("Item");
            }
        }

        [StringLength(150)]
        [Display(Name = "Name", ResourceType = typeof(InventoryText))]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [AppEnum(EnumName = "ItemType")]
        [Display(Name = "ItemType", ResourceType = typeof(InventoryText))]
        [Required()]
        public string ItemType
        {
            // The getter turns the stored byte index into its display text. The setter looks up
            // the text's index in the same AppEnums list, so only text from that list round-trips
            // back to itself.
            get { return AppEnums.ItemType.ToString((int)_ItemType); }
            set
            {
                // A null value is ignored: the stored index stays unchanged and no notification is
                // raised. Clearing the field in a bound editor therefore keeps the previous type.
                if (value == null)
                    return;
                _ItemType = (byte)AppEnums.ItemType.IndexOf(value);
                NotifyPropertyChanged("ItemType");
            }
        }

        [StringLength(20)]
        [Display(Name = "EANnumber", ResourceType = typeof(InventoryText))]
        public string EAN
        {
            get { return _EAN; }
            set
            {
                _EAN = value;
                NotifyPropertyChanged("EAN");
            }
        }

        [StringLength(30)]
        [Display(Name = "ItemLocation", ResourceType = typeof(InventoryText))]
        public string StockPosition
        {
            get { return _StockPosition; }
            set
            {
                _StockPosition = value;
                NotifyPropertyChanged("StockPosition");
            }
        }

        [AppEnum(EnumName = "InventCostModel")]
        [Display(Name = "CostModel", ResourceType = typeof(InventoryText))]
        [Required()]
        public string CostModel
        {
            // The cost model is stored as a CostType whose number is the index in the
            // InventCostModel list; the constructor sets it to FIFO before any text is assigned.
            get { return AppEnums.InventCostModel.ToString((int)_CostModel); }
            set
            {
                if (value == null)
                    return;
                _CostModel = (CostType)AppEnums.InventCostModel.IndexOf(value);
                NotifyPropertyChanged("CostModel");
            }
        }

        [Price]
        [Display(Name = "PurchasePrice", ResourceType = typeof(InventoryText))]
        public double PurchasePrice
        {
            get { return _PurchasePrice; }
            set
            {
                _PurchasePrice = value;
                NotifyPropertyChanged("PurchasePrice");
            }
        }

        [Price]
        [Display(Name = "CostPrice", ResourceType = typeof(InventoryText))]
        public double CostPrice
        {
            get { return _CostPrice; }
            set
            {
                _CostPrice = value;
                NotifyPropertyChanged("CostPrice");
            }
        }

        [Price]
        [Display(Name = "SalesPrice1", ResourceType = typeof(InventoryText))]
        public double SalesPrice1
        {
            get { return _SalesPrice1; }
            set
            {
                _SalesPrice1 = value;
                NotifyPropertyChanged("SalesPrice1");
            }
        }

        [Price]
        [Display(Name = "SalesPrice2", ResourceType = typeof(InventoryText))]
        public double SalesPrice2
        {
            get { return _SalesPrice2; }
            set
            {
                _SalesPrice2 = value;
                NotifyPropertyChanged("SalesPrice2");
            }
        }

        [Price]
        [Display(Name = "SalesPrice3", ResourceType = typeof(InventoryText))]
        public double SalesPrice3
        {
            get { return _SalesPrice3; }
            set
            {
                _SalesPrice3 = value;
                NotifyPropertyChanged("SalesPrice3");
            }
        }


        /// <summary>
        /// The N3 format shows and edits Cartons with three decimals in the current culture, so 2.5
        /// displays as 2.500.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Cartons", ResourceType = typeof(InventoryText))]
        public double Cartons
        {
            get { return _Cartons; }
            set
            {
                _Cartons = value;
                NotifyPropertyChanged("Cartons");
            }
        }

        [Display(Name = "Decimals", ResourceType = typeof(InventoryText))]
        public int Decimals
        {
            get { return _Decimals; }
            set
            {
                // The int is narrowed into a byte field, so only values from 0 to 255 are kept as
                // given.
                _Decimals = (byte)value;
                NotifyPropertyChanged("Decimals");
            }
        }

        [Display(Name = "Blocked", ResourceType = typeof(InventoryText))]
        public bool Blocked
        {
            get { return _Blocked; }
            set
            {
                _Blocked = value;
                NotifyPropertyChanged("Blocked");
            }
        }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "PurchaseCurrency", ResourceType = typeof(InventoryText))]
        public string PurchaseCurrency
        {
            get
            {
                return AppEnums.Currencies.ToString(_PurchaseCurrency);
            }
            set
            {
                if (value == null)
                    return;
                // PurchaseCurrency and Currency1 to Currency3 all use the Currencies list, so the
                // same currency text stores the same index in each field; null is ignored as in
                // the other enum setters.
                _PurchaseCurrency = (byte)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("PurchaseCurrency");
            }
        }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "Currency1", ResourceType = typeof(InventoryText))]
        public string Currency1
        {
            get
            {
                return AppEnums.Currencies.ToString(_Currency1);
            }
            set
            {
                if (value == null)
                    return;
                _Currency1 = (byte)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("Currency1");
            }
        }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "Currency2", ResourceType = typeof(InventoryText))]
        public string Currency2
        {
            get
            {
                return AppEnums.Currencies.ToString(_Currency2);
            }
            set
            {
                if (value == null)
                    return;
                _Currency2 = (byte)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("Currency2");
            }
        }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "Currency3", ResourceType = typeof(InventoryText))]
        public string Currency3
        {
            get
            {
                return AppEnums.Currencies.ToString(_Currency3);
            }
            set
            {
                if (value == null)
                    return;
                _Currency3 = (byte)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("Currency3");
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "Unit", ResourceType = typeof(InventoryText))]
        public string Unit
        {
            get { return AppEnums.ItemUnit.ToString((int)_Unit); }
            set
            {
                // Unlike ItemType, a null or empty unit is not ignored. It resets the unit to
                // index 0 and still raises the notification; SalesUnit and PurchaseUnit behave the
                // same way.
                _Unit = (ItemUnit)(string.IsNullOrEmpty(value) ? 0 : AppEnums.ItemUnit.IndexOf(value));
                NotifyPropertyChanged("Unit");
            }
        }

        [Display(Name = "InStockFin", ResourceType = typeof(InventoryText))]
        public double Qty
        {
            // Qty, CostValue and AverageCost have no setter and only read inherited fields.
            // Nothing in this class writes them, so no change notification is ever raised for them
            // here.
            get
            {
                return _Qty;
            }
        }

        [Display(Name = "CostValue", ResourceType = typeof(InventoryText))]
        public double CostValue
        {
            get
            {
                return _CostValue;
            }
        }

        [Display(Name = "AverageCost", ResourceType = typeof(InventoryText))]
        public double AverageCost
        {
            get
            {
                return _AverageCost;
            }
        }

        [Display(Name = "UseStorage", ResourceType = typeof(InventoryText))]
        public bool UseStorage
        {
            get { return _UseStorage; }
            set
            {
                _UseStorage = value;
                NotifyPropertyChanged("UseStorage");
            }
        }

        [Display(Name = "HideInSales", ResourceType = typeof(InventoryText))]
        public bool HideInSales
        {
            get { return _HideInSales; }
            set
            {
                _HideInSales = value;
                NotifyPropertyChanged("HideInSales");
            }
        }

        [Display(Name = "HideInPurchase", ResourceType = typeof(InventoryText))]
        public bool HideInPurchase
        {
            get { return _HideInPurchase; }
            set
            {
                _HideInPurchase = value;
                NotifyPropertyChanged("HideInPurchase");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvGroup))]
        [Display(Name = "Group", ResourceType = typeof(InventoryText))]
        public string Group
        {
            // Holds only the group key; InventoryGroup near the end resolves it to the group
            // object on each read.
            get { return _Group; }
            set
            {
                _Group = value;
                NotifyPropertyChanged("Group");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            // Dimension1 to Dimension5 expose the inherited _Dim1 to _Dim5 fields and notify with
            // the property names, not the field names.
            get { return _Dim1; }
            set
            {
                _Dim1 = value;
                NotifyPropertyChanged("Dimension1");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set
            {
                _Dim2 = value;
                NotifyPropertyChanged("Dimension2");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set
            {
                _Dim3 = value;
                NotifyPropertyChanged("Dimension3");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set
            {
                _Dim4 = value;
                NotifyPropertyChanged("Dimension4");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set
            {
                _Dim5 = value;
                NotifyPropertyChanged("Dimension5");
            }
        }

        [Display(Name = "Photo", ResourceType = typeof(InventoryText))]
        public int Photo
        {
            get { return _Photo; }
            set
            {
                _Photo = value;
                NotifyPropertyChanged("Photo");
            }
        }

        [Display(Name = "Image", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public TorlatecPhoto Image
        {
            get
            {
                // A Photo of 0 returns null without reading or replacing the cache.
                if (_Photo == 0)
                    return null;
                // The cached object is reused only if it was built for the current Photo number;
                // after Photo changes, the stale object is replaced.
                if (_img != null && _img._photo == _Photo)
                    return _img;

                // Passes false, where ImageReport passes true. The new object is stored in _img,
                // so later reads of either property can reuse it.
                return _img = new TorlatecPhoto(this, false);
            }
            set
            {
                // Assigning the same reference does nothing. A new object replaces the cache but
                // leaves Photo untouched, so the next read keeps it only if its _photo matches
                // Photo.
                if (_img == value)
                    return;
                _img = value;
                NotifyPropertyChanged("Image");
            }
        }

        [Display(Name = "ImageReport", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public TorlatecPhoto ImageReport
        {
            get
            {
                if (_Photo == 0)
                    return null;
                // Because _img is shared with Image, an object that Image built for the same Photo
                // is returned here unchanged. The true variant is built only when no matching
                // object is cached.
                if (_img != null && _img._photo == _Photo)
                    return _img;

                return _img = new TorlatecPhoto(this, true);
            }
            set
            {
                if (_img == value)
                    return;
                _img = value;
                // Only ImageReport is notified, even though Image reads the same cache.
                NotifyPropertyChanged("ImageReport");
            }
        }

        [Display(Name = "Url", ResourceType = typeof(InventoryText))]
        public int URL
        {
            get { return _URL; }
            set
            {
                // URL and InvoiceAttachment are stored as short, so the int setter narrows the
                // value; only -32768 to 32767 is kept as given.
                _URL = (short)value;
                NotifyPropertyChanged("URL");
            }
        }

        [Display(Name = "Attachment", ResourceType = typeof(InventoryText))]
        public int InvoiceAttachment
        {
            get { return _InvoiceAttachment; }
            set
            {
                _InvoiceAttachment = (short)value;
                NotifyPropertyChanged("InvoiceAttachment");
            }
        }

        private void setRef(object obj, int pos)
        {
            // The array is created on first write with eleven slots, matching positions 0 to 10
            // used below. A position outside that range throws IndexOutOfRangeException.
            if (refs == null)
                refs = new object[11];
            refs[pos] = obj;
        }
        private object getRef(int pos)
        {
            // Reading before any write returns null instead of allocating the array.
            if (refs != null)
                return refs[pos];
            return null;
        }

        /// <summary>
        /// Each navigation property owns one fixed slot from 0 to 10, and this one uses slot 0.
        /// Adding another collection means enlarging the array created in setRef.
        /// </summary>
        public IEnumerable<InvTransClient> InventoryTransactions
        {
            get
            {
                // The stored object is cast back to the declared type, so getter and setter must
                // use the same slot number. A mismatched slot could make the cast throw
                // InvalidCastException.
                return (IEnumerable<InvTransClient>)getRef(0);
            }

            set
            {
                // Assigning null clears the slot, but it still creates the array if none existed.
                setRef(value, 0);
            }
        }

        public IEnumerable<InvBOMClient> BOMs
        {
            get
            {
                return (IEnumerable<InvBOMClient>)getRef(1);
            }

            set
            {
                setRef(value, 1);
            }
        }

        public IEnumerable<InvItemTextClient> ItemNames
        {
            get
            {
                return (IEnumerable<InvItemTextClient>)getRef(2);
            }

            set
            {
                setRef(value, 2);
            }
        }

        public IEnumerable<InvPriceListLineClient> ItemPrices
        {
            get
            {
                return (IEnumerable<InvPriceListLineClient>)getRef(3);
            }

            set
            {
                setRef(value, 3);
            }
        }
        public IEnumerable<InvVariantCombiClient> ItemVariants
        {
            get
            {
                return (IEnumerable<InvVariantCombiClient>)getRef(4);
            }

            set
            {
                setRef(value, 4);
            }
        }
        public IEnumerable<InvItemStorageClient> ItemStorages
        {
            get
            {
                return (IEnumerable<InvItemStorageClient>)getRef(5);
            }

            set
            {
                setRef(value, 5);
            }
        }
        public IEnumerable<InvSerieBatchClient> ItemSeriaBatches
        {
            get
            {
                return (IEnumerable<InvSerieBatchClient>)getRef(6);
            }

            set
            {
                setRef(value, 6);
            }
        }
        public IEnumerable<UserDocsClient> Attachments
        {
            get
            {
                return (IEnumerable<UserDocsClient>)getRef(7);
            }

            set
            {
                setRef(value, 7);
            }
        }
        public IEnumerable<UserNotesClient> Notes
        {
            get
            {
                return (IEnumerable<UserNotesClient>)getRef(8);
            }

            set
            {
                setRef(value, 8);
            }
        }

        public IEnumerable<InvReservationClient> Reservations
        {
            get
            {
                return (IEnumerable<InvReservationClient>)getRef(9);
            }

            set
            {
                setRef(value, 9);
            }
        }

        public IEnumerable<InvPurchaseAccountClient> PurchaseAccounts
        {
            get
            {
                return (IEnumerable<InvPurchaseAccountClient>)getRef(10);
            }

            set
            {
                setRef(value, 10);
            }
        }


        [ForeignKey(ForeignKeyTable = typeof(InvStandardVariant))]
        [Display(Name = "StandardVariant", ResourceType = typeof(InventoryText))]
        public string StandardVariant
        {
            get { return _StandardVariant; }
            set
            {
                _StandardVariant = value;
                NotifyPropertyChanged("StandardVariant");
            }
        }

        [Display(Name = "UseVariants", ResourceType = typeof(InventoryText))]
        public bool UseVariants
        {
            get { return _UseVariants; }
            set
            {
                _UseVariants = value;
                NotifyPropertyChanged("UseVariants");
            }
        }

        [Display(Name = "MandatoryVariant", ResourceType = typeof(InventoryText))]
        public bool MandatoryVariant
        {
            get { return _MandatoryVariant; }
            set
            {
                _MandatoryVariant = value;
                NotifyPropertyChanged("MandatoryVariant");
            }
        }

        [AppEnum(EnumName = "SerieBatch")]
        [Display(Name = "UseSerialBatch", ResourceType = typeof(InventoryText))]
        public string SerialOrBatch
        {
            get { return AppEnums.SerieBatch.ToString((int)_SerialOrBatch); }
            set
            {
                // The IndexOf result is stored without a cast or a null check; what IndexOf
                // returns for null is decided by AppEnums.
                _SerialOrBatch = AppEnums.SerieBatch.IndexOf(value);
                NotifyPropertyChanged("SerialOrBatch");
            }
        }

        [Display(Name = "MandatorySeriaBatch", ResourceType = typeof(InventoryText))]
        public bool MandatorySerialBatch
        {
            get { return _MandatorySerialBatch; }
            set
            {
                _MandatorySerialBatch = value;
                NotifyPropertyChanged("MandatorySerialBatch");
            }
        }

        [Display(Name = "MandatoryMarking", ResourceType = typeof(InventoryText))]
        public bool MandatorySerialBatchMarking
        {
            get { return _MandatorySerialBatchMarking; }
            set
            {
                _MandatorySerialBatchMarking = value;
                NotifyPropertyChanged("MandatorySerialBatchMarking");
            }
        }

        /// <summary>
        /// Weight is shown and edited with three decimals, like Cartons.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Weight", ResourceType = typeof(InventoryText))]
        public double Weight
        {
            get { return _Weight; }
            set
            {
                _Weight = value;
                NotifyPropertyChanged("Weight");
            }
        }

        [Display(Name = "Volume", ResourceType = typeof(InventoryText))]
        public double Volume
        {
            get { return _Volume; }
            set
            {
                _Volume = value;
                NotifyPropertyChanged("Volume");
            }
        }

        /// <summary>
        /// GetReorderQty reads MinStockLevel and adds one more pack when a pack-based purchase
        /// would still leave stock below it.
        /// </summary>
        [Display(Name = "MinStockLevel", ResourceType = typeof(InventoryText))]
        public double MinStockLevel
        {
            get { return _MinStockLevel; }
            set
            {
                _MinStockLevel = value;
                NotifyPropertyChanged("MinStockLevel");
            }
        }

        /// <summary>
        /// MaxStockLevel is the target that GetReorderQty fills toward when RoundToMax is set.
        /// Without a pack size, it directly sets the quantity as MaxStockLevel minus expected
        /// stock.
        /// </summary>
        [Display(Name = "MaxStockLevel", ResourceType = typeof(InventoryText))]
        public double MaxStockLevel
        {
            get { return _MaxStockLevel; }
            set
            {
                _MaxStockLevel = value;
                NotifyPropertyChanged("MaxStockLevel");
            }
        }

        /// <summary>
        /// PurchaseQty is the pack size in GetReorderQty. A value above 0 and other than 1 rounds
        /// purchases to whole packs; otherwise stock is filled toward MaxStockLevel.
        /// </summary>
        [Display(Name = "PurchaseQty", ResourceType = typeof(InventoryText))]
        public double PurchaseQty
        {
            get { return _PurchaseQty; }
            set
            {
                _PurchaseQty = value;
                NotifyPropertyChanged("PurchaseQty");
            }
        }

        [Display(Name = "SalesQty", ResourceType = typeof(InventoryText))]
        public double SalesQty
        {
            get { return _SalesQty; }
            set
            {
                _SalesQty = value;
                NotifyPropertyChanged("SalesQty");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Creditor))]
        [Display(Name = "PurchaseAccount", ResourceType = typeof(InventoryText))]
        public string PurchaseAccount
        {
            get { return _PurchaseAccount; }
            set
            {
                _PurchaseAccount = value;
                NotifyPropertyChanged("PurchaseAccount");
                // PurchaseName is computed from _PurchaseAccount, so it is notified as well.
                // Without this, a bound creditor name would keep showing the old account.
                NotifyPropertyChanged("PurchaseName");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "ProjectCategory", ResourceType = typeof(InventoryText))]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                _PrCategory = value;
                NotifyPropertyChanged("PrCategory");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(EmpPayrollCategory))]
        [Display(Name = "PayrollCategory", ResourceType = typeof(InventoryText))]
        public string PayrollCategory
        {
            get { return _PayrollCategory; }
            set
            {
                _PayrollCategory = value;
                NotifyPropertyChanged("PayrollCategory");
            }
        }

        [StringLength(12)]
        [Display(Name = "TariffNumber", ResourceType = typeof(InventoryText))]
        public string TariffNumber
        {
            get { return _TariffNumber; }
            set
            {
                _TariffNumber = value;
                NotifyPropertyChanged("TariffNumber");
            }
        }

        [Display(Name = "CountryOfOrigin", ResourceType = typeof(InventoryText))]
        public CountryCode? CountryOfOrigin
        {
            // A stored 0 is shown as null, and null is stored as 0, so a zero code cannot be told
            // apart from no country.
            get { return _CountryOfOrigin == 0 ? (CountryCode?)null : _CountryOfOrigin; }
            set
            {
                _CountryOfOrigin = value.HasValue ? value.Value : 0;
                NotifyPropertyChanged("CountryOfOrigin");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
        public string Warehouse
        {
            get { return _Warehouse; }
            set
            {
                // KeyEqual decides whether the key changed. An equal key returns before notifying,
                // so selecting the same warehouse again raises no event.
                if (ClientHelper.KeyEqual(_Warehouse, value)) return;
                _Warehouse = value;
                NotifyPropertyChanged("Warehouse");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvLocation))]
        [Display(Name = "Location", ResourceType = typeof(DCOrderText))]
        public string Location
        {
            get { return _Location; }
            set
            {
                // Same early return as Warehouse; LocationRef needs both this key and _Warehouse
                // to resolve.
                if (ClientHelper.KeyEqual(_Location, value)) return;
                _Location = value;
                NotifyPropertyChanged("Location");
            }
        }

        [Display(Name = "GiveEndDiscount", ResourceType = typeof(InventoryText))]
        public bool IncludeInDiscount
        {
            get { return _IncludeInDiscount; }
            set
            {
                _IncludeInDiscount = value;
                NotifyPropertyChanged("IncludeInDiscount");
            }
        }

        [Display(Name = "BOMCostOfLines", ResourceType = typeof(InventoryText))]
        public bool BOMCostOfLines
        {
            get { return _BOMCostOfLines; }
            set
            {
                _BOMCostOfLines = value;
                NotifyPropertyChanged("BOMCostOfLines");
            }
        }

        [Display(Name = "ItemIncludedInBOM", ResourceType = typeof(InventoryText))]
        public bool ItemIncludedInBOM
        {
            get { return _ItemIncludedInBOM; }
            set
            {
                _ItemIncludedInBOM = value;
                NotifyPropertyChanged("ItemIncludedInBOM");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "AlternativeItem", ResourceType = typeof(InventoryText))]
        public string AlternativeItem
        {
            get { return _AlternativeItem; }
            set
            {
                _AlternativeItem = value;
                NotifyPropertyChanged("AlternativeItem");
            }
        }

        [AppEnum(EnumName = "UseAlternative")]
        [Display(Name = "UseAlternative", ResourceType = typeof(InventoryText))]
        public string UseAlternative
        {
            get { return AppEnums.UseAlternative.ToString((int)_UseAlternative); }
            set
            {
                if (value == null)
                    return;
                _UseAlternative = (UseAlternativeItem)AppEnums.UseAlternative.IndexOf(value);
                NotifyPropertyChanged("UseAlternative");
            }
        }
        [NoSQL]
        [Display(Name = "CreditorName", ResourceType = typeof(InventoryText))]
        public string PurchaseName { get { return ClientHelper.GetName(CompanyId, typeof(Creditor), _PurchaseAccount); } }

        [Display(Name = "InStockFys", ResourceType = typeof(InventoryText))]
        public double QtyOnStock { get { return _qtyOnStock; } }

        [Display(Name = "Reserved", ResourceType = typeof(InventoryText))]
        public double QtyReserved { get { return _qtyReserved; } }

        [Display(Name = "Ordered", ResourceType = typeof(InventoryText))]
        public double QtyOrdered { get { return _qtyOrdered; } }

        /// <summary>
        /// Available subtracts reservations from physical stock, and AvailableForReservation also
        /// adds the ordered quantity. With 10 on stock, 2 reserved and 4 ordered, they give 8 and
        /// 12.
        /// </summary>
        [Display(Name = "Available", ResourceType = typeof(InventoryText))]
        public double Available { get { return _qtyOnStock - _qtyReserved; } }

        [Display(Name = "AvailableForReservation", ResourceType = typeof(InventoryText))]
        public double AvailableForReservation { get { return _qtyOnStock - _qtyReserved + _qtyOrdered; } }
        [ForeignKey(ForeignKeyTable = typeof(InvDiscountGroup))]
        [Display(Name = "DiscountGroup", ResourceType = typeof(InventoryText))]
        public string DiscountGroup
        {
            get { return _DiscountGroup; }
            set
            {
                _DiscountGroup = value;
                NotifyPropertyChanged("DiscountGroup");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvBrandGroup))]
        [Display(Name = "BrandGroup", ResourceType = typeof(InventoryText))]
        public string BrandGroup
        {
            get { return _BrandGroup; }
            set
            {
                _BrandGroup = value;
                NotifyPropertyChanged("BrandGroup");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvCategoryGroup))]
        [Display(Name = "CategoryGroup", ResourceType = typeof(InventoryText))]
        public string CategoryGroup
        {
            get { return _CategoryGroup; }
            set
            {
                _CategoryGroup = value;
                NotifyPropertyChanged("CategoryGroup");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvUnitGroup))]
        [Display(Name = "UnitConversion", ResourceType = typeof(InventoryText))]
        public string UnitGroup
        {
            get { return _UnitGroup; }
            set
            {
                _UnitGroup = value;
                NotifyPropertyChanged("UnitGroup");
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "SalesUnit", ResourceType = typeof(InventoryText))]
        public string SalesUnit
        {
            get { return AppEnums.ItemUnit.ToString((int)_SalesUnit); }
            set
            {
                // As with Unit, null or empty text resets the sales unit to index 0 instead of
                // being ignored.
                _SalesUnit = (ItemUnit)(string.IsNullOrEmpty(value) ? 0 : AppEnums.ItemUnit.IndexOf(value));
                NotifyPropertyChanged("SalesUnit");
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "PurchaseUnit", ResourceType = typeof(InventoryText))]
        public string PurchaseUnit
        {
            get { return AppEnums.ItemUnit.ToString((int)_PurchaseUnit); }
            set
            {
                _PurchaseUnit = (ItemUnit)(string.IsNullOrEmpty(value) ? 0 : AppEnums.ItemUnit.IndexOf(value));
                NotifyPropertyChanged("PurchaseUnit");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvDutyGroup))]
        [Display(Name = "DutyGroup", ResourceType = typeof(InventoryText))]
        public string DutyGroup
        {
            get { return _DutyGroup; }
            set
            {
                _DutyGroup = value;
                NotifyPropertyChanged("DutyGroup");
            }
        }

        [Display(Name = "UserNote", ResourceType = typeof(UserNotesClientText))]
        public bool UserNote { get { return HasNotes; } }

        [Display(Name = "Attachment", ResourceType = typeof(UserDocsClientText))]
        public bool UserAttachment { get { return HasDocs; } }

        [Display(Name = "PurchaseMin", ResourceType = typeof(InventoryText))]
        public double PurchaseMin
        {
            // PurchaseMin is the lower bound that GetReorderQty uses for both pack-based and
            // non-pack purchases.
            get { return _PurchaseMin; }
            set
            {
                _PurchaseMin = value;
                NotifyPropertyChanged("PurchaseMin");
            }
        }

        [Display(Name = "DeliveryTime", ResourceType = typeof(InventoryText))]
        public int DeliveryTime
        {
            get { return _DeliveryTime; }
            set
            {
                _DeliveryTime = value;
                NotifyPropertyChanged("DeliveryTime");
            }
        }

        [Display(Name = "IntraUnit", ResourceType = typeof(InventoryText))]
        public int IntraUnit
        {
            get { return _IntraUnit; }
            set
            {
                _IntraUnit = value;
                NotifyPropertyChanged("IntraUnit");
            }
        }

        [Reporting]
        public InvGroupClient InventoryGroup { get { return ClientHelper.GetRefClient<InvGroupClient>(CompanyId, typeof(InvGroup), _Group); } }
        [Reporting]
        public CreditorClient Creditor { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _PurchaseAccount); } }
        [Reporting]
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(CompanyId, typeof(EmpPayrollCategory), _PayrollCategory); } }
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory); } }
        [Reporting]
        public InvWarehouseClient WarehouseRef { get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(InvWarehouse), _Warehouse); } }
        [Reporting]
        public InvLocationClient LocationRef { get { return InvLocationClient.Lookup(CompanyId, _Warehouse, _Location); } }
        [Reporting]
        public InvItemClient AlternativeItemRef { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _AlternativeItem); } }
        [Reporting]
        public InvStandardVariantClient StandardVariantRef { get { return ClientHelper.GetRefClient<InvStandardVariantClient>(CompanyId, typeof(InvStandardVariant), _StandardVariant); } }
        [Reporting]
        public InvDutyGroupClient DutyGroupRef { get { return ClientHelper.GetRefClient<InvDutyGroupClient>(CompanyId, typeof(InvDutyGroup), _DutyGroup); } }
        [Reporting]
        public InvBrandGroupClient BrandGroupRef { get { return ClientHelper.GetRefClient<InvBrandGroupClient>(CompanyId, typeof(InvBrandGroup), _BrandGroup); } }
        [Reporting]
        public InvCategoryGroupClient CategoryGroupRef { get { return ClientHelper.GetRefClient<InvCategoryGroupClient>(CompanyId, typeof(InvCategoryGroup), _CategoryGroup); } }
        [Reporting]
        public InvDiscountGroupClient DiscountGroupRef { get { return ClientHelper.GetRefClient<InvDiscountGroupClient>(CompanyId, typeof(InvDiscountGroup), _DiscountGroup); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes this a no-op when nothing is subscribed. The name
        /// passed must match a property name for bindings to react.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself. JsonIgnore keeps the serializer from following this
        /// self-reference.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolves the company from CompanyId through Global on every read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        /// <summary>
        /// Public field behind the read-only LocationSource. Assigning it raises no
        /// PropertyChanged, so bindings see a new value only when they read again.
        /// </summary>
        public object locationSource;
        public object LocationSource { get { return locationSource; } }

        /// <summary>
        /// Returns how much to purchase so an order line can be met, or 0 when expected stock
        /// already covers it. Expected stock is physical stock minus reservations plus ordered
        /// quantity. With a pack size other than 0 or 1, the result is built in whole packs and
        /// starts at the larger of one pack and PurchaseMin.
        /// </summary>
        public double GetReorderQty(DCOrderLine orderLine, bool RoundToMax)
        {
            var qty = _qtyOnStock - _qtyReserved + _qtyOrdered;

            // When the line's _Storage is 0, its quantity is also taken off expected stock. For
            // example, 10 on stock, 2 reserved, 0 ordered and a line of 5 give 8, then 3.
            if (orderLine._Storage == 0)
                qty -= orderLine._Qty;

            var retVal = 0d;
            // Nothing is purchased unless expected stock is below the line quantity. With 3
            // against 5 the calculation continues; with 6 against 5 it returns 0.
            if (qty < orderLine._Qty)
            {
                var packQty = PurchaseQty;
                // A pack size of 0 or less, or exactly 1, takes the else branch and ignores packs
                // entirely.
                if (packQty > 0d && packQty != 1 /*Is unit*/ )
                {
                    // Start with one pack or the minimum purchase, whichever is larger; pack 6 and
                    // minimum 0 give 6.
                    retVal = Math.Max(packQty, PurchaseMin);
                    // This is the shortfall left after that first purchase. With a line of 20,
                    // expected stock 3 and a start of 6, it is 20 - 9 = 11.
                    var qtyDiff = orderLine._Qty - (retVal + qty);
                    if (qtyDiff > 0d)
                    {
                        // Add the shortfall rounded to whole packs: 11 / 6 = 1.83 rounds to 2, so
                        // 12 more gives 18. Math.Round uses banker's rounding here, so 2.5 packs
                        // rounds to 2 and 3.5 packs to 4.
                        retVal += Math.Round(qtyDiff / packQty) * packQty;
                        // Add one extra pack if stock after the purchase is still below
                        // MinStockLevel; 18 + 3 = 21 against a minimum of 25 adds 6, giving 24.
                        // This check runs only when there was a shortfall.
                        if (retVal + qty < _MinStockLevel)
                            retVal += packQty;
                    }

                    // With RoundToMax, the purchase is raised toward MaxStockLevel, and the gap is
                    // measured with one extra pack already counted.
                    if (RoundToMax)
                    {
                        // For example, a purchase of 6, pack 6, expected stock 3 and maximum 20
                        // leave a gap of 20 - 15 = 5.
                        qtyDiff = _MaxStockLevel - (retVal + packQty + qty);
                        if (qtyDiff > 0d)
                        {
                            // 5 / 6 = 0.83 rounds to 1 and adds 6, for a total of 12. Then 12 + 6
                            // + 3 = 21 is not below 20, so no further pack is added.
                            retVal += Math.Round(qtyDiff / packQty) * packQty;
                            if (retVal + packQty + qty < _MaxStockLevel)
                                retVal += packQty;
                        }
                    }
                }
                else
                    retVal = Math.Max(PurchaseMin, _MaxStockLevel - qty);
            }
            // Without packs, the else branch gave the larger of PurchaseMin and MaxStockLevel
            // minus expected stock. Stock 3 with maximum 20 gives 17; a maximum of 0 gives
            // PurchaseMin when that is 0 or more.
            return retVal;
        }
    }
}

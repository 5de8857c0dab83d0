/*
 * Wraps an on-hand stock record so a client UI can bind to it. InvItemStorageClient exposes the
 * base record's fields as properties that raise PropertyChanged, and adds read-only values that
 * are computed on each read: available quantity, names, decimals and related records looked up
 * through ClientHelper by CompanyId and key. The setters of Item and Variant1–Variant5 also raise
 * notices for ItemName and Variant, because those values are derived from the keys.
 * InvItemStorageClientSort orders records by their key fields. InvItemStorageClientText supplies
 * the localized captions that the Display attributes name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common.User;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Orders records by item, then Variant1 through Variant5, then warehouse, then location; the
    /// first field that differs decides. string.Compare is culture-sensitive and puts null before
    /// any string, so a row with Variant1 null sorts ahead of one with Variant1 "A" when the items
    /// match.
    /// </summary>
    public class InvItemStorageClientSort : System.Collections.IComparer, System.Collections.Generic.IComparer<InvItemStorage>
    {
        public int Compare(object _x, object _y)
        {
            // The non-generic path casts both arguments, so passing anything other than an
            // InvItemStorage throws InvalidCastException.
            return Compare((InvItemStorage)_x, (InvItemStorage)_y);
        }

        public int Compare(InvItemStorage x, InvItemStorage y)
        {
            int result;

            result = string.Compare(x._Item, y._Item);
            if (result != 0)
                return result;
            result = string.Compare(x._Variant1, y._Variant1);
            if (result != 0)
                return result;
            result = string.Compare(x._Variant2, y._Variant2);
            if (result != 0)
                return result;
            result = string.Compare(x._Variant3, y._Variant3);
            if (result != 0)
                return result;
            result = string.Compare(x._Variant4, y._Variant4);
            if (result != 0)
                return result;
            result = string.Compare(x._Variant5, y._Variant5);
            if (result != 0)
                return result;
            result = string.Compare(x._Warehouse, y._Warehouse);
            if (result != 0)
                return result;
            // Location is the last tiebreaker, so its result is returned as is, and zero means all
            // eight fields compare equal.
            result = string.Compare(x._Location, y._Location);
            return result;
        }
    }

    /// <summary>
    /// Each caption calls Localization.lookup on every read, so it follows the language active at
    /// that moment. Some keys differ from the property name, for example Qty looks up "InStock" and
    /// OrderDeliveryDate looks up "DeliveryDate".
    /// </summary>
    public class InvItemStorageClientText
    {
        public static string Item {get {return Torlatec.ClientTools.Localization.lookup("ItemNumber"); }}
        public static string Warehouse {get {return Torlatec.ClientTools.Localization.lookup("Warehouse"); }}
        public static string Location {get {return Torlatec.ClientTools.Localization.lookup("Location"); }}
        public static string Qty {get {return Torlatec.ClientTools.Localization.lookup("InStock"); }}
        public static string QtyReserved {get {return Torlatec.ClientTools.Localization.lookup("QtyReserved"); }}
        public static string QtyOrdered {get {return Torlatec.ClientTools.Localization.lookup("QtyOrdered"); }}
        public static string Available {get {return Torlatec.ClientTools.Localization.lookup("Available"); }}
        public static string Movement {get {return Torlatec.ClientTools.Localization.lookup("Movement"); }}
        public static string SupplierItemId {get {return Torlatec.ClientTools.Localization.lookup("SupplierItemId"); }}
        public static string Supplier {get {return Torlatec.ClientTools.Localization.lookup("Supplier"); }}
        public static string WeblinkId {get {return Torlatec.ClientTools.Localization.lookup("WeblinkId"); }}
        public static string WebArg {get {return Torlatec.ClientTools.Localization.lookup("WebArg"); }}
        public static string OrderDeliveryDate { get { return Torlatec.ClientTools.Localization.lookup("DeliveryDate"); } }
        public static string LineDate { get { return Torlatec.ClientTools.Localization.lookup("LineDate"); } }
    }
    /// <summary>
    /// Item, Warehouse, Location and Variant1–Variant5 carry Key attributes and form the record's
    /// key; the table is declared with CanDelete=false.
    /// </summary>
    [ClientTable(LabelKey = "OnHand", CanDelete=false)]
    public class InvItemStorageClient : InvItemStorage, INotifyPropertyChanged, IVariant
    {
        /// <summary>
        /// Setting the same value returns without any notice. A change also raises ItemName,
        /// because the name is looked up from _Item.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "Item", ResourceType = typeof(InvItemStorageClientText))]
        [Key()]
        public string Item { get { return _Item; } set { if (_Item == value) return; _Item = value; NotifyPropertyChanged("Item"); NotifyPropertyChanged("ItemName"); } } 

        [Display(Name = "Name", ResourceType = typeof(InventoryText))]
        [NoSQL]
        public string ItemName { get { return ClientHelper.GetName(CompanyId, typeof(InvItem), this._Item); } }

        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(InvItemStorageClientText))]
        [Key()]
        public string Warehouse { get { return _Warehouse; } set { if (ClientHelper.KeyEqual(_Warehouse, value)) return; _Warehouse = value; NotifyPropertyChanged("Warehouse"); } } 

        [ForeignKey(ForeignKeyTable = typeof(InvLocation))]
        [Display(Name = "Location", ResourceType = typeof(InvItemStorageClientText))]
        [Key()]
        public string Location { get { return _Location; } set { if (ClientHelper.KeyEqual(_Location, value)) return; _Location = value; NotifyPropertyChanged("Location"); } }

        [Display(Name = "Qty", ResourceType = typeof(InvItemStorageClientText))]
        public double Qty { get { return _Qty; } set { _Qty = value; NotifyPropertyChanged("Qty"); } }

        /// <summary>
        /// Computed as Qty minus QtyReserved on each read and not stored (NoSQL). For example, Qty
        /// 10 with QtyReserved 3 gives 7, and it goes negative when more is reserved than is in
        /// stock.
        /// </summary>
        [Display(Name = "Available", ResourceType = typeof(InvItemStorageClientText))][NoSQL]
        public double Available { get { return _Qty - _QtyReserved; } }

        [Display(Name = "QtyReserved", ResourceType = typeof(InvItemStorageClientText))]
        public double QtyReserved { get { return _QtyReserved; } set { _QtyReserved = value; NotifyPropertyChanged("QtyReserved"); } } 

        [Display(Name = "QtyOrdered", ResourceType = typeof(InvItemStorageClientText))]
        public double QtyOrdered { get { return _QtyOrdered; } set { _QtyOrdered = value; NotifyPropertyChanged("QtyOrdered"); } } 

        [ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        [Key()]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1 { get { return _Variant1; } set { if (ClientHelper.KeyEqual(_Variant1, value)) return; _Variant1 = value; NotifyPropertyChanged("Variant1"); NotifyPropertyChanged("Variant"); } } 

        [ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
        [Key()]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        public string Variant2 { get { return _Variant2; } set { if (ClientHelper.KeyEqual(_Variant2, value)) return; _Variant2 = value; NotifyPropertyChanged("Variant2"); NotifyPropertyChanged("Variant"); } } 

        [ForeignKey(ForeignKeyTable = typeof(InvVariant3))]
        [Key()]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        public string Variant3 { get { return _Variant3; } set { if (ClientHelper.KeyEqual(_Variant3, value)) return; _Variant3 = value; NotifyPropertyChanged("Variant3"); NotifyPropertyChanged("Variant"); } } 

        [ForeignKey(ForeignKeyTable = typeof(InvVariant4))]
        [Key()]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        public string Variant4 { get { return _Variant4; } set { if (ClientHelper.KeyEqual(_Variant4, value)) return; _Variant4 = value; NotifyPropertyChanged("Variant4"); NotifyPropertyChanged("Variant"); } } 

        [ForeignKey(ForeignKeyTable = typeof(InvVariant5))]
        [Key()]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        public string Variant5 { get { return _Variant5; } set { if (ClientHelper.KeyEqual(_Variant5, value)) return; _Variant5 = value; NotifyPropertyChanged("Variant5"); NotifyPropertyChanged("Variant"); } } 

        [Display(Name = "MinStockLevel", ResourceType = typeof(InventoryText))]
        public double MinStockLevel { get { return _MinStockLevel; } set { _MinStockLevel = value; NotifyPropertyChanged("MinStockLevel"); } } 

        [Display(Name = "MaxStockLevel", ResourceType = typeof(InventoryText))]
        public double MaxStockLevel { get { return _MaxStockLevel; } set { _MaxStockLevel = value; NotifyPropertyChanged("MaxStockLevel"); } }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string Variant { get { return InvVariant.VariantStr(this); } set { InvVariant.SetMultiVariant(this, value); } }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string VariantName { get { return InvVariant.VariantNameStr(this); } }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string Variant1Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant1), this._Variant1); } }
        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string Variant2Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant2), this._Variant2); } }
        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string Variant3Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant3), this._Variant3); } }
        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string Variant4Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant4), this._Variant4); } }
        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))][NoSQL]
        public string Variant5Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant5), this._Variant5); } }
        
        /// <summary>
        /// Copies the warehouse and location from the given item into this record, raising a notice
        /// only for a field whose value differs. item must not be null.
        /// </summary>
        public void SetItemValues(InvItem item, StorageRegister Storage = StorageRegister.None)
        {
            if (_Warehouse != item._Warehouse)
            {
                _Warehouse = item._Warehouse;
                NotifyPropertyChanged("Warehouse");
            }
            if (_Location != item._Location)
            {
                _Location = item._Location;
                NotifyPropertyChanged("Location");
            }
        }

        public int Decimals
        {
            get
            {
                // Looks up the item record on every read. An InvItem gives its _Decimals directly.
                // Any other record type has its "Decimals" property read through
                // ClientHelper.GetProperty and converted to a byte. When the item is not found, 2
                // is returned.
                var r = ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item);
                if (r != null)
                {
                    var inv = r as InvItem;
                    if (inv != null)
                        return inv._Decimals;
                    return Convert.ToByte(ClientHelper.GetProperty(r, "Decimals"));
                }

                return 2;
            }
        }

        /// <summary>
        /// A plain auto-property with no change notice, so replacing the sequence does not update
        /// bound views.
        /// </summary>
        public IEnumerable<InvReservationClient> Reservations { get; set; }

        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), this._Item); } }

        [Reporting]
        public InvWarehouseClient InvWarehouse { get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(InvWarehouse), this._Warehouse); } }

        [Reporting]
        public InvVariantDetailClient VariantDetail
        {
            get
            {
                // When any of the five variants is set, the detail record is fetched by a key
                // built from this record. With no variants set, the result is an empty row when
                // ClientHelper.ReturnEmptyRecord is true and null otherwise.
                if (this._Variant1 != null || this._Variant2 != null || this._Variant3 != null || this._Variant4 != null || this._Variant5 != null)
                    return ClientHelper.GetRecordClient<InvVariantDetailClient>(CompanyId, typeof(InvVariantDetail), InvVariantDetail.CreateKey(this));
                if (ClientHelper.ReturnEmptyRecord)
                    return ClientHelper.GetEmptyRow<InvVariantDetailClient>(CompanyId, typeof(InvVariantDetail));
                return null;
            }
        }

        #region Calculated virtual fields
        /// <summary>
        /// NonSerialized on the backing field keeps the subscriber list out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        #endregion
    }
}

/*
 * Wraps inventory bill-of-materials lines and inventory journal settings as bindable client
 * objects, and expands a bill of materials into a flat, numbered tree. InvBOMClient exposes the
 * stored InvBOM fields as properties that raise PropertyChanged. It also computes name, cost,
 * sales value, margin, cartons, weight and volume from the part item, which it looks up once and
 * keeps until ItemPart changes. LoadInvBOMDeep starts from a root line, queries each level's lines
 * through CrudAPI and walks them depth first. As it goes it stamps ID, ParentID and level so
 * callers can rebuild the hierarchy, and it uses an InvItem cache to decide which parts hold BOMs
 * of their own. InvJournalClient wraps journal setup the same way, and InvJournalPostedClientSort
 * orders posted journals by descending RowId.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.API.System;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using System.ComponentModel;
using System.Runtime.Remoting.Lifetime;
using System.Threading.Tasks;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Service;

namespace Torlatec.ClientTools.DataModel
{
    #region table InvBOM

    /// <summary>
    /// Bindable BOM line: each settable property writes the inherited field and raises
    /// PropertyChanged, while the unstored values are computed from the part item at read time.
    /// </summary>
    [ClientTable(LabelKey = "BOM")]
    public class InvBOMClient : InvBOM, INotifyPropertyChanged, IVariant
    {
        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ItemMaster", ResourceType = typeof(InvBOMClientText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Key]
        [Required]
        public string ItemMaster { get { return _ItemMaster; } set { _ItemMaster = value; NotifyPropertyChanged("ItemMaster"); } }

        /// <summary>
        /// Part item resolved from _ItemPart, kept between reads and cleared by the ItemPart
        /// setter.
        /// </summary>
        private Torlatec.DataModel.InvItem __item;
        /// <summary>
        /// Returns null when no part is set. Otherwise it looks up the item once and keeps it; a
        /// null lookup result is not kept, so the next call tries the lookup again.
        /// </summary>
        private Torlatec.DataModel.InvItem getItem()
        {
            if (_ItemPart != null)
                return __item ?? (__item = ClientHelper.GetRefClient<Torlatec.DataModel.InvItem>(CompanyId, typeof(Torlatec.DataModel.InvItem), _ItemPart));
            else
                return null;
        }
        [Display(Name = "ItemPart", ResourceType = typeof(InvBOMClientText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Key]
        [Required]
        public string ItemPart
        {
            get { return _ItemPart; }
            // An unchanged value returns early, so no notifications fire.
            set
            {
                if (_ItemPart == value)
                    return;
                _ItemPart = value;
                // The cached item must be dropped before notifying, or listeners re-reading Name,
                // Decimals or ItemType would get values from the old part.
                __item = null;
                NotifyPropertyChanged("ItemPart");
                // These properties all derive from the part, so each one is announced as changed.
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("Decimals");
                NotifyPropertyChanged("ItemType");
            }
        }

        /// <summary>
        /// Alias for ItemPart; assigning it goes through the ItemPart setter, so the cache reset
        /// and notifications still happen.
        /// </summary>
        [Display(Name = "ItemPart", ResourceType = typeof(InvBOMClientText))]
        public string Item { get { return _ItemPart; } set { ItemPart = value; } }


        /// <summary>
        /// Not stored; read from the part item, and null when the part is unset or not found.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(InvBOMClientText))]
        [NoSQL]
        public string Name
        {
            get
            {
                var i = getItem();
                return i != null ? i._Name : null;
            }
        }

        [Display(Name = "Qty", ResourceType = typeof(InvBOMClientText))]
        public double Qty
        {
            get { return _Qty; }
            set { _Qty = value; NotifyPropertyChanged("Qty"); }
        }

        /// <summary>
        /// Stored as float: the setter narrows the double, so the value read back can differ in its
        /// low digits.
        /// </summary>
        [Display(Name = "UnitSize", ResourceType = typeof(InvBOMClientText))]
        public double UnitSize { get { return NumberConvert.ToDouble(_UnitSize); } set { _UnitSize = (float)value; NotifyPropertyChanged("UnitSize"); } }

        [Display(Name = "CostPriceFactor", ResourceType = typeof(InvBOMClientText))]
        public double CostPriceFactor { get { return NumberConvert.ToDouble(_CostPriceFactor); } set { _CostPriceFactor = (float)value; NotifyPropertyChanged("CostPriceFactor"); } }

        /// <summary>
        /// Part cost price times the effective quantity from getQty, rounded to 2 decimals, e.g.
        /// cost 2.5 and effective quantity 10 give 25. It is 0 when the part is not found.
        /// </summary>
        [Display(Name = "CostValue", ResourceType = typeof(InvBOMClientText))]
        public double CostValue
        {
            get
            {
                var item = getItem();
                if (item == null)
                    return 0d;
                return Math.Round(item._CostPrice * getQty(), 2);
            }
        }

        /// <summary>
        /// Same as CostValue but priced with the part's first sales price.
        /// </summary>
        [Display(Name = "SalesValue", ResourceType = typeof(InvBOMClientText))]
        public double SalesValue
        {
            get
            {
                var item = getItem();
                if (item == null)
                    return 0d;
                return Math.Round(item._SalesPrice1 * getQty(), 2);
            }
        }

        /// <summary>
        /// Effective quantity used for pricing. PerUnit rounds Qty up to a whole number of UnitSize
        /// packs: Qty 7, UnitSize 5 gives 7/5 = 1.4, floor 1, bumped to 2, result 10. Other
        /// quantity types return Qty as is.
        /// </summary>
        private double getQty()
        {
            if (_QtyType == BOMQtyType.PerUnit)
            {
                if (_UnitSize != 0f)
                {
                    var totQty = _Qty / NumberConvert.ToDouble(_UnitSize);
                    // A ceiling built by hand: floor, then add one when there was a fraction. An
                    // exact multiple such as Qty 10, UnitSize 5 stays at 2 packs.
                    var totQtyUpper = Math.Floor(totQty);
                    if (totQtyUpper != totQty)
                        totQtyUpper += 1;
                    return totQtyUpper * NumberConvert.ToDouble(_UnitSize);
                }
                // PerUnit with a zero UnitSize yields 1 whatever Qty holds.
                return 1;
            }
            return _Qty;
        }

        /// <summary>
        /// Shown as text from the BOMQtyType app enum; the setter maps the text back to its index
        /// in that enum.
        /// </summary>
        [AppEnum(EnumName = "BOMQtyType")]
        [Display(Name = "QtyType", ResourceType = typeof(InvBOMClientText))]
        public string QtyType { get { return AppEnums.BOMQtyType.ToString((int)_QtyType); } set { _QtyType = (BOMQtyType)AppEnums.BOMQtyType.IndexOf(value); NotifyPropertyChanged("QtyType"); } }

        [AppEnum(EnumName = "BOMMoveType")]
        [Display(Name = "MoveType", ResourceType = typeof(InvBOMClientText))]
        public string MoveType { get { return AppEnums.BOMMoveType.ToString((int)_MoveType); } set { _MoveType = (BOMMoveType)AppEnums.BOMMoveType.IndexOf(value); NotifyPropertyChanged("MoveType"); } }

        [Display(Name = "ShowOnInvoice", ResourceType = typeof(InvBOMClientText))]
        public bool ShowOnInvoice { get { return _ShowOnInvoice; } set { _ShowOnInvoice = value; NotifyPropertyChanged("ShowOnInvoice"); } }

        [Display(Name = "ShowOnPacknote", ResourceType = typeof(InvBOMClientText))]
        public bool ShowOnPacknote { get { return _ShowOnPacknote; } set { _ShowOnPacknote = value; NotifyPropertyChanged("ShowOnPacknote"); } }

        [Display(Name = "ShowOnPicklist", ResourceType = typeof(InvBOMClientText))]
        public bool ShowOnPicklist { get { return _ShowOnPicklist; } set { _ShowOnPicklist = value; NotifyPropertyChanged("ShowOnPicklist"); } }

        [Display(Name = "InclValueOnInvoice", ResourceType = typeof(InvBOMClientText))]
        public bool InclValueOnInvoice { get { return _InclValueOnInvoice; } set { _InclValueOnInvoice = value; NotifyPropertyChanged("InclValueOnInvoice"); } }

        /// <summary>
        /// Works on the already rounded sales and cost values.
        /// </summary>
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return SalesValue - CostValue; } }

        /// <summary>
        /// Margin as a percentage of sales value, rounded to 2 decimals, e.g. sales 40 and cost 30
        /// give 25. A zero sales value returns 0 instead of dividing by zero.
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio
        {
            get
            {
                var salesVal = SalesValue;
                if (salesVal == 0d)
                    return 0d;
                return Math.Round(((salesVal - CostValue) * 100) / salesVal, 2);
            }
        }

        /// <summary>
        /// Falls back to Service when the part is missing, whereas the ItemType text below returns
        /// null in that case.
        /// </summary>
        public Torlatec.DataModel.ItemType _ItemType
        {
            get
            {
                var item = getItem();
                return item == null ? Torlatec.DataModel.ItemType.Service : (Torlatec.DataModel.ItemType)item._ItemType;
            }
        }

        [AppEnum(EnumName = "ItemType")]
        [Display(Name = "ItemType", ResourceType = typeof(InventoryText))]
        public string ItemType
        {
            get
            {
                var item = getItem();
                return item == null ? null : AppEnums.ItemType.ToString((int)item._ItemType);
            }
        }

        /// <summary>
        /// KeyEqual decides whether the key really changed. Only then are Variant1, its name and
        /// the combined Variant announced, since both read this field. Variant2 to Variant5 follow
        /// the same pattern.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant1))]
        public string Variant1
        {
            get { return _Variant1; }
            set
            {
                if (!ClientHelper.KeyEqual(_Variant1, value))
                {
                    _Variant1 = value;
                    NotifyPropertyChanged("Variant1");
                    NotifyPropertyChanged("Variant1Name");
                    NotifyPropertyChanged("Variant");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant2))]
        public string Variant2
        {
            get { return _Variant2; }
            set
            {
                if (!ClientHelper.KeyEqual(_Variant2, value))
                {
                    _Variant2 = value;
                    NotifyPropertyChanged("Variant2");
                    NotifyPropertyChanged("Variant2Name");
                    NotifyPropertyChanged("Variant");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant3))]
        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                if (!ClientHelper.KeyEqual(_Variant3, value))
                {
                    _Variant3 = value;
                    NotifyPropertyChanged("Variant3");
                    NotifyPropertyChanged("Variant3Name");
                    NotifyPropertyChanged("Variant");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant4))]
        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                if (!ClientHelper.KeyEqual(_Variant4, value))
                {
                    _Variant4 = value;
                    NotifyPropertyChanged("Variant4");
                    NotifyPropertyChanged("Variant4Name");
                    NotifyPropertyChanged("Variant");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant5))]
        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                if (!ClientHelper.KeyEqual(_Variant5, value))
                {
                    _Variant5 = value;
                    NotifyPropertyChanged("Variant5");
                    NotifyPropertyChanged("Variant5Name");
                    NotifyPropertyChanged("Variant");
                }
            }
        }

        /// <summary>
        /// Combined view of the five variant fields; reading builds it with InvVariant.VariantStr
        /// and writing hands the text to InvVariant.SetMultiVariant.
        /// </summary>
        [NoSQL]
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        public string Variant { get { return InvVariant.VariantStr(this); } set { InvVariant.SetMultiVariant(this, value); } }

        [NoSQL]
        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        public string VariantName { get { return InvVariant.VariantNameStr(this); } }

        /// <summary>
        /// Looked up through ClientHelper on every read; nothing is cached here.
        /// </summary>
        [NoSQL]
        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant1), _Variant1); } }

        [NoSQL]
        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))]
        public string Variant2Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant2), _Variant2); } }

        [NoSQL]
        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))]
        public string Variant3Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant3), _Variant3); } }

        [NoSQL]
        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))]
        public string Variant4Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant4), _Variant4); } }

        [NoSQL]
        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))]
        public string Variant5Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant5), _Variant5); } }

        /// <summary>
        /// Resolved through InvItemMaster, so each read does a fresh lookup, unlike Name which uses
        /// the cached part item.
        /// </summary>
        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(InvBOMClientText))]
        public string MasterName { get { var i = InvItemMaster; return i != null ? i._Name : null; } }

        /// <summary>
        /// Forms the key together with ItemMaster and ItemPart.
        /// </summary>
        [Display(Name = "LineNumber", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public float LineNumber { get { return _LineNumber; } set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); } }

        [Display(Name = "UnfoldBOM", ResourceType = typeof(InvBOMClientText))]
        public bool UnfoldBOM { get { return _UnfoldBOM; } set { _UnfoldBOM = value; NotifyPropertyChanged("UnfoldBOM"); } }

        /// <summary>
        /// Only Warehouse is announced when it changes.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
        public string Warehouse
        {
            get { return _Warehouse; }
            set
            {
                if (!ClientHelper.KeyEqual(_Warehouse, value))
                {
                    _Warehouse = value;
                    NotifyPropertyChanged("Warehouse");
                }
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvLocation))]
        [Display(Name = "Location", ResourceType = typeof(DCOrderText))]
        public string Location
        {
            get { return _Location; }
            set
            {
                if (!ClientHelper.KeyEqual(_Location, value))
                {
                    _Location = value;
                    NotifyPropertyChanged("Location");
                }
            }
        }

        /// <summary>
        /// Multiplies by the raw _Qty, not the pack-rounded getQty, so PerUnit rounding does not
        /// apply to cartons, weight or volume.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Cartons", ResourceType = typeof(DCOrderText))]
        public double Cartons
        {
            get
            {
                var item = getItem();
                return item == null ? 0d : item._Cartons * _Qty;
            }
        }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Weight", ResourceType = typeof(InventoryText))]
        public double Weight
        {
            get
            {
                var item = getItem();
                return item == null ? 0d : item._Weight * _Qty;
            }
        }

        [Display(Name = "Volume", ResourceType = typeof(InventoryText))]
        public double Volume
        {
            get
            {
                var item = getItem();
                return item == null ? 0d : item._Volume * _Qty;
            }
        }

        /// <summary>
        /// Depth in the tree expanded by LoadInvBOMDeep: the root's direct lines get 1, and the
        /// loader stops expanding below 25 levels.
        /// </summary>
        public byte _Level;
        [Display(Name = "Level", ResourceType = typeof(InventoryText))]
        public int Level { get { return _Level; } }

        /// <summary>
        /// Number of decimals for the quantity, taken from the part item; 2 when no part is set or
        /// it is not found.
        /// </summary>
        public int Decimals
        {
            get
            {
                if (_ItemPart != null)
                {
                    var i = getItem();
                    if (i != null)
                        return i._Decimals;
                }
                return 2;
            }
        }

        /// <summary>
        /// Reporting references, each resolved on every read and not shared with the cached part
        /// used by getItem.
        /// </summary>
        [Reporting]
        public InvItemClient InvItemPart { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(Torlatec.DataModel.InvItem), _ItemPart); } }
        [Reporting]
        public InvItemClient InvItemMaster { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(Torlatec.DataModel.InvItem), _ItemMaster); } }
        [Reporting]
        public InvWarehouseClient WarehouseRef { get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(Torlatec.DataModel.InvWarehouse), _Warehouse); } }
        /// <summary>
        /// Location is looked up by warehouse and location key together.
        /// </summary>
        [Reporting]
        public InvLocationClient LocationRef { get { return InvLocationClient.Lookup(CompanyId, _Warehouse, _Location); } }

        public IEnumerable<InvItemTextClient> ItemNames { get; set; }
        public IEnumerable<InvPriceListLineClient> ItemPrices { get; set; }
        public IEnumerable<InvVariantCombiClient> ItemVariants { get; set; }
        public IEnumerable<InvItemStorageClient> ItemStorages { get; set; }
        public IEnumerable<InvBOMClient> BOMs { get; set; }

        /// <summary>
        /// Public field, exposed read-only through LocationSource.
        /// </summary>
        public Object locationSource;
        public Object LocationSource { get { return locationSource; } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes raising safe when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region CompanyRef refs

        /// <summary>
        /// Returns the object itself; JsonIgnore keeps Newtonsoft.Json from serializing this
        /// self-reference.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting()]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

        #endregion

        /// <summary>
        /// Tree position filled in by LoadInvBOMDeep, which gives each child an ID different from
        /// its ParentID. IsParent compares the two.
        /// </summary>
        public int ID { get; set; }
        public int ParentID { get; set; }
        public bool IsParent { get { return ID == ParentID; } }
    }
    #endregion

    #region InvBOM Hierarick statement

    /// <summary>
    /// Expands a BOM into a list in depth-first order, one entry per line, linked by ID and
    /// ParentID.
    /// </summary>
    public class LoadInvBOMDeep
    {
        readonly Torlatec.API.System.CrudAPI api;
        /// <summary>
        /// InvItem cache used to tell which parts are BOMs themselves; it may be null until _load
        /// loads it.
        /// </summary>
        SQLCache invItemCache;

        /// <summary>
        /// Takes the cache if the API already holds it; a missing cache is loaded later in _load.
        /// </summary>
        public LoadInvBOMDeep(Torlatec.API.System.CrudAPI api)
        {
            this.api = api;
            invItemCache = api.GetCache(typeof(Torlatec.DataModel.InvItem));
        }

        /// <summary>
        /// Filters are passed to every level's query; Sorter, when set, orders the lines within
        /// each level.
        /// </summary>
        public IEnumerable<PropValuePair> Filters { get; set; }
        public System.Collections.IComparer Sorter { get; set; }

        /// <summary>
        /// Loads the item cache if needed and restarts numbering, since Id is an instance field
        /// shared by the whole walk. The root gets ID 1 and goes first in the list, followed by its
        /// descendants.
        /// </summary>
        private async Task<List<InvBOMClient>> _load(InvBOMClient Bom)
        {
            if (invItemCache == null)
                invItemCache = await api.LoadCache(typeof(Torlatec.DataModel.InvItem));

            List<InvBOMClient> lst = new List<InvBOMClient>(25);
            Id = 1;
            Bom.ID = 1;
            lst.Add(Bom);
            await CreateHierarichalInvBomStatement(lst, Bom, 1);
            return lst;
        }

        /// <summary>
        /// Clones the line so writing ID and quantity does not touch the caller's object. A
        /// Quantity of 0 keeps the line's own quantity.
        /// </summary>
        public Task<List<InvBOMClient>> Load(InvBOMClient Bom, double Quantity = 0d)
        {
            var first = (InvBOMClient)StreamingManager.Clone(Bom);
            if (Quantity != 0d)
                first._Qty = Quantity;
            return _load(first);
        }

        /// <summary>
        /// Builds a root line for an item whose type is BOM or above. For any other item it returns
        /// null instead of a task, so callers must check before awaiting.
        /// </summary>
        public Task<List<InvBOMClient>> Load(InvItem Item, double Quantity = 1d)
        {
            if (Item._ItemType >= (byte)ItemType.BOM)
            {
                var first = api.CompanyEntity.CreateUserType<InvBOMClient>();
                first.CompanyId = Item.CompanyId;
                first._ItemPart = Item._Item;
                first._Qty = Quantity;
                return _load(first);
            }
            return null;
        }

        /// <summary>
        /// Last ID handed out during the current load.
        /// </summary>
        int Id;
        private async Task CreateHierarichalInvBomStatement(List<InvBOMClient> lst, InvBOMClient Bom, int level)
        {
            // The parent's quantity and ID are captured before any child is touched.
            var Quantity = Bom._Qty;
            var ParentID = Bom.ID;
            // Nothing is added when the query returns null or no rows.
            var dbBoms = await api.Query<InvBOMClient>(Bom, new InvBOMClient[] { Bom }, Filters);
            if (dbBoms != null && dbBoms.Length > 0)
            {
                if (Sorter != null)
                    Array.Sort(dbBoms, Sorter);

                foreach (var r in dbBoms)
                {
                    r.ParentID = ParentID;
                    // Pre-increment, so the first child after the root (ID 1) gets 2.
                    r.ID = ++Id;
                    r._Level = (byte)level;
                    lst.Add(r);
                    // A parent quantity of 1 leaves stored child quantities alone. Otherwise
                    // GetBOMQty rescales the child, and that scaled quantity becomes the Quantity
                    // for the child's own lines, so scaling carries down the levels.
                    if (Quantity != 1d)
                        r._Qty = r.GetBOMQty(Quantity);

                    // Caps recursion at 25 levels, so a part that eventually contains itself stops
                    // expanding there instead of recursing without end.
                    if (level < 25)
                    {
                        // A part missing from the cache, or with a type below BOM, is treated as a
                        // leaf.
                        var i = (Torlatec.DataModel.InvItem)invItemCache.Get(r.ItemPart);
                        if (i != null && i._ItemType >= (byte)ItemType.BOM)
                            await CreateHierarichalInvBomStatement(lst, r, level + 1);
                    }
                }
            }
        }
    }

    #endregion

    #region Client table InvJournal

    /// <summary>
    /// Bindable inventory journal setup; each setter writes the inherited field and raises
    /// PropertyChanged.
    /// </summary>
    [ClientTable(LabelKey = "InvJournal")]
    public class InvJournalClient : Torlatec.DataModel.InvJournal, INotifyPropertyChanged
    {
        [Display(Name = "Journal", ResourceType = typeof(BankImportFormatClientText)), StringLength(30), Key(), Required()]
        public string Journal { get { return _Journal; } set { _Journal = value; NotifyPropertyChanged("Journal"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLTransType))]
        [Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        public string TransType { get { return _TransType; } set { _TransType = value; NotifyPropertyChanged("TransType"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.NumberSerie))]
        [Display(Name = "NumberSerie", ResourceType = typeof(GLDailyJournalText)), Required()]
        public string NumberSerie { get { return _NumberSerie; } set { _NumberSerie = value; NotifyPropertyChanged("NumberSerie"); } }

        [Display(Name = "Blocked", ResourceType = typeof(NumberSerieText))]
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }

        [Display(Name = "DeletePostedLines", ResourceType = typeof(GLDailyJournalText))]
        public bool DeleteLines { get { return _DeleteLines; } set { _DeleteLines = value; NotifyPropertyChanged("DeleteLines"); } }

        [Display(Name = "GenerateVoucher", ResourceType = typeof(GLDailyJournalText))]
        public bool GenerateVoucher { get { return _GenerateVoucher; } set { _GenerateVoucher = value; NotifyPropertyChanged("GenerateVoucher"); NotifyPropertyChanged("OneVoucherForAll"); } }

        [Display(Name="OneVoucherForAll", ResourceType=typeof(GLDailyJournalText))]
        public bool OneVoucherForAll { get { return _OneVoucherForAll; } set { _OneVoucherForAll = value; NotifyPropertyChanged("OneVoucherForAll"); } }

        [Display(Name = "AutoSave", ResourceType = typeof(GLDailyJournalText))]
        public bool AutoSave { get { return _AutoSave; } set { _AutoSave = value; NotifyPropertyChanged("AutoSave"); } }

        /// <summary>
        /// Unlike most setters here, Account and OffsetAccount skip the notification when the value
        /// is unchanged.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLAccount)), Display(Name = "Account", ResourceType = typeof(InvJournalLineLineText))]
        public string Account { get { return _Account; } set { if (_Account == value) return; _Account = value; NotifyPropertyChanged("Account"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount)), Display(Name = "OffsetAccount", ResourceType = typeof(InvJournalLineLineText))]
        public string OffsetAccount { get { return _OffsetAccount; } set { if (_OffsetAccount == value) return; _OffsetAccount = value; NotifyPropertyChanged("OffsetAccount"); } }

        [Display(Name = "CompressPosting", ResourceType = typeof(DCGroupText))]
        public bool CompressPosting { get { return _CompressPosting; } set { _CompressPosting = value; NotifyPropertyChanged("CompressPosting"); } }

        /// <summary>
        /// Shown as text from the InvJournalMovementType app enum. The setter ignores null and
        /// casts the text's index through byte to InvMovementType.
        /// </summary>
        [AppEnum(EnumName = "InvJournalMovementType")]
        [Display(Name = "MovementType", ResourceType = typeof(InvJournalLineLineText))]
        public string FixedMovement
        {
            get { return AppEnums.InvJournalMovementType.ToString((byte)_FixedMovement); }
            set
            {
                if (value == null)
                    return;
                _FixedMovement = (InvMovementType)(byte)AppEnums.InvJournalMovementType.IndexOf(value);
                NotifyPropertyChanged("FixedMovement");
            }
        }

        /// <summary>
        /// Dimension1 to Dimension5 map onto the _Dim1 to _Dim5 fields.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }

        #region Client Event
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region CompanyRef refs

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting()]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

        #endregion
    }

    /// <summary>
    /// Sorts posted journals by RowId, highest first.
    /// </summary>
    public class InvJournalPostedClientSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // Subtracting x from y gives a negative result when x has the larger RowId, which puts
            // x first.
            return ((InvJournalPosted)y).RowId - ((InvJournalPosted)x).RowId;
        }
    }

    #endregion
}

/*
 * Client-side order line that exposes the stored DCOrderLine fields as bindable properties and
 * raises PropertyChanged for each edit and for the values that depend on it. For example, changing
 * Qty also refreshes Total, Margin, MarginRatio, Cartons, Weight and Volume. The cost price has
 * two sources: _CostPrice on the line and _CostPriceLine copied from the item. Every cost read
 * falls back to _CostPriceLine when _CostPrice is zero. The pricing helpers derive Price from a
 * margin ratio or an absolute margin, and SetItemValues copies the unit, dimensions, warehouse,
 * location and category from an item. Most read-only properties resolve related records through
 * ClientHelper lookups by CompanyId and key each time they are read, so nothing is cached here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.Common.User;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
namespace Torlatec.ClientTools.DataModel
{
    public abstract class DCOrderLineClient : DCOrderLine, INotifyPropertyChanged, IVariant
    {
        /// <summary>
        /// Cost taken from the item by SetCostFromItem. CostPrice, costvalue and _costpriceCur use
        /// it whenever _CostPrice is zero, so a new line shows the item cost without storing it. It
        /// is a public field and raises no notification.
        /// </summary>
        public double _CostPriceLine;
        protected internal void setImport()
        {
                // Fills only the fields that are still empty (onlySetIfEmpty is true), so imported
                // text, dimensions, warehouse and location survive. Storage stays untouched
                // because None is passed. The unit branch of SetItemValues ignores the flag, so
                // the unit can still be replaced.
                var item = ((InvItem)ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item));
                if (item != null)
                    SetItemValues(item, StorageRegister.None, true);
        }        

        private double _costpriceCur()
        {
            // Uses the same fallback as the CostPrice getter. For example, _CostPrice 0 and
            // _CostPriceLine 50 give 50, and a stored _CostPrice of 40 gives 40.
            double CostPrice = _CostPrice == 0d ? _CostPriceLine : _CostPrice;
            // A zero exchange rate means no conversion. For example, cost 50 at rate 7.5 gives
            // 375, which is the figure both price helpers build on.
            return _ExchangeRate == 0d ? CostPrice : CostPrice * _ExchangeRate;
        }

        public double costvalue()
        {
            // On a subtotal line the stored _CostPrice is returned as it is: it is neither
            // multiplied by quantity nor rounded, and there is no fallback to _CostPriceLine.
            if (_Subtotal)
                return _CostPrice;
            
            var costPrice = _CostPrice == 0d ? _CostPriceLine : _CostPrice;
            // Unlike _costpriceCur, no exchange rate is applied here. For example, cost 2.499 and
            // qty 4 give 9.996, which rounds to 10.00.
            return Math.Round(costPrice * _Qty, 2);
        }

        protected internal void setPriceOnRatio(double marginratio)
        {
            // A ratio below 0 or at or above 100 leaves Price unchanged, and so does a 100%
            // discount. Both would make a divisor in the formula zero or meaningless.
            if (marginratio >= 0 && marginratio < 100 && _DiscountPct != 100)
            {
                var costCurrency = _costpriceCur();
                // The ratio is the margin's share of the net selling price, so margin = cost * r /
                // (100 - r). For example, cost 60 and ratio 25 give 60 * 25 / 75 = 20.
                var marginCurrency = costCurrency * marginratio / (100 - marginratio);
                // Grosses the net price up so that the discount brings it back to cost plus
                // margin. Continuing the example, (20 + 60) * 100 / (100 - 20) = 100.00, and 100
                // less 20% is 80, of which 20 is 25%. Assigning through Price clears
                // _AmountEntered and refreshes totals.
                Price = Math.Round((marginCurrency + costCurrency) * 100 / (100 - _DiscountPct), 2);
            }
        }

        /// <summary>
        /// Same idea with an absolute margin of the whole line in line currency: price = (margin /
        /// qty + cost) / (1 - discount/100). Example: margin 80, qty 2, cost 60, discount 20 gives
        /// 100 / 0.8 = 125.00. Only discounts from 0 to under 100 are accepted.
        /// </summary>
        protected internal void setPriceOnMargin(double margin)
        {
            // With qty 0 the margin is treated as a per-unit figure rather than being divided,
            // which avoids a division by zero. Going through the Price setter also clears any
            // entered total.
            if (_DiscountPct >= 0 && _DiscountPct < 100)
                Price = Math.Round(((_Qty != 0 ? margin / _Qty : margin) + _costpriceCur()) / ((100 - _DiscountPct) / 100), 2);
        }

        public void SetCostFromItem(InvItem item)
        {
            // The item cost is always stored for fallback, whatever the row state.
            _CostPriceLine = item._CostPrice;
            // A new row (RowId 0) keeps _CostPrice at zero, so reads follow the item cost through
            // the fallback. A saved row gets the item cost written into _CostPrice itself.
            if (RowId == 0)
                _CostPrice = 0d;
            else
                _CostPrice = _CostPriceLine;

            // Margin figures depend on cost, so bindings on them are refreshed together with
            // CostPrice.
            NotifyCostChange();
        }

        void NotifyCostChange()
        {
            // Raised by name through nameof, while the two margin names are passed as plain
            // strings that must match the bound property names exactly.
            NotifyPropertyChanged(nameof(CostPrice));
            NotifyPropertyChanged("Margin");
            NotifyPropertyChanged("MarginRatio");
        }        

        /// <summary>
        /// First of three [Key] members. Together with PrimaryKey2Id and LineNumber it forms the
        /// line's composite key. Its setter raises no change notification.
        /// </summary>
        [Key]
        public int PrimaryKey1Id
        {
            get { return _OrderRowId; }
            set
            {
                _OrderRowId = value;
            }
        }

        [Key]
        [Display(Name="RowId", ResourceType=typeof(VouchersClientText))]
        public int PrimaryKey2Id
        {
            get { return _RowId; }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("PrimaryKey2Id");
            }
        }

        [Display(Name="LineNumber", ResourceType=typeof(GLDailyJournalText))]
        [Key]
        public double LineNumber
        {
            get { return _LineNumber; }
            set
            {
                _LineNumber = value;
                NotifyPropertyChanged("LineNumber");
            }
        }
        [Display(Name="Week", ResourceType=typeof(DCOrderText))]
        public int Week
        {
            get { return _Week; }
            set
            {
                _Week = (byte)value;
                NotifyPropertyChanged("Week");
            }
        }
        /// <summary>
        /// Converts between the stored _Date and a nullable value through ClientHelper.DateTestNull
        /// on read and Util.Value on write, so bindings see a DateTime?.
        /// </summary>
        [Display(Name="Date", ResourceType=typeof(DCOrderText))]
        public DateTime? Date
        {
            get { return ClientHelper.DateTestNull(_Date); }
            set
            {
                _Date = Torlatec.Common.Utility.Util.Value(value);
                NotifyPropertyChanged("Date");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name="ItemNumber", ResourceType=typeof(DCOrderText))]
        public virtual String Item
        {
            get { return _Item; }
            set
            {
                // The equality guard stops repeated notifications when the same item is assigned
                // again.
                if (_Item == value)
                    return;
                _Item = value;
                NotifyPropertyChanged("Item");
                // Decimals is looked up from the item, so it must be re-read whenever the item key
                // changes. Assigning an item here does not call SetItemValues.
                NotifyPropertyChanged("Decimals");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name="Warehouse", ResourceType=typeof(DCOrderText))]
        public String Warehouse
        {
            get { return _Warehouse; }
            set
            {
                // Keys are compared through ClientHelper.KeyEqual rather than ==, and no
                // notification is raised when they match.
                if (ClientHelper.KeyEqual(_Warehouse, value))
                    return;
                _Warehouse = value;
                NotifyPropertyChanged("Warehouse");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvLocation))]
        [Display(Name="Location", ResourceType=typeof(DCOrderText))]
        public String Location
        {
            get { return _Location; }
            set
            {
                if (ClientHelper.KeyEqual(_Location, value))
                    return;
                _Location = value;
                NotifyPropertyChanged("Location");
            }
        }
        [StringLength(1000)]
        [Display(Name="Text", ResourceType=typeof(GLDailyJournalText))]
        public String Text
        {
            get
            {
                // Null text on a line with an item shows the item's name, looked up on each read.
                // SetItemValues sets Text to null to switch to this mode. An empty string is not
                // null, so it stays empty.
                if (_Text == null && _Item != null)
                    return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item);
                return _Text;
            }
            set
            {
                // Compares against the stored _Text, not the value shown by the getter. Typing the
                // item's displayed name therefore stores it explicitly.
                if (_Text == value)
                    return;
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Called by the DiscountPct, Qty, Price, Discount and Total setters, since each of them
        /// changes the line amount and the margin figures derived from it.
        /// </summary>
        void updateTotals()
        {
            NotifyPropertyChanged("Total");
            NotifyPropertyChanged("Margin");
            NotifyPropertyChanged("MarginRatio");
        }

        /// <summary>
        /// Only Qty calls this: Cartons, Weight and Volume each multiply a per-item figure by _Qty.
        /// </summary>
        void updateMetrics()
        {
            NotifyPropertyChanged("Cartons");
            NotifyPropertyChanged("Weight");
            NotifyPropertyChanged("Volume");
        }

        [Display(Name="DiscountPct", ResourceType=typeof(DCOrderText))]
        public Double DiscountPct
        {
            get { return _DiscountPct; }
            set
            {
                if (_DiscountPct == value)
                    return;
                _DiscountPct = value;
                NotifyPropertyChanged("DiscountPct");
                updateTotals();
            }
        }
        [Display(Name="Qty", ResourceType=typeof(DCOrderText))]
        public Double Qty
        {
            get { return _Qty; }
            set
            {
                if (_Qty == value)
                    return;
                _Qty = value;
                NotifyPropertyChanged("Qty");
                updateTotals();
                // Quantity affects both money and physical metrics, so both groups are refreshed.
                updateMetrics();
            }
        }
        [PriceAttribute]
        [Display(Name="Price", ResourceType=typeof(DCOrderText))]
        public Double Price
        {
            get { return _Price; }
            set
            {
                if (_Price == value)
                    return;
                // Clearing _AmountEntered, which the Total setter records, means a typed price and
                // a typed total are not both kept on the line.
                _AmountEntered = 0;
                _Price = value;
                NotifyPropertyChanged("Price");
                updateTotals();
            }
        }
        [PriceAttribute]
        [Display(Name="Discount", ResourceType=typeof(DCOrderText))]
        public Double Discount
        {
            get { return _Discount; }
            set
            {
                if (_Discount == value)
                    return;
                _Discount = value;
                NotifyPropertyChanged("Discount");
                updateTotals();
            }
        }
        [PriceAttribute]
        [Display(Name="CostPrice", ResourceType=typeof(DCOrderText))]
        public Double CostPrice
        {
            // A stored cost of zero counts as unset, so setting CostPrice to 0 makes the getter
            // show the item cost again.
            get { return _CostPrice == 0 ? _CostPriceLine : _CostPrice; }
            set 
            { 
                // There is no equality guard: every assignment notifies cost and margin bindings,
                // even with an unchanged value.
                _CostPrice = value;                
                NotifyCostChange();
            }
        }
        [Display(Name="Total", ResourceType=typeof(DCOrderText))]
        public Double Total
        {
            get { return _Amount; }
            set
            {
                // Zero, or the current amount, is ignored. Entering any other total switches the
                // line to amount mode.
                if (value != 0 && value != _Amount)
                {
                    // The setter does not write _Amount itself. It keeps the typed figure in
                    // _AmountEntered, and the getter keeps returning _Amount.
                    _AmountEntered = value;

                    // Price, percentage discount and discount amount are each cleared, with a
                    // notification only when they were non-zero. For example, price 10 with
                    // discount 5% becomes price 0 and discount 0 once a total of 25 is typed.
                    if (_Price != 0)
                    {
                        _Price = 0;
                        NotifyPropertyChanged("Price");
                    }

                    if (_DiscountPct != 0)
                    {
                        _DiscountPct = 0;
                        NotifyPropertyChanged("DiscountPct");
                    }

                    if (_Discount != 0)
                    {
                        _Discount = 0;
                        NotifyPropertyChanged("Discount");
                    }

                    updateTotals();
                }
            }
        }
        [Display(Name="DoInvoice", ResourceType=typeof(DCOrderText))]
        public bool DoInvoice
        {
            get { return _DoInvoice; }
            set
            {
                _DoInvoice = value;
                NotifyPropertyChanged("DoInvoice");
            }
        }
        [AppEnum(EnumName = "Currencies")]
        [Display(Name="Currency", ResourceType=typeof(DCAccountText))]
        public String Currency
        {
            // Read-only: the stored currency code is turned into its name through the Currencies
            // enum list.
            get { return AppEnums.Currencies.ToString((int)_Currency); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name="Vat", ResourceType=typeof(DCOrderText))]
        public String Vat
        {
            get { return _Vat; }
            set
            {
                if (_Vat == value)
                    return;
                _Vat = value;
                NotifyPropertyChanged("Vat");
            }
        }
        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name="Unit", ResourceType=typeof(InventoryText))]
        public String Unit
        {
            get
            {
                // A unit stored on the line wins. Otherwise the item's unit is shown, so a line
                // with no unit of its own still displays one.
                if (_Unit != 0)
                    return AppEnums.ItemUnit.ToString((int)_Unit);
                if (_Item != null)
                {
                    var Item = ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item);
                    if (Item != null)
                    {
                        // GetRef may return an InvItem or another record type. The latter is read
                        // by reflection through its "Unit" property, converted with
                        // Convert.ToByte.
                        var _unit = Item as InvItem != null ? (int)((InvItem)Item)._Unit : Convert.ToByte(ClientHelper.GetProperty(Item, "Unit"));
                        if (_unit != 0)
                            return AppEnums.ItemUnit.ToString(_unit);
                    }
                }
                // Null when neither the line nor its item has a unit, or when no item is found.
                return null;
            }
            set
            {
                // Null is ignored instead of clearing the unit, so the stored unit stays as it
                // was.
                if (value == null)
                    return;
                // Stores the position of the name in the ItemUnit enum list, narrowed to a byte,
                // as the unit value.
                _Unit = (ItemUnit)(byte)AppEnums.ItemUnit.IndexOf(value);
                NotifyPropertyChanged("Unit");
            }
        }
        [Display(Name="Subtotal", ResourceType=typeof(DCOrderText))]
        public Boolean Subtotal
        {
            get { return _Subtotal; }
            set
            {
                if (_Subtotal == value)
                    return;
                _Subtotal = value;
                NotifyPropertyChanged("Subtotal");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        [Display(Name="Variant1", ResourceType=typeof(InvVariantClientsText))]
        public string Variant1
        {
            get { return _Variant1; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant1, value))
                    return;

                _Variant1 = value;
                // Both the name and the combined Variant string are built from _Variant1, so their
                // bindings are refreshed too. Variant2 to Variant5 follow the same pattern.
                NotifyPropertyChanged("Variant1");
                NotifyPropertyChanged("Variant1Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
        [Display(Name="Variant2", ResourceType=typeof(InvVariantClientsText))]
        public string Variant2
        {
            get { return _Variant2; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant2, value))
                    return;

                _Variant2 = value;
                NotifyPropertyChanged("Variant2");
                NotifyPropertyChanged("Variant2Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant3))]
        [Display(Name="Variant3", ResourceType=typeof(InvVariantClientsText))]
        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant3, value))
                    return;

                _Variant3 = value;
                NotifyPropertyChanged("Variant3");
                NotifyPropertyChanged("Variant3Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant4))]
        [Display(Name="Variant4", ResourceType=typeof(InvVariantClientsText))]
        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant4, value))
                    return;

                _Variant4 = value;
                NotifyPropertyChanged("Variant4");
                NotifyPropertyChanged("Variant4Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvVariant5))]
        [Display(Name="Variant5", ResourceType=typeof(InvVariantClientsText))]
        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant5, value))
                    return;

                _Variant5 = value;
                NotifyPropertyChanged("Variant5");
                NotifyPropertyChanged("Variant5Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [StringLength(20)]
        [Display(Name="EANnumber", ResourceType=typeof(InventoryText))]
        public string EAN
        {
            get { return _EAN; }
            set
            {
                _EAN = value;
                NotifyPropertyChanged("EAN");
            }
        }
        [StringLength(40)]
        [Display(Name="SerieBatch", ResourceType=typeof(InvSerieBatchText))]
        public string SerieBatch
        {
            get { return _SerieBatch; }
            set
            {
                _SerieBatch = value;
                NotifyPropertyChanged("SerieBatch");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public String Dimension1
        {
            get { return _Dim1; }
            set
            {
                _Dim1 = value;
                NotifyPropertyChanged("Dimension1");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public String Dimension2
        {
            get { return _Dim2; }
            set
            {
                _Dim2 = value;
                NotifyPropertyChanged("Dimension2");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public String Dimension3
        {
            get { return _Dim3; }
            set
            {
                _Dim3 = value;
                NotifyPropertyChanged("Dimension3");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public String Dimension4
        {
            get { return _Dim4; }
            set
            {
                _Dim4 = value;
                NotifyPropertyChanged("Dimension4");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public String Dimension5
        {
            get { return _Dim5; }
            set
            {
                _Dim5 = value;
                NotifyPropertyChanged("Dimension5");
            }
        }
        [StringLength(1000)]
        [Display(Name="Note", ResourceType=typeof(DCOrderText))]
        public String Note
        {
            get { return _Note; }
            set
            {
                _Note = value;
                NotifyPropertyChanged("Note");
                // HasNote is derived from _Note, so it is refreshed with every note change.
                NotifyPropertyChanged("HasNote");
            }
        }
        public bool HasNote { get { return !String.IsNullOrEmpty(_Note); } }
        [Display(Name="Variant1Name", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name
        {
            get
            {
                // Looked up by key each time it is read, with no caching in this class.
                return ClientHelper.GetName(CompanyId, typeof(InvVariant1), _Variant1);
            }
        }
        [Display(Name="Variant2Name", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant2Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(InvVariant2), _Variant2);
            }
        }
        [Display(Name="Variant3Name", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant3Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(InvVariant3), _Variant3);
            }
        }
        [Display(Name="Variant4Name", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant4Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(InvVariant4), _Variant4);
            }
        }
        [Display(Name="Variant5Name", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant5Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(InvVariant5), _Variant5);
            }
        }
        [Display(Name="WarehouseName", ResourceType=typeof(InvTransText))]
        [NoSQL]
        public string WarehouseName
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(InvWarehouse), _Warehouse);
            }
        }
        [Display(Name="IgnoreBlocked", ResourceType=typeof(DCOrderText))]
        public Boolean IgnoreBlocked
        {
            get { return _IgnoreBlocked; }
            set
            {
                _IgnoreBlocked = value;
                NotifyPropertyChanged("IgnoreBlocked");
            }
        }
        [StringLength(20)]
        [Display(Name="ReferenceNumber", ResourceType=typeof(DCOrderText))]
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set
            {
                _ReferenceNumber = value;
                NotifyPropertyChanged("ReferenceNumber");
            }
        }
        [Display(Name="QtyInvoiced", ResourceType=typeof(DCOrderText))]
        public Double QtyInvoiced
        {
            get { return _QtyInvoiced; }
        }
        [Display(Name="Remaining", ResourceType=typeof(DCOrderText))]
        [NoSQL]
        public Double Remaining
        {
            // Ordered minus delivered. For example, 10 ordered and 4 delivered give 6. It turns
            // negative when delivery exceeds the ordered quantity.
            get { return _Qty - _QtyDelivered; }
        }
        public Int64 OrderRefLine
        {
            get { return _OrderRefLine; }
        }
        public Int64 CostRefTrans
        {
            get { return _CostRefTrans; }
        }
        [Display(Name="IsMarked", ResourceType=typeof(InvTransText))]
        [NoSQL]
        public Boolean IsMarked
        {
            // True as soon as either the order reference or the cost reference is non-zero.
            get { return _OrderRefLine != 0 || _CostRefTrans != 0; }
        }
        [Display(Name="SerieBatchMarked", ResourceType=typeof(DCOrderText))]
        public Boolean SerieBatchMarked
        {
            get { return _SerieBatchMarked; }
            set
            {
                _SerieBatchMarked = value;
                NotifyPropertyChanged("SerieBatchMarked");
            }
        }
        
        [Display(Name="UpdatedAt", ResourceType=typeof(DCOrderText))]
        public DateTime UpdatedAt
        {
            // DateTime.MinValue stays unconverted, so it still compares equal to MinValue after
            // conversion to local time. Any other value is converted.
            get { return _UpdatedAt != DateTime.MinValue ? _UpdatedAt.ToLocalTime() : DateTime.MinValue; }
        }
        [Display(Name="Variant", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public String Variant
        {
            get
            {
                // The combined string is built by InvVariant helpers from this line's five variant
                // fields. The setter hands the string back to them to split.
                return InvVariant.VariantStr(this);
            }
            set
            { 
                InvVariant.SetMultiVariant(this, value); 
            }
        }
        [Display(Name="VariantNames", ResourceType=typeof(InvVariantClientsText))]
        [NoSQL]
        public String VariantName
        {
            get
            {
                return InvVariant.VariantNameStr(this);
            }
        }

        public void SetItemValues(InvItem item, StorageRegister Storage = StorageRegister.None, bool onlySetIfEmpty = false)
        {
            // In overwrite mode the text is cleared only when the item has a name, so the Text
            // getter then shows the item's name.
            if (!onlySetIfEmpty && item._Name != null)
                Text = null;
            byte dcType = __DCType();
            // The unit depends on the document type. Sales and POS use the item's sales unit, and
            // Purchase uses its purchase unit, each only when that unit is not None. Otherwise the
            // base unit is used. For example, a sales line whose item has no sales unit gets the
            // item's base unit.
            if ((dcType == (byte)DCType.Sales || dcType == (byte)DCType.POS) && item._SalesUnit != ItemUnit.None)
            {
                _Unit = item._SalesUnit;
                NotifyPropertyChanged("Unit");
            }
            else if (dcType == (byte)DCType.Purchase && item._PurchaseUnit != ItemUnit.None)
            {
                _Unit = item._PurchaseUnit;
                NotifyPropertyChanged("Unit");
            }
            else if (_Unit != item._Unit)
            {
                _Unit = item._Unit;
                NotifyPropertyChanged("Unit");
            }

            // A field is overwritten when it differs from the item and either overwrite mode is on
            // or the field is null. In fill mode a non-null value, even an empty string, is kept.
            // Dimensions 2 to 5, the warehouse, the location and the category follow the same
            // rule.
            if (_Dim1 != item._Dim1 && (!onlySetIfEmpty || _Dim1 == null))
            {
                _Dim1 = item._Dim1;
                NotifyPropertyChanged("Dimension1");
            }
            if (_Dim2 != item._Dim2 && (!onlySetIfEmpty || _Dim2 == null))
            {
                _Dim2 = item._Dim2;
                NotifyPropertyChanged("Dimension2");
            }
            if (_Dim3 != item._Dim3 && (!onlySetIfEmpty || _Dim3 == null))
            {
                _Dim3 = item._Dim3;
                NotifyPropertyChanged("Dimension3");
            }
            if (_Dim4 != item._Dim4 && (!onlySetIfEmpty || _Dim4 == null))
            {
                _Dim4 = item._Dim4;
                NotifyPropertyChanged("Dimension4");
            }
            if (_Dim5 != item._Dim5 && (!onlySetIfEmpty || _Dim5 == null))
            {
                _Dim5 = item._Dim5;
                NotifyPropertyChanged("Dimension5");
            }
            if (_Warehouse != item._Warehouse && (!onlySetIfEmpty || _Warehouse == null))
            {
                _Warehouse = item._Warehouse;
                NotifyPropertyChanged("Warehouse");
            }

            if (_Location != item._Location && (!onlySetIfEmpty || _Location == null))
            {
                _Location = item._Location;
                NotifyPropertyChanged("Location");
            }

            if (_PrCategory != item._PrCategory && (!onlySetIfEmpty || _PrCategory == null))
            {
                _PrCategory = item._PrCategory;
                NotifyPropertyChanged("PrCategory");
            }

            // Storage changes only when a register is passed explicitly, so the default None
            // leaves the line's storage as it is.
            if (Storage != StorageRegister.None)
            {
                _Storage = Storage;
                NotifyPropertyChanged("Storage");
            }
        }

        public int Decimals
        {
            get
            {
                // Uses the item's decimals when GetRef returns an InvItem, and reads the
                // "Decimals" property of another record type by reflection.
                if (ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item) is InvItem item)
                    return item._Decimals;
                
                var i = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
                if (i != null)
                     return Convert.ToByte(ClientHelper.GetProperty(i, "Decimals"));
                     
                // Two decimals when no item is found.
                return 2;
            }
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:N3}")]
        [Display(Name = "Cartons", ResourceType = typeof(DCOrderText))]
        public double Cartons
        {
            get
            {
                // An InvItem supplies cartons per unit directly, multiplied by the line quantity.
                if (ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item) is InvItem item)
                    return item._Cartons * _Qty;
                
                var i = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
                if (i != null)
                    return (Convert.ToInt32(ClientHelper.GetProperty(i, "Carton")) / 1000d) * _Qty;

                return 0d;
            }
        }

        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:N3}")]
        [Display(Name = "Weight", ResourceType = typeof(InventoryText))]
        public double Weight
        {
            get
            {
                if (ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item) is InvItem item)
                    return item._Weight * _Qty;

                var i = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
                if (i != null)
                    return (Convert.ToInt32(ClientHelper.GetProperty(i, "Weight")) / 1000d) * _Qty;
                
                return 0d;
            }
        }

        [Display(Name = "Volume", ResourceType = typeof(InventoryText))]
        public double Volume
        {
            get
            {
                if (ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item) is InvItem item)
                    return item._Volume * _Qty;

                var i = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
                if (i != null)
                    return (Convert.ToInt32(ClientHelper.GetProperty(i, "Volume")) / 100d) * _Qty;

                return 0d;
            }
        }

        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item); } }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Employee); } }

        [Reporting]
        public InvWarehouseClient WarehouseRef { get { return ClientHelper.GetRefClient<InvWarehouseClient>(CompanyId, typeof(InvWarehouse), _Warehouse); } }

        /// <summary>
        /// The location lookup needs both the warehouse key and the location key.
        /// </summary>
        [Reporting]
        public InvLocationClient LocationRef { get { return InvLocationClient.Lookup(CompanyId, _Warehouse, _Location); } }

        [Reporting]
        public InvVariantDetailClient VariantDetail
        {
            get
            {
                // When any variant is set, the detail record is fetched by a key built from this
                // line. Otherwise an empty row is returned if ClientHelper.ReturnEmptyRecord is
                // set, and null if not.
                return (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null) ? ClientHelper.GetRecordClient<InvVariantDetailClient>(CompanyId, typeof(Torlatec.DataModel.InvVariantDetail), InvVariantDetail.CreateKey(this)) : ClientHelper.ReturnEmptyRecord ? ClientHelper.GetEmptyRow<InvVariantDetailClient>(CompanyId, typeof(Torlatec.DataModel.InvVariantDetail)) : null;
            }
        }
        
        [Reporting]
        public InvStandardVariantClient StandardVariant { get {
                var item = (InvItem)ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item);
                // Null when the item is not found or has no standard variant.
                if (item == null || item._StandardVariant == null)
                    return null;
                return ClientHelper.GetRefClient<InvStandardVariantClient>(CompanyId, typeof(InvStandardVariant), item._StandardVariant);
            } }

        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(GLDimType1), _Dim1); } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(GLDimType2), _Dim2); } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(GLDimType3), _Dim3); } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(GLDimType4), _Dim4); } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(GLDimType5), _Dim5); } }
        /// <summary>
        /// A plain holder with no change notification. Callers assign and read it directly.
        /// </summary>
        public IEnumerable<InvSerieBatchClient> SerieBatches { get; set; }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            // Raises the event only when there are subscribers. It is public, so other code can
            // refresh bindings by name, and every setter in this class reports through it.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public String standardVariant { get; set; }

        public IEnumerable<InvVariant1> variant1Source;
        /// <summary>
        /// Variant1Source to Variant5Source are plain holders over public fields, and they raise no
        /// notifications.
        /// </summary>
        public IEnumerable<InvVariant1> Variant1Source
        {
            get
            {
                return variant1Source;
            }
            set
            {
                variant1Source = value;
            }
        }
        public IEnumerable<InvVariant2> variant2Source;
        public IEnumerable<InvVariant2> Variant2Source
        {
            get
            {
                return variant2Source;
            }
            set
            {
                variant2Source = value;
            }
        }
        public IEnumerable<InvVariant3> variant3Source;
        public IEnumerable<InvVariant3> Variant3Source
        {
            get
            {
                return variant3Source;
            }
            set
            {
                variant3Source = value;
            }
        }
        public IEnumerable<InvVariant4> variant4Source;
        public IEnumerable<InvVariant4> Variant4Source
        {
            get
            {
                return variant4Source;
            }
            set
            {
                variant4Source = value;
            }
        }
        public IEnumerable<InvVariant5> variant5Source;
        public IEnumerable<InvVariant5> Variant5Source
        {
            get
            {
                return variant5Source;
            }
            set
            {
                variant5Source = value;
            }
        }
        public object locationSource;
        /// <summary>
        /// Read-only wrapper. The value is assigned through the public locationSource field.
        /// </summary>
        public object LocationSource
        {
            get
            {
                return locationSource;
            }
        }

        public bool _marked;
        [Display(Name="Marked", ResourceType=typeof(InvTransText))]
        [NoSQL]
        public Boolean Marked { get { return _marked; }}

        protected internal CreditorClient _PurchaseAccountRef { get {
                // The line's own purchase account takes precedence over the item's.
                if (_PurchaseAccount != null)
                    return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), _PurchaseAccount);

                var item = ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item);
                if (item != null)
                {
                    // For an InvItem, the item's purchase account is used as it is.
                    if (item is InvItem i)
                        return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), i._PurchaseAccount);
                        
                    // For another record type, the "PurchaseAccount" property is read by
                    // reflection, and an account of 0 returns null.
                    var tAccount = Convert.ToInt32(ClientHelper.GetProperty(item, "PurchaseAccount"));
                    if (tAccount != 0)
                      return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), tAccount);
                }
                // Null when the line has no account and no item is found, or when the reflected
                // account is 0.
                return null;
            }}
    }
}

/*
 * Presents one inventory transaction row from the InvTrans base to grids and reports, adding
 * display labels, lookups and change notification. Most properties read or write the inherited
 * underscore fields directly. Setters raise PropertyChanged so bound views refresh. Derived values
 * such as names, totals, margins and groups are computed on every read. They come from movement
 * type, the subtotal flag and records fetched through ClientHelper, with the item record cached in
 * _itm and shared by many getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using Newtonsoft.Json;
using System.ComponentModel;
using Torlatec.Common.Utility;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// The table attribute allows updates but not inserts or deletes, so only the settable
    /// properties below are meant for editing existing rows.
    /// </summary>
    [ClientTable(LabelKey = "InvTransactions", CanDelete = false, CanUpdate = true, CanInsert = false)]
    public class InvTransClient : InvTrans, IVariant, INotifyPropertyChanged
    {
        /// <summary>
        /// LineNumber and Date both carry Key, so a row is identified by the pair rather than by
        /// either value alone.
        /// </summary>
        [Key]
        [Display(Name = "LineNumber", ResourceType = typeof(InvTransText))]
        public int LineNumber
        {
            get { return _LineNumber; }
            set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); }
        }
        [Key]
        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; NotifyPropertyChanged("Date"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public string Item
        {
            // Shows _UserItemNumber when it is set and falls back to _Item. The item lookup in itm
            // always uses _Item, so the shown number and the loaded item can differ.
            get { return _UserItemNumber ?? _Item; }
            // Clearing _itm forces the next read of itm to load the record for the new number;
            // without it, name, unit, EAN and groups would keep showing the old item.
            set { _Item = value; _itm = null; NotifyPropertyChanged("Item"); }
        }

        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName { get { return itm?.KeyName; } }

        [Display(Name = "Account", ResourceType = typeof(InvTransText))]
        public string DCAccount { get { return _DCAccount; } set { _DCAccount = value; NotifyPropertyChanged("DCAccount"); } }

        [Display(Name = "AccountName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string AccountName
        {
            get
            {
                // Only Out, In and Cost movements have an account whose name can be shown; every
                // other movement type yields null.
                if (_MovementType != (byte)InvMovementType.Out && _MovementType != (byte)InvMovementType.In && _MovementType != (byte)InvMovementType.Cost)
                    return null;
                // In movements resolve the account against Creditor, while Out and Cost resolve it
                // against Debtor.
                return ClientHelper.GetName(CompanyId, (_MovementType == (byte)InvMovementType.In) ? typeof(Creditor) : typeof(Debtor), _DCAccount);
            }
        }

        [AppEnum(EnumName = "InvMovementType")]
        [Display(Name = "MovementType", ResourceType = typeof(InvTransText))]
        public string MovementType
        {
            // The stored byte is mapped to its text through the InvMovementType app enum, so the
            // grid shows and edits text while the row keeps the index.
            get { return AppEnums.InvMovementType.ToString((int)_MovementType); }
            set
            {
                // A null value is ignored entirely: the stored type is kept and no change is
                // announced.
                if (value == null) return;
                _MovementType = (byte)AppEnums.InvMovementType.IndexOf(value);
                NotifyPropertyChanged("MovementType");
            }
        }

        [Display(Name = "Qty", ResourceType = typeof(DCOrderText))]
        public double Qty { get { return _Qty; } set { _Qty = value;NotifyPropertyChanged("Qty"); } }

        [Display(Name = "InvoiceQty", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double InvoiceQty { get { return _MovementType == (byte)InvMovementType.Out ? -_Qty : _Qty; } }

        [Display(Name = "InvoiceTotal", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double InvoiceTotal
        {
            get
            {
                // Subtotal rows report the entered amount, switching to the currency amount only
                // when the base entered amount is exactly zero.
                if (_Subtotal)
                    return _AmountEntered == 0 ? _AmountEnteredCur : _AmountEntered;
                // For Out rows the invoice amount is negated, using the base amount when _Currency
                // is 0 and the currency amount otherwise. For example, an Out row in base currency
                // with _InvoiceAmount() of 150 yields -150.
                if( _MovementType == (byte)InvMovementType.Out)
                    return _Currency == 0 ? -_InvoiceAmount() : -_InvoiceAmountCur();
                // Other movement types return the stored amount unchanged, again choosing base or
                // currency by whether _Currency is 0.
                return _Currency == 0 ? _Amount : _AmountCur;
            }
        }

        [Display(Name = "InvoiceNetAmount", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double InvoiceNetAmount { get { return _Subtotal ? 0d : _MovementType == (byte)InvMovementType.Out ? -_NetAmount() : _NetAmount(); } }
        [Display(Name = "NetAmount", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double NetAmount { get { return _Subtotal ? 0d : _NetAmount(); } }
        [Display(Name = "GrossAmount", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double GrossAmount { get { return _Subtotal ? 0d : _GrossAmount(); } }

        [Display(Name = "Total", ResourceType = typeof(DCOrderText))]
        public double Total { get { return _Amount; } }

        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return _MovementType != (byte)InvMovementType.Out ? 0d : _CostValue - _AmountNet; } }

        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio
        {
            get
            {
                // Both divisor and numerator are on the cent scale. For example, net 200 and
                // _CostValueCent 15000 give (20000 - 15000) / 200 = 25.
                var net = _AmountNet;
                // A zero net amount or a non-Out movement returns 0, which also keeps the division
                // from dividing by zero.
                return (net == 0 || _MovementType != (byte)InvMovementType.Out) ? 0d : Math.Round((net * 100 - _CostValueCent) / net, 2);
            }
        }

        [Display(Name = "CostPrice", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public double CostPrice { get { return (_Qty == 0d) ? 0d : GLVat.Round(_CostValueCent / (_Qty * 100d)); } }
        [Display(Name = "CostValue", ResourceType = typeof(InvTransText))]
        public double CostValue { get { return _CostValueCent / 100d; } set { _CostValue = value; NotifyPropertyChanged("CostValue"); } }

        [Display(Name = "QtyPrice", ResourceType = typeof(InvTransText))]
        [Price]
        public double SalesPrice { get { return _Price; } }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "Currency", ResourceType = typeof(DCAccountText))]
        public string Currency
        {
            // Maps the stored currency index to its text through the Currencies app enum; there is
            // no setter, so the currency cannot be edited here.
            get { return AppEnums.Currencies.ToString((int)_Currency); }
        }

        [Display(Name = "QtyPriceCur", ResourceType = typeof(InvTransText))]
        [Price]
        public double SalesPriceCur { get { return _PriceCur; } }

        [Display(Name = "TotalCur", ResourceType = typeof(InvTransText))]
        public double TotalCur { get { return _AmountCur; } }

        [Display(Name = "DiscountPct", ResourceType = typeof(DCOrderText))]
        public double? DiscountPct { get { return ClientHelper.DoubleTestNull(_DiscountPct); } }

        [Display(Name = "Discount", ResourceType = typeof(DCOrderText))]
        public double? Discount { get { return _Discount == 0d ? default(double?) : (_PriceCur == 0d) ? _Discount : Math.Round((_Discount * _Price) / _PriceCur, 2); } }

        [Display(Name = "DiscountCur", ResourceType = typeof(InvTransText))]
        public double? DiscountCur { get { return (_Discount == 0d || _PriceCur == 0d) ? default(double?) : _Discount; } }

        [Display(Name = "EndDiscountPct", ResourceType = typeof(DCOrderText))]
        public double? EndDiscountPct { get { return ClientHelper.DoubleTestNull(_EndDiscountPct); } }

        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
        public int OrderNumber { get { return _OrderNumber; } set { _OrderNumber = value; NotifyPropertyChanged("OrderNumber"); } }

        [Display(Name = "InvoiceNumber", ResourceType = typeof(DCInvoiceText))]
        public int InvoiceNumber { get { return _InvoiceNumber; } set { _InvoiceNumber = value; NotifyPropertyChanged("InvoiceNumber"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalText))]
        public string Vat { get { return _Vat; } }

        [ForeignKey(ForeignKeyTable = typeof(InvWarehouse))]
        [Display(Name = "Warehouse", ResourceType = typeof(DCOrderText))]
        public string Warehouse { get { return _Warehouse; } set { _Warehouse = value; NotifyPropertyChanged("Warehouse"); } }

        [Display(Name = "WarehouseName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string WarehouseName { get { return ClientHelper.GetName(_CompanyId, typeof(InvWarehouse), _Warehouse); } }

        [Display(Name = "Location", ResourceType = typeof(DCOrderText))]
        public string Location { get { return _Location; } set { _Location = value; NotifyPropertyChanged("Location"); } }

        /// <summary>
        /// When no explicit text is stored, the loaded item's KeyName is shown instead, so clearing
        /// _Text reverts to the item name.
        /// </summary>
        [Display(Name = "Text", ResourceType = typeof(InvTransText))]
        public string Text { get { return _Text ?? itm?.KeyName; } set { _Text = value; NotifyPropertyChanged("Text"); } }

        [Display(Name = "StockUnit", ResourceType = typeof(InventoryText))]
        public string Unit
        {
            get
            {
                // Reads the unit from the cached item. A missing item gives null.
                var ki = itm;
                if (ki == null)
                    return null;
                // A concrete InvItem is read directly. Any other IdKey falls through to a lookup
                // by property name and a conversion to byte.
                var item = ki as InvItem;
                if (item != null)
                    return AppEnums.ItemUnit.ToString((int)item._Unit);
                var unit = Convert.ToByte(ClientHelper.GetProperty(ki, "Unit"));
                return AppEnums.ItemUnit.ToString((int)unit);
            }
        }

        /// <summary>
        /// Holds the last text assigned through UnitStr; while it is non-null it takes precedence
        /// over the stored unit when reading.
        /// </summary>
        public string _UnitStr;
        [Display(Name = "InvoiceUnit", ResourceType = typeof(InvTransText))]
        public string UnitStr
        {
            get
            {
                // Priority is the text last set, then the item's unit when _Unit is 0, then the
                // stored _Unit mapped through the ItemUnit enum.
                return _UnitStr ?? (_Unit == 0 ? Unit : AppEnums.ItemUnit.ToString((int)_Unit));
            }
            set
            {
                // The text is stored even when it is null, which clears the override so the getter
                // falls back to the stored and item units.
                _UnitStr = value;
                if (value == null)
                    return;

                // Non-null text is converted to its ItemUnit index so the stored unit follows the
                // edited text.
                _Unit = (ItemUnit)AppEnums.ItemUnit.IndexOf(value);
                NotifyPropertyChanged("UnitStr");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant1))]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1
        {
            get { return _Variant1; }
            set
            {
                // Assigning a key that KeyEqual reports as equal does nothing, so no redundant
                // change events are raised.
                if (ClientHelper.KeyEqual(_Variant1, value)) return;
                _Variant1 = value;
                NotifyPropertyChanged("Variant1");
                // The name and the combined Variant string are derived from this key, so they are
                // announced too for bound views to refresh. The same pattern repeats for Variant2
                // to Variant5.
                NotifyPropertyChanged("Variant1Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant2))]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        public string Variant2
        {
            get { return _Variant2; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant2, value)) return;
                _Variant2 = value;
                NotifyPropertyChanged("Variant2");
                NotifyPropertyChanged("Variant2Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant3))]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant3, value)) return;
                _Variant3 = value;
                NotifyPropertyChanged("Variant3");
                NotifyPropertyChanged("Variant3Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant4))]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant4, value)) return;
                _Variant4 = value;
                NotifyPropertyChanged("Variant4");
                NotifyPropertyChanged("Variant4Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvVariant5))]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant5, value)) return;
                _Variant5 = value;
                NotifyPropertyChanged("Variant5");
                NotifyPropertyChanged("Variant5Name");
                NotifyPropertyChanged("Variant");
            }
        }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant { get { return InvVariant.VariantStr(this); } set { InvVariant.SetMultiVariant(this, value); } }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string VariantName { get { return InvVariant.VariantNameStr(this); } }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name { get { return ClientHelper.GetName(_CompanyId, typeof(InvVariant1), _Variant1); } }

        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant2Name { get { return ClientHelper.GetName(_CompanyId, typeof(InvVariant2), _Variant2); } }

        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant3Name { get { return ClientHelper.GetName(_CompanyId, typeof(InvVariant3), _Variant3); } }

        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant4Name { get { return ClientHelper.GetName(_CompanyId, typeof(InvVariant4), _Variant4); } }

        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant5Name { get { return ClientHelper.GetName(_CompanyId, typeof(InvVariant5), _Variant5); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee { get { return _Employee; } set { _Employee = value; NotifyPropertyChanged("Employee"); } }

        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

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

        [Display(Name = "Dimension1Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension1Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLDimType1), _Dim1); } }
        [Display(Name = "Dimension2Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension2Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLDimType2), _Dim2); } }
        [Display(Name = "Dimension3Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension3Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLDimType3), _Dim3); } }
        [Display(Name = "Dimension4Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension4Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLDimType4), _Dim4); } }
        [Display(Name = "Dimension5Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension5Name { get { return ClientHelper.GetName(_CompanyId, typeof(GLDimType5), _Dim5); } }

        [Display(Name = "Subtotal", ResourceType = typeof(DCOrderText))]
        public bool SubTotal { get { return _Subtotal; } }

        [Display(Name = "CostRestated", ResourceType = typeof(InvTransText))]
        public bool CostRestated { get { return _CostRestated; } }

        /// <summary>
        /// True only when the row neither opts out of item updates nor is imported. The setter only
        /// writes _NoItemUpdate, so setting true on an imported row still reads false.
        /// </summary>
        [Display(Name = "StockUpdate", ResourceType = typeof(DCInvoiceText))]
        public bool StockUpdate { get { return (!_NoItemUpdate && !_Imported); } set { _NoItemUpdate = !value; NotifyPropertyChanged("StockUpdate"); } }

        [Display(Name = "Imported", ResourceType = typeof(DCInvoiceText))]
        public bool Imported { get { return _Imported; } set { _Imported = value; NotifyPropertyChanged("Imported"); } }

        [Display(Name = "CostPosted", ResourceType = typeof(InvTransText))]
        public bool CostPosted { get { return _CostPosted; } }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public int JournalPostedId { get { return _JournalPostedId; } }

        [Display(Name = "InvJournalPostedId", ResourceType = typeof(InvTransText))]
        public int InvJournalPostedId { get { return _InvJournalPostedId; } }

        [StringLength(20)]
        [Display(Name = "ReferenceNumber", ResourceType = typeof(DCOrderText))]
        public string ReferenceNumber { get { return _ReferenceNumber; } set { _ReferenceNumber = value; NotifyPropertyChanged("ReferenceNumber"); } }

        [Display(Name = "PartOfBOM", ResourceType = typeof(InvTransText))]
        public bool PartOfBOM { get { return _PartOfBOM; } }

        /// <summary>
        /// The setter narrows the value to byte, so only week numbers that fit in a byte are stored
        /// as given.
        /// </summary>
        [Display(Name = "Week", ResourceType = typeof(DCOrderText))]
        public int Week { get { return _Week; } set { _Week = (byte)value; NotifyPropertyChanged("Week"); } }

        [Display(Name = "DateOnOrder", ResourceType = typeof(InvTransText))]
        public DateTime? DateOnOrder
        {
            // Reads go through DateTestNull and writes through Util.Value, so the non-nullable
            // field and the nullable property are converted in both directions.
            get { return ClientHelper.DateTestNull(_DateOnOrder); }
            set
            {
                _DateOnOrder = Torlatec.Common.Utility.Util.Value(value);
                NotifyPropertyChanged("DateOnOrder");
            }
        }

        [Display(Name = "HasSeriaBatch", ResourceType = typeof(InvTransText))]
        public bool HasSeriaBatch { get { return _HasSeriaBatch; } }

        [Display(Name = "EAN")]
        public string EAN
        {
            get
            {
                // An EAN stored on the row wins over every lookup.
                if (_EAN != null) return _EAN;
                // When any of the five variant keys is set, the variant detail record is tried
                // next, keyed from this row by InvVariantDetail.CreateKey.
                if (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null)
                {
                    var r = ClientHelper.GetRecord(_CompanyId, typeof(InvVariantDetail), InvVariantDetail.CreateKey(this));
                    if (r != null)
                    {
                        var vrnt = r as InvVariantDetail;
                        // A typed InvVariantDetail is read directly; any other record is read
                        // through GetProperty by name.
                        var ean = vrnt != null ? vrnt._EAN : (string)ClientHelper.GetProperty(r, "EAN");
                        // A null variant EAN falls through to the item's EAN rather than ending
                        // the lookup.
                        if (ean != null)
                            return ean;
                    }
                }
                // Last resort: the item's own EAN, or null when no item record is loaded.
                var ki = itm;
                if (ki == null)
                    return null;
                var item = ki as InvItem;
                if (item != null)
                    return item._EAN;
                return (string)ClientHelper.GetProperty(ki, "EAN");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvGroup))]
        [Display(Name = "Group", ResourceType = typeof(InventoryText))]
        public string Group
        {
            get
            {
                // Group, BrandGroup and CategoryGroup share one pattern: null without an item, a
                // direct field read for InvItem, else GetProperty converted to string.
                var ki = itm;
                if (ki == null)
                    return null;
                var item = ki as InvItem;
                if (item != null)
                    return item._Group;
                return Convert.ToString(ClientHelper.GetProperty(ki, "Group"));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(DebtorGroup))]
        [Display(Name = "DebtorGroup", ResourceType = typeof(InvTransText))]
        public string DebtorGroup
        {
            get
            {
                // Only Out rows with an account resolve a debtor group; every other case returns
                // null.
                if (_DCAccount != null && _MovementType == (byte)InvMovementType.Out)
                {
                    var dc = ClientHelper.GetRef(_CompanyId, typeof(Debtor), _DCAccount) as Debtor;
                    // A lookup that does not return a Debtor gives null through the
                    // null-conditional.
                    return dc?._Group;
                }
                return null;
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(CreditorGroup))]
        [Display(Name = "CreditorGroup", ResourceType = typeof(InvTransText))]
        public string CreditorGroup
        {
            get
            {
                // Mirror of DebtorGroup: only In rows with an account look up the creditor and its
                // group.
                if (_DCAccount != null && _MovementType == (byte)InvMovementType.In)
                {
                    var dc = ClientHelper.GetRef(_CompanyId, typeof(Creditor), _DCAccount) as Creditor;
                    return dc?._Group;
                }
                return null;
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvBrandGroup))]
        [Display(Name = "BrandGroup", ResourceType = typeof(InventoryText))]
        public string BrandGroup
        {
            get
            {
                var ki = itm;
                if (ki == null)
                    return null;
                var item = ki as InvItem;
                if (item != null)
                    return item._BrandGroup;
                return Convert.ToString(ClientHelper.GetProperty(ki, "BrandGroup"));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvCategoryGroup))]
        [Display(Name = "CategoryGroup", ResourceType = typeof(InventoryText))]
        public string CategoryGroup
        {
            get
            {
                var ki = itm;
                if (ki == null)
                    return null;
                var item = ki as InvItem;
                if (item != null)
                    return item._CategoryGroup;
                return Convert.ToString(ClientHelper.GetProperty(ki, "CategoryGroup"));
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectTransClientText))]
        public string Project { get { return _Project; } }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Project), _Project); } }

        [ForeignKey(ForeignKeyTable = typeof(ProjectTask))]
        [Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]
        public string Task { get { return _Task; } }

        [ForeignKey(ForeignKeyTable = typeof(PrWorkSpace))]
        [Display(Name = "WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace { get { return _WorkSpace; } set { if (ClientHelper.KeyEqual(_WorkSpace, value)) return; _WorkSpace = value; NotifyPropertyChanged("WorkSpace"); } }

        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PrCategory { get { return _PrCategory; } set { if (ClientHelper.KeyEqual(_PrCategory, value)) return; _PrCategory = value; NotifyPropertyChanged("PrCategory"); } }

        /// <summary>
        /// Cache for the item record behind itm. Any code that sets _itm directly bypasses the
        /// reset done in the Item setter.
        /// </summary>
        public IdKey _itm;
        /// <summary>
        /// The item record is loaded on first use and kept in _itm until Item is set.
        /// ItemName, Text, Unit, EAN, Group, BrandGroup, CategoryGroup, Decimals and
        /// StandardVariant all read it.
        /// </summary>
        protected internal IdKey itm { get { return _itm ?? (_itm = ClientHelper.GetRefForceLoad(_CompanyId, typeof(InvItem), _Item)); } }

        [Display(Name = "UrlLink", ResourceType = typeof(InventoryText))]
        public string UrlLink { get { return _WWWGuid == Guid.Empty ? null : "https://web.docs.example/document/ViewAttachment?" + _WWWGuid.ToString(); } }
        [Display(Name = "PhotoLink", ResourceType = typeof(InventoryText))]
        public string PhotoLink { get { return _PhotoGuid == Guid.Empty ? null : "https://web.docs.example/document/ViewAttachment?" + _PhotoGuid.ToString(); } }
        [Display(Name = "AttachmentLink", ResourceType = typeof(InventoryText))]
        public string InvoiceLink { get { return _InvoiceGuid == Guid.Empty ? null : "https://web.docs.example/document/ViewAttachment?" + _InvoiceGuid.ToString(); } }

        public int Decimals
        {
            get
            {
                // Without an item the default is 2 decimals. A typed InvItem gives its field, and
                // other records are read by name and converted to byte.
                var ki = itm;
                if (ki == null)
                    return 2;
                var item = ki as InvItem;
                if (item != null)
                    return item._Decimals;
                return Convert.ToByte(ClientHelper.GetProperty(ki, "Decimals"));
            }
        }

        #region Reporting properties
        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(InvItem), _Item); } }
        /// <summary>
        /// The debtor is resolved for Out and Cost rows or when __DCType() reports a debtor
        /// account; any other row returns null.
        /// </summary>
        [Reporting]
        public DebtorClient Debtor { get { return (_MovementType == (byte)InvMovementType.Out || _MovementType == (byte)InvMovementType.Cost || __DCType() == (int)InvAccountType.Debtor) ? ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _DCAccount) : null; } }
        /// <summary>
        /// The creditor is resolved for In rows or when __DCType() reports a creditor account, so
        /// at most one of the two links is normally filled for a movement type.
        /// </summary>
        [Reporting]
        public CreditorClient Creditor { get { return (_MovementType == (byte)InvMovementType.In || __DCType() == (int)InvAccountType.Creditor) ? ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Creditor), _DCAccount) : null; } }
        [Reporting]
        public GLVatClient VatCode { get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat); } }
        [Reporting]
        public EmployeeClient RefEmployee { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Reporting]
        public InvVariantDetailClient VariantDetail
        {
            get
            {
                // With any variant key set, the detail record is fetched using the same CreateKey
                // as EAN.
                if (_Variant1 != null || _Variant2 != null || _Variant3 != null || _Variant4 != null || _Variant5 != null)
                    return ClientHelper.GetRecordClient<InvVariantDetailClient>(_CompanyId, typeof(InvVariantDetail), InvVariantDetail.CreateKey(this));
                // With no variant, ClientHelper.ReturnEmptyRecord decides between an empty detail
                // row and null.
                if (ClientHelper.ReturnEmptyRecord)
                    return (ClientHelper.GetEmptyRow<InvVariantDetailClient>(_CompanyId, typeof(InvVariantDetail)));
                return null;
            }
        }

        [Reporting]
        public InvStandardVariantClient StandardVariant
        {
            get
            {
                var ki = itm;
                if (ki == null)
                    return null;
                var item = ki as InvItem;
                if (item != null)
                    return ClientHelper.GetRefClient<InvStandardVariantClient>(_CompanyId, typeof(InvStandardVariant), item._StandardVariant);
                // When the item is not a concrete InvItem, its standard variant key is read by
                // name and converted to a 16-bit integer before the lookup.
                var sv = Convert.ToInt16(ClientHelper.GetProperty(ki, "StandardVariant"));
                return ClientHelper.GetRefClient<InvStandardVariantClient>(_CompanyId, typeof(InvStandardVariant), sv);
            }
        }

        [Reporting]
        public InvWarehouseClient WarehouseRef { get { return ClientHelper.GetRefClient<InvWarehouseClient>(_CompanyId, typeof(InvWarehouse), _Warehouse); } }
        /// <summary>
        /// Locations are looked up by the warehouse and location pair, not by location alone.
        /// </summary>
        [Reporting]
        public InvLocationClient LocationRef { get { return InvLocationClient.Lookup(_CompanyId, _Warehouse, _Location); } }
        [Reporting]
        public ProjectClient RefProject { get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Project), _Project); } }

        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // The task is found through its project, so a missing project yields null even
                // when _Task is set.
                var proj = ClientHelper.GetRef(_CompanyId, typeof(Project), _Project);
                if (proj == null)
                    return null;
                var projC = proj as Project;
                // A typed Project searches its own tasks; otherwise GetServerRef resolves the task
                // from the project reference.
                if (projC != null)
                    return projC.FindTask(_Task);
                return ClientHelper.GetServerRef<ProjectTaskClient>(proj, typeof(ProjectTask), _Task);
            }
        }
        [Reporting]
        public PrWorkSpaceClient WorkSpaceRef { get { return ClientHelper.GetRefClient<PrWorkSpaceClient>(_CompanyId, typeof(PrWorkSpace), _WorkSpace); } }
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(_CompanyId, typeof(PrCategory), _PrCategory); } }

        /// <summary>
        /// Exposes the invoice serial or batch list from the base class as a read-only sequence.
        /// </summary>
        public IEnumerable<InvSerieBatchClient> SerieBatches { get { return InvoiceSerieBatchLst; } }

        #region Dimensions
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
        #endregion

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // Handlers are invoked only when at least one is attached; the event carries just the
            // property name.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

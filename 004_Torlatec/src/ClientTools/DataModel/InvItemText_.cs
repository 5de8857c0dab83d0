/*
 * Defines the client-side view of item name texts: records that give an item, per name group and
 * up to five variants, its own number, description, note and EAN. InvItemTextClient and
 * InvItemNameGroupClient wrap the base data records in properties that raise PropertyChanged when
 * set, so bound controls refresh. Read-only names and references are looked up through
 * ClientHelper by CompanyId on each read and are marked NoSQL or Reporting. Each Display attribute
 * points at a static label class whose property of the same name returns a localized caption.
 * InvItemTextSort orders text records by their composite key, and the two cache filters hide items
 * flagged as hidden in sales or in purchase.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using System.Windows.Controls;
using Torlatec.DataModel;
using System.Collections;
using Torlatec.Common.Utility;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Orders InvItemTextClient records by name group, then item, then variants 1 to 5, reading the
    /// backing fields rather than the properties, so the Text fallback and lookups play no part.
    /// </summary>
    public class InvItemTextSort : System.Collections.IComparer
    {
        /// <summary>
        /// Both arguments must be InvItemTextClient; any other type throws InvalidCastException on
        /// the cast, and a null argument throws NullReferenceException when its fields are read.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            InvItemTextClient x = (InvItemTextClient)_x;
            InvItemTextClient y = (InvItemTextClient)_y;
            // string.Compare sorts a null key before any non-null one and compares by text, not by
            // number: items "100" and "20" in the same group give a negative result, so "100"
            // sorts first.
            int res = string.Compare(x._ItemNameGroup, y._ItemNameGroup);
            if (res != 0)
                return res;
            // Each later key is reached only when every earlier key compared equal; the first
            // non-zero result decides the order.
            res = string.Compare(x._Item, y._Item);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant1, y._Variant1);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant2, y._Variant2);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant3, y._Variant3);
            if (res != 0)
                return res;
            res = string.Compare(x._Variant4, y._Variant4);
            if (res != 0)
                return res;
            // The last variant's result is returned directly, so zero means all seven key fields
            // compared equal.
            return string.Compare(x._Variant5, y._Variant5);
        }
    }
    /// <summary>
    /// Caption source for Display attributes that name this type as ResourceType; a property here
    /// must be named exactly as the attribute's Name. Each getter calls Localization.lookup on
    /// every read, so captions follow the language active at that moment. Several keys differ from
    /// the property name: Item reads "ItemNumber", Number reads "ClientItemNumber" and Text reads
    /// "Description".
    /// </summary>
    public class InvItemAccountNameText
    {
        public static string Item { get { return Torlatec.ClientTools.Localization.lookup("ItemNumber"); } }
        public static string ItemName { get { return Torlatec.ClientTools.Localization.lookup("ItemName"); } }
        public static string AccountName { get { return Torlatec.ClientTools.Localization.lookup("AccountName"); } }
        public static string Number { get { return Torlatec.ClientTools.Localization.lookup("ClientItemNumber"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Text { get { return Torlatec.ClientTools.Localization.lookup("Description"); } }
        public static string Note { get { return Torlatec.ClientTools.Localization.lookup("Note"); } }
        public static string ItemNameGroup { get { return Torlatec.ClientTools.Localization.lookup("ItemNameGroup"); } }
        public static string Language { get { return Torlatec.ClientTools.Localization.lookup("Language"); } }
    }

    /// <summary>
    /// Bindable name group record whose Name is its key; ItemNames holds the texts that belong to
    /// the group.
    /// </summary>
    [ClientTable(LabelKey = "ItemNameGroup")]
    public class InvItemNameGroupClient : Torlatec.DataModel.InvItemNameGroup, INotifyPropertyChanged
    {
        /// <summary>
        /// The setter always assigns and raises PropertyChanged, even when the new name equals the
        /// old one.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(InvPriceListClientText)), Key()]
        [Required()]
        public new string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }
        /// <summary>
        /// The base record stores the language as a Torlatec.Common.Language value; this property
        /// shows and accepts it as the text that AppEnums.Language holds for that value.
        /// </summary>
        [AppEnum(EnumName = "Language")]
        [Display(Name = "Language", ResourceType = typeof(InvItemAccountNameText))]
        public string Language
        {
            get
            {
                // Casts the stored language to its integer and asks AppEnums.Language for the
                // matching name, so the UI sees text rather than a number.
                return AppEnums.Language.ToString((int)_Language);
            }
            set
            {
                // A null value leaves the stored language as it is and raises no notification, so
                // clearing the field in the UI does not reset it.
                if (value == null)
                    return;
                // Turns the given name back into the enum through its position in
                // AppEnums.Language, the reverse of the getter's mapping.
                _Language = (Torlatec.Common.Language)AppEnums.Language.IndexOf(value);
                NotifyPropertyChanged("Language");
            }
        }

        /// <summary>
        /// Plain auto-property: assigning it raises no PropertyChanged, so a bound view does not
        /// see a replaced collection unless it is re-read.
        /// </summary>
        public IEnumerable<InvItemTextClient> ItemNames { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with this record as sender; when no handler is attached it does
        /// nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Bindable item text record; ItemNameGroup, Item and Variant1 to Variant5 are marked Key, so
    /// together they identify a record, matching the fields InvItemTextSort compares.
    /// </summary>
    [ClientTable(LabelKey = "ItemName")]
    public class InvItemTextClient : Torlatec.DataModel.InvItemText, INotifyPropertyChanged, IVariant
    {
        #region Properties
        /// <summary>
        /// Key part and foreign key to InvItemNameGroup; Master resolves the group record from this
        /// value.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvItemNameGroup))]
        [Key()]
        [Display(Name = "ItemNameGroup", ResourceType = typeof(InvItemAccountNameText))]
        public new string ItemNameGroup
        {
            get
            {
                return _ItemNameGroup;
            }
            set
            {
                _ItemNameGroup = value;
                NotifyPropertyChanged("ItemNameGroup");
            }
        }

        /// <summary>
        /// Besides Item, the setter raises a notification for ItemName, because that name is looked
        /// up from _Item and would otherwise stay stale in the UI.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Display(Name = "Item", ResourceType = typeof(InvItemAccountNameText))]
        [Key()]
        [Required()]
        public new string Item
        {
            get
            {
                return _Item;
            }
            set
            {
                _Item = value;
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("ItemName");
            }
        }

        /// <summary>
        /// StringLength limits the value to 40 characters when validated; the setter itself stores
        /// any length.
        /// </summary>
        [StringLength(40)]
        [Display(Name = "Number", ResourceType = typeof(InvItemAccountNameText))]
        public new string Number
        {
            get
            {
                return _Number;
            }
            set
            {
                _Number = value;
                NotifyPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Free description of the item, limited to 1000 characters when validated.
        /// </summary>
        [StringLength(1000)]
        [Display(Name = "Text", ResourceType = typeof(InvItemAccountNameText))]
        public new string Text
        {
            get
            {
                // When no text is stored the item's own name is shown, while _Text stays null; an
                // empty string is returned as it is and does not fall back.
                return _Text ?? ItemName;
            }
            set
            {
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Longer note, limited to 4000 characters when validated; it has no fallback.
        /// </summary>
        [StringLength(4000)]
        [Display(Name = "Note", ResourceType = typeof(InvItemAccountNameText))]
        public new string Note
        {
            get
            {
                return _Note;
            }
            set
            {
                _Note = value;
                NotifyPropertyChanged("Note");
            }
        }


        /// <summary>
        /// Caption comes from InventoryText.EANnumber, not from InvItemAccountNameText; the value
        /// is limited to 20 characters when validated.
        /// </summary>
        [StringLength(20)]
        [Display(Name = "EANnumber", ResourceType = typeof(InventoryText))]
        public new string EAN
        {
            get
            {
                return _EAN;
            }
            set
            {
                _EAN = value;
                NotifyPropertyChanged("EAN");
            }
        }

        /// <summary>
        /// NoSQL marks this as a computed value; it has no setter and is looked up by CompanyId and
        /// _Item on every read.
        /// </summary>
        [Display(Name = "ItemName", ResourceType = typeof(InvItemAccountNameText))]
        [NoSQL]
        public new String ItemName
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
            }
        }

        /// <summary>
        /// Variant setters also raise "Variant", since the combined variant string is rebuilt from
        /// all five fields on each read.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant1))]
        [Key()]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public new string Variant1
        {
            get
            {
                return _Variant1;
            }
            // Unlike Variant3 to Variant5, the setters for Variant1 and Variant2 have no KeyEqual
            // check, so they assign and notify even when the key is unchanged.
            set
            {
                _Variant1 = value;
                NotifyPropertyChanged("Variant1");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant2))]
        [Key()]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        public new string Variant2
        {
            get
            {
                return _Variant2;
            }
            set
            {
                _Variant2 = value;
                NotifyPropertyChanged("Variant2");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant3))]
        [Key()]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        public new string Variant3
        {
            get
            {
                return _Variant3;
            }
            set
            {
                // ClientHelper.KeyEqual decides whether the value changed; when it reports equal,
                // the field is left alone and no notifications are raised.
                if (ClientHelper.KeyEqual(_Variant3, value))
                    return;
                _Variant3 = value;
                NotifyPropertyChanged("Variant3");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant4))]
        [Key()]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        public new string Variant4
        {
            get
            {
                return _Variant4;
            }
            set
            {
                // Same change check as Variant3, applied to the fourth variant.
                if (ClientHelper.KeyEqual(_Variant4, value))
                    return;
                _Variant4 = value;
                NotifyPropertyChanged("Variant4");
                NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant5))]
        [Key()]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        public new string Variant5
        {
            get
            {
                return _Variant5;
            }
            set
            {
                // Same change check as Variant3, applied to the fifth variant.
                if (ClientHelper.KeyEqual(_Variant5, value))
                    return;
                _Variant5 = value;
                NotifyPropertyChanged("Variant5");
                NotifyPropertyChanged("Variant");
            }
        }

        /// <summary>
        /// Combined view of the five variant fields, passed to InvVariant as this record through
        /// the IVariant interface it implements.
        /// </summary>
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public new String Variant
        {
            get
            {
                // Built fresh from the current variant fields on every read; nothing is cached.
                return Torlatec.DataModel.InvVariant.VariantStr(this);
            }
            set
            {
                // The whole value is handed to InvVariant.SetMultiVariant with this record; the
                // setter raises no notification of its own.
                Torlatec.DataModel.InvVariant.SetMultiVariant(this, value);
            }
        }

        /// <summary>
        /// Names of the chosen variants as built by InvVariant.VariantNameStr from this record,
        /// recomputed on each read.
        /// </summary>
        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public new String VariantName
        {
            get
            {
                return Torlatec.DataModel.InvVariant.VariantNameStr(this);
            }
        }

        /// <summary>
        /// Each VariantNName property looks up the name of the matching variant key for this
        /// record's company; each read is a new lookup.
        /// </summary>
        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvVariant1), _Variant1);
            }
        }

        /// <summary>
        /// Lookup of the name for _Variant2 in the InvVariant2 table.
        /// </summary>
        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant2Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvVariant2), _Variant2);
            }
        }

        /// <summary>
        /// Lookup of the name for _Variant3 in the InvVariant3 table.
        /// </summary>
        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant3Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvVariant3), _Variant3);
            }
        }

        /// <summary>
        /// Lookup of the name for _Variant4 in the InvVariant4 table.
        /// </summary>
        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant4Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvVariant4), _Variant4);
            }
        }

        /// <summary>
        /// Lookup of the name for _Variant5 in the InvVariant5 table.
        /// </summary>
        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant5Name
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvVariant5), _Variant5);
            }
        }
        /// <summary>
        /// For reports: the full item record that _Item points to, resolved by CompanyId each time
        /// it is read.
        /// </summary>
        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }

        /// <summary>
        /// For reports: the name group record that _ItemNameGroup points to, returned as the
        /// bindable InvItemNameGroupClient.
        /// </summary>
        [Reporting]
        public InvItemNameGroupClient Master { get { return ClientHelper.GetRefClient<InvItemNameGroupClient>(CompanyId, typeof(Torlatec.DataModel.InvItemNameGroup), _ItemNameGroup); } }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with this record as sender; setters call it once per affected
        /// property name, so one change can raise several events.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the record itself; JsonIgnore keeps Newtonsoft.Json from following it, which
        /// with default settings would fail on the self-reference.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// For reports: the company record for CompanyId, taken from Global.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Captions for inventory fields, used as ResourceType by Display attributes such as the EAN
    /// field above; as with the other label classes, each read performs a new lookup.
    /// </summary>
    public class InventoryText
    {
        public static string Item { get { return Localization.lookup("ItemNumber"); } }
        public static string Number { get { return Localization.lookup("Number"); } }
        public static string Name { get { return Localization.lookup("ItemName"); } }
        public static string Group { get { return Localization.lookup("Group"); } }
        public static string ItemType { get { return Localization.lookup("ItemType"); } }
        public static string CostPrice { get { return Localization.lookup("CostPrice"); } }
        public static string SalesPrice1 { get { return Localization.lookup("SalesPrice1"); } }
        public static string SalesPrice2 { get { return Localization.lookup("SalesPrice2"); } }
        public static string SalesPrice3 { get { return Localization.lookup("SalesPrice3"); } }
        /// <summary>
        /// Built by appending a number to the looked-up caption: if "CurrencyCode" gives
        /// "Currency", this returns "Currency 1".
        /// </summary>
        public static string Currency1 { get { return Localization.lookup("CurrencyCode") + " 1"; } }
        public static string Currency2 { get { return Localization.lookup("CurrencyCode") + " 2"; } }
        public static string Currency3 { get { return Localization.lookup("CurrencyCode") + " 3"; } }
        public static string PurchasePrice { get { return Localization.lookup("PurchasePrice"); } }
        /// <summary>
        /// Joins two looked-up words with a space, the currency caption followed by the caption for
        /// "Purchase".
        /// </summary>
        public static string PurchaseCurrency { get { return Localization.lookup("CurrencyCode") + " " + Localization.lookup("Purchase"); } }
        public static string ItemLocation { get { return Localization.lookup("ItemLocation"); } }
        public static string CreditorName { get { return Localization.lookup("CreditorName"); } }
        public static string Unit { get { return Localization.lookup("Unit"); } }
        public static string StockUnit { get { return Localization.lookup("StockUnit"); } }
        public static string Cartons { get { return Localization.lookup("Cartons"); } }
        public static string Decimals { get { return Localization.lookup("Decimals"); } }
        public static string InStock { get { return Localization.lookup("InStock"); } }
        public static string CostValue { get { return Localization.lookup("CostValue"); } }
        public static string CostModel { get { return Localization.lookup("CostModel"); } }
        public static string AverageCost { get { return Localization.lookup("AverageCost"); } }
        public static string UseStorage { get { return Localization.lookup("UseStorage"); } }
        public static string UseVariants { get { return Localization.lookup("UseVariants"); } }
        public static string MandatoryVariant { get { return Localization.lookup("MandatoryVariant"); } }
        public static string StandardVariant { get { return Localization.lookup("StandardVariant"); } }
        public static string UseSerialBatch { get { return Localization.lookup("SerialBatchNumbers"); } }
        public static string MandatorySeriaBatch { get { return Localization.lookup("MandatorySeriaBatch"); } }
        public static string MandatoryMarking { get { return Localization.lookup("MandatoryMarking"); } }
        public static string Weight { get { return Localization.lookup("Weight"); } }
        public static string Volume { get { return Localization.lookup("Volume"); } }
        public static string MinStockLevel { get { return Localization.lookup("MinStockLevel"); } }
        public static string MaxStockLevel { get { return Localization.lookup("MaxStockLevel"); } }
        public static string PurchaseQty { get { return Localization.lookup("PurchaseQty"); } }
        public static string SalesQty { get { return Localization.lookup("DefaultSalesQty"); } }
        /// <summary>
        /// Caption key differs from the property name: PurchaseAccount reads "Vendor".
        /// </summary>
        public static string PurchaseAccount { get { return Localization.lookup("Vendor"); } }
        public static string ProjectCategory { get { return Localization.lookup("ProjectCategory"); } }
        public static string PayrollCategory { get { return Localization.lookup("PayrollCategory"); } }
        public static string Language { get { return Localization.lookup("Language"); } }
        public static string Text { get { return Localization.lookup("Text"); } }
        public static string EANnumber { get { return Localization.lookup("EANnumber"); } }
        public static string Blocked { get { return Localization.lookup("Blocked"); } }
        public static string ItemGroupName { get { return Localization.lookup("ItemGroupName"); } }
        public static string TariffNumber { get { return Localization.lookup("TariffNumber"); } }
        public static string CountryOfOrigin { get { return Localization.lookup("CountryOfOrigin"); } }
        public static string GiveEndDiscount { get { return Localization.lookup("GiveEndDiscount"); } }
        public static string BOMCostOfLines { get { return Localization.lookup("BOMCostOfLines"); } }
        public static string ItemIncludedInBOM { get { return Localization.lookup("ItemIncludedInBOM"); } }
        public static string AlternativeItem { get { return Localization.lookup("AlternativeItem"); } }
        public static string UseAlternative { get { return Localization.lookup("UseAlternative"); } }
        public static string Purchaser { get { return Localization.lookup("Purchaser"); } }

        /// <summary>
        /// Appends the second lookup in brackets: with "In stock" and "Financial" the caption is
        /// "In stock (Financial)"; InStockFys does the same with "Physical".
        /// </summary>
        public static string InStockFin { get { return Localization.lookup("InStock") + " (" + Localization.lookup("Financial") + ")"; } }
        public static string InStockFys { get { return Localization.lookup("InStock") + " (" + Localization.lookup("Physical") + ")"; } }
        public static string Reserved { get { return Localization.lookup("Reserved"); } }
        public static string Ordered { get { return Localization.lookup("Ordered"); } }
        public static string Available { get { return Localization.lookup("Available"); } }
        public static string AvailableForReservation { get { return Localization.lookup("AvailableForReservation"); } }
        public static string DiscountGroup { get { return Localization.lookup("DiscountGroup"); } }
        public static string BrandGroup { get { return Localization.lookup("Brand"); } }
        public static string CategoryGroup { get { return Localization.lookup("Category"); } }
        public static string HideInSales { get { return Localization.lookup("HideInSales"); } }
        public static string HideInPurchase { get { return Localization.lookup("HideInPurchase"); } }
        public static string Added { get { return Localization.lookup("Added"); } }
        public static string DutyGroup { get { return Localization.lookup("DutyGroup"); } }
        public static string UnitConversion { get { return Localization.lookup("UnitConversion"); } }
        public static string SalesUnit { get { return Localization.lookup("SalesUnit"); } }
        public static string PurchaseUnit { get { return Localization.lookup("PurchaseUnit"); } }
        /// <summary>
        /// Two captions joined by a space, "Inventory" then "Vendor", to tell this field apart from
        /// PurchaseAccount.
        /// </summary>
        public static string InvPurchaseAccount { get { return Localization.lookup("Inventory") + " " + Localization.lookup("Vendor"); } }

        public static string PurchaseMin { get { return Localization.lookup("PurchaseMin"); } }
        public static string DeliveryTime { get { return Localization.lookup("DeliveryTime"); } }
        public static string Photo { get { return Localization.lookup("Photo"); } }
        public static string Image { get { return Localization.lookup("Image"); } }
        public static string Level { get { return Localization.lookup("Level"); } }
        public static string PhotoBuffer { get { return Localization.lookup("Photo") + " " + Localization.lookup("Buffer"); } }
        public static string PhotoUrl { get { return Localization.lookup("Photo") + " " + Localization.lookup("Url"); } }
        public static string Url { get { return Localization.lookup("Url"); } }
        /// <summary>
        /// Caption key differs from the property name: IntraUnit reads "AdditionalUnits".
        /// </summary>
        public static string IntraUnit { get { return Localization.lookup("AdditionalUnits"); } }
        /// <summary>
        /// "NameOBJ" is used as a format template with the discount group caption as argument {0};
        /// if the looked-up template referred to any further argument, string.Format would throw
        /// FormatException.
        /// </summary>
        public static string ItemDiscountGroupName { get { return string.Format(Localization.lookup("NameOBJ"), Localization.lookup("DiscountGroup")); } }
        public static string PhotoLink { get { return Localization.lookup("PhotoLink"); } }
        public static string UrlLink { get { return Localization.lookup("UrlLink"); } }
        public static string Attachment { get { return Localization.lookup("Attachment"); } }
        public static string AttachmentLink { get { return Localization.lookup("AttachmentLink"); } }
        public static string ImageReport { get { return Localization.lookup("ImageReport"); } }
    }

    /// <summary>
    /// Cache view of InvItem records that drops items flagged as hidden in sales.
    /// </summary>
    public class InvItemSalesCacheFilter : SQLCacheFilter
    {
        /// <summary>
        /// Names InvItem as the record type this filter works on.
        /// </summary>
        public static Type CacheType { get { return typeof(Torlatec.DataModel.InvItem); } }

        public InvItemSalesCacheFilter(SQLCache cache) : base(cache) { }

        /// <summary>
        /// Each record must be an InvItem, or the cast throws; a record passes only when
        /// _HideInSales is false.
        /// </summary>
        public override bool IsValid(object rec)
        {
            return !((InvItem)rec)._HideInSales;
        }
    }

    /// <summary>
    /// Same as the sales filter but tests _HideInPurchase; this class has no CacheType property.
    /// </summary>
    public class InvItemPurchaseCacheFilter : SQLCacheFilter
    {
        public InvItemPurchaseCacheFilter(SQLCache cache) : base(cache) { }

        /// <summary>
        /// A record passes only when _HideInPurchase is false; any record that is not an InvItem
        /// makes the cast throw.
        /// </summary>
        public override bool IsValid(object rec)
        {
            return !((InvItem)rec)._HideInPurchase;
        }
    }
}

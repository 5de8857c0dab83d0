/*
 * Presents purchase account rows, which pair a creditor account with an item and carry an EAN,
 * purchase quantity, price and currency. InvPurchaseAccountSort orders these rows by item and then
 * by purchase account. InvPurchaseAccountText supplies captions looked up by key on each read.
 * InvPurchaseAccountClient wraps the base row for binding: its setters write the underscore fields
 * and raise PropertyChanged. When a key changes, they also raise Name or ItemName, because those
 * names are computed from the keys on each read.
 */
using System.Collections;
using System.Collections.Generic;
using Torlatec.DataModel;
using Torlatec.ClientTools.Controls;
using Torlatec.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Localization = Torlatec.ClientTools.Localization;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Both arguments are cast to InvPurchaseAccount, so any other object type throws
    /// InvalidCastException.
    /// </summary>
    public class InvPurchaseAccountSort : IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (InvPurchaseAccount)_x; var y = (InvPurchaseAccount)_y;
            // Item decides first. Items A1 and B2 sort by item no matter what their accounts are,
            // while two rows for A1 fall through to the account comparison. string.Compare ranks a
            // null key before any non-null one.
            int value = string.Compare(x._Item, y._Item);
            if (value != 0)
                return value;
            return string.Compare(x._PurchaseAccount, y._PurchaseAccount);
        }
    }

    /// <summary>
    /// Each caption is looked up through Localization.lookup on every read, not stored. Several
    /// property names differ from their keys: Item uses ItemNumber, Number uses ClientItemNumber
    /// and Text uses Description.
    /// </summary>
    public class InvPurchaseAccountText
    {
        public static string Item { get { return Localization.lookup("ItemNumber"); } }
        public static string ItemName { get { return Localization.lookup("ItemName"); } }
        public static string AccountName { get { return Localization.lookup("AccountName"); } }
        public static string Number { get { return Localization.lookup("ClientItemNumber"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Text { get { return Localization.lookup("Description"); } }
        public static string ItemNameGroup { get { return Localization.lookup("ItemNameGroup"); } }
        public static string Language { get { return Localization.lookup("Language"); } }
    }

    /// <summary>
    /// PurchaseAccount and Item are both marked Key and Required, so together they identify a row.
    /// </summary>
    [ClientTable(LabelKey = "PurchaseAccounts")]
    public class InvPurchaseAccountClient : InvPurchaseAccount, INotifyPropertyChanged
    {
        [ForeignKey(ForeignKeyTable = typeof(Creditor))]
        [Key]
        [Required]
        [Display(Name = "PurchaseAccount", ResourceType = typeof(InventoryText))]
        public string PurchaseAccount
        {
            get { return _PurchaseAccount; }
            // Also raises Name, because Name is computed from _PurchaseAccount.
            set { _PurchaseAccount = value; NotifyPropertyChanged("PurchaseAccount"); NotifyPropertyChanged("Name"); }
        }

        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(InvPurchaseAccountText))]
        public string Name { get { return ClientHelper.GetName(CompanyId, typeof(Creditor), _PurchaseAccount); } }

        [ForeignKey(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "Item", ResourceType = typeof(InvItemAccountNameText))]
        [Key]
        [Required]
        public string Item
        {
            get { return _Item; }
            // Raises ItemName as well, since ItemName is derived from _Item.
            set { _Item = value; NotifyPropertyChanged("Item"); NotifyPropertyChanged("ItemName"); }
        }

        [Display(Name = "ItemName", ResourceType = typeof(InvItemAccountNameText))]
        [NoSQL]
        public string ItemName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item); }
        }

        /// <summary>
        /// StringLength(20) declares a limit of 20 characters. The setter itself stores any value
        /// without checking its length.
        /// </summary>
        [StringLength(20)]
        [Display(Name = "EANnumber", ResourceType = typeof(InventoryText))]
        public string EAN
        {
            get { return _EAN; }
            set { _EAN = value; NotifyPropertyChanged("EAN"); }
        }

        [Display(Name = "PurchaseQty", ResourceType = typeof(InventoryText))]
        public double PurchaseQty
        {
            get { return _PurchaseQty; }
            set { _PurchaseQty = value; NotifyPropertyChanged("PurchaseQty"); }
        }

        [Price]
        [Display(Name = "PurchasePrice", ResourceType = typeof(InventoryText))]
        public double PurchasePrice
        {
            get { return _PurchasePrice; }
            set { _PurchasePrice = value; NotifyPropertyChanged("PurchasePrice"); }
        }

        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "PurchaseCurrency", ResourceType = typeof(InventoryText))]
        public string PurchaseCurrency
        {
            // The enum's int value is the index into the Currencies list, so the two must stay in
            // the same order.
            get { return AppEnums.Currencies.ToString((int)_PurchaseCurrency); }
            set
            {
                // A null value is ignored and keeps the current currency.
                if (value == null)
                    return;

                // The text is mapped to the enum by its position in the list. Every non-null value
                // is stored and notified without comparing it to the current one.
                _PurchaseCurrency = (Currencies)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("PurchaseCurrency");

            }
        }

        [Reporting]
        public InvItemClient InvItem
        {
            // Resolved from _Item on each read, for reporting.
            get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item); }
        }

        [Reporting]
        public CreditorClient Master { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _PurchaseAccount); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself. JsonIgnore keeps serializers from following this self
        /// reference.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

/*
 * Wraps a creditor group record from the shared data model so client code can bind to it. Each
 * public property reads or writes one base field and then raises PropertyChanged under the
 * property's own name. The Display, StringLength, Required, Key and ForeignKey attributes carry
 * label resources, length limits and the table each code refers to. Several property names differ
 * from the base fields they use: IsDefault uses _Default, the Purchase accounts and VAT codes use
 * the base's _RevenueAccount, _Vat and _VatOpr fields, and RevenueFollowDC turns an enum text into
 * a stored flag. These setters notify on every assignment, even when the value does not change.
 */
using Torlatec.Common;
using Torlatec.DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Marks the class as a client table whose label comes from the key "CreditorGroups".
    /// </summary>
    [ClientTable(LabelKey = "CreditorGroups")]
    public class CreditorGroupClient : Torlatec.DataModel.CreditorGroup, INotifyPropertyChanged
    {
        /// <summary>
        /// Group is the record key and is required; StringLength caps it at 10 characters, while
        /// the setter itself stores any value without trimming or checking.
        /// </summary>
        [Display(Name = "Group", ResourceType = typeof(DCGroupText)), StringLength(10), Required, Key]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; NotifyPropertyChanged("Group"); }
        }
        [Display(Name = "Name", ResourceType = typeof(DCGroupText)), StringLength(30)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }
        /// <summary>
        /// IsDefault is stored in the base field _Default, so code working on the base record must
        /// use that name, while listeners receive "IsDefault".
        /// </summary>
        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
        public bool IsDefault
        {
            get { return _Default; }
            set { _Default = value; NotifyPropertyChanged("IsDefault"); }
        }
        /// <summary>
        /// The price list code refers to the CreditorPriceList table and is optional, unlike
        /// SummeryAccount below, which is both a GLAccount reference and required.
        /// </summary>
        [Display(Name = "PriceList", ResourceType = typeof(InvPriceListClientText)), ForeignKey(ForeignKeyTable = typeof(CreditorPriceList))]
        public string PriceList
        {
            get { return _PriceList; }
            set { _PriceList = value; NotifyPropertyChanged("PriceList"); }
        }
        [Display(Name = "SummeryAccount", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount)), Required]
        public string SummeryAccount
        {
            get { return _SummeryAccount; }
            set { _SummeryAccount = value; NotifyPropertyChanged("SummeryAccount"); }
        }
        /// <summary>
        /// UseFirstIfBlank is a plain flag and is stored as assigned.
        /// </summary>
        [Display(Name = "UseFirstIfBlank", ResourceType = typeof(DCGroupText))]
        public bool UseFirstIfBlank
        {
            get { return _UseFirstIfBlank; }
            set { _UseFirstIfBlank = value; NotifyPropertyChanged("UseFirstIfBlank"); }
        }

        /// <summary>
        /// Exposes a stored boolean as a text from the FollowItemCreditor enum list; the
        /// Description key "ReceiptFollow" supplies the help text for the label.
        /// </summary>
        [Display(Name = "PurchasePosting", Description = "ReceiptFollow", ResourceType = typeof(DCGroupText)), AppEnum(EnumName = "FollowItemCreditor")]
        public string RevenueFollowDC
        {
            // The getter passes the stored flag to FollowItemCreditor.ToString, so only two
            // outcomes exist, whatever text was assigned.
            get { return AppEnums.FollowItemCreditor.ToString(_RevenueFollowDC); }
            set
            {
                // A null assignment is ignored entirely: the flag keeps its value and no change is
                // announced.
                if (value != null)
                {
                    // Only the entry at index 1 of FollowItemCreditor sets the flag; the entry at
                    // index 0, or any text whose index is not 1, clears it. For example, assigning
                    // the second list entry stores true and assigning the first stores false.
                    _RevenueFollowDC = AppEnums.FollowItemCreditor.IndexOf(value) == 1;
                    NotifyPropertyChanged("RevenueFollowDC");
                }
            }
        }
        /// <summary>
        /// The purchase account is stored in the base field _RevenueAccount, and PurchaseAccount1
        /// to PurchaseAccount4 below do the same with _RevenueAccount1 to _RevenueAccount4.
        /// Persisted data and other code therefore see these values under the revenue names.
        /// </summary>
        [Display(Name = "PurchaseAccount", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount)), Required]
        public string PurchaseAccount
        {
            get { return _RevenueAccount; }
            set { _RevenueAccount = value; NotifyPropertyChanged("PurchaseAccount"); }
        }
        [Display(Name = "PurchaseAccount1", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string PurchaseAccount1
        {
            get { return _RevenueAccount1; }
            set { _RevenueAccount1 = value; NotifyPropertyChanged("PurchaseAccount1"); }
        }
        [Display(Name = "PurchaseAccount2", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string PurchaseAccount2
        {
            get { return _RevenueAccount2; }
            set { _RevenueAccount2 = value; NotifyPropertyChanged("PurchaseAccount2"); }
        }
        [Display(Name = "PurchaseAccount3", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string PurchaseAccount3
        {
            get { return _RevenueAccount3; }
            set { _RevenueAccount3 = value; NotifyPropertyChanged("PurchaseAccount3"); }
        }
        [Display(Name = "PurchaseAccount4", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string PurchaseAccount4
        {
            get { return _RevenueAccount4; }
            set { _RevenueAccount4 = value; NotifyPropertyChanged("PurchaseAccount4"); }
        }
        [Display(Name = "EndDiscountAccount", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string EndDiscountAccount
        {
            get { return _EndDiscountAccount; }
            set { _EndDiscountAccount = value; NotifyPropertyChanged("EndDiscountAccount"); }
        }
        [Display(Name = "SettlementDiscountAccount", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string SettlementDiscountAccount
        {
            get { return _SettlementDiscountAccount; }
            set { _SettlementDiscountAccount = value; NotifyPropertyChanged("SettlementDiscountAccount"); }
        }
        /// <summary>
        /// The five purchase VAT codes map to the base's _Vat to _Vat4 fields and reference the
        /// GLVat table; none of them is required.
        /// </summary>
        [Display(Name = "PurchaseVat", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string PurchaseVat
        {
            get { return _Vat; }
            set
            {
                _Vat = value;
                NotifyPropertyChanged("PurchaseVat");
            }
        }
        [Display(Name = "PurchaseVat1", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string PurchaseVat1
        {
            get { return _Vat1; }
            set
            {
                _Vat1 = value;
                NotifyPropertyChanged("PurchaseVat1");
            }
        }
        [Display(Name = "PurchaseVat2", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string PurchaseVat2
        {
            get { return _Vat2; }
            set
            {
                _Vat2 = value;
                NotifyPropertyChanged("PurchaseVat2");
            }
        }
        [Display(Name = "PurchaseVat3", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string PurchaseVat3
        {
            get { return _Vat3; }
            set
            {
                _Vat3 = value;
                NotifyPropertyChanged("PurchaseVat3");
            }
        }
        [Display(Name = "PurchaseVat4", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string PurchaseVat4
        {
            get { return _Vat4; }
            set
            {
                _Vat4 = value;
                NotifyPropertyChanged("PurchaseVat4");
            }
        }
        /// <summary>
        /// The VAT operation codes map to _VatOpr to _VatOpr4 and reference the GLVatType table
        /// rather than GLVat.
        /// </summary>
        [Display(Name = "PurchaseVatOpr", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string PurchaseVatOpr
        {
            get { return _VatOpr; }
            set
            {
                _VatOpr = value;
                NotifyPropertyChanged("PurchaseVatOpr");
            }
        }
        [Display(Name = "PurchaseVatOpr1", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string PurchaseVatOpr1
        {
            get { return _VatOpr1; }
            set
            {
                _VatOpr1 = value;
                NotifyPropertyChanged("PurchaseVatOpr1");
            }
        }
        [Display(Name = "PurchaseVatOpr2", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string PurchaseVatOpr2
        {
            get { return _VatOpr2; }
            set
            {
                _VatOpr2 = value;
                NotifyPropertyChanged("PurchaseVatOpr2");
            }
        }
        [Display(Name = "PurchaseVatOpr3", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string PurchaseVatOpr3
        {
            get { return _VatOpr3; }
            set
            {
                _VatOpr3 = value;
                NotifyPropertyChanged("PurchaseVatOpr3");
            }
        }
        [Display(Name = "PurchaseVatOpr4", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        public string PurchaseVatOpr4
        {
            get { return _VatOpr4; }
            set
            {
                _VatOpr4 = value;
                NotifyPropertyChanged("PurchaseVatOpr4");
            }
        }
        /// <summary>
        /// AutoNumber refers to a NumberSerie record; the value is stored as given and is not
        /// checked against that table here.
        /// </summary>
        [Display(Name = "AutoNumber", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(NumberSerie))]
        public string AutoNumber
        {
            get { return _AutoNumber; }
            set { _AutoNumber = value; NotifyPropertyChanged("AutoNumber"); }
        }
        [Display(Name = "CompressPosting", ResourceType = typeof(DCGroupText))]
        public bool CompressPosting
        {
            get { return _CompressPosting; }
            set { _CompressPosting = value; NotifyPropertyChanged("CompressPosting"); }
        }
        /// <summary>
        /// LayoutGroup and ItemNameGroup take their labels from the account text resources rather
        /// than the group ones.
        /// </summary>
        [Display(Name = "LayoutGroup", ResourceType = typeof(DCAccountText)), ForeignKey(ForeignKeyTable = typeof(CreditorLayoutGroup))]
        public string LayoutGroup
        {
            get { return _LayoutGroup; }
            set { _LayoutGroup = value; NotifyPropertyChanged("LayoutGroup"); }
        }
        [Display(Name = "ItemNameGroup", ResourceType = typeof(DCAccountText)), ForeignKey(ForeignKeyTable = typeof(InvItemNameGroup))]
        public string ItemNameGroup
        {
            get { return _ItemNameGroup; }
            set { _ItemNameGroup = value; NotifyPropertyChanged("ItemNameGroup"); }
        }
        [Display(Name = "CurrencyAdjustment", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string CurrencyAdjustment
        {
            get { return _CurrencyAdjustment; }
            set { _CurrencyAdjustment = value; NotifyPropertyChanged("CurrencyAdjustment"); }
        }
        /// <summary>
        /// PaymentFee is a plain double with no range check, so negative or zero values are stored
        /// as assigned.
        /// </summary>
        [Display(Name = "PaymentFee", ResourceType = typeof(DCGroupText))]
        public double PaymentFee
        {
            get { return _PaymentFee; }
            set { _PaymentFee = value; NotifyPropertyChanged("PaymentFee"); }
        }
        [Display(Name = "MandatoryItem", ResourceType = typeof(DCGroupText))]
        public bool MandatoryItem
        {
            get { return _MandatoryItem; }
            set { _MandatoryItem = value; NotifyPropertyChanged("MandatoryItem"); }
        }
        [Display(Name = "ExemptDuty", ResourceType = typeof(DCGroupText))]
        public bool ExemptDuty
        {
            get { return _ExemptDuty; }
            set { _ExemptDuty = value; NotifyPropertyChanged("ExemptDuty"); }
        }
        [Display(Name = "DiscountAccount", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string DiscountAccount
        {
            get { return _DiscountAccount; }
            set { _DiscountAccount = value; NotifyPropertyChanged("DiscountAccount"); }
        }
        [Display(Name = "DiscountAccountOffset", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string DiscountAccountOffset
        {
            get { return _DiscountAccountOffset; }
            set { _DiscountAccountOffset = value; NotifyPropertyChanged("DiscountAccountOffset"); }
        }

        /// <summary>
        /// GroupAccounting is an auto-property with no base field and no change notification. It
        /// holds DCGroupPostingClient rows when some caller fills it and stays null otherwise.
        /// </summary>
        public IEnumerable<DCGroupPostingClient> GroupAccounting { get; set; }
        /// <summary>
        /// Raised by every setter above; with no subscribers, the setters only store their value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass the property name as a string literal, so renaming a property means
        /// updating its literal too, or bound views stop refreshing for it.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

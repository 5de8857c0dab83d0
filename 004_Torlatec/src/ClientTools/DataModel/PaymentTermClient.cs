/*
 * Defines localized captions for payment-term fields and a client payment term record that forms
 * can bind to. The record exposes the inherited PaymentTerm fields as properties that raise
 * PropertyChanged. Each setter writes its backing field and notifies with the property's own name.
 * Enum fields are shown as strings through the AppEnums index mapping, and the cash discount
 * method turns a stored boolean into one of two list entries. Attributes give each column its
 * label, length limits, the Payment key, and foreign keys to ledger accounts and debtors.
 */
using System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Attributes;

namespace Torlatec.ClientTools.DataModel
{
    public partial class PaymentText
    {
        public static string Payment => Torlatec.ClientTools.Localization.lookup("Payment");
        public static string Name => Torlatec.ClientTools.Localization.lookup("Name");
        public static string Account => Torlatec.ClientTools.Localization.lookup("LedgerAccount");

        public static string OffsetAccount => Torlatec.ClientTools.Localization.lookup("OffsetAccount");
        public static string Debtor => Torlatec.ClientTools.Localization.lookup("Debtor");
        public static string Percentage => Torlatec.ClientTools.Localization.lookup("Percentage");
        /// <summary>
        /// The two percentage captions are the Percentage text with a digit appended and no space,
        /// so a lookup returning Percentage gives Percentage1 and Percentage2.
        /// </summary>
        public static string Pct1 => Torlatec.ClientTools.Localization.lookup("Percentage") + "1";
        public static string Pct2 => Torlatec.ClientTools.Localization.lookup("Percentage") + "2";
        public static string RateFree => Torlatec.ClientTools.Localization.lookup("RateFree");
        public static string PaymentMethod => Torlatec.ClientTools.Localization.lookup("PaymentMethod");
        public static string Days => Torlatec.ClientTools.Localization.lookup("NumberOfDays");
        public static string DaysInterval => Torlatec.ClientTools.Localization.lookup("DaysInterval");
        public static string PartialPayment => Torlatec.ClientTools.Localization.lookup("PartialPayment");
        public static string FirstPartPct => Torlatec.ClientTools.Localization.lookup("FirstPartPct");
        public static string RemainingPartPct => Torlatec.ClientTools.Localization.lookup("RemainingPartPct");
        public static string IsDefault => Torlatec.ClientTools.Localization.lookup("Default");
        /// <summary>
        /// CashDiscountPct appends a space and a percent sign to the CashDiscount text.
        /// </summary>
        public static string CashDiscountPct => $"{Torlatec.ClientTools.Localization.lookup("CashDiscount")} %";
        /// <summary>
        /// Joins the CashDiscount text, a period, a space and the Days text. If the lookups return
        /// Cash discount and Days, this reads "Cash discount. Days".
        /// </summary>
        public static string CashDiscountDays => $"{Torlatec.ClientTools.Localization.lookup("CashDiscount")}. {Torlatec.ClientTools.Localization.lookup("Days")}";
        public static string CashDiscountMethod => Torlatec.ClientTools.Localization.lookup("CashDiscountMethod");
        public static string MonthEnding => Torlatec.ClientTools.Localization.lookup("MonthEnding");
        /// <summary>
        /// PostOnDC reads the MakeTwoTrans key and UseForCollection reads AddCollection, so these
        /// captions do not follow the property names.
        /// </summary>
        public static string PostOnDC => Torlatec.ClientTools.Localization.lookup("MakeTwoTrans");
        public static string ReverseVatOnCachdiscount => Torlatec.ClientTools.Localization.lookup("ReverseVatOnCachdiscount");
        public static string UseForCollection => Torlatec.ClientTools.Localization.lookup("AddCollection");
        public static string EndOfMonthCashDiscount => $"{Torlatec.ClientTools.Localization.lookup("MonthEnding")} {Torlatec.ClientTools.Localization.lookup("CashDiscount")}";
    }

    [ClientTable(LabelKey = "PaymentTerms")]
    public partial class PaymentTermClient : Torlatec.DataModel.PaymentTerm, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Payment is the only key. It is required and StringLength limits it to 10 characters,
        /// while Name below allows up to 100.
        /// </summary>
        [StringLength(10), Display(Name = "Payment", ResourceType = typeof(PaymentText)), Key, Required]
        public string Payment
        {
            get { return _Payment; }
            set
            {
                this._Payment = value;
                NotifyPropertyChanged("Payment");
            }
        }

        [StringLength(100), Display(Name = "Name", ResourceType = typeof(PaymentText))]
        public string Name
        {
            get { return _Name; }
            set
            {
                this._Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The label comes from DCGroupText instead of PaymentText. The public name IsDefault wraps
        /// the inherited _Default field and raises IsDefault.
        /// </summary>
        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
        public bool IsDefault
        {
            get { return _Default; }
            set
            {
                this._Default = value;
                NotifyPropertyChanged("IsDefault");
            }
        }

        [AppEnum(EnumName = "PaymentMethodTypes"), Display(Name = "PaymentMethod", ResourceType = typeof(PaymentText))]
        public string PaymentMethod
        {
            // The enum value cast to int indexes the PaymentMethodTypes list, so the list order
            // must match the enum's numeric values.
            get { return AppEnums.PaymentMethodTypes.ToString((int)_PaymentMethod); }
            set
            {
                // Null assignments are dropped without changing the method or raising the event.
                if (value == null)
                    return;
                this._PaymentMethod = (PaymentMethodTypes)AppEnums.PaymentMethodTypes.IndexOf(value);
                NotifyPropertyChanged("PaymentMethod");
            }
        }

        [Display(Name = "Days", ResourceType = typeof(PaymentText))]
        public int Days
        {
            get { return _Days; }
            set
            {
                this._Days = value;
                NotifyPropertyChanged("Days");
            }
        }

        /// <summary>
        /// PartialPayment is a plain flag. The split percentages and DaysInterval are separate
        /// properties, and setting one does not update the others.
        /// </summary>
        [Display(Name = "PartialPayment", ResourceType = typeof(PaymentText))]
        public bool PartialPayment
        {
            get { return _PartialPayment; }
            set
            {
                this._PartialPayment = value;
                NotifyPropertyChanged("PartialPayment");
            }
        }

        [Display(Name = "FirstPartPct", ResourceType = typeof(PaymentText))]
        public double FirstPartPct
        {
            get { return _FirstPartPct; }
            set
            {
                this._FirstPartPct = value;
                NotifyPropertyChanged("FirstPartPct");
            }
        }


        [Display(Name = "RemainingPartPct", ResourceType = typeof(PaymentText))]
        public double RemainingPartPct
        {
            get { return _RemainingPartPct; }
            set
            {
                this._RemainingPartPct = value;
                NotifyPropertyChanged("RemainingPartPct");
            }
        }

        [Display(Name = "DaysInterval", ResourceType = typeof(PaymentText))]
        public int DaysInterval
        {
            get { return _DaysInterval; }
            set
            {
                this._DaysInterval = value;
                NotifyPropertyChanged("DaysInterval");
            }
        }

        /// <summary>
        /// Account and OffsetAccount each hold a ledger account key string, declared as foreign
        /// keys to GLAccount. DebtorAccount below does the same against Debtor.
        /// </summary>
        [Display(Name = "Account", ResourceType = typeof(PaymentText))][ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        public string Account
        {
            get { return _Account; }
            set
            {
                this._Account = value;
                NotifyPropertyChanged("Account");
            }
        }

        [Display(Name = "OffsetAccount", ResourceType = typeof(PaymentText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        public string OffsetAccount
        {
            get { return _OffsetAccount; }
            set
            {
                this._OffsetAccount = value;
                NotifyPropertyChanged("OffsetAccount");
            }
        }

        [Display(Name = "Debtor", ResourceType = typeof(PaymentText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        public string DebtorAccount
        {
            get { return _DebtorAccount; }
            set
            {
                this._DebtorAccount = value;
                NotifyPropertyChanged("DebtorAccount");
            }
        }

        [Display(Name = "Pct1", ResourceType = typeof(PaymentText))]
        public double Pct1
        {
            get { return _Pct1; }
            set
            {
                this._Pct1 = value;
                NotifyPropertyChanged("Pct1");
            }
        }

        [Display(Name = "Pct2", ResourceType = typeof(PaymentText))]
        public double Pct2
        {
            get { return _Pct2; }
            set
            {
                this._Pct2 = value;
                NotifyPropertyChanged("Pct2");
            }
        }

        [Display(Name = "CashDiscountPct", ResourceType = typeof(PaymentText))]
        public double CashDiscountPct
        {
            get { return _CashDiscountPct; }
            set
            {
                this._CashDiscountPct = value;
                NotifyPropertyChanged("CashDiscountPct");
            }
        }
        [Display(Name = "CashDiscountDays", ResourceType = typeof(PaymentText))]
        public int CashDiscountDays
        {
            get { return _CashDiscountDays; }
            set
            {
                // The int is narrowed to byte. In the default unchecked context, values outside 0
                // to 255 wrap: 300 is stored as 44 and -1 as 255, and reading the property then
                // returns the wrapped value.
                this._CashDiscountDays = (byte)value;
                NotifyPropertyChanged("CashDiscountDays");
            }
        }

        [AppEnum(EnumName = "GrossNetMethod"), Display(Name = "CashDiscountMethod", ResourceType = typeof(PaymentText))]
        public string CashdiscountMethod
        {
            // The stored boolean picks a list entry: true shows index 1 of GrossNetMethod and
            // false shows index 0.
            get { return AppEnums.GrossNetMethod.ToString(_CashdiscountOfNet ? 1 : 0); }
            set
            {
                if (value == null)
                    return;
                // Only a string found at index 1 sets the flag. Index 0, or any other result of
                // IndexOf, clears it.
                this._CashdiscountOfNet = AppEnums.GrossNetMethod.IndexOf(value) == 1;
                NotifyPropertyChanged("CashdiscountMethod");
            }
        }

        [Display(Name = "MonthEnding", ResourceType = typeof(PaymentText))]
        public bool EndOfMonth
        {
            get { return _EndOfMonth; }
            set
            {
                this._EndOfMonth = value;
                NotifyPropertyChanged("EndOfMonth");
            }
        }

        [Display(Name = "PostOnDC", ResourceType = typeof(PaymentText))]
        public bool PostOnDC
        {
            get { return _PostOnDC; }
            set
            {
                this._PostOnDC = value;
                NotifyPropertyChanged("PostOnDC");
            }
        }
        [Display(Name = "ReverseVatOnCachdiscount", ResourceType = typeof(PaymentText))]
        public bool ReverseVatOnCachdiscount
        {
            get { return _ReverseVatOnCachdiscount; }
            set
            {
                this._ReverseVatOnCachdiscount = value;
                NotifyPropertyChanged("ReverseVatOnCachdiscount");
            }
        }

        [Display(Name = "UseForCollection", ResourceType = typeof(PaymentText))]
        public bool UseForCollection
        {
            get { return _UseForCollection; }
            set
            {
                this._UseForCollection = value;
                NotifyPropertyChanged("UseForCollection");
            }
        }

        /// <summary>
        /// EndOfMonthCashDiscount is a separate flag from EndOfMonth. Its caption joins the
        /// MonthEnding and CashDiscount texts.
        /// </summary>
        [Display(Name = "EndOfMonthCashDiscount", ResourceType = typeof(PaymentText))]
        public bool EndOfMonthCashDiscount
        {
            get { return _EndOfMonthCashDiscount; }
            set
            {
                this._EndOfMonthCashDiscount = value;
                NotifyPropertyChanged("EndOfMonthCashDiscount");
            }
        }
        /// <summary>
        /// Declared without new and with a public notifier, unlike the email classes. The class
        /// lists INotifyPropertyChanged directly, so this is the event that bindings attach to.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // Skips building the event args when nobody is subscribed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Wraps four record types from the data model (a bank account setup, a claim batch, a claim line
 * and a claim payment entry) in client subclasses that expose their inherited backing fields as
 * bindable properties, and adds a static class of localized caption strings. Each wrapper property
 * reads and writes an underscore-prefixed field of its base type and, on assignment, calls the
 * class's own NotifyPropertyChanged with the property's name, which raises
 * INotifyPropertyChanged.PropertyChanged for bound views. Display attributes give each property a
 * caption. Where ResourceType is null, the caption is the literal Name text. Where ResourceType is
 * IOBSClaimTableText, the caption is read from that class's static property of the same name,
 * which asks Localization.lookup for the text on every read. The payment entry wrapper also
 * converts a stored currency byte to and from a name, and resolves its customer number into a
 * debtor client object.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Adds change notification and captions on top of the base bank account setup record. The
    /// underscore fields used here are not declared in this class, and the class is not partial, so
    /// they are inherited from IOBSBankAccountSetup. Renaming or retyping them there breaks every
    /// accessor below.
    /// </summary>
    public class IOBSBankAccountSetupClient : IOBSBankAccountSetup, INotifyPropertyChanged
    {
        /// <summary>
        /// ResourceType is null, so DataAnnotations uses the Name text itself as the caption, and
        /// it shows the same in every UI language. Properties whose ResourceType is
        /// IOBSClaimTableText resolve their captions through localization instead.
        /// </summary>
        [Display(Name = "Heiti", ResourceType = null)]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // The field is written before the event is raised, so a handler that reads Name
                // back inside PropertyChanged sees the new value. The event fires on every
                // assignment, even when the value is unchanged.
                _Name = value;
                // The name is a string literal and must match the property name exactly. Renaming
                // the property without editing this text leaves bound views waiting for a name
                // that never fires.
                NotifyPropertyChanged("Name");
            }
        }
        
        /// <summary>
        /// Bank number, ledger and account number are three separate strings, and this class checks
        /// neither their length nor their digits. Anything assigned, including null, is stored and
        /// announced.
        /// </summary>
        [Display(Name = "Útibú", ResourceType = null)]
        public string BankAccountBankNumber
        {
            get
            {
                return _BankAccountBankNumber;
            }
            set
            {
                _BankAccountBankNumber = value;
                NotifyPropertyChanged("BankAccountBankNumber");
            }
        }
        
        [Display(Name = "Höfuðbók", ResourceType = null)]
        public string BankAccountLedger
        {
            get
            {
                return _BankAccountLedger;
            }
            set
            {
                _BankAccountLedger = value;
                NotifyPropertyChanged("BankAccountLedger");
            }
        }
        
        [Display(Name = "Reikningsnúmer", ResourceType = null)]
        public string BankAccountNumber
        {
            get
            {
                return _BankAccountNumber;
            }
            set
            {
                _BankAccountNumber = value;
                NotifyPropertyChanged("BankAccountNumber");
            }
        }
        
        /// <summary>
        /// Stored as plain text; the setter neither parses nor normalises the address, so a
        /// malformed value is kept as given.
        /// </summary>
        [Display(Name = "Vefslóð", ResourceType = null)]
        public string ClaimsURL
        {
            get
            {
                return _ClaimsURL;
            }
            set
            {
                _ClaimsURL = value;
                NotifyPropertyChanged("ClaimsURL");
            }
        }
        
        /// <summary>
        /// Like the other strings here, null is accepted, passed straight to the base field and
        /// then announced.
        /// </summary>
        [Display(Name = "Notandanafn", ResourceType = null)]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
                NotifyPropertyChanged("UserName");
            }
        }
        
        /// <summary>
        /// Held as a plain string in the base field and raised through PropertyChanged like any
        /// other value, so every subscriber to this object's event is told when it changes.
        /// </summary>
        [Display(Name = "Vefslóð", ResourceType = null)]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
                NotifyPropertyChanged("Password");
            }
        }
        
        /// <summary>
        /// Free text with no parsing into days or dates, unlike the short day counts further down.
        /// </summary>
        [Display(Name = "Greiðsluskilmáli eindaga", ResourceType = null)]
        public string FinalDueDateTermsOfPayment
        {
            get
            {
                return _FinalDueDateTermsOfPayment;
            }
            set
            {
                _FinalDueDateTermsOfPayment = value;
                NotifyPropertyChanged("FinalDueDateTermsOfPayment");
            }
        }
        
        /// <summary>
        /// The property, its field and its notification string all use the spelling Indentifier.
        /// Bindings must use this exact spelling, which differs from Identifier on the payment
        /// entry class.
        /// </summary>
        [Display(Name = "Kenni", ResourceType = null)]
        public string Indentifier
        {
            get
            {
                return _Indentifier;
            }
            set
            {
                _Indentifier = value;
                NotifyPropertyChanged("Indentifier");
            }
        }
        
        /// <summary>
        /// With ResourceType set to IOBSClaimTableText, DataAnnotations reads the static property
        /// IOBSClaimTableText.MinClaimAmount for the caption. The Name string here must therefore
        /// stay equal to a property name on that class, or DisplayAttribute throws when the caption
        /// is requested.
        /// </summary>
        [Display(Name = "MinClaimAmount", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public double MinClaimAmount
        {
            get
            {
                return _MinClaimAmount;
            }
            set
            {
                _MinClaimAmount = value;
                NotifyPropertyChanged("MinClaimAmount");
            }
        }
        
        /// <summary>
        /// A plain string key, not a typed reference; nothing here checks that it names an existing
        /// account.
        /// </summary>
        [Display(Name = "Banki", ResourceType = null)]
        public string BankAccountGLAccount
        {
            get
            {
                return _BankAccountGLAccount;
            }
            set
            {
                _BankAccountGLAccount = value;
                NotifyPropertyChanged("BankAccountGLAccount");
            }
        }
        
        /// <summary>
        /// The printing fee and the paperless fee below are independent doubles, and setting one
        /// raises no notification for the other.
        /// </summary>
        [Display(Name = "Seðilgjald (prentun)", ResourceType = null)]
        public double NoticeAndPaymentFeePrinting
        {
            get
            {
                return _NoticeAndPaymentFeePrinting;
            }
            set
            {
                _NoticeAndPaymentFeePrinting = value;
                NotifyPropertyChanged("NoticeAndPaymentFeePrinting");
            }
        }
        
        
        [Display(Name = "Seðilgjald (prentun)", ResourceType = null)]
        public double NoticeAndPaymentFeePaperless
        {
            get
            {
                return _NoticeAndPaymentFeePaperless;
            }
            set
            {
                _NoticeAndPaymentFeePaperless = value;
                NotifyPropertyChanged("NoticeAndPaymentFeePaperless");
            }
        }
        
        /// <summary>
        /// DateTime is a value type, so this property can never return null, and consumers cannot
        /// use null to mean "no date".
        /// </summary>
        [Display(Name = "ReferenceDate", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public DateTime ReferenceDate
        {
            get
            {
                return _ReferenceDate;
            }
            set
            {
                _ReferenceDate = value;
                NotifyPropertyChanged("ReferenceDate");
            }
        }
        
        /// <summary>
        /// Day counts are short, with a range of -32768 to 32767. Assigning a larger int needs an
        /// explicit cast, which wraps in an unchecked context; for example, 40000 becomes -25536.
        /// </summary>
        [Display(Name = "Fyrra vanskilagjald dagar", ResourceType = null)]
        public short DefaultChargeFirstDays
        {
            get
            {
                return _DefaultChargeFirstDays;
            }
            set
            {
                _DefaultChargeFirstDays = value;
                NotifyPropertyChanged("DefaultChargeFirstDays");
            }
        }
        
        /// <summary>
        /// Each day count pairs with an amount: first days with first amount, second days with
        /// second amount. Nothing here ties a pair together or requires the first period to come
        /// before the second.
        /// </summary>
        [Display(Name = "Fyrra vanskilagjald fjárhæð", ResourceType = null)]
        public double DefaultChargeFirstAmount
        {
            get
            {
                return _DefaultChargeFirstAmount;
            }
            set
            {
                _DefaultChargeFirstAmount = value;
                NotifyPropertyChanged("DefaultChargeFirstAmount");
            }
        }
        
        [Display(Name = "Seinna vanskilagjald dagar", ResourceType = null)]
        public short DefaultChargeSecondDays
        {
            get
            {
                return _DefaultChargeSecondDays;
            }
            set
            {
                _DefaultChargeSecondDays = value;
                NotifyPropertyChanged("DefaultChargeSecondDays");
            }
        }
        
        [Display(Name = "Seinna vanskilagjald fjárhæð", ResourceType = null)]
        public double DefaultChargeSecondAmount
        {
            get
            {
                return _DefaultChargeSecondAmount;
            }
            set
            {
                _DefaultChargeSecondAmount = value;
                NotifyPropertyChanged("DefaultChargeSecondAmount");
            }
        }
        
        /// <summary>
        /// OtherCost and OtherDefaultCosts below are separate doubles that are notified separately;
        /// neither is derived from the other.
        /// </summary>
        [Display(Name = "Annar kostnaður", ResourceType = null)]
        public double OtherCost
        {
            get
            {
                return _OtherCost;
            }
            set
            {
                _OtherCost = value;
                NotifyPropertyChanged("OtherCost");
            }
        }
        
        [Display(Name = "Annar vanskilakostnaður", ResourceType = null)]
        public double OtherDefaultCosts
        {
            get
            {
                return _OtherDefaultCosts;
            }
            set
            {
                _OtherDefaultCosts = value;
                NotifyPropertyChanged("OtherDefaultCosts");
            }
        }
        
        /// <summary>
        /// The rule is kept as text with no lookup or validation, and it is not linked to the
        /// percentage below.
        /// </summary>
        [Display(Name = "Dráttarvaxtaregla", ResourceType = null)]
        public string DefaultInterestRule
        {
            get
            {
                return _DefaultInterestRule;
            }
            set
            {
                _DefaultInterestRule = value;
                NotifyPropertyChanged("DefaultInterestRule");
            }
        }
        
        /// <summary>
        /// The trailing 4 is part of the name in both the property and the notification string. The
        /// value is a plain double with no percent scaling applied here.
        /// </summary>
        [Display(Name = "Dráttarvaxtaprósenta", ResourceType = null)]
        public double DefaultInterestPercentage4
        {
            get
            {
                return _DefaultInterestPercentage4;
            }
            set
            {
                _DefaultInterestPercentage4 = value;
                NotifyPropertyChanged("DefaultInterestPercentage4");
            }
        }
        
        /// <summary>
        /// The caption comes from IOBSClaimTableText.DefaultInterestSpecialCode; the value itself
        /// is unchecked text.
        /// </summary>
        [Display(Name = "DefaultInterestSpecialCode", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string DefaultInterestSpecialCode
        {
            get
            {
                return _DefaultInterestSpecialCode;
            }
            set
            {
                _DefaultInterestSpecialCode = value;
                NotifyPropertyChanged("DefaultInterestSpecialCode");
            }
        }
        
        /// <summary>
        /// The reference rate, currency and payment rate are all strings, so no numeric or
        /// currency-code check happens here, unlike the byte-backed Currency on the payment entry
        /// class.
        /// </summary>
        [Display(Name = "CurrencyInfoReferenceRate", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string CurrencyInfoReferenceRate
        {
            get
            {
                return _CurrencyInfoReferenceRate;
            }
            set
            {
                _CurrencyInfoReferenceRate = value;
                NotifyPropertyChanged("CurrencyInfoReferenceRate");
            }
        }
        
        [Display(Name = "CurrencyInfoCurrency", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string CurrencyInfoCurrency
        {
            get
            {
                return _CurrencyInfoCurrency;
            }
            set
            {
                _CurrencyInfoCurrency = value;
                NotifyPropertyChanged("CurrencyInfoCurrency");
            }
        }
        
        [Display(Name = "CurrencyInfoPaymentRate", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string CurrencyInfoPaymentRate
        {
            get
            {
                return _CurrencyInfoPaymentRate;
            }
            set
            {
                _CurrencyInfoPaymentRate = value;
                NotifyPropertyChanged("CurrencyInfoPaymentRate");
            }
        }
        
        /// <summary>
        /// Starts the discount group: a reference date followed by two day and amount pairs, laid
        /// out like the default charge pairs above.
        /// </summary>
        [Display(Name = "Tilvísunardagur afsláttar", ResourceType = null)]
        public DateTime DiscountReferenceDate
        {
            get
            {
                return _DiscountReferenceDate;
            }
            set
            {
                _DiscountReferenceDate = value;
                NotifyPropertyChanged("DiscountReferenceDate");
            }
        }
        
        /// <summary>
        /// Same short range and wrap behaviour as the default charge day counts.
        /// </summary>
        [Display(Name = "Fyrri afsláttur dagar", ResourceType = null)]
        public short DiscountFirstDays
        {
            get
            {
                return _DiscountFirstDays;
            }
            set
            {
                _DiscountFirstDays = value;
                NotifyPropertyChanged("DiscountFirstDays");
            }
        }
        
        [Display(Name = "Fyrri afsláttur fjárhæð", ResourceType = null)]
        public double DiscountFirstAmount
        {
            get
            {
                return _DiscountFirstAmount;
            }
            set
            {
                _DiscountFirstAmount = value;
                NotifyPropertyChanged("DiscountFirstAmount");
            }
        }
        
        [Display(Name = "Seinni afsláttur dagar", ResourceType = null)]
        public short DiscountSecondDays
        {
            get
            {
                return _DiscountSecondDays;
            }
            set
            {
                _DiscountSecondDays = value;
                NotifyPropertyChanged("DiscountSecondDays");
            }
        }
        
        [Display(Name = "Seinni afsláttur fjárhæð", ResourceType = null)]
        public double DiscountSecondAmount
        {
            get
            {
                return _DiscountSecondAmount;
            }
            set
            {
                _DiscountSecondAmount = value;
                NotifyPropertyChanged("DiscountSecondAmount");
            }
        }
        
        /// <summary>
        /// A byte allows 0 to 255, and the setter stores any of them. There is no mapping to names
        /// here, unlike Currency on the payment entry, so callers deal with the raw number.
        /// </summary>
        [Display(Name = "Seinni afsláttur fjárhæð", ResourceType = null)]
        public byte BillPresentmentSystemType
        {
            get
            {
                return _BillPresentmentSystemType;
            }
            set
            {
                _BillPresentmentSystemType = value;
                NotifyPropertyChanged("BillPresentmentSystemType");
            }
        }
        
        /// <summary>
        /// Free-form parameter text with a localized caption; this class does not parse its
        /// contents.
        /// </summary>
        [Display(Name = "BillPresentmentSystemParameters", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string BillPresentmentSystemParameters
        {
            get
            {
                return _BillPresentmentSystemParameters;
            }
            set
            {
                _BillPresentmentSystemParameters = value;
                NotifyPropertyChanged("BillPresentmentSystemParameters");
            }
        }
        
        /// <summary>
        /// These five account properties hold free-text keys. Unlike CustmerNumber on the payment
        /// entry, they carry no foreign key attribute and resolve to no referenced object.
        /// </summary>
        [Display(Name = "Sjálfgefinn gjaldalykill", ResourceType = null)]
        public string DefaultChargeAccount
        {
            get
            {
                return _DefaultChargeAccount;
            }
            set
            {
                _DefaultChargeAccount = value;
                NotifyPropertyChanged("DefaultChargeAccount");
            }
        }
        
        [Display(Name = "Seðilgjald", ResourceType = null)]
        public string NoticeChargeAccount
        {
            get
            {
                return _NoticeChargeAccount;
            }
            set
            {
                _NoticeChargeAccount = value;
                NotifyPropertyChanged("NoticeChargeAccount");
            }
        }
        
        [Display(Name = "Dráttarvextir", ResourceType = null)]
        public string DefaultInterestAccount
        {
            get
            {
                return _DefaultInterestAccount;
            }
            set
            {
                _DefaultInterestAccount = value;
                NotifyPropertyChanged("DefaultInterestAccount");
            }
        }
        
        [Display(Name = "Önnur gjöld", ResourceType = null)]
        public string OtherCostAccount
        {
            get
            {
                return _OtherCostAccount;
            }
            set
            {
                _OtherCostAccount = value;
                NotifyPropertyChanged("OtherCostAccount");
            }
        }
        
        [Display(Name = "Fjármagnstekjuskattur", ResourceType = null)]
        public string CapitalGainsTaxAccount
        {
            get
            {
                return _CapitalGainsTaxAccount;
            }
            set
            {
                _CapitalGainsTaxAccount = value;
                NotifyPropertyChanged("CapitalGainsTaxAccount");
            }
        }
        
        /// <summary>
        /// PrintingCharge and PaperlessCharge are stored separately from the notice and payment
        /// fees above; no setter copies one into another.
        /// </summary>
        [Display(Name = "Prentgjald", ResourceType = null)]
        public double PrintingCharge
        {
            get
            {
                return _PrintingCharge;
            }
            set
            {
                _PrintingCharge = value;
                NotifyPropertyChanged("PrintingCharge");
            }
        }
        
        [Display(Name = "Pappírslaust gjald", ResourceType = null)]
        public double PaperlessCharge
        {
            get
            {
                return _PaperlessCharge;
            }
            set
            {
                _PaperlessCharge = value;
                NotifyPropertyChanged("PaperlessCharge");
            }
        }
        
        /// <summary>
        /// The bool flags that follow default to false in the base type's storage unless it sets
        /// them otherwise. Each flag is raised under its own name only.
        /// </summary>
        [Display(Name = "Afsláttur framyfir tilvísunardag", ResourceType = null)]
        public bool DiscountIsPostRefDate
        {
            get
            {
                return _DiscountIsPostRefDate;
            }
            set
            {
                _DiscountIsPostRefDate = value;
                NotifyPropertyChanged("DiscountIsPostRefDate");
            }
        }
        
        [Display(Name = "Innborganir heimilar", ResourceType = null)]
        public bool IsPartialPaymentAllowed
        {
            get
            {
                return _IsPartialPaymentAllowed;
            }
            set
            {
                _IsPartialPaymentAllowed = value;
                NotifyPropertyChanged("IsPartialPaymentAllowed");
            }
        }
        
        /// <summary>
        /// Only a flag on this record. Nothing in this class clears the flag on other instances
        /// when one is set.
        /// </summary>
        [Display(Name = "Sjálfgefinn kröfureikningurc", ResourceType = null)]
        public bool DefaultClaimBankAccount
        {
            get
            {
                return _DefaultClaimBankAccount;
            }
            set
            {
                _DefaultClaimBankAccount = value;
                NotifyPropertyChanged("DefaultClaimBankAccount");
            }
        }
        
        /// <summary>
        /// The name Bankprintsclaim, with its lower-case letters, is used as-is in the notification
        /// string, and bindings must match it.
        /// </summary>
        [Display(Name = "Banki prentar kröfu", ResourceType = null)]
        public bool Bankprintsclaim
        {
            get
            {
                return _Bankprintsclaim;
            }
            set
            {
                _Bankprintsclaim = value;
                NotifyPropertyChanged("Bankprintsclaim");
            }
        }
        
        [Display(Name = "Greiða alla gjalddaga", ResourceType = null)]
        public bool PermitOutOfSequencePayment
        {
            get
            {
                return _PermitOutOfSequencePayment;
            }
            set
            {
                _PermitOutOfSequencePayment = value;
                NotifyPropertyChanged("PermitOutOfSequencePayment");
            }
        }
        
        /// <summary>
        /// Public, so other code can raise change events for any name, including names no setter
        /// uses. The null-conditional Invoke reads the delegate once, so with no subscribers the
        /// call does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            // The sender is this instance, and the args carry only the name, so handlers must read
            // the new value back from the object.
            PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// A field-like event: subscriptions are stored per instance, so a view bound to one setup
        /// is not told about changes to another.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
    }
    
    /// <summary>
    /// Wraps the claim batch base record using the same pattern: inherited underscore fields, and a
    /// notification on each assignment.
    /// </summary>
    public class IOBSClaimBatchClient : IOBSClaimBatch, INotifyPropertyChanged
    {
        /// <summary>
        /// DueDate and FinalDueDate are independent; the setters do not check that the final due
        /// date falls on or after the due date.
        /// </summary>
        [Display(Name = "Gjalddagi", ResourceType = null)]
        public DateTime DueDate
        {
            get
            {
                return _DueDate;
            }
            set
            {
                _DueDate = value;
                NotifyPropertyChanged("DueDate");
            }
        }
        
        [Display(Name = "Eindagi", ResourceType = null)]
        public DateTime FinalDueDate
        {
            get
            {
                return _FinalDueDate;
            }
            set
            {
                _FinalDueDate = value;
                NotifyPropertyChanged("FinalDueDate");
            }
        }
        
        /// <summary>
        /// Held as a string on the batch, whereas BatchNumber on the payment entry is an int, so
        /// matching a payment to its batch needs a conversion between the two.
        /// </summary>
        [Display(Name = "Bunkanúmer", ResourceType = null)]
        public string BatchNumber
        {
            get
            {
                return _BatchNumber;
            }
            set
            {
                _BatchNumber = value;
                NotifyPropertyChanged("BatchNumber");
            }
        }
        
        [Display(Name = "Lýsing", ResourceType = null)]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                NotifyPropertyChanged("Description");
            }
        }
        
        /// <summary>
        /// Stored with whatever Kind and time part the caller supplies; no conversion to UTC or
        /// local time happens here.
        /// </summary>
        [Display(Name = "Tímastimpill banka", ResourceType = null)]
        public DateTime DateAndTimeSentToBank
        {
            get
            {
                return _DateAndTimeSentToBank;
            }
            set
            {
                _DateAndTimeSentToBank = value;
                NotifyPropertyChanged("DateAndTimeSentToBank");
            }
        }
        
        /// <summary>
        /// Identical to the setup class's method; each wrapper class has its own copy and its own
        /// event.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
    }
    
    /// <summary>
    /// Wraps the claim line base record. Apart from one read-only alias, it follows the same field
    /// and notification pattern.
    /// </summary>
    public class IOBSClaimLineClient : IOBSClaimLine, INotifyPropertyChanged
    {
        /// <summary>
        /// Read-only alias for the inherited LineNumber. It has no setter and raises no event, so a
        /// binding to Number does not refresh if LineNumber changes through another path.
        /// </summary>
        [Display(Name = "Línunúmer", ResourceType = null)]
        public int Number
        {
            get
            {
                return LineNumber;
            }
        }
        
        /// <summary>
        /// An int, whereas the payment entry keeps both an int ClaimNumber and a string ClaimKey.
        /// </summary>
        [Display(Name = "Kröfunúmer", ResourceType = null)]
        public int ClaimNumber
        {
            get
            {
                return _ClaimNumber;
            }
            set
            {
                _ClaimNumber = value;
                NotifyPropertyChanged("ClaimNumber");
            }
        }
        
        [Display(Name = "Gjalddagi", ResourceType = null)]
        public DateTime DueDate
        {
            get
            {
                return _DueDate;
            }
            set
            {
                _DueDate = value;
                NotifyPropertyChanged("DueDate");
            }
        }
        
        /// <summary>
        /// Date and DueDate are separate values; neither setter adjusts or checks the other.
        /// </summary>
        [Display(Name = "Dagssetning", ResourceType = null)]
        public DateTime Date
        {
            get
            {
                return _Date;
            }
            set
            {
                _Date = value;
                NotifyPropertyChanged("Date");
            }
        }
        
        /// <summary>
        /// Voucher is numeric while Invoice below is text, so invoice values containing letters or
        /// leading zeros keep their exact form.
        /// </summary>
        [Display(Name = "Fylgiskjalsnúmer", ResourceType = null)]
        public int Voucher
        {
            get
            {
                return _Voucher;
            }
            set
            {
                _Voucher = value;
                NotifyPropertyChanged("Voucher");
            }
        }
        
        [Display(Name = "Reikningsnúmer", ResourceType = null)]
        public string Invoice
        {
            get
            {
                return _Invoice;
            }
            set
            {
                _Invoice = value;
                NotifyPropertyChanged("Invoice");
            }
        }
        
        /// <summary>
        /// Free text; no list of allowed transaction types is enforced here.
        /// </summary>
        [Display(Name = "Færslutegund", ResourceType = null)]
        public string TransactionType
        {
            get
            {
                return _TransactionType;
            }
            set
            {
                _TransactionType = value;
                NotifyPropertyChanged("TransactionType");
            }
        }
        
        /// <summary>
        /// Same null-conditional raise as the other wrappers, scoped to this line object's
        /// subscribers.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
    }
    
    /// <summary>
    /// Wraps the payment entry base record. Besides plain notify-on-set properties, it converts
    /// Currency between a stored byte and a name, and exposes the referenced debtor through
    /// CustomerClient.
    /// </summary>
    public class IOBSClaimPaymentEntryClient : IOBSClaimPaymentEntry, INotifyPropertyChanged
    {
        [Display(Name = "Kröfunúmer", ResourceType = null)]
        public int ClaimNumber
        {
            get
            {
                return _ClaimNumber;
            }
            set
            {
                _ClaimNumber = value;
                NotifyPropertyChanged("ClaimNumber");
            }
        }
        
        /// <summary>
        /// ClaimKey is text held alongside the int ClaimNumber above; neither setter derives one
        /// from the other.
        /// </summary>
        [Display(Name = "Kröfukenni", ResourceType = null)]
        public string ClaimKey
        {
            get
            {
                return _ClaimKey;
            }
            set
            {
                _ClaimKey = value;
                NotifyPropertyChanged("ClaimKey");
            }
        }
        
        /// <summary>
        /// No relation among Amount, AmountDeposited and TotalAmount is computed or enforced here;
        /// each is set and announced on its own.
        /// </summary>
        [Display(Name = "Fjárhæð", ResourceType = null)]
        public double Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                _Amount = value;
                NotifyPropertyChanged("Amount");
            }
        }
        
        [Display(Name = "Gjalddagi", ResourceType = null)]
        public DateTime FinalDueDate
        {
            get
            {
                return _FinalDueDate;
            }
            set
            {
                _FinalDueDate = value;
                NotifyPropertyChanged("FinalDueDate");
            }
        }
        
        /// <summary>
        /// Spelled Identifier here, unlike Indentifier on the bank account setup class.
        /// </summary>
        [Display(Name = "Kenni", ResourceType = null)]
        public string Identifier
        {
            get
            {
                return _Identifier;
            }
            set
            {
                _Identifier = value;
                NotifyPropertyChanged("Identifier");
            }
        }
        
        /// <summary>
        /// Caption comes from IOBSClaimTableText.Reference, so the Name text must stay a property
        /// name on that class.
        /// </summary>
        [Display(Name = "Reference", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string Reference
        {
            get
            {
                return _Reference;
            }
            set
            {
                _Reference = value;
                NotifyPropertyChanged("Reference");
            }
        }
        
        [Display(Name = "Flokkur", ResourceType = null)]
        public string CategoryCode
        {
            get
            {
                return _CategoryCode;
            }
            set
            {
                _CategoryCode = value;
                NotifyPropertyChanged("CategoryCode");
            }
        }
        
        /// <summary>
        /// Caption is localized through IOBSClaimTableText.RedeemingBank; the value is unchecked
        /// text.
        /// </summary>
        [Display(Name = "RedeemingBank", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string RedeemingBank
        {
            get
            {
                return _RedeemingBank;
            }
            set
            {
                _RedeemingBank = value;
                NotifyPropertyChanged("RedeemingBank");
            }
        }
        
        /// <summary>
        /// Transaction, booking and value dates are three independent DateTime values with no
        /// ordering check.
        /// </summary>
        [Display(Name = "Færsludagur", ResourceType = null)]
        public DateTime TransactionDate
        {
            get
            {
                return _TransactionDate;
            }
            set
            {
                _TransactionDate = value;
                NotifyPropertyChanged("TransactionDate");
            }
        }
        
        [Display(Name = "Bókunardagur", ResourceType = null)]
        public DateTime BookingDate
        {
            get
            {
                return _BookingDate;
            }
            set
            {
                _BookingDate = value;
                NotifyPropertyChanged("BookingDate");
            }
        }
        
        [Display(Name = "ValueDate", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public DateTime ValueDate
        {
            get
            {
                return _ValueDate;
            }
            set
            {
                _ValueDate = value;
                NotifyPropertyChanged("ValueDate");
            }
        }
        
        [Display(Name = "Greiðslugerð", ResourceType = null)]
        public string PaymentType
        {
            get
            {
                return _PaymentType;
            }
            set
            {
                _PaymentType = value;
                NotifyPropertyChanged("PaymentType");
            }
        }
        
        [Display(Name = "Innborgunarfjárhæð", ResourceType = null)]
        public double AmountDeposited
        {
            get
            {
                return _AmountDeposited;
            }
            set
            {
                _AmountDeposited = value;
                NotifyPropertyChanged("AmountDeposited");
            }
        }
        
        [Display(Name = "Heildarfjárhæð", ResourceType = null)]
        public double TotalAmount
        {
            get
            {
                return _TotalAmount;
            }
            set
            {
                _TotalAmount = value;
                NotifyPropertyChanged("TotalAmount");
            }
        }
        
        /// <summary>
        /// A separate double; it is not subtracted from or added to any other amount here.
        /// </summary>
        [Display(Name = "Fjármagnstekjuskattur", ResourceType = null)]
        public double CapitalGainsTax
        {
            get
            {
                return _CapitalGainsTax;
            }
            set
            {
                _CapitalGainsTax = value;
                NotifyPropertyChanged("CapitalGainsTax");
            }
        }
        
        [Display(Name = "Greiðslunúmer", ResourceType = null)]
        public string BillNumber
        {
            get
            {
                return _BillNumber;
            }
            set
            {
                _BillNumber = value;
                NotifyPropertyChanged("BillNumber");
            }
        }
        
        /// <summary>
        /// Marks this as a key into the Debtor table. CustomerClient passes the same table type and
        /// this field's value to ClientHelper, so both must name the same table.
        /// </summary>
        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable=typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "Lykill viðskiptavinar", ResourceType = null)]
        public string CustmerNumber
        {
            get
            {
                return _CustmerNumber;
            }
            set
            {
                _CustmerNumber = value;
                NotifyPropertyChanged("CustmerNumber");
            }
        }
        
        /// <summary>
        /// The component amounts that follow (notice charge, default charge, other default cost,
        /// interest and discount) are stored separately, and none of their setters updates
        /// TotalAmount.
        /// </summary>
        [Display(Name = "Seðilgjald", ResourceType = null)]
        public double NoticeChargeAmount
        {
            get
            {
                return _NoticeChargeAmount;
            }
            set
            {
                _NoticeChargeAmount = value;
                NotifyPropertyChanged("NoticeChargeAmount");
            }
        }
        
        [Display(Name = "Vanskilagjald", ResourceType = null)]
        public double DefaultChargeAmount
        {
            get
            {
                return _DefaultChargeAmount;
            }
            set
            {
                _DefaultChargeAmount = value;
                NotifyPropertyChanged("DefaultChargeAmount");
            }
        }
        
        [Display(Name = "Önnur vanskilagjöld", ResourceType = null)]
        public double OtherDefaultCostAmount
        {
            get
            {
                return _OtherDefaultCostAmount;
            }
            set
            {
                _OtherDefaultCostAmount = value;
                NotifyPropertyChanged("OtherDefaultCostAmount");
            }
        }
        
        /// <summary>
        /// The spelling DefautInterestAmount is used in the property, field and notification string
        /// alike.
        /// </summary>
        [Display(Name = "Dráttarvextir", ResourceType = null)]
        public double DefautInterestAmount
        {
            get
            {
                return _DefautInterestAmount;
            }
            set
            {
                _DefautInterestAmount = value;
                NotifyPropertyChanged("DefautInterestAmount");
            }
        }
        
        [Display(Name = "Afsláttur", ResourceType = null)]
        public double DiscountAmount
        {
            get
            {
                return _DiscountAmount;
            }
            set
            {
                _DiscountAmount = value;
                NotifyPropertyChanged("DiscountAmount");
            }
        }
        
        /// <summary>
        /// The attribute names the same list, AppEnums.Currencies, that the accessors use, so the
        /// attribute and the accessors agree on the set of values.
        /// </summary>
        [AppEnum(EnumName="Currencies")]
        [Display(Name = "Currency", ResourceType = typeof(Torlatec.ClientTools.DataModel.IOBSClaimTableText))]
        public string Currency
        {
            get
            {
                // The stored byte is a position in AppEnums.Currencies, and the getter maps it
                // back to a name through that same list.
                return AppEnums.Currencies.ToString(_Currency);
            }
            set
            {
                // A null assignment returns before the field or the event changes, so clearing the
                // currency through a binding leaves the old value in place and no notification
                // fires.
                if (value == null)
                    return;
                // Stores the name's position in AppEnums.Currencies, narrowed to a byte. In the
                // default unchecked context, only the low eight bits are kept, which is exact for
                // positions 0 to 255.
                _Currency = (byte)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("Currency");
            }
        }
        
        /// <summary>
        /// An int, unlike the string BatchNumber on the batch wrapper.
        /// </summary>
        [Display(Name = "Bunkanúmer", ResourceType = null)]
        public int BatchNumber
        {
            get
            {
                return _BatchNumber;
            }
            set
            {
                _BatchNumber = value;
                NotifyPropertyChanged("BatchNumber");
            }
        }
        
        /// <summary>
        /// Has only a getter. Each read calls ClientHelper.GetRefClient with this record's
        /// CompanyId, the Debtor table type and the raw customer number, and nothing is cached in
        /// this class. Setting CustmerNumber raises only CustmerNumber, so a binding on
        /// CustomerClient picks up the new debtor only when it reads again.
        /// </summary>
        [Reporting]
        public DebtorClient CustomerClient
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _CustmerNumber);
            }
        }
        
        /// <summary>
        /// Public, so code that changes CustmerNumber can also raise CustomerClient itself if bound
        /// views need it.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
    }
    
    /// <summary>
    /// Caption source for the Display attributes above that set ResourceType to this type.
    /// DataAnnotations finds a public static string property whose name equals the attribute's
    /// Name, and reads it.
    /// </summary>
    public class IOBSClaimTableText
    {
        
        /// <summary>
        /// Each getter passes its own property name as the lookup key, so the key and the property
        /// name must stay equal. Nothing is cached, so each read returns whatever lookup gives at
        /// that moment.
        /// </summary>
        public static string Claimant
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("Claimant");
            }
        }
        
        public static string CancellationDate
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("CancellationDate");
            }
        }
        
        /// <summary>
        /// Read as the caption of Reference on the payment entry class.
        /// </summary>
        public static string Reference
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("Reference");
            }
        }
        
        /// <summary>
        /// Read as the caption of ReferenceDate on the bank account setup class.
        /// </summary>
        public static string ReferenceDate
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("ReferenceDate");
            }
        }
        
        /// <summary>
        /// Serves DefaultInterestSpecialCode on the setup class. The three CurrencyInfo properties
        /// that follow serve the matching setup properties in the same way.
        /// </summary>
        public static string DefaultInterestSpecialCode
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("DefaultInterestSpecialCode");
            }
        }
        
        public static string CurrencyInfoReferenceRate
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("CurrencyInfoReferenceRate");
            }
        }
        
        public static string CurrencyInfoCurrency
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("CurrencyInfoCurrency");
            }
        }
        
        public static string CurrencyInfoPaymentRate
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("CurrencyInfoPaymentRate");
            }
        }
        
        public static string DiscountReferenceDate
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("DiscountReferenceDate");
            }
        }
        
        /// <summary>
        /// Keys are plain property names; a renamed property here must also be renamed in any
        /// Display attribute that refers to it.
        /// </summary>
        public static string BillPresentmentSystemType
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("BillPresentmentSystemType");
            }
        }
        
        public static string BillPresentmentSystemParameters
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("BillPresentmentSystemParameters");
            }
        }
        
        /// <summary>
        /// Seven keys for the CA group follow (name, two address lines, postal code, city, region
        /// and country), each passing its own name to lookup.
        /// </summary>
        public static string PrintingCAName
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCAName");
            }
        }
        
        public static string PrintingCAAddress1
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCAAddress1");
            }
        }
        
        public static string PrintingCAAddress2
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCAAddress2");
            }
        }
        
        public static string PrintingCAPostalCode
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCAPostalCode");
            }
        }
        
        public static string PrintingCACity
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCACity");
            }
        }
        
        public static string PrintingCARegion
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCARegion");
            }
        }
        
        public static string PrintingCACountry
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCACountry");
            }
        }
        
        /// <summary>
        /// Seven keys for the PA group mirror the CA group one for one, in the same order.
        /// </summary>
        public static string PrintingPAName
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPAName");
            }
        }
        
        public static string PrintingPAAddress1
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPAAddress1");
            }
        }
        
        public static string PrintingPAAddress2
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPAAddress2");
            }
        }
        
        public static string PrintingPAPostalCode
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPAPostalCode");
            }
        }
        
        public static string PrintingPACity
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPACity");
            }
        }
        
        public static string PrintingPARegion
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPARegion");
            }
        }
        
        public static string PrintingPACountry
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingPACountry");
            }
        }
        
        /// <summary>
        /// Four keys for the IR group: two texts and two amounts, numbered 1 and 2.
        /// </summary>
        public static string PrintingIRText1
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingIRText1");
            }
        }
        
        public static string PrintingIRText2
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingIRText2");
            }
        }
        
        public static string PrintingIRAmount1
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingIRAmount1");
            }
        }
        
        public static string PrintingIRAmount2
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingIRAmount2");
            }
        }
        
        /// <summary>
        /// Five numbered comment keys, from PrintingCOMComment1 to PrintingCOMComment5, each looked
        /// up by its own name.
        /// </summary>
        public static string PrintingCOMComment1
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCOMComment1");
            }
        }
        
        public static string PrintingCOMComment2
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCOMComment2");
            }
        }
        
        public static string PrintingCOMComment3
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCOMComment3");
            }
        }
        
        public static string PrintingCOMComment4
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCOMComment4");
            }
        }
        
        public static string PrintingCOMComment5
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("PrintingCOMComment5");
            }
        }
        
        /// <summary>
        /// Read as the caption of Currency on the payment entry class. The shared name ties the two
        /// together through DataAnnotations.
        /// </summary>
        public static string Currency
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("Currency");
            }
        }
        
        /// <summary>
        /// Read as the caption of ValueDate on the payment entry class.
        /// </summary>
        public static string ValueDate
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("ValueDate");
            }
        }
        
        public static string RedeemingBank
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("RedeemingBank");
            }
        }
        
        /// <summary>
        /// Read as the caption of MinClaimAmount on the bank account setup class.
        /// </summary>
        public static string MinClaimAmount
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("MinClaimAmount");
            }
        }
        
        /// <summary>
        /// Like every getter here, this returns the lookup result directly, so whatever lookup
        /// yields for an unknown key reaches the caller unchanged.
        /// </summary>
        public static string Direction
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("Direction");
            }
        }
        
        public static string SessionId
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("SessionId");
            }
        }
        
        public static string Data
        {
            get
            {
                return Torlatec.ClientTools.Localization.lookup("Data");
            }
        }
    }
}

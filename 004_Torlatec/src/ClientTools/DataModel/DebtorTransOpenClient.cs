/*
 * Client-side, bindable views of open (outstanding) transaction items. DCTransOpenClient is the
 * abstract base, and DebtorTransOpenClient is the debtor variant: it reports DC type 1 and adds
 * debtor-specific columns. Editable properties write the underscore fields inherited from
 * DCTransOpen and then call NotifyPropertyChanged so bound views refresh. Read-only properties
 * derive from the linked Trans record. Reference properties resolve related rows through
 * ClientHelper using CompanyId and a key read from the row. DebtorEmailSetupClientText supplies
 * localized column labels by passing fixed keys to Localization.lookup.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Declares the table read-only on the client: inserting, updating and deleting are all
    /// switched off, so only the setters below change values in memory.
    /// </summary>
    [ClientTable(LabelKey = "OpenTrans", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class DebtorTransOpenClient : DCTransOpenClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// One placeholder DebtorTrans shared by all instances of this class, assigned to Trans
        /// until real transaction data replaces it.
        /// </summary>
        static DebtorTrans empty;

        /// <summary>
        /// Reports DebtorTransOpen as the underlying entity type this client class wraps.
        /// </summary>
        public System.Type BaseEntityType()
        {
            return typeof(DebtorTransOpen);
        }

        /// <summary>
        /// Returns 1 to mark the debtor variant; the base Payment getter tests this value to choose
        /// the Debtor table instead of the Creditor table.
        /// </summary>
        public override byte __DCType() { return 1; }

        public DebtorTransOpenClient()
            : base()
        {
            // The null-coalescing assignment creates the placeholder only on the first
            // construction, and later instances reuse it.
            empty = empty ?? new DebtorTrans();
            // Giving Trans a value here lets getters such as Account, Date and Amount read Trans
            // fields on a freshly constructed object without a null dereference.
            Trans = empty;
        }

        /// <summary>
        /// Account comes from the linked transaction, is part of the key and refers to the Debtor
        /// table.
        /// </summary>
        [DisplayAttribute(Name = "DAccount", ResourceType = typeof(DCTransText))]
        [Key, ForeignKeyAttribute(ForeignKeyTable = typeof(Debtor))]
        public string Account { get { return Trans._Account; } }

        /// <summary>
        /// Name is not held on the row; it is looked up from the Debtor table on each read, using
        /// CompanyId and Account.
        /// </summary>
        [DisplayAttribute(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name { get { return ClientHelper.GetName(this.CompanyId, typeof(Debtor), Account); } }

        [DisplayAttribute(Name = "DeliveryAccount", ResourceType = typeof(DCOrderText))]
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Debtor))]
        public string DeliveryAccount { get { return Trans._DeliveryAccount; } }

        [DisplayAttribute(Name = "DateSent", ResourceType = typeof(DCInvoiceText))]
        public DateTime SendTime
        {
            // DateTime.MinValue stands for "not sent" and is returned unchanged, so the empty
            // value is never shifted by a time-zone conversion; any other value is stored in UTC
            // and shown in local time.
            get { return _SendTime != DateTime.MinValue ? _SendTime.ToLocalTime() : DateTime.MinValue; }
            // The setter mirrors the getter: real dates are converted to UTC before they are
            // stored, and MinValue stays as the empty sentinel.
            set { _SendTime = (value != DateTime.MinValue) ? value.ToUniversalTime() : DateTime.MinValue; NotifyPropertyChanged("SendTime"); }
        }

        [DisplayAttribute(Name = "StatusInfo", ResourceType = typeof(DCTransText))]
        [StringLength(1000)]
        public string StatusInfo
        {
            get { return _StatusInfo; }
            set
            {
                _StatusInfo = value; NotifyPropertyChanged("StatusInfo");
            }
        }

        [DisplayAttribute(Name = "PaymentStatus", ResourceType = typeof(DCTransText))]
        [AppEnum(EnumName = "PaymentStatus")]
        public string PaymentStatus
        {
            // The stored enum value is shown as text by using its integer as an index into the
            // AppEnums.PaymentStatus list.
            get { return AppEnums.PaymentStatus.ToString((int)_PaymentStatus); }
            set
            {
                // A null assignment is ignored and leaves the current status unchanged.
                if (value == null) return;
                // The text is mapped back to the enum through its position in the same list that
                // the getter indexes, so list order must match the enum values.
                var val = (PaymentStatusLevel)AppEnums.PaymentStatus.IndexOf(value);
                // A change is raised only when the parsed status differs, so reassigning the same
                // text fires no event.
                if (val != this._PaymentStatus)
                {
                    _PaymentStatus = val;
                    NotifyPropertyChanged("PaymentStatus");
                }
            }
        }

        /// <summary>
        /// Vat refers to GLVat, and VatSalesSQLCacheFilter narrows the cached codes offered for
        /// this column.
        /// </summary>
        [DisplayAttribute(Name = "Vat", ResourceType = typeof(GLTableText))]
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLVat), CacheFilter=typeof(VatSalesSQLCacheFilter))]
        public string Vat
        {
            get { return _Vat; }
            set { _Vat = value; NotifyPropertyChanged("Vat"); }
        }

        [DisplayAttribute(Name = "PaymentFormat", ResourceType = typeof(PaymentFormatText))]
        [ForeignKeyAttribute(ForeignKeyTable = typeof(DebtorPaymentFormat))]
        public string PaymentFormat
        {
            get { return _PaymentFormat; }
            set { _PaymentFormat = value; NotifyPropertyChanged("PaymentFormat"); }
        }

        /// <summary>
        /// The int is stored as a byte, so in the default unchecked context values above 255 wrap
        /// around; for example, 300 is stored and read back as 44.
        /// </summary>
        [Display(Name = "CollectionsLetters", ResourceType = typeof(DCTransText))]
        public int CollectionsLetters { get { return _CollectionsLetters; } set { _CollectionsLetters = (byte)value; NotifyPropertyChanged("CollectionsLetters"); } }

        [Display(Name = "LastInterest", ResourceType = typeof(DCTransText))]
        public DateTime LastInterest
        {
            get { return _LastInterest; }
            set { _LastInterest = value; NotifyPropertyChanged("LastInterest"); }
        }

        [DisplayAttribute(Name = "LastCollectionLetter", ResourceType = typeof(DCTransText))]
        public DateTime LastCollectionLetter
        {
            get { return _LastCollectionLetter; }
            set { _LastCollectionLetter = value; NotifyPropertyChanged("LastCollectionLetter"); }
        }

        /// <summary>
        /// The invoice link and the payment link below are both built on each read by methods of
        /// the linked transaction.
        /// </summary>
        [DisplayAttribute(Name = "ViewInvoiceLink", ResourceType = typeof(DCTransText))]
        public string ViewInvoiceLink { get { return Trans._ViewInvoiceLink(); } }

        [DisplayAttribute(Name = "MobilePayLink", ResourceType = typeof(DCTransText))]
        public string MobilePayLink { get { return Trans._MobilePayLink(); } }

        [DisplayAttribute(Name = "FromCreditor", ResourceType = typeof(DCTransText))]
        public bool FromCreditor { get { return Trans._FromCreditor; } }

        /// <summary>
        /// Reporting reference to the full debtor record for Account, resolved through ClientHelper
        /// by CompanyId.
        /// </summary>
        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(this.CompanyId, typeof(Debtor), Account); } }

        /// <summary>
        /// Same lookup as Debtor, but keyed on DeliveryAccount; this lets reports reach the
        /// delivery party when it differs from the invoiced account.
        /// </summary>
        [Reporting]
        public DebtorClient DeliveryAccountRef { get { return ClientHelper.GetRefClient<DebtorClient>(this.CompanyId, typeof(Debtor), DeliveryAccount); } }
    }
    /// <summary>
    /// Shared base for open-item client rows. Its properties are split between fields of the open
    /// item itself and values read through Trans from the posted transaction. Subclasses supply
    /// __DCType to select debtor or creditor lookups.
    /// </summary>
    public abstract class DCTransOpenClient : DCTransOpen, INotifyPropertyChanged
    {
        /// <summary>
        /// Client-side flag with no inherited entity field behind it; it is changed only through
        /// IsSettled.
        /// </summary>
        bool isSettled;

        [DisplayAttribute(Name = "Remaining", ResourceType = typeof(DCTransText))]
        public double AmountOpen { get { return _AmountOpen; } }
        [DisplayAttribute(Name = "RemainingCur", ResourceType = typeof(DCTransText))]
        public double? AmountOpenCur { get { return ClientHelper.DoubleTestNull(_AmountOpenCur); } }

        /// <summary>
        /// Returns the whole open amount once the due date has passed, and 0 otherwise. The date
        /// must be strictly before today, so an item due today is not yet overdue; for example, an
        /// item due yesterday with 500 open gives 500.
        /// </summary>
        [DisplayAttribute(Name = "Overdue", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double Overdue { get { return _DueDate != DateTime.MinValue && _DueDate < DateTime.Now.Date ? _AmountOpen : 0; } }
        /// <summary>
        /// Currency counterpart of Overdue: it is null rather than 0 when the currency amount is
        /// zero or the item is not yet overdue.
        /// </summary>
        [DisplayAttribute(Name = "OverdueCur", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double? OverdueCur { get { return _AmountOpenCur != 0 && _DueDate != DateTime.MinValue && _DueDate < DateTime.Now.Date ? ClientHelper.DoubleTestNull(_AmountOpenCur) : (double?)null; } }

        [DisplayAttribute(Name = "CashDiscount", ResourceType = typeof(DCTransText))]
        public double CashDiscount { get { return _CashDiscount; } set { _CashDiscount = value; NotifyPropertyChanged("CashDiscount"); } }

        [DisplayAttribute(Name = "CashDiscountDate", ResourceType = typeof(DCTransText))]
        public DateTime CashDiscountDate { get { return _CashDiscountDate; } set { _CashDiscountDate = value; NotifyPropertyChanged("CashDiscountDate"); } }

        [DisplayAttribute(Name = "DueDate", ResourceType = typeof(DCTransText))]
        public DateTime DueDate { get { return _DueDate; } set { _DueDate = value; NotifyPropertyChanged("DueDate"); } }

        [Display(Name = "Paid", ResourceType = typeof(DCTransText))]
        public bool Paid { get { return _Paid; } set { _Paid = value; NotifyPropertyChanged("Paid"); } }

        [DisplayAttribute(Name = "OnHold", ResourceType = typeof(DCTransText))]
        public bool OnHold { get { return _OnHold; } set { _OnHold = value; NotifyPropertyChanged("OnHold"); } }

        [DisplayAttribute(Name = "SendToCollection", ResourceType = typeof(DCTransText))]
        public bool SendToCollection { get { return _SendToCollection; } set { _SendToCollection = value; NotifyPropertyChanged("SendToCollection"); } }

        [DisplayAttribute(Name = "Payment", ResourceType = typeof(PaymentText))]
        [ForeignKeyAttribute(ForeignKeyTable = typeof(PaymentTerm))]
        public string Payment
        {
            // Resolves the payment term in this order: the value stored on the open item, then the
            // account's default term, then null.
            get
            {
                if (_Payment != null)
                    return _Payment;

                // For post type 1 the account default is not consulted, and the getter returns
                // null when nothing is stored.
                if (Trans._PostType != 1)
                {
                    // __DCType selects the Debtor table for 1 and the Creditor table otherwise;
                    // the result is cast to DCAccount to read its payment term.
                    var dc = (this.__DCType() == 1 ? ClientHelper.GetRef(CompanyId, typeof(Debtor), Trans._Account) :
                        ClientHelper.GetRef(CompanyId, typeof(Creditor), Trans._Account)) as DCAccount;
                    // The null-conditional operator gives null when the referenced account is not
                    // found.
                    return dc?._Payment;
                }
                return null;
            }
            set { this._Payment = value; NotifyPropertyChanged("Payment"); }
        }

        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string Text { get { return Trans.TextFormat; } }

        [Display(Name = "Comment", ResourceType = typeof(GLDailyJournalText))]
        [StringLength(100)]
        public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }

        /// <summary>
        /// The key is taken from the row id of the linked transaction.
        /// </summary>
        [Key, NoSQL]
        public int PrimaryKeyId
        {
            get { return Trans.RowId; }
        }

        [DisplayAttribute(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public DateTime Date { get { return Trans._Date; } }

        [DisplayAttribute(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
        public Int32 Voucher { get { return Trans._Voucher; } }

        [DisplayAttribute(Name = "VoucherPrefix", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string VoucherX
        {
            get
            {
                // The voucher number is shown with the number series prefix in front when the
                // series exists and has a prefix.
                var ns = ClientHelper.GetRef(this.CompanyId, typeof(NumberSerie), Trans._NumberSerie) as NumberSerie;
                // Without a series or prefix, only the NumberConvert text of the voucher is
                // returned; otherwise the prefix is placed directly before it with no separator.
                return (ns != null && ns._Prefix != null) ? ns._Prefix + NumberConvert.ToString(Voucher) : NumberConvert.ToString(Voucher);
            }
        }

        [DisplayAttribute(Name = "Open", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public bool Open { get { return Trans._Open; } }

        [DisplayAttribute(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public Int64 Invoice { get { return Trans._Invoice; } }

        /// <summary>
        /// The alphanumeric invoice number takes priority, and the numeric invoice is used when it
        /// is null.
        /// </summary>
        [Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public string InvoiceAN { get { return Trans._InvoiceAN ?? NumberConvert.ToStringNull(Trans._Invoice); } }

        [DisplayAttribute(Name = "TransactionType", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        [AppEnum(EnumName = "DCPostType")]
        public string PostType { get { return AppEnums.DCPostType.ToString(Trans._PostType); } }

        [DisplayAttribute(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public Int32? JournalPostedId { get { return Trans._JournalPostedId; } }

        [DisplayAttribute(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return Trans._Amount; } }

        /// <summary>
        /// Debit and Credit split the signed amount into two columns. For example, an Amount of
        /// -250 gives Credit 250 and Debit null, and 0 gives null in both.
        /// </summary>
        [DisplayAttribute(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? Debit { get { return Trans._Amount > 0 ? Trans._Amount : (double?)null; } }

        [DisplayAttribute(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? Credit { get { return Trans._Amount < 0 ? -Trans._Amount : (double?)null; } }

        [DisplayAttribute(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string TransType { get { return Trans._TransType; } }

        /// <summary>
        /// A stored currency of 0 means no currency is set and is shown as null instead of a
        /// currency value.
        /// </summary>
        [DisplayAttribute(Name = "Currency", ResourceType = typeof(GLDailyJournalText))]
        public Currencies? Currency { get { return Trans._Currency == 0 ? (Currencies?)null : (Currencies)Trans._Currency; } }

        [DisplayAttribute(Name = "AmountCur", ResourceType = typeof(GLDailyJournalText))]
        public double? AmountCur { get { return ClientHelper.DoubleTestNull(Trans._AmountCur); } }

        /// <summary>
        /// Uses the same sign split as Debit and Credit, applied to the currency amount.
        /// </summary>
        [DisplayAttribute(Name = "DebitCur", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? DebitCur { get { return Trans._AmountCur > 0 ? Trans._AmountCur : (double?)null; } }

        [DisplayAttribute(Name = "CreditCur", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? CreditCur { get { return Trans._AmountCur < 0 ? -Trans._AmountCur : (double?)null; } }

        [DisplayAttribute(Name = "NumberSerie", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string NumberSerie { get { return Trans._NumberSerie; } }

        /// <summary>
        /// Fee amount held on the client object only, with no inherited entity field; the property
        /// below guards changes to it.
        /// </summary>
        public double _FeeAmount;
        
        [DisplayAttribute(Name = "FeeAmount", ResourceType = typeof(DCTransText))]
        public double FeeAmount
        {
            get { return _FeeAmount; }
            set
            {
                // The event fires only when the value actually changes.
                if (_FeeAmount != value)
                {
                    _FeeAmount = value;
                    NotifyPropertyChanged("FeeAmount");
                }
            }
        }

        /// <summary>
        /// Payment charge held on the client object, handled the same way as _FeeAmount.
        /// </summary>
        public double _PaymentCharge;
        [DisplayAttribute(Name = "PaymentCharge", ResourceType = typeof(DCTransText))]
        public double PaymentCharge
        {
            get { return _PaymentCharge; }
            set
            {
                if (_PaymentCharge != value)
                {
                    _PaymentCharge = value;
                    NotifyPropertyChanged("PaymentCharge");
                }
            }
        }

        /// <summary>
        /// Hidden from property browsers; the setter raises a change on every assignment, even when
        /// the value is the same.
        /// </summary>
        [Browsable(false)]
        public bool IsSettled
        {
            get { return isSettled; }
            set
            {
                isSettled = value;
                NotifyPropertyChanged("IsSettled");
            }
        }

        /// <summary>
        /// A document reference of 0 means no voucher document is attached.
        /// </summary>
        [DisplayAttribute(Name = "HasVoucher", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public bool HasVoucher { get { return Trans._DocumentRef != 0; } }

        [DisplayAttribute(Name = "DocumentRef", ResourceType = typeof(GLDailyJournalLineText))]
        public int DocumentRef { get { return Trans._DocumentRef; } }

        [DisplayAttribute(Name = "PaymentDate", ResourceType = typeof(DCTransText))]
        public DateTime PaymentDate { get { return _PaymentDate; } set { _PaymentDate = value; NotifyPropertyChanged("PaymentDate"); } }

        /// <summary>
        /// Also raises PaymentEndToEndId, because that value is derived from this one and bound
        /// views would otherwise show a stale value.
        /// </summary>
        [DisplayAttribute(Name = "PaymentRefId", ResourceType = typeof(DCTransText))]
        public Int32 PaymentRefId { get { return _PaymentRefId; } set { _PaymentRefId = value; NotifyPropertyChanged("PaymentRefId"); NotifyPropertyChanged("PaymentEndToEndId"); } }

        /// <summary>
        /// Packs CompanyId into the upper 32 bits and the reference id into the lower bits. For
        /// example, CompanyId 7 and reference 15 give 7 × 2^32 + 15 = 30064771087. A reference id
        /// of 0 yields 0.
        /// </summary>
        [DisplayAttribute(Name = "PaymentEndToEndId", ResourceType = typeof(DCTransText)), NoSQL]
        public Int64 PaymentEndToEndId { get { return (_PaymentRefId == 0 ? _PaymentRefId : (((Int64)this.CompanyId << 32) + _PaymentRefId)); } }

        [DisplayAttribute(Name = "Message", ResourceType = typeof(DCTransText))]
        [StringLength(100)]
        public string Message { get { return _Message; } set { _Message = value; NotifyPropertyChanged("Message"); } }

        [DisplayAttribute(Name = "PartialPaymentAmount", ResourceType = typeof(DCTransText))]
        [NoSQL]
        public double PartialPaymentAmount { get { return _PartialPaymentAmount; } set { _PartialPaymentAmount = value; NotifyPropertyChanged("PartialPaymentAmount"); } }

        [DisplayAttribute(Name = "VatOfCashDiscount", ResourceType = typeof(DCTransText))]
        public double VatOfCashDiscount { get { return _VatOfCashDiscount; } set { _VatOfCashDiscount = value; NotifyPropertyChanged("VatOfCashDiscount"); } }

        [DisplayAttribute(Name = "YourRef", ResourceType = typeof(DCOrderText))]
        [StringLength(60)]
        public string YourRef { get { return _YourRef; } set { _YourRef = value; NotifyPropertyChanged("YourRef"); } }

        [DisplayAttribute(Name = "VatAmount", ResourceType = typeof(DCTransText))]
        public double VatAmount { get { return _VatAmount; } set { _VatAmount = value; NotifyPropertyChanged("VatAmount"); } }

        /// <summary>
        /// The lookup uses the stored _Payment only, without the account fallback that the Payment
        /// getter applies.
        /// </summary>
        [Reporting]
        public PaymentTermClient PaymentGroup { get { return ClientHelper.GetRefClient<PaymentTermClient>(this.CompanyId, typeof(PaymentTerm), _Payment); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText)), NoSQL]
        public string Project { get { return Trans._Project; } }

        [DisplayAttribute(Name = "IsDCInvoice", ResourceType = typeof(DCTransText)), NoSQL]
        public bool IsDCInvoice { get { return Trans._IsDCInvoice; } }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient < ProjectClient> (this.CompanyId, typeof(Project), Trans._Project); } }

        /// <summary>
        /// The mandate is looked up with the transaction's account as its key.
        /// </summary>
        [Reporting]
        public DebtorPaymentMandateClient MandateRef { get { return ClientHelper.GetRefClient<DebtorPaymentMandateClient>(this.CompanyId, typeof(DebtorPaymentMandate), Trans._Account); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name; when no handler is subscribed, the
        /// null check skips the call.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself and is excluded from Newtonsoft.Json, so serializing the row
        /// does not reach the same object again through this property.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Object CalculatedFields { get { return this; } }


        /// <summary>
        /// Resolves the company record for CompanyId through Global for reporting.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }

    /// <summary>
    /// Static label provider: each property returns localized text for a fixed lookup key,
    /// evaluated again on every read.
    /// </summary>
    public class DebtorEmailSetupClientText
    {
        public static string Number { get { return Torlatec.ClientTools.Localization.lookup("Number"); } }
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string Body { get { return Torlatec.ClientTools.Localization.lookup("Body"); } }
        public static string Language { get { return Torlatec.ClientTools.Localization.lookup("Language"); } }
        /// <summary>
        /// The lookup key here is "Default" rather than the property name.
        /// </summary>
        public static string IsDefault { get { return Torlatec.ClientTools.Localization.lookup("Default"); } }
        public static string NameInEmail { get { return Torlatec.ClientTools.Localization.lookup("NameInEmail"); } }
        public static string EmailSubject { get { return Torlatec.ClientTools.Localization.lookup("EmailSubject"); } }
        public static string EmailType { get { return Torlatec.ClientTools.Localization.lookup("EmailType"); } }
        public static string EmailSendFrom { get { return Torlatec.ClientTools.Localization.lookup("EmailSendFrom"); } }
        public static string Html { get { return Torlatec.ClientTools.Localization.lookup("Html"); } }
        public static string Bcc { get { return Torlatec.ClientTools.Localization.lookup("Bcc"); } }
        public static string CC { get { return Torlatec.ClientTools.Localization.lookup("CC"); } }
        /// <summary>
        /// The SMTP-related labels use keys prefixed with SMTP, not the property names.
        /// </summary>
        public static string Host { get { return Torlatec.ClientTools.Localization.lookup("SMTPHost"); } }
        public static string Port { get { return Torlatec.ClientTools.Localization.lookup("SMTPPort"); } }
        public static string SmtpUser { get { return Torlatec.ClientTools.Localization.lookup("SMTPUser"); } }
        public static string SmtpPassword { get { return Torlatec.ClientTools.Localization.lookup("SMTPPassword"); } }
        public static string UseSSL { get { return Torlatec.ClientTools.Localization.lookup("UseSSL"); } }
        public static string ReplyTo { get { return Torlatec.ClientTools.Localization.lookup("ReplyTo"); } }
        public static string MessageType { get { return Torlatec.ClientTools.Localization.lookup("MessageType"); } }
        public static string AddSenderToCC { get { return Torlatec.ClientTools.Localization.lookup("AddSenderToCC"); } }
        public static string AllowDifferentSender { get { return Torlatec.ClientTools.Localization.lookup("AllowDifferentSender"); } }
        public static string EmployeeAsSender { get { return Torlatec.ClientTools.Localization.lookup("EmployeeAsSender"); } }
        public static string RemoveSpecialSign { get { return Torlatec.ClientTools.Localization.lookup("RemoveSpecialSign"); } }
        /// <summary>
        /// The property name and the lookup key "Provider" are spelled differently; the key is what
        /// selects the text.
        /// </summary>
        public static string Providor { get { return Torlatec.ClientTools.Localization.lookup("Provider"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string SendTo { get { return Torlatec.ClientTools.Localization.lookup("SendTo"); } }
        /// <summary>
        /// The label is read under the key "EmailSetup".
        /// </summary>
        public static string CompanySMTP { get { return Torlatec.ClientTools.Localization.lookup("EmailSetup"); } }

    }
}

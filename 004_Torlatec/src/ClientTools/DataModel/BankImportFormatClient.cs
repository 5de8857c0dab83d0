/*
 * Binds a bank-statement import format to UI labels and change notification.
 * BankImportFormatClientText turns fixed resource keys into localized labels, some built by
 * joining two lookups. BankImportFormatClient wraps the underscore fields it inherits from
 * BankImportFormat in public properties. Their Display attributes name a static property of the
 * label class, resolved through ResourceType. Each setter writes its field and then raises
 * PropertyChanged under the property's own name. Several string properties store an index, not
 * text, and convert through AppEnums on every get and set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using Torlatec.ClientTools;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Static label source for the Display attributes below. Each getter calls Localization.lookup
    /// on every read and keeps no cache here, so a label follows whatever lookup returns at that
    /// moment. A Display Name must match one of these property names exactly. The resource key
    /// passed to lookup is a separate string.
    /// </summary>
    public class BankImportFormatClientText
    {
        public static string FormatName { get { return Torlatec.ClientTools.Localization.lookup("BankFormatName"); } }
        public static string Journal { get { return Torlatec.ClientTools.Localization.lookup("Journal"); } }
        public static string BankAccount { get { return Torlatec.ClientTools.Localization.lookup("BankAccount"); } }
        /// <summary>
        /// Display(Name = "Seperator") on the char property below finds this member by name.
        /// Renaming either side alone breaks the label.
        /// </summary>
        public static string Seperator { get { return Torlatec.ClientTools.Localization.lookup("Seperator"); } }
        public static string CountryId { get { return Torlatec.ClientTools.Localization.lookup("CountryCode"); } }
        public static string DateFormat { get { return Torlatec.ClientTools.Localization.lookup("DateFormat"); } }
        public static string SkipLines { get { return Torlatec.ClientTools.Localization.lookup("SkipLines"); } }
        /// <summary>
        /// Here the property name and the lookup key differ: DatePosition reads key "Date". Display
        /// attributes use the left-hand name, not the key.
        /// </summary>
        public static string DatePosition { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string TextPosition { get { return Torlatec.ClientTools.Localization.lookup("Text"); } }
        public static string AmountPosition { get { return Torlatec.ClientTools.Localization.lookup("Amount"); } }
        public static string VoucherPos { get { return Torlatec.ClientTools.Localization.lookup("Voucher"); } }
        public static string AccountPos { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        public static string InvoicePos { get { return Torlatec.ClientTools.Localization.lookup("Invoice"); } }
        public static string DocumentPos { get { return Torlatec.ClientTools.Localization.lookup("PhysicalVoucher"); } }
        public static string ReferencePosition { get { return Torlatec.ClientTools.Localization.lookup("PaymentReference"); } }
        public static string ReverseSorting { get { return Torlatec.ClientTools.Localization.lookup("ReverseSorting"); } }
        public static string LastDate { get { return Torlatec.ClientTools.Localization.lookup("LastDate"); } }
        public static string ImportInto { get { return Torlatec.ClientTools.Localization.lookup("ImportInto"); } }
        public static string BankAccountPos{ get { return Torlatec.ClientTools.Localization.lookup("BankAccountPos"); } }
        public static string SearchText { get { return Torlatec.ClientTools.Localization.lookup("SearchText"); } }
        public static string OffsetAccountPos { get { return Torlatec.ClientTools.Localization.lookup("OffsetAccount"); } }
        public static string Format{ get { return Torlatec.ClientTools.Localization.lookup("Format"); } }
        public static string PaymentIdentification { get { return Torlatec.ClientTools.Localization.lookup("PaymentIdentification"); } }
        /// <summary>
        /// Built from two lookups. If "Amount" resolves to A and PaymentIdentification resolves to
        /// B, the label is "A (B)".
        /// </summary>
        public static string IdentifierAmountPos { get { return string.Format("{0} ({1})",Torlatec.ClientTools.Localization.lookup("Amount"), PaymentIdentification); } }
        public static string MapType { get { return Torlatec.ClientTools.Localization.lookup("MapType"); } }
        public static string PutLinesOnHold { get { return Torlatec.ClientTools.Localization.lookup("PutLinesOnHold"); } }
        public static string NotePos { get { return Torlatec.ClientTools.Localization.lookup("Note"); } }
        /// <summary>
        /// Both parts are looked up on each read, giving the form "Position-text
        /// (Identification-text)".
        /// </summary>
        public static string DCIdentifierPos { get { return string.Format("{0} ({1})", Torlatec.ClientTools.Localization.lookup("Position"), Torlatec.ClientTools.Localization.lookup("Identification")); } }
        /// <summary>
        /// Uses a dash separator, "Identification-text - Debit-text". CreditIdentifier below
        /// follows the same pattern with the Credit key.
        /// </summary>
        public static string DebetIdentifier { get { return string.Format("{0} - {1}", Torlatec.ClientTools.Localization.lookup("Identification"), Torlatec.ClientTools.Localization.lookup("Debit")); } }
        public static string CreditIdentifier { get { return string.Format("{0} - {1}", Torlatec.ClientTools.Localization.lookup("Identification"), Torlatec.ClientTools.Localization.lookup("Credit")); } }
        public static string AddVoucherNumber { get { return Torlatec.ClientTools.Localization.lookup("AssignVoucherNumber"); } }
        public static string LoginId { get { return Torlatec.ClientTools.Localization.lookup("LoginId"); } }
        public static string Password { get { return Torlatec.ClientTools.Localization.lookup("Password"); } }
        public static string InfoPos { get { return Torlatec.ClientTools.Localization.lookup("Information"); } }
        public static string CurrencyPos { get { return Torlatec.ClientTools.Localization.lookup("Currency"); } }
        public static string CurrencyAmountPos { get { return Torlatec.ClientTools.Localization.lookup("AmountCur"); } }
        public static string PhysPos { get { return Torlatec.ClientTools.Localization.lookup("Documents"); } }
        public static string Equal { get { return Torlatec.ClientTools.Localization.lookup("Equal"); } }
        public static string StartsWith { get { return Torlatec.ClientTools.Localization.lookup("StartsWith"); } }
        public static string Contains { get { return Torlatec.ClientTools.Localization.lookup("Contains"); } }
    }
}
namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Bindable view of a bank import format. Every settable property writes the inherited field
    /// directly and raises PropertyChanged afterwards. The event's sender is this instance and its
    /// name argument is the property name, which can differ from the underlying field name.
    /// </summary>
    [ClientTable(LabelKey = "BankFormatName")]
    public class BankImportFormatClient : BankImportFormat, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The key of the record, held in the inherited _Name field. It is required and capped at
        /// 40 characters by validation attributes.
        /// </summary>
        [StringLength(40), Display(Name = "FormatName", ResourceType = typeof(BankImportFormatClientText)), Key, Required]
        public string FormatName { get { return _Name; } set { _Name = value; NotifyPropertyChanged("FormatName"); } }

        /// <summary>
        /// Read-only. DateTime.MinValue is passed through untouched so callers can still compare
        /// against it for "no import yet". Any other value goes through ToLocalTime, which treats a
        /// value of Unspecified kind as UTC.
        /// </summary>
        [Display(Name = "LastDate", ResourceType = typeof(BankImportFormatClientText))]
        public DateTime LastImport { get { return _LastImport == DateTime.MinValue ? _LastImport : _LastImport.ToLocalTime(); } }
        
        /// <summary>
        /// Holds the key of a GLDailyJournal row as a string. The ForeignKey attribute names that
        /// table; nothing here checks that the key exists.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDailyJournal)), Display(Name = "Journal", ResourceType = typeof(BankImportFormatClientText))]
        public string Journal { get { return _Journal; } set { _Journal = value; NotifyPropertyChanged("Journal"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount)), Display(Name = "BankAccount", ResourceType = typeof(BankImportFormatClientText))]
        public string BankAccount { get { return _BankAccount; } set { _BankAccount = value; NotifyPropertyChanged("BankAccount"); } }

        /// <summary>
        /// At most 20 characters, enforced by the StringLength attribute rather than by the setter.
        /// </summary>
        [StringLength(20), Display(Name = "PaymentIdentification", ResourceType = typeof(BankImportFormatClientText))]
        public string PaymentIdentifier { get { return _PaymentIdentifier; } set { _PaymentIdentifier = value; NotifyPropertyChanged("PaymentIdentifier"); } }
        
        [Display(Name = "Seperator", ResourceType = typeof(BankImportFormatClientText))]
        public char Seperator { get { return _Seperator; } set { _Seperator = value; NotifyPropertyChanged("Seperator"); } }

        /// <summary>
        /// Stored as a byte in _CountryId and cast to and from CountryCode on each access.
        /// </summary>
        [Display(Name = "CountryId", ResourceType = typeof(BankImportFormatClientText))]
        public CountryCode CountryId
        {
            get => (CountryCode)_CountryId;
            set
            {
                _CountryId = (byte)value;
                NotifyPropertyChanged("CountryId");
                // CountryName is computed from the same field, so it is raised here as well.
                // Without this, a bound name column would keep showing the old country.
                NotifyPropertyChanged("CountryName");
            }
        }

        /// <summary>
        /// The label comes from DCAccountText, not from BankImportFormatClientText, so the key
        /// "CountryName" must exist there.
        /// </summary>
        [Display(Name = "CountryName", ResourceType = typeof(Torlatec.ClientTools.DataModel.DCAccountText))]
        public string CountryName
        {
            // Recomputed from CountryId on every read; nothing is cached.
            get { return UtilFunctions.CountryName(CountryId); }
            set
            {
                // UtilFunctions.SetCountry receives the typed text and the current code. Its
                // result is cast to byte and written straight to _CountryId, bypassing the
                // CountryId setter.
                _CountryId = (byte)UtilFunctions.SetCountry(value, CountryId);
                NotifyPropertyChanged("CountryName");
            }
        }

        /// <summary>
        /// The field holds a byte index into AppEnums.DateFormat. The getter maps index to text and
        /// the setter maps text back through IndexOf. A null value is ignored and raises no
        /// notification.
        /// </summary>
        [AppEnum(EnumName = "DateFormat"), Display(Name = "DateFormat", ResourceType = typeof(BankImportFormatClientText))]
        public string DateFormat { get { return AppEnums.DateFormat.ToString(_DateFormat); } set { if (value != null) { _DateFormat = (byte)AppEnums.DateFormat.IndexOf(value); NotifyPropertyChanged("DateFormat"); } } }
        
        /// <summary>
        /// Byte-typed, so it ranges from 0 to 255. The setter accepts any value in that range
        /// without checks.
        /// </summary>
        [Display(Name = "SkipLines", ResourceType = typeof(BankImportFormatClientText))]
        public byte SkipLines { get { return _SkipLines; } set { _SkipLines = value; NotifyPropertyChanged("SkipLines"); } }

        /// <summary>
        /// This and the other position properties are bytes written without validation. They differ
        /// only in the inherited field they use and the name they raise.
        /// </summary>
        [Display(Name = "DatePosition", ResourceType = typeof(BankImportFormatClientText))]
        public byte DatePosition { get { return _DatePos; } set { _DatePos = value; NotifyPropertyChanged("DatePosition"); } }

        [Display(Name = "TextPosition", ResourceType = typeof(BankImportFormatClientText))]
        public byte TextPosition { get { return _TextPos; } set { _TextPos = value; NotifyPropertyChanged("TextPosition"); } }
        
        [Display(Name = "AmountPosition", ResourceType = typeof(BankImportFormatClientText))]
        public byte AmountPosition { get { return _AmountPos; } set { _AmountPos = value; NotifyPropertyChanged("AmountPosition"); } }

        [Display(Name = "VoucherPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte VoucherPos { get { return _VoucherPos; } set { _VoucherPos = value; NotifyPropertyChanged("VoucherPos"); } }

        [Display(Name = "InvoicePos", ResourceType = typeof(BankImportFormatClientText))]
        public byte InvoicePos { get { return _InvoicePos; } set { _InvoicePos = value; NotifyPropertyChanged("InvoicePos"); } }

        /// <summary>
        /// The property name ReferencePosition maps to field _RefPos. The notification carries the
        /// property name, not the field name.
        /// </summary>
        [Display(Name = "ReferencePosition", ResourceType = typeof(BankImportFormatClientText))]
        public byte ReferencePosition { get { return _RefPos; } set { _RefPos = value; NotifyPropertyChanged("ReferencePosition"); } }

        [Display(Name = "DocumentPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte DocumentPos { get { return _DocumentPos; } set { _DocumentPos = value; NotifyPropertyChanged("DocumentPos"); } }

        [Display(Name = "AccountPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte AccountPos { get { return _AccountPos; } set { _AccountPos = value; NotifyPropertyChanged("AccountPos"); } }
        
        [Display(Name = "IdentifierAmountPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte IdentifierAmountPos { get { return _IdentifierAmountPos; } set { _IdentifierAmountPos = value; NotifyPropertyChanged("IdentifierAmountPos"); } }

        [Display(Name = "OffsetAccountPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte OffsetAccountPos { get { return _OffsetAccountPos; } set { _OffsetAccountPos = value; NotifyPropertyChanged("OffsetAccountPos"); } }

        [Display(Name = "CurrencyPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte CurrencyPos { get { return _CurrencyPos; } set { _CurrencyPos = value; NotifyPropertyChanged("CurrencyPos"); } }

        [Display(Name = "CurrencyAmountPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte CurrencyAmountPos { get { return _CurrencyAmountPos; } set { _CurrencyAmountPos = value; NotifyPropertyChanged("CurrencyAmountPos"); } }

        [Display(Name = "InfoPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte InfoPos { get { return _InfoPos; } set { _InfoPos = value; NotifyPropertyChanged("InfoPos"); } }

        /// <summary>
        /// Uses the BankImportFormatType enum directly, with no index conversion, unlike the
        /// AppEnum-backed strings.
        /// </summary>
        [Display(Name = "Format", ResourceType = typeof(BankImportFormatClientText))]
        public Torlatec.DataModel.BankImportFormatType Format { get { return _Format; } set { _Format = value; NotifyPropertyChanged("Format"); } }

        /// <summary>
        /// The Display label key is ReverseSorting, but notifications are raised as "Reverse".
        /// Bindings must use the property name.
        /// </summary>
        [Display(Name = "ReverseSorting", ResourceType = typeof(BankImportFormatClientText))]
        public bool Reverse { get { return _Reverse; } set { _Reverse = value; NotifyPropertyChanged("Reverse"); } }

        /// <summary>
        /// The same index-to-text pattern as DateFormat, using AppEnums.AccountSide. The IndexOf
        /// result is assigned without a byte cast, so the field's type follows what IndexOf
        /// returns.
        /// </summary>
        [AppEnum(EnumName = "AccountSide"), Display(Name = "BankAccountPos", ResourceType = typeof(BankImportFormatClientText))]
        public string BankAccountPos { get { return AppEnums.AccountSide.ToString(_BankAccountPos); } set { if (value != null) { _BankAccountPos = AppEnums.AccountSide.IndexOf(value); NotifyPropertyChanged("BankAccountPos"); } } }

        /// <summary>
        /// Text is translated through AppEnums.BankImportInto. A null value leaves the field and
        /// the notification untouched.
        /// </summary>
        [AppEnum(EnumName = "BankImportInto"), Display(Name="ImportInto", ResourceType = typeof(BankImportFormatClientText))]
        public string ImportInto { get { return AppEnums.BankImportInto.ToString(_ImportInto); } set { if (value != null) { _ImportInto = AppEnums.BankImportInto.IndexOf(value); NotifyPropertyChanged("ImportInto"); } } }

        [Display(Name = "PutLinesOnHold", ResourceType = typeof(BankImportFormatClientText))]
        public bool PutLinesOnHold { get { return _PutLinesOnHold; } set { _PutLinesOnHold = value; NotifyPropertyChanged("PutLinesOnHold"); } }

        [Display(Name = "DCIdentifierPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte DCIdentifierPos { get { return _DCIdentifierPos; } set { _DCIdentifierPos = value; NotifyPropertyChanged("DCIdentifierPos"); } }

        /// <summary>
        /// Capped at 10 characters by validation, the same as CreditIdentifier.
        /// </summary>
        [StringLength(10), Display(Name = "DebetIdentifier", ResourceType = typeof(BankImportFormatClientText))]
        public string DebetIdentifier { get { return _DebetIdentifier; } set { _DebetIdentifier = value; NotifyPropertyChanged("DebetIdentifier"); } }

        [StringLength(10), Display(Name = "CreditIdentifier", ResourceType = typeof(BankImportFormatClientText))]
        public string CreditIdentifier { get { return _CreditIdentifier; } set { _CreditIdentifier = value; NotifyPropertyChanged("CreditIdentifier"); } }

        /// <summary>
        /// There is no ResourceType here, so the literal "IBAN" is used as the label and is not
        /// localized.
        /// </summary>
        [Display(Name = "IBAN")]
        public byte IBANFormat { get { return _IBANFormat; } set { _IBANFormat = value; NotifyPropertyChanged("IBANFormat"); } }

        [Display(Name = "NotePos", ResourceType = typeof(BankImportFormatClientText))]
        public byte NotePos { get { return _NotePos; } set { _NotePos = value; NotifyPropertyChanged("NotePos"); } }

        [Display(Name = "AddVoucherNumber", ResourceType = typeof(BankImportFormatClientText))]
        public bool AddVoucherNumber { get { return _AddVoucherNumber; } set { _AddVoucherNumber = value; NotifyPropertyChanged("AddVoucherNumber"); } }

        [Display(Name = "LoginId", ResourceType = typeof(BankImportFormatClientText))]
        public string LoginId { get { return _LoginId; } set { _LoginId = value; NotifyPropertyChanged("LoginId"); } }

        /// <summary>
        /// A plain string kept in _Password. The getter hands back the stored value as is.
        /// </summary>
        [Display(Name = "Password", ResourceType = typeof(BankImportFormatClientText))]
        public string Password { get { return _Password; } set { _Password = value; NotifyPropertyChanged("Password"); } }

        [Display(Name = "PhysPos", ResourceType = typeof(BankImportFormatClientText))]
        public byte PhysPos { get { return _PhysPos; } set { _PhysPos = value; NotifyPropertyChanged("PhysPos"); } }

        /// <summary>
        /// Raised synchronously by NotifyPropertyChanged on the thread that runs the setter.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a notification for any name, such as a derived value.
        /// With no subscribers the null check makes the call a no-op.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }
    }
}

/*
 * Defines the client-side row types for ledger data: read-only VAT summaries per debtor or
 * creditor, editable transaction types with an account and an offset account, and a read-only
 * posting log. It also holds comparers that sort those rows, localized VAT column labels, and
 * cache filters that split VAT codes into sales and purchase codes. Each client class wraps the
 * underscore fields of its base record in attributed properties. Related records are looked up
 * through ClientHelper or Global by company id, record type and key. GLTransTypeClient raises
 * PropertyChanged on edits, and changing either account type clears the matching account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Orders summary rows by debtor/creditor account first and VAT code second, using
    /// culture-sensitive String.Compare, where null sorts before any string. For example,
    /// ("100","S25") comes before ("100","U25"), which comes before ("200","S25"). Both arguments
    /// are cast directly, so any object that is not a GLTransDCSum throws InvalidCastException.
    /// </summary>
    public class GLTransDCSumCmp : IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (GLTransDCSum)_x;
            var y = (GLTransDCSum)_y;
            var cmp = String.Compare(x._DCAccount, y._DCAccount);
            if (cmp != 0)
                return cmp;
            return String.Compare(x._Vat, y._Vat);
        }
    }

    /// <summary>
    /// Read-only VAT summary row; the attribute forbids insert, update and delete. Account,
    /// AccountType, Date and Dimension1 to Dimension5 return only null or a default DateTime, so
    /// they carry attributes but never data.
    /// </summary>
    [ClientTable(LabelKey = "VATprDC", CanDelete = false, CanUpdate = false, CanInsert = false, Backup = false)]
    public class GLTransDCSumClient : GLTransDCSum
    {
        /// <summary>
        /// Backing cache for dcRec, set on the first lookup that returns a record and reused
        /// afterwards.
        /// </summary>
        DCAccount _dcRec;

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "Account", ResourceType = typeof(GLTableText))]
        public string Account { get { return null; } }
        
        [Display(Name = "AccountType", ResourceType = typeof(GLTableText))]
        [AppEnum(EnumName = "GLAccountTypes")]
        public string AccountType { get { return null; } }

        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
        public System.DateTime Date { get { return new DateTime(); } }

        /// <summary>
        /// Together with Vat and VatOperation, this is one of three [Key] properties, so a summary
        /// row is identified by account, VAT code and VAT operation.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "SourceAccount", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public string DCAccount { get { return _DCAccount; } }

        [Display(Name = "Reference", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "GLAccountType")]
        public string DCType { get { return AppEnums.GLAccountType.ToString((int)_DCType); } }

        /// <summary>
        /// Resolves the account record lazily. A creditor type reads the Creditor table, and every
        /// other type, assets included, reads Debtor. A null result is not cached, so each later
        /// access repeats the lookup.
        /// </summary>
        DCAccount dcRec
        {
            get
            {
                if (_dcRec != null)
                    return _dcRec;
                // The assignment inside the return stores the result in _dcRec and returns it in
                // one step; "as DCAccount" yields null rather than throwing if the reference is
                // another type.
                if (_DCType == (byte)GLJournalAccountType.Creditor)
                    return _dcRec = ClientHelper.GetRef(_CompanyId, typeof(Creditor), _DCAccount) as DCAccount;
                else
                    return _dcRec = ClientHelper.GetRef(_CompanyId, typeof(Debtor), _DCAccount) as DCAccount;
            }
        }

        [Display(Name = "AccountName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string AccountName { get { var dc = dcRec; return (dc != null) ? dc._Name : null; } }

        [Display(Name = "Group", ResourceType = typeof(InvSumsText))]
        public string Group { get { var dc = dcRec; return (dc != null) ? dc._Group : null; } }

        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public string CompanyRegNo { get { var dc = dcRec; return (dc != null) ? dc._LegalIdent : null; } }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country { get { var dc = dcRec; return (dc != null) ? dcRec._Country : 0; } }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName { get { return UtilFunctions.CountryName(Country); } }


        [Display(Name = "VatZone", ResourceType = typeof(DCAccountText))]
        [AppEnum(EnumName = "VatZones")]
        public string VatZone { get { var dc = dcRec; return (dc != null) ? AppEnums.VatZones.ToString((int)dcRec._VatZone) : null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public string Vat { get { return _Vat; } }

        [ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        [Display(Name = "VatOperation", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public string VatOperation { get { return _VatOperation; } }

        [Display(Name = "VatOperationName", ResourceType = typeof(GLVatText))]
        [NoSQL]
        public string VatOperationName { get { return ClientHelper.GetName(_CompanyId, typeof(GLVatType), _VatOperation); } }

        [Display(Name = "VatAmount", ResourceType = typeof(GLDailyJournalText))]
        public double AmountVat { get { return _AmountVat; } }

        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Amount { get { return _Amount; } }

        [Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Debit { get { return _Amount > 0d ? _Amount : 0d; } }

        [Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Credit { get { return _Amount < 0 ? -_Amount : 0d; } }

        [Reporting]
        public GLVatClient VatRef { get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat); } }

        [Reporting]
        public DebtorClient Debtor { get { return (_DCType == (byte)GLJournalAccountType.Debtor) ? ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _DCAccount) : null; } }

        [Reporting]
        public CreditorClient Creditor { get { return (_DCType == (byte)GLJournalAccountType.Creditor) ? ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Creditor), _DCAccount) : null; } }

        [Reporting]
        public FamClient AssetRef { get { return (_DCType == (byte)GLJournalAccountType.Asset) ? ClientHelper.GetRefClient<FamClient>(_CompanyId, typeof(FAM), _DCAccount) : null; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(_CompanyId); } }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return null; } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return null; } }

    }

    /// <summary>
    /// Editable transaction type; each setter stores its field and raises PropertyChanged so bound
    /// views refresh.
    /// </summary>
    [ClientTable(LabelKey = "TransTypes")]
    public class GLTransTypeClient : GLTransType, INotifyPropertyChanged
    {
        [StringLength(40)]
        [Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        [Required]
        public string TransType
        {
            get { return _TransType; }
            // Raises the notification even when the value is unchanged, unlike the Account
            // setters, which compare first.
            set
            {
                _TransType = value;
                NotifyPropertyChanged("TransType");
            }
        }

        [StringLength(10)]
        [Display(Name = "LookupId", ResourceType = typeof(GLDailyJournalText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "GLAccountType")]
        public string AccountType
        {
            // Returns the name of the stored type by index into the GLAccountType enum list.
            get { return (AppEnums.GLAccountType.ToString((int)_AccountType)); }
            // A null name is ignored. Otherwise the name is turned into an index, and only a real
            // change stores it, notifies, and clears Account. The type is stored before Account is
            // cleared, so AccountName listeners see the new type.
            set
            {
                if (value == null)
                    return;
                var idx = (GLJournalAccountType)AppEnums.GLAccountType.IndexOf(value);
                if (idx != _AccountType)
                {
                    _AccountType = idx;
                    NotifyPropertyChanged("AccountType");
                    // Goes through the Account setter, so Account and AccountName notifications
                    // fire only if an account was set.
                    Account = null;
                }
            }
        }

        /// <summary>
        /// No fixed foreign table and no validation, since the account is resolved by getName
        /// together with the current account type.
        /// </summary>
        [ForeignKey(ForeignKeyTable = null, IsValidate = false)]
        [Display(Name = "Account", ResourceType = typeof(GLDailyJournalText))]
        public string Account
        {
            get { return _Account; }
            set
            {
                // Blank or whitespace input becomes null, so "" and null compare equal and raise
                // no notification.
                if (String.IsNullOrWhiteSpace(value))
                    value = null;
                if (_Account != value)
                {
                    _Account = value;
                    NotifyPropertyChanged("Account");
                    // AccountName is computed from _Account, so its listeners are told to re-read
                    // it too.
                    NotifyPropertyChanged("AccountName");
                }
            }
        }

        [Display(Name = "PostOffsetAccountType", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "GLAccountType")]
        public string OffsetAccountType
        {
            // Mirrors AccountType for the offset side: a change stores the new index and clears
            // OffsetAccount.
            get { return (AppEnums.GLAccountType.ToString((int)_OffsetAccountType)); }
            set
            {
                if (value == null)
                    return;
                var idx = (GLJournalAccountType)AppEnums.GLAccountType.IndexOf(value);
                if (idx != _OffsetAccountType)
                {
                    _OffsetAccountType = idx;
                    NotifyPropertyChanged("OffsetAccountType");
                    OffsetAccount = null;
                }
            }
        }

        [ForeignKey(ForeignKeyTable = null, IsValidate = false)]
        [Display(Name = "OffsetAccount", ResourceType = typeof(GLDailyJournalText))]
        public string OffsetAccount
        {
            get { return _OffsetAccount; }
            set
            {
                // Normalizes blank input to null, as Account does, before comparing with the
                // stored value.
                if (String.IsNullOrWhiteSpace(value))
                    value = null;
                if (_OffsetAccount != value)
                {
                    _OffsetAccount = value;
                    NotifyPropertyChanged("OffsetAccount");
                    // OffsetAccountName depends on _OffsetAccount, so it is notified alongside.
                    NotifyPropertyChanged("OffsetAccountName");
                }
            }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string AccountName
        {
            // Computed on every read from the stored account, its type as a byte, and the company
            // id.
            get { return GLDailyJournalLineClient.getName(_Account, (byte)_AccountType, this.CompanyId); }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string OffsetAccountName
        {
            get { return GLDailyJournalLineClient.getName(_OffsetAccount, (byte)_OffsetAccountType, this.CompanyId); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; does nothing when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

    }



    /// <summary>
    /// Sorts log rows newest first, because each comparison passes y before x. For equal times, the
    /// higher JournalPostedId comes first. For example, with x id 5 and y id 7 the result is 7-5=2,
    /// so x sorts after y.
    /// </summary>
    public class GLTransLogSort : IComparer<GLTransLogClient>, IComparer
    {
        public int Compare(object x, object y)
        {
            // The non-generic overload casts both objects and delegates, so sorting behaves the
            // same through either interface.
            return this.Compare((GLTransLogClient)x, (GLTransLogClient)y);
        }

        public int Compare(GLTransLogClient x, GLTransLogClient y)
        {
            var c = DateTime.Compare(y._Time, x._Time);
            if (c != 0)
                return c;
            return y._JournalPostedId - x._JournalPostedId;
        }
    }

    /// <summary>
    /// Read-only posting log row; the attribute forbids insert, update and delete. Time,
    /// JournalPostedId and Voucher are marked as keys.
    /// </summary>
    [ClientTable(LabelKey = "GLTransLog", Backup = false, CanInsert = false, CanDelete = false, CanUpdate = false)]
    public class GLTransLogClient : GLTransLog
    {
        [NoSQL]
        [Display(Name = "UserName", ResourceType = typeof(VouchersClientText))]
        public string UserName { get { return _ByUserName; } }

        [Display(Name = "Uid")]
        public int ByUser { get { return _ByUser; } }

        [Display(Name = "CreateDate", ResourceType = typeof(VouchersClientText))]
        [Key]
        public DateTime Time { get { return _Time.ToLocalTime(); } }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public int JournalPostedId { get { return _JournalPostedId; } }

        [Display(Name = "PostingDate", ResourceType = typeof(VouchersClientText))]
        public DateTime TransDate { get { return _TransDate; } }

        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return _Amount; } }

        [Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public int Voucher { get { return _Voucher; } }

        [Display(Name = "InvoiceNumber", ResourceType = typeof(DCInvoiceText))]
        public int Invoice { get { return _Invoice; } }

        [Display(Name = "Action", ResourceType = typeof(VouchersClientText))]
        [AppEnum(EnumName = "TransLogActions")]
        public string Action { get { return AppEnums.TransLogActions.ToString((int)_Action); } }

        [Display(Name = "Reference", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "GLDailyJournalPostedReference")]
        public string JournalType { get { return AppEnums.GLDailyJournalPostedReference.ToString((int)_JournalType); } }

        [Display(Name = "ReferenceId", ResourceType = typeof(GLDailyJournalText))]
        public int Journal { get { return _Journal; } }

        [Display(Name = "Comment", ResourceType = typeof(GLDailyJournalText))]
        public string Comment { get { return _Comment; } }

        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string TransText { get { return _TransText; } }

        [Display(Name = "Journal", ResourceType = typeof(GLDailyJournalText))]
        public string JournalName { get { return (_JournalType == GLDailyJournalPostedReference.DailyJournal) ? ClientHelper.GetName(this.CompanyId, typeof(GLDailyJournal), _Journal) : null; } }

        [Reporting]
        public GLDailyJournalClient JournalRef { get { return (_JournalType == GLDailyJournalPostedReference.DailyJournal) ? ClientHelper.GetRefClient<GLDailyJournalClient>(this.CompanyId, typeof(GLDailyJournal), _Journal) : null; } }

    }

    /// <summary>
    /// Static display labels for VAT columns, used as Display ResourceType. Each property performs
    /// its lookup when read. Some join two lookups; AccountRate2, for example, builds
    /// "&lt;LedgerAccount&gt; (&lt;Rate&gt; 2)".
    /// </summary>
    public class GLVatText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Account { get { return Localization.lookup("LedgerAccount"); } }
        public static string OffsetAccount { get { return Localization.lookup("OffsetAccount"); } }
        public static string UnrealizedAccount { get { return Localization.lookup("UnrealizedVat"); } }
        public static string AccountRate2 { get { return String.Format("{0} ({1} 2)", Localization.lookup("LedgerAccount"), Localization.lookup("Rate")); } }
        public static string OffsetAccountRate2 { get { return String.Format("{0} ({1} 2)", Localization.lookup("OffsetAccount"), Localization.lookup("Rate")); } }
        public static string Rate { get { return Localization.lookup("Rate"); } }
        /// <summary>
        /// Appends "(2)" directly with no space, while AccountRate2 and similar use " (... 2)"
        /// formatting.
        /// </summary>
        public static string Rate2 { get { return Localization.lookup("Rate") + "(2)"; } }
        public static string NewRate { get { return String.Format("{0} ({1})", Localization.lookup("Rate"), Localization.lookup("FromDate")); } }
        public static string NewRate2 { get { return String.Format("{0}(2) ({1})", Localization.lookup("Rate"), Localization.lookup("FromDate")); } }
        public static string Date { get { return Localization.lookup("FromDate"); } }
        public static string VATtype { get { return Localization.lookup("VATtype"); } }
        public static string VATmethod { get { return Localization.lookup("CalculationBase"); } }
        public static string Rate1Vat { get { return Localization.lookup("VatCodeOnTransaction"); } }
        public static string Rate2Vat { get { return Localization.lookup("VatCodeOnTransaction") + "(2)"; } }
        public static string ExternalCode { get { return Localization.lookup("ExternalCode"); } }
        public static string ModelBoxId { get { return Localization.lookup("VatBox"); } }
        public static string Code { get { return Localization.lookup("Code"); } }
        public static string Record { get { return Localization.lookup("Record"); } }
        public static string Text { get { return Localization.lookup("Text"); } }
        public static string AmountBase { get { return Localization.lookup("AmountBase"); } }
        public static string VATamount { get { return Localization.lookup("VATamount"); } }
        public static string VatOperationName { get { return Localization.lookup("VatOperationName"); } }
        public static string PrimaryKey { get { return Localization.lookup("PrimaryKey"); } }
        public static string ShowZeroOnInvoice { get { return Localization.lookup("ShowZeroOnInvoice"); } }
        public static string Rate2PartOfBrutto { get { return Localization.lookup("Rate2PartOfBrutto"); } }
        public static string FollowAccount { get { return Localization.lookup("UseTransAccount"); } }
        public static string FollowAccount2 { get { return String.Format("{0} ({1} 2)", Localization.lookup("UseTransAccount"), Localization.lookup("Rate")); } }
        public static string TypeSales { get { return Localization.lookup("VatOperation") + ", " + Localization.lookup("Sales"); } }
        public static string TypeBuy { get { return Localization.lookup("VatOperation") + ", " + Localization.lookup("Purchase"); } }
        public static string Operation { get { return Localization.lookup("Operation"); } }
        public static string OffsetVatOperation { get { return String.Format("{0} ({1})", Localization.lookup("VatOperation"), Localization.lookup("OffsetAccount")); } }
        public static string OffsetVatOperationName { get { return String.Format("{0} ({1})", Localization.lookup("VatOperationName"), Localization.lookup("OffsetAccount")); } }
        public static string VatCountry { get { return Localization.lookup("VatCountry"); } }
        public static string BusinessCountry { get { return Localization.lookup("BusinessCountry"); } }
        public static string ShipmentCountry { get { return Localization.lookup("ShipmentCountry"); } }
        public static string MOSSType { get { return Localization.lookup("MOSSType"); } }
        public static string RateType { get { return Localization.lookup("RateType"); } }
    }
    
    /// <summary>
    /// Cache filter that accepts only VAT codes whose type is Sales; IsValid casts each record to
    /// GLVat, so it expects a GLVat cache.
    /// </summary>
    public class VatSalesSQLCacheFilter : SQLCacheFilter
    {
        public VatSalesSQLCacheFilter(SQLCache cache) : base(cache) { }

        public override bool IsValid(object rec)
        {
            var m = (GLVat)rec;
            return m._VatType == GLVatSaleBuy.Sales;
        }
    }

    /// <summary>
    /// Counterpart of VatSalesSQLCacheFilter that accepts only VAT codes of type Buy.
    /// </summary>
    public class VatBuySQLCacheFilter : SQLCacheFilter
    {
        public VatBuySQLCacheFilter(SQLCache cache) : base(cache) { }

        public override bool IsValid(object rec)
        {
            var m = (GLVat)rec;
            return m._VatType == GLVatSaleBuy.Buy;
        }
    }
}

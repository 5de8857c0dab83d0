/*
 * Wraps one daily journal line's backing fields in bindable properties. These properties turn
 * stored codes into display strings and back, normalise input, and raise PropertyChanged for each
 * property they change, including derived ones such as Amount, AccountName, HasVoucher and
 * HasNote. Within each pair of debit and credit setters, in both company and foreign currency,
 * assigning a non-zero side clears the other side, so a line carries at most one side. Amount and
 * AmountCur are computed as debit minus credit, and writes to them go back through those setters.
 * Names and referenced records are looked up through ClientHelper with the line's company id,
 * which Journal fills from the global company while it is still zero. After an import, PostImport
 * fills blank accounts from the transaction type, then VAT and dimensions from the GL account, in
 * that order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.API.System;
using Torlatec.DataModel;
using System.Xml.Serialization;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Client-side row over GLDailyJournalLine. It implements INotifyPropertyChanged for binding
    /// and IDefaultValues so that an importer can call OnInit and PostImport on each line.
    /// </summary>
    [ClientTable(LabelKey = "LedgerDailyJournal")]
    public class GLDailyJournalLineClient : GLDailyJournalLine, System.ComponentModel.INotifyPropertyChanged, IDefaultValues
    {

        /// <summary>
        /// First key part, backed by the journal id. Unlike PrimaryKey2Id, its setter raises no
        /// change notification.
        /// </summary>
        [Key]
        public int PrimaryKey1Id
        {
            get { return _JournalId; }
            set { _JournalId = value; }
        }

        [Key, Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        public int PrimaryKey2Id
        {
            get { return _RowId; }
            set { _RowId = value; NotifyPropertyChanged("PrimaryKey2Id"); }
        }

        /// <summary>
        /// Shows the journal as its key string, while storing only the numeric _JournalId.
        /// </summary>
        [Display(Name = "Journal", ResourceType = typeof(GLDailyJournalText))]
        public string Journal
        {
            get
            {
                // A zero journal id means no journal is set, so the getter returns null. If the
                // journal record can't be resolved, the getter falls back to the id as text, so a
                // journal with id 17 but no loaded record shows as "17".
                if (_JournalId != 0)
                {
                    // Lazily adopts the global company id, so that later lookups on this line,
                    // such as the names and references below, use the same company.
                    if (_CompanyId == 0) _CompanyId = Company.GetGlobalCompanyId();
                    return ClientHelper.GetRefForceLoad(_CompanyId, typeof(GLDailyJournal), _JournalId)?.KeyStr ?? NumberConvert.ToString(_JournalId);
                }
                return null;
            }
            set
            {
                if (_CompanyId == 0) _CompanyId = Company.GetGlobalCompanyId();
                // The typed text is first resolved as a journal key through a forced load of
                // GLDailyJournal records.
                var v = ClientHelper.GetRefForceLoad(_CompanyId, typeof(GLDailyJournal), value);
                if (v != null)
                {
                    // Keeps the old id so that Journal is notified only when SetMaster actually
                    // moved the line to a different journal.
                    var old = _JournalId;
                    SetMaster(v);
                    if (old != _JournalId)
                        NotifyPropertyChanged("Journal");
                }
                else if (value != null)
                {
                    // When no journal matches the text, the value is tried as a number. For
                    // example, "42" sets _JournalId to 42 directly without calling SetMaster or
                    // raising a notification, while text that converts to 0 leaves the id
                    // unchanged.
                    var n = (int)NumberConvert.ToInt(value);
                    if (n != 0)
                        _JournalId = n;
                }
            }
        }

        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
        public DateTime Date
        {
            get { return _Date; }
            set { if (_Date == value) return; _Date = value; NotifyPropertyChanged("Date"); }
        }

        [Display(Name = "DocumentDate", ResourceType = typeof(GLDailyJournalText))]
        public DateTime DocumentDate
        {
            get { return _DocumentDate; }
            set { if (_DocumentDate == value) return; _DocumentDate = value; NotifyPropertyChanged("DocumentDate"); }
        }

        [AppEnum(EnumName = "GLAccountType"), Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        public string AccountType
        {
            // The stored byte is an index into the GLAccountType enum list and is shown as its
            // display text.
            get { return AppEnums.GLAccountType.ToString(_AccountType); }
            set
            {
                // A null value is ignored, so the type can't be cleared through this setter.
                if (value != null)
                {
                    // Converts the display text back to its enum index, narrowed to a byte.
                    var newval = (byte)AppEnums.GLAccountType.IndexOf(value);
                    if (_AccountType != newval)
                    {
                        _AccountType = newval;
                        NotifyPropertyChanged("AccountType");
                        // Changing the account type clears the account, because an account number
                        // is only meaningful for its type. Through the Account setter, this also
                        // notifies Account and AccountName when an account was set.
                        Account = null;
                    }
                }
            }
        }

        [ForeignKey(ForeignKeyTable = null, IsValidate = false)]
        [Display(Name = "Account", ResourceType = typeof(GLDailyJournalText))]
        public string Account
        {
            get { return _Account; }
            set
            {
                // Blank or whitespace-only input, such as "  ", is stored as null, so "no account"
                // has a single representation.
                if (String.IsNullOrWhiteSpace(value))
                    value = null;
                if (_Account != value)
                {
                    _Account = value;
                    NotifyPropertyChanged("Account");
                    // AccountName is derived from _Account and _AccountType, so binders must
                    // refresh it whenever the account changes.
                    NotifyPropertyChanged("AccountName");
                }
            }
        }

        [AppEnum(EnumName = "GLAccountType"), Display(Name = "PostOffsetAccountType", ResourceType = typeof(GLDailyJournalText))]
        public string OffsetAccountType
        {
            get { return AppEnums.GLAccountType.ToString(_OffsetAccountType); }
            set
            {
                // Mirrors AccountType for the offset side. A null value is ignored, and a real
                // change clears OffsetAccount.
                if (value != null)
                {
                    var newval = (byte)AppEnums.GLAccountType.IndexOf(value);
                    if (_OffsetAccountType != newval)
                    {
                        _OffsetAccountType = newval;
                        NotifyPropertyChanged("OffsetAccountType");
                        OffsetAccount = null;
                    }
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
                // Same null normalisation as Account, with OffsetAccountName refreshed because it
                // is derived from the offset account.
                if (string.IsNullOrWhiteSpace(value))
                    value = null;
                if (_OffsetAccount != value)
                {
                    _OffsetAccount = value;
                    NotifyPropertyChanged("OffsetAccount");
                    NotifyPropertyChanged("OffsetAccountName");
                }
            }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalLineText))]
        public string Vat
        {
            get { return _Vat; }
            // The VAT setters return early on an unchanged value, so reassigning the same code
            // raises no event.
            set { if (_Vat == value) return; _Vat = value; NotifyPropertyChanged("Vat"); }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLVatType))]
        [Display(Name = "VatOperation", ResourceType = typeof(GLDailyJournalLineText))]
        public string VatOperation
        {
            get { return _VatOperation; }
            set { if (_VatOperation == value) return; _VatOperation = value; NotifyPropertyChanged("VatOperation"); }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "OffsetVat", ResourceType = typeof(GLDailyJournalLineText))]
        public string OffsetVat
        {
            get { return _OffsetVat; }
            set { if (_OffsetVat == value) return; _OffsetVat = value; NotifyPropertyChanged("OffsetVat"); }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLVatType))]
        [Display(Name = "VatOffsetOperation", ResourceType = typeof(GLDailyJournalLineText))]
        public string VatOffsetOperation
        {
            get { return _VatOffsetOperation; }
            set { if (_VatOffsetOperation == value) return; _VatOffsetOperation = value; NotifyPropertyChanged("VatOffsetOperation"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLTransType)), Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        public string TransType
        {
            get { return _TransType; }
            set
            {
                // Unlike most setters here, this one notifies even when the value is unchanged.
                _TransType = value; NotifyPropertyChanged("TransType");
            }
        }

        [Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
        public int Voucher
        {
            get { return _Voucher; }
            set { if (_Voucher == value) return; _Voucher = value; NotifyPropertyChanged("Voucher"); }
        }

        [Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public string Invoice
        {
            get { return _Invoice; }
            set { _Invoice = value; NotifyPropertyChanged("Invoice"); }
        }

        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        [StringLength(50)]
        public string Text
        {
            get { return _Text; }
            set
            {
                // Silently truncates to the 50 characters declared by StringLength. A 60-character
                // string keeps its first 50, and null passes through as null.
                _Text = (value == null || value.Length <= 50) ? value : value.Substring(0, 50);
                NotifyPropertyChanged("Text");
            }
        }

        [Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        public double? Debit
        {
            // The stored double is passed through ClientHelper.DoubleTestNull before being exposed
            // as a nullable value to the grid.
            get { return ClientHelper.DoubleTestNull(_Debit); }
            set
            {
                // A non-null value sets the debit side. A null value only clears the debit and
                // leaves the credit as it was.
                if (value != null)
                {
                    var v = value.Value;
                    // An unchanged value returns before any notification.
                    if (_Debit == v)
                        return;
                    // A negative debit is moved to the credit side when the company disallows
                    // negative debit and credit. For example, Debit = -5 gives Credit 5 and Debit
                    // 0, with Credit, Debit and Amount notified.
                    if (v < 0 && !SupportMinusDC())
                    {
                        _Credit = -v;
                        _Debit = 0d;
                        NotifyPropertyChanged("Credit");
                    }
                    else
                    {
                        // A non-negative debit, or a negative one the company allows, is stored as
                        // given. Any existing credit is zeroed, so entering Debit 100 on a line
                        // with Credit 30 leaves 100 / 0.
                        _Debit = v;
                        if (_Credit != 0)
                        {
                            _Credit = 0d;
                            NotifyPropertyChanged("Credit");
                        }
                    }
                }
                else
                {
                    // Clearing an already-zero debit is a no-op with no events.
                    if (_Debit == 0)
                        return;
                    _Debit = 0d;
                }

                // Both the side itself and the derived Amount are refreshed on every change that
                // reaches this point.
                NotifyPropertyChanged("Debit");
                NotifyPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Decides whether negative debit and credit amounts may be stored as entered.
        /// </summary>
        private bool SupportMinusDC()
        {
            // A line with no company yet is treated as allowing negatives.
            if (_CompanyId == 0)
                return true;
            var company = Company.Get(_CompanyId);
            // A missing company also allows negatives. Only an AllowMinusDebCre value of exactly
            // false forbids them.
            return (company == null || company.AllowMinusDebCre != false);
        }

        [Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        public double? Credit
        {
            get { return ClientHelper.DoubleTestNull(_Credit); }
            set
            {
                // Mirror image of Debit. For example, Credit = -8 in a company that disallows
                // negatives gives Debit 8 and Credit 0, and a non-negative credit zeroes any
                // existing debit.
                if (value != null)
                {
                    var v = value.Value;
                    if (_Credit == v)
                        return;

                    if (v < 0 && !SupportMinusDC())
                    {
                        _Debit = -v;
                        _Credit = 0d;
                        NotifyPropertyChanged("Debit");
                    }
                    else
                    {
                        _Credit = v;
                        if (_Debit != 0)
                        {
                            _Debit = 0d;
                            NotifyPropertyChanged("Debit");
                        }
                    }
                }
                else
                {
                    // As with Debit, null clears only this side and returns silently if it is
                    // already zero.
                    if (_Credit == 0)
                        return;
                    _Credit = 0d;
                }

                NotifyPropertyChanged("Credit");
                NotifyPropertyChanged("Amount");
            }
        }
        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double Amount
        {
            // The signed net amount: positive for debit, negative for credit. With Debit 0 and
            // Credit 40 it returns -40.
            get { return _Debit - _Credit; }
            set
            {
                // The sign chooses the side. For example, 250 goes through Debit, which zeroes the
                // credit, and -40 becomes Credit = 40. Because that credit is positive, the
                // negative-amount rule in the Credit setter is not involved.
                if (value > 0d)
                {
                    Debit = value;
                }
                else if (value < 0d)
                {
                    Credit = -value;
                }
                else
                {
                    // Zero clears both sides, each through its own setter, so each side raises its
                    // events only if it was non-zero.
                    Debit = 0;
                    Credit = 0;
                }
            }
        }

        [AppEnum(EnumName = "Currencies", Enumtype = typeof(Currencies))]
        [Display(Name = "Currency", ResourceType = typeof(GLDailyJournalText))]
        public string Currency
        {
            get { return AppEnums.Currencies.ToString(_Currency); }
            set
            {
                // A null currency is ignored, so the code can't be cleared through this setter.
                if (value == null)
                    return;
                // Converts the currency text to its enum index, stored as a byte.
                var newval = (byte)AppEnums.Currencies.IndexOf(value);
                if (_Currency != newval)
                {
                    _Currency = newval;
                    NotifyPropertyChanged("Currency");
                }
            }
        }

        [Display(Name = "DebitCur", ResourceType = typeof(GLDailyJournalText))]
        public double? DebitCur
        {
            get { return ClientHelper.DoubleTestNull(_DebitCur); }
            set
            {
                // The currency pair follows the same one-side rule as Debit and Credit but has no
                // company check for negatives. A negative value, such as -12, is stored on this
                // side as it is.
                if (value != null)
                {
                    var v = value.Value;
                    if (_DebitCur == v)
                        return;

                    _DebitCur = v;
                    // Entering a foreign-currency debit zeroes any foreign-currency credit and
                    // notifies it.
                    if (_CreditCur != 0)
                    {
                        _CreditCur = 0;
                        NotifyPropertyChanged("CreditCur");
                    }
                }
                else
                {
                    if (_DebitCur == 0)
                        return;
                    _DebitCur = 0d;
                }

                NotifyPropertyChanged("DebitCur");
                NotifyPropertyChanged("AmountCur");
            }
        }

        [Display(Name = "CreditCur", ResourceType = typeof(GLDailyJournalText))]
        public double? CreditCur
        {
            get { return ClientHelper.DoubleTestNull(_CreditCur); }
            set
            {
                // Mirror of DebitCur: a stored credit zeroes the currency debit, and null clears
                // only this side.
                if (value != null)
                {
                    var v = value.Value;
                    if (_CreditCur == v)
                        return;

                    _CreditCur = v;
                    if (_DebitCur != 0)
                    {
                        _DebitCur = 0;
                        NotifyPropertyChanged("DebitCur");
                    }
                }
                else
                {
                    if (_CreditCur == 0)
                        return;
                    _CreditCur = 0d;
                }

                NotifyPropertyChanged("CreditCur");
                NotifyPropertyChanged("AmountCur");
            }
        }
        [Display(Name = "AmountCur", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double AmountCur
        {
            // Net foreign-currency amount: DebitCur minus CreditCur.
            get { return _DebitCur - _CreditCur; }
            set
            {
                // Writes are routed like Amount: positive goes to DebitCur, negative to CreditCur
                // as its absolute value, and zero clears both.
                if (value > 0d)
                {
                    DebitCur = value;
                }
                else if (value < 0)
                {
                    CreditCur = -value;
                }
                else
                {
                    DebitCur = 0;
                    CreditCur = 0;
                }
            }
        }

        [AppEnum(EnumName = "DCPostType"), Display(Name = "TransactionType", ResourceType = typeof(GLDailyJournalText))]
        public string DCPostType
        {
            get { return AppEnums.DCPostType.ToString((byte)_DCPostType); }
            set
            {
                // Null is ignored. Any other text is mapped through the DCPostType enum list and
                // notified even if unchanged.
                if (value == null)
                    return;
                _DCPostType = (DCPostType)AppEnums.DCPostType.IndexOf(value);
                NotifyPropertyChanged("DCPostType");
            }
        }

        [AppEnum(EnumName = "SettleValueType"), Display(Name = "SettleValue", ResourceType = typeof(GLDailyJournalText))]
        public string SettleValue
        {
            // The enum is read through an int cast here, while other enum properties cast to byte.
            get { return AppEnums.SettleValueType.ToString((int)_SettleValue); }
            set
            {
                // Same pattern as DCPostType: null ignored, otherwise converted through the
                // SettleValueType list.
                if (value == null)
                    return;
                _SettleValue = (SettleValueType)AppEnums.SettleValueType.IndexOf(value);
                NotifyPropertyChanged("SettleValue");
            }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(PaymentTerm)), Display(Name = "Payment", ResourceType = typeof(PaymentText))]
        public string Payment
        {
            get { return _Payment; }
            set
            {
                _Payment = value; NotifyPropertyChanged("Payment");
            }
        }

        [Display(Name = "DueDate", ResourceType = typeof(DCTransText))]
        public DateTime DueDate
        {
            get { return _DueDate; }
            set { if (_DueDate == value) return; _DueDate = value; NotifyPropertyChanged("DueDate"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Withholding)), Display(Name = "Withholding", ResourceType = typeof(GLDailyJournalText))]
        public string Withholding
        {
            get { return _Withholding; }
            set
            {
                _Withholding = value; NotifyPropertyChanged("Withholding");
            }
        }

        [Display(Name = "OnHold", ResourceType = typeof(GLDailyJournalLineText))]
        public bool OnHold
        {
            get { return _OnHold; }
            set { _OnHold = value; NotifyPropertyChanged("OnHold"); }
        }
        [StringLength(4000), Display(Name = "Settlements", ResourceType = typeof(GLDailyJournalText))]
        public string Settlements
        {
            get { return _Settlements; }
            set
            {
                // Unchanged text raises no event. The declared limit of 4000 is not enforced by
                // this setter.
                if (_Settlements == value) return;
                _Settlements = value; NotifyPropertyChanged("Settlements");
            }
        }

        [Display(Name = "HasVoucher", ResourceType = typeof(GLDailyJournalText))]
        public bool HasVoucher
        {
            // Derived from DocumentRef, which is why the DocumentRef setter also notifies
            // HasVoucher.
            get { return _DocumentRef != 0; }
        }

        [Display(Name = "DocumentRef", ResourceType = typeof(GLDailyJournalLineText))]
        public int DocumentRef
        {
            get { return _DocumentRef; }
            // Always raises both events, even when the value is unchanged, because HasVoucher
            // depends on this field.
            set { _DocumentRef = value; NotifyPropertyChanged("DocumentRef"); NotifyPropertyChanged("HasVoucher"); }
        }

        [AppEnum(EnumName = "PaymentMethod"), Display(Name = "PayType", ResourceType = typeof(DCAccountText))]
        public string PaymentMethod
        {
            get { return AppEnums.PaymentMethod.ToString((byte)_PaymentMethod); }
            set
            {
                // Null is ignored. Otherwise the text is mapped to the PaymentTypes enum through
                // the PaymentMethod list.
                if (value == null)
                    return;
                _PaymentMethod = (PaymentTypes)AppEnums.PaymentMethod.IndexOf(value);
                NotifyPropertyChanged("PaymentMethod");
            }
        }

        [StringLength(50), Display(Name = "PaymentId", ResourceType = typeof(DCAccountText))]
        public string PaymentId
        {
            get { return _PaymentId; }
            // The StringLength attribute declares 50, but this setter stores the value without
            // truncating it.
            set { _PaymentId = value; NotifyPropertyChanged("PaymentId"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLSplitTemplate)), Display(Name = "Split", ResourceType = typeof(GLDailyJournalLineText))]
        public string Split
        {
            get { return _Split; }
            set { _Split = value; NotifyPropertyChanged("Split"); }
        }

        [Display(Name = "SplitFromDate", ResourceType = typeof(GLDailyJournalLineText))]
        public DateTime SplitFromDate
        {
            get { return _SplitFromDate; }
            set { _SplitFromDate = value; NotifyPropertyChanged("SplitFromDate"); }
        }

        [Display(Name = "SplitToDate", ResourceType = typeof(GLDailyJournalLineText))]
        public DateTime SplitToDate
        {
            get { return _SplitToDate; }
            set { _SplitToDate = value; NotifyPropertyChanged("SplitToDate"); }
        }

        [Display(Name = "UsedCachDiscount", ResourceType = typeof(GLDailyJournalLineText))]
        public double UsedCachDiscount
        {
            get { return _UsedCachDiscount; }
            set { _UsedCachDiscount = value; NotifyPropertyChanged("UsedCachDiscount"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(Project)), Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        public string Project
        {
            get { return _Project; }
            set { _Project = value; NotifyPropertyChanged("Project"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(PrCategory)), Display(Name = "PrCategory", ResourceType = typeof(PrStandardCategoryText))]
        public string PrCategory
        {
            get { return _PrCategory; }
            set { _PrCategory = value; NotifyPropertyChanged("PrCategory"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(ProjectTask)), Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]
        public string Task
        {
            get { return _Task; }
            set { _Task = value; NotifyPropertyChanged("Task"); }
        }

        [Display(Name = "ProjectText", ResourceType = typeof(GLDailyJournalText))]
        [StringLength(1000)]
        public string ProjectText
        {
            get { return _ProjectText; }
            set { _ProjectText = value; NotifyPropertyChanged("ProjectText"); }
        }

        /// <summary>
        /// Dimension1 to Dimension5 expose the _Dim1 to _Dim5 fields, each keyed to its own
        /// GLDimType table.
        /// </summary>
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            get { return _Dim1; }
            set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); }
        }

        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); }
        }

        /// <summary>
        /// Resolves the display name of an account number for the given account type. Type 0 looks
        /// up GLAccount and type 1 looks up Debtor; every other value falls through to Creditor,
        /// the default set before the switch.
        /// </summary>
        internal static string getName(string Acc, byte AccType, int _CompanyId)
        {
            var type = typeof(Creditor);
            switch (AccType)
            {
                case 0:
                    type = typeof(GLAccount);
                    break;
                case 1:
                    type = typeof(Debtor);
                    break;
            }
            return ClientHelper.GetName(_CompanyId, type, Acc);
        }

        /// <summary>
        /// Computed on each read from the current account and type. It has no field of its own and
        /// depends on the Account setter's extra notification.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string AccountName { get { return getName(_Account, _AccountType, _CompanyId); } }

        [Display(Name = "OffsetAccountName", ResourceType = typeof(GLDailyJournalLineText)), NoSQL]
        public string OffsetAccountName { get { return getName(_OffsetAccount, _OffsetAccountType, _CompanyId); } }

        [Display(Name = "EnteredVatAmount", ResourceType = typeof(GLDailyJournalText))]
        public double EnteredVatAmount
        {
            get { return _EnteredVatAmount; }
            set { _EnteredVatAmount = value; NotifyPropertyChanged("EnteredVatAmount"); }
        }

        [Display(Name = "ForceSettlement", ResourceType = typeof(GLDailyJournalLineText))]
        public bool ForceSettlement
        {
            get { return _ForceSettlement; }
            set { _ForceSettlement = value; NotifyPropertyChanged("ForceSettlement"); }
        }

        [Display(Name = "Note", ResourceType = typeof(DCOrderText)), StringLength(300)]
        public string Note
        {
            get { return _Note; }
            // Also notifies HasNote, since that flag is derived from _Note.
            set { _Note = value; NotifyPropertyChanged("Note"); NotifyPropertyChanged("HasNote"); }
        }

        public bool HasNote
        {
            // True for any non-empty note, including one made only of spaces.
            get { return !string.IsNullOrEmpty(_Note); }
        }

        /// <summary>
        /// LineNumber is a float and is also marked as a key alongside the two id keys.
        /// </summary>
        [Display(Name = "LineNumber", ResourceType = typeof(GLDailyJournalText)), Key]
        public float LineNumber
        {
            get { return _LineNumber; }
            set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); }
        }

        [Display(Name = "Approved", ResourceType = typeof(GLDailyJournalLineText))]
        public bool Approved
        {
            get { return _Approved; }
            set { _Approved = value; NotifyPropertyChanged("Approved"); }
        }

        [Display(Name = "ReferenceNumber", ResourceType = typeof(DCOrderText)), StringLength(20)]
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set { _ReferenceNumber = value; NotifyPropertyChanged("ReferenceNumber"); }
        }
        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty { get { return _Qty; } set { _Qty = value; NotifyPropertyChanged("Qty"); } }

        [Display(Name = "Asset", ResourceType = typeof(FamText)), ForeignKey(ForeignKeyTable = typeof(FAM))]
        public string Asset
        {
            get { return _Asset; }
            set
            {
                // Blank asset input is stored as null. A real change refreshes AssetName, which is
                // looked up from _Asset.
                if (string.IsNullOrWhiteSpace(value))
                    value = null;
                if (value != _Asset)
                {
                    _Asset = value;
                    NotifyPropertyChanged("Asset");
                    NotifyPropertyChanged("AssetName");
                }
            }
        }
        [Display(Name = "AssetName", ResourceType = typeof(FamText)), NoSQL]
        public string AssetName { get { return ClientHelper.GetName(_CompanyId, typeof(FAM), _Asset); } }

        [AppEnum(EnumName = "FAMTransCodes"), Display(Name = "AssetPostType", ResourceType = typeof(GLDailyJournalLineText))]
        public string AssetPostType
        {
            get { return AppEnums.FAMTransCodes.ToString((byte)_AssetPostType); }
            set
            {
                // A null value is ignored. Only a change of the FAMTransCodes value raises
                // AssetPostType.
                if (value != null)
                {
                    var newval = (FAMTransCodes)AppEnums.FAMTransCodes.IndexOf(value);
                    if (_AssetPostType != newval)
                    {
                        _AssetPostType = newval;
                        NotifyPropertyChanged("AssetPostType");
                    }
                }
            }
        }

        [Display(Name = "SWIFT"), StringLength(11)]
        public string SWIFT
        {
            get { return _SWIFT; }
            set { _SWIFT = value; NotifyPropertyChanged("SWIFT"); }
        }

        [Display(Name = "PaymentFormat", ResourceType = typeof(PaymentFormatText)),  ForeignKey(ForeignKeyTable = typeof(CreditorPaymentFormat))]
        public string PaymentFormat
        {
            get { return _PaymentFormat; }
            set { _PaymentFormat = value; NotifyPropertyChanged("PaymentFormat"); }
        }

        [Display(Name = "HasBankMatch", ResourceType = typeof(GLDailyJournalText))]
        public bool HasBankMatch
        {
            // Derived from _BankStatementLine. No setter in this class raises a notification for
            // it.
            get { return _BankStatementLine != 0; }
        }

        /// <summary>
        /// Resolves the header journal of this line from _JournalId through the client reference
        /// cache.
        /// </summary>
        [Reporting]
        public GLDailyJournalClient Master { get { return ClientHelper.GetRefClient<GLDailyJournalClient>(_CompanyId, typeof(GLDailyJournal), _JournalId); } }

        [Reporting]
        public DebtorClient DebtorRef
        {
            get
            {
                // The main account is checked first. A debtor on the account side wins over a
                // debtor on the offset side, and neither side being type 1 gives null.
                if (_AccountType == 1)
                    return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _Account);
                else if (_OffsetAccountType == 1)
                    return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _OffsetAccount);
                else
                    return null;
            }
        }

        [Reporting]
        public CreditorClient CreditorRef
        {
            get
            {
                // Same precedence as DebtorRef, with account type 2 meaning creditor.
                if (_AccountType == 2)
                    return ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Creditor), _Account);
                else if (_OffsetAccountType == 2)
                    return ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Creditor), _OffsetAccount);
                else
                    return null;
            }
        }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Project), _Project); } }

        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // A task is identified within its project, so the project reference is resolved
                // first, and no project gives null.
                var prRef = ClientHelper.GetRef(_CompanyId, typeof(Project), _Project);
                if (prRef != null)
                {
                    // When the reference is a loaded Project, the task is found locally. Otherwise
                    // it is fetched through ClientHelper.GetServerRef using the project reference.
                    var prj = prRef as Project;
                    if (prj != null)
                        return prj.FindTask(_Task);
                    else
                        return ClientHelper.GetServerRef<ProjectTaskClient>(prRef, typeof(ProjectTask), _Task);
                }
                return null;
            }
        }

        [Reporting]
        public FamClient AssetRef
        {
            get { return ClientHelper.GetRefClient<FamClient>(_CompanyId, typeof(FAM), _Asset); }
        }

        [Reporting]
        public CreditorPaymentFormatClient PaymentFormatRef
        {
            get { return ClientHelper.GetRefClient<CreditorPaymentFormatClient>(CompanyId, typeof(CreditorPaymentFormat), _PaymentFormat); }
        }

        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(_CompanyId, typeof(GLDimType1), _Dim1); } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(_CompanyId, typeof(GLDimType2), _Dim2); } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(_CompanyId, typeof(GLDimType3), _Dim3); } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(_CompanyId, typeof(GLDimType4), _Dim4); } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(_CompanyId, typeof(GLDimType5), _Dim5); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // The null-conditional invoke makes a change with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies defaults from a GL account onto the line. Only non-null dimension and withholding
        /// values overwrite, so existing values survive where the account has none. The values go
        /// through the setters, so each copy raises its notification.
        /// </summary>
        public void SetGLDim(GLAccount Acc)
        {
            if (Acc._Dim1 != null) Dimension1 = Acc._Dim1;
            if (Acc._Dim2 != null) Dimension2 = Acc._Dim2;
            if (Acc._Dim3 != null) Dimension3 = Acc._Dim3;
            if (Acc._Dim4 != null) Dimension4 = Acc._Dim4;
            if (Acc._Dim5 != null) Dimension5 = Acc._Dim5;
            if (Acc._Withholding != null) Withholding = Acc._Withholding;
            // An account that mandates no VAT clears both the VAT code and the VAT operation.
            if (Acc._MandatoryTax == VatOptions.NoVat)
            {
                Vat = null;
                VatOperation = null;
            }
        }

        public void OnInit(DefaultValuesFiller parm)
        {
        }

        /// <summary>
        /// Called after import to derive missing values. The company comes from the importing API
        /// rather than the line's own _CompanyId.
        /// </summary>
        public void PostImport(DefaultValuesFiller parm)
        {
            var CompanyId = parm.api.CompanyId;
            // Step 1: the transaction type fills the account and the offset account, each only
            // where the line left it empty. The type is copied together with the account so that
            // the two stay consistent. These writes go straight to the fields and raise no events.
            if (_TransType != null)
            {
                var transType = ClientHelper.GetRef(CompanyId, typeof(GLTransType), _TransType) as GLTransType;
                if (transType != null)
                {
                    if (transType._Account != null && _Account == null)
                    {
                        _Account = transType._Account;
                        _AccountType = (byte)transType._AccountType;
                    }
                    if (transType._OffsetAccount != null && _OffsetAccount == null)
                    {
                        _OffsetAccount = transType._OffsetAccount;
                        _OffsetAccountType = (byte)transType._OffsetAccountType;
                    }
                }
            }
            // Step 2: for a GL account (type 0), the account's VAT code is copied, and SetGLDim
            // then applies its dimensions and withholding. If that same account has a MandatoryTax
            // of NoVat, SetGLDim clears the VAT code again.
            if (_AccountType == 0)
            {
                var acc = ClientHelper.GetRef(CompanyId, typeof(GLAccount), _Account) as GLAccount;
                if (acc != null && acc._Vat != null)
                {
                    _Vat = acc._Vat;
                    SetGLDim(acc);
                    // Returning here skips step 3, so when the main account supplies a VAT code,
                    // the offset account's VAT is never consulted.
                    return;
                }
            }
            // Step 3 runs only when step 2 found no GL account with a VAT code. Then a GL offset
            // account's VAT code is used instead.
            if (_OffsetAccountType == 0 && _OffsetAccount != null)
            {
                var acc = ClientHelper.GetRef(CompanyId, typeof(GLAccount), _OffsetAccount) as GLAccount;
                if (acc != null && acc._Vat != null)
                {
                    var jour = ClientHelper.GetRef(CompanyId, typeof(GLDailyJournal), _JournalId) as GLDailyJournal;
                    if (jour != null)
                    {
                        // A journal with two VAT codes keeps the offset account's VAT code
                        // separate. Otherwise it is written into the single VAT field. If the
                        // journal can't be resolved, neither field changes.
                        if (jour._TwoVatCodes)
                            _OffsetVat = acc._Vat;
                        else
                            _Vat = acc._Vat;
                    }
                }
            }
        }

        /// <summary>
        /// Stores a numeric invoice number as text in _Invoice, writing the field directly without
        /// raising Invoice. Null clears it.
        /// </summary>
        public void set_Invoice(long? invoice)
        {
            if (invoice != null)
                _Invoice = NumberConvert.ToStringNull((long)invoice);
            else
                _Invoice = null;
        }

        /// <summary>
        /// Excluded from Newtonsoft.Json serialization. It returns the line itself.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public Torlatec.ClientTools.DataModel.CompanyClient CompanyRef
        {
            // Resolves the company through Global.CompanyRef using the CompanyId property.
            get { return Global.CompanyRef(CompanyId); }
        }

    }
}

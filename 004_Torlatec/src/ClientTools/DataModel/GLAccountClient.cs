/*
 * Wraps the fields of a general ledger account record (the base GLAccount members prefixed with an
 * underscore) in properties that a bound UI can edit and observe. Most setters write the field and
 * then raise PropertyChanged. Several fields are stored as byte or enum indexes and shown as text
 * through the matching AppEnums list. Read-only properties derive debit and credit splits and a
 * converted balance from the stored balances. Five dimension flags and one category flag are shown
 * as three-state DimActive values. Related collections are held in one lazily created array, and
 * GLAccountClientSort orders account objects by account number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Torlatec.API.System;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools.DataModel;
using Torlatec.API.Service;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DebitCreditPreference = Torlatec.DataModel.DebitCreditPreference;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Non-generic comparer for APIs such as Array.Sort or ArrayList.Sort. Each argument is cast to
    /// GLAccountClient, so any other type throws InvalidCastException, and a null argument throws
    /// when its _Account field is read.
    /// </summary>
    public class GLAccountClientSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // Account numbers compare as text using current-culture rules and ignoring case.
            // "a100" and "A100" are equal, and "1000" sorts before "200" because the digits are
            // compared as characters.
            return String.Compare(((GLAccountClient)x)._Account, ((GLAccountClient)y)._Account, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    [ClientTable(LabelKey = "Chartofaccount")]
    public class GLAccountClient : GLAccount, INotifyPropertyChanged
    {
        /// <summary>
        /// The account number is the record key: it is required and at most 20 characters.
        /// </summary>
        [Required, Key, StringLength(20), Display(ResourceType = typeof(GLTableText), Name = "Account")]
        public string Account { get { return _Account; } set { _Account = value; NotifyPropertyChanged("Account"); } }
        [StringLength(50), Display(ResourceType = typeof(GLTableText), Name = "Name")]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        [Required, AppEnum(EnumName = "GLAccountTypes"), Display(ResourceType=typeof(GLTableText), Name="AccountType")]
        public string AccountType
        {
            // The stored byte is used as an index into the GLAccountTypes text list, so the text
            // shown depends on that list's order.
            get { return AppEnums.GLAccountTypes.ToString((int)_AccountType); }
            set
            {
                // A null value leaves the current type unchanged.
                if (value == null)
                    return;

                // The position of the text in the same list becomes the stored byte, so reading
                // and writing are inverses as long as the list order does not change.
                _AccountType = (byte)AppEnums.GLAccountTypes.IndexOf(value);
            }
        }

         [ForeignKey(ForeignKeyTable=typeof(GLVat)), Display(ResourceType = typeof(GLTableText), Name = "Vat")]
        public string Vat { get { return _Vat; } set { _Vat = value; NotifyPropertyChanged("Vat"); } }
         [ForeignKey(ForeignKeyTable=typeof(GLVatType)), Display(ResourceType = typeof(DCAccountText), Name = "VatOperation")]
        public string VatOperation { get { return _VatOperation; } set { if (_VatOperation == value) return; _VatOperation = value; NotifyPropertyChanged("VatOperation"); } }
        [ForeignKey(ForeignKeyTable = typeof(PrCategory)), Display(ResourceType = typeof(ProjectTransClientText), Name="PrCategory")]
        public string PrCategory { get { return _PrCategory; } set { if (ClientHelper.KeyEqual(_PrCategory, value)) return; _PrCategory = value; NotifyPropertyChanged("PrCategory"); } }
        /// <summary>
        /// Sum and CalculationExpression read and write the same _SumInfo field. Setting either one
        /// changes both, but only the property that was written raises its own name.
        /// </summary>
        [StringLength(500), Display(ResourceType = typeof(GLTableText), Name = "Sum")]
        public string Sum { get { return _SumInfo; } set { _SumInfo = value; NotifyPropertyChanged("Sum"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "CalculationExpression")]
        public string CalculationExpression { get { return _SumInfo; } set { _SumInfo = value; NotifyPropertyChanged("CalculationExpression"); } }

        [AppEnum(EnumName="GLAccountType"), Display(ResourceType = typeof(GLDailyJournalText), Name = "PostOffsetAccountType")]
        public string DefaultOffsetAccountType 
        { 
            // The stored journal account type is shown through the GLAccountType list, which is a
            // different list from GLAccountTypes used by AccountType.
            get { return AppEnums.GLAccountType.ToString((int)_DefaultOffsetAccountType);  }
            set
            {
                if (value == null)
                    return;

                // The list index is narrowed to a byte and then cast to GLJournalAccountType. The
                // event is raised only when that result differs from the stored value.
                var val = (GLJournalAccountType)(byte)AppEnums.GLAccountType.IndexOf(value);
                if (val != _DefaultOffsetAccountType)
                {
                    _DefaultOffsetAccountType = val;
                    NotifyPropertyChanged("DefaultOffsetAccountType");
                }
            }
        }
        [StringLength(20), Display(ResourceType = typeof(GLDailyJournalText), Name = "OffsetAccount")]
        public string DefaultOffsetAccount { get { return _DefaultOffsetAccount; } set { _DefaultOffsetAccount = value; NotifyPropertyChanged("DefaultOffsetAccount"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "BlockedInJournal")]
        public bool BlockedInJournal { get { return _BlockedInJournal; } set { _BlockedInJournal = value; NotifyPropertyChanged("BlockedInJournal"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "Blocked")]
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }

        
        [AppEnum(EnumName="SystemAccounts"), Display(ResourceType=typeof(GLTableText), Name="SystemAccount")]
        public string SystemAccount 
        {
            get { return AppEnums.SystemAccounts.ToString((int)_SystemAccount); }
            set
            {
                if (value == null)
                    return;
                // Unlike the setters with an equality check, this setter raises PropertyChanged
                // even when the value stays the same.
                _SystemAccount = (byte)AppEnums.SystemAccounts.IndexOf(value);
                NotifyPropertyChanged("SystemAccount");
            }
        }

        [AppEnum(EnumName="VatLedger"), Display(ResourceType = typeof(GLTableText), Name="MandatoryTax")]
        public string MandatoryTax 
        {
            get { return AppEnums.VatLedger.ToString((int)_MandatoryTax); }
            set
            {
                if (value == null)
                    return;
                // The VatLedger list index is stored as a VatOptions value through a byte cast.
                _MandatoryTax = (VatOptions)(byte)AppEnums.VatLedger.IndexOf(value);
                NotifyPropertyChanged("MandatoryTax");
            }
        }
        [Display(ResourceType = typeof(GLTableText), Name = "PageBreak")]
        public bool PageBreak { get { return _PageBreak; } set { _PageBreak = value; NotifyPropertyChanged("PageBreak"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "Percentage")]
        public bool Percentage { get { return _Percentage; } set { _Percentage = value; NotifyPropertyChanged("Percentage"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "SaveTotal")]
        public int SaveTotal { get { return _SaveTotal; } set { _SaveTotal = value; NotifyPropertyChanged("SaveTotal"); } }
        [ForeignKey(ForeignKeyTable = typeof(Withholding)), Display(ResourceType = typeof(GLDailyJournalText), Name = "Withholding")]
        public string Withholding { get { return _Withholding; } set { _Withholding = value; NotifyPropertyChanged("Withholding"); } }
        [StringLength(12), Display(ResourceType = typeof(DCAccountText), Name="CompanyRegNo")]
        public string LegalIdent { get { return _LegalIdent; } set { _LegalIdent = value; NotifyPropertyChanged("LegalIdent"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLAccount)), Display(ResourceType = typeof(GLTableText), Name = "PrimoAccount")]
        public string PrimoAccount { get { return _PrimoAccount; } set { _PrimoAccount = value; NotifyPropertyChanged("PrimoAccount"); } }
        /// <summary>
        /// Balance and ThisYear both return the base CurBalance. They differ only in their labels.
        /// </summary>
        [Display(ResourceType = typeof(GLTableText), Name = "CurBalance"), NoSQL]
        public double Balance { get { return base.CurBalance; } }
        [Display(ResourceType = typeof(GLTableText), Name = "ThisYear"), NoSQL]
        public double ThisYear { get { return base.CurBalance; } }
        [Display(ResourceType = typeof(GLTableText), Name = "DThisYear"), NoSQL]
        public double ThisYearDebit { get { return base.CurBalance > 0 ? base.CurBalance : 0; } }
        [Display(ResourceType = typeof(GLTableText), Name = "CThisYear"), NoSQL]
        public double ThisYearCredit { get { return base.CurBalance < 0 ? -base.CurBalance : 0; } }
        [Display(ResourceType = typeof(GLTableText), Name = "PrevYear"), NoSQL]
        public double PrevYear { get { return PrevBalance; } }
        [Display(ResourceType = typeof(GLTableText), Name = "DPrevYear"), NoSQL]
        public double PrevYearDebit { get { return PrevBalance > 0 ? PrevBalance : 0; } }
        [Display(ResourceType = typeof(GLTableText), Name = "CPrevYear"), NoSQL]
        public double PrevYearCredit { get { return PrevBalance < 0 ? -PrevBalance : 0; } }

        [Display(Name="MandatoryCategory", ResourceType=typeof(GLTableText))]
        public bool MandatoryCategory { get { return _MandatoryCategory; } set { _MandatoryCategory = value; } }

        [AppEnum(EnumName="Currencies"), Display(ResourceType=typeof(DCAccountText), Name="Currency")]
        public string Currency
        {
            get { return AppEnums.Currencies.ToString((int)_Currency); }
            set
            {
                if (value == null)
                    return;

                // The Currencies list index becomes the Currencies enum value through a byte cast.
                // Assigning the currency that is already set raises no event.
                var val = (Currencies)(byte)AppEnums.Currencies.IndexOf(value);
                if (val != _Currency)
                {
                    _Currency = val;
                    NotifyPropertyChanged("Currency");
                }
            }
        }

        [Display(ResourceType=typeof(GLDailyJournalText), Name="Reconciled")]
        public DateTime Reconciled { get { return _Reconciled; } set { _Reconciled = value; NotifyPropertyChanged("Reconciled"); } }
        [StringLength(20), Display(ResourceType=typeof(GLTableText), Name="ExternalNo")]
        public string ExternalNo { get { return _ExternalNo; } set { _ExternalNo = value; NotifyPropertyChanged("ExternalNo"); } }
        [StringLength(150), Display(ResourceType = typeof(GLTableText), Name = "ExternalName")]
        public string ExternalName { get { return _ExternalName; } set { _ExternalName = value; NotifyPropertyChanged("ExternalName"); } }
        [StringLength(10), Display(ResourceType = typeof(GLDailyJournalText), Name="LookupId")]
        public string Lookup { get { return _Lookup; } set { _Lookup = value; NotifyPropertyChanged("Lookup"); } }
        [AppEnum(EnumName = "DebetCreditPref"), Display(ResourceType=typeof(GLTableText), Name = "DebetCreditPref")]
        public string DebetCredit 
        { 
            get { return AppEnums.DebetCreditPref.ToString((int)_DebetCredit);  }
            set
            {
                if (value == null)
                    return;
                // The DebetCreditPref list index is stored as a DebitCreditPreference value.
                _DebetCredit = (DebitCreditPreference)(byte)AppEnums.DebetCreditPref.IndexOf(value);
                NotifyPropertyChanged("DebetCredit");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLStandardCharOfAccount)), Display(ResourceType = typeof(GLTableText), Name = "StandardAccount")]
        public string StandardAccount { get { return _StandardAccount; } set { _StandardAccount = value; NotifyPropertyChanged("StandardAccount"); } }
        [NoSQL, Display(ResourceType=typeof(GLTableText), Name="CurBalanceCur")]
        public double? CurBalanceCur { get { return Exchangerate == 0 ? null : (double?)Math.Round((_CurBalance * NumberConvert.ToLong(Exchangerate * 1000000))/100000000d, 2); } }
        [Display(ResourceType = typeof(GLTableText), Name = "Hide")]
        public bool HideInBalance { get { return _HideInBalance; } set { _HideInBalance = value; NotifyPropertyChanged("HideInBalance"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "ConsolidationAccount")]
        public string ConsolidationAccount { get { return _ConsolidationAccount; } set { _ConsolidationAccount = value; NotifyPropertyChanged("ConsolidationAccount"); } }
        [Display(ResourceType = typeof(GLTableText), Name = "DATEVAuto")]
        public bool DATEVAuto { get { return _DATEVAuto; } set { _DATEVAuto = value; NotifyPropertyChanged("DATEVAuto"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { if (_Dim1 == value) return; _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { if (_Dim2 == value) return; _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { if (_Dim3 == value) return; _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { if (_Dim4 == value) return; _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { if (_Dim5 == value) return; _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }

        /// <summary>
        /// Combines the base used flag and mandatory flag for one slot into a single DimActive
        /// value. The mandatory flag wins: mandatory=true gives Mandatory even when used is false.
        /// Otherwise used decides between Active and NotActive.
        /// </summary>
        private DimActive GetDimParm(int index)
        {
            bool mandatory = GetDimMandatory(index);
            bool used = GetDimUsed(index);
            if (mandatory)
                return DimActive.Mandatory;
            else
                return used ? DimActive.Active : DimActive.NotActive;
        }
        /// <summary>
        /// Text form of Dim1Parm for the DimActive list. The setter goes through Dim1Parm and
        /// SetDimParm, so both base flags change, and no PropertyChanged is raised here. The Dim2
        /// to Dim5 variants below work the same way.
        /// </summary>
        [AppEnum(EnumName = "DimActive")]
        public string Dim1ParmDisplay
        {
            get { return AppEnums.DimActive.ToString((int)Dim1Parm); }
            set
            {
                if (value == null)
                    return;
                Dim1Parm = (DimActive)AppEnums.DimActive.IndexOf(value);
            }
        }
        [AppEnum(EnumName = "DimActive")]
        public string Dim2ParmDisplay
        {
            get { return AppEnums.DimActive.ToString((int)Dim2Parm); }
            set
            {
                if (value == null)
                    return;
                Dim2Parm = (DimActive)AppEnums.DimActive.IndexOf(value);
            }
        }
        [AppEnum(EnumName = "DimActive")]
        public string Dim3ParmDisplay
        {
            get { return AppEnums.DimActive.ToString((int)Dim3Parm); }
            set
            {
                if (value == null)
                    return;
                Dim3Parm = (DimActive)AppEnums.DimActive.IndexOf(value);
            }
        }
        [AppEnum(EnumName = "DimActive")]
        public string Dim4ParmDisplay
        {
            get { return AppEnums.DimActive.ToString((int)Dim4Parm); }
            set
            {
                if (value == null)
                    return;
                Dim4Parm = (DimActive)AppEnums.DimActive.IndexOf(value);
            }
        }
        [AppEnum(EnumName = "DimActive")]
        public string Dim5ParmDisplay
        {
            get { return AppEnums.DimActive.ToString((int)Dim5Parm); }
            set
            {
                if (value == null)
                    return;
                Dim5Parm = (DimActive)AppEnums.DimActive.IndexOf(value);
            }
        }

        /// <summary>
        /// Mirrors the base HasNotes flag, so it is read-only here.
        /// </summary>
        [Display(ResourceType = typeof(UserNotesClientText), Name = "UserNote")]
        public bool UserNote { get { return HasNotes; } }
        [Display(ResourceType = typeof(UserDocsClientText), Name = "Attachment")]
        public bool UserAttachment { get { return HasDocs; } }

        /// <summary>
        /// Writes both base flags for one slot so that mandatory always implies used. Any value
        /// other than Mandatory or Active clears both flags.
        /// </summary>
        private void SetDimParm(int index, DimActive value)
        {
            if (value == DimActive.Mandatory)
            {
                SetDimUsed(index, true);
                SetDimMandatory(index, true);
            }
            else if (value == DimActive.Active)
            {
                SetDimUsed(index, true);
                SetDimMandatory(index, false);
            }
            else
            {
                SetDimUsed(index, false);
                SetDimMandatory(index, false);
            }
        }

        [Reporting]
        public GLVatClient VatCode { get { return ClientHelper.GetRefClient<GLVatClient>(CompanyId, typeof(GLVat), _Vat); } }
        [Reporting]
        public Torlatec.ClientTools.DataModel.GLStandardCharOfAccountClient StandardAccountRef { get { return ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.GLStandardCharOfAccountClient>(CompanyId, typeof(GLStandardCharOfAccount), _StandardAccount); } }

        /// <summary>
        /// Holds the six related collections at slots 0 to 5, which are assigned by the properties
        /// below. The array stays null until the first set, so every collection reads as null
        /// before any assignment.
        /// </summary>
        object[] refs;
        private void setRef(object obj, int pos)
        {
            if (refs == null)
                refs = new object[6];
            refs[pos] = obj;
        }

        private object getRef(int pos)
        {
            // Returns null for every slot while the array has not been created. Callers only pass
            // positions 0 to 5, which fit the six-element array.
            return refs == null ? null : refs[pos];
        }

        /// <summary>
        /// Each collection property reads its slot with `as`, so the getter returns null for an
        /// empty slot.
        /// </summary>
        public IEnumerable<GLTransSum> TransactionTotals { get { return getRef(0) as IEnumerable<GLTransSum>; } set { setRef(value, 0); } }

        public IEnumerable<GLTransClient> Transactions { get { return getRef(1) as IEnumerable<GLTransClient>; } set { setRef(value, 1); } }

        #region Properties

        #region Budget
        public IEnumerable<GLBudgetLineClient> BudgetLines { get { return getRef(2) as IEnumerable<GLBudgetLineClient>; } set { setRef(value, 2); } }
        #endregion

        #region Splits
        public IEnumerable<GLSplitAccountClient> Allocations { get { return getRef(3) as IEnumerable<GLSplitAccountClient>; } set { setRef(value, 3); } }
        #endregion

        #region Attachment
        public IEnumerable<UserDocsClient> Attachments { get { return getRef(4) as IEnumerable<UserDocsClient>; } set { setRef(value, 4); } }
        #endregion

        #region Notes/TextBlocks
        public IEnumerable<UserNotesClient> Notes { get { return getRef(5) as IEnumerable<UserNotesClient>; } set { setRef(value, 5); } }
        #endregion


        /// <summary>
        /// Slots 1 to 5 map to the five dimensions. CategoryParm uses slot 8 with the same base
        /// flag methods.
        /// </summary>
        public DimActive Dim1Parm { get { return GetDimParm(1); } set { SetDimParm(1, value); } }
        public DimActive Dim2Parm { get { return GetDimParm(2); } set { SetDimParm(2, value); } }
        public DimActive Dim3Parm { get { return GetDimParm(3); } set { SetDimParm(3, value); } }
        public DimActive Dim4Parm { get { return GetDimParm(4); } set { SetDimParm(4, value); } }
        public DimActive Dim5Parm { get { return GetDimParm(5); } set { SetDimParm(5, value); } }
        public DimActive CategoryParm { get { return GetDimParm(8); } set { SetDimParm(8, value); } }
        #endregion

/// <summary>
/// Raised by NotifyPropertyChanged with the property name that was passed in. Getter-only and
/// derived properties never raise it.
/// </summary>
public event  PropertyChangedEventHandler PropertyChanged;
public void NotifyPropertyChanged(string propertyName) {
 PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

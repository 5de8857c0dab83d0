/*
 * Wraps the GLDailyJournal base record so it can be bound in the client. Each property reads and
 * writes an inherited underscore field and announces the change through NotifyPropertyChanged.
 * Settings that are stored as enums are exposed as strings: the getter passes the stored value to
 * an AppEnums list's ToString, and the setter maps the text back with IndexOf. AssignVoucher and
 * VATCalcMethod are composites that each fold two stored flags into one choice, so they and the
 * flags they cover must be kept consistent by hand. Display attributes name static properties of
 * GLDailyJournalText, which supply the localized labels. The two SQLCache lookup sources are the
 * only state held in this class's own fields.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Apart from accntSource and offsetAccntSource, every value lives in fields inherited from
    /// GLDailyJournal. The class is not partial, so those underscore fields must come from the
    /// base.
    /// </summary>
    [ClientTable(LabelKey="Journal")]
    public class GLDailyJournalClient : GLDailyJournal, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for AccountSource. Replacing it also raises Account, so anything listening
        /// on Account re-reads it against the new lookup source.
        /// </summary>
        private SQLCache accntSource;
        /// <summary>
        /// Key of the record: it is required and limited to 10 characters. Like most plain setters
        /// here, it raises PropertyChanged even when the new value equals the old one.
        /// </summary>
        [StringLength(10)]
        [Display(Name = "Journal", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        [Required]
        public string Journal
        {
            get { return _Journal; }
            set { _Journal = value; NotifyPropertyChanged("Journal"); }
        }
        [StringLength(30)]
        [Display(Name = "Name", ResourceType = typeof(GLDailyJournalText))]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }
        /// <summary>
        /// The property name and its label differ: the Display name FirstField resolves to
        /// GLDailyJournalText.FirstField, not to a NextLineField label.
        /// </summary>
        [StringLength(20)]
        [Display(Name = "FirstField", ResourceType = typeof(GLDailyJournalText))]
        public string NextLineField
        {
            get { return _NextLineField; }
            set { _NextLineField = value; NotifyPropertyChanged("NextLineField"); }
        }

        /// <summary>
        /// The getter casts the stored GLJournalAccountType to byte to index the GLAccountType
        /// list. The setter ignores null and raises an event only when the mapped value actually
        /// changes.
        /// </summary>
        [AppEnum(EnumName = "GLAccountType")]
        [Display(Name = "PostAccountType", ResourceType = typeof(GLDailyJournalText))]
        public string DefaultAccountType { 
            get { return AppEnums.GLAccountType.ToString((byte)_DefaultAccountType); }
            set {
                if (value == null)
                    return;
                // IndexOf gives the position of the text in the list, which is cast straight to
                // the enum. For example, text at position 3 becomes (GLJournalAccountType)3, so
                // list order and enum values must line up.
                var newVal = (GLJournalAccountType)AppEnums.GLAccountType.IndexOf(value);
                if (newVal != _DefaultAccountType)
                {
                    _DefaultAccountType = newVal;
                    NotifyPropertyChanged("DefaultAccountType");
                }
            } 
        }

        [StringLength(20)]
        [Display(Name = "Account", ResourceType = typeof(GLDailyJournalText))]
        public string Account        
        {
            get { return _Account; }
            set { _Account = value; NotifyPropertyChanged("Account"); }
        }

        /// <summary>
        /// Uses the same text-to-enum mapping, null guard and change check as DefaultAccountType,
        /// but stores into _DefaultOffsetAccountType.
        /// </summary>
        [AppEnum(EnumName = "GLAccountType")]
        [Display(Name = "PostOffsetAccountType", ResourceType = typeof(GLDailyJournalText))]
        public string DefaultOffsetAccountType
        {
            get { return AppEnums.GLAccountType.ToString((byte)_DefaultOffsetAccountType); }
            set
            {
                if (value == null)
                    return;
                var newVal = (GLJournalAccountType)AppEnums.GLAccountType.IndexOf(value);
                if (newVal != _DefaultOffsetAccountType)
                {
                    _DefaultOffsetAccountType = newVal;
                    NotifyPropertyChanged("DefaultOffsetAccountType");
                }
            }
        }

        [StringLength(20)]
        [Display(Name = "OffsetAccount", ResourceType = typeof(GLDailyJournalText))]
        public string OffsetAccount
        {
            get { return _OffsetAccount; }
            set { _OffsetAccount = value; NotifyPropertyChanged("OffsetAccount"); }
        }         
        /// <summary>
        /// Foreign key into GLVat. Unlike Journal, this property carries no length limit.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalText))]
        public string Vat        
        {
            get { return _Vat; }
            set { _Vat = value; NotifyPropertyChanged("Vat"); }
        }
       

        /// <summary>
        /// Both required and a foreign key into NumberSerie.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(NumberSerie))]
        [Display(Name = "NumberSerie", ResourceType = typeof(GLDailyJournalText))]
        [Required]
        public string NumberSerie
        {
            get { return _NumberSerie; }
            set { _NumberSerie = value; NotifyPropertyChanged("NumberSerie"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLTransType))]
        [Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        public string TransType
        {
            get { return _TransType; }
            set { _TransType = value; NotifyPropertyChanged("TransType"); }
        }

        [Display(Name = "Blocked", ResourceType = typeof(GLDailyJournalText))]
        public bool Blocked
        {
            get { return _Blocked; }
            set { _Blocked = value; NotifyPropertyChanged("Blocked"); }
        }

        [Display(Name = "TwoVATCodes", ResourceType = typeof(GLDailyJournalText))]
        public bool TwoVatCodes
        {
            get { return _TwoVatCodes; }
            set { _TwoVatCodes = value; NotifyPropertyChanged("TwoVatCodes"); }
        }

        [Display(Name = "EmptyAccountOnHold", ResourceType = typeof(GLDailyJournalText))]
        public bool EmptyAccountOnHold
        {
            get { return _EmptyAccountOnHold; }
            set { _EmptyAccountOnHold = value; NotifyPropertyChanged("EmptyAccountOnHold"); }
        }

        [Display(Name = "ShowUnbalance", ResourceType = typeof(GLDailyJournalText))]
        public bool ShowUnbalance
        {
            get { return _ShowUnbalance; }
            set { _ShowUnbalance = value; NotifyPropertyChanged("ShowUnbalance"); }
        }

        [Display(Name = "JumpOnUnbalance", ResourceType = typeof(GLDailyJournalText))]
        public bool JumpOnUnbalance
        {
            get { return _JumpOnUnbalance; }
            set { _JumpOnUnbalance = value; NotifyPropertyChanged("JumpOnUnbalance"); }
        }

        [Display(Name = "UseDCVat", ResourceType = typeof(GLDailyJournalText))]
        public bool UseDCVat
        {
            get { return _UseDCVat; }
            set { _UseDCVat = value; NotifyPropertyChanged("UseDCVat"); }
        }
        /// <summary>
        /// Labelled by the DeletePostedLines resource. The early return skips both the assignment
        /// and the notification when the value is unchanged, which only a few setters here do.
        /// </summary>
        [Display(Name = "DeletePostedLines", ResourceType = typeof(GLDailyJournalText))]
        public bool DeleteLines
        {
            get { return _DeleteLines; }
            set
            {
                if( value == _DeleteLines) return;
                _DeleteLines = value;
                NotifyPropertyChanged("DeleteLines");
            }
        }

        [Display(Name = "CheckForInvoice", ResourceType = typeof(GLDailyJournalText))]
        public bool CheckForInvoice
        {
            get { return _CheckForInvoice; }
            set
            {
                if (value == _CheckForInvoice) return;
                _CheckForInvoice = value;
                NotifyPropertyChanged("CheckForInvoice");
            }
        }
        /// <summary>
        /// Unlike the account-type properties, the getter casts to int, and the setter raises
        /// DateFunction on every non-null assignment, even when the mapped value is the same.
        /// </summary>
        [AppEnum(EnumName = "GLJournalDate", Enumtype = typeof(GLJournalDate))]
        [Display(Name = "DateFunction", ResourceType = typeof(GLDailyJournalText))]
        public string DateFunction
        {
            get { return AppEnums.GLJournalDate.ToString((int)_DateFunction); }
            set
            {
                if (value == null)
                    return;
                _DateFunction = (GLJournalDate)AppEnums.GLJournalDate.IndexOf(value);
                NotifyPropertyChanged("DateFunction");
            }
        }

        [Display(Name = "GenerateVoucher", ResourceType = typeof(GLDailyJournalText))]
        public bool GenerateVoucher
        {
            get { return _GenerateVoucher; }
            set
            {
                // Besides itself, this also raises OneVoucherForAll, whose value is not touched
                // here. Listeners on that name re-read it whenever this flag is set.
                _GenerateVoucher = value;
                NotifyPropertyChanged("GenerateVoucher");
                NotifyPropertyChanged("OneVoucherForAll");
            }
        }
        [Display(Name = "OneVoucherForAll", ResourceType = typeof(GLDailyJournalText))]
        public bool OneVoucherForAll
        {
            get { return _OneVoucherForAll; }
            set 
            { 
                _OneVoucherForAll = value;
                NotifyPropertyChanged("OneVoucherForAll");
            }
        }

        [Display(Name = "NewVoucherPerLine", ResourceType = typeof(GLDailyJournalText))]
        public bool NewVoucherPerLine
        {
            get { return _NewVoucherPerLine; }
            set
            {
                _NewVoucherPerLine = value;
                NotifyPropertyChanged("NewVoucherPerLine");
            }
        }

        [AppEnum(EnumName = "AssignVoucher")]
        [Display(Name = "AssignVoucherNumber", ResourceType = typeof(GLDailyJournalText))]
        public string AssignVoucher
        {
            // Collapses two flags into an index: 2 when _NewVoucherPerLine is set, otherwise 1
            // when _OneVoucherForAll is set, otherwise 0. If both flags are true, the result is 2.
            get { return AppEnums.AssignVoucher.ToString(_NewVoucherPerLine ? 2 : _OneVoucherForAll ? 1 : 0); }
            set
            {
                if (value == null)
                    return;
                // The setter writes the backing fields directly, so no NewVoucherPerLine or
                // OneVoucherForAll events fire; only AssignVoucher is announced. Any index other
                // than 1 or 2 clears both flags.
                var newVal = AppEnums.AssignVoucher.IndexOf(value);
                if (newVal == 2)
                {
                    _NewVoucherPerLine = true;
                    _OneVoucherForAll = false;
                }
                else if (newVal == 1)
                {
                    _NewVoucherPerLine = false;
                    _OneVoucherForAll = true;
                }
                else
                {
                    _NewVoucherPerLine = false;
                    _OneVoucherForAll = false;
                }               
                NotifyPropertyChanged("AssignVoucher");                
            }
        }

        [Display(Name = "ManualAllocation", ResourceType = typeof(GLDailyJournalText))]
        public bool ManualAllocation
        {
            get { return _ManualAllocation; }
            set
            {
                _ManualAllocation = value;
                NotifyPropertyChanged("ManualAllocation");
                // Also raises GenerateVoucher, so views bound to that flag re-read it after
                // ManualAllocation changes.
                NotifyPropertyChanged("GenerateVoucher");
            }
        }

        [Display(Name = "DateMustBeZero", ResourceType = typeof(GLDailyJournalText))]
        public bool DateMustBeZero
        {
            get { return _DateMustBeZero; }
            set { _DateMustBeZero = value; NotifyPropertyChanged("DateMustBeZero"); }
        }

        [Display(Name = "VoucherMustBeZero", ResourceType = typeof(GLDailyJournalText))]
        public bool VoucherMustBeZero
        {
            get { return _VoucherMustBeZero; }
            set { _VoucherMustBeZero = value; NotifyPropertyChanged("VoucherMustBeZero"); }
        }

        /// <summary>
        /// TraceAccount through TraceAccount6 are all foreign keys into GLAccount. They are
        /// labelled by the matching GLDailyJournalText properties, which append the digit to the
        /// TraceAccount text.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "TraceAccount", ResourceType = typeof(GLDailyJournalText))]
        public string TraceAccount
        {
            get { return _TraceAccount; }
            set { _TraceAccount = value; NotifyPropertyChanged("TraceAccount"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "TraceAccount2", ResourceType = typeof(GLDailyJournalText))]
        public string TraceAccount2
        {
            get { return _TraceAccount2; }
            set { _TraceAccount2 = value; NotifyPropertyChanged("TraceAccount2"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "TraceAccount3", ResourceType = typeof(GLDailyJournalText))]
        public string TraceAccount3
        {
            get { return _TraceAccount3; }
            set { _TraceAccount3 = value; NotifyPropertyChanged("TraceAccount3"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "TraceAccount4", ResourceType = typeof(GLDailyJournalText))]
        public string TraceAccount4
        {
            get { return _TraceAccount4; }
            set { _TraceAccount4 = value; NotifyPropertyChanged("TraceAccount4"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "TraceAccount5", ResourceType = typeof(GLDailyJournalText))]
        public string TraceAccount5
        {
            get { return _TraceAccount5; }
            set { _TraceAccount5 = value; NotifyPropertyChanged("TraceAccount5"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "TraceAccount6", ResourceType = typeof(GLDailyJournalText))]
        public string TraceAccount6
        {
            get { return _TraceAccount6; }
            set { _TraceAccount6 = value; NotifyPropertyChanged("TraceAccount6"); }
        }

        [AppEnum(EnumName = "SettleValueType")]
        [Display(Name = "SettleValue", ResourceType = typeof(GLDailyJournalText))]
        public string SettleValue
        {
            // Follows the DateFunction pattern: the stored enum is cast to int for the list index,
            // and a non-null assignment always raises.
            get { return AppEnums.SettleValueType.ToString((int)_SettleValue); }
            set
            {
                if (value == null)
                    return;
                _SettleValue = (SettleValueType)AppEnums.SettleValueType.IndexOf(value);
                NotifyPropertyChanged("SettleValue");
            }
        }

        [Display(Name = "SaveDocumentOnPayment", ResourceType = typeof(GLDailyJournalText))]
        public bool SaveDocumentOnPayment
        {
            get { return _SaveDocumentOnPayment;}
            set { _SaveDocumentOnPayment = value; NotifyPropertyChanged("SaveDocumentOnPayment"); }
        }

        [Display(Name = "AutoSave", ResourceType = typeof(GLDailyJournalText))]
        public bool AutoSave
        {
            get { return _AutoSave; }
            set { _AutoSave = value; NotifyPropertyChanged("AutoSave"); }
        }

        [Display(Name = "GenOffsetAmount", ResourceType = typeof(GLDailyJournalText))]
        public bool GenOffsetAmount
        {
            get { return _GenOffsetAmount; }
            set { _GenOffsetAmount = value; NotifyPropertyChanged("GenOffsetAmount"); }
        }

        [Display(Name = "UseApproved", ResourceType = typeof(GLDailyJournalText))]
        public bool UseApproved
        {
            get { return _UseApproved; }
            set { _UseApproved = value; NotifyPropertyChanged("UseApproved"); }
        }

        /// <summary>
        /// This setter raises only NoVATCalculation, even though VATCalcMethod's getter reads the
        /// same field. A view showing VATCalcMethod is not told when this flag changes.
        /// </summary>
        [Display(Name = "NoVATCalculation", ResourceType = typeof(GLDailyJournalText))]
        public bool NoVATCalculation
        {
            get { return _NoVATCalculation; }
            set { _NoVATCalculation = value; NotifyPropertyChanged("NoVATCalculation"); }
        }

        [Display(Name = "NumberOfLines", ResourceType = typeof(GLDailyJournalText))]
        public int NumberOfLines
        {
            get { return _NumberOfLines; }
            set { _NumberOfLines = value; NotifyPropertyChanged("NumberOfLines"); }
        }

        [AppEnum(EnumName="VATCalcMethod")]
        [Display(Name = "VATCalcMethod", ResourceType = typeof(GLDailyJournalText))]
        public string VATCalcMethod
        {
            // The index is 0 when _NoVATCalculation is false; otherwise it is 2 if _UseVATEntered
            // is set, else 1.
            get { return AppEnums.VATCalcMethod.ToString(_NoVATCalculation == false ? 0 : (_UseVATEntered ? 2 : 1)); }
            set
            {
                if (value == null)
                    return;
                // Index 0 clears both fields, index 1 sets _NoVATCalculation only, and index 2
                // sets both. The fields are written directly, so no NoVATCalculation event is
                // raised.
                var newVal = AppEnums.VATCalcMethod.IndexOf(value);
                _NoVATCalculation = newVal != 0;
                _UseVATEntered = newVal == 2;
                NotifyPropertyChanged("VATCalcMethod");
            }
        }

        [Display(Name = "AskOverwriteAmount", ResourceType = typeof(GLDailyJournalText))]
        public bool AskOverwriteAmount
        {
            get { return _AskOverwriteAmount; }
            set { _AskOverwriteAmount = value; NotifyPropertyChanged("AskOverwriteAmount"); }
        }

        /// <summary>
        /// Dimension1 through Dimension5 map onto _Dim1 to _Dim5, each a foreign key into its own
        /// GLDimType table. None of them has a Display attribute.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            get { return _Dim1; }
            set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); }
        }

        /// <summary>
        /// Plain auto-properties for the journal's lines and posted journals. Assigning them raises
        /// no PropertyChanged.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GLDailyJournalLineClient> Lines { get;set; }
        public System.Collections.Generic.IEnumerable<GLDailyJournalPostedClient> JournalsPosted { get; set; }

        /// <summary>
        /// Hidden from tools that honour BrowsableAttribute. When the value differs by !=, it
        /// raises both AccountSource and Account.
        /// </summary>
        [Browsable(false)]
        public SQLCache AccountSource
        {
            get { return accntSource; }
            set
            {
                if (accntSource != value)
                {
                    accntSource = value;
                    NotifyPropertyChanged("AccountSource");
                    NotifyPropertyChanged("Account");
                }
            }
        }

        /// <summary>
        /// Backing field for OffsetAccountSource. It pairs with OffsetAccount the same way
        /// accntSource pairs with Account.
        /// </summary>
        private SQLCache offsetAccntSource;
        [Browsable(false)]
        public SQLCache OffsetAccountSource
        {
            get { return offsetAccntSource; }
            set
            {
                if (offsetAccntSource != value)
                {
                    offsetAccntSource = value;
                    NotifyPropertyChanged("OffsetAccountSource");
                    NotifyPropertyChanged("OffsetAccount");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise notifications by name. The null-conditional invoke
        /// makes a raise with no subscribers a no-op.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
 
        /// <summary>
        /// Returns the object itself, and JsonIgnore keeps Json.NET from serializing it as a nested
        /// copy.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef
        {
            // Resolved through Global.CompanyRef from the inherited CompanyId on every read;
            // nothing is cached here.
            get { return Global.CompanyRef(CompanyId); }
        }
    }
}

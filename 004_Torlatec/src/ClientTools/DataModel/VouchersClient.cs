/*
 * VouchersClient wraps a Document record for the client UI. Most properties read or write an
 * underscore backing field, and each setter raises PropertyChanged for its own name and for any
 * computed property that depends on it, so bound views refresh. String-typed enum properties
 * convert between display text and stored numeric codes through the AppEnums lists. Name and Ref
 * properties look up related records by key for the record's CompanyId through ClientHelper on
 * each read. ViewInFolder packs built-in view bins and user folders into one small number, and
 * Buffer returns the attachment bytes decompressed when they are stored zipped.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "PhysicalVouchers")]
    public class VouchersClient : Document, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the enum behind the string DCPostType property. The field is declared here, and
        /// the property converts it to and from display text.
        /// </summary>
        private DCPostType _DCPostType;

        [Display(Name = "UserName", ResourceType=typeof(VouchersClientText))]
        public string UserName { get { return _UserName; } }
        [Display(Name = "UserLogidId", ResourceType=typeof(VouchersClientText))]
        public string UserLogidId { get { return _UserLogidId; } }
        [Display(Name = "RowId", ResourceType=typeof(VouchersClientText))]
        [Key]
        public int PrimaryKeyId { get { return _RowId;  } set {_RowId = value; NotifyPropertyChanged("PrimaryKeyId"); } }
        [Display(Name = "InEnvelope", ResourceType=typeof(VouchersClientText))]
        public bool InEnvelope { get { return _InEnvelope; } }
        [Display(Name = "Envelope", ResourceType=typeof(VouchersClientText))]
        public bool Envelope { get { return _Envelope; } }
        [Display(Name = "CreateDate", ResourceType=typeof(VouchersClientText))]
        public DateTime Created { get { return _Created.ToLocalTime(); } }
        [Display(Name = "VoucherAttachment", ResourceType = typeof(VouchersClientText))]
        public byte[] VoucherAttachment { get { return _Data; } set { _Data = value; NotifyPropertyChanged("VoucherAttachment"); } }            
        [StringLength(80)]
        [Display(Name = "Text", ResourceType=typeof(VouchersClientText))]
        public string Text { get { return _Text; } set { _Text = value; NotifyPropertyChanged("Text"); } }
        [Display(Name = "Fileextension", ResourceType=typeof(VouchersClientText))]
        public FileextensionsTypes Fileextension { get { return _Fileextension; } set { _Fileextension = value; NotifyPropertyChanged("Fileextension"); } }
        [AppEnum(EnumName = "ContentTypes")]
        [Display(Name = "Content", ResourceType=typeof(VouchersClientText))]
        [Required]
        public string Content { get { return AppEnums.ContentTypes.ToString((int)_Content); }
                                // A null value is ignored. Otherwise the position of the text in
                                // the ContentTypes list is cast to the enum and stored.
                                set { if (value == null) return; _Content = (ContentTypes)AppEnums.ContentTypes.IndexOf(value); }
        }
        [Display(Name = "Amount", ResourceType=typeof(VouchersClientText))]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged("Amount");NotifyPropertyChanged("Debit");NotifyPropertyChanged("Credit"); } }
        [Display(Name = "Invoice", ResourceType=typeof(GLDailyJournalText))]
        public string Invoice { get { return _Invoice; } set { _Invoice = value; NotifyPropertyChanged("Invoice"); } }
        [Display(Name = "Voucher", ResourceType=typeof(GLDailyJournalText))]
        public int Voucher { get { return _Voucher; } set { _Voucher = value; NotifyPropertyChanged("Voucher"); } }
        [Display(Name = "DocumentDate", ResourceType=typeof(VouchersClientText))]
        public DateTime DocumentDate
        {
            get { return _DocumentDate; }
            set
            {
                // The guard skips the assignment and the notification when the date is unchanged.
                if (_DocumentDate == value)
                    return;

                _DocumentDate = value;
                NotifyPropertyChanged("DocumentDate");
            }
        }
        [Display(Name = "PostingDate", ResourceType=typeof(VouchersClientText))]
        public DateTime PostingDate { get { return _PostingDate; } set { _PostingDate = value; NotifyPropertyChanged("PostingDate"); } }
        [Display(Name = "PaymentDate", ResourceType=typeof(VouchersClientText))]
        public DateTime PayDate { get { return _PayDate; } set { _PayDate = value; NotifyPropertyChanged("PayDate"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "CostAccount", ResourceType=typeof(VouchersClientText))]
        public string CostAccount 
        {   
            get { return _CostAccount; } 
            set 
            { 
                _CostAccount = value; 
                NotifyPropertyChanged("CostAccount"); 
                // The display name is computed from the account key, so it has to be re-announced
                // whenever the key changes.
                NotifyPropertyChanged("CostAccountName");
            } 
        }
        [Display(Name = "CostAccountName", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
        public string CostAccountName { get { return ClientHelper.GetName(CompanyId, typeof(GLAccount), _CostAccount); } }
        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "PayAccount", ResourceType=typeof(VouchersClientText))]
        public string PayAccount 
        {   
            get { return _PayAccount; } 
            set 
            { 
                _PayAccount = value; 
                NotifyPropertyChanged("PayAccount"); 
                NotifyPropertyChanged("PayAccountName");
            } 
        }
        [Display(Name = "PayAccountName", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
        public string PayAccountName { get { return ClientHelper.GetName(CompanyId, typeof(GLAccount), _PayAccount); } }
        [ForeignKey(ForeignKeyTable = typeof(Creditor))]
        [Display(Name = "CreditorAccount", ResourceType=typeof(VouchersClientText))]
        public string CreditorAccount 
        {   
            get { return _CreditorAccount; } 
            set 
            { 
                // Equal values return early, so no events fire for a no-op assignment.
                if (_CreditorAccount == value)
                    return;

                _CreditorAccount = value; 
                NotifyPropertyChanged("CreditorAccount");
                NotifyPropertyChanged("CreditorName");
                // PaymentId falls back to the creditor's own payment id, so a creditor change can
                // change what PaymentId shows.
                NotifyPropertyChanged("PaymentId");
            } 
        }
        [Display(Name = "CreditorName", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
        public string CreditorName { get { return ClientHelper.GetName(CompanyId, typeof(Creditor), _CreditorAccount); } }
        [AppEnum(EnumName = "Currencies")]
        [Display(Name = "Currency", ResourceType=typeof(CompanyClientText))]
        public string Currency { get { return AppEnums.Currencies.ToString(_Currency); }
                                 // The currency is stored as a byte index into the Currencies
                                 // list. Null input leaves the current value and raises no event.
                                 set { if (value == null) return; _Currency = (byte)AppEnums.Currencies.IndexOf(value); NotifyPropertyChanged("Currency"); }
        }
        [Display(Name = "Approved", ResourceType=typeof(VouchersClientText))]
        public bool Approved { get { return _Approved; } set { _Approved = value; NotifyPropertyChanged("Approved"); } }
        [Display(Name = "Approved2", ResourceType=typeof(VouchersClientText))]
        public bool Approved2 { get { return _Approved2; } set { _Approved2 = value; NotifyPropertyChanged("Approved2"); } }
        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType=typeof(GLDailyJournalLineText))]
        public string Vat 
        {   
            get { return _Vat; } 
            set 
            { 
                if (_Vat == value)
                    return;

                _Vat = value; 
                NotifyPropertyChanged("Vat"); 
                // VatAmount is notified together with Vat so that bindings to that name are
                // refreshed when the VAT code changes.
                NotifyPropertyChanged("VatAmount");
            } 
        }
        [ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        [Display(Name = "VatOperation", ResourceType=typeof(GLDailyJournalLineText))]
        public string VatOperation 
        {   
            get { return _VatOperation; } 
            set 
            { 
                if (_VatOperation == value)
                    return;

                _VatOperation = value; 
                NotifyPropertyChanged("VatOperation"); 
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLTransType))]
        [Display(Name = "TransType", ResourceType=typeof(GLDailyJournalText))]
        public string TransType { get { return _TransType; } set { _TransType = value; NotifyPropertyChanged("TransType"); } }
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Approver1", ResourceType=typeof(VouchersClientText))]
        public string Approver1 
        { 
            get { return _Approver1; } 
            set 
            { 
                if (_Approver1 == value)
                    return;

                _Approver1 = value;
                NotifyPropertyChanged("Approver1");
                NotifyPropertyChanged("Approver1Name");
            } 
        }
        [Display(Name = "Approver1Name", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
        public string Approver1Name {
            get { return ClientHelper.GetName(CompanyId, typeof(Employee), _Approver1); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Approver2", ResourceType=typeof(VouchersClientText))]
        public string Approver2 
        { 
            get { return _Approver2; } 
            set 
            { 
                if (_Approver2 == value)
                    return;

                _Approver2 = value;
                NotifyPropertyChanged("Approver2");
                NotifyPropertyChanged("Approver2Name");
            }
        }
        [Display(Name = "Approver2Name", ResourceType = typeof(VouchersClientText))]
        [NoSQL]
        public string Approver2Name {
            get { return ClientHelper.GetName(CompanyId, typeof(Employee), _Approver2); }
        }
        [Display(Name = "ApprovedOn1", ResourceType=typeof(VouchersClientText))]
        public DateTime Approved1Date { get { return _Approved1Date == DateTime.MinValue ? DateTime.MinValue : _Approved1Date.ToLocalTime(); } }
        [Display(Name = "ApprovedOn2", ResourceType=typeof(VouchersClientText))]
        public DateTime Approved2Date { get { return _Approved2Date == DateTime.MinValue ? DateTime.MinValue : _Approved2Date.ToLocalTime(); } }
        [AppEnum(EnumName = "PaymentMethod")]
        [Display(Name = "PaymentMethod", ResourceType=typeof(VouchersClientText))]
        public string PaymentMethod { 
            get { return AppEnums.PaymentMethod.ToString((int)_PaymentMethod); }
            // The display text is mapped to its index in the PaymentMethod list and cast to
            // PaymentTypes. Null input is ignored.
            set { if (value == null) return; _PaymentMethod = (PaymentTypes)AppEnums.PaymentMethod.IndexOf(value); NotifyPropertyChanged("PaymentMethod"); }
        }
        [StringLength(50)]
        [Display(Name = "PaymentId", ResourceType=typeof(VouchersClientText))]
        public string PaymentId { 
            // A value set on the voucher wins, even an empty string, because only null falls
            // through. When it is null, the creditor is looked up by _CreditorAccount and that
            // creditor's _PaymentId is used. If no creditor is found, the result is null.
            get { return _PaymentId ?? ((Creditor)ClientHelper.GetRef(CompanyId, typeof(Creditor), _CreditorAccount))?._PaymentId; }
            set { _PaymentId = value; NotifyPropertyChanged("PaymentId"); }
        }
        [StringLength(300)]
        [Display(Name = "Note", ResourceType=typeof(VouchersClientText))]
        public string PostingInstruction { get { return _PostingInstruction; } set { _PostingInstruction = value; NotifyPropertyChanged("PostingInstruction"); } }
        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType =typeof(PrStandardCategoryText))]
        public string Project 
        {
            get { return _Project; } 
            set { _Project = value; NotifyPropertyChanged("Project"); NotifyPropertyChanged("ProjectName"); }
        }
        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }
        [ForeignKey(ForeignKeyTable = typeof(CreditorOrder))]
        [Display(Name = "PurchaseNumber", ResourceType =typeof(VouchersClientText))]
        public int PurchaseNumber { get { return _PurchaseNumber; } set { _PurchaseNumber = value; NotifyPropertyChanged("PurchaseNumber"); } }
        [AppEnum(EnumName = "DCPostType")]
        [Display(Name = "TransactionType", ResourceType=typeof(GLDailyJournalText))]
        public string DCPostType { 
            get { return AppEnums.DCPostType.ToString((int)_DCPostType); }
            // The enum is stored in the private _DCPostType field declared in this class. Null
            // text is ignored.
            set { if (value == null) return; _DCPostType = (DCPostType)AppEnums.DCPostType.IndexOf(value); NotifyPropertyChanged("DCPostType"); }
        }
        [Display(Name = "SentToBilagscan", ResourceType=typeof(VouchersClientText))]
        public bool SentToBilagscan { get { return _SentToBilagscan; } set { _SentToBilagscan = value; NotifyPropertyChanged("SentToBilagscan"); } }
        [Display(Name = "OnHold", ResourceType=typeof(GLDailyJournalLineText))]
        public bool OnHold { get { return _OnHold; } set { _OnHold = value; NotifyPropertyChanged("OnHold"); } }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }
        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PrCategory
        {
            get { return _PrCategory; }
            // CategoryName is derived from _PrCategory, so it is notified together with it.
            set { _PrCategory = value; NotifyPropertyChanged("PrCategory"); NotifyPropertyChanged("CategoryName"); }
        }
        [Display(Name = "CategoryName", ResourceType=typeof(PrCategoryText))]
        [NoSQL]
       public string CategoryName {  get { return ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory); } }
        [Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
       public double? Debit { get {
                                     var val = _Amount;
                                     return val > 0 ? val : default(double?);
                                   }
                              // The setter goes through Amount, not _Amount, so Amount, Debit and
                              // Credit all raise change events.
                              set { Amount = Torlatec.Common.Utility.Util.Value(value); }
                            }
        [Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? Credit
        {
            get
            {
                var val = _Amount;
                return val < 0 ? -val : default(double?);
            }
            // A credit is stored as a negative Amount, so setting Credit to 80 stores -80 and
            // Credit then reads back 80.
            set { Amount = -Torlatec.Common.Utility.Util.Value(value); }
        }
        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty { get { return _Qty; } set { _Qty = value; NotifyPropertyChanged("Qty"); } }
        [Display(Name = "InJournal", ResourceType=typeof(VouchersClientText))]
        public bool InJournal { get { return _InJournal; } set {_InJournal = value; NotifyPropertyChanged("InJournal"); } }
        [Display(Name = "Size", ResourceType = typeof(VouchersClientText))]        
        public int SizeKB { get { return _SizeKB; } }
        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]        
        public int JournalPostedId { get { return _JournalPostedId; } }
        [StringLength(30)]
        [Display(Name = "Reference", ResourceType = typeof(VouchersClientText))]
        public string Reference { get { return _Reference; } set { _Reference = value; NotifyPropertyChanged("Reference"); } }

        [Display(Name = "Folder", ResourceType = typeof(VouchersClientText))]
        public string ViewInFolder
        {
            get
            {
                if (_ViewInFolder < 10)
                    return AppEnums.ViewBin.ToString((int)_ViewInFolder);
         
                return ClientHelper.GetKey(CompanyId, typeof(DocumentFolder), _ViewInFolder - 9) ?? _ViewInFolder.ToString();
            }
            set 
            { 
                // Null input leaves the folder unchanged and raises no event.
                if (value == null)
                    return;

                int folderType = AppEnums.ViewBin.TryIndexOf(value);

                // An index outside 0..Count-1 means the text is not a built-in bin name, so it is
                // tried as a user folder key and then as a number.
                if (folderType < 0 || folderType >= AppEnums.ViewBin.Count)
                {
                    // The folder cache is looked up per company. A zero CompanyId is first
                    // replaced, on this voucher itself, by the global company id.
                    if (CompanyId == 0)
                        CompanyId = Company.GetGlobalCompanyId();
                    // When the registered cache delegate returns null, the folder cache is loaded
                    // on demand.
                    var folderCache = ClientHelper.dlgGetCache.Invoke(CompanyId, typeof(DocumentFolder)) ?? ClientHelper.ForceLoadCache(CompanyId, typeof(DocumentFolder));
                    var folder = folderCache?.Get(value);
                    if (folder != null)
                        folderType = folder.RowId + 9;
                    else
                    {
                        // As a last resort the text is read as a number and stored as given when
                        // positive. For example, "14" stores 14, which the getter then reads as
                        // folder RowId 5.
                        int tag = (int)NumberConvert.ToInt(value);
                        if (tag > 0)
                            folderType = tag;
                    }
                }

                // A negative result means nothing matched, so the stored value is left as it was
                // and no event fires. The result is stored in a byte field.
                if (folderType >= 0)
                {
                    _ViewInFolder = (byte)folderType; 
                    NotifyPropertyChanged("ViewInFolder"); 
                }
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLSplitTemplate))]
        [Display(Name = "Split", ResourceType = typeof(GLDailyJournalLineText))]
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
        [Display(Name = "EnteredVatAmount", ResourceType = typeof(GLDailyJournalText))]
        public double EnteredVatAmount
        {
            get { return _EnteredVatAmount; }
            set { _EnteredVatAmount = value; NotifyPropertyChanged("EnteredVatAmount"); }
        }

        [StringLength(60)]
        [Display(Name = "Sender", ResourceType=typeof(VouchersClientText))]
        public string FromEmail
        {
            get { return _FromEmail; }
        }

        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory); } }
        /// <summary>
        /// Read-only flag that shows whether the backing record has offset accounts.
        /// </summary>
        public bool HasOffSetAccounts { get { return _HasOffsetAccounts; } }
        /// <summary>
        /// True when a posting note is present; an empty string counts as no note.
        /// </summary>
        public bool HasNote { get { return !string.IsNullOrEmpty(_PostingInstruction); } }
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
        /// Raised by every setter above through NotifyPropertyChanged, and also for derived names
        /// such as Debit, Credit and the *Name properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Exposes the object itself under a separate name. JsonIgnore keeps this self-reference
        /// out of JSON serialization.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        [Reporting]
        public CreditorClient Creditor { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _CreditorAccount); } }
        [Reporting]
        public CreditorOrderClient CreditorOrder { get { return ClientHelper.GetRefClient<CreditorOrderClient>(CompanyId, typeof(CreditorOrder), NumberConvert.ToStringNull(_PurchaseNumber)); } }
        [Reporting]
        public EmployeeClient Approver1Ref { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Approver1); } }
        [Reporting]
        public EmployeeClient Approver2Ref { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Approver2); } }

        public byte[] Buffer
        {
            get
            {
                // Unzipped data and a null buffer are returned as they are. Zipped data is
                // decompressed again on every read, so callers that use the content more than once
                // should keep the result.
                if (!_Zipped || _Data == null)
                    return _Data;
                try
                {
                    return Compression.UncompressBuf(_Data);
                }
                catch
                {
                    // If decompression throws, the stored bytes are returned unchanged and no
                    // error reaches the caller.
                    return _Data;
                }
            }
        }

        /// <summary>
        /// DefaultText has no setter, so callers invoke this after changing the creditor or the
        /// invoice to make bound views re-read it.
        /// </summary>
        public void UpdateDefaultText()
        {
            NotifyPropertyChanged("DefaultText");
        }

        public string DefaultText
        {
            get
            {
                // The result is built from the creditor name and the invoice number. It is null
                // when there is no creditor account or its name resolves empty. Otherwise, with a
                // name "Supplier A" and invoice "1001", the result is the name, the localized
                // "Invoice" label, a colon and "1001". An empty, non-null invoice still gets the
                // label and an empty number.
                string name = null;
                if (!string.IsNullOrEmpty(_CreditorAccount))
                    name = CreditorName;
                if (string.IsNullOrEmpty(name))
                    return null;
                if (_Invoice != null)
                    return string.Format("{0} {1}: {2}", name, Localization.lookup("Invoice"), _Invoice);
                return name;
            }
        }

        [Display(Name = "Url", ResourceType = typeof(UserDocsClientText))]
        public string Url { get { return _Url; } set { _Url = value; NotifyPropertyChanged("Url"); } }
    }
}

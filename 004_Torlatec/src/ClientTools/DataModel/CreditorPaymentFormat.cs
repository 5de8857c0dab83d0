/*
 * Client-side model for creditor payment formats: a base class that exposes the stored record
 * fields as bindable properties, and one subclass per export format that keeps its extra settings
 * in the inherited _Data byte array. Every setter raises PropertyChanged so bound views refresh.
 * On save, each subclass packs its own fields into a blob tagged with a version number, stores it
 * in _Data, and then calls the base saveFields. On load, the base loadFields runs first. The blob
 * is then unpacked only when _SetupType equals __SetupType() and _Data is not null, and the
 * version tag decides which fields are read back.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Bindable wrapper over the CreditorPaymentFormat record. Each property reads and writes an
    /// inherited backing field and raises PropertyChanged with its own name as a string literal, so
    /// renaming a property means updating that literal too.
    /// </summary>
    [ClientTable(LabelKey = "CreditorPaymentFormats")]
    public class CreditorPaymentFormatClient : CreditorPaymentFormat, INotifyPropertyChanged
    {
        [StringLength(10)]
        [Display(Name = nameof(Format), ResourceType = typeof(PaymentFormatText))]
        [Key]
        [Required]
        public string Format
        {
            get { return _Format; }
            set
            {
                _Format = value;
                // The string must match the property name exactly, or views bound to Format will
                // not refresh.
                NotifyPropertyChanged("Format");
            }
        }

        [StringLength(30)]
        [Display(Name = nameof(Name), ResourceType = typeof(PaymentFormatText))]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Display(Name = nameof(IsDefault), ResourceType = typeof(DCGroupText))]
        public bool IsDefault
        {
            // IsDefault is backed by _Default, and its label comes from DCGroupText rather than
            // PaymentFormatText.
            get { return _Default; }
            set
            {
                _Default = value;
                NotifyPropertyChanged("IsDefault");
            }
        }

        [Display(Name = "PaymentFormat", ResourceType = typeof(PaymentFormatText))]
        public ExportFormatType PaymentMethod
        {
            // The export format is stored as a byte. The getter widens it back to
            // ExportFormatType, and the setter narrows the enum to a byte, so only enum values
            // from 0 to 255 round-trip unchanged.
            get { return (ExportFormatType)_ExportFormat; }
            set
            {
                _ExportFormat = (byte)value;
                NotifyPropertyChanged("PaymentMethod");
            }
        }

        [AppEnum(EnumName = "PaymentGroupingType")]
        [Display(Name = nameof(PaymentGrouping), ResourceType = typeof(PaymentFormatText))]
        public string PaymentGrouping
        {
            // The stored enum value is used as an index into the AppEnums.PaymentGroupingType list
            // to get its display string.
            get { return AppEnums.PaymentGroupingType.ToString((int)_PaymentGrouping); }
            set
            {
                // A null assignment is ignored and the current grouping is kept, so clearing a
                // bound control does not reset the stored value.
                if (value == null)
                    return;
                // Converts the string back to the enum through its position in the AppEnums list,
                // which relies on the list order matching the enum's numeric values.
                var idx = (PaymentGroupingType)AppEnums.PaymentGroupingType.IndexOf(value);
                // Unlike the plain setters, this one notifies only when the value actually
                // changes, so re-assigning the same text raises no event.
                if (idx != _PaymentGrouping)
                {
                    _PaymentGrouping = idx;
                    NotifyPropertyChanged("PaymentGrouping");
                }
            }
        }

        [AppEnum(EnumName = "NoneBankDayAction")]
        [Display(Name = nameof(NoneBankDayAction), ResourceType = typeof(PaymentFormatText))]
        public string NoneBankDayAction
        {
            // Same index-based mapping as PaymentGrouping, with AppEnums.NoneBankDayAction used
            // for the display strings.
            get { return AppEnums.NoneBankDayAction.ToString((int)_PaymentAction); }
            set
            {
                if (value == null)
                    return;
                // The enum type is fully qualified because the property NoneBankDayAction shares
                // its name, and inside this class the bare name would resolve to the property.
                var idx = (Torlatec.DataModel.NoneBankDayAction)AppEnums.NoneBankDayAction.IndexOf(value);
                if (idx != _PaymentAction)
                {
                    _PaymentAction = idx;
                    NotifyPropertyChanged("NoneBankDayAction");
                }
            }
        }

        /// <summary>
        /// The value is a key into the BankStatement table, as declared by the ForeignKey
        /// attribute, so lookups and validation can resolve it.
        /// </summary>
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(BankStatement))]
        [Display(Name = nameof(BankAccount), ResourceType = typeof(PaymentFormatText))]
        public string BankAccount
        {
            get { return _BankAccount; }
            set
            {
                _BankAccount = value;
                NotifyPropertyChanged("BankAccount");
            }
        }

        /// <summary>
        /// The value is a key into the GLDailyJournal table, and its label text comes from
        /// BankImportFormatClientText.
        /// </summary>
        [Torlatec.Common.ForeignKey(ForeignKeyTable = typeof(GLDailyJournal))]
        [Display(Name = nameof(Journal), ResourceType = typeof(BankImportFormatClientText))]
        public string Journal
        {
            get { return _Journal; }
            set
            {
                _Journal = value;
                NotifyPropertyChanged("Journal");
            }
        }

        [StringLength(40)]
        [Display(Name = nameof(Message), ResourceType = typeof(PaymentFormatText))]
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                NotifyPropertyChanged("Message");
            }
        }

        [StringLength(40)]
        [Display(Name = nameof(OurMessage), ResourceType = typeof(PaymentFormatText))]
        public string OurMessage
        {
            get { return _OurMessage; }
            set
            {
                _OurMessage = value;
                NotifyPropertyChanged("OurMessage");
            }
        }

        [Display(Name = nameof(ExtendedText), ResourceType = typeof(PaymentFormatText))]
        public bool ExtendedText
        {
            get { return _ExtendedText; }
            set
            {
                _ExtendedText = value;
                NotifyPropertyChanged("ExtendedText");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public so that the format subclasses can raise change events from their own setters.
        /// Checking for null first means a setter works when no view is subscribed.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Returns the object itself. It is marked JsonIgnore because serializing a property that
        /// points back at its owner would loop.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields => this;

        [Reporting]
        public Torlatec.ClientTools.DataModel.CompanyClient CompanyRef
        {
            // The company is looked up through Global on every read using CompanyId, so the result
            // follows the current CompanyId and is never cached here.
            get { return Global.CompanyRef(CompanyId); }
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.NETS_Norge. Its settings live in public fields whose
    /// names differ from the properties that expose them. The Display attributes have no
    /// ResourceType, so each label is the literal property name.
    /// </summary>
    public class CreditorPaymentFormatClientNets : CreditorPaymentFormatClient
    {
        public string _DataSender;
        public string _AgreementId;
        public string _ContractorNumber;
        public string _ContractorAccount;
        public string _CreditAccount;
        public string _Kid;
        /// <summary>
        /// Stored as a long and written with writeNum, unlike the string settings above.
        /// </summary>
        public long _ShipmentNumber;

        [Display(Name = nameof(DataAvsender))]
        public string DataAvsender
        {
            get { return _DataSender; }
            set
            {
                _DataSender = value;
                NotifyPropertyChanged("DataAvsender");
            }
        }

        [Display(Name = nameof(AvtaleId))]
        public string AvtaleId
        {
            get { return _AgreementId; }
            set
            {
                _AgreementId = value;
                NotifyPropertyChanged("AvtaleId");
            }
        }

        [Display(Name = nameof(OppdragsNummer))]
        public string OppdragsNummer
        {
            get { return _ContractorNumber; }
            set
            {
                _ContractorNumber = value;
                NotifyPropertyChanged("OppdragsNummer");
            }
        }

        [Display(Name = nameof(OppdragsKonto))]
        public string OppdragsKonto
        {
            get { return _ContractorAccount; }
            set
            {
                _ContractorAccount = value;
                NotifyPropertyChanged("OppdragsKonto");
            }
        }

        [Display(Name = nameof(KreditKonto))]
        public string KreditKonto
        {
            get { return _CreditAccount; }
            set
            {
                _CreditAccount = value;
                NotifyPropertyChanged("KreditKonto");
            }
        }

        [Display(Name = nameof(Kid))]
        public string Kid
        {
            get { return _Kid; }
            set
            {
                _Kid = value;
                NotifyPropertyChanged("Kid");
            }
        }

        [Display(Name = nameof(ForsendelsesNummer))]
        public long ForsendelsesNummer
        {
            get { return _ShipmentNumber; }
            set
            {
                _ShipmentNumber = value;
                NotifyPropertyChanged("ForsendelsesNummer");
            }
        }

        /// <summary>
        /// Identifies the export format this subclass handles.
        /// </summary>
        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.NETS_Norge;
        }

        /// <summary>
        /// Serializes the format-specific settings into _Data. The blob is the version tag 1, then
        /// six strings in field order, then the shipment number, then a trailing zero byte. The
        /// blob is built before base.saveFields runs, so the base call sees the new _Data.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            // Version tag. loadFields reads fields only when the tag is 1, so adding a field means
            // raising this tag and teaching loadFields to accept both versions, as the ISODE
            // subclass does.
            StreamingManager.writeNum(1, w);
            Streaming.writeString(_DataSender, w);
            Streaming.writeString(_AgreementId, w);
            Streaming.writeString(_ContractorNumber, w);
            Streaming.writeString(_ContractorAccount, w);
            Streaming.writeString(_CreditAccount, w);
            Streaming.writeString(_Kid, w);
            StreamingManager.writeNum(_ShipmentNumber, w);
            // Terminating zero byte, written after the last field. loadFields stops before it and
            // never reads it.
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        /// <summary>
        /// The base load runs first because it fills _SetupType and _Data, which the checks below
        /// depend on.
        /// </summary>
        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            // A record whose setup type does not match this subclass keeps its settings at their
            // current values, because the blob is not meant for this layout.
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            // If the tag is not 1, no fields are read, but the reader is still released below.
            var ident = r.readNum();
            if (ident == 1)
            {
                // The reads must follow exactly the order used in saveFields. Swapping two of them
                // would silently exchange their values, because strings carry no field names.
                _DataSender = r.readString();
                _AgreementId = r.readString();
                _ContractorNumber = r.readString();
                _ContractorAccount = r.readString();
                _CreditAccount = r.readString();
                _Kid = r.readString();
                _ShipmentNumber = StreamingManager.readNum(r);
            }
            // Returns the reused reader. Both early returns happen before Create, so every path
            // that obtains a reader also releases it.
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_DK. It stores a code, a bank choice and two
    /// flags.
    /// </summary>
    public class CreditorPaymentFormatClientISODK : CreditorPaymentFormatClient
    {
        public string _Code;
        public dkBank _Bank;
        public bool _TestMarked;
        public bool _BatchBooking;

        [Display(Name = nameof(Code), ResourceType = typeof(PaymentFormatText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public dkBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        [Display(Name = nameof(TestMarked), ResourceType = typeof(PaymentFormatText))]
        public bool TestMarked
        {
            get { return _TestMarked; }
            set
            {
                _TestMarked = value;
                NotifyPropertyChanged("TestMarked");
            }
        }

        [Display(Name = nameof(BatchBooking), ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking
        {
            get { return _BatchBooking; }
            set
            {
                _BatchBooking = value;
                NotifyPropertyChanged("BatchBooking");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_DK;
        }
        /// <summary>
        /// Blob layout: tag 1, Code as a string, Bank as one byte, TestMarked, then BatchBooking,
        /// then a zero byte.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            Streaming.writeString(_Code, w);
            // The bank enum is written as a single byte, so it round-trips only if its values fit
            // in 0 to 255.
            w.write((byte)_Bank);
            w.write(_TestMarked);
            w.write(_BatchBooking);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            // The same guard sequence as the other formats applies: base load first, then the
            // setup-type check, then the null-blob check.
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            if (ident == 1)
            {
                _Code = r.readString();
                // The byte is cast straight back to dkBank without a range check, so whatever byte
                // was stored becomes the enum value.
                _Bank = (dkBank)r.readByte();
                _TestMarked = r.readBoolean();
                _BatchBooking = r.readBoolean();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_NO. It has the same fields as the DK format,
    /// but a different blob layout.
    /// </summary>
    public class CreditorPaymentFormatClientISONO : CreditorPaymentFormatClient
    {
        public string _Code;
        public noBank _Bank;
        public bool _TestMarked;
        public bool _BatchBooking;

        [Display(Name = nameof(Code), ResourceType = typeof(PaymentFormatText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public noBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        [Display(Name = nameof(TestMarked), ResourceType = typeof(PaymentFormatText))]
        public bool TestMarked
        {
            get { return _TestMarked; }
            set
            {
                _TestMarked = value;
                NotifyPropertyChanged("TestMarked");
            }
        }

        [Display(Name = nameof(BatchBooking), ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking
        {
            get { return _BatchBooking; }
            set
            {
                _BatchBooking = value;
                NotifyPropertyChanged("BatchBooking");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_NO;
        }
        
        /// <summary>
        /// Blob layout: tag 1, Code, Bank as a byte, then BatchBooking before TestMarked. This is
        /// the reverse of the DK flag order, so the two layouts are not interchangeable.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            Streaming.writeString(_Code, w);
            w.write((byte)_Bank);
            w.write(_BatchBooking);
            w.write(_TestMarked);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            if (ident == 1)
            {
                _Code = r.readString();
                _Bank = (noBank)r.readByte();
                // BatchBooking is read before TestMarked to mirror saveFields. Changing either
                // method alone would swap the two flags.
                _BatchBooking = r.readBoolean();
                _TestMarked = r.readBoolean();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_NL. It stores a code, a bank and the
    /// batch-booking flag.
    /// </summary>
    public class CreditorPaymentFormatClientISONL : CreditorPaymentFormatClient
    {
        public string _Code;
        public nlBank _Bank;
        public bool _BatchBooking;

        [Display(Name = nameof(Code), ResourceType = typeof(PaymentFormatText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public nlBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        [Display(Name = nameof(BatchBooking), ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking
        {
            get { return _BatchBooking; }
            set
            {
                _BatchBooking = value;
                NotifyPropertyChanged("BatchBooking");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_NL;
        }

        /// <summary>
        /// Blob layout: tag 1, Code, Bank as one byte, BatchBooking, then a zero byte.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            Streaming.writeString(_Code, w);
            w.write((byte)_Bank);
            w.write(_BatchBooking);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            // Loading is skipped when the record belongs to another setup type or carries no blob.
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            if (ident == 1)
            {
                _Code = r.readString();
                _Bank = (nlBank)r.readByte();
                _BatchBooking = r.readBoolean();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_DE. It is the only format here whose blob has
    /// two versions.
    /// </summary>
    public class CreditorPaymentFormatClientISODE : CreditorPaymentFormatClient
    {
        public string _Code;
        public deBank _Bank;
        public bool _BatchBooking;

        [Display(Name = nameof(Code), ResourceType = typeof(PaymentFormatText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public deBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        [Display(Name = nameof(BatchBooking), ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking
        {
            get { return _BatchBooking; }
            set
            {
                _BatchBooking = value;
                NotifyPropertyChanged("BatchBooking");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_DE;
        }
        /// <summary>
        /// Writes version 2: Code, Bank as a byte, then BatchBooking. Version 1 blobs held only
        /// Code and Bank.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            // The tag is 2 because BatchBooking was appended after Code and Bank. loadFields uses
            // the tag to decide whether that byte is present.
            StreamingManager.writeNum(2, w);
            Streaming.writeString(_Code, w);
            w.write((byte)_Bank);
            w.write(_BatchBooking);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            // Any tag of 1 or more carries Code and Bank. A blob with tag 0 or lower leaves all
            // three fields unchanged.
            if (ident >= 1)
            {
                _Code = r.readString();
                _Bank = (deBank)r.readByte();
                // Example: a tag-1 blob sets Code and Bank, and BatchBooking keeps its current
                // value (false on a fresh object). A tag-2 blob also reads BatchBooking.
                if (ident >= 2)
                    _BatchBooking = r.readBoolean();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_EE. It stores only a code and a bank.
    /// </summary>
    public class CreditorPaymentFormatClientISOEE : CreditorPaymentFormatClient
    {
        public string _Code;
        public eeBank _Bank;

        [Display(Name = nameof(Code), ResourceType = typeof(PaymentFormatText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public eeBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_EE;
        }
        /// <summary>
        /// Blob layout: tag 1, Code, Bank as one byte, then a zero byte.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            Streaming.writeString(_Code, w);
            w.write((byte)_Bank);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            // The base load fills _SetupType and _Data before they are checked.
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            if (ident == 1)
            {
                _Code = r.readString();
                _Bank = (eeBank)r.readByte();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_SE. It has the same two-field layout as the EE
    /// format.
    /// </summary>
    public class CreditorPaymentFormatClientISOSE : CreditorPaymentFormatClient
    {
        public string _Code;
        public seBank _Bank;

        [Display(Name = nameof(Code), ResourceType = typeof(PaymentFormatText))]
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public seBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_SE;
        }
        /// <summary>
        /// Blob layout: tag 1, Code, Bank as one byte, then a zero byte.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            Streaming.writeString(_Code, w);
            w.write((byte)_Bank);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            if (ident == 1)
            {
                _Code = r.readString();
                // The byte is cast straight back to seBank, mirroring the byte written in
                // saveFields.
                _Bank = (seBank)r.readByte();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_UK. It has no Code field, only a bank and the
    /// batch-booking flag.
    /// </summary>
    public class CreditorPaymentFormatClientISOUK : CreditorPaymentFormatClient
    {
        public ukBank _Bank;
        public bool _BatchBooking;

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public ukBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        [Display(Name = nameof(BatchBooking), ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking
        {
            get { return _BatchBooking; }
            set
            {
                _BatchBooking = value;
                NotifyPropertyChanged("BatchBooking");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_UK;
        }

        /// <summary>
        /// Blob layout: tag 1, Bank as one byte, BatchBooking, then a zero byte.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            w.write((byte)_Bank);
            w.write(_BatchBooking);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var ident = r.readNum();
            // A tag other than 1 leaves Bank and BatchBooking at their current values.
            if (ident == 1)
            {
                _Bank = (ukBank)r.readByte();
                _BatchBooking = r.readBoolean();
            }
            r.Release();
        }
    }

    /// <summary>
    /// Format subclass for ExportFormatType.ISO20022_LT. Its only setting is the bank.
    /// </summary>
    public class CreditorPaymentFormatClientISOLT : CreditorPaymentFormatClient
    {
        public ltBank _Bank;

        [Display(Name = nameof(Bank), ResourceType = typeof(PaymentFormatText))]
        public ltBank Bank
        {
            get { return _Bank; }
            set
            {
                _Bank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_LT;
        }
        /// <summary>
        /// Blob layout: tag 1, Bank as one byte, then a zero byte.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            StreamingManagerReuse w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            w.write((byte)_Bank);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType())
                return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            // The tag is read with the static StreamingManager.readNum, matching the
            // StreamingManager.writeNum call that wrote it in saveFields.
            var ident = StreamingManager.readNum(r);
            if (ident == 1)
            {
                _Bank = (ltBank)r.readByte();
            }
            r.Release();
        }
    }
}

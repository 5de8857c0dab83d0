/*
 * Partner holds the fields shared by the partner record types that live in one table and are told
 * apart by __PType, so Accountant and other subclasses reuse every property and the streaming
 * code. Typed properties wrap public underscore fields, raise PropertyChanged for binding, and
 * carry length and display attributes for editors. saveFields and loadFields write and read the
 * same fields in the same order, adding fields as the stream version grows. loadFields passes each
 * string reader the matching field of a cached copy of the same record. Equals, hashing, RowId,
 * Id, Pid and KeyStr all take identity from _Pid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.ClientTools;

namespace Torlatec.DataModel
{
    public abstract class Partner : IRowId, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Base discriminator value. With the 303 offset in ClassId it yields class id 303 for any
        /// type that does not override __PType.
        /// </summary>
        const byte _PType = 0;
        #region Properties
        int _CompanyId;
        /// <summary>
        /// Set-once: a value is stored only while _CompanyId is still 0, so later assignments are
        /// silently ignored. loadFields writes the field directly from the reader instead.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } } // no update
        public int Pid { get { return _Pid; } }
        
        /// <summary>
        /// Record key: Id, Pid, RowId, KeyStr, Equals and GetHashCode all read this one field.
        /// </summary>
        public int _Pid;
        public int _InvoiceCompanyId;
        public string _Name;
        public string _Address1;
        public string _Address2;
        public string _City;
        public CountryCode _CountryId;
        public string _ZipCode;
        public string _Phone;
        public string _Website;
        public string _LegalIdent;
        public double _DiscountPct;
        public byte _Region;
        public byte _Category;
        public string _ContactPerson;
        public string _ContactEmail;
        public string _Description;
        public string _DebitorAccountIfBlank;
        public string _InvoiceMessage;
        public string _Account;
        public string _PostToJournal;

        /// <summary>
        /// Id is the editable view of _Pid, and its setter notifies under the name "Id".
        /// </summary>
        [Display(Name = "UniqueId", ResourceType = typeof(DCAccountText))]
        [Key]
        public int Id
        {
            get { return _Pid; }
            set { _Pid = value; NotifyPropertyChanged("Id"); }
        }

        /// <summary>
        /// CompanyRegNo is stored in _LegalIdent, which the stream carries from version 6 onward.
        /// </summary>
        [StringLength(20)]
        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText))]
        public string CompanyRegNo
        {
            get { return _LegalIdent; }
            set { _LegalIdent = value; NotifyPropertyChanged("CompanyRegNo"); }
        }

        public int _OwnerUid;
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [Key, Required]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }
        [StringLength(40)]
        [Display(Name = "Address1", ResourceType = typeof(DCAccountText))]
        public string Address1
        {
            get { return _Address1; }
            set { _Address1 = value; NotifyPropertyChanged("Address1"); }
        }
        [StringLength(40)]
        [Display(Name = "Address2", ResourceType = typeof(DCAccountText))]
        public string Address2
        {
            get { return _Address2; }
            set { _Address2 = value; NotifyPropertyChanged("Address2"); }
        }
        [StringLength(12)]
        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText))]
        public string ZipCode
        {
            get { return _ZipCode; }
            // ZipCode and DiscountPct return early on an unchanged value and raise no event then,
            // while most other setters notify on every assignment.
            set { if (value == _ZipCode) return; _ZipCode = value; NotifyPropertyChanged("ZipCode"); }
        }
        [StringLength(30)]
        [Display(Name = "City", ResourceType = typeof(DCAccountText))]
        public string City
        {
            get { return _City; }
            set { _City = value; NotifyPropertyChanged("City"); }
        }
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country
        {
            get { return _CountryId; }
            // Both names are raised because CountryName is derived from _CountryId.
            set
            {
                this._CountryId = value;
                NotifyPropertyChanged("Country");
                NotifyPropertyChanged("CountryName");
            }
        }
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            // CountryName has no field of its own; each read converts _CountryId to text.
            get { return UtilFunctions.CountryName(this._CountryId); }
            set
            {
                // The new code is computed from the text and the current code, and only
                // CountryName is notified.
                this._CountryId = UtilFunctions.SetCountry(value, this._CountryId);
                NotifyPropertyChanged("CountryName");
            }
        }
        [StringLength(500)]
        [Display(Name = "Description", ResourceType = typeof(UserClientText))]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; NotifyPropertyChanged("Description"); }
        }
        [StringLength(20)]
        [Display(Name = "Phone", ResourceType = typeof(DCAccountText))]
        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; NotifyPropertyChanged("Phone"); }
        }
        [StringLength(40)]
        [Display(Name = "Email", ResourceType = typeof(UserClientText))]
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; NotifyPropertyChanged("ContactEmail"); }
        }
        [StringLength(30)]
        [Display(Name = "Contact", ResourceType = typeof(UserClientText))]
        public string ContactPerson
        {
            get { return _ContactPerson; }
            set { _ContactPerson = value; NotifyPropertyChanged("ContactPerson"); }
        }
        [Display(Name = "DiscountPct", ResourceType = typeof(DCOrderText))]
        public double DiscountPct
        {
            get { return _DiscountPct; }
            set { if (value == this._DiscountPct) return; this._DiscountPct = value; NotifyPropertyChanged("DiscountPct"); }
        }
        [StringLength(20)]
        [Display(Name = "Account", ResourceType = typeof(GLTableText))]
        public string Account
        {
            get { return _Account; }
            set { _Account = value; NotifyPropertyChanged("Account"); }
        }
        [Display(Name = "InvoiceCompanyId", ResourceType = typeof(DCAccountText))]
        public int InvoiceCompanyId
        {
            get { return _InvoiceCompanyId; }
            set { _InvoiceCompanyId = value; NotifyPropertyChanged("InvoiceCompanyId"); }
        }
        /// <summary>
        /// Packed booleans: bit 1 is Blocked, bit 2 is an inverted ShowOnWeb and bit 4 is
        /// SendInvoice, and the byte is streamed raw. For example, 0 means not blocked, shown on
        /// web and no invoice sending.
        /// </summary>
        byte _Flags;
        public bool _Blocked
        {
            get { return (_Flags & 1) != 0; }
            // Clears bit 1 and then ORs in the new value, leaving the other bits as they are.
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }
        public bool _ShowOnWeb
        {
            // Inverted: a clear bit 2 means shown, so a zero byte defaults to true. Setting false
            // sets the bit, so flags 0 becomes 2.
            get { return (_Flags & 2) == 0; }
            set { _Flags = (byte)((_Flags & ~2) | (value ? 0 : 2)); }
        }
        public bool _SendInvoice
        {
            get { return (_Flags & 4) != 0; }
            set { _Flags = (byte)((_Flags & ~4) | (value ? 4 : 0)); }
        }
        [Display(Name = "Blocked", ResourceType = typeof(NumberSerieText))]
        public bool Blocked
        {
            // Same bit test as _Blocked. The setter repeats that bit logic and adds the
            // notification.
            get { return (_Flags & 1) != 0; }
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); NotifyPropertyChanged("Blocked"); }
        }


        public int _NextInvoice;
        [Display(Name = "NextInvoice", ResourceType = typeof(DCAccountText))]
        public int NextInvoice
        {
            get { return _NextInvoice; }
            set { _NextInvoice = value; NotifyPropertyChanged("NextInvoice"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "DebitorAccountIfBlank", ResourceType = typeof(DCAccountText))]
        public string DebitorAccountIfBlank
        {
            get { return _DebitorAccountIfBlank; }
            set { _DebitorAccountIfBlank = value; NotifyPropertyChanged("DebitorAccountIfBlank"); }
        }
        [StringLength(30)]
        [Display(Name = "InvoiceMessage", ResourceType = typeof(DCAccountText))]
        public string InvoiceMessage
        {
            get { return _InvoiceMessage; }
            set { _InvoiceMessage = value; NotifyPropertyChanged("InvoiceMessage"); }
        }
        public int _Belongs2Pid;
        
        [Display(Name = "ShowOnWeb", ResourceType = typeof(UserClientText))]
        public bool ShowOnWeb
        {
            // Delegates to _ShowOnWeb, so the inverted bit 2 applies here too.
            get { return _ShowOnWeb; }
            set { _ShowOnWeb = value; NotifyPropertyChanged("ShowOnWeb"); }
        }
        [StringLength(100)]
        [Display(Name = "Website")]
        public string Website
        {
            get { return _Website; }
            set { _Website = value; NotifyPropertyChanged("Website"); }
        }
        [Display(Name = "Region", ResourceType = typeof(Torlatec.ClientTools.DataModel.SubscriptionClientText))]
        public PartnerRegion Region
        {
            // Stored as a byte, so only enum values 0 to 255 survive the cast back and forth.
            get { return (PartnerRegion)_Region; }
            set { _Region = (byte)value; NotifyPropertyChanged("Region"); }
        }
        public int _Group;
        [Display(Name = "Group", ResourceType = typeof(DCAccountText))]
        public int Group
        {
            get { return _Group; }
            set { _Group = value; NotifyPropertyChanged("Group"); }
        }
        public int _Belongs2Distributor;
        public int _MasterPid;
        [StringLength(10)]
        [Display(Name = "Journal", ResourceType = typeof(DCAccountText))]
        public string PostToJournal
        {
            get { return _PostToJournal; }
            set { _PostToJournal = value; NotifyPropertyChanged("PostToJournal"); }
        }

        [AppEnum(EnumName = "PartnerCat")]
        [Display(Name = "Category", ResourceType = typeof(UserClientText))]
        public string Category
        {
            // Each read turns the stored index into its name in the PartnerCat list.
            get { return AppEnums.PartnerCat.ToString((int)_Category); }
            // A null value is ignored with no event. Otherwise the name's position in PartnerCat
            // is stored as a byte.
            set { if (value != null) { _Category= (byte)AppEnums.PartnerCat.IndexOf(value); NotifyPropertyChanged("Category"); } }
        }
        [Display(Name = "SendInvoice", ResourceType = typeof(UserClientText))]
        public bool SendInvoice
        {
            get { return _SendInvoice; }
            set { _SendInvoice= value; NotifyPropertyChanged("SendInvoice"); }
        }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// HasNotes and HasDocs always read false, and their setters discard the value.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        #region Interface Implementations
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns the entity itself, and JsonIgnore keeps it out of Newtonsoft.Json output.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolved through Global.CompanyRef on each access, using the set-once CompanyId.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public IEnumerable<SubscriptionClient> Subscriptions { get; set; }
        public IEnumerable<SubscriptionInvoiceClient> Invoices { get; set; }
        public IEnumerable<SubscriptionInvoiceLineClient> InvoiceLines { get; set; }
        #endregion


        #region IRowId Members

        public int RowId { get { return _Pid; } }

        #endregion

        /// <summary>
        /// The getter formats _Pid with NumberConvert.ToStringNull. The setter parses the text back
        /// with NumberConvert.ToInt and writes _Pid directly, with no notification.
        /// </summary>
        public string KeyStr { get { return NumberConvert.ToStringNull(_Pid); } set { _Pid = (int)NumberConvert.ToInt(value); } }

        public string KeyName { get { return _Name; } }
        /// <summary>
        /// Names Pid as the property that KeyStr stands for.
        /// </summary>
        public string PropertyOfKeyStr { get { return "Pid"; } }

        public override bool Equals(object obj)
        {
            var other = obj as Partner;
            // A nonzero key on the other object decides by key, and a zero key falls back to
            // reference identity. Example: this 7 and other 7 are equal, while an other with key 0
            // equals only itself.
            return (other != null && other._Pid != 0) ? (this._Pid == other._Pid) : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            // The hash is the key, so it changes whenever _Pid or Id is assigned.
            return _Pid;
        }


        /// <summary>
        /// This is the discriminator field (Partner, Debitor, Creditor, Accountant), That are stored in same table
        /// so be carefull when you change it
        /// </summary>
        public virtual byte __PType()
        {
            // Partner itself returns 0, and Accountant overrides this with 1.
            return _PType;
        }

        #region TorlatecStreamableEntity interface
        /// <summary>
        /// Maps the client API level to a stream version. Example: API 73 gives 7, API 84 gives 10,
        /// and API 85 or above gives 11. Versions below 4 are never produced.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 52) return 4;
            if (ClientAPIVersion < 60) return 5;
            if (ClientAPIVersion < 70) return 6;
            if (ClientAPIVersion < 74) return 7;
            if (ClientAPIVersion < 76) return 8;
            if (ClientAPIVersion < 84) return 9;
            if (ClientAPIVersion < 85) return 10;
            return 11;
        }

        public int ClassId()
        {
            // Example: base Partner gives 303, and Accountant gives 304, which equals its CLASSID.
            return 303 + __PType();
        }

        /// <summary>
        /// The field order here must match loadFields exactly. The company id is not written,
        /// because the loader takes it from the reader's CompanyId.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_Pid);
            w.writeNum(_OwnerUid);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Address1, w);
            Streaming.writeString(_Address2, w);
            Streaming.writeString(_City, w);
            Streaming.writeString(_ZipCode, w);
            // The country code is written as an unsigned number, and loadFields reads it back
            // narrowed to a byte.
            w.writeNum((long)(uint)(int)_CountryId);
            // The whole flag byte is written raw, so Blocked, ShowOnWeb and SendInvoice travel
            // together.
            w.write(_Flags);
            Streaming.writeString(_Phone, w);
            Streaming.writeString(_ContactPerson, w);
            Streaming.writeString(_ContactEmail, w);
            Streaming.writeString(_Description, w);
            Streaming.writeNum(_InvoiceCompanyId, w);
            Streaming.writeNum(_NextInvoice, w);
            Streaming.writeString(_DebitorAccountIfBlank, w);
            Streaming.writeString(_InvoiceMessage, w);
            Streaming.writeMoney(_DiscountPct, w);
            Streaming.writeNum(_Belongs2Pid, w);
            // Each later block is written only for versions that include it, and the gates match
            // loadFields one to one. Example: version 7 writes through _Group but not
            // _Belongs2Distributor.
            if (SaveVersion >= 5)
            {
                Streaming.writeString(_Website, w);
                Streaming.writeNum(_Region, w);
            }
            if (SaveVersion >= 6)
                Streaming.writeString(_LegalIdent, w);
            if (SaveVersion >= 7)
                Streaming.writeNum(_Group, w);
            if (SaveVersion >= 8)
                Streaming.writeNum(_Belongs2Distributor, w);
            if (SaveVersion >= 9)
            {
                Streaming.writeString(_Account, w);
                Streaming.writeString(_PostToJournal, w);
            }
            if (SaveVersion >= 10)
                Streaming.writeNum(_Category, w);
            if (SaveVersion >= 11)
                Streaming.writeNum(_MasterPid, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 4 to 11, the range Version can return, are accepted. Any other version
            // goes to VersionException.Exit.
            if (SavedWithVersion < 4 || SavedWithVersion > 11)
                VersionException.Exit(this, SavedWithVersion);

            // _Pid is read first because the cache lookup on the next statement needs it.
            _Pid = (int)r.readNum();
            // The cached record with this company, type and _Pid, or this object if there is none,
            // is passed to each readString. The lookup runs before _CompanyId is taken from the
            // reader below, so it uses whatever company id the object already had. The explicit
            // cast throws InvalidCastException for a subclass that does not implement
            // TorlatecBaseEntity.
            var org = (Partner)Company.GetRecordFromCache(_CompanyId, ((TorlatecBaseEntity)this).BaseEntityType(), _Pid) ?? this;
            _OwnerUid = (int)r.readNum();
            // The length limits passed to readString match the StringLength attributes on the
            // properties, for example 40 for Name and 500 for Description.
            _Name = Streaming.readString(r, org._Name, 40);
            _Address1 = Streaming.readString(r, org._Address1, 40);
            _Address2 = Streaming.readString(r, org._Address2, 40);
            _City = Streaming.readString(r, org._City, 30);
            _ZipCode = Streaming.readString(r, org._ZipCode, 12);
            // Taken from the reader rather than the stream, and assigned directly, so it bypasses
            // the set-once CompanyId setter.
            _CompanyId = r.CompanyId;
            // Narrowed to a byte before the conversion to CountryCode, mirroring the unsigned
            // number that saveFields writes.
            _CountryId = (CountryCode)(byte)r.readNum();
            _Flags = r.readByte();
            _Phone = Streaming.readString(r, org._Phone, 20);
            _ContactPerson = Streaming.readString(r, org._ContactPerson, 30);
            _ContactEmail = Streaming.readString(r, org._ContactEmail, 40);
            _Description = Streaming.readString(r, org._Description, 500);
            _InvoiceCompanyId = Streaming.readNum32Null(r);
            _NextInvoice = Streaming.readNum32Null(r);
            _DebitorAccountIfBlank = Streaming.readString(r, org._DebitorAccountIfBlank, 20);
            _InvoiceMessage = Streaming.readString(r, org._InvoiceMessage, 30);
            _DiscountPct = Streaming.readMoney16Null(r);
            _Belongs2Pid = Streaming.readNum32Null(r);
            // Fields gated by a newer version are not assigned when an older stream is read, so
            // they keep whatever values the object already held.
            if (SavedWithVersion >= 5)
            {
                _Website = Streaming.readString(r, org._Website, 100);
                _Region = Streaming.readByteNull(r);
            }
            if (SavedWithVersion >= 6)
                _LegalIdent = Streaming.readString(r, org._LegalIdent, 20);
            if (SavedWithVersion >= 7)
                _Group = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 8)
                _Belongs2Distributor = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 9)
            {
                _Account = Streaming.readString(r, org._Account, 20);
                _PostToJournal = Streaming.readString(r, org._PostToJournal, 10);
            }
            if (SavedWithVersion >= 10)
                _Category = Streaming.readByteNull(r);
            if (SavedWithVersion >= 11)
                _MasterPid = Streaming.readNum32Null(r);
        }
        #endregion
    }


}

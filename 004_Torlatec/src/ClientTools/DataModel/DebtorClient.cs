/*
 * DebtorClient turns the storage fields it inherits from Debtor into bindable properties for the
 * client UI. Each property carries attributes for display labels, foreign-key tables, key and
 * length limits, and most setters raise PropertyChanged. Some properties convert between a stored
 * form and a shown form: enum bytes against AppEnums text lists, country codes against country
 * names, CRM member masks against text. The [Reporting] properties look up related client records
 * through ClientHelper.GetRefClient, using CompanyId and the stored key. Child collections such as
 * transactions, orders and notes are kept in a 13-slot array that is created lazily and filled by
 * callers, not loaded here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.API.Service;
using Torlatec.Common.User;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.GeneralLedger;
using Torlatec.ClientTools.DataModel;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// The backing fields (_Account, _Name, _Country and so on) come from the Debtor base class.
    /// The properties here wrap those fields, so the values and the notifications stay with one
    /// object.
    /// </summary>
    [ClientTable(LabelKey="Debtors")]
    public class DebtorClient : Debtor, INotifyPropertyChanged
    {
        /// <summary>
        /// Public field that overrides the generated FIK code. While it stays null, the FIKCode
        /// getter builds a code from the company and the account number on every read.
        /// </summary>
        public string _FIKCode;

        /// <summary>
        /// The group key points at DebtorGroup. The DebtorGroup reporting property further down
        /// resolves this same _Group value into a full client record.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(DebtorGroup)), Display(Name = "Group", ResourceType = typeof(DCGroupText))]
        public string Group
        {
            get { return _Group; }
            // Like most setters here, this one raises PropertyChanged even when the new value
            // equals the old one. Only ZipCode, DeliveryZipCode, PriceList, Currency and
            // BalanceMethod compare the values first.
            set { _Group = value; NotifyPropertyChanged("Group"); }
        }

        /// <summary>
        /// Account is the record's key and is limited to 20 characters. MandateRef, FIKCode and
        /// other lookups use _Account as the lookup value for this debtor.
        /// </summary>
        [Display(Name = "DAccount", ResourceType = typeof(GLTableText)), StringLength(20), Key]
        public string Account
        {
            get { return _Account; }
            set { _Account = value; NotifyPropertyChanged("Account"); }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText)), StringLength(60)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        [Display(Name = "Address1", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address1
        {
            get { return _Address1; }
            set { _Address1 = value; NotifyPropertyChanged("Address1"); }
        }

        [Display(Name = "Address2", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address2
        {
            get { return _Address2; }
            set { _Address2 = value; NotifyPropertyChanged("Address2"); }
        }

        [Display(Name = "Address3", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address3
        {
            get { return _Address3; }
            set { _Address3 = value; NotifyPropertyChanged("Address3"); }
        }

        [Display(Name = "City", ResourceType = typeof(DCAccountText)), StringLength(30)]
        public string City
        {
            get { return _City; }
            set { _City = value; NotifyPropertyChanged("City"); }
        }

        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText)), StringLength(12)]
        public string ZipCode
        {
            get { return _ZipCode; }
            // The equality check stops a repeated write from raising an event. For example,
            // setting "8000" twice in a row raises one ZipCode notification.
            set { if (_ZipCode == value) return; _ZipCode = value; NotifyPropertyChanged("ZipCode"); }
        }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        public CountryCode Country
        {
            get { return _Country; }
            // CountryName is computed from _Country, so both names are raised to keep bound
            // controls for the code and the name in step.
            set { _Country = value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); }
        }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            // The name is not stored anywhere. UtilFunctions.CountryName computes it from _Country
            // on each read.
            get { return UtilFunctions.CountryName(_Country); }
            // UtilFunctions.SetCountry turns the text into a code and also receives the current
            // code. This setter raises only CountryName, not Country.
            set { _Country = UtilFunctions.SetCountry(value, _Country); NotifyPropertyChanged("CountryName"); }
        }

        [Display(Name = "CompanyRegNo", ResourceType = typeof(DCAccountText)), StringLength(20)]
        public string CompanyRegNo
        {
            // The registration number is stored in _LegalIdent. GetInformationFromVAT at the end
            // of the class passes the same field to CVR.CheckCountry.
            get { return _LegalIdent; }
            set { _LegalIdent = value; NotifyPropertyChanged("CompanyRegNo"); }
        }


        [AppEnum(EnumName = "Currencies"), Display(Name = "Currency", ResourceType = typeof(DCAccountText))]
        public string Currency
        {
            // _Currency is kept as a Currencies enum value. Its integer value is used as an index
            // into the AppEnums.Currencies text list to get the shown string.
            get { return AppEnums.Currencies.ToString((int)_Currency); }
            // A null is ignored. Any other text is looked up in AppEnums.Currencies, and its index
            // is narrowed to byte and cast to Currencies. For example, text at index 3 stores
            // (Currencies)3. The event fires only when the result differs from the stored value.
            set { if (value == null) return; var v = (Currencies)(byte)AppEnums.Currencies.IndexOf(value); if (v != _Currency) { _Currency = v; NotifyPropertyChanged("Currency"); } }
        }

        /// <summary>
        /// The invoice account is another debtor key (ForeignKeyTable is Debtor). InvoiceAccountRef
        /// resolves it into a DebtorClient.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Debtor)), Display(Name = "InvoiceAccount", ResourceType = typeof(DCAccountText))]
        public string InvoiceAccount
        {
            get { return _InvoiceAccount; }
            set { _InvoiceAccount = value; NotifyPropertyChanged("InvoiceAccount"); }
        }

        [Display(Name = "DeliveryName", ResourceType = typeof(DCOrderText)), StringLength(60)]
        public string DeliveryName
        {
            get { return _DeliveryName; }
            set { _DeliveryName = value; NotifyPropertyChanged("DeliveryName"); }
        }

        [Display(Name = "DeliveryAddress1", ResourceType = typeof(DCOrderText)), StringLength(60)]
        public string DeliveryAddress1
        {
            get { return _DeliveryAddress1; }
            set { _DeliveryAddress1 = value; NotifyPropertyChanged("DeliveryAddress1"); }
        }

        [Display(Name = "DeliveryAddress2", ResourceType = typeof(DCOrderText)), StringLength(60)]
        public string DeliveryAddress2
        {
            get { return _DeliveryAddress2; }
            set { _DeliveryAddress2 = value; NotifyPropertyChanged("DeliveryAddress2"); }
        }

        [Display(Name = "DeliveryAddress3", ResourceType = typeof(DCOrderText)), StringLength(60)]
        public string DeliveryAddress3
        {
            get { return _DeliveryAddress3; }
            set { _DeliveryAddress3 = value; NotifyPropertyChanged("DeliveryAddress3"); }
        }

        [Display(Name = "DeliveryZipCode", ResourceType = typeof(DCOrderText)), StringLength(12)]
        public string DeliveryZipCode
        {
            get { return _DeliveryZipCode; }
            set { if (_DeliveryZipCode == value) return; _DeliveryZipCode = value; NotifyPropertyChanged("DeliveryZipCode"); }
        }

        [Display(Name = "DeliveryCity", ResourceType = typeof(DCOrderText)), StringLength(30)]
        public string DeliveryCity
        {
            get { return _DeliveryCity; }
            set { _DeliveryCity = value; NotifyPropertyChanged("DeliveryCity"); }
        }

        [Display(Name = "DeliveryCountry", ResourceType = typeof(DCOrderText))]
        public CountryCode? DeliveryCountry
        {
            // An unset delivery country is stored as default(CountryCode), and the getter returns
            // it as null so bindings can show an empty value. The setter maps null back to
            // default, so the two cases round-trip.
            get { return _DeliveryCountry == default(CountryCode) ? null : (CountryCode?)_DeliveryCountry; }
            // Both the code and the computed DeliveryCountryName are raised, because the name is
            // derived from _DeliveryCountry.
            set { _DeliveryCountry = value != null ? value.Value : default(CountryCode); NotifyPropertyChanged("DeliveryCountry"); NotifyPropertyChanged("DeliveryCountryName"); }
        }

        [Display(Name = "DeliveryCountryName", ResourceType = typeof(DCOrderText))]
        public string DeliveryCountryName
        {
            // Reads the same field as DeliveryCountry, but goes straight to
            // UtilFunctions.CountryName with the raw stored code rather than the null-mapped
            // value.
            get { return UtilFunctions.CountryName(_DeliveryCountry); }
            set { _DeliveryCountry = UtilFunctions.SetCountry(value, _DeliveryCountry); NotifyPropertyChanged("DeliveryCountryName"); }
        }

        [Display(Name = "Phone", ResourceType = typeof(DCAccountText)), StringLength(20)]
        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; NotifyPropertyChanged("Phone"); }
        }

        [Display(Name = "DeliveryId", ResourceType = typeof(DCAccountText))]
        public string DeliveryId
        {
            get { return _DeliveryId; }
            set { _DeliveryId = value; NotifyPropertyChanged("DeliveryId"); }
        }



        [ForeignKey(ForeignKeyTable = typeof(PaymentTerm)), Display(Name = "Payment", ResourceType = typeof(PaymentText))]
        public string Payment
        {
            get { return _Payment; }
            set { _Payment = value; NotifyPropertyChanged("Payment"); }
        }

        /// <summary>
        /// The percentages and amounts in this section are plain doubles with no range check.
        /// Whatever is written is stored and notified as it is.
        /// </summary>
        [Display(Name = "EndDiscountPct", ResourceType = typeof(DCOrderText))]
        public double EndDiscountPct
        {
            get { return _EndDiscountPct; }
            set { _EndDiscountPct = value; NotifyPropertyChanged("EndDiscountPct"); }
        }

        [Display(Name = "CreditMax", ResourceType = typeof(DCAccountText))]
        public double CreditMax
        {
            get { return _CreditMax; }
            set { _CreditMax = value; NotifyPropertyChanged("CreditMax"); }
        }

        [AppEnum(EnumName = "VatZones"), Display(Name = "VatZone", ResourceType = typeof(DCAccountText))]
        public string VatZone
        {
            get { return AppEnums.VatZones.ToString((int)_VatZone); }
            // Same index-to-byte mapping as Currency, but with no change check: every non-null
            // write raises VatZone.
            set { if (value == null) return; _VatZone = (VatZones)(byte)AppEnums.VatZones.IndexOf(value); NotifyPropertyChanged("VatZone"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLVat)), Display(Name = "Vat", ResourceType = typeof(GLTableText))]
        public string Vat
        {
            get { return _Vat; }
            set { _Vat = value; NotifyPropertyChanged("Vat"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLVatType)), Display(Name = "VatOperation", ResourceType = typeof(DCAccountText))]
        public string VatOperation
        {
            get { return _VatOperation; }
            set { _VatOperation = value; NotifyPropertyChanged("VatOperation"); }
        }

        /// <summary>
        /// PriceGroup is a raw byte and is not checked against any list, so values 0 to 255 are
        /// accepted.
        /// </summary>
        [Display(Name = "PriceGroup", ResourceType = typeof(DCAccountText))]
        public byte PriceGroup
        {
            get { return _PriceGroup; }
            set { _PriceGroup = value; NotifyPropertyChanged("PriceGroup"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(DebtorPriceList)), Display(Name = "PriceList", ResourceType = typeof(InvPriceListClientText))]
        public string PriceList
        {
            get { return _PriceList; }
            set { if (_PriceList == value) return; _PriceList = value; NotifyPropertyChanged("PriceList"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvItemNameGroup)), Display(Name = "ItemNameGroup", ResourceType = typeof(DCAccountText))]
        public string ItemNameGroup
        {
            get { return _ItemNameGroup; }
            set { _ItemNameGroup = value; NotifyPropertyChanged("ItemNameGroup"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(DebtorLayoutGroup)), Display(Name = "LayoutGroup", ResourceType = typeof(DCAccountText))]
        public string LayoutGroup
        {
            get { return _LayoutGroup; }
            set { _LayoutGroup = value; NotifyPropertyChanged("LayoutGroup"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount)), Display(Name = "RevenueAccount", ResourceType = typeof(DCOrderText))]
        public string PostingAccount
        {
            get { return _PostingAccount; }
            set { _PostingAccount = value; NotifyPropertyChanged("PostingAccount"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(DebtorPaymentFormat)), Display(Name = "PaymentFormat", ResourceType = typeof(PaymentFormatText))]
        public string PaymentFormat
        {
            get { return _PaymentFormat; }
            set { _PaymentFormat = value; NotifyPropertyChanged("PaymentFormat"); }
        }

        [Display(Name = "Blocked", ResourceType = typeof(DCAccountText))]
        public bool Blocked
        {
            get { return _Blocked; }
            set { _Blocked = value; NotifyPropertyChanged("Blocked"); }
        }

        /// <summary>
        /// Read-only view of the base field. This class offers no way to change the direct-debit
        /// state.
        /// </summary>
        [Display(Name = "DirectDebitActive", ResourceType = typeof(DCAccountText))]
        public bool DirectDebitActive { get { return _DirectDebitActive; } }

        /// <summary>
        /// The five dimension properties share one pattern: each stores a key in _Dim1 to _Dim5,
        /// and RefDimension1 to RefDimension5 resolve those keys through the matching GLDimType
        /// table.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1)), Dimension(Type = DimensionType.Dim1)]
        public string Dimension1
        {
            get { return _Dim1; }
            set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2)), Dimension(Type = DimensionType.Dim2)]
        public string Dimension2
        {
            get { return _Dim2; }
            set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3)), Dimension(Type = DimensionType.Dim3)]
        public string Dimension3
        {
            get { return _Dim3; }
            set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4)), Dimension(Type = DimensionType.Dim4)]
        public string Dimension4
        {
            get { return _Dim4; }
            set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5)), Dimension(Type = DimensionType.Dim5)]
        public string Dimension5
        {
            get { return _Dim5; }
            set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); }
        }

        [AppEnum(EnumName = "Language"), Display(Name = "Language", ResourceType = typeof(UserClientText))]
        public string UserLanguage
        {
            get { return AppEnums.Language.ToString((int)_Language); }
            // Unlike Currency and VatZone, the index is cast straight to Language with no byte
            // step. UserLangaugeId exposes the same stored value as an int.
            set { if (value == null) return; _Language = (Language)AppEnums.Language.IndexOf(value); NotifyPropertyChanged("UserLanguage"); }
        }

        [Display(Name = "ContactEmail", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; NotifyPropertyChanged("ContactEmail"); }
        }

        [Display(Name = "InvoiceEmail", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string InvoiceEmail
        {
            get { return _InvoiceEmail; }
            set { _InvoiceEmail = value; NotifyPropertyChanged("InvoiceEmail"); }
        }

        [Display(Name = "ContactPerson", ResourceType = typeof(DCAccountText)), StringLength(30)]
        public string ContactPerson
        {
            get { return _ContactPerson; }
            set { _ContactPerson = value; NotifyPropertyChanged("ContactPerson"); }
        }

        [Display(Name = "CurBalance", ResourceType = typeof(DCAccountText))]
        public double CurBalance { get { return _CurBalance; } }

        [Display(Name = "Overdue", ResourceType = typeof(DCAccountText))]
        public double Overdue { get { return _Overdue; } }

        [Display(Name = "CurBalanceCur", ResourceType = typeof(DCAccountText)), NoSQL]
        public double CurBalanceCur { get { return _CurBalanceCur; } }

        [Display(Name = "OverdueCur", ResourceType = typeof(DCAccountText)), NoSQL]
        public double OverdueCur { get { return _OverdueCur; } }

        // additional fields after balance fields

        [ForeignKey(ForeignKeyTable = typeof(Employee)), Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        public string Employee
        {
            get { return _Employee; }
            set { _Employee = value; NotifyPropertyChanged("Employee"); }
        }

        [Display(Name = "EAN", ResourceType = typeof(DCAccountText)), StringLength(13)]
        public string EAN
        {
            get { return _EAN; }
            set { _EAN = value; NotifyPropertyChanged("EAN"); }
        }

        [Display(Name = "PricesInclVat", ResourceType = typeof(DCAccountText))]
        public bool PricesInclVat
        {
            get { return _PricesInclVat; }
            set { _PricesInclVat = value; NotifyPropertyChanged("PricesInclVat"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(CrmGroup)), Display(Name = "CrmGroup", ResourceType = typeof(DCAccountText))]
        public string CrmGroup
        {
            get { return _CrmGroup; }
            set { _CrmGroup = value; NotifyPropertyChanged("CrmGroup"); }
        }

        [Display(Name = "Interests", ResourceType = typeof(DCAccountText))]
        public string Interests
        {
            // _Interests holds a membership mask. CrmMember.GetMemberMask turns it into text using
            // the company's CrmInterest records, so the result depends on CompanyId. The setter
            // goes the other way through SetMemberMask.
            get { return CrmMember.GetMemberMask(CompanyId, _Interests, typeof(CrmInterest)); }
            set { _Interests = CrmMember.SetMemberMask(CompanyId, value, typeof(CrmInterest)); NotifyPropertyChanged("Interests"); }
        }

        [Display(Name = "Products", ResourceType = typeof(DCAccountText))]
        public string Products
        {
            // Same mask conversion as Interests, but against the company's CrmProduct records and
            // the _Products field.
            get { return CrmMember.GetMemberMask(CompanyId, _Products, typeof(CrmProduct)); }
            set { _Products = CrmMember.SetMemberMask(CompanyId, value, typeof(CrmProduct)); NotifyPropertyChanged("Products"); }
        }

        [Display(Name = "InvoiceInXML", ResourceType = typeof(DCAccountText))]
        public bool InvoiceInXML
        {
            get { return _InvoiceInXML; }
            set { _InvoiceInXML = value; NotifyPropertyChanged("InvoiceInXML"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(ShipmentType)), Display(Name = "Shipment", ResourceType = typeof(DCOrderText))]
        public string Shipment
        {
            get { return _Shipment; }
            set { _Shipment = value; NotifyPropertyChanged("Shipment"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(DeliveryTerm)), Display(Name = "DeliveryTerm", ResourceType = typeof(DCOrderText))]
        public string DeliveryTerm
        {
            get { return _DeliveryTerm; }
            set { _DeliveryTerm = value; NotifyPropertyChanged("DeliveryTerm"); }
        }

        [Display(Name = "FIKCode", ResourceType = typeof(DCInvoiceText)), NoSQL, JsonIgnore]
        public string FIKCode
        {
            // An explicit _FIKCode wins. Otherwise the company is looked up by CompanyId and asked
            // to generate a code from _Account with a second argument of 0. If Company.Get returns
            // null, the null-conditional makes the result null. NoSQL and JsonIgnore keep this
            // computed value out of storage and JSON.
            get { return _FIKCode ?? Company.Get(CompanyId)?.GenerateFIK(_Account, 0); }
        }

        [AppEnum(EnumName = "BankAccountType"), Display(Name = "BankAccountType", ResourceType = typeof(DCAccountText))]
        public string BankAccountType
        {
            // The bank account type is stored in _PaymentMethod as a PaymentTypes value and shown
            // through the AppEnums.BankAccountType list.
            get { return AppEnums.BankAccountType.ToString((int)_PaymentMethod); }
            // The PropertyChanged event sent here carries the name "PaymentMethod", not
            // "BankAccountType". Listeners must match on that name to see this change.
            set { if (value == null) return; _PaymentMethod = (PaymentTypes)(byte)AppEnums.BankAccountType.IndexOf(value); NotifyPropertyChanged("PaymentMethod"); }
        }

        [Display(Name = "BankAccount", ResourceType = typeof(DCAccountText)), StringLength(50)]
        public string BankAccount
        {
            // BankAccount is a view of _PaymentId, and its setter raises "PaymentId" rather than
            // "BankAccount".
            get { return _PaymentId; }
            set { _PaymentId = value; NotifyPropertyChanged("PaymentId"); }
        }

        [Display(Name = "MobilPhone", ResourceType = typeof(DCAccountText)), StringLength(20)]
        public string MobilPhone
        {
            get { return _MobilPhone; }
            set { _MobilPhone = value; NotifyPropertyChanged("MobilPhone"); }
        }

        [Display(Name = "OurAccount", ResourceType = typeof(DCAccountText)), StringLength(20)]
        public string OurAccount
        {
            get { return _OurAccount; }
            set { _OurAccount = value; NotifyPropertyChanged("OurAccount"); }
        }

        [Display(Name = "LastInvoice", ResourceType = typeof(DCAccountText))]
        public DateTime LastInvoice
        {
            get { return _LastInvoice; }
            set { _LastInvoice = value; NotifyPropertyChanged("LastInvoice"); }
        }

        [Display(Name = "VatNumber", ResourceType = typeof(CompanyClientText)), StringLength(20)]
        public string VatNumber
        {
            get { return _VatNumber; }
            set { _VatNumber = value; NotifyPropertyChanged("VatNumber"); }
        }


        /// <summary>
        /// With no ResourceType, the label is the literal text "WWW". The same is true for SWIFT
        /// and EORI below.
        /// </summary>
        [Display(Name = "WWW"), StringLength(60)]
        public string Www
        {
            get { return _Www; }
            set { _Www = value; NotifyPropertyChanged("Www"); }
        }

        [Display(Name = "PaymentFee", ResourceType = typeof(DCGroupText))]
        public double PaymentFee
        {
            get { return _PaymentFee; }
            set { _PaymentFee = value; NotifyPropertyChanged("PaymentFee"); }
        }

        [Display(Name = "UserNote", ResourceType = typeof(UserNotesClientText))]
        public bool UserNote
        {
            // UserNote and UserAttachment pass through the base flags HasNotes and HasDocs. They
            // have no setters and raise no events.
            get { return HasNotes; }
        }

        [Display(Name = "Attachment", ResourceType = typeof(UserDocsClientText))]
        public bool UserAttachment
        {
            get { return HasDocs; }
        }

        [Display(Name = "Declaration", ResourceType = typeof(DCAccountText))]
        public bool EEIsNotVatDeclOrg
        {
            get { return _EEIsNotVatDeclOrg; }
            set { _EEIsNotVatDeclOrg = value; NotifyPropertyChanged("EEIsNotVatDeclOrg"); }
        }

        [Display(Name = "VendorReference", ResourceType = typeof(DCAccountText)), StringLength(30)]
        public string RefInPayment
        {
            get { return _RefInPayment; }
            set { _RefInPayment = value; NotifyPropertyChanged("RefInPayment"); }
        }

        [Display(Name = "UserLangaugeId", ResourceType = typeof(DCAccountText))]
        public int UserLangaugeId
        {
            // Numeric form of the same _Language value that UserLanguage shows as text.
            get { return (int)_Language; }
        }

        [Display(Name = "SWIFT"), StringLength(11)]
        public string SWIFT
        {
            get { return _SWIFT; }
            set { _SWIFT = value; NotifyPropertyChanged("SWIFT"); }
        }
        
        [Display(Name = "EmailDocuments", ResourceType = typeof(DCAccountText))]
        public bool EmailDocuments
        {
            get { return _EmailDocuments; }
            set { _EmailDocuments = value; NotifyPropertyChanged("EmailDocuments"); }
        }

        [AppEnum(EnumName = "DCBalanceMethod"), Display(Name = "BalanceMethod", ResourceType = typeof(DCAccountText))]
        public string BalanceMethod
        {
            // _UseBalance is a bool that is shown as entry 1 (true) or entry 0 (false) of the
            // DCBalanceMethod list.
            get { return AppEnums.DCBalanceMethod.ToString(_UseBalance ? 1 : 0); }
            // Only the text at index 1 sets true. Any other known or unknown text gives false. For
            // example, if the stored value is false and the text at index 0 is written, nothing
            // changes and no event fires.
            set { if (value == null) return; var v = AppEnums.DCBalanceMethod.IndexOf(value) == 1; if (v != _UseBalance) { _UseBalance = v; NotifyPropertyChanged("BalanceMethod"); } }
        }

        [Display(Name = "Created", ResourceType = typeof(DCOrderText))]
        public DateTime Created { get { return _Created; } set { _Created = value; NotifyPropertyChanged("Created"); } }

        [ForeignKey(ForeignKeyTable = typeof(Creditor)), Display(Name = "Creditor", ResourceType = typeof(DCOrderText))]
        public string D2CAccount { get { return _D2CAccount; } }

        [Display(Name = "LineDiscountPct", ResourceType = typeof(DCAccountText))]
        public double LineDiscountPct
        {
            get { return _LineDiscountPct; }
            set { _LineDiscountPct = value; NotifyPropertyChanged("LineDiscountPct"); }
        }
        
        [Display(Name = "EORI"), StringLength(20)]
        public string EORI
        {
            get { return _EORI; }
            set { _EORI = value; NotifyPropertyChanged("EORI"); }
        }
        
        [Reporting]
        public DebtorPaymentMandateClient MandateRef
        {
            // The mandate is found by the debtor's own _Account rather than by a separate mandate
            // key field.
            get { return ClientHelper.GetRefClient<DebtorPaymentMandateClient>(CompanyId, typeof(DebtorPaymentMandate), _Account); }
        }


        [Reporting]
        public EmployeeClient EmployeeRef
        {
            // Each reference property repeats the same lookup on every read: the target client
            // type, the table type and the stored key are passed to GetRefClient along with
            // CompanyId.
            get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Employee); }
        }

        [Reporting]
        public DebtorGroupClient DebtorGroup
        {
            get { return ClientHelper.GetRefClient<DebtorGroupClient>(CompanyId, typeof(DebtorGroup), _Group); }
        }

        [Reporting]
        public PaymentTermClient PaymentGroup
        {
            get { return ClientHelper.GetRefClient<PaymentTermClient>(CompanyId, typeof(PaymentTerm), _Payment); }
        }

        [Reporting]
        public DebtorLayoutGroupClient Layout
        {
            get { return ClientHelper.GetRefClient<DebtorLayoutGroupClient>(CompanyId, typeof(DebtorLayoutGroup), _LayoutGroup); }
        }

        [Reporting]
        public DebtorClient InvoiceAccountRef
        {
            // Resolves the invoice account into another DebtorClient, so report code can follow
            // the chain from one debtor to the next.
            get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _InvoiceAccount); }
        }

        [Reporting]
        public CrmGroupClient CrmGroupRef
        {
            get { return ClientHelper.GetRefClient<CrmGroupClient>(CompanyId, typeof(CrmGroup), _CrmGroup); }
        }

        [Reporting]
        public GLVatClient VatRef
        {
            get { return ClientHelper.GetRefClient<GLVatClient>(CompanyId, typeof(GLVat), _Vat); }
        }
        
        [Reporting]
        public CreditorClient CreditorAccountRef
        {
            get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _D2CAccount); }
        }

        [Reporting]
        public GLDimType1Client RefDimension1
        {
            // The dimension references follow the same pattern as the other lookups, using _Dim1
            // to _Dim5 against GLDimType1 to GLDimType5.
            get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(GLDimType1), _Dim1); }
        }

        [Reporting]
        public GLDimType2Client RefDimension2
        {
            get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(GLDimType2), _Dim2); }
        }

        [Reporting]
        public GLDimType3Client RefDimension3
        {
            get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(GLDimType3), _Dim3); }
        }

        [Reporting]
        public GLDimType4Client RefDimension4
        {
            get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(GLDimType4), _Dim4); }
        }

        [Reporting]
        public GLDimType5Client RefDimension5
        {
            get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(GLDimType5), _Dim5); }
        }

        /// <summary>
        /// Storage for the child collections below. It stays null until the first assignment, so an
        /// instance with no attached collections holds no array.
        /// </summary>
        object[] refs;
        void setRef(object obj, int pos)
        {
            // The array is created on the first write, even when the value written is null. Its
            // size of 13 matches slots 0 to 12; a new collection property needs a free index and a
            // larger array.
            if (refs == null)
                refs = new object[13];
            refs[pos] = obj;
        }
        object getRef(int pos)
        {
            // Before any write, every read returns null rather than throwing, so the collection
            // getters below return null until a caller fills them.
            return refs == null ? null : refs[pos];
        }

        /// <summary>
        /// Each collection property owns one fixed slot and casts it back on read. These setters do
        /// not raise PropertyChanged.
        /// </summary>
        public IEnumerable<DebtorTransOpenClient> OpenTransactions { get { return (IEnumerable<DebtorTransOpenClient>)getRef(0); } set { setRef(value, 0); } }
        public IEnumerable<DebtorTransClient> Transactions { get { return (IEnumerable<DebtorTransClient>)getRef(1); } set { setRef(value, 1); } }
        public IEnumerable<DebtorOrderClient> Orders { get { return (IEnumerable<DebtorOrderClient>)getRef(2); } set { setRef(value, 2); } }
        public IEnumerable<DebtorOfferClient> Offers { get { return (IEnumerable<DebtorOfferClient>)getRef(3); } set { setRef(value, 3); } }
        public IEnumerable<DebtorInvoiceClient> Invoices { get { return (IEnumerable<DebtorInvoiceClient>)getRef(4); } set { setRef(value, 4); } }
        public IEnumerable<InvTransClient> InventoryTransaction { get { return (IEnumerable<InvTransClient>)getRef(5); } set { setRef(value, 5); } }

        public IEnumerable<InvPriceListLineClient> ItemPrices { get { return (IEnumerable<InvPriceListLineClient>)getRef(6); } set { setRef(value, 6); } }
        public IEnumerable<InvItemTextClient> ItemNames { get { return (IEnumerable<InvItemTextClient>)getRef(7); } set { setRef(value, 7); } }

        public IEnumerable<UserDocsClient> Attachments { get { return (IEnumerable<UserDocsClient>)getRef(8); } set { setRef(value, 8); } }
        public IEnumerable<UserNotesClient> Notes { get { return (IEnumerable<UserNotesClient>)getRef(9); } set { setRef(value, 9); } }
        public IEnumerable<ContactClient> Contacts { get { return (IEnumerable<ContactClient>)getRef(10); } set { setRef(value, 10); } }
        public IEnumerable<CrmFollowUpClient> Activities { get { return (IEnumerable<CrmFollowUpClient>)getRef(11); } set { setRef(value, 11); } }

        /// <summary>
        /// Slot 12 is the last one that fits in the 13-element array.
        /// </summary>
        public IEnumerable<InvTransInvoice> InventoryTransInvoice { get { return (IEnumerable<InvTransInvoice>)getRef(12); } set { setRef(value, 12); } }


        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // The null check skips raising when no handler is attached. The method is public, so
            // outside code can also raise a name for this object.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself. JsonIgnore keeps this self-reference out of JSON output.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolved through Global.CompanyRef by CompanyId on every read. Nothing is cached on the
        /// instance.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public Task<CompanyInfo> GetInformationFromVAT()
        {
            // Passes the stored registration number and country code to CVR.CheckCountry and
            // returns its task as it is. The result is not copied back into any property here.
            return CVR.CheckCountry(this._LegalIdent, this._Country);
        }
    }
}

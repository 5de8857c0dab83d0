/*
 * Adapts the inherited Company record for editing in client screens. It exposes the base class's
 * backing fields as public properties with validation and display attributes. Most setters raise
 * PropertyChanged so bound controls refresh. Values kept as enum codes are shown as text by
 * converting between the stored number and its position in an AppEnums list. A weekday bit mask is
 * turned into a semicolon-separated list of day names and back by two private helpers. All stored
 * values live in the base class; this class adds only the TopBarLogo field and the change event.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Class CompanyClient
    /// </summary>
    [ClientTable(LabelKey = "Company", CanDelete = false, CanInsert = false)]
    public class CompanyClient : Company, INotifyPropertyChanged
    {
        /// <summary>
        /// Plain public field rather than a property, so assigning it raises no change notification
        /// and it carries no display or validation metadata.
        /// </summary>
        public CompanyDocument TopBarLogo;
        /// <summary>
        /// Marked with Key as the record's identity. It is read-only and simply returns the
        /// inherited RowId, so it changes only when the base record does.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.CompanyId), ResourceType = typeof(CompanyClientText)), Key]
        public int PrimaryKeyId { get { return RowId; } }

        /// <summary>
        /// Required plus StringLength(60) means DataAnnotations validation rejects an empty name or
        /// one longer than 60 characters. The Display name is a resource key that is resolved to
        /// localized text through CompanyClientText.
        /// </summary>
        [StringLength(60), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.CompanyName), ResourceType = typeof(CompanyClientText)), Required]
        public string CompanyName
        {
            get { return _Name; }
            set
            {
                _Name = value;
                // The event carries the wrapper property's name, not the backing field's, because
                // bindings attach to CompanyName.
                NotifyPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// Getter only, so the owner can be shown but not changed through this object.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.OwnerId), ResourceType = typeof(CompanyClientText))]
        public int OwnerUid { get { return _OwnerUid; } }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Country), ResourceType = typeof(CompanyClientText))]
        public CountryCode Country
        {
            get { return _CountryId; }
            set
            {
                // CountryName is computed from the same field, so both names are raised; otherwise
                // a view showing the country name would keep the old text after the code changes.
                _CountryId = value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.DCAccountText.CountryName), ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            // Not stored separately: every read converts the current country code to a name
            // through UtilFunctions.CountryName.
            get { return UtilFunctions.CountryName(_CountryId); }
            // The current code is passed to UtilFunctions.SetCountry together with the typed name,
            // and whatever it returns becomes the new code. Only CountryName is announced here,
            // not Country.
            set { _CountryId = UtilFunctions.SetCountry(value, _CountryId); NotifyPropertyChanged("CountryName"); }
        }

        [AppEnum(EnumName = "Currencies", Enumtype = typeof(Currencies)), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Currency), ResourceType = typeof(CompanyClientText))]
        public string Currency
        {
            // The stored Currencies value is cast to int and used as a position in the
            // AppEnums.Currencies list to produce its display text.
            get { return AppEnums.Currencies.ToString((int)_CurrencyId); }
            set
            {
                // A null value is ignored entirely: the field stays as it was and no notification
                // is sent.
                if (value == null)
                    return;
                // Reverse of the getter: the text's position in the AppEnums.Currencies list is
                // cast back to the Currencies enum and stored.
                _CurrencyId = (Currencies)AppEnums.Currencies.IndexOf(value);
                NotifyPropertyChanged("Currency");
            }
        }

        [AppEnum(EnumName = "PaymentCodeOption"), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.PaymentCodeOption), ResourceType = typeof(CompanyClientText))]
        public string PaymentCodeOption
        {
            get { return AppEnums.PaymentCodeOption.ToString(_PaymentCodeOption); }
            set
            {
                // Unlike Currency, a null value leaves the field unchanged but the notification is
                // still raised, so bound views re-read the old value.
                if (value != null)
                    _PaymentCodeOption = AppEnums.PaymentCodeOption.IndexOf(value);
                NotifyPropertyChanged("PaymentCodeOption");
            }
        }

        /// <summary>
        /// Each address line is limited to 40 characters by validation; Address2 and Address3
        /// follow the same pattern.
        /// </summary>
        [StringLength(40), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Address1), ResourceType = typeof(CompanyClientText))]
        public string Address1
        {
            get { return _Address1; }
            set
            {
                _Address1 = value;
                NotifyPropertyChanged("Address1");
            }
        }


        [StringLength(40), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Address2), ResourceType = typeof(CompanyClientText))]
        public string Address2
        {
            get { return _Address2; }
            set
            {
                _Address2 = value;
                NotifyPropertyChanged("Address2");
            }
        }

        [StringLength(40), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Address3), ResourceType = typeof(CompanyClientText))]
        public string Address3
        {
            get { return _Address3; }
            set
            {
                _Address3 = value;
                NotifyPropertyChanged("Address3");
            }
        }

        /// <summary>
        /// Stored in the inherited _Id field but labelled with the CompanyRegNo resource, so
        /// screens show it as the registration number.
        /// </summary>
        [StringLength(20), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.CompanyRegNo), ResourceType = typeof(CompanyClientText))]
        public string Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                NotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Uses a literal display name rather than a resource key, so the label is the same in
        /// every language; the limit is 11 characters.
        /// </summary>
        [StringLength(11), Display(Name = "SWIFT")]
        public string SWIFT
        {
            get { return _SWIFT; }
            set
            {
                _SWIFT = value;
                NotifyPropertyChanged("SWIFT");
            }
        }

        /// <summary>
        /// Up to 40 characters; like SWIFT, the label is a fixed literal.
        /// </summary>
        [StringLength(40), Display(Name = "IBAN")]
        public string IBAN
        {
            get { return _IBAN; }
            set
            {
                _IBAN = value;
                NotifyPropertyChanged("IBAN");
            }
        }

        /// <summary>
        /// Property name and field are NationalBank, while the label comes from the BankAccount
        /// resource.
        /// </summary>
        [StringLength(30), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.BankAccount), ResourceType = typeof(CompanyClientText))]
        public string NationalBank
        {
            get { return _NationalBank; }
            set
            {
                _NationalBank = value;
                NotifyPropertyChanged("NationalBank");
            }
        }

        [StringLength(50), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.BankName), ResourceType = typeof(CompanyClientText))]
        public string BankName
        {
            get { return _BankName; }
            set
            {
                _BankName = value;
                NotifyPropertyChanged("BankName");
            }
        }

        /// <summary>
        /// Limited to 10 characters and labelled with the BankGiro resource, although it stores the
        /// inherited _FIK value.
        /// </summary>
        [StringLength(10), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.BankGiro), ResourceType = typeof(CompanyClientText))]
        public string FIK
        {
            get { return _FIK; }
            set
            {
                _FIK = value;
                NotifyPropertyChanged("FIK");
            }
        }

        [StringLength(20), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Phone), ResourceType = typeof(CompanyClientText))]
        public string Phone
        {
            get { return _Phone; }
            set
            {
                _Phone = value;
                NotifyPropertyChanged("Phone");
            }
        }

        /// <summary>
        /// Read-only alias of the inherited ScanEmail, so it can be displayed but not edited here.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ScanEmail), ResourceType = typeof(CompanyClientText))]
        public string ScanMail { get { return ScanEmail; } }

        /// <summary>
        /// Getter only; the creation time comes from the base record and cannot be set through this
        /// class.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Created), ResourceType = typeof(CompanyClientText))]
        public DateTime Created { get { return _Created; } }


        /// <summary>
        /// Read-only view of the inherited last-invoice timestamp.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.LastInvoice), ResourceType = typeof(CompanyClientText))]
        public DateTime LastInvoice { get { return _LastInvoice; } }


        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ResellerAccess), ResourceType = typeof(CompanyClientText))]
        public bool ResellerAccess
        {
            get { return _ResellerAccess; }
            set
            {
                _ResellerAccess = value;
                NotifyPropertyChanged("ResellerAccess");
            }
        }

        /// <summary>
        /// The bool Delete and the DateTime Deleted below are separate fields, each with its own
        /// setter and event, so setting one does not update the other.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Deleted), ResourceType = typeof(CompanyClientText))]
        public bool Delete
        {
            get { return _Delete; }
            set
            {
                _Delete = value;
                NotifyPropertyChanged("Delete");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Deleted), ResourceType = typeof(CompanyClientText))]
        public DateTime Deleted
        {
            get { return _Deleted; }
            set
            {
                _Deleted = value;
                NotifyPropertyChanged("Deleted");
            }
        }

        /// <summary>
        /// Same pairing as Delete/Deleted: the Deactive flag and the Deactivated timestamp are
        /// stored and announced independently.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Deactivate), ResourceType = typeof(CompanyClientText))]
        public bool Deactive
        {
            get { return _Deactive; }
            set
            {
                _Deactive = value;
                NotifyPropertyChanged("Deactive");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Deactivated), ResourceType = typeof(CompanyClientText))]
        public DateTime Deactivated
        {
            get { return _Deactivated; }
            set
            {
                _Deactivated = value;
                NotifyPropertyChanged("Deactivated");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.DoInvoice), ResourceType = typeof(CompanyClientText))]
        public bool DoInvoice
        {
            get { return _DoInvoice; }
            set
            {
                _DoInvoice = value;
                NotifyPropertyChanged("DoInvoice");
            }
        }

        /// <summary>
        /// Holds a string that the ForeignKey attribute ties to the Withholding type; the label
        /// comes from GLDailyJournalText rather than CompanyClientText.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Withholding)), Display(Name = nameof(Torlatec.ClientTools.DataModel.GLDailyJournalText.Withholding), ResourceType = typeof(GLDailyJournalText))]
        public string Withholding
        {
            get { return _Withholding; }
            set
            {
                _Withholding = value;
                NotifyPropertyChanged("Withholding");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.LogTableChanges), ResourceType = typeof(CompanyClientText))]
        public bool LogTableChanges
        {
            get { return _LogTableChanges; }
            set
            {
                _LogTableChanges = value;
                NotifyPropertyChanged("LogTableChanges");
            }
        }

        /// <summary>
        /// Exposes the inherited byte _FIKDebtorIdPart under a different name, so values are
        /// limited to 0–255 and the event uses the name DebtorAccountLen.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.DebtorAccountLen), ResourceType = typeof(CompanyClientText))]
        public byte DebtorAccountLen
        {
            get { return _FIKDebtorIdPart; }
            set
            {
                _FIKDebtorIdPart = value;
                NotifyPropertyChanged("DebtorAccountLen");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.CompanyType), ResourceType = typeof(CompanyClientText))]
        public Torlatec.DataModel.CompanyTypeType CompanyType
        {
            get { return _CompanyType; }
            // Stores the enum value directly and announces it; no text conversion is involved,
            // unlike the AppEnum-backed properties.
            set { _CompanyType = value; NotifyPropertyChanged("CompanyType"); }
        }

        /// <summary>
        /// Read-only. The inherited field is cast to ConvertFromType on every read, so the stored
        /// number is shown as the enum value with that number.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ConvertedFrom), ResourceType = typeof(CompanyClientText))]
        public Torlatec.DataModel.ConvertFromType ConvertedFrom { get { return (ConvertFromType)_ConvertedFrom; } }

        /// <summary>
        /// Wrapper around the inherited AllowMinusDebCre member; the event reports the wrapper's
        /// longer name, which is what bindings use.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.AllowMinusDebCre), ResourceType = typeof(CompanyClientText))]
        public bool AllowMinusDebetCredit
        {
            get { return AllowMinusDebCre; }
            set
            {
                AllowMinusDebCre = value;
                NotifyPropertyChanged("AllowMinusDebetCredit");
            }
        }

        [AppEnum(EnumName = "AutoSettlement"), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.AutoSettlement), ResourceType = typeof(CompanyClientText))]
        public string AutoSettlement
        {
            // Same text-to-index mapping as PaymentCodeOption, using the AutoSettlement list. A
            // null assignment keeps the old value but still notifies.
            get { return AppEnums.AutoSettlement.ToString(_AutoSettlement); }
            set
            {
                if (value != null)
                    _AutoSettlement = AppEnums.AutoSettlement.IndexOf(value);
                NotifyPropertyChanged("AutoSettlement");
            }
        }


        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.RestateCostPerLocation), ResourceType = typeof(CompanyClientText))]
        public bool RestateCostPerLocation
        {
            get { return _RestateCostPerLocation; }
            set
            {
                _RestateCostPerLocation = value;
                NotifyPropertyChanged("RestateCostPerLocation");
            }
        }
        /// <summary>
        /// Validation allows at most 9 characters.
        /// </summary>
        [StringLength(9), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Duns), ResourceType = typeof(CompanyClientText))]
        public string Duns
        {
            get { return _Duns; }
            set
            {
                _Duns = value;
                NotifyPropertyChanged("Duns");
            }
        }

        /// <summary>
        /// The five dimension properties have no attributes and raise no change notification; they
        /// only read and write the inherited fields.
        /// </summary>
        public string Dim1
        {
            get { return _Dim1; }
            set
            {
                _Dim1 = value;
            }
        }

        public string Dim2
        {
            get { return _Dim2; }
            set
            {
                _Dim2 = value;
            }
        }

        public string Dim3
        {
            get { return _Dim3; }
            set
            {
                _Dim3 = value;
            }
        }

        public string Dim4
        {
            get { return _Dim4; }
            set
            {
                _Dim4 = value;
            }
        }

        public string Dim5
        {
            get { return _Dim5; }
            set
            {
                _Dim5 = value;
            }
        }

        /// <summary>
        /// The five variant properties follow the same pattern as Dim1–Dim5: direct field access
        /// with no notification and no display metadata.
        /// </summary>
        public string Variant1
        {
            get { return _Variant1; }
            set
            {
                _Variant1 = value;
            }
        }

        public string Variant2
        {
            get { return _Variant2; }
            set
            {
                _Variant2 = value;
            }
        }


        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                _Variant3 = value;
            }
        }

        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                _Variant4 = value;
            }
        }

        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                _Variant5 = value;
            }
        }

        /// <summary>
        /// Shown as text from the StorageRegister list, while the stored value is a StorageRegister
        /// enum whose int value is the list position.
        /// </summary>
        [AppEnum(EnumName = "StorageRegister"), Display(Name = nameof(Torlatec.ClientTools.DataModel.DCOrderText.Storage), ResourceType = typeof(DCOrderText))]
        public string OrderLineStorage
        {
            get { return AppEnums.StorageRegister.ToString((int)_OrderLineStorage); }
            set
            {
                // A null value is ignored without notification.
                if (value == null)
                    return;
                // Converts the chosen text to its position in the list and casts that position to
                // StorageRegister before comparing.
                var intSelected = (StorageRegister)AppEnums.StorageRegister.IndexOf(value);
                // Selecting the value already stored returns early, so no event is raised when
                // nothing changed.
                if (intSelected == _OrderLineStorage)
                    return;
                _OrderLineStorage = intSelected;

                NotifyPropertyChanged("OrderLineStorage");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.SetQtyToOne), ResourceType = typeof(CompanyClientText))]
        public bool OrderLineOne
        {
            get { return _OrderLineOne; }
            set
            {
                _OrderLineOne = value;
                NotifyPropertyChanged("OrderLineOne");
            }

        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.OrderLineEditDelivered), ResourceType = typeof(CompanyClientText))]
        public bool OrderLineEditDelivered
        {
            get { return _OrderLineEditDelivered; }
            set
            {
                _OrderLineEditDelivered = value;
                NotifyPropertyChanged("OrderLineEditDelivered");
            }

        }
        /// <summary>
        /// Same pattern as OrderLineStorage, but its texts come from the StorageRegisterPurchage
        /// list: a null value is ignored, and choosing the current value raises no event.
        /// </summary>
        [AppEnum(EnumName = "StorageRegisterPurchage"), Display(Name = nameof(Torlatec.ClientTools.DataModel.DCOrderText.Storage), ResourceType = typeof(DCOrderText))]
        public string PurchaseLineStorage
        {
            get { return AppEnums.StorageRegisterPurchage.ToString((int)_PurchaseLineStorage); }
            set
            {
                if (value == null)
                    return;
                var intSelected = (StorageRegister)AppEnums.StorageRegisterPurchage.IndexOf(value);
                if (intSelected == _PurchaseLineStorage)
                    return;
                _PurchaseLineStorage = intSelected;

                NotifyPropertyChanged("PurchaseLineStorage");
            }
        }

        /// <summary>
        /// Shares the SetQtyToOne label with OrderLineOne, so both settings show the same caption
        /// on their own screens.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.SetQtyToOne), ResourceType = typeof(CompanyClientText))]
        public bool PurchaseLineOne
        {
            get { return _PurchaseLineOne; }
            set
            {
                _PurchaseLineOne = value;
                NotifyPropertyChanged("PurchaseLineOne");
            }

        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.PurchaseLineEditDelivered), ResourceType = typeof(CompanyClientText))]
        public bool PurchaseLineEditDelivered
        {
            get { return _PurchaseLineEditDelivered; }
            set
            {
                _PurchaseLineEditDelivered = value;
                NotifyPropertyChanged("PurchaseLineEditDelivered");
            }

        }


        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.InvoiceAccountOnInvTrans), ResourceType = typeof(CompanyClientText))]
        public bool InvoiceAccountOnInvTrans
        {
            get { return _InvoiceAccountOnInvTrans; }
            set
            {
                _InvoiceAccountOnInvTrans = value;
                NotifyPropertyChanged("InvoiceAccountOnInvTrans");
            }

        }


        /// <summary>
        /// Wraps the inherited CheckEAN member; the event uses the wrapper name Checkean.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Checkean), ResourceType = typeof(CompanyClientText))]
        public bool Checkean
        {
            get { return CheckEAN; }
            set
            {
                CheckEAN = value;
                NotifyPropertyChanged("Checkean");
            }

        }

        /// <summary>
        /// Read-only number from the base record; there is no setter.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.BackupFrom), ResourceType = typeof(CompanyClientText))]
        public int BackupFrom { get { return _BackupFrom; } }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.OnHandScreenInOrder), ResourceType = typeof(CompanyClientText))]
        public bool OnHandScreenInOrder
        {
            get { return _OnHandScreenInOrder; }
            set
            {
                _OnHandScreenInOrder = value;
                NotifyPropertyChanged("OnHandScreenInOrder");
            }

        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.UpdateCostOnPurchase), ResourceType = typeof(CompanyClientText))]
        public bool UpdateCostOnPurchase
        {
            get { return _UpdateCostOnPurchase; }
            set
            {
                _UpdateCostOnPurchase = value;
                NotifyPropertyChanged("UpdateCostOnPurchase");
            }

        }

        [StringLength(100), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Director), ResourceType = typeof(CompanyClientText))]
        public string Director
        {
            get { return _Director; }
            set
            {
                _Director = value;
                NotifyPropertyChanged("Director");
            }
        }

        [StringLength(60), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Chairman), ResourceType = typeof(CompanyClientText))]
        public string Chairman
        {
            get { return _Chairman; }
            set
            {
                _Chairman = value;
                NotifyPropertyChanged("Chairman");
            }
        }

        [StringLength(20), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.VatNumber), ResourceType = typeof(CompanyClientText))]
        public string VatNumber
        {
            get { return _VatNumber; }
            set
            {
                _VatNumber = value;
                NotifyPropertyChanged("VatNumber");
            }
        }

        [StringLength(20), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.CreditorIdNumber), ResourceType = typeof(CompanyClientText))]
        public string CreditorIdNumber
        {
            get { return _CreditorIdNumber; }
            set
            {
                _CreditorIdNumber = value;
                NotifyPropertyChanged("CreditorIdNumber");
            }
        }

        /// <summary>
        /// Literal "WWW" label and a 50-character limit.
        /// </summary>
        [StringLength(50), Display(Name = "WWW")]
        public string Www
        {
            get { return _Www; }
            set
            {
                _Www = value;
                NotifyPropertyChanged("Www");
            }
        }

        [StringLength(60), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Email), ResourceType = typeof(CompanyClientText))]
        public string Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                NotifyPropertyChanged("Email");
            }
        }

        [StringLength(20), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Fax), ResourceType = typeof(CompanyClientText))]
        public string Fax
        {
            get { return _Fax; }
            set
            {
                _Fax = value;
                NotifyPropertyChanged("Fax");
            }
        }

        [StringLength(40), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Court), ResourceType = typeof(CompanyClientText))]
        public string Court
        {
            get { return _Court; }
            set
            {
                _Court = value;
                NotifyPropertyChanged("Court");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.NegativStock), ResourceType = typeof(CompanyClientText))]
        public bool AllowNegativStock
        {
            get { return _AllowNegativStock; }
            set
            {
                _AllowNegativStock = value;
                NotifyPropertyChanged("AllowNegativStock");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.BlockSendEmail), ResourceType = typeof(CompanyClientText))]
        public bool BlockSendEmail
        {
            get { return _BlockSendEmail; }
            set
            {
                _BlockSendEmail = value;
                NotifyPropertyChanged("BlockSendEmail");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.InvoiceUseQtyNow), ResourceType = typeof(CompanyClientText))]
        public bool InvoiceUseQtyNow
        {
            get { return _InvoiceUseQtyNow; }
            set
            {
                _InvoiceUseQtyNow = value; NotifyPropertyChanged("InvoiceUseQtyNow");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.InvoiceUseQtyNowCre), ResourceType = typeof(CompanyClientText))]
        public bool InvoiceUseQtyNowCre
        {
            get { return _InvoiceUseQtyNowCre; }
            set
            {
                _InvoiceUseQtyNowCre = value; NotifyPropertyChanged("InvoiceUseQtyNowCre");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.InvoiceShowEmptyLines), ResourceType = typeof(CompanyClientText))]
        public bool InvoiceShowEmptyLines
        {
            get { return _InvoiceShowEmptyLines; }
            set
            {
                _InvoiceShowEmptyLines = value; NotifyPropertyChanged("InvoiceShowEmptyLines");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.PacknoteShowEmptyLines), ResourceType = typeof(CompanyClientText))]
        public bool PacknoteShowEmptyLines
        {
            get { return _PacknoteShowEmptyLines; }
            set
            {
                _PacknoteShowEmptyLines = value; NotifyPropertyChanged("PacknoteShowEmptyLines");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.UseActualCostPrice), ResourceType = typeof(CompanyClientText))]
        public bool UseActualCostPrice
        {
            get { return _UseActualCostPrice; }
            set
            {
                _UseActualCostPrice = value;
                NotifyPropertyChanged("UseActualCostPrice");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.UseQtyInLedger), ResourceType = typeof(CompanyClientText))]
        public bool UseQtyInLedger
        {
            get { return _UseQtyInLedger; }
            set
            {
                _UseQtyInLedger = value;
                NotifyPropertyChanged("UseQtyInLedger");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.UpdateDeliveryDate), ResourceType = typeof(CompanyClientText))]
        public bool UpdateDeliveryDate
        {
            get { return _UpdateDeliveryDate; }
            set
            {
                _UpdateDeliveryDate = value;
                NotifyPropertyChanged("UpdateDeliveryDate");
            }
        }

        /// <summary>
        /// Validation allows at most 13 characters; the label is a fixed literal.
        /// </summary>
        [StringLength(13), Display(Name = "GLN")]
        public string GLN
        {
            get { return _GLN; }
            set { _GLN = value; NotifyPropertyChanged("GLN"); }
        }

        /// <summary>
        /// Validation allows at most 20 characters; the label is a fixed literal.
        /// </summary>
        [StringLength(20), Display(Name = "EORI")]
        public string EORI
        {
            get { return _EORI; }
            set { _EORI = value; NotifyPropertyChanged("EORI"); }
        }

        [StringLength(20), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ClientId), ResourceType = typeof(CompanyClientText))]
        public string ClientId
        {
            get { return _ClientId; }
            set
            {
                _ClientId = value;
                NotifyPropertyChanged("ClientId");
            }

        }

        /// <summary>
        /// Read-only; the accountant reference is shown as the raw int from the base record.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.Accountant), ResourceType = typeof(CompanyClientText))]
        public int Accountant { get { return _Accountant; } }

        /// <summary>
        /// Up to 200 characters, the longest limit on this class.
        /// </summary>
        [StringLength(200), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.StartupUrl), ResourceType = typeof(CompanyClientText))]
        public string StartupUrl
        {
            get { return _StartupUrl; }
            set { _StartupUrl = value; NotifyPropertyChanged("StartupUrl"); }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.UseVatOperation), ResourceType = typeof(CompanyClientText))]
        public bool UseVatOperation
        {
            get { return _UseVatOperation; }
            set
            {
                _UseVatOperation = value;
                NotifyPropertyChanged("UseVatOperation");
            }
        }

        /// <summary>
        /// Read-only view of the inherited _TransInYear counter. It is labelled with the TransCount
        /// resource from SubscriptionInvoiceClientText.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.SubscriptionInvoiceClientText.TransCount), ResourceType = typeof(SubscriptionInvoiceClientText))]
        public int TransCount { get { return _TransInYear; } }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.UseUnrealizedVat), ResourceType = typeof(CompanyClientText))]
        public bool UseUnrealizedVat
        {
            get { return _UseUnrealizedVat; }
            set
            {
                _UseUnrealizedVat = value;
                NotifyPropertyChanged("UseUnrealizedVat");
            }
        }

        [AppEnum(EnumName = "VatPeriod"), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.VatPeriod), ResourceType = typeof(CompanyClientText))]
        public string VatPeriod
        {
            // The byte field is widened to int and used as a position in the VatPeriod list.
            get { return AppEnums.VatPeriod.ToString((int)_VatPeriod); }
            set
            {
                // A null value is ignored without notification, as with Currency.
                if (value == null)
                    return;
                // The list position is narrowed to byte for storage. A position of 2, for example,
                // is stored as byte 2 and read back as the third VatPeriod text.
                _VatPeriod = (byte)AppEnums.VatPeriod.IndexOf(value);
                NotifyPropertyChanged("VatPeriod");
            }
        }

        /// <summary>
        /// Read-only alias of the inherited NumberOfDimensions.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.NumberOfDimensions), ResourceType = typeof(CompanyClientText))]
        public int NDimensions { get { return this.NumberOfDimensions; } }

        /// <summary>
        /// Wrapper over the inherited SetupSizes. Like AprvSalesOrders and AprvePurchaseOrders
        /// below, the event uses the wrapper name so bindings on that name refresh.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.SetupSizes), ResourceType = typeof(CompanyClientText))]
        public bool SetupSizesInvGrp
        {
            get { return SetupSizes; }
            
            set
            {
                SetupSizes = value;
                NotifyPropertyChanged("SetupSizesInvGrp");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ApproveSalesOrders), ResourceType = typeof(CompanyClientText))]
        public bool AprvSalesOrders
        {
            get { return ApproveSalesOrders; }

            set
            {
                ApproveSalesOrders = value;
                NotifyPropertyChanged("AprvSalesOrders");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ApprovePurchaseOrders), ResourceType = typeof(CompanyClientText))]
        public bool AprvePurchaseOrders
        {
            get { return ApprovePurchaseOrders; }

            set
            {
                ApprovePurchaseOrders = value;
                NotifyPropertyChanged("AprvePurchaseOrders");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.LoadVariantsInCounting), ResourceType = typeof(CompanyClientText))]
        public bool LoadVariantsInCounting
        {
            get { return _LoadVariantsInCounting; }
            set
            {
                _LoadVariantsInCounting = value;
                NotifyPropertyChanged("LoadVariantsInCounting");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.DimFromProject), ResourceType = typeof(CompanyClientText))]
        public bool DimFromProject
        {
            get { return _DimFromProject; }
            set
            {
                _DimFromProject = value;
                NotifyPropertyChanged("DimFromProject");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.OIOUBLSendOnServer), ResourceType = typeof(CompanyClientText))]
        public bool OIOUBLSendOnServer
        {
            get { return _OIOUBLSendOnServer; }
            set
            {
                _OIOUBLSendOnServer = value;
                NotifyPropertyChanged("OIOUBLSendOnServer");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ProjShowPctAcontoInvoice), ResourceType = typeof(CompanyClientText))]
        public bool ProjShowPctAcontoInvoice
        {
            get { return _ProjShowPctAcontoInvoice; }
            set
            {
                _ProjShowPctAcontoInvoice = value;
                NotifyPropertyChanged("ProjShowPctAcontoInvoice");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ProjZeroInvoice), ResourceType = typeof(CompanyClientText))]
        public bool ProjZeroInvoice
        {
            get { return _ProjZeroInvoice; }
            set
            {
                _ProjZeroInvoice = value;
                NotifyPropertyChanged("ProjZeroInvoice");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ProjOrderInvoice), ResourceType = typeof(CompanyClientText))]
        public bool ProjOrderInvoice
        {
            get { return _ProjOrderInvoice; }
            set
            {
                _ProjOrderInvoice = value;
                NotifyPropertyChanged("ProjOrderInvoice");
            }
        }

        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.AllowDocumentGuid), ResourceType = typeof(CompanyClientText))]
        public bool AllowDocumentGuid
        {
            get { return _AllowDocumentGuid; }
            set
            {
                _AllowDocumentGuid = value;
                NotifyPropertyChanged("AllowDocumentGuid");
            }
        }

        /// <summary>
        /// Presents the inherited SendApproveReminder bit mask as a semicolon-separated list of day
        /// names. The getter and setter convert with GetWeekDays and SetWeekDays.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ApprovalReminders), ResourceType = typeof(CompanyClientText))]
        public string ApprovalReminders
        {
            // Each read rebuilds the text from the current mask, so it always reflects
            // SendApproveReminder.
            get { return GetWeekDays(SendApproveReminder); }
            // The text is parsed into a new mask that replaces the old one completely; days not
            // named are cleared.
            set { SendApproveReminder = SetWeekDays(value); NotifyPropertyChanged("ApprovalReminders"); }
        }

        /// <summary>
        /// A long rather than an int; it is stored and announced like the other simple fields.
        /// </summary>
        [Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.MobilePay), ResourceType = typeof(CompanyClientText))]
        public long MobilePay
        {
            get { return _MobilePay; }
            set { _MobilePay = value; NotifyPropertyChanged("MobilePay"); }
        }

        /// <summary>
        /// Turns a bit mask into day names. Bit i selects the name at position i in
        /// AppEnums.Weekdays.Values, and chosen names are joined with ';' in list order. For a mask
        /// of 5 (binary 101), the names at positions 0 and 2 come back as "name0;name2". A mask
        /// that selects no name returns null, not an empty string.
        /// </summary>
        private string GetWeekDays(int weekDays)
        {
            // The first matching name is kept as a plain string, so a single selected day needs no
            // builder.
            string res = null;
            // The builder is created only when a second name appears, then filled starting from
            // the first name.
            StringBuilderReuse sb = null;
            var days = AppEnums.Weekdays.Values;
            for (int i = 0, cnt = days.Length; i < cnt; i++)
            {
                var name = days[i];
                // A null entry is skipped but still occupies its bit position, so later names keep
                // their original bit numbers.
                if (name == null)
                    continue;
                // Tests bit i of the mask; (i + 1 - 1) equals i, so position 0 maps to the value 1
                // and position 3 maps to 8.
                var flag = (1 << (i + 1 - 1)) & weekDays;

                if (flag != 0)
                {
                    if (res == null)
                        res = name;
                    else
                    {
                        // Lazily seeds the reusable builder with the first name before appending
                        // ';' and the next one.
                        if (sb == null)
                            sb = StringBuilderReuse.Create(res);
                        sb.Append(';').Append(name);
                    }
                }
            }
            // With two or more names the builder's text is returned and the builder released;
            // otherwise the single name, or null, is returned.
            if (sb != null)
                return sb.ToStringAndRelease();
            return res;
        }

        /// <summary>
        /// Up to 60 characters; stored and announced like the other text fields.
        /// </summary>
        [StringLength(60), Display(Name = nameof(Torlatec.ClientTools.DataModel.CompanyClientText.ForwardEmail), ResourceType = typeof(CompanyClientText))]
        public string ForwardEmail
        {
            get { return _ForwardEmail; }
            set { _ForwardEmail = value; NotifyPropertyChanged("ForwardEmail"); }
        }

        /// <summary>
        /// Reverse of GetWeekDays: it turns a ';' list of day names into a bit mask where the name
        /// at position i in AppEnums.Weekdays.Values sets bit i. Unknown names are ignored, and a
        /// repeated name sets the same bit only once because bits are combined with OR. The order
        /// of names in the text does not matter.
        /// </summary>
        private int SetWeekDays(string weekDaysName)
        {
            // Null or empty text means no days and gives a mask of 0.
            if (weekDaysName == null || weekDaysName == string.Empty)
                return 0;

            // Each piece is trimmed in place, so spaces around the separators, as in "a; b", still
            // match.
            string[] list = weekDaysName.Split(';');
            for (int i = list.Length; --i >= 0;)
                list[i] = list[i].Trim();
            var res = 0;
            // Loops from the last day to the first. Since each match only ORs in its own bit, the
            // direction does not change the result.
            var days = AppEnums.Weekdays.Values;
            var cnt = days.Length;
            if (days != null)
                for (int i = cnt; --i >= 0;)
                {
                    // Matching uses the comparer from StringNoCaseCompare.GetCompare(). Split
                    // never yields null pieces, so a null day name never matches and its bit stays
                    // clear.
                    if (list.Contains(days[i], StringNoCaseCompare.GetCompare()))
                        res |= 1 << (i + 1 - 1);
                }
            // Text produced by GetWeekDays parses back to the same mask, apart from bits that have
            // no non-null day name.
            return res;
        }

        /// <summary>
        /// Setters in this class raise this event through NotifyPropertyChanged, passing the public
        /// property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so other code can also announce a property; the name passed should match a
        /// property for listeners to react.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised. Otherwise every handler
            // receives this instance and a new args object carrying the name.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself for anything that reads calculated values. JsonIgnore keeps
        /// Json.NET from serializing this self-reference.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields => this;

    }
}

/*
 * Presents an invoice header from the shared DCInvoice record to client code, as the base for
 * concrete invoice views. Each property hides the base member with new and reads the matching base
 * field. Totals, numbers and posting data are read-only here, while delivery, reference, term,
 * dimension and status fields are editable and raise PropertyChanged. Texts and records such as
 * payment, shipment, VAT, project and dimension rows are resolved through ClientHelper or Global
 * on every read, keyed by the company id. Some values are computed rather than stored: the VAT
 * sum, the negated withholding, the EAN with its fallback to debtor records, the FIK code and the
 * exchange symbol. SetInvoiceAddress copies the delivery address onto an account when the invoice
 * marks the two as the same.
 */
using System;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Torlatec.Common.Utility;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Abstract, so only subclasses are created; they inherit all properties below and the single
    /// PropertyChanged event.
    /// </summary>
    public abstract class DCInvoiceClient : DCInvoice, INotifyPropertyChanged
    {
        /// <summary>
        /// The invoice date is marked as the key and has no setter, so bindings can show it but not
        /// change it.
        /// </summary>
        [Display(Name = "Date", ResourceType = typeof(GLDailyJournalText)), Key]
        new public DateTime Date
        {
            get { return _Date; }
        }

        /// <summary>
        /// OrderNumber, InvoiceNumber, Voucher and the flags after them have getters only, so
        /// assigning them through this class does not compile; their values come from the base
        /// record's fields.
        /// </summary>
        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
        new public Int32 OrderNumber
        {
            get { return _OrderNumber; }
        }

        [Display(Name = "InvoiceNumber", ResourceType = typeof(DCInvoiceText))]
        new public Int64 InvoiceNumber
        {
            get { return _InvoiceNumber; }
        }

        [Display(Name = "Voucher", ResourceType = typeof(DCInvoiceText))]
        new public int Voucher
        {
            get { return _Voucher; }
        }

        [Display(Name = "Deleted", ResourceType = typeof(DCInvoiceText))]
        new public bool Deleted
        {
            get { return _Deleted; }
        }

        [Display(Name = "CostRestated", ResourceType = typeof(InvTransText))]
        new public bool CostRestated
        {
            get { return _CostRestated; }
        }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        new public Int32 JournalPostedId
        {
            get { return _JournalPostedId; }
        }

        [Display(Name = "EndDiscountPct", ResourceType = typeof(DCOrderText))]
        new public double EndDiscountPct
        {
            get { return _EndDiscountPct; }
        }

        /// <summary>
        /// EndDiscount is read straight from _EndDiscount; it is not derived here from
        /// EndDiscountPct and LineAmount.
        /// </summary>
        [NoSQL]
        [Display(Name = "EndDiscount", ResourceType = typeof(DCInvoiceText))]
        new public double EndDiscount
        {
            get { return _EndDiscount; }
        }

        [NoSQL]
        [Display(Name = "VatAmount", ResourceType = typeof(DCInvoiceText))]
        new public double VatAmount 
        { 
            // Sums the three VAT buckets: VatTotal 20, VatTotal2 5 and VatTotal3 0 give 25. The
            // individual parts stay available through VatTotal to VatTotal3.
            get { return (_VatTotal + _VatTotal2 + _VatTotal3); }
        }

        /// <summary>
        /// LineAmount reads _LineTotal; none of the totals here are recomputed from invoice lines.
        /// </summary>
        [Display(Name = "LineAmount", ResourceType = typeof(DCInvoiceText))]
        new public double LineAmount
        {
            get { return _LineTotal; }
        }

        [Display(Name = "NetAmount", ResourceType = typeof(DCInvoiceText))]
        new public double NetAmount
        {
            get { return (_NetAmount); }
        }

        [Display(Name = "Withholding", ResourceType = typeof(GLDailyJournalText))]
        new public double Withholding
        {
            // The stored withholding is shown with its sign flipped: a stored -12.5 reads as 12.5,
            // and a stored 12.5 reads as -12.5.
            get { return -_Withholding; }
        }

        [Display(Name = "Total", ResourceType = typeof(DCOrderText))]
        new public double TotalAmount
        {
            get { return _Total; }
        }

        [ForeignKey(ForeignKeyTable = typeof(PaymentTerm))]
        [Display(Name = "Payment", ResourceType = typeof(PaymentText))]
        new public string Payment
        {
            get { return _Payment; }
            // Also announces PaymentText, because that text is derived from _Payment and bound
            // views would otherwise keep showing the old name.
            set
            {
                _Payment = value;
                NotifyPropertyChanged("Payment");
                NotifyPropertyChanged("PaymentText");
            }
        }

        [Display(Name = "DueDate", ResourceType = typeof(DCTransText))]
        new public DateTime? DueDate
        {
            // The stored date goes through ClientHelper.DateTestNull to give the nullable value
            // shown, and the setter converts a nullable value back with Util.Value before storing.
            // CashDiscountDate and DeliveryDate below use the same pair.
            get { return ClientHelper.DateTestNull(_DueDate); }
            set { _DueDate = Torlatec.Common.Utility.Util.Value(value); NotifyPropertyChanged("DueDate"); }
        }

        [Display(Name = "SendTime", ResourceType = typeof(DCInvoiceText))]
        new public DateTime SendTime
        {
            get { return _SendTime; }
            set
            {
                _SendTime = value;
                NotifyPropertyChanged("SendTime");
            }
        }

        /// <summary>
        /// SendTimeOIO is kept apart from SendTime, and both setters accept any DateTime without
        /// checks.
        /// </summary>
        [Display(Name = "OIOSent", ResourceType = typeof(DCInvoiceText))]
        new public DateTime SendTimeOIO
        {
            get { return _SendTimeOIO; }

            set
            {
                _SendTimeOIO = value;
                NotifyPropertyChanged("SendTimeOIO");
            }
        }

        [Display(Name = "VatTotal", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        new public double VatTotal
        {
            get { return _VatTotal; }
        }

        [Display(Name = "VatTotal2", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        new public double VatTotal2
        {
            get { return _VatTotal2; }
        }

        [Display(Name = "VatTotal3", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        new public double VatTotal3
        {
            get { return _VatTotal3; }
        }

        /// <summary>
        /// N3 shows three decimals with group separators, both on display and in edit mode; VatPct2
        /// and VatPct3 use the same formatting.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Price(Mask = "0.0##")]
        [Display(Name = "VatPct", ResourceType = typeof(DCInvoiceText))]
        new public double VatPct
        {
            get { return _VatPct; }
        }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Price(Mask = "0.0##")]
        [Display(Name = "VatPct2", ResourceType = typeof(DCInvoiceText))]
        new public double VatPct2
        {
            get { return _VatPct2; }
        }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Price(Mask = "0.0##")]
        [Display(Name = "VatPct3", ResourceType = typeof(DCInvoiceText))]
        new public double VatPct3
        {
            get { return _VatPct3; }
        }

        /// <summary>
        /// The three VAT codes are read-only references to GLVat; VatCode to Vat3Code further down
        /// resolve them to records.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType = typeof(GLTableText))]
        new public string Vat
        {
            get { return _Vat; }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat2", ResourceType = typeof(DCInvoiceText))]
        new public string Vat2
        {
            get { return _Vat2; }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat3", ResourceType = typeof(DCInvoiceText))]
        new public string Vat3
        {
            get { return _Vat3; }
        }

        [Display(Name = "Currency", ResourceType = typeof(DCAccountText))]
        new public string Currency
        {
            // Converts the stored currency enum to its text through AppEnums.Currencies, using its
            // integer value.
            get { return AppEnums.Currencies.ToString((int)_Currency); }
        }

        [Display(Name = "DeliveryName", ResourceType = typeof(DCOrderText))]
        new public string DeliveryName
        {
            set
            {
                _DeliveryName = value;
                NotifyPropertyChanged("DeliveryName");
            }

            get { return _DeliveryName; }
        }

        [Display(Name = "DeliveryAddress1", ResourceType = typeof(DCOrderText))]
        new public string DeliveryAddress1
        {
            set
            {
                _DeliveryAddress1 = value;
                NotifyPropertyChanged("DeliveryAddress1");
            }

            get { return _DeliveryAddress1; }
        }

        [Display(Name = "DeliveryAddress2", ResourceType = typeof(DCOrderText))]
        new public string DeliveryAddress2
        {
            set
            {
                _DeliveryAddress2 = value;
                NotifyPropertyChanged("DeliveryAddress2");
            }

            get { return _DeliveryAddress2; }
        }

        [Display(Name = "DeliveryAddress3", ResourceType = typeof(DCOrderText))]
        new public string DeliveryAddress3
        {
            set
            {
                _DeliveryAddress3 = value;
                NotifyPropertyChanged("DeliveryAddress3");
            }

            get { return _DeliveryAddress3; }
        }

        [Display(Name = "DeliveryZipCode", ResourceType = typeof(DCOrderText))]
        new public string DeliveryZipCode
        {
            set
            {
                // DeliveryZipCode is the only setter here that skips an unchanged assignment; the
                // other delivery setters notify every time.
                if (_DeliveryZipCode == value)
                    return;
                _DeliveryZipCode = value;
                NotifyPropertyChanged("DeliveryZipCode");
            }

            get { return _DeliveryZipCode; }
        }

        [Display(Name = "DeliveryCity", ResourceType = typeof(DCOrderText))]
        new public string DeliveryCity
        {
            set
            {
                _DeliveryCity = value;
                NotifyPropertyChanged("DeliveryCity");
            }

            get { return _DeliveryCity; }
        }

        [Display(Name = "DeliveryCountry", ResourceType = typeof(DCOrderText))]
        new public CountryCode? DeliveryCountry
        {
            set
            {
                // Null is stored as CountryCode.Unknown, and the getter maps Unknown back to null,
                // so clearing the country and setting Unknown read the same. DeliveryCountryName
                // is announced too, because it is derived from the same field.
                _DeliveryCountry = value.HasValue ? value.Value : CountryCode.Unknown;
                NotifyPropertyChanged("DeliveryCountry");
                NotifyPropertyChanged("DeliveryCountryName");
            }

            get { return (_DeliveryCountry == CountryCode.Unknown) ? null : (CountryCode?)_DeliveryCountry; }
        }

        [Display(Name = "DeliveryCountryName", ResourceType = typeof(DCOrderText))]
        new public String DeliveryCountryName
        {
            set
            {
                // The text is passed to UtilFunctions.SetCountry together with the current
                // country, and the result replaces the stored code.
                _DeliveryCountry = UtilFunctions.SetCountry(value, _DeliveryCountry);
                // Only DeliveryCountryName is announced here; listeners on DeliveryCountry get no
                // event from this setter, even though the same field changed.
                NotifyPropertyChanged("DeliveryCountryName");
            }

            get { return UtilFunctions.CountryName(_DeliveryCountry); }
        }

        [Display(Name = "YourRef", ResourceType = typeof(DCOrderText))]
        new public string YourRef
        {
            set
            {
                _YourRef = value;
                NotifyPropertyChanged("YourRef");
            }

            get { return _YourRef; }
        }

        [Display(Name = "OurRef", ResourceType = typeof(DCOrderText))]
        new public string OurRef
        {
            set
            {
                _OurRef = value;
                NotifyPropertyChanged("OurRef");
            }

            get { return _OurRef; }
        }

        [Display(Name = "Remark", ResourceType = typeof(DCOrderText))]
        new public string Remark
        {
            set
            {
                _Remark = value;
                NotifyPropertyChanged("Remark");
            }

            get { return _Remark; }
        }

        [ForeignKey(ForeignKeyTable = typeof(ShipmentType))]
        [Display(Name = "Shipment", ResourceType = typeof(DCOrderText))]
        new public string Shipment
        {
            set
            {
                _Shipment = value;
                NotifyPropertyChanged("Shipment");
                // ShipmentText is derived from _Shipment, so it is announced along with it;
                // DeliveryTerm below does the same for DeliveryTermText.
                NotifyPropertyChanged("ShipmentText");
            }

            get { return _Shipment; }
        }

        [NoSQL]
        [Display(Name = "ShipmentText", ResourceType = typeof(DCInvoiceText))]
        new public String ShipmentText 
        {
            // Looked up by company and shipment code through ClientHelper.GetName on each read;
            // nothing is cached on the invoice.
            get { return ClientHelper.GetName(_CompanyId, typeof(ShipmentType), _Shipment);  }
        }

        [ForeignKey(ForeignKeyTable = typeof(DeliveryTerm))]
        [Display(Name = "DeliveryTerm", ResourceType = typeof(DCOrderText))]
        new public string DeliveryTerm
        {
            set
            {
                _DeliveryTerm = value;
                NotifyPropertyChanged("DeliveryTerm");
                NotifyPropertyChanged("DeliveryTermText");
            }

            get { return _DeliveryTerm; }
        }

        [NoSQL]
        [Display(Name = "DeliveryTermText", ResourceType = typeof(DCInvoiceText))]
        new public String DeliveryTermText
        {
            get { return ClientHelper.GetName(_CompanyId, typeof(DeliveryTerm), _DeliveryTerm); }
        }

        [NoSQL]
        [Display(Name = "Payment", ResourceType = typeof(PaymentText))]
        new public String PaymentText
        {
            get { return ClientHelper.GetName(_CompanyId, typeof(PaymentTerm), _Payment); }
        }


        [StringLength(20)]
        [Display(Name = "CustomsNo", ResourceType = typeof(DCOrderText))]
        new public string CustomsNo
        {
            set
            {
                _CustomsNo = value;
                NotifyPropertyChanged("CustomsNo");
            }

            get { return _CustomsNo; }
        }

        [StringLength(20)]
        [Display(Name = "ReferenceNumber", ResourceType = typeof(DCOrderText))]
        new public string ReferenceNumber
        {
            set
            {
                _ReferenceNumber = value;
                NotifyPropertyChanged("ReferenceNumber");
            }

            get { return _ReferenceNumber; }
        }

        [Display(Name = "EAN", ResourceType = typeof(DCAccountText))]
        new public string EAN
        {
            get
            {
                // A stored EAN wins; the lookups below run only when _EAN is null.
                if (_EAN != null)
                    return _EAN;
                string EANstr = null;
                // First tries the delivery account as a Debtor record. If the returned object is a
                // Debtor, its _EAN field is used; otherwise the EAN property is read by name
                // through ClientHelper.GetProperty and converted to text.
                if (_DeliveryAccount != null)
                {
                    var vat = ClientHelper.GetRef(_CompanyId, typeof(Debtor), _DeliveryAccount);

                    if (vat != null)
                    {
                        var deb = vat as Debtor;
                        if (deb != null)
                            EANstr = deb._EAN;
                        else
                        {
                            object EANObj = ClientHelper.GetProperty(vat, "EAN");
                            EANstr = Convert.ToString(EANObj);
                        }
                    }
                }

                // Falls back to the invoice account only when the first step gave null: no
                // delivery account, no record found, or a Debtor whose _EAN is null. When neither
                // lookup yields a value, the result is null.
                if (EANstr == null)
                {
                    var vat = ClientHelper.GetRef(_CompanyId, typeof(Debtor), _DCAccount);
                    if (vat != null)
                    {
                        var deb = vat as Debtor;
                        if (deb != null)
                            EANstr = deb._EAN;
                        else
                        {
                            object EANObj = ClientHelper.GetProperty(vat, "EAN");
                            EANstr = Convert.ToString(EANObj);
                        }
                    }
                }
                return EANstr;
            }
        }


        /// <summary>
        /// VoidInvoice is labelled with the "Settlement" text key and is read-only here.
        /// </summary>
        [Display(Name = "Settlement", ResourceType = typeof(DCOrderText))]
        new public int VoidInvoice
        {
            get { return _VoidInvoice; }
        }

        /// <summary>
        /// Each reporting reference below resolves its code to a client record through
        /// ClientHelper.GetRefClient on every read. PaymentRef and PaymentTermRef both resolve
        /// _Payment, and ShipmentRef and ShipmentTypeRef both resolve _Shipment.
        /// </summary>
        [Reporting]
        public GLVatClient VatCode
        {
            get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat); }
        }

        [Reporting]
        public GLVatClient Vat2Code
        {
            get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat2); }
        }

        [Reporting]
        public GLVatClient Vat3Code
        {
            get { return ClientHelper.GetRefClient<GLVatClient>(_CompanyId, typeof(GLVat), _Vat3); }
        }

        [Reporting]
        public PaymentTermClient PaymentRef
        {
            get { return ClientHelper.GetRefClient<PaymentTermClient>(_CompanyId, typeof(PaymentTerm), _Payment); }
        }

        [Reporting]
        public ShipmentTypeClient ShipmentRef
        {
            get { return ClientHelper.GetRefClient<ShipmentTypeClient>(_CompanyId, typeof(ShipmentType), _Shipment); }
        }


        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        new public string Employee
        {
            get { return _Employee; }
        }

        [Reporting]
        public EmployeeClient EmployeeRef
        {
            get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Employee), _Employee); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(PrStandardCategoryText))]
        new public string Project
        {
            get { return _Project; }
        }

        [Reporting]
        public ProjectClient ProjectRef
        {
            get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Project), _Project); }
        }

        [ForeignKey(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        new public string PrCategory
        {
            get { return _PrCategory; }
        }

        [Reporting]
        public PrCategoryClient PrCategoryRef
        {
            get { return ClientHelper.GetRefClient<PrCategoryClient>(_CompanyId, typeof(PrCategory), _PrCategory); }
        }


        [Display(Name = "Requisition", ResourceType = typeof(DCOrderText))]
        new public string Requisition
        {
            get { return _Requisition; }
            set
            {
                _Requisition = value;
                NotifyPropertyChanged("Requisition");
            }
        }

        /// <summary>
        /// CashDiscount is stored as assigned, with no range check; its date is kept in
        /// CashDiscountDate.
        /// </summary>
        [Display(Name = "CashDiscount", ResourceType = typeof(DCTransText))]
        new public double CashDiscount
        {
            get { return _CashDiscount; }
            set
            {
                _CashDiscount = value;
                NotifyPropertyChanged("CashDiscount");
            }
        }

        [Display(Name = "CashDiscountDate", ResourceType = typeof(DCTransText))]
        new public DateTime? CashDiscountDate
        {
            get { return ClientHelper.DateTestNull(_CashDiscountDate); }
            set { _CashDiscountDate = Torlatec.Common.Utility.Util.Value(value); NotifyPropertyChanged("CashDiscountDate"); }
        }

        [Display(Name = "DeliveryDate", ResourceType = typeof(DCOrderText))]
        new public DateTime? DeliveryDate
        {
            get { return ClientHelper.DateTestNull(_DeliveryDate); }
            set { _DeliveryDate = Torlatec.Common.Utility.Util.Value(value); NotifyPropertyChanged("DeliveryDate"); }
        }

        /// <summary>
        /// ContactRef is an integer id with no display label; ContactClientRef below resolves it.
        /// </summary>
        new public int ContactRef
        {
            get { return _ContactRef; }
        }

        [Display(Name = "Contact", ResourceType = typeof(DCOrderText))]
        new public string ContactName
        {
            get { return _ContactName; }
        }

        [Display(Name = "OrderCreated", ResourceType = typeof(DCInvoiceText))]
        new public DateTime OrderCreated
        {
            get { return _OrderCreated; }
        }

        /// <summary>
        /// The five dimensions map to _Dim1 to _Dim5, and each references its own GLDimType table;
        /// none carries a Display attribute.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        new public string Dimension1
        {
            get { return _Dim1; }
            set
            {
                _Dim1 = value;
                NotifyPropertyChanged("Dimension1");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        new public string Dimension2
        {
            get { return _Dim2; }
            set
            {
                _Dim2 = value;
                NotifyPropertyChanged("Dimension2");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        new public string Dimension3
        {
            get { return _Dim3; }
            set
            {
                _Dim3 = value;
                NotifyPropertyChanged("Dimension3");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        new public string Dimension4
        {
            get { return _Dim4; }
            set
            {
                _Dim4 = value;
                NotifyPropertyChanged("Dimension4");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        new public string Dimension5
        {
            get { return _Dim5; }
            set
            {
                _Dim5 = value;
                NotifyPropertyChanged("Dimension5");
            }
        }

        [NoSQL]
        [Display(Name = "FIKCode", ResourceType = typeof(DCInvoiceText))]
        new public string FIKCode
        {
            get
            {
                // A stored code is returned as is. Otherwise a code is generated on each read from
                // the company, the invoice account and InvoiceNumber, and it is not saved into
                // _FIKCode.
                if (_FIKCode != null)
                    return _FIKCode;
                var comp = Company.Get(_CompanyId);
                if (comp != null)
                    return comp.GenerateFIK(_DCAccount, InvoiceNumber);
                // Returns null when Company.Get finds no company for _CompanyId.
                return null;
            }
        }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Cartons", ResourceType = typeof(DCOrderText))]
        new public double Cartons
        {
            get { return _Cartons; }
        }

        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Weight", ResourceType = typeof(InventoryText))]
        new public double Weight
        {
            get { return _Weight; }
        }

        [Display(Name = "Volume", ResourceType = typeof(InventoryText))]
        new public double Volume
        {
            get { return _Volume; }
        }

        /// <summary>
        /// Installation is labelled with the "DeliveryAddress" key and references WorkInstallation;
        /// InstallationRef below resolves it.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(WorkInstallation))]
        [Display(Name = "DeliveryAddress", ResourceType = typeof(DCOrderText))]
        new public string Installation
        {
            get { return _Installation; }
            set
            {
                _Installation = value;
                NotifyPropertyChanged("Installation");
            }
        }

        [NoSQL]
        [Display(Name = "Simulation", ResourceType = typeof(DCInvoiceText))]
        new public bool Simulation
        {
            get { return _Simulation; }
        }

        [Display(Name = "DeliveryIsInvoiceAddress", ResourceType = typeof(DCOrderText))]
        new public bool DeliveryIsInvoiceAddress
        {
            get { return _DeliveryIsInvoiceAddress; }
            set
            {
                _DeliveryIsInvoiceAddress = value;
                NotifyPropertyChanged("DeliveryIsInvoiceAddress");
            }
        }

        [Display(Name = "ErrorEmail", ResourceType = typeof(DCInvoiceText))]
        new public bool ErrorEmail
        {
            get { return _ErrorEmail; }
            set
            {
                _ErrorEmail = value;
                NotifyPropertyChanged("ErrorEmail");
            }
        }

        [Display(Name = "ErrorOIO", ResourceType = typeof(DCInvoiceText))]
        new public bool ErrorOIO
        {
            get { return _ErrorOIO; }
            set
            {
                _ErrorOIO = value;
                NotifyPropertyChanged("ErrorOIO");
            }
        }

        [Display(Name = "CashPayment", ResourceType = typeof(DCOrderText))]
        new public bool CashPayment
        {
            get { return _CashPayment; }
        }

        /// <summary>
        /// AmountLocalCur reads _NetAmountCur, not _NetAmount; NetAmount above gives the other
        /// value.
        /// </summary>
        [Display(Name = "AmountLocalCur", ResourceType = typeof(DCInvoiceText))]
        new public double AmountLocalCur
        {
            get { return _NetAmountCur; }
        }

        /// <summary>
        /// ExchangeRate is read-only, and ExchangeSymbol does not use it; that text is built from
        /// the currencies alone.
        /// </summary>
        [Display(Name = "ExchangeRate", ResourceType = typeof(DCInvoiceText))]
        new public double ExchangeRate
        {
            get { return _ExchangeRate; }
        }

        [Display(Name = "Symbol", ResourceType = typeof(DCInvoiceText))]
        new public string ExchangeSymbol
        {
            get
            {
                // An unknown invoice currency gives no symbol at all.
                if (_Currency == Currencies.Unknown)
                    return null;
                Company comp = Company.Get(_CompanyId);
                // When a company is found, the invoice currency is paired with the company's
                // currency, so invoice currency A and company currency B give "A/B". Without a
                // company, only the invoice currency text is returned.
                if (comp != null)
                    return AppEnums.Currencies.ToString((int)_Currency) + "/" + AppEnums.Currencies.ToString((int)comp._CurrencyId);
                return AppEnums.Currencies.ToString((int)_Currency);
            }
        }

        [Reporting]
        public WorkInstallationClient InstallationRef
        {
            get { return ClientHelper.GetRefClient<WorkInstallationClient>(_CompanyId, typeof(WorkInstallation), _Installation); }
        }

        /// <summary>
        /// Resolved from the integer ContactRef rather than from a code string.
        /// </summary>
        [Reporting]
        public ContactClient ContactClientRef
        {
            get { return ClientHelper.GetRefClient<ContactClient>(_CompanyId, typeof(Contact), _ContactRef); }
        }

        [Reporting]
        public DeliveryTermClient DeliveryTermRef
        {
            get { return ClientHelper.GetRefClient<DeliveryTermClient>(_CompanyId, typeof(DeliveryTerm), _DeliveryTerm); }
        }

        [Reporting]
        public ShipmentTypeClient ShipmentTypeRef
        {
            get { return ClientHelper.GetRefClient<ShipmentTypeClient>(_CompanyId, typeof(ShipmentType), _Shipment); }
        }

        [Reporting]
        public PaymentTermClient PaymentTermRef
        {
            get { return ClientHelper.GetRefClient<PaymentTermClient>(this.CompanyId, typeof(PaymentTerm), _Payment); }
        }

        [Reporting]
        public GLDimType1Client RefDimension1
        {
            get { return ClientHelper.GetRefClient<GLDimType1Client>(this.CompanyId, typeof(GLDimType1), _Dim1); }
        }

        [Reporting]
        public GLDimType2Client RefDimension2
        {
            get { return ClientHelper.GetRefClient<GLDimType2Client>(this.CompanyId, typeof(GLDimType2), _Dim2); }
        }

        [Reporting]
        public GLDimType3Client RefDimension3
        {
            get { return ClientHelper.GetRefClient<GLDimType3Client>(this.CompanyId, typeof(GLDimType3), _Dim3); }
        }

        [Reporting]
        public GLDimType4Client RefDimension4
        {
            get { return ClientHelper.GetRefClient<GLDimType4Client>(this.CompanyId, typeof(GLDimType4), _Dim4); }
        }

        [Reporting]
        public GLDimType5Client RefDimension5
        {
            get { return ClientHelper.GetRefClient<GLDimType5Client>(this.CompanyId, typeof(GLDimType5), _Dim5); }
        }

        /// <summary>
        /// Zeroes the carton, weight and volume totals without raising PropertyChanged, so bound
        /// views are not told of the change.
        /// </summary>
        public void ResetDimensionsTotals()
        {
            _Cartons = 0;
            _Weight = 0;
            _Volume = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached; every editable
        /// property in this class routes through it.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the invoice itself; JsonIgnore keeps Json.NET from serializing it, which would
        /// otherwise walk back into the same object.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolves the company through Global.CompanyRef on each read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        /// <summary>
        /// Copies the delivery name, address lines, city and zip code onto the given account's
        /// fields only when DeliveryIsInvoiceAddress is set; otherwise the account is left as it
        /// is. DClient must not be null when the flag is set.
        /// </summary>
        public void SetInvoiceAddress(DCAccount DClient)
        {
            if (_DeliveryIsInvoiceAddress)
            {
                DClient._Name = _DeliveryName;
                DClient._Address1 = _DeliveryAddress1;
                DClient._Address2 = _DeliveryAddress2;
                DClient._Address3 = _DeliveryAddress3;
                DClient._City = _DeliveryCity;
                DClient._ZipCode = _DeliveryZipCode;
                // An unknown delivery country leaves the account's own country in place rather
                // than overwriting it with Unknown.
                if (_DeliveryCountry != CountryCode.Unknown)
                    DClient._Country = _DeliveryCountry;
            }
        }

        /// <summary>
        /// These public fields are declared on this class; _FIKCode, when not null, replaces the
        /// code that FIKCode would otherwise generate.
        /// </summary>
        public string _FIKCode, _SystemInfo;
        public long _mobileNumber;
        [Display(Name = "System Info")]
        public string SystemInfo
        {
            get { return _SystemInfo; }
            set { _SystemInfo = value; NotifyPropertyChanged("SystemInfo"); }
        }

        /// <summary>
        /// DocumentName is an auto-property and, unlike SystemInfo, raises no change notification.
        /// </summary>
        [Display(Name = "Document Name")]
        public string DocumentName { get; set; }
    }
}

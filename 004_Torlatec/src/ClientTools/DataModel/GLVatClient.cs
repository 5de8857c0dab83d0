/*
 * Wraps the general-ledger VAT code record so that a client UI can bind to it and validate it.
 * Each setter writes the inherited backing field and raises PropertyChanged with the property's
 * own name. Several properties change the shape of the stored value: enum fields are shown as
 * localized text, and sentinel values (DateTime.MinValue, the default country code) are shown as
 * null. The name properties are computed on each read by looking up a VAT operation code for the
 * record's company.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Vat")]
    public class GLVatClient : Torlatec.DataModel.GLVat, INotifyPropertyChanged
    {
        #region properties
        /// <summary>
        /// The VAT code is the record's key and is required, with at most 20 characters; the
        /// account, offset and rate properties below all describe how this one code posts.
        /// </summary>
        [StringLength(20)]
        [Display(Name = "Vat", ResourceType = typeof(GLTableText))]
        [Key] // Should have been implied since we are authoring the class, but since we do rely on the underlying class definition they are generated anyway
        [Required]
        public string Vat { get { return this._Vat; } set { this._Vat = value; NotifyPropertyChanged("Vat"); } }

        [StringLength(50)]
        [Display(Name = "Name", ResourceType=typeof(GLVatText))]
        public string Name { get { return this._Name; } set { this._Name = value; NotifyPropertyChanged("Name"); } }

        /// <summary>
        /// Account is the only required posting account; the offset and rate-2 accounts may be left
        /// empty.
        /// </summary>
        [ForeignKey(ForeignKeyTable=typeof(GLAccount))]
        [Display(Name = "Account", ResourceType = typeof(GLVatText))]
        [Required] 
        public string Account { get { return this._Account; } set { this._Account = value; NotifyPropertyChanged("Account"); } }

        [ForeignKey(ForeignKeyTable=typeof(GLAccount))]
        [Display(Name = "OffsetAccount", ResourceType = typeof(GLVatText))]
        public string OffsetAccount { get { return this._OffsetAccount; } set { this._OffsetAccount = value; NotifyPropertyChanged("OffsetAccount"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "AccountRate2", ResourceType = typeof(GLVatText))]
        public string AccountRate2 { get { return this._AccountRate2; } set { this._AccountRate2 = value; NotifyPropertyChanged("AccountRate2"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "OffsetAccountRate2", ResourceType = typeof(GLVatText))]
        public string OffsetAccountRate2 { get { return this._OffsetAccountRate2; } set { this._OffsetAccountRate2 = value; NotifyPropertyChanged("OffsetAccountRate2"); } }
        

        /// <summary>
        /// Shown as text but stored as a GLVatSaleBuy enum: the getter maps the stored number to
        /// its text and the setter maps the text back to its position, so the enum's numeric order
        /// must match the order of the GLVatTypes list.
        /// </summary>
        [AppEnum(EnumName = "GLVatTypes")]
		[Display(Name = "VATtype", ResourceType = typeof(GLVatText))]
		public string VatType
		{
			get { return AppEnums.GLVatTypes.ToString((int)this._VatType); }
			set
			{
				// A null assignment is ignored, with no change and no notification, so the stored
				// type can never be cleared through this property.
				if (value == null)
					return;
				this._VatType = (GLVatSaleBuy)AppEnums.GLVatTypes.IndexOf(value);
                NotifyPropertyChanged("VatType");
            }
        }

        /// <summary>
        /// Works the same way as VatType: the position of the text in the GLVatCalculationMethod
        /// list is cast straight to the enum.
        /// </summary>
        [AppEnum(EnumName = "GLVatCalculationMethod", Enumtype = typeof(GLVatCalculationMethod))]
        [Display(Name = "VATmethod", ResourceType = typeof(GLVatText))]
        public string Method
        {
            get { return AppEnums.GLVatCalculationMethod.ToString((int)this._Method); }
            set
            {
                if (value == null)
                    return;
                this._Method = (GLVatCalculationMethod)AppEnums.GLVatCalculationMethod.IndexOf(value);
                NotifyPropertyChanged("Method");
            }
        }

        [ForeignKey(ForeignKeyTable=typeof(GLVatType))]
        [Display(Name="TypeSales", ResourceType=typeof(GLVatText))]
        public string TypeSales {
            get { return _TypeSales; }
            set { _TypeSales = value; NotifyPropertyChanged("TypeSales"); } 
        }

        [ForeignKey(ForeignKeyTable=typeof(GLVat))]
        [Display(Name="Rate1Vat", ResourceType=typeof(GLVatText))]
        public string Rate1Vat
        {
            get { return _Rate1Vat; }
            set { _Rate1Vat = value; NotifyPropertyChanged("Rate1Vat"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Rate2Vat", ResourceType = typeof(GLVatText))]
        public string Rate2Vat
        {
            get { return _Rate2Vat; }
            set { _Rate2Vat = value; NotifyPropertyChanged("Rate2Vat"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        [Display(Name = "TypeBuy", ResourceType = typeof(GLVatText))]
        public string TypeBuy { get { return _TypeBuy; } set { _TypeBuy = value; NotifyPropertyChanged("TypeBuy"); } }

        /// <summary>
        /// Computed, with no setter and no change notification; bound views only refresh it when
        /// they are told some other way.
        /// </summary>
        [Display(Name = "VatOperationName", ResourceType = typeof(GLVatText))]
        [Torlatec.Common.NoSQL]
        public string VatOperationName
        {
            get
            {
                // The purchase operation wins when both are set: with TypeBuy "B1" and TypeSales
                // "S1" the name of "B1" is shown, and the sales code is used only when TypeBuy is
                // null.
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLVatType), _TypeBuy ?? _TypeSales);
            }
        }
        [Price(Mask = "0.0##")]
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Rate", ResourceType = typeof(GLVatText))]
        public double Rate { get { return _Rate; } set { _Rate = value; NotifyPropertyChanged("Rate"); } }
        [Price(Mask = "0.0##")]
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "Rate2", ResourceType = typeof(GLVatText))]
        public double Rate2 { get { return _Rate2; } set { _Rate2 = value; NotifyPropertyChanged("Rate2"); } }
        /// <summary>
        /// Raises only its own name, so views that depend on both rates must also listen for Rate2
        /// changes.
        /// </summary>
        [Display(Name = "Rate2PartOfBrutto", ResourceType = typeof(GLVatText))]
        public bool Rate2PartOfBrutto { get { return _Rate2PartOfBrutto; } set { _Rate2PartOfBrutto = value; NotifyPropertyChanged("Rate2PartOfBrutto"); } }
        /// <summary>
        /// DateTime.MinValue in the stored field stands for "no date".
        /// </summary>
        [Display(Name = "Date", ResourceType = typeof(GLVatText))]
        public DateTime? Date
        {
            // Setting null stores MinValue and reading MinValue gives null again, so a real
            // MinValue date cannot be kept through this property.
            get { return _Date == DateTime.MinValue ? (DateTime?)null : _Date; }
            set { _Date = value == null ? DateTime.MinValue : value.Value; NotifyPropertyChanged("Date"); }
        }

        /// <summary>
        /// RateAfterDate and Rate2AfterDate are stored next to Date, as the rates that go with that
        /// date; nothing in this class switches between them.
        /// </summary>
        [Price(Mask = "0.0##")]
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "NewRate", ResourceType = typeof(GLVatText))]
        public double RateAfterDate
        {
            get { return _RateAfterDate; }
            set { _RateAfterDate = value; NotifyPropertyChanged("RateAfterDate"); }
        }

        [Price(Mask = "0.0##")]
        [DisplayFormat(DataFormatString = "{0:N3}", ApplyFormatInEditMode = true)]
        [Display(Name = "NewRate2", ResourceType = typeof(GLVatText))]
        public double Rate2AfterDate
        {
            get { return _Rate2AfterDate; }
            set { _Rate2AfterDate = value; NotifyPropertyChanged("Rate2AfterDate"); }
        }

        [Display(Name = "FollowAccount", ResourceType = typeof(GLVatText))]
        public bool FollowAccount { get { return this._FollowAccount; } set { this._FollowAccount = value; NotifyPropertyChanged("FollowAccount"); } }

        [Display(Name = "FollowAccount2", ResourceType = typeof(GLVatText))]
        public bool FollowAccount2 { get { return this._FollowAccount2; } set { this._FollowAccount2 = value; NotifyPropertyChanged("FollowAccount2"); } }

        /// <summary>
        /// The property name and the backing field differ: ModelBoxId reads and writes _Box.
        /// </summary>
        [Display(Name = "ModelBoxId", ResourceType = typeof(GLVatText))]
        public byte ModelBoxId { get { return _Box; } set { _Box = value; NotifyPropertyChanged("ModelBoxId"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLVatType))]
        [Display(Name = "OffsetVatOperation", ResourceType = typeof(GLVatText))]
        public string OffsetVatOperation
        {
            get { return _OffsetVatOperation; }
            set { _OffsetVatOperation = value; NotifyPropertyChanged("OffsetVatOperation"); }
        }

        [Display(Name = "OffsetVatOperationName", ResourceType = typeof(GLVatText))]
        [Torlatec.Common.NoSQL]
        public string OffsetVatOperationName
        {
            get
            {
                // Looked up again on every read from the company and the offset operation code,
                // and never announced through PropertyChanged.
                return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLVatType), _OffsetVatOperation);
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "UnrealizedAccount", ResourceType = typeof(GLVatText))]
        public string UnrealizedAccount
        {
            get { return _UnrealizedAccount; }
            set { _UnrealizedAccount = value; NotifyPropertyChanged("UnrealizedAccount"); }
        }

        [Display(Name = "ShowZeroOnInvoice", ResourceType = typeof(GLVatText))]
        public bool ShowZeroOnInvoice
        {
            get { return _ShowZeroOnInvoice; }
            set { _ShowZeroOnInvoice = value; NotifyPropertyChanged("ShowZeroOnInvoice"); }
        }
        [StringLength(20)]
        [Display(Name = "ExternalCode", ResourceType = typeof(GLVatText))]
        public string ExternalCode
        {
            get { return _ExternalCode; }
            set { _ExternalCode = value; NotifyPropertyChanged("ExternalCode"); }
        }

        [StringLength(30)]
        [Display(Name = "Id")]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; NotifyPropertyChanged("Id"); }
        }
        /// <summary>
        /// The default CountryCode value marks "no country", so the enum's zero member reads back
        /// as null and cannot be chosen as a real country; the same rule holds for BusinessCountry
        /// and ShipmentCountry.
        /// </summary>
        [Display(Name = "VatCountry", ResourceType = typeof(GLVatText))]
        public CountryCode? VatCountry
        {
            get { return _VatCountry == default(CountryCode) ? (CountryCode?)null : _VatCountry; }
            set { _VatCountry = value == null ? default(CountryCode) : value.Value; NotifyPropertyChanged("VatCountry"); }
        }

        [Display(Name = "BusinessCountry", ResourceType = typeof(GLVatText))]
        public CountryCode? BusinessCountry
        {
            get { return _BusinessCountry == default(CountryCode) ? (CountryCode?)null : _BusinessCountry; }
            set { _BusinessCountry = value == null ? default(CountryCode) : value.Value; NotifyPropertyChanged("BusinessCountry"); }
        }

        [Display(Name = "ShipmentCountry", ResourceType = typeof(GLVatText))]
        public CountryCode? ShipmentCountry
        {
            get { return _ShipmentCountry == default(CountryCode) ? (CountryCode?)null : _ShipmentCountry; }
            set { _ShipmentCountry = value == null ? default(CountryCode) : value.Value; NotifyPropertyChanged("ShipmentCountry"); }
        }

        [AppEnum(EnumName = "VATRateType")]
        [Display(Name = "RateType", ResourceType = typeof(GLVatText))]
        public string RateType
        {
            // Stored as a byte index into the VATRateType list, which is turned back into text
            // when read; unlike VatType, no enum cast is needed.
            get { return AppEnums.VATRateType.ToString(_RateType); }
            set
            {
                // Null is ignored, the same way as for the other text-backed enum fields.
                if (value == null)
                    return;
                _RateType = (byte)AppEnums.VATRateType.IndexOf(value);
                NotifyPropertyChanged("RateType");
            }
        }

        [AppEnum(EnumName = "VATMOSSType")]
        [Display(Name = "MOSSType", ResourceType = typeof(GLVatText))]
        public string MOSSType
        {
            // Uses the same byte-index scheme as RateType, but with the VATMOSSType list.
            get { return AppEnums.VATMOSSType.ToString(_MOSSType); }
            set
            {
                if (value == null)
                    return;
                _MOSSType = (byte)AppEnums.VATMOSSType.IndexOf(value);
                NotifyPropertyChanged("MOSSType");
            }
        }

        #endregion

        #region INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// An event is raised only when a handler is attached; every caller passes the property
		/// name as a string literal, so renaming a property means updating its literal too.
		/// </summary>
		public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

		/// <summary>
		/// Returns the object itself and is left out of Newtonsoft JSON serialization, so the
		/// computed name properties come along without the object being serialized twice.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public object CalculatedFields { get => this; }

		#endregion

		#region ICompanyEntity, Help functions
        /// <summary>
        /// Resolved through Global on every access from CompanyId, with no cached reference.
        /// </summary>
        [Torlatec.ClientTools.DataModel.Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #endregion
	}
}

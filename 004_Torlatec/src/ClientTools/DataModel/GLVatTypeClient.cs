/*
 * Shows the VAT operation type records (country, code, rates and fifteen report positions) as a
 * bindable client object whose table attributes disable insert, update, delete and backup.
 * Properties read and write the inherited backing fields and raise PropertyChanged. Some of them
 * convert types on the way: the country enum is stored as a byte, the VAT type as an enum index
 * and the report positions as signed bytes.
 */
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using System;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.ClientTools.DataModel
{
	/// <summary>
	/// The named arguments turn off insert, update, delete and backup for this table, so these rows
	/// are meant to be read, not edited.
	/// </summary>
	[ClientTable(LabelKey = "VatType", CanDelete = false, CanInsert = false, CanUpdate = false, Backup = false)]
    public class GLVatTypeClient : Torlatec.DataModel.GLVatType, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Country, PrimaryKey and Code each carry [Key], which makes the key a composite of all
        /// three.
        /// </summary>
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        [Key]
        public Torlatec.Common.CountryCode Country { get { return (Torlatec.Common.CountryCode)_CountryId; } set { _CountryId = (byte)value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); } }
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName { get { return UtilFunctions.CountryName((CountryCode)this._CountryId); } set { this._CountryId = (byte)UtilFunctions.SetCountry(value, (CountryCode)this._CountryId); NotifyPropertyChanged("CountryName"); } }
        [Display(Name = "PrimaryKey", ResourceType = typeof(GLVatText))]
        [Key] // Should have been implied since we are authoring the class, but since we do rely on the underlying class definition they are generated anyway
        public byte PrimaryKey
        {
            // PrimaryKey is the byte row number held in _RowNo.
            get { return _RowNo; }
            set { this._RowNo = value; NotifyPropertyChanged("PrimaryKey"); }
        }


        [StringLength(5)]
        [Display(Name = "Code", ResourceType = typeof(GLVatText))]
        [Key] // Should have been implied since we are authoring the class, but since we do rely on the underlying class definition they are generated anyway
        [Required]
        public string Code
        {
            get { return this._Code; }
            set { this._Code = value; NotifyPropertyChanged("Code"); }
        }

        [StringLength(300)]
        [Display(Name = "Name", ResourceType = typeof(GLVatText))]
        public string Name { get { return this._Name; } set { this._Name = value; NotifyPropertyChanged("Name"); } }

        /// <summary>
        /// Unlike GLVatClient.Date, this date is not nullable and has no MinValue sentinel.
        /// </summary>
        [Display(Name = "Date", ResourceType = typeof(GLVatText))]
        public DateTime Date
        {
            get { return this._Date; }
            set { this._Date = value; NotifyPropertyChanged("Date"); }
        }

        /// <summary>
        /// Pct1 and Pct2 are shown with the same "Rate" and "Rate2" labels that GLVatClient uses
        /// for its rates.
        /// </summary>
        [Display(Name = "Rate", ResourceType = typeof(GLVatText))]
        public double Pct1 { get { return this._Pct1; } set { this._Pct1 = value; NotifyPropertyChanged("Pct1"); } }

        [Display(Name = "Rate2", ResourceType = typeof(GLVatText))]
        public double Pct2 { get { return this._Pct2; } set { this._Pct2 = value; NotifyPropertyChanged("Pct2"); } }

        /// <summary>
        /// Uses the same text-to-enum mapping as GLVatClient.VatType: the list position is cast to
        /// GLVatSaleBuy, and null is ignored.
        /// </summary>
        [AppEnum(EnumName = "GLVatTypes")]
        [Display(Name = "VATtype", ResourceType = typeof(GLVatText))]
        public string VatType
        {
            get { return AppEnums.GLVatTypes.ToString((int)this._VatType); }
            set
            {
                if (value == null)
                    return;
                this._VatType = (GLVatSaleBuy)AppEnums.GLVatTypes.IndexOf(value);
                NotifyPropertyChanged("VatType");
            }
        }

        [Display(Name = "No Offset Account")]
        public bool NoOffsetAccount { get { return _NoOffsetAccount; } set { _NoOffsetAccount = value; NotifyPropertyChanged("NoOffsetAccount"); } }

		[Display(Name = "Use Trans Account")]
		public bool UseTransAccount { get { return _UseTransAccount; } set { _UseTransAccount = value; NotifyPropertyChanged("UseTransAccount"); } }

		[Display(Name = "ModelBoxId", ResourceType = typeof(GLVatText))]
		public byte ModelBoxId { get { return _ModelBoxId; } set { _ModelBoxId = value; NotifyPropertyChanged("ModelBoxId"); } }

		/// <summary>
		/// The fifteen position properties come in groups of three: the first in each group is
		/// "Position n" and the next two are "n.1" and "n.2", so Position8 is shown as "Position
		/// 3.1".
		/// </summary>
		[Display(Name = "Position 1")]
        public int Position1 { get { return _Position1; } set { _Position1 = (SByte)value; NotifyPropertyChanged("Position1"); } }

        [Display(Name = "Position 1.1")]
        public int Position2 { get { return _Position2; } set { _Position2 = (SByte)value; NotifyPropertyChanged("Position2"); } }

        [Display(Name = "Position 1.2")]
        public int Position3 { get { return _Position3; } set { _Position3 = (SByte)value; NotifyPropertyChanged("Position3"); } }

        [Display(Name = "Position 2")]
        public int Position4 { get { return _Position4; } set { _Position4 = (SByte)value; NotifyPropertyChanged("Position4"); } }

        [Display(Name = "Position 2.1")]
        public int Position5 { get { return _Position5; } set { _Position5 = (SByte)value; NotifyPropertyChanged("Position5"); } }

        [Display(Name = "Position 2.2")]
        public int Position6 { get { return _Position6; } set { _Position6 = (SByte)value; NotifyPropertyChanged("Position6"); } }

        [Display(Name = "Position 3")]
        public int Position7 { get { return _Position7; } set { _Position7 = (SByte)value; NotifyPropertyChanged("Position7"); } }

        [Display(Name = "Position 3.1")]
        public int Position8 { get { return _Position8; } set { _Position8 = (SByte)value; NotifyPropertyChanged("Position8"); } }

        [Display(Name = "Position 3.2")]
        public int Position9 { get { return _Position9; } set { _Position9 = (SByte)value; NotifyPropertyChanged("Position9"); } }

        [Display(Name = "Position 4")]
        public int Position10 { get { return _Position10; } set { _Position10 = (SByte)value; NotifyPropertyChanged("Position10"); } }

        [Display(Name = "Position 4.1")]
        public int Position11 { get { return _Position11; } set { _Position11 = (SByte)value; NotifyPropertyChanged("Position11"); } }

        [Display(Name = "Position 4.2")]
        public int Position12 { get { return _Position12; } set { _Position12 = (SByte)value; NotifyPropertyChanged("Position12"); } }

        [Display(Name = "Position 5")]
        public int Position13 { get { return _Position13; } set { _Position13 = (SByte)value; NotifyPropertyChanged("Position13"); } }

        [Display(Name = "Position 5.1")]
        public int Position14 { get { return _Position14; } set { _Position14 = (SByte)value; NotifyPropertyChanged("Position14"); } }

        [Display(Name = "Position 5.2")]
        public int Position15 { get { return _Position15; } set { _Position15 = (SByte)value; NotifyPropertyChanged("Position15"); } }

        #region INotifyPropertyChanged interface

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Same null-checked raise as in GLVatClient; the property name strings must match the
		/// property names exactly.
		/// </summary>
		public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }

		/// <summary>
		/// Exposes the object itself and is skipped by Newtonsoft JSON serialization.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public object CalculatedFields { get => this; }

		#endregion

		#region ICompanyEntity, Help functions
        [Torlatec.ClientTools.DataModel.Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #endregion
    }
}

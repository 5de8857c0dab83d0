/*
 * Exposes a standard chart-of-accounts entry as a bindable row, keyed by row number, country and
 * reference code together. The ClientTable flags mark the table as not backed up and closed to
 * insert, update and delete through the client. The setters still write the backing fields and
 * raise PropertyChanged for binding. Most members are plain flag or text pass-throughs.
 * CountryName converts between the country code and its display name, and CompanyRef and
 * CalculatedFields serve reporting.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "StandardAccount", Backup = false, CanDelete = false, CanInsert = false, CanUpdate = false)]
    public class GLStandardCharOfAccountClient : GLStandardCharOfAccount, INotifyPropertyChanged
    {
        /// <summary>
        /// RowNumber, Country and RefCode each carry Key, so the three form a composite key.
        /// </summary>
        [Display(Name = "Sortvlg")]
        [Key]
        public int RowNumber { get { return _RowId; } set { _RowId = value; NotifyPropertyChanged("RowNumber"); } }
        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        [Key]
        public CountryCode Country { get { return _Country; } set { _Country = value; NotifyPropertyChanged("Country"); NotifyPropertyChanged("CountryName"); } }
        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName { get { return Util.UtilFunctions.CountryName(_Country); } set { _Country = Util.UtilFunctions.SetCountry(value, _Country); NotifyPropertyChanged("CountryName"); } }
        [Display(Name = "Referentiecode")]
        [Key]
        public string RefCode { get { return _RefCode; } set { _RefCode = value; NotifyPropertyChanged("RefCode"); } }
        [Display(Name = "ReferentieOmslagcode")]
        public string RefLookupCode { get { return _RefLookupCode; } set { _RefLookupCode = value; NotifyPropertyChanged("RefLookupCode"); } }
        [Display(Name = "Sortering")]
        public string Sorting { get { return _Sorting; } set { _Sorting = value; NotifyPropertyChanged("Sorting"); } }
        [Display(Name = "Referentienummer")]
        public string RefNumber { get { return _RefNumber; } set { _RefNumber = value; NotifyPropertyChanged("RefNumber"); } }
        [Display(Name = "Omschrijving (verkort)")]
        public string DescriptionShort { get { return _DescriptionShort; } set { _DescriptionShort = value; NotifyPropertyChanged("DescriptionShort"); } }
        /// <summary>
        /// Reads and writes _Description, which is separate from the _DescriptionShort behind
        /// DescriptionShort.
        /// </summary>
        [Display(Name = "ReferentieOmslagcode")]
        public string Omschrijving { get { return _Description; } set { _Description = value; NotifyPropertyChanged("Description"); } }
        [Display(Name = "Nivo")]
        public int Nivo { get { return _Nivo; } set { _Nivo = value; NotifyPropertyChanged("Nivo"); } }
        /// <summary>
        /// Each flag from here on stores straight into its own field and raises a change under its
        /// own property name, with no check for an unchanged value.
        /// </summary>
        [Display(Name = "Nwe")]
        public bool Nwe { get { return _Nwe; } set { _Nwe = value; NotifyPropertyChanged("Nwe"); } }
        [Display(Name = "Ongew")]
        public bool Ongew { get { return _Ongew; } set { _Ongew = value; NotifyPropertyChanged("Ongew"); } }
        [Display(Name = "Aangep")]
        public bool Aangep { get { return _Aangep; } set { _Aangep = value; NotifyPropertyChanged("Aangep"); } }
        [Display(Name = "Ctrl")]
        public bool Ctrl { get { return _Ctrl; } set { _Ctrl = value; NotifyPropertyChanged("Ctrl"); } }
        [Display(Name = "BB")]
        public bool BB { get { return _BB; } set { _BB = value; NotifyPropertyChanged("BB"); } }
        [Display(Name = "ZZP")]
        public bool ZZP { get { return _ZZP; } set { _ZZP = value; NotifyPropertyChanged("ZZP"); } }
        [Display(Name = "Agro")]
        public bool Agro { get { return _Agro; } set { _Agro = value; NotifyPropertyChanged("Agro"); } }
        [Display(Name = "WKR")]
        public bool WKR { get { return _WKR; } set { _WKR = value; NotifyPropertyChanged("WKR"); } }
        [Display(Name = "EZVOF")]
        public bool EZVOF { get { return _EZVOF; } set { _EZVOF = value; NotifyPropertyChanged("EZVOF"); } }
        [Display(Name = "BV")]
        public bool BV { get { return _BV; } set { _BV = value; NotifyPropertyChanged("BV"); } }
        [Display(Name = "WoCo")]
        public bool WoCo { get { return _WoCo; } set { _WoCo = value; NotifyPropertyChanged("WoCo"); } }
        [Display(Name = "Nivo")]
        public bool Bank { get { return _Bank; } set { _Bank = value; NotifyPropertyChanged("Bank"); } }
        [Display(Name = "OZW")]
        public bool OZW { get { return _OZW; } set { _OZW = value; NotifyPropertyChanged("OZW"); } }
        [Display(Name = "Nivo5")]
        public bool Nivo5 { get { return _Nivo5; } set { _Nivo5 = value; NotifyPropertyChanged("Nivo5"); } }
        [Display(Name = "Uitbr5")]
        public bool Uitbr5 { get { return _Uitbr5; } set { _Uitbr5 = value; NotifyPropertyChanged("Uitbr5"); } }
        /// <summary>
        /// Stored as a double rather than an integer.
        /// </summary>
        [Display(Name = "Version")]
        public double VersionNo { get { return _VersionNo; } set { _VersionNo = value; NotifyPropertyChanged("VersionNo"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}

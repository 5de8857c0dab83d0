/*
 * Defines bindable web page entries, their localized column labels and a comparer for them.
 * PageClientSort orders Webpage rows by their fractional line number and falls back to row id when
 * line numbers tie. WebpageClient passes each stored field straight through its property and
 * raises PropertyChanged on every set. Language alone converts between the stored enum and its
 * display label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    public class WebpageClientText
    {
        /// <summary>
        /// Each access calls Localization.lookup again; nothing is cached.
        /// </summary>
        public static string LineNumber { get { return Localization.lookup("LineNumber"); } }
        public static string StartDate { get { return Localization.lookup("StartDate"); } }
        public static string EndDate { get { return Localization.lookup("EndDate"); } }
        public static string MaxShow { get { return Localization.lookup("MaxShow"); } }
        public static string ShowFirstMonth { get { return Localization.lookup("ShowFirstMonth"); } }
        public static string ShowLastMonth { get { return Localization.lookup("ShowLastMonth"); } }
        public static string Likes { get { return Localization.lookup("Likes"); } }
        public static string NoLikes { get { return Localization.lookup("NoLikes"); } }
        public static string Description { get { return Localization.lookup("Description"); } }
        public static string Url { get { return Localization.lookup("Url"); } }
        public static string Standard { get { return Localization.lookup("Standard"); } }
        public static string Accountant { get { return Localization.lookup("Accountant"); } }
        public static string Reseller { get { return Localization.lookup("Reseller"); } }
        public static string Distributor { get { return Localization.lookup("Distributor"); } }
        public static string Active { get { return Localization.lookup("Active"); } }
        public static string Language { get { return Localization.lookup("Language"); } }
    }

    public class PageClientSort : IComparer
    {
        /// <summary>
        /// Casts both arguments to Webpage, so any other type throws InvalidCastException.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            var _y1 = (Webpage)_y; var x1 = (Webpage)_x; var x = x1._LineNumber; var y = _y1._LineNumber;
            // Lower line numbers sort first, so 1.5 comes before 2. When neither comparison holds,
            // as with equal numbers or a NaN, the difference of row ids decides, so row 7 comes
            // before row 10 at the same line number.
            if (x > y) return 1; if (x < y) return -1;
            return x1.RowId - _y1.RowId;
        }
    }
    public class WebpageClient : Webpage, INotifyPropertyChanged
    {
        [Display(Name = "LineNumber", ResourceType = typeof(WebpageClientText))]
        public float LineNumber { get { return _LineNumber; } set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); } }
        [Display(Name = "StartDate", ResourceType = typeof(WebpageClientText))]
        public DateTime StartDate { get { return _StartDate; } set { _StartDate = value; NotifyPropertyChanged("StartDate"); } }
        [Display(Name = "EndDate", ResourceType = typeof(WebpageClientText))]
        public DateTime EndDate { get { return _EndDate; } set { _EndDate = value; NotifyPropertyChanged("EndDate"); } }
        [Display(Name = "MaxShow", ResourceType = typeof(WebpageClientText))]
        public int MaxShow { get { return _MaxShow; } set { _MaxShow = value; NotifyPropertyChanged("MaxShow"); } }
        [Display(Name = "ShowFirstMonth", ResourceType = typeof(WebpageClientText))]
        public int ShowFirstMonth { get { return _ShowFirstMonth; } set { _ShowFirstMonth = value; NotifyPropertyChanged("ShowFirstMonth"); } }
        [Display(Name = "ShowLastMonth", ResourceType = typeof(WebpageClientText))]
        public int ShowLastMonth { get { return _ShowLastMonth; } set { _ShowLastMonth = value; NotifyPropertyChanged("ShowLastMonth"); } }
        [Display(Name = "Likes", ResourceType = typeof(WebpageClientText))]
        public int Likes { get { return _Likes; } set { _Likes = value; NotifyPropertyChanged("Likes"); } }
        [Display(Name = "NoLikes", ResourceType = typeof(WebpageClientText))]
        public int NoLikes { get { return _NoLikes; } set { _NoLikes = value; NotifyPropertyChanged("NoLikes"); } }
        [Display(Name = "Description", ResourceType = typeof(WebpageClientText))]
        public string Description { get { return _Description; } set { _Description = value; NotifyPropertyChanged("Description"); } }
        [Display(Name = "Url", ResourceType = typeof(WebpageClientText))]
        public string Url { get { return _Url; } set { _Url = value; NotifyPropertyChanged("Url"); } }
        /// <summary>
        /// Standard, Accountant, Reseller and Distributor are independent flags; nothing here keeps
        /// them mutually exclusive.
        /// </summary>
        [Display(Name = "Standard", ResourceType = typeof(WebpageClientText))]
        public bool Standard { get { return _Standard; } set { _Standard = value; NotifyPropertyChanged("Standard"); } }
        [Display(Name = "Accountant", ResourceType = typeof(WebpageClientText))]
        public bool Accountant { get { return _Accountant; } set { _Accountant = value; NotifyPropertyChanged("Accountant"); } }
        [Display(Name = "Reseller", ResourceType = typeof(WebpageClientText))]
        public bool Reseller { get { return _Reseller; } set { _Reseller = value; NotifyPropertyChanged("Reseller"); } }
        [Display(Name = "Distributor", ResourceType = typeof(WebpageClientText))]
        public bool Distributor { get { return _Distributor; } set { _Distributor = value; NotifyPropertyChanged("Distributor"); } }
        [Display(Name = "Active", ResourceType = typeof(WebpageClientText))]
        public bool Active { get { return _Active; } set { _Active = value; NotifyPropertyChanged("Active"); } }
        [AppEnum(EnumName = "Language")]
        [Display(Name = "Language", ResourceType = typeof(WebpageClientText))]
        public string Language { get { return AppEnums.Language.ToString((int)_Language); } set { if (value == null) return; _Language = (Torlatec.Common.Language)(AppEnums.Language.IndexOf(value)); NotifyPropertyChanged("Language"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Wraps a company document record for data binding, exposing its inherited data, use and file-type
 * fields as properties that raise PropertyChanged. The use is held as a CompanyDocumentUse enum
 * but shown as text from AppEnums.CompanyDoc, converted by index in both directions. DocSuggestion
 * repeats that text behind a bounds check.
 */
using Torlatec.Common;
using Torlatec.DataModel;
using System.Linq;

namespace Torlatec.ClientTools.DataModel
{
    using System;


    public class CompanyDocumentClientText
    {
        public static string DocumentUseFor { get { return Localization.lookup("CompanyDocumentUse"); } }
        public static string DocumentMimeType { get { return Localization.lookup("UserDocumentType"); } }
        public static string CompanyDocument { get { return Localization.lookup("UserDocFile"); } }
    }

    #region CompanyDocument
    public class CompanyDocumentClient : CompanyDocument, System.ComponentModel.INotifyPropertyChanged
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "CompanyDocument", ResourceType = typeof(CompanyDocumentClientText))]
        public byte[] DocumentData
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
                NotifyPropertyChanged("DocumentData");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "DocumentUseFor", ResourceType = typeof(CompanyDocumentClientText))]
        [System.ComponentModel.DataAnnotations.Key()]
        public string DocumentUseFor
        {
            get
            {
                // The enum's integer value doubles as the index into the CompanyDoc text list.
                return AppEnums.CompanyDoc.ToString((int)UseFor);
            }
            set
            {
                // IndexOf maps the chosen text back to its position, which is cast to the enum.
                // DocSuggestion is also announced because it is computed from UseFor.
                UseFor = (CompanyDocumentUse)AppEnums.CompanyDoc.IndexOf(value);
                NotifyPropertyChanged("DocumentUseFor");
                NotifyPropertyChanged("DocSuggestion");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "DocumentMimeType", ResourceType = typeof(CompanyDocumentClientText))]
        public FileextensionsTypes DocumentType
        {
            get
            {
                return _Fileextension;
            }
            set
            {
                _Fileextension = value;
                NotifyPropertyChanged("DocumentType");
            }
        }

        public string DocSuggestion
        {
            get
            {
                // Guards indexes at or past the end: with three CompanyDoc values, a UseFor of 3
                // yields an empty string instead of a lookup.
                if (AppEnums.CompanyDoc.Values.Count() <= (int)UseFor)
                    return string.Empty;
                return AppEnums.CompanyDoc.ToString((int)UseFor);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside the class can raise a notification for a property it changed.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    #endregion
}

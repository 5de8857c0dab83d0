/*
 * Wraps the company payment setup record for data binding, giving each stored field a property
 * whose label is looked up through Localization at display time. The properties use Norwegian
 * names but read and write the inherited fields that carry other names: DataAvsender uses
 * _DataSender, AvtaleId uses _AgreementId, OppdragsNummer uses _ContractorNumber, OppdragsKonto
 * uses _ContractorAccount, KreditKonto uses _CreditAccount and ForsendelsesNummer uses
 * _ShipmentNumber. Every setter stores the value and then raises PropertyChanged with the
 * property's own name, so a bound view refreshes the matching column. No setter compares the old
 * and new values, so assigning the same value still raises the event.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.API.DebtorCreditor;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Holds the label texts that the Display attributes below resolve by name through
    /// ResourceType. Each getter calls Localization.lookup again on every read, so a change of
    /// language shows up without rebuilding this class.
    /// </summary>
    public class CompanyPaymentSetupText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string DataAvsender { get { return Localization.lookup("DataAvsender"); } }
        public static string AvtaleId { get { return Localization.lookup("AvtaleId"); } }
        public static string OppdragsNummer { get { return Localization.lookup("OppdragsNummer"); } }
        public static string OppdragsKonto { get { return Localization.lookup("OppdragsKonto"); } }
        public static string KreditKonto { get { return Localization.lookup("KreditKonto"); } }
        public static string Kid { get { return Localization.lookup("Kid"); } }
        public static string ForsendelsesNummer { get { return Localization.lookup("ForsendelsesNummer"); } }
    }

    public class CompanyPaymentSetupClient : CompanyPaymentSetup, INotifyPropertyChanged
    {
        /// <summary>
        /// Display names the static property CompanyPaymentSetupText.Name through nameof, so
        /// renaming that property changes this reference with it instead of leaving a stale string.
        /// </summary>
        [Display(Name = nameof(CompanyPaymentSetupText.Name), ResourceType = typeof(CompanyPaymentSetupText))]
        public String Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The property name and its backing field differ, and the event raises "DataAvsender", the
        /// name a binding sees, not the field name.
        /// </summary>
        [Display(Name = nameof(CompanyPaymentSetupText.DataAvsender), ResourceType = typeof(CompanyPaymentSetupText))]
        public String DataAvsender
        {
            get { return _DataSender; }
            set
            {
                _DataSender = value;
                NotifyPropertyChanged("DataAvsender");
            }
        }

        [Display(Name = nameof(CompanyPaymentSetupText.AvtaleId), ResourceType = typeof(CompanyPaymentSetupText))]
        public String AvtaleId
        {
            get { return _AgreementId; }
            set
            {
                _AgreementId = value;
                NotifyPropertyChanged("AvtaleId");
            }
        }

        [Display(Name = nameof(CompanyPaymentSetupText.OppdragsNummer), ResourceType = typeof(CompanyPaymentSetupText))]
        public String OppdragsNummer
        {
            get { return _ContractorNumber; }
            set
            {
                _ContractorNumber = value;
                NotifyPropertyChanged("OppdragsNummer");
            }
        }

        [Display(Name = nameof(CompanyPaymentSetupText.OppdragsKonto), ResourceType = typeof(CompanyPaymentSetupText))]
        public String OppdragsKonto
        {
            get { return _ContractorAccount; }
            set
            {
                _ContractorAccount = value;
                NotifyPropertyChanged("OppdragsKonto");
            }
        }

        [Display(Name = nameof(CompanyPaymentSetupText.KreditKonto), ResourceType = typeof(CompanyPaymentSetupText))]
        public String KreditKonto
        {
            get { return _CreditAccount; }
            set
            {
                _CreditAccount = value;
                NotifyPropertyChanged("KreditKonto");
            }
        }

        [Display(Name = nameof(CompanyPaymentSetupText.Kid), ResourceType = typeof(CompanyPaymentSetupText))]
        public String Kid
        {
            get { return _Kid; }
            set
            {
                _Kid = value;
                NotifyPropertyChanged("Kid");
            }
        }

        /// <summary>
        /// This is the only numeric property in this class and is stored as a 64-bit value, so a
        /// binding to it needs a long-compatible editor and not a text box of free text.
        /// </summary>
        [Display(Name = nameof(CompanyPaymentSetupText.ForsendelsesNummer), ResourceType = typeof(CompanyPaymentSetupText))]
        public Int64 ForsendelsesNummer
        {
            get { return _ShipmentNumber; }
            set
            {
                _ShipmentNumber = value;
                NotifyPropertyChanged("ForsendelsesNummer");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// If nothing is subscribed, PropertyChanged is null and the call is skipped. Otherwise the
        /// handlers get this instance as the sender and the property name in the event arguments.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

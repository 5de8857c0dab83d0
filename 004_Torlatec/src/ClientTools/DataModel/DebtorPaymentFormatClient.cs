using System;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Formatting = Newtonsoft.Json.Formatting;

#if !SILVERLIGHT
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "DebtorPaymentFormats")]
    public class DebtorPaymentFormatClient : Torlatec.DataModel.DebtorPaymentFormat, System.ComponentModel.INotifyPropertyChanged
    {
        [StringLength(10)]
        [Display(Name = "Format", ResourceType = typeof(PaymentFormatText)), Key, Required]
        public string Format { get { return _Format; } set { _Format = value; NotifyPropertyChanged("Format"); } }

        [StringLength(30)]
        [Display(Name = "Name", ResourceType = typeof(PaymentFormatText))]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
        public bool IsDefault { get { return _Default; } set { _Default = value; NotifyPropertyChanged("IsDefault"); } }

        [Display(Name = "PaymentFormat", ResourceType = typeof(PaymentFormatText))]
        public DebtorPaymFormatType PaymentMethod { get { return (DebtorPaymFormatType)_ExportFormat; } set { _ExportFormat = (byte)value; NotifyPropertyChanged("PaymentMethod"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.BankStatement))]
        [Display(Name = "BankAccount", ResourceType = typeof(PaymentFormatText))]
        public string BankAccount { get { return _BankAccount; } set { _BankAccount = value; NotifyPropertyChanged("BankAccount"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDailyJournal))]
        [Display(Name = "Journal", ResourceType = typeof(BankImportFormatClientText))]
        public string Journal { get { return _Journal; } set { _Journal = value; NotifyPropertyChanged("Journal"); } }

        [StringLength(40)]
        [Display(Name = "Message", ResourceType = typeof(PaymentFormatText))]
        public string Message { get { return _Message; } set { _Message = value; NotifyPropertyChanged("Message"); } }
        
        [StringLength(25)]
        [Display(Name = "DirectDebitId", ResourceType = typeof(PaymentFormatText))]
        public string DirectDebitId { get { return _CredDirectDebitId; } set { _CredDirectDebitId = value; NotifyPropertyChanged("DirectDebitId"); } }

        [Display(Name = "AutoPosting", ResourceType = typeof(PaymentFormatText))]
        public bool AutoPosting { get { return _AutoPosting; } set { _AutoPosting = value; NotifyPropertyChanged("AutoPosting"); } }

        [Display(Name = "UseDebtorAccAsMandate", ResourceType = typeof(PaymentFormatText))]
        public bool UseDebtorAccAsMandate { get { return _UseDebtorAccAsMandate; } set { _UseDebtorAccAsMandate = value; NotifyPropertyChanged("UseDebtorAccAsMandate"); } }

        [AppEnum(EnumName = "NoneBankDayAction")]
        [Display(Name = "NoneBankDayAction", ResourceType = typeof(PaymentFormatText))]
        public string NoneBankDayAction
        {
            get
            {
                return (string)AppEnums.NoneBankDayAction.ToString((int)_PaymentAction);
            }
            set
            {
                if (value == null)
                    return;
                var v = (Torlatec.DataModel.NoneBankDayAction)AppEnums.NoneBankDayAction.IndexOf(value);
                if (v != _PaymentAction)
                {
                    _PaymentAction = v;
                    NotifyPropertyChanged("NoneBankDayAction");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        public enum Banks
        {
            Arion,
            Landsbanki,
            Íslandbanki,
            Sparisjóðir,
        }
    }
}
#endif

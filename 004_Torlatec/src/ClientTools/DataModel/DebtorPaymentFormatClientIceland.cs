using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using System.ComponentModel.DataAnnotations;
using Formatting = Newtonsoft.Json.Formatting;

#if !SILVERLIGHT
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorPaymentFormatClientIceland : DebtorPaymentFormatClient
    {
        public string _RecievedDefaultInterestAccount;
        public string _CapitalAccount;
        public string _ClaimFeeAccount;
        public string _ClearingBank;
        public string _IdentificationMark;
        public long _FinalDueDateDays;
        public long _CancelClaimInterval;
        public long _MinAmount;
        public IcelandBank _Bank;


        [Display(Name = "Bank", ResourceType = typeof(PaymentFormatText))]
        public IcelandBank Bank { get { return _Bank; } set { _Bank = value; NotifyPropertyChanged("Bank"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "RecievedDefaultInterestAccount", ResourceType = typeof(PaymentFormatText))]
        public string RecievedDefaultInterestAccount { get { return _RecievedDefaultInterestAccount; } set { _RecievedDefaultInterestAccount = value; NotifyPropertyChanged("RecievedDefaultInterestAccount"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "CapitalAccount", ResourceType = typeof(PaymentFormatText))]
        public string CapitalAccount { get { return _CapitalAccount; } set { _CapitalAccount = value; NotifyPropertyChanged("CapitalAccount"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        [Display(Name = "ClaimFeeAccount", ResourceType = typeof(PaymentFormatText))]
        public string ClaimFeeAccount { get { return _ClaimFeeAccount; } set { _ClaimFeeAccount = value; NotifyPropertyChanged("ClaimFeeAccount"); } }

        [Display(Name = "ClearingBank", ResourceType = typeof(PaymentFormatText))]
        public string ClearingBank { get { return _ClearingBank; } set { _ClearingBank = value; NotifyPropertyChanged("ClearingBank"); } }

        [Display(Name = "IdentificationMark", ResourceType = typeof(PaymentFormatText))]
        public string IdentificationMark { get { return _IdentificationMark; } set { _IdentificationMark = value; NotifyPropertyChanged("IdentificationMark"); } }

        [Display(Name = "FinalDueDateDays", ResourceType = typeof(PaymentFormatText))]
        public long FinalDueDateDays { get { return _FinalDueDateDays; } set { _FinalDueDateDays = value; NotifyPropertyChanged("FinalDueDateDays"); } }

        [Display(Name = "CancelClaimInterval", ResourceType = typeof(PaymentFormatText))]
        public long CancelClaimInterval { get { return _CancelClaimInterval; } set { _CancelClaimInterval = value; NotifyPropertyChanged("CancelClaimInterval"); } }

        [Display(Name = "MinAmount", ResourceType = typeof(PaymentFormatText))]
        public long MinAmount { get { return _MinAmount; } set { _MinAmount = value; NotifyPropertyChanged("MinAmount"); } }

        public override DebtorPaymFormatType __DebtorSetupType()
        {
            return DebtorPaymFormatType.Iceland;
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(2, w);
            w.write((byte)_Bank);
            Streaming.writeString(_RecievedDefaultInterestAccount, w);
            Streaming.writeString(_CapitalAccount, w);
            Streaming.writeString(_ClaimFeeAccount, w);
            Streaming.writeString(_ClearingBank, w);
            Streaming.writeString(_IdentificationMark, w);
            StreamingManager.writeNum(_FinalDueDateDays, w);
            StreamingManager.writeNum(_CancelClaimInterval, w);
            StreamingManager.writeNum(_MinAmount, w);
            w.writeByte0();
            _Data = w.ToByteArrayAndExit((byte)0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);
            if (_SetupType != __SetupType()) return;
            if (_Data == null)
                return;
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            var version = r.readNum();
            if (version < 1)
            {
                r.Release();
                return;
            }
            _Bank = (IcelandBank)r.readByte();
            _RecievedDefaultInterestAccount = r.readString();
            _CapitalAccount = r.readString();
            _ClaimFeeAccount = r.readString();
            _ClearingBank = r.readString();
            _IdentificationMark = r.readString();
            _FinalDueDateDays = StreamingManager.readNum(r);
            _CancelClaimInterval = StreamingManager.readNum(r);
            if (version >= 2)
                _MinAmount = StreamingManager.readNum(r);
            r.Release();
        }
    }
}
#endif

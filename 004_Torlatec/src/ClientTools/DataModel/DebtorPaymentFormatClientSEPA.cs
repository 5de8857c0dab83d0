using System;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Formatting = Newtonsoft.Json.Formatting;

#if !SILVERLIGHT
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorPaymentFormatClientSEPA : DebtorPaymentFormatClient
    {
        public SEPABank _Bank;
        public bool _TestMarked;
        public bool _BatchBooking;
        public long _CutoffDays;
        public long _CutoffTime;

        [Display(Name = "Bank", ResourceType = typeof(PaymentFormatText))]
        public SEPABank Bank { get { return _Bank; } set { _Bank = value; NotifyPropertyChanged("Bank"); } }

        [Display(Name = "TestMarked", ResourceType = typeof(PaymentFormatText))]
        public bool TestMarked { get { return _TestMarked; } set { _TestMarked = value; NotifyPropertyChanged("TestMarked"); } }

        [Display(Name = "BatchBooking", ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking { get { return _BatchBooking; } set { _BatchBooking = value; NotifyPropertyChanged("BatchBooking"); } }

        [Display(Name = "CutoffDays", ResourceType = typeof(PaymentFormatText))]
        public long CutoffDays { get { return _CutoffDays; } set { _CutoffDays = value; NotifyPropertyChanged("CutoffDays"); } }

        [Display(Name = "CutoffTime", ResourceType = typeof(PaymentFormatText))]
        public DateTime CutoffTime
        {
            get
            {
                var d = DateTime.Now.Date;
                if (_CutoffTime == 0)
                    _CutoffTime = 720; // 12 o'clock
                return d.AddMinutes(_CutoffTime);
            }
            set
            {
                _CutoffTime = (short)((value.Hour * 60) + value.Minute);
                NotifyPropertyChanged("CutoffTime");
            }
        }

        public override DebtorPaymFormatType __DebtorSetupType()
        {
            return DebtorPaymFormatType.SEPA;
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            w.writeNum(1);
            w.write((byte)_Bank);
            w.write(_TestMarked);
            w.write(_BatchBooking);
            w.writeNum(_CutoffTime);
            w.writeNum(_CutoffDays);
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
            if (version >= 1)
            {
                _Bank = (SEPABank)r.readByte();
                _TestMarked = r.readBoolean();
                _BatchBooking = r.readBoolean();
                _CutoffTime = r.readNum();
                _CutoffDays = r.readNum();
            }
            r.Release();
        }
    }
}
#endif

using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Formatting = Newtonsoft.Json.Formatting;

#if !SILVERLIGHT
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    public class CreditorPaymentFormatClientISOCH : CreditorPaymentFormatClient
    {
        public chBank _Bank;
        public bool _BatchBooking;

        [Display(Name = "Bank", ResourceType = typeof(PaymentFormatText))]
        public chBank Bank { get { return _Bank; } set { _Bank = value; NotifyPropertyChanged("Bank"); } }

        [Display(Name = "BatchBooking", ResourceType = typeof(PaymentFormatText))]
        public bool BatchBooking { get { return _BatchBooking; } set { _BatchBooking = value; NotifyPropertyChanged("BatchBooking"); } }

        public override ExportFormatType __CreditorSetupType()
        {
            return ExportFormatType.ISO20022_CH;
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(1, w);
            w.write((byte)_Bank);
            w.write(_BatchBooking);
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
            var version = StreamingManager.readNum(r);
            if (version < 1)
            {
                r.Release();
                return;
            }
            _Bank = (chBank)r.readByte();
            _BatchBooking = r.readBoolean();
            r.Release();
        }
    }
}
#endif

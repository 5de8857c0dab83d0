using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using System.ComponentModel.DataAnnotations;
using Formatting = Newtonsoft.Json.Formatting;

#if !SILVERLIGHT
using Torlatec.ClientTools.Controls;

namespace Torlatec.ClientTools.DataModel
{
    public class DebtorPaymentFormatClientNets : DebtorPaymentFormatClient
    {
        public bool _ExpandDeadline;
        public string _InvoiceTextTemplate;
        public string _InvoiceTextTemplateNoLines;
        public NetsBSType _Type;
        public string _DebtorGroup;
        public bool _CreatePaymentId;

        [Display(Name = "ExtendedDeliveryDeadline", ResourceType = typeof(PaymentFormatText))]
        public bool ExpandDeadline { get { return _ExpandDeadline; } set { _ExpandDeadline = value; NotifyPropertyChanged("ExpandDeadline"); } }

        [Display(Name = "InvoiceTextTemplate", ResourceType = typeof(PaymentFormatText))]
        public string InvoiceTextTemplate { get { return _InvoiceTextTemplate; } set { _InvoiceTextTemplate = value; NotifyPropertyChanged("InvoiceTextTemplate"); } }

        [Display(Name = "InvoiceTextTemplateNoLines", ResourceType = typeof(PaymentFormatText))]
        public string InvoiceTextTemplateNoLines { get { return _InvoiceTextTemplateNoLines; } set { _InvoiceTextTemplateNoLines = value; NotifyPropertyChanged("InvoiceTextTemplateNoLines"); } }

        [Display(Name = "Type", ResourceType = typeof(PaymentFormatText))]
        public NetsBSType Type { get { return _Type; } set { _Type = value; NotifyPropertyChanged("Type"); } }

        [Display(Name = "Debtorgroup", ResourceType = typeof(PaymentFormatText))]
        public string DebtorGroup { get { return _DebtorGroup; } set { _DebtorGroup = value; NotifyPropertyChanged("DebtorGroup"); } }

        [Display(Name = "CreatePaymentId", ResourceType = typeof(PaymentFormatText))]
        public bool CreatePaymentId { get { return _CreatePaymentId; } set { _CreatePaymentId = value; NotifyPropertyChanged("CreatePaymentId"); } }

        public override DebtorPaymFormatType __DebtorSetupType()
        {
            return DebtorPaymFormatType.NetsBS;
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            StreamingManager.writeNum(4, w);
            w.write(_ExpandDeadline);
            Streaming.writeString(_InvoiceTextTemplate, w);
            w.write((byte)_Type);
            Streaming.writeString(_DebtorGroup, w);
            w.write(_CreatePaymentId);
            Streaming.writeString(_InvoiceTextTemplateNoLines, w);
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
            _ExpandDeadline = r.readBoolean();
            _InvoiceTextTemplate = r.readString();
            _Type = (NetsBSType)r.readByte();
            if (version >= 2)
                _DebtorGroup = r.readString();
            if (version >= 3)
                _CreatePaymentId = r.readBoolean();
            if (version >= 4)
                _InvoiceTextTemplateNoLines = r.readString();
            r.Release();
        }
    }
}
#endif

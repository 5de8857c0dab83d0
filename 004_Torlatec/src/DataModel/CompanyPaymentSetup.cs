/*
 * Stores a company's payment setup values as one opaque byte payload. saveFields packs six strings
 * and a shipment number into _Data through a writer from StreamingManagerReuse, then calls the
 * base CompanySetup save. loadFields lets the base load run first and then unpacks _Data in the
 * same order. The field order in both methods must match exactly, because the payload carries no
 * field tags.
 */
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class CompanyPaymentSetup : CompanySetup
    {
        public string _DataSender;
        public string _AgreementId;
        public string _ContractorNumber;
        public string _ContractorAccount;
        public string _CreditAccount;
        public string _Kid;
        public long _ShipmentNumber;

        public override byte __SetupType()
        {
            return (byte)CompanySetupType.PaymentSetup;
        }

        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            Streaming.writeString(_DataSender, w);
            Streaming.writeString(_AgreementId, w);
            Streaming.writeString(_ContractorNumber, w);
            Streaming.writeString(_ContractorAccount, w);
            Streaming.writeString(_CreditAccount, w);
            Streaming.writeString(_Kid, w);

            // The shipment number follows the six strings, and a zero byte is then appended as the
            // last byte of the payload.
            StreamingManager.writeNum(_ShipmentNumber, w);

            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }

        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            base.loadFields(rOrg, SavedWithVersion);

            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);
            _DataSender = r.readString();
            _AgreementId = r.readString();
            _ContractorNumber = r.readString();
            _ContractorAccount = r.readString();
            _CreditAccount = r.readString();
            _Kid = r.readString();

            _ShipmentNumber = StreamingManager.readNum(r);
            // Release ends use of the reader obtained from StreamingManagerReuse.Create.
            r.Release();
        }
    }
}

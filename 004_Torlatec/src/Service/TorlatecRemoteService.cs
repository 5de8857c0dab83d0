using System;
using System.Security.Cryptography;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Torlatec.DataModel;
using Torlatec.WindowsAPI.TorlatecService;

namespace Torlatec.Service
{
    internal class TorlatecRemoteService : MellezaWCFServiceClient
    {
        private static Binding serviceBinding;
        internal readonly ITorlatecService srv;
        private Task<byte[]> certTask;


        internal readonly RSA rsaCryptoService;
        internal Task<byte[]> CertificateLoadTask { get { return certTask; } }
        private static Binding GetBinding(bool BasicHttp, bool https)
        {
            // The binding is built once and shared by every instance, so the BasicHttp and https
            // flags only take effect on the first call; later clients reuse that first binding.
            if (serviceBinding != null)
                return serviceBinding;
            if (!BasicHttp)
            {
                var b = new CustomBinding();
                // Both send and receive time out after one minute.
                b.ReceiveTimeout = new TimeSpan(0, 1, 0);
                b.SendTimeout = new TimeSpan(0, 1, 0);
                var enc = new BinaryMessageEncodingBindingElement();
                // A reply is one byte array, so the array quota must allow the 200 MB messages too.
                enc.ReaderQuotas.MaxArrayLength = 209715200;
                b.Elements.Add(enc);

                HttpTransportBindingElement h;
                if (https)
                    h = new HttpsTransportBindingElement();
                else
                    h = new HttpTransportBindingElement();

                // 209715200 bytes is 200 MB (200 × 1024 × 1024), the cap on buffered and received
                // messages.
                h.MaxBufferSize = 209715200;
                h.MaxReceivedMessageSize = 209715200L;
                b.Elements.Add(h);
                serviceBinding = b;
                return b;
            }
            else
            {
                var b = new System.ServiceModel.BasicHttpBinding();
                b.ReceiveTimeout = new TimeSpan(0, 1, 0);
                b.SendTimeout = new TimeSpan(0, 1, 0);
                b.MaxBufferSize = 209715200;
                b.MaxReceivedMessageSize = 209715200L;
                b.ReaderQuotas.MaxArrayLength = 209715200;
                serviceBinding = b;
                return b;
            }
        }

        internal TorlatecRemoteService(string URL, bool BasicHttp, bool InternalCall, bool https)
            : base(GetBinding(BasicHttp, https), new System.ServiceModel.EndpointAddress(URL))
        {
            srv = new MellezaRemote(this);

            // The embedded certificate's RSA public key is read only for external calls over plain
            // http; with https or an internal call rsaCryptoService stays null.
            if (!InternalCall && !https)
            {
                var bytes = new byte[]
                {
                    /* SERVER_CERTIFICATE_DER_PLACEHOLDER */
                };
                var cert = new X509Certificate2(bytes);

                rsaCryptoService = cert.GetRSAPublicKey();
            }
        }
    }
}

// Stand-in for the ERP server: hosts the project's IMellezaWCFService with ServiceHost, binary
// message encoding over HTTP, at http://localhost:PORT/Services/MellezaWCFService.svc.
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Torlatec.WindowsAPI.TorlatecService;

namespace TorlatecServer
{
    public sealed class StandIn : IDisposable
    {
        const string ServicePath = "/Services/MellezaWCFService.svc";

        readonly ServiceHost host;

        /// <summary>
        /// The address of the service.
        /// </summary>
        public readonly string Url;

        /// <summary>
        /// host:port, the value a client puts in TORLATEC_SERVER.
        /// </summary>
        public string Server { get { var u = new Uri(Url); return u.Host + ":" + u.Port; } }

        StandIn(string user, string password, string url)
        {
            Url = url;
            Torlatec.WindowsAPI.Startup.OnLoad();
            host = new ServiceHost(new MellezaService(user, password));
            // The client sends requests of up to 200 MB, each one byte array.
            var enc = new BinaryMessageEncodingBindingElement();
            enc.ReaderQuotas.MaxArrayLength = 209715200;
            var binding = new CustomBinding(enc, new HttpTransportBindingElement { MaxReceivedMessageSize = 209715200, MaxBufferSize = 209715200 });
            host.AddServiceEndpoint(typeof(IMellezaWCFService), binding, url);
            host.Open();
        }

        /// <summary>
        /// Starts the server for one user. url is the service address or its base (such as
        /// http://localhost:8091/); without it a free localhost port is taken.
        /// </summary>
        public static StandIn Start(string user, string password, string url = null)
        {
            if (url == null)
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                url = "http://localhost:" + ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            if (!url.EndsWith(".svc", StringComparison.OrdinalIgnoreCase))
                url = url.TrimEnd('/') + ServicePath;
            return new StandIn(user, password, url);
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}

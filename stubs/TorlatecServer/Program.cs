// Stand-in for the ERP server: starts the in-memory server from the command line.
using System;
using System.Threading;

namespace TorlatecServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string user = null, password = null, url = "http://localhost:8091/";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--url": url = args[i + 1]; break;
                }
            }
            if (user == null || password == null)
            {
                Console.Error.WriteLine("usage: TorlatecServer --user NAME --password PW [--url URL]");
                return 2;
            }
            using (var server = StandIn.Start(user, password, url))
            {
                Console.WriteLine("Listening on " + server.Url);
                Console.WriteLine("Clients connect with TORLATEC_SERVER=" + server.Server);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}

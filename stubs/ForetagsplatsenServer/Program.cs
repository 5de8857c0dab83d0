// Stand-in for the Företagsplatsen web API: starts the in-memory server from the command line.
using System;
using System.Threading;

namespace ForetagsplatsenServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string user = null, password = null, url = "http://localhost:8090/", agency = "demo";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--url": url = args[i + 1]; break;
                    case "--agency": agency = args[i + 1]; break;
                }
            }
            if (user == null || password == null)
            {
                Console.Error.WriteLine("usage: ForetagsplatsenServer --user NAME --password PW [--url URL] [--agency SHORTNAME]");
                return 2;
            }

            using (var server = new Server(user, password, agency, url))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("Listening on " + server.Url + " (agency " + agency + "); Ctrl+C stops.");
                stop.WaitOne();
            }
            return 0;
        }
    }
}

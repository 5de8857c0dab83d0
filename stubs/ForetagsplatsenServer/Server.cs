// Stand-in for the Företagsplatsen web API, for tests and the example: an HttpListener on
// localhost that signs in one user, checks the OAuth PLAINTEXT signature of every call and keeps
// agencies, companies and their data in memory (see Company.cs). Start it from the command line
// (Program.cs) or in-process: new Server(user, password) listens on a free localhost port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ForetagsplatsenServer
{
    public class Server : IDisposable
    {
        public const string ConsumerKey = "YOUR_CONSUMER_KEY";
        public const string ConsumerSecret = "YOUR_CONSUMER_SECRET";

        private readonly HttpListener listener = new HttpListener();
        private readonly string user;
        private readonly string password;
        private readonly Dictionary<string, string> tokenSecrets = new Dictionary<string, string>();
        private readonly object sync = new object();

        /// <summary>
        /// Agencies by short name; the user may use every agency.
        /// </summary>
        public readonly Dictionary<string, string> Agencies = new Dictionary<string, string>();

        public readonly List<Company> Companies = new List<Company>();

        public Server(string user, string password, string agency = "demo", string url = null)
        {
            this.user = user;
            this.password = password;
            Agencies[agency] = agency;
            Url = url ?? "http://localhost:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Url { get; }

        public Company Company(string businessIdentityCode)
        {
            lock (sync)
            {
                return Companies.FirstOrDefault(x => x.BusinessIdentityCode == businessIdentityCode);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = new Request(context.Request);
            int status = 200;
            string contentType = "application/json";
            string answer;
            try
            {
                lock (sync)
                {
                    answer = Route(request, ref contentType);
                }
            }
            catch (Failure failure)
            {
                status = failure.Status;
                answer = failure.Body;
                contentType = failure.Status == 401 ? "application/x-www-form-urlencoded" : "application/json";
            }
            catch (Exception ex)
            {
                status = 400;
                answer = Failure.Json(ex.Message, "BadRequest");
            }
            if (answer == null && status == 200)
            {
                status = 204;
            }
            try
            {
                context.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException)
            {
                // The client went away.
            }
        }

        /// <summary>
        /// Answers one request: null for "204 No Content", otherwise the text of the answer.
        /// </summary>
        private string Route(Request r, ref string contentType)
        {
            string[] a;
            if (r.Is("POST OAuth/AccessToken", out a))
            {
                contentType = "application/x-www-form-urlencoded";
                return SignIn(r.Form());
            }
            if (r.Is("GET Account/Login", out a) || r.Is("GET Account/Login/*", out a))
            {
                Authorize(r.Query);
                contentType = "text/html";
                Company loginCompany = a.Length == 0 ? null : FindCompany(a[0], true);
                return "<html><body>Signed in" + (loginCompany == null ? "" : " to " + WebUtility.HtmlEncode(loginCompany.Name))
                    + (string.IsNullOrEmpty(r.Query["Service"]) ? "" : " (" + WebUtility.HtmlEncode(r.Query["Service"]) + ")") + ".</body></html>";
            }

            Authorize(r.OAuthHeader());
            if (r.Is("GET Api/v2/Me", out a))
            {
                return Json(new JObject { ["userName"] = user });
            }
            if (r.Is("GET Api/v2/Agency", out a))
            {
                return Json(new JArray(Agencies.Select(x => new JObject { ["shortName"] = x.Key, ["name"] = x.Value })));
            }
            if (r.Is("GET Api/v2/Agency/*/Company", out a))
            {
                Agency(a[0]);
                return Json(new JArray(Companies.Where(x => x.Agency == a[0]).Select(x => x.Info())));
            }
            if (r.Is("POST Api/v2/SieImport/*", out a))
            {
                Agency(a[0]);
                return Json(SieImport(a[0], r.Json()));
            }
            if (r.Is("* Api/v2/Company/*/**", out a))
            {
                Company company = FindCompany(a[0], false);
                return Json(company.Route(r));
            }
            throw Failure.NotFound("No such resource: " + r.Path);
        }

        private static string Json(JToken token)
        {
            return token?.ToString(Formatting.None);
        }

        private void Agency(string shortName)
        {
            if (!Agencies.ContainsKey(shortName))
            {
                throw Failure.NotFound("No agency " + shortName);
            }
        }

        private Company FindCompany(string key, bool byBusinessIdentityCode)
        {
            Company company = Companies.FirstOrDefault(x => (byBusinessIdentityCode ? x.BusinessIdentityCode : x.Id) == key);
            if (company == null)
            {
                throw Failure.NotFound("No company " + key);
            }
            return company;
        }

        /// <summary>
        /// Checks the user's name and password and hands out a new token and secret (GUIDs).
        /// </summary>
        private string SignIn(Dictionary<string, string> form)
        {
            CheckConsumer(form, "");
            if (Value(form, "x_auth_username") != user || Value(form, "x_auth_password") != password)
            {
                throw Failure.Unauthorized("permission_denied");
            }
            string token = Guid.NewGuid().ToString();
            string secret = Guid.NewGuid().ToString();
            tokenSecrets[token] = secret;
            return "oauth_token=" + token + "&oauth_token_secret=" + secret;
        }

        private void Authorize(Dictionary<string, string> oauth)
        {
            string token = Value(oauth, "oauth_token");
            if (token == null || !tokenSecrets.ContainsKey(token))
            {
                throw Failure.Unauthorized("token_rejected");
            }
            CheckConsumer(oauth, tokenSecrets[token]);
        }

        private static void CheckConsumer(Dictionary<string, string> oauth, string tokenSecret)
        {
            if (Value(oauth, "oauth_consumer_key") != ConsumerKey)
            {
                throw Failure.Unauthorized("consumer_key_unknown");
            }
            if (Value(oauth, "oauth_signature_method") != "PLAINTEXT"
                || Value(oauth, "oauth_signature") != Uri.EscapeDataString(ConsumerSecret) + "&" + Uri.EscapeDataString(tokenSecret))
            {
                throw Failure.Unauthorized("signature_invalid");
            }
        }

        private static string Value(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Reads the company (#ORGNR, #FNAMN) and its fiscal years (#RAR) from the SIE text, and
        /// creates or updates them under the agency.
        /// </summary>
        private JObject SieImport(string agency, JObject import)
        {
            var errors = new JArray();
            var warnings = new JArray();
            string businessIdentityCode = null, name = null;
            var years = new List<string[]>();
            string[] lines = ((string)import["data"] ?? "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                string[] fields = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
                    .Select(x => x.Groups[1].Success ? x.Groups[1].Value : x.Groups[2].Value).ToArray();
                if (fields.Length == 0)
                {
                    continue;
                }
                switch (fields[0].ToUpperInvariant())
                {
                    case "#ORGNR":
                        businessIdentityCode = fields.ElementAtOrDefault(1);
                        break;
                    case "#FNAMN":
                        name = fields.ElementAtOrDefault(1);
                        break;
                    case "#RAR":
                        string start = Date(fields.ElementAtOrDefault(2)), end = Date(fields.ElementAtOrDefault(3));
                        if (start == null || end == null)
                        {
                            errors.Add(Info(i + 1, "#RAR", line, "A fiscal year needs a start and an end date (yyyymmdd)."));
                        }
                        else
                        {
                            years.Add(new[] { start, end });
                        }
                        break;
                }
            }
            if (string.IsNullOrEmpty(businessIdentityCode))
            {
                errors.Add(Info(0, "#ORGNR", "", "The file names no company (#ORGNR)."));
            }
            if (years.Count == 0)
            {
                warnings.Add(Info(0, "#RAR", "", "The file names no fiscal year (#RAR)."));
            }
            if (errors.Count == 0)
            {
                Company company = Companies.FirstOrDefault(x => x.Agency == agency && x.BusinessIdentityCode == businessIdentityCode);
                if (company == null)
                {
                    company = new Company { Id = Guid.NewGuid().ToString(), Agency = agency, BusinessIdentityCode = businessIdentityCode };
                    Companies.Add(company);
                }
                company.Name = name ?? company.Name ?? businessIdentityCode;
                foreach (string[] year in years)
                {
                    company.AddFiscalYear(year[0], year[1], (string)import["chartOfAccountsId"], (string)import["currency"]);
                }
            }
            return new JObject { ["success"] = errors.Count == 0, ["errors"] = errors, ["warnings"] = warnings };
        }

        private static string Date(string sieDate)
        {
            DateTime date;
            return DateTime.TryParseExact(sieDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date)
                ? date.ToString("yyyy-MM-dd'T'HH:mm:ss") : null;
        }

        private static JObject Info(int lineNo, string label, string line, string explanation)
        {
            return new JObject
            {
                ["lineNo"] = lineNo.ToString(), ["linePos"] = "0", ["label"] = label, ["line"] = line, ["explanation"] = explanation
            };
        }
    }

    /// <summary>
    /// One HTTP request: method, path segments, query and body.
    /// </summary>
    public class Request
    {
        public readonly string Method;
        public readonly string Path;
        public readonly string[] Segments;
        public readonly Dictionary<string, string> Query;
        public readonly string Body;
        private readonly string authorization;

        internal Request(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            string[] raw = request.RawUrl.Split(new[] { '?' }, 2);
            Path = raw[0];
            Segments = raw[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            Query = ParseForm(raw.Length > 1 ? raw[1] : "");
            authorization = request.Headers["Authorization"];
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                Body = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Matches "METHOD a/b/*": "*" takes one segment and "**" the rest; the taken segments
        /// come back in args.
        /// </summary>
        public bool Is(string pattern, out string[] args)
        {
            var taken = new List<string>();
            args = null;
            string[] parts = pattern.Split(' ');
            string[] wanted = parts[1].Split('/');
            if (parts[0] != "*" && parts[0] != Method)
            {
                return false;
            }
            for (int i = 0; i < wanted.Length; i++)
            {
                if (wanted[i] == "**")
                {
                    args = taken.ToArray();
                    return Segments.Length >= i;
                }
                if (i >= Segments.Length || (wanted[i] != "*" && !wanted[i].Equals(Segments[i], StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }
                if (wanted[i] == "*")
                {
                    taken.Add(Segments[i]);
                }
            }
            args = taken.ToArray();
            return Segments.Length == wanted.Length;
        }

        public JToken JsonToken()
        {
            using (var reader = new JsonTextReader(new StringReader(Body)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
            {
                return JToken.ReadFrom(reader);
            }
        }

        public JObject Json()
        {
            return (JObject)JsonToken();
        }

        public Dictionary<string, string> Form()
        {
            return ParseForm(Body);
        }

        /// <summary>
        /// The parameters of the "Authorization: OAuth k="v", …" header.
        /// </summary>
        public Dictionary<string, string> OAuthHeader()
        {
            return Regex.Matches(authorization ?? "", "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(x => x.Groups[1].Value, x => Uri.UnescapeDataString(x.Groups[2].Value));
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                values[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return values;
        }
    }

    /// <summary>
    /// An error answer: JSON {message, typeOfError, identifier}, or "oauth_problem=…" for 401.
    /// </summary>
    public class Failure : Exception
    {
        public readonly int Status;
        public readonly string Body;

        private Failure(int status, string body) : base(body)
        {
            Status = status;
            Body = body;
        }

        public static string Json(string message, string typeOfError)
        {
            return new JObject { ["message"] = message, ["typeOfError"] = typeOfError, ["identifier"] = "" }.ToString(Formatting.None);
        }

        public static Failure NotFound(string message) => new Failure(404, Json(message, "NotFound"));

        public static Failure Conflict(string message) => new Failure(409, Json(message, "Conflict"));

        public static Failure Unauthorized(string problem) => new Failure(401, "oauth_problem=" + problem);
    }
}

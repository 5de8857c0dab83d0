// Stand-in for the client core of the outside library Foretagsplatsen.Api2, written from its
// callers: each resource call is one HTTP request with a JSON body to the REST client's base URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Foretagsplatsen.Api2.Entities;
using Foretagsplatsen.Api2.Entities.Accounts;
using Foretagsplatsen.Api2.Entities.Comments;
using Foretagsplatsen.Api2.Entities.Documents;
using Foretagsplatsen.Api2.Exceptions;
using Foretagsplatsen.Api2.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foretagsplatsen.Api2
{
    public class ApiClient
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new KindConverter() }
        };

        private readonly IRestClient restClient;

        public ApiClient(IRestClient restClient)
        {
            this.restClient = restClient;
        }

        /// <summary>
        /// Asks the server who is signed in, so a rejected token throws here.
        /// </summary>
        public MeResource GetMeResource()
        {
            return new MeResource(Send<JObject>("GET", "Api/v2/Me"));
        }

        public AgencyResource GetAgencyResource()
        {
            return new AgencyResource(this);
        }

        public AgencyCompanyResource GetAgencyCompanyResource(Agency agency)
        {
            return new AgencyCompanyResource(this, agency.shortName);
        }

        public SieImportResource GetSieImportResource()
        {
            return new SieImportResource(this);
        }

        public CompanyChartOfAccountsResource GetCompanyChartOfAccountResource(string companyId)
        {
            return new CompanyChartOfAccountsResource(this, companyId);
        }

        public CompanyFiscalYearResource GetCompanyFiscalYearResource(string companyId)
        {
            return new CompanyFiscalYearResource(this, companyId);
        }

        public CompanyKeyFigureDataResource GetCompanyKeyFigureDataResource(string companyId)
        {
            return new CompanyKeyFigureDataResource(this, companyId);
        }

        public CompanyKeyFigurePresetResource GetCompanyKeyFigurePresetResource(string companyId)
        {
            return new CompanyKeyFigurePresetResource(this, companyId);
        }

        public CompanyCommentResource GetCompanyCommentResource(string companyId)
        {
            return new CompanyCommentResource(this, companyId);
        }

        public CompanyDocumentResource GetCompanyDocumentResource(string companyId)
        {
            return new CompanyDocumentResource(this, companyId);
        }

        /// <summary>
        /// The single-sign-on page, with the OAuth parameters in its query so that the URL alone
        /// signs the browser in. The request is built, not sent.
        /// </summary>
        public HttpWebRequest GetLoginRequest(LoginParameters parameters)
        {
            string path = "Account/Login";
            if (!string.IsNullOrEmpty(parameters.BusinessIdentityCode))
            {
                path += "/" + Uri.EscapeDataString(parameters.BusinessIdentityCode);
            }
            var query = new Dictionary<string, string> { { "Service", parameters.Service ?? "" } };
            foreach (KeyValuePair<string, string> parameter in restClient.OAuthParameters())
            {
                query[parameter.Key] = parameter.Value;
            }
            return WebRequest.CreateHttp(Http.Combine(restClient.BaseUrl, path) + "?" + Http.Form(query));
        }

        internal T Send<T>(string method, string path, object body = null)
        {
            string answer = Http.Send(method, Http.Combine(restClient.BaseUrl, path),
                body == null ? null : JsonConvert.SerializeObject(body, JsonSettings), "application/json",
                OAuthRestClient.Header(restClient.OAuthParameters()));
            return answer.Length == 0 ? default(T) : JsonConvert.DeserializeObject<T>(answer, JsonSettings);
        }

        /// <summary>
        /// Reads chart children, documents and comments as the class that their "type" names.
        /// </summary>
        private class KindConverter : JsonConverter
        {
            private static readonly Dictionary<string, Type> Kinds = new Dictionary<string, Type>
            {
                { "AccountGroup", typeof(AccountGroup) },
                { "SubSetAccountGroup", typeof(KnownGroup) },
                { "AccountIntervalGroup", typeof(AccountIntervalGroup) },
                { "AccountListGroup", typeof(AccountListGroup) },
                { "File", typeof(DocumentFile) },
                { "Folder", typeof(DocumentFolder) },
                { "KeyFigureComment", typeof(KeyFigureComment) }
            };

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(IChartOfAccountChild) || objectType == typeof(Entities.Accounts.IAccountGroup)
                    || objectType == typeof(Document) || objectType == typeof(Comment);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                JObject json = JObject.Load(reader);
                object value = Activator.CreateInstance(Kinds[(string)json["type"]]);
                serializer.Populate(json.CreateReader(), value);
                return value;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }

    internal static class Http
    {
        internal static string Combine(string baseUrl, string path)
        {
            return baseUrl.Trim().TrimEnd('/') + "/" + path;
        }

        internal static string Form(IDictionary<string, string> values)
        {
            return string.Join("&", values.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value ?? "")));
        }

        internal static Dictionary<string, string> ParseForm(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => Uri.UnescapeDataString(x[0]), x => x.Length > 1 ? Uri.UnescapeDataString(x[1]) : "");
        }

        /// <summary>
        /// Sends one request and returns the answer's text; an error status throws an ApiException
        /// whose TypeOfError is the status name, and 401 throws an OAuth exception.
        /// </summary>
        internal static string Send(string method, string url, string body, string contentType, string authorization)
        {
            HttpWebRequest request = WebRequest.CreateHttp(url);
            request.Method = method;
            if (authorization != null)
            {
                request.Headers[HttpRequestHeader.Authorization] = authorization;
            }
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType + "; charset=utf-8";
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return Read(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                using (response)
                {
                    throw Error(response.StatusCode, Read(response));
                }
            }
        }

        private static string Read(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static ApiException Error(HttpStatusCode status, string text)
        {
            if (status == HttpStatusCode.Unauthorized)
            {
                // OAuth problems are answered as "oauth_problem=name".
                string problem = text.StartsWith("oauth_problem=") ? ParseForm(text)["oauth_problem"] : text;
                if (problem.StartsWith("consumer_key") || problem == "signature_invalid")
                {
                    return new OAuthConsumerException(problem);
                }
                return new OAuthAuthorizationException(problem);
            }
            string message = status.ToString();
            try
            {
                message = (string)JObject.Parse(text)["message"] ?? message;
            }
            catch (JsonException)
            {
            }
            return new ApiException(message, status.ToString());
        }
    }
}

// Stand-in for the sign-in part of the outside library Foretagsplatsen.Api2, written from its
// callers: a plain sign-in with user name and password that returns a token and a secret, and
// OAuth 1.0 parameters signed with PLAINTEXT on every later request.
using System;
using System.Collections.Generic;
using System.Linq;
using DevDefined.OAuth.Storage.Basic;

namespace Foretagsplatsen.Api2
{
    public class OAuthCredentials
    {
        public OAuthCredentials(string key, string secret)
        {
            ConsumerKey = key;
            ConsumerSecret = secret;
        }

        public string ConsumerKey { get; }

        public string ConsumerSecret { get; }

        public AccessToken Token { get; set; }

        /// <summary>
        /// The OAuth parameters that authorize a request; the PLAINTEXT signature is the consumer
        /// secret and the token secret, joined by "&amp;".
        /// </summary>
        internal IDictionary<string, string> OAuthParameters()
        {
            var parameters = new Dictionary<string, string>
            {
                { "oauth_consumer_key", ConsumerKey },
                { "oauth_signature_method", "PLAINTEXT" },
                { "oauth_signature", Uri.EscapeDataString(ConsumerSecret) + "&" + Uri.EscapeDataString(Token?.TokenSecret ?? "") }
            };
            if (Token != null)
            {
                parameters["oauth_token"] = Token.Token;
            }
            return parameters;
        }
    }

    public class OAuthService
    {
        private readonly string consumerKey;
        private readonly string consumerSecret;
        private readonly string baseUrl;

        /// <summary>
        /// The callback URL is not used by the plain sign-in.
        /// </summary>
        public OAuthService(string consumerKey, string consumerSecret, string baseUrl, string callbackUrl)
        {
            this.consumerKey = consumerKey;
            this.consumerSecret = consumerSecret;
            this.baseUrl = baseUrl;
        }

        /// <summary>
        /// Signs in with the user's name and password and returns the access token. Throws
        /// OAuthConsumerException or OAuthAuthorizationException when the server rejects them.
        /// </summary>
        public OAuthCredentials GetCredentials(string username, string password)
        {
            var credentials = new OAuthCredentials(consumerKey, consumerSecret);
            IDictionary<string, string> parameters = credentials.OAuthParameters();
            parameters["x_auth_mode"] = "client_auth";
            parameters["x_auth_username"] = username;
            parameters["x_auth_password"] = password;

            string answer = Http.Send("POST", Http.Combine(baseUrl, "OAuth/AccessToken"), Http.Form(parameters),
                "application/x-www-form-urlencoded", null);

            Dictionary<string, string> values = Http.ParseForm(answer);
            credentials.Token = new AccessToken { Token = values["oauth_token"], TokenSecret = values["oauth_token_secret"] };
            return credentials;
        }
    }

    public interface IRestClient
    {
        string BaseUrl { get; }

        IDictionary<string, string> OAuthParameters();
    }

    public class OAuthRestClient : IRestClient
    {
        private readonly OAuthCredentials credentials;

        public OAuthRestClient(OAuthCredentials credentials, string baseUrl)
        {
            this.credentials = credentials;
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; }

        public IDictionary<string, string> OAuthParameters()
        {
            return credentials.OAuthParameters();
        }

        /// <summary>
        /// The value of the Authorization header.
        /// </summary>
        internal static string Header(IDictionary<string, string> parameters)
        {
            return "OAuth " + string.Join(", ", parameters.Select(x => x.Key + "=\"" + Uri.EscapeDataString(x.Value) + "\""));
        }
    }

    public class LoginParameters
    {
        public string BusinessIdentityCode { get; private set; }

        public string Service { get; private set; }

        /// <summary>
        /// A null business identity code asks for a login that is not tied to a company.
        /// </summary>
        public static LoginParameters CreateOAuthLoginParameters(string businessIdentityCode, string service)
        {
            return new LoginParameters { BusinessIdentityCode = businessIdentityCode, Service = service };
        }
    }
}

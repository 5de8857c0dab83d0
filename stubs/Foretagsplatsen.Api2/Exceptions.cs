// Stand-in for the exceptions of the outside library Foretagsplatsen.Api2, written from their callers.
using System;

namespace Foretagsplatsen.Api2.Exceptions
{
    /// <summary>
    /// An error answer of the web API; TypeOfError is the name of the HTTP status, for example
    /// "Forbidden", "NotFound" or "Conflict".
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message, string typeOfError) : base(message)
        {
            TypeOfError = typeOfError;
        }

        public string TypeOfError { get; set; }
    }

    /// <summary>
    /// The user's credentials or the access token were rejected (HTTP 401).
    /// </summary>
    public class OAuthAuthorizationException : ApiException
    {
        public OAuthAuthorizationException(string message) : base(message, "Unauthorized")
        {
        }
    }

    /// <summary>
    /// The consumer key or its signature were rejected (HTTP 401).
    /// </summary>
    public class OAuthConsumerException : ApiException
    {
        public OAuthConsumerException(string message) : base(message, "Unauthorized")
        {
        }
    }
}

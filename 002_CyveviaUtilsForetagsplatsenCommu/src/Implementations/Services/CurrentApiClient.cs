/*
 * Keeps one process-wide API client, which is set and read through a static property.
 */
using Foretagsplatsen.Api2;


namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Implementations.Services
{
    public static class CurrentApiClient
    {
        public static ApiClient Client { get; set; }
    }
}

// Stand-in for DevDefined.OAuth.Storage.Basic.AccessToken (outside library, not served here):
// only the members that Cyvevia.Utils.Foretagsplatsen.Communication uses.
namespace DevDefined.OAuth.Storage.Basic
{
    public class AccessToken
    {
        public string Token { get; set; }

        public string TokenSecret { get; set; }
    }
}

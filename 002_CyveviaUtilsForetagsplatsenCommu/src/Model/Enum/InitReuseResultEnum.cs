using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Model.Enum
{
    /// <summary>
    /// The result of resuming a session from a stored token.
    /// </summary>
    [ComVisible(true)]
    [Guid("833e3bed-3afe-4fc0-8867-f033777e5a76")]
    public enum InitReuseResultEnum
    {
        Success = 0,

        AuthorizationFailed = 1,

        UnknownError = 2
    }
}

using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.API.Service;

namespace Torlatec.Service
{
    /// <summary>
    /// Service call contract taking a Session and a StreamingManagerReuse and yielding bytes, a
    /// long, ErrorCodes or nothing; the Call variants return Tasks, the CallSync variants return
    /// results directly, and CallErrorCode and CallErrorCodeAsync share one signature.
    /// </summary>
    public interface ITorlatecService
    {
        Task<byte[]> Call(Session ses, StreamingManagerReuse cs);
        Task<long> CallLong(Session ses, StreamingManagerReuse cs);
        Task<ErrorCodes> CallErrorCode(Session ses, StreamingManagerReuse cs);
        Task<ErrorCodes> CallErrorCodeAsync(Session ses, StreamingManagerReuse cs);
        void CallVoid(Session ses, StreamingManagerReuse cs);
        byte[] CallSync(Session ses, StreamingManagerReuse cs);
        long CallSyncLong(Session ses, StreamingManagerReuse cs);
        ErrorCodes CallSyncErrorCode(Session ses, StreamingManagerReuse cs);
    }
}

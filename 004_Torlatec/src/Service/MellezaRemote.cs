using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.API.Service;
using Torlatec.WindowsAPI.TorlatecService;

namespace Torlatec.Service
{
    /// <summary>
    /// ITorlatecService over the WCF client: Call/CallSync go to C1 (bytes), CallLong/CallSyncLong
    /// to C2 (long), CallErrorCode/CallSyncErrorCode to C3, CallVoid to C4 and CallErrorCodeAsync
    /// to C5 (ErrorCodes). Each call sends the request bytes of the stream and releases the
    /// stream. The asynchronous forms run the synchronous operation on the thread pool, since
    /// Mono's WCF client does not pair the Task-based XxxAsync operations with Xxx. Faults and
    /// network errors come back as faulted tasks (or exceptions for the synchronous forms); the
    /// callers check IsFaulted.
    /// </summary>
    internal class MellezaRemote : ITorlatecService
    {
        readonly MellezaWCFServiceClient client;

        internal MellezaRemote(MellezaWCFServiceClient client)
        {
            this.client = client;
        }

        static byte[] Request(StreamingManagerReuse cs)
        {
            return cs.ToByteArrayAndExit();
        }

        public Task<byte[]> Call(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => client.C1(Y));
        }

        public Task<long> CallLong(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => client.C2(Y));
        }

        public Task<ErrorCodes> CallErrorCode(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => client.C3(Y));
        }

        public Task<ErrorCodes> CallErrorCodeAsync(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => client.C5(Y));
        }

        /// <summary>
        /// Fire and forget: the caller gets no result, and a fault is observed here so it is not
        /// rethrown by the finalizer.
        /// </summary>
        public void CallVoid(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            Task.Run(() => client.C4(Y)).ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public byte[] CallSync(Session ses, StreamingManagerReuse cs)
        {
            return client.C1(Request(cs));
        }

        public long CallSyncLong(Session ses, StreamingManagerReuse cs)
        {
            return client.C2(Request(cs));
        }

        public ErrorCodes CallSyncErrorCode(Session ses, StreamingManagerReuse cs)
        {
            return client.C3(Request(cs));
        }
    }
}

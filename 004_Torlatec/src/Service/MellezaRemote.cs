using System;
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
        readonly object firstCallLock = new object();
        readonly bool[] ready = new bool[5];

        internal MellezaRemote(MellezaWCFServiceClient client)
        {
            this.client = client;
        }

        static byte[] Request(StreamingManagerReuse cs)
        {
            return cs.ToByteArrayAndExit();
        }

        /// <summary>
        /// Mono's WCF client sets up an operation on its first use, and that setup is not thread-safe,
        /// so the first call of each operation runs alone; later calls go straight through.
        /// </summary>
        T Send<T>(int op, Func<T> call)
        {
            if (ready[op])
                return call();
            lock (firstCallLock)
            {
                var result = call();
                ready[op] = true;
                return result;
            }
        }

        public Task<byte[]> Call(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => Send(0, () => client.C1(Y)));
        }

        public Task<long> CallLong(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => Send(1, () => client.C2(Y)));
        }

        public Task<ErrorCodes> CallErrorCode(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => Send(2, () => client.C3(Y)));
        }

        public Task<ErrorCodes> CallErrorCodeAsync(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            return Task.Run(() => Send(4, () => client.C5(Y)));
        }

        /// <summary>
        /// Fire and forget: the caller gets no result, and a fault is observed here so it is not
        /// rethrown by the finalizer.
        /// </summary>
        public void CallVoid(Session ses, StreamingManagerReuse cs)
        {
            var Y = Request(cs);
            Task.Run(() => Send(3, () => { client.C4(Y); return true; })).ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public byte[] CallSync(Session ses, StreamingManagerReuse cs)
        {
            return Send(0, () => client.C1(Request(cs)));
        }

        public long CallSyncLong(Session ses, StreamingManagerReuse cs)
        {
            return Send(1, () => client.C2(Request(cs)));
        }

        public ErrorCodes CallSyncErrorCode(Session ses, StreamingManagerReuse cs)
        {
            return Send(2, () => client.C3(Request(cs)));
        }
    }
}

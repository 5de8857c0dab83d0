/*
 * Client calls for server log and diagnostic requests. Each method opens a call with a fixed Guid
 * through InitCall, writes its arguments in order onto the returned stream, and sends it with Call
 * or CallLong from BaseAPI. The three Serverlog queries share getServerlog to turn a reply into an
 * array; on a transport fault they set _LastError and complete with null rather than throwing.
 * Download chains DownloadPart calls, each fetching the next chunk at a growing offset into one
 * shared buffer until a short chunk arrives. ServerMethodNames decodes a key/name list into an
 * array indexed by key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using System.IO;
using Torlatec.ClientTools.Util;

namespace Melleza.Admin.API
{
    public class ServerlogAPI : BaseAPI
    {
        public ServerlogAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public ServerlogAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Converts a raw reply. More than one byte is unpacked and streamed into an array of
        /// objectType's runtime type using CompanyId. A single byte is taken as an error code and
        /// stored in _LastError. A null reply or a one-byte reply gives an empty array of that type
        /// instead of null.
        /// </summary>
        Serverlog[] getServerlog(byte[] buf, Serverlog objectType)
        {
            if (buf != null && buf.Length > 1)
                return (Serverlog[])StreamingManager.ToArray(objectType.GetType(), unpack(buf), 0, CompanyId);
            if (buf != null)
                _LastError = (ErrorCodes)buf[0];
            return (Serverlog[])Array.CreateInstance(objectType.GetType(), 0);
        }

        /// <summary>
        /// Sends the fix flag as the only argument. When the call faults, the task completes with
        /// null rather than an exception, so callers must test for null and read _LastError.
        /// </summary>
        public Task<Serverlog[]> CheckOpenTrans(Serverlog objectType, bool fix)
        {
            // RunContinuationsAsynchronously keeps the caller's continuations off the thread that
            // runs the ContinueWith callback.
            var tcs = new TaskCompletionSource<Serverlog[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            StreamingManagerReuse ms = InitCall(new Guid(1578316228, 4737, 17781, 139, 19, 148, 42, 224, 163, 248, 212));
            ms.write(fix);
            Task<byte[]> xs = Call(ms);

            xs.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.WarningNoOfRecordsNotMatchDatabase;
                    tcs.TrySetResult(null);
                }
                else
                {
                    tcs.TrySetResult(getServerlog(e.Result, objectType));
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Follows the same pattern as CheckOpenTrans, but nothing is written after the call
        /// header.
        /// </summary>
        public Task<Serverlog[]> CountMethodCalls(Serverlog objectType)
        {
            var tcs = new TaskCompletionSource<Serverlog[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            StreamingManagerReuse ms = InitCall(new Guid(1837798777, 4502, 18488, 175, 161, 209, 220, 251, 129, 244, 122));
            Task<byte[]> xs = Call(ms);

            xs.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.WarningNoOfRecordsNotMatchDatabase;
                    tcs.TrySetResult(null);
                }
                else
                {
                    tcs.TrySetResult(getServerlog(e.Result, objectType));
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Takes no arguments; a faulted call gives null with _LastError set.
        /// </summary>
        public Task<Serverlog[]> ServerValues(Serverlog objectType)
        {
            var tcs = new TaskCompletionSource<Serverlog[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            StreamingManagerReuse ms = InitCall(new Guid(773009859, 21121, 13685, 123, 35, 147, 43, 224, 179, 232, 52));
            Task<byte[]> xs = Call(ms);

            xs.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.WarningNoOfRecordsNotMatchDatabase;
                    tcs.TrySetResult(null);
                }
                else
                {
                    tcs.TrySetResult(getServerlog(e.Result, objectType));
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Both strings are written in this order after the header, and the server's numeric result
        /// comes back through CallLong.
        /// </summary>
        public Task<long> ServerCommand(String Command, String Arg)
        {
            StreamingManagerReuse ms = InitCall(new Guid(709592087, 14511, 18978, 184, 207, 55, 232, 78, 76, 229, 204));
            ms.write(Command);
            ms.write(Arg);
            return CallLong(ms);
        }

        /// <summary>
        /// This is a long running API call, beware that you need advanced programming to properly download a large file!
        /// </summary>
        public Task<UnistreamReuse> Download(String Command, int downloadSize)
        {
            var tcs = new TaskCompletionSource<UnistreamReuse>(TaskCreationOptions.RunContinuationsAsynchronously);
            // One buffer is created with UnistreamReuse.Create(50000000) and shared by every chunk
            // request; it becomes the task's result once the download ends.
            UnistreamReuse us = UnistreamReuse.Create(50000000);
            // Starts at offset 0; DownloadPart completes the task, not this method.
            DownloadPart(Command, downloadSize, 0, tcs, us);
            return tcs.Task;
        }

        /// <summary>
        /// Asks for downloadSize bytes from offset and appends the reply to st. It then either
        /// completes tcs or calls itself from the continuation, so each request waits for the
        /// previous reply.
        /// </summary>
        private void DownloadPart(String Command, int downloadSize, int offset, TaskCompletionSource<UnistreamReuse> tcs, UnistreamReuse st)
        {
	        StreamingManagerReuse cs = InitCall(new Guid(1532797033, 8771, 17217, 177, 196, 147, 87, 190, 250, 71, 178));
	        cs.write(Command);
	        cs.writeNum(downloadSize);
	        cs.writeNum(offset);

	        Call(cs).ContinueWith(e =>
	        {
		        if (e.IsFaulted)
		        {
			        // A faulted chunk ends the whole download with a null result, and bytes
			        // already written to st are not returned.
			        _LastError = ErrorCodes.WarningNoOfRecordsNotMatchDatabase;
			        tcs.TrySetResult(null);
		        }
                else
                {
                    var buf = unpack(e.Result);
                    // A one-byte reply is an error code (in _LastError) and ends the download.
                    if (buf == null)
                    {
                        tcs.TrySetResult(null);
                        return;
                    }
                    st.write(buf);
                    var ps = buf.Length;
                    // A chunk shorter than downloadSize ends the loop. With downloadSize 1000 and
                    // 2500 bytes available, chunks of 1000, 1000 and 500 arrive at offsets 0, 1000
                    // and 2000, and the third completes the download. A chunk of exactly
                    // downloadSize always triggers one more request.
                    if (ps < downloadSize)
                    {
                        // Rewinds so the caller reads from the first byte.
                        st.seek(0, System.IO.SeekOrigin.Begin);
                        tcs.TrySetResult(st);
                    }
                    else
                    {
                        DownloadPart(Command, downloadSize, offset + ps, tcs, st);
                    }
                }
	        }, TaskContinuationOptions.None);
        }

        /// <summary>
        /// Returns names indexed by the server's numeric key. Slots that were not sent stay null,
        /// including index 0, and a reply that unpacks to null gives a null result.
        /// </summary>
        public Task<string[]> ServerMethodNames()
        {
            var tcs = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            StreamingManagerReuse cs = InitCall(new Guid(705713179, 11895, 18595, 26, 76, 66, 55, 41, 93, 178, 227));
            Task<byte[]> buf = Call(cs);

            buf.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.WarningNoOfRecordsNotMatchDatabase;
                    tcs.TrySetResult(null);
                }
                else
                {
                    // Starts with 200 slots and grows only when a key does not fit.
                    string[] Methods = new string[200];
                    byte[] Cmethod = unpack(e.Result);

                    if (Cmethod != null)
                    {
                        // cs is reassigned to read the reply and is released once the list has
                        // been read.
                        cs = StreamingManagerReuse.Create(Cmethod);
                        int key;
                        // Key 0 ends the list; every other key is followed by its name string.
                        while ((key = (int)cs.readNum()) != 0)
                        {
                            String valueStr = cs.readString();
                            // For example, key 250 with 200 slots resizes the array to 350,
                            // leaving room for later nearby keys without another resize.
                            if (key >= Methods.Length)
                                Array.Resize(ref Methods, key + 100);
                            Methods[key] = valueStr;
                        }
                        cs.Release();
                    }
                    else
                    {
                        Methods = null;
                    }
                    tcs.TrySetResult(Methods);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }
    }
}

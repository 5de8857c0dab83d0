/*
 * Client calls that support change logging. GetPropertyNames sends a record and reads back a table
 * mapping ids to names. FillChangeValues sends a field log and the before record, then loads the
 * reply into both before and after. Both return a TaskCompletionSource task completed from a
 * continuation on Call. A faulted call therefore does not fault the returned task: it sets
 * _LastError to ServiceFailure and completes normally.
 */
using System.Collections.Generic;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.API.Service;
using System.Threading.Tasks;

namespace Torlatec.API.System
{

    
    public class LoggingAPI : BaseAPI
    {
        public LoggingAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity) { }
        public LoggingAPI(BaseAPI api) : base(api) { }
        public Task<Dictionary<int, string>> GetPropertyNames(TorlatecStreamableEntity record)
        {
            var stream = InitCall(new global::System.Guid(258561179, 31169, 16764, 157, 250, 208, 44, 85, 102, 26, 32));
            stream.ToStream(record);
            var tcs = new TaskCompletionSource<Dictionary<int, string>>();
            var loadTask = Call(stream);
            // On a fault or an empty reply, the task completes with null, so callers check for
            // null instead of catching.
            loadTask.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ServiceFailure;
                }
                else
                {
                    var res = unpack(e.Result);
                    if (res != null)
                    {
                        var streamRes = StreamingManagerReuse.Create(res, CompanyId);
                        var r = streamRes.ReadStream;
                        var data = new Dictionary<int, string>(100);
                        long id;
                        // The reply is a sequence of (number, string) pairs ended by a zero id.
                        // For example, 5, "Name", 0 yields {5: "Name"}. Each id is cast to int.
                        while ((id = StreamingManager.readNum(r)) != 0)
                        {
                            data.Add((int)id, r.readString());
                        }
                        // The reused stream is released after the table is fully read and before
                        // the result is set.
                        streamRes.Release();
                        tcs.TrySetResult(data);
                        return;
                    }
                }
                tcs.TrySetResult(null);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        public Task<ErrorCodes> FillChangeValues(TableFieldChangeLog FieldLog, TorlatecStreamableEntity before, TorlatecStreamableEntity after)
        {

            var stream = InitCall(new global::System.Guid(1514200047, 31807, 17749, 148, 164, 146, 215, 38, 161, 181, 34));
            var w = stream.WriteStream;
            w.ToStream(FieldLog);
            w.ToStream(before);
            var tcs = new TaskCompletionSource<Torlatec.Common.ErrorCodes>();
            var loadTask = Call(stream);
            loadTask.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ServiceFailure;
                }
                else
                {
                    var res = unpack(e.Result);
                    if (res != null)
                    {
                        var r = StreamingManagerReuse.Create(res, CompanyId);
                        // The reply is read into before first and then into after, overwriting
                        // their fields in place.
                        r.ToObject(before);
                        r.ToObject(after);
                        r.Release();
                    }
                }
                // The result is _LastError, which the fault branch sets to ServiceFailure. On
                // success it holds whatever value it already had.
                tcs.TrySetResult(_LastError);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }


    }

}

/*
 * Reads job-queue and job status from the server, and sends job-control and user-report requests.
 * Each JobAPI method starts a request with InitCall and one of the static GUIDs, writes its
 * arguments to the request stream in a fixed order, and passes it to Call, CallErrorCode or
 * CallVoid. The array-returning methods wrap Call in a TaskCompletionSource. A faulted call sets
 * _LastError to ProcessError and completes with null instead of throwing. Otherwise the reply is
 * unpacked and deserialized into JobQueueInfo, JobInfo or UserReport elements, whose loadFields
 * methods read the fields in stream order.
 */
#pragma warning disable CS0219
#pragma warning disable CS0501
#pragma warning disable CS1591
#pragma warning disable CS1998

using System;
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.API.Service;
using Torlatec.DataModel;

namespace Melleza.API.Admin
{
    /// <summary>
    /// Holds the counters and last-run state of one queue as sent by the server. Instances are
    /// filled only through loadFields, so the meaning of each field depends on the read order
    /// there.
    /// </summary>
    public class JobQueueInfo : TorlatecStreamableEntity
    {
        public string _Name;
        public int _JobsCompleted;
        public int _JobsAborted;
        public int _JobsWaiting;
        public int _MsSpend;
        public int _TotalCount;
        public int _nRunning;
        public int _CompanyRunning;
        public int _JobId;
        public TaskStatus _TaskStatus;
        public DateTime _LastRun;

        #region Torlatec

        public int Version(int ClientAPIVersion) { return 2; }

        public int ClassId() { return 1060; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write((Int64)0); w.write((Byte)0);
        }

        /// <summary>
        /// Fields are read in stream order, which differs from declaration order: _MsSpend and
        /// _TotalCount come before _LastRun and _JobsWaiting. Reordering these reads would shift
        /// every later value. SavedWithVersion is not consulted.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            _Name = r.readString();
            _JobsCompleted = (int)StreamingManager.readNum(r);
            _JobsAborted = (int)StreamingManager.readNum(r);
            _MsSpend = (int)StreamingManager.readNum(r);
            _TotalCount = (int)StreamingManager.readNum(r);
            _LastRun = StreamingManager.readSmallDateTime(r);
            _JobsWaiting = (int)StreamingManager.readNum(r);
            _CompanyRunning = (int)StreamingManager.readNum(r);
            // _JobId and _nRunning are in the stream only when _CompanyRunning is not -1. For -1
            // they are not read and keep the value the object already had, which is 0 on a new
            // instance.
            if (_CompanyRunning != -1)
            {
                _JobId = (int)StreamingManager.readNum(r);
                _nRunning = (int)StreamingManager.readNum(r);
            }
            // The last byte is cast straight to System.Threading.Tasks.TaskStatus, so it is taken
            // in that enum's numbering.
            _TaskStatus = (TaskStatus)r.readByte();
        }
        #endregion
    }

    public class JobInfo : TorlatecStreamableEntity
    {

        public int _JobId;
        public int _CompanyId;
        public int _Uid;
        public int numberOfErrors;
        public JobState _State;
        public bool onHold;
        public bool running;
        public bool canrun;

        public enum JobState
        {
            Created = 0,
            Committed = 1,
            Completed = 2,
            Aborted = 3
        }

        #region Torlatec

        public int Version(int ClientAPIVersion) { return 1; }

        public int ClassId() { return 1061; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write((Int64)0);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            _JobId = (int)StreamingManager.readNum(r);
            _CompanyId = (int)StreamingManager.readNum(r);
            _Uid = (int)StreamingManager.readNum(r);
            numberOfErrors = (int)StreamingManager.readNum(r);
            // _State is cast from a byte, so the values 0 to 3 map to the JobState members above.
            _State = (JobState)r.readByte();
            // The 4 bit of the flag byte sets canrun on its own, while the whole byte decides the
            // rest: 0 sets running, 2 sets onHold and any other value sets neither. For example, 2
            // gives onHold true and canrun false, while 6 gives canrun true and onHold false
            // because 6 is not 2.
            var f = r.readByte();
            canrun = (f & 4) != 0;
            if (f == 0)
                running = true;
            else
                onHold = f == 2;
        }
        #endregion
    }
}

#pragma warning disable CS0219
#pragma warning disable CS0501
#pragma warning disable CS1591
#pragma warning disable CS1998

namespace Melleza.API.Admin
{
    public class JobAPI : BaseAPI
    {
        private static Guid JobQueueGuid = new Guid("1d10541b-2e77-48a3-a14c-42fd295db23e");
        private static Guid JobInfoGuid = new Guid("2d10541b-2e77-48a3-a14c-42fd295db23d");
        private static Guid JobStateGuid = new Guid("3d10541b-2e77-48a3-a14c-42fd295db23c");
        private static Guid qJobForceRun = new Guid(1474470572, 6203, 18290, 148, 41, 52, 112, 18, 140, 51, 191);
        private static Guid getGuid = new Guid(805189511, 22719, 19416, 146, 204, 130, 32, 204, 105, 183, 119);
        private static Guid postGuid = new Guid(536754055, 6335, 19416, 146, 204, 130, 32, 204, 105, 183, 153);

        public JobAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity)
        {
        }

        public JobAPI(BaseAPI api) : base(api)
        {
        }

        /// <summary>
        /// returns what is running by jobs
        /// </summary>
        public Task<JobQueueInfo[]> GetJobQueueInfo(JobQueueInfo ObjectType)
        {
            // No arguments are written, so the request is the call GUID alone.
            var cs = InitCall(JobQueueGuid);

            var tcs = new TaskCompletionSource<JobQueueInfo[]>();
            var t = Call(cs);
            t.ContinueWith(e =>
            {
                // A failed call shows up as a null array, with the cause visible only through
                // _LastError, rather than as a faulted task.
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProcessError;
                    tcs.TrySetResult(null);
                    return;
                }
                var b = unpack(e.Result);
                JobQueueInfo[] arr;
                // Only the runtime type of ObjectType reaches ToArray, so passing an instance of a
                // derived class makes the elements that type. The argument's own field values are
                // never used.
                if (b != null)
                    arr = (JobQueueInfo[])StreamingManager.ToArray(ObjectType.GetType(), b, 88, CompanyId);
                else
                    arr = null;
                tcs.TrySetResult(arr);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// returns the jobs in a job queue
        /// </summary>
        public Task<JobInfo[]> GetJobQueueInfo(JobInfo ObjectType, string Name)
        {
            // Replies are handled as in the overload above, but the request carries the queue
            // name, so only that queue's jobs come back.
            var cs = InitCall(JobInfoGuid);
            cs.WriteStream.writeString(Name);

            var tcs = new TaskCompletionSource<JobInfo[]>();
            var t = Call(cs);
            t.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProcessError;
                    tcs.TrySetResult(null);
                    return;
                }
                var b = unpack(e.Result);
                JobInfo[] arr;
                if (b != null)
                    arr = (JobInfo[])StreamingManager.ToArray(ObjectType.GetType(), b, 88, CompanyId);
                else
                    arr = null;
                tcs.TrySetResult(arr);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }


        /// <summary>
        /// Sets the Hold-state on a job in the queue
        /// </summary>
        public Task<ErrorCodes> SetHoldState(string JobQueue, int JobId, byte State)
        {
            var cs = InitCall(JobStateGuid);
            var cw = cs.WriteStream;
            cw.writeString(JobQueue);
            // Arguments go in the order queue name, job id, state byte. The state byte is passed
            // through unchanged.
            StreamingManager.writeNum(JobId, cw);
            cw.write(State);
            return CallErrorCode(cs);
        }

        /// <summary>
        /// This will force a job which is queue to run directly.
        /// </summary>
        public Task<ErrorCodes> ForceRun(int JobId)
        {
            // Only the job id is sent, with no queue name.
            var cs = InitCall(qJobForceRun);
            StreamingManager.writeNum(JobId, cs.WriteStream);
            return CallErrorCode(cs);
        }

        public Task<UserReport[]> GetReports(int uid)
        {
            // The reply is always deserialized as UserReport, whatever type the caller later
            // expects.
            var cs = InitCall(getGuid);
            StreamingManager.writeNum(uid, cs.WriteStream);

            var tcs = new TaskCompletionSource<UserReport[]>();
            var t = Call(cs);
            t.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProcessError;
                    tcs.TrySetResult(null);
                    return;
                }
                var b = unpack(e.Result);
                UserReport[] reports;
                if (b != null)
                    reports = (UserReport[])StreamingManager.ToArray(typeof(UserReport), b, 88, CompanyId);
                else
                    reports = null;
                tcs.TrySetResult(reports);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }


        /// <summary>
        /// Save reports saves only one report at a time.
        /// </summary>
        public void SaveReport(UserReport rep)
        {
            var cs = InitCall(postGuid);
            cs.WriteStream.ToStream(rep);
            // CallVoid's outcome is not returned, so callers of SaveReport get neither a task to
            // await nor an error code.
            CallVoid(cs);
        }

    }
}

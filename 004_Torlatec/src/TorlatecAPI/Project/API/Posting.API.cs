/*
 * Sends project-journal posting, simulation, deletion, invoice-base and work-in-progress requests
 * to the server. Methods that take a journal or employee first call CheckCompany on it. Each then
 * starts a request with InitCall and a static GUID and writes its arguments in the order the
 * receiver reads them. The posting and checking variants share CallPost, which turns the reply
 * into a PostingResult, while the other calls return an ErrorCodes or a deserialized
 * ProjectTransSum array. DeletePostedJournal also updates the passed journal object in memory
 * after a successful delete.
 */
#pragma warning disable CS0219
#pragma warning disable CS0501
#pragma warning disable CS1591
#pragma warning disable CS1998

using Torlatec.Common;
using Torlatec.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.API.GeneralLedger;

namespace TorlatecAPI.Project.API
{
    public class PostingAPI : BaseAPI
    {
        private static Guid postGuid = new Guid(1826177417, 7217, 19211, 142, 2, 170, 15, 236, 96, 188, 196);
        private static Guid PosguidPrJnlLine = new Guid(1233321335, 27373, 17531, 184, 70, 183, 55, 238, 186, 70, 23);
        private static Guid prGuidGenInvoice = new Guid(2016811378, 7047, 16399, 175, 78, 188, 77, 143, 116, 95, 50);
        private static Guid DeleteGuid = new Guid(1438990429, 21917, 20226, 175, 127, 62, 74, 36, 110, 56, 84);
        private static Guid EmployeeSetDatesGuid = new Guid(1766852758, 27767, 19212, 151, 56, 42, 80, 238, 40, 130, 224);
        private static Guid PostWIPGuid = new Guid(1461668259, 17372, 18579, 182, 188, 101, 58, 173, 24, 213, 54);

        public PostingAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity)
        {
        }

        public PostingAPI(BaseAPI api) : base(api)
        {
        }
        /// <summary>
        /// Checks the Journal - see PostDailyJournal
        /// </summary>
        public Task<PostingResult> CheckJournal(PrJournal Journal, DateTime Date, bool Simulation, GLTrans TypeForSimulation, int LinesToPost)
        {
            CheckCompany(Journal);
            var cs = InitCall(postGuid);
            StreamingManager.writeNum(Journal.RowId, cs);

            // A journal whose date function is Today always posts with the current time, and date
            // function None sends DateTime.MinValue. For any other function the caller's date is
            // used.
            if (Journal._DateFunction == GLJournalDate.Today)
                Date = DateTime.Now;
            else if (Journal._DateFunction == GLJournalDate.None)
                Date = DateTime.MinValue;
            cs.writeSmallDate(Date);
            cs.writeByte(0); // no group
            cs.writeByte(0); // dimtype
            // Simulation is sent as a flag, and TypeForSimulation is handed on to CallPost for
            // reading the reply.
            cs.write(Simulation);
            cs.writeNum(LinesToPost);
            cs.writeByte(0); // no comment
            return CallPost(cs, TypeForSimulation);
        }

        /// <summary>
        /// Posting Daily Journal
        /// </summary>
        public Task<PostingResult> PostDailyJournal(PrJournal Journal, DateTime Date, string Comment, int LinesToPost)
        {
            CheckCompany(Journal);
            var cs = InitCall(postGuid);
            StreamingManager.writeNum(Journal.RowId, cs);

            // Today always uses the current time. A Fixed journal uses the caller's date unless it
            // is DateTime.MinValue, in which case the current time is used. For example, a Fixed
            // journal called with MinValue posts with Now, while a None journal keeps the caller's
            // date here, unlike in CheckJournal.
            if ((Journal._DateFunction == GLJournalDate.Today) ||
                (Journal._DateFunction == GLJournalDate.Fixed && Date == DateTime.MinValue))
                Date = DateTime.Now;
            cs.writeSmallDate(Date);
            cs.writeString(Comment);
            cs.writeByte((byte)PostingJournalType.Daily);
            cs.writeByte(0); // no dimtype
            cs.writeNum(LinesToPost);
            cs.writeByte(0); // no comment
            // No simulation type is passed, so the reply reader's type stays null in CallPost.
            return CallPost(cs, null);
        }


        /// <summary>
        /// Posting Employee Journal
        /// See example PostingJournalType.Employee
        /// </summary>
        public Task<PostingResult> PostEmpJournal(Employee Emp, IEnumerable<PrJournalLine> Lines, DateTime Date, string Comment, bool Simulation, GLTrans TypeForSimulation)
        {
            CheckCompany(Emp);
            var cs = InitCall(postGuid);
            StreamingManager.writeNum(Emp.RowId, cs);
            cs.writeSmallDate(Date);
            cs.writeString(Comment);
            cs.writeByte((byte)PostingJournalType.Employee);
            cs.write(Simulation);
            cs.writeByte(0); // dimtype
            // The lines themselves are serialized into the request after the header fields.
            cs.ToStream(Lines);
            return CallPost(cs, TypeForSimulation);
        }

        /// <summary>
        /// This is the shared completion for the posting requests. A faulted call faults the
        /// returned task after setting _LastError. An empty unpacked reply yields a PostingResult
        /// whose Err is _LastError. Otherwise the reply is deserialized into a new PostingResult.
        /// </summary>
        Task<PostingResult> CallPost(StreamingManagerReuse cs, GLTrans TypeForSimulation)
        {
            var tcs = new TaskCompletionSource<PostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            var res = Call(cs);
            res.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProcessError;
                    tcs.TrySetException(e.Exception);
                    return;
                }
                var post = new PostingResult();
                var data = unpack(e.Result);
                if (data != null)
                {
                    var cs = StreamingManagerReuse.Create(data, CompanyId);
                    // The runtime type of TypeForSimulation, or null when none was given, is set
                    // on the reader before ToObject runs.
                    cs.type = TypeForSimulation?.GetType();
                    cs.ToObject(post);
                    // The reader obtained from StreamingManagerReuse.Create is released once post
                    // is filled and is not touched afterwards.
                    cs.Release();
                }
                else
                    post.Err = _LastError;
                tcs.TrySetResult(post);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// delete Posting Journal Lines
        /// </summary>
        public Task<ErrorCodes> DeleteJournalLines(PrJournal Journal)
        {
            CheckCompany(Journal);
            var cs = InitCall(PosguidPrJnlLine);
            // Only the journal's _Journal value is sent to select the lines to delete.
            cs.write(Journal._Journal);
            return CallErrorCode(cs);
        }

        /// <summary>
        /// Returns the project transactions of a project in a period
        /// </summary>
        public Task<ProjectTransSum[]> GenerateInvoiceBase(ProjectTransSum RecordType, string ProjectNumber, DateTime From, DateTime To)
        {
            var cs = InitCall(prGuidGenInvoice);
            cs.writeString(ProjectNumber);
            cs.writeSmallDate(From);
            cs.writeSmallDate(To);

            var tcs = new TaskCompletionSource<ProjectTransSum[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var t = Call(cs);
            t.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProcessError;
                    tcs.TrySetException(e.Exception);
                    return;
                }
                // UnpackCompression turns the reply into the array, using RecordType to choose the
                // element type.
                var arr = (ProjectTransSum[])UnpackCompression(RecordType, e.Result);
                tcs.TrySetResult(arr);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Deletes a projekt journal which has been posted
        /// </summary>
        public Task<ErrorCodes> DeletePostedJournal(PrJournalPosted JournalPosted, string Comment)
        {
            CheckCompany(JournalPosted);
            var cs = InitCall(DeleteGuid);
            cs.writeNum(JournalPosted.RowId);
            cs.write(Comment);
            var ret = CallErrorCode(cs);
            ret.ContinueWith(e =>
            {
                // Only a successful delete updates the in-memory object; faults and other error
                // codes leave it unchanged.
                if (e.IsFaulted || e.Result != ErrorCodes.Succes)
                    return;

                // The deleter fields come from the current session user, and _Deleted is set to
                // the client's UTC time, not a server time.
                var user = session.User;
                JournalPosted._DeletedBy = user._Name;
                JournalPosted._DeletedByUser = user.Uid;
                JournalPosted._Comment = Comment;
                JournalPosted._Deleted = DateTime.UtcNow;
            }, TaskContinuationOptions.None);
            // The call's own task is returned, not the continuation, so awaiting it does not wait
            // for the field updates above.
            return ret;

        }

        /// <summary>
        /// Sets the close date and the approve date of an employee
        /// </summary>
        public Task<ErrorCodes> EmployeeSetDates(string Employee, DateTime CloseDate, DateTime ApproveDate)
        {
            var cs = InitCall(EmployeeSetDatesGuid);
            // The two dates come before the employee in the request.
            cs.writeSmallDate(CloseDate);
            cs.writeSmallDate(ApproveDate);
            cs.writeString(Employee);
            return CallErrorCode(cs);
        }

        /// <summary>
        /// Posting work in progress for the given project transactions
        /// </summary>
        public Task<PostingResult> PostWIP(IEnumerable<ProjectTrans> lines, bool AddWIP, string NumberSerie, string TransType, DateTime PostingDate, string Comment, bool Simulate, GLTrans TypeForSimulation)
        {
            var cs = InitCall(PostWIPGuid);
            // The value 1 marks a simulation and 2 adds WIP. For example, Simulate true with
            // AddWIP true sends 3, and AddWIP alone sends 2.
            int flags = Simulate ? 1 : 0;
            if (AddWIP)
                flags |= 2;
            cs.writeByte((byte)flags);
            cs.writeSmallDate(PostingDate);
            cs.write(TransType);
            cs.write(NumberSerie);
            cs.write(Comment);
            // Each line writes its number and date, then its project only when it differs from the
            // previous line's, else a zero byte. Lines for projects A, A, B send A, 0, B. Because
            // lastProject starts as null, a first line with a null project writes the zero byte.
            string lastProject = null;
            foreach (var line in lines)
            {
                cs.writeNum(line._LineNumber);
                cs.writeSmallDate(line._Date);
                if (line._Project != lastProject)
                {
                    lastProject = line._Project;
                    cs.write(lastProject);
                }
                else
                    cs.writeByte(0); // same project
            }
            // A trailing zero byte marks the end of the line list for the receiver.
            cs.writeByte(0); // end of lines
            return CallPost(cs, TypeForSimulation);
        }

    }

}

/*
 * Client-side wrappers for inventory posting operations: posting journals, deleting journal lines,
 * restating cost, recalculating storage and serial/batch data, and deleting posted journals. Most
 * calls build a request with InitCall, write arguments in a fixed order and return CallErrorCode's
 * task. Journal posting instead completes its own task with a PostingResult read from the server
 * reply. Deleting a posted journal also stamps deletion details onto the passed object once the
 * call succeeds.
 */
using Torlatec.API.Service;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.API.GeneralLedger;
using System;
using System.Collections.Generic;
using Torlatec.Common.User;
using Torlatec.Common.Utility;

namespace Torlatec.API.Inventory
{
    public class PostingAPI : Torlatec.API.Service.BaseAPI
    {
        public PostingAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity) { }
        public PostingAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Posts the stored journal lines, passing no explicit lines and forwarding LinesToPost
        /// unchanged.
        /// </summary>
        public Task<PostingResult> PostJournal(InvJournal Journal,
            DateTime Date,
            string Text,
            string TransType,
            string Comment,
            int FixedVoucher,
            bool Simulation,
            GLTrans TypeForSimulation,
            int LinesToPost)
        {
            return _PostJournal(Journal, null, Date, Text, TransType, Comment, FixedVoucher, Simulation, TypeForSimulation, LinesToPost);
        }

        /// <summary>
        /// Posts the given lines, sending 0 as LinesToPost.
        /// </summary>
        public Task<PostingResult> PostJournal(InvJournal Journal, IEnumerable<InvJournalLine> Lines,
            DateTime Date,
            string Text,
            string TransType,
            string Comment,
            int FixedVoucher,
            bool Simulation,
            GLTrans TypeForSimulation)
        {
            return _PostJournal(Journal, Lines, Date, Text, TransType, Comment, FixedVoucher, Simulation, TypeForSimulation, 0);
        }

        private Task<PostingResult> _PostJournal(InvJournal Journal, IEnumerable<InvJournalLine> Lines,
            DateTime Date,
            string Text,
            string TransType,
            string Comment,
            int FixedVoucher,
            bool Simulation,
            GLTrans TypeForSimulation,
            int LinesToPost)
        {
            CheckCompany(Journal);
            var reUse = InitCall(MethodId.PostingAPI_PostJournal);
            // An unset date (DateTime.MinValue) is replaced by the local current time before it is
            // written.
            if (Date == DateTime.MinValue)
                Date = DateTime.Now;
            Streaming.writeSmallDate(Date, reUse);
            reUse.write(Simulation);
            Streaming.writeString(TransType, reUse);

            Streaming.writeString(Text, reUse);
            Streaming.writeString(Comment, reUse);
            reUse.writeNum(FixedVoucher);
            reUse.writeNum(Journal.RowId);
            // Explicit lines are written as a true flag followed by the streamed lines; with no
            // lines, a single zero byte stands in for the flag.
            if (Lines != null)
            {
                reUse.write(true);
                reUse.ToStream(Lines, false);
            }
            else
                reUse.writeByte0();
            reUse.writeNum(LinesToPost);

            // Continuations run asynchronously, so code awaiting the returned task does not resume
            // inline on the thread that completes it.
            var tcs = new TaskCompletionSource<PostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(reUse).ContinueWith((t) =>
            {
                // A failed transport call records UnexpectedErrorFromServer in _LastError and
                // faults the returned task with the original exception.
                if (t.IsFaulted)
                {
                    _LastError = ErrorCodes.UnexpectedErrorFromServer;
                    tcs.TrySetException(t.Exception);
                    return;
                }

                var rv = new PostingResult();
                var res = unpack(t.Result);
                // A reply is deserialised into the PostingResult, with the runtime type of
                // TypeForSimulation (null if none was given) set on the stream first. With no
                // reply, Err takes whatever _LastError holds.
                if (res != null)
                {
                    var stream = StreamingManagerReuse.Create(res, CompanyId);
                    stream.type = TypeForSimulation?.GetType();
                    stream.ToObject(rv);
                    stream.Release();
                }
                else
                    rv.Err = _LastError;
                tcs.TrySetResult(rv);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        public Task<ErrorCodes> DeleteJournalLines(InvJournal Journal)
        {
            CheckCompany(Journal);
            var r = InitCall(MethodId.PostingAPI_DeleteJournalLines);
            r.writeNum(Journal.RowId);
            return CallErrorCode(r);
        }

        /// <summary>
        /// Sends the request with no parameters after the method id.
        /// </summary>
        public Task<ErrorCodes> RestateCost()
        {
            var c = InitCall(MethodId.PostingAPI_ReStateCost);
            return CallErrorCode(c);
        }

        /// <summary>
        /// Create Physical-Inventory Correction (Restate Cost)
        /// </summary>
        /// <param name="NumberSerie">Number Series</param>
        /// <param name="PostingDate">Transaction date</param>
        /// <param name="Comment">Comment</param>
        /// <param name="AllInJournal">If only lines from current journal is corrected</param>
        /// <param name="NoCorrectionsBefore">Only transaction after or equal this date is corrected</param>
        public Task<ErrorCodes> RestateCost(string NumberSerie, DateTime PostingDate, string Comment, bool AllInJournal, DateTime NoCorrectionsBefore)
        {
            var c = InitCall(MethodId.PostingAPI_ReStateCost);
            // The leading true separates this parameterised form from the parameterless
            // RestateCost, which sends the same method id with nothing after it.
            c.write(true);
            c.write(AllInJournal);
            Streaming.writeSmallDate(PostingDate, c);
            Streaming.writeString(NumberSerie, c);
            Streaming.writeString(Comment, c);
            Streaming.writeSmallDate(NoCorrectionsBefore, c);

            return CallErrorCode(c);
        }

        public Task<ErrorCodes> RecalcStorage(bool RunAtNight = false)
        {
            var r = InitCall(MethodId.PostingAPI_RecalcStorage);
            r.write(RunAtNight);
            return CallErrorCode(r);
        }

        public Task<ErrorCodes> RecalcSeriaBatch()
        {
            var r = InitCall(MethodId.PostingAPI_RecalcSeriaBatch);
            return CallErrorCode(r);
        }

        public Task<ErrorCodes> DeletePostedJournal(InvJournalPosted JournalPosted, string Comment)
        {
            CheckCompany(JournalPosted);
            var c = InitCall(MethodId.PostingAPI_DeletePostedJournal);
            c.writeNum(JournalPosted.RowId);
            c.write(Comment);

            var result = CallErrorCode(c);
            // On success, the local JournalPosted gets the current session user, the comment and
            // the UTC time. The returned task is the original result, not this continuation, so
            // these fields may still be unset when a caller's await resumes.
            result.ContinueWith((t) =>
            {
                if (!t.IsFaulted && t.Result == ErrorCodes.Succes)
                {
                    var User = session.User;
                    JournalPosted._DeletedBy = User._Name;
                    JournalPosted._DeletedByUser = User.Uid;
                    JournalPosted._Comment = Comment;
                    JournalPosted._Deleted = DateTime.UtcNow;
                }
            }, TaskContinuationOptions.None);

            return result;
        }
    }
}

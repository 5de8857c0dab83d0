/*
 * Sends project invoicing requests to the server as streamed calls, each identified by its own
 * fixed Guid. Most methods write their arguments in a fixed order, start the call, and finish a
 * TaskCompletionSource from a continuation that unpacks the reply. The reply becomes an
 * InvoicePostingResult, fills the caller's DCOrder in place, or becomes a ProjectTrans array. Type
 * instances passed in by the caller decide which concrete classes the reply is read into. A
 * faulted call sets _LastError to UnknownError, and several methods pass the pending task and
 * their arguments to callEvent when hasEventHandler is set.
 */
using System;
using System.Collections.Generic;
using Torlatec.API.Service;
using Torlatec.Common;
using System.Threading.Tasks;
using Torlatec.API.DebtorCreditor;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.Project
{
    public class InvoiceAPI : BaseAPI
    {
        /// <summary>
        /// PostInvoice uses this Guid. Each read builds a new Guid, but the value never changes.
        /// </summary>
        public static Guid UpdateInvoiceGuid { get { return new Guid("29832b52-583c-4c96-9a29-f29c9188fad9"); } }

        override public byte Version { get { return 2; } }

        public InvoiceAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity)
        {
        }

        public InvoiceAPI(BaseAPI api) : base(api)
        {
        }

        /// <summary>
        /// Only the runtime types of InvoiceType and InvTransType are used, to choose the classes
        /// the reply is read into. Null falls back to DebtorInvoice and InvTrans. A faulted call
        /// faults the returned task with the call's AggregateException.
        /// </summary>
        public Task<InvoicePostingResult> PostOnAccountInvoice(string ProjectNumber, string InvoiceCategory, DateTime Date,
            bool Simulate, DCInvoice InvoiceType, InvTrans InvTransType, bool SendEmail = false, string Emails = null, bool OnlyToThisEmail = false)
        {

            var cs = InitCall(new Guid("7e7ec450-06eb-4668-b577-ec76a1de3e4f"));

            // The write order here (date, simulate flag, project, category, e-mail settings)
            // differs from the parameter order, and it must stay in step with how the request is
            // read.
            Streaming.writeSmallDate(Date, cs);
            cs.write(Simulate);
            Streaming.writeString(ProjectNumber, cs);
            Streaming.writeString(InvoiceCategory, cs);

            cs.write(SendEmail);
            Streaming.writeString(Emails, cs);
            cs.write(OnlyToThisEmail);

            // RunContinuationsAsynchronously keeps code awaiting the returned task from running
            // inline inside this continuation when TrySetResult is called.
            var lst = new TaskCompletionSource<InvoicePostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    lst.TrySetException(e.Exception);
                    return;
                }

                InvoicePostingResult info = new InvoicePostingResult();

                // When unpack returns null, the task still completes normally, with _LastError
                // copied into ledgerRes.Err instead of an exception.
                var b = unpack(e.Result);
                if (b != null)
                {
                    var unknownTable = StreamingManagerReuse.Create(b, CompanyId);
                    var invtypes = new InvoiceTypes();
                    invtypes.InvTransType = InvTransType != null ? InvTransType.GetType() : typeof(InvTrans);
                    invtypes.DCInvoiceType = InvoiceType != null ? InvoiceType.GetType() : typeof(DebtorInvoice);
                    // clientParm hands the concrete types to ToObject, so invoice and transaction
                    // rows are built as those subclasses.
                    unknownTable.clientParm = invtypes;
                    unknownTable.ToObject(info);
                    // Release is called only after ToObject has filled info, since the reused
                    // streaming manager must not be read after release.
                    unknownTable.Release();
                }
                else
                    info.ledgerRes.Err = _LastError;

                lst.TrySetResult(info);
            }, TaskContinuationOptions.None);

            return lst.Task;
        }

        /// <summary>
        /// Writes the project RowId, then for each line its number, its date, and its project. The
        /// project is written only when it differs from the previous line's, and a zero byte is
        /// written otherwise. For lines on projects A, A, B the project fields are "A", 0, "B".
        /// </summary>
        public Task<ErrorCodes> MarkAsInvoiced(Torlatec.DataModel.Project project, IEnumerable<ProjectTrans> lines)
        {
            CheckCompany(project);
            var cs = InitCall(new Guid("637429ad-5aa3-456e-bc07-053c02a070fa"));
            cs.writeNum(project.RowId);
            string lastProject = null;

            foreach (var line in lines)
            {
                cs.writeNum(line._LineNumber);
                Streaming.writeSmallDate(line._Date, cs);
                if (line._Project != lastProject)
                {
                    lastProject = line._Project;
                    cs.write(lastProject);
                }
                else
                    cs.writeByte0();
            }
            // A trailing zero byte follows the last line and closes the list. It is also the only
            // entry written when lines is empty.
            cs.writeByte0();
            return CallErrorCode(cs);
        }


        /// <summary>
        /// Posts or simulates an invoice for the given lines and period, with options for e-mail,
        /// layout and attached documents. The reply is read either as invoice data or as GL
        /// transactions, depending on ShowInvoice.
        /// </summary>
        public Task<InvoicePostingResult> PostInvoice(Torlatec.DataModel.Project project, IEnumerable<ProjectTrans> lines, DateTime Date, bool Simulate, 
            DateTime FromDate, DateTime ToDate, string InvoiceCategory, DCInvoice InvoiceType, InvTrans InvTransType, bool SendEmail, bool ShowInvoice, CompanyLayoutType DocumentType, 
            string Emails, bool OnlyToThisEmail, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents)
        {
            CheckCompany(project);
            var cs = InitCall(UpdateInvoiceGuid);

            // ShowOption packs the flags as bits: 1 for simulate, 2 when the invoice is not shown,
            // then 8 if simulating with a GLTransType, else 4. So Simulate with ShowInvoice false
            // and a GLTransType gives 1|2|8 = 11, and a live post with ShowInvoice false gives 2|4
            // = 6.
            int ShowOption = Simulate ? 1 : 0;
            if (!ShowInvoice)
            {
                ShowOption |= 2;
                if (Simulate && GLTransType != null)
                    ShowOption |= 8;
                else
                    ShowOption |= 4;
            }
            // When simulating, no documents are attached to the request.
            if (Simulate)
                Documents = null;

            Streaming.writeSmallDate(FromDate, cs);
            Streaming.writeSmallDate(ToDate, cs);
            Streaming.writeString(project._Number, cs);
            Streaming.writeString(InvoiceCategory, cs);
            Streaming.writeSmallDate(Date, cs);
            cs.write((byte)ShowOption);

            // Optional sections are written as a true flag followed by the data, or as one zero
            // byte when they are absent.
            if (lines != null)
            {
                cs.write(true);
                cs.ToStream(lines);
            }
            else
                cs.writeByte0();

            cs.write(SendEmail);
            cs.write((byte)DocumentType);

            // When Emails is null, OnlyToThisEmail is not written at all, and a single zero byte
            // takes the place of both.
            if (Emails != null)
            {
                Streaming.writeString(Emails, cs);
                cs.write(OnlyToThisEmail);
            }
            else
                cs.writeByte0();

            if (Documents != null)
            {
                cs.write(true);
                cs.ToStream(Documents);
            }
            else
                cs.writeByte0();

            var lst = new TaskCompletionSource<InvoicePostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                InvoicePostingResult info = new InvoicePostingResult();

                // Unlike PostOnAccountInvoice, a faulted call here does not fault the task. It
                // completes with a result whose ledgerRes.Err is UnknownError.
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    info.ledgerRes.Err = ErrorCodes.UnknownError;
                }
                else 
                {
                    var b = unpack(e.Result);
                    if (b != null)
                    {
                        var unknownTable = StreamingManagerReuse.Create(b, CompanyId);
                        // Bit 2 clear means ShowInvoice was true, so the reply is read with the
                        // invoice types. Otherwise it is read with GLTransType's runtime type,
                        // which is null if no GLTransType was given.
                        if ((ShowOption & 2) == 0)
                        {
                            var invtypes = new InvoiceTypes();
                            invtypes.InvTransType = InvTransType != null ? InvTransType.GetType() : typeof(InvTrans);
                            invtypes.DCInvoiceType = InvoiceType != null ? InvoiceType.GetType() : typeof(DebtorInvoice);
                            unknownTable.clientParm = invtypes;
                        }
                        else
                            unknownTable.type = GLTransType?.GetType();
                        unknownTable.ToObject(info);
                        unknownTable.Release();
                    }
                    else
                        info.ledgerRes.Err = _LastError;
                }

                lst.TrySetResult(info);
            }, TaskContinuationOptions.None);

            // The event fires right after the call starts, with the still-pending task. Handlers
            // may therefore see the task before it completes.
            if (hasEventHandler) callEvent( lst.Task, new object[] { project, lines, Date, Simulate, SendEmail, ShowInvoice, DocumentType, Emails, OnlyToThisEmail});

            return lst.Task;
        }

  
        /// <summary>
        /// Forwards with null Task and WorkSpace.
        /// </summary>
        public Task<ErrorCodes> CreateOrderFromProject(DCOrder Order, string Project, string InvoiceCategory, DateTime InvoiceDate, DateTime FromDate, DateTime ToDate)
        {
            return CreateOrderFromProject(Order, Project, InvoiceCategory, InvoiceDate, FromDate, ToDate, null, null);
        }

        /// <summary>
        /// Forwards with a null WorkSpace.
        /// </summary>
        public Task<ErrorCodes> CreateOrderFromProject(DCOrder Order, string Project, string InvoiceCategory, DateTime InvoiceDate, DateTime FromDate, DateTime ToDate,
                                                       string Task)
        {
            return CreateOrderFromProject(Order, Project, InvoiceCategory, InvoiceDate, FromDate, ToDate, Task, null);
        }

        /// <summary>
        /// Builds an order from the project's transactions in the date range and streams the
        /// server's reply into the caller's Order object in place.
        /// </summary>
        public Task<ErrorCodes> CreateOrderFromProject(DCOrder Order, string Project, string InvoiceCategory, DateTime InvoiceDate, DateTime FromDate, DateTime ToDate,
                                                       string Task, string WorkSpace)
        {
            var cs = InitCall(new Guid("1a9df930-1b34-4cbf-a4a6-cedc4b72fde8"));

            Streaming.writeSmallDate(FromDate, cs);
            Streaming.writeSmallDate(ToDate, cs);
            cs.write(Project);
            cs.write(InvoiceCategory);
            Streaming.writeSmallDate(InvoiceDate, cs);

            // Four fixed zero bytes fill the request positions between InvoiceDate and Task, and
            // the layout expects them there.
            cs.writeByte0();
            cs.writeByte0();
            cs.writeByte0();
            cs.writeByte0();
            cs.write(Task);
            cs.write(WorkSpace);


            var lst = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);

            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    lst.TrySetResult(ErrorCodes.UnknownError);
                    return;
                }

                var b = unpack(e.Result);
                ErrorCodes err;
                if (b != null)
                {
                    // Success is reported only when a reply was unpacked into Order. A null unpack
                    // result returns _LastError instead.
                    var unknownTable = StreamingManagerReuse.Create(CompanyId, 0, b);
                    unknownTable.ToObject(Order);
                    unknownTable.Release();
                    err = ErrorCodes.Succes;
                }
                else
                    err = _LastError;

                lst.TrySetResult(err);
            }, TaskContinuationOptions.None);

            if (hasEventHandler) callEvent(lst.Task, new object[] { Order, Project, InvoiceCategory, InvoiceDate, FromDate, ToDate, Task, WorkSpace });

            return lst.Task;


        }

        /// <summary>
        /// Forwards with null AdjustmentCategory and Employee.
        /// </summary>
        public Task<InvoicePostingResult> CreateZeroInvoice(string Project, string InvoiceCategory, DateTime InvoiceDate, DateTime ToDate, bool Simulate, GLTrans GLTransType = null)
        {
            return CreateZeroInvoice(Project, InvoiceCategory, null, null, InvoiceDate, ToDate, Simulate, GLTransType);
        }

        /// <summary>
        /// Requests a zero invoice up to ToDate, either posted or simulated, and reads the reply
        /// with GLTransType's runtime type.
        /// </summary>
        public Task<InvoicePostingResult> CreateZeroInvoice(string Project, string InvoiceCategory, string AdjustmentCategory, string Employee, DateTime InvoiceDate,
                                                            DateTime ToDate, bool Simulate, GLTrans GLTransType)
        {
            var cs = InitCall(new Guid("2ddd13a9-231b-4cb4-94e5-30a4144b135b"));

            // The from date is always DateTime.MinValue, so only ToDate limits the period.
            Streaming.writeSmallDate(DateTime.MinValue, cs);
            Streaming.writeSmallDate(ToDate, cs);
            cs.write(Project);
            cs.write(InvoiceCategory);
            Streaming.writeSmallDate(InvoiceDate, cs);

            // A constant true flag always precedes the simulate flag in this request.
            cs.write(true);
            cs.write(Simulate);
            cs.write(AdjustmentCategory);
            cs.write(Employee);

            cs.writeByte0();

            var lst = new TaskCompletionSource<InvoicePostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                InvoicePostingResult info = new InvoicePostingResult();

                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    info.ledgerRes.Err = ErrorCodes.UnknownError;
                }
                else
                {
                    var b = unpack(e.Result);
                    if (b != null)
                    {
                        var unknownTable = StreamingManagerReuse.Create(CompanyId, 0, b);
                        unknownTable.type = GLTransType?.GetType();
                        unknownTable.ToObject(info);
                        unknownTable.Release();
                    }
                    else
                        info.ledgerRes.Err = _LastError;
                }

                lst.TrySetResult(info);
            }, TaskContinuationOptions.None);

            // Handlers receive neither AdjustmentCategory, Employee nor GLTransType.
            if (hasEventHandler) callEvent(lst.Task, new object[] { Project, InvoiceCategory, InvoiceDate, ToDate, Simulate });

            return lst.Task;
        }


        /// <summary>
        /// Writes only the lines whose _SendToOrder equals OrderNumber, using the same project run
        /// encoding as MarkAsInvoiced. lastProj starts as null on each call, so the first matching
        /// line carries its project. A null list writes only the closing zero byte.
        /// </summary>
        static void writeTrans(StreamingManager cs, IEnumerable<ProjectTrans> lst, int OrderNumber)
        {
            if (lst != null)
            {
                string lastProj = null;
                foreach (var line in lst)
                {
                    if (line._SendToOrder == OrderNumber)
                    {
                        cs.writeNum(line._LineNumber);
                        Streaming.writeSmallDate(line._Date, cs);
                        if (line._Project != lastProj)
                        {
                            lastProj = line._Project;
                            cs.write(lastProj);
                        }
                        else
                            cs.writeByte0();
                    }
                }
            }
            cs.writeByte0();
        }

        public Task<ErrorCodes> RegenerateOrderFromProject(DCOrder Order, IEnumerable<ProjectTrans> ExcludedTrans, IEnumerable<ProjectTrans> IncludedTrans)
        {
            CheckCompany(Order);
            var cs = InitCall(new Guid("0f95395c-52af-435b-9312-d4b6766523e3"));

            cs.writeNum(Order.RowId);
            cs.writeByte(Order.__DCType());

            // The excluded lines are filtered to those whose _SendToOrder matches this order's
            // number. The included lines are filtered to those whose _SendToOrder is 0.
            writeTrans(cs, ExcludedTrans, Order._OrderNumber);
            writeTrans(cs, IncludedTrans, 0);

            var lst = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);

            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    lst.TrySetResult(ErrorCodes.UnknownError);
                    return;
                }

                var b = unpack(e.Result);
                ErrorCodes err;
                if (b != null)
                {
                    var unknownTable = StreamingManagerReuse.Create(CompanyId, 0, b);
                    unknownTable.ToObject(Order);
                    unknownTable.Release();
                    err = ErrorCodes.Succes;
                }
                else
                    err = _LastError;

                lst.TrySetResult(err);
            }, TaskContinuationOptions.None);

            // Handlers receive only Order and ExcludedTrans, not IncludedTrans.
            if (hasEventHandler) callEvent(lst.Task, new object[] { Order, ExcludedTrans });

            return lst.Task;
        }

        /// <summary>
        /// Asks for the project transactions in the date range that match the order's project,
        /// task, workspace and DC type. SelectType tells UnpackCompression which row type to build,
        /// and the result is cast to a ProjectTrans array.
        /// </summary>
        public Task<Torlatec.DataModel.ProjectTrans[]> GetTransNotOnOrder(DCOrder Order, DateTime FromDate, DateTime ToDate, Torlatec.DataModel.ProjectTrans SelectType)
        {
            CheckCompany(Order);

            var cs = InitCall(new Guid("685d20b2-1c1d-4852-a7fe-9a7b2e8f7d2a"));

            Streaming.writeSmallDate(FromDate, cs);
            Streaming.writeSmallDate(ToDate, cs);
            cs.write(Order._Project);
            cs.write(Order._Task);
            cs.write(Order._WorkSpace);
            cs.writeByte(Order.__DCType());

            var lst = new TaskCompletionSource<Torlatec.DataModel.ProjectTrans[]>(TaskCreationOptions.RunContinuationsAsynchronously);

            var t = Call(cs);
            t.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    lst.TrySetException(e.Exception);
                    return;
                }

                var arr = (Torlatec.DataModel.ProjectTrans[])UnpackCompression(SelectType, e.Result);
                lst.TrySetResult(arr);
            }, TaskContinuationOptions.None);

            if (hasEventHandler) callEvent(lst.Task, new object[] { Order, FromDate, ToDate });

            return lst.Task;
        }
    }
}

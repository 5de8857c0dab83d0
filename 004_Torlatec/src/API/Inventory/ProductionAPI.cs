/*
 * Client-side wrappers for production orders: creating production lines, reporting an order as
 * finished, creating a new order from a posted production, and deleting a posted production. Each
 * method writes its request through InitCall and sends it. When hasEventHandler is set, it passes
 * the pending task and an array of its arguments to callEvent before returning. Reporting as
 * finished returns a PostingResult read from the reply. Creating from a posted production fills
 * the caller's ToOrder object from the server response.
 */
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Common;
using Torlatec.API.GeneralLedger;
using System;

namespace Torlatec.API.Inventory
{
    public class ProductionAPI : Torlatec.API.Service.BaseAPI
    {
        public ProductionAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity) { }
        public ProductionAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Delegates with a ProductionTime of 0.
        /// </summary>
        public Task<ErrorCodes> CreateProductionLines(ProductionOrder Order, StorageRegister Storage, bool OverwriteLines = false)
        {
            return CreateProductionLines(Order, Storage, OverwriteLines, 0);
        }

        public Task<ErrorCodes> CreateProductionLines(ProductionOrder Order, StorageRegister Storage, bool OverwriteLines, int ProductionTime)
        {
            CheckCompany(Order);
            var r = InitCall(MethodId.ProductionAPI_CreateProductionLines);
            r.writeNum(Order.RowId);
            // The StorageRegister value is sent as a single byte. The order's delivery date
            // follows the overwrite flag.
            r.write((byte)Storage);
            r.write(OverwriteLines);
            Streaming.writeSmallDate(Order._DeliveryDate, r);
            r.writeNum(ProductionTime);

            var task = CallErrorCode(r);

            // Subscribers receive the still-pending task together with the call's arguments.
            if (hasEventHandler)
                callEvent(task, new Object[] { Order, Storage, OverwriteLines, ProductionTime });

            return task;
        }

        public Task<PostingResult> ReportAsFinished(ProductionOrder Order, DateTime Date, string Text, string TransType, string Comment,
            int FixedVoucher, bool Simulation, GLTrans TypeForSimulation, int LinesToPost, string NumberSerie)
        {
            CheckCompany(Order);
            var r = InitCall(MethodId.ProductionAPI_ReportAsFinished);
            r.writeNum(Order.RowId);
            // As in journal posting, DateTime.MinValue means use the local current time.
            if (Date == DateTime.MinValue)
                Date = DateTime.Now;
            Streaming.writeSmallDate(Date, r);
            r.write(Simulation);
            r.write(TransType);
            r.write(Text);
            r.write(Comment);
            r.writeNum(FixedVoucher);
            r.writeNum(LinesToPost);
            r.write(NumberSerie);

            // Continuations run asynchronously. A transport fault sets _LastError and faults the
            // task, while a missing reply completes normally with Err set from _LastError.
            var tcs = new TaskCompletionSource<PostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(r).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    _LastError = ErrorCodes.UnexpectedErrorFromServer;
                    tcs.TrySetException(t.Exception);
                    return;
                }

                var rv = new PostingResult();
                var res = unpack(t.Result);
                if (res != null)
                {
                    // The reply is read into the PostingResult, with the runtime type of
                    // TypeForSimulation set on the stream when one is given.
                    var stream = StreamingManagerReuse.Create(CompanyId, 0, res);
                    stream.type = TypeForSimulation?.GetType();
                    stream.ToObject(rv);
                    stream.Release();
                }
                else
                    rv.Err = _LastError;
                tcs.TrySetResult(rv);
            }, TaskContinuationOptions.None);

            // The event is raised before the reply arrives. The argument array does not include
            // TypeForSimulation.
            if (hasEventHandler)
                callEvent(tcs.Task, new Object[] { Order, Date, Text, TransType, Comment, FixedVoucher, Simulation, LinesToPost, NumberSerie });

            return tcs.Task;
        }

        /// <summary>
        /// The posted production is identified by item, date and line number. Only FromOrder goes
        /// through CheckCompany.
        /// </summary>
        public Task<ErrorCodes> CreateProductionFromProduction(ProductionPosted FromOrder, ProductionOrder ToOrder, double Quantity, StorageRegister Storage)
        {
            CheckCompany(FromOrder);

            var r = InitCall(MethodId.ProductionAPI_CreateProductionFromProduction);
            r.write(FromOrder._Item);
            Streaming.writeSmallDate(FromOrder._Date, r);
            r.writeNum(FromOrder._LineNumber);
            r.write((byte)Storage);
            r.write(Quantity);
            Streaming.writeSmallDate(ToOrder._DeliveryDate, r);

            // A transport fault completes the task with UnexpectedErrorFromServer instead of
            // faulting it, unlike ReportAsFinished.
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(r).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    _LastError = ErrorCodes.UnexpectedErrorFromServer;
                    tcs.TrySetResult(ErrorCodes.UnexpectedErrorFromServer);
                    return;
                }

                var result = unpack(t.Result);
                ErrorCodes r2;
                // A reply overwrites fields of the caller's ToOrder in place and yields Succes.
                // With no reply, the result is _LastError.
                if (result != null)
                {
                    var stream = StreamingManagerReuse.Create(CompanyId, 0, result);
                    stream.ToObject(ToOrder);
                    stream.Release();
                    r2 = ErrorCodes.Succes;
                }
                else
                    r2 = _LastError;
                tcs.TrySetResult(r2);
            }, TaskContinuationOptions.None);

            if (hasEventHandler)
                callEvent(tcs.Task, new Object[] { FromOrder, ToOrder, Quantity, Storage });

            return tcs.Task;
        }

        /// <summary>
        /// The posted production is identified by item, date and line number, followed by the
        /// comment.
        /// </summary>
        public Task<ErrorCodes> DeletePostedProduction(ProductionPosted Posted, string Comment)
        {
            CheckCompany(Posted);
            var r = InitCall(MethodId.ProductionAPI_DeletePostedProduction);
            r.write(Posted._Item);
            Streaming.writeSmallDate(Posted._Date, r);
            r.writeNum(Posted._LineNumber);
            r.write(Comment);
            var task = CallErrorCode(r);
            if (hasEventHandler)
                callEvent(task, new Object[] { Posted, Comment});
            return task;
        }
    }
}

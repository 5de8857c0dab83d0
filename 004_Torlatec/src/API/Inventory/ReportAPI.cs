/*
 * Sends inventory report and lookup requests for one company and turns the binary replies into
 * entity objects. Most methods open a call stream with InitCall and write their filter values in
 * the order the server reads them. They send the stream with Call, and a continuation unpacks the
 * reply through unpack or UnpackCompression and completes a TaskCompletionSource with the result.
 * A faulted request does not fault the returned task: it sets _LastError to TimeOut and completes
 * with null, so callers must test for null. The comparer classes at the end order the InvTrans
 * arrays once they arrive.
 */
using Torlatec.Common;
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.Inventory
{
    public class ReportAPI : BaseAPI
    {
        public ReportAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public ReportAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Shared worker for the six statistic queries, which differ only in the item row, account
        /// row and code byte they pass, with 0 where no item or account filter applies. The element
        /// type of the result comes from record.GetType(), so the instance passed in only selects
        /// which Statistick type the reply is built as.
        /// </summary>
        Task<Statistick[]> GetTrans(Statistick record, DateTime From, DateTime To, int ItemRow, int AccountRow, byte Code)
        {
            var strm = InitCall(new Guid("c9e295f4-c8dd-4bfe-b807-2278cb289ab4"));
            // A fixed leading byte comes before the filters, and the server reads every field by
            // position, so this write order must not change.
            strm.write((byte)1);
            Streaming.writeSmallDate(From, strm);
            Streaming.writeSmallDate(To, strm);
            strm.writeNum(ItemRow);
            strm.writeNum(AccountRow);
            strm.write(Code);
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside the
            // continuation below, on the thread that finished the request.
            var task = new TaskCompletionSource<Statistick[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var requestTask = this.Call(strm);
            requestTask.ContinueWith(requestResult =>
            {
                if (requestResult.IsFaulted)
                {
                    // Every fault, whatever its cause, is reported as TimeOut, and the exception
                    // itself is not passed on to the caller.
                    this._LastError = ErrorCodes.TimeOut;
                    task.TrySetResult(null);
                }
                else
                {
                    // When unpack yields null, the result is null rather than an empty array, so
                    // an empty reply and a failed one look the same to the caller.
                    var data = unpack(requestResult.Result);
                    Statistick[] res;
                    if (data != null)
                        res = (Statistick[])StreamingManager.ToArray(record.GetType(), data, 88, this.CompanyId);
                    else
                        res = null;
                    task.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);

            return task.Task;
        }

        public Task<Statistick[]> ItemStat(Statistick record, DateTime From, DateTime To)
        {
            // Code 2 with no item or account filter.
            return GetTrans(record, From, To, 0, 0, 2);
        }

        public Task<Statistick[]> ItemStatDate(Statistick record, DateTime From, DateTime To, InvItem Item)
        {
            CheckCompany(Item);
            // CheckCompany runs first, so an item from another company is rejected before anything
            // is sent; the item's RowId is the filter and the code is 0.
            return GetTrans(record, From, To, Item.RowId, 0, 0);
        }

        public Task<Statistick[]> ItemAccountStat(Statistick record, DateTime From, DateTime To)
        {
            // Code 3 with no item or account filter.
            return GetTrans(record, From, To, 0, 0, 3);
        }

        public Task<Statistick[]> AccountStat(Statistick record, DateTime From, DateTime To)
        {
            // Code 0 with both rows zero; this is the same code as AccountStatDate, but without an
            // account filter.
            return GetTrans(record, From, To, 0, 0, 0);
        }

        public Task<Statistick[]> AccountStat(Statistick record, DateTime From, DateTime To, Debtor Account)
        {
            CheckCompany(Account);
            // Same account filter as AccountStatDate, but with code 1 instead of 0.
            return GetTrans(record, From, To, 0, Account.RowId, 1);
        }

        public Task<Statistick[]> AccountStatDate(Statistick record, DateTime From, DateTime To, Debtor Account)
        {
            CheckCompany(Account);
            return GetTrans(record, From, To, 0, Account.RowId, 0);
        }

        /// <summary>
        /// The item range is written before the date range, the reverse of GetTrans; only strings
        /// and dates are sent, so no CheckCompany is done.
        /// </summary>
        public Task<InvTrans[]> GetInvTrans(InvTrans record, DateTime From, DateTime To, String FromItem, String ToItem)
        {
            var strm = InitCall(new Guid(1167603200, (short)9959, (short)18254, 148, 105, 146, 70, 124, 190, 135, 16));
            Streaming.writeString(FromItem, strm);
            Streaming.writeString(ToItem, strm);
            Streaming.writeSmallDate(From, strm);
            Streaming.writeSmallDate(To, strm);
            var task = new TaskCompletionSource<InvTrans[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var requestTask = this.Call(strm);
            requestTask.ContinueWith(requestResult =>
            {
                if (requestResult.IsFaulted)
                {
                    this._LastError = ErrorCodes.TimeOut;
                    task.TrySetResult(null);
                }
                else
                {
                    // UnpackCompression uses record to decide the element type, the same way
                    // GetTrans uses record.GetType().
                    var res = (InvTrans[])UnpackCompression(record, requestResult.Result);
                    if (res != null)
                        Array.Sort(res, new InvTransDateSort(){});
                    task.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return task.Task;
        }

        public Task<InvVariantDetail> GetInvVariantDetail(string EAN)
        {
            var strm = InitCall(new Guid(1928614907, (short)9016, (short)18499, 176, 203, 81, 246, 222, 223, 138, 48));
            strm.write(EAN);
            var task = new TaskCompletionSource<InvVariantDetail>(TaskCreationOptions.RunContinuationsAsynchronously);
            var requestTask = this.Call(strm);
            requestTask.ContinueWith(requestResult =>
            {
                if (requestResult.IsFaulted)
                {
                    this._LastError = ErrorCodes.TimeOut;
                    task.TrySetResult(null);
                }
                else
                {
                    var data = unpack(requestResult.Result);
                    InvVariantDetail res;
                    if (data != null)
                        res = (InvVariantDetail)StreamingManager.CreateClass(typeof(InvVariantDetail), data, 88, this.CompanyId);
                    else
                        res = null;
                    task.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return task.Task;
        }

        /// <summary>
        /// Search for Customer items and find the Torlatec item from it.
        /// </summary>
        /// <param name="Record">Order whose debtor/creditor account is used in the search</param>
        /// <param name="CustomerItem">Customer item no (not torlatec)</param>
        /// <returns>Null if no item found else an inventory item text type is returned</returns>
        public Task<InvItemText> FindItemFromCustomerItem(DCOrder Record, string CustomerItem)
        {
            var strm = InitCall(new Guid(1470341973, (short)1163, (short)19731, 153, 23, 143, 212, 60, 246, 166, 80));
            // The order's DC type goes out as one byte just before its account, so the server gets
            // both values to resolve _DCAccount.
            strm.writeByte(Record.__DCType());
            strm.write(Record._DCAccount);
            strm.write(CustomerItem);
            var task = new TaskCompletionSource<InvItemText>(TaskCreationOptions.RunContinuationsAsynchronously);
            var requestTask = this.Call(strm);
            requestTask.ContinueWith(requestResult =>
            {
                if (requestResult.IsFaulted)
                {
                    this._LastError = ErrorCodes.TimeOut;
                    task.TrySetResult(null);
                }
                else
                {
                    var data = unpack(requestResult.Result);
                    InvItemText res;
                    if (data != null)
                        res = (InvItemText)StreamingManager.CreateClass(typeof(InvItemText), data, 88, this.CompanyId);
                    else
                        res = null;
                    task.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return task.Task;
        }

        public Task<long> GetItemFromSerialNumber(string SerialNumber)
        {
            var strm = InitCall(new Guid(670323487, (short)12931, (short)18241, 28, 47, 21, 102, 237, 31, 73, 19));
            strm.write(SerialNumber);
            // CallLong returns the server's numeric answer directly, so none of the unpacking or
            // null handling of the other methods applies here.
            return base.CallLong(strm);
        }

        /// <summary>
        /// Read all transactions donne in a BOM production. Transactions are ordered by production line order.
        /// </summary>
        /// <returns>An array of inventory transactions</returns>
        public Task<InvTrans[]> GetTransInBOM(InvTrans record)
        {
            CheckCompany(record);
            var strm = InitCall(new Guid(273079296, (short)24451, (short)18759, 179, 226, 115, 142, 46, 237, 6, 79));
            // Item, date and line number together identify the production transaction, written in
            // the same order as in GetSeriaBatchInBOM and TransactionsAPI.
            Streaming.writeString(record._Item, strm);
            Streaming.writeSmallDate(record._Date, strm);
            StreamingManager.writeNum(record._LineNumber, strm);
            
            var task = new TaskCompletionSource<InvTrans[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var requestTask = this.Call(strm);
            requestTask.ContinueWith(requestResult =>
            {
                if (requestResult.IsFaulted)
                {
                    this._LastError = ErrorCodes.TimeOut;
                    task.TrySetResult(null);
                }
                else
                {
                    var res = (InvTrans[])UnpackCompression(record, requestResult.Result);
                    if (res != null)
                        Array.Sort(res, new InvTransLineSort() { });
                    task.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return task.Task;
        }

        /// <summary>
        /// Read all serie or batches used in a BOM production.
        /// </summary>
        /// <returns>An array of master/detail records</returns>
        public Task<TorlatecMasterDetail[]> GetSeriaBatchInBOM(InvTrans record, InvSerieBatch batchType)
        {
            CheckCompany(record);
            var strm = InitCall(new Guid(1549696348, (short)9402, (short)16438, 166, 233, 102, 79, 49, 116, 180, 110));
            Streaming.writeString(record._Item, strm);
            Streaming.writeSmallDate(record._Date, strm);
            StreamingManager.writeNum(record._LineNumber, strm);

            var task = new TaskCompletionSource<TorlatecMasterDetail[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var requestTask = this.Call(strm);
            requestTask.ContinueWith(requestResult =>
            {
                if (requestResult.IsFaulted)
                {
                    this._LastError = ErrorCodes.TimeOut;
                    task.TrySetResult(null);
                }
                else
                {
                    // These parameters tell UnpackCompression which types to build: the runtime
                    // type of record for masters and of batchType for children, so batchType is
                    // used only for its type.
                    var parm = new API.System.MasterDetailParm();
                    parm.MasterType = record.GetType();
                    parm.ChildType = batchType.GetType();
                    var res = (API.System.TorlatecMasterDetail[])UnpackCompression(new API.System.TorlatecMasterDetail(), requestResult.Result, parm);
                    task.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return task.Task;
        }
    }
    /// <summary>
    /// Orders series/batch records by ascending RowId, using the sign of the difference.
    /// </summary>
    public class InvSerieBatchLineSort : global::System.Collections.Generic.IComparer<InvSerieBatch>
    {
        public int Compare(InvSerieBatch x, InvSerieBatch y)
        {
            return (x.RowId - y.RowId);
        }
    }
    /// <summary>
    /// Orders transactions by ascending _LineNumber, using the sign of the difference.
    /// </summary>
    public class InvTransLineSort : global::System.Collections.Generic.IComparer<InvTrans>
    {
        public int Compare(InvTrans x, InvTrans y)
        {
            return (x._LineNumber - y._LineNumber);
        }
    }
    public class InvTransDateSort : global::System.Collections.Generic.IComparer<InvTrans>
    {
        public int Compare(InvTrans x, InvTrans y)
        {
            // Item numbers compare ignoring case under the current culture, so "a10" sorts before
            // "A2" because '1' comes before '2', and the order can vary with the thread's culture.
            var res = string.Compare(x._Item, y._Item, StringComparison.CurrentCultureIgnoreCase);
            if (res != 0)
                return res;

            // Within one item, earlier dates come first, and equal dates fall through to the line
            // number.
            if (x._Date < y._Date)
                return -1;
            else if (x._Date > y._Date)
                return 1;

            return (x._LineNumber - y._LineNumber);
        }
    }
}

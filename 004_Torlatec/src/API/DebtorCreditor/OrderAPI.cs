/*
 * Sends order-related requests for one company to the server: joining orders, moving and repricing
 * lines, converting offers, creating orders from invoices, other orders or documents, reading and
 * setting marks between order lines and inventory transactions, and approving orders. Most methods
 * first pass their inputs through CheckCompany. Each then opens a request with InitCall and a
 * fixed Guid, writes its arguments in a set sequence, and sends it with CallErrorCode, CallLong or
 * Call. Where the reply carries data, a continuation either streams it into an object the caller
 * supplied or copies reference ids back onto the inputs. A faulted call sets the shared _LastError
 * to ProtocolError. When hasEventHandler is set, callEvent receives the returned task, still
 * pending, together with the arguments.
 */
using Torlatec.API.Service;
using System;
using System.Collections.Generic;
using System.IO;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using System.Threading.Tasks;

namespace Torlatec.API.DebtorCreditor
{
    /// <summary>
    /// Builds on BaseAPI, which supplies InitCall, the Call variants, CheckCompany, unpack,
    /// CompanyId, _LastError and the event hooks used in every method below.
    /// </summary>
    public class OrderAPI : BaseAPI
    {
        public OrderAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public OrderAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Public so other code can refer to the call id that JoinTwoOrders uses. Each read builds
        /// a new Guid, but its value is always the same.
        /// </summary>
        public static Guid JoinTwoOrdersGuid
        {
            get { return new Guid(1655923597, 7388, 20226, 147, 92, 125, 39, 248, 179, 43, 198); }
        }

        /// <summary>
        /// Combine two orders into one. All order details are copied from the source to the target, a possible order account is also copied if the account is empty.
        /// Source order is then deleted.
        /// </summary>
        /// <param name="ToBeDeleted">Source order, this is the order that will be deleted in the end</param>
        /// <param name="JoinInto">Target order, this is the order into which we copy all order lines</param>
        /// <returns></returns>
        public Task<ErrorCodes> JoinTwoOrders(DCOrder ToBeDeleted, DCOrder JoinInto)
        {
            CheckCompany(ToBeDeleted);
            CheckCompany(JoinInto);
            // Orders of different kinds are rejected here on the client. Only the target's type is
            // sent, which is enough because the two types are equal past this check.
            if (ToBeDeleted.__DCType() != JoinInto.__DCType())
                throw new TorlatecException("Arguments are not of same type.");
            var io = InitCall(JoinTwoOrdersGuid);
            // Order matters: the source row id goes first, then the target row id, then the shared
            // type. Swapping the first two would swap which order is removed.
            io.writeNum(ToBeDeleted.RowId);
            io.writeNum(JoinInto.RowId);
            io.write(JoinInto.__DCType());

            // Only the server's error code comes back. Neither order object is updated locally, so
            // the caller's ToBeDeleted instance is unchanged after success.
            var task = CallErrorCode(io);
            if (hasEventHandler)
                callEvent(task, new object[] { ToBeDeleted, JoinInto });
            return task;
        }


        /// <summary>
        /// Move an order line from one order to another, the two orders must have the same type (ie offer, order or subscription order), the same account and  
        ///    the same currency. If the order line is an offer line then the target order also has to be an offer.
        ///    There is no validation that the two orders have the same project, employee or the same debtor contact.
        ///    This is not possible with a production order line as it's always connected to a production order.
        /// </summary>
        /// <param name="Line">The order line to move, as this function always move one line only then RowId must be specified in this parameter.</param>
        /// <param name="ToOrder">The order into which will be moved.</param>
        /// <returns>Success or an error code</returns>
        public Task<ErrorCodes> MoveOrderLine(DCOrderLine Line, DCOrder ToOrder)
        {
            CheckCompany(ToOrder);
            CheckCompany(Line);

            // The line's type must equal the target order's type. The check is made before any
            // request is built.
            var DCType = ToOrder.__DCType();
            if (DCType != Line.__DCType())
                throw new TorlatecException("Arguments are not of same type.");
            var io = InitCall(new Guid(633675354, 16455, 19772, 180, 21, 15, 29, 113, 13, 64, 228));
            // The line's current order row id is sent as the source, so Line.OrderRowId must still
            // name the order the line sits on. RowId picks the single line to move.
            io.writeNum(Line.OrderRowId);
            io.writeNum(ToOrder.RowId);
            io.writeNum(Line.RowId);
            io.write(DCType);
            // Line and ToOrder are not updated locally, so Line.OrderRowId keeps its old value
            // after a successful move.
            var task = CallErrorCode(io);
            if (hasEventHandler)
                callEvent(task, new object[] { Line, ToOrder });
            return task;
        }

        /// <summary>
        /// Recalculate prices in one or more orders
        /// </summary>
        /// <param name="Orders">List of Orders ID that will have their prices recalculated</param>
        /// <returns>Success or an error code</returns>
        public Task<ErrorCodes> RecalcOrderPrices(IEnumerable<DCOrder> Orders)
        {
            var io = InitCall(new Guid(1039512794, 30835, 19665, 131, 230, 223, 170, 253, 81, 181, 163));
            // The first flag makes the first order's type be written once, before its row id.
            // Later orders add only their row ids, and no check is made that they share that type.
            // Example: orders with row ids 10 and 11 produce type, 10, 11 and then the terminator.
            bool first = true;
            foreach (var Order in Orders)
            {
                // CheckCompany runs as the sequence is enumerated, so it can throw after some row
                // ids are already written into io.
                CheckCompany(Order);
                if (first) {
                    first = false;
                    io.write(Order.__DCType());
                }
                io.writeNum(Order.RowId);
            }
            // A zero byte ends the list of row ids. An empty Orders sequence writes only this
            // terminator, with no type before it.
            io.writeByte0();
            var task = CallErrorCode(io);
            if (hasEventHandler)
                callEvent(task, new object[] { Orders });
            return task;
        }

        public static Guid ConvertOfferGuid { get { return new Guid(-777981921, -27508, 17225, 159, 2, 6, 115, 44, 61, 167, 76); } }
        /// <summary>
        /// Converts an offer to an order on the server and sends KeepOffer as a flag. The reply is
        /// a single 64-bit value that carries both a related order number and an error code.
        /// </summary>
        public Task<ErrorCodes> ConvertOfferToOrder(DCOrder Offer, bool KeepOffer = false)
        {
            CheckCompany(Offer);
            // Type 3 is the only type this method accepts as an offer. The same value sets the
            // bool sent by CreateOrderFromInvoice and CreateOrderFromDocument.
            if (Offer.__DCType() != 3)
                throw new TorlatecException("Argument is not an offer.");

            var io = InitCall(ConvertOfferGuid);
            io.writeNum(Offer.RowId);
            io.write(KeepOffer);

            // A TaskCompletionSource is needed because the 64-bit reply must be split before an
            // ErrorCodes can be returned. RunContinuationsAsynchronously keeps the caller's
            // continuations off the thread that completes it.
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            CallLong(io).ContinueWith(e =>
            {
                // A transport failure becomes ProtocolError, so the returned task completes with
                // that code instead of faulting.
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProtocolError;
                    tcs.TrySetResult(ErrorCodes.ProtocolError);
                    return;
                }
                var result = e.Result;
                // The high 32 bits hold the related order and the low 16 bits hold the error code.
                // Example: 0x0000002A00000000 gives related order 42 and code 0. A zero high half
                // leaves Offer._RelatedOrder untouched.
                int related = (int)(result >> 32);
                if (related != 0)
                    Offer._RelatedOrder = related;
                // Only the low 16 bits are kept, so bits 16 to 31 of the reply are discarded.
                var result2 = (ErrorCodes)(int)(result & 0xFFFF);
                tcs.TrySetResult(result2);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { Offer });
            return tcs.Task;
        }

        /// <summary>
        /// Asks the server to build an order from an invoice, then reads the created order back
        /// into the caller's Order object.
        /// </summary>
        public Task<ErrorCodes> CreateOrderFromInvoice(DCInvoice Invoice, DCOrder Order, string Account, bool InvertSign, bool CopyDeliveryAddress = false, bool RecalculatePrices = true)
        {            
            CheckCompany(Invoice);

            var io = InitCall(new Guid(2029802408, 24284, 17414, 185, 51, 215, 232, 116, 10, 112, 226));
            io.writeNum(Invoice.RowId);
            io.write(Invoice.__DCType());
            // The target is sent only as a bool: true when Order is of type 3, the type
            // ConvertOfferToOrder accepts as an offer.
            io.write(Order.__DCType() == 3);
            // In the options byte, value 1 means InvertSign, 2 is set when the delivery address is
            // not copied, and 4 when prices are not recalculated. Example: InvertSign true,
            // CopyDeliveryAddress false and RecalculatePrices true give 1 | 2 = 3.
            var options = (byte)(InvertSign ? 1 : 0);
            if (!CopyDeliveryAddress)
                options |= 2;
            if (!RecalculatePrices)
                options |= 4;
            io.write(options);
            // Next come the requested account, the invoice's own account, the invoice date and
            // then the order's delivery date, in that sequence.
            io.write(Account);
            io.write(Invoice._DCAccount);
            Streaming.writeSmallDate(Invoice._Date, io);
            Streaming.writeSmallDate(Order._DeliveryDate, io);

            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(io).ContinueWith(e =>
            {
                if (e.IsFaulted) { _LastError = ErrorCodes.ProtocolError; tcs.TrySetResult(ErrorCodes.ProtocolError); return; }
                // When unpack yields null, the result is whatever _LastError holds at that moment.
                // Otherwise the reply is treated as success.
                var ret = unpack(e.Result);
                ErrorCodes result;
                if (ret != null)
                {
                    // The reply bytes are streamed into the caller's Order, overwriting its
                    // fields, and the reader is released afterwards.
                    var io2 = StreamingManagerReuse.Create(this.CompanyId, 0, ret);
                    io2.ToObject(Order);
                    io2.Release();
                    result = ErrorCodes.Succeeded;
                }
                else
                    result = _LastError;
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { Invoice, Order, Account, InvertSign, CopyDeliveryAddress, RecalculatePrices });
            return tcs.Task;
        }

        /// <summary>
        /// This overload lacks OnlyItemsWithSupplier and forwards false for it.
        /// </summary>
        public Task<ErrorCodes> CreateOrderFromOrder(DCOrder FromOrder, DCOrder ToOrder, string Account, bool InvertSign, bool CopyAttachments, bool MarkLinesToEachOther, bool CopyDeliveryAddress, bool RecalculatePrices, bool OrderPerPurchaseAccount)
        {
            return CreateOrderFromOrder(FromOrder, ToOrder, Account, InvertSign, CopyAttachments, MarkLinesToEachOther, CopyDeliveryAddress, RecalculatePrices, OrderPerPurchaseAccount, false);
        }

        public Task<ErrorCodes> CreateOrderFromOrder(DCOrder FromOrder, DCOrder ToOrder, string Account, bool InvertSign, bool CopyAttachments, bool MarkLinesToEachOther = true, bool CopyDeliveryAddress = false, bool RecalculatePrices = true, bool OrderPerPurchaseAccount = false, bool OnlyItemsWithSupplier = false)
        {
            CheckCompany(FromOrder);

            var io = InitCall(new Guid(1761366950, 24284, 17414, 185, 51, 215, 232, 116, 10, 112, 209));
            io.writeNum(FromOrder.RowId);
            // Both source and target types are sent, so ToOrder must already be set to the wanted
            // kind before the call.
            io.write(FromOrder.__DCType());
            io.write(ToOrder.__DCType());
            // InvertSign and CopyAttachments go out as separate bools and are not part of the
            // options byte.
            io.write(InvertSign);
            io.write(Account);
            io.write(CopyAttachments);
            // In the options byte, 1 means MarkLinesToEachOther, 2 means the delivery address is
            // not copied, 4 means prices are not recalculated, 8 means OrderPerPurchaseAccount and
            // 0x10 means OnlyItemsWithSupplier. With every default the byte is 1 | 2 = 3.
            var options = (byte)(MarkLinesToEachOther ? 1 : 0);
            if (!CopyDeliveryAddress)
                options |= 2;
            if (!RecalculatePrices)
                options |= 4;
            if (OrderPerPurchaseAccount)
                options |= 8;
            if (OnlyItemsWithSupplier)
                options |= 0x10;
            io.write(options);

            // Only the target's delivery date is sent, so ToOrder._DeliveryDate must be filled in
            // beforehand.
            Streaming.writeSmallDate(ToOrder._DeliveryDate, io);

            // This TaskCompletionSource is created without RunContinuationsAsynchronously, so
            // continuations on the returned task may run inline on the thread that completes it.
            var tcs = new TaskCompletionSource<ErrorCodes>();
            Call(io).ContinueWith(e =>
            {
                if (e.IsFaulted) { _LastError = ErrorCodes.ProtocolError; tcs.TrySetResult(ErrorCodes.ProtocolError); return; }
                var ret = unpack(e.Result);
                ErrorCodes result;
                if (ret != null)
                {
                    var io2 = StreamingManagerReuse.Create(this.CompanyId, 0, ret);
                    io2.ToObject(ToOrder);
                    io2.Release();
                    result = ErrorCodes.Succeeded;
                    // After the reply is read into ToOrder, a nonzero ToOrder._RelatedOrder makes
                    // FromOrder._RelatedOrder take ToOrder's order number, linking the source to
                    // the new order locally.
                    if (ToOrder._RelatedOrder != 0)
                        FromOrder._RelatedOrder = ToOrder._OrderNumber;
                }
                else
                    result = _LastError;
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { FromOrder, ToOrder, Account, InvertSign, CopyAttachments,MarkLinesToEachOther, CopyDeliveryAddress, RecalculatePrices, OrderPerPurchaseAccount });
            return tcs.Task;
        }

        /// <summary>
        /// Builds an order from a document on the server. Only the document row id and whether
        /// Order is type 3 are sent, and the created order is read back into Order.
        /// </summary>
        public Task<ErrorCodes> CreateOrderFromDocument(Document voucher, DCOrder Order)
        {
            CheckCompany(voucher);

            var io = InitCall(new Guid("730b2395-8e91-40ae-a8ec-8fa21b3c55a7"));
            io.writeNum(voucher.RowId);
            io.write(Order.__DCType() == 3);

            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(io).ContinueWith(e =>
            {
                if (e.IsFaulted) { _LastError = ErrorCodes.ProtocolError; tcs.TrySetResult(ErrorCodes.ProtocolError); return; }
                var ret = unpack(e.Result);
                ErrorCodes result;
                if (ret != null)
                {
                    var io2 = StreamingManagerReuse.Create(this.CompanyId, 0, ret);
                    io2.ToObject(Order);
                    io2.Release();
                    result = ErrorCodes.Succeeded;
                }
                else
                    result = _LastError;
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { Order });
            return tcs.Task;
        }

        /// <summary>
        /// Return the InvTrans that is allocated to a specific order line
        /// </summary>
        /// <param name="OrderLine">The order line object used as input (properties: Item, CostRefTrans)</param>
        /// <param name="OutputTrans">The output InvTrans if found</param>
        /// <returns></returns>
        public Task<ErrorCodes> GetMarkedInvTrans(DCOrderLine OrderLine, InvTrans OutputTrans)
        {
            CheckCompany(OrderLine);

            var io = InitCall(new Guid(1103671463, 3952, 18004, 142, 130, 192, 70, 254, 92, 194, 138));
            // The request holds the item, a zero byte, then the line's CostRefTrans. The InvTrans
            // overload uses the same call id but writes true in that byte position, followed by a
            // date and a line number.
            Streaming.writeString(OrderLine._Item, io);
            io.writeByte0();
            io.writeNum(OrderLine._CostRefTrans);

            // As in CreateOrderFromOrder, RunContinuationsAsynchronously is not set here.
            var tcs = new TaskCompletionSource<ErrorCodes>();
            Call(io).ContinueWith(e =>
            {
                if (e.IsFaulted) { _LastError = ErrorCodes.ProtocolError; tcs.TrySetResult(ErrorCodes.ProtocolError); return; }
                var ret = unpack(e.Result);
                ErrorCodes result;
                if (ret != null)
                {
                    var io2 = StreamingManagerReuse.Create(this.CompanyId, 0, ret);
                    // OutputTrans is filled in place from the reply. When the call fails it is
                    // left as it was.
                    io2.ToObject(OutputTrans);
                    io2.Release();
                    result = ErrorCodes.Succeeded;
                }
                else
                    result = _LastError;
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { OrderLine, OutputTrans });
            return tcs.Task;
        }

        /// <summary>
        /// Public copy of the call id. Both GetMarkedInvTrans overloads use this value.
        /// </summary>
        public static Guid GetMarkedInvTransGuid { get { return new Guid(1103671463, 3952, 18004, 142, 130, 192, 70, 254, 92, 194, 138); } }
        /// <summary>
        /// Returns the InvTrans which the InputTrans is marked against
        /// </summary>
        /// <param name="InputTrans">The input InvTrans, the properties (Item, Date, LineNumber) must be set correctly</param>
        /// <param name="OutputTrans">The output InvTrans</param>
        /// <returns></returns>
        public Task<ErrorCodes> GetMarkedInvTrans(InvTrans InputTrans, InvTrans OutputTrans)
        {
            CheckCompany(InputTrans);
            var io = InitCall(GetMarkedInvTransGuid);
            Streaming.writeString(InputTrans._Item, io);
            // true here, where the order-line overload writes a zero byte, is followed by the
            // transaction's date and line number.
            io.write(true);
            Streaming.writeSmallDate(InputTrans._Date, io);
            io.writeNum(InputTrans._LineNumber);

            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(io).ContinueWith(e =>
            {
                if (e.IsFaulted) { _LastError = ErrorCodes.ProtocolError; tcs.TrySetResult(ErrorCodes.ProtocolError); return; }
                var ret = unpack(e.Result);
                ErrorCodes result;
                if (ret != null)
                {
                    var io2 = StreamingManagerReuse.Create(this.CompanyId, 0, ret);
                    io2.ToObject(OutputTrans);
                    io2.Release();
                    result = ErrorCodes.Succeeded;
                }
                else
                    result = _LastError;
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { InputTrans, OutputTrans });
            return tcs.Task;
        }

        /// <summary>
        /// Return the order line which is connected to the production order
        /// </summary>
        /// <param name="Order">The Production order used as input (properties: ProdItem, OrderRefLine)</param>
        /// <param name="OrderLineMarked">The resulting order line</param>
        /// <returns></returns>
        public Task<ErrorCodes> GetMarkedOrderLine(ProductionOrder Order, DCOrderLine OrderLineMarked)
        {
            CheckCompany(Order);
            // Sends the production order's item and OrderRefLine, with a fixed type byte of 2 in
            // place of an order-line type.
            return GetMarkedOrderLine(Order._ProdItem, (byte)2, Order._OrderRefLine, OrderLineMarked);
        }

        /// <summary>
        /// Return the order line which the current order line is marked against.
        /// This API only returns the first candidate.
        /// </summary>
        /// <param name="OrderLine">The Order line used as input (properties: Item, OrderRefLine)</param>
        /// <param name="OrderLineMarked">The resulting order line</param>
        /// <returns></returns>
        public Task<ErrorCodes> GetMarkedOrderLine(DCOrderLine OrderLine, DCOrderLine OrderLineMarked)
        {
            CheckCompany(OrderLine);
            // The line's own type is narrowed to a byte for the shared request.
            return GetMarkedOrderLine(OrderLine._Item, (byte)OrderLine.__DCType(), OrderLine._OrderRefLine, OrderLineMarked);
        }

        /// <summary>
        /// Shared by both public overloads. It writes the item, the type byte and the reference
        /// line, then fills OrderLineMarked from the reply. Its event arguments are these derived
        /// values, not the original ProductionOrder or DCOrderLine.
        /// </summary>
        private Task<ErrorCodes> GetMarkedOrderLine(string item, byte DCType, long orderRefLine, DCOrderLine OrderLineMarked)
        {
            var io = InitCall(new Guid(1320924096, 5412, 19650, 169, 24, 41, 10, 183, 78, 74, 220));
            Streaming.writeString(item, io);
            io.write(DCType);
            io.writeNum(orderRefLine);
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(io).ContinueWith(e =>
            {
                if (e.IsFaulted) { _LastError = ErrorCodes.ProtocolError; tcs.TrySetResult(ErrorCodes.ProtocolError); return; }
                var ret = unpack(e.Result);
                ErrorCodes result;
                if (ret != null)
                {
                    var io2 = StreamingManagerReuse.Create(this.CompanyId, 0, ret);
                    io2.ToObject(OrderLineMarked);
                    io2.Release();
                    result = ErrorCodes.Succeeded;
                }
                else
                    result = _LastError;
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { item, DCType, orderRefLine, OrderLineMarked });
            return tcs.Task;
        }

        /// <summary>
        /// Mark two orderlines against each other. Used for back to back on dropship or sales to production orders.
        /// </summary>
        /// <param name="OrderLine1">The sales order line or order line that must be marked against order line 2</param>
        /// <param name="OrderLine2">The "reference" order line that order line 1 will be marked against</param>
        /// <returns></returns>
        public Task<ErrorCodes> MarkedOrderLineAgainstOrderLine(DCOrderLine OrderLine1, DCOrderLine OrderLine2)
        {
            CheckCompany(OrderLine1);
            double cost = 0;
            // OrderLine2 may be null, and the reply handling then clears the mark. When it is
            // present, it must carry the same item as OrderLine1 and a different type.
            if (OrderLine2 != null)
            {
                CheckCompany(OrderLine2);
                if (OrderLine2._Item != OrderLine1._Item)
                    throw new TorlatecException("Order lines does not have same item number");
                if (OrderLine2.__DCType() == OrderLine1.__DCType())
                    throw new TorlatecException("Order lines cannot have same type");
            }

            var io = InitCall(new Guid(759942700, 4240, 16947, 172, 30, 49, 78, 181, 213, 205, 56));

            Streaming.writeString(OrderLine1._Item, io);
            io.write(OrderLine1.__DCType());
            io.writeNum(OrderLine1.OrderRowId);
            io.writeNum(OrderLine1.RowId);
            // Without a reference line, FillEmpty(8) takes the place of the whole reference block.
            if (OrderLine2 != null)
            {
                // A price is sent only when the reference line's type is 2. It is scaled by 1000
                // before writeMoney, so a price of 12.5 is sent as 12500. Other types send a zero
                // byte in its place and leave cost at 0.
                if (OrderLine2.__DCType() == 2)
                {
                    cost = OrderLine2._Price;
                    StreamingManager.writeMoney(cost * 1000, io);
                }
                else
                    io.writeByte0();

                // After the price slot come a zero byte, the reference line's order and row ids,
                // and both lines' currencies as single bytes.
                io.writeByte0();
                StreamingManager.writeNum(OrderLine2.OrderRowId, io);
                StreamingManager.writeNum(OrderLine2.RowId, io);
                io.write((byte)OrderLine1._Currency);
                io.write((byte)OrderLine2._Currency);
            }
            else
                io.FillEmpty(8);
      
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            // CallLong returns one 64-bit value. Anything above Int32.MaxValue is the new
            // reference id; anything else is an error code.
            CallLong(io).ContinueWith(e =>
            {
                ErrorCodes ret;
                if (e.IsFaulted)
                    ret = _LastError = ErrorCodes.ProtocolError;
                else
                {
                    var result = e.Result;
                    // Example: a reply of 5000000000 is stored in OrderLine1._OrderRefLine and
                    // yields Succeeded. A reply of 0 with OrderLine2 null resets _OrderRefLine to
                    // 0.
                    if (result > Int32.MaxValue)
                    {
                        ret = ErrorCodes.Succeeded;
                        OrderLine1._OrderRefLine = result;
                        // The sent price becomes OrderLine1._CostPrice only when it is nonzero and
                        // the reference line has no currency. OrderLine2 is non-null here because
                        // cost is set only inside the non-null branch.
                        if (cost != 0 && OrderLine2._Currency == Currencies.None)
                            OrderLine1._CostPrice = cost;
                    }
                    else
                    {
                        ret = (ErrorCodes)result;
                        if (result == 0 && OrderLine2 == null)
                            OrderLine1._OrderRefLine = 0;
                    }
                }
                tcs.TrySetResult(ret);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { OrderLine1, OrderLine2 });
            return tcs.Task;
        }

        /// <summary>
        /// Mark an order line against an inventory transaction.
        /// </summary>
        /// <param name="OrderLine1">The sales order line or order line that must be marked against Trans</param>
        /// <param name="Trans">The "reference" inventory transaction that order line 1 will be marked against</param>
        /// <returns></returns>
        public Task<ErrorCodes> MarkedOrderLineAgainstInvTrans(DCOrderLine OrderLine1, InvTrans Trans)
        {
            CheckCompany(OrderLine1);
            double cost = 0;
            // Trans may be null to remove the mark. Otherwise it must carry OrderLine1's item;
            // unlike the order-line variant, there is no type comparison.
            if (Trans != null)
            {
                CheckCompany(Trans);
                if (Trans._Item != OrderLine1._Item)
                    throw new TorlatecException("Order lines does not have same item number");
            }

            // Same call id as MarkedOrderLineAgainstOrderLine, but the reference block differs:
            // the transaction's date and line number, one currency byte and a zero byte.
            var io = InitCall(new Guid(759942700, 4240, 16947, 172, 30, 49, 78, 181, 213, 205, 56));

            Streaming.writeString(OrderLine1._Item, io);
            io.write(OrderLine1.__DCType());
            io.writeNum(OrderLine1.OrderRowId);
            io.writeNum(OrderLine1.RowId);
            if (Trans != null)
            {
                // A cost is computed and sent only for line type 1: the absolute unit cost
                // CostValueCent / (Qty * 100). Example: 12345 cents over quantity -5 gives |12345
                // / -500| = 24.69. If either value is zero, Trans._Price is used instead.
                if (OrderLine1.__DCType() == 1) {
                    if (Trans._Qty != 0 && Trans._CostValueCent != 0)
                        cost = Math.Abs(Trans._CostValueCent / (Trans._Qty * 100d));
                    else
                        cost = Trans._Price;
                    // Scaled by 1000, so 24.69 is sent as 24690.
                    StreamingManager.writeMoney(cost * 1000, io);
                }
                else
                    io.writeByte0();

                Streaming.writeSmallDate(Trans._Date, io);
                StreamingManager.writeNum(Trans._LineNumber, io);
                io.write((byte)OrderLine1._Currency);
                io.writeByte0();
            }
            else
                io.FillEmpty(8);

            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            CallLong(io).ContinueWith(e =>
            {
                ErrorCodes ret;
                if (e.IsFaulted)
                    ret = _LastError = ErrorCodes.ProtocolError;
                else
                {
                    var result = e.Result;
                    // Replies above Int32.MaxValue are the new transaction reference and go into
                    // _CostRefTrans. Any nonzero computed cost replaces _CostPrice; no currency
                    // check is made here.
                    if (result > Int32.MaxValue)
                    {
                        ret = ErrorCodes.Succeeded;
                        OrderLine1._CostRefTrans = result;
                        if (cost != 0)
                            OrderLine1._CostPrice = cost;
                    }
                    else
                    {
                        ret = (ErrorCodes)result;
                        // A zero reply with Trans null clears the reference locally.
                        if (result == 0 && Trans == null)
                            OrderLine1._CostRefTrans = 0;
                    }
                }
                tcs.TrySetResult(ret);
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(tcs.Task, new object[] { OrderLine1, Trans });
            return tcs.Task;
        }

        public Task<ErrorCodes> Approve(DCOrder Order)
        {
            CheckCompany(Order);
            var io = InitCall(new Guid(1115033185, 26952, 18469, 173, 191, 120, 133, 66, 64, 186, 145));
            io.writeNum(Order.RowId);
            io.write(Order.__DCType());
            var task = CallErrorCode(io);
            // On success the local Order is marked approved, with the current UTC time as its
            // approval date. This update runs in a continuation, so it may not have happened yet
            // when the caller's own await resumes.
            task.ContinueWith(e =>
            {
                if (e.Result == ErrorCodes.Succeeded)
                {
                    Order._ApprovedDate = DateTime.UtcNow;
                    Order._Approved = true;
                }
            }, TaskContinuationOptions.None);
            if (hasEventHandler)
                callEvent(task, new object[] { Order });
            return task;
        }
    }

}

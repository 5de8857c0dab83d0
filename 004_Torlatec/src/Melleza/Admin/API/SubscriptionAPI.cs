/*
 * Client calls for subscription and partner invoicing. Each method opens a call with a fixed Guid,
 * writes its arguments in an order the server must read back the same way, and returns the
 * server's ErrorCodes through CallErrorCode. SubscriptionInvoicePDF is the exception and returns
 * the unpacked reply bytes. Several calls choose between a partner-wide request and a
 * single-subscription request by which of the Pid and Sid slots carries a value, with a zero in
 * the other slot.
 */
using System;

using Torlatec.API.DebtorCreditor;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.API.Crm;

namespace Melleza.Admin.API
{
    public class SubscriptionAPI : BaseAPI
    {
        public SubscriptionAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public SubscriptionAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// The date goes through the small date encoding, and ForReal is written last, defaulting
        /// to true.
        /// </summary>
        public System.Threading.Tasks.Task<ErrorCodes> GenerateInternalInvoice(int FirstInvoiceNumber, DateTime Date, int OnlyForSid, bool ForReal = true)
        {
            var ms = InitCall(new Guid(250627260, 13433, 18328, 191, 103, 61, 101, 242, 182, 58, 202));
            ms.writeNum(FirstInvoiceNumber);
            Torlatec.DataModel.Streaming.writeSmallDate(Date, ms);
            ms.writeNum(OnlyForSid);
            ms.write(ForReal);
            return CallErrorCode(ms);
        }

        /// <summary>
        /// A null partner or subscription is sent as 0 in its slot, and the date uses the nullable
        /// small date writer.
        /// </summary>
        public System.Threading.Tasks.Task<ErrorCodes> EmailSubscriptionInvoice(Partner partner, Torlatec.DataModel.Subscription Sub, DateTime Date)
        {
            var ms = InitCall(new Guid(759700925, 17731, 18698, 139, 88, 79, 234, 255, 92, 186, 72));
            StreamingManager.writeNum(partner?.Pid ?? 0, ms);
            StreamingManager.writeNum(Sub?.Sid ?? 0, ms);
            StreamingManager.writeSmallDateNull(Date, ms);
            return CallErrorCode(ms);
        }

        /// <summary>
        /// With sendAll, the invoice's Pid is sent with a zero byte in the Sid slot; otherwise a
        /// zero byte fills the Pid slot and the Sid follows. Either way, the invoice's own date
        /// comes after.
        /// </summary>
        public System.Threading.Tasks.Task<ErrorCodes> EmailSubscriptionInvoice(SubscriptionInvoice Sub, bool sendAll)
        {
            var ms = InitCall(new Guid(759700925, 17731, 18698, 139, 88, 79, 234, 255, 92, 186, 72));
            if (sendAll)
            {
                ms.writeNum(Sub._Pid);
                ms.writeByte0();
            }
            else
            {
                ms.writeByte0();
                ms.writeNum(Sub._Sid);
            }
            StreamingManager.writeSmallDateNull(Sub._Date, ms);
            return CallErrorCode(ms);
        }

        /// <summary>
        /// Unlike the ErrorCodes calls, this sends both Pid and Sid. A fault sets _LastError and is
        /// then passed on as the task's exception.
        /// </summary>
        public System.Threading.Tasks.Task<byte[]> SubscriptionInvoicePDF(SubscriptionInvoice Sub)
        {
            var ms = InitCall(new Guid(759700925, 17731, 18698, 139, 88, 79, 234, 255, 92, 186, 72));
            ms.writeNum(Sub._Pid);
            ms.writeNum(Sub._Sid);
            StreamingManager.writeSmallDateNull(Sub._Date, ms);
            
            var tcs = new System.Threading.Tasks.TaskCompletionSource<byte[]>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            var cs = Call(ms);
            cs.ContinueWith((e) =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.WarningNoOfRecordsNotMatchDatabase;
                    tcs.TrySetException(e.Exception);
                }
                else
                {
                    // The result is whatever unpack returns from the reply, with no further
                    // conversion.
                    byte[] ret = unpack(e.Result);
                    tcs.TrySetResult(ret);
                }
            }, System.Threading.Tasks.TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// A given Sub takes priority: its Sid and its own date are sent, and partner and Date are
        /// ignored. With no Sub, the partner's Pid (or 0) and Date are sent. The journal string is
        /// written last in both cases.
        /// </summary>
        public System.Threading.Tasks.Task<ErrorCodes> PostInternalInvoice(Partner partner, SubscriptionInvoice Sub, DateTime Date, string Journal)
        {
            var ms = InitCall(new Guid(1298717647, 21135, 19941, 174, 117, 108, 127, 246, 56, 173, 185));
            if (Sub != null)
            {
                ms.writeByte0();
                ms.writeNum(Sub._Sid);
                StreamingManager.writeSmallDateNull(Sub._Date, ms);
            }
            else
            {
                ms.writeNum(partner?.Pid ?? 0);
                ms.writeByte0();
                StreamingManager.writeSmallDateNull(Date, ms);
            }
            Torlatec.DataModel.Streaming.writeString(Journal, ms);
            return CallErrorCode(ms);
        }

        /// <summary>
        /// SendAll writes 0 as the Pid in place of the invoice's partner, and the invoice date
        /// follows.
        /// </summary>
        public System.Threading.Tasks.Task<ErrorCodes> EmailPartnerInvoice(PartnerInvoice Invoice, bool SendAll)
        {
            var ms = InitCall(new Guid(1056102837, 24294, 18833, 186, 189, 170, 32, 187, 188, 130, 203));
            ms.writeNum(SendAll ? 0 : Invoice._Pid);
            StreamingManager.writeSmallDateNull(Invoice._Date, ms);
            return CallErrorCode(ms);
        }

        /// <summary>
        /// Uses the same argument layout as EmailPartnerInvoice, with the journal appended after
        /// the date.
        /// </summary>
        public System.Threading.Tasks.Task<ErrorCodes> PostPartnerInvoice(PartnerInvoice Invoice, bool SendAll, string Journal)
        {
            var ms = InitCall(new Guid(210441983, 23233, 19933, 158, 27, 23, 148, 164, 57, 140, 255));
            ms.writeNum(SendAll ? 0 : Invoice._Pid);
            StreamingManager.writeSmallDateNull(Invoice._Date, ms);
            ms.write(Journal);
            return CallErrorCode(ms);
        }
    }
}

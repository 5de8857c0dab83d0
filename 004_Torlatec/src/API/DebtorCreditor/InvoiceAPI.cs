/*
 * Builds binary requests for the invoice functions of the server API and turns the replies into
 * results. Each public call follows the same path: InitCall opens a stream for one operation GUID,
 * the method writes its fields in a fixed order that the server must read back in the same order,
 * and Call, CallErrorCode or CallErrorCodeAsync sends the stream. Calls that return data wrap the
 * reply in a TaskCompletionSource, unpack the bytes into a StreamingManagerReuse, fill objects
 * with ToObject or typed reads, and release the stream. The many PostInvoice overloads feed bool
 * options into one integer of bit flags, ShowOption, which goes to the private PostInvoice that
 * builds and sends the posting request. A failed call sets the shared _LastError field to
 * UniAPIExecution before the task completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Common.Utility;


namespace Torlatec.API.DebtorCreditor
{
    public class InvoiceAPI : BaseAPI
    {
        /// <summary>
        /// Passed as the version argument to session.InitCall in GetInvoicePdf(Guid).
        /// </summary>
        public override byte Version { get { return 3; } }

        /// <summary>
        /// A new Guid is built on each read, but every instance has the same value, so comparisons
        /// with it by value always match. The core PostInvoice uses it as the operation id.
        /// </summary>
        public static Guid UpdateInvoiceGuid { get { return new Guid("790d8350-6ae3-489f-8a0b-8f3927d66721"); } }
        
        public InvoiceAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public InvoiceAPI(BaseAPI api) : base(api) { }

        /// <summary>
        /// Sends the whole SMTP setup together with one target address, so the server can try a
        /// test mail with these settings without saving them. The result is only an error code.
        /// </summary>
        public Task<ErrorCodes> TestSMTP(DebtorEmailSetup setup, string email)
        {
            // Checks the setup against this API's company before anything is written.
            this.CheckCompany(setup);
            var Send = InitCall(new Guid("07c9b5bf-2f14-408d-abb9-78ec3fecbcdf"));
            Streaming.writeString(email, Send);
            Streaming.writeString(setup._host, Send);
            Streaming.writeString(setup._smtpUser, Send);
            Streaming.writeString(setup._smtpPassword, Send);
            Send.writeNum(setup._port);
            Streaming.writeString(setup._EmailSubject, Send);
            Streaming.writeString(setup._Body, Send);
            Streaming.writeString(setup._EmailSendFrom, Send);
            Streaming.writeString(setup._NameInEmail, Send);
            // The rest of the fields are flags and single bytes, and the server reads them in
            // exactly this order, so a new field has to go in the same place on both sides.
            Send.write(setup._Html);
            // With SSL on, a true byte comes first and the certificate bytes follow. With SSL off,
            // one zero byte is written and no certificate follows.
            if (setup._Ssl)
            {
                Send.write(true);
                StreamingManager.writeBytes(setup._certificate, Send);
            }
            else
                Send.writeByte0();
            Send.write(setup._AllowDifferentSender);
            Send.write(setup._RemoveSpecialSign);
            // The provider enum is cast to a byte, so its values have to fit in 0..255.
            Send.write((byte)setup._Providor);
            Send.write(setup._companySMTP);
            return CallErrorCode(Send);
        }

        /// <summary>
        /// Field order here is DC type, account, RowId, date, then one flags byte. This differs
        /// from PrepareInvoice, which writes RowId before the account, so the two layouts can't
        /// share a builder.
        /// </summary>
        public Task<ErrorCodes> SendOIOUBLInvoice(DCInvoice Invoice, bool SendInBackground)
        {
            var Send = InitCall(new Guid("48cb75d5-314a-4666-80fc-a83804a509c3"));
            // Here bit 1 means send in background. SendInvoice uses bit 2 for the same option.
            int flags = SendInBackground ? 1 : 0;
            Send.write(Invoice.__DCType());
            Send.write(Invoice._DCAccount);
            Send.writeNum(Invoice.RowId);
            Streaming.writeSmallDate(Invoice._Date, Send);
            Send.write((byte)flags);
            // This call always uses CallErrorCode, whatever the background flag is.
            return CallErrorCode(Send);
        }

        /// <summary>
        /// Forwards to the four-argument overload with SendInBackground false, so flags end up as 0
        /// or 1.
        /// </summary>
        public Task<ErrorCodes> SendInvoice(DCInvoice Invoice, string Emails = null, bool OnlyToThisEmail = false)
        {
            return SendInvoice(Invoice, Emails, OnlyToThisEmail, false);
        }

        /// <summary>
        /// Packs the options into flags: bit 1 for OnlyToThisEmail and bit 2 for SendInBackground.
        /// Example: OnlyToThisEmail true and SendInBackground true give flags 3, which _SendInvoice
        /// sends through CallErrorCode.
        /// </summary>
        public Task<ErrorCodes> SendInvoice(DCInvoice Invoice, string Emails, bool OnlyToThisEmail, bool SendInBackground)
        {
            int flags = OnlyToThisEmail ? 1 : 0;
            if (SendInBackground)
                flags |= 2;
            return _SendInvoice(Invoice, Emails, flags, new Guid("4a4f17f8-62ce-4d29-b095-5138e1969056"));
        }

        /// <summary>
        /// Uses the mark-as-sent operation GUID with flags 0 and no email list.
        /// </summary>
        public Task<ErrorCodes> MarkSendInvoice(DCInvoice Invoice)
        {
            return _SendInvoice(Invoice, null, 0, new Guid("284b8e40-2451-4931-a361-3dbc4f8fc816"));
        }

        /// <summary>
        /// Same operation as MarkSendInvoice. The only difference is flags 1, which the server
        /// reads from the same byte position.
        /// </summary>
        public Task<ErrorCodes> MarkSendInvoiceOIO(DCInvoice Invoice)
        {
            return _SendInvoice(Invoice, null, 1, new Guid("284b8e40-2451-4931-a361-3dbc4f8fc816"));
        }

        /// <summary>
        /// Chooses how the request is sent from flag bit 2. If it is set, the request goes through
        /// CallErrorCode. Otherwise it goes through CallErrorCodeAsync. Example: flags 2 or 3 take
        /// the first branch, and flags 0 or 1 take the second.
        /// </summary>
        Task<ErrorCodes> _SendInvoice(DCInvoice Invoice, string Emails, int flags, Guid guid)
        {
            var send = PrepareInvoice(Invoice, Emails, flags, guid);
            if (0 != (flags & 2))
                return CallErrorCode(send);
            return CallErrorCodeAsync(send);
        }

        /// <summary>
        /// Writes the common invoice header: DC type, RowId, account, date, email list (which may
        /// be null) and the flags byte. SendInvoice, MarkSendInvoice and GetInvoicePdf all share
        /// this layout.
        /// </summary>
        StreamingManagerReuse PrepareInvoice(DCInvoice Invoice, string Emails, int flags, Guid guid)
        {
            CheckCompany(Invoice);
            var send = InitCall(guid);
            send.write(Invoice.__DCType());
            send.writeNum(Invoice.RowId);
            Streaming.writeString(Invoice._DCAccount, send);
            Streaming.writeSmallDate(Invoice._Date, send);
            Streaming.writeString(Emails, send);
            send.write((byte)flags);
            return send;
        }

        /// <summary>
        /// Reuses the send-invoice operation GUID with flags 0 and no emails. The reply is returned
        /// as raw PDF bytes instead of an error code.
        /// </summary>
        public Task<byte[]> GetInvoicePdf(DCInvoice Invoice)
        {
            var send = PrepareInvoice(Invoice, null, 0, new Guid("4a4f17f8-62ce-4d29-b095-5138e1969056"));
            // RunContinuationsAsynchronously keeps the caller's await continuation from running
            // inline inside the ContinueWith callback.
            var tcs = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(send).ContinueWith(e =>
            {
                // A fault is passed on as an exception, so awaiting this task throws. Otherwise
                // the task gets whatever unpack returns, which other methods here treat as no data
                // when it is null.
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetException(e.Exception);
                }
                else
                    tcs.TrySetResult(unpack(e.Result));
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Debtor invoices are requested with DC type 1.
        /// </summary>
        public Task<byte[]> GetDebtorInvoicePdf(string Account, DateTime Date, int InvoiceNumber)
        {
            return _getDCInvoicePdf(1, Account, Date, InvoiceNumber);
        }
        /// <summary>
        /// Creditor invoice numbers can be text. NumberConvert.GetOnlyNumbers turns the string into
        /// the long that the request layout needs.
        /// </summary>
        public Task<byte[]> GetCreditorInvoicePdf(string Account, DateTime Date, string InvoiceNumber)
        {
            return _getDCInvoicePdf(2, Account, Date, NumberConvert.GetOnlyNumbers(InvoiceNumber));
        }        
        public Task<byte[]> GetCreditorInvoicePdf(string Account, DateTime Date, long InvoiceNumber)
        {
            return _getDCInvoicePdf(2, Account, Date, InvoiceNumber);
        }

        /// <summary>
        /// Builds a request for the same operation GUID as SendInvoice, but from loose values
        /// instead of a DCInvoice. The invoice number goes in the slot where PrepareInvoice puts
        /// RowId. The account is written with send.write and not with Streaming.writeString.
        /// </summary>
        Task<byte[]> _getDCInvoicePdf(byte DCType, string Account, DateTime Date, long InvoiceNumber)
        {
            var send = InitCall(new Guid("4a4f17f8-62ce-4d29-b095-5138e1969056"));
            send.write(DCType);
            send.writeNum(InvoiceNumber);
            send.write(Account);
            Streaming.writeSmallDate(Date, send);
            // A zero byte stands where PrepareInvoice writes the email string. The flags byte is
            // then set to 4, not 0, for this lookup.
            send.writeByte0();
            send.write((byte)4);

            var tcs = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(send).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetException(e.Exception);
                }
                else
                    tcs.TrySetResult(unpack(e.Result));
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Looks up a PDF by an open-posting GUID alone. No company check is run, and
        /// session.InitCall is called directly with 0 and this API's Version.
        /// </summary>
        public Task<byte[]> GetInvoicePdf(Guid OpenpostGuid)
        {
            var send = session.InitCall(new Guid("0d2039e1-7c01-4df1-b7ac-0b0a972da114"), 0, this.Version);
            // Guid.ToByteArray always gives 16 bytes, and all of them are written raw, without a
            // length prefix.
            byte[] b = OpenpostGuid.ToByteArray();
            send.write(b, 0, b.Length);

            var tcs = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(send).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetException(e.Exception);
                }
                else
                    tcs.TrySetResult(unpack(e.Result));
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Holds every posting option as a public field, so callers can set only what they need and
        /// call PostInvoice once. Unlike the PostInvoice overloads, this type also carries SendXML,
        /// SendByOutlook and AdditionalOrders.
        /// </summary>
        public class InvoiceParameters
        {
            public DCOrder order;
            public IEnumerable<DCOrderLine> lines;
            public DateTime Date;
            public string InvoiceNumber;
            public bool Simulate;
            public DCInvoice InvoiceType;
            public InvTrans InvTransType;
            /// <summary>
            /// SendEmail and OnlyToThisEmail are initialised to false explicitly. Every other field
            /// keeps its type default, so ShowInvoice starts false and DocumentType starts at the
            /// enum's zero value.
            /// </summary>
            public bool SendEmail = false;
            public bool SendXML;
            public bool SendByOutlook;
            public bool ShowInvoice;
            public CompanyLayoutType DocumentType;
            public string Emails;
            public bool OnlyToThisEmail = false;
            public GLTrans GLTransType;
            public IEnumerable<TableAddOnData> Documents;
            public bool PostOnlyDelivered;
            public bool ReturnPDF;
            public IEnumerable<DCOrder> AdditionalOrders;

            /// <summary>
            /// Builds ShowOption the same way as the 16-argument PostInvoice, then adds bit 64 for
            /// SendXML and bit 128 for SendByOutlook. Example: Simulate true, ShowInvoice false,
            /// GLTransType set and SendXML true give 1|2|8|64 = 75.
            /// </summary>
            public Task<InvoicePostingResult> PostInvoice(InvoiceAPI api)
            {
                var showOption = Simulate ? 1 : 0;
                if (!ShowInvoice)
                {
                    // With ShowInvoice false, bit 2 is set. When simulating with a GLTransType,
                    // bit 8 is added as well. In every other case bit 4 is added.
                    showOption |= 2;
                    if (Simulate && GLTransType != null)
                        showOption |= 8;
                    else
                        showOption |= 4;
                }
                if (PostOnlyDelivered)
                    showOption |= 32;
                // 18 is 16|2, so ReturnPDF also turns on bit 2. The core then reads the reply with
                // the GL transaction type, even when ShowInvoice is true.
                if (ReturnPDF)
                    showOption |= 18;
                if (SendXML)
                    showOption |= 64;
                if (SendByOutlook)
                    showOption |= 128;
                // A real posting marks the Debtor (DC type 1) or Creditor (DC type 2) cache dirty
                // before the request is sent. Any other DC type leaves the caches alone.
                if (!Simulate)
                {
                    if (order.__DCType() == 1)
                        api.setCacheDirty(typeof(Debtor));
                    else if (order.__DCType() == 2)
                        api.setCacheDirty(typeof(Creditor));
                }
                else
                    Documents = null;
                Task<InvoicePostingResult> task = api.PostInvoice(order, lines, Date, InvoiceNumber, showOption, InvoiceType, InvTransType, SendEmail, DocumentType, Emails, OnlyToThisEmail, GLTransType, Documents, AdditionalOrders);

                // The event receives this parameter object instead of the separate arguments.
                if (api.hasEventHandler)
                    api.callEvent(task, new object[] { this });
                return task;
            }
        }

        /// <summary>
        /// Post a project order
        /// </summary>
        /// <param name="order">Project order to be posted</param>
        /// <param name="lines">The OrderLines. If provided the passed lines will be added to the order</param>
        /// <param name="Date">The posting date(Invoice date)</param>
        /// <param name="Simulate">If true then we simulate the posting</param>
        /// <param name="GLTransType">Type of GL posting lines. Cache table will be reloaded</param>
        /// <param name="Documents">Listed of documents, Text and PDF. Will be added to the created LedgerTrans</param>
        /// <param name="PostOnlyDelivered">Post only delivered transactions</param>
        /// <returns></returns>
        public Task<InvoicePostingResult> PostProjectOrder(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, bool Simulate, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents, bool PostOnlyDelivered)
        {
            // The fixed base is 258 = 256|2. Bit 2 is always set, so the reply is always read with
            // the GL transaction type. Example: Simulate true with a GLTransType gives 258|1|8 =
            // 267.
            var showOption = 258;
            if (Simulate)
            {
                Documents = null;
                showOption |= 1;
                if (GLTransType != null)
                    showOption |= 8;
            }
            if (PostOnlyDelivered)
                showOption |= 32;

            // No invoice number, no email and no document type are sent. Unlike the bool-based
            // PostInvoice, this method doesn't mark the Debtor or Creditor cache dirty.
            var task = PostInvoice(order, lines, Date, null, showOption, null, null, false, 0, null, false, GLTransType, Documents);
            if (hasEventHandler)
                callEvent(task, new object[] { order, lines, Date, Simulate });
            return task;
        }
        
        public Task<InvoicePostingResult> PostInvoicePDF(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, string InvoiceNumber, bool Simulate, CompanyLayoutType DocumentType)
        {
            // 18 sets bits 16 and 2, and Simulate adds bit 1 (for example 19). Because bit 2 is
            // set and GLTransType is null here, the core reads the reply with a null type.
            var showOption = 18;
            if (Simulate)
                showOption |= 1;
            var task = PostInvoice(order, lines, Date, InvoiceNumber, showOption, null, null, false, DocumentType, null, false, null, null);
            if (hasEventHandler)
                callEvent(task, new object[] { order, lines, Date, InvoiceNumber, InvoiceNumber, Simulate, DocumentType });
            return task;            
        }

        public Task<InvoicePostingResult> PostInvoicePDF(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, long InvoiceNumber, bool Simulate, CompanyLayoutType DocumentType)
        {
            // The long invoice number is turned into text with NumberConvert.ToStringNull, and the
            // call then goes to the string overload.
            return PostInvoicePDF(order, lines, Date, NumberConvert.ToStringNull(InvoiceNumber), Simulate, DocumentType);
        }

        public Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, string InvoiceNumber, bool Simulate, DCInvoice InvoiceType = null, InvTrans InvTransType = null, bool SendEmail = false, bool ShowInvoice = true, CompanyLayoutType DocumentType = CompanyLayoutType.Invoice, string Emails = null, bool OnlyToThisEmail = false, GLTrans GLTransType = null, IEnumerable<TableAddOnData> Documents = null)
        {
            // Forwards with PostOnlyDelivered and ReturnPDF both false. Every bool-based overload
            // ends in the 16-argument PostInvoice.
            return PostInvoice(order, lines, Date, InvoiceNumber, Simulate, InvoiceType, InvTransType, SendEmail, ShowInvoice, DocumentType, Emails, OnlyToThisEmail, GLTransType, Documents, false, false);
        }

        public Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, long InvoiceNumber, bool Simulate, DCInvoice InvoiceType = null, InvTrans InvTransType = null, bool SendEmail = false, bool ShowInvoice = true, CompanyLayoutType DocumentType = CompanyLayoutType.Invoice, string Emails = null, bool OnlyToThisEmail = false, GLTrans GLTransType = null, IEnumerable<TableAddOnData> Documents = null)
        {
            // Same as the string overload, after the number has been converted with
            // NumberConvert.ToStringNull.
            return PostInvoice(order, lines, Date, NumberConvert.ToStringNull(InvoiceNumber), Simulate, InvoiceType, InvTransType, SendEmail, ShowInvoice, DocumentType, Emails, OnlyToThisEmail, GLTransType, Documents, false, false);
        }
        
        /// <summary>
        /// Post Order to Invoice or Order to Delivery
        /// </summary>
        /// <param name="order">Sales Order row or Purchase Order row.<br/>
        /// When CreditNote this parameter should become the invoice being credited</param>
        /// <param name="lines">Order Line. null will use the orderlines for the order.
        /// Those should have been created already.</param>
        /// <param name="Date">Date of posting the invoice. This date control crediting and invoice dates</param>
        /// <param name="InvoiceNumber">Invoice number.
        /// We evaluate this number to a Long, 
        /// If Login is made on a creditor-account. If left null or 0 we will auto-create one
        /// If Logged in on Debtor then we find the nummber serie for that client, if nothing is setup, we will use "Order No."</param>
        /// <param name="Simulate">true then we fake the posting</param>
        /// <param name="InvoiceType">Not used Currently set to null</param>
        /// <param name="InvTransType">Not used Currently set to null</param>
        /// <param name="SendEmail">true to send the invoice to debtor as email and print the cover page to printer</param>
        /// <param name="ShowInvoice">false will post to the debtor invoice table, <br/>
        /// But not create a pdf or send it as email</param>
        /// <param name="DocumentType">Which document to create, Invoice, Order, Offer, Production...</param>
        /// <param name="Emails">Commaseparated email list. Email will be sent to the debtor email and these emails.<br/>
        /// Those will become the send list if OnlyToThisEmail is false</param>
        /// <param name="OnlyToThisEmail">send the invoice only to these emails, rather that the debtor email</param>
        /// <param name="GLTransType">If you want faked GLTrans to be able to return the Voucher, To be used for simulate. </param>
        /// <param name="Documents">When order is created it is possible to attach TextFiles and PDF file to the invoice</param>
        /// <returns></returns>
        public Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, string InvoiceNumber, bool Simulate, DCInvoice InvoiceType, InvTrans InvTransType, bool SendEmail, 
            bool ShowInvoice, CompanyLayoutType DocumentType, 
            string Emails, bool OnlyToThisEmail, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents, bool PostOnlyDelivered)
        {
            // Adds ReturnPDF false and forwards to the full bool-based overload.
            return PostInvoice(order, lines, Date, InvoiceNumber, Simulate, InvoiceType, InvTransType, SendEmail, ShowInvoice, DocumentType, Emails, OnlyToThisEmail, GLTransType, Documents, PostOnlyDelivered, false);
        }

        public Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, long InvoiceNumber, bool Simulate, DCInvoice InvoiceType, InvTrans InvTransType,
            bool SendEmail, bool ShowInvoice, CompanyLayoutType DocumentType,
            string Emails, bool OnlyToThisEmail, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents, bool PostOnlyDelivered)
        {
            // Converts the invoice number and forwards with ReturnPDF false.
            return PostInvoice(order, lines, Date, NumberConvert.ToStringNull(InvoiceNumber), Simulate, InvoiceType, InvTransType, 
                SendEmail, ShowInvoice, DocumentType,
                Emails, OnlyToThisEmail, GLTransType, Documents, PostOnlyDelivered, false);
        }

        public Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, long InvoiceNumber, bool Simulate, DCInvoice InvoiceType, InvTrans InvTransType,
            bool SendEmail, bool ShowInvoice, CompanyLayoutType DocumentType,
            string Emails, bool OnlyToThisEmail, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents, bool PostOnlyDelivered, bool ReturnPDF)
        {
            // Converts the invoice number and passes ReturnPDF through unchanged.
            return PostInvoice(order, lines, Date, NumberConvert.ToStringNull(InvoiceNumber), Simulate, InvoiceType, InvTransType,
                SendEmail, ShowInvoice, DocumentType,
                Emails, OnlyToThisEmail, GLTransType, Documents, PostOnlyDelivered, ReturnPDF);
        }

        public Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, string InvoiceNumber, bool Simulate, DCInvoice InvoiceType, InvTrans InvTransType, bool SendEmail,
            bool ShowInvoice, CompanyLayoutType DocumentType,
            string Emails, bool OnlyToThisEmail, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents, bool PostOnlyDelivered, bool ReturnPDF)
        {
            // Turns the bools into ShowOption bits: 1 for Simulate; 2 plus 4 or 8 for ShowInvoice
            // false; 32 for PostOnlyDelivered; 16|2 for ReturnPDF. Example: a real posting with
            // ShowInvoice false gives 2|4 = 6.
            var ShowOption = Simulate ? 1 : 0;
            if (!ShowInvoice)
            {
                ShowOption |= 2;
                if (Simulate && GLTransType != null)
                    ShowOption |= 8;
                else
                    ShowOption |= 4;
            }
            if (PostOnlyDelivered)
                ShowOption |= 32;
            if (ReturnPDF)
                ShowOption |= 18;
            // Marks the Debtor or Creditor cache dirty before a real posting, chosen from
            // order.__DCType(). When simulating, attachments are dropped instead.
            if (!Simulate)
            {
                if (order.__DCType() == 1)
                    setCacheDirty(typeof(Debtor));
                else if (order.__DCType() == 2)
                    setCacheDirty(typeof(Creditor));
            }
            else
                Documents = null;

            var task = PostInvoice(order, lines, Date, InvoiceNumber, ShowOption, InvoiceType, InvTransType, SendEmail, DocumentType, Emails, OnlyToThisEmail, GLTransType, Documents);
            // The event gets the caller's original arguments, including the bools, not the
            // computed ShowOption.
            if (hasEventHandler)
                callEvent(task, new object[] { order, lines, Date, InvoiceNumber, Simulate, SendEmail, ShowInvoice, DocumentType, Emails, OnlyToThisEmail });
            return task;
        }
        
        /// <summary>
        /// This function will be called from all Post-Order calls, with different parameters
        /// </summary>
        /// <param name="order">Sales Order row or Purchase Order row. When CreditNote this parameter should become the invoice being credited</param>
        /// <param name="lines">Order Line. null will use the orderlines for the order. Those should have been created already.</param>
        /// <param name="Date">Date of posting the invoice. This date control crediting and invoice dates</param>
        /// <param name="InvoiceNumber">Invoice number. We evaluate this number to a Long, </param>
        ///                             If Login is made on a creditor-account. If left null or 0 we will auto-create one
        ///                             If Logged in on Debtor then we find the nummber serie for that client, if nothing is setup, we will use "Order No."
        /// <param name="InvoiceType">Not used Currently set to null</param>
        /// <param name="InvTransType">Not used Currently set to null</param>
        /// <param name="SendEmail">true to send the invoice to debtor as email and print the cover page to printer</param>
        /// <param name="DocumentType">Which document to create, Invoice, Order, Offer, Production...</param>
        /// <param name="Emails">Commaseparated email list. Email will be sent to the debtor email and these emails.
        /// Those will become the send list if OnlyToThisEmail is false</param>
        /// <param name="OnlyToThisEmail">send the invoice only to these emails, rather that the debtor email</param>
        /// <param name="GLTransType">If you want faked GLTrans to be able to return the Voucher, To be used for simulate. </param>
        /// <param name="Documents">When order is created it is possible to attach TextFiles and PDF file to the invoice</param>
        /// <param name="AdditionalOrders">When user makes a netting, and other orders have been selected as well, they will also be paid as part of this order</param>
        /// <returns></returns>
        Task<InvoicePostingResult> PostInvoice(DCOrder order, IEnumerable<DCOrderLine> lines, DateTime Date, string InvoiceNumber, int ShowOption, DCInvoice InvoiceType, 
                                                InvTrans InvTransType, bool SendEmail, CompanyLayoutType DocumentType, 
                                                string Emails, bool OnlyToThisEmail, GLTrans GLTransType, IEnumerable<TableAddOnData> Documents, IEnumerable<DCOrder> AdditionalOrders = null)
        {
            // Every overload ends here. It writes the full posting request and always completes
            // with an InvoicePostingResult. The task never faults, and errors are reported through
            // ledgerRes.Err.
            CheckCompany(order);
            var send = InitCall(UpdateInvoiceGuid);
            Streaming.writeSmallDate(Date, send);
            send.writeNum(ShowOption);
            // A RowId of 0 means the order isn't stored yet. In that case the whole order object
            // is streamed right after the DC type, so the server can read it from the request.
            send.writeNum(order.RowId);
            var DCType = order.__DCType();
            send.write(DCType);
            if (order.RowId == 0)
                send.ToStream(order);
            // A true byte followed by the lines tells the server to use these lines. A zero byte
            // means none were given.
            if (lines != null)
            {
                send.write(true);
                send.ToStream(lines, false);
            }
            else
                send.writeByte0();
            send.write(InvoiceNumber);
            send.write(SendEmail);
            send.write((byte)DocumentType);
            // OnlyToThisEmail is only sent when an email list is present. Without one, a single
            // zero byte stands in for both values.
            if (Emails != null)
            {
                send.write(Emails);
                send.write(OnlyToThisEmail);
            }
            else
                send.writeByte0();
            if (Documents != null)
            {
                send.write(true);
                send.ToStream(Documents, false);
            }
            else
                send.writeByte0();

            // The count comes first, then one RowId per order. Count() and foreach each enumerate
            // AdditionalOrders, so a lazy sequence is evaluated twice. Each order goes through
            // CheckCompany before its RowId is written.
            if (AdditionalOrders != null)
            {
                send.writeNum(AdditionalOrders.Count());
                foreach (var ao in AdditionalOrders)
                {
                    CheckCompany(ao);
                    send.writeNum(ao.RowId);
                }
            }
            else
                send.writeByte0();

            var tcs = new TaskCompletionSource<InvoicePostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The continuation always sets a result, so callers check ledgerRes.Err instead of
            // catching exceptions.
            Call(send).ContinueWith(e =>
            {
                InvoicePostingResult result = new InvoicePostingResult();
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    result.ledgerRes.Err = ErrorCodes.UniAPIExecution;
                }
                else
                {
                    // A null reply leaves the result empty and copies the current _LastError into
                    // ledgerRes.Err.
                    byte[] ret = unpack(e.Result);
                    if (ret != null)
                    {
                        var stream = StreamingManagerReuse.Create(CompanyId, 0, ret);
                        // When bit 2 is clear, the reply holds invoice data. The concrete classes
                        // come from the InvoiceType and InvTransType arguments if given. Otherwise
                        // the defaults are CreditorInvoiceClient for DC type 2,
                        // DebtorInvoiceClient for any other type, and InvTransClient for lines.
                        if ((ShowOption & 2) == 0)
                        {
                            InvoiceTypes types = new InvoiceTypes();
                            types.InvTransType = InvTransType?.GetType() ?? typeof(Torlatec.ClientTools.DataModel.InvTransClient);
                            types.DCInvoiceType = InvoiceType?.GetType() ?? (DCType == 2 ? typeof(Torlatec.ClientTools.DataModel.CreditorInvoiceClient) : typeof(Torlatec.ClientTools.DataModel.DebtorInvoiceClient));
                            stream.clientParm = types;
                        }
                        else
                            stream.type = GLTransType?.GetType();
                        stream.ToObject(result);
                        // Each path releases the stream after ToObject has read it, and the stream
                        // is never used after that.
                        stream.Release();
                    }
                    else
                        result.ledgerRes.Err = _LastError;
                }
                tcs.TrySetResult(result);
            }, TaskContinuationOptions.None);

            return tcs.Task;
        }

        /// <summary>
        /// Converts the number with NumberConvert.ToStringNull and searches by text.
        /// </summary>
        public Task<string> SearchOpenInvoice(GLJournalAccountType DCType, long Invoice)
        {
            return SearchOpenInvoice(DCType, NumberConvert.ToStringNull(Invoice));
        }

        /// <summary>
        /// Finds the account that holds an open invoice with this number. A fault or an empty reply
        /// gives null instead of an exception, so null stands for both "not found" and "failed".
        /// Only a fault sets _LastError.
        /// </summary>
        public Task<string> SearchOpenInvoice(GLJournalAccountType DCType, string Invoice)
        {
            var ret = InitCall(new Guid("658bff78-3872-45d6-890b-4b88a5034a1e"));
            ret.write(Invoice);
            ret.write((byte)DCType);

            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(ret).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetResult(null);
                }
                else
                {
                    String account;
                    byte[] parm = unpack(e.Result);
                    if (parm != null)
                    {
                        // The reply is one string, the account, read and then released.
                        var stream = StreamingManagerReuse.Create(CompanyId, 0, parm);
                        account = stream.readString();
                        stream.Release();
                    }
                    else
                        account = null;
                    tcs.TrySetResult(account);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Number-based form. It converts with NumberConvert.ToStringNull and passes Account
        /// through.
        /// </summary>
        public Task<DCTransOpen> SearchOpenInvoiceTrans(GLJournalAccountType DCType, long Invoice, string Account)
        {
            return SearchOpenInvoiceTrans(DCType, NumberConvert.ToStringNull(Invoice), Account);
        }

        /// <summary>
        /// Like SearchOpenInvoice, but it returns the open transaction itself. Account is optional
        /// and written as a possibly null string. A fault or an empty reply gives null.
        /// </summary>
        public Task<DCTransOpen> SearchOpenInvoiceTrans(GLJournalAccountType DCType, string Invoice, string Account = null)
        {
            var ret = InitCall(new Guid("77c023f4-2371-4493-bb17-62337c122bb9"));
            ret.write(Invoice);
            ret.write((byte)DCType);
            Streaming.writeString(Account, ret);

            var tcs = new TaskCompletionSource<DCTransOpen>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(ret).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetResult(null);
                }
                else
                {
                    DCTransOpen openTrans;
                    byte[] parm = unpack(e.Result);
                    if (parm != null)
                    {
                        var stream = StreamingManagerReuse.Create(CompanyId, 0, parm);
                        // Only GLJournalAccountType.Debtor gets DebtorTransOpen. Every other
                        // account type is read into CreditorTransOpen.
                        if (DCType == GLJournalAccountType.Debtor)
                            openTrans = new DebtorTransOpen();
                        else
                            openTrans = new CreditorTransOpen();
                        stream.ToObject(openTrans);
                        stream.Release();
                    }
                    else
                        openTrans = null;
                    tcs.TrySetResult(openTrans);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Gets an invoice's lines as instances of InvTransType's runtime type. InvTransType must
        /// not be null, because GetType is called on it. A fault is passed on as an exception,
        /// unlike the search methods.
        /// </summary>
        public Task<InvTrans[]> GetInvoiceLines(DCInvoice Invoice, InvTrans InvTransType, bool HiddenLines = false)
        {
            CheckCompany(Invoice);
            var parm = InitCall(new Guid("34e4550e-7e31-488b-bfcf-11fdc547dd46"));
            parm.write(Invoice.__DCType());
            Streaming.writeString(Invoice._DCAccount, parm);
            parm.writeNum(Invoice.RowId);
            // The delivery account is part of the key as well, written as a possibly null string
            // between RowId and date.
            Streaming.writeString(Invoice._DeliveryAccount, parm);
            Streaming.writeSmallDate(Invoice._Date, parm);
            parm.write(HiddenLines);
            var tcs = new TaskCompletionSource<InvTrans[]>(TaskCreationOptions.RunContinuationsAsynchronously);

            Call(parm).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetException(e.Exception);
                }
                else
                {
                    InvTrans[] invTrans;
                    byte[] ret = unpack(e.Result);
                    if (ret != null)
                    {
                        var stream = StreamingManagerReuse.Create(CompanyId, 0, ret);
                        // ToArray builds the array with the caller's concrete type, so the cast to
                        // InvTrans[] holds only if that type derives from InvTrans.
                        invTrans = (InvTrans[])stream.ToArray(InvTransType.GetType());
                        // An optional block follows the array. If its leading flag is true, there
                        // is one flag per line in array order, and each true flag is followed by
                        // four strings. The reads must match the server's write order exactly.
                        if (stream.readBoolean())
                        {
                            foreach (var i in invTrans)
                            {
                                if (stream.readBoolean())
                                {
                                    // The user item number and EAN are always overwritten, even
                                    // with null. Text is replaced only when the server sends a
                                    // non-null value.
                                    i._UserItemNumber = stream.readString();
                                    var txt = stream.readString();
                                    if (txt != null)
                                        i._Text = txt;
                                    txt = stream.readString();
                                    if (txt != null)
                                    {
                                        // The server's note is put in front of an existing note.
                                        // Example: existing note "A" and server text "B" give
                                        // "B\nA".
                                        if (i._Note == null)
                                            i._Note = txt;
                                        else
                                            i._Note = txt + "\n" + i._Note;
                                    }
                                    i._EAN = stream.readString();
                                }
                            }
                        }
                        stream.Release();
                    }
                    else
                        invTrans = null;
                    tcs.TrySetResult(invTrans);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Imports one invoice with its lines. The request starts with a version byte of 1, then
        /// the DC type, the invoice and the lines.
        /// </summary>
        public Task<ErrorCodes> ImportInvoice(DCInvoice Invoice, IEnumerable<InvTrans> Lines)
        {
            var send = InitCall(new Guid("394bea17-5ba0-48f4-a29b-ab7efb9b9247"));
            send.writeByte((byte)1); // ver 1
            send.write(Invoice.__DCType());
            send.ToStream(Invoice);
            send.ToStream(Lines, false);
            return CallErrorCode(send);
        }

        /// <summary>
        /// Pairs an invoice with its lines so ImportInvoices can stream several at once.
        /// </summary>
        public class InvoiceSet
        {
            public DCInvoice Invoice;
            public IEnumerable<InvTrans> Lines;
        }

        /// <summary>
        /// Uses the same operation GUID as ImportInvoice, but starts with the number of invoices
        /// instead of a version byte, then writes the DC type, invoice and lines for each one.
        /// </summary>
        public Task<ErrorCodes> ImportInvoices(ICollection<InvoiceSet> Invoices)
        {
            var send = InitCall(new Guid("394bea17-5ba0-48f4-a29b-ab7efb9b9247"));
            send.writeNum(Invoices.Count());
            foreach (var inv in Invoices)
            {
                send.write(inv.Invoice.__DCType());
                send.ToStream(inv.Invoice);
                send.ToStream(inv.Lines, false);
            }
            return CallErrorCode(send);
        }

        /// <summary>
        /// Fills the caller's DebtorMessage in place for one message type and language. The result
        /// is Succeeded when data came back, Cannot_GetTable on an empty reply, and UniAPIExecution
        /// on a fault. The task itself never faults.
        /// </summary>
        public Task<ErrorCodes> GetMessage(DebtorMessage Message, Language lang, DebtorEmailType messageType)
        {
            var send = InitCall(new Guid("39287684-692b-4c0d-a571-94c357cc086e"));
            send.write((byte)messageType);
            send.write((byte)lang);
            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);

            Call(send).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetResult(ErrorCodes.UniAPIExecution);
                }
                else
                {
                    ErrorCodes err;
                    byte[] ret = unpack(e.Result);
                    if (ret != null)
                    {
                        var stream = StreamingManagerReuse.Create(CompanyId, 0, ret);
                        stream.ToObject(Message);
                        stream.Release();
                        err = ErrorCodes.Succeeded;
                    }
                    else
                        err = ErrorCodes.Cannot_GetTable;

                    tcs.TrySetResult(err);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Works like GetMessage, but also sends a setup name and fills the caller's
        /// DebtorEmailSetup in place. It uses the same three error outcomes and never faults the
        /// task.
        /// </summary>
        public Task<ErrorCodes> GetEmailSetup(DebtorEmailSetup eSetup, Language lang, DebtorEmailType emailType, string emailSetupName)
        {
            var send = InitCall(new Guid("1db4aa4c-5743-4848-a361-35f19fbc591e"));
            send.write((byte)emailType);
            send.write((byte)lang);
            send.write(emailSetupName);

            var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);

            Call(send).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UniAPIExecution;
                    tcs.TrySetResult(ErrorCodes.UniAPIExecution);
                }
                else
                {
                    ErrorCodes err;
                    byte[] ret = unpack(e.Result);
                    if (ret != null)
                    {
                        var stream = StreamingManagerReuse.Create(CompanyId, 0, ret);
                        stream.ToObject(eSetup);
                        stream.Release();
                        err = ErrorCodes.Succeeded;
                    }
                    else
                        err = ErrorCodes.Cannot_GetTable;

                    tcs.TrySetResult(err);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Saves only the note of one invoice line. The line is found by DC type, account, line
        /// number, invoice RowId and date. A null note is sent as a null string.
        /// </summary>
        public Task<ErrorCodes> UpdateNote(InvTrans InvoiceLine)
        {
            CheckCompany(InvoiceLine);
            var send = InitCall(new Guid("448d876e-25bb-4e96-bd30-33a393b05ce2"));
            send.write(InvoiceLine.__DCType());
            Streaming.writeString(InvoiceLine._DCAccount, send);
            send.writeNum(InvoiceLine._LineNumber);
            send.writeNum(InvoiceLine._InvoiceRowId);
            Streaming.writeSmallDate(InvoiceLine._Date, send);
            Streaming.writeString(InvoiceLine._Note, send);
            return CallErrorCode(send);
        }

        /// <summary>
        /// Adding cost lines is allowed only for DC type 2 invoices.
        /// </summary>
        public Task<ErrorCodes> InvoiceAddCost(DCInvoice Invoice, IEnumerable<CreditorOrderCostLine> Lines)
        {
            CheckCompany(Invoice);
            if (Invoice.__DCType() != 2)
            {
                // For any other DC type, CompanyErr is called with the invoice's company and null
                // is returned instead of a task, so a caller has to test for null before awaiting.
                CompanyErr(Invoice.CompanyId);
                return null;
            }

            // The request holds the account, RowId, date and the cost lines, and the result is
            // just an error code.
            var send = InitCall(new Guid("485fa1ca-7c78-4b8a-b23b-c9c09448e1a9"));
            send.write(Invoice._DCAccount);
            send.writeNum(Invoice.RowId);
            Streaming.writeSmallDate(Invoice._Date, send);
            send.ToStream(Lines, false);
            return CallErrorCode(send);
        }
    }
}

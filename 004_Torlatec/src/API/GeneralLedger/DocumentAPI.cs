using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.API.Service;
using static Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    /// <summary>DocumentAPI class to manage documents in Torlatec. All methods have been implemented as Async.
    ///Read about <a href='Documents_introduction.htm#DocumentsIntroduction'>How to work with Documents in C# </a> and <a href='Openapi.htm#OpenDocuments'>how to work with document from API</a>.</summary>
    public class DocumentAPI : BaseAPI
    {
        /// <summary>
        /// Each Guid names one server-side operation; the server dispatches on it, so a value must
        /// never change or be reused for another call.
        /// </summary>
        static Guid CreateAttachmentGuid = new Guid("599b0268-7579-4d7d-9e22-79f586b297a4");
        static Guid EnvelopeContentGuid = new Guid("1af56976-74f0-4e92-bc68-b12722bbdc8b");
        static Guid DocInJournalsGuid = new Guid("120c78e7-2e72-3683-9faa-a2d5114aad83");
        static Guid EnvelopeGuid = new Guid("1082eadb-6ea9-44b7-8695-a3ab290922bb");
        static Guid ReadDocGuid = new Guid("66371555-6eb9-4652-8494-ec7d640761df");
        static Guid SetStatusGuid = new Guid("77b0701f-5960-418c-a5b6-15098c5fcedf");
        static Guid SetStatusByKeyGuid = new Guid("2c93f649-4e7a-43ac-b14e-aae5d8854a15");
        static Guid ForApprovalGuid = new Guid("3324d602-48f1-4b82-91a8-ea701bd42ec0");
        static Guid SendGuid = new Guid("3a92c127-4bd5-7f54-bf9f-ffb3db60e01c");
        static Guid ApproverGuid = new Guid("76ac7d66-5f2d-44c0-a8d4-66b4f280a907");
        static Guid ScanUploadGuid = new Guid("78c17a79-064b-4840-992e-67ae58efb5f4");
        static Guid MoveGuid = new Guid("c4347425-27cd-4546-acdc-270da4dbec1b");

        #region Constructor
        ///<summary> Constructor taking Session and a company entity as arguments.</summary>
        ///<param name="session">Active session to Torlatec Server</param>
        ///<param name="CompanyEntity">The company on Torlatec server which is active in current session</param>
        public DocumentAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        /// <summary>Constructor taking BaseAPI as parameter</summary>
        /// <param name="api">API object, which has been initialized for an active session and active company.</param>
        public DocumentAPI(BaseAPI api) : base(api) { }
        #endregion

        /// <summary>Create an attachment to a document in Torlatec. The Document should already exist and can be created with the CrudAPI on a table called Documents (DebtorOrder, CreditorOrder, PurchaseOrder, SalesOrder. GLAccount, Debtor, Creditor and Employee are allowed.
        ///Read more about <a href='Create_an_Attachment_to_a_GLAccount.htm#CreateAttachmnets'>Create an attachment to a GLAccount from excel</a>.</summary>
        /// <param name="doc">The document to create an attachment on.</param>
        /// <param name="DeleteDocument">If true the file will be deleted on completion</param>
        /// <returns>Errorcode if error has occured.</returns>
        public Task<ErrorCodes> CreateAttachment(Document doc, bool DeleteDocument)
        {
            CheckCompany(doc);
            var reuse = InitCall(CreateAttachmentGuid);
            // Fields are written in the order the server reads them: row id, account, delete flag,
            // account type, order id.
            StreamingManager.writeNum(doc.RowId, reuse);
            Streaming.writeString(doc._CreditorAccount, reuse);
            reuse.write(DeleteDocument);
            // Account type 2 is written as a constant here, while the other overloads take it from
            // the entity.
            reuse.write((byte)2);
            // A single zero byte stands for "no order", matching the trailing writeNum of the
            // order id in the other overloads.
            reuse.writeByte0();
            return CallErrorCode(reuse);
        }

        /// <summary>Create an attachment to a document in Torlatec on a DCOrder. The Document should already exist and can be created with the CrudAPI.
        ///Read more about <a href='Create_an_Attachment_to_a_GLAccount.htm#CreateAttachmnets'>Create an attachment to a GLAccount from excel</a>.</summary>
        /// <param name="doc">The document to create an attachment on.</param>
        /// <param name="ForOrder">DCOrder account to load the attachment on.</param>
        /// <param name="DeleteDocument">If true the file will be deleted on completion</param>
        /// <returns>Errorcode if error has occured.</returns>
        public Task<ErrorCodes> CreateAttachment(Document doc, DCOrder ForOrder, bool DeleteDocument)
        {
            CheckCompany(doc);
            var reuse = InitCall(CreateAttachmentGuid);
            reuse.writeNum(doc.RowId);
            reuse.write(ForOrder._DCAccount);
            reuse.write(DeleteDocument);
            // The order's own type code is sent, and its RowId follows so the attachment lands on
            // that order, not only on its account.
            reuse.write(ForOrder.__DCType());
            reuse.writeNum(ForOrder.RowId);
            return CallErrorCode(reuse);
        }


        /// <summary>Create an attachment to a document in Torlatec on a DCAccount. The Document should already exist and can be created with the CrudAPI.
        ///Read more about <a href='Create_an_Attachment_to_a_GLAccount.htm#CreateAttachmnets'>Create an attachment to a GLAccount from excel</a>.</summary>
        /// <param name="doc">The document to create an attachment on.</param>
        /// <param name="ForAccount">DCAccount account to load the attachment on.</param>
        /// <param name="DeleteDocument">If true the file will be deleted on completion</param>
        /// <returns>Errorcode if error has occured.</returns>
        public Task<ErrorCodes> CreateAttachment(Document doc, DCAccount ForAccount, bool DeleteDocument)
        {
            CheckCompany(doc);
            var reuse = InitCall(CreateAttachmentGuid);
            reuse.writeNum(doc.RowId);
            reuse.write(ForAccount._Account);
            reuse.write(DeleteDocument);
            reuse.write(ForAccount.__DCType());
            // A zero byte takes the place of the order id, since an account attachment has no
            // order.
            reuse.writeByte0();
            return CallErrorCode(reuse);
        }

        /// <summary>Create an attachment to a document in Torlatec on a GLAccount. The Document should already exist and can be created with the CrudAPI.
        ///Read more about <a href='Create_an_Attachment_to_a_GLAccount.htm#CreateAttachmnets'>Create an attachment to a GLAccount from excel</a>.</summary>
        /// <param name="doc">The document to create an attachment on.</param>
        /// <param name="Key">Id of the account to load the attachment on.</param>
        /// <param name="DeleteDocument">If true the file will be deleted on completion</param>
        /// <returns>Errorcode if error has occured.</returns>
        public Task<ErrorCodes> CreateAttachment(Document doc, IdKey Key, bool DeleteDocument)
        {
            // This overload runs no CheckCompany on the document, unlike the typed overloads.
            var reuse = InitCall(CreateAttachmentGuid);
            // ForOrderId stays 0 unless Key is a DCOrder, so the trailing number is zero for
            // accounts and projects.
            int AccType, ForOrderId = 0;

            // The key string is the default account; only an order replaces it with its DC
            // account.
            string ForAccount = Key.KeyStr;
            {
                // Type tests run in a fixed order: GLAccount 0, Project 3, DCOrder, DCAccount, and
                // anything else falls back to 0.
                var acc = Key as GLAccount;
                if (acc != null)
                    AccType = 0;
                else if (Key is Torlatec.DataModel.Project)
                    AccType = 3;
                else
                {
                    var ord = Key as DCOrder;
                    if (ord != null)
                    {
                        ForAccount = ord._DCAccount;
                        ForOrderId = ord.RowId;
                        AccType = ord.__DCType();
                        // An order whose DC type is 3 is sent as 1, so an order never goes out
                        // with code 3, which projects use.
                        if (AccType == 3)
                            AccType = 1;
                    }
                    else
                    {
                        var dc = Key as DCAccount;

                        if (dc != null)
                            AccType = dc.__DCType();
                        else AccType = 0;
                    }
                }
            }

            reuse.writeNum(doc.RowId);
            reuse.write(ForAccount);
            reuse.write(DeleteDocument);
            // The type is narrowed to a byte on the wire, so any DC type code must fit in 0..255.
            reuse.write((byte)AccType);
            reuse.writeNum(ForOrderId);
            return CallErrorCode(reuse);
        }

        /// <summary> Extract the content of an envelope.
        ///Read more about <a href='Create_Envelope_from_excel.htm#createDocEnvelope'>Envelope</a>.</summary>
        /// <param name="folder">The envelope document to query contents for.</param>
        /// <param name="LoadData">True to fetch data; otherwise false to fetch items only</param>
        public Task<DataModel.Document[]> GetEnvelopeContent(DataModel.Document folder, bool LoadData)
        {
            CheckCompany(folder);
            var reuse = InitCall(EnvelopeContentGuid);
            reuse.writeNum(folder.RowId);
            reuse.write(LoadData);
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside the
            // network continuation.
            TaskCompletionSource<DataModel.Document[]> tcs = new TaskCompletionSource<DataModel.Document[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(reuse).ContinueWith(e =>
            {
                // On failure the task completes with null instead of faulting; callers must check
                // for null and read LastError.
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.DatabaseException;
                     tcs.TrySetResult(null);
                }
                else
                {
                    var entity = UnpackCompression(folder, e.Result);
                    // A null unpack result is passed through as null, so an empty or failed reply
                    // yields null, not an empty array.
                    var res = entity == null ? null : (DataModel.Document[])entity;
                    tcs.TrySetResult(res);
                }
            });
            return tcs.Task;
        }

        /// <summary> Get RowIds of all Documents selected in Journal lines.
        ///Read more about <a href='Create_an_Attachment_to_a_GLAccount.htm#CreateAttachmnets'>Create an attachment to a GLAccount from excel</a>.</summary>
        public Task<List<int>> DocumentsInJournals()
        {
            var tcs = new TaskCompletionSource<List<int>>(TaskCreationOptions.RunContinuationsAsynchronously);
            var reuse = InitCall(DocInJournalsGuid);

            // Like the envelope content call, a fault ends in a null result and sets LastError to
            // DatabaseException.
            Call(reuse).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.DatabaseException;
                    tcs.TrySetResult(null);
                }
                else
                {
                    var rows = unpack(e.Result);
                    List<int> docs;
                    if (rows != null)
                    {
                        var reader = StreamingManagerReuse.Create(base.CompanyId, 0, rows);
                        docs = new List<int>();
                        int n;
                        // The reply is a list of row ids ended by a zero, so a document with RowId
                        // 0 could never be reported.
                        while ((n = (int)reader.readNum()) != 0)
                            docs.Add(n);
                        // The reader is released only after the zero terminator has been read.
                        reader.Release();
                    }
                    else
                        docs = null;
                    tcs.TrySetResult(docs);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary> Convert a Document to an envelope of documents.
        ///Read more about <a href='Create_Envelope_from_excel.htm#createDocEnvelope'>Envelope</a>.</summary>
        /// <param name="Envelope">The document which becomes an envelope; if it is already an envelope it will erase its content.</param>
        /// <param name="documents">Documents to insert in envelope; can be null which means the envelope document becomes an empty envelope.</param>
        public Task<ErrorCodes> CreateEnvelope(DataModel.Document Envelope, IEnumerable<DataModel.Document> documents)
        {
            return ToEnvelope(Envelope, documents, 1);
        }

        /// <summary> Delete all documents in an envelope, by removing the envelope marking.
        ///Read more about <a href='Create_Envelope_from_excel.htm#createDocEnvelope'>Envelope</a>.</summary>
        /// <param name="Envelope">The document to delete all documents in the envelope.</param>
        public Task<ErrorCodes> DeleteEnvelope(DataModel.Document Envelope)
        {
            return ToEnvelope(Envelope, null, 2);
        }

        /// <summary> Add documents to an envelope.
        ///Read more about <a href='Create_Envelope_from_excel.htm#createDocEnvelope'>Envelope</a>.</summary>
        /// <param name="Envelope">The envelope document to add documents to.</param>
        /// <param name="documents">Documents to add to the envelope.</param>
        public Task<ErrorCodes> AppendToEnvelope(DataModel.Document Envelope, IEnumerable<DataModel.Document> documents)
        {
            return ToEnvelope(Envelope, documents, 3);
        }

        /// <summary> Remove documents from an envelope.
        ///Read more about <a href='Create_Envelope_from_excel.htm#createDocEnvelope'>Envelope</a>.</summary>
        /// <param name="Envelope">The envelope document to remove documents from.</param>
        /// <param name="documents">The documents to remove from envelope.</param>
        public Task<ErrorCodes> RemoveFromEnvelope(DataModel.Document Envelope, IEnumerable<DataModel.Document> documents)
        {
            return ToEnvelope(Envelope, documents, 4);
        }

        /// <summary>
        /// Operation codes: 1 create, 2 delete, 3 append, 4 remove; the server reads this byte
        /// first.
        /// </summary>
        private Task<ErrorCodes> ToEnvelope(DataModel.Document Envelope, IEnumerable<DataModel.Document> documents, byte operation)
        {
            // Only creation may start from an ordinary document; every other operation requires
            // Envelope to be marked as an envelope already.
            if (operation != 1) // 1 = create envelope, can be any document
            {
                CheckCompany(Envelope);
                if (!Envelope._Envelope)
                    throw new TorlatecException("Document is not an Envelope");
            }
            var reuse = InitCall(EnvelopeGuid);
            reuse.write(operation);
            reuse.writeNum(Envelope.RowId);

            if (documents != null)
            {
                // Count enumerates the sequence once before the loop enumerates it again, so a
                // one-shot enumerable would be read twice.
                var lst = new List<Torlatec.DataModel.DocumentEnvelope>(Enumerable.Count<DataModel.Document>(documents));
                foreach (var doc in documents)
                {
                    // Nesting is refused on the client: any envelope in the list throws before
                    // anything is sent.
                    if (doc._Envelope)
                        throw new TorlatecException("Cannot have Envelope in Envelope");
                    CheckCompany(doc);
                    var DocEnv = new DataModel.DocumentEnvelope(doc);
                    lst.Add(DocEnv);
                }
                // Each document is wrapped in a DocumentEnvelope and streamed as a list in the
                // original order.
                reuse.ToStream(lst, false);
            }
            else
            { // hack to indicate down deep we only want to clear the envelope; will be fixed in next level by checking (header) operation == 2
                // With no documents, a zero count, a zero byte and a true flag are written so the
                // payload still has the shape of a list.
                reuse.write(0);
                reuse.writeByte0();
                reuse.write(true); // only as a separator
            }
            // Text and content type are appended only for create, and the server reads them after
            // the list.
            if (operation == 1) // envelope create
            {
                reuse.write(Envelope._Text);
                reuse.write((byte)Envelope._Content);
            }
            TaskCompletionSource<ErrorCodes> tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(reuse).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.DatabaseException;
                    // Unlike the query methods, a transport failure here faults the task rather
                    // than returning an error code.
                    tcs.TrySetException(e.Exception);
                }
                else
                {
                    var rows = unpack(e.Result);
                    ErrorCodes ret;
                    if (rows != null)
                    {
                        var reader = StreamingManagerReuse.Create(base.CompanyId, 0, rows);
                        // A successful reply overwrites the passed Envelope object with the
                        // server's copy, so the caller sees updated fields.
                        reader.ToObject(Envelope);
                        reader.Release();
                        ret = ErrorCodes.Succes;
                    }
                    else
                        ret = LastError;
                    tcs.TrySetResult(ret);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>Get the Document based on the global key and set it to Doc
        ///Read more about <a href='Create_an_Attachment_to_a_GLAccount.htm#CreateAttachmnets'>Create an attachment to a GLAccount from excel</a>.</summary>
        /// <param name="Doc">The Doc object which will be populated with the details received</param>
        /// <param name="Key">The Guid which needs be used to query</param>
        public Task<ErrorCodes> ReadDocument(DataModel.Document Doc, Guid Key)
        {
            // The call is made through the session with company id 0, so lookup by global key is
            // not tied to the current company and no CheckCompany is done.
            var reuse = session.InitCall(ReadDocGuid, 0, this.Version);
            // The Guid is sent as its raw 16 bytes in the order ToByteArray returns them.
            reuse.write(Key.ToByteArray(), 0, 16);

            TaskCompletionSource<ErrorCodes> tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(reuse).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.DatabaseException;
                    tcs.TrySetException(e.Exception);
                }
                else
                {
                    var rows = unpack(e.Result);
                    ErrorCodes ret;
                    if (rows != null)
                    {
                        // The reader is created for company 0 to match the company-less call.
                        var reader = StreamingManagerReuse.Create(0, 0, rows);
                        reader.ToObject(Doc);
                        reader.Release();
                        ret = ErrorCodes.Succes;
                    }
                    else
                        ret = LastError;
                    tcs.TrySetResult(ret);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary> Approve a document. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">The Document object for which approval needs to be signed.</param>
        /// <param name="ApproveFor">Employee who approved the document, specify null if the document is approved for self.</param>
        /// <param name="Note">Note of approval.</param>
        private Task<ErrorCodes> DocumentSetStatus(DataModel.Document Doc, DataModel.Employee ApproveFor, byte Folder, string Note)
        {
            CheckCompany(Doc);
            var reuse = InitCall(SetStatusGuid);
            reuse.writeNum(Doc.RowId);
            // A null employee number means the status is set for the current user.
            reuse.write(ApproveFor != null ? ApproveFor._Number : null);
            // Folder codes used by the public wrappers: 2 approve, 3 reject, 4 wait.
            reuse.write(Folder);
            reuse.write(Note);
            return CallErrorCode(reuse);
        }

        /// <summary> Approve a document. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">The Document object for which approval needs to be signed.</param>
        /// <param name="ApproveFor">Employee who approved the document, specify null if the document is approved for self.</param>
        /// <param name="Note">Note of approval.</param>
        public Task<ErrorCodes> DocumentSetApprove(DataModel.Document Doc, string Note, DataModel.Employee ApproveFor = null)
        {
            return DocumentSetStatus(Doc, ApproveFor, 2, Note);
        }

        /// <summary> Reject a document. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">The Document object for which approval needs to be signed.</param>
        /// <param name="ApproveFor">Employee who approved the document, specify null if the document is approved for self.</param>
        /// <param name="Note">Note of approval.</param>
        public Task<ErrorCodes> DocumentSetReject(DataModel.Document Doc, string Note, DataModel.Employee ApproveFor = null)
        {
            return DocumentSetStatus(Doc, ApproveFor, 3, Note);
        }

        /// <summary> Set document on wait. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">The Document object for which approval needs to be signed.</param>
        /// <param name="ApproveFor">Employee who approved the document, specify null if the document is approved for self.</param>
        /// <param name="Note">Note of approval.</param>
        public Task<ErrorCodes> DocumentSetWait(DataModel.Document Doc, string Note, DataModel.Employee ApproveFor = null)
        {
            return DocumentSetStatus(Doc, ApproveFor, 4, Note);
        }

        /// <summary>
        /// The key-based variant writes folder and note before the 16-byte key, in the opposite
        /// order to the row-based variant.
        /// </summary>
        private Task<ErrorCodes> DocumentSetStatus(Guid Key, byte Folder, string Note)
        {
            var reuse = session.InitCall(SetStatusByKeyGuid, 0, this.Version);
            reuse.write(Folder);
            reuse.write(Note);
            reuse.write(Key.ToByteArray(), 0, 16);
            return CallErrorCode(reuse);
        }

        /// <summary> Approve a document. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Key">The Document Guid for which approval needs to be signed.</param>
        /// <param name="Note">Note of approval.</param>
        public Task<ErrorCodes> DocumentSetApprove(Guid Key, string Note)
        {
            return DocumentSetStatus(Key, 2, Note);
        }

        /// <summary> Reject a document. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Key">The Document Guid for which approval needs to be signed.</param>
        /// <param name="Note">Note of approval.</param>
        public Task<ErrorCodes> DocumentSetReject(Guid Key, string Note)
        {
            return DocumentSetStatus(Key, 3, Note);
        }

        /// <summary> Set document on wait. After this user still needs to be approve with comment for the document to be verified
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Key">The Document Guid for which approval needs to be signed.</param>
        /// <param name="Note">Note of approval.</param>
        public Task<ErrorCodes> DocumentSetWait(Guid Key, string Note)
        {
            return DocumentSetStatus(Key, 4, Note);
        }

        /// <summary> Get's a list of document pending approval
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="SelectType">Return type which api needs to populate</param>
        /// <param name="ApproveFor">Return documents for a employee, if null then for current user</param>
        public Task<Document[]> DocumentsForApproval(Document SelectType, Employee ApproveFor = null)
        {
            var reuse = InitCall(ForApprovalGuid);
            // Null selects documents pending for the current user.
            reuse.write(ApproveFor != null ? ApproveFor._Number : null);
            TaskCompletionSource<Document[]> tcs = new TaskCompletionSource<Document[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(reuse).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    this._LastError = ErrorCodes.DatabaseException;
                    tcs.TrySetResult(null);
                }
                else
                {
                    // SelectType only tells the unpacker which type to build; its field values are
                    // not sent.
                    var entity = UnpackCompression(SelectType, e.Result);
                    var res = entity == null ? null : (DataModel.Document[])entity;
                    tcs.TrySetResult(res);
                }
            });
            return tcs.Task;
        }

        /// <summary> Forward a document to approver via email. If no approver is set it will be defined by matrix.
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">Document to forward</param>
        /// <param name="Approver">Employee who approver should be</param>
        /// <param name="Note">Note of for approval</param>
        public Task<ErrorCodes> SendEmail2Approver(DataModel.Document Doc, string Approver, string Note)
        {
            CheckCompany(Doc);
            var reuse = InitCall(SendGuid);
            reuse.writeNum(Doc.RowId);
            reuse.write(Approver);
            reuse.write(Note);
            return CallErrorCode(reuse);
        }

        /// <summary> Set a new Approver on Document.
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">Document to forward</param>
        /// <param name="NewApprover">Employee who approver should be</param>
        /// <param name="UserMessage">Message to the new approver</param>
        public Task<ErrorCodes> ChangeApprover(DataModel.Document Doc, string NewApprover, string UserMessage)
        {
            CheckCompany(Doc);
            var reuse = InitCall(ApproverGuid);
            reuse.writeNum(Doc.RowId);
            reuse.write(NewApprover);
            // The document text is sent together with the new approver, so it must be loaded on
            // Doc.
            reuse.write(Doc._Text);
            reuse.write(UserMessage);
            return CallErrorCode(reuse);
        }

        /// <summary>Upload an document to Torlatec. Document will go into inbox folder.
        ///Read more about <a href='DocumentApproval.htm#workingwithdocappr'>To work With Document Approval in C# API </a>.</summary>
        /// <param name="Doc">Document to upload</param>
        /// <param name="ScanEmail">Email from which document is uploaded</param>
        /// <param name="Employee">Email from which document is uploaded, pass null to indicate current user</param>
        public Task<ErrorCodes> DocumentUpload(Document Doc, string ScanEmail, string Employee = null)
        {
            // Compression is switched off on this API object before upload, and it stays off for
            // later calls through the same object.
            NoCompression = true;
            // The session call with company 0 lets a document reach the inbox without a company
            // check.
            var reuse = session.InitCall(ScanUploadGuid, 0, this.Version);
            reuse.write(ScanEmail);
            reuse.write(Employee);
            reuse.ToStream(Doc);
            return CallErrorCode(reuse);
        }

        /// <summary>Move document to other company
        ///Read more about <a href='Move_documents_from_excel.htm#MoveDocFromExcel'>Move documents</a>.</summary>
        /// <param name="Doc">Document to move from existing company to another company</param>
        /// <param name="ToCompany">The company to move to</param>
        public Task<ErrorCodes> DocumentMove(DataModel.Document Doc, DataModel.Company ToCompany)
        {
            CheckCompany(Doc);
            var reuse = InitCall(MoveGuid);
            reuse.writeNum(Doc.RowId);
            // The file extension is narrowed to a byte, so its codes must stay below 256.
            reuse.write((byte)Doc._Fileextension);
            // Only the target company's RowId is sent; it is not checked against the session.
            reuse.writeNum(ToCompany.RowId);
            return CallErrorCode(reuse);
        }
    }
}

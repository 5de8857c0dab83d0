/*
 * Turns invoice attachments into base64 payloads with MIME types for embedding in an exported
 * invoice, or into link entries built from an invoice GUID. EmbeddedDocument holds one such item:
 * its constructors either encode bytes taken from a file, stream, array or attachment record, or
 * set the id "LINK" and a URL. Attachments queries an invoice's attachments through the CRUD API.
 * It keeps those flagged for the invoice whose type appears in the MIME dictionary, reads each
 * one's data, and caps them by a per-file byte limit, a total byte limit and a count.
 * EndpointIdType is a fixed set of scheme values that formats endpoint ids.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using Torlatec.Common;
using Torlatec.DataModel;
using System.Threading.Tasks;
using Torlatec.API.System;

namespace FromXSDFile.OIOUBL.ExportImport
{
    /// <summary>
    /// Immutable after construction, because every field is readonly; fields that a given
    /// constructor does not set stay null.
    /// </summary>
    public class EmbeddedDocument
    {
        readonly string encodedDocument;
        readonly string id;
        readonly string mimeCode;
        readonly string filename;
        readonly string documentType;
        readonly string url;

        /// <summary>
        /// Besides mapping types to MIME codes, the key set acts as the list of supported
        /// attachment types that Attachments filters on.
        /// </summary>
        public static readonly Dictionary<FileextensionsTypes, string> mimeCodeDictionary = new Dictionary<FileextensionsTypes, string>()
                    {
                        { FileextensionsTypes.GIF, "image/gif" },
                        { FileextensionsTypes.JPEG, "image/jpeg" },
                        { FileextensionsTypes.TIFF, "image/tiff" },
                        { FileextensionsTypes.PNG, "image/png" },
                        { FileextensionsTypes.PDF, "application/pdf" },
                        { FileextensionsTypes.Excel, "application/vnd.ms-excel" },
                        { FileextensionsTypes.CSV, "text/csv" }
                    };

        public string ID { get { return id; } }
        public string URL { get { return url; } }

        public string EncodedDocument { get { return encodedDocument; } }
        public string Filename { get { return filename; } }
        public string MimeCode { get { return mimeCode; } }
        public string DocumentType { get { return documentType; } }

        /// <summary>
        /// Reads the whole file into memory before encoding; filename, MIME code and document type
        /// stay null.
        /// </summary>
        public EmbeddedDocument(string id, string path) : this(id, File.ReadAllBytes(path))
        {
        }

       

        /// <summary>
        /// The row id becomes the id and _Text the base file name, and the whole _Data array is
        /// encoded; _Data must not be null because its Length is read here. A non-null _Url is
        /// passed as invoiceGUID, so such a record produces a link entry instead of content.
        /// </summary>
        public EmbeddedDocument(TableAddOnData attachment) : this(NumberConvert.ToString(attachment._RowId), attachment._Text, attachment._DocumentType, attachment._Data, 0, attachment._Data.Length, attachment._Url)
        {
        }

        /// <summary>
        /// The id argument is ignored; the result is the same as the single-argument attachment
        /// constructor.
        /// </summary>
        public EmbeddedDocument(string id, TableAddOnData attachment) : this(attachment)
        {
        }

        /// <summary>
        /// A null invoiceGUID selects content mode; any other value selects link mode, where only
        /// id and url are set.
        /// </summary>
        public EmbeddedDocument(string id, string Text, FileextensionsTypes DocumentType, byte[] Data, int Offset, int Length, string invoiceGUID)
        {
            if (invoiceGUID == null)
            {
                this.id = id;
                // The extension is the lower-cased enum name, e.g. Text "Receipt" with PDF gives
                // "Receipt.pdf".
                this.filename = Text + "." + DocumentType.ToString().ToLower();
                this.documentType = Localization.lookup("Attachment");
                // Encodes Length bytes starting at Offset, not necessarily the whole array.
                this.encodedDocument = Convert.ToBase64String(Data, Offset, Length);

                string _mimeCode;
                bool found = mimeCodeDictionary.TryGetValue(DocumentType, out _mimeCode);
                this.mimeCode = found ? _mimeCode : mimeCodeDictionary[FileextensionsTypes.Undefinedfiles];
            }
            else
            {
                this.id = "LINK";
                url = "https://documents.example/document/invoice?" + invoiceGUID;
            }
        }

        public EmbeddedDocument(string invoiceGUID)
        {
            this.id = "LINK";
            url = "https://documents.example/document/invoice?" + invoiceGUID;
        }


        /// <summary>
        /// The stream is copied into a reusable buffer whose capacity may exceed the data, so only
        /// the first length bytes are encoded. The buffer is released only after encoding.
        /// </summary>
        public EmbeddedDocument(string id, Stream docStream)
        {
            this.id = id;
            var outStrm = UnistreamReuse.Create();
            outStrm.CopyFrom(docStream);

            this.encodedDocument = Convert.ToBase64String(outStrm.GetBuffer(), 0, outStrm.length);
            outStrm.Release();
        }

        /// <summary>
        /// Encodes the entire array; only id and encodedDocument are set.
        /// </summary>
        public EmbeddedDocument(string id, byte[] doc)
        {
            this.id = id;
            this.encodedDocument = Convert.ToBase64String(doc);
        }
    }

    public static class Attachments
    {
        public const int MAXIMUM_NUMBER_OF_ATTACHMENTS = 10;
        /// <summary>
        /// Used both as the per-attachment limit and, as the literal below, as the limit on the
        /// running total.
        /// </summary>
        public const int MAXIMUM_ATTACHMENT_BYTES = 10485760; // 10 * 1024 * 1024

        /// <summary>
        /// Returns raw attachment records rather than EmbeddedDocuments. When the first transaction
        /// found for the invoice exists, a link-only record built from its invoice GUID comes
        /// first; it counts toward the ten-item cap but not toward the byte total.
        /// </summary>
        public async static Task<TableAddOnData[]> CollectInvoiceAttachments(DebtorInvoiceClient invoice, CrudAPI capi)
        {
            List<TableAddOnData> AttachmentList = new List<TableAddOnData>(5);

            var rTrans = await capi.Query<DebtorTrans>(invoice);
            if (rTrans != null && rTrans.Length > 0)
            {
                string url = rTrans[0]._InvoiceGuid.ToString();
                if (url != null)
                    AttachmentList.Add(new TableAddOnData() {  _Url = url, _Data = new byte[1] });
            }

            var attachments = await capi.Query<TableAddOnData>(invoice);

            if (attachments != null && attachments.Length > 0)
            {
                long totalBytes = 0;

                foreach (var attachment in attachments)
                {
                    // Attachments not flagged for the invoice are skipped.
                    if (!attachment._Invoice)
                        continue;

                    bool isDocumentTypeSupported = EmbeddedDocument.mimeCodeDictionary.ContainsKey(attachment._DocumentType);

                    if (!isDocumentTypeSupported)
                        continue;

                    // Only a Succes result with non-null data within the per-file limit is
                    // considered further.
                    ErrorCodes result = await capi.Read(attachment);

                    if (result == ErrorCodes.Succes && attachment._Data != null && attachment._Data.Length <= MAXIMUM_ATTACHMENT_BYTES)
                    {
                        // The size is added and removed again if the total is exceeded, so a file
                        // that does not fit is skipped while later, smaller ones can still fit.
                        // E.g. 6 MiB then 5 MiB gives 11 MiB, so the total rolls back to 6; a
                        // later 3 MiB file brings it to 9 and is kept.
                        totalBytes += attachment._Data.Length;

                        if (totalBytes <= 10485760L)
                        {
                            AttachmentList.Add(attachment);

                            // Stops reading further attachments once ten entries are collected.
                            if (AttachmentList.Count >= MAXIMUM_NUMBER_OF_ATTACHMENTS)
                                break;
                        }
                        else
                            totalBytes -= attachment._Data.Length;
                    }
                }
            }

            return AttachmentList.ToArray();
        }

        /// <summary>
        /// Returns null when the query yields no attachments at all, but an empty list when none
        /// pass the filters; callers must handle both. The filtering matches
        /// CollectInvoiceAttachments, without the leading link entry.
        /// </summary>
        public async static Task<List<EmbeddedDocument>> CollectEmbeddedAttachments(DebtorInvoiceClient invoice, CrudAPI capi)
        {
            var attachments = await capi.Query<TableAddOnData>(invoice);

            if (attachments == null || attachments.Length == 0)
                return null;

            List<EmbeddedDocument> EmbeddedDocList = new List<EmbeddedDocument>(attachments.Length);

            long totalBytes = 0;

            foreach (var attachment in attachments)
            {
                if (!attachment._Invoice)
                    continue;
                
                bool isDocumentTypeSupported = EmbeddedDocument.mimeCodeDictionary.ContainsKey(attachment._DocumentType);

                if (!isDocumentTypeSupported)
                    continue;

                ErrorCodes result = await capi.Read(attachment);
                
                if (result == ErrorCodes.Succes && attachment._Data != null && attachment._Data.Length <= MAXIMUM_ATTACHMENT_BYTES)
                {   
                    totalBytes += attachment._Data.Length;

                    if (totalBytes <= 10485760L)
                    {
                        // A record whose _Url is set becomes a link entry here rather than encoded
                        // content.
                        EmbeddedDocList.Add(new EmbeddedDocument(attachment));

                        if (EmbeddedDocList.Count >= MAXIMUM_NUMBER_OF_ATTACHMENTS)
                            break;
                    }
                    else
                        totalBytes -= attachment._Data.Length;
                }
            }

            return EmbeddedDocList;
        }
    }

    /// <summary>
    /// A closed set of endpoint schemes: the private constructor limits instances to the five
    /// static fields below.
    /// </summary>
    public class EndpointIdType
    {
        //for Danish companies CVR is needed in the endpoint id.
        private const string SCHEMEID_DK_CVR = "DK:CVR";
        private const string ENDPOINT_SCHEMEID_DK_CVR = "DK:CVR";

        private const string SCHEMEID_IS_KT = "IS:KT";
        private const string ENDPOINT_SCHEMEID_IS_KT = "IS:KT";

        private const String SCHEMEID_DUNS = "DUNS";
        private const String ENDPOINT_SCHEMEID_DUNS = "DUNS";

        private const String SCHEMEID_GLN = "GLN";
        private const String ENDPOINT_SCHEMEID_GLN = "GLN";

        private const String SCHEMEID_ZZZ = "ZZZ";
        private const String ENDPOINT_SCHEMEID_ZZZ = "ZZZ";

        //used for CVR prefix
        private const String PREFIX_DK = "DK";

        readonly String schemeId;
        readonly String endPointSchemeId;

        //The constructor is private to prevent the construction of the object outside the class.
        private EndpointIdType(String endPointSchemeId, String schemeId)
        {
            this.endPointSchemeId = endPointSchemeId;
            this.schemeId = schemeId;
        }

        public static readonly EndpointIdType DK_CVR = new EndpointIdType(ENDPOINT_SCHEMEID_DK_CVR, SCHEMEID_DK_CVR);
        public static readonly EndpointIdType DUNS = new EndpointIdType(ENDPOINT_SCHEMEID_DUNS, SCHEMEID_DUNS);
        public static readonly EndpointIdType GLN = new EndpointIdType(ENDPOINT_SCHEMEID_GLN, SCHEMEID_GLN);
        public static readonly EndpointIdType ZZZ = new EndpointIdType(ENDPOINT_SCHEMEID_ZZZ, SCHEMEID_ZZZ);
        public static readonly EndpointIdType IS_KT = new EndpointIdType(ENDPOINT_SCHEMEID_IS_KT, SCHEMEID_IS_KT);


        /// <summary>
        /// Only the scheme id is exposed; the endpoint scheme id is used internally to choose
        /// formatting. Both hold the same string in every instance.
        /// </summary>
        public String SchemeID { get { return this.schemeId; } }

        //This method will take a endpointID and format it based upon the setting of the object.
        public String FormatId(String endpointId)
        {
            var formatedId = endpointId;

            // Only the DK:CVR scheme changes the id; every other scheme returns it unchanged,
            // including null. For CVR, "12345678" becomes "DK12345678" while "DK12345678" is left
            // as is, and a null id throws when StartsWith is called on it.
            switch (this.endPointSchemeId)
            {
                //CVR need to be in the ID and if not then the prefix is added.
                case ENDPOINT_SCHEMEID_DK_CVR:
                    if (!endpointId.StartsWith(PREFIX_DK))
                    {
                        formatedId = PREFIX_DK + endpointId;
                    }
                    break;
                default:
                    break;
            }

            return formatedId;
        }
    }

    /// <summary>
    /// Carries only a message.
    /// </summary>
    public class InvalidProfileException : Exception
    {
        public InvalidProfileException(string message) : base(message)
        {
        }
    }
}

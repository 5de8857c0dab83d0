/*
 * Static helpers for direct-debit collection: grouping transactions into merged payments, making
 * sure mandates exist, writing payment and mandate files, reading return files and turning
 * received payments into journal lines. A DebtorPaymentFormat record decides the export format,
 * and DirectPaymentHelperInstance or MandateHelperInstance turns that format into the helper that
 * builds or parses the bank file contents. The methods here store the result through CrudAPI, as
 * DebtorPaymentFile rows and updated transactions or mandates. Status history is kept as text with
 * the newest timestamped line first, and StatusInfoTruncate caps it. Bank-day logic uses the
 * static per-country holiday tables, and IBAN, BIC and advice-text helpers support the format
 * helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.GeneralLedger;
using Torlatec.API.System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.DirectDebitPayment;
using System.Windows;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torlatec.DirectDebitPayment.NETS;
using Torlatec.DirectDebitPayment.SEPA;
using Torlatec.DirectDebitPayment.Iceland_Claims.Spar;
using Torlatec.API.Service;
using System.IO.Compression;
using System.IO;
using Torlatec.DirectDebitPayment.NETS.LS;
using Torlatec.DirectDebitPayment.NETS.BS;
using Torlatec.DirectDebitPayment.Iceland_Claims.Islandsbanki;
using Torlatec.DirectDebitPayment.Iceland_Claims.Arion;
using Torlatec.DirectDebitPayment.Iceland_Claims.Landsbanki;
using Localization = Torlatec.ClientTools.Localization;


namespace Torlatec.DirectDebitPayment
{
    /// <summary>
    /// Holds only static members. The shared state is the Random used for id digits and the
    /// read-only holiday tables, so the class needs no setup before any method is called.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Marker written to ErrorInfo when a transaction passes merge preparation. Other code
        /// compares against this exact text, so changing it changes what counts as valid.
        /// </summary>
        public const string VALIDATE_OK = "Ok";
        /// <summary>
        /// MergeDataId given to a transaction that shares its account and payment date with no
        /// other transaction, so it is sent as a payment of its own.
        /// </summary>
        public const string MERGEID_SINGLEPAYMENT = "-";
        /// <summary>
        /// Byte limit for an encoded payment file. CreatePaymentFile zips any file whose encoded
        /// size is this value or more, even when the helper did not ask for a zip.
        /// </summary>
        public const int MAXDOCSIZE = 20480000;    // 20 MB

        /// <summary>
        /// Returns fillerNumber spaces, for padding fixed-width bank records. Zero gives an empty
        /// string, and a negative count makes the string constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetFiller(int fillerNumber)
        {
            return new string(' ', fillerNumber);
        }

        /// <summary>
        /// Same as the space filler but with a chosen character. For example, (3, '0') gives "000".
        /// </summary>
        public static string GetFiller(int fillerNumber, char fillerChar)
        {
            return new string(fillerChar, fillerNumber);
        }

        /// <summary>
        /// Keeps only the digits of the input. For example "123456-7890" becomes "1234567890". A
        /// null argument makes Regex.Replace throw ArgumentNullException.
        /// </summary>
        public static string GetCprOrCvrNumber(string cprOrCprNumber)
        {
            return Regex.Replace(cprOrCprNumber, @"\D", "");
        }

        /// <summary>
        /// Single Random shared by all GetUniqueIdNumber overloads. It is also the lock object,
        /// because System.Random is not safe for use by several threads at once.
        /// </summary>
        private static readonly Random idRandom = new Random();

        /// <summary>
        /// Builds a string of random digits of the requested length. A zero or negative length
        /// gives an empty string. Each digit is '0' + Next(10), so it lies in the range 0 to 9. One
        /// shared Random serves every call, so calls in quick succession give different digits.
        /// </summary>
        public static string GetUniqueIdNumber(int noOfDigits)
        {
            var rand = idRandom;
            StringBuilderReuse sb = StringBuilderReuse.Create();
            // The lock keeps concurrent callers from using the Random at the same time. The
            // pre-decrement loop runs exactly noOfDigits times: for 3 it runs with 2, 1 and 0,
            // then stops at -1.
            lock (rand)
                while (--noOfDigits >= 0)
                    sb.Append((char)('0' + rand.Next(10)));
            // ToStringAndRelease returns the pooled builder, so sb must not be used after this
            // call.
            return sb.ToStringAndRelease();
        }

        /// <summary>
        /// Appends noOfDigits random digits to the caller's builder under the same lock and returns
        /// that same builder, so calls can be chained. Zero or a negative count appends nothing.
        /// </summary>
        public static StringBuilder GetUniqueIdNumber(StringBuilder builder, int noOfDigits)
        {
            var rand = idRandom;
            lock (rand)
                while (--noOfDigits >= 0)
                    builder.Append((char)('0' + rand.Next(10)));
            return builder;
        }

        /// <summary>
        /// Pooled-builder version of the overload above. It appends to and returns the builder it
        /// is given and does not release it; releasing stays with the caller.
        /// </summary>
        public static StringBuilderReuse GetUniqueIdNumber(StringBuilderReuse builder, int noOfDigits)
        {
            var rand = idRandom;
            lock (rand)
                while (--noOfDigits >= 0)
                    builder.Append((char)('0' + rand.Next(10)));
            return builder;
        }

        /// <summary>
        /// Caps status history near 1000 characters by cutting at the last line break. New entries
        /// are put in front with a trailing "\n", so this drops the oldest lines at the end.
        /// Example: 1200 characters with the last '\n' at index 950 leaves the first 950
        /// characters, and the loop repeats while the text is still over 1000.
        /// </summary>
        public static string StatusInfoTruncate(string statusInfoTxt)
        {
            if (statusInfoTxt == null) return null;
            while (statusInfoTxt.Length > 1000)
            {
                var length = statusInfoTxt.LastIndexOf('\n');
                // If the only line break is at index 0, or there is none, nothing more can be cut.
                // The text is then returned as it is, even if it is longer than 1000.
                if (length <= 0)
                    break;
                statusInfoTxt = statusInfoTxt.Remove(length);
            }
            return statusInfoTxt;
        }

        /// <summary>
        /// Same trimming as the string version, done in place on a pooled builder by shortening its
        /// Length. The builder stays owned by the caller.
        /// </summary>
        public static void StatusInfoTruncate(StringBuilderReuse statusInfoTxt)
        {
            int length = statusInfoTxt.Length;
            while (length > 1000)
            {
                length = statusInfoTxt.LastIndexOf('\n');
                if (length <= 0)
                    break;
                // Setting Length to the index of the last '\n' removes that line break and
                // everything after it, which is the same result as string.Remove(index).
                statusInfoTxt.Length = length;
            }
        }

        /// <summary>
        /// Local-time stamp used as the prefix of status history lines, e.g. "05.03.24 14:07". In a
        /// .NET custom format the ':' takes the current culture's time separator, and the '.' is
        /// literal.
        /// </summary>
        public static string GetTimeStamp()
        {
            return DateTime.Now.ToString("dd.MM.yy HH:mm");
        }

        /// <summary>
        /// Splits a payment id into a registration number and an account number. All non-digits are
        /// removed first. Example: "1234-567890" becomes "1234567890", giving ("1234",
        /// "0000567890"). Null or digit-free input gives two empty strings.
        /// </summary>
        public static Tuple<string, string> DebtorBBAN(string paymentID)
        {
            var registringNo = string.Empty;
            var debtorAccNo = System.Text.RegularExpressions.Regex.Replace(paymentID ?? string.Empty, "[^0-9]", string.Empty);
            if (debtorAccNo != string.Empty)
            {
                // The first four digits are the registration number. If there are one to three
                // digits, Substring throws ArgumentOutOfRangeException.
                registringNo = debtorAccNo.Substring(0, 4);
                debtorAccNo = debtorAccNo.Remove(0, 4);
                // The remaining digits are left-padded with zeros to ten. Longer remainders are
                // kept as they are, not cut.
                debtorAccNo = debtorAccNo.PadLeft(10, '0');
            }
            return new Tuple<string, string>(registringNo, debtorAccNo);
        }

        /// <summary>
        /// Assigns MergeDataId to every transaction so that later file creation can combine those
        /// that share an account and payment date. The method first builds the key
        /// "account-yyyyMMdd" for each record, then marks keys used once as single, then moves
        /// single disbursements into a positive merge group of the same account. Errors are shown
        /// to the user instead of being thrown.
        /// </summary>
        public static void MergePayment(Company company, IEnumerable<DebtorTransDirectDebit> lstDebtorTransDirectDebit)
        {
            try
            {
                foreach (var rec in lstDebtorTransDirectDebit)
                {
                    // Resets every record to the OK marker before grouping, so stale error text
                    // from an earlier run does not remain.
                    rec.ErrorInfo = VALIDATE_OK;
                    // Example: account "1001" on a payment date gives "1001-" followed by the date
                    // as yyyyMMdd. Two records with the same account and the same day get the same
                    // key and so fall in one group.
                    rec.MergeDataId = StringBuilderReuse.Create().Append(rec.Account).Append('-').Append(rec._PaymentDate.ToString("yyyyMMdd")).ToStringAndRelease();
                }

                // Groups of size one are transactions that share their account and date with
                // nothing else. The groups are collected into a list first, so changing
                // MergeDataId in the loops below does not change which records are treated as
                // single.
                var unMerge = lstDebtorTransDirectDebit.GroupBy(s => s.MergeDataId).Where(grp => grp.Count() == 1).SelectMany(x => x).ToList();
                // Single records lose their account-date key, so they can no longer match each
                // other or be chosen as a partner in the next loop.
                foreach (var rec in unMerge)
                    rec.MergeDataId = MERGEID_SINGLEPAYMENT;
                foreach (var rec in unMerge)
                {
                    // Only negative amounts (disbursements) that ended up single are moved.
                    // Positive singles stay as separate payments.
                    if (rec.PaymentAmount < 0)
                    {
                        // The "!= MERGEID_SINGLEPAYMENT" test restricts the partner to a
                        // transaction that is part of a real merge group. Single positives were
                        // all set to "-" before this loop, so they are not chosen.
                        var disbursement = lstDebtorTransDirectDebit.FirstOrDefault(s => s.Account == rec.Account && s.PaymentAmount > 0 && s.MergeDataId != MERGEID_SINGLEPAYMENT);
                        if (disbursement != null)
                        {
                            // The disbursement takes the partner's group id and payment date, so
                            // it is netted into that positive payment. With no partner it stays as
                            // a single payment.
                            rec.MergeDataId = disbursement.MergeDataId;
                            rec.PaymentDate = disbursement.PaymentDate;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during merging is shown in a message box and not rethrown, so the
                // caller carries on with whatever MergeDataId values were already set.
                MessageBox.Show(ex.Message, Localization.lookup("Warning"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Makes sure every debtor in the batch has a usable mandate before a payment file is
        /// built. This applies only to the Betalingsservice export of the Total type; every
        /// other format returns at once without changes.
        /// </summary>
        public static async Task CreateMandates(CrudAPI capi, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFormat debPaymFormat, SQLCache debtorCache, SQLTableCache<DebtorPaymentMandateClient> MandateCache)
        {
            if (debPaymFormat._ExportFormat != (byte)DirectDebitPaymentExportFormat.Betalingsservice)
                return;

            // Copies the shared format record into the format-specific client class so that its
            // Type setting can be read. The copy is local, and the original record is not changed.
            var nets = new DebtorPaymentFormatClientNets();
            StreamingManager.Copy(debPaymFormat, nets);
            if (nets.Type != NetsBSType.Total)
                return;

            var lstInsert = new List<DebtorPaymentMandate>();
            var lstUpdate = new List<TorlatecBaseEntity>();
            // One mandate is checked per debtor account, however many transactions that debtor has
            // in the batch.
            var groupDirDeb = transactions.GroupBy(s => s.Account);
            foreach (var group in groupDirDeb)
            {
                // The null-conditional operators let the mandate and debtor caches be absent. A
                // missing mandate cache then counts as "no mandate" for every account.
                var mandate = MandateCache?.Get(group.Key);
                // A mandate is created only when none exists and the format allows the debtor
                // account to serve as the mandate id. Otherwise debtors without a mandate are left
                // alone.
                if (mandate == null && debPaymFormat._UseDebtorAccAsMandate)
                {
                    var debtor = (Debtor)debtorCache?.Get(group.Key);
                    DebtorPaymentMandate newMandate = new DebtorPaymentMandate();
                    // SetMaster ties the new mandate to the debtor, and _AltMandateId is the
                    // debtor's own account number. The status history starts with a single
                    // "Created" line.
                    newMandate.SetMaster(debtor);
                    newMandate._AltMandateId = debtor._Account;
                    newMandate._StatusInfo = $"({GetTimeStamp()}) {Localization.lookup("Created")}";
                    lstInsert.Add(newMandate);

                    // The debtor is updated only when its payment format differs from this format,
                    // which avoids writing debtors that already match.
                    if (debtor._PaymentFormat != nets._Format)
                    {
                        debtor._PaymentFormat = nets._Format;
                        lstUpdate.Add(debtor);
                    }
                }
                else if (mandate != null)
                {
                    // Mandates in Unregistered or Error state are put back to None so the export
                    // can proceed. Mandates in any other state are not touched.
                    if (mandate._Status == MandateStatus.Unregistered || mandate._Status == MandateStatus.Error)
                    {
                        // Records the old and new status as a new first line, in front of the
                        // existing history. This text is not passed through StatusInfoTruncate.
                        mandate._StatusInfo = $"({GetTimeStamp()}) Automatisk skift af status fra {ClientTools.AppEnums.MandateStatus.ToString((byte)mandate._Status)} -> {ClientTools.AppEnums.MandateStatus.ToString((byte)MandateStatus.None)}\n{mandate._StatusInfo}";
                        mandate._Status = MandateStatus.None;
                        lstUpdate.Add(mandate);
                    }
                }
            }

            if (lstInsert.Count > 0)
            {
                // Inserts are awaited so the mandate cache is reloaded only after a successful
                // insert. A failed insert skips the reload and is not reported to the caller.
                var result = await capi.Insert(lstInsert);
                if (result == ErrorCodes.Succes)
                    MandateCache = await capi.LoadCache<DebtorPaymentMandateClient>();
            }

            if (lstUpdate.Count > 0)
            {
                // Debtor and mandate updates are sent without waiting for a result, so the method
                // may finish before the server has applied them.
                capi.UpdateNoResponse(lstUpdate);
            }
        }

        /// <summary>
        /// Builds the payment files for a batch, stores them as DebtorPaymentFile rows and marks
        /// the sent transactions, all in one MultiCrud call. The format helper turns transactions
        /// into one or more file contents, and this method names, encodes and optionally zips each
        /// one. It returns the MultiCrud error code and does not throw for a failed save.
        /// </summary>
        public static async Task<ErrorCodes> CreatePaymentFile(CrudAPI capi, List<DebtorTransDirectDebit> lstDebtorTransDirectDebit, IEnumerable<DebtorTransDirectDebit> lstDebtorTransDirectDebitSelected
                                    , SQLTableCache<DebtorPaymentMandateClient> debMandateCache, SQLCache debtorCache, int paymentFileId
                                    , DebtorPaymentFormatClient debPaymFormat, SQLCache bankStatementCache)
        {
            var insert = new List<TorlatecBaseEntity>();
            var update = new List<TorlatecBaseEntity>();
            // The helper is chosen by the export format. For a format with no helper this is null,
            // and the next line would then fail with a NullReferenceException.
            IDirectPaymentHelper paymentHelper = DirectPaymentHelperInstance(debPaymFormat);
            paymentHelper.DirectDebitId = debPaymFormat._CredDirectDebitId;
            paymentHelper.NextPaymentFileId = paymentFileId;
            // The bank account of the format is looked up as a bank statement record and passed to
            // the helper along with both caches.
            BankStatementClient bank = (BankStatementClient)bankStatementCache.Get(debPaymFormat._BankAccount);
            // All transactions are passed in, not only the selected ones. The helper alone decides
            // what goes into each file content.
            var paymFileContents = paymentHelper.CreatePayments(capi.CompanyEntity, lstDebtorTransDirectDebit, debMandateCache, debtorCache, bank, debPaymFormat);

            string fileName;
            foreach (var paymFileContent in paymFileContents)
            {
                // The numeric id is left-padded to five digits, e.g. 42 gives "00042". Every file
                // produced in one call gets this same _FileId.
                var filePaymentFileId = NumberConvert.ToString(paymentFileId).PadLeft(5, '0');
                // When the helper gives no name, the name is built from format, company id,
                // creditor id, today's date as yyMMdd and the padded id, and no extension is added
                // here.
                if (string.IsNullOrEmpty(paymFileContent.FileName))
                    fileName = $"{debPaymFormat._Format}_{capi.CompanyEntity.CompanyId}_{debPaymFormat._CredDirectDebitId}_{DateTime.Now.ToString("yyMMdd")}_{filePaymentFileId}";
                else
                    fileName = paymFileContent.FileName;

                // Files are encoded as ISO-8859-1 (Latin-1). This byte array is also what the size
                // check below measures.
                var fileBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(paymFileContent.OutputString);
                var paymFile = new DebtorPaymentFile();
                paymFile._Created = DateTime.UtcNow;
                paymFile._CredDirectDebitId = debPaymFormat._CredDirectDebitId;
                paymFile._FileId = filePaymentFileId;
                paymFile._Format = debPaymFormat._Format;
                paymFile._StatusInfo = $"({GetTimeStamp()}) {Localization.lookup("Created")}";
                paymFile._Status = DebtorPaymentStatus.Pending;
                paymFile._Output = true;
                // Zipping happens when the helper asks for it or when the encoded size reaches
                // MAXDOCSIZE. Smaller unflagged files are stored as raw bytes.
                if (paymFileContent.Zip || fileBytes.Length >= MAXDOCSIZE)
                {
                    var stream = UnistreamReuse.Create();
                    // leaveOpen is true, so disposing the archive writes the zip directory but
                    // leaves the pooled stream open for ToArrayAndRelease to read afterwards.
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    {
                        ZipArchiveEntry entry = archive.CreateEntry(fileName + paymFileContent.FileExtension);
                        using (Stream entryStream = entry.Open())
                        {
                            StreamWriter writer = new StreamWriter(entryStream, Encoding.GetEncoding("iso-8859-1"));
                            writer.Write(paymFileContent.OutputString);
                            writer.Flush();
                        }
                    }
                    // The archive has been disposed by this point, which makes the zip complete
                    // before the bytes are taken. The stored name ends in ".zip", while the entry
                    // inside the zip carries the real extension.
                    paymFile._Data = stream.ToArrayAndRelease();
                    paymFile._Filename = fileName + ".zip";
                }
                else
                {
                    // For unzipped files the extension is added only when the helper supplied one.
                    paymFile._Filename = fileName;
                    paymFile._Data = fileBytes;
                    if (!string.IsNullOrEmpty(paymFileContent.FileExtension))
                        paymFile._Filename = paymFile._Filename + paymFileContent.FileExtension;
                }
                insert.Add(paymFile);
            }

            foreach (DebtorTransDirectDebit dir in lstDebtorTransDirectDebitSelected)
            {
                // Selected transactions whose _PaymentRefId is still 0 are left unchanged and are
                // not saved.
                if (dir._PaymentRefId != 0)
                {
                    dir.ErrorInfo = Localization.lookup("FileSent");
                    var paymentType = dir.PaymentAmount < 0 ? Localization.lookup("Disbursement") : Localization.lookup("DirectDebitCollection");
                    var mergeStr = dir.hasBeenMerged ? Localization.lookup("MergePayments") : null;
                    var paymIdStr = dir._PaymentId != null ? Localization.lookup("PaymentId") + ":" + dir._PaymentId : null;
                    string statusInfo = dir._StatusInfo;
                    // Puts a line in front of the history stating collection or disbursement, the
                    // file id, the payment reference, the payment id if present and a merge note
                    // if present. Missing parts give empty gaps in the text.
                    statusInfo = $"({GetTimeStamp()}) {Localization.lookup("FileSent")} {paymentType} (FileId:{paymentFileId} {Localization.lookup("PaymentReferenceId")}:{dir._PaymentRefId} {paymIdStr}) {mergeStr}\n{statusInfo}";
                    dir._StatusInfo = StatusInfoTruncate(statusInfo);
                    dir._SendTime = System.DateTime.Now;
                    dir._PaymentStatus = PaymentStatusLevel.FileSent;
                    update.Add(dir);
                }
            }

            // File inserts and transaction updates go in one request, and the returned code is
            // passed straight back to the caller.
            var err = await capi.MultiCrud(insert, update, null);
            return err;
        }


        /// <summary>
        /// Writes a mandate file for register, unregister or change requests and updates each
        /// mandate's status and history. For NetsDK and Betalingsservice export formats a file row
        /// is stored; for other formats no file is stored and the mandate is marked as done at
        /// once. Saves are sent without waiting for a response.
        /// </summary>
        public static void CreateMandateFile(CrudAPI capi, IEnumerable<DebtorMandateDirectDebit> lstDebtorMandate
                                        , SQLCache debtorCache, DebtorPaymentFormat debPaymFormat
                                        , MandateStatus mandateStatus, DirectDebitScheme schemeType = DirectDebitScheme.None)
        {
            // MandateHelperInstance has helpers for only three export formats. Any other format
            // gives null here.
            IMandate mandateHelper = MandateHelperInstance(debPaymFormat);

            mandateHelper.DirectDebitId = debPaymFormat._CredDirectDebitId;
            string outputString = string.Empty;
            // Any mandateStatus other than Register, Unregister or Change leaves outputString
            // empty, and the history update below then adds no line.
            switch (mandateStatus)
            {
                case MandateStatus.Register:
                    mandateHelper.Register(capi.CompanyEntity, lstDebtorMandate, debtorCache, out outputString);
                    break;
                case MandateStatus.Unregister:
                    mandateHelper.Unregister(capi.CompanyEntity, lstDebtorMandate, debtorCache, debPaymFormat, CancellationReason.None, out outputString);
                    break;
                case MandateStatus.Change:
                    mandateHelper.Change(capi.CompanyEntity, lstDebtorMandate, debtorCache, debPaymFormat, out outputString);
                    break;
            }

            string fileId = string.Empty;
            // True only for the two file-based export formats. This flag decides whether a file is
            // stored and which status each mandate receives.
            bool fileFormat = (debPaymFormat._ExportFormat == (byte)DirectDebitPaymentExportFormat.NetsDK || debPaymFormat._ExportFormat == (byte)DirectDebitPaymentExportFormat.Betalingsservice);
            if (fileFormat)
            {
                string fileName = $"Mandate_{debPaymFormat._Format}_{capi.CompanyEntity.CompanyId}_{debPaymFormat._CredDirectDebitId}_{DateTime.Now.ToString("yyMMdd_HHmmss")}_{mandateStatus}";
                // The file id is the local time to the second, e.g. "240305_140712". Two calls in
                // the same second get the same id.
                fileId = $"{DateTime.Now.ToString("yyMMdd_HHmmss")}";

                DebtorPaymentFile paymFile = new DebtorPaymentFile();
                paymFile._Created = DateTime.UtcNow;
                paymFile._CredDirectDebitId = debPaymFormat._CredDirectDebitId;
                paymFile._Filename = fileName;
                paymFile._Data = Encoding.GetEncoding("iso-8859-1").GetBytes(outputString);
                paymFile._FileId = fileId;
                paymFile._Format = debPaymFormat._Format;
                paymFile._StatusInfo = $"{debPaymFormat._Format}: {mandateStatus} mandates";
                paymFile._Status = DebtorPaymentStatus.Pending;
                paymFile._Output = true;
                // The file is inserted without waiting for a result, so the mandate updates below
                // do not depend on whether it was saved.
                capi.InsertNoResponse(paymFile);
            }

            var updateDebtorMandateLst = new List<DebtorMandateDirectDebit>();
            foreach (var debtorMandate in lstDebtorMandate)
            {
                // Null entries in the list are skipped and are not counted or saved.
                if (debtorMandate != null)
                {
                    var statusInfo = debtorMandate._StatusInfo;
                    switch (mandateStatus)
                    {
                        case MandateStatus.Register:
                            // File formats set Pending, because the result comes back later in a
                            // return file. Other formats are registered at once with the given
                            // scheme, today's activation date and a cleared cancellation date.
                            if (fileFormat)
                            {
                                statusInfo = $"({GetTimeStamp()}) Mandate registration sent to Nets (FileId: {fileId})\n{statusInfo}";
                                debtorMandate.MandateStatus = ClientTools.AppEnums.MandateStatus.ToString((byte)MandateStatus.Pending);
                            }
                            else
                            {
                                statusInfo = $"({GetTimeStamp()}) Mandate registered\n{statusInfo}";
                                debtorMandate.MandateStatus = ClientTools.AppEnums.MandateStatus.ToString((byte)MandateStatus.Registered);
                                debtorMandate._Scheme = schemeType;
                                debtorMandate.CancellationDate = DateTime.MinValue;
                                debtorMandate.ActivationDate = DateTime.Today;
                            }
                            break;
                        case MandateStatus.Unregister:
                            if (fileFormat)
                            {
                                statusInfo = $"({GetTimeStamp()}) Mandate unregistration sent to Nets (FileId: {fileId})\n{statusInfo}";
                                debtorMandate.MandateStatus = ClientTools.AppEnums.MandateStatus.ToString((byte)MandateStatus.Unregistered);
                            }
                            else
                            {
                                statusInfo = $"({GetTimeStamp()}) Mandate unregistered\n{statusInfo}";
                                debtorMandate.MandateStatus = ClientTools.AppEnums.MandateStatus.ToString((byte)MandateStatus.Unregistered);
                                debtorMandate.CancellationDate = DateTime.Today;
                                debtorMandate.ActivationDate = DateTime.MinValue;
                            }
                            break;
                        case MandateStatus.Change:
                            // Change always gets the Changed status. For non-file formats fileId
                            // is the empty string in this text.
                            statusInfo = $"({GetTimeStamp()}) Mandate change from '{debtorMandate.OldMandateId}' To '{debtorMandate.MandateId}'. Sent to Nets (FileId: {fileId})\n{statusInfo}";
                            debtorMandate.MandateStatus = ClientTools.AppEnums.MandateStatus.ToString((byte)MandateStatus.Changed);
                            break;
                    }

                    // File formats clear both dates and mark ErrorInfo as sent. This runs after
                    // the switch, so it also overrides any dates the switch set.
                    if (fileFormat)
                    {
                        debtorMandate.CancellationDate = DateTime.MinValue;
                        debtorMandate.ActivationDate = DateTime.MinValue;
                        debtorMandate.ErrorInfo = Localization.lookup("FileSent");
                    }
                    debtorMandate._StatusInfo = StatusInfoTruncate(statusInfo);
                    updateDebtorMandateLst.Add(debtorMandate);
                }
            }

            // Sends every mandate in one batch without waiting for a result. The list can be
            // empty.
            capi.UpdateNoResponse(updateDebtorMandateLst);
        }

        /// <summary>
        /// Processes incoming bank files that are still Pending, oldest first, and returns a
        /// localized summary of how many were handled and how many failed. For each file the format
        /// helper reads the contents and reports updated transactions, mandates and received
        /// payments. This method collects the resulting writes into batches, except where journal
        /// lines must follow the transaction update.
        /// </summary>
        public static string GetReturnFiles(CrudAPI capi, IEnumerable<DebtorTransDirectDebit> lstDebtorTransDirectDebit, SQLCache debtorCache, SQLTableCache<DebtorPaymentMandateClient> debMandateCache
                                        , SQLCache debtorPaymFormatCache, DebtorPaymentFile[] debtorPaymentFile)
        {
            int fileImported = 0;
            int fileFailed = 0;
            var updateInstancesLst = new List<TorlatecBaseEntity>();
            var insertInstancesLst = new List<TorlatecBaseEntity>();
            // Only files with _Output false are read, which excludes the files this program
            // created. Already processed files are excluded by the Pending test.
            foreach (var rec in debtorPaymentFile.Where(s => !s._Output && s._Status == DebtorPaymentStatus.Pending).OrderBy(s => s._Created))
            {
                // A file whose format code is not in the cache is skipped and stays Pending, so it
                // will be tried again on the next run.
                var debtorPaymFormat = (DebtorPaymentFormat)debtorPaymFormatCache.Get(rec._Format);
                if (debtorPaymFormat != null)
                {
                    IDirectPaymentHelper paymentHelper = DirectPaymentHelperInstance(debtorPaymFormat);
                    paymentHelper.DirectDebitId = debtorPaymFormat._CredDirectDebitId;
                    paymentHelper.PaymFormatImport = debtorPaymFormat;
                    // The "processed" line is added before parsing, so it is there even when the
                    // helper reports an error.
                    string statusInfo = $"({GetTimeStamp()}) File has been processed\n{rec._StatusInfo}";
                    rec._StatusInfo = StatusInfoTruncate(statusInfo);
                    var returnedResponse = paymentHelper.GetReturnFiles(capi, lstDebtorTransDirectDebit, debMandateCache, rec, debtorCache, debtorPaymFormatCache);
                    // Only Success and Error change the file status. Any other result leaves it
                    // Pending while still recording the processing time.
                    switch (returnedResponse.Result)
                    {
                        case DirectPaymentResults.Success:
                            fileImported++;
                            rec._Status = DebtorPaymentStatus.Ok;
                            break;
                        case DirectPaymentResults.Error:
                            rec._Status = DebtorPaymentStatus.Error;
                            fileFailed++;
                            break;
                    }
                    // Local time of processing. The file row itself is saved in the batch update
                    // at the end.
                    rec._Processed = DateTime.Now;
                    updateInstancesLst.Add(rec);

                    // When there are payments or new journal lines, the transactions are saved
                    // first and the journal lines are made in the continuation. ContinueWith runs
                    // even if the update failed. This chain is not awaited, so it may finish after
                    // this method returns.
                    if (returnedResponse.PaymentsReceived != null && returnedResponse.PaymentsReceived.Count > 0 || returnedResponse.NewJournalLines != null && returnedResponse.NewJournalLines.Count > 0)
                        capi.Update(returnedResponse.TransactionsUpdated).ContinueWith(_ =>
                        {
                            GenerateJournalLines(capi, returnedResponse.PaymentsReceived, debtorPaymFormat, rec, debtorCache, returnedResponse.NewJournalLines, returnedResponse.insertGLJournal);
                        });
                    else if (returnedResponse.TransactionsUpdated != null && returnedResponse.TransactionsUpdated.Count > 0)
                        updateInstancesLst.AddRange(returnedResponse.TransactionsUpdated);

                    // Mandate changes and inserts from every file are gathered and saved once
                    // after the loop.
                    if (returnedResponse.MandateDebtorUpdated != null && returnedResponse.MandateDebtorUpdated.Count > 0)
                        updateInstancesLst.AddRange(returnedResponse.MandateDebtorUpdated);

                    if (returnedResponse.MandateInsert != null && returnedResponse.MandateInsert.Count > 0)
                        insertInstancesLst.AddRange(returnedResponse.MandateInsert);

                    // Waits half a second after each file before the next one is parsed, which
                    // blocks the calling thread.
                    System.Threading.Thread.Sleep(500);
                }
            }

            // Neither batch write is awaited, so the summary text may be returned before the
            // server has stored the changes.
            if (updateInstancesLst.Count > 0)
                capi.Update(updateInstancesLst);

            if (insertInstancesLst.Count > 0)
                capi.Insert(insertInstancesLst);

            // The total counts Success and Error files only. Example: two successes and one error
            // give 3, followed by a second format that adds the failed count of 1.
            var msgBox = string.Format(Localization.lookup("TotalFilesImported"), NumberConvert.ToString((fileImported + fileFailed)));
            if (fileFailed != 0)
                msgBox = string.Format(msgBox, Environment.NewLine, Localization.lookup("FilesFailed"), NumberConvert.ToString(fileFailed));

            return msgBox;
        }

        /// <summary>
        /// Turns received payments into daily journal lines for the format's journal and either
        /// leaves them for manual posting or posts them at once. It also inserts any ready-made
        /// lines from the helper. Being async void, the caller cannot wait for it, so exceptions
        /// are caught here and shown in a message box.
        /// </summary>
        private static async void GenerateJournalLines(CrudAPI capi, List<PaymentsReceived> paymentReceived, DebtorPaymentFormat debPaymFormat, DebtorPaymentFile paymFile
            , SQLCache debtorCache, List<GLDailyJournalLine> newJournalLines, bool insertGLJournal)
        {
            try
            {
                // Returns at once when there are neither received payments nor ready-made lines,
                // or when the helper asked for no journal lines at all.
                if ((paymentReceived == null || paymentReceived.Count == 0) && (newJournalLines == null || newJournalLines.Count == 0) || !insertGLJournal)
                    return;

                PostingAPI posApi = new PostingAPI(capi);
                // New lines are numbered after the current highest number in the journal. For
                // example, a maximum of 7 gives 8, 9, 10 for three payments.
                var lineNumber = await posApi.MaxLineNumber(debPaymFormat._Journal);
                var glJournalCache = await capi.CompanyEntity.LoadCache(typeof(GLDailyJournal), capi);
                var glJournal = glJournalCache.Get(debPaymFormat._Journal) as GLDailyJournalClient;
                var insertJournalLine = new List<GLDailyJournalLine>();
                var updatePaymFile = new List<DebtorPaymentFile>();
                var statusInfoTxt = string.Empty;
                var errorMessageTxt = string.Empty;
                // For the FinanceStatementIceland format, received payments do not become lines
                // here. Only the helper's ready-made lines are inserted for it.
                if (debPaymFormat._ExportFormat != (byte)DirectDebitPaymentExportFormat.FinanceStatementIceland && paymentReceived.Count > 0)
                {
                    foreach (var rec in paymentReceived)
                    {
                        var debtor = (Debtor)debtorCache.Get(rec.DCAccount);
                        var glJournalLine = new GLDailyJournalLineClient();
                        glJournalLine.SetMaster(glJournal);
                        glJournalLine._DCPostType = DCPostType.Payment;
                        glJournalLine._LineNumber = ++lineNumber;
                        glJournalLine._Date = rec.PaymentDate;
                        glJournalLine._Text = debPaymFormat._Name + rec.ErrorInfo;
                        // Account type 1 with the debtor account and the format's bank account as
                        // offset books the payment against the debtor.
                        glJournalLine._AccountType = 1;
                        glJournalLine._Account = rec.DCAccount;
                        glJournalLine._OffsetAccount = debPaymFormat._BankAccount;
                        glJournalLine._Invoice = rec.Invoice;

                        if (rec.Settlements != null)
                        {
                            // When explicit settlements are given, the line settles by row id
                            // instead of by invoice.
                            glJournalLine._SettleValue = SettleValueType.RowId;
                            glJournalLine._Settlements = rec.Settlements;
                        }

                        glJournalLine._DocumentRef = rec.DocumentRef;
                        // The amount is negated, so a received 100 is entered as -100 on the
                        // debtor account.
                        glJournalLine.Amount = -rec.Amount;
                        glJournalLine._OnHold = rec.OnHold;

                        if (debtor != null)
                        {
                            glJournalLine._Dim1 = debtor._Dim1;
                            glJournalLine._Dim2 = debtor._Dim2;
                            glJournalLine._Dim3 = debtor._Dim3;
                            glJournalLine._Dim4 = debtor._Dim4;
                            glJournalLine._Dim5 = debtor._Dim5;
                        }

                        insertJournalLine.Add(glJournalLine);
                    }
                }

                if (insertJournalLine != null && insertJournalLine.Count > 0)
                {
                    // Without auto posting, the lines are only inserted into the journal, and
                    // nothing is written to the payment file's status history.
                    if (!debPaymFormat._AutoPosting)
                    {
                        await capi.Insert(insertJournalLine);
                    }
                    else
                    {
                        // Posts the lines with the format name and file name as text. The posting
                        // result decides which status line is written to the payment file.
                        var result = await posApi.PostDailyJournal(glJournal, DateTime.Now, $"{debPaymFormat._Name} ({paymFile._Filename})", insertJournalLine.Count, false, insertJournalLine);
                        if (result.Err != ErrorCodes.Succes)
                        {
                            statusInfoTxt = paymFile._StatusInfo;
                            errorMessageTxt = $"Couldn't post journal. Error code '{result.Err}'. Field = {result.ErrorProperty} value = {result.ErrorValue}. Transactions has been transferred to journal '{glJournal._Journal}'";
                            statusInfoTxt = $"({GetTimeStamp()}) {errorMessageTxt}\n{statusInfoTxt}";
                            paymFile._StatusInfo = StatusInfoTruncate(statusInfoTxt);
                            updatePaymFile.Add(paymFile);
                            // When posting fails, the lines are still inserted into the journal so
                            // the payments are not lost, and the error code, field and value are
                            // recorded in the file's history.
                            await capi.Insert(insertJournalLine);
                        }
                        else
                        {
                            statusInfoTxt = paymFile._StatusInfo;
                            errorMessageTxt = $"Transactions has been transferred to journal '{glJournal._Journal}' and posted";
                            statusInfoTxt = $"({GetTimeStamp()}) {errorMessageTxt}\n{statusInfoTxt}";
                            paymFile._StatusInfo = StatusInfoTruncate(statusInfoTxt);
                            updatePaymFile.Add(paymFile);
                        }
                    }
                }

                // Ready-made lines from the helper are attached to the journal and inserted
                // whether or not auto posting is on. They get no line numbers here.
                if (newJournalLines != null && newJournalLines.Count > 0)
                {
                    foreach (var rec in newJournalLines)
                        rec.SetMaster(glJournal);
                    await capi.Insert(newJournalLines);
                }

                // The payment file's status text is saved without waiting for a result.
                if (updatePaymFile != null && updatePaymFile.Count > 0)
                    capi.UpdateNoResponse(updatePaymFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Localization.lookup("Warning"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Maps the export format code to the helper that builds and reads its payment files.
        /// FinanceStatementIceland goes one level further and picks the helper by the IcelandBank
        /// setting. It returns a new helper on each call.
        /// </summary>
        public static IDirectPaymentHelper DirectPaymentHelperInstance(DebtorPaymentFormat debPaymFormat)
        {
            switch (debPaymFormat._ExportFormat)
            {
                case (byte)DirectDebitPaymentExportFormat.NetsDK:
                    return new LSPaymentHelper();
                case (byte)DirectDebitPaymentExportFormat.Betalingsservice:
                    return new BetalingsservicePaymentHelper();
                case (byte)DirectDebitPaymentExportFormat.ISO20022:
                    return new SEPAPaymentHelper();
                case (byte)DirectDebitPaymentExportFormat.FinanceStatementIceland:
                    // The Iceland-specific client is filled from the shared record only to read
                    // its Bank value, which the shared record does not expose here.
                    var iceland = new DebtorPaymentFormatClientIceland();
                    StreamingManager.Copy(debPaymFormat, iceland);
                    switch (iceland.Bank)
                    {
                        case IcelandBank.Arion:
                            return new ArionPaymentHelper();
                        case IcelandBank.Landsbanki:
                            return new LandsbankiPaymentHelper();
                        case IcelandBank.Íslandbanki:
                            return new IslandsbankiHelper();
                        case IcelandBank.Sparisjóðir:
                            return new SparPaymentHelper();
                    }
                    break;
            }
            // Unknown format codes, and Iceland banks without a case, give null. Callers here use
            // the result without a null check.
            return null;
        }

        /// <summary>
        /// Maps the three export formats that support mandates to their mandate helper. Any other
        /// format, Iceland included, gives null.
        /// </summary>
        public static IMandate MandateHelperInstance(DebtorPaymentFormat debPaymFormat)
        {
            switch (debPaymFormat._ExportFormat)
            {
                case (byte)DirectDebitPaymentExportFormat.NetsDK:
                    return new LSMandate();
                case (byte)DirectDebitPaymentExportFormat.Betalingsservice:
                    return new BetalingsserviceMandate();
                case (byte)DirectDebitPaymentExportFormat.ISO20022:
                    return new SEPAMandateHelper();
            }
            return null;
        }

        /// <summary>
        /// Moves selected transactions to a new payment status after the format helper has accepted
        /// the change. A rejected change leaves its error text in ErrorInfo, and nothing is saved
        /// for it. For StopPayment, all transactions that share the payment reference are stopped
        /// together.
        /// </summary>
        public static void ChangeStatus(CrudAPI capi, IList lstTransPaym, PaymentStatusLevel changeToStatus, SQLCache DebtorPaymFormatCache, IEnumerable<DebtorTransDirectDebit> paymListStop)
        {
            var updateLst = new List<DebtorTransDirectDebit>(lstTransPaym.Count);
            foreach (var rec in lstTransPaym)
            {
                var transDebtorDirectDebit = rec as DebtorTransDirectDebit;
                if (transDebtorDirectDebit != null)
                {
                    var debtorPaymFormat = (DebtorPaymentFormat)DebtorPaymFormatCache.Get(transDebtorDirectDebit._PaymentFormat);
                    if (debtorPaymFormat != null)
                    {
                        IDirectPaymentHelper paymentHelper = DirectPaymentHelperInstance(debtorPaymFormat);
                        paymentHelper.DirectDebitId = debtorPaymFormat._CredDirectDebitId;
                        string errorTxt = string.Empty;
                        // The helper sets errorTxt, and only an exactly empty string counts as
                        // accepted. Items that are not DebtorTransDirectDebit, or whose format is
                        // missing, are skipped without any message.
                        paymentHelper.ValidateChangeStatus(capi.CompanyEntity, transDebtorDirectDebit, changeToStatus, debtorPaymFormat, out errorTxt);

                        transDebtorDirectDebit.ErrorInfo = errorTxt;
                        // ErrorInfo was just set to errorTxt, so an accepted change shows an empty
                        // error column.
                        if (errorTxt == string.Empty)
                        {
                            var statusInfo = transDebtorDirectDebit._StatusInfo;
                            statusInfo = $"({GetTimeStamp()}) Status changed '{transDebtorDirectDebit.PaymentStatus}'->'{ClientTools.AppEnums.PaymentStatus.ToString((byte)changeToStatus)}'\n{statusInfo}";
                            if (changeToStatus == PaymentStatusLevel.StopPayment)
                            {
                                // Transactions merged into one payment share a PaymentRefId, so
                                // stopping one must stop its partners as well, because the bank
                                // sees them as one payment.
                                var stopPaym = paymListStop.Where(s => s.PaymentRefId == transDebtorDirectDebit.PaymentRefId).ToList();
                                if (stopPaym.Count > 1)
                                {
                                    // Each partner gets a history line built from its own history,
                                    // naming the number of merged transactions. When fewer than
                                    // two match, only the selected transaction is changed.
                                    foreach (var dtd in stopPaym)
                                    {
                                        statusInfo = dtd._StatusInfo;
                                        statusInfo = $"({GetTimeStamp()}) Status changed '{dtd.PaymentStatus}'->'{ClientTools.AppEnums.PaymentStatus.ToString((byte)changeToStatus)}'. Please note: Transaction is a part of {stopPaym.Count} merged transactions. Payment reference '{dtd.PaymentRefId}'.\n{statusInfo}";
                                        dtd.PaymentStatus = ClientTools.AppEnums.PaymentStatus.ToString((byte)changeToStatus);
                                        dtd.SendTime = DateTime.MinValue;
                                        dtd.StatusInfo = StatusInfoTruncate(statusInfo);
                                        updateLst.Add(dtd);
                                    }
                                }
                                else
                                {
                                    transDebtorDirectDebit.StatusInfo = StatusInfoTruncate(statusInfo);
                                    transDebtorDirectDebit.PaymentStatus = ClientTools.AppEnums.PaymentStatus.ToString((byte)changeToStatus);
                                    transDebtorDirectDebit.SendTime = DateTime.MinValue;
                                    updateLst.Add(transDebtorDirectDebit);
                                }
                            }
                            else
                            {
                                transDebtorDirectDebit.StatusInfo = StatusInfoTruncate(statusInfo);
                                transDebtorDirectDebit.PaymentStatus = ClientTools.AppEnums.PaymentStatus.ToString((byte)changeToStatus);
                                transDebtorDirectDebit.SendTime = DateTime.MinValue;
                                updateLst.Add(transDebtorDirectDebit);
                            }
                        }
                    }
                }
            }

            // One update for all accepted changes. It is not awaited, and an empty list is still
            // sent.
            capi.Update(updateLst);
        }

        /// <summary>
        /// Sets the same status on every selected payment file row. Items of any other type are
        /// ignored, and the update is not awaited.
        /// </summary>
        public static void ChangeStatusFileArchive(CrudAPI capi, IList lstFiles, DebtorPaymentStatus changeToStatus)
        {
            var updateLst = new List<DebtorPaymentFileClient>(lstFiles.Count);
            foreach (var rec in lstFiles)
            {
                var debPaymFile = rec as DebtorPaymentFileClient;
                if (debPaymFile != null)
                {
                    debPaymFile.Status = ClientTools.AppEnums.DebtorPaymentStatus.ToString((byte)changeToStatus);
                    updateLst.Add(debPaymFile);
                }
            }
            capi.Update(updateLst);
        }

        /// <summary>
        /// Loads payment files whose IsOk field is 1, blocking on .Result until the query finishes.
        /// </summary>
        private static DebtorPaymentFile[] GetPaymentFiles(CrudAPI api)
        {
            var where = new[] { PropValuePair.GenereteWhereElements("IsOk", typeof(bool), "1") };
            return api.Query<DebtorPaymentFile>(where).Result;
        }

        /// <summary>
        /// Casts the country enum to the ISO code enum and returns its name. This gives the ISO
        /// member with the same numeric value, or the number as text if there is none.
        /// </summary>
        public static string TorlatecCountryToISO(CountryCode code)
        {
            var countryCode = (CountryISOCode)code;
            return countryCode.ToString();
        }

        /// <summary>
        /// Checks an IBAN with the mod-97 rule: the first four characters move to the end, letters
        /// become numbers, and the whole number must leave remainder 1 when divided by 97. Null
        /// counts as empty and returns false.
        /// </summary>
        public static bool ValidateIBAN(string iban)
        {
            iban = iban ?? string.Empty;
            // Only the first character is tested, so it must be an uppercase letter or a digit.
            // Spaces are removed only after this test.
            if (System.Text.RegularExpressions.Regex.IsMatch(iban, @"^[A-Z0-9]"))
            {
                iban = iban.Replace(" ", string.Empty);
                if (iban.Length < 4) return false;
                // Moves the country code and the check digits to the end, as the IBAN check
                // requires. Example: "DE89..." becomes "...DE89".
                string reOrdIban = iban.Substring(4, iban.Length - 4) + iban.Substring(0, 4);
                var newIban = StringBuilderReuse.Create();
                foreach (char c in reOrdIban)
                {
                    // Digits are kept, and each letter becomes two digits through char.ToUpper(c)
                    // - 55. For example 'A' (65) becomes 10 and 'Z' becomes 35, so "DE" becomes
                    // "1314".
                    if (char.IsDigit(c))
                        newIban.Append(c);
                    else
                        newIban.AppendNum(char.ToUpper(c) - 55);
                }

                int remainder = 0;
                for (int i = 0; i < newIban.Length; i++)
                {
                    // The remainder is taken one digit at a time, so the long number never
                    // overflows an int. For "1314" this gives 1, 13, 131 % 97 = 34, then 344 % 97
                    // = 53.
                    remainder = remainder * 10 + (newIban[i] - '0');
                    remainder %= 97;
                }
                newIban.Release();
                // The pooled builder is released before returning, and a valid IBAN leaves
                // remainder 1.
                return remainder == 1;
            }

            return false;
        }

        /// <summary>
        /// Checks the shape of a BIC only: four letters, a two-letter country code, two letters or
        /// digits, then an optional three-character branch. So 8 or 11 characters pass. Input is
        /// uppercased first, and null counts as empty.
        /// </summary>
        public static bool ValidateBIC(string bic)
        {
            bic = bic ?? string.Empty;
            bic = bic.ToUpper();
            if (System.Text.RegularExpressions.Regex.IsMatch(bic, @"^([a-zA-Z]){4}([a-zA-Z]){2}([0-9a-zA-Z]){2}([0-9a-zA-Z]{3})?$"))
                return true;

            return false;
        }

        /// <summary>
        /// Builds the payment advice text in this order of priority. First, listed invoice numbers
        /// with account and invoice labels. Second, the transaction's own message. Third, the
        /// format template. Last, a labelled default. Labels follow the company's country, and the
        /// pooled builder is released on every path.
        /// </summary>
        public static string ExternalMessage(string messageFormat, DebtorTransDirectDebit rec, Company company)
        {
            var advText = StringBuilderReuse.Create();
            var message = string.Empty;
            var country = company._CountryId;
            var label = MessageLabel(country);

            // Example for a Danish company with our-account "A1" and invoice numbers "5,6":
            // "Kto:A1 Fak:5,6". A missing debtor or an empty account is left out.
            if (rec.invoiceNumbers != null)
            {
                BuildBankAdviceText(advText, rec.Debtor?._OurAccount, label.Item1);
                BuildBankAdviceText(advText, rec.invoiceNumbers.ToString(), label.Item2);
                message = advText.ToStringAndRelease();
            }
            else if (!string.IsNullOrEmpty(rec._Message))
            {
                // A non-empty message of the transaction's own wins over any template, and the
                // unused builder is released.
                message = rec._Message;
                advText.Release();
            }
            else if (messageFormat != null)
            {
                // Template placeholders %1 to %4 become {0} to {3} for string.Format, filled with
                // invoice number, company name, cash discount and our-account, in that order.
                advText.Append(messageFormat);
                advText.Replace("%1", "{0}")
                       .Replace("%2", "{1}")
                       .Replace("%3", "{2}")
                       .Replace("%4", "{3}");
                // Example: the template "Inv %1 from %2" with invoice "77" and company "X" gives
                // "Inv 77 from X".
                message = string.Format(advText.ToStringAndRelease(), rec.InvoiceAN,
                                                           company._Name,
                                                           rec.CashDiscount,
                                                           rec.Debtor?._OurAccount);
            }
            else
            {
                // Default text. For a German company with our-account "A1", invoice "77" and name
                // "X" this gives "Kto:A1 RG:77 X". The company name has no label.
                BuildBankAdviceText(advText, rec.Debtor?._OurAccount, label.Item1);
                BuildBankAdviceText(advText, rec.InvoiceAN ?? string.Empty, label.Item2);
                BuildBankAdviceText(advText, company._Name, null);
                message = advText.ToStringAndRelease();
            }

            return message;
        }

        /// <summary>
        /// Picks the account, invoice and reference labels by country: Nordic codes for Denmark,
        /// Faroe Islands and Greenland; German codes for Germany, Switzerland and Austria; English
        /// codes for all others.
        /// </summary>
        private static Tuple<string, string, string> MessageLabel(CountryCode country)
        {
            string account;
            string invoice;
            string reference;

            switch (country)
            {
                case CountryCode.Denmark:
                case CountryCode.FaroeIslands:
                case CountryCode.Greenland:
                    account = "Kto";
                    invoice = "Fak";
                    reference = "Ref";
                    break;

                case CountryCode.Germany:
                case CountryCode.Switzerland:
                case CountryCode.Austria:
                    account = "Kto";
                    invoice = "RG";
                    reference = "Ref";
                    break;

                default:
                    account = "Acc";
                    invoice = "Inv";
                    reference = "Ref";
                    break;
            }

            return Tuple.Create(account, invoice, reference);
        }

        /// <summary>
        /// Appends one part of the advice text. Null or empty values are skipped entirely, label
        /// included, so no stray separators appear.
        /// </summary>
        private static void BuildBankAdviceText(StringBuilderReuse advText, string inputValue, string prefix = null)
        {
            if (!string.IsNullOrEmpty(inputValue))
            {
                // A space separates parts, but not before the first one.
                advText = advText.Length == 0 ? advText : advText.Append(' ');
                if (prefix != null)
                    advText.Append(prefix).Append(':');
                advText.Append(inputValue);
            }
        }

        /// <summary>
        /// Formats the template with the same four placeholders as ExternalMessage. Unlike there,
        /// any non-null _Message, even an empty one, is returned in place of the template, and a
        /// null template returns _Message as it is.
        /// </summary>
        public static string MessageFormat(string messageFormat, DebtorTransDirectDebit rec, Company company)
        {
            if (messageFormat == null || rec._Message != null) return rec._Message;
            var tmp = messageFormat.Replace("%1", "{0}")
                                        .Replace("%2", "{1}")
                                        .Replace("%3", "{2}")
                                        .Replace("%4", "{3}");
            var message = string.Format(tmp, rec.InvoiceAN,
                                                        company.Name,
                                                        rec._CashDiscount,
                                                        rec.Debtor?._OurAccount);
            return message;
        }

        /// <summary>
        /// Replaces dictionary keys in the text with their values, then deletes every match of
        /// pattern. Example: text "a%1b" with {"%1": "X"} and pattern "[^A-Za-z]" gives "aXb". Null
        /// text returns null.
        /// </summary>
        public static string RegularExpressionReplace(string text, string pattern, Dictionary<string, string> replaceDict = null)
        {
            if (text == null)
                return null;
            string replacedText = text;
            if (replaceDict != null)
            {
                // The keys are joined into one alternation, so they are read as regex syntax. The
                // matched text is then used to look up the value, so it must equal a key exactly.
                var replacePattern = "(?<placeholder>" + string.Join("|", replaceDict.Keys) + ")";
                replacedText = Regex.Replace(replacedText, replacePattern, m => replaceDict[m.Groups["placeholder"].Value], RegexOptions.ExplicitCapture);
            }
            // Removal runs after replacement, so it also removes characters that came in with the
            // inserted values.
            Regex removePattern = new Regex(pattern);
            replacedText = removePattern.Replace(replacedText, "");
            return replacedText;
        }

        /// <summary>
        /// Holiday table for Denmark, the Faroe Islands and Greenland, read by IsBankDay and
        /// BankHolidayName. Each entry pairs a date at midnight with its local name. Dates outside
        /// the listed years are bank days unless they fall on a weekend.
        /// </summary>
        static List<BankHolidays> HolidaysDK = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1,  1), "Nytårsdag"),
            new BankHolidays(new DateTime(2018,  3, 29), "Skærtorsdag"),
            new BankHolidays(new DateTime(2018,  3, 30), "Langfredag"),
            new BankHolidays(new DateTime(2018,  4,  1), "Påskedag"),
            new BankHolidays(new DateTime(2018,  4,  2), "2. Påskedag"),
            new BankHolidays(new DateTime(2018,  4, 27), "Store bededag"),
            new BankHolidays(new DateTime(2018,  5, 10), "Kristi Himmelfartsdag"),
            new BankHolidays(new DateTime(2018,  5, 20), "Pinsedag"),
            new BankHolidays(new DateTime(2018,  5, 21), "2. Pinsedag"),
            new BankHolidays(new DateTime(2018, 12, 24), "Juleaftensdag"),
            new BankHolidays(new DateTime(2018, 12, 25), "1. juledag"),
            new BankHolidays(new DateTime(2018, 12, 26), "2. juledag"),
            new BankHolidays(new DateTime(2018, 12, 31), "Nytårsaften"),
            new BankHolidays(new DateTime(2019,  1,  1), "Nytårsdag"),
            new BankHolidays(new DateTime(2019,  4, 18), "Skærtorsdag"),
            new BankHolidays(new DateTime(2019,  4, 19), "Langfredag"),
            new BankHolidays(new DateTime(2019,  4, 21), "Påskedag"),
            new BankHolidays(new DateTime(2019,  4, 22), "2. Påskedag"),
            new BankHolidays(new DateTime(2019,  5, 17), "Store bededag"),
            new BankHolidays(new DateTime(2019,  5, 30), "Kristi Himmelfartsdag"),
            new BankHolidays(new DateTime(2019,  6,  9), "Pinsedag"),
            new BankHolidays(new DateTime(2019,  6, 10), "2. Pinsedag"),
            new BankHolidays(new DateTime(2019, 12, 24), "Juleaftensdag"),
            new BankHolidays(new DateTime(2019, 12, 25), "1. juledag"),
            new BankHolidays(new DateTime(2019, 12, 26), "2. juledag"),
            new BankHolidays(new DateTime(2019, 12, 31), "Nytårsaften"),
            new BankHolidays(new DateTime(2020,  1,  1), "Nytårsdag"),
            new BankHolidays(new DateTime(2020,  4,  9), "Skærtorsdag"),
            new BankHolidays(new DateTime(2020,  4, 10), "Langfredag"),
            new BankHolidays(new DateTime(2020,  4, 12), "Påskedag"),
            new BankHolidays(new DateTime(2020,  4, 13), "2. Påskedag"),
            new BankHolidays(new DateTime(2020,  5,  8), "Store bededag"),
            new BankHolidays(new DateTime(2020,  5, 21), "Kristi Himmelfartsdag"),
            new BankHolidays(new DateTime(2020,  5, 31), "Pinsedag"),
            new BankHolidays(new DateTime(2020,  6,  1), "2. Pinsedag"),
            new BankHolidays(new DateTime(2020, 12, 24), "Juleaftensdag"),
            new BankHolidays(new DateTime(2020, 12, 25), "1. juledag"),
            new BankHolidays(new DateTime(2020, 12, 26), "2. juledag"),
            new BankHolidays(new DateTime(2020, 12, 31), "Nytårsaften"),
            new BankHolidays(new DateTime(2021,  1,  1), "Nytårsdag"),
            new BankHolidays(new DateTime(2021,  4,  1), "Skærtorsdag"),
            new BankHolidays(new DateTime(2021,  4,  2), "Langfredag"),
            new BankHolidays(new DateTime(2021,  4,  4), "Påskedag"),
            new BankHolidays(new DateTime(2021,  4,  5), "2. Påskedag"),
            new BankHolidays(new DateTime(2021,  4, 30), "Store bededag"),
            new BankHolidays(new DateTime(2021,  5, 13), "Kristi Himmelfartsdag"),
            new BankHolidays(new DateTime(2021,  5, 14), "Banklukkedag"),
            new BankHolidays(new DateTime(2021,  5, 23), "Pinsedag"),
            new BankHolidays(new DateTime(2021,  5, 24), "2. Pinsedag"),
            new BankHolidays(new DateTime(2021, 12, 24), "Juleaftensdag"),
            new BankHolidays(new DateTime(2021, 12, 25), "1. juledag"),
            new BankHolidays(new DateTime(2021, 12, 26), "2. juledag"),
            new BankHolidays(new DateTime(2021, 12, 31), "Nytårsaften"),
            new BankHolidays(new DateTime(2022,  1,  1), "Nytårsdag"),
            new BankHolidays(new DateTime(2022,  4, 14), "Skærtorsdag"),
            new BankHolidays(new DateTime(2022,  4, 15), "Langfredag"),
            new BankHolidays(new DateTime(2022,  4, 17), "Påskedag"),
            new BankHolidays(new DateTime(2022,  4, 18), "2. Påskedag"),
            new BankHolidays(new DateTime(2022,  5, 13), "Store bededag"),
            new BankHolidays(new DateTime(2022,  5, 26), "Kristi Himmelfartsdag"),
            new BankHolidays(new DateTime(2022,  5, 27), "Banklukkedag"),
            new BankHolidays(new DateTime(2022,  6,  5), "Pinsedag"),
            new BankHolidays(new DateTime(2022,  6,  6), "2. Pinsedag"),
            new BankHolidays(new DateTime(2022, 12, 24), "Juleaftensdag"),
            new BankHolidays(new DateTime(2022, 12, 25), "1. juledag"),
            new BankHolidays(new DateTime(2022, 12, 26), "2. juledag"),
            new BankHolidays(new DateTime(2022, 12, 31), "Nytårsaften"),
        };

        /// <summary>
        /// Holiday table for the Netherlands. It is checked only when the country code is
        /// Netherlands, by exact date.
        /// </summary>
        static List<BankHolidays> HolidaysNL = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1,  1), "Nieuwjaarsdag"),
            new BankHolidays(new DateTime(2018,  3, 30), "Goede Vrijdag"),
            new BankHolidays(new DateTime(2018,  4,  1), "Paasfeest"),
            new BankHolidays(new DateTime(2018,  4, 2), "Pasen"),
            new BankHolidays(new DateTime(2018,  4, 27), "Koningsdag"),
            new BankHolidays(new DateTime(2018,  5,  5), "Bevrijdingsdag"),
            new BankHolidays(new DateTime(2018,  5, 10), "Hemelvaartsdag"),
            new BankHolidays(new DateTime(2018,  5, 21), "Pinksteren"),
            new BankHolidays(new DateTime(2018, 12, 25), "Eerste kerstdag"),
            new BankHolidays(new DateTime(2018, 12, 26), "Tweede kerstdag"),
            new BankHolidays(new DateTime(2019,  1,  1), "Nieuwjaarsdag"),
            new BankHolidays(new DateTime(2019,  4, 19), "Goede Vrijdag"),
            new BankHolidays(new DateTime(2019,  4,  21), "Paasfeest"),
            new BankHolidays(new DateTime(2019,  4, 22), "Pasen"),
            new BankHolidays(new DateTime(2019,  4, 27), "Koningsdag"),
            new BankHolidays(new DateTime(2019,  5,  5), "Bevrijdingsdag"),
            new BankHolidays(new DateTime(2019,  5, 30), "Hemelvaartsdag"),
            new BankHolidays(new DateTime(2019,  6, 10), "Pinksteren"),
            new BankHolidays(new DateTime(2019, 12, 25), "Eerste kerstdag"),
            new BankHolidays(new DateTime(2019, 12, 26), "Tweede kerstdag"),
            new BankHolidays(new DateTime(2020,  1,  1), "Nieuwjaarsdag"),
            new BankHolidays(new DateTime(2020,  4, 10), "Goede Vrijdag"),
            new BankHolidays(new DateTime(2020,  4,  12), "Paasfeest"),
            new BankHolidays(new DateTime(2020,  4, 13), "Pasen"),
            new BankHolidays(new DateTime(2020,  4, 27), "Koningsdag"),
            new BankHolidays(new DateTime(2020,  5,  5), "Bevrijdingsdag"),
            new BankHolidays(new DateTime(2020,  5, 21), "Hemelvaartsdag"),
            new BankHolidays(new DateTime(2020,  6,  1), "Pinksteren"),
            new BankHolidays(new DateTime(2020, 12, 25), "Eerste kerstdag"),
            new BankHolidays(new DateTime(2020, 12, 26), "Tweede kerstdag"),
            new BankHolidays(new DateTime(2021,  1,  1), "Nieuwjaarsdag"),
            new BankHolidays(new DateTime(2021,  4,  2), "Goede Vrijdag"),
            new BankHolidays(new DateTime(2021,  4,  4), "Paasfeest"),
            new BankHolidays(new DateTime(2021,  4,  5), "Pasen"),
            new BankHolidays(new DateTime(2021,  4, 27), "Koningsdag"),
            new BankHolidays(new DateTime(2021,  5,  5), "Bevrijdingsdag"),
            new BankHolidays(new DateTime(2021,  5, 13), "Hemelvaartsdag"),
            new BankHolidays(new DateTime(2021,  5, 24), "Pinksteren"),
            new BankHolidays(new DateTime(2021, 12, 25), "Eerste kerstdag"),
            new BankHolidays(new DateTime(2021, 12, 26), "Tweede kerstdag"),
            new BankHolidays(new DateTime(2022,  1,  1), "Nieuwjaarsdag"),
            new BankHolidays(new DateTime(2022,  4, 15), "Goede Vrijdag"),
            new BankHolidays(new DateTime(2022,  4,  17), "Paasfeest"),
            new BankHolidays(new DateTime(2022,  4, 18), "Pasen"),
            new BankHolidays(new DateTime(2022,  4, 27), "Koningsdag"),
            new BankHolidays(new DateTime(2022,  5,  5), "Bevrijdingsdag"),
            new BankHolidays(new DateTime(2022,  5, 26), "Hemelvaartsdag"),
            new BankHolidays(new DateTime(2022,  6,  6), "Pinksteren"),
            new BankHolidays(new DateTime(2022, 12, 25), "Eerste kerstdag"),
            new BankHolidays(new DateTime(2022, 12, 26), "Tweede kerstdag"),
        };

        /// <summary>
        /// Holiday table for the United Kingdom. Days in lieu appear as their own entries, so a
        /// holiday moved from a weekend is listed on the weekday it is observed.
        /// </summary>
        static List<BankHolidays> HolidaysUK = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1,  1), "New Year's Day"),
            new BankHolidays(new DateTime(2018,  1,  2), "New Year's Day"),
            new BankHolidays(new DateTime(2018,  3, 17), "Saint Patrick's Day"),
            new BankHolidays(new DateTime(2018,  4,  2), "Easter Monday"),
            new BankHolidays(new DateTime(2018,  5,  7), "Early May Bank Holiday"),
            new BankHolidays(new DateTime(2018,  5, 28), "Spring Bank Holiday"),
            new BankHolidays(new DateTime(2018,  7, 12), "Battle of the Boyne"),
            new BankHolidays(new DateTime(2018,  8,  6), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2018,  8, 27), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2018, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2018, 12, 26), "Boxing Day"),
            new BankHolidays(new DateTime(2019,  1,  1), "New Year's Day"),
            new BankHolidays(new DateTime(2019,  1,  2), "New Year's Day"),
            new BankHolidays(new DateTime(2019,  3, 17), "Saint Patrick's Day"),
            new BankHolidays(new DateTime(2019,  4, 19), "Good Friday"),
            new BankHolidays(new DateTime(2019,  4, 22), "Easter Monday"),
            new BankHolidays(new DateTime(2019,  5,  6), "Early May Bank Holiday"),
            new BankHolidays(new DateTime(2019,  5, 27), "Spring Bank Holiday"),
            new BankHolidays(new DateTime(2019,  7, 12), "Battle of the Boyne"),
            new BankHolidays(new DateTime(2019,  8,  5), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2019,  8, 26), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2019, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2019, 12, 26), "Boxing Day"),
            new BankHolidays(new DateTime(2020,  1,  1), "New Year's Day"),
            new BankHolidays(new DateTime(2020,  1,  2), "New Year's Day"),
            new BankHolidays(new DateTime(2020,  3, 17), "Saint Patrick's Day"),
            new BankHolidays(new DateTime(2020,  4, 10), "Good Friday"),
            new BankHolidays(new DateTime(2020,  4, 13), "Easter Monday"),
            new BankHolidays(new DateTime(2020,  5,  4), "Early May Bank Holiday"),
            new BankHolidays(new DateTime(2020,  5, 25), "Spring Bank Holiday"),
            new BankHolidays(new DateTime(2020,  7, 12), "Battle of the Boyne"),
            new BankHolidays(new DateTime(2020,  8,  3), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2020,  8, 31), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2020, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2020, 12, 28), "Boxing Day"),
            new BankHolidays(new DateTime(2021,  1,  1), "New Year's Day"),
            new BankHolidays(new DateTime(2021,  1,  4), "New Year's Day"),
            new BankHolidays(new DateTime(2021,  3, 17), "Saint Patrick's Day"),
            new BankHolidays(new DateTime(2021,  4,  2), "Good Friday"),
            new BankHolidays(new DateTime(2021,  4,  5), "Easter Monday"),
            new BankHolidays(new DateTime(2021,  5,  3), "Early May Bank Holiday"),
            new BankHolidays(new DateTime(2021,  5, 31), "Spring Bank Holiday"),
            new BankHolidays(new DateTime(2021,  7, 12), "Battle of the Boyne"),
            new BankHolidays(new DateTime(2021,  8,  2), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2021,  8, 30), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2021, 12, 27), "Christmas Day"),
            new BankHolidays(new DateTime(2021, 12, 28), "Boxing Day"),
            new BankHolidays(new DateTime(2022,  1,  1), "New Year's Day"),
            new BankHolidays(new DateTime(2022,  1,  3), "New Year's Day"),
            new BankHolidays(new DateTime(2022,  3, 17), "Saint Patrick's Day"),
            new BankHolidays(new DateTime(2022,  4, 15), "Good Friday"),
            new BankHolidays(new DateTime(2022,  4, 18), "Easter Monday"),
            new BankHolidays(new DateTime(2022,  5,  2), "Early May Bank Holiday"),
            new BankHolidays(new DateTime(2022,  5, 30), "Spring Bank Holiday"),
            new BankHolidays(new DateTime(2022,  7, 12), "Battle of the Boyne"),
            new BankHolidays(new DateTime(2022,  8,  1), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2022,  8, 29), "Summer Bank Holiday"),
            new BankHolidays(new DateTime(2022, 12, 26), "Christmas Day"),
            new BankHolidays(new DateTime(2022, 12, 27), "Boxing Day"),
        };

        /// <summary>
        /// Holiday table for Germany. It is one list for the whole country, so any date in it
        /// counts as a non-bank day everywhere.
        /// </summary>
        static List<BankHolidays> HolidaysDE = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1,  1), "Neujahr"),
            new BankHolidays(new DateTime(2018,  1,  6), "Heilige Drei Könige"),
            new BankHolidays(new DateTime(2018,  3, 30), "Karfreitag"),
            new BankHolidays(new DateTime(2018,  4,  2), "Ostermontag"),
            new BankHolidays(new DateTime(2018,  5,  1), "Tag der Arbeit"),
            new BankHolidays(new DateTime(2018,  5, 10), "Christi Himmelfahrt"),
            new BankHolidays(new DateTime(2018,  5, 21), "Pfingstmontag"),
            new BankHolidays(new DateTime(2018,  5, 31), "Fronleichnam"),
            new BankHolidays(new DateTime(2018,  8, 15), "Mariä Himmelfahrt"),
            new BankHolidays(new DateTime(2018, 10,  3), "Tag der Deutschen Einheit"),
            new BankHolidays(new DateTime(2018, 10, 31), "Reformationstag"),
            new BankHolidays(new DateTime(2018, 11,  1), "Allerheiligen"),
            new BankHolidays(new DateTime(2018, 11, 21), "Buß- und Bettag"),
            new BankHolidays(new DateTime(2018, 12, 25), "Erster Weihnachtstag"),
            new BankHolidays(new DateTime(2018, 12, 26), "Zweiter Weihnachtstag"),
            new BankHolidays(new DateTime(2019,  1,  1), "Neujahr"),
            new BankHolidays(new DateTime(2019,  4, 19), "Karfreitag"),
            new BankHolidays(new DateTime(2019,  4, 22), "Ostermontag"),
            new BankHolidays(new DateTime(2019,  5,  1), "Tag der Arbeit"),
            new BankHolidays(new DateTime(2019,  5, 30), "Christi Himmelfahrt"),
            new BankHolidays(new DateTime(2019,  6, 10), "Pfingstmontag"),
            new BankHolidays(new DateTime(2019, 10,  3), "Tag der Deutschen Einheit"),
            new BankHolidays(new DateTime(2019, 12, 25), "Erster Weihnachtstag"),
            new BankHolidays(new DateTime(2019, 12, 26), "Zweiter Weihnachtstag"),
            new BankHolidays(new DateTime(2020,  1,  1), "Neujahr"),
            new BankHolidays(new DateTime(2020,  4, 10), "Karfreitag"),
            new BankHolidays(new DateTime(2020,  4, 13), "Ostermontag"),
            new BankHolidays(new DateTime(2020,  5,  1), "Tag der Arbeit"),
            new BankHolidays(new DateTime(2020,  5, 21), "Christi Himmelfahrt"),
            new BankHolidays(new DateTime(2020,  6, 1), "Pfingstmontag"),
            new BankHolidays(new DateTime(2020, 10,  3), "Tag der Deutschen Einheit"),
            new BankHolidays(new DateTime(2020, 12, 25), "Erster Weihnachtstag"),
            new BankHolidays(new DateTime(2020, 12, 26), "Zweiter Weihnachtstag"),
            new BankHolidays(new DateTime(2021,  1, 1), "Neujahr"),
            new BankHolidays(new DateTime(2021,  4,  2), "Karfreitag"),
            new BankHolidays(new DateTime(2021,  4,  5), "Ostermontag"),
            new BankHolidays(new DateTime(2021,  5,  1), "Tag der Arbeit"),
            new BankHolidays(new DateTime(2021,  5, 13), "Christi Himmelfahrt"),
            new BankHolidays(new DateTime(2021,  5, 24), "Pfingstmontag"),
            new BankHolidays(new DateTime(2021, 10,  3), "Tag der Deutschen Einheit"),
            new BankHolidays(new DateTime(2021, 12, 25), "Erster Weihnachtstag"),
            new BankHolidays(new DateTime(2021, 12, 26), "Zweiter Weihnachtstag"),
            new BankHolidays(new DateTime(2022,  1, 1), "Neujahr"),
            new BankHolidays(new DateTime(2022,  4, 15), "Karfreitag"),
            new BankHolidays(new DateTime(2022,  4, 18), "Ostermontag"),
            new BankHolidays(new DateTime(2022,  5,  1), "Tag der Arbeit"),
            new BankHolidays(new DateTime(2022,  5, 26), "Christi Himmelfahrt"),
            new BankHolidays(new DateTime(2022,  6, 6), "Pfingstmontag"),
            new BankHolidays(new DateTime(2022, 10,  3), "Tag der Deutschen Einheit"),
            new BankHolidays(new DateTime(2022, 12, 25), "Erster Weihnachtstag"),
            new BankHolidays(new DateTime(2022, 12, 26), "Zweiter Weihnachtstag"),
        };

        /// <summary>
        /// Holiday table for Norway, matched by date only. The holiday names are used only for
        /// display.
        /// </summary>
        static List<BankHolidays> HolidaysNO = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1 , 1), "Første nyttårsdag"),
            new BankHolidays(new DateTime(2018,  3, 29), "Skjærtorsdag"),
            new BankHolidays(new DateTime(2018,  3, 30), "Langfredag"),
            new BankHolidays(new DateTime(2018,  4,  1), "Første påskedag"),
            new BankHolidays(new DateTime(2018,  4,  2), "Andre påskedag"),
            new BankHolidays(new DateTime(2018,  5,  1), "Første mai"),
            new BankHolidays(new DateTime(2018,  5, 10), "Kristi himmelfartsdag"),
            new BankHolidays(new DateTime(2018,  5, 17), "Syttende mai"),
            new BankHolidays(new DateTime(2018,  5, 20), "Første pinsedag"),
            new BankHolidays(new DateTime(2018,  5, 21), "Andre pinsedag"),
            new BankHolidays(new DateTime(2018, 12, 25), "Første juledag"),
            new BankHolidays(new DateTime(2018, 12, 26), "Andre juledag"),
            new BankHolidays(new DateTime(2019,  1 , 1), "Første nyttårsdag"),
            new BankHolidays(new DateTime(2019,  4, 18), "Skjærtorsdag"),
            new BankHolidays(new DateTime(2019,  4, 19), "Langfredag"),
            new BankHolidays(new DateTime(2019,  4, 21), "Første påskedag"),
            new BankHolidays(new DateTime(2019,  4, 22), "Andre påskedag"),
            new BankHolidays(new DateTime(2019,  5,  1), "Første mai"),
            new BankHolidays(new DateTime(2019,  5, 17), "Syttende mai"),
            new BankHolidays(new DateTime(2019,  5, 30), "Kristi himmelfartsdag"),
            new BankHolidays(new DateTime(2019,  6,  9), "Første pinsedag"),
            new BankHolidays(new DateTime(2019,  6, 10), "Andre pinsedag"),
            new BankHolidays(new DateTime(2019, 12, 25), "Første juledag"),
            new BankHolidays(new DateTime(2019, 12, 26), "Andre juledag"),
            new BankHolidays(new DateTime(2020,  1 , 1), "Første nyttårsdag"),
            new BankHolidays(new DateTime(2020,  4 , 9), "Skjærtorsdag"),
            new BankHolidays(new DateTime(2020,  4 , 10), "Langfredag"),
            new BankHolidays(new DateTime(2020,  4 , 12), "Første påskedag"),
            new BankHolidays(new DateTime(2020,  4 , 13), "Andre påskedag"),
            new BankHolidays(new DateTime(2020,  5 , 1), "Første mai"),
            new BankHolidays(new DateTime(2020,  5 , 17), "Syttende mai"),
            new BankHolidays(new DateTime(2020,  5 , 21), "Kristi himmelfartsdag"),
            new BankHolidays(new DateTime(2020,  5 , 31), "Første pinsedag"),
            new BankHolidays(new DateTime(2020,  6 , 1), "Andre pinsedag"),
            new BankHolidays(new DateTime(2020, 12 , 25), "Første juledag"),
            new BankHolidays(new DateTime(2020, 12 , 26), "Andre juledag"),
            new BankHolidays(new DateTime(2021,  1 , 1), "Første nyttårsdag"),
            new BankHolidays(new DateTime(2021,  4 , 1), "Skjærtorsdag"),
            new BankHolidays(new DateTime(2021,  4 , 2), "Langfredag"),
            new BankHolidays(new DateTime(2021,  4 , 4), "Første påskedag"),
            new BankHolidays(new DateTime(2021,  4 , 5), "Andre påskedag"),
            new BankHolidays(new DateTime(2021,  5 , 1), "Første mai"),
            new BankHolidays(new DateTime(2021,  5 , 13), "Kristi himmelfartsdag"),
            new BankHolidays(new DateTime(2021,  5 , 17), "Syttende mai"),
            new BankHolidays(new DateTime(2021,  5 , 23), "Første pinsedag"),
            new BankHolidays(new DateTime(2021,  5 , 24), "Andre pinsedag"),
            new BankHolidays(new DateTime(2021, 12 , 25), "Første juledag"),
            new BankHolidays(new DateTime(2021, 12 , 26), "Andre juledag"),
            new BankHolidays(new DateTime(2022,  1 , 1), "Første nyttårsdag"),
            new BankHolidays(new DateTime(2022,  4 , 14), "Skjærtorsdag"),
            new BankHolidays(new DateTime(2022,  4 , 15), "Langfredag"),
            new BankHolidays(new DateTime(2022,  4 , 17), "Første påskedag"),
            new BankHolidays(new DateTime(2022,  4 , 18), "Andre påskedag"),
            new BankHolidays(new DateTime(2022,  5 , 1), "Første mai"),
            new BankHolidays(new DateTime(2022,  5 ,17), "Syttende mai"),
            new BankHolidays(new DateTime(2022,  5 , 26), "Kristi himmelfartsdag"),
            new BankHolidays(new DateTime(2022,  6 , 5), "Første pinsedag"),
            new BankHolidays(new DateTime(2022,  6 , 6), "Andre pinsedag"),
            new BankHolidays(new DateTime(2022, 12 , 25), "Første juledag"),
            new BankHolidays(new DateTime(2022, 12 , 26), "Andre juledag"),
        };

        /// <summary>
        /// Holiday table for Estonia. Entries that fall on a weekend change nothing, because
        /// IsBankDay rejects weekends first.
        /// </summary>
        static List<BankHolidays> HolidaysEE = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1 , 1),  "uusaasta"),
            new BankHolidays(new DateTime(2018,  2,  24), "iseseisvuspäev"),
            new BankHolidays(new DateTime(2018,  3, 30),  "suur reede"),
            new BankHolidays(new DateTime(2018,  4 ,  1), "ülestõusmispühade 1. püha"),
            new BankHolidays(new DateTime(2018,  5,  1),  "kevadpüha"),
            new BankHolidays(new DateTime(2018,  5, 20),  "nelipühade 1. püha"),
            new BankHolidays(new DateTime(2018,  6, 23),  "võidupüha and jaanilaupäev"),
            new BankHolidays(new DateTime(2018,  6, 24),  "jaanipäev"),
            new BankHolidays(new DateTime(2018,  8, 20),  "taasiseseisvumispäev"),
            new BankHolidays(new DateTime(2018, 12, 24),  "jõululaupäev"),
            new BankHolidays(new DateTime(2018, 12, 25),  "esimene jõulupüha"),
            new BankHolidays(new DateTime(2018, 12, 26),  "teine jõulupüha"),
            new BankHolidays(new DateTime(2019,  1 , 1),  "uusaasta"),
            new BankHolidays(new DateTime(2019,  2,  24), "iseseisvuspäev"),
            new BankHolidays(new DateTime(2019,  4, 19),  "suur reede"),
            new BankHolidays(new DateTime(2019,  4, 21),  "ülestõusmispühade 1. püha"),
            new BankHolidays(new DateTime(2019,  5,  1),  "kevadpüha"),
            new BankHolidays(new DateTime(2019,  6,  9),  "nelipühade 1. püha"),
            new BankHolidays(new DateTime(2019,  6, 23),  "võidupüha and jaanilaupäev"),
            new BankHolidays(new DateTime(2019,  6, 24),  "jaanipäev"),
            new BankHolidays(new DateTime(2019,  8, 20),  "taasiseseisvumispäev"),
            new BankHolidays(new DateTime(2019, 12, 24),  "jõululaupäev"),
            new BankHolidays(new DateTime(2019, 12, 25),  "esimene jõulupüha"),
            new BankHolidays(new DateTime(2019, 12, 26),  "teine jõulupüha"),
            new BankHolidays(new DateTime(2020,  1 , 1),  "uusaasta"),
            new BankHolidays(new DateTime(2020,  2,  24), "iseseisvuspäev"),
            new BankHolidays(new DateTime(2020,  4, 10),  "suur reede"),
            new BankHolidays(new DateTime(2020,  4, 12),  "ülestõusmispühade 1. püha"),
            new BankHolidays(new DateTime(2020,  5,  1),  "kevadpüha"),
            new BankHolidays(new DateTime(2020,  5, 31),  "nelipühade 1. püha"),
            new BankHolidays(new DateTime(2020,  6, 23),  "võidupüha and jaanilaupäev"),
            new BankHolidays(new DateTime(2020,  6, 24),  "jaanipäev"),
            new BankHolidays(new DateTime(2020,  8, 20),  "taasiseseisvumispäev"),
            new BankHolidays(new DateTime(2020, 12, 24),  "jõululaupäev"),
            new BankHolidays(new DateTime(2020, 12, 25),  "esimene jõulupüha"),
            new BankHolidays(new DateTime(2020, 12, 26),  "teine jõulupüha"),
            new BankHolidays(new DateTime(2021,  1 , 1),  "uusaasta"),
            new BankHolidays(new DateTime(2021,  2,  24), "iseseisvuspäev"),
            new BankHolidays(new DateTime(2021,  4,  2),  "suur reede"),
            new BankHolidays(new DateTime(2021,  4,  4),  "ülestõusmispühade 1. püha"),
            new BankHolidays(new DateTime(2021,  5,  1),  "kevadpüha"),
            new BankHolidays(new DateTime(2021,  5,  23), "nelipühade 1. püha"),
            new BankHolidays(new DateTime(2021,  6, 23),  "võidupüha and jaanilaupäev"),
            new BankHolidays(new DateTime(2021,  6, 24),  "jaanipäev"),
            new BankHolidays(new DateTime(2021,  8, 20),  "taasiseseisvumispäev"),
            new BankHolidays(new DateTime(2021, 12, 24),  "jõululaupäev"),
            new BankHolidays(new DateTime(2021, 12, 25),  "esimene jõulupüha"),
            new BankHolidays(new DateTime(2021, 12, 26),  "teine jõulupüha"),
            new BankHolidays(new DateTime(2022,  1 , 1),  "uusaasta"),
            new BankHolidays(new DateTime(2022,  2,  24), "iseseisvuspäev"),
            new BankHolidays(new DateTime(2022,  4,  15), "suur reede"),
            new BankHolidays(new DateTime(2022,  4,  17), "ülestõusmispühade 1. püha"),
            new BankHolidays(new DateTime(2022,  5,  1),  "kevadpüha"),
            new BankHolidays(new DateTime(2022,  6,  5),  "nelipühade 1. püha"),
            new BankHolidays(new DateTime(2022,  6, 23),  "võidupüha and jaanilaupäev"),
            new BankHolidays(new DateTime(2022,  6, 24),  "jaanipäev"),
            new BankHolidays(new DateTime(2022,  8, 20),  "taasiseseisvumispäev"),
            new BankHolidays(new DateTime(2022, 12, 24),  "jõululaupäev"),
            new BankHolidays(new DateTime(2022, 12, 25),  "esimene jõulupüha"),
            new BankHolidays(new DateTime(2022, 12, 26),  "teine jõulupüha"),
        };

        /// <summary>
        /// Holiday table for Iceland, read for the Iceland country code by both IsBankDay and
        /// BankHolidayName.
        /// </summary>
        static List<BankHolidays> HolidaysIS = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1,  1), "Nýársdagur"),
            new BankHolidays(new DateTime(2018,  3, 29), "Skírdagur"),
            new BankHolidays(new DateTime(2018,  3, 30), "Föstudagurinn langi"),
            new BankHolidays(new DateTime(2018,  4,  1), "Páskadagur"),
            new BankHolidays(new DateTime(2018,  4,  2), "Annar í páskum"),
            new BankHolidays(new DateTime(2018,  4, 19), "Sumardagurinn fyrsti"),
            new BankHolidays(new DateTime(2018,  5,  1), "Verkalýðsdagurinn"),
            new BankHolidays(new DateTime(2018,  5, 10), "Uppstigningardagur"),
            new BankHolidays(new DateTime(2018,  5, 20), "Hvítasunnudagur"),
            new BankHolidays(new DateTime(2018,  5, 21), "Annar í hvítasunnu"),
            new BankHolidays(new DateTime(2018,  6, 17), "Þjóðhátíðardagurinn"),
            new BankHolidays(new DateTime(2018,  8,  6), "Frídagur verslunarmanna"),
            new BankHolidays(new DateTime(2018, 12, 24), "Aðfangadagur"),
            new BankHolidays(new DateTime(2018, 12, 25), "Jóladagur"),
            new BankHolidays(new DateTime(2018, 12, 26), "Annar í jólum"),
            new BankHolidays(new DateTime(2018, 12 , 31), "Gamlársdagur"),
            new BankHolidays(new DateTime(2019,  1  ,1), "Nýársdagur"),
            new BankHolidays(new DateTime(2019,  4, 18), "Skírdagur"),
            new BankHolidays(new DateTime(2019,  4, 19), "Föstudagurinn langi"),
            new BankHolidays(new DateTime(2019,  4, 21), "Páskadagur"),
            new BankHolidays(new DateTime(2019,  4, 22), "Annar í páskum"),
            new BankHolidays(new DateTime(2019,  4, 25), "Sumardagurinn fyrsti"),
            new BankHolidays(new DateTime(2019,  5,  1), "Verkalýðsdagurinn"),
            new BankHolidays(new DateTime(2019,  5, 30), "Uppstigningardagur"),
            new BankHolidays(new DateTime(2019,  6,  9), "Hvítasunnudagur"),
            new BankHolidays(new DateTime(2019,  6, 10), "Annar í hvítasunnu"),
            new BankHolidays(new DateTime(2019,  6, 17), "Þjóðhátíðardagurinn"),
            new BankHolidays(new DateTime(2019,  8,  5), "Frídagur verslunarmanna"),
            new BankHolidays(new DateTime(2019, 12, 24), "Aðfangadagur"),
            new BankHolidays(new DateTime(2019, 12, 25), "Jóladagur"),
            new BankHolidays(new DateTime(2019, 12, 26), "Annar í jólum"),
            new BankHolidays(new DateTime(2019, 12, 31), "Gamlársdagur"),
            new BankHolidays(new DateTime(2020,  1,  1), "Nýársdagur"),
            new BankHolidays(new DateTime(2020,  4,  9), "Skírdagur"),
            new BankHolidays(new DateTime(2020,  4, 10), "Föstudagurinn langi"),
            new BankHolidays(new DateTime(2020,  4, 12), "Páskadagur"),
            new BankHolidays(new DateTime(2020,  4, 13), "Annar í páskum"),
            new BankHolidays(new DateTime(2020,  4, 23), "Sumardagurinn fyrsti"),
            new BankHolidays(new DateTime(2020,  5,  1), "Verkalýðsdagurinn"),
            new BankHolidays(new DateTime(2020,  5, 21), "Uppstigningardagur"),
            new BankHolidays(new DateTime(2020,  5, 31), "Hvítasunnudagur"),
            new BankHolidays(new DateTime(2020,  6,  1), "Annar í hvítasunnu"),
            new BankHolidays(new DateTime(2020,  6, 17), "Þjóðhátíðardagurinn"),
            new BankHolidays(new DateTime(2020,  8,  3), "Frídagur verslunarmanna"),
            new BankHolidays(new DateTime(2020, 12, 24), "Aðfangadagur"),
            new BankHolidays(new DateTime(2020, 12, 25), "Jóladagur"),
            new BankHolidays(new DateTime(2020, 12, 26), "Annar í jólum"),
            new BankHolidays(new DateTime(2020, 12, 31), "Gamlársdagur"),
            new BankHolidays(new DateTime(2021,  1,  1), "Nýársdagur"),
            new BankHolidays(new DateTime(2021,  4,  1), "Skírdagur"),
            new BankHolidays(new DateTime(2021,  4,  2), "Föstudagurinn langi"),
            new BankHolidays(new DateTime(2021,  4,  4), "Páskadagur"),
            new BankHolidays(new DateTime(2021,  4,  5), "Annar í páskum"),
            new BankHolidays(new DateTime(2021,  4, 22), "Sumardagurinn fyrsti"),
            new BankHolidays(new DateTime(2021,  5,  1), "Verkalýðsdagurinn"),
            new BankHolidays(new DateTime(2021,   5,13), "Uppstigningardagur"),
            new BankHolidays(new DateTime(2021,   5,23), "Hvítasunnudagur"),
            new BankHolidays(new DateTime(2021,  5, 24), "Annar í hvítasunnu"),
            new BankHolidays(new DateTime(2021,  6, 17), "Þjóðhátíðardagurinn"),
            new BankHolidays(new DateTime(2021,  8,  2), "Frídagur verslunarmanna"),
            new BankHolidays(new DateTime(2021, 12, 24), "Aðfangadagur"),
            new BankHolidays(new DateTime(2021, 12, 25), "Jóladagur"),
            new BankHolidays(new DateTime(2021, 12, 26), "Annar í jólum"),
            new BankHolidays(new DateTime(2021, 12, 31), "Gamlársdagur"),
            new BankHolidays(new DateTime(2022,  1,  1), "Nýársdagur"),
            new BankHolidays(new DateTime(2022,  4, 14), "Skírdagur"),
            new BankHolidays(new DateTime(2022,  4, 15), "Föstudagurinn langi"),
            new BankHolidays(new DateTime(2022,  4, 17), "Páskadagur"),
            new BankHolidays(new DateTime(2022,  4, 18), "Annar í páskum"),
            new BankHolidays(new DateTime(2022,  4, 21), "Sumardagurinn fyrsti"),
            new BankHolidays(new DateTime(2022,  5,  1), "Verkalýðsdagurinn"),
            new BankHolidays(new DateTime(2022,  5, 26), "Uppstigningardagur"),
            new BankHolidays(new DateTime(2022,  6,  5), "Hvítasunnudagur"),
            new BankHolidays(new DateTime(2022,  6,  6), "Annar í hvítasunnu"),
            new BankHolidays(new DateTime(2022,  6, 17), "Þjóðhátíðardagurinn"),
            new BankHolidays(new DateTime(2022,  8,  1), "Frídagur verslunarmanna"),
            new BankHolidays(new DateTime(2022, 12, 24), "Aðfangadagur"),
            new BankHolidays(new DateTime(2022, 12, 25), "Jóladagur"),
            new BankHolidays(new DateTime(2022, 12, 26), "Annar í jólum"),
            new BankHolidays(new DateTime(2022, 12, 31), "Gamlársdagur"),
        };

        /// <summary>
        /// Holiday table for South Africa. Extra public holidays given for a weekend date appear as
        /// separate "Public Holiday" entries.
        /// </summary>
        static List<BankHolidays> HolidaysZA = new List<BankHolidays>
        {
            new BankHolidays(new DateTime(2018,  1 ,1), "New Year's Day"),
            new BankHolidays(new DateTime(2018,  3, 21), "Human Rights Day"),
            new BankHolidays(new DateTime(2018,  3, 30), "Good Friday"),
            new BankHolidays(new DateTime(2018,  4 ,2), "Family Day"),
            new BankHolidays(new DateTime(2018,  4, 27), "Freedom Day"),
            new BankHolidays(new DateTime(2018,  5,  1), "Workers' Day"),
            new BankHolidays(new DateTime(2018,  6, 16), "Youth Day"),
            new BankHolidays(new DateTime(2018,  8,  9), "National Women's Day"),
            new BankHolidays(new DateTime(2018,  9, 24), "Heritage Day"),
            new BankHolidays(new DateTime(2018, 12, 16), "Day of Reconciliation"),
            new BankHolidays(new DateTime(2018, 12, 17), "Public Holiday"),
            new BankHolidays(new DateTime(2018, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2018, 12, 26), "St. Stephen's Day"),
            new BankHolidays(new DateTime(2019,  1 ,1), "New Year's Day"),
            new BankHolidays(new DateTime(2019,  3, 21), "Human Rights Day"),
            new BankHolidays(new DateTime(2019,  4, 19), "Good Friday"),
            new BankHolidays(new DateTime(2019,  4, 22), "Family Day"),
            new BankHolidays(new DateTime(2019,  4, 27), "Freedom Day"),
            new BankHolidays(new DateTime(2019,  5,  1), "Workers' Day"),
            new BankHolidays(new DateTime(2019,  6, 16), "Youth Day"),
            new BankHolidays(new DateTime(2019,  6, 17), "Public Holiday"),
            new BankHolidays(new DateTime(2019,  8,  9), "National Women's Day"),
            new BankHolidays(new DateTime(2019,  9, 24), "Heritage Day"),
            new BankHolidays(new DateTime(2019, 12, 16), "Day of Reconciliation"),
            new BankHolidays(new DateTime(2019, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2019, 12, 26), "St. Stephen's Day"),
            new BankHolidays(new DateTime(2020,  1 ,1), "New Year's Day"),
            new BankHolidays(new DateTime(2020,  3, 21), "Human Rights Day"),
            new BankHolidays(new DateTime(2020,  4, 10), "Good Friday"),
            new BankHolidays(new DateTime(2020,  4, 13), "Family Day"),
            new BankHolidays(new DateTime(2020,  4, 27), "Freedom Day"),
            new BankHolidays(new DateTime(2020,  5,  1), "Workers' Day"),
            new BankHolidays(new DateTime(2020,  6, 16), "Youth Day"),
            new BankHolidays(new DateTime(2020,  8,  9), "National Women's Day"),
            new BankHolidays(new DateTime(2020,  8, 10), "Public Holiday"),
            new BankHolidays(new DateTime(2020,  9, 24), "Heritage Day"),
            new BankHolidays(new DateTime(2020, 12, 16), "Day of Reconciliation"),
            new BankHolidays(new DateTime(2020, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2020, 12, 26), "St. Stephen's Day"),
            new BankHolidays(new DateTime(2021,  1 ,1), "New Year's Day"),
            new BankHolidays(new DateTime(2021,  3, 21), "Human Rights Day"),
            new BankHolidays(new DateTime(2021,  3, 22), "Public Holiday"),
            new BankHolidays(new DateTime(2021,  4,  2), "Good Friday"),
            new BankHolidays(new DateTime(2021,  4,  5), "Family Day"),
            new BankHolidays(new DateTime(2021,  4, 27), "Freedom Day"),
            new BankHolidays(new DateTime(2021,  5,  1), "Workers' Day"),
            new BankHolidays(new DateTime(2021,  6, 16), "Youth Day"),
            new BankHolidays(new DateTime(2021,  8,  9), "National Women's Day"),
            new BankHolidays(new DateTime(2021,  9, 24), "Heritage Day"),
            new BankHolidays(new DateTime(2021, 12, 16), "Day of Reconciliation"),
            new BankHolidays(new DateTime(2021, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2021, 12, 26), "St. Stephen's Day"),
            new BankHolidays(new DateTime(2022,  1 ,1), "New Year's Day"),
            new BankHolidays(new DateTime(2022,  3, 21), "Human Rights Day"),
            new BankHolidays(new DateTime(2022,  4, 15), "Good Friday"),
            new BankHolidays(new DateTime(2022,  4, 18), "Family Day"),
            new BankHolidays(new DateTime(2022,  4, 27), "Freedom Day"),
            new BankHolidays(new DateTime(2022,  5,  1), "Workers' Day"),
            new BankHolidays(new DateTime(2022,  5,  2), "Public Holiday"),
            new BankHolidays(new DateTime(2022,  6, 16), "Youth Day"),
            new BankHolidays(new DateTime(2022,  8,  9), "National Women's Day"),
            new BankHolidays(new DateTime(2022,  9, 24), "Heritage Day"),
            new BankHolidays(new DateTime(2022, 12, 16), "Day of Reconciliation"),
            new BankHolidays(new DateTime(2022, 12, 25), "Christmas Day"),
            new BankHolidays(new DateTime(2022, 12, 26), "St. Stephen's Day"),
        };

        /// <summary>
        /// One holiday entry. Being a struct, its default value has a null holidayName, which is
        /// what BankHolidayName returns when no entry matches.
        /// </summary>
        public struct BankHolidays
        {
            public DateTime holiday;
            public string holidayName;

            public BankHolidays(DateTime holiday, string holidayName)
            {
                this.holiday = holiday;
                this.holidayName = holidayName;
            }
        }

        /// <summary>
        /// Moves a date forward, or backward when nextBankDay is false, one day at a time until
        /// IsBankDay accepts it. A bank day is returned unchanged. Example: a Saturday moves to
        /// Monday, or to Tuesday if that Monday is listed.
        /// </summary>
        public static DateTime AdjustToNextBankDay(CountryCode country, DateTime value, bool nextBankDay = true)
        {
            int op = nextBankDay ? 1 : -1;
            var date = value;
            while (!IsBankDay(country, date))
            {
                // AddDays keeps the time of day, so the returned value has the same time as the
                // input.
                date = date.AddDays(op);
            }
            return date;
        }

        /// <summary>
        /// A date is a bank day when it is a weekday and not in its country's holiday table.
        /// Countries without a table have only the weekend rule.
        /// </summary>
        public static bool IsBankDay(CountryCode country, DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday)
                return false;
            if (date.DayOfWeek == DayOfWeek.Sunday)
                return false;

            switch (country)
            {
                case CountryCode.Denmark:
                case CountryCode.FaroeIslands:
                case CountryCode.Greenland:
                    // Stored holidays are at midnight, so comparing with date.Date ignores the
                    // time of day of the input.
                    if (HolidaysDK.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.Netherlands:
                    if (HolidaysNL.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.UnitedKingdom:
                    if (HolidaysUK.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.Germany:
                    if (HolidaysDE.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.Norway:
                    if (HolidaysNO.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.Estonia:
                    if (HolidaysEE.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.SouthAfrica:
                    if (HolidaysZA.Any(s => s.holiday == date.Date))
                        return false;
                    break;
                case CountryCode.Iceland:
                    if (HolidaysIS.Any(s => s.holiday == date.Date))
                        return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns the local holiday name for a date, or null when the date is not listed or the
        /// country has no table. Weekends without a listed holiday also give null.
        /// </summary>
        public static string BankHolidayName(CountryCode country, DateTime date)
        {
            switch (country)
            {
                case CountryCode.Denmark:
                case CountryCode.FaroeIslands:
                case CountryCode.Greenland:
                    // FirstOrDefault on a struct sequence gives a default entry when there is no
                    // match, so reading holidayName is safe and yields null.
                    return HolidaysDK.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.Iceland:
                    return HolidaysIS.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.Netherlands:
                    return HolidaysNL.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.UnitedKingdom:
                    return HolidaysUK.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.Germany:
                    return HolidaysDE.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.Norway:
                    return HolidaysNO.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.Estonia:
                    return HolidaysEE.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
                case CountryCode.SouthAfrica:
                    return HolidaysZA.Where(s => s.holiday == date.Date).FirstOrDefault().holidayName;
            }

            return null;
        }

        /// <summary>
        /// Returns a client copy of the first cached payment format marked as default, or null when
        /// none is marked.
        /// </summary>
        public static DebtorPaymentFormatClient GetDefaultDebtorPaymentFormat(SQLCache debPaymFormatCache)
        {
            var debPaymFormatLst = (IEnumerable<DebtorPaymentFormat>)debPaymFormatCache.GetNotNullArray;
            // If several formats are marked default, the first one in cache order wins.
            var debPaymFormat = debPaymFormatLst.Where(dl => dl._Default).FirstOrDefault();
            if (debPaymFormat != null)
            {
                DebtorPaymentFormatClient paymFormat = new DebtorPaymentFormatClient();
                StreamingManager.Copy(debPaymFormat, paymFormat);
                return paymFormat;
            }

            return null;
        }
    }
}

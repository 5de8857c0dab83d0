/*
 * Handles direct-debit collections in DKK against a fixed-width file service. It checks setup and
 * transactions before sending, hands the file build to LSFiles, and turns returned files into
 * status changes on transactions, mandates and debtors. The validation methods share the instance
 * fields comp, mandateCache, todayDateTime and the err flag, which each per-row check reads and
 * sets in turn, and they append to error lists that go back to the caller. GetReturnFiles parses
 * every line of a D file into LSFieldsIN records, sorts the transactions twice for binary search,
 * then runs three update passes, one per delivery type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections;
using System.Linq;
using System.Text;
using System.Globalization;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.DataModel;
using Torlatec.Common;
using System.IO;
using Torlatec.API.System;
using System.IO.Compression;
using Torlatec.Common.Utility;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    /// <summary>
    /// Instances keep state between calls. The error lists and the parsed record list are only
    /// appended to, never cleared, and the err flag is shared by all checks. Reusing one instance
    /// therefore carries earlier errors and records into later results.
    /// </summary>
    class LSPaymentHelper : IDirectPaymentHelper
    {
        /// <summary>
        /// ValidatePayments writes this into ErrorInfo of each transaction it checks, before any
        /// rule runs. The checks in this class do not change ErrorInfo afterwards; a failure shows
        /// through hasErr and the error list.
        /// </summary>
        internal const string VALIDATE_OK = "Ok";
        /// <summary>
        /// Delivery types come from header records. Lines after a 0690 header are handled by
        /// UpdateReceiptRemarks, after a 0602 header by UpdatePayment, and after a 30 header by
        /// UpdateMandate.
        /// </summary>
        const string DELIVERYTYPE_0690  = "0690";
        const string DELIVERYTYPE_0602  = "0602";
        const string DELIVERYTYPE_30    = "30"; // Mangler Custom i Eksport og Import
        /// <summary>
        /// Transaction codes are read at offset 13 of detail lines. Codes 0900 to 0930 are parsed
        /// only under delivery type 0690, and codes 0500 to 0555 only under 0602.
        /// </summary>
        const string TRANSACTIONCODE_0900 = "0900";
        const string TRANSACTIONCODE_0910 = "0910";
        const string TRANSACTIONCODE_0920 = "0920";
        const string TRANSACTIONCODE_0930 = "0930";
        const string TRANSACTIONCODE_0500 = "0500";
        const string TRANSACTIONCODE_0580 = "0580";
        const string TRANSACTIONCODE_0585 = "0585";
        const string TRANSACTIONCODE_0530 = "0530";
        const string TRANSACTIONCODE_0540 = "0540";
        const string TRANSACTIONCODE_0555 = "0555";
        /// <summary>
        /// Record types are three characters, taken from the start of a line or, after an LS
        /// prefix, from offsets 2 to 4. Type 042 marks the detail lines that UpdateReceiptRemarks
        /// and UpdatePayment act on.
        /// </summary>
        const string RECORDTYPE_000 = "000";    // 000, RecordType (000)
        const string RECORDTYPE_042 = "042";    // 042, RecordType (042)
        const string RECORDTYPE_001 = "001";    // 001, RecordType (001)
        const string RECORDTYPE_002 = "002";    // 002, RecordType (002)
        const string RECORDTYPE_510 = "510";    // 510, RecordType (510)
        const string RECORDTYPE_540 = "540";    // 540, RecordType (540)
        const string RECORDTYPE_500 = "500";    // 500, RecordType (500)
        const string RECORDTYPE_992 = "992";    // 992, RecordType (992)
        const string RECORDTYPE_999 = "999";    // 999, RecordType (999)
        const string RECORDTYPE_580 = "580";    // 580, RecordType (Remark/Comment code)
        const string RECORDTYPE_585 = "585";    // 585, RecordType (Remark/Comment code)
        const string RECORDTYPE_595 = "595";    // 595, RecordType (Remark/Comment code)
        /// <summary>
        /// Remark codes are read at offset 17 of 0910 and 0920 lines. In UpdateReceiptRemarks, 580
        /// and 585 lead to transaction updates, while 510, 540, 595 and 000 lead to mandate
        /// updates.
        /// </summary>
        const string REMARKCODE_510 = "510";    // 510, RecordType (Remark/Comment code)
        const string REMARKCODE_540 = "540";    // 540, RecordType (Remark/Comment code)
        const string REMARKCODE_595 = "595";    // 595, RecordType (Remark/Comment code)
        const string REMARKCODE_000 = "000";    // 000, RecordType (Remark/Comment code)
        const string REMARKCODE_580 = "580";    // 580, RecordType (Remark/Comment code)
        const string REMARKCODE_585 = "585";    // 585, RecordType (Remark/Comment code)
        const string TORLATEC_CVR = "12345678";
        const string DELIVERYTYPE_40 = "40";

        /// <summary>
        /// Compared with the four characters at offset 45 of 000 and 002 header records to set
        /// TestDelivery on the parsed record.
        /// </summary>
        const string DELIVERY_TEST = "TEST";        // Besked teksten angiver at filen er en test. Det er op til dataafsenderen (Torlatec) at der ikke uploades en test fil

        /// <summary>
        /// The first character of the return file name selects the handling in GetReturnFiles. V
        /// and T files are only searched for a marker text, D files are parsed line by line, and
        /// any other letter gives an Error result.
        /// </summary>
        const string FILETYPE_V = "V";              // V-fil - PDF Fil. Fejlliste
        const string FILETYPE_T = "T";              // T-fil - HTML Fil. Kvittering
        const string FILETYPE_D = "D";              // D-fil - TXT Fil.  Svar


        /// <summary>
        /// Hour of the cut-off used by ValidateDeadline, by the 90-day limit and by the
        /// stop-payment check; a payment date at 00:00 becomes the same date at 15:00.
        /// </summary>
        internal const int DEADLINE_TIMEOFDAY = 15;

        List<LSFieldsOUT> lstRecordOUT = new List<LSFieldsOUT>();
        /// <summary>
        /// Holds every parsed line of a D file, each with its LineNumber. Each update pass filters
        /// this list by delivery type and sorts on LineNumber to get back the order of the file.
        /// </summary>
        List<LSFieldsIN> lstRecordIN = new List<LSFieldsIN>();

        List<DirectPaymentError> returnFileResult = new List<DirectPaymentError>();
        /// <summary>
        /// Per-transaction errors from ValidatePayments, each tied to a RowId. The list itself goes
        /// out through the out parameter, so later calls on the same instance add to what the
        /// caller already holds.
        /// </summary>
        List<DirectPaymentError> checkErrors = new List<DirectPaymentError>();
        /// <summary>
        /// Setup errors from PreValidate. They have no RowId because they concern the payment
        /// format and the journal, not a transaction.
        /// </summary>
        List<DirectPaymentError> preCheckErrors = new List<DirectPaymentError>();

        Company comp;
        DebtorPaymentFormat paymFormat;
        DebtorPaymentFormat paymFormatImport;

        /// <summary>
        /// Captured once per ValidatePayments call, so every deadline in one run is compared with
        /// the same moment even if the run crosses 15:00.
        /// </summary>
        DateTime todayDateTime;
        /// <summary>
        /// Failure flag for the transaction under check. ValidateMandate, ValidateBankholiday and
        /// ValidateDeadline return at once when it is already set, so a row gets at most one error
        /// from those three.
        /// </summary>
        bool err;
        /// <summary>
        /// Two copies of the transaction set, sorted differently so return-file lines can be
        /// matched by binary search: one by payment date for 0900 lines, one by account and then
        /// payment date for per-mandate lines.
        /// </summary>
        DebtorTransDirectDebit[] transSortPaymDateLst;
        DebtorTransDirectDebit[] transSortMandateLst;
        /// <summary>
        /// Comparers passed to Array.BinarySearch. They must order rows the same way as the
        /// comparers used to sort the arrays in GetReturnFiles, which are new instances of the same
        /// classes.
        /// </summary>
        SortTransPaymDate transSortDate = new SortTransPaymDate();
        SortTransMandate transSortMandate = new SortTransMandate();
        /// <summary>
        /// debCache and debFormatCache are set by GetReturnFiles, and debCache supplies Debtor
        /// records by account in UpdateMandate. glJournalCache is set by PreValidate and read by
        /// GLJournalSettings.
        /// </summary>
        SQLCache debCache;
        SQLCache debFormatCache;
        SQLCache glJournalCache;
        /// <summary>
        /// Returned as insertGLJournal. It starts true and is cleared by any 0690 line or any
        /// mandate line of delivery type 30, so it stays true only for files without either.
        /// </summary>
        bool insertRecordGlJournal = true;
        /// <summary>
        /// ValidateMandate looks mandates up here by account, while the return-file passes search
        /// it by MandateId with linear FirstOrDefault scans.
        /// </summary>
        SQLTableCache<DebtorPaymentMandateClient> mandateCache;

        /// <summary>
        /// The creditor id. It is passed to the exporter and compared with the id stored on an
        /// incoming return file, and a mismatch rejects the whole file.
        /// </summary>
        public string DirectDebitId { get; set; }

        public int NextPaymentFileId {get; set;}

        public int NextPaymentRefId { get; set; }

        /// <summary>
        /// UpdateMandate reads its debtor-account-as-mandate setting from this format, so the
        /// format has to be assigned before GetReturnFiles parses a D file.
        /// </summary>
        public DebtorPaymentFormat PaymFormatImport
        {
            get
            {
                return paymFormatImport;
            }
            set
            {
                paymFormatImport = value;
            }
        }

        /// <summary>
        /// Builds the outgoing collection file. No validation runs here, and the whole build is
        /// delegated to LSFiles.
        /// </summary>
        public List<CreatePaymentsResponse> CreatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> debMandateCache, SQLCache debtorCache,
            BankStatementClient bankStatement, DebtorPaymentFormatClient paymentFormat)
        {
            // LSFiles gets the creditor id before Export, which returns the complete file body
            // through outputString.
            LSFiles filesContent = new LSFiles();
            filesContent.DirectDebitId = DirectDebitId;

            filesContent.Export(company, transactions, debMandateCache, debtorCache, out var outputString);

            // The result is always one response with no file extension and no zipping, whatever
            // the number of transactions.
            var fileResult = new List<CreatePaymentsResponse>
            {
                new CreatePaymentsResponse()
                {
                    OutputString = outputString,
                    FileExtension = string.Empty,
                    Zip           = false
                },
            };

            return fileResult;
        }

        /// <summary>
        /// Checks setup before any transaction is looked at: the payment format must name a direct
        /// debit id, a journal and a bank account, and the journal must generate vouchers. The out
        /// list is the instance's preCheckErrors itself.
        /// </summary>
        public void PreValidate(Company company, SQLCache bankAccountCache, SQLCache journalCache, DebtorPaymentFormat debtorPaymentFormat, out List<DirectPaymentError> errors)
        {
            comp = company;
            paymFormat = debtorPaymentFormat;
            glJournalCache = journalCache;

            CompanySettings();
            PaymentFormatSettings();
            // GLJournalSettings runs after PaymentFormatSettings and skips its check when no
            // journal is set, so a missing journal is reported once, not twice.
            GLJournalSettings();
            errors = preCheckErrors;
        }

        /// <summary>
        /// Builds an error message with the localized field name, used for row-level errors in
        /// ValidatePayments.
        /// </summary>
        static string fieldCannotBeEmpty(string field)
        {
            return string.Format("{0} ({1})", Localization.lookup("FieldCannotBeEmpty"), Localization.lookup(field));
        }

        /// <summary>
        /// Runs in one of three modes. In plain mode each row is checked alone and then for
        /// duplicates per account and day. In preMerge mode rows are checked without the deadline,
        /// and failures are marked Excluded. In mergedPayment mode rows must carry a MergeDataId,
        /// and the deadline and duplicate checks run per merge group on the summed amount.
        /// </summary>
        public void ValidatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFormat debPaymFormat, SQLTableCache<DebtorPaymentMandateClient> debMandateCache, bool mergedPayment, bool preMerge, out List<DirectPaymentError> errors)
        {
            todayDateTime = DateTime.Now;
            comp = company;
            mandateCache = debMandateCache;
            foreach (var rec in transactions)
            {
                // Rows already FileSent, Processed or Information, and invisible rows, are neither
                // checked nor changed, and they keep their earlier hasErr.
                if (rec._PaymentStatus != PaymentStatusLevel.FileSent      &&
                    rec._PaymentStatus != PaymentStatusLevel.Processed     &&
                    rec._PaymentStatus != PaymentStatusLevel.Information   &&
                    !rec.invisibleRow)
                {
                    rec.ErrorInfo = VALIDATE_OK;
                    // err is reset for each row because the chained checks below return early once
                    // it is set.
                    err = false;

                    // In merged mode every row must already belong to a merge group; a row with no
                    // MergeDataId means the merge did not place it.
                    if (mergedPayment && rec.MergeDataId == null)
                    {
                        checkErrors.Add(new DirectPaymentError()
                        {
                            Message = "Merge of payments has failed",
                            RowId = rec.PrimaryKeyId
                        });
                        err = true;
                    }

                    // A transaction with no currency of its own falls back to the company
                    // currency, so in a non-DKK company every row without a currency is rejected.
                    var debCur = rec.Currency ?? comp._CurrencyId;

                    if (debCur != Currencies.DKK)
                    {
                        checkErrors.Add(new DirectPaymentError()
                        {
                            Message = "Only currency DKK is valid for Nets Leverandørservice.",
                            RowId = rec.PrimaryKeyId
                        });
                        err = true;
                    }

                    // MinValue marks an unset date. Such a row fails here and, because err is now
                    // set, skips the mandate, bank-day and deadline checks.
                    if (rec.PaymentDate == DateTime.MinValue)
                    {
                        checkErrors.Add(new DirectPaymentError()
                        {
                            Message = fieldCannotBeEmpty("PaymentDate"),
                            RowId = rec.PrimaryKeyId
                        });

                        err = true;
                    }

                    // The order matters. A row without a registered mandate is not also reported
                    // for a holiday or a missed deadline, because each later check sees err
                    // already set.
                    ValidateMandate(rec);
                    ValidateBankholiday(rec);

                    // When merging, the deadline depends on the sign of the group's summed amount,
                    // so it is checked later per group instead of per row.
                    if (!mergedPayment && !preMerge)
                    {
                        ValidateDeadline(rec);
                    }

                    if (err)
                    {
                        rec.hasErr = true;
                        // In merge modes a failed row gets the localized Excluded label as its
                        // MergeDataId. Its hasErr flag keeps it out of the merge groups built
                        // below.
                        if (mergedPayment | preMerge)
                        {
                            rec.MergeDataId = Localization.lookup("Excluded");
                        }
                    }
                    else
                    {
                        rec.hasErr = false;
                    }
                }
            }

            // Only one collection per debtor account and payment date is allowed. Stopped rows and
            // rows allowed as replacements are ignored. Each member of a group of two or more that
            // has no error and is not already sent gets the error, so two new rows for one account
            // on one day are both reported.
            if (!mergedPayment && !preMerge)
            {
                var transEnum = transactions.Where(s => s._PaymentStatus != PaymentStatusLevel.StopPayment && !s.AllowReplacement);

                // GroupBy on the anonymous key compares account and date by value, and SelectMany
                // flattens the groups with duplicates back into rows.
                var collectionLst = transEnum.GroupBy(x => new { x.Account, x._PaymentDate }).Where(grp => grp.Count() > 1).SelectMany(x => x);

                foreach (var rec in collectionLst)
                {
                    if (!rec.hasErr                                            &&
                        rec._PaymentStatus != PaymentStatusLevel.FileSent      &&
                        rec._PaymentStatus != PaymentStatusLevel.Processed     &&
                        rec._PaymentStatus != PaymentStatusLevel.Information)
                    {
                        checkErrors.Add(new DirectPaymentError()
                        {
                            Message = Localization.lookup("OnlyOneCollectionPerDay"),
                            RowId = rec.PrimaryKeyId
                        });
                    }
                }
            }


            if (mergedPayment | preMerge)
            {
                // Collects new, resend and stop-payment rows that passed the row checks and have a
                // merge id. These are then checked group by group as single collections.
                var mergeEnum = transactions.Where(s =>
                    s.MergeDataId != null &&
                    !s.hasErr &&
                    !s.invisibleRow &&
                    (
                        s._PaymentStatus == PaymentStatusLevel.None ||
                        s._PaymentStatus == PaymentStatusLevel.Resend ||
                        s._PaymentStatus == PaymentStatusLevel.StopPayment
                    ));

                var mergeDataLst = mergeEnum.GroupBy(s => s.MergeDataId);
                // Rows already sent, processed or informational, grouped by account and date.
                // These are the existing collections that a new merged row would clash with.
                var transConflict = transactions.Where(x => x._PaymentStatus == PaymentStatusLevel.FileSent || x._PaymentStatus == PaymentStatusLevel.Processed || x._PaymentStatus == PaymentStatusLevel.Information).GroupBy(s => new { s.Account, s._PaymentDate }).ToList();

                foreach (var key in mergeDataLst)
                {
                    // The sum of the group's amounts. mergeEnum is a deferred query, so each loop
                    // re-evaluates it against the current state of the rows.
                    double sum = 0;
                    DateTime paymDate;

                    foreach (var trans in mergeEnum)
                    {
                        if (trans.MergeDataId == key.Key)
                        {
                            sum += trans.PaymentAmount;
                            paymDate = trans.PaymentDate;
                        }
                    }

                    foreach (var trans in mergeEnum)
                    {
                        if (trans.MergeDataId == key.Key)
                        {
                            // A group whose amounts net to zero is rejected on every row; for
                            // example, -100 and +100 sum to 0.
                            if (sum == 0)
                            {
                                trans.hasErr = true;
                                checkErrors.Add(new DirectPaymentError()
                                {
                                    Message = "Opkrævningsbeløb = 0 er ikke tilladt",
                                    RowId = trans.PrimaryKeyId
                                });
                                continue;
                            }
                            else
                            {
                                // The sign of the sum decides the notice period. For -100 and +250
                                // the sum is 150, so mergeColl is true and both rows, the negative
                                // one included, use the one-bank-day deadline.
                                var mergeColl = (sum > 0) ? true : false;
                                // err is reset so that an earlier row's failure does not make
                                // ValidateDeadline skip this row.
                                err = false;

                                ValidateDeadline(trans, mergeColl);

                                if (err)
                                {
                                    trans.hasErr = true;
                                    trans.MergeDataId = Localization.lookup("Excluded");
                                }
                            }

                            // A row that is still valid and not flagged to replace an existing
                            // collection is excluded when a sent or processed collection already
                            // exists for its account and date.
                            if (!trans.hasErr && !trans.AllowReplacement)
                            {
                                var oldmerge = transConflict.FirstOrDefault(s => s.Key.Account == trans.Account && s.Key._PaymentDate == trans._PaymentDate);

                                if (oldmerge != null)
                                {
                                    trans.MergeDataId = Localization.lookup("Excluded");
                                    trans.hasErr = true;
                                    checkErrors.Add(new DirectPaymentError()
                                    {
                                        Message = Localization.lookup("OnlyOneCollectionPerDay"),
                                        RowId = trans.PrimaryKeyId
                                    });
                                }
                            }
                        }
                    }
                }
            }
            errors = checkErrors;
        }

        private void CompanySettings()
        {
        }

        /// <summary>
        /// Each missing setting adds its own error naming the PaymentFormats table, so a format
        /// lacking all three settings gives three messages.
        /// </summary>
        private void PaymentFormatSettings()
        {
            if (paymFormat._CredDirectDebitId == null)
                preCheckErrors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("DirectDebitId"), "PaymentFormats") });

            if (paymFormat._Journal == null)
                preCheckErrors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("Journal"), "PaymentFormats") });

            if (paymFormat._BankAccount == null)
                preCheckErrors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("BankAccount"), "PaymentFormats") });
        }

        /// <summary>
        /// Reads the journal from the cache and casts it to GLDailyJournal. A journal that does not
        /// allocate voucher numbers at posting is reported.
        /// </summary>
        private void GLJournalSettings()
        {
            if (paymFormat._Journal != null)
            {
                var glDailyJournal = (GLDailyJournal)glJournalCache.Get(paymFormat._Journal);
                if (!glDailyJournal._GenerateVoucher)
                    preCheckErrors.Add(new DirectPaymentError() { Message = string.Format("GL Journal '{0}'. Setting 'Voucher number allocation at posting' has to be true", paymFormat._Journal) });
            }
        }

        /// <summary>
        /// Uses the bank calendar of the company's country, so the same date can pass for one
        /// country and fail for another.
        /// </summary>
        private void ValidateBankholiday(DebtorTransDirectDebit rec)
        {
            if (err)
                return;

            if (!Common.IsBankDay(comp._CountryId, rec._PaymentDate))
            {
                checkErrors.Add(new DirectPaymentError()
                {
                    Message = Localization.lookup("PaymentDateNotABankday"),
                    RowId = rec.PrimaryKeyId
                });
                err = true;
            }
        }

        /// <summary>
        /// Looks the mandate up by the row's account. A missing mandate, or one in any status other
        /// than Registered, fails the row, and with no cache set every row fails this check.
        /// </summary>
        private void ValidateMandate(DebtorTransDirectDebit rec)
        {
            if (err)
                return;

            var mandate = mandateCache?.Get(rec.Account);

            if (mandate == null || mandate._Status != MandateStatus.Registered)
            {
                checkErrors.Add(new DirectPaymentError()
                {
                    Message = Localization.lookup("MandateNotRegistered"),
                    RowId = rec.PrimaryKeyId
                });
                err = true;
            }
        }

        /// <summary>
        /// Finds the last moment a collection may be submitted: 15:00 on the payment date, moved
        /// back over one bank day for positive amounts and merged collections, or two bank days for
        /// negative single amounts, then passed through AdjustToNextBankDay. If Thursday and
        /// Wednesday are bank days, a positive Thursday collection has Wednesday 15:00 as its limit
        /// and a negative one has Tuesday 15:00. Payment dates more than 90 days ahead also fail.
        /// </summary>
        private void ValidateDeadline(DebtorTransDirectDebit rec, bool mergeCollection = false)
        {
            if (err)
                return;

            DateTime deadLine = DateTime.MinValue;
            string deadText = string.Empty;

            // The time part of the payment date is discarded and replaced by 15:00.
            deadLine = new DateTime(rec._PaymentDate.Year, rec._PaymentDate.Month, rec._PaymentDate.Day, DEADLINE_TIMEOFDAY, 00, 00);
            var manyBankDays = (rec.PaymentAmount < 0 && !mergeCollection) ? 2 : 1;

            // Each day is checked before stepping back, so the payment date itself counts when it
            // is a bank day. Non-bank days are passed over without being counted, which moves the
            // limit further back across weekends.
            while (manyBankDays > 0)
            {
                if (Common.IsBankDay(comp._CountryId, deadLine)) manyBankDays--;
                deadLine = deadLine.AddDays(-1);
            }
            deadLine = Common.AdjustToNextBankDay(comp._CountryId, deadLine, false);

            // The comparison uses the moment captured at the start of ValidatePayments, so all
            // rows are judged against the same moment.
            if (todayDateTime >= deadLine)
            {
                checkErrors.Add(new DirectPaymentError()
                {
                    Message = $"{Localization.lookup("DeadlineHasPassed")} ({deadLine.ToString("dd-MM-yyyy HH:mm")})",
                    RowId = rec.PrimaryKeyId
                });
                err = true;
            }

            if (!err)
            {
                // The upper bound is today plus 90 days at 15:00, adjusted by AdjustToNextBankDay;
                // any later payment date is rejected.
                DateTime maxPaymentDate = todayDateTime.AddDays(90);
                maxPaymentDate = new DateTime(maxPaymentDate.Year, maxPaymentDate.Month, maxPaymentDate.Day, DEADLINE_TIMEOFDAY, 00, 00);
                maxPaymentDate = Common.AdjustToNextBankDay(comp._CountryId, maxPaymentDate, false);
                deadText = string.Empty;

                if (rec._PaymentDate > maxPaymentDate)
                {
                    checkErrors.Add(new DirectPaymentError()
                    {
                        Message = Localization.lookup("PaymentDateNotValid"),
                        RowId = rec.PrimaryKeyId
                    });

                    err = true;
                }
            }
        }

        /// <summary>
        /// Rejects a return file whose creditor id differs from DirectDebitId, or which has no file
        /// name. The reason goes into the file's status text, and GetReturnFiles then returns Error
        /// without reading the data.
        /// </summary>
        private bool PreValidateReturnFile(DebtorPaymentFile paymFile)
        {
            if (paymFile._CredDirectDebitId != DirectDebitId)
            {
                paymFile._StatusInfo = (string.Format("Direct Debit Id '{0}' in the file is not the same as in the company '{1}. File import has been rejected.", paymFile._CredDirectDebitId, DirectDebitId));
                return false;
            }

            if (paymFile._Filename == null)
            {
                paymFile._StatusInfo = (string.Format("There's no content in the file. File import has been rejected."));
                return false;
            }

            return true;
        }

        private bool ValidateReturnFile(DebtorPaymentFile paymFile)
        {
            return true;
        }

        /// <summary>
        /// Decodes the file as ISO-8859-1 and keeps the whole text as the file's status
        /// information. It reports Error only when the marker text appears; any other content
        /// counts as Success.
        /// </summary>
        private DirectPaymentResults ReadVfile(DebtorPaymentFile returnFile)
        {
            var str = Encoding.GetEncoding("iso-8859-1").GetString(returnFile._Data);
            returnFile._StatusInfo = str;

            if (str.IndexOf("FEJL I RECORD") != -1)
                return DirectPaymentResults.Error;
            else
                return DirectPaymentResults.Success;
        }

        /// <summary>
        /// Uses the opposite rule: Success only when the acceptance marker appears, so an empty T
        /// file, or one without the marker, is an Error.
        /// </summary>
        private DirectPaymentResults ReadTfile(DebtorPaymentFile returnFile)
        {
            var str = Encoding.GetEncoding("iso-8859-1").GetString(returnFile._Data);
            returnFile._StatusInfo = str.ToString();

            if (str.IndexOf("ACCEPTERET") != -1)
                return DirectPaymentResults.Success;
            else
                return DirectPaymentResults.Error;
        }

        /// <summary>
        /// Imports one return file. After the id and name checks, the first letter of the file name
        /// chooses the handling. For a D file every line is parsed into lstRecordIN, the
        /// transactions are sorted into two arrays, and three passes run in a fixed order: 0690
        /// receipts and remarks, then 0602 payments, then mandate changes. Each pass reads only its
        /// own delivery type, so the other two do nothing for a file of one type.
        /// </summary>
        public GetReturnFilesResponse GetReturnFiles(CrudAPI api, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> debMandateCache,
            DebtorPaymentFile returnFile, SQLCache DebtorCache, SQLCache debPaymFormatCache)
        {
            // The update passes read these fields, so they must be set before parsing starts.
            comp = api.CompanyEntity;
            debCache = DebtorCache;
            debFormatCache = debPaymFormatCache;
            mandateCache = debMandateCache;

            LSFieldsIN rec;
            var retval = new GetReturnFilesResponse();
            int row = 0;
            string dataDeliveryType = string.Empty;
            // This local err hides the field. Here it means the line is a header or trailer record
            // with no transaction code to parse.
            bool err;

            var updatedTrans = new List<DebtorTransDirectDebit>();
            var receivedPaym = new List<PaymentsReceived>();
            var mandateDebtorUpdate = new List<TorlatecBaseEntity>();
            retval.NewPaymentFiles = new List<DebtorPaymentFile>();
            var insertMandates = new List<DebtorPaymentMandate>();

            // On rejection the lists come back null and only the file's status text explains why.
            if (!PreValidateReturnFile(returnFile))
            {
                retval.Errors = returnFileResult;
                retval.TransactionsUpdated = null;
                retval.MandateDebtorUpdated = null;
                retval.Result = DirectPaymentResults.Error;
                return retval;
            }

            var res = DirectPaymentResults.Success;
            // A file name starting with any letter other than V, T or D reaches the final else,
            // which gives Error with no updates.
            var retFileType = returnFile._Filename.Substring(0, 1);
            if (retFileType == FILETYPE_V)
            {
                res = ReadVfile(returnFile);
            }
            else if (retFileType == FILETYPE_T)
            {
                res = ReadTfile(returnFile);
            }
            else if (retFileType == FILETYPE_D)
            {
                // The data is decoded as ISO-8859-1. Splitting on both line ends with empty
                // entries removed handles Windows and Unix files and drops blank lines.
                var str = Encoding.GetEncoding("iso-8859-1").GetString(returnFile._Data);
                // Linje shift alle systemer Windfows/Mac/Linix
                string[] linje = str.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var txt in linje)
                {
                    rec = new LSFieldsIN();
                    row++;

                    // Starts true so that known header and trailer records skip detail parsing;
                    // only the default branch clears it.
                    err = true;
                    rec.LineNumber = row;

                    // A line may start with an LS prefix, in which case the record type follows at
                    // offsets 2 to 4; otherwise it is the first three characters. A line starting
                    // LS042 gives 042, and one starting 510 gives 510. A line shorter than an
                    // offset read makes Substring throw ArgumentOutOfRangeException, which ends
                    // the import.
                    var recTypeNqualifyer = txt.Substring(0, 2);

                    if (recTypeNqualifyer == "LS")
                        rec.RecordType = txt.Substring(2, 3);
                    else
                        rec.RecordType = txt.Substring(0, 3);

                    switch (rec.RecordType)
                    {
                        // The 000 header has a two-character delivery type at offset 36, which is
                        // how a mandate file gets type 30. Its creation date is a six-digit yyMMdd
                        // field.
                        case RECORDTYPE_000:
                            // The chained assignment also updates the running dataDeliveryType,
                            // which every following detail line takes over.
                            dataDeliveryType = rec.DataDeliveryType = txt.Substring(36, 2);
                            rec.CreationDate = ConvToDate(txt.Substring(38, 6));
                            rec.TestDelivery = (txt.Substring(45, 4) == DELIVERY_TEST) ? true : false;
                            rec.DataSupplierNo = txt.Substring(62, 8);
                            rec.DataSupplierCVRCheck = txt.Substring(70, 1);
                            break;

                        case RECORDTYPE_001:
                            rec.CreditorNo = txt.Substring(3, 5);
                            // A 001 line of 36 characters or fewer has no supplier number field,
                            // so the value is left empty instead of being read past the end.
                            rec.DataSupplierNo = (txt.Length <= 36) ? string.Empty : txt.Substring(23, 13);
                            break;

                        // The 002 header carries a four-character delivery type, such as 0690 or
                        // 0602, at offset 16.
                        case RECORDTYPE_002:
                            rec.DataSupplierNo = txt.Substring(5, 8);
                            dataDeliveryType = rec.DataDeliveryType = txt.Substring(16, 4);
                            rec.TestDelivery = (txt.Substring(45, 4) == DELIVERY_TEST) ? true : false;
                            rec.CreationDate = ConvToDate(txt.Substring(49, 6));
                            break;

                        // The 992 trailer repeats the delivery type and carries the count of 042
                        // records in an 11-character field.
                        case RECORDTYPE_992:
                            rec.DataSupplierNo = txt.Substring(5, 8);
                            dataDeliveryType = rec.DataDeliveryType = txt.Substring(16, 4);
                            rec.NumberOfRecType042 = (int)NumberConvert.ToInt(txt, 31, 11);
                            break;

                        // In the 999 trailer the debtor count is read from offset 28 over at most
                        // 7 characters, or fewer when the line ends sooner; a 32-character line
                        // gives a length of 4.
                        case RECORDTYPE_999:
                            rec.CreditorNo = txt.Substring(3, 5);
                            var len = ((txt.Length - 28) >= 7) ? 7 : (txt.Length - 28);
                            rec.NumberOfDebtors = (int)NumberConvert.ToInt(txt, 28, len);
                            break;

                        // Any other record type is a detail line. It is tagged with the delivery
                        // type of the last header seen, and the update passes filter on that tag.
                        default:
                            rec.DataDeliveryType = dataDeliveryType;
                            err = false; 
                            break;
                    }

                    if (!err)
                    {
                        // Field offsets depend on both the delivery type and the transaction code.
                        // A code not listed leaves only RecordType, TransactionCode and the
                        // delivery type set.
                        if (dataDeliveryType == DELIVERYTYPE_0690)
                        {
                            rec.TransactionCode = txt.Substring(13, 4);
                            switch (rec.TransactionCode)
                            {
                                case TRANSACTIONCODE_0900:
                                    rec.CreditorNo = txt.Substring(8, 5);
                                    rec.NumberMandates = (int)NumberConvert.ToInt(txt, 17, 7);
                                    rec.PaymentDate = ConvToDate(txt.Substring(24, 6));
                                    rec.CreditorRegNum = txt.Substring(30, 4);
                                    rec.CreditorAccNumber = txt.Substring(34, 10);
                                    // Counts and amounts are fixed-width digit fields, and amounts
                                    // hold hundredths, so a field value of 12550 becomes 125.50.
                                    rec.NumberCollection = (int)NumberConvert.ToInt(txt, 44, 7);
                                    rec.AmountCollection = NumberConvert.ToInt(txt, 51, 13) / 100d; // No decimals in string V2
                                    rec.NumberDisbursement = (int)NumberConvert.ToInt(txt, 64, 7);
                                    rec.AmountDisbursement = NumberConvert.ToInt(txt, 71, 13) / 100d;   // No decimals in string V2
                                    break;

                                case TRANSACTIONCODE_0910:
                                    rec.CreditorNo = txt.Substring(8, 5);
                                    rec.RemarkCommentCode = txt.Substring(17, 3);
                                    // Customer numbers are stripped of spaces and leading zeros,
                                    // so 000000000012345 becomes 12345. Later mandate lookups
                                    // compare against this stripped form.
                                    rec.CustomerNo = txt.Substring(20, 15).Trim().TrimStart('0');
                                    rec.DebtorCVR = txt.Substring(35, 8);
                                    rec.DebtorRegNum = txt.Substring(43, 4);
                                    rec.DebtorAccNumber = txt.Substring(47, 10);
                                    rec.PaymentDate = ConvToDate(txt.Substring(57, 6)); // Nets returned PaymentDate
                                    rec.Amount = NumberConvert.ToInt(txt, 63, 13) / 100d; // Original Paymentdate amount
                                    rec.ErrorNumber = txt.Substring(76, 4);
                                    break;

                                case TRANSACTIONCODE_0920:
                                    rec.CreditorNo = txt.Substring(8, 5);
                                    rec.RemarkCommentCode = txt.Substring(17, 3);
                                    rec.CustomerNo = txt.Substring(20, 15).Trim().TrimStart('0');
                                    rec.PaymentDate = ConvToDate(txt.Substring(35, 6));  // Nets returned PaymentDate
                                    rec.Amount = NumberConvert.ToInt(txt, 41, 13) / 100d; // Original Paymentdate amount
                                    rec.ErrorNumber = txt.Substring(54, 4);
                                    rec.CreditorRegNum = txt.Substring(58, 4);
                                    rec.CreditorAccNumber = txt.Substring(62, 10);
                                    break;

                                // A 0930 line carries both the old and the new creditor and
                                // customer numbers; UpdateReceiptRemarks finds the mandate by the
                                // new customer number.
                                case TRANSACTIONCODE_0930:
                                    rec.CreditorNo = txt.Substring(8, 5);
                                    rec.ChangeDate = ConvToDate(txt.Substring(17, 6));
                                    rec.CurCreditorNo = txt.Substring(23, 5);
                                    rec.CurCustomerNo = txt.Substring(28, 15).Trim().TrimStart('0');
                                    rec.NewCreditorNo = txt.Substring(43, 5);
                                    rec.NewCustomerNo = txt.Substring(48, 15).Trim().TrimStart('0');
                                    break;

                                default:
                                    break;
                            }
                        }
                        else if (dataDeliveryType == DELIVERYTYPE_0602)
                        {
                            rec.TransactionCode = txt.Substring(13, 4);
                            switch (rec.TransactionCode)
                            {
                                // A 0500 line carries three amounts of 14 characters each, all in
                                // hundredths.
                                case TRANSACTIONCODE_0500:
                                    rec.CreditorNo = txt.Substring(8, 5);
                                    rec.TaskNumber = txt.Substring(17, 8);
                                    rec.Amount1 = NumberConvert.ToInt(txt, 40, 14) / 100d;
                                    rec.Amount2 = NumberConvert.ToInt(txt, 54, 14) / 100d;
                                    rec.Amount3 = NumberConvert.ToInt(txt, 68, 14) / 100d;
                                    rec.CreditorRegNum = txt.Substring(82, 4);
                                    rec.CreditorAccNumber = txt.Substring(86, 10);
                                    break;

                                // These five payment codes share one layout: customer number at
                                // offset 25, payment date at 49, and a 14-character amount at 55.
                                case TRANSACTIONCODE_0580:
                                case TRANSACTIONCODE_0585:
                                case TRANSACTIONCODE_0530:
                                case TRANSACTIONCODE_0540:
                                case TRANSACTIONCODE_0555:
                                    rec.CreditorNo = txt.Substring(8, 5);   
                                    rec.TaskNumber = txt.Substring(17, 8);
                                    rec.CustomerNo = txt.Substring(25, 15).Trim().TrimStart('0');
                                    rec.PaymentDate = ConvToDate(txt.Substring(49, 6));
                                    rec.Amount = NumberConvert.ToInt(txt, 55, 14) / 100d;
                                    rec.CreditorRegNum = txt.Substring(69, 4);
                                    rec.CreditorAccNumber = txt.Substring(73, 10);
                                    break;

                                default:
                                    break;
                            }
                        }
                        else if (dataDeliveryType == DELIVERYTYPE_30)
                        {
                            // Mandate file lines are not LS-prefixed, so the record type is read
                            // again from the first three characters.
                            rec.RecordType = txt.Substring(0, 3);
                            switch (rec.RecordType)
                            {
                                case RECORDTYPE_001:
                                    rec.CreditorNo = txt.Substring(3, 5);
                                    break;
                                // 510, 540 and 500 lines carry the customer number and a date,
                                // which UpdateMandate uses as the activation or cancellation date.
                                case RECORDTYPE_510:
                                case RECORDTYPE_540:
                                case RECORDTYPE_500:
                                    rec.CreditorNo = txt.Substring(3, 5);
                                    rec.CustomerNo = txt.Substring(8, 15).Trim().TrimStart('0');
                                    rec.CreationDate = ConvToDate(txt.Substring(23, 6));
                                    break;
                            }
                        }
                    }

                    // Every line is kept, header or detail, and the passes below filter by
                    // DataDeliveryType and RecordType.
                    lstRecordIN.Add(rec);
                }

                // Two sorted copies support binary search by payment date and by account plus
                // date. They are built after parsing and before the passes that read them.
                transSortPaymDateLst = transactions.ToArray();
                var compP = new SortTransPaymDate();
                Array.Sort(transSortPaymDateLst, compP);

                transSortMandateLst = transactions.ToArray();
                var compM = new SortTransMandate();
                Array.Sort(transSortMandateLst, compM);

                // The passes fill the lists passed in. Each writes its own summary and FileId onto
                // returnFile when it handled lines, so with mixed delivery types the last such
                // pass sets the final values.
                UpdateReceiptRemarks(mandateDebtorUpdate, updatedTrans, returnFile);
                UpdatePayment(updatedTrans, receivedPaym, returnFile);
                UpdateMandate(mandateDebtorUpdate, insertMandates, returnFile);
            }
            else
            {
                res = DirectPaymentResults.Error;
            }

            // On this path the lists are returned even when empty; only the rejection path above
            // returns null lists.
            retval.insertGLJournal = insertRecordGlJournal;
            retval.Errors = returnFileResult;
            retval.TransactionsUpdated = updatedTrans;
            retval.PaymentsReceived = receivedPaym;
            retval.MandateDebtorUpdated = mandateDebtorUpdate;
            retval.MandateInsert = insertMandates;

            retval.Result = res;
            return retval;
        }

        /// <summary>
        /// Handles 0602 payment lines. For each 042 line with code 0530, 0555, 0580 or 0585, it
        /// finds the mandate by customer number, changes the status of the matching sent
        /// transactions for that account and date, and adds one PaymentsReceived entry. Other 0602
        /// codes are parsed but skipped, and a summary is written when at least one line was
        /// handled.
        /// </summary>
        private void UpdatePayment(List<DebtorTransDirectDebit> lstUpdateTrans, List<PaymentsReceived> paymentReceivedLst, DebtorPaymentFile returnFile)
        {
            int totPayments = 0;
            double totAmount = 0;

            bool mandateNull = false;
            bool changeRejected = false;
            bool changeReversed = false;
            bool changePaymReceived = false;

            bool errUpdInfo = false;
            string statInfo = null;

            var transfilter = new List<DebtorTransDirectDebit>();

            // One probe object is reused for every binary search, with only its account and
            // payment date set before each search.
            DebtorTransDirectDebit debTransFilter = new DebtorTransDirectDebit();

            foreach (LSFieldsIN rec in lstRecordIN.Where(s => s.DataDeliveryType == DELIVERYTYPE_0602).OrderBy(s => s.LineNumber))
            {
                PaymentsReceived recCredLst;
                DebtorPaymentMandateClient debPayMand = null;

                int remark;
                string settle = null;
                double partialPaymAmount = 0;
                string invoiceAN = null;

                switch (rec.RecordType)
                {
                    case RECORDTYPE_042:
                        if (rec.TransactionCode == TRANSACTIONCODE_0530 || 
                            rec.TransactionCode == TRANSACTIONCODE_0580 || 
                            rec.TransactionCode == TRANSACTIONCODE_0585 || 
                            rec.TransactionCode == TRANSACTIONCODE_0555)
                        {
                            recCredLst = new PaymentsReceived();
                            // MandateId is compared with the customer number already stripped of
                            // leading zeros, so this exact match needs the stored id to have no
                            // leading zeros either.
                            debPayMand = mandateCache.FirstOrDefault(s => s.MandateId == rec.CustomerNo);

                            // Counts and totals include lines whose mandate is unknown, so the
                            // summary covers every handled line of the file.
                            totPayments++;
                            totAmount += rec.Amount;

                            if (debPayMand != null)
                            {
                                transfilter.Clear();
                                debTransFilter.Trans._Account = debPayMand._DCAccount;
                                debTransFilter.PaymentDate = rec.PaymentDate;

                                // BinarySearch returns a match's index, or the complement of the
                                // insertion point. ~mi turns a miss into the first row sorting
                                // after the probe, and the scan then collects rows while both
                                // account and date still match the line.
                                var mi = Array.BinarySearch<DebtorTransDirectDebit>(transSortMandateLst, debTransFilter, this.transSortMandate);
                                if (mi < 0)
                                    mi = ~mi;
                                while (mi < transSortMandateLst.Length && mi >= 0)
                                {
                                    DebtorTransDirectDebit dlg = transSortMandateLst[mi];
                                    if (dlg.Trans._Account != debPayMand._DCAccount || dlg.PaymentDate != rec.PaymentDate)
                                        break;
                                    transfilter.Add(dlg);
                                    mi++;
                                }

                                foreach (var item in transfilter)
                                {
                                    // Only sent or reported transactions are settled; new, stopped
                                    // or already settled rows are left alone.
                                    if (item._PaymentStatus == PaymentStatusLevel.FileSent ||
                                        item._PaymentStatus == PaymentStatusLevel.Information ||
                                        item._PaymentStatus == PaymentStatusLevel.Error ||
                                        item._PaymentStatus == PaymentStatusLevel.Processed)
                                    {
                                        remark = item.DocumentRef;
                                        var StatusInfo = item.StatusInfo;
                                        // Settlement ids are joined with semicolons in scan order,
                                        // for example 17;18 for two rows.
                                        settle += (settle == null) ? NumberConvert.ToString(item.PrimaryKeyId) : ";" + NumberConvert.ToString(item.PrimaryKeyId);
                                        // The expected amount uses the partial payment amount when
                                        // one is set, otherwise the open amount. The total is
                                        // compared with the paid amount below.
                                        partialPaymAmount += (item._PartialPaymentAmount != 0) ? item._PartialPaymentAmount : item.AmountOpen;
                                        invoiceAN = (invoiceAN != null) ? null : item.InvoiceAN;
                                        string newStatus = null;

                                        // 0555 marks the row reversed, 0530 rejected, and 0580 and
                                        // 0585 received. The flags set here add notes to the file
                                        // summary.
                                        switch (rec.TransactionCode)
                                        {
                                            case TRANSACTIONCODE_0555:
                                                item._PaymentStatus = PaymentStatusLevel.Reversed;
                                                changeReversed = true;
                                                break;

                                            case TRANSACTIONCODE_0530:
                                                item._PaymentStatus = PaymentStatusLevel.Rejected;
                                                changeRejected = true;
                                                break;

                                            case TRANSACTIONCODE_0580:
                                                item._PaymentStatus = PaymentStatusLevel.PaymentReceived;
                                                break;

                                            case TRANSACTIONCODE_0585:
                                                item._PaymentStatus = PaymentStatusLevel.PaymentReceived;
                                                break;
                                        }

                                        newStatus = AppEnums.PaymentStatus.ToString((int)item._PaymentStatus);
                                        // The new line goes on top of the existing status history,
                                        // and the result is limited by StatusInfoTruncate.
                                        StatusInfo = $"({Common.GetTimeStamp()}) Status ændret '{item.PaymentStatus}'->'{newStatus}' (Filnavn: {returnFile._Filename})\n{StatusInfo}";
                                        item.StatusInfo = Common.StatusInfoTruncate(StatusInfo);
                                        lstUpdateTrans.Add(item);
                                    }
                                }

                                recCredLst.Amount = rec.Amount;
                                recCredLst.DCAccount = (debPayMand != null) ? debPayMand._DCAccount : null;
                                recCredLst.Mandate = rec.CustomerNo;
                                recCredLst.PaymentDate = rec.PaymentDate;
                                recCredLst.Invoice = invoiceAN;

                                // A line with no matching transaction, or whose amount differs
                                // from the summed expected amount, gets a leading (!) in
                                // ErrorInfo. For example, 500.00 paid against rows expecting
                                // 300.00 and 150.00 (450.00) is marked.
                                var renewErrorStatus = false;

                                if (settle != null)
                                {
                                    recCredLst.Settlements = settle;

                                    if (rec.Amount != partialPaymAmount)
                                    {
                                        errUpdInfo = true;
                                        renewErrorStatus = true;
                                    }
                                }
                                else
                                {
                                    errUpdInfo = true;
                                    renewErrorStatus = true;
                                }

                                switch (rec.TransactionCode)
                                {
                                    case TRANSACTIONCODE_0555:
                                        // Reversed and rejected payments are put on hold; received
                                        // ones are not.
                                        recCredLst.ErrorInfo = ((renewErrorStatus) ? "(!)" : null) + " Tilbageført (" + rec.TransactionCode + ")";
                                        recCredLst.OnHold = true;
                                        break;

                                    case TRANSACTIONCODE_0530:
                                        recCredLst.ErrorInfo = ((renewErrorStatus) ? "(!)" : null) + " Afvist (" + rec.TransactionCode + ")";
                                        recCredLst.OnHold = true;
                                        break;

                                    case TRANSACTIONCODE_0580:
                                        recCredLst.ErrorInfo = ((renewErrorStatus) ? "(!)" : null);
                                        break;

                                    case TRANSACTIONCODE_0585:
                                        recCredLst.ErrorInfo = ((renewErrorStatus) ? "(!)" : null);
                                        break;
                                }
                            }
                            else
                            {
                                // Without a mandate the payment is still recorded, with no
                                // account, marked (-) plus the customer number and put on hold.
                                mandateNull = true;
                                recCredLst.Amount = rec.Amount;
                                recCredLst.DCAccount = null;
                                recCredLst.Mandate = rec.CustomerNo;
                                recCredLst.PaymentDate = rec.PaymentDate;

                                if (rec.TransactionCode == TRANSACTIONCODE_0555)
                                {
                                    changeReversed = true;
                                    recCredLst.ErrorInfo = "(-)" + rec.CustomerNo + " Tilbageført (" + rec.TransactionCode + ")";
                                    recCredLst.OnHold = true;
                                }
                                else
                                {
                                    recCredLst.ErrorInfo = "(-)" + rec.CustomerNo;
                                    recCredLst.OnHold = true;
                                }   
                            }
                            paymentReceivedLst.Add(recCredLst);
                        }
                        break;
                }
            }

            // The summary gets a timestamp, and FileId gets a 602_ prefix on the file name without
            // extension, so D123.txt becomes 602_D123.
            if (totPayments != 0)
            {
                var info = "602-file antal indlæste posteringer: " + totPayments + " Total beløb: " + totAmount.ToString("N2");
                if (mandateNull) info += "\nNote: Mandat findes ikke";
                if (changeReversed) info += "\nNote: Tilbageførte betalinger registreret";
                if (changeRejected) info += "\nNote: Afviste betalinger registreret";
                if (errUpdInfo) info += "\nNote: Manglende udligningsposter";

                statInfo = $"({Common.GetTimeStamp()}) {info}\n{statInfo}";
                returnFile._StatusInfo = Common.StatusInfoTruncate(statInfo);
                returnFile._FileId = "602_" + Path.GetFileNameWithoutExtension(returnFile._Filename);
            }
        }

        /// <summary>
        /// Handles 0690 lines. 0900 confirms receipt of everything sent for a payment date. 0910
        /// and 0920 with remark 580 or 585 mark the matching transactions Error or Information, and
        /// the same codes with remark 510, 540, 595 or 000 annotate or change the mandate. 0930
        /// records a mandate number change.
        /// </summary>
        private void UpdateReceiptRemarks(List<TorlatecBaseEntity> lstUpdateMandateDebtor, List<DebtorTransDirectDebit> lstUpdateTrans, DebtorPaymentFile returnFile)
        {
            // The sets keep each mandate or payment reference once, however many lines name it.
            HashSet<string> mandateNotFoundInCompany = new HashSet<string>();
            HashSet<string> mandateInfoError = new HashSet<string>();
            HashSet<string> updateInformation = new HashSet<string>();
            HashSet<string> updateError = new HashSet<string>();
          
            int records = 0;
            var transfilter = new List<DebtorTransDirectDebit>();
            DebtorTransDirectDebit debTransFilter = new DebtorTransDirectDebit();

            foreach (LSFieldsIN rec in lstRecordIN.Where(s => s.DataDeliveryType == DELIVERYTYPE_0690).OrderBy(s => s.LineNumber))
            {
                // Any 0690 line, header lines included, clears the journal flag returned to the
                // caller.
                insertRecordGlJournal = false;
                records++;

                if (rec.RecordType == RECORDTYPE_042)
                {
                    switch (rec.TransactionCode)
                    {
                        // 0900: every FileSent transaction whose payment date equals the line's
                        // date becomes Processed; rows in other statuses keep theirs.
                        case TRANSACTIONCODE_0900:
                            transfilter.Clear();
                            debTransFilter.PaymentDate = rec.PaymentDate;
                            // The search in the date-sorted array finds the first row at or after
                            // the date, and the scan stops at the first row with a different date.
                            var ci = Array.BinarySearch<DebtorTransDirectDebit>(transSortPaymDateLst, debTransFilter, this.transSortDate);
                            if (ci < 0)
                                ci = ~ci;
                            while (ci < transSortPaymDateLst.Length)
                            {
                                DebtorTransDirectDebit dlg = transSortPaymDateLst[ci];
                                if (dlg.PaymentDate != rec.PaymentDate)
                                    break;
                                transfilter.Add(dlg);
                                ci++;
                            }

                            foreach (var item in transfilter)
                            {
                                if(item._PaymentStatus == PaymentStatusLevel.FileSent)
                                {
                                var info = item.StatusInfo;
                                string message = string.Format($"{Localization.lookup("Information")}: {"Nets har modtaget opkrævningen"}");
                                info = $"({Common.GetTimeStamp()}) {message}\n{info}";
                                item.StatusInfo = Common.StatusInfoTruncate(info);
                                item._PaymentStatus = PaymentStatusLevel.Processed;
                                lstUpdateTrans.Add(item);
                                }
                            }
                        break;

                    case TRANSACTIONCODE_0910:
                    case TRANSACTIONCODE_0920:
                        // Remarks 580 and 585 concern collections, so the transactions on the
                        // mandate's account are updated.
                        if (rec.RemarkCommentCode == RECORDTYPE_580 || 
                            rec.RemarkCommentCode == RECORDTYPE_585)
                        {
                            var debPayMand = mandateCache.FirstOrDefault(s => s.MandateId == rec.CustomerNo);

                                if (debPayMand != null)
                                {
                                    transfilter.Clear();
                                    debTransFilter.Trans._Account = debPayMand._DCAccount;
                                    debTransFilter.PaymentDate = rec.PaymentDate;

                                    // The scan starts at the probe's account-and-date position and
                                    // continues while the account matches, so later-dated rows of
                                    // that account are visited too. The date comparisons below
                                    // decide which rows change.
                                    var mi = Array.BinarySearch<DebtorTransDirectDebit>(transSortMandateLst, debTransFilter, this.transSortMandate);
                                    if (mi < 0)
                                        mi = ~mi;
                                    while (mi < transSortMandateLst.Length)
                                    {
                                        DebtorTransDirectDebit dlg = transSortMandateLst[mi];
                                        if (dlg.Trans._Account != debPayMand._DCAccount)
                                            break;
                                        transfilter.Add(dlg);
                                        mi++;
                                    }

                                    foreach (var item in transfilter)
                                    {
                                        if (item._PaymentStatus == PaymentStatusLevel.FileSent ||
                                            item._PaymentStatus == PaymentStatusLevel.Information ||
                                            item._PaymentStatus == PaymentStatusLevel.Error ||
                                            item._PaymentStatus == PaymentStatusLevel.Processed)
                                        {
                                            var info = item.StatusInfo;

                                            // A 0910 line on the same date makes the row Error and
                                            // adds its payment reference to the error summary.
                                            if (rec.TransactionCode == TRANSACTIONCODE_0910 && 
                                                    item._PaymentDate == rec.PaymentDate)
                                            {
                                                string message = string.Format($"{Localization.lookup("Error")}: ({rec.ErrorNumber}) {Lookups.GetError(rec.ErrorNumber)}");
                                                info = $"({Common.GetTimeStamp()}) {message}\n{info}";
                                                item._PaymentStatus = PaymentStatusLevel.Error;
                                                updateError.Add(item._PaymentRefId.ToString());
                                            }
                                            else if (rec.TransactionCode == TRANSACTIONCODE_0920)
                                            {
                                                // A 0920 line makes the row Information. When the
                                                // row's date differs from the line's, the message
                                                // also names both dates.
                                                var messageText = string.Empty;
                                                
                                                if (item._PaymentDate == rec.PaymentDate)
                                                {
                                                    messageText = $"{Localization.lookup("Information")}: ({rec.ErrorNumber}) {Lookups.GetError(rec.ErrorNumber)}";
                                                }
                                                else
                                                {
                                                    messageText = $"{Localization.lookup("Information")}: ({rec.ErrorNumber}) {Lookups.GetError(rec.ErrorNumber)}. {string.Format($"Betalingsdato {rec.PaymentDate.ToString("dd.MM.yyyy")} er blevet ændret til {item._PaymentDate.ToString("dd.MM.yyyy")}")}";
                                                }

                                                item.ErrorInfo = messageText;
                                                info = $"({Common.GetTimeStamp()}) {messageText}\n{info}";
                                                item._PaymentStatus = PaymentStatusLevel.Information;
                                                updateInformation.Add(item._PaymentRefId.ToString());
                                            }
                                            item.StatusInfo = Common.StatusInfoTruncate(info);
                                            lstUpdateTrans.Add(item);
                                        }
                                    }
                                }
                                else
                                {
                                    // Unknown mandate numbers are collected for the summary
                                    // instead of failing the import.
                                    mandateNotFoundInCompany.Add(rec.CustomerNo);
                                }
                        }
                        else if (rec.RemarkCommentCode == RECORDTYPE_510 || 
                                    rec.RemarkCommentCode == RECORDTYPE_540 || 
                                    rec.RemarkCommentCode == RECORDTYPE_595 || 
                                    rec.RemarkCommentCode == RECORDTYPE_000)
                        {
                            var debPayMand = mandateCache.FirstOrDefault(s => s.MandateId == rec.CustomerNo);

                            if (debPayMand != null)
                            {
                                string mandError = debPayMand._StatusInfo;
                                string daName = string.Empty;
                                // 0910 lines are worded as errors and 0920 lines as information.
                                string messageStart = rec.TransactionCode == TRANSACTIONCODE_0910 ? Localization.lookup("Error") : Localization.lookup("Information");

                                switch(rec.RemarkCommentCode)
                                {
                                    case RECORDTYPE_510:
                                        daName = string.Format($"{messageStart}: {Lookups.GetError(rec.ErrorNumber)} ({"510:Registrering af mandat"})");

                                        // Only a 0910 line with remark 510 moves the mandate to
                                        // Error; error 1266 adds an explanatory note.
                                        if (rec.TransactionCode == TRANSACTIONCODE_0910)
                                        {
                                            if (rec.ErrorNumber == "1266")
                                            {
                                                daName += $"\n{string.Format("Note: Fejlbesked kan skyldes en forfalden opkrævning. Mandat kan først opdateres 4 bankdage efter sidste opkrævning")}";
                                            }
                                            debPayMand._Status = MandateStatus.Error;
                                        }

                                        mandError = string.Format($"({Common.GetTimeStamp()}) {daName}\n{mandError}");
                                        break;

                                    case REMARKCODE_540:
                                        daName = string.Format($"{messageStart}: {Lookups.GetError(rec.ErrorNumber)} ({"540:Annullering af mandat"})");
                                        mandError = string.Format($"({Common.GetTimeStamp()}) {daName}\n{mandError}");
                                        break;
                                    case REMARKCODE_595:
                                        daName = string.Format($"{messageStart}: {Lookups.GetError(rec.ErrorNumber)} ({"595:Ændring af mandat"})");
                                        mandError = string.Format($"({Common.GetTimeStamp()}) {daName}\n{mandError}");
                                        break;
                                    // Remark 000 unregisters the mandate, with today's date as the
                                    // cancellation date; error 1375 adds a note.
                                    case REMARKCODE_000:
                                        debPayMand._Status = MandateStatus.Unregistered;
                                        debPayMand._CancellationDate = DateTime.Now.Date;
                                        daName = string.Format($"{messageStart}: {Lookups.GetError(rec.ErrorNumber)} ({"000:Annullering af mandat (inaktiv)"})");

                                        if (rec.ErrorNumber == "1375")
                                        {
                                            daName += $"\n{string.Format("Note: Nets har afmeldt mandat, da der ikke har været opkrævninger de sidste 18 måneder")}";
                                        }

                                        mandError = string.Format($"({Common.GetTimeStamp()}) {daName}\n{mandError}");
                                        break;

                                }
                                // The mandate is queued for update for every one of these remarks,
                                // including those that only add a line of status text.
                                mandateInfoError.Add(rec.CustomerNo);
                                debPayMand._StatusInfo = Common.StatusInfoTruncate(mandError);
                                lstUpdateMandateDebtor.Add(debPayMand);
                            }
                            else
                            {
                                mandateNotFoundInCompany.Add(rec.CustomerNo);
                            }
                        }
                        break;

                    case TRANSACTIONCODE_0930:
                        // The mandate is found by the new customer number and set to Registered,
                        // with both numbers and the change date logged.
                        var debPayMandChange = mandateCache.FirstOrDefault(s => s.MandateId == rec.NewCustomerNo);

                        if (debPayMandChange != null)
                        {
                            string mandError = debPayMandChange._StatusInfo;
                            string neName = string.Empty;
                            string message = Localization.lookup("Information");

                            neName = string.Format($"{message}: ({rec.TransactionCode}) Mandate er blevet ændret fra {rec.CurCustomerNo} -> {rec.NewCustomerNo} dato {rec.ChangeDate.Date}");
                            mandError = $"({Common.GetTimeStamp()}) {neName}\n{mandError}";
                            debPayMandChange._StatusInfo = Common.StatusInfoTruncate(mandError);
                            debPayMandChange._Status = MandateStatus.Registered;
                            lstUpdateMandateDebtor.Add(debPayMandChange);
                        }
                        else
                        {
                            mandateNotFoundInCompany.Add(rec.NewCustomerNo);
                        }
                    break;
                    }
                }
            }

            // A summary is written only when the file had 0690 lines. Each set adds its count, and
            // its members are listed only below 20, so 19 names are shown while 20 give the count
            // alone.
            if (records != 0)
            {
                var statInfo = StringBuilderReuse.Create();
                statInfo.Append('(').Append(Common.GetTimeStamp()).Append(')');
                statInfo.Append("690-file er indlæst");
                if (mandateNotFoundInCompany.Count > 0)
                {
                    var mandateInfo = statInfo.Append('\n').AppendNum(mandateNotFoundInCompany.Count).Append(" mandat(er) findes ikke i Torlatec");
                    if (mandateNotFoundInCompany.Count < 20)
                        mandateInfo.Append("\nMandat(er):").Join(", ", mandateNotFoundInCompany);
                }

                if (mandateInfoError.Count > 0)
                {
                    var mandateInfo = statInfo.Append('\n').AppendNum(mandateInfoError.Count).Append(" info/fejl registreret for følgende mandate(r) (Læs fejlbesked under statusoplysninger på mandat)");
                    if (mandateInfoError.Count < 20)
                        mandateInfo.Append("\nMandat(er):").Join(", ", mandateInfoError);
                }

                if (updateError.Count > 0)
                {
                    var invReference = statInfo.Append('\n').AppendNum(updateError.Count).Append(" fejl registreret for følgende Betalingsreference(r) (Læs fejlbesked under statusoplysninger på postering)");
                    if (updateError.Count < 20)
                        invReference.Append("\nBetalingsreference(er):").Join(", ", updateError);
                }

                if (updateInformation.Count > 0)
                {
                    var invReference = statInfo.Append('\n').AppendNum(updateInformation.Count).Append(" informationer registreret for følgende Betalingsreference(r) (Læs besked under statusoplysninger på postering)");
                    if (updateInformation.Count < 20)
                        invReference.Append("\nBetalingsreference(er):").Join(", ", updateInformation);
                }

                Common.StatusInfoTruncate(statInfo);

                returnFile._StatusInfo = statInfo.ToStringAndRelease();
                // FileId is the file name without extension, prefixed with 690_.
                returnFile._FileId =  "690_" + Path.GetFileNameWithoutExtension(returnFile._Filename);
            }
        }

        /// <summary>
        /// Handles delivery type 30 mandate lines: 510 and 500 register a mandate, 540 unregisters
        /// it. When the import format uses the debtor account as mandate id, a line with an unknown
        /// mandate can be matched to a debtor by account, and the mandate is then reactivated or
        /// created.
        /// </summary>
        private void UpdateMandate(List<TorlatecBaseEntity> lstUpdateMandateDebtor, List<DebtorPaymentMandate> insertMandatesLst, DebtorPaymentFile returnFile)
        {
            HashSet<string> mandateNotFoundInCompany = new HashSet<string>();
            HashSet<string> mandateStatusAccepted = new HashSet<string>();
            HashSet<string> mandateStatusRegistered = new HashSet<string>();
            HashSet<string> mandateStatusUnregistered = new HashSet<string>();
            HashSet<string> debtorMandateIdExist = new HashSet<string>();

            // With this setting on, unknown mandate numbers are matched against debtor accounts.
            bool UseDebitorAccountAsMandateId = PaymFormatImport._UseDebtorAccAsMandate;
            int records = 0;
            string statInfo = null;

            var debtors = new List<Debtor>();
            // Debitor cache

            if (UseDebitorAccountAsMandateId)
            {
                // All debtors are loaded once, before the loop, for the leading-zero account match
                // below.
                debtors = debCache.GetRecords.OfType<Debtor>().ToList();
            }


            foreach (LSFieldsIN rec in lstRecordIN.Where(s => s.DataDeliveryType == DELIVERYTYPE_30).OrderBy(s => s.LineNumber))
            {
                if (rec.RecordType == RECORDTYPE_510 || 
                    rec.RecordType == RECORDTYPE_540 ||
                    rec.RecordType == RECORDTYPE_500)
                {
                    records++;
                    insertRecordGlJournal = false;

                    // Tries an exact MandateId match first, then one that ignores leading zeros on
                    // the stored id, so a stored 000123 matches customer number 123 on the second
                    // try.
                    var debitor = mandateCache.FirstOrDefault(s => s.MandateId == rec.CustomerNo);

                    if (debitor == null)
                            debitor = mandateCache.FirstOrDefault(s => s.MandateId.TrimStart('0') == rec.CustomerNo);

                    // The debtor that owns the mandate is fetched from the debtor cache by the
                    // mandate's account.
                    var debFirstMatched = (Debtor)debCache.Get(debitor?._DCAccount);
                    statInfo = debitor?._StatusInfo;

                    switch (rec.RecordType)
                    {
                        case RECORDTYPE_510:
                        case RECORDTYPE_500:
                            if (debitor != null)
                            {
                                // A mandate already Registered is left as it is. Otherwise it
                                // becomes Registered from the line's date, its cancellation date
                                // is cleared, and the debtor is switched to this file's payment
                                // format with direct debit active.
                                if (debitor._Status != MandateStatus.Registered)
                                {
                                    statInfo = debitor._StatusInfo;
                                    statInfo = $"({Common.GetTimeStamp()}) Nets har registreret mandat\n{statInfo}";
                                    debitor._Status = MandateStatus.Registered;
                                    debitor._ActivationDate = rec.CreationDate;
                                    debitor._CancellationDate = DateTime.MinValue;

                                    debFirstMatched._PaymentFormat = returnFile._Format;
                                    debFirstMatched._DirectDebitActive = true;
                                    lstUpdateMandateDebtor.Add(debFirstMatched);
                                    mandateStatusAccepted.Add(rec.CustomerNo);
                                }
                            }
                            else if (UseDebitorAccountAsMandateId)
                            {
                                // Falls back to a debtor whose account, without leading zeros,
                                // equals the customer number.
                                if (debFirstMatched == null)
                                    debFirstMatched = debtors.FirstOrDefault(s => s._Account.TrimStart('0') == rec.CustomerNo);

                                if (debFirstMatched != null)
                                {
                                    // Here the mandate cache is looked up by debtor account. An
                                    // existing Unregistered mandate is reactivated with the
                                    // account as its alternative id; one in any other status is
                                    // reported as a debtor already registered under another
                                    // mandate id.
                                    var dmClient = mandateCache.Get(debFirstMatched._Account);

                                    if (dmClient != null)
                                    {
                                        if (dmClient._Status == MandateStatus.Unregistered)
                                        {
                                            dmClient._Status = MandateStatus.Registered;
                                            dmClient._AltMandateId = debFirstMatched._Account;
                                            dmClient._ActivationDate = rec.CreationDate;
                                            dmClient._CancellationDate = DateTime.MinValue;
                                            dmClient._StatusInfo = $"({Common.GetTimeStamp()}) Mandat er registreret hos Nets og oprettet i Torlatec\n{dmClient._StatusInfo}";
                                            lstUpdateMandateDebtor.Add(dmClient);

                                            debFirstMatched._PaymentFormat = returnFile._Format;
                                            debFirstMatched._DirectDebitActive = true;
                                            lstUpdateMandateDebtor.Add(debFirstMatched);
                                            mandateStatusRegistered.Add(debFirstMatched._Account);
                                            mandateStatusAccepted.Add(debFirstMatched._Account);
                                        }
                                        else
                                        {
                                            debtorMandateIdExist.Add(debFirstMatched._Account);
                                        }
                                    }
                                    else
                                    {
                                        // When there is no mandate at all, a new Registered one is
                                        // created under the debtor and returned in the insert
                                        // list.
                                        var mandateNew = new DebtorPaymentMandate();
                                        mandateNew.SetMaster(debFirstMatched);
                                        mandateNew._Status = MandateStatus.Registered;
                                        mandateNew._AltMandateId = debFirstMatched._Account;
                                        mandateNew._ActivationDate = rec.CreationDate;
                                        mandateNew._StatusInfo = $"({Common.GetTimeStamp()}) Mandat er registreret hos Nets og oprettet i Torlatec";
                                        insertMandatesLst.Add(mandateNew);

                                        debFirstMatched._PaymentFormat = returnFile._Format;
                                        debFirstMatched._DirectDebitActive = true;
                                        lstUpdateMandateDebtor.Add(debFirstMatched);
                                        mandateStatusRegistered.Add(debFirstMatched._Account);
                                    }
                                }
                                else
                                    mandateNotFoundInCompany.Add(rec.CustomerNo);
                            }
                            else
                                mandateNotFoundInCompany.Add(rec.CustomerNo);
                        break;

                        // 540: the mandate becomes Unregistered, with the line's date as its
                        // cancellation date, and the debtor's direct debit is switched off.
                        case RECORDTYPE_540:
                            if (debitor != null)
                            {
                                statInfo = $"({Common.GetTimeStamp()}) Nets har afmeldt mandat\n{statInfo}";
                                debitor._Status = MandateStatus.Unregistered;
                                debitor._ActivationDate = DateTime.MinValue;
                                debitor._CancellationDate = rec.CreationDate;

                                debFirstMatched._DirectDebitActive = false;
                                lstUpdateMandateDebtor.Add(debFirstMatched);
                                mandateStatusUnregistered.Add(rec.CustomerNo);
                            }
                            else
                                mandateNotFoundInCompany.Add(rec.CustomerNo);
                        break;
                    }

                    // The mandate's status text is written back, changed or not, and the mandate
                    // is queued, so every matched line updates it.
                    if (debitor != null)
                    {
                        debitor._StatusInfo = Common.StatusInfoTruncate(statInfo);
                        lstUpdateMandateDebtor.Add(debitor);
                    }
                }
            }

            // Uses the same summary rule as the 0690 pass: counts always, names only below 20.
            // FileId gets the 000_ prefix.
            if (records != 0)
            {
                var statInfo2 = StringBuilderReuse.Create();
                statInfo2.Append('(').Append(Common.GetTimeStamp()).Append(')');
                statInfo2.Append("File-000 er indlæst (Mandater)");
                if (mandateNotFoundInCompany.Count > 0)
                {
                    var mandateInfo = statInfo2.Append('\n').AppendNum(mandateNotFoundInCompany.Count).Append(" mandat(er) findes ikke i Torlatec");
                    if (mandateNotFoundInCompany.Count < 20)
                        mandateInfo.Append("\nMandat(er):").Join(", ", mandateNotFoundInCompany);
                }

                if (mandateStatusAccepted.Count > 0)
                {
                    var mandateInfo = statInfo2.Append('\n').AppendNum(mandateStatusAccepted.Count).Append(" mandat(er) er registreret hos Nets");
                    if (mandateStatusAccepted.Count < 20)
                        mandateInfo.Append("\nMandat(er):").Join(", ", mandateStatusAccepted);
                }

                if (mandateStatusRegistered.Count > 0)
                {
                    var mandateInfo = statInfo2.Append('\n').AppendNum(mandateStatusRegistered.Count).Append(" mandat(er) er registreret hos Nets og oprettet i Torlatec");
                    if (mandateStatusRegistered.Count < 20)
                        mandateInfo.Append("\nMandat(er):").Join(", ", mandateStatusRegistered);
                }

                if (mandateStatusUnregistered.Count > 0)
                {
                    var mandateInfo = statInfo2.Append('\n').AppendNum(mandateStatusUnregistered.Count).Append(" mandat(er) er afmeldt hos Nets");
                    if (mandateStatusUnregistered.Count < 20)
                        mandateInfo.Append("\nMandat(er):").Join(", ", mandateStatusUnregistered);
                }

                if (debtorMandateIdExist.Count > 0)
                {
                    var mandateInfo = statInfo2.Append('\n').AppendNum(debtorMandateIdExist.Count).Append(" debitor(er) er allerede registreret med et andet mandatId i Torlatec");
                    if (debtorMandateIdExist.Count < 20)
                        mandateInfo.Append("\nDebitor(er):").Join(", ", debtorMandateIdExist);
                }

                Common.StatusInfoTruncate(statInfo2);

                returnFile._StatusInfo = statInfo2.ToStringAndRelease();
                returnFile._FileId = "000_" + Path.GetFileNameWithoutExtension(returnFile._Filename);
            }
        }

        /// <summary>
        /// Decides whether a manual status change is allowed, and returns an empty string when it
        /// is. None is refused only when the row is already None. Resend and OnHold need a failed
        /// or informational state, and OnHold also accepts None. StopPayment needs FileSent and
        /// must come before the deadline; targets not listed are not checked.
        /// </summary>
        public void ValidateChangeStatus(Company company, DebtorTransDirectDebit rec, PaymentStatusLevel changeToStatus, DebtorPaymentFormat paymentFormat, out string errorText)
        {
            comp = company;

            var error = string.Empty;

            // A row with no currency of its own is judged by the company currency.
            var debCur = rec.Currency ?? comp._CurrencyId;

            if (debCur != Currencies.DKK)
            {
                error = $"Only currency {Currencies.DKK} is valid for Nets Leverandørservice.";
            }

            var newStatus = AppEnums.PaymentStatus.ToString((int)changeToStatus);

            switch (changeToStatus)
            {
                case PaymentStatusLevel.None:
                    if (rec._PaymentStatus == changeToStatus)
                    {
                        error = $"Change status from '{rec._PaymentStatus}'->'{newStatus}' not possible";
                }
                    break;
                case PaymentStatusLevel.Resend:
                    if (rec._PaymentStatus != PaymentStatusLevel.Unsubscribed && 
                        rec._PaymentStatus != PaymentStatusLevel.Rejected &&
                        rec._PaymentStatus != PaymentStatusLevel.Reversed && 
                        rec._PaymentStatus != PaymentStatusLevel.Error && 
                        rec._PaymentStatus != PaymentStatusLevel.Information)
                    {
                        error = $"Change status from '{rec._PaymentStatus}'->'{newStatus}' not possible";
                    }
                    break;
                case PaymentStatusLevel.StopPayment:
                    if (rec._PaymentStatus == PaymentStatusLevel.FileSent)
                    {
                        var timeNow = DateTime.Now;

                        // The deadline is 15:00 on the day before the payment date, adjusted by
                        // AdjustToNextBankDay. For a Friday payment date the limit is Thursday
                        // 15:00, moved when Thursday is not a bank day.
                        var dayBefore = rec._PaymentDate.AddDays(-1);
                        var deadline = new DateTime(dayBefore.Year, dayBefore.Month, dayBefore.Day, DEADLINE_TIMEOFDAY, 00, 00);
                        deadline = Common.AdjustToNextBankDay(company._CountryId, deadline, false);

                        if (timeNow >= deadline)
                        {
                            error = $"'Stop Payment' not possible (Deadline {deadline.ToString("dd-MM-yyyy kl. HH:mm")})";
                        }
                    }
                    else
                    {
                        error = $"Change status from '{rec._PaymentStatus}'->'{newStatus}' not possible";
                    }
                    break;
                case PaymentStatusLevel.OnHold:
                    if (rec._PaymentStatus != PaymentStatusLevel.None &&
                        rec._PaymentStatus != PaymentStatusLevel.Unsubscribed &&
                        rec._PaymentStatus != PaymentStatusLevel.Rejected &&
                        rec._PaymentStatus != PaymentStatusLevel.Reversed &&
                        rec._PaymentStatus != PaymentStatusLevel.Error &&
                        rec._PaymentStatus != PaymentStatusLevel.Information)
                    {
                        error = $"Change status from '{rec._PaymentStatus}'->'{newStatus}' not possible";
                    }
                    break;
            }
            errorText = error;
        }
        /// <summary>
        /// Builds a message naming an already localized field and the localized table, used for
        /// setup errors.
        /// </summary>
        private static string FieldCannotBeEmpty(string field, string table)
        {
            return string.Format("{0} ({1}: {2} {3}: {4})", Localization.lookup("FieldCannotBeEmpty"), Localization.lookup("Field"), field, Localization.lookup("Table"), Localization.lookup(table));
        }

        #region Common Static


        /// <summary>
        /// Fits a value into a numeric fixed-width field: longer text keeps its leftmost
        /// characters, shorter text is padded with zeros on the left. Length 5 with 42 gives 00042,
        /// length 3 with 12345 gives 123, and null gives all zeros.
        /// </summary>
        public static string processStringNum(int length, string txt = "")
        {
            if (txt == null)
            {
                txt = string.Empty;
            }
            if (txt.Length > length)
            {
                return txt.Substring(0, length);
            }
            else
            {
                return (txt.PadLeft(length, '0'));
            }
        }

        /// <summary>
        /// Fits a value into a text field, padding with spaces on the right; with the default
        /// argument, length 4 gives four spaces.
        /// </summary>
        public static string processStringAlpha(int length, string txt = " ")      // Venstre
        {
            if (txt == null)
            {
                txt = string.Empty;
            }
            if (txt.Length > length)
            {
                return txt.Substring(0, length);
            }
            else
            {
                return (txt.PadRight(length, ' '));
            }
        }

        /// <summary>
        /// Parses six digits as yyMMdd using the Danish culture. Anything unparseable, such as
        /// month 13 or blanks, gives DateTime.MinValue instead of throwing, so callers see MinValue
        /// as no date.
        /// </summary>
        public static DateTime ConvToDate(string value)
        {
            DateTime dt;
            if (DateTime.TryParseExact(value, "yyMMdd", new CultureInfo("da"), DateTimeStyles.None, out dt))
                return dt;
            return DateTime.MinValue;
        }

        #endregion Common Static


        #region ReadReturnFile

        /// <summary>
        /// Orders rows by account, then payment date, then primary key, so rows for one account and
        /// date sit next to each other and no two distinct rows compare equal, as the binary search
        /// relies on.
        /// </summary>
        internal class SortTransMandate : IComparer<DebtorTransDirectDebit>
        {
            public int Compare(DebtorTransDirectDebit x, DebtorTransDirectDebit y)
            {
                var comp1 = string.Compare(x.Account, y.Account);
                if (comp1 != 0)
                    return comp1;
                comp1 = DateTime.Compare(x.PaymentDate, y.PaymentDate);
                if (comp1 != 0)
                    return comp1;
                return x.PrimaryKeyId - y.PrimaryKeyId;
            }
        }

        /// <summary>
        /// Orders rows by payment date, then primary key, so all rows of one date sit next to each
        /// other for the 0900 scan.
        /// </summary>
        internal class SortTransPaymDate : IComparer<DebtorTransDirectDebit>
        {
            public int Compare(DebtorTransDirectDebit x, DebtorTransDirectDebit y)
            {
                var comp = DateTime.Compare(x.PaymentDate, y.PaymentDate);
                if (comp != 0)
                    return comp;
                return x.PrimaryKeyId - y.PrimaryKeyId;
            }
        }
        #endregion ReadReturnFile
    }

}

/*
 * Validates direct-debit collections for a DKK-only payment service and reads the result files
 * that service sends back. PreValidate checks the payment format, its journal and the company bank
 * account. ValidatePayments then checks each transaction through a chain of private validators
 * that share the comp, paymentFormatNets and err fields and append to checkErrors, so it assigns
 * those fields before any validator runs. GetReturnFiles picks a reader by file name or by a code
 * at a fixed offset: ReadPaymentInformation updates transaction statuses and builds
 * received-payment rows, and ReadMandateInformation updates or creates mandates. Both readers
 * parse fixed-width lines and use caches that GetReturnFiles first stores in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.API.System;
using Torlatec.ClientTools;
using Torlatec.Common.Utility;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;

namespace Torlatec.DirectDebitPayment.NETS.BS
{
    public class BetalingsservicePaymentHelper : IDirectPaymentHelper
    {
        /// <summary>
        /// Assigned from the company argument by ValidatePayments and from api.CompanyEntity by
        /// GetReturnFiles. ValidateBankholiday, ValidateDeadline and the 602 mandate fallback read
        /// its country and debtor-id part, so those paths work only after one of the two entry
        /// calls has run.
        /// </summary>
        private Company comp;

        public string DirectDebitId { get; set; }

        public int NextPaymentFileId { get; set; }
        
        public int NextPaymentRefId { get; set; }

        /// <summary>
        /// ReadMandateInformation reads its use-debtor-account-as-mandate flag without a null
        /// check. Nothing in this class assigns it, so the caller must set it before a 603 file
        /// reaches GetReturnFiles.
        /// </summary>
        public DebtorPaymentFormat PaymFormatImport { get; set; }

        /// <summary>
        /// Collects every error raised by ValidatePayments and its private validators, each tagged
        /// with the row's PrimaryKeyId. The list is created once per instance and never cleared
        /// here, and the out parameter hands out this same list, so a second ValidatePayments call
        /// on one instance returns the errors of both runs.
        /// </summary>
        private List<DirectPaymentError> checkErrors = new List<DirectPaymentError>();

        #region Nemkonto ParameterConstants
        /// <summary>
        /// Three template tokens that ValidatePaymentFormat looks for row by row. Whichever of them
        /// appear in a template must all be on the same row.
        /// </summary>
        private const string PARM_20 = "%20";
        private const string PARM_21 = "%21";
        private const string PARM_22 = "%22";
        #endregion

        #region Deadline ParameterConstants
        /// <summary>
        /// Used by FindDeadlineNextMonth. The normal deadline is the sixth bank day counting back
        /// from the last day of the month before the payment month, and the extended deadline is
        /// the third. Both cut-off times are 17:30, so the extended option moves only the day, not
        /// the hour.
        /// </summary>
        private const int DEADLINE_BANKDAYS = 6;
        private const int DEADLINE_BANKDAYS_EXTENDED = 3;
        private const int DEADLINE_TIMEOFDAY = 17;
        private const int DEADLINE_TIMEOFDAY_MIN = 30;
        private const int DEADLINE_TIMEOFDAY_EXTENDED = 17;
        private const int DEADLINE_TIMEOFDAY_EXTENDED_MIN = 30;
        #endregion

        /// <summary>
        /// ValidateDeadline rejects any payment date more than this many days after the current
        /// time.
        /// </summary>
        private const int DEADLINE_90DAYS = 90;

        #region Transaction ParameterConstants
        /// <summary>
        /// Sign character read from offset 58 or offset 55 of a 042 line, depending on the layout.
        /// When it equals this value, both amounts on that line are negated.
        /// </summary>
        private const string SIGNCODE_DISBURSEMENT = "2";
        #endregion

        #region Data- and Transcodes
        /// <summary>
        /// Record types are read from offset 2 of each line. 012 resets the per-section counters in
        /// ReadPaymentInformation, 042 carries one payment or mandate entry, and 092 carries the
        /// record count that closes the 602 summary.
        /// </summary>
        private const string RECORDTYPE_012 = "012";
        private const string RECORDTYPE_042 = "042";
        private const string RECORDTYPE_092 = "092";

        /// <summary>
        /// Transaction codes are read from offset 13 of a 042 line. 0297 and 0299 lines use a
        /// different column layout in ReadPaymentInformation. The code also decides the status
        /// given to matched transactions and the ErrorInfo, date, sign and hold flag of the
        /// received-payment row.
        /// </summary>
        private const string TRANSCODE_0236 = "0236";
        private const string TRANSCODE_0237 = "0237";
        private const string TRANSCODE_0238 = "0238";
        private const string TRANSCODE_0239 = "0239";
        private const string TRANSCODE_0297 = "0297";
        private const string TRANSCODE_0299 = "0299";
        #endregion

        #region Template default
        /// <summary>
        /// ValidatePaymentFormat falls back to this text when the format has no
        /// InvoiceTextTemplate. Two of the checked tokens sit together on one row here, so the
        /// default text passes the same-row check.
        /// </summary>
        private string defaultNetsTemplate =
             "KUNDENUMMER: %10\r\n" +
             "FAKTURANUMMER: %11\r\n" +
             "FAKTURADATO: %12\r\n" +
             "\r\n" +
             "%13\r\n" +
             "%14\r\n" +
             "\r\n" +
             "%15\r\n" +
             "\r\n" +
             PARM_21 + PARM_22 + "\r\n" +
             "NETTO BELØB %30L\r\n" +
             "MOMSBELØB %31\r\n" +
             "TOTAL BELØB %32L\r\n" +
             "\r\n";
        #endregion

        #region New Payment file
        public List<CreatePaymentsResponse> CreatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> debMandateCache,
                                SQLCache DebtorCache, BankStatementClient bankStatement, DebtorPaymentFormatClient paymentFormat)
        {
            return null;
        }
        #endregion

        #region Validate before sending
        /// <summary>
        /// Copies the generic format into the client-side format subtype so the validators can read
        /// its typed properties. It then runs the three format checks and concatenates their
        /// errors. No check stops the others, so one call can report several problems.
        /// </summary>
        public void PreValidate(Company company, SQLCache bankAccountCache, SQLCache glJournalCache, DebtorPaymentFormat debtorPaymentFormat, out List<DirectPaymentError> errors)
        {
            DebtorPaymentFormatClientNets paymentFormatNets = new DebtorPaymentFormatClientNets();
            StreamingManager.Copy(debtorPaymentFormat, paymentFormatNets);

            errors = new List<DirectPaymentError>();
            errors.AddRange(ValidatePaymentFormat(company, paymentFormatNets));
            errors.AddRange(ValidateJournalSettings(paymentFormatNets, glJournalCache));
            errors.AddRange(ValidateCompanyBank(paymentFormatNets, bankAccountCache));
        }

        /// <summary>
        /// Checks the company id range, the eight-character creditor id, and that journal, bank
        /// account and debtor group are present, then applies the template token rule. The debtor
        /// group must be at most five characters and parse as an Int32: "123" passes, "12A" fails
        /// the numeric check, and "123456" fails the length check without being parsed.
        /// CreatePaymentId is allowed only when the company's payment-code option is Manual.
        /// </summary>
        List<DirectPaymentError> ValidatePaymentFormat(Company company, DebtorPaymentFormatClientNets debtorPaymentFormat)
        {
            var errors = new List<DirectPaymentError>();

            if (company.CompanyId > 99999)
                errors.Add(new DirectPaymentError { Message = "RegnskabsId > 99999" });

            if (debtorPaymentFormat._CredDirectDebitId == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("DirectDebitId"), "PaymentFormats") });
            else if (debtorPaymentFormat._CredDirectDebitId.Length != 8)
                errors.Add(new DirectPaymentError() { Message = "Kreditornummer (PBS-aftalenummer) skal være på 8 cifre" });

            if (debtorPaymentFormat.Journal == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("Journal"), "PaymentFormats") });

            if (debtorPaymentFormat.BankAccount == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("BankAccount"), "PaymentFormats") });

            if (debtorPaymentFormat._CreatePaymentId && company._PaymentCodeOption != PaymentCodeOptions.Manual)
                errors.Add(new DirectPaymentError { Message = string.Format("({0}) {1} skal være {2} ({3}: {4})", Localization.lookup("CreatePaymentId")
                                                          , Localization.lookup("PaymentCode"), Localization.lookup("PaymentMethod3"), Localization.lookup("Table"), Localization.lookup("Company"))});

            if (debtorPaymentFormat.DebtorGroup == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("DebtorGroup"), "PaymentFormats") });
            else if (debtorPaymentFormat.DebtorGroup.Length > 5)
                errors.Add(new DirectPaymentError() { Message = String.Format("{0} max length = 5 ({1}: {2})", Localization.lookup("DebtorGroup"), Localization.lookup("Table"), Localization.lookup("PaymentFormats")) });
            else
            {
                int groupNumeric;
                if (!Int32.TryParse(debtorPaymentFormat.DebtorGroup, out groupNumeric))
                    errors.Add(new DirectPaymentError() { Message = String.Format("{0} only numeric values allowed ({1}: {2})", Localization.lookup("DebtorGroup"), Localization.lookup("Table"), Localization.lookup("PaymentFormats")) });
            }

            string txtTemplate = debtorPaymentFormat.InvoiceTextTemplate ?? defaultNetsTemplate;
            var templateRowList = txtTemplate.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
            int netIndex = templateRowList.FindIndex(a => a.Contains(PARM_20));
            int VatIndex = templateRowList.FindIndex(a => a.Contains(PARM_21));
            int grsIndex = templateRowList.FindIndex(a => a.Contains(PARM_22));
            // indx is the row of the first token found, tried in the order %20, %21, %22, and any
            // found token on another row fails. Example: %21 and %22 both on row 9 pass. %20 on
            // row 8 with %21 on row 9 gives indx 8 and VatIndex 9, which is an error. A template
            // with none of the tokens passes.
            int indx = netIndex != -1 ? netIndex : VatIndex != -1 ? VatIndex : grsIndex != -1 ? grsIndex : -1;
            if (netIndex != -1 && netIndex != indx || (VatIndex != -1 && VatIndex != indx) || (grsIndex != -1 && grsIndex != indx))
                errors.Add(new DirectPaymentError()
                {
                    Message = String.Format("Fejl i skabelon for betalingsoversigt, hvis parameter {0}, {1} eller {2} er præsenteret, så skal de stå i samme linje ({3}: {4})", PARM_20, PARM_21, PARM_22, Localization.lookup("Table"), Localization.lookup("PaymentFormats"))
                });

            return errors;
        }

        /// <summary>
        /// Requires the format's journal to allocate voucher numbers at posting. When the format
        /// has no journal this check does nothing, because ValidatePaymentFormat already reports
        /// that case.
        /// </summary>
        List<DirectPaymentError> ValidateJournalSettings(DebtorPaymentFormatClientNets debtorPaymentFormat, SQLCache glJournalCache)
        {
            var errors = new List<DirectPaymentError>();
            if (debtorPaymentFormat._Journal != null)
            {
                GLDailyJournal journal = (GLDailyJournal)glJournalCache.Get(debtorPaymentFormat._Journal);
                
                if (!journal._GenerateVoucher)
                    errors.Add(new DirectPaymentError { Message = string.Format("GL Journal '{0}'. Setting 'Voucher number allocation at posting' has to be true", debtorPaymentFormat._Journal) });
            }
            
            return errors;
        }

        /// <summary>
        /// Looks the format's bank account up in the cache and requires both parts of its account
        /// number. A missing bank record produces both errors.
        /// </summary>
        private List<DirectPaymentError> ValidateCompanyBank(DebtorPaymentFormatClientNets debtorPaymentFormat, SQLCache bankAccountCache)
        {
            var errors = new List<DirectPaymentError>();
            var bank = (BankStatement) bankAccountCache.Get(debtorPaymentFormat._BankAccount);

            if (bank == null || bank._BankAccountPart1 == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("Regnr"), "BankReconciliation") });

            if (bank == null || bank._BankAccountPart2 == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty(Localization.lookup("BankAccount"), "BankReconciliation") });

            return errors;
        }

        /// <summary>
        /// Returns an empty string when the status change is allowed, otherwise one message. The
        /// currency check runs first, but any message the switch sets replaces it. Target statuses
        /// outside the four listed cases pass with only the currency check.
        /// </summary>
        public void ValidateChangeStatus(Company company, DebtorTransDirectDebit record, PaymentStatusLevel changeToStatus, DebtorPaymentFormat paymentFormat, out string errorText)
        {
            errorText = string.Empty;

            Currencies curr = record.Currency ?? company._CurrencyId;
            if (curr != Currencies.DKK)
                errorText = "Only currency DKK is valid for Nets Betalingsservice.";

            string changeToLookup = AppEnums.PaymentStatus.ToString((int) changeToStatus);

            switch (changeToStatus)
            {
                // Moving to None is refused only when the row is already None.
                case PaymentStatusLevel.None:
                    if (record._PaymentStatus == changeToStatus)
                        errorText = string.Format("Change status from '{0}' -> '{1}' not possible.",
                                                    record._PaymentStatus, changeToLookup);
                     break;
                // Resend is allowed only from Unsubscribed, Rejected, Reversed, Error or
                // Information. OnHold below accepts the same set plus None, so a row that was
                // never sent can be put on hold but not resent.
                case PaymentStatusLevel.Resend:
                    if (!new PaymentStatusLevel[] { PaymentStatusLevel.Unsubscribed, PaymentStatusLevel.Rejected, PaymentStatusLevel.Reversed, PaymentStatusLevel.Error, PaymentStatusLevel.Information }.Contains(record._PaymentStatus))
                        errorText = string.Format("Change status from '{0}' -> '{1}' not possible.", record._PaymentStatus, changeToLookup); 
                    break;
                // StopPayment is refused for every record, whatever its current status.
                case PaymentStatusLevel.StopPayment:
                    errorText = "'Stop Payment' not possible";
                    break;
                case PaymentStatusLevel.OnHold:
                    if (!new PaymentStatusLevel[] { PaymentStatusLevel.None, PaymentStatusLevel.Unsubscribed, PaymentStatusLevel.Rejected, PaymentStatusLevel.Reversed, PaymentStatusLevel.Error, PaymentStatusLevel.Information }.Contains(record._PaymentStatus))
                        errorText = string.Format("Change status from '{0}' -> '{1}' not possible.", record._PaymentStatus, changeToLookup);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs the per-row checks and then one of two cross-row passes. Without merging, it flags
        /// several collections for one account on one date. With merging, or before a merge, it
        /// validates each MergeDataId group by its summed amount. Failing rows get hasErr true, and
        /// in merge modes their MergeDataId becomes the localized Excluded text, which drops them
        /// out of the merge.
        /// </summary>
        public void ValidatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFormat debPaymFormat,
                                        SQLTableCache<DebtorPaymentMandateClient> debMandateCache, bool mergedPayment, bool preMerge, out List<DirectPaymentError> errors)
        {
            comp = company;
            paymentFormatNets = new DebtorPaymentFormatClientNets();
            StreamingManager.Copy(debPaymFormat, paymentFormatNets);

            // Validation
            foreach (var record in transactions)
            {
                // Rows already sent, processed or informational, and invisible rows, are not
                // rechecked and keep their earlier hasErr and ErrorInfo.
                if (record._PaymentStatus == PaymentStatusLevel.FileSent || record._PaymentStatus == PaymentStatusLevel.Processed || record._PaymentStatus == PaymentStatusLevel.Information || record.invisibleRow) continue;

                // err is shared with the private validators and reset for each row. Each validator
                // returns at once when err is already true, so after one stage fails the later
                // stages add no messages for that row. The four inline checks above it always all
                // run.
                err = false;
                record.ErrorInfo = "Ok";

                if (mergedPayment && record.MergeDataId == null)
                {
                    checkErrors.Add(new DirectPaymentError() { Message = "Merge of payments has failed", RowId = record.PrimaryKeyId });
                    err = true;
                }
                if (record.PartialPaymentAmount != 0)
                {
                    checkErrors.Add(new DirectPaymentError() { Message = "Delbetaling er ikke tilladt for Betalingsservice", RowId = record.PrimaryKeyId });
                    err = true;
                }

                Currencies curr = record.Currency ?? company._CurrencyId;
                if (curr != Currencies.DKK)
                {
                    checkErrors.Add(new DirectPaymentError() { Message = "Only currency DKK is valid for Nets Betalingsservice.", RowId = record.PrimaryKeyId });
                    err = true;
                }

                if (record.Invoice == 0)
                {
                    checkErrors.Add(new DirectPaymentError { Message = Localization.lookup("InvoiceNumberMissing"), RowId = record.PrimaryKeyId });
                    err = true;
                }

                // Disbursement is checked here only in plain mode. In the merge modes it is
                // checked later against the sign of the group total instead of the single row.
                ValidateDebtor(record);
                ValidateMandate(record);
                if (!mergedPayment && !preMerge) ValidateDisbursement(record);
                ValidateBankholiday(record);
                ValidateDeadline(record);

                if (err)
                {
                    record.hasErr = true;
                    if (mergedPayment | preMerge) record.MergeDataId = Localization.lookup("Excluded");
                }
                else record.hasErr = false;
            }

            if (!mergedPayment && !preMerge)
            {
                // Stop-payment rows and rows flagged AllowReplacement are left out of the
                // duplicate check. When an Account and payment date pair occurs more than once,
                // every row of that group that has no error and is not yet sent, processed or
                // informational gets a message. These messages do not set hasErr.
                transactions = transactions.Where(s => s._PaymentStatus != PaymentStatusLevel.StopPayment && !s.AllowReplacement);
                var rowsPaymentDate = transactions.GroupBy(x => new { x.Account, x._PaymentDate }).Where(grp => grp.Count() > 1).SelectMany(x => x);
                foreach (var record in rowsPaymentDate)
                {
                    if (!record.hasErr && record._PaymentStatus != PaymentStatusLevel.FileSent && record._PaymentStatus != PaymentStatusLevel.Processed && record._PaymentStatus != PaymentStatusLevel.Information)
                        checkErrors.Add(new DirectPaymentError() { Message = Localization.lookup("OnlyOneCollectionPerDay"), RowId = record.PrimaryKeyId });
                }
            }

            if (mergedPayment | preMerge)
            {
                // Only error-free, visible rows that have a MergeDataId and status None, Resend or
                // StopPayment take part in the merge checks.
                var withMergeData = transactions.Where(s => s.MergeDataId != null && !s.hasErr && !s.invisibleRow && (s._PaymentStatus == PaymentStatusLevel.None || s._PaymentStatus == PaymentStatusLevel.Resend || s._PaymentStatus == PaymentStatusLevel.StopPayment));
                var dataIdGroup = withMergeData.GroupBy(s => s.MergeDataId);
                // Already sent, processed or informational rows, grouped by Account and payment
                // date. A merged row whose pair appears here is excluded, which keeps it to one
                // collection per account and day.
                var cachedTransactionList = transactions.Where(x => x._PaymentStatus == PaymentStatusLevel.FileSent || x._PaymentStatus == PaymentStatusLevel.Processed || x._PaymentStatus == PaymentStatusLevel.Information).GroupBy(s => new { s.Account, s._PaymentDate }).ToList();

                foreach (var mergeDataIdgrp in dataIdGroup)
                {
                    // The first pass sums PaymentAmount over the group's rows. Example: rows of
                    // 100 and -30 total 70, a collection. Rows of -100 and 30 total -70, a
                    // disbursement. A total of exactly 0 rejects every row of the group.
                    double amount = 0;
                    DateTime duesDate = DateTime.MinValue;
                    foreach (var trans in withMergeData)
                    {
                        if (trans.MergeDataId == mergeDataIdgrp.Key)
                        {
                            amount += trans.PaymentAmount;
                            duesDate = trans.PaymentDate;
                        }
                    }

                    foreach (var trans in withMergeData)
                    {
                        if (trans.MergeDataId != mergeDataIdgrp.Key) continue;

                        if (amount == 0)
                        {
                            trans.hasErr = true;
                            checkErrors.Add(new DirectPaymentError() { Message = "Opkrævningsbeløb = 0 er ikke tilladt", RowId = trans.PrimaryKeyId });
                            continue;
                        }

                        // A positive total makes ValidateDisbursement skip its check. For a
                        // negative total, each row with a negative amount needs a Registered
                        // mandate. err is reset first so that only this call decides the row's
                        // exclusion.
                        bool mergeCollection = amount > 0;

                        err = false;
                        ValidateDisbursement(trans, mergeCollection);
                        if (err)
                        {
                            trans.hasErr = true;
                            trans.MergeDataId = Localization.lookup("Excluded");
                        }

                        if (!trans.hasErr && !trans.AllowReplacement)
                        {
                            var cachedTrans = cachedTransactionList.FirstOrDefault(s => s.Key.Account == trans.Account && s.Key._PaymentDate == trans._PaymentDate);
                            if (cachedTrans != null)
                            {
                                trans.MergeDataId = Localization.lookup("Excluded");
                                trans.hasErr = true;
                                checkErrors.Add(new DirectPaymentError() { Message = Localization.lookup("OnlyOneCollectionPerDay"), RowId = trans.PrimaryKeyId });
                            }
                        }
                    }
                }
            }

            errors = checkErrors;
        }

        /// <summary>
        /// State shared between calls. paymentFormatNets and err are set by ValidatePayments for
        /// the private validators, and the three caches are set by GetReturnFiles for the two file
        /// readers.
        /// </summary>
        private SQLTableCache<DebtorPaymentMandateClient> mandateCache;
        private SQLCache debFormatCache;
        private DebtorPaymentFormatClientNets paymentFormatNets; 
        private bool err;
        private SQLCache debCache;

        /// <summary>
        /// Requires a name, first address line and zip code for every debtor, and a city only when
        /// the debtor's country is Denmark. Unlike the other validators it keeps checking after a
        /// failure, so one row can collect up to four debtor messages.
        /// </summary>
        private void ValidateDebtor(DebtorTransDirectDebit transaction)
        {
            if (err) return;

            DebtorClient debtor = transaction.Debtor;
            if (debtor.Name == null)
            {
                checkErrors.Add(new DirectPaymentError { Message = FieldCannotBeEmpty(Localization.lookup("Address"), "Debtor"), RowId = transaction.PrimaryKeyId });
                err = true;
            }
            if (debtor.Address1 == null)
            {
                checkErrors.Add(new DirectPaymentError { Message = FieldCannotBeEmpty(Localization.lookup("Address") + " 1", "Debtor"), RowId = transaction.PrimaryKeyId });
                err = true;
            }
            if (debtor.ZipCode == null)
            {
                checkErrors.Add(new DirectPaymentError { Message = FieldCannotBeEmpty(Localization.lookup("ZipCode"), "Debtor"), RowId = transaction.PrimaryKeyId });
                err = true;
            }
            if (debtor.Country == CountryCode.Denmark && debtor.City == null)
            {
                checkErrors.Add(new DirectPaymentError { Message = FieldCannotBeEmpty(Localization.lookup("City"), "Debtor"), RowId = transaction.PrimaryKeyId });
                err = true;
            }
        }

        /// <summary>
        /// A missing mandate ends the check at once. Otherwise the status must be Registered or
        /// None. For the Basis format type, None is refused as well, and a Registered mandate also
        /// needs an AgreementId, so None is accepted only for other types.
        /// </summary>
        private void ValidateMandate(DebtorTransDirectDebit transaction)
        {
            if (err) return;

            DebtorPaymentMandateClient mandate = transaction.MandateRef;
            if (mandate == null)
            {
                checkErrors.Add(new DirectPaymentError { Message = String.Format(Localization.lookup("MissingOBJ"), Localization.lookup("MandateId")), RowId = transaction.PrimaryKeyId });
                err = true;
                return;
            }
            if (mandate._Status != MandateStatus.Registered && mandate._Status != MandateStatus.None)
            {
                checkErrors.Add(new DirectPaymentError { Message = "Mandat er ikke aktivt", RowId = transaction.PrimaryKeyId });
                err = true;
            }
            if (!err)
            {
                if (paymentFormatNets._Type == NetsBSType.Basis)
                {
                    if (mandate._Status != MandateStatus.Registered)
                    {
                        checkErrors.Add(new DirectPaymentError { Message = Localization.lookup("MandateNotRegistered"), RowId = transaction.PrimaryKeyId });
                        err = true;
                    }
                    if (!err && mandate.AgreementId == null)
                    {
                        checkErrors.Add(new DirectPaymentError { Message = FieldCannotBeEmpty(Localization.lookup("AgreementId"), "Mandates"), RowId = transaction.PrimaryKeyId });
                        err = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a negative amount on a mandate that is not Registered, unless the caller marks
        /// the merged total as a collection. In the per-row pass, a missing mandate has already set
        /// err through ValidateMandate, so this check runs only when a mandate is present.
        /// </summary>
        private void ValidateDisbursement(DebtorTransDirectDebit transaction, bool mergeCollection = false)
        {
            if (err) return;

            DebtorPaymentMandateClient mandate = transaction.MandateRef;
            if (!mergeCollection && transaction.PaymentAmount < 0 
                && mandate._Status != MandateStatus.Registered)
            {
                checkErrors.Add(new DirectPaymentError { Message = "Udbetalinger er kun tilladt for kunder, der er tilmeldt Betalingsservice", RowId = transaction.PrimaryKeyId });
                err = true;
            }
        }

        /// <summary>
        /// Uses the company set by ValidatePayments to choose the country calendar. A payment date
        /// that Common.IsBankDay rejects for that country fails.
        /// </summary>
        private void ValidateBankholiday(DebtorTransDirectDebit transaction)
        {
            if (err) return;
            if (!Common.IsBankDay(comp._CountryId, transaction._PaymentDate))
            {
                checkErrors.Add(new DirectPaymentError { Message = Localization.lookup("PaymentDateNotABankday"), RowId = transaction.PrimaryKeyId });
                err = true;
            }
        }

        /// <summary>
        /// Applies two limits: the payment date may be at most 90 days after now, and now must not
        /// be past the deadline set in the month before the payment month. The extended deadline
        /// replaces the normal one when the format enables ExpandDeadline.
        /// </summary>
        private void ValidateDeadline(DebtorTransDirectDebit transaction)
        {
            if (err) return;

            bool extendDeadline = paymentFormatNets.ExpandDeadline;
            DateTime currentDate = DateTime.Now;
            
            if (currentDate.AddDays(DEADLINE_90DAYS) < transaction._PaymentDate)
            {
                checkErrors.Add(new DirectPaymentError { Message = Localization.lookup("PaymentDateNotValid"), RowId = transaction.PrimaryKeyId });
                err = true;
            }

            if (!err)
            {
                // Example: a payment dated 15 March gives transactionDate 1 March and endMthDate
                // the last day of February. Every payment date in March therefore shares the same
                // deadline.
                DateTime transactionDate = new DateTime(transaction._PaymentDate.Year, transaction._PaymentDate.Month, 1);
                DateTime endMthDate = transactionDate.AddDays(-1);

                DateTime deadline = this.FindDeadlineNextMonth(comp, endMthDate, false);
                DateTime extendedDeadline = this.FindDeadlineNextMonth(comp, endMthDate, true);
                deadline = extendDeadline && extendedDeadline != DateTime.MinValue ? extendedDeadline : deadline;

                if (currentDate > deadline)
                {
                    string errorMessage = String.Format("{0} ({1})", Localization.lookup("DeadlineHasPassed"), deadline.ToString("dd-MM-yyyy HH:mm"));
                    if (errorMessage != string.Empty)
                    {
                        checkErrors.Add(new DirectPaymentError { Message = errorMessage , RowId = transaction.PrimaryKeyId});
                        err = true;
                    }
                }

            }
        }

        /// <summary>
        /// Walks back from endMthDate, counting only bank days and including endMthDate itself,
        /// then moves back to a bank day and adds 17:30.
        /// </summary>
        private DateTime FindDeadlineNextMonth(Company company, DateTime endMthDate, bool extendDeadLine = false)
        {
            DateTime tempDate = endMthDate;

            // Worked example, treating every day as a bank day and endMthDate as 28 February. The
            // normal count starts at 5; the loop counts 28, 27, 26, 25 and 24, leaves tempDate at
            // 23 February, and the result is 23 February 17:30. The extended count starts at 2,
            // counts 28 and 27, and gives 26 February 17:30.
            var deadlineDays = extendDeadLine ? DEADLINE_BANKDAYS_EXTENDED - 1 : DEADLINE_BANKDAYS - 1;
            while (deadlineDays > 0)
            {
                if(Common.IsBankDay(company._CountryId, tempDate)) 
                    deadlineDays--;

                tempDate = tempDate.AddDays(-1);
            }

            // If stepping back landed on a non-bank day, the deadline moves back to the previous
            // bank day.
            tempDate = Common.AdjustToNextBankDay(company._CountryId, tempDate, false);

            var deadlineTime = extendDeadLine ? new TimeSpan(DEADLINE_TIMEOFDAY_EXTENDED, DEADLINE_TIMEOFDAY_EXTENDED_MIN, 00) 
                                               : new TimeSpan(DEADLINE_TIMEOFDAY, DEADLINE_TIMEOFDAY_MIN, 00);

            return tempDate.Add(deadlineTime);
        }

        #endregion

        #region Return file 602, 603
        /// <summary>
        /// Chooses the reader by file name first and by content second. Names starting "T." are
        /// tested before other "T" names, then "V" names. Only the remaining files are compared,
        /// four characters at offset 16, against 0602 and 0603. A T or T. file that passes its
        /// check, and any unrecognised file, returns Success with empty lists. The caches are
        /// stored in fields before dispatch because both readers use them.
        /// </summary>
        public GetReturnFilesResponse GetReturnFiles(CrudAPI api, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> debMandateCache, DebtorPaymentFile returnFile, SQLCache DebtorCache, SQLCache debPaymFormatCache)
        {
            GetReturnFilesResponse response = new GetReturnFilesResponse
            {
                PaymentsReceived = new List<PaymentsReceived>(),
                MandateDebtorUpdated = new List<TorlatecBaseEntity>(),
                Errors = new List<DirectPaymentError>(),
                NewPaymentFiles = new List<DebtorPaymentFile>(),
                TransactionsUpdated = new List<DebtorTransDirectDebit>()
            };
            comp = api.CompanyEntity;

            // The bytes are decoded as UTF-8 before any offset is read, so all later offsets count
            // characters, not bytes.
            string content = System.Text.Encoding.UTF8.GetString(returnFile._Data);
            
            debCache = DebtorCache;
            mandateCache = debMandateCache;
            debFormatCache = debPaymFormatCache;
            // --- T-File ---
            if (returnFile._Filename.StartsWith("T."))
            {
                // A "T." file is accepted only when its second line is exactly OK. The split uses
                // Environment.NewLine, so the file's line breaks must match those of the running
                // platform.
                string[] responseLines = System.Text.RegularExpressions.Regex.Split(content, Environment.NewLine);
                if (responseLines[1] != "OK")
                {
                    response.Result = DirectPaymentResults.Error;
                    return response;
                }
            }
            // --- T-700-File ---
            else if (returnFile._Filename.StartsWith("T"))
            {
                // In the other T files, and in V files, offset 40 holds '+' for an accepted
                // delivery. Otherwise the eight characters at offset 12 are quoted as the delivery
                // id in the file's status text.
                if (content[40] != '+')
                {
                    string deliveryId = content.Substring(12, 8);
                    string errorResponse = content.Substring(45).Trim();
                    returnFile._StatusInfo = string.Format("File with DeliveryID {0} has errors. Please read T-file", deliveryId);
                    response.Result = DirectPaymentResults.Error;
                    return response;
                }
            }
            // --- V-File ---
            else if (returnFile._Filename.StartsWith("V"))
            {
                string deliveryId = content.Substring(12, 8);
                string errorResponse = content.Substring(45).Trim();
                
                if (content[40] == '+')
                    response.Result = DirectPaymentResults.Success;
                else
                {
                    returnFile._StatusInfo = string.Format("File with DeliveryID {0} has errors. Please read V-file", deliveryId);
                    response.Result = DirectPaymentResults.Error;
                }

                return response;
            }
            // --- Return Payment Fil (602-file) ---
            else if (string.Compare(content, 16, "0602", 0, 4) == 0)
                return ReadPaymentInformation(content, transactions, returnFile);

            // --- Return Mandat Updates Fil (603-file) ---
            else if (String.Compare(content, 16, "0603", 0, 4) == 0)
                return ReadMandateInformation(content, DebtorCache, returnFile);
           
            response.Result = DirectPaymentResults.Success;
            return response;
        }

        /// <summary>
        /// Parses the originally sent file as XML. For each PayInfo element it takes the
        /// transaction whose PaymentRefId equals the element's number and marks it Error with the
        /// message, or Processed. First throws when nothing matches, so every PayInfo needs a
        /// counterpart in transactions. A null XmlResolver keeps LoadXml from resolving external
        /// resources.
        /// </summary>
        private List<DebtorTransDirectDebit> SetTransactionStatus(DebtorPaymentFile originalFile, IEnumerable<DebtorTransDirectDebit> transactions, string message, bool error)
        {
            var trans = new List<DebtorTransDirectDebit>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(System.Text.Encoding.UTF8.GetString(originalFile._Data));
            XmlNodeList refids = doc.GetElementsByTagName("PayInfo");

            foreach (XmlNode payInfo in refids)
            {
                DebtorTransDirectDebit td = transactions.First(t => t.PaymentRefId == NumberConvert.ToInt(payInfo.InnerText));
                if (error)
                {
                    td._PaymentStatus = PaymentStatusLevel.Error;
                    td.StatusInfo = message;
                }
                else
                {
                    td._PaymentStatus = PaymentStatusLevel.Processed;
                }
                trans.Add(td);
            }

            return trans;
        }

        /// <summary>
        /// Orders rows by _PaymentRefId, then by PrimaryKeyId, so rows sharing a payment reference
        /// sit next to each other. ReadPaymentInformation sorts with this comparer and must search
        /// with the same one for Array.BinarySearch to give valid results.
        /// </summary>
        class SortTransRef : IComparer<DebtorTransDirectDebit>
        {
            public int Compare(DebtorTransDirectDebit x, DebtorTransDirectDebit y)
            {
                int cmp = x._PaymentRefId - y._PaymentRefId;
                if (cmp != 0) return cmp > 0 ? +1 : -1;
                return x.PrimaryKeyId - y.PrimaryKeyId;
            }
        }

        /// <summary>
        /// Walks the 602 lines once. Each 042 line is one payment: its transactions are found by
        /// payment reference, and their status and StatusInfo are updated. One PaymentsReceived row
        /// is built for the line even when no transaction or mandate matches, with ErrorInfo
        /// marking what is missing. A 012 line resets the section flags and total, and each 092
        /// line rewrites the file's status text.
        /// </summary>
        private GetReturnFilesResponse ReadPaymentInformation(string content, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFile returnFile)
        {
            var debtors = transactions.ToArray();
            var response = new List<DebtorTransDirectDebit>();
            var paymentsReceived = new List<PaymentsReceived>();
            var orphanTrans = new List<DebtorTransDirectDebit>();

            // Probe whose only field set is _PaymentRefId, reused as the binary-search key for
            // every 042 line.
            var srchAdr = new DebtorTransDirectDebit();
            var srchAdrComp = new SortTransRef();
            Array.Sort(debtors, srchAdrComp);

            string[] getResponse = System.Text.RegularExpressions.Regex.Split(content, Environment.NewLine);
            string mandateNumber, debCustomerId, detailMark;
            DateTime paymentDate, deadLine, paymentSettlementDate;
            int paymentRefId, sign;
            double rate, cashValue;

            string moreInvoiceInfo = null;
            double totalPaidAmount = 0;
            bool rejectedPayments = false;
            bool reversedPayments = false;
            bool differenceNote = false;
            bool noSettlements = false;
            bool noMandate = false;

            // Blank lines, such as the one after a trailing line break, are skipped before any
            // offset is read.
            for (var idx = 0; idx < getResponse.Length; idx++)
            {
                if (String.IsNullOrEmpty(getResponse[idx])) continue;

                mandateNumber = null;
                bool diffNote = false;
                int documentRef;
                string settlements = null, invoiceAN = null;

                detailMark = getResponse[idx].Substring(2, 3);

                // If BS002 File
                if (detailMark == RECORDTYPE_012)
                {
                    // A 012 line starts a new section, so the total and the note flags that feed
                    // the next 092 summary begin again from zero.
                    totalPaidAmount = 0;
                    rejectedPayments = false;
                    reversedPayments = false;
                    differenceNote = false;
                    noSettlements = false;
                    noMandate = false;
                }
                // ---------- After data send Directdebit
                if (detailMark == RECORDTYPE_042)
                {
                    // The four characters at offset 13 are the transaction code. 0297 and 0299
                    // lines place the reference, customer id, date, sign and amount at other
                    // offsets and carry no mandate number, so mandateNumber stays null for them.
                    var CrncyCode = getResponse[idx].Substring(13, 4);
                    if (CrncyCode == TRANSCODE_0297 || CrncyCode == TRANSCODE_0299)
                    {
                        int.TryParse(getResponse[idx].Substring(72, 9), out paymentRefId);
                        debCustomerId = getResponse[idx].Substring(29, 15).Trim().TrimStart(new[] { '0' });
                        paymentDate = StringSplit.DateParse(getResponse[idx].Substring(52, 6), DateFormat.DDMMYY);
                        sign = getResponse[idx].Substring(58, 1) == SIGNCODE_DISBURSEMENT ? -1 : +1;
                        // Amounts are stored in hundredths, so "0000000012550" with sign "2" gives
                        // -125.50.
                        rate = ((sign) * double.Parse(getResponse[idx].Substring(59, 13).Trim())) / 100;
                    }
                    else
                    {
                        int.TryParse(getResponse[idx].Substring(69, 30), out paymentRefId);
                        debCustomerId = getResponse[idx].Substring(25, 15).Trim().TrimStart(new[] { '0' });
                        mandateNumber = getResponse[idx].Substring(40, 9).Trim().TrimStart(new[] { '0' });
                        paymentDate = StringSplit.DateParse(getResponse[idx].Substring(49, 6), DateFormat.DDMMYY);
                        sign = getResponse[idx].Substring(55, 1) == SIGNCODE_DISBURSEMENT ? -1 : +1;
                        rate = ((sign) * double.Parse(getResponse[idx].Substring(56, 13).Trim())) / 100;
                    }
                    deadLine = StringSplit.DateParse(getResponse[idx].Substring(103, 6), DateFormat.DDMMYY);
                    paymentSettlementDate = StringSplit.DateParse(getResponse[idx].Substring(109, 6), DateFormat.DDMMYY);
                    // cashValue is read from offset 115 with the same sign as rate. Only cashValue
                    // is added to the section total that the 092 summary prints.
                    cashValue = ((sign) * double.Parse(getResponse[idx].Substring(115, 13).Trim())) / 100;
                    totalPaidAmount += cashValue;

                    // A difference is noted only when cashValue is non-zero and differs from rate.
                    // Example: rate 125.50 and cashValue 100.00 give a difference of -25.50 in the
                    // comment. A cashValue of 0 never counts as a difference.
                    diffNote = cashValue == 0 || rate == cashValue ? false : true;

                    orphanTrans.Clear();
                    srchAdr._PaymentRefId = paymentRefId;

                    // When no exact match exists, BinarySearch returns the complement of the
                    // insertion point, and ~ix turns it into the first index not below the probe.
                    // The loop then collects the consecutive rows with this paymentRefId. A
                    // reference of 0, which an unparsable field leaves behind, collects nothing.
                    var ix = Array.BinarySearch(debtors, srchAdr, srchAdrComp);
                    if (ix < 0) ix = ~ix;
                    while (ix < debtors.Length)
                    {
                        DebtorTransDirectDebit td = debtors[ix++];
                        if (paymentRefId == 0 || td._PaymentRefId != paymentRefId)
                            break;
                        orphanTrans.Add(td);
                    }

                    Debtor debtor = null;
                    DebtorPaymentMandateClient mandate = null;
                    // Every matched row gets the new status and a line prepended to its status
                    // history. settlements collects their primary keys, for example "101;102".
                    // After the loop, mandate is the MandateRef of the last matched row.
                    foreach (var t in orphanTrans)
                    {
                        documentRef = t.DocumentRef; mandate = t.MandateRef;
                        string itemText = t.StatusInfo;
                        settlements = settlements == null ? NumberConvert.ToString(t.PrimaryKeyId) : settlements + ";" + NumberConvert.ToString(t.PrimaryKeyId);
                        invoiceAN = invoiceAN != null ? null : t.InvoiceAN;
                        response.Add(t);

                        // Codes outside the six constants leave _PaymentStatus unchanged, but the
                        // row is still returned and still gets a status line.
                        switch (CrncyCode)
                        {
                            case TRANSCODE_0236: // Payment received
                            case TRANSCODE_0297: // credit payment
                                t._PaymentStatus = PaymentStatusLevel.PaymentReceived;
                                break;
                            case TRANSCODE_0237: // Rejected
                            case TRANSCODE_0238: // Cancelled
                                t._PaymentStatus = PaymentStatusLevel.Rejected;
                                rejectedPayments = true;
                                break;
                            case TRANSCODE_0239: // Reversed
                            case TRANSCODE_0299: // Credit Reversed
                                t._PaymentStatus = PaymentStatusLevel.Reversed;
                                reversedPayments = true;
                                break;
                            default: break;
                        }

                        var paymStatusResource = AppEnums.PaymentStatus.ToString((int)t._PaymentStatus);
                        itemText = String.Format("({0}) Status ændret '{1}'->'{2}' (Filnavn: {3})\n{4}", Common.GetTimeStamp(), t.PaymentStatus, paymStatusResource, returnFile._Filename, itemText);

                        // A difference replaces the plain status line with one naming the
                        // Difference status and the amount comment, and sets ErrorInfo.
                        // _PaymentStatus keeps the value set by the switch.
                        if (diffNote)
                        {
                            differenceNote = true;
                            string comment = String.Format("Difference: (Betalt beløb) {0} - (Opkrævet beløb) {1} = {2}. (Filnavn: {3})", cashValue.ToString("N2"), rate.ToString("N2"), (cashValue - rate).ToString("N2"), returnFile._Filename);
                            itemText = string.Format("({0}) Status ændret '{1}'->'{2}'\n{3}\n{4}", Common.GetTimeStamp(), t.PaymentStatus, AppEnums.PaymentStatus.ToString((int)PaymentStatusLevel.Difference), comment, itemText);
                            t.ErrorInfo = "Difference";
                        }
                        t.StatusInfo = Common.StatusInfoTruncate(itemText);
                    }

                    // Fallback when no matched row supplied a mandate and both caches are present.
                    // It first looks for a mandate whose MandateId equals the customer id. Only
                    // for 0297 or 0299 lines on a Total-type format does it continue, splitting
                    // the zero-padded 15-character customer id into an account part and an invoice
                    // part.
                    if (mandate == null && mandateCache != null && debCache != null)
                    {
                        mandate = mandateCache.Where(s => s.MandateId == debCustomerId).FirstOrDefault();
                        if (mandate == null)
                        {
                            string accNumber;
                            string debtorMandateId = StringBuilderReuse.Create().PadLeft(debCustomerId, 15, '0').ToStringAndRelease();

                            var debFormat = (DebtorPaymentFormatClient)debFormatCache.Get(returnFile._Format);
                            if (debFormat != null)
                            {
                                if (CrncyCode == TRANSCODE_0297 || CrncyCode == TRANSCODE_0299)
                                {
                                    var nets = new DebtorPaymentFormatClientNets();
                                    StreamingManager.Copy(debFormat, nets);
                                    if (nets.Type == NetsBSType.Total)
                                    {
                                        byte debtorPart = comp._FIKDebtorIdPart;
                                        // Example with _FIKDebtorIdPart 5 and customer id
                                        // "1234500000678": padding gives "001234500000678", and
                                        // the account part "00123" becomes "123". The invoice
                                        // candidate is the nine characters from offset 5,
                                        // "450000067", so the final digit is not part of it.
                                        accNumber = debtorMandateId.Substring(0, debtorPart).TrimStart(new[] { '0' });
                                        mandate = mandateCache.Where(s => s.MandateId == accNumber).FirstOrDefault();
                                        if (mandate == null)
                                            mandate = mandateCache.Where(s => s.MandateId.TrimStart(new[] { '0' }) == accNumber).FirstOrDefault();

                                        if (mandate == null)
                                        {
                                            // With no mandate found, the debtor is looked up by
                                            // account, first directly and then by comparing
                                            // accounts with leading zeros removed.
                                            debtor = (Debtor)debCache.Get(accNumber);
                                            if (debtor == null)
                                            {
                                                var debtors2 = debCache.GetRecords.OfType<Debtor>().ToList();
                                                debtor = debtors2.Where(s => s._Account.TrimStart(new[] { '0' }) == accNumber).FirstOrDefault();
                                            }
                                        }

                                        if (mandate != null || debtor != null)
                                        {
                                            if (invoiceAN == null)
                                            {
                                                string divFakNr = debtorMandateId.Length == 15 ? debtorMandateId.Substring(debtorPart, (15 - debtorPart - 1)) : null;
                                                bool hasChar;
                                                var val = NumberConvert.GetOnlyNumbers(divFakNr, out hasChar);
                                                // The invoice candidate is used only when it is all
                                                // digits and non-zero, and only when no invoice is
                                                // already set.
                                                if (val != 0 && hasChar == false)
                                                    invoiceAN = divFakNr;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var payRec = new PaymentsReceived();
                    payRec.Amount = cashValue;
                    // DCAccount comes from the mandate, otherwise from the debtor found in the
                    // fallback, otherwise it stays null.
                    payRec.DCAccount = mandate?._DCAccount ?? debtor?._Account;
                    payRec.Mandate = mandateNumber;
                    payRec.PaymentDate = paymentSettlementDate;
                    payRec.Invoice = invoiceAN;

                    // A payment with no matched transaction gets an empty settlements string. The
                    // switch below turns that into the (!) marker in ErrorInfo, and the section's
                    // missing-settlements note is raised.
                    if (settlements != null) payRec.Settlements = settlements;
                    else
                    {
                        noSettlements = true;
                        settlements = string.Empty;
                    }

                    // 0237 negates the already signed amount and uses the record's payment date
                    // only when the settlement date is MinValue. 0238 and 0299 always use the
                    // record's payment date. Codes 0237, 0238, 0239 and 0299 put the row on hold,
                    // while 0236 and 0297 do not.
                    switch (CrncyCode)
                    {
                        case TRANSCODE_0236: // Payment received
                            payRec.ErrorInfo = settlements == string.Empty ? "(!)" : null; break;
                        case TRANSCODE_0237: // Rejected
                            payRec.ErrorInfo = (settlements == string.Empty ? "(!)" : null) + " Afvist (" + CrncyCode + ")";
                            payRec.PaymentDate = payRec.PaymentDate == DateTime.MinValue ? paymentDate : payRec.PaymentDate;
                            payRec.Amount = -cashValue;
                            payRec.OnHold = true;
                            break;
                        case TRANSCODE_0238: // Cancelled
                            payRec.ErrorInfo = (settlements == string.Empty ? "(!)" : null) + " Afmeldt (" + CrncyCode + ")";
                            payRec.PaymentDate = paymentDate;
                            payRec.OnHold = true;
                            break;
                        case TRANSCODE_0239: // Reversed
                            payRec.ErrorInfo = (settlements == string.Empty ? "(!)" : null) + " Tilbageført (" + CrncyCode + ")";
                            payRec.OnHold = true;
                            break;
                        case TRANSCODE_0297:
                            payRec.ErrorInfo = (settlements == string.Empty ? "(!)" : null); break;
                        case TRANSCODE_0299:
                            payRec.ErrorInfo = (settlements == string.Empty ? "(!)" : null) + " Tilbageført (" + CrncyCode + ")";
                            payRec.PaymentDate = paymentDate;
                            payRec.OnHold = true;
                            break;
                        default: break;
                    }
                    if (mandate == null)
                    {
                        noMandate = true;
                        payRec.ErrorInfo = payRec.ErrorInfo + " M:" + debCustomerId;
                    }

                    paymentsReceived.Add(payRec);

                }
                else if (detailMark == RECORDTYPE_092)
                {
                    // The count is 11 characters at offset 31 of the 092 line. The summary adds
                    // the section total and one note for each flag raised since the last 012 line.
                    long records = NumberConvert.ToInt(getResponse[idx], 31, 11);
                    var info = StringBuilderReuse.Create();
                    info.Append('(').Append(Common.GetTimeStamp()).Append(')');
                    info.Append(" 602-file antal indlæste posteringer: ").Append(records).Append(" Total beløb: ").Append(totalPaidAmount.ToString("N2"));
                    if (rejectedPayments) info.Append("\nNote: Afviste betalinger registreret");
                    if (reversedPayments) info.Append("\nNote: Tilbageførte betalinger registreret");
                    if (differenceNote) info.Append("\nNote: Differencer registreret");
                    if (noSettlements) info.Append("\nNote: Manglende udligningsposter");
                    if (noMandate) info.Append("\nNote: Mandat findes ikke");
                    info.AppendLine().Append(moreInvoiceInfo);
                    Common.StatusInfoTruncate(info);
                    returnFile._StatusInfo = info.ToStringAndRelease();
                    // FileId is "602_" plus the file name without its extension, so a file named
                    // abc.txt gets 602_abc.
                    returnFile._FileId = "602_" + Path.GetFileNameWithoutExtension(returnFile._Filename);
                }
            }
            // insertGLJournal is set only on this 602 path. The result is Success even when some
            // payments matched no transaction or mandate.
            return new GetReturnFilesResponse { insertGLJournal = true, TransactionsUpdated = response, PaymentsReceived = paymentsReceived, Result=DirectPaymentResults.Success };
        }

        /// <summary>
        /// Reads 603 lines and updates mandates according to each line's transaction code. A found
        /// mandate is always returned as updated, even for codes the switch ignores. When none is
        /// found and the format uses debtor accounts as mandate ids, register and active codes
        /// register or create a mandate for the matching debtor. It needs PaymFormatImport and the
        /// mandateCache field set by GetReturnFiles.
        /// </summary>
        private GetReturnFilesResponse ReadMandateInformation(string content, SQLCache debtorCache, DebtorPaymentFile returnFile)
        {
            var updatedMandate = new List<TorlatecBaseEntity>();
            var createdMandateList = new List<DebtorPaymentMandate>();
            var mandatesNotExist = new HashSet<string>();
            var mandatesRegistered = new HashSet<string>();
            var mandatesRegAndCreated = new HashSet<string>();
            var mandatesDeactivated = new HashSet<string>();
            var mandatesActivated = new HashSet<string>();
            var alreadyRegisteredIDs = new HashSet<string>();

            var debtors = new List<Debtor>();
            var useDebAccAsMandate = PaymFormatImport._UseDebtorAccAsMandate;
            if (useDebAccAsMandate)
                debtors = debtorCache.GetRecords.OfType<Debtor>().ToList();

            Debtor accDebtor = null;

            // Empty lines are removed by the split itself, whereas the 602 reader skips them
            // inside its loop.
            string[] getResponse = content.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            int count = 0;
            foreach (string idx in getResponse)
            {
                // Get record type
                var mandateNum = idx.Substring(2, 3);

                // Data - After data send mandate
                if (mandateNum == RECORDTYPE_042)
                {
                    // Field positions: transaction code at offset 13 (4 characters), mandate id at
                    // 25 (15, leading zeros removed), agreement id at 40 (9), then the activation
                    // date at 49 and the deactivation date at 55, both DDMMYY.
                    TransactionCodes newStatus = (TransactionCodes)NumberConvert.ToInt(idx, 13, 4);
                    var debMandateId = idx.Substring(25, 15).Trim().TrimStart(new[] { '0' });
                    var agreementId = idx.Substring(40, 9).Trim();
                    DateTime activateDate = StringSplit.DateParse(idx.Substring(49, 6), DateFormat.DDMMYY);
                    DateTime deactivateDate = StringSplit.DateParse(idx.Substring(55, 6), DateFormat.DDMMYY);

                    // count counts every 042 line, while the id sets below remove duplicates. The
                    // summary total can therefore be larger than the listed categories when an id
                    // repeats or a found mandate has a code the switch ignores.
                    count++;
                    DebtorPaymentMandateClient dpm = null;
                    // Lookup order is agreement id first, then exact mandate id, then mandate id
                    // with leading zeros removed, so a stored agreement id takes precedence over
                    // the mandate number.
                    dpm = mandateCache.Where(s => s._AgreementId == agreementId).FirstOrDefault();
                    if (dpm == null)
                        dpm = mandateCache.Where(s => s.MandateId == debMandateId).FirstOrDefault();

                    if (dpm == null)
                        dpm = mandateCache.Where(s => s.MandateId.TrimStart(new[] { '0' }) == debMandateId).FirstOrDefault();

                    if (useDebAccAsMandate)
                    {
                        accDebtor = (Debtor)debtorCache.Get(debMandateId);
                        if (accDebtor == null)
                            accDebtor = debtors.Where(s => s._Account.TrimStart(new[] { '0' }) == debMandateId).FirstOrDefault();
                    }

                    if (dpm != null)
                    {
                        var status = dpm._StatusInfo;
                        switch (newStatus)
                        {
                            case TransactionCodes.MandateRegistered: // Mandate Registered
                                dpm._AgreementId = agreementId;
                                dpm._Status = MandateStatus.Registered;
                                dpm._ActivationDate = activateDate;
                                dpm._CancellationDate = deactivateDate;
                                status = string.Format("({0}) Betalingsservice har registreret mandat\n{1}", Common.GetTimeStamp(), status);

                                // The registered case also sets the mandate owner's payment format
                                // to the return file's format and returns that debtor. This
                                // overwrites the accDebtor found above.
                                accDebtor = (Debtor)debtorCache.Get(dpm._DCAccount);
                                accDebtor._PaymentFormat = returnFile._Format;
                                updatedMandate.Add(accDebtor);

                                mandatesRegistered.Add(debMandateId);
                                break;

                            // All three cancellation codes unregister the mandate and record the
                            // deactivation date. The inner switch only chooses the wording of the
                            // status line.
                            case TransactionCodes.MandateCancelledByBank:
                            case TransactionCodes.MandateCancelledByCreditor:
                            case TransactionCodes.MandateCancelledByBetalingsservice:
                                dpm._Status = MandateStatus.Unregistered;
                                dpm._CancellationDate = deactivateDate;

                                switch (newStatus)
                                {
                                    case TransactionCodes.MandateCancelledByBank: status = string.Format("({0}) Banken har afmeldt mandat\n{1}", Common.GetTimeStamp(), status); break;
                                    case TransactionCodes.MandateCancelledByBetalingsservice: status = string.Format("({0}) Betalingsservice har afmeldt mandat\n{1}", Common.GetTimeStamp(), status); break;
                                    case TransactionCodes.MandateCancelledByCreditor: status = string.Format("({0}) Kreditor har afmeldt mandat\n{1}", Common.GetTimeStamp(), status); break;
                                    default: break;
                                }

                                mandatesDeactivated.Add(debMandateId);
                                break;

                            case TransactionCodes.ActiveMandate:
                                dpm._AgreementId = agreementId;
                                dpm._ActivationDate = activateDate;
                                dpm._Status = MandateStatus.Registered;
                                status = string.Format("({0}) Mandat er aktivt\n{1}", Common.GetTimeStamp(), status);
                                mandatesActivated.Add(debMandateId);
                                break;
                            default: break;
                        }
                        dpm._StatusInfo = Common.StatusInfoTruncate(status);
                        updatedMandate.Add(dpm);
                    }
                    else if (null == dpm && useDebAccAsMandate && accDebtor != null)
                    {
                        // Without a mandate but with a matching debtor, register and active codes
                        // either promote a mandate stored under the debtor's account from None to
                        // Registered, or create a new Registered mandate when none exists. An
                        // existing mandate in any other status is left unchanged, and the account
                        // is listed as already registered.
                        if (newStatus == TransactionCodes.MandateRegistered || newStatus == TransactionCodes.ActiveMandate)
                        {
                            var existedMandate = mandateCache.Get(accDebtor._Account);
                            if (existedMandate != null)
                            {
                                if (existedMandate._Status == MandateStatus.None)
                                {
                                    existedMandate._Status = MandateStatus.Registered;
                                    existedMandate._AgreementId = agreementId;
                                    existedMandate._AltMandateId = accDebtor._Account;
                                    existedMandate._ActivationDate = activateDate;
                                    existedMandate._StatusInfo = string.Format("({0}) Mandat er registreret hos Betalingsservice og oprettet i Torlatec\n{1}", Common.GetTimeStamp(), existedMandate._StatusInfo);
                                    updatedMandate.Add(existedMandate);

                                    accDebtor._PaymentFormat = returnFile._Format;
                                    updatedMandate.Add(accDebtor);

                                    mandatesRegAndCreated.Add(accDebtor._Account);
                                    mandatesRegistered.Add(debMandateId);
                                }
                                else
                                    alreadyRegisteredIDs.Add(accDebtor._Account);
                            }
                            else   // Create missing Debtor Mandate
                            {
                                var newMandate = new DebtorPaymentMandate();
                                newMandate.SetMaster(accDebtor);
                                newMandate._Status = MandateStatus.Registered;
                                newMandate._AgreementId = agreementId;
                                newMandate._AltMandateId = accDebtor._Account;
                                newMandate._ActivationDate = activateDate;
                                newMandate._StatusInfo = string.Format("({0}) Mandat er registreret hos Betalingsservice og oprettet i Torlatec", Common.GetTimeStamp());
                                createdMandateList.Add(newMandate);
                                
                                accDebtor._PaymentFormat = returnFile._Format;
                                updatedMandate.Add(accDebtor);
                                mandatesRegAndCreated.Add(accDebtor._Account);
                            }
                        }
                        else
                            mandatesNotExist.Add(debMandateId);
                    }
                    else
                        mandatesNotExist.Add(debMandateId);
                }
            }

            // The summary is written only when at least one 042 line was read. Each category shows
            // its distinct count and lists ids only when there are fewer than 20: 19 ids are
            // listed, 20 are only counted.
            if (count != 0)
            {
                var sb = StringBuilderReuse.Create();
                sb.Append('(').Append(Common.GetTimeStamp()).Append(')');

                sb.Append(" 603-file (Mandater) er indlæst. Indeholder ialt ").AppendNum(count).Append(" mandater");
                if (mandatesNotExist.Count > 0)
                {
                    sb.Append('\n').AppendNum(mandatesNotExist.Count).Append(" mandat(er) findes ikke i Torlatec");
                    if (mandatesNotExist.Count < 20)
                        sb.Append("\nMandat(er):").Join(", ", mandatesNotExist);
                }
                if (mandatesRegistered.Count > 0)
                {
                    sb.Append('\n').AppendNum(mandatesRegistered.Count).Append(" mandat(er) er registreret hos Betalingsservice");
                    if (mandatesRegistered.Count < 20)
                        sb.Append("\nMandat(er):").Join(", ", mandatesRegistered);
                }
                if (mandatesRegAndCreated.Count > 0)
                {
                    sb.Append('\n').AppendNum(mandatesRegAndCreated.Count).Append(" mandat(er) er registreret hos Betalingsservice og oprettet i Torlatec");
                    if (mandatesRegAndCreated.Count < 20)
                        sb.Append("\nMandat(er):").Join(", ", mandatesRegAndCreated);
                }
                if (mandatesDeactivated.Count > 0)
                {
                    sb.Append('\n').AppendNum(mandatesDeactivated.Count).Append(" mandat(er) er afmeldt hos Betalingsservice");
                    if (mandatesDeactivated.Count < 20)
                        sb.Append("\nMandat(er):").Join(", ", mandatesDeactivated);
                }
                if (mandatesActivated.Count > 0)
                {
                    sb.Append('\n').AppendNum(mandatesActivated.Count).Append(" mandat(er) er registreret aktive hos Betalingsservice");
                    if (mandatesActivated.Count < 20)
                        sb.Append("\nMandat(er):").Join(", ", mandatesActivated);
                }
                if (alreadyRegisteredIDs.Count > 0)
                {
                    sb.Append('\n').AppendNum(alreadyRegisteredIDs.Count).Append(" debitor(er) er allerede registreret med et andet mandatId i Torlatec");
                    if (alreadyRegisteredIDs.Count < 20)
                        sb.Append("\nDebitor(er):").Join(", ", alreadyRegisteredIDs);
                }

                Common.StatusInfoTruncate(sb);
                returnFile._StatusInfo = sb.ToStringAndRelease();
                returnFile._FileId = "603_" + Path.GetFileNameWithoutExtension(returnFile._Filename);
            }
        

            // New mandates are returned separately in MandateInsert. Changed mandates and debtors
            // share MandateDebtorUpdated, where the same debtor can appear more than once.
            return new GetReturnFilesResponse { TransactionsUpdated = new List<DebtorTransDirectDebit>(), MandateDebtorUpdated = updatedMandate, MandateInsert = createdMandateList, Result = DirectPaymentResults.Success };
        }
        #endregion


        /// <summary>
        /// Builds the localized "field cannot be empty" message. Only the table name goes through
        /// Localization.lookup here, so callers pass the field label already localized.
        /// </summary>
        private static string FieldCannotBeEmpty(string field, string table)
        {
            return String.Format("{0} ({1}: {2} {3}: {4})", Localization.lookup("FieldCannotBeEmpty"), Localization.lookup("Field"), field, Localization.lookup("Table"), Localization.lookup(table));
        }
    }
}

/*
 * Validates and exchanges Icelandic claim files through one helper instance. PreValidate checks
 * the format's setup, and ValidatePayments sets hasErr and ErrorInfo on each open transaction.
 * CreatePayments then builds claims only from rows without hasErr, so it relies on validation
 * having run first. GetReturnFiles matches each paid Reference to _PaymentRefId, the value
 * CreatePayments fills in. Every method reads the Iceland-specific settings from a copy of the
 * generic payment format; GetReturnFiles uses PaymFormatImport, which must be set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DirectDebitPayment.Iceland_Claims
{
    /// <summary>
    /// Icelandic bank claims (kröfur). CreatePayments turns each transaction into a claim on the
    /// payor's kennitala and writes the batch as a claim file for the bank; GetReturnFiles reads the
    /// bank's payment file and turns each paid claim into ready-made journal lines (capital on the
    /// debtor, default interest and fees on the format's accounts, all against the bank account).
    /// Each bank's helper sets BankNumber and BankName.
    /// </summary>
    public class IcelandClaimsPaymentHelper : IDirectPaymentHelper
    {
        /// <summary>
        /// This is the middle part of every claim account number: clearing bank 0101 and payment
        /// reference 42 give "0101-66-000042".
        /// </summary>
        const string CLAIM_LEDGER = "66";

        public string BankNumber { get; set; }
        public string BankName { get; set; }

        public string DirectDebitId { get; set; }
        /// <summary>
        /// This is used as the batch number in the XML and, padded to 5 digits, in the file name.
        /// </summary>
        public int NextPaymentFileId { get; set; }
        public int NextPaymentRefId { get; set; }
        /// <summary>
        /// This is the format GetReturnFiles reads the bank, interest and fee accounts and the
        /// journal text prefix from.
        /// </summary>
        public DebtorPaymentFormat PaymFormatImport { get; set; }

        /// <summary>
        /// ValidatePayments appends to this list and returns it as its errors. Rows flagged by
        /// earlier calls on the same instance stay in it.
        /// </summary>
        List<DirectPaymentError> checkErrors = new List<DirectPaymentError>();

        static DebtorPaymentFormatClientIceland IcelandFormat(DebtorPaymentFormat debPaymFormat)
        {
            var iceland = new DebtorPaymentFormatClientIceland();
            // This copies the generic format into the Iceland client type so its Iceland-only
            // fields can be read.
            StreamingManager.Copy(debPaymFormat, iceland);
            return iceland;
        }

        static string Digits(string value)
        {
            // A null value gives an empty string, so the length checks in PreValidate report it as
            // having the wrong length.
            return value == null ? string.Empty : Common.GetCprOrCvrNumber(value);
        }

        static string FieldCannotBeEmpty(string field)
        {
            return string.Format("{0} ({1})", Torlatec.ClientTools.Localization.lookup("FieldCannotBeEmpty"), field);
        }

        /// <summary>
        /// Each check adds its own error and none stops the rest, so one call lists every missing
        /// setting; the list is new on each call.
        /// </summary>
        public void PreValidate(Company company, SQLCache bankAccountCache, SQLCache glJournalCache, DebtorPaymentFormat debtorPaymentFormat, out List<DirectPaymentError> errors)
        {
            errors = new List<DirectPaymentError>();
            var iceland = IcelandFormat(debtorPaymentFormat);
            if (Digits(company._Id).Length != 10)
                errors.Add(new DirectPaymentError() { Message = "Kennitala kröfuhafa (company id) must be 10 digits" });
            if (iceland._BankAccount == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("BankAccount") });
            if (iceland._Journal == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("Journal") });
            if (Digits(iceland._ClearingBank).Length != 4)
                errors.Add(new DirectPaymentError() { Message = "ClearingBank must be 4 digits" });
            if (string.IsNullOrEmpty(iceland._IdentificationMark))
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("IdentificationMark") });
            if (iceland._RecievedDefaultInterestAccount == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("RecievedDefaultInterestAccount") });
            if (iceland._ClaimFeeAccount == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("ClaimFeeAccount") });
        }

        /// <summary>
        /// Claims are in ISK, positive and at least the format's minimum amount, and need a due date.
        /// </summary>
        public void ValidatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFormat debPaymFormat, SQLTableCache<DebtorPaymentMandateClient> MandateCache, bool mergedPayment, bool preMerge, out List<DirectPaymentError> errors)
        {
            var iceland = IcelandFormat(debPaymFormat);
            foreach (var rec in transactions)
            {
                // Rows that are already sent, processed, informational or hidden keep their
                // previous ErrorInfo and hasErr untouched.
                if (rec._PaymentStatus == PaymentStatusLevel.FileSent || rec._PaymentStatus == PaymentStatusLevel.Processed || rec._PaymentStatus == PaymentStatusLevel.Information || rec.invisibleRow)
                    continue;

                // The row is reset to OK first, so hasErr and ErrorInfo reflect only this run.
                // Only the first failing rule below is reported.
                rec.ErrorInfo = Common.VALIDATE_OK;
                string message = null;
                // A row with no currency falls back to the company currency, so in an ISK company
                // it passes.
                if ((rec.Currency ?? company._CurrencyId) != Currencies.ISK)
                    message = "Only currency ISK is valid for claims";
                else if (rec.PaymentAmount <= 0 || rec.PaymentAmount < iceland._MinAmount)
                    message = string.Format("Amount must be positive and at least {0}", iceland._MinAmount);
                else if (rec._PaymentDate == DateTime.MinValue)
                    message = FieldCannotBeEmpty("PaymentDate");

                // CreatePayments uses this flag to skip the row.
                rec.hasErr = message != null;
                if (message != null)
                    checkErrors.Add(new DirectPaymentError() { Message = message, RowId = rec.PrimaryKeyId });
            }
            errors = checkErrors;
        }

        /// <summary>
        /// One claim per transaction without errors. The claim number (ClearingBank-66-number) uses
        /// the transaction's payment reference, which is set to its row id when it has none.
        /// </summary>
        public List<CreatePaymentsResponse> CreatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> debMandateCache, SQLCache DebtorCache, BankStatementClient bankStatement, DebtorPaymentFormatClient paymentFormat)
        {
            var iceland = IcelandFormat(paymentFormat);
            var claimant = Digits(company._Id);
            var batchNumber = NumberConvert.ToString(NextPaymentFileId);
            var batch = new XElement("ClaimBatch",
                new XAttribute("Bank", BankNumber ?? string.Empty),
                new XAttribute("BankName", BankName ?? string.Empty),
                new XAttribute("Claimant", claimant),
                new XAttribute("BatchNumber", batchNumber));

            foreach (var rec in transactions.Where(s => !s.hasErr && !s.invisibleRow))
            {
                // The row id is written back as the payment reference so that GetReturnFiles can
                // find this transaction from the Reference in the bank's file.
                if (rec._PaymentRefId == 0)
                    rec._PaymentRefId = rec.PrimaryKeyId;
                // If the cache is null or the debtor is missing, PayorId becomes an empty string.
                var debtor = (Debtor)DebtorCache?.Get(rec.Account);
                // Reference 42 becomes "000042". PadLeft never shortens a reference, so references
                // longer than 6 digits keep all their digits.
                var billNumber = NumberConvert.ToString(rec._PaymentRefId).PadLeft(6, '0');
                var claim = new IOBSClaimTableClient()
                {
                    Claimant = claimant,
                    Account = string.Format("{0}-{1}-{2}", Digits(iceland._ClearingBank), CLAIM_LEDGER, billNumber),
                    PayorId = Digits(debtor?._LegalIdent),
                    BatchNumber = batchNumber,
                    Identifier = iceland._IdentificationMark,
                    DueDate = rec._PaymentDate,
                    FinalDueDate = rec._PaymentDate.AddDays(iceland._FinalDueDateDays),
                    CancellationDate = rec._PaymentDate.AddDays(iceland._CancelClaimInterval),
                    Amount = Math.Round(rec.PaymentAmount, 2),
                    Reference = NumberConvert.ToString(rec._PaymentRefId),
                    BillNumber = rec.InvoiceAN ?? billNumber,
                    CustomerNumber = rec.Account
                };
                // The claim object only feeds this element. The child elements are written in this
                // fixed order.
                batch.Add(new XElement("Claim",
                    new XElement("Account", claim.Account),
                    new XElement("Claimant", claim.Claimant),
                    new XElement("PayorId", claim.PayorId),
                    new XElement("Identifier", claim.Identifier),
                    new XElement("DueDate", claim.DueDate.ToString("yyyy-MM-dd")),
                    new XElement("FinalDueDate", claim.FinalDueDate.ToString("yyyy-MM-dd")),
                    new XElement("CancellationDate", claim.CancellationDate.ToString("yyyy-MM-dd")),
                    new XElement("Amount", claim.Amount.ToString("0.00", CultureInfo.InvariantCulture)),
                    new XElement("Reference", claim.Reference),
                    new XElement("BillNumber", claim.BillNumber),
                    new XElement("CustomerNumber", claim.CustomerNumber)));
            }

            // The declaration text is joined to the element's text; the result is a .NET string
            // whose declaration names iso-8859-1, and the bytes are produced by whoever writes it
            // out.
            var output = new XDeclaration("1.0", "iso-8859-1", null) + Environment.NewLine + batch;
            // Batch 12 of Landsbanki gives "Landsbanki_<claimant>_00012", with the extension added
            // separately.
            var fileName = string.Format("{0}_{1}_{2}", BankName, claimant, batchNumber.PadLeft(5, '0'));

            // Exactly one file is returned, even when no transaction passed and the batch has no
            // Claim elements.
            return new List<CreatePaymentsResponse>()
            {
                new CreatePaymentsResponse() { OutputString = output, FileName = fileName, FileExtension = ".xml", Zip = false }
            };
        }

        /// <summary>
        /// Reads the bank's payment file: Payment elements with Reference (the claim's payment
        /// reference), CustomerNumber, BookingDate, TotalAmount, DefaultInterestAmount and the fee
        /// amounts (NoticeChargeAmount, DefaultChargeAmount, OtherDefaultCostAmount). Paid
        /// transactions become PaymentReceived and every payment gives journal lines.
        /// </summary>
        public GetReturnFilesResponse GetReturnFiles(CrudAPI api, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> MandateCache, DebtorPaymentFile returnFile, SQLCache DebtorCache, SQLCache debPaymFormatCache)
        {
            var response = new GetReturnFilesResponse()
            {
                TransactionsUpdated = new List<DebtorTransDirectDebit>(),
                PaymentsReceived = new List<PaymentsReceived>(),
                NewJournalLines = new List<GLDailyJournalLine>(),
                Errors = new List<DirectPaymentError>(),
                insertGLJournal = true
            };

            XDocument doc;
            try
            {
                // If the file cannot be parsed as XML, the error is added to the errors and to the
                // front of the file's status. The call returns Error without updating any
                // transaction or making journal lines.
                doc = XDocument.Load(new MemoryStream(returnFile._Data));
            }
            catch (Exception ex)
            {
                response.Errors.Add(new DirectPaymentError() { Message = ex.Message });
                returnFile._StatusInfo = Common.StatusInfoTruncate($"({Common.GetTimeStamp()}) {ex.Message}\n{returnFile._StatusInfo}");
                response.Result = DirectPaymentResults.Error;
                return response;
            }

            var iceland = IcelandFormat(PaymFormatImport);
            int payments = 0;
            double total = 0;
            foreach (var payment in doc.Descendants("Payment"))
            {
                // A reference of 0 matches no transaction (see paid below); the payment is then
                // posted only by CustomerNumber.
                var reference = (int)NumberConvert.ToInt(Value(payment, "Reference"));
                // BookingDate is preferred and ValueDate is the fallback. A missing or differently
                // formatted date throws from ParseExact, which is outside the try above.
                var date = DateTime.ParseExact(Value(payment, "BookingDate") ?? Value(payment, "ValueDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                var totalAmount = Amount(payment, "TotalAmount");
                var interest = Amount(payment, "DefaultInterestAmount");
                // Each missing fee element counts as 0 through Amount.
                var fees = Amount(payment, "NoticeChargeAmount") + Amount(payment, "DefaultChargeAmount") + Amount(payment, "OtherDefaultCostAmount");
                payments++;
                total += totalAmount;

                // Several transactions can share one reference, and all of them are settled by
                // this single payment.
                var paid = reference == 0 ? new List<DebtorTransDirectDebit>() : transactions.Where(s => s._PaymentRefId == reference).ToList();
                string settlements = null;
                foreach (var trans in paid)
                {
                    // Matched row ids are joined with ';', so rows 101 and 102 give "101;102".
                    settlements = settlements == null ? NumberConvert.ToString(trans.PrimaryKeyId) : settlements + ";" + NumberConvert.ToString(trans.PrimaryKeyId);
                    trans._StatusInfo = Common.StatusInfoTruncate($"({Common.GetTimeStamp()}) Krafa greidd (Filnavn: {returnFile._Filename})\n{trans._StatusInfo}");
                    // A matched transaction is marked received whatever amount was paid.
                    trans._PaymentStatus = PaymentStatusLevel.PaymentReceived;
                    response.TransactionsUpdated.Add(trans);
                }

                // Without a match, the debtor account comes from the file's CustomerNumber, so
                // unmatched payments are still posted.
                var account = paid.Count > 0 ? paid[0].Account : Value(payment, "CustomerNumber");
                var text = $"{iceland._Name} {Value(payment, "Reference")}";
                // An invoice is set only when exactly one transaction matched.
                var capital = new GLDailyJournalLineClient() { _Date = date, _Text = text, _AccountType = (byte)GLJournalAccountType.Debtor, _Account = account, _OffsetAccount = iceland._BankAccount, _Invoice = paid.Count == 1 ? paid[0].InvoiceAN : null };
                if (settlements != null)
                {
                    capital._SettleValue = SettleValueType.RowId;
                    capital._Settlements = settlements;
                }
                // For TotalAmount 10,000 with interest 150 and fees 350, the capital line is
                // -9,500 and the interest and fee lines are -150 and -350. All three lines offset
                // the bank account, so together they total -10,000.
                capital.Amount = -Math.Round(totalAmount - interest - fees, 2);
                response.NewJournalLines.Add(capital);
                // The interest and fee lines are added only when nonzero. They leave the account
                // type unset, unlike the debtor line.
                if (interest != 0)
                    response.NewJournalLines.Add(new GLDailyJournalLineClient() { _Date = date, _Text = text, _Account = iceland._RecievedDefaultInterestAccount, _OffsetAccount = iceland._BankAccount, Amount = -interest });
                if (fees != 0)
                    response.NewJournalLines.Add(new GLDailyJournalLineClient() { _Date = date, _Text = text, _Account = iceland._ClaimFeeAccount, _OffsetAccount = iceland._BankAccount, Amount = -fees });
            }

            // The count and total include every Payment element, whether or not it matched a
            // transaction.
            returnFile._StatusInfo = Common.StatusInfoTruncate($"({Common.GetTimeStamp()}) {BankName}: {payments} greiðslur, samtals {total.ToString("N2")}\n{returnFile._StatusInfo}");
            response.Result = DirectPaymentResults.Success;
            return response;
        }

        static string Value(XElement element, string name)
        {
            // This returns null when the child element is absent.
            return element.Element(name)?.Value;
        }

        static double Amount(XElement element, string name)
        {
            var value = Value(element, name);
            // An absent element gives 0. A present but non-numeric value throws from double.Parse.
            return value == null ? 0d : double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same rules as the other formats: None, Resend and OnHold from the states that allow it,
        /// and a stop (cancelling the claim) only for a claim that has been sent.
        /// </summary>
        public void ValidateChangeStatus(Company company, DebtorTransDirectDebit record, PaymentStatusLevel changeToStatus, DebtorPaymentFormat paymentFormat, out string errorText)
        {
            // The same shared rules decide, and an empty string means the change is allowed.
            errorText = ChangeStatusRules.Validate(record._PaymentStatus, changeToStatus);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.DirectDebitPayment.SEPA
{
    /// <summary>
    /// SEPA direct debit (ISO 20022 pain.008). The file is built by SEPACreateFile and SEPABuild with
    /// the bank rules of the company's country (BankSpecificSettings). Like the other helpers,
    /// errors collect in instance lists that are never cleared.
    /// </summary>
    public class SEPAPaymentHelper : IDirectPaymentHelper
    {
        List<DirectPaymentError> checkErrors = new List<DirectPaymentError>();

        public string DirectDebitId { get; set; }
        public int NextPaymentFileId { get; set; }
        public int NextPaymentRefId { get; set; }
        public DebtorPaymentFormat PaymFormatImport { get; set; }

        static string FieldCannotBeEmpty(string field)
        {
            return string.Format("{0} ({1})", Torlatec.ClientTools.Localization.lookup("FieldCannotBeEmpty"), Torlatec.ClientTools.Localization.lookup(field));
        }

        /// <summary>
        /// The creditor identifier, the journal and a bank account with a valid IBAN and BIC are
        /// needed before a file can be built.
        /// </summary>
        public void PreValidate(Company company, SQLCache bankAccountCache, SQLCache glJournalCache, DebtorPaymentFormat debtorPaymentFormat, out List<DirectPaymentError> errors)
        {
            errors = new List<DirectPaymentError>();
            if (debtorPaymentFormat._CredDirectDebitId == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("DirectDebitId") });
            if (debtorPaymentFormat._Journal == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("Journal") });

            var bank = debtorPaymentFormat._BankAccount != null ? (BankStatement)bankAccountCache?.Get(debtorPaymentFormat._BankAccount) : null;
            if (bank == null)
                errors.Add(new DirectPaymentError() { Message = FieldCannotBeEmpty("BankAccount") });
            else
            {
                if (!Common.ValidateIBAN(bank._IBAN))
                    errors.Add(new DirectPaymentError() { Message = "Bank account: IBAN number has not a valid format" });
                if (!Common.ValidateBIC(bank._SWIFT))
                    errors.Add(new DirectPaymentError() { Message = Torlatec.ClientTools.Localization.lookup("ErrorSWIFTAddress") });
            }
        }

        /// <summary>
        /// SEPA collects euro only, needs a registered mandate, a positive amount and a bank day
        /// as payment date, and the file must reach the bank CutoffDays bank days before the
        /// payment date at CutoffTime.
        /// </summary>
        public void ValidatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFormat debPaymFormat, SQLTableCache<DebtorPaymentMandateClient> MandateCache, bool mergedPayment, bool preMerge, out List<DirectPaymentError> errors)
        {
            var sepa = new DebtorPaymentFormatClientSEPA();
            StreamingManager.Copy(debPaymFormat, sepa);
            var now = DateTime.Now;
            foreach (var rec in transactions)
            {
                if (rec._PaymentStatus == PaymentStatusLevel.FileSent || rec._PaymentStatus == PaymentStatusLevel.Processed || rec._PaymentStatus == PaymentStatusLevel.Information || rec.invisibleRow)
                    continue;

                rec.ErrorInfo = Common.VALIDATE_OK;
                string message = null;
                var mandate = MandateCache?.Get(rec.Account);
                if ((rec.Currency ?? company._CurrencyId) != Currencies.EUR)
                    message = "Only currency EUR is valid for SEPA direct debit.";
                else if (mergedPayment && rec.MergeDataId == null)
                    message = "Merge of payments has failed";
                else if (mandate == null || mandate._Status != MandateStatus.Registered)
                    message = Torlatec.ClientTools.Localization.lookup("MandateNotRegistered");
                else if (rec.PaymentAmount <= 0)
                    message = "Disbursements are not possible with SEPA direct debit";
                else if (!Common.IsBankDay(company._CountryId, rec._PaymentDate))
                    message = Torlatec.ClientTools.Localization.lookup("PaymentDateNotABankday");
                else
                {
                    var deadline = rec._PaymentDate.Date;
                    for (var days = sepa._CutoffDays; days > 0; days--)
                        deadline = Common.AdjustToNextBankDay(company._CountryId, deadline.AddDays(-1), false);
                    deadline = deadline.Add(sepa.CutoffTime.TimeOfDay);
                    if (now > deadline)
                        message = $"{Torlatec.ClientTools.Localization.lookup("DeadlineHasPassed")} ({deadline.ToString("dd-MM-yyyy HH:mm")})";
                }

                rec.hasErr = message != null;
                if (message != null)
                {
                    checkErrors.Add(new DirectPaymentError() { Message = message, RowId = rec.PrimaryKeyId });
                    if (mergedPayment | preMerge)
                        rec.MergeDataId = Torlatec.ClientTools.Localization.lookup("Excluded");
                }
            }
            errors = checkErrors;
        }

        /// <summary>
        /// One pain.008 file for the transactions. A transaction without a payment reference gets
        /// its row id, which becomes its EndToEndId; when the file cannot be built the references
        /// are put back and no file is returned.
        /// </summary>
        public List<CreatePaymentsResponse> CreatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> debMandateCache, SQLCache DebtorCache, BankStatementClient bankStatement, DebtorPaymentFormatClient paymentFormat)
        {
            var bankSpecific = BankSpecificSettings.BankSpecTypeInstance(paymentFormat, company);
            bankSpecific.company = company;
            bankSpecific.companyCountryId = Common.TorlatecCountryToISO(company._CountryId);
            bankSpecific.bankStatement = bankStatement;
            bankSpecific.numberSeqPaymentFileId = NextPaymentFileId;
            bankSpecific.AllowedCharactersRegEx();
            bankSpecific.ReplaceCharactersRegEx();

            var trans = transactions.Where(s => !s.hasErr && !s.invisibleRow).ToList();
            var oldRefIds = trans.Select(s => s._PaymentRefId).ToArray();
            foreach (var rec in trans)
                if (rec._PaymentRefId == 0)
                    rec._PaymentRefId = rec.PrimaryKeyId;

            var createFile = new SEPACreateFile() { DirectDebitId = DirectDebitId, NextPaymentFileId = NextPaymentFileId, NextPaymentRefId = NextPaymentRefId };
            string outputString;
            createFile.Export(trans, bankSpecific, debMandateCache, DebtorCache, out outputString);
            if (outputString == null)
            {
                for (int i = 0; i < trans.Count; i++)
                    trans[i]._PaymentRefId = oldRefIds[i];
                return new List<CreatePaymentsResponse>();
            }

            var mandate = trans.Count > 0 ? debMandateCache?.Get(trans[0].Account) : null;
            return new List<CreatePaymentsResponse>()
            {
                new CreatePaymentsResponse()
                {
                    OutputString = outputString,
                    FileName = bankSpecific.Filename(mandate != null ? mandate._Scheme : DirectDebitScheme.CORE),
                    FileExtension = ".xml",
                    Zip = false
                }
            };
        }

        /// <summary>
        /// Bank return files are not read for ISO 20022; the file is marked as an error with a note.
        /// </summary>
        public GetReturnFilesResponse GetReturnFiles(CrudAPI api, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> MandateCache, DebtorPaymentFile returnFile, SQLCache DebtorCache, SQLCache debPaymFormatCache)
        {
            var message = "ISO 20022 return files are not imported";
            returnFile._StatusInfo = Common.StatusInfoTruncate($"({Common.GetTimeStamp()}) {message}\n{returnFile._StatusInfo}");
            return new GetReturnFilesResponse()
            {
                Result = DirectPaymentResults.Error,
                Errors = new List<DirectPaymentError>() { new DirectPaymentError() { Message = message } }
            };
        }

        /// <summary>
        /// None, Resend and OnHold as for the other formats; a stop (revocation) only for a payment
        /// that has been sent.
        /// </summary>
        public void ValidateChangeStatus(Company company, DebtorTransDirectDebit record, PaymentStatusLevel changeToStatus, DebtorPaymentFormat paymentFormat, out string errorText)
        {
            errorText = ChangeStatusRules.Validate(record._PaymentStatus, changeToStatus);
        }
    }
}

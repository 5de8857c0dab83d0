/*
 * Checks Betalingsservice mandate rows and writes them as a Nets delivery text. Each Validate
 * method marks rows OK, then adds a MandateError for the first rule a row breaks. Register,
 * Unregister and Change each pass one transaction code to CreateFile, which writes a header, a
 * section start, one record per mandate and two trailers. DirectDebitId must be set before any
 * file is made, because it becomes the creditor number on every record. The debtor group is
 * instance state: set by the format-taking calls and reused by later ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.DirectDebitPayment.NETS.LS;
using static Torlatec.DirectDebitPayment.NETS.LS.LSPaymentHelper;

namespace Torlatec.DirectDebitPayment.NETS.BS
{
    /// <summary>
    /// Mandates for Nets Betalingsservice. Register, Unregister and Change build a 0601 delivery
    /// with one 0117 section of BS042 mandate records, in the column layout of the 603 file that
    /// BetalingsservicePaymentHelper reads back: creditor number (PBS no.) at 5-12, transaction code
    /// at 13-16, debtor group at 20-24, customer number (mandate id) at 25-39, mandate number at
    /// 40-48 and date (ddMMyy) at 49-54; a change carries the new customer number at 55-69.
    /// Like the other mandate helpers, errors collect in instance lists that are never cleared.
    /// </summary>
    public class BetalingsserviceMandate : IMandate
    {
        /// <summary>
        /// The subsystem, delivery type and section codes go into the header and trailer records of
        /// every delivery this class writes.
        /// </summary>
        const string SUBSYSTEM = "BS1";
        const string DELIVERYTYPE_0601 = "0601";
        const string SECTION_0117 = "0117";
        const string DEFAULT_DEBTORGROUP = "00001";

        /// <summary>
        /// All four Validate methods append to checkErrors and return it, while PreValidateMandates
        /// uses preCheckErrors.
        /// </summary>
        List<MandateError> checkErrors = new List<MandateError>();
        List<MandateError> preCheckErrors = new List<MandateError>();
        /// <summary>
        /// This changes only through SetDebtorGroup, and a format with an empty group leaves it as
        /// it is.
        /// </summary>
        string debtorGroup = DEFAULT_DEBTORGROUP;

        public string DirectDebitId { get; set; }

        public void ReadMandates(CrudAPI api)
        {
        }

        public DirectMandateResults PreValidateMandates(Company company, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            // Only the creditor number is checked. Its length counts characters, so "1234567"
            // fails with 7 characters.
            if (DirectDebitId == null)
                preCheckErrors.Add(new MandateError() { Message = "Direct Debit Id is not specified (File formats for methods of payment)" });
            else if (DirectDebitId.Length != 8)
                preCheckErrors.Add(new MandateError() { Message = "Kreditornummer (PBS-aftalenummer) skal være på 8 cifre" });

            errors = preCheckErrors;
            // The result is Error whenever the list holds any entry.
            return errors.Count != 0 ? DirectMandateResults.Error : DirectMandateResults.Success;
        }

        public void ValidateRegister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            SetDebtorGroup(debPaymFormat);
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = Common.VALIDATE_OK;
                // The else-if chain reports only the first rule a row breaks.
                if (rec._Status == MandateStatus.Registered)
                    checkErrors.Add(new MandateError() { Message = string.Format("It's not allowed to register mandates with status '{0}'", rec._Status), RowId = rec.RowId });
                else if (!ValidMandateId(rec.MandateId))
                    checkErrors.Add(new MandateError() { Message = "MandateId must be 1 to 15 digits", RowId = rec.RowId });
                else if (debtorCache?.Get(rec._DCAccount) == null)
                    checkErrors.Add(new MandateError() { Message = "Debtor not found", RowId = rec.RowId });
            }
            errors = checkErrors;
        }

        public void ValidateUnregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            SetDebtorGroup(debPaymFormat);
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = Common.VALIDATE_OK;
                // Only a Registered mandate can be unregistered.
                if (rec._Status != MandateStatus.Registered)
                    checkErrors.Add(new MandateError() { Message = string.Format("It's not allowed to unregister mandates with status '{0}'", rec._Status), RowId = rec.RowId });
            }
            errors = checkErrors;
        }

        public void ValidateChange(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            SetDebtorGroup(debPaymFormat);
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = Common.VALIDATE_OK;
                // The old id is required because CreateFile writes it as the record's customer
                // number for a change.
                if (rec.OldMandateId == null)
                    checkErrors.Add(new MandateError() { Message = "Column 'Old Mandate' has to be filled in", RowId = rec.RowId });
                else if (rec._Status != MandateStatus.Registered && rec._Status != MandateStatus.Change)
                    checkErrors.Add(new MandateError() { Message = string.Format("It's not allowed to change mandates with status '{0}'", rec._Status), RowId = rec.RowId });
                else if (!ValidMandateId(rec.MandateId))
                    checkErrors.Add(new MandateError() { Message = "MandateId must be 1 to 15 digits", RowId = rec.RowId });
            }
            errors = checkErrors;
        }

        public void ValidateActivate(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = Common.VALIDATE_OK;
                // Every status except Registered passes.
                if (rec._Status == MandateStatus.Registered)
                    checkErrors.Add(new MandateError() { Message = string.Format("It's not allowed to activate mandates with status '{0}'", rec._Status), RowId = rec.RowId });
            }
            errors = checkErrors;
        }

        public void Register(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, out string outputString)
        {
            outputString = CreateFile(company, debtorMandates, TransactionCodes.RegistrationOfMandate);
        }

        public void Unregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, CancellationReason cancellationReason, out string outputString)
        {
            SetDebtorGroup(debPaymFormat);
            // UnknownCustomerNumber gets its own code, and every other reason uses the
            // cessation-of-relationship code.
            var code = cancellationReason == CancellationReason.UnknownCustomerNumber ? TransactionCodes.CancellationOfMandate_DueToUnknownCustomerNumber
                                                                                     : TransactionCodes.CancellationOfMandate_DueToCessationOfCustomerRelationship;
            outputString = CreateFile(company, debtorMandates, code);
        }

        public void Change(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out string outputString)
        {
            SetDebtorGroup(debPaymFormat);
            outputString = CreateFile(company, debtorMandates, TransactionCodes.ChangeOfCustomerNumber);
        }

        static bool ValidMandateId(string mandateId)
        {
            return mandateId != null && Regex.IsMatch(mandateId, "^[0-9]{1,15}$");
        }

        /// <summary>
        /// The debtor group of the Nets format; Register gets no format and keeps the group of an
        /// earlier call, else 00001.
        /// </summary>
        void SetDebtorGroup(DebtorPaymentFormat debPaymFormat)
        {
            if (debPaymFormat == null)
                return;
            var nets = new DebtorPaymentFormatClientNets();
            StreamingManager.Copy(debPaymFormat, nets);
            if (!string.IsNullOrEmpty(nets._DebtorGroup))
                debtorGroup = nets._DebtorGroup;
        }

        string CreateFile(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, TransactionCodes transactionCode)
        {
            // processStringNum and processStringAlpha come from LSPaymentHelper through the static
            // using; the number is the field width.
            var creditorNo = processStringNum(8, DirectDebitId);
            var dataSupplier = processStringNum(8, company._Id != null ? Common.GetCprOrCvrNumber(company._Id) : null);
            // One date is used for the header and for the date column of every record.
            var today = DateTime.Now.ToString("ddMMyy");
            var code = processStringNum(4, NumberConvert.ToString((int)transactionCode));
            var sb = new StringBuilder();
            // The header's delivery identifier is the current month, day and time to the second.
            LSFiles.Line(sb, "BS002", dataSupplier, SUBSYSTEM, DELIVERYTYPE_0601, processStringNum(10, DateTime.Now.ToString("MMddHHmmss")), processStringAlpha(19, null), today);
            LSFiles.Line(sb, "BS012", creditorNo, SECTION_0117);
            int count = 0;
            foreach (var rec in debtorMandates)
            {
                // Null entries are skipped and take no sequence number.
                if (rec == null)
                    continue;
                // A change carries the old id as the customer number and the new MandateId as the
                // trailing field. Other codes use MandateId and an empty tail.
                var customerNo = transactionCode == TransactionCodes.ChangeOfCustomerNumber ? rec.OldMandateId : rec.MandateId;
                // The sequence number is incremented before use, so the first record is 001.
                LSFiles.Line(sb, "BS042", creditorNo, code, processStringNum(3, NumberConvert.ToString(++count)), processStringNum(5, debtorGroup), processStringNum(15, customerNo),
                     processStringNum(9, rec._AgreementId), today, transactionCode == TransactionCodes.ChangeOfCustomerNumber ? processStringNum(15, rec.MandateId) : string.Empty);
            }
            // Both trailers carry the number of BS042 records written, and with a single section
            // the two counts are equal.
            LSFiles.Line(sb, "BS092", creditorNo, SECTION_0117, processStringAlpha(14, null), processStringNum(11, NumberConvert.ToString(count)));
            LSFiles.Line(sb, "BS992", dataSupplier, SUBSYSTEM, DELIVERYTYPE_0601, processStringAlpha(11, null), processStringNum(11, NumberConvert.ToString(count)));
            return sb.ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Web;

using Torlatec.Common;
using Torlatec.API.DebtorCreditor;
using Torlatec.DataModel;
using Torlatec.API.GeneralLedger;
using Torlatec.API.System;
using Torlatec.Common.Utility;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    /// <summary>
    /// Validation state lives on the instance. err is reset for each mandate, but checkErrors and
    /// preCheckErrors are never cleared, so every call on the same instance appends to the same
    /// lists.
    /// </summary>
    class LSMandate : IMandate
    {
        /// <summary>
        /// Set by any check that fails for the current mandate. Later checks for that mandate test
        /// it and are skipped, so each mandate gets at most one error.
        /// </summary>
        bool err = false;
        /// <summary>
        /// Every Validate method hands back this same list object through its errors out parameter,
        /// not a copy.
        /// </summary>
        List<MandateError> checkErrors = new List<MandateError>();
        List<MandateError> preCheckErrors = new List<MandateError>();
        /// <summary>
        /// Copied into LSFiles by Register, Unregister and Change. PreValidateMandates reports an
        /// error while it is null.
        /// </summary>
        string directDebitId;
        /// <summary>
        /// Holds the debtor of the mandate being checked. ValidateDebtorCVR and ValidateDebtorBank
        /// read it, so it must be set before they run.
        /// </summary>
        Debtor debtor;

        public string DirectDebitId
        {
            get { return directDebitId; }
            set { directDebitId = value; }
        }
        #region ValidateActions
        /// <summary>
        /// Validate MANDATES for Direct debit registration
        /// </summary>
        /// <param name="company">Company from which the Mandate is fetched from </param>
        /// <param name="debtorMandates">Mandates for a specific debtor from mandates list</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="debPaymFormat">DebtorPaymentFormat from which intermediate payers is set </param>
        /// <param name="errors">Errors that occur during validation are stored here</param>
        public void ValidateRegister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                // Each mandate starts as "Ok". Failures are reported as MandateError entries tied
                // to RowId.
                rec.ErrorInfo = "Ok";
                err = false;

                // The limit is 15 characters. A 16-character id is rejected and the debtor checks
                // below are skipped.
                if (rec.MandateId.Length > 15)
                {
                    checkErrors.Add(new MandateError() { Message = "MandateId may not exceed 15 characters", RowId = rec.RowId });
                    err = true;
                }

                // Must run before ValidateDebtorCVR and ValidateDebtorBank, which read this field
                // and not the record.
                debtor = (Debtor)debtorCache.Get(rec._DCAccount);

                // This checks the CVR number first. If it is missing, the bank check is skipped,
                // so a debtor lacking both gets only the CVR error.
                ValidateDebtorCVR(rec);
                if (!err)
                    ValidateDebtorBank(rec);
            }
            errors = checkErrors;
        }

        /// <summary>
        /// Validate MANDATES for Direct debit unregister 
        /// </summary>
        /// <param name="company">Company from which the Mandate is fetched from </param>
        /// <param name="debtorMandates">Mandates for a specific debtor from mandates list</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="debPaymFormat">DebtorPaymentFormat from which intermediate payers is set </param>
        /// <param name="errors">Errors that occur during validation are stored here</param>
        public void ValidateUnregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = "Ok";
                err = false;
                // Only ErrorInfo, err and debtor are reset here. This method adds no errors, so
                // the returned list holds only what earlier calls added.
                debtor = (Debtor)debtorCache.Get(rec._DCAccount);
            }
            errors = checkErrors;
        }


        /// <summary>
        /// Validate MANDATES for Direct debit activate 
        /// </summary>
        /// <param name="company">Company from which the Mandate is fetched from </param>
        /// <param name="debtorMandates">Mandates for a specific debtor from mandates list</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="debPaymFormat">DebtorPaymentFormat from which intermediate payers is set </param>
        /// <param name="errors">Errors that occur during validation are stored here</param>
        public void ValidateActivate(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = "Ok";
                err = false;

                // Only mandates that are already Registered are refused. Every other status passes
                // this check.
                if (!err && rec._Status == MandateStatus.Registered)
                {
                    checkErrors.Add(new MandateError() { Message = string.Format("It's not allowed to activate mandates with status '{0}'", rec._Status), RowId = rec.RowId });
                    err = true;
                }

                if (!err && rec.MandateId.Length > 15)
                {
                    checkErrors.Add(new MandateError() { Message = "MandateId may not exceed 15 characters", RowId = rec.RowId });
                    err = true;
                }
            }
            errors = checkErrors;
        }
        /// <summary>
        /// Validate MANDATES for Direct debit change 
        /// </summary>
        /// <param name="company">Company from which the Mandate is fetched from </param>
        /// <param name="debtorMandates">Mandates for a specific debtor from mandates list</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="debPaymFormat">DebtorPaymentFormat from which intermediate payers is set </param>
        /// <param name="errors">Errors that occur during validation are stored here</param>
        public void ValidateChange(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = "Ok";
                err = false;

                // Only null counts as missing here. If it is missing, the status and length checks
                // below are skipped.
                if (rec.OldMandateId == null)
                {
                    checkErrors.Add(new MandateError() { Message = "Column 'Old Mandate' has to be filled in", RowId = rec.RowId });
                    err = true;
                }

                // A change is allowed only from None, Registered, Error or Change. Any other
                // status is rejected with its name in the message.
                if (!err && rec._Status != MandateStatus.None && rec._Status != MandateStatus.Registered && rec._Status != MandateStatus.Error && rec._Status != MandateStatus.Change)
                {
                    checkErrors.Add(new MandateError() { Message = string.Format("It's not allowed to change mandates with status '{0}'", rec._Status), RowId = rec.RowId });
                    err = true;
                }

                if (!err && rec.MandateId.Length > 15)
                {
                    checkErrors.Add(new MandateError() { Message = "MandateId may not exceed 15 characters", RowId = rec.RowId });
                    err = true;
                }
            }
            errors = checkErrors;
        }

        /// <summary>
        /// Validate debtor CVR
        /// </summary>
        /// <param name="rec">Individual debtorMandate</param>
        private void ValidateDebtorCVR(DebtorMandateDirectDebit rec)
        {
            // This keeps one error per mandate. An earlier failure, such as an overlong MandateId,
            // suppresses the CVR message.
            if (err)
            {
                return;
            }

            // Only a null _LegalIdent is reported. Its format is not checked.
            if (debtor._LegalIdent == null)
            {
                checkErrors.Add(new MandateError() { Message = "Debtor CVR-number is missing", RowId = rec.RowId });
                err = true;
            }
        }
        /// <summary>
        /// Validate debtor bank
        /// </summary>
        /// <param name="rec">Individual debtorMandate</param>
        private void ValidateDebtorBank(DebtorMandateDirectDebit rec)
        {
            if (err)
            {
                return;
            }
            // A debtor paying by any other method, or with no payment id, is treated as having no
            // bank account.
            if (debtor._PaymentMethod != DebtorPaymentType.BankAccount || debtor._PaymentId == null)
            {
                checkErrors.Add(new MandateError() { Message = "Debtor doesn't have a bank account number", RowId = rec.RowId });
                err = true;
                return;
            }
            if (debtor._PaymentMethod != DebtorPaymentType.BankAccount || debtor._PaymentId == null)
            {
                checkErrors.Add(new MandateError() { Message = "Debtor doesn't have a bank account number", RowId = rec.RowId });
                err = true;
                return;
            }
            // Everything but digits is dropped before the length is counted. For example,
            // "1234-5678901234" becomes 14 digits and passes.
            string paymentid = Regex.Replace(debtor._PaymentId, "[^0-9]", "");
            // The digit count must be from 5 to 14. For example, "12 34" leaves 4 digits and is
            // rejected, and a 15-digit number is also rejected.
            if (paymentid.Length <= 4 || paymentid.Length > 14)
            {
                checkErrors.Add(new MandateError() { Message = "The Debtor bank account number (BBAN) doesn't have a valid format", RowId = rec.RowId });
                err = true;
                return;
            }
        }
        #endregion
        #region prevalidate actions

        /// <summary>
        /// Validates LSOptions for file format
        /// </summary>
        private void PaymentFormatSettings()
        {
            // The Direct Debit Id must be set on the instance before PreValidateMandates is
            // called. Otherwise every later export would carry a null id.
            if (directDebitId == null)
                preCheckErrors.Add(new MandateError() { Message = string.Format("Direct Debit Id is not specified (File formats for methods of payment)", Environment.NewLine) });
            
        }
        /// <summary>
        /// Validates Company and DebtorPaymentFormat
        /// </summary>
        /// <param name="company">Company to validate</param>
        /// <param name="debPaymFormat">DebtorPaymentFormat for setting</param>
        /// <param name="errors">Errors that occur during validation from other sources are stored here</param>
        public DirectMandateResults PreValidateMandates(Company company, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            PaymentFormatSettings();

            // errors is the instance list, so errors from earlier pre-validations on this instance
            // also count toward the result below.
            errors = preCheckErrors;

            // if there are errors is other methods etc: company or debtorpaymentformat, then return Error
            if (errors.Count() != 0)
                return DirectMandateResults.Error;

            return DirectMandateResults.Success;
        }

        #endregion
        #region Register
        /// <summary>
        /// Exports mandate where status is "Registered" (or empty) into string
        /// </summary>
        /// <param name="company">Company from which the Debtor is fetched from </param>
        /// <param name="debtorMandates">Mandates fetched from "Create_Mandate"</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="outputString">Returnes filecontent as string</param>
        public void Register(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, out string outputString)
        {
            LSFiles output = new LSFiles();

            // The id has to be copied across before Export, because LSFiles uses its own
            // DirectDebitId when it builds the file.
            output.DirectDebitId = directDebitId;

            string FileContent = string.Empty;

            // The MandateStatus passed here selects a registration file. Unregister and Change use
            // the same call with their own status.
            output.Export(company, debtorMandates, debtorCache, Torlatec.DataModel.MandateStatus.Register, out FileContent);
            outputString = FileContent.ToString();
        }
        #endregion
        #region Unregister
        /// <summary>
        /// Exports mandates where status is "Unregistered" into string
        /// </summary>
        /// <param name="company">Company from which the Debtor is fetched from </param>
        /// <param name="debtorMandates">Mandates fetched from "Cancel_Mandate" & "End_AGR"</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="outputString">Returnes filecontent as string</param>
        public void Unregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, CancellationReason cancellationReason, out string outputString)
        {
            LSFiles output = new LSFiles();

            output.DirectDebitId = directDebitId;

            string FileContent = string.Empty;

            // Here cancellationReason and debPaymFormat are not passed to Export, so they have no
            // effect on the file content.
            output.Export(company, debtorMandates, debtorCache, Torlatec.DataModel.MandateStatus.Unregister, out FileContent);
            outputString = FileContent.ToString();
        }
        #endregion
        #region Change

        /// <summary>
        /// Exports mandate where status is "Changed" into string
        /// </summary>
        /// <param name="company">Company from which the Debtor is fetched from </param>
        /// <param name="debtorMandates">Mandates fetched from (edited mandates)</param>
        /// <param name="debtorCache">Debtors cached in the shared SQLCache</param>
        /// <param name="debPaymFormat">DebtorPaymentFormat from which intermediate payers is set </param>
        /// <param name="outputString">Returnes filecontent as string</param>
        public void Change(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out string outputString)

        {
            LSFiles output = new LSFiles();

            output.DirectDebitId = directDebitId;

            string FileContent = string.Empty;

            output.Export(company, debtorMandates, debtorCache, Torlatec.DataModel.MandateStatus.Change, out FileContent);
            outputString = FileContent.ToString();
        }
        #endregion
        #region ReadMandates
        public void ReadMandates(CrudAPI api)
        {
        }
        #endregion
    }
}

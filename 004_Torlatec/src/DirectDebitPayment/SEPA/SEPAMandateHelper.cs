/*
 * Checks debtor mandates before SEPA direct-debit processing and collects the problems it finds as
 * MandateError entries. ValidateRegister walks the mandates, marks each record "Ok", loads its
 * debtor into a field and runs ValidateDebtor and then ValidateMandate. These two share that field
 * and an err flag, which lets a later check be skipped once an earlier one has failed.
 * PreValidateMandates separately checks that a direct debit id is set. The error lists are
 * instance fields that are not cleared, so they hold whatever earlier calls on the same instance
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.DirectDebitPayment.SEPA
{
    class SEPAMandateHelper : IMandate
    {
        /// <summary>
        /// checkErrors collects mandate-level errors and is returned by every Validate method;
        /// preCheckErrors holds only the settings errors from PreValidateMandates.
        /// </summary>
        List<MandateError> checkErrors = new List<MandateError>();
        List<MandateError> preCheckErrors = new List<MandateError>();

        /// <summary>
        /// Set when the current mandate fails a check; reset for each mandate by ValidateRegister
        /// and ValidateUnregister.
        /// </summary>
        bool err;
        string directDebitId;

        /// <summary>
        /// Debtor of the mandate currently being checked. ValidateDebtor reads this field instead
        /// of taking the debtor as a parameter, so it must be set first.
        /// </summary>
        DebtorClient debtor;

        public string DirectDebitId { get => directDebitId; set => directDebitId = value; }

        /// <summary>
        /// ErrorInfo is set to "Ok" on every record even when a check then fails; errors are tied
        /// to records only through RowId in the returned list.
        /// </summary>
        public void ValidateRegister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache,
                                     DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = "Ok";
                err = false;

                debtor = (DebtorClient)debtorCache.Get(rec._DCAccount);

                ValidateDebtor(rec);
                ValidateMandate(rec);
            }
            errors = checkErrors;
        }

        /// <summary>
        /// Sets ErrorInfo and loads the debtor for each mandate but runs no check, so it adds no
        /// errors.
        /// </summary>
        public void ValidateUnregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache,
                                       DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            foreach (var rec in debtorMandates)
            {
                rec.ErrorInfo = "Ok";
                err = false;

                debtor = (DebtorClient)debtorCache.Get(rec._DCAccount);
            }
            errors = checkErrors;
        }

        /// <summary>
        /// Returns the shared list without examining the mandates.
        /// </summary>
        public void ValidateChange(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates,
                                   SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            errors = checkErrors;
        }

        public void ValidateActivate(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates,
                                     SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            errors = checkErrors;
        }

        public void ReadMandates(CrudAPI api)
        {
        }

        /// <summary>
        /// The first three checks stop at the first failure, but the IBAN and BIC format checks
        /// both run. A debtor with IBAN selected, both fields filled, and a malformed IBAN and
        /// SWIFT therefore gets two errors.
        /// </summary>
        private void ValidateDebtor(DebtorMandateDirectDebit rec)
        {
            if (err) return;

            if (debtor._PaymentMethod != PaymentTypes.IBAN)
            {
                checkErrors.Add(new MandateError() { Message = $"IBAN must be selected under ‘Account type’ ({Torlatec.ClientTools.Localization.lookup("Debtor")})",
                                                     RowId = rec.RowId });
                err = true;
            }

            if (!err && debtor.BankAccount == null)
            {
                checkErrors.Add(new MandateError() { Message = String.Format(Torlatec.ClientTools.Localization.lookup("MandatoryField"), $"{Torlatec.ClientTools.Localization.lookup("IBAN")} ({Torlatec.ClientTools.Localization.lookup("Debtor")})"),
                                                     RowId = rec.RowId});
                err = true;
            }

            if (!err && debtor.SWIFT == null)
            {
                checkErrors.Add(new MandateError() { Message = String.Format(Torlatec.ClientTools.Localization.lookup("MandatoryField"), $"{Torlatec.ClientTools.Localization.lookup("SWIFT")} ({Torlatec.ClientTools.Localization.lookup("Debtor")})"),
                                                     RowId = rec.RowId});
                err = true;
            }

            if (!err)
            {
                if (!Common.ValidateIBAN(debtor.BankAccount))
                {
                    checkErrors.Add(new MandateError() { Message = $"Debtor: IBAN number has not a valid format", RowId = rec.RowId });
                    err = true;
                }

                if (!Common.ValidateBIC(debtor.SWIFT))
                {
                    checkErrors.Add(new MandateError() { Message = Torlatec.ClientTools.Localization.lookup("ErrorSWIFTAddress"), RowId = rec.RowId });
                    err = true;
                }
            }
        }

        private void ValidateMandate(DebtorMandateDirectDebit rec)
        {
            // Runs only when the debtor checks passed, so a mandate with both a debtor error and
            // no scheme reports only the debtor error.
            if (!err && rec.DirectDebitScheme == DirectDebitScheme.None)
            {
                checkErrors.Add(new MandateError() { Message = String.Format(Torlatec.ClientTools.Localization.lookup("MandatoryField"),
                                                                      $"{Torlatec.ClientTools.Localization.lookup("DirectDebitScheme")} ({Torlatec.ClientTools.Localization.lookup("PaymentFormats")})"),
                                                     RowId = rec.RowId});
                err = true;
            }
        }

        /// <summary>
        /// Returns Error when the settings list holds any entry, including entries added by earlier
        /// calls on this instance.
        /// </summary>
        public DirectMandateResults PreValidateMandates(Company company, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors)
        {
            PaymentFormatSettings();

            errors = preCheckErrors;
            if (errors.Count() != 0)
                return DirectMandateResults.Error;

            return DirectMandateResults.Success;
        }

        private void PaymentFormatSettings()
        {
            // Only null is tested here; the content of the id is not checked.
            if (directDebitId == null)
            {
                preCheckErrors.Add(new MandateError() {
                                       Message = String.Format(Torlatec.ClientTools.Localization.lookup("MandatoryField"),
                                                               $"{Torlatec.ClientTools.Localization.lookup("DirectDebitId")} ({Torlatec.ClientTools.Localization.lookup("PaymentFormats")})")});
            }
        }

        /// <summary>
        /// Register, Unregister and Change produce no file: each sets outputString to null and
        /// returns.
        /// </summary>
        public void Register(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, out string outputString)
        {
            outputString = null;
        }

        public void Unregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat,
                               CancellationReason cancellationReason, out string outputString)
        {
            outputString = null;
        }

        public void Change(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat,
                           out string outputString)
        {
            outputString = null;
        }
    }
}

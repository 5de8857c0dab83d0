/*
 * Contract for direct-debit mandate handling: the Validate methods return problems as out lists of
 * MandateError, PreValidateMandates also returns a DirectMandateResults value, and Register,
 * Unregister and Change hand back their result as an out string. Each mandate method except
 * ReadMandates takes the Company.
 */
using System.Collections.Generic;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.API.System;

namespace Torlatec.DirectDebitPayment
{
    public interface IMandate
    {
        string DirectDebitId { get; set; }

        /// <summary>
        /// Unlike the other members, works through a CrudAPI rather than a Company and returns
        /// nothing.
        /// </summary>
        void ReadMandates(CrudAPI api);

        DirectMandateResults PreValidateMandates(Company company, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors);

        void ValidateRegister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors);

        void ValidateUnregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors);

        void ValidateChange(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors);

        void ValidateActivate(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out List<MandateError> errors);

        /// <summary>
        /// Unlike Unregister and Change, takes no payment format, only company, mandates and debtor
        /// cache.
        /// </summary>
        void Register(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, out string outputString);

        /// <summary>
        /// The reason is a CancellationReason value, which also offers None.
        /// </summary>
        void Unregister(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, CancellationReason cancellationReason, out string outputString);

        void Change(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, DebtorPaymentFormat debPaymFormat, out string outputString);
    }
}

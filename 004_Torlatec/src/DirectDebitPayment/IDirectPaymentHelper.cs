/*
 * Contract for a direct-debit payment handler: its validation methods report problems through an
 * out list of DirectPaymentError or, for a status change, an out error text, while CreatePayments
 * and GetReturnFiles return response objects. Settable properties expose an identifier, next
 * payment file and reference numbers, and an import format.
 */
using System.Collections.Generic;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.API.System;

namespace Torlatec.DirectDebitPayment
{
    public interface IDirectPaymentHelper
    {
        string DirectDebitId { get; set; }
        int NextPaymentFileId { get; set; }
        int NextPaymentRefId { get; set; }

        DebtorPaymentFormat PaymFormatImport { get; set; }

        /// <summary>
        /// Receives company, caches and a format but no transactions, so it can check only setup
        /// data, not individual payments.
        /// </summary>
        void PreValidate(Company company, SQLCache bankAccountCache, SQLCache glJournalCache, DebtorPaymentFormat debtorPaymentFormat, out List<DirectPaymentError> errors);
        /// <summary>
        /// Takes the mandate cache alongside the transactions, plus two flags, mergedPayment and
        /// preMerge, passed through unchanged by this contract.
        /// </summary>
        void ValidatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions, DebtorPaymentFormat debPaymFormat, SQLTableCache<DebtorPaymentMandateClient> MandateCache, bool mergedPayment, bool preMerge, out List<DirectPaymentError> errors);

        List<CreatePaymentsResponse> CreatePayments(Company company, IEnumerable<DebtorTransDirectDebit> transactions,
            SQLTableCache<DebtorPaymentMandateClient> debMandateCache, SQLCache DebtorCache, BankStatementClient bankStatement, DebtorPaymentFormatClient paymentFormat);

        GetReturnFilesResponse GetReturnFiles(CrudAPI api, IEnumerable<DebtorTransDirectDebit> transactions, 
            SQLTableCache<DebtorPaymentMandateClient> MandateCache, DebtorPaymentFile returnFile, SQLCache DebtorCache, SQLCache debPaymFormatCache);

        /// <summary>
        /// Checks one record against a target status level and reports a single problem as text
        /// rather than as a list.
        /// </summary>
        void ValidateChangeStatus(Company company, DebtorTransDirectDebit record, PaymentStatusLevel changeToStatus, DebtorPaymentFormat paymentFormat, out string errorText);
    }
}

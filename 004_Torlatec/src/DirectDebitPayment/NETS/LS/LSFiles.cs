using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using static Torlatec.DirectDebitPayment.NETS.LS.LSPaymentHelper;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    /// <summary>
    /// Builds the Nets Leverandørservice files that are sent: the collection delivery (0601) and the
    /// mandate delivery (40). Every line is 128 characters, fixed width, in the column layout that
    /// LSPaymentHelper and LSAnalyzeFile read back from Nets:
    /// collection delivery: LS002 start, LS012 section start, one LS042 per payment, LS092 section
    /// end, LS992 delivery end; an LS042 holds the creditor number at 5-12, the transaction code at
    /// 13-16, the payment reference at 17-24, the customer number (mandate id) at 25-39, the payment
    /// date (yyMMdd) at 49-54, the amount in øre at 55-68, the debtor's registration number at 69-72,
    /// account number at 73-82 and advice text at 83-127;
    /// mandate delivery: 000 header (delivery type at 36-37, date at 38-43, data supplier at 62-69),
    /// 001 creditor start, one 510 (register), 540 (cancel) or 595 (change) per mandate with the
    /// customer number at 8-22 and date at 23-28, and a 999 trailer with the count at 28-34.
    /// </summary>
    internal class LSFiles
    {
        const int RECORDLENGTH = 128;
        const string SUBSYSTEM = "LS1";
        const string DELIVERYTYPE_0601 = "0601";
        const string DELIVERYTYPE_40 = "40";
        const string SECTION_0112 = "0112";
        const string TRANSACTIONCODE_COLLECTION = "0280";
        const string TRANSACTIONCODE_DISBURSEMENT = "0285";
        const string RECORDTYPE_REGISTER = "510";
        const string RECORDTYPE_CANCEL = "540";
        const string RECORDTYPE_CHANGE = "595";

        public string DirectDebitId { get; set; }

        /// <summary>
        /// Collection delivery. Rows with a real merge id (not "-") are sent as one payment with the
        /// summed amount; rows with errors or without a mandate are left out. Each sent row gets a
        /// payment reference (its own row id, or the first row's id in a merged payment), which is
        /// how the caller knows it was sent.
        /// </summary>
        public void Export(Company company, IEnumerable<DebtorTransDirectDebit> transactions, SQLTableCache<DebtorPaymentMandateClient> mandateCache, SQLCache debtorCache, out string outputString)
        {
            var records = new List<LSFieldsOUT>();
            var sendable = transactions.Where(s => !s.hasErr && !s.invisibleRow);
            foreach (var group in sendable.GroupBy(s => s.MergeDataId == null || s.MergeDataId == Common.MERGEID_SINGLEPAYMENT ? "#" + s.PrimaryKeyId : s.MergeDataId))
            {
                var rec = group.First();
                var mandate = mandateCache?.Get(rec.Account);
                if (mandate == null)
                    continue;

                var debtor = (Debtor)debtorCache?.Get(rec.Account);
                var bban = Common.DebtorBBAN(debtor?._PaymentId);
                var amount = Math.Round(group.Sum(s => s.PaymentAmount), 2);
                var refId = rec._PaymentRefId != 0 ? rec._PaymentRefId : rec.PrimaryKeyId;
                foreach (var trans in group)
                    trans._PaymentRefId = refId;

                records.Add(new LSFieldsOUT()
                {
                    TransactionCode = amount < 0 ? TRANSACTIONCODE_DISBURSEMENT : TRANSACTIONCODE_COLLECTION,
                    CustomerNo = mandate.MandateId,
                    PaymentDate = rec._PaymentDate,
                    Amount = Math.Abs(amount),
                    DebtorRegNum = bban.Item1,
                    DebtorAccNumber = bban.Item2,
                    PaymentRefId = refId,
                    AdviceText = Common.ExternalMessage(null, rec, company)
                });
            }

            var creditorNo = processStringNum(8, DirectDebitId);
            var dataSupplier = company._Id != null ? Common.GetCprOrCvrNumber(company._Id) : null;
            var sb = new StringBuilder();
            Line(sb, "LS002", processStringNum(8, dataSupplier), SUBSYSTEM, DELIVERYTYPE_0601, processStringNum(10, DateTime.Now.ToString("MMddHHmmss")), processStringAlpha(19, null), DateTime.Now.ToString("yyMMdd"));
            Line(sb, "LS012", creditorNo, SECTION_0112);
            long total = 0;
            foreach (var r in records)
            {
                var ore = (long)Math.Round(r.Amount * 100d);
                total += ore;
                Line(sb, "LS042", creditorNo, r.TransactionCode, processStringNum(8, NumberConvert.ToString(r.PaymentRefId)), processStringNum(15, r.CustomerNo), processStringNum(9, null),
                     r.PaymentDate.ToString("yyMMdd"), processStringNum(14, NumberConvert.ToString(ore)), processStringNum(4, r.DebtorRegNum), processStringNum(10, r.DebtorAccNumber), processStringAlpha(45, r.AdviceText));
            }
            Line(sb, "LS092", creditorNo, SECTION_0112, processStringAlpha(14, null), processStringNum(11, NumberConvert.ToString(records.Count)), processStringNum(15, NumberConvert.ToString(total)));
            Line(sb, "LS992", processStringNum(8, dataSupplier), SUBSYSTEM, DELIVERYTYPE_0601, processStringAlpha(11, null), processStringNum(11, NumberConvert.ToString(records.Count)), processStringNum(15, NumberConvert.ToString(total)));
            outputString = sb.ToString();
        }

        /// <summary>
        /// Mandate delivery for register, unregister or change. A change record carries the old
        /// customer number after the new one. Mandates without a debtor in the cache are left out.
        /// </summary>
        public void Export(Company company, IEnumerable<DebtorMandateDirectDebit> debtorMandates, SQLCache debtorCache, MandateStatus mandateStatus, out string outputString)
        {
            string recordType;
            switch (mandateStatus)
            {
                case MandateStatus.Register: recordType = RECORDTYPE_REGISTER; break;
                case MandateStatus.Unregister: recordType = RECORDTYPE_CANCEL; break;
                case MandateStatus.Change: recordType = RECORDTYPE_CHANGE; break;
                default: outputString = string.Empty; return;
            }

            var creditorNo = processStringNum(5, DirectDebitId);
            var dataSupplier = company._Id != null ? Common.GetCprOrCvrNumber(company._Id) : null;
            var today = DateTime.Now.ToString("yyMMdd");
            var sb = new StringBuilder();
            Line(sb, "000", processStringAlpha(33, null), DELIVERYTYPE_40, today, processStringAlpha(1, null), processStringAlpha(4, null), processStringAlpha(13, null), processStringNum(8, dataSupplier));
            Line(sb, "001", creditorNo, processStringAlpha(15, null), processStringNum(13, dataSupplier));
            int count = 0;
            foreach (var rec in debtorMandates)
            {
                if (rec == null)
                    continue;
                var debtor = (Debtor)debtorCache?.Get(rec._DCAccount);
                if (debtor == null)
                    continue;
                var bban = Common.DebtorBBAN(debtor._PaymentId);
                var legalIdent = debtor._LegalIdent != null ? Common.GetCprOrCvrNumber(debtor._LegalIdent) : null;
                Line(sb, recordType, creditorNo, processStringNum(15, rec.MandateId), today, processStringNum(10, legalIdent), processStringNum(4, bban.Item1), processStringNum(10, bban.Item2),
                     recordType == RECORDTYPE_CHANGE ? processStringNum(15, rec.OldMandateId) : string.Empty);
                count++;
            }
            Line(sb, "999", creditorNo, processStringAlpha(20, null), processStringNum(7, NumberConvert.ToString(count)));
            outputString = sb.ToString();
        }

        /// <summary>
        /// Appends one record padded (or cut) to 128 characters and a CRLF.
        /// </summary>
        internal static void Line(StringBuilder sb, params string[] fields)
        {
            int start = sb.Length;
            foreach (var f in fields)
                sb.Append(f);
            var length = sb.Length - start;
            if (length < RECORDLENGTH)
                sb.Append(' ', RECORDLENGTH - length);
            else if (length > RECORDLENGTH)
                sb.Length = start + RECORDLENGTH;
            sb.Append("\r\n");
        }
    }
}

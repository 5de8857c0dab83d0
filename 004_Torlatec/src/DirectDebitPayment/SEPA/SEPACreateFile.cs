/*
 * Builds a SEPA direct-debit collection file from debtor transactions. Export sorts the
 * transactions and turns each one into a DrctDbtTxInf through CreateTrans. Whenever the grouping
 * key changes, it closes the open group into a PmtInf through CreateCreditorInfo, and a final call
 * closes the last group. Once all groups exist, CreateHeader builds the GrpHdr with the overall
 * count and sum, and SEPABuild renders the header and groups into the output string. The open
 * transaction list and the list of groups are instance fields shared by these methods, so each
 * transaction must be added by CreateTrans before the CreateCreditorInfo call that closes its
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using System.Windows;
using static Torlatec.DirectDebitPayment.Common;


namespace Torlatec.DirectDebitPayment.SEPA
{
    class SEPACreateFile
    {
        /// <summary>
        /// Passed through bankSpecific.IdentificationId to form the creditor scheme identification
        /// of every PmtInf, so it must be set before Export is called.
        /// </summary>
        public string DirectDebitId;
        public int NextPaymentFileId;
        public int NextPaymentRefId;

        /// <summary>
        /// Transactions of the group currently being filled; CreateCreditorInfo hands this list to
        /// the new PmtInf and then replaces it with an empty one.
        /// </summary>
        List<DrctDbtTxInf> DrctDbtTxInfList;
        /// <summary>
        /// Closed groups in creation order; Export recreates this list at its start, so a call
        /// carries nothing over from an earlier export.
        /// </summary>
        List<PmtInf> pmtInfos;

        SEPABuild sepaBuild;
        /// <summary>
        /// Built by CreateHeader only after every group is closed, because it needs the total count
        /// and sum.
        /// </summary>
        GrpHdr grpHdr;

        /// <summary>
        /// TORLATEC is not used by the code shown.
        /// </summary>
        protected const string TORLATEC = "TORLATEC";

        /// <summary>
        /// Used both as the proprietary creditor scheme name and as the service level code of every
        /// PmtInf.
        /// </summary>
        public const string SEPA = "SEPA";

        /// <summary>
        /// The result comes back through outputString, which stays null if any step throws, because
        /// the exception is shown in a message box rather than passed on. Debtors and mandates are
        /// read from the caches by account, so every transaction's account must be present in both
        /// caches.
        /// </summary>
        public void Export(IEnumerable<DebtorTransDirectDebit> transactions, BankSpecificSettings bankSpecific, SQLTableCache<DebtorPaymentMandateClient> debMandateCache, SQLCache debtorCache, out string outputString)
        {
            outputString = null;
            // noOfTotalTxs and ctrlSumHdr cover the whole file and are never reset, while noOfTxs
            // and ctrlSum cover only the open group. Example with batch booking: 10 and 20 on one
            // day and 5 on the next give groups of 2 transactions/30 and 1/5, and a header of
            // 3/35.
            int noOfTotalTxs = 0;
            int noOfTxs = 0;
            double ctrlSum = 0;
            double ctrlSumHdr = 0;

            // MinValue and the empty strings mark that no record has been seen yet, so the first
            // record never closes a group.
            DateTime previousDate = DateTime.MinValue;
            string previousAccount = string.Empty;
            string previousCurrency = string.Empty;
            string previousDirDebScheme = string.Empty;

            // Every group gets the recurring sequence type; no other value is assigned in this
            // method.
            var seqType = SequenceType1Code.RCUR;
            var company = bankSpecific.company;

            DrctDbtTxInfList = new List<DrctDbtTxInf>();
            pmtInfos = new List<PmtInf>();

            try
            {
                // Batch booking groups by collection date and scheme; otherwise groups are split at each
                // change of debtor account.
                if (bankSpecific.BatchBooking())
                {
                    // Sorting by date and then by scheme puts each date-and-scheme combination in
                    // one contiguous run, so comparing neighbouring records is enough to find each
                    // group end.
                    foreach (var rec in transactions.OrderBy(x => x.PaymentDate).ThenBy(x => debMandateCache.Get(x.Account)?._Scheme))
                    {
                        noOfTotalTxs++;

                        var debtor = (DebtorClient)debtorCache.Get(rec.Account);
                        var mandate = debMandateCache.Get(debtor.Account);

                        // The date or the scheme has changed, so the open group is closed before
                        // this record is added. Only the date part is compared, so times on the
                        // same day stay in one group.
                        if (previousDate != DateTime.MinValue && (previousDate.Date != rec.PaymentDate.Date || previousDirDebScheme != mandate.DirectDebitScheme.ToString()))
                        {
                            // The scheme taken from the last record of the group is used for the
                            // whole PmtInf; every record in the group has that same scheme.
                            CreateCreditorInfo(bankSpecific.CompanyBIC(), bankSpecific.CompanyIBAN(), bankSpecific.CreditorAddress(), bankSpecific.CreditorCountry(),
                                               bankSpecific.CreditorName(), bankSpecific.IdentificationId(DirectDebitId), SEPA, bankSpecific.CtrlSum(ctrlSum),
                                               bankSpecific.CtrlSumSpecified(), bankSpecific.NbOfTxsSpecified(), previousDate,
                                               seqType, noOfTxs, bankSpecific.BatchBooking(), previousDirDebScheme,
                                               bankSpecific.PaymentInfoId(bankSpecific.numberSeqPaymentFileId, previousDate));
                            // Reset after closing, so the current record starts the count and sum
                            // of the next group.
                            ctrlSum = 0;
                            noOfTxs = 0;
                        }

                        var debPaymFormat = bankSpecific.debPaymFormat;

                        var externalMessage = ExternalMessage(debPaymFormat?._Message, rec, company);
                        string[] Ustrd = bankSpecific.Ustrd(externalMessage).ToArray();

                        // The company currency is used when the transaction has none.
                        var currency = rec.Currency ?? company._CurrencyId;

                        // The payment reference becomes the end-to-end id, and the mandate's
                        // activation date is sent as the date of signature.
                        CreateTrans(bankSpecific.DebtorBIC(debtor), currency.ToString(), bankSpecific.DebtorIBAN(debtor),
                                    bankSpecific.DebtorAddress(debtor), bankSpecific.DebtorCountry(debtor), bankSpecific.DebtorName(debtor),
                                    mandate._ActivationDate, string.Format("{0}", rec.PaymentRefId), (decimal)rec.PaymentAmount,
                                    mandate.MandateId, Ustrd);
                        noOfTxs++;

                        // The close-group calls read these values, so they must describe the last
                        // record added; that is why they are updated after CreateTrans.
                        previousAccount = rec.Account;
                        previousDate = rec.PaymentDate;
                        previousCurrency = currency.ToString();
                        previousDirDebScheme = mandate.DirectDebitScheme.ToString();

                        ctrlSum += rec.PaymentAmount;
                        ctrlSumHdr += rec.PaymentAmount;
                    }

                    // Closes the last group. With no transactions, nothing is added here, and the
                    // file gets a header with zero transactions and no groups.
                    if (noOfTxs != 0)
                    {
                        CreateCreditorInfo(bankSpecific.CompanyBIC(), bankSpecific.CompanyIBAN(), bankSpecific.CreditorAddress(), bankSpecific.CreditorCountry(),
                                           bankSpecific.CreditorName(), bankSpecific.IdentificationId(DirectDebitId), SEPA, bankSpecific.CtrlSum(ctrlSum),
                                           bankSpecific.CtrlSumSpecified(), bankSpecific.NbOfTxsSpecified(), previousDate,
                                           seqType, noOfTxs, bankSpecific.BatchBooking(), previousDirDebScheme,
                                           bankSpecific.PaymentInfoId(bankSpecific.numberSeqPaymentFileId, previousDate));
                    }
                }
                else // non-batch
                {
                    // The second OrderBy re-sorts the whole sequence by payment date, and because
                    // LINQ ordering is stable, records on the same date stay in account order. A
                    // group ends whenever the account changes, so an account whose payments are
                    // separated by other accounts' payments yields several groups.
                    foreach (var rec in transactions.OrderBy(x => x.Account).OrderBy(x => x.PaymentDate))
                    {
                        noOfTotalTxs++;

                        var debtor = (DebtorClient)debtorCache.Get(rec.Account);
                        var mandate = debMandateCache.Get(debtor.Account);

                        if (previousAccount != string.Empty && previousAccount != rec.Account)
                        {
                            // Here the payment info id is derived from the account rather than the
                            // date, and the group's collection date is the date of its last
                            // record.
                            CreateCreditorInfo(bankSpecific.CompanyBIC(), bankSpecific.CompanyIBAN(), bankSpecific.CreditorAddress(), bankSpecific.CreditorCountry(), 
                                               bankSpecific.CreditorName(), bankSpecific.IdentificationId(DirectDebitId), SEPA, bankSpecific.CtrlSum(ctrlSum), 
                                               bankSpecific.CtrlSumSpecified(), bankSpecific.NbOfTxsSpecified(), previousDate, 
                                               seqType, noOfTxs, bankSpecific.BatchBooking(), previousDirDebScheme, 
                                               bankSpecific.PaymentInfoId(bankSpecific.numberSeqPaymentFileId, previousAccount));
                            ctrlSum = 0;
                            noOfTxs = 0;
                        }

                        var debPaymFormat = bankSpecific.debPaymFormat;

                        var externalMessage = ExternalMessage(debPaymFormat?._Message, rec, company);
                        string[] Ustrd = bankSpecific.Ustrd(externalMessage).ToArray();

                        var currency = rec.Currency ?? company._CurrencyId;

                        CreateTrans(bankSpecific.DebtorBIC(debtor), currency.ToString(), bankSpecific.DebtorIBAN(debtor),
                                    bankSpecific.DebtorAddress(debtor), bankSpecific.DebtorCountry(debtor), bankSpecific.DebtorName(debtor),
                                    mandate._ActivationDate, string.Format("{0}", rec.PaymentRefId), (decimal)rec.PaymentAmount,
                                    mandate.MandateId, Ustrd);
                        noOfTxs++;

                        previousAccount = rec.Account;
                        previousDate = rec.PaymentDate;
                        previousCurrency = currency.ToString();
                        previousDirDebScheme = mandate.DirectDebitScheme.ToString();

                        ctrlSum += rec.PaymentAmount;
                        ctrlSumHdr += rec.PaymentAmount;
                    }

                    if (noOfTxs != 0)
                    {
                        CreateCreditorInfo(bankSpecific.CompanyBIC(), bankSpecific.CompanyIBAN(), bankSpecific.CreditorAddress(), bankSpecific.CreditorCountry(),
                                           bankSpecific.CreditorName(), bankSpecific.IdentificationId(DirectDebitId), SEPA, bankSpecific.CtrlSum(ctrlSum),
                                           bankSpecific.CtrlSumSpecified(), bankSpecific.NbOfTxsSpecified(), previousDate,
                                           seqType, noOfTxs, bankSpecific.BatchBooking(), previousDirDebScheme,
                                           bankSpecific.PaymentInfoId(bankSpecific.numberSeqPaymentFileId, previousAccount));
                    }
                }

                // The header is built last because it needs the count and sum of all groups; its
                // creation time is the local time of the export.
                CreateHeader(bankSpecific.CompanyAddress(), DateTime.Now, bankSpecific.CtrlSumHeader(ctrlSumHdr), bankSpecific.CtrlSumHeaderSpecified(),
                             bankSpecific.CompanyCountry(), bankSpecific.MessageId(), string.Format("{0}", noOfTotalTxs), bankSpecific.CompanyName(),
                             bankSpecific.Identification(), bankSpecific.SchemeNameCd());

                // The header and groups are handed to SEPABuild together with the bank's encoding,
                // and GenerateFile produces the text returned to the caller.
                sepaBuild = new SEPABuild(grpHdr, pmtInfos, bankSpecific.EncodingFormat());
                outputString = sepaBuild.GenerateFile();
            }
            catch (Exception e)
            {
                // After this message the method returns normally with outputString still null, so
                // callers must check for null.
                MessageBox.Show(e.Message, Torlatec.ClientTools.Localization.lookup("Error"), MessageBoxButton.OK);
            }
        }

        void CreateHeader(string[] AdrLine, DateTime CreDtTm, decimal ctrlSum, bool ctrlSumSpecified, string Ctry, string MsgId, string NbOfTxs, string Nm,
                          string othrId, string schmeNmCd)
        {
            // Each call replaces any previous header.
            grpHdr = new GrpHdr();

            grpHdr.AdrLine = AdrLine;
            grpHdr.CreDtTm = CreDtTm;
            grpHdr.CtrlSum = ctrlSum;
            grpHdr.CtrlSumSpecified = ctrlSumSpecified;
            grpHdr.Ctry = Ctry;
            grpHdr.MsgId = MsgId;
            grpHdr.NbOfTxs = NbOfTxs;
            grpHdr.Nm = Nm;
            grpHdr.OthrId = othrId;
            grpHdr.SchmeNmCd = schmeNmCd;
        }

        void CreateCreditorInfo(string CdtrAgtBIC, string CdtrAcctIBAN, string[] CdtrAdrLine, string CdtrCtry, string CdtrNm, string CdtrSchmeId, string CdtrSchmeIdPrtry,
                                decimal ctrlSum, bool ctrlSumSpecified, bool nbOfTxsSpecified, DateTime ReqdColltnDt, SequenceType1Code _SequenceType1Code,
                                int NbOfTxs, bool batch, string CoreB2b, string pmtInfId)
        {
            // The payment method is always DD and the service level is always SEPA. The batch flag
            // sets both BtchBookg and its Specified flag, and the scheme text from Export is
            // stored as the local instrument code.
            var pmtInf = new PmtInf();

            pmtInf.CdtrAgtBIC = CdtrAgtBIC;
            pmtInf.CdtrAcctIBAN = CdtrAcctIBAN;
            pmtInf.CdtrAdrLine = CdtrAdrLine;
            pmtInf.CdtrCtry = CdtrCtry;
            pmtInf.CdtrNm = CdtrNm;
            pmtInf.CdtrSchmeId = CdtrSchmeId;
            pmtInf.CdtrSchmeIdPrtry = CdtrSchmeIdPrtry;
            pmtInf.BtchBookg = batch;
            pmtInf.BtchBookgSpecified = batch;
            pmtInf.NbOfTxs = NbOfTxs;
            pmtInf.CtrlSum = ctrlSum;
            pmtInf.CtrlSumSpecified = ctrlSumSpecified;
            pmtInf.NbOfTxsSpecified = nbOfTxsSpecified;
            pmtInf.LclInstrmCD = CoreB2b;
            pmtInf.PmtInfId = pmtInfId;
            pmtInf.PmtMtd = PaymentMethod2Code.DD;
            pmtInf.ReqdColltnDt = ReqdColltnDt;
            pmtInf.SeqTp = _SequenceType1Code;
            pmtInf.SvcLvlCD = SEPA;
            // The open list is attached as it is, so it must be replaced right after this;
            // otherwise later transactions would also land in this group.
            pmtInf.DrctDbtTxInfList = DrctDbtTxInfList;

            pmtInfos.Add(pmtInf);

            //Here we create a new list for the next payment
            DrctDbtTxInfList = new List<DrctDbtTxInf>();
        }

        /// <summary>
        /// Appends one transaction to the open group, where it stays until the next
        /// CreateCreditorInfo call closes the group.
        /// </summary>
        void CreateTrans(string bic, string ccy, string DbtrAcctIBAN, string[] DbtrAdrLine, string DbtrCtry, string DbtrNm,
                         DateTime DtOfSgntr, string EndToEndId, decimal InstdAmt, string MndtId, string[] ustrd)
        {
            var subDirectDebit = new DrctDbtTxInf();

            subDirectDebit.BIC = bic;
            subDirectDebit.Ccy = ccy;
            subDirectDebit.DbtrAcctIBAN = DbtrAcctIBAN;
            subDirectDebit.DbtrAdrLine = DbtrAdrLine;
            subDirectDebit.DbtrCtry = DbtrCtry;
            subDirectDebit.DbtrNm = DbtrNm;
            subDirectDebit.DtOfSgntr = DtOfSgntr;
            subDirectDebit.EndToEndId = EndToEndId;
            subDirectDebit.InstdAmt = InstdAmt;
            subDirectDebit.MndtId = MndtId;
            subDirectDebit.Ustrd = ustrd;

            DrctDbtTxInfList.Add(subDirectDebit);
        }
    }
}

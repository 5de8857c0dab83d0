/*
 * Serializes bank statement operations into a writer from InitCall and sends them, each operation
 * identified by its own fixed Guid. Settlement runs in two directions. GuidSettleMany carries bank
 * lines, each with its GL transactions. GuidSettleMany2 carries GL transactions, each with its
 * bank lines. Both directions delta-encode consecutive GLTrans records with a nine-bit mask, so
 * that only changed fields are written. Both also check that the amounts agree within the bank's
 * allowed difference before sending. When a check fails, the writer is released and an error task
 * is returned, or an exception is thrown, instead of making the call. The read calls complete a
 * TaskCompletionSource with null and set _LastError to ApiError if the call faults.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.GeneralLedger
{
    public class BankStatementAPI : BaseAPI
    {
        public BankStatementAPI(BaseAPI api) : base(api) { }

        public BankStatementAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }

        /// <summary>
        /// Each static Guid names one server operation and is passed to InitCall.
        /// </summary>
        static readonly Guid GuidRemoveJournal = new Guid("7DECC0CA-3F59-4A1D-936D-88E21CB96D3D");
        public Task<ErrorCodes> RemoveJournalBank(IList<BankRemoveJournal> journalRowPair)
        {
            var CW = InitCall(GuidRemoveJournal);
            // The list is length-prefixed. Each entry carries the journal id, the journal row id,
            // and then the bank line key of bank id, date and line number.
            CW.writeNum(journalRowPair.Count);
            for (int i = 0; i < journalRowPair.Count; i++)
            {
                var rec = journalRowPair[i];
                CW.writeNum(rec.JournalId);
                CW.writeNum(rec.JourRowId);
                var bs = rec.BankLine;
                CW.writeNum(bs.BankId);
                Streaming.writeSmallDate(bs._Date, CW);
                CW.writeNum(bs.LineNumber);
            }
            return CallErrorCode(CW);
        }
        public class BankRemoveJournal
        {
            public BankStatementLine BankLine;
            public int JournalId;
            public int JourRowId;
        }

        static readonly Guid GuidSettleMany = new Guid("00F267B1-5ABF-435C-9EDD-936EF06A92F0");

        public class BankSettle
        {
            public BankStatementLine BankLine;
            public IEnumerable<GLTrans> TransLines;
        }

        /// <summary>
        /// Each settlement is appended as one bank line block, and a zero byte after the last block
        /// ends the request.
        /// </summary>
        public Task<ErrorCodes> Settle(BankStatement Bank, IEnumerable<BankSettle> Settlements)
        {
            var CW = InitCall(GuidSettleMany);
            // Holds a running difference: transaction sums are added and bank line amounts
            // subtracted, in cents.
            long TransLinesSum = 0;
            var translineslist = new List<IEnumerable<GLTrans>>();
            foreach (var rec in Settlements)
            {
                var sum = Settle(Bank, rec.BankLine, rec.TransLines, CW);
                // long.MaxValue is the private Settle's signal that the writer's size check
                // failed, and it is reported as InvalidAccountType.
                if (sum == long.MaxValue)
                {
                    CW.Release();
                    return RetErr(ErrorCodes.InvalidAccountType);
                }
                if (rec.TransLines != null)
                {
                    // A transaction sequence shared by several bank lines is added only once,
                    // matched by reference, while each bank line amount is still subtracted. For
                    // example, bank lines of 6000 and 4000 cents sharing one list of 10000 give
                    // 10000 - 6000 - 4000 = 0. Bank lines with null TransLines take no part in the
                    // balance.
                    if (!translineslist.Any(r => ReferenceEquals(r, rec.TransLines)))
                    {
                        translineslist.Add(rec.TransLines);
                        TransLinesSum += sum;
                    }
                    TransLinesSum -= rec.BankLine._AmountCent;
                }
            }
            // _AllowedDifInMatch is in whole currency units, so it is scaled by 100 to compare
            // with cents. For example, 0.05 allows a difference of up to 5 cents.
            if (Math.Abs(TransLinesSum) > Bank._AllowedDifInMatch * 100d)
            {
                CW.Release();
                return RetErr(ErrorCodes.SettlementDoesntMatch);
            }
            CW.writeByte0(); /* no more banklines */
            return CallErrorCode(CW);
        }
        /// <summary>
        /// Writes the bank line key and then its transactions, and returns the sum of the
        /// transaction amounts that were written.
        /// </summary>
        private long Settle(BankStatement Bank, BankStatementLine BankLine, IEnumerable<GLTrans> settle, CustomWriter w)
        {
            CheckCompany(BankLine);
            w.writeNum(BankLine.BankId);
            Streaming.writeSmallDate(BankLine._Date, w);
            w.writeNum(BankLine.LineNumber);
            long transSum = 0;
            if (settle != null)
            {
                // When the bank's currency differs from the company's, the currency amounts are
                // summed and sent instead of the company amounts.
                bool useAmountInCurrency = !CompanyEntity.SameCurrency(Bank._Currency);
                GLTrans Last = null;
                foreach (var t in settle)
                {
                    CheckCompany(t);
                    var Amount = useAmountInCurrency ? t._AmountCurCent : t._AmountCent;
                    transSum += Amount;
                    // The size check runs before each transaction is written, and a failure aborts
                    // with the long.MaxValue signal.
                    if (!w.TestSecureSize())
                        return long.MaxValue;
                    int l;
                    // The mask bits are 1 date, 2 voucher, 4 posted journal, 8 document ref, 16
                    // invoice, 32 transaction type, 64 account, 128 DC account and 256 journal id.
                    // The first line gets 0x1ff, all nine bits. If a line differs from the
                    // previous one only in voucher, l is 2 and only the voucher is written among
                    // the optional fields.
                    if (Last != null)
                    {
                        l = 0;
                        if (Last._Date != t._Date)
                            l |= 1;
                        if (Last._Voucher != t._Voucher)
                            l |= 2;
                        if (Last._JournalPostedId != t._JournalPostedId)
                            l |= 4;
                        if (Last._DocumentRef != t._DocumentRef)
                            l |= 8;
                        if (Last._Invoice != t._Invoice)
                            l |= 16;
                        if (Last._TransType != t._TransType)
                            l |= 32;
                        if (Last._Account != t._Account)
                            l |= 64;
                        if (Last._DCAccount != t._DCAccount)
                            l |= 128;
                        if (Last.JournalId != t.JournalId)
                            l |= 256;
                    }
                    else
                        l = 0x1ff;
                    // A byte of 1 precedes each transaction, and the zero byte written after the
                    // loop ends the list.
                    w.writeByte((byte)1); /* continue gltrans */
                    w.writeNum(l);
                    Last = t;
                    if ((l & 1) != 0)
                        Streaming.writeSmallDate(t._Date, w);
                    if ((l & 2) != 0)
                        w.writeNum(t._Voucher);
                    if ((l & 4) != 0)
                        w.writeNum(t._JournalPostedId);
                    if ((l & 8) != 0)
                        w.writeNum(t._DocumentRef);
                    if ((l & 16) != 0)
                        w.writeNum(t._Invoice);

                    // The amount and the voucher line are written for every transaction whatever
                    // the mask. The field order is fixed and must match what the receiver reads.
                    w.writeNum(Amount);
                    if ((l & 32) != 0)
                        w.write(t._TransType);
                    if ((l & 64) != 0)
                        w.write(t._Account);
                    w.writeNum(t._VoucherLine);
                    if ((l & 128) != 0)
                    {
                        // Bit 128 writes the DC type together with the DC account.
                        w.write((byte)t._DCType);
                        w.write(t._DCAccount);
                    }
                    if ((l & 256) != 0)
                    {
                        w.writeNum(t.JournalId);
                        // The journal row id follows only when the journal id is non-zero.
                        if (t.JournalId != 0)
                            w.writeNum(t.JourRowId);
                    }
                }
            }
            w.writeByte0(); /* no more lines */
            return transSum;
        }
        /// <summary>
        /// This is the single bank line variant of the GuidSettleMany call. A null settle sends the
        /// bank line with no transactions and skips the amount check.
        /// </summary>
        public Task<ErrorCodes> Settle(BankStatement Bank, BankStatementLine BankLine, IEnumerable<GLTrans> settle)
        {
            var CW = InitCall(GuidSettleMany);
            var sum = Settle(Bank, BankLine, settle, CW);
            if (sum == long.MaxValue)
            {
                CW.Release();
                return RetErr(ErrorCodes.InvalidAccountType);
            }
            // The transaction sum is compared directly with this bank line's amount, using the
            // same cents tolerance as above.
            if (settle != null && Math.Abs(sum - BankLine._AmountCent) > Bank._AllowedDifInMatch * 100d)
            {
                CW.Release();
                return RetErr(ErrorCodes.SettlementDoesntMatch);
            }
            CW.writeByte0(); /* no more banklines */
            return CallErrorCode(CW);
        }

        static readonly Guid GuidSettleMany2 = new Guid("1FF267B1-5ABF-435C-9EDD-936EF06A920F");
        public class TransSettle
        {
            public GLTrans TransLine;
            public IEnumerable<BankStatementLine> BankLines;
        }
        /// <summary>
        /// Last carries across records, so each transaction's mask is a delta against the previous
        /// record in the request.
        /// </summary>
        public Task<ErrorCodes> Settle(BankStatement Bank, IEnumerable<TransSettle> Settlements)
        {
            var CW = InitCall(GuidSettleMany2);
            GLTrans Last = null;
            foreach (var rec in Settlements)
            {
                // A false result means the writer's size check failed.
                if (Settle(Bank, rec.TransLine, Last, rec.BankLines, CW))
                {
                    Last = rec.TransLine;
                    continue;
                }
                CW.Release();
                return RetErr(ErrorCodes.InvalidAccountType);
            }
            // Ends the list with mask 0x40 followed by a zero byte. 0x40 is the account bit, which
            // in this format is the first field written after the mask.
            CW.writeNum(0x40); /* marker beyond fields to tell no more banklines */
            CW.writeByte0(); /* no more lines */
            return CallErrorCode(CW);
        }

        /// <summary>
        /// Uses the same mask rules as the bank line format, but there is no leading continue byte.
        /// The field order also differs: the account comes first, and the amount is always
        /// _AmountCent.
        /// </summary>
        bool Settle(BankStatement Bank, GLTrans TransLine, GLTrans Last, IEnumerable<BankStatementLine> settle, StreamingManagerReuse w)
        {
            CheckCompany(TransLine);
            if (!w.TestSecureSize())
                return false;
            int l;
            if (Last != null)
            {
                l = 0;
                if (Last._Date != TransLine._Date)
                    l |= 1;
                if (Last._Voucher != TransLine._Voucher)
                    l |= 2;
                if (Last._JournalPostedId != TransLine._JournalPostedId)
                    l |= 4;
                if (Last._DocumentRef != TransLine._DocumentRef)
                    l |= 8;
                if (Last._Invoice != TransLine._Invoice)
                    l |= 16;
                if (Last._TransType != TransLine._TransType)
                    l |= 32;
                if (Last._Account != TransLine._Account)
                    l |= 64;
                if (Last._DCAccount != TransLine._DCAccount)
                    l |= 128;
                if (Last.JournalId != TransLine.JournalId)
                    l |= 256;
            }
            else
                l = 0x1ff;
            w.writeNum(l);
            if ((l & 64) != 0)
                w.write(TransLine._Account);
            if ((l & 1) != 0)
                Streaming.writeSmallDate(TransLine._Date, w);
            if ((l & 2) != 0)
                w.writeNum(TransLine._Voucher);
            if ((l & 4) != 0)
                w.writeNum(TransLine._JournalPostedId);
            if ((l & 8) != 0)
                w.writeNum(TransLine._DocumentRef);
            if ((l & 16) != 0)
                w.writeNum(TransLine._Invoice);
            // _AmountCent is sent here even when the bank's currency differs. The match check
            // below, however, uses _AmountCurCent in that case.
            w.writeNum(TransLine._AmountCent);
            if ((l & 32) != 0)
                w.write(TransLine._TransType);
            w.writeNum(TransLine._VoucherLine);
            if ((l & 128) != 0)
            {
                w.write((byte)TransLine._DCType);
                w.write(TransLine._DCAccount);
            }
            if ((l & 256) != 0)
            {
                w.writeNum(TransLine.JournalId);
                if (TransLine.JournalId != 0)
                    w.writeNum(TransLine.JourRowId);
            }

            if (settle != null)
            {
                // The remainder starts at the transaction amount, and each bank line amount is
                // subtracted from it.
                var transRemain = CompanyEntity.SameCurrency(Bank._Currency) ? TransLine._AmountCent
                    : TransLine._AmountCurCent;
                foreach (var bs in settle)
                {
                    CheckCompany(bs);
                    transRemain -= bs._AmountCent;
                    if (!w.TestSecureSize())
                        return false;
                    Streaming.writeSmallDate(bs._Date, w);
                    w.writeNum(bs.BankId);
                    w.writeNum(bs.LineNumber);
                }
                // The tolerance is converted to cents as a long, so 0.5 gives 50. Exceeding it
                // throws instead of returning an error task, after releasing the writer. The
                // exception therefore reaches the caller of the public Settle directly.
                if (Math.Abs(transRemain) > Torlatec.Common.Utility.NumberConvert.ToLong(100d * Bank._AllowedDifInMatch))
                {
                    w.Release();
                    throw new TorlatecException("Sum of settlements does not equal the same value");
                }
            }
            // The zero byte ends the bank lines attached to this transaction.
            w.writeByte0(); /* no more bankstatements on this transline */
            return true;
        }

        public Task<ErrorCodes> Settle(BankStatement Bank, GLTrans TransLine, IEnumerable<BankStatementLine> settle)
        {
            var CW = InitCall(GuidSettleMany2);
            // With Last null, the single transaction is written with the full 0x1ff mask.
            Settle(Bank, TransLine, null, settle, CW);
            CW.writeNum(0x40); /* marker beyond fields to tell no more banklines */
            CW.writeByte0(); /* no more lines */
            return CallErrorCode(CW);
        }

        static readonly Guid GuidGetTransactions = new Guid("18D49E96-3A02-4492-09C5-0A82643C40AD");

        /// <summary>
        /// ObjectType is passed through to UnpackCompression, and the result is cast to a
        /// BankStatementLine array.
        /// </summary>
        public Task<BankStatementLine[]> GetTransactions(BankStatementLine ObjectType, BankStatement Bank, DateTime FromDate, DateTime ToDate, bool LookForMatch)
        {
            CheckCompany(Bank);
            var CW = InitCall(GuidGetTransactions);
            CW.writeNum(Bank.RowId);
            Streaming.writeSmallDate(FromDate, CW);
            Streaming.writeSmallDate(ToDate, CW);
            CW.write(LookForMatch);
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside the
            // ContinueWith callback.
            var tcs = new TaskCompletionSource<BankStatementLine[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(CW).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    // On a fault the task completes with null rather than an exception, so callers
                    // must check for null and read _LastError.
                    _LastError = ErrorCodes.ApiError;
                    tcs.TrySetResult(null);
                }
                else
                    tcs.TrySetResult((BankStatementLine[])UnpackCompression(ObjectType, e.Result, null, false));
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        static readonly Guid GuidDeleteLines = new Guid("3D3A1948-73A1-45E4-91A1-9FC5C8E6EEA5");
        public Task<ErrorCodes> DeleteLines(BankStatement Bank, DateTime FromDate, DateTime ToDate, bool OnlyVoided = false)
        {
            CheckCompany(Bank);
            var w = InitCall(GuidDeleteLines);
            w.writeNum(Bank.RowId);
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            // OnlyVoided defaults to false and is sent as a flag after the date range.
            w.write(OnlyVoided);
            return CallErrorCode(w);
        }

        static readonly Guid GuidRemoveSettlements = new Guid("2E03ADF1-6958-4412-A6AF-842067619CA3");

        public Task<ErrorCodes> RemoveSettlements(BankStatement Bank, DateTime FromDate, DateTime ToDate, int JournalPostedId = 0, int Voucher = 0)
        {
            CheckCompany(Bank);
            var w = InitCall(GuidRemoveSettlements);
            w.writeNum(Bank.RowId);
            Streaming.writeSmallDate(FromDate, w);
            Streaming.writeSmallDate(ToDate, w);
            // JournalPostedId and Voucher default to 0 and are sent unchanged.
            w.writeNum(JournalPostedId);
            w.writeNum(Voucher);
            return CallErrorCode(w);
        }

        static readonly Guid GuidAddBankConnect = new Guid("487BA840-09F7-43A7-A7B3-9FB7DBAA758E");
        public Task<ErrorCodes> AddBankConnect(string FunctionId, int MasterCompany, int CallFunction)
        {
            var w = InitCall(GuidAddBankConnect);
            w.write(FunctionId);
            w.writeNum(MasterCompany);
            w.writeNum(CallFunction);
            return CallErrorCode(w);
        }

        static readonly Guid GuidActivateBankConnect = new Guid("44D6B3FF-72F5-4D65-980C-6F1D10714363");
        public Task<ErrorCodes> ActivateBankConnect(string FunctionId, byte Format, string ActivationKey)
        {
            var w = InitCall(GuidActivateBankConnect);
            w.write(FunctionId);
            w.write(Format);
            w.write(ActivationKey);
            return CallErrorCode(w);
        }

        static readonly Guid GuidShowBankConnect = new Guid("1B7B9C00-2BBC-406F-94B9-0E8694133E7A");
        public Task<string> ShowBankConnect(string FunctionId)
        {
            var w = InitCall(GuidShowBankConnect);
            w.write(FunctionId);
            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            Call(w).ContinueWith(e =>
            {
                string str;
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ApiError;
                    str = null;
                    tcs.TrySetResult(str);
                    return;
                }
                // The reply is unpacked, and its first string is read with a temporary reader that
                // is released afterwards. No bytes gives a null string.
                var bytes = unpack(e.Result);
                if (bytes != null)
                {
                    var cw = StreamingManagerReuse.Create(CompanyId, 0, bytes);
                    str = cw.readString();
                    cw.Release();
                }
                else
                    str = null;
                tcs.TrySetResult(str);
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

    }
}

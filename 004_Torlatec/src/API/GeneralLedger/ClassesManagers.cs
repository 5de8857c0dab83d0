/*
 * Carries the outcome of a ledger posting across the stream, together with the per-account balance
 * rows it can hold. PostingResult writes and reads its fields in one fixed order that depends on
 * Err. A failure carries the error details. A success carries either simulated transactions with
 * optional balances and closing lines, or the posted journal id. AccountPostingBalance is one row
 * of those balances, streamed as an id and two money values.
 */
using System;
using System.Linq;
using Torlatec.API.GeneralLedger;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.API.GeneralLedger
{
    public class PostingResult : TorlatecStreamableEntity
    {
        public GLTrans[] SimulatedTrans;
        public AccountPostingBalance[] AccountBalance;
        public GLClosingSheetLine[] ClosingLines;
        public int JournalPostedlId;
        public int InvoiceNumber;
        public ErrorCodes Err;
        public int Counter;
        public string Account;
        public string ErrorProperty;
        public string ErrorValue;

        /// <summary>
        /// Clients below API version 84 get format 1, which omits InvoiceNumber; version 84 and
        /// later get format 2.
        /// </summary>
        public int Version(int ClientAPIVersion) { return ClientAPIVersion < 84 ? 1 : 2; }
        public int ClassId() { return 113; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum((int)Err);
            // Only failures stream the error details, in the same order loadFields reads them
            // back.
            if (Err != ErrorCodes.Succes)
            {
                w.writeNum(Counter);
                w.writeString(Account);
                w.writeString(ErrorValue);
                w.writeString(ErrorProperty);
            }
            else
            {
                // saveFields always writes the non-simulated form, so this is the marker byte that
                // loadFields tests with readBoolean before taking the journal-id branch.
                w.writeByte(0); // not simulated
                w.writeNum(JournalPostedlId);
                if (SaveVersion >= 2)
                    w.writeNum(InvoiceNumber);
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            Err = (ErrorCodes)(int)r.readNum();
            if (Err != ErrorCodes.Succes)
            {
                Counter = (int)r.readNum();
                Account = r.readString();
                ErrorValue = r.readString();
                ErrorProperty = r.readString();
            }
            else
            {
                // A true marker means a simulated posting. The transaction array follows, then the
                // optional balance and closing-line arrays, each behind its own presence flag, and
                // the method returns without reading a journal id.
                if (r.readBoolean())
                {
                    // The reader's own type, when set, picks the element type of the transaction
                    // array; otherwise GLTrans is used.
                    var type = r.type ?? typeof(GLTrans);
                    SimulatedTrans = (GLTrans[])r.ToArray(type);
                    if (r.readBoolean())
                        AccountBalance = (AccountPostingBalance[])r.ToArray(typeof(AccountPostingBalance));
                    if (r.readBoolean())
                        this.ClosingLines = (GLClosingSheetLine[])r.ToArray(typeof(GLClosingSheetLine));
                    return;
                }
                JournalPostedlId = (int)r.readNum();
                if (SavedWithVersion >= 2)
                    InvoiceNumber = (int)r.readNum();
            }
        }
    }

    public class AccountPostingBalance : TorlatecStreamableEntity
    {
        public int AccountRowId;
        public double BalanceBefore;
        public double PostingAmount;

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 112; }
        #pragma warning disable 0436
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(AccountRowId, w);
            Torlatec.DataModel.Streaming.writeMoney(BalanceBefore, w);
            Torlatec.DataModel.Streaming.writeMoney(PostingAmount, w);
        }
        #pragma warning restore 0436

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) VersionException.Exit(this, SavedWithVersion);
            AccountRowId = (int)r.readNum();
            BalanceBefore = Torlatec.DataModel.Streaming.readMoney(r);
            PostingAmount = Torlatec.DataModel.Streaming.readMoney(r);
        }
    }
}

using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Common.Utility;

namespace Torlatec.API.GeneralLedger
{
  public class PostingAPI : BaseAPI
  {
    /// <summary>
    /// The numbered Guids pick the server operation each call performs.
    /// </summary>
    static Guid GLRecievePostGuid = new Guid("11f8ec07-e5f1-4d2a-acb6-5ccede8b57ad");
    static Guid GLPostJournalGuid = new Guid("fa17146a-a5bb-4d44-8cb6-3ba1f154b26b");
    static Guid GLTransCancelGuid = new Guid("948cc9bb-c1b7-459a-9b72-2b4c1ab79f85");
    static Guid GLEmptyJournalGuid = new Guid("2c0fd5d9-ec1e-4f24-ba8a-7e12274a5b19");
    static Guid ImportJournalGuid = new Guid("d2655e1d-f137-4752-b1db-8861694bf9b7");
    static Guid PostClosingSheetGuid = new Guid("d94f0972-2e75-468b-af75-5bdf3dc7fd0d");
    static Guid DeleteClosingSheetGuid = new Guid("9f94e28c-9b0e-4d55-9030-2f1d9583149c");
    static Guid DeletePostedJournalGuid = new Guid("0816f9e2-e783-4d12-a77e-5106f074d138");

    /// <summary>
    /// When set, AddPhysicalVoucher adds bit 2 to the flags it sends.
    /// </summary>
    public bool UsedInConversion;

    public override byte Version { get { return 3; } }
    public PostingAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
    public PostingAPI(BaseAPI api) : base(api) { }

    /// <summary>
    /// Any posting can change debtor and creditor balances, so both caches are marked for reload.
    /// </summary>
    private void setCacheDirty()
    {
      setCacheDirty(typeof(Debtor));
      setCacheDirty(typeof(Creditor));
    }

    #region GeneralLedger
    /// <summary>
    /// Call this method to check a GL postingfile.
    /// The method will either just return an LogErrors if something is wrong or it will post the lines..
    /// </summary>
    public Task<PostingResult> CheckJournal(GLPostingHeader JournalHeader, IEnumerable<GLPostingLine> lines)
    {
      // The parameter, JournalHeader is passed to the server in a streaming format.
      // This is the fastest way to pass large amount of data to the server.
      var cS = InitCall(GLRecievePostGuid);

      // Journal 
      cS.writeByte(0); // check only
      cS.ToStream(JournalHeader);

      cS.ToStream(lines, false);
      var PostTask = CallPost(cS, null);

      if (hasEventHandler)
        callEvent(PostTask, JournalHeader, lines);

      return PostTask;
    }
    /// <summary>
    /// Call this method to post the gl posting post-file.
    /// Normally you will first have check to posting file, by using the CheckJournal method.
    /// </summary>
    ///
    public Task<PostingResult> PostJournal(GLPostingHeader JournalHeader, IEnumerable<GLPostingLine> lines, bool Simulate)
    {
      // The parameter, JournalHeader is passed to the server in a streaming format.
      // This is the fastest way to pass large amount of data to the server.
      var cS = InitCall(GLRecievePostGuid);

      // Journal 
      cS.write(Simulate ? (byte)2 : (byte)1);
      cS.ToStream(JournalHeader);

      cS.ToStream(lines, false);
      // Marked dirty before the call is sent; a simulation changes nothing, so the cache is left
      // alone.
      if (!Simulate)
        setCacheDirty();

      var PostTask = CallPost(cS, null);

      if (hasEventHandler)
        callEvent(PostTask, JournalHeader, lines, Simulate);

      return PostTask;
    }

    /// <summary>
    /// Call this method to check a GL journal.
    /// The method will either just return an LogErrors if something is wrong or it will post the journal.
    /// </summary>
    /// <remarks>
    /// The journal is typically posted with the simulation flag set to false. Please see the PostJournal call for this. You might however want to do a simulation.
    /// This could for instance be useful in the scenario:
    /// <list type="bullet">
    /// <item>A user is about to post a journal, but before posting the journal, the program should first check the amount of the journal with SimulatedPosting = true.</item>
    /// <item>The TypeForSimulation can be either an Invoice, a cash payment or a cash collection.</item>
    /// <item>Now the LastTrans variable is used to get the amount of the input.</item>
    /// <item>By calling the PostJournal and the inputs amount is the same, the journal can be posted.</item>
    /// </list>
    /// </remarks>
    public Task<PostingResult> CheckDailyJournal(GLDailyJournal Journal, DateTime Date, bool Simulation,
      GLTrans TypeForSimulation, int LinesToPost, bool AddVoucherNumber = false, IEnumerable<GLDailyJournalLine> lines = null)
    {
      CheckCompany(Journal);

      // The cache is marked dirty as soon as a real posting is sent, before the server answers, so
      // it is reloaded even if the posting fails.
      if (!Simulation)
        setCacheDirty();

      var cS = InitCall(GLPostJournalGuid);

      // Journal 
      StreamingManager.writeNum(Journal.RowId, cS);
      // Today overrides the caller's date; None sends MinValue; any other date function uses the
      // caller's date as given.
      if (Journal._DateFunction == GLJournalDate.Today)
        Date = DateTime.Now;
      else if (Journal._DateFunction == GLJournalDate.None)
        Date = DateTime.MinValue;

      Streaming.writeSmallDate(Date, cS);
      // Zero bytes fill the comment and VAT period slots that PostDailyJournal also sends, so both
      // calls share one layout on GLPostJournalGuid.
      cS.writeByte(0); // comment not needed
      cS.writeByte(0); // VATIntervalPeriod not needed
      // The simulation flag sits where PostDailyJournal sends its pay-all flag.
      cS.write(Simulation);
      cS.writeNum(LinesToPost);
      cS.write(AddVoucherNumber);

      if (lines != null)
      {
        // A true flag means a line list follows; a zero byte means the server uses the lines
        // stored in the journal.
        cS.write(true);
        cS.ToStream(lines, false);
      }
      else
        cS.writeByte(0);

      var PostTask = CallPost(cS, TypeForSimulation);

      if (hasEventHandler)
        callEvent(PostTask, Journal, Date, Simulation, LinesToPost, AddVoucherNumber, lines);

      return PostTask;
    }

    /// <summary>
    /// Method to post the gl journal.
    /// </summary>
    /// <param name="Journal">Navigate the instance of the GLDailyJournal.</param>
    /// <param name="Date">Define the posting date.</param>
    /// <param name="Comment">Define the comment.</param>
    /// <param name="LinesToPost">Select which lines in the journal to post.</param>
    public Task<PostingResult> PostDailyJournal(GLDailyJournal Journal, DateTime Date, string Comment, int LinesToPost,
      bool AddVoucherNumber = false, IEnumerable<GLDailyJournalLine> lines = null)
    {
      CheckCompany(Journal);

      var cS = InitCall(GLPostJournalGuid);

      // Journal 
      StreamingManager.writeNum(Journal.RowId, cS);

      // make sure that the date is today
      if (Journal._DateFunction == GLJournalDate.Today || (Journal._DateFunction == GLJournalDate.Fixed && Date == DateTime.MinValue))
        Date = DateTime.Now;
      Streaming.writeSmallDate(Date, cS);
      Streaming.writeString(Comment, cS);
      cS.write(true); // Pay all debtors/creditors
      cS.writeByte(0); // VATIntervalPeriod not needed
      cS.writeNum(LinesToPost);
      cS.write(AddVoucherNumber);

      if (lines != null)
      {
        cS.write(true);
        cS.ToStream(lines, false);
      }
      else
        cS.writeByte(0);

      setCacheDirty();

      var PostTask = CallPost(cS, null);

      if (hasEventHandler)
        callEvent(PostTask, Journal, Date, Comment, LinesToPost, AddVoucherNumber, lines);

      return PostTask;
    }

    /// <summary>
    /// Every posting-style call goes through here, turning the raw server reply into a
    /// PostingResult.
    /// </summary>
    private Task<PostingResult> CallPost(StreamingManagerReuse cs, GLTrans TypeForSimulation)
    {
      // RunContinuationsAsynchronously keeps callers' continuations off the thread that completes
      // the server call, so they never run inline inside the ContinueWith below.
      var tcs = new TaskCompletionSource<PostingResult>(TaskCreationOptions.RunContinuationsAsynchronously);
      var task = Call(cs);
      task.ContinueWith((e) =>
      {
        // A failed call records ServerNotResponding in _LastError and faults the returned task;
        // every other outcome completes it with a PostingResult.
        if (e.IsFaulted)
        {
          _LastError = ErrorCodes.ServerNotResponding;
          tcs.TrySetException(e.Exception);
        }
        else
        {
          var PostingResult = new PostingResult();
          var data = unpack(e.Result);
          // A null unpack still yields a PostingResult, with Err taken from _LastError, so callers
          // check Err rather than expect an exception.
          if (data != null)
          {
            var cs1 = StreamingManagerReuse.Create(CompanyId, 0, data);
            // The simulation transaction only lends its runtime type, so the result can hold
            // transactions of that class; null leaves the type unset.
            cs1.type = TypeForSimulation?.GetType();
            cs1.ToObject(PostingResult);
            cs1.Release();
          }
          else
            PostingResult.Err = _LastError;

          tcs.TrySetResult(PostingResult);
        }
      }, global::System.Threading.Tasks.TaskContinuationOptions.None);
      return tcs.Task;
    }
    /// <summary>
    /// Call this method to set new dimensions from the specific voucher.
    /// </summary>
    /// <returns></returns>
    public Task<ErrorCodes> SetNewDimensions(GLTrans VoucherPost, bool ForAllTransactionsOnVoucher, int? Dim1,
      int? Dim2 = null, int? Dim3 = null, int? Dim4 = null, int? Dim5 = null, GLAccount NewAccount = null)
    {
      CheckCompany(VoucherPost);
      if (NewAccount != null)
        CheckCompany(NewAccount);

      setCacheDirty(typeof(GLAccount));

      var cS = InitCall(new Guid("756dfc19-7098-4f72-9e4f-46d833933ad3"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      // we do not have to set the account and amount, so we set them to empty values
      if (ForAllTransactionsOnVoucher && NewAccount == null)
      {
        cS.writeByte(0); // account
        cS.writeByte(0); // amount
        cS.writeByte(0); // voucherline
      }
      else
      {
        Streaming.writeString(VoucherPost._Account, cS);
        StreamingManager.writeMoney(VoucherPost._Amount, cS);
        StreamingManager.writeNum(VoucherPost._VoucherLine, cS);
      }
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      Streaming.writeString(VoucherPost._NumberSerie, cS);
      // A null dimension is sent as -1.
      StreamingManager.writeNum(Dim1 ?? -1, cS);
      StreamingManager.writeNum(Dim2 ?? -1, cS);
      StreamingManager.writeNum(Dim3 ?? -1, cS);
      StreamingManager.writeNum(Dim4 ?? -1, cS);
      StreamingManager.writeNum(Dim5 ?? -1, cS);
      // A null NewAccount writes a null string, so the account is not changed.
      Streaming.writeString(NewAccount?._Account, cS);

      var task = CallErrorCode(cS);

      if (hasEventHandler)
        callEvent(task, VoucherPost, ForAllTransactionsOnVoucher, Dim1, Dim2, Dim3, Dim4, Dim5, NewAccount);

      return task;
    }

    /// <summary>
    /// Call to move a dimension into another dimension. This is typically used when closing year, where project should be moved to new dimension. This could also be used when you have created a new dimension and need to move old projects into new project.
    /// If you set Dim to null, then the value will not be updated.
    /// If you only need to move to a new project dimension, then set DimTo1 = null, and then this dimension would NOT be selected to be moved.
    /// This method is just starting the process and we do not wait for it to finish, it will be running in the background.
    /// </summary>
    public Task<ErrorCodes> MoveDimensions(int? Dim1, int? Dim2, int? Dim3, int? Dim4, int? Dim5,
                                  int? DimTo1, int? DimTo2, int? DimTo3, int? DimTo4, int? DimTo5)
    {
      var cS = InitCall(new Guid("617fb227-217c-40dc-878e-f4e02d72c60d"));
      cS.writeNum(Util.Value(Dim1));
      cS.writeNum(Util.Value(Dim2));
      cS.writeNum(Util.Value(Dim3));
      cS.writeNum(Util.Value(Dim4));
      cS.writeNum(Util.Value(Dim5));
      cS.writeNum(Util.Value(DimTo1));
      cS.writeNum(Util.Value(DimTo2));
      cS.writeNum(Util.Value(DimTo3));
      cS.writeNum(Util.Value(DimTo4));
      cS.writeNum(Util.Value(DimTo5));

      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, Dim1, Dim2, Dim3, Dim4, Dim5, DimTo1, DimTo2, DimTo3, DimTo4, DimTo5);

      return task;
    }

    /// <summary>
    /// Call this method to change void state on a specific voucher.
    /// </summary>
    public Task<ErrorCodes> ChangeVoidState(GLTrans VoucherPost)
    {
      CheckCompany(VoucherPost);

      var cS = InitCall(new Guid("3f6fe638-3ffc-4317-94cd-8ebff343c6cc"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      // The voucher line is cast to short, so a value outside the short range wraps before it is
      // sent.
      StreamingManager.writeShortId((short)VoucherPost._VoucherLine, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      cS.writeByte(0);
      Streaming.writeString(VoucherPost._Account, cS);
      StreamingManager.writeMoney(VoucherPost._Amount, cS);
      cS.write(VoucherPost._Void);
      // 256 picks the void field out of the flag set sent next.
      cS.writeNum(256); // Void
      cS.writeNum(VoucherPost.Flags);
      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost);

      return task;
    }

    /// <summary>
    /// Call this method to set new text from the specific voucher line
    /// </summary>
    public Task<ErrorCodes> UpdateTransText(GLTrans VoucherPost, string Text, bool ForAllTransactionsOnVoucher)
    {
      CheckCompany(VoucherPost);

      var cS = InitCall(new Guid("318cc9cc-13b7-449b-9b72-b2191a57e247"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      Streaming.writeString(Text, cS);
      // Two zero bytes stand in for the line number and account, which widens the update to every
      // line on the voucher.
      if (ForAllTransactionsOnVoucher)
      {
        cS.writeByte(0);
        cS.writeByte(0);
      }
      else
      {
        cS.writeNum(VoucherPost._VoucherLine);
        Streaming.writeString(VoucherPost._Account, cS);
        // Line, account and amount in cents together pick out a single transaction line.
        cS.writeNum(VoucherPost._AmountCent);
      }
      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, Text, ForAllTransactionsOnVoucher);

      return task;
    }

    /// <summary>
    /// Call this method to set new reference from the specific voucher line
    /// </summary>
    public Task<ErrorCodes> UpdateTransReference(GLTrans VoucherPost, string Text, bool ForAllTransactionsOnVoucher)
    {
      CheckCompany(VoucherPost);

      var cS = InitCall(new Guid("2b20696a-5870-483f-8de0-d38e873f52fb"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      Streaming.writeString(Text, cS);
      // Same layout as UpdateTransText: two zero bytes for the whole voucher, otherwise line,
      // account and amount in cents.
      if (ForAllTransactionsOnVoucher)
      {
        cS.writeByte(0);
        cS.writeByte(0);
      }
      else
      {
        cS.writeNum(VoucherPost._VoucherLine);
        Streaming.writeString(VoucherPost._Account, cS);
        cS.writeNum(VoucherPost._AmountCent);
      }
      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, Text, ForAllTransactionsOnVoucher);

      return task;
    }

    /// <summary>
    /// Call this method to set new qty from the specific voucher line.
    /// </summary>
    public Task<ErrorCodes> UpdateTransQty(GLTrans VoucherPost, double Qty, bool ForAllTransactionsOnVoucher)
    {
      CheckCompany(VoucherPost);

      var cS = InitCall(new Guid("7b8cc9cc-13b7-549b-9b72-b2911a57e293"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      // The quantity goes through writeMoney, so it is sent in the same encoding as an amount.
      StreamingManager.writeMoney(Qty, cS);
      if (ForAllTransactionsOnVoucher)
      {
        cS.writeByte(0);
        cS.writeByte(0);
      }
      else
      {
        StreamingManager.writeNum(VoucherPost._VoucherLine, cS);
        Streaming.writeString(VoucherPost._Account, cS);
        StreamingManager.writeNum(VoucherPost._AmountCent, cS);
      }
      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, Qty, ForAllTransactionsOnVoucher);

      return task;
    }

    /// <summary>
    /// Method to update the date on the transaction.
    /// Normally the NewDate should be inside the same VAT period and inside the same Toleration. No corrections will be made to the vat-code or payment.
    /// </summary>
    public Task<ErrorCodes> UpdateTransDate(GLTrans VoucherPost, DateTime NewDate)
    {
      CheckCompany(VoucherPost);
      // Marked dirty because a new date can move balances between periods.
      setCacheDirty(typeof(GLAccount));

      var cS = InitCall(new Guid("51391c97-3d03-4250-8ff8-74f6e0f0ae60"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      Streaming.writeSmallDate(NewDate, cS);
      cS.writeNum(VoucherPost._DocumentRef);

      // The debtor or creditor type and account are sent only when both are set; otherwise a
      // single zero byte is written.
      if (VoucherPost._DCType != 0 && VoucherPost._DCAccount != null)
      {
        cS.writeByte((byte)VoucherPost._DCType);
        Streaming.writeString(VoucherPost._DCAccount, cS);
      }
      else
        cS.writeByte(0);

      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, NewDate);

      return task;
    }

    /// <summary>
    /// Call this method to set a new debtor/creditor on the specific voucher. Account need to have the same type as the account on voucherline.
    /// </summary>
    public Task<ErrorCodes> SetNewDCAccount(GLTrans VoucherPost, DCAccount Account)
    {
      CheckCompany(VoucherPost);
      CheckCompany(Account);

      // A DC type of 1 is a Debtor; every other value dirties the Creditor cache.
      setCacheDirty(Account.__DCType() == 1 ? typeof(Debtor) : typeof(Creditor));

      var cS = InitCall(new Guid("5467eae3-41bd-4980-8121-e8d18dc9fe12"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      cS.writeNum(VoucherPost._VoucherLine);

      cS.writeByte(Account.__DCType());
      cS.write(Account._Account);

      var task = CallErrorCode(cS);

      if (hasEventHandler)
        callEvent(task, VoucherPost, Account);

      return task;
    }

    /// <summary>
    /// Call this method to attach a physical voucher (document) to the specific voucher.
    /// </summary>
    public Task<ErrorCodes> AddPhysicalVoucher(GLTrans VoucherPost, Document doc, bool ForAllTransactionsOnVoucher, bool AppendDoc = false)
    {
      CheckCompany(VoucherPost);
      if (doc != null)
        CheckCompany(doc);

      var cS = InitCall(new Guid("138cc9bb-31b7-559a-9b72-2b4c1ab79f74"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      // A zero line sorts before every real line, so the document attached to the whole voucher
      // comes first.
      if (ForAllTransactionsOnVoucher) // used for sorting. So forAll transactions is loaded as first line
        cS.writeByte(0);
      else
        cS.writeNum(VoucherPost._VoucherLine);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      cS.writeByte(0);

      if (doc != null)
        cS.writeNum(doc.RowId);
      else
        cS.writeByte(0);

      if (ForAllTransactionsOnVoucher)
        cS.writeByte(0); // LedgerAccount != null
      else
        Streaming.writeString(VoucherPost._Account, cS);

      // Bit 1 means append the document and bit 2 means the call comes from a conversion. For
      // example, append during a conversion gives 3.
      var flags = (AppendDoc ? 1 : 0);
      if (UsedInConversion)
        flags |= 2;
      cS.writeByte((byte)flags);

      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, doc, ForAllTransactionsOnVoucher, AppendDoc);

      return task;
    }

    /// <summary>
    /// Call to remove vat. Used to remove custom vat posting lines (and reset the original amount in the posted journal lines if a vat posting line is removed)
    /// </summary>
    public Task<ErrorCodes> RemoveVat(GLTrans VoucherPost, string Comment)
    {
      CheckCompany(VoucherPost);

      setCacheDirty(typeof(GLAccount));

      var cS = InitCall(new Guid("182988a1-48cc-4ba3-b663-cd8f7be90670"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      cS.writeNum(VoucherPost._VoucherLine);
      cS.write(VoucherPost._Account);
      cS.write(Comment);

      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, Comment);

      return task;
    }

    /// <summary>
    /// Call to add vat manually. Used to add custom vat posting lines.
    /// </summary>
    public Task<ErrorCodes> AddVat(GLTrans VoucherPost, string Vat, string Comment)
    {
      CheckCompany(VoucherPost);

      setCacheDirty(typeof(GLAccount));

      var cS = InitCall(new Guid("232b1653-076c-4d95-b8a8-6e6d6b783ab1"));
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      cS.writeNum(VoucherPost._Voucher);
      cS.writeNum(VoucherPost._JournalPostedId);
      cS.writeNum(VoucherPost._VoucherLine);
      cS.write(VoucherPost._Account);
      cS.write(Vat);
      cS.write(Comment);

      var task = CallErrorCode(cS);
      // Vat is not passed to the event handlers.
      if (hasEventHandler)
        callEvent(task, VoucherPost, Comment);

      return task;
    }

    /// <summary>
    /// Cancels or inverts the sign on a posted voucher.
    /// </summary>
    private Task<ErrorCodes> CancelVoucher(GLTrans VoucherPost, string Text, bool reverse, DateTime cancelDate)
    {
      CheckCompany(VoucherPost);

      setCacheDirty(typeof(GLAccount));
      // The debtor or creditor cache is dirtied only when the voucher points at one; GL accounts
      // are always dirtied.
      if (VoucherPost._DCType == GLTransRefType.Debtor)
        setCacheDirty(typeof(Debtor));
      else if (VoucherPost._DCType == GLTransRefType.Creditor)
        setCacheDirty(typeof(Creditor));

      var cS = InitCall(GLTransCancelGuid);
      Streaming.writeSmallDate(VoucherPost._Date, cS);
      StreamingManager.writeNum(VoucherPost._Voucher, cS);
      // When _Text is null, the transaction type is sent in its place.
      Streaming.writeString(VoucherPost._Text ?? VoucherPost._TransType, cS);
      Streaming.writeString(Text, cS);
      StreamingManager.writeNum(VoucherPost._JournalPostedId, cS);
      cS.write(reverse);
      Streaming.writeSmallDate(cancelDate, cS);
      StreamingManager.writeNum(VoucherPost._Invoice, cS);

      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, VoucherPost, Text, reverse, cancelDate);

      return task;
    }

    /// <summary>
    /// Call to cancel voucher if invoice where in fact was wrong and should have been different
    /// </summary>
    public Task<ErrorCodes> CancelVoucher(GLTrans VoucherPost, string Text, DateTime CancelDate)
    {
      return CancelVoucher(VoucherPost, Text, false, CancelDate);
    }

    /// <summary>
    /// Change all negative amounts to positive amounts and all positive to negative amounts in the selected voucher
    /// </summary>
    public Task<ErrorCodes> InvertSignOnVoucher(GLTrans VoucherPost)
    {
      // Inverting sends no text and MinValue as the date, with reverse set to true.
      return CancelVoucher(VoucherPost, null, true, DateTime.MinValue);
    }

    /// <summary>
    /// Call this method to delete all lines in a journal.
    /// </summary>
    public Task<ErrorCodes> DeleteJournalLines(GLDailyJournal Journal)
    {
      CheckCompany(Journal);

      var cS = InitCall(GLEmptyJournalGuid);
      cS.write(Journal._Journal);
      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, Journal);

      return task;
    }

    /// <summary>
    /// Call this method to move journal lines from one journal to another
    /// </summary>
    public Task<ErrorCodes> MoveJournalLines(GLDailyJournal FromJournal, GLDailyJournal ToJournal)
    {
      CheckCompany(FromJournal);
      CheckCompany(ToJournal);

      var cS = InitCall(new Guid("45846161-5be7-49e0-86cf-32d7f4962320"));
      cS.write(FromJournal._Journal);
      cS.write(ToJournal._Journal);
      var task = CallErrorCode(cS);
      if (hasEventHandler)
        callEvent(task, FromJournal, ToJournal);

      return task;
    }

    /// <summary>
    /// Call this method to find the maximum linenumber in a specific GL-journal.
    /// </summary>
    public Task<long> MaxLineNumber(string Journal)
    {
      var cS = InitCall(new Guid("4815b025-745d-4fee-a825-75bf5be15e97"));
      cS.write(Journal);
      var task = CallLong(cS);

      if (hasEventHandler)
        callEvent(task, Journal);

      return task;
    }

    /// <summary>
    /// Use this method to post from BankStatement to GL using a format definition
    /// </summary>
    /// <param name="Format">format</param>
    /// <param name="BankStatement">BankStatement</param>
    public Task<ErrorCodes> ImportJournalLines(BankImportFormat Format, Document BankStatement, bool Append, DateTime FromDate, DateTime ToDate)
    {
      CheckCompany(BankStatement);
      if (BankStatement.RowId == 0)
        return RetErr(ErrorCodes.RecordNotInCache);

      var cS = InitCall(ImportJournalGuid);
      cS.ToStream(Format);
      cS.write(Append);
      Streaming.writeSmallDate(FromDate, cS);
      Streaming.writeSmallDate(ToDate, cS);
      StreamingManager.writeNum(BankStatement.RowId, cS);
      return CallErrorCode(cS);
    }

    /// <summary>
    /// Use this method to post from import file to GL using a format definition
    /// </summary>
    /// <param name="Format">format</param>
    /// <param name="ImportedFile">importedfile.</param>
    public Task<ErrorCodes> ImportJournalLines(BankImportFormat Format, Stream ImportedFile, bool Append, DateTime FromDate, DateTime ToDate)
    {
      var cS = InitCall(ImportJournalGuid);
      cS.ToStream(Format);
      cS.write(Append);
      Streaming.writeSmallDate(FromDate, cS);
      Streaming.writeSmallDate(ToDate, cS);
      cS.writeByte(0);  // Rownum = 0
      if (ImportedFile == null)
        cS.writeByte(0);  // length = 0
      else
      {
        // A non-zero Position is read as the number of bytes already written into the stream; only
        // when it is 0 is the whole Length sent. The stream is then rewound so the copy starts at
        // byte 0.
        var len = ImportedFile.Position;
        if (len == 0)
          len = ImportedFile.Length;
        cS.writeNum(len);
        ImportedFile.Seek(0, global::System.IO.SeekOrigin.Begin);
        // The length written above must match the bytes copied here, or the server reads past or
        // short of the file.
        cS.CopyFrom(ImportedFile);  // file in stream
      }
      return CallErrorCode(cS);
    }

    /// <summary>
    /// Call this method to transfer all selected GL-transactions to the specific Journal.
    /// </summary>
    public Task<ErrorCodes> TransferBankStatementToJournal(BankStatement BankStmt, DateTime FromDate, DateTime ToDate, bool BankAsOffset, bool OnlyWithAccount, bool AddVoucherNumber = false)
    {
      CheckCompany(BankStmt);

      var cS = InitCall(new Guid("7a2072c3-296e-4615-bd12-595357d7f9ba"));

      // Journal 
      StreamingManager.writeNum(BankStmt.RowId, cS);
      Streaming.writeString(BankStmt._Journal, cS);
      Streaming.writeSmallDate(FromDate, cS);
      Streaming.writeSmallDate(ToDate, cS);
      cS.write(BankAsOffset);

      // Bit 1 is OnlyWithAccount and bit 2 is AddVoucherNumber; both together give 3.
      var flags = (OnlyWithAccount ? 1 : 0);
      if (AddVoucherNumber)
        flags |= 2;
      cS.write((byte)flags);
      return CallErrorCode(cS);
    }

    /// <summary>
    /// Call this method to transfer all selected GL-transactions to the specific Journal.
    /// </summary>
    public Task<ErrorCodes> TransferBankStatementToJournal(BankStatement BankStmt, IEnumerable<BankStatementLine> BankLines, bool BankAsOffset, bool AddVoucherNumber = false)
    {
      CheckCompany(BankStmt);

      var cS = InitCall(new Guid("dfe2c270-da17-4c02-afd5-da2ecfa0145e"));

      // Journal 
      StreamingManager.writeNum(BankStmt.RowId, cS);
      Streaming.writeString(BankStmt._Journal, cS);
      // Each line is a date and line number pair; the zero byte after the loop ends the list, so
      // an empty BankLines sends only that byte.
      foreach (var row in BankLines)
      {
        CheckCompany(row);
        Streaming.writeSmallDate(row._Date, cS);
        StreamingManager.writeNum(row.LineNumber, cS);
      }
      cS.writeByte(0);

      // These are sent as two separate bytes, 1 and 2, unlike the date-range overload, which packs
      // both options into one flags byte.
      cS.writeByte((byte)(BankAsOffset ? 1 : 0));
      cS.writeByte((byte)(AddVoucherNumber ? 2 : 0));
      return CallErrorCode(cS);
    }

    /// <summary>
    /// Generate journal from documents
    /// </summary>
    public Task<ErrorCodes> GenerateJournalFromDocument(string Journal, DateTime Date, bool AmountAsCredit, bool OnlyApproved, bool AddVoucherNumber)
    {
      var cS = InitCall(new Guid("11655e1d-1137-4752-b1db-8861694bf9aa"));

      Streaming.writeString(Journal, cS);
      Streaming.writeSmallDate(Date, cS);
      cS.write(AmountAsCredit);
      // Bit 1 is OnlyApproved and bit 2 is AddVoucherNumber. Bit 4 is never set here, so no
      // document list follows and only the end byte is sent.
      var flags = (OnlyApproved ? 1 : 0);
      if (AddVoucherNumber)
        flags |= 2;
      cS.write((byte)flags);

      cS.writeByte(0);  // end

      return CallErrorCode(cS);
    }

    /// <summary>
    /// Generate journal from documents
    /// </summary>
    public Task<ErrorCodes> GenerateJournalFromDocument(string Journal, DateTime Date, bool AmountAsCredit, bool AddVoucherNumber, IEnumerable<Document> rows)
    {
      var cS = InitCall(new Guid("11655e1d-1137-4752-b1db-8861694bf9aa"));

      Streaming.writeString(Journal, cS);
      Streaming.writeSmallDate(Date, cS);
      cS.write(AmountAsCredit);
      // Bit 4 is always set in this overload, so the server can tell it apart from the overload
      // without rows; bit 2 is AddVoucherNumber. For example, true gives 6 and false gives 4.
      byte flags = (byte)(((AddVoucherNumber ? 2 : 0) + 4));
      cS.write(flags);

      // A null rows sends only the end byte, the same as an empty list.
      if (rows != null)
      {
        foreach (var row in rows)
        {
          CheckCompany(row);
          cS.writeNum(row.RowId);
        }
      }
      cS.writeByte(0);  // end

      return CallErrorCode(cS);
    }

    /// <summary>
    /// Call this method to post the gl journal.
    /// </summary>
    /// <param name="Sheet">Navigate the instance of the GLClosingSheet.</param>
    /// <param name="Code">Define which setting to use. NULL means all codes.</param>
    /// <param name="Simulation">Define if it should be a simulated posting.</param>
    /// <param name="Date">Define the posting date.</param>
    /// <param name="Comment">Define the comment.</param>
    /// <param name="FixedVoucher">Define if it is a fixed voucher.</param>
    /// <param name="TypeForSimulation">If this is a simulation, then typeof makes it possible to return a transaction in it with the correct information.</param>
    public Task<PostingResult> PostClosingSheet(GLClosingSheet Sheet, byte? Code, bool Simulation, DateTime Date, string Comment, int FixedVoucher, GLTrans TypeForSimulation)
    {
      CheckCompany(Sheet);

      var cS = InitCall(PostClosingSheetGuid);
      cS.write(Simulation);
      // A null Code is sent as -1, which stands for all codes.
      StreamingManager.writeNum((Code.HasValue ? Code.Value : -1), cS);
      Streaming.writeSmallDate(Date, cS);
      Streaming.writeString(Comment, cS);
      StreamingManager.writeNum(FixedVoucher, cS);
      StreamingManager.writeNum(Sheet.RowId, cS);

      return CallPost(cS, TypeForSimulation);
    }

    /// <summary>
    /// Call this method to delete the lines of a closing sheet.
    /// </summary>
    public Task<ErrorCodes> DeleteJournalLines(GLClosingSheet Sheet, byte? Code)
    {
      CheckCompany(Sheet);

      var cS = InitCall(DeleteClosingSheetGuid);

      // A null Code is sent as -1, as when posting the sheet.
      StreamingManager.writeNum((Code.HasValue ? Code.Value : -1), cS);
      StreamingManager.writeNum(Sheet.RowId, cS);

      return CallErrorCode(cS);
    }

    public Task<ErrorCodes> DeletePostedJournal(GLDailyJournalPosted JournalPosted, string Comment)
    {
      CheckCompany(JournalPosted);

      var cS = InitCall(DeletePostedJournalGuid);

      cS.writeNum(JournalPosted.RowId);
      Streaming.writeString(Comment, cS);
      // Zero is written where DeletePostedVoucher writes a voucher number; this call shares the
      // same guid, so the zero marks a delete of the whole posted journal.
      cS.writeByte(0);
      var task = CallErrorCode(cS);
      // The local object is stamped as deleted only after the server reports Succes. A faulted
      // call or any other code leaves it unchanged. UtcNow is used here, while the posting dates
      // use local time.
      task.ContinueWith((e) =>
      {
        if ((!e.IsFaulted) && e.Result == ErrorCodes.Succes)
        {
          var user = session.User;
          JournalPosted._DeletedBy = user._Name;
          JournalPosted._DeletedByUser = user.Uid;
          JournalPosted._Comment = Comment;
          JournalPosted._Deleted = DateTime.UtcNow;

          setCacheDirty();
          setCacheDirty(typeof(GLAccount));
        }
      }, TaskContinuationOptions.None);
      return task;
    }

    /// <summary>
    /// Call this method to delete a posted voucher.
    /// </summary>
    public Task<ErrorCodes> DeletePostedVoucher(GLTrans trans) { return DeletePostedVoucher(trans, null); }

    public Task<ErrorCodes> DeletePostedVoucher(GLTrans trans, string Comment)
    {
      CheckCompany(trans);
      setCacheDirty(typeof(GLAccount));
      if (trans._DCType == GLTransRefType.Debtor)
        setCacheDirty(typeof(Debtor));
      else if (trans._DCType == GLTransRefType.Creditor)
        setCacheDirty(typeof(Creditor));

      var cS = InitCall(DeletePostedJournalGuid);

      // The order is journal id, comment, voucher, date, and must match DeletePostedJournal, whose
      // zero byte takes the place of the voucher.
      cS.writeNum(trans._JournalPostedId);
      Streaming.writeString(Comment, cS);
      cS.writeNum(trans._Voucher);
      Streaming.writeSmallDate(trans._Date, cS);

      return CallErrorCode(cS);
    }

    public Task<ErrorCodes> GenerateCurrencyRegulation(string Journal, DateTime Date, bool AddVoucherNumber,
         string TransType, string DebtorAccount, string DebtorOffset, string CreditorAccount, string CreditorOffset, string LedgerOffset = null)
    {
      var cS = InitCall(new Guid("3c8c439d-25b3-4e09-a1ef-b54179c2d07c"));
      cS.write(Journal);
      Streaming.writeSmallDate(Date, cS);
      cS.write(TransType);
      cS.write(DebtorAccount);
      cS.write(DebtorOffset);
      cS.write(CreditorAccount);
      cS.write(CreditorOffset);
      // Here AddVoucherNumber is bit 1, not 2 as in the other generate calls.
      var flags = (AddVoucherNumber ? 1 : 0);
      cS.write((byte)flags);
      cS.write(LedgerOffset);

      return CallErrorCode(cS);
    }

    public Task<ErrorCodes> GenerateDepreciation(IEnumerable<FAM> Assets, string Journal, string TransType,
      DateTime PostingDate)
    {
      var cS = InitCall(new Guid("5a9f43ed-6b49-4954-bfa2-ff2f08c48029"));
      Streaming.writeSmallDate(PostingDate, cS);
      cS.write(TransType);
      cS.write(Journal);
      foreach (var a in Assets)
      {
        CheckCompany(a);
        cS.writeNum(a.RowId);
      }
      // The zero byte ends the asset list; an empty Assets sends only this byte.
      cS.writeByte(0);
      return CallErrorCode(cS);
    }
    #endregion
  }
}

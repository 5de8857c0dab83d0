/*
 * Tests the general-ledger client APIs (posting, reports, financial years, chart maintenance, bank
 * statements and documents) against the shared server fixture. Each test signs in a session,
 * creates its own company with seed rows through Company, wraps it in the API under test and makes
 * calls. Ok, None and Refused each turn a call into one assertion: Succeeded, a null row array, or
 * a TorlatecException raised on the client. Other tests check effects on the client side instead:
 * parameters captured through OnCall, caches flagged as updated, fields stamped after a delete,
 * and records streamed for older client API versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Xunit;
using Dims = System.Collections.Generic.List<Torlatec.API.GeneralLedger.ReportAPI.DimensionParameter>;

namespace Torlatec.Tests
{
    // General ledger jobs. The stand-in answers their methods with Succeeded, or with a
    // one-byte Succeeded reply, which holds no rows.
    public class GeneralLedgerJobTests : IClassFixture<ServerFixture>
    {
        static readonly DateTime From = new DateTime(2024, 1, 1), To = new DateTime(2024, 12, 31);
        /// <summary>
        /// xUnit builds this class for each test, so every test signs in with its own session.
        /// </summary>
        readonly Session s = ServerFixture.LogIn();

        // The calls of a batch go one at a time.
        static void Ok(params Func<Task<ErrorCodes>>[] calls) => Assert.All(calls, c => Assert.Equal(ErrorCodes.Succeeded, c().Result));
        /// <summary>
        /// The client gives null, not an empty array, for a reply that holds no rows.
        /// </summary>
        static void None<T>(params Func<Task<T[]>>[] calls) => Assert.All(calls, c => Assert.Null(c().Result));

        // A check that fails on the client, before any call.
        static void Refused(Action call) => Assert.Throws<TorlatecException>(call);

        /// <summary>
        /// Each call creates a new company under the given name, so tests share no rows; all seed
        /// rows go in one Insert, which must succeed.
        /// </summary>
        CrudAPI Company(string name, params TorlatecBaseEntity[] rows)
        {
            var api = new CrudAPI(s, ServerFixture.NewCompany(s, name));
            if (rows.Length > 0)
                Assert.Equal(ErrorCodes.Succeeded, api.Insert(rows).Result);
            return api;
        }

        [Fact]
        public void JournalsAndPostingFilesArePostedOrSimulated()
        {
            var journal = new GLDailyJournalClient { Journal = "DAY" };
            var sheet = new GLClosingSheetClient { _Name = "Year end" };
            var crud = Company("Posting", journal, sheet);
            // The debtor cache is loaded before the calls, so IsUpdated shows whether a call
            // marked it for refresh.
            var debtors = crud.LoadCache(typeof(Debtor)).Result;
            var api = new PostingAPI(crud);
            var sent = new List<object>();
            // Records the second argument of each call; the asserts below read it as the journal
            // date that was sent.
            api.OnCall += (a, m, t, args) => sent.Add(args[1]);

            // With GLJournalDate.None the date sent is DateTime.MinValue, not the given To, and
            // the check leaves the debtor cache unflagged.
            journal._DateFunction = GLJournalDate.None;
            Assert.Equal(ErrorCodes.Succeeded, api.CheckDailyJournal(journal, To, true, new GLTransClient(), 0).Result.Err);
            Assert.Equal(DateTime.MinValue, sent[0]);
            Assert.False(debtors.IsUpdated);

            // With Today the date sent is today's date, compared without its time part, and
            // posting flags the debtor cache.
            journal._DateFunction = GLJournalDate.Today;
            Assert.Equal(ErrorCodes.Succeeded, api.PostDailyJournal(journal, To, "posted", 0).Result.Err);
            Assert.Equal(DateTime.Today, ((DateTime)sent[1]).Date);
            Assert.True(debtors.IsUpdated);

            var header = new GLPostingHeader { Date = To };
            var lines = new[] { new GLPostingLine { Account = "1000", Amount = 100 } };
            Assert.Equal(ErrorCodes.Succeeded, api.CheckJournal(header, lines).Result.Err);
            Assert.Equal(ErrorCodes.Succeeded, api.PostJournal(header, lines, true).Result.Err);
            Assert.Equal(ErrorCodes.Succeeded, api.PostClosingSheet(sheet, null, true, To, "close", 0, new GLTransClient()).Result.Err);
        }

        [Fact]
        public void JournalLinesAreMaintainedAndGenerated()
        {
            GLDailyJournalClient day = new GLDailyJournalClient { Journal = "DAY" }, cash = new GLDailyJournalClient { Journal = "CASH" };
            var sheet = new GLClosingSheetClient { _Name = "Year end" };
            var bank = new BankStatementClient { _Name = "Bank", _Journal = "DAY" };
            var api = new PostingAPI(Company("Lines", day, cash, sheet, bank));
            var line = new BankStatementLineClient { _Date = To };
            line.SetMaster(bank);

            Ok(() => api.DeleteJournalLines(day), () => api.DeleteJournalLines(sheet, 1), () => api.MoveJournalLines(day, cash),
                () => api.ImportJournalLines(new BankImportFormatClient(), new MemoryStream(new byte[] { 1, 2, 3 }), true, From, To),
                () => api.TransferBankStatementToJournal(bank, From, To, true, true, true), () => api.TransferBankStatementToJournal(bank, new[] { line }, false),
                () => api.GenerateJournalFromDocument("DAY", To, true, true, true), () => api.GenerateJournalFromDocument("DAY", To, false, false, new[] { new VouchersClient() }),
                () => api.GenerateCurrencyRegulation("DAY", To, true, "T", "1200", "8000", "2200", "8100"),
                () => api.GenerateDepreciation(new[] { new FamClient() }, "DAY", "D", To));
            // A reply with no rows gives line number 0.
            Assert.Equal(0L, api.MaxLineNumber("DAY").Result);

            // A bank statement document that is not saved gives an error, not a call.
            Assert.Equal(ErrorCodes.RecordNotInCache, api.ImportJournalLines(new BankImportFormatClient(), new VouchersClient(), false, From, To)?.Result);
        }

        [Fact]
        public void PostedVouchersAreCorrectedCancelledAndDeleted()
        {
            var debtor = new DebtorClient { Account = "D1" };
            var posted = new GLDailyJournalPostedClient();
            var crud = Company("Vouchers", debtor, posted);
            var debtors = crud.LoadCache(typeof(Debtor)).Result;
            var accounts = crud.LoadCache(typeof(GLAccount)).Result;
            var api = new PostingAPI(crud);
            // Built locally and never inserted; the calls below take it only as an argument.
            var trans = new GLTransClient { _Account = "1000", _Date = To, _Voucher = 7 };

            Ok(() => api.SetNewDimensions(trans, true, 1), () => api.MoveDimensions(1, null, null, null, null, 2, null, null, null, null),
                () => api.ChangeVoidState(trans), () => api.UpdateTransText(trans, "text", false), () => api.UpdateTransReference(trans, "ref", true),
                () => api.UpdateTransQty(trans, 2, false), () => api.UpdateTransDate(trans, From), () => api.SetNewDCAccount(trans, debtor),
                () => api.AddPhysicalVoucher(trans, null, true), () => api.RemoveVat(trans, "no vat"), () => api.AddVat(trans, "S25", "vat"),
                () => api.InvertSignOnVoucher(trans), () => api.DeletePostedVoucher(trans));

            // The flags are cleared so that only CancelVoucher's effect shows; a debtor-type
            // transaction flags both the debtor and the account cache.
            debtors.IsUpdated = accounts.IsUpdated = false;
            trans._DCType = GLTransRefType.Debtor;
            Ok(() => api.CancelVoucher(trans, "wrong", To));
            Assert.True(debtors.IsUpdated && accounts.IsUpdated);

            // The deleted journal is stamped once the server has answered.
            var before = DateTime.UtcNow;
            Ok(() => api.DeletePostedJournal(posted, "mistake"));
            // The stamp is set only after the reply, so the test waits up to 5000 ms for the
            // comment to appear.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => posted._Comment != null, 5000));
            Assert.Equal(new object[] { ServerFixture.User, s.User.Uid, "mistake" }, new object[] { posted._DeletedBy, posted._DeletedByUser, posted._Comment });
            // The deleted time falls between two UtcNow readings, so it is stamped in UTC.
            Assert.InRange(posted._Deleted, before, DateTime.UtcNow);
        }

        [Fact]
        public void AReadLineTakesTheServersFlags()
        {
            var trans = new GLTransClient { _Account = "1000", _Date = To, _Voucher = 7, _AmountCent = 100 };
            var crud = Company("Reread", trans);
            // Changed only on the client after the insert; Read brings back the server's value,
            // false.
            trans._Canceled = true;
            Ok(() => crud.Read(trans));
            Assert.False(trans._Canceled);
        }

        // Records written for an older client read back as they were written, also the next one.
        static T[] ForClient<T>(int api, params T[] recs) where T : class, TorlatecStreamableEntity
        {
            // The writer's version decides which fields the records are written with;
            // ToByteArrayAndExit returns the bytes, which are read back with the same version.
            var w = StreamingManagerReuse.Create();
            w.ClientAPIVersion = api;
            w.ToStream(recs);
            return StreamingManager.ToArray(typeof(T), w.ToByteArrayAndExit(), api, 1).Cast<T>().ToArray();
        }

        [Fact]
        public void GLRecordsForOlderClientsReadBackWhole()
        {
            // GLVat is written and read for both client versions 60 and 80.
            foreach (var api in new[] { 60, 80 })
            {
                var vats = ForClient(api, new GLVat { _Vat = "S25", _Rate = 25, _OffsetVatOperation = "O", _UnrealizedAccount = "U" }, new GLVat { _Vat = "K12", _Rate = 12.5 });
                // Reading the second record as "K12" with rate 12.5 shows the first record's extra
                // text fields did not shift it.
                Assert.Equal(new object[] { 25d, "K12", 12.5 }, new object[] { vats[0]._Rate, vats[1]._Vat, vats[1]._Rate });
            }
            // Only the first line sets JournalId; the second reading back as "2000" with 200 cents
            // shows the first was read to its full length.
            var lines = ForClient(66, new GLTrans { _Account = "1000", _Date = To, _AmountCent = 100, JournalId = 3 }, new GLTrans { _Account = "2000", _Date = To, _AmountCent = 200 });
            Assert.Equal(new object[] { "2000", 200L }, new object[] { lines[1]._Account, lines[1]._AmountCent });
            var posted = ForClient(80, new GLDailyJournalPosted { RowId = 5, _Voucher = 9 });
            Assert.Equal(new[] { 5, 9 }, new[] { posted[0].RowId, posted[0]._Voucher });
        }

        [Fact]
        public void BalancesBudgetsAndVatSumsAreRequested()
        {
            var crud = Company("Balances");
            var api = new ReportAPI(crud);
            // Dims is the alias for List<DimensionParameter>; this asks for dimension 1 with
            // values 1 and 2, with details.
            var dims = new Dims { new ReportAPI.DimensionParameter(1) { InValues = new[] { 1, 2 }, DimDetails = true } };
            var accounts = new List<int> { 1, 2 };

            // No rows in the reply: no array, and no error.
            None(() => api.GenerateTotals(From, To, 1, true), () => api.GenerateTotal(accounts, From, To, "DAY", dims, 0, true, true),
                () => api.GenerateTotalQty(accounts, From, To, "DAY", dims, 0, true), () => api.GenerateBudgetTotals("B", From, To, dims),
                () => api.GenerateBudgetTotal("B", accounts, From, To), () => api.VatCodeSum(DateTime.MinValue, DateTime.MinValue));
            // LastError is still Succeeded after the null results, so null here means no rows, not
            // a failure.
            Assert.Equal(ErrorCodes.Succeeded, api.LastError);
            Assert.Null(new PeriodTotalAPI(crud).Generate(From, To).Result);
        }

        [Fact]
        public void TransactionsAreListed()
        {
            var sheet = new GLClosingSheetClient { _Name = "Year end" };
            var posted = new GLDailyJournalPostedClient();
            var api = new ReportAPI(Company("Ledger", sheet, posted));
            var type = new GLTransClient();
            api.SetClosingSheet(sheet);

            None(() => api.GetTransactions(type, "DAY", "1000", "2000", From, To, new Dims { new ReportAPI.DimensionParameter(2) }, true),
                () => api.GetTransactions(type, "DAY", true, null, null, From, To, 1, null, null, null, null), () => api.GetBank(type, "1100", From, To, true));
            Assert.Equal(ErrorCodes.Succeeded, api.LastError);

            // A listed transaction finds its posted journal on the first read.
            var trans = new GLTransClient { _JournalPostedId = posted.RowId };
            trans.SetMaster(posted);
            // JournalPostedRef is read with the global session set; it is cleared in finally so
            // later tests do not see it.
            Session.GlobalSession = s;
            try { Assert.Equal(posted.RowId, trans.JournalPostedRef?.RowId); }
            finally { Session.GlobalSession = null; }
        }

        [Fact]
        public void FinancialYearsAreMaintained()
        {
            var year = new CompanyFinanceYearClient { _FromDate = From, _ToDate = To };
            var api = new FinancialYearAPI(Company("Years", year));

            Ok(() => api.RecalcSumtables(year), () => api.CheckSumtables(year), () => api.EraseAllTransactions(null),
                () => api.GeneratePrimoTransactions(year, "Balance", "P/L", 0, "PRIMO"), () => api.RemovePrimoTransactions(year));
        }

        [Fact]
        public void AccountsAndDimensionsAreJoined()
        {
            GLAccountClient cash = new GLAccountClient { Account = "1000" }, bank = new GLAccountClient { Account = "1100" };
            GLDimType1Client dept = new GLDimType1Client { Dimension = "D1" }, dept2 = new GLDimType1Client { Dimension = "D2" };
            var project = new GLDimType2Client { Dimension = "P1" };
            var crud = Company("Chart", cash, bank, dept, dept2, project);
            var api = new MaintableAPI(crud);

            // A null second dimension is accepted, not refused on the client.
            Ok(() => api.JoinTwoAccounts(cash, bank), () => api.JoinTwoDimensions(dept, dept2), () => api.JoinTwoDimensions(dept, null));
            Refused(() => api.JoinTwoDimensions(dept, project)); // two types of dimension
            Assert.Null(new StandardGLAccountAPI(crud).Load(new StandardGLAccount()).Result);
        }

        [Fact]
        public void BankLinesAreSettledOnlyWhenTheyBalance()
        {
            // Amounts are in cents and the allowed difference is 0.5, so a 10000-cent line matches
            // a 9960-cent transaction (a 0.40 difference).
            var bank = new BankStatementClient { _Name = "Bank", _AllowedDifInMatch = 0.5 };
            var api = new BankStatementAPI(Company("Bank", bank));
            BankStatementLineClient Line(long cents)
            {
                var l = new BankStatementLineClient { _Date = To, _AmountCent = cents };
                l.SetMaster(bank);
                return l;
            }
            GLTransClient Trans(long cents, long cur = 0) => new GLTransClient { _AmountCent = cents, _AmountCurCent = cur };
            BankStatementAPI.BankSettle Pair(long cents, GLTrans[] trans) => new BankStatementAPI.BankSettle { BankLine = Line(cents), TransLines = trans };
            // 6000 + 4000 = 10000 cents; both bank lines below that use this one list are checked
            // together against its total.
            var shared = new[] { Trans(6000), Trans(4000) };

            // Within the allowed difference; bank lines that share one list of transactions add up.
            Ok(() => api.Settle(bank, Line(10000), shared), () => api.Settle(bank, Line(10000), new[] { Trans(9960) }),
                () => api.Settle(bank, new[] { Pair(7000, shared), Pair(3000, shared) }), () => api.Settle(bank, Trans(10000), new[] { Line(6000), Line(4000) }));
            // With only the 7000 line on the 10000 list, the mismatch comes back as the task's
            // result, not as an exception.
            Assert.Equal(ErrorCodes.SettlementDoesntMatch, api.Settle(bank, new[] { Pair(7000, shared), Pair(3000, new[] { Trans(3000) }) }).Result);
            // A 10000-cent transaction against one 6000-cent line is refused before any call.
            Refused(() => api.Settle(bank, new[] { new BankStatementAPI.TransSettle { TransLine = Trans(10000), BankLines = new[] { Line(6000) } } }));

            // A bank in another currency than the company's is matched on the currency amount.
            bank._Currency = (byte)Currencies.EUR;
            // In EUR the line's 10000 is compared with the transaction's currency amount of 10000,
            // not with its 74600 in the company currency.
            Ok(() => api.Settle(bank, Line(10000), new[] { Trans(74600, 10000) }));

            Ok(() => api.RemoveJournalBank(new[] { new BankStatementAPI.BankRemoveJournal { BankLine = Line(100), JournalId = 1, JourRowId = 2 } }),
                () => api.DeleteLines(bank, From, To), () => api.RemoveSettlements(bank, From, To, 1, 2), () => api.AddBankConnect("F1", 0, 1), () => api.ActivateBankConnect("F1", 1, "KEY"));
            // Reads with no rows give null.
            Assert.Null(api.GetTransactions(new BankStatementLineClient(), bank, From, To, true).Result);
            Assert.Null(api.ShowBankConnect("F1").Result);
        }

        [Fact]
        public void DocumentsAreAttachedApprovedAndMoved()
        {
            var doc = new VouchersClient { _Text = "Invoice" };
            var debtor = new DebtorClient { Account = "D1" };
            var order = new DebtorOrderClient();
            var crud = Company("Documents", doc, debtor, order);
            var api = new DocumentAPI(crud);
            // The global key holds the row and the company.
            var key = doc.GetGuid();
            var found = Document.GetDocument(key);
            Assert.Equal(new[] { doc.RowId, crud.CompanyId }, new[] { found.RowId, found.CompanyId });

            Ok(() => api.CreateAttachment(doc, true), () => api.CreateAttachment(doc, (DCOrder)order, false), () => api.CreateAttachment(doc, (DCAccount)debtor, false),
                () => api.CreateAttachment(doc, new ProjectClient(), false), () => api.CreateEnvelope(doc, null), () => api.ReadDocument(new VouchersClient(), key),
                () => api.DocumentSetApprove(doc, "ok", new EmployeeClient { Number = "E1" }), () => api.DocumentSetReject(key, "no"),
                () => api.SendEmail2Approver(doc, "E1", "please"), () => api.ChangeApprover(doc, "E2", "yours"), () => api.DocumentMove(doc, crud.CompanyEntity),
                () => new CompanyAPI(crud).ReadAttachment(new TableAddOnData(), key));
            Assert.Null(api.GetEnvelopeContent(doc, true).Result);
            Assert.Null(api.DocumentsInJournals().Result);
            Assert.Null(api.DocumentsForApproval(new VouchersClient()).Result);

            Ok(() => api.DocumentUpload(new VouchersClient { _Text = "Scan" }, "scan@example.com"));
            // After DocumentUpload the API reports NoCompression as true.
            Assert.True(api.NoCompression);
            // Only an envelope has content to change.
            Refused(() => api.AppendToEnvelope(doc, new[] { new VouchersClient() }));
        }
    }
}

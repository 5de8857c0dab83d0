using System;
using System.Linq;
using System.Threading;
using Torlatec.API;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;
using TorlatecServer;
using Xunit;

// The client keeps its companies, caches and binding in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torlatec.Tests
{
    /// <summary>
    /// The ERP server stand-in on a free localhost port; TORLATEC_SERVER points the client at it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string User = "anna", Password = "secret";
        /// <summary>
        /// Started once for the test class: xUnit creates an IClassFixture before the class's first
        /// test and disposes it after the last, so every test here shares this server and its data.
        /// </summary>
        public readonly StandIn Server = StandIn.Start(User, Password);

        public ServerFixture()
        {
            // Set in the constructor so the address is in place before any test builds a
            // TorlatecConnection; ConnectLogInAndLogOut checks that a Production connection picks
            // it up.
            Environment.SetEnvironmentVariable("TORLATEC_SERVER", Server.Server);
        }

        public void Dispose()
        {
            // Cleared before the server is disposed, undoing the constructor's steps in reverse
            // order.
            Environment.SetEnvironmentVariable("TORLATEC_SERVER", null);
            Server.Dispose();
        }

        /// <summary>
        /// Logs a new session in with the fixture's credentials and fails the calling test at once
        /// unless the answer is Succeeded; .Result blocks on the async call.
        /// </summary>
        public static Session LogIn()
        {
            var s = new Session(new TorlatecConnection(APITarget.Production));
            Assert.Equal(ErrorCodes.Succeeded, s.LoginAsync(User, Password, LoginType.API, Guid.Empty).Result);
            return s;
        }

        /// <summary>
        /// With open true it returns the object OpenCompany gives back; otherwise it returns the
        /// created object, whose RowId the server has filled in.
        /// </summary>
        public static CompanyClient NewCompany(Session s, string name, bool open = true)
        {
            var comp = new CompanyClient { _Name = name };
            Assert.Equal(ErrorCodes.Succeeded, s.CreateCompany(comp).Result);
            return open ? (CompanyClient)s.OpenCompany(comp.RowId).Result : comp;
        }
    }

    public class ServerJobTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture f;

        public ServerJobTests(ServerFixture f)
        {
            this.f = f;
        }

        static GLAccountClient Account(string no, string name)
        {
            return new GLAccountClient { Account = no, Name = name };
        }

        /// <summary>
        /// Sorts by account number and joins number and name, for example "1000 Cash", so
        /// assertions do not depend on the order the server returns rows in.
        /// </summary>
        static string[] Names(GLAccountClient[] rows)
        {
            return rows.OrderBy(a => a.Account).Select(a => a.Account + " " + a.Name).ToArray();
        }

        [Fact]
        public void ConnectLogInAndLogOut()
        {
            var conn = new TorlatecConnection(APITarget.Production);
            // Even though the target is Production, the address comes from the environment
            // variable the fixture set.
            Assert.Equal(f.Server.Server, conn.Server);
            var s = new Session(conn);
            Assert.Equal(ErrorCodes.Succeeded, s.LoginAsync(ServerFixture.User, ServerFixture.Password, LoginType.API, Guid.Empty).Result);
            Assert.True(s.LoggedIn);
            Assert.Equal(ServerFixture.User, s.LoginId);
            // IsLoggedIn answers with an error code, checked alongside the local LoggedIn flag
            // before logging out.
            Assert.Equal(ErrorCodes.Succeeded, s.IsLoggedIn().Result);
            s.LogOut().Wait();
            Assert.False(s.LoggedIn);
        }

        [Fact]
        public void WrongPasswordAndCallsBeforeLogInAreRefused()
        {
            var s = new Session(new TorlatecConnection(APITarget.Production));
            Assert.Equal(ErrorCodes.InvalidPassword, s.LoginAsync(ServerFixture.User, "wrong", LoginType.API, Guid.Empty).Result);
            Assert.False(s.LoggedIn);

            // Without a login, session calls return null and leave the reason in LastError instead
            // of throwing.
            Assert.Null(s.GetCompanies().Result);
            Assert.Equal(ErrorCodes.NotLoggedIn, s.LastError);
            // A query API built without a company reports NoSessionOrContext rather than
            // NotLoggedIn.
            var api = new QueryAPI(s, null);
            Assert.Null(api.Query<GLAccountClient>().Result);
            Assert.Equal(ErrorCodes.NoSessionOrContext, api.LastError);
        }

        [Fact]
        public void CompaniesAreCreatedListedAndOpened()
        {
            var s = ServerFixture.LogIn();
            var comp = ServerFixture.NewCompany(s, "Companies A/S", false);
            Assert.NotEqual(0, comp.RowId);
            Assert.Contains(s.GetCompanies().Result, c => c.RowId == comp.RowId && c.Name == "Companies A/S");

            var opened = s.OpenCompany(comp.RowId).Result;
            Assert.Equal("Companies A/S", opened.Name);
            // GetOpenCompany returns the very instance OpenCompany produced, not a copy, which is
            // why the change to UserTables below is visible.
            Assert.Same(opened, s.GetOpenCompany(comp.RowId));
            // Opened again after its user tables are gone on the server, the company drops them.
            opened.UserTables = new System.Collections.Generic.List<TableHeader> { new TableHeaderClient() };
            // Waits with a five-second timeout so that a reopen which hangs fails the test instead
            // of blocking the run.
            Assert.True(s.OpenCompany(comp.RowId).Wait(5000));
            Assert.Null(opened.UserTables);

            // An id that no company has gives null, with RecordNotFound left in LastError.
            Assert.Null(s.OpenCompany(987654).Result);
            Assert.Equal(ErrorCodes.RecordNotFound, s.LastError);
        }

        [Fact]
        public void RowsAreInsertedReadUpdatedAndDeleted()
        {
            var s = ServerFixture.LogIn();
            var comp = ServerFixture.NewCompany(s, "Crud A/S");
            var api = new CrudAPI(s, comp);
            var accounts = new[] { Account("1000", "Cash"), Account("2000", "Bank"), Account("3000", "Sales") };
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(accounts).Result);
            // Insert writes the server-assigned RowIds back into the objects passed in; three
            // distinct non-zero ids show that each row got its own.
            Assert.Equal(3, accounts.Select(a => a.RowId).Where(id => id != 0).Distinct().Count());
            // CompanyId is stamped from the company the CrudAPI was built with.
            Assert.All(accounts, a => Assert.Equal(comp.RowId, a.CompanyId));
            // Account numbers act as the key, so a second 1000 is refused with RecordExists.
            Assert.Equal(ErrorCodes.RecordExists, api.Insert(Account("1000", "Again")).Result);

            // Read fills the object from its key: only Account is set here, and RowId and Name
            // come back from the server.
            var read = new GLAccountClient { Account = "2000" };
            Assert.Equal(ErrorCodes.Succeeded, api.Read(read).Result);
            Assert.Equal(accounts[1].RowId, read.RowId);
            Assert.Equal("Bank", read.Name);

            var modified = new GLAccountClient();
            // The two-argument Update takes the original and a changed copy; Copy clones
            // accounts[0] so that only Name differs between them.
            StreamingManager.Copy(accounts[0], modified);
            modified.Name = "Cash box";
            Assert.Equal(ErrorCodes.Succeeded, api.Update(accounts[0], modified).Result);
            accounts[2].Name = "Revenue";
            // The one-argument Update sends the object as changed in place.
            Assert.Equal(ErrorCodes.Succeeded, api.Update(accounts[2]).Result);

            Assert.Equal(ErrorCodes.Succeeded, api.Delete(accounts[1]).Result);
            Assert.Equal(ErrorCodes.RecordNotFound, api.Read(accounts[1]).Result);
            // Deleting the same row a second time gives RecordNotFound rather than Succeeded.
            Assert.Equal(ErrorCodes.RecordNotFound, api.Delete(accounts[1]).Result);
            Assert.Equal(new[] { "1000 Cash box", "3000 Revenue" }, Names(api.Query<GLAccountClient>().Result));

            var costs = Account("4000", "Costs");
            modified.Name = "Petty cash";
            // MultiCrud does inserts, updates and deletes in one call: costs is inserted and gets
            // a RowId, modified renames 1000, and accounts[2] (3000) is removed.
            Assert.Equal(ErrorCodes.Succeeded, api.MultiCrud(new[] { costs }, new[] { modified }, new[] { accounts[2] }).Result);
            Assert.NotEqual(0, costs.RowId);
            Assert.Equal(new[] { "1000 Petty cash", "4000 Costs" }, Names(api.Query<GLAccountClient>().Result));
            // Only deletes: no rows come back, and the session stays logged in.
            Assert.Equal(ErrorCodes.Succeeded, api.MultiCrud(null, (GLAccountClient[])null, new[] { costs }).Result);
            Assert.True(s.LoggedIn);
            Assert.Equal(new[] { "1000 Petty cash" }, Names(api.Query<GLAccountClient>().Result));
        }

        [Fact]
        public void DeletingAListChecksTheCompanyOfItsRows()
        {
            var s = ServerFixture.LogIn();
            var api = new CrudAPI(s, ServerFixture.NewCompany(s, "Mine A/S"));
            var other = new CrudAPI(s, ServerFixture.NewCompany(s, "Theirs A/S"));
            var theirs = Account("1000", "Cash");
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(Account("1000", "Cash")).Result);
            // Insert sets theirs.CompanyId to the other company, and the list delete below checks
            // that value.
            Assert.Equal(ErrorCodes.Succeeded, other.Insert(theirs).Result);

            // A row of another company is refused, and the own row with that key stays.
            Assert.IsType<TorlatecException>(Record.Exception(() => { api.Delete(new[] { theirs }); }));
            // A read with a null name still finds the row by its account number alone.
            Assert.Equal(ErrorCodes.Succeeded, api.Read(Account("1000", null)).Result);
            // A row that was never loaded is deleted by its key, as it is when deleted alone.
            Assert.Equal(ErrorCodes.Succeeded, api.Delete(new[] { Account("1000", null) }).Result);
            Assert.Equal(ErrorCodes.RecordNotFound, api.Read(Account("1000", null)).Result);
        }

        [Fact]
        public void QuerySortsOnTheClientAndAcceptsWhereText()
        {
            var s = ServerFixture.LogIn();
            var api = new CrudAPI(s, ServerFixture.NewCompany(s, "Sort A/S"));
            // Account 1000 is given no name, for the sort by Name below.
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] { Account("1000", null), Account("2000", "Bank"), Account("3000", "Cash"), Account("4000", "Debtors") }).Result);

            // A row without a value sorts last when ascending.
            var byName = new PropValuePair { Nodetype = SelectType.Order, Prop = "Name" };
            Assert.Equal(new[] { "2000", "3000", "4000", "1000" }, api.Query<GLAccountClient>(new[] { byName }).Result.Select(a => a.Account));
            // A where text comparing with == passes the client's check.
            Assert.NotNull(api.Query<GLAccountClient>(new[] { new PropValuePair { Nodetype = SelectType.WhereFromString, Arg = "Account == \"2000\"" } }).Result);
        }

        [Fact]
        public void QueryFiltersRows()
        {
            var s = ServerFixture.LogIn();
            var api = new CrudAPI(s, ServerFixture.NewCompany(s, "Query A/S"));
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] { Account("1000", "Cash"), Account("1100", "Bank"), Account("2000", "Debtors"), Account("3000", "Sales") }).Result);

            // Builds the where elements for Account the same way a filter field would from typed
            // text.
            PropValuePair[] Where(string input) => new[] { PropValuePair.GenereteWhereElements("Account", typeof(string), input) };
            // "1000..2000" is inclusive at both ends: 1000, 1100 and 2000 match, while 3000 does
            // not.
            Assert.Equal(new[] { "1000 Cash", "1100 Bank", "2000 Debtors" }, Names(api.Query<GLAccountClient>(Where("1000..2000")).Result));
            // ";" separates alternatives, each matched exactly, so only 1000 and 3000 are
            // returned.
            Assert.Equal(new[] { "1000 Cash", "3000 Sales" }, Names(api.Query<GLAccountClient>(Where("1000;3000")).Result));
            // "1*" matches numbers that start with 1, which are 1000 and 1100.
            Assert.Equal(new[] { "1000 Cash", "1100 Bank" }, Names(api.Query<GLAccountClient>(Where("1*")).Result));
            // Lowercase "bank" still finds Bank, so the Name match ignores case.
            Assert.Equal(new[] { "1100 Bank" }, Names(api.Query<GLAccountClient>(new[] { PropValuePair.GenereteWhereElements("Name", typeof(string), "bank") }).Result));

            // When nothing matches, the result is an empty array rather than null, and LastError
            // says NoRecords.
            Assert.Empty(api.Query<GLAccountClient>(Where("9000")).Result);
            Assert.Equal(ErrorCodes.NoRecords, api.LastError);
        }

        [Fact]
        public void QueryGivesDetailsOfTheirMaster()
        {
            var s = ServerFixture.LogIn();
            var api = new CrudAPI(s, ServerFixture.NewCompany(s, "Journal A/S"));
            var day = new GLDailyJournalClient { Journal = "DAY", Name = "Daily" };
            var cash = new GLDailyJournalClient { Journal = "CASH", Name = "Cash" };
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] { day, cash }).Result);

            GLDailyJournalLineClient Line(GLDailyJournalClient journal, string text)
            {
                var line = new GLDailyJournalLineClient { Text = text };
                // SetMaster ties each line to its journal; both queries below select and group
                // lines by this link.
                line.SetMaster(journal);
                return line;
            }
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] { Line(day, "one"), Line(cash, "two"), Line(day, "three") }).Result);

            // Passing a master to Query returns only that master's lines: DAY owns "one" and
            // "three", but not CASH's "two".
            Assert.Equal(new[] { "one", "three" }, api.Query<GLDailyJournalLineClient>(day).Result.Select(l => l.Text).OrderBy(t => t));

            // In the master/detail query, empty master and detail objects choose the two types,
            // and each result pairs one journal with its lines.
            var md = api.Query(new GLDailyJournalClient(), null, null, new GLDailyJournalLineClient(), null).Result;
            Assert.Equal(new[] { "CASH: two", "DAY: one,three" }, md.Select(m => ((GLDailyJournalClient)m.Master).Journal + ": "
                + string.Join(",", m.Details.Cast<GLDailyJournalLineClient>().Select(l => l.Text).OrderBy(t => t))).OrderBy(x => x));
        }

        [Fact]
        public void RecordsReadBackWholeFromTheStream()
        {
            ServerFixture.LogIn();
            // A key too long for the lookup is skipped, and the fields after it still read.
            var acc = (GLAccountClient)StreamingManager.Clone(new GLAccountClient { _Account = "1000", _PrimoAccount = new string('P', 1001), _Dim1 = "D1" });
            Assert.Equal("D1", acc._Dim1);

            // Each record of a stream keeps its own table.
            var cs = StreamingManagerReuse.Create();
            cs.ToStream(new[] { new TableData(5), new TableData(6) });
            // ToArray reads the bytes back as TableData rows at the current API version; TableNo 5
            // and 6 must stay with their own rows.
            var rows = StreamingManager.ToArray(typeof(TableData), cs.ToByteArrayAndExit(), APIVersion.CurrentVersion, 0);
            Assert.Equal(new[] { 5, 6 }, rows.Cast<TableData>().Select(t => t.TableNo));

            // A table header written for an older client reads back.
            var old = StreamingManagerReuse.Create();
            // The writer targets version 70, and the same version is passed when the bytes are
            // read back.
            old.ClientAPIVersion = 70;
            old.ToStream(new TableHeader { _Name = "Cars", _Prompt = "Our cars" });
            Assert.Equal("Our cars", ((TableHeader)StreamingManager.CreateClass(typeof(TableHeader), old.ToByteArrayAndExit(), 70, 0))._Prompt);

            // The bank-as-offset flag and the days slip keep their own bits.
            var bank = (BankStatement)StreamingManager.Clone(new BankStatement { _DaysSlip = 3, _BankAsOffset = true });
            Assert.Equal(3, bank._DaysSlip);
            Assert.True(bank._BankAsOffset);

            // A document with user fields written for a client without them leaves the next one whole.
            var docs = StreamingManagerReuse.Create();
            docs.ClientAPIVersion = 74;
            var withFields = new Document { _Text = "one" };
            // Only the first document carries a user field, so the second document shows whether
            // the reader stays aligned after passing over it.
            withFields.SetUserFields(new object[] { "x" });
            docs.ToStream(new[] { withFields, new Document { _Text = "two" } });
            Assert.Equal(new[] { "one", "two" }, StreamingManager.ToArray(typeof(Document), docs.ToByteArrayAndExit(), 74, 0).Cast<Document>().Select(d => d._Text));
        }

        [Fact]
        public void TriggersAndCalculatedFields_LoadParseAndRun()
        {
            var s = ServerFixture.LogIn();
            var api = new CrudAPI(s, ServerFixture.NewCompany(s, "Scripts A/S"));
            var rec = new GLAccountClient { _Account = "1000", _Name = "Cash", _CurBalance = 12345 };
            // The script sets two fields: Name from Account, and _Percentage from comparing
            // CurBalance with 100.
            var trigger = new TableTrigger { _Script = "Name = Account + ' bank'; _Percentage = CurBalance > 100" };
            // "Name = " is cut off and does not parse.
            var broken = new TableTrigger { _Script = "Name = " };
            var field = new TableProperty { _Script = "CurBalance * 2", _PropertyType = CustomTypeCode.Double };
            // GLAccountClient has no member Foo, so this calculated field is refused when loading.
            var unknown = new TableProperty { _Script = "Foo + 1", _PropertyType = CustomTypeCode.Double };
            trigger.SetMaster(rec); broken.SetMaster(rec); field.SetMaster(rec); unknown.SetMaster(rec);
            // Triggers and calculated fields are stored as rows under the account as their master,
            // all in one insert of mixed types.
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new TorlatecBaseEntity[] { trigger, broken, field, unknown }).Result);

            var triggers = new DynamicTriggers();
            triggers.Load(api).Wait();
            Assert.True(triggers.HasValues);
            // SpinUntil gives HasValues up to five seconds to hold before GetProps is called.
            Assert.True(SpinWait.SpinUntil(() => triggers.HasValues, 5000));
            var run = triggers.GetProps(rec);
            Assert.Single(run);  // a script that does not parse is dropped
            // Evaluate runs the parsed trigger on rec, changing its fields in place.
            run[0].expr.Evaluate(rec, null);
            Assert.Equal("1000 bank", rec._Name);
            Assert.True(rec._Percentage);

            var props = new DynamicsProperty();
            props.Load(api).Wait();
            Assert.True(props.HasValues);
            Assert.True(SpinWait.SpinUntil(() => props.HasValues, 5000));
            var calc = Assert.Single(props.GetProps(rec));  // a name the record does not have is refused
            // 246.9 is 2 × 123.45, so a _CurBalance of 12345 reads as a CurBalance of 123.45,
            // which also makes the trigger's CurBalance > 100 true; the comparison uses nine
            // decimals.
            Assert.Equal(246.9, (double)UtilFunctions.GetCalculatedFieldValue(calc, rec, out var evaluating), 9);
            // a record without the member fails once, and the field is switched off
            Assert.True(double.IsNaN((double)UtilFunctions.GetCalculatedFieldValue(calc, new object(), out evaluating)));
            Assert.True(calc.HasException);
            // Once switched off, the field returns null even for a record that has the member.
            Assert.Null(UtilFunctions.GetCalculatedFieldValue(calc, rec, out evaluating));
        }
    }
}

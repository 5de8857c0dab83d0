/*
 * Checks the client's session, company administration, user, job, diagnostics, subscription,
 * numbering, SQL, change log, lookup and mail calls against the server that ServerFixture
 * provides. Most tests log in and make a company of their own through Open; two need only the
 * login. Every call returns a task: R waits for it with a time limit, and AllOk runs a list of
 * calls one after another, each expected to give Succeeded. Many assertions expect null, empty,
 * zero or Succeeded, together with LastError, so they check how the client turns those answers
 * into results and error codes.
 */
using System;
using System.Threading.Tasks;
using Melleza.Admin.API;
using Melleza.API.Admin;
using Torlatec.API.Internal;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Xunit;
using DCInvoiceAPI = Torlatec.API.DebtorCreditor.InvoiceAPI;

namespace Torlatec.Tests
{
    /// <summary>
    /// Session, company administration and admin jobs against the stand-in,
    /// which answers these methods with the plain answer of their call form.
    /// </summary>
    public class SessionAndAdminJobTests : IClassFixture<ServerFixture>
    {
        const ErrorCodes Ok = ErrorCodes.Succeeded;

        /// <summary>
        /// The fixture is not kept. Taking it as a constructor parameter is enough for xUnit to
        /// create it once and share it with every test in this class.
        /// </summary>
        public SessionAndAdminJobTests(ServerFixture f) { }

        /// <summary>
        /// The result of a call, which must come within seconds.
        /// </summary>
        static T R<T>(Task<T> t)
        {
            // Wait gives false after 10000 ms, so a call that never answers fails the test with
            // "no answer" instead of hanging it. Result then returns the value, or rethrows a
            // faulted task's exception inside an AggregateException.
            Assert.True(t.Wait(10000), "no answer");
            return t.Result;
        }

        /// <summary>
        /// One call after the other (Mono's WCF client builds a serializer on the first call of an
        /// operation without a lock); each must succeed.
        /// </summary>
        static void AllOk(params Func<Task<ErrorCodes>>[] calls)
        {
            // Each lambda is invoked only inside the loop, so a call starts after the previous one
            // has answered. Passing tasks that were already started would let them run at once.
            foreach (var call in calls)
                Assert.Equal(Ok, R(call()));
        }

        static (Session, Company) Open(string name)
        {
            // Gives a logged-in session and a new company with the given name on it.
            var s = ServerFixture.LogIn();
            return (s, ServerFixture.NewCompany(s, name));
        }

        [Fact]
        public void OwnPasswordPreferencesAndDefaults()
        {
            var (s, comp) = Open("Own A/S");
            // The test expects the session's own user record to show the new default company at
            // once.
            s.SetDefaultCompany(comp.RowId);
            Assert.Equal(comp.RowId, s.User._DefaultCompany);
            // RecoverPassword runs on a new session over the same connection, one that has not
            // logged in.
            AllOk(() => s.ChangePassword(ServerFixture.Password, "new"), () => new Session(s.Connection).RecoverPassword(ServerFixture.User),
                () => new Torlatec.API.System.UserAPI(s).CopyUserLayout("bob"), () => new EmployeeAPI(s, comp).SetPasswordOnEmployee("pw"));
            // Marking the preference as changed and saving it is expected to clear the flag again.
            s.Preference.Updated = true;
            s.UpdateUserPreference();
            Assert.False(s.Preference.Updated);
        }

        [Fact]
        public void ErrorsReportsAndServerMessages()
        {
            var (s, comp) = Open("Errors A/S");
            Assert.Empty(R(s.GetErrors()));
            var api = new CrudAPI(s, comp);
            Assert.Empty(R(api.GetErrors()));

            // Throwing and catching the exception, instead of only creating it, gives it a stack
            // trace before it is reported.
            try { throw new InvalidOperationException("boom"); }
            catch (Exception ex) { api.ReportException(ex, "while testing"); }
            Assert.Equal(Ok, R(s.MessageRecieved(1, comp.RowId)));

            // A session whose cookie the server has forgotten is told so, and raises LoggedOut.
            var copy = new Session(s.Connection);
            // The copy takes over the state that s serializes, so both sessions carry the same
            // login.
            copy.FromArray(s.ToArray());
            var raised = new System.Collections.Generic.List<UserNotificationType>();
            // Collects every notification, so Assert.Single below also proves that exactly one is
            // raised.
            copy.NotificationRaised += raised.Add;
            // Logging s out ends the login that the copy still holds.
            s.LogOut().Wait();
            Assert.Null(R(copy.OpenCompany(comp.RowId)));
            Assert.False(copy.LoggedIn);
            Assert.Equal(UserNotificationType.LoggedOut, Assert.Single(raised));
        }

        [Fact]
        public void ExchangeRate()
        {
            var (s, comp) = Open("Rates A/S");
            Assert.Equal(0d, R(s.ExchangeRate(Currencies.EUR, Currencies.DKK, DateTime.Today, comp)));
        }

        [Fact]
        public void SessionIsKeptAndFoundByCookie()
        {
            var s = ServerFixture.LogIn();
            var cookie = s.GetCookie();
            // A second GetCookie is expected to return the cookie already made, not a new one.
            Assert.Equal(cookie, s.GetCookie());
            // The lookup is expected to give back the same Session instance, not a copy.
            Assert.Same(s, Session.GetSessionFromCookie(cookie));
            s.DeleteCookie();
            Assert.Null(Session.GetSessionFromCookie(cookie));
            s.LogOut().Wait();
            // After logout, reading LogoutCookie is expected to throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => s.LogoutCookie);
        }

        [Fact]
        public void CompanyLifecycle()
        {
            var (s, comp) = Open("Life A/S");
            var other = ServerFixture.NewCompany(s, "Copy A/S", false);
            var api = new CompanyAPI(s, comp);
            // The calls run in the order given, and each is expected to succeed, including those
            // after Delete and EraseCompany.
            AllOk(() => api.CopyBaseData(other, comp, true, true, true, true, true, true, true, true), () => api.CreateCopy("Copy 2", true, false, true),
                () => api.Delete(), () => api.Undelete(), () => api.Deactivate(), () => api.Activate(), () => api.RefreshCache(), () => api.SwapDoInvoice(),
                () => api.EraseAllTransactions(ServerFixture.Password), () => api.EraseCompany(ServerFixture.Password), () => api.GDPRCleanup());
            Assert.Null(R(api.GDPRTextCleanup()));
            // SetServerValue is neither awaited nor checked. Only the read that follows is
            // asserted.
            api.SetServerValue("v", comp.RowId);
            Assert.Null(R(api.GetServerValue(comp.RowId)));
            // A null server value still leaves LastError at Succeeded, so null here is not
            // reported as an error.
            Assert.Equal(Ok, api.LastError);

            s.LogOut().Wait();
            // The task is not awaited, so this checks that the call itself throws
            // TorlatecException once the session has logged out.
            Assert.IsType<TorlatecException>(Record.Exception(() => { api.RefreshCache(); }));
        }

        [Fact]
        public void CompanyAccess()
        {
            var (s, comp) = Open("Access A/S");
            // A company object with only a name set is expected to be refused when the API is
            // constructed.
            Assert.Throws<TorlatecException>(() => new CompanyAccessAPI(s, new CompanyClient { _Name = "Fake" }));
            var api = new CompanyAccessAPI(s, comp);
            AllOk(() => api.GiveAccountantAccess(null, 0xFF), () => api.GiveNewUserAccess("bob@b.dk", (CompanyPermissions)3), () => api.TransferOwnershipOfCompany(2),
                () => api.GiveCompanyAccess(2, 3), () => api.RemoveCompanyAccess(2), () => api.DenyCompanyAccess(2));
            Assert.Equal(0L, R(api.GetAccountantRights()));
            Assert.Null(R(api.GetUserRequests(new CompanyUserAccess())));
            Assert.Null(R(api.GetUserRights(new CompanyUserAccess())));
        }

        [Fact]
        public void CreateUserDecodesUidAndError()
        {
            var s = ServerFixture.LogIn();
            var user = new User { _LoginId = "bob" };
            Assert.Equal(0, R(new CreateUserAPI(s).Create(user, "pw")));
            // The returned 0 is expected to leave the user's Uid at 0 as well.
            Assert.Equal(0, user.Uid);
            // Not logged in: the server's NotLoggedIn comes back in the low bits of the long.
            var api = new CreateUserAPI(new Session(s.Connection));
            Assert.Equal(0, R(api.Create(user, "pw")));
            // The call returns 0 and the decoded error goes to LastError instead.
            Assert.Equal(ErrorCodes.NotLoggedIn, api.LastError);
        }

        [Fact]
        public void AdminUsers()
        {
            var (s, comp) = Open("Admin A/S");
            var api = new Melleza.API.Admin.UserAPI(s, comp);
            Assert.Null(R(api.GetLoginInfo(new UserLoginInfo())));
            api.AcceptTerms();
            // AssignUserToPartner is called once with no partner and once with a partner whose
            // _Pid is 5.
            AllOk(() => api.RemoveLogin(new UserLoginInfo { _Uid = 1, _LoginTime = DateTime.Now }), () => api.ChangePassword(ServerFixture.Password, "new", "bob"),
                () => api.AssignUserToPartner(null, s.User, true, false), () => api.AssignUserToPartner(new Accountant { _Pid = 5 }, s.User, true, true));
            Assert.Null(R(api.GetPartners(new Accountant(), CountryCode.Denmark)));
        }

        [Fact]
        public void JobQueuesAndUserReports()
        {
            var (s, comp) = Open("Jobs A/S");
            var api = new JobAPI(s, comp);
            Assert.Null(R(api.GetJobQueueInfo(new JobQueueInfo())));
            // The second overload takes a queue name along with the record type.
            Assert.Null(R(api.GetJobQueueInfo(new JobInfo(), "queue")));
            AllOk(() => api.SetHoldState("queue", 1, 2), () => api.ForceRun(1));
            Assert.Null(R(api.GetReports(s.Uid)));
            api.SaveReport(new UserReport());

            var reports = new UserReportAPI(s);
            Assert.Null(R(reports.LoadForRun("report", 1)));
            Assert.Equal(Ok, R(reports.ChangeOwner(new UserReport(), "bob")));
        }

        [Fact]
        public void ServerDiagnostics()
        {
            var (s, comp) = Open("Log A/S");
            var api = new ServerlogAPI(s, comp);
            // Assert.Empty expects empty, non-null collections here, unlike the null answers
            // elsewhere in this file.
            Assert.Empty(R(api.CheckOpenTrans(new Serverlog(), false)));
            Assert.Empty(R(api.CountMethodCalls(new Serverlog())));
            Assert.Empty(R(api.ServerValues(new Serverlog())));
            // The empty answers leave LastError at Succeeded.
            Assert.Equal(Ok, api.LastError);
            Assert.Equal(0L, R(api.ServerCommand("cmd", "arg")));
            Assert.Null(R(api.ServerMethodNames()));
            Assert.Null(R(api.Download("file", 1000)));
        }

        [Fact]
        public void SubscriptionInvoicing()
        {
            var (s, comp) = Open("Subscription A/S");
            var api = new SubscriptionAPI(s, comp);
            var inv = new SubscriptionInvoice { _Pid = 1, _Sid = 2, _Date = DateTime.Today };
            var partnerInv = new PartnerInvoice { _Pid = 1, _Date = DateTime.Today };
            AllOk(() => api.GenerateInternalInvoice(100, DateTime.Today, 0, false), () => api.EmailSubscriptionInvoice(null, null, DateTime.Today),
                () => api.EmailSubscriptionInvoice(inv, false), () => api.PostInternalInvoice(null, inv, DateTime.Today, "DAY"),
                () => api.EmailPartnerInvoice(partnerInv, true), () => api.PostPartnerInvoice(partnerInv, false, "DAY"));
            Assert.Null(R(api.SubscriptionInvoicePDF(inv)));
        }

        [Fact]
        public void NumberSeries()
        {
            var (s, comp) = Open("Numbers A/S");
            var api = new NumberSerieAPI(s, comp);
            Assert.Equal(0L, R(api.GetNewNumber("INV")));
            Assert.Equal(0L, R(api.ViewNextNumber("INV")));
            api.SetNumber("INV", 10);
        }

        [Fact]
        public void UserDatabaseAndStoredProcedures()
        {
            var (s, comp) = Open("SQL A/S");
            var api = new UserSQLDB(s, comp);
            AllOk(() => api.GenerateDB("user", "pw"), () => api.SyncDB(new TableHeader()));
            // The array holds one value each of string, int, double, DateTime, bool, null, byte
            // and float, so every argument type passes through CallSP.
            var args = new object[] { "a", 1, 2.5, DateTime.Today, true, null, (byte)3, 1.5f };
            Assert.Equal(0L, R(api.CallSP("sp", args)));
            // The type codes are given position by position for the same eight arguments, with
            // CTLong used for the null.
            Assert.Equal(0L, R(api.CallSP("sp", args, new[] { CustomTypeCode.CTString, CustomTypeCode.CTLong, CustomTypeCode.CTDouble,
                CustomTypeCode.CTDate, CustomTypeCode.CTBool, CustomTypeCode.CTLong, CustomTypeCode.CTByte, CustomTypeCode.CTDouble2 })));
            api.CallSPNoResponse("sp", args);
            // 300 does not fit in a byte, whose range is 0 to 255, so converting it as CTByte is
            // expected to throw OverflowException. It is thrown by the call itself, because the
            // task is not awaited.
            Assert.IsType<OverflowException>(Record.Exception(() => { api.CallSP("sp", new object[] { 300 }, new[] { CustomTypeCode.CTByte }); }));
        }

        [Fact]
        public void FieldChangeLog()
        {
            var (s, comp) = Open("Logging A/S");
            var api = new LoggingAPI(s, comp);
            Assert.Null(R(api.GetPropertyNames(new GLAccountClient())));
            // The same record type is passed as both the old and the new value.
            Assert.Equal(Ok, R(api.FillChangeValues(new TableFieldChangeLog(), new GLAccountClient(), new GLAccountClient())));
        }

        [Fact]
        public void RegisterLookups()
        {
            var (s, comp) = Open("Lookup A/S");
            var api = new UtilityAPI(s, comp);
            Assert.Null(R(api.LookupCVR("12345678", CountryCode.Denmark)));
            Assert.Null(R(api.LookupCity(CountryCode.Denmark, "8000")));
            Assert.Null(R(api.LookupCityAndAddress(CountryCode.Denmark, "8000", "1")));
            // The three lookups answer null without setting an error.
            Assert.Equal(Ok, api.LastError);
        }

        [Fact]
        public void EmailAndSmtpTests()
        {
            var (s, comp) = Open("Mail A/S");
            var mail = new EmailAPI(s, comp);
            // The mail has one recipient and one attachment of a single byte.
            var content = new EmailAPI.EmailContent { To = "a@b.dk", Attachments = new[] { new EmailAPI.EmailAttachment { Attachment = new byte[] { 1 } } } };
            Assert.Equal(Ok, R(mail.Send("SMTP", content)));

            var smtp = new CompanySMTP { _Number = "SMTP", _Host = "mail", _Ssl = true };
            // The SMTP record is stored first, so the test calls below work on a record that
            // exists.
            Assert.Equal(Ok, R(new CrudAPI(s, comp).Insert(smtp)));
            // DCInvoiceAPI is the alias for the debtor and creditor InvoiceAPI. Its TestSMTP takes
            // a debtor email setup instead of the company SMTP record.
            AllOk(() => mail.TestSMTP(smtp, "a@b.dk"), () => new DCInvoiceAPI(s, comp).TestSMTP(new DebtorEmailSetup(), "a@b.dk"));
        }
    }
}

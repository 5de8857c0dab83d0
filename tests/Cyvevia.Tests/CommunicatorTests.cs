using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Enum;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Model.Enum;
using ForetagsplatsenServer;
using Newtonsoft.Json.Linq;
using Xunit;

// The communicator keeps its client, language and service URL in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyvevia.Tests
{
    /// <summary>
    /// The stand-in server on a free localhost port, with one company imported from a SIE file.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Organization number of the company that the fixture imports; tests look the company up
        /// on the server by this value and pass it to every company-scoped call.
        /// </summary>
        public const string Bic = "556677-8899";
        /// <summary>
        /// One server for the whole test class, with a user, a password and an agency short name;
        /// several tests expect "byra" as the first agency id.
        /// </summary>
        public readonly Server Server = new Server("anna", "secret", "byra");
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so each fixture gets its own
        /// folder under the temp path; Dispose deletes it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "cyvevia-" + Guid.NewGuid().ToString("N"));

        public StandIn()
        {
            // The folder must exist before Sie or File writes into it.
            Directory.CreateDirectory(Folder);
            // A communicator of its own signs in only to run the import, which happens once per
            // fixture, before any test constructor runs.
            var communicator = new CommunicatorClass();
            communicator.SetServiceUrl(Server.Url);
            communicator.InitNew("anna", "secret");
            // Empty agency and default import data; the file holds the organization number, a name
            // and two fiscal years (RAR 0 for 2023, RAR -1 for 2022). Year(2022), Year(2023) and
            // the chart-connecting test rely on exactly these two years.
            communicator.SieImport("", new ImportDataClass(), Sie("company.se",
                "#ORGNR " + Bic + "\r\n#FNAMN \"Exempel AB\"\r\n#RAR 0 20230101 20231231\r\n#RAR -1 20220101 20221231\r\n"));
        }

        /// <summary>
        /// Writes a SIE file in code page 437, as the communicator reads it.
        /// </summary>
        public string Sie(string name, string text)
        {
            // In the SieImport test the file is written with "¢" and the server is expected to
            // record "ø", so the name the server keeps follows how the communicator decodes these
            // bytes, not the character passed in.
            return File(name, Encoding.GetEncoding(437).GetBytes(text));
        }

        /// <summary>
        /// Overwrites any file of the same name in the fixture folder and returns the full path
        /// that the upload calls take.
        /// </summary>
        public string File(string name, byte[] data)
        {
            string path = Path.Combine(Folder, name);
            System.IO.File.WriteAllBytes(path, data);
            return path;
        }

        public void Dispose()
        {
            // Stops the server before removing the folder; the recursive delete removes every file
            // the tests wrote.
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The StandIn fixture is created once and shared; this class is built anew for each test, so
    /// each test signs in again.
    /// </summary>
    public class CommunicatorTests : IClassFixture<StandIn>
    {
        private readonly StandIn standIn;
        private readonly CommunicatorClass communicator;

        public CommunicatorTests(StandIn standIn)
        {
            this.standIn = standIn;
            communicator = new CommunicatorClass();
            communicator.SetServiceUrl(standIn.Server.Url);
            // InitNew returns null for a wrong password, so this assert makes every test fail at
            // once if signing in fails.
            Assert.NotNull(communicator.InitNew("anna", "secret"));
        }

        /// <summary>
        /// The company is fetched from the server on each use, so assertions see its state after
        /// the call under test.
        /// </summary>
        private Company Company => standIn.Server.Company(StandIn.Bic);

        /// <summary>
        /// Picks the fiscal year whose "start" string begins with the year and a hyphen; for 2023
        /// "2023-01-01…" matches. Single throws if no year or more than one year matches.
        /// </summary>
        private JObject Year(int year) => Company.FiscalYears.Single(x => ((string)x["start"]).StartsWith(year + "-"));

        [Fact]
        public void InitNew_ReturnsTokenAndSecret_OrNullForAWrongPassword()
        {
            // The returned token string has 72 characters, the length InitReuse checks for.
            Assert.Equal(72, new CommunicatorClass().InitNew("anna", "secret").Length);
            Assert.Null(new CommunicatorClass().InitNew("anna", "wrong"));
        }

        [Fact]
        public void InitReuse_AcceptsTheStoredToken_AndRejectsOthers()
        {
            string token = new CommunicatorClass().InitNew("anna", "secret");
            // A string of the wrong length gives UnknownError; two GUID strings of 36 characters
            // each make 72 characters, which the server never issued, so that call gives
            // AuthorizationFailed.
            Assert.Equal(InitReuseResultEnum.UnknownError, communicator.InitReuse("too short"));
            Assert.Equal(InitReuseResultEnum.AuthorizationFailed, communicator.InitReuse(Guid.NewGuid() + Guid.NewGuid().ToString()));
            Assert.Equal(InitReuseResultEnum.Success, communicator.InitReuse(token));
            // A new communicator lists agencies without signing in, because InitReuse set the
            // static client.
            Assert.Equal("byra", new CommunicatorClass().GetAgencies()[0].Id);
        }

        [Fact]
        public void SetServiceUrl_PointsLaterSignInsAtTheOtherServer()
        {
            // A second server with another agency name, so the agency id shows which server
            // answered.
            using (var other = new Server("anna", "secret", "annan"))
            {
                // The URL is static, so setting it through this instance also sends the new
                // instance's sign-in to the other server; the next test's constructor points it
                // back.
                communicator.SetServiceUrl(other.Url);
                var second = new CommunicatorClass();
                second.InitNew("anna", "secret");
                Assert.Equal("annan", second.GetAgencies()[0].Id);
            }
        }

        [Fact]
        public void GetText_UsesTheLanguageOrCulturePrefix_AndFallsBackToTheBareKey()
        {
            // Saved so the finally block can put back the thread's culture for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                communicator.SetLanguage("sv");
                Assert.Equal("Företaget hittades inte.", CommunicatorClass.GetText("CompanyIdNotFound"));
                communicator.SetLanguage("de");
                // "de" gives the English text, the same as the bare key.
                Assert.Equal("The company was not found.", CommunicatorClass.GetText("CompanyIdNotFound"));
                // With an empty language the current culture is used, so the sv-SE culture set
                // next makes the known group names Swedish.
                communicator.SetLanguage("");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("sv-SE");
                Assert.Equal("Nettoomsättning", new ChartOfAccountsClass().ApiChartOfAccounts.knownGroups.netSales.name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                // Resets the static language so that later tests get the English messages they
                // compare against.
                communicator.SetLanguage("");
            }
        }

        [Fact]
        public void LoginUrls_SignTheBrowserIn()
        {
            // The general login URL carries an empty Service value; the rest of the query after
            // "&" is not checked.
            Assert.StartsWith(standIn.Server.Url + "Account/Login?Service=&", communicator.GetLoginUrl());
            string url = communicator.GetCompanyServiceLoginUrl(StandIn.Bic, "Rapport");
            Assert.StartsWith(standIn.Server.Url + "Account/Login/" + StandIn.Bic + "?Service=Rapport&", url);
            // Downloading the company login URL with WebClient shows that the server accepts the
            // link and signs the browser in for that company and service.
            Assert.Contains("Signed in to Exempel AB (Rapport)", new WebClient().DownloadString(url));
        }

        [Fact]
        public void GetAgencies_ListsAgenciesByShortNameWithTheirCompanies()
        {
            var agency = (AgencyClass)communicator.GetAgencies()[0];
            Assert.Equal("byra", agency.Id);
            // Single fails if the agency lists the company zero times or more than once.
            var company = agency.Single(x => x.BusinessIdentityCode == StandIn.Bic);
            Assert.Equal(Company.Id, company.Id);
            Assert.Equal("Exempel AB", company.Name);

            // A failed company list leaves nothing cached, so the next call reads the list again.
            using (var other = new Server("anna", "secret", "annan"))
            {
                communicator.SetServiceUrl(other.Url);
                var second = new CommunicatorClass();
                second.InitNew("anna", "secret");
                // An agency under an empty short name whose company list cannot be found makes
                // GetAgencies throw; after the entry is removed, the same instance reads the list
                // again and returns only "annan".
                other.Agencies[""] = "Tom";  // its company list is not found
                Assert.ThrowsAny<Exception>(() => second.GetAgencies());
                other.Agencies.Remove("");
                Assert.Equal(new[] { "annan" }, ((AgenciesClass)second.GetAgencies()).Select(x => x.Id));
            }
        }

        [Fact]
        public void GetCompanyId_FindsTheCompany_OrThrowsTheLocalizedMessage()
        {
            Assert.Equal(Company.Id, communicator.GetCompanyId("byra", StandIn.Bic));
            // An unknown organization number with an empty agency throws; the message is the
            // English text, because the language is reset after each use.
            Assert.Equal("The company was not found.", Assert.ThrowsAny<Exception>(() => communicator.GetCompanyId("", "000000-0000")).Message);
        }

        [Fact]
        public void SieImport_CreatesTheCompanyAndYears_OrReportsTheFilesErrors()
        {
            // Fills the agency cache first, so finding the new company later shows that the import
            // reads the list again.
            communicator.GetAgencies();
            // Currency and chart id come from the import data; the test then expects "NOK" on the
            // created company's single fiscal year.
            var data = new ImportDataClass { Currency = "NOK", ChartOfAccountsId = "k2" };
            var result = communicator.SieImport("", data, standIn.Sie("new.se", "#ORGNR 559900-1122\r\n#FNAMN \"Fj¢rd AB\"\r\n#RAR 0 20240101 20241231\r\n"));
            Assert.True(result.Success && !result.HasErrors && !result.HasWarnings);
            // The agency list is read again, so the new company is found.
            Company created = standIn.Server.Company("559900-1122");
            Assert.Equal(created.Id, communicator.GetCompanyId("", "559900-1122"));
            Assert.Equal("Fjørd AB", created.Name);
            Assert.Equal("NOK", (string)created.FiscalYears.Single()["currency"]);

            // A file without ORGNR whose RAR line has only one date gives two errors: one on line
            // "2" that carries the RAR line's text, and one with line number "0".
            result = communicator.SieImport("byra", new ImportDataClass(), standIn.Sie("bad.se", "#FNAMN \"X\"\r\n#RAR 0 2024\r\n"));
            Assert.False(result.Success);
            Assert.Equal(new[] { "2", "0" }, result.Errors.Select(x => x.LineNo));
            Assert.Equal("#RAR 0 2024", result.Errors[0].Line);
        }

        [Fact]
        public void ChartOfAccountsClass_BuildsTheTreeByIds()
        {
            var chart = new ChartOfAccountsClass();
            // The add calls return the new node's id, or null when the parent id is unknown (the
            // next line) or when an interval is added to a plain account group (the "income" case
            // below).
            Assert.Equal("income", chart.AddAccountGroupToRoot(new AccountGroupClass { Id = "income", Name = "Income" }));
            Assert.Null(chart.AddAccountGroup("missing", new AccountGroupClass { Id = "x" }));
            Assert.Equal("sales", chart.AddAccountIntervalGroup("income", new AccountIntervalGroupClass { Id = "sales" }));
            Assert.Equal("sales", chart.AddAccountNumberInterval("sales", new AccountNumberIntervalClass { Start = "3000", End = "3099" }));
            Assert.Null(chart.AddAccountNumberInterval("income", new AccountNumberIntervalClass()));
            // For a subset reference the known group's name is returned.
            Assert.Equal("NetSales", chart.AddSubSetAccountGroupReference("NetSales", "sales"));
            // The known group Income can be replaced by the account group "income" but not by the
            // interval group "sales".
            Assert.False(chart.ReplaceKnownGroupWithAccountGroup("Income", "sales"));
            Assert.True(chart.ReplaceKnownGroupWithAccountGroup("Income", "income"));
            // Once Income has been replaced by an account group, a subset reference to it gives
            // null.
            Assert.Null(chart.AddSubSetAccountGroupReference("Income", "sales"));
            // The known group names are English here because the language is empty and the test
            // culture is not sv-SE.
            Assert.Equal("Net sales", chart.ApiChartOfAccounts.knownGroups.netSales.name);
            // The known group and the root's first child are the same object, not a copy.
            Assert.Same(chart.ApiChartOfAccounts.children[0], chart.ApiChartOfAccounts.knownGroups.income);
        }

        [Fact]
        public void SetChartsOfAccounts_SendsIntervalsAsAccountLists_AndUpdatesAnExistingChart()
        {
            var chart = new ChartOfAccountsClass { ChartOfAccountsId = "bas", Name = "BAS" };
            chart.AddAccountIntervalGroupToRoot(new AccountIntervalGroupClass { Id = "cash" });
            chart.AddAccountNumberInterval("cash", new AccountNumberIntervalClass { Start = "1910", End = "1912" });
            // Start and End may hold comma lists: 1910–1912 expands to three accounts and
            // "1930,1940" adds two, giving the five checked below.
            chart.AddAccountNumberInterval("cash", new AccountNumberIntervalClass { Start = "1930,1940", End = "1930,1940" });
            Assert.True(communicator.SetChartsOfAccounts("", StandIn.Bic, chart));
            chart.Name = "BAS 2023";
            // A second send with the same chart id updates the stored chart, so the name becomes
            // "BAS 2023".
            Assert.True(communicator.SetChartsOfAccounts("", StandIn.Bic, chart));

            JObject sent = Company.ChartsOfAccounts["bas"];
            Assert.Equal("BAS 2023", (string)sent["name"]);
            Assert.Equal("AccountListGroup", (string)sent["children"][0]["type"]);
            Assert.Equal(new[] { "1910", "1911", "1912", "1930", "1940" }, sent["children"][0]["accounts"].Values<string>());
        }

        [Fact]
        public void ConnectChartsOfAccounts_SetsTheLastOrEveryYear()
        {
            // LastYear sets the chart only on 2023, the later of the two imported years, and
            // leaves 2022 alone.
            Assert.True(communicator.ConnectChartsOfAccounts("", StandIn.Bic, "last", "sv-SE", ConnectChartsOfAccountsEnum.LastYear));
            Assert.Equal("last", (string)Year(2023)["chartOfAccountsId"]);
            Assert.NotEqual("last", (string)Year(2022)["chartOfAccountsId"]);

            // The expected values show the fourth argument ending up in each year's "currency"
            // field, for both years.
            Assert.True(communicator.ConnectChartsOfAccounts("", StandIn.Bic, "all", "en-GB", ConnectChartsOfAccountsEnum.AllYears));
            Assert.Equal(new[] { "en-GB", "en-GB" }, Company.FiscalYears.Select(x => (string)x["currency"]));
        }

        [Fact]
        public void GetFiscalYearId_MatchesBothDates_OrReturnsEmpty()
        {
            Assert.Equal((string)Year(2022)["id"], communicator.GetFiscalYearId("", StandIn.Bic, new DateTime(2022, 1, 1), new DateTime(2022, 12, 31)));
            // Both dates must match one year: a start in 2022 with an end in 2023 matches none,
            // and the result is an empty string.
            Assert.Equal("", communicator.GetFiscalYearId("", StandIn.Bic, new DateTime(2022, 1, 1), new DateTime(2023, 12, 31)));
        }

        [Fact]
        public void SetKeyFigureData_ReplacesTheYearsData()
        {
            string yearId = (string)Year(2023)["id"];
            var data = new KeyFigureDataClass { Id = "NetSales", Start = new DateTime(2023, 1, 1), End = new DateTime(2023, 3, 31), Value = 1250.5m };
            Assert.True(communicator.SetKeyFigureData("", StandIn.Bic, yearId, new object[] { data }));

            JToken sent = Company.KeyFigureData[yearId].Single();
            Assert.Equal("NetSales", (string)sent["keyFigureInfoId"]);
            Assert.Equal(1250.5m, (decimal)sent["value"]);
            // The period end is sent as a date string that begins with 2023-03-31, so the check
            // does not depend on the time part.
            Assert.StartsWith("2023-03-31", (string)sent["period"]["end"]);
        }

        [Fact]
        public void UploadPreset_CreatesThenUpdates()
        {
            // An empty string means success; a second upload under the same id replaces the name
            // and the key figure types.
            Assert.Equal("", communicator.UploadPreset("", StandIn.Bic, "p1", "Sales", new object[] { "NetSales" }, "first"));
            Assert.Equal("", communicator.UploadPreset("", StandIn.Bic, "p1", "Margins", new object[] { "NetSales", "GrossMargin" }, "second"));
            JObject preset = Company.Presets["p1"];
            Assert.Equal("Margins", (string)preset["name"]);
            Assert.Equal(new[] { "NetSales", "GrossMargin" }, preset["keyFigureTypes"].Values<string>());
        }

        [Fact]
        public void RemovePreset_RemovesIt_OrReportsThatItIsMissing()
        {
            communicator.UploadPreset("", StandIn.Bic, "p2", "Old", new object[0], "");
            Assert.Equal("", communicator.RemovePreset("", StandIn.Bic, "p2"));
            Assert.False(Company.Presets.ContainsKey("p2"));
            // Removing the same preset again returns the English "not found" message instead of
            // throwing.
            Assert.Equal("The preset was not found.", communicator.RemovePreset("", StandIn.Bic, "p2"));
        }

        [Fact]
        public void UploadKeyFigureComments_ReplacesTheOldComments()
        {
            var first = new KeyFigureCommentClass { Message = "Good year", KeyFigureType = "NetSales", PeriodStart = new DateTime(2023, 1, 1) };
            // A comment without an Id is stored too, so two comments are kept.
            Assert.Equal("", communicator.UploadKeyFigureComments("", StandIn.Bic, new object[] { first, new KeyFigureCommentClass { Id = "c2", Message = "x" } }));
            Assert.Equal(2, Company.Comments.Count);
            // Each upload replaces all earlier comments; only c3 remains, stored with the type
            // KeyFigureComment.
            Assert.Equal("", communicator.UploadKeyFigureComments("", StandIn.Bic, new object[] { new KeyFigureCommentClass { Id = "c3", Author = "anna" } }));
            Assert.Equal("c3", (string)Company.Comments.Single()["id"]);
            Assert.Equal("KeyFigureComment", (string)Company.Comments.Single()["type"]);
        }

        [Fact]
        public void CreateDocumentDirectories_CreatesMissingFolders_AndReportsAFolderCreatedTwice()
        {
            // Entries are split at ";", blanks around them are trimmed and empty entries are
            // skipped; "Reports/2023" becomes the nested path "/Reports/2023".
            Assert.Equal("", communicator.CreateDocumentDirectories("", StandIn.Bic, "Reports; Reports/2023 ;"));
            Assert.Equal("Folder", (string)Company.Documents["/Reports/2023"]["type"]);
            // Existing folders are found in the tree and skipped.
            Assert.Equal("", communicator.CreateDocumentDirectories("", StandIn.Bic, " Reports/2023"));
            // Within one call the first "Archive" creates the folder and the second is reported as
            // already existing.
            Assert.Equal("The folder /Archive already exists.", communicator.CreateDocumentDirectories("", StandIn.Bic, "Archive;Archive"));
        }

        [Fact]
        public void UploadDocumentPath_CreatesOrOverwrites_AndReportsAnExistingFile()
        {
            string first = standIn.File("a.txt", Encoding.ASCII.GetBytes("one"));
            string second = standIn.File("b.txt", Encoding.ASCII.GetBytes("two"));
            // The last argument is false, so an existing file is not overwritten; the next call is
            // refused, and the one after it replaces the file because the argument is true.
            Assert.Equal("", communicator.UploadDocumentPath("", StandIn.Bic, "Docs/2023/a.txt", first, false));
            Assert.Equal("The file a.txt already exists.", communicator.UploadDocumentPath("", StandIn.Bic, "Docs/2023/a.txt", second, false));
            Assert.Equal("", communicator.UploadDocumentPath("", StandIn.Bic, "Docs/2023/a.txt", second, true));
            // The stored file content is Base64; decoding it gives the second file's text.
            Assert.Equal("two", Encoding.ASCII.GetString(Convert.FromBase64String((string)Company.Documents["/Docs/2023/a.txt"]["data"])));
        }

        [Fact]
        public void UploadDocument_ChecksPathFileAndCompany()
        {
            string file = standIn.File("c.txt", new byte[] { 1 });
            // The checks run in this order: an empty target path, a missing local file, an empty
            // file, then an unknown company, each returning its English message.
            Assert.Equal("No target path was given.", communicator.UploadDocumentPath("", StandIn.Bic, "", file, false));
            Assert.Equal("The file was not found.", communicator.UploadDocumentPath("", StandIn.Bic, "c.txt", file + ".missing", false));
            Assert.Equal("The file is empty.", communicator.UploadDocumentPath("", StandIn.Bic, "c.txt", standIn.File("empty.txt", new byte[0]), false));
            Assert.Equal("The company was not found.", communicator.UploadDocumentPath("", "000000-0000", "c.txt", file, false));
        }
    }
}

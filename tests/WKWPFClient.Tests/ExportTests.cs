/*
 * Runs the export program end to end against a local server. CompanyFixture starts the server and
 * points the library at it through an environment variable. It then creates one company with
 * accounts, two financial years and postings, and logs out. ExportTests calls Program.Run for a
 * period from March to year end and compares the four CSV files written under the documents path.
 * It also checks the rounding helper on its own. All tests of the class share one fixture, which
 * deletes the files and stops the server when disposed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.User;
using TorlatecServer;
using WKWPFClient;
using WKWPFClient.Util;
using Xunit;

namespace WKWPFClient.Tests
{
    /// <summary>
    /// The ERP stand-in with one company: four accounts, last and this year's financial years and
    /// postings in both, put in through the library as any client would.
    /// </summary>
    public sealed class CompanyFixture : IDisposable
    {
        public const string User = "wk", Password = "pw";
        /// <summary>
        /// Taken from the clock, so the postings always fall in the current and the previous year.
        /// </summary>
        public static readonly int ThisYear = DateTime.Now.Year, LastYear = ThisYear - 1;
        public readonly StandIn Server = StandIn.Start(User, Password);
        public readonly string CompanyString;

        public CompanyFixture()
        {
            // Making invariant culture the thread default keeps number and date text the same on
            // any machine.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Environment.SetEnvironmentVariable("TORLATEC_SERVER", Server.Server);
            var s = new Session(new TorlatecConnection(APITarget.Production));
            Assert.Equal(ErrorCodes.Succeeded, s.LoginAsync(User, Password, LoginType.API, Guid.Empty).Result);
            var comp = new CompanyClient { _Name = "WK Demo", _Id = "12345678", _Address1 = "Main Street 1", _Address2 = "8000 Aarhus", _Phone = "70102030", _Email = "wk@example.com" };
            Assert.Equal(ErrorCodes.Succeeded, s.CreateCompany(comp).Result);
            var api = new CrudAPI(s, s.OpenCompany(comp.RowId).Result);
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] {
                Account("1000", "Sales", 3), Account("2000", "Costs", 3), Account("5000", "Bank", 4), Account("9000", "Result", 1) }).Result);
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] {
                new CompanyFinanceYearClient { _FromDate = new DateTime(LastYear, 1, 1), _ToDate = new DateTime(LastYear, 12, 31) },
                new CompanyFinanceYearClient { _FromDate = new DateTime(ThisYear, 1, 1), _ToDate = new DateTime(ThisYear, 12, 31) } }).Result);
            Assert.Equal(ErrorCodes.Succeeded, api.Insert(new[] {
                Posting(1, LastYear, 12, 31, "1000", -1500, "Old sale"),
                Posting(2, ThisYear, 1, 10, "1000", -1499.5, "Sale"),
                Posting(2, ThisYear, 1, 10, "5000", 1499.5, "Sale"),
                Posting(3, ThisYear, 2, 1, "2000", 2500000, "Purchase"),
                Posting(3, ThisYear, 2, 1, "5000", -2500000, "Purchase"),
                Posting(4, ThisYear, 3, 1, "1000", -700, "Sale in March") }).Result);
            s.LogOut().Wait();
            // Run is given this text, the company name and row id joined by " - ".
            CompanyString = "WK Demo - " + comp.RowId;
        }

        static GLAccountClient Account(string no, string name, byte type)
        {
            return new GLAccountClient { Account = no, Name = name, _AccountType = type };
        }

        static GLTransClient Posting(int voucher, int year, int month, int day, string account, double amount, string text)
        {
            // Amounts become cents by truncation toward zero; every amount here has at most two
            // decimals, so 1499.5 becomes exactly 149950.
            return new GLTransClient { _Voucher = voucher, _Date = new DateTime(year, month, day), _Account = account, _AmountCent = (long)(amount * 100), _Text = text };
        }

        public static string[] ReadCsv(string name)
        {
            // The export files are read as UTF-16, and blank lines are dropped.
            return File.ReadAllLines(Path.Combine(Extensions.DocPath, name), Encoding.Unicode).Where(l => l.Length > 0).ToArray();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TORLATEC_SERVER", null);
            // Only the file names the export writes are removed.
            foreach (var name in new[] { "WKPostings.csv", "WKSaldo.csv", "WKib.csv", "WKCompany.csv" })
                File.Delete(Path.Combine(Extensions.DocPath, name));
            Server.Dispose();
        }
    }

    public class ExportTests : IClassFixture<CompanyFixture>
    {
        readonly CompanyFixture f;

        public ExportTests(CompanyFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void RunWritesTheFourFiles()
        {
            int y = CompanyFixture.ThisYear;
            DateTime from = new DateTime(y, 3, 1), to = new DateTime(y, 12, 31);
            // With the bare name Run returns 1; with the full company text it returns 0.
            Assert.Equal(1, Program.Run(CompanyFixture.User, CompanyFixture.Password, "WK Demo", from, to, Rounding.HeleKroner).Result);
            Assert.Equal(0, Program.Run(CompanyFixture.User, CompanyFixture.Password, f.CompanyString, from, to, Rounding.HeleKroner).Result);
            var type3 = AppEnums.GLAccountTypes.ToString(3);
            // Only the March posting falls in the period, and the trailing 4 is its voucher.
            Assert.Equal(new[] { "\"1000\";\"Sales\";\"" + from.ToShortDateString() + "\";-700;\"Sale in March\";4" }, CompanyFixture.ReadCsv("WKPostings.csv"));
            // For the opening balances checked next, account 1000 holds only the January sale of
            // -1499.5 before March, rounded away from zero to -1500. Account 5000 sums 1499.5 and
            // -2500000 to -2498500.5, which gives -2498501.
            Assert.Equal(new[] { "\"\";\"Sales\";\"1000\";\"-700\";\"-700\";\"1\";\"01/01/" + y + " 00:00\";\"31/12/" + y + " 00:00\";\"Sale in March\";\"" + type3 + "\"" }, CompanyFixture.ReadCsv("WKSaldo.csv"));
            // The opening balance sums each account from the start of the financial year (not the
            // year before) to the day before the period.
            Assert.Equal(new[] { "1000;-1500;\"" + type3 + "\"", "2000;2500000;\"" + type3 + "\"", "5000;-2498501;\"" + AppEnums.GLAccountTypes.ToString(4) + "\"" },
                CompanyFixture.ReadCsv("WKib.csv").OrderBy(l => l));
            // Only the postal number from Address2 appears in its field.
            Assert.Equal(new[] { "12345678;WK Demo;Main Street 1;8000;;;70102030;;;wk@example.com;" }, CompanyFixture.ReadCsv("WKCompany.csv"));
        }

        [Fact]
        public void RoundsHalvesAwayFromZero()
        {
            // Halves go away from zero at each rounding level.
            Assert.Equal(3, 2.5.CalculateRounding(Rounding.HeleKroner));
            Assert.Equal(-3, (-2.5).CalculateRounding(Rounding.HeleKroner));
            Assert.Equal(2000, 1500.0.CalculateRounding(Rounding.Tusinder));
            // Unlike ToLong with its flag, 1499.5 is rounded to thousands in one step, so it stays
            // below 1500 and gives 1000.
            Assert.Equal(1000, 1499.5.CalculateRounding(Rounding.Tusinder));
            Assert.Equal(-3000000, (-2500000.0).CalculateRounding(Rounding.Millioner));
            // The results are whole amounts, not counts of thousands or millions.
            Assert.Equal(0, 499999.0.CalculateRounding(Rounding.Millioner));
        }
    }
}

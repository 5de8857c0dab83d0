// The Torlatec library's example: logs in to an ERP server (the stand-in in stubs/TorlatecServer),
// creates and opens a company, saves GL accounts, queries them with a filter, updates and deletes
// one, and prints the rows it saved and read back. It leaves the company with its accounts, two
// financial years and postings on the server, for the WK client to export.
// Usage: TorlatecExample.exe [SERVER [USER PASSWORD]]   (SERVER is host:port, as TORLATEC_SERVER)
using System;
using System.Linq;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace TorlatecExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The server comes from the first argument, then TORLATEC_SERVER, then localhost:8091.
            // It is written back to the environment so that TORLATEC_SERVER holds the chosen
            // server even when it came from an argument or the default.
            string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TORLATEC_SERVER") ?? "localhost:8091";
            // User and password are taken only when both are given; with two arguments the second
            // one is ignored.
            string user = args.Length > 2 ? args[1] : "demo";
            string password = args.Length > 2 ? args[2] : "demo";
            Environment.SetEnvironmentVariable("TORLATEC_SERVER", server);

            var session = new Session(new TorlatecConnection(APITarget.Production));
            // .Result blocks until the login task finishes; anything but ErrorCodes.Succeeded ends
            // the run with exit code 1.
            var err = session.LoginAsync(user, password, LoginType.API, Guid.Empty).Result;
            Console.WriteLine("Login " + user + " at " + server + ": " + err);
            if (err != ErrorCodes.Succeeded)
                return 1;

            var comp = new CompanyClient { _Name = "Example Company" };
            // Operands are evaluated left to right, so comp.RowId is read only after the
            // CreateCompany task has completed. OpenCompany then opens the company by that RowId,
            // and its result replaces comp.
            Console.WriteLine("CreateCompany: " + session.CreateCompany(comp).Result + ", id " + comp.RowId);
            comp = (CompanyClient)session.OpenCompany(comp.RowId).Result;
            Console.WriteLine("OpenCompany: " + comp.Name);
            // Every later insert, query, update and delete goes through this CrudAPI bound to the
            // opened company.
            var api = new CrudAPI(session, comp);

            var accounts = new[]
            {
                Account("1000", "Cash"), Account("1100", "Bank"), Account("2000", "Equity"),
                Account("3000", "Sales"), Account("4000", "Costs"), Account("9999", "Temporary"),
            };
            // Print runs on the same objects after the insert, so it shows their RowId values as
            // they stand afterwards.
            Console.WriteLine("Insert accounts: " + api.Insert(accounts).Result);
            Print("Saved", accounts);

            var filter = new[] { PropValuePair.GenereteWhereElements("Account", typeof(string), "1000..2999") };
            Print("Query Account 1000..2999", api.Query<GLAccountClient>(filter).Result);

            // accounts[1] is 1100 and accounts[5] is 9999, matching the printed labels; reordering
            // the array above would change which rows are updated and deleted.
            accounts[1].Name = "Bank account";
            Console.WriteLine("Update 1100: " + api.Update(accounts[1]).Result);
            Console.WriteLine("Delete 9999: " + api.Delete(accounts[5]).Result);
            // The rows are sorted by Account on the client, so the printout does not depend on the
            // order in which the server returns them.
            Print("Read back", api.Query<GLAccountClient>().Result.OrderBy(a => a.Account).ToArray());

            var years = new[] { Year(2023), Year(2024) };
            Console.WriteLine("Insert financial years: " + api.Insert(years).Result);
            foreach (var y in api.Query<CompanyFinanceYearClient>().Result)
                Console.WriteLine("  year {0:yyyy-MM-dd} .. {1:yyyy-MM-dd}", y._FromDate, y._ToDate);

            // Each voucher has two lines whose amounts cancel, as 50000 and -50000 on voucher 1.
            var postings = new[]
            {
                Posting(1, new DateTime(2023, 12, 15), "1100", "Opening capital", 50000), Posting(1, new DateTime(2023, 12, 15), "2000", "Opening capital", -50000),
                Posting(2, new DateTime(2024, 1, 10), "1000", "Cash sale", 1250), Posting(2, new DateTime(2024, 1, 10), "3000", "Cash sale", -1250),
                Posting(3, new DateTime(2024, 2, 5), "4000", "Office supplies", 310.5), Posting(3, new DateTime(2024, 2, 5), "1100", "Office supplies", -310.5),
            };
            Console.WriteLine("Insert postings: " + api.Insert(postings).Result);
            // {3,10:0.00} prints the amount right-aligned in ten characters with two decimals.
            foreach (var t in api.Query<GLTransClient>().Result)
                Console.WriteLine("  voucher {0} {1:yyyy-MM-dd} {2} {3,10:0.00} {4}", t.Voucher, t.Date, t.Account, t.Amount, t.Text);

            // Wait blocks until the logout completes, before the closing line is printed.
            session.LogOut().Wait();
            Console.WriteLine("Logged out; the server keeps company " + comp.RowId + " (\"" + comp.Name + " - " + comp.CompanyId + "\" for the WK client).");
            return 0;
        }

        static GLAccountClient Account(string no, string name)
        {
            return new GLAccountClient { Account = no, Name = name };
        }

        static CompanyFinanceYearClient Year(int year)
        {
            return new CompanyFinanceYearClient { _FromDate = new DateTime(year, 1, 1), _ToDate = new DateTime(year, 12, 31) };
        }

        static GLTransClient Posting(int voucher, DateTime date, string account, string text, double amount)
        {
            // Amounts are stored as whole cents: 310.5 becomes 31050. Math.Round keeps a product
            // such as 0.29 * 100, which is 28.999999999999996 as a double, from being truncated to
            // 28.
            return new GLTransClient { _Voucher = voucher, _Date = date, _Account = account, _Text = text, _AmountCent = (long)Math.Round(amount * 100) };
        }

        static void Print(string title, GLAccountClient[] rows)
        {
            Console.WriteLine(title + ":");
            foreach (var a in rows)
                Console.WriteLine("  RowId {0,3}  {1}  {2}", a.RowId, a.Account, a.Name);
        }
    }
}

/*
 * Logs in, picks a company and writes four CSV exports from one run. Main checks and parses the
 * arguments, then blocks on Run. Run builds its postings, balance and opening-balance exports from
 * a single account query. The opening balance comes from a second posting query that covers the
 * financial year before the period. The exit code is 2 for bad usage, 1 for a failed login or an
 * unknown company, and 0 once all four files are written.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.Common;
using WKWPFClient.Util;

namespace WKWPFClient
{
    /// <summary>
    /// Console start of the client: logs in, opens the chosen company and writes the four CSV exports.
    /// Arguments: user password company from to [rounding]; company is "Name - CompanyId" as listed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than five arguments stops here before any parsing, with exit code 2.
            if (args.Length < 5)
            {
                Console.WriteLine("Usage: WKWPFClient.exe user password \"Name - CompanyId\" from(yyyy-MM-dd) to(yyyy-MM-dd) [HeleKroner|Tusinder|Millioner]");
                return 2;
            }
            // A date in any other format throws FormatException here, before any login is tried.
            var from = DateTime.ParseExact(args[3], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var to = DateTime.ParseExact(args[4], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // member; without a sixth argument HeleKroner is used.
            var rounding = args.Length > 5 ? (Rounding)Enum.Parse(typeof(Rounding), args[5]) : Rounding.HeleKroner;
            // Result blocks Main until Run completes; an exception inside Run comes out wrapped in
            // an AggregateException.
            return Run(args[0], args[1], args[2], from, to, rounding).Result;
        }

        public static async Task<int> Run(string user, string password, string company, DateTime from, DateTime to, Rounding rounding)
        {
            // The using block disposes the manager on every return, including the two early
            // returns with code 1.
            using (var manager = new Manager())
            {
                var err = await manager.Login(user, password);
                if (err != ErrorCodes.Succeeded)
                {
                    Console.WriteLine("Login failed: " + err);
                    return 1;
                }
                await manager.InitializeCompanies();
                foreach (var c in Manager.CompanyStrings)
                    Console.WriteLine("Company: " + c);
                try
                {
                    // Only ArgumentException is turned into exit code 1; any other exception from
                    // this call propagates.
                    await manager.SetCurrentCompany(company);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                    return 1;
                }
                Extensions.Initialize(manager);
                // The accounts are queried once; the balance export and the opening-balance export
                // both use this list.
                var accounts = await manager.GetCrudAPI().Query<Torlatec.ClientTools.DataModel.GLAccountClient>();

                // ToList fixes the postings, so the two exports below read the same data without
                // querying again.
                var postings = (await manager.GetPostings(from, to)).ToList();
                postings.ToPostingModels().SaveAsCSVFile();
                // The printed path is built here, not taken from SaveAsCSVFile.
                Console.WriteLine("Wrote " + Path.Combine(Extensions.DocPath, "WKPostings.csv"));

                postings.ToSaldoModel(rounding, from, to, accounts).SaveAsCSVFile();
                Console.WriteLine("Wrote " + Path.Combine(Extensions.DocPath, "WKSaldo.csv"));

                // The opening balance sums the postings of the financial year before the period starts.
                var year = await manager.GetFinanceYearForDate(from);
                // For a period from 2023-03-01 in a year starting 2023-01-01, the opening postings
                // cover 2023-01-01 to 2023-02-28; with no year found, the range ends one day
                // before it starts.
                var yearStart = year != null ? year.FromDate : from;
                var before = await manager.GetPostings(yearStart, from.AddDays(-1));
                // ToDictionary throws ArgumentException if two accounts share the same Account
                // value.
                before.ToIBModel(rounding, accounts.ToDictionary(a => a.Account)).SaveAsCSVFile();
                Console.WriteLine("Wrote " + Path.Combine(Extensions.DocPath, "WKib.csv"));

                (await manager.GetCompany()).ToCompanyModel().SaveAsCSVFile();
                Console.WriteLine("Wrote " + Path.Combine(Extensions.DocPath, "WKCompany.csv"));
            }
            return 0;
        }
    }
}

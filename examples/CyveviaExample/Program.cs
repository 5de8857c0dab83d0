// The Cyvevia communicator's example: signs in to a Företagsplatsen server (the stand-in in
// stubs/ForetagsplatsenServer), imports a SIE file and uploads a chart of accounts, key figures,
// a preset and a document, printing each result.
// Usage: CyveviaExample.exe [URL [USER PASSWORD]]
using System;
using System.IO;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities.Accounts;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Enum;

namespace CyveviaExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without arguments the example targets a local server; one argument changes only the
            // URL.
            string url = args.Length > 0 ? args[0] : "http://localhost:8090/";
            // User and password are taken only when both are given; with two arguments the second
            // one is ignored and demo/demo is used.
            string user = args.Length > 2 ? args[1] : "demo";
            string password = args.Length > 2 ? args[2] : "demo";
            // sample.se is looked for next to the executable, and the same file is both imported
            // as SIE and later uploaded as a document.
            string sieFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.se");
            // The same business identity code is passed to every company-level call below.
            const string bic = "556677-8899";

            var communicator = new CommunicatorClass();
            communicator.SetServiceUrl(url);
            // A null token means the login was rejected, and the run stops with exit code 1 before
            // any other call.
            string token = communicator.InitNew(user, password);
            Console.WriteLine("InitNew: " + (token == null ? "rejected" : "token of " + token.Length + " characters"));
            if (token == null)
            {
                return 1;
            }

            // Errors and Warnings are read through Length, so both are used as arrays.
            IImportSieResult import = communicator.SieImport("", new ImportDataClass { Currency = "SEK" }, sieFile);
            Console.WriteLine("SieImport: success " + import.Success + ", " + import.Errors.Length + " errors, "
                + import.Warnings.Length + " warnings");
            // The casts to AgenciesClass and AgencyClass are what make the results enumerable
            // here; a result of another type would throw InvalidCastException.
            foreach (IAgency agency in (AgenciesClass)communicator.GetAgencies())
            {
                foreach (ICompany company in (AgencyClass)agency)
                {
                    Console.WriteLine("Company: " + agency.Id + " / " + company.BusinessIdentityCode + " " + company.Name);
                }
            }

            // Builds a chart in which group income holds the interval group sales, covering
            // accounts 3000 to 3099, and sales is referenced from the known group NetSales. Each
            // Add call names its parent by an Id given in an earlier call.
            var chart = new ChartOfAccountsClass { ChartOfAccountsId = "bas", Name = "BAS", Language = "sv" };
            chart.AddAccountGroupToRoot(new AccountGroupClass { Id = "income", Name = "Income" });
            chart.AddAccountIntervalGroup("income", new AccountIntervalGroupClass { Id = "sales" });
            chart.AddAccountNumberInterval("sales", new AccountNumberIntervalClass { Start = "3000", End = "3099" });
            chart.AddSubSetAccountGroupReference("NetSales", "sales");
            Console.WriteLine("SetChartsOfAccounts: " + communicator.SetChartsOfAccounts("", bic, chart));
            Console.WriteLine("ConnectChartsOfAccounts (last year): "
                + communicator.ConnectChartsOfAccounts("", bic, "bas", "sv-SE", ConnectChartsOfAccountsEnum.LastYear));

            DateTime start = new DateTime(2023, 1, 1), end = new DateTime(2023, 12, 31);
            // The fiscal-year id returned here is passed on to SetKeyFigureData, so the NetSales
            // value of 1250000 is tied to the calendar year built just above.
            string yearId = communicator.GetFiscalYearId("", bic, start, end);
            Console.WriteLine("GetFiscalYearId: " + yearId);
            var keyFigures = new object[] { new KeyFigureDataClass { Id = "NetSales", Start = start, End = end, Value = 1250000m } };
            Console.WriteLine("SetKeyFigureData: " + communicator.SetKeyFigureData("", bic, yearId, keyFigures));
            Console.WriteLine("UploadPreset: " + Result(communicator.UploadPreset("", bic, "overview", "Overview",
                new object[] { "NetSales" }, "Sales at a glance")));

            Console.WriteLine("CreateDocumentDirectories: " + Result(communicator.CreateDocumentDirectories("", bic, "Reports;Reports/2023")));
            Console.WriteLine("UploadDocumentPath: " + Result(communicator.UploadDocumentPath("", bic, "Reports/2023/sample.se", sieFile, true)));
            return 0;
        }

        /// <summary>
        /// An empty message is shown as ok; any other text is printed as it is.
        /// </summary>
        private static string Result(string message)
        {
            return message == "" ? "ok" : message;
        }
    }
}

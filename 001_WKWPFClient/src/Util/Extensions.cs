/*
 * Converts ledger transactions and company data into the CSV row models and writes them to fixed
 * file names in the user's Personal folder. Initialize must run first: it fills the static account
 * and financial-year caches that ToPostingModel, MapToFinancialYear and the saldo conversion read.
 * Saldo rows come from MapToFinancialYear, which buckets transactions by the cached years' index,
 * and then ToSaldoModelForYear, which sums and rounds per account within each year. Each
 * SaveAsCSVFile overload overwrites its file with UTF-16 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.DataModel;
using WKWPFClient.Models;

namespace WKWPFClient.Util
{
    public static class Extensions
    {
        public static readonly string DocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static readonly string UsernamePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "wk_un.txt");
        /// <summary>
        /// Filled by Initialize and searched by account to get its Name; null until Initialize
        /// runs.
        /// </summary>
        private static GLAccountClient[] _Accounts;
        private static CompanyFinanceYearClient[] _FinanceYears;

        /// <summary>
        /// Both queries go through manager.GetCrudAPI, so they read whichever company is current on
        /// the manager; .Result blocks the calling thread until each query finishes.
        /// </summary>
        public static void Initialize(Manager manager)
        {
            var capi = manager.GetCrudAPI();

            _Accounts = capi.Query<GLAccountClient>().Result;

            // Years starting before this cutoff are not cached, so transactions dated in them fall
            // into no bucket and are left out of the saldo export.
            DateTime minDate = new DateTime(2001, 1, 1);
            _FinanceYears = capi.Query<CompanyFinanceYearClient>().Result.Where(f => f.FromDate >= minDate).OrderBy(f => f.FromDate).ToArray();
        }

        public static PostingModel ToPostingModel(this GLTransClient client)
        {
            // The account must be in the cached list: with no match, FirstOrDefault yields null
            // and reading Name throws NullReferenceException.
            string accountName = _Accounts.Where(a => a.Account == client.Account).FirstOrDefault().Name;

            return new PostingModel()
            {
                Account = client.Account,
                Name = accountName,
                Date = client.Date,
                Amount = client.Amount,
                Description = client.Text,
                Voucher = client.Voucher
            };
        }
        public static IEnumerable<PostingModel> ToPostingModels(this IEnumerable<GLTransClient> clients)
        {
            return clients.Select(c => c.ToPostingModel());
        }

        public static double CalculateRounding(this double sum, Rounding rounding) => CalculateRounding(rounding, sum);

        /// <summary>
        /// Rounds half away from zero to the mode's unit. Example with Tusinder: 2500 gives 2.5,
        /// which rounds to 3 and yields 3000 (to-even rounding would give 2000), and -1500 yields
        /// -2000. A value outside the three cases returns 0.
        /// </summary>
        private static double CalculateRounding(Rounding rounding, double sum)
        {
            double rounded = 0L;
            switch (rounding)
            {
                case Rounding.Tusinder:
                    rounded = Math.Round(sum / 1000, 0, MidpointRounding.AwayFromZero) * 1000;
                    break;
                case Rounding.Millioner:
                    rounded = Math.Round(sum / 1000000, 0, MidpointRounding.AwayFromZero) * 1000000;
                    break;
                case Rounding.HeleKroner:
                    rounded = Math.Round(sum, 0, MidpointRounding.AwayFromZero);
                    break;
            }

            return rounded;
        }

        /// <summary>
        /// The returned array is index-aligned with the cached years and both bounds are inclusive.
        /// A transaction inside two overlapping years is added to both; one outside every cached
        /// year is dropped.
        /// </summary>
        public static IEnumerable<GLTransClient>[] MapToFinancialYear(this IEnumerable<GLTransClient> clients)
        {
            List<GLTransClient>[] arr = new List<GLTransClient>[_FinanceYears.Length];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = new List<GLTransClient>();


            foreach (var client in clients)
            {
                for (int i = 0; i < _FinanceYears.Length; i++)
                {
                    if (client.Date >= _FinanceYears[i].FromDate &&
                        client.Date <= _FinanceYears[i].ToDate)
                    {
                        arr[i].Add(client);
                    }
                }
            }

            return arr;
        }

        /// <summary>
        /// Deferred: grouping, summing and the dictionary lookup run only on enumeration, so an
        /// account missing from the dictionary throws KeyNotFoundException there, for example
        /// inside SaveAsCSVFile after the file is truncated.
        /// </summary>
        public static IEnumerable<WKIBModel> ToIBModel(this IEnumerable<GLTransClient> postings, Rounding rounding, Dictionary<string, GLAccountClient> accountToAccountObjectDict)
        {
            var ibModels =
                postings.GroupBy(p => p.Account)
                    .Select(grp => new WKIBModel
                    {
                        Account = grp.Key,
                        AccountType = accountToAccountObjectDict[grp.First().Account].AccountType,
                        RoundedAmount = CalculateRounding(grp.Sum(t => t.Amount), rounding).ToString()
                    });

            return ibModels;
        }

        /// <summary>
        /// Index i of the bucket array and of the cached year list name the same year, so rows come
        /// out year by year in FromDate order; years without transactions add no rows.
        /// </summary>
        public static IEnumerable<SaldoModel> ToSaldoModel(this IEnumerable<GLTransClient> clients, Rounding rounding, DateTime from, DateTime to, IEnumerable<GLAccountClient> glaccounts)
        {
            var arrayWithYears = MapToFinancialYear(clients);
            List<SaldoModel> models = new List<SaldoModel>();

            // A lookup accepts duplicate account keys and gives an empty sequence for an unknown
            // key, so a missing type becomes null instead of throwing.
            var accountTypeLookup = glaccounts.ToLookup(a => a.Account, x => x.AccountType);

            for (int i = 0; i < arrayWithYears.Length; i++)
            {
                var currYearPostings = arrayWithYears[i];
                var currYear = _FinanceYears[i];
                IEnumerable<SaldoModel> currModels = currYearPostings.ToSaldoModelForYear(rounding, from, to, currYear, accountTypeLookup);
                models.AddRange(currModels);
            }

            return models;
        }

        private static IEnumerable<SaldoModel> ToSaldoModelForYear(this IEnumerable<GLTransClient> clients, Rounding rounding, DateTime from, DateTime to, CompanyFinanceYearClient currYear, ILookup<string, string> accountTypeLookup)
        {
            // Text comes from the first transaction in each account group, so it depends on input
            // order.
            var currentModels = clients.GroupBy(s => s.Account)
                    .Select(x => new
                    {
                        accsum = new
                        {
                            Account = x.Key,
                            Sum = x.Sum(tc => tc.Amount),
                            Text = x.FirstOrDefault().Text
                        }
                    });

            List<SaldoModel> models = new List<SaldoModel>();

            foreach (var accsum in currentModels)
            {
                double rounded = CalculateRounding(rounding, accsum.accsum.Sum);
                // Counts back from the clock's year: a financial year ending in the current
                // calendar year gets 1, one ending the previous year gets 2, so reruns in a later
                // year shift every column.
                int currCol = DateTime.Now.Year - currYear.ToDate.Year + 1;

                // LedgerNumber takes the account's Name and throws like ToPostingModel when the
                // account is not cached. In the date format, '/' becomes the culture's date
                // separator.
                models.Add(new SaldoModel()
                {
                    LedgerNumber = _Accounts.Where(a => a.Account == accsum.accsum.Account).FirstOrDefault().Name,
                    Account = accsum.accsum.Account,
                    Amount = accsum.accsum.Sum.ToString(),
                    RoundedAmount = rounded.ToString(),
                    Text = accsum.accsum.Text,

                    FromDate = currYear.FromDate.ToString("dd/MM/yyyy HH:mm"),
                    ToDate = currYear.ToDate.ToString("dd/MM/yyyy HH:mm"),

                    ColumnNumber = currCol.ToString(),

                    AccountType = accountTypeLookup[accsum.accsum.Account].FirstOrDefault()
                });
            }

            return models;
        }


        public static CompanyModel ToCompanyModel(this Company c)
        {
            // Address2 keeps only its first space-separated word, or null when the source is null;
            // Zip and KommuneNr stay null and give empty columns.
            CompanyModel model = new CompanyModel()
            {
                CVR = c._Id,
                Name = c.Name,
                Address1 = c._Address1,
                Address2 = c._Address2?.Split(' ').First(),

                Phone = c._Phone,
                Fax = c._Fax,
                Website = c._Www,
                Email = c._Email,
            };

            return model;
        }


        /// <summary>
        /// A null string yields an empty quoted pair, since concatenation treats null as empty.
        /// </summary>
        public static string AddQuotes(this string str)
        {
            return "\"" + str + "\"";
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file; the writer emits a UTF-16 byte order mark,
        /// one line per model, then one empty line. Models are enumerated while the file is open,
        /// so a throwing deferred source leaves a partial file.
        /// </summary>
        public static void SaveAsCSVFile(this IEnumerable<PostingModel> models)
        {
            var csvLines = models.Select(m => m.ToCSVLine());

            using (var fs = File.Open(DocPath + "\\WKPostings.csv", FileMode.Create))
            {
                using (var writer = new StreamWriter(fs, Encoding.Unicode))
                {
                    foreach (var line in csvLines)
                        writer.WriteLine(line);

                    writer.WriteLine();
                }
            }
        }

        public static void SaveAsCSVFile(this IEnumerable<SaldoModel> models)
        {
            var csvLines = models.Select(m => m.ToCSVLine());

            using (var fs = File.Open(DocPath + "\\WKSaldo.csv", FileMode.Create))
            {
                using (var writer = new StreamWriter(fs, Encoding.Unicode))
                {
                    foreach (var line in csvLines)
                        writer.WriteLine(line);

                    writer.WriteLine();
                }
            }
        }

        public static void SaveAsCSVFile(this IEnumerable<WKIBModel> models)
        {
            var csvLines = models.Select(m => m.ToCSVLine());

            using (var fs = File.Open(DocPath + "\\WKib.csv", FileMode.Create))
            {
                using (var writer = new StreamWriter(fs, Encoding.Unicode))
                {
                    foreach (var line in csvLines)
                        writer.WriteLine(line);

                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// Writes the single company line plus one empty line, overwriting WKCompany.csv.
        /// </summary>
        public static void SaveAsCSVFile(this CompanyModel comp)
        {
            using (var fs = File.Open(DocPath + "\\WKCompany.csv", FileMode.Create))
            {
                using (var writer = new StreamWriter(fs, Encoding.Unicode))
                {
                    writer.WriteLine(comp.ToCSVLine());
                    writer.WriteLine();
                }
            }
        }
    }
}

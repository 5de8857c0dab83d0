/*
 * Wraps one API session: construct, Login, InitializeCompanies, SetCurrentCompany, then query
 * through GetCrudAPI, which binds each CrudAPI to the company chosen last. Companies are offered
 * as "Name - CompanyId" strings, and a per-instance dictionary maps each string back to its
 * company for SetCurrentCompany. CompanyStrings and CompaniesLoaded are static, so all instances
 * share them and any constructor or Dispose resets them for all. Posting and saldo queries fetch
 * every row and filter by date on the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;

namespace WKWPFClient.Util
{
    public class Manager : IDisposable
    {
        #region Properties

        private Torlatec.DataModel.Company[] _companies { get; set; }
        private Torlatec.DataModel.Company _currentCompany { get; set; }
        private Dictionary<string, Torlatec.DataModel.Company> _stringCompanyDict { get; set; }
        public static List<string> CompanyStrings { get; set; }

        public static bool CompaniesLoaded { get; set; }
        /// <summary>
        /// Kept as the opposite of CompaniesLoaded for this instance: true until
        /// InitializeCompanies completes.
        /// </summary>
        private bool _inverseCompaniesLoaded { get; set; }


        #endregion

        #region Privates

        TorlatecConnection _connection;
        Session _session;
        readonly Guid _apiKey = new Guid("00000000-0000-0000-0000-000000000000"); // Torlatec ApiKey
        #endregion

        public Manager()
        {
            _connection = new TorlatecConnection(APITarget.Production);
            _session = new Session(_connection);
            CompaniesLoaded = false;
            _inverseCompaniesLoaded = true;
            _stringCompanyDict = new Dictionary<string, Torlatec.DataModel.Company>();
            CompanyStrings = new List<string>();
        }

        #region Login and company setting

        public async Task<ErrorCodes> Login(string username, string password)
        {
            return await _session.LoginAsync(username, password, Torlatec.Common.User.LoginType.API, _apiKey);
        }
        /// <summary>
        /// Call once per instance: a second call repeats the keys and Dictionary.Add throws
        /// ArgumentException, after the first duplicate string was already appended to
        /// CompanyStrings.
        /// </summary>
        public async Task InitializeCompanies()
        {
            _companies = await _session.GetCompanies();
            foreach (var comp in _companies)
            {
                var compAsStr = $"{comp.Name} - {comp.CompanyId.ToString()}";
                CompanyStrings.Add(compAsStr);
                _stringCompanyDict.Add(compAsStr, comp);
            }
            CompaniesLoaded = true;
            _inverseCompaniesLoaded = false;
        }
        /// <summary>
        /// The string must come from CompanyStrings; the current company changes only after
        /// OpenCompany completes, so a failed open keeps the previous choice.
        /// </summary>
        public async Task SetCurrentCompany(string compAsStr)
        {
            Torlatec.DataModel.Company comp;
            if (_stringCompanyDict.TryGetValue(compAsStr, out comp))
            {
                await _session.OpenCompany(comp.CompanyId);
                _currentCompany = comp;
            }
            else
                throw new ArgumentException("Could not find company. Something went wrong.");
        }

        /// <summary>
        /// Runs synchronously and returns null until SetCurrentCompany has succeeded.
        /// </summary>
        public async Task<Torlatec.DataModel.Company> GetCompany()
        {
            return _currentCompany;
        }

        #endregion

        #region QUERY

        /// <summary>
        /// Creates a new CrudAPI per call, bound to the session and the company current at that
        /// moment.
        /// </summary>
        public CrudAPI GetCrudAPI() => new CrudAPI(_session, _currentCompany);

        /// <summary>
        /// returns IEnumerable<GLTransClient> ranging from fromDate to toDate.
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public async Task<IEnumerable<GLTransClient>> GetPostings(DateTime fromDate, DateTime toDate)
        {
            CrudAPI crud = GetCrudAPI();
            GLTransClient[] postings = await crud.Query<GLTransClient>(); // can take a while because of access over HTTP

            // Both bounds are inclusive; the result is a lazy filter over the already fetched
            // array.
            return postings.Where(p => p.Date >= fromDate && p.Date <= toDate);
        }

        public async Task<IEnumerable<GLTransSumClient>> GetSaldo(DateTime fromDate, DateTime toDate)
        {
            CrudAPI crud = GetCrudAPI();
            GLTransSumClient[] transums = await crud.Query<GLTransSumClient>();
            return transums.Where(tc => tc.Date >= fromDate && tc.Date <= toDate);
        }

        public void PrintState()
        {
            Console.WriteLine("Debug");
        }

        #endregion

        #region Idisp

        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// The flag makes repeat calls do nothing. LogOut runs only when disposing, the fields are
        /// cleared either way, and nulling the static CompanyStrings affects every other instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_session != null)
                        _session.LogOut();
                }

                _session = null;
                _connection = null;
                _companies = null;
                _currentCompany = null;
                _stringCompanyDict = null;
                CompanyStrings = null;


                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Queries the years afresh, without the cutoff Extensions applies, and returns the first
        /// whose inclusive range contains date, or null if none does.
        /// </summary>
        internal async Task<CompanyFinanceYearClient> GetFinanceYearForDate(DateTime date)
        {
            var fyears = await GetCrudAPI().Query<CompanyFinanceYearClient>();
            return fyears.FirstOrDefault(fy => fy.FromDate <= date && fy.ToDate >= date);
        }
    }
}

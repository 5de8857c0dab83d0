using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.API.System;

namespace Torlatec.Common
{
    /// <summary>
    /// Looks a company up in the public register of its country through the server.
    /// </summary>
    public static class CVR
    {
        /// <summary>
        /// Null when there is no registration number or no session.
        /// </summary>
        public static Task<Torlatec.ClientTools.CompanyInfo> CheckCountry(string LegalIdent, CountryCode Country)
        {
            var session = Session.GlobalSession;
            if (string.IsNullOrEmpty(LegalIdent) || session == null || !session.LoggedIn)
                return Task.FromResult<Torlatec.ClientTools.CompanyInfo>(null);
            return new UtilityAPI(session, session.DefaultCompany).LookupCVR(LegalIdent, Country);
        }
    }
}

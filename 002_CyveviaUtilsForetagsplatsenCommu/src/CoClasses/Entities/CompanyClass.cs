/*
 * Plain holder for one company's id, business identity code and name; GetAgencies fills it and
 * GetCompanyId searches it.
 */
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    public class CompanyClass : ICompany
    {
        #region ICompany Members

        public string Id
        {
            get;
            set;
        }

        public string BusinessIdentityCode
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        #endregion
    }
}

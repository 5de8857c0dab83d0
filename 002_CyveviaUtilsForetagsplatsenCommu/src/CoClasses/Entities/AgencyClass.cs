/*
 * One agency, which holds its companies as list items. Name and Id are plain properties. Add
 * appends a new empty CompanyClass and returns it so the caller can fill it in.
 */
using System.Collections.Generic;

using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    public class AgencyClass : List<ICompany>, IAgency
    {
        #region IAgency Members

        public string Name
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public ICompany Add()
        {
            CompanyClass company =  new CompanyClass();
            Add (company);
            return company;
        }

        #endregion
    }
}

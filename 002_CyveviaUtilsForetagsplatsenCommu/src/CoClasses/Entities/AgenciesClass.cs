/*
 * Agency collection returned through IAgencies. Add creates an empty AgencyClass, appends it and
 * returns it so the caller can fill it in.
 */
using System.Collections.Generic;

using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    public class AgenciesClass : List<IAgency>, IAgencies
    {
        #region IAgencies Members

        public IAgency Add()
        {
            AgencyClass agency = new AgencyClass();
            Add(agency);
            return agency;
        }

        #endregion
    }
}

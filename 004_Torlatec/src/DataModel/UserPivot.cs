/*
 * A UserReport whose written report version is always 2.
 */
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class UserPivot : UserReport, TorlatecChildEntity
    {
        public override byte __ReportVersion()
        {
            return 2;
        }
    }
}

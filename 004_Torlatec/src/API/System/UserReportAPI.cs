/*
 * Client calls for user reports, built with no company entity. LoadForRun sends a report name and
 * version and awaits the unpacked reply bytes. ChangeOwner sends the report's version, row id and
 * uid together with the new user name, and returns the service error code.
 */
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using Torlatec.API.Service;
using System.Threading.Tasks;

namespace Torlatec.API.System
{
    public class UserReportAPI : BaseAPI
    {
        public UserReportAPI(Session session) : base(session, null) { }
        public UserReportAPI(Torlatec.API.Service.BaseAPI api) : base(api) { }

        /// <summary>
        /// The result is whatever unpack yields from the reply. No further parsing happens here.
        /// </summary>
        public async Task<byte[]> LoadForRun(string Name, int ReportVersion)
        {
            var stream = InitCall(new global::System.Guid(2023770553, 15853, 19784, 132, 197, 193, 80, 52, 64, 34, 238));
            stream.write(Name);
            stream.writeNum(ReportVersion);
            byte[] ret;
            var res = await Call(stream);
            ret = unpack(res);
            return ret;
        }

        public Task<ErrorCodes> ChangeOwner(UserReport report, string NewUser)
        {
            var stream = InitCall(new global::System.Guid(1073624967, 51391, 19416, 146, 204, 130, 32, 204, 105, 183, 13));
            // The field order is version, row id, uid, then the new user name, matching the call's
            // stream layout.
            stream.write(report.__ReportVersion());
            stream.writeNum(report.RowId);
            stream.writeNum(report.Uid);
            stream.write(NewUser);
            return CallErrorCode(stream);
        }
    }
}

/*
 * Creates a user account on the server for a session that has no company. All three Create
 * overloads end in the last one, which streams the password, user, partner id, partner flag and
 * the final id, then decodes the packed 64-bit reply into an error code and the new user id.
 */
using System;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Common;
using System.Threading.Tasks;

namespace Torlatec.API.Internal
{
    public class CreateUserAPI : BaseAPI
    {
        public CreateUserAPI(Session session) : base(session, null) { }

        public Task<Int32> Create(User user, string password)
        {
            return Create(user, 0, password);
        }
        public Task<Int32> Create(User user, Partner partner, bool createdByPartner = false)
        {
            return Create(user, partner.Pid, null, createdByPartner);
        }
        public Task<Int32> Create(User user, Int32 partnerId, string password, bool createdByPartner = false, int univisorId = 0)
        {
            var command = session.InitCall(CreateUserGuid, 0, Version);
            var wr = command.WriteStream;
            Streaming.writeString(password, wr);
            wr.ToStream(user);
            StreamingManager.writeNum(partnerId, wr);
            wr.write(createdByPartner);
            StreamingManager.writeNum(univisorId, wr);

            var tcs = new TaskCompletionSource<Int32>();
            Task<Int64> result = CallLong(command);
            result.ContinueWith((res) =>
            {
                if (res.IsFaulted)
                {
                    _LastError = ErrorCodes.ConnectionError;
                    tcs.TrySetException(res.Exception);
                }
                else
                {
                    var val = res.Result;
                    // The low 16 bits hold the error code and the high 32 bits hold the new user
                    // id; for example, 0x0000000700000000 gives Uid 7 and error code part 0.
                    _LastError = (ErrorCodes)(val & 0xFFFF);
                    var Uid = (Int32)(val >> 32);
                    // The new id is also written onto the caller's user object.
                    user.Uid = Uid;
                    tcs.TrySetResult(Uid);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        static Guid CreateUserGuid = new Guid("BDF6093E-FB6B-4B6B-8145-145F7C84AB48");

    }

}

/*
 * Lists the logins active in the current company, removes one of them, and sends password,
 * terms-acceptance and partner requests. UserLoginInfo is filled only from the reply stream by
 * loadFields. UserAPI follows the same request pattern as the other API classes: InitCall with a
 * static GUID, arguments written in a fixed order, then Call, CallErrorCode or CallVoid. Unlike
 * the job queries, GetLoginInfo passes a failed call on as an exception. Both list methods unpack
 * the reply only when the session is logged in.
 */
#pragma warning disable CS1591

using System;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Melleza.API.Admin
{
    public class UserLoginInfo : TorlatecStreamableEntity
    {
        public string _Name;
        public string _LoginId;
        public int _Uid;
        public int _ClientAPIVersion;
        public int _calls;
        public int _Pid;
        public int _CallsInProgress;
        public int _IdInProgress;
        public byte _LoginProfile;
        public byte _Origin;

        public DateTime _LoginTime;
        public DateTime _LastActive;

        #region Torlatec

        public int Version(int ClientAPIVersion) { return 2; }

        public int ClassId() { return 1113; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write((Int64)0); w.write((Int32)0);
        }

        /// <summary>
        /// Fields are read with the reader's own readNum in stream order, so the order of these
        /// reads must match the sender. _IdInProgress is read as a single byte and widened to int,
        /// so it ranges from 0 to 255.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            _Uid = (int)r.readNum();
            _LoginProfile = r.readByte();
            _Origin = r.readByte();
            _ClientAPIVersion = (int)r.readNum();
            _LoginId = r.readString();
            _Name = r.readString();
            _LoginTime = StreamingManager.readSmallDateTime(r);
            _LastActive = StreamingManager.readSmallDateTime(r);
            _calls = (int)r.readNum();
            _Pid = (int)r.readNum();
            _CallsInProgress = (int)r.readNum();
            _IdInProgress = r.readByte();
        }
    }


    #endregion
}

#pragma warning disable CS0219
#pragma warning disable CS0501
#pragma warning disable CS1591
#pragma warning disable CS1998

namespace Melleza.API.Admin
{
    public class UserAPI : BaseAPI
    {
        private static Guid usGetLogins = new Guid(1932112734, -29067, 17708, 170, 19, 224, 13, 99, 55, 214, 39);
        private static Guid usAckTerms = new Guid(725208817, 21492, 17348, 165, 24, 94, 105, 155, 147, 216, 93);
        private static Guid usRemLogin = new Guid(742637033, 20884, 19436, 169, 217, 168, 231, 127, 63, 68, 49);
        private static Guid usSetPsw = new Guid(1637066707, 23544, 16499, 182, 192, 42, 123, 1, 189, 74, 71);
        private static Guid usSetPartner = new Guid(2091408323, 4458, 20287, 141, 46, 179, 2, 223, 57, 255, 215);
        private static Guid usGetPartner = new Guid(480795585, 4458, 20287, 141, 46, 179, 2, 223, 57, 255, 198);

        public UserAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity)
        {
        }

        public UserAPI(BaseAPI api) : base(api)
        {
        }

        /// <summary>
        /// Returns who is logged in to the same company.
        /// </summary>
        public Task<UserLoginInfo[]> GetLoginInfo(UserLoginInfo ObjectType)
        {
            var cs = InitCall(usGetLogins);
            // RunContinuationsAsynchronously keeps code awaiting the returned task from running
            // inline on the thread that completes it inside the continuation below.
            var tcs = new TaskCompletionSource<UserLoginInfo[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var t = Call(cs);
            t.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.ProcessError;
                    // Here the fault is forwarded as an exception, and _LastError is still set to
                    // ProcessError.
                    tcs.TrySetException(e.Exception);
                    return;
                }
                try
                {
                    var data = e.Result;
                    // The reply is unpacked only when the session is logged in; otherwise the raw
                    // bytes go straight to ToArray.
                    if (session._LoggendIn)
                        data = unpack(data);
                 
                    var arr = (UserLoginInfo[])StreamingManager.ToArray(ObjectType.GetType(), data, 88, CompanyId);
                    tcs.TrySetResult(arr);
                }
                catch (Exception ex)
                {
                    // A reply that fails to unpack or deserialize also faults the returned task
                    // instead of leaving it pending.
                    tcs.TrySetException(ex);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Acknowledges the terms
        /// </summary>
        public void AcceptTerms()
        {
            var cs = InitCall(usAckTerms);
            CallVoid(cs);
        }

        /// <summary>
        /// Removes a user which is logged in.
        /// </summary>
        public Task<ErrorCodes> RemoveLogin(UserLoginInfo LoggedinUser)
        {
            var cs = InitCall(usRemLogin);
            // A login is identified by user id plus login time, so two logins of the same user are
            // told apart by _LoginTime. Passing an object received from GetLoginInfo keeps both
            // values matched.
            cs.writeNum(LoggedinUser._Uid);
            StreamingManager.writeSmallDateTime(LoggedinUser._LoginTime, cs);
            return CallErrorCode(cs);
        }

        /// <summary>
        /// Changing the password of a user.
        /// </summary>
        public Task<ErrorCodes> ChangePassword(string OldPsw, string NewPsw, string LoginId)
        {
            var cs = InitCall(usSetPsw);
            // The three strings go in the order old password, new password, login id.
            cs.write(OldPsw);
            cs.write(NewPsw);
            cs.write(LoginId);
            return CallErrorCode(cs);
        }

        /// <summary>
        /// Assigns a user to a partner
        /// </summary>
        public Task<ErrorCodes> AssignUserToPartner(Torlatec.DataModel.Partner partner, Torlatec.DataModel.User usr, bool SetValue, bool MakePartner)
        {
            var cs = InitCall(usSetPartner); 
            // With no partner, a single zero byte stands in for the partner id, and another for
            // the partner type below. With a partner, its Pid and __PType() are written.
            if (partner != null)
                cs.writeNum(partner.Pid);
            else
                cs.writeByte(0);
            cs.write(usr._LoginId);

            if (partner != null)
                cs.write(partner.__PType());
            else
                cs.writeByte(0);

            // The two booleans follow the login id and partner type, in this fixed order.
            cs.write(SetValue);
            cs.write(MakePartner);
            return CallErrorCode(cs);
        }

        /// <summary>
        ///  Returns all partners for a particular country
        /// </summary>
        public Task<Torlatec.DataModel.Partner[]> GetPartners(Torlatec.DataModel.Partner PartnerType, CountryCode Code)
        {
            // This request is started directly on the session with 0 and Version, not through the
            // class's own InitCall used by the other methods here.
            var cs = session.InitCall(usGetPartner, 0, Version);
            // The country code is written as one byte, followed by the partner type taken from
            // PartnerType.
            cs.write((byte)Code);
            cs.write(PartnerType.__PType());

            var tcs = new TaskCompletionSource<Torlatec.DataModel.Partner[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var t = Call(cs);
            t.ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    // Unlike GetLoginInfo, a failed call completes with null here, while
                    // deserialization errors still fault the task.
                    _LastError = ErrorCodes.ProcessError;
                    tcs.TrySetResult(null);
                    return;
                }
                try
                {
                    var data = e.Result;
                    if (session._LoggendIn)
                        data = unpack(data);
                    // The element type comes from PartnerType's runtime type, and ToArray is
                    // called without the two extra arguments the other list calls pass.
                    var arr = (Torlatec.DataModel.Partner[])StreamingManager.ToArray(PartnerType.GetType(), data);
                    tcs.TrySetResult(arr);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

    }
}

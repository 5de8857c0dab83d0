namespace Torlatec.API.System
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using Service;
    using Torlatec.Common;
    using Torlatec.DataModel;
    using Torlatec.ClientTools.Util;
    using Torlatec.ClientTools;

    /// <summary>
    /// The CompanyAccessAPI gives the opportunity for the company owner to give other users access to his company
    /// </summary>
    public class CompanyAccessAPI : BaseAPI
    {
        
        /// <summary>
        /// Initialize the class
        /// </summary>
        public CompanyAccessAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public CompanyAccessAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// Provide access to the company for accountant
        /// </summary>
        /// <param name="accountant">The accountant</param>
        /// <param name="Rights">Bits listed in CompanyPermissions</param>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> GiveAccountantAccess(Partner accountant, long Rights)
        {
            // The Guid selects the server function; the values written after it form the request
            // body and must stay in this order and type, since the server reads them positionally.
            var writer = InitCall(new Guid("5D1139A6-6BAD-40C9-92F1-EADA557B6E8F"));
            // A null accountant is sent as Pid 0 rather than throwing here; how the server treats
            // 0 is decided there.
            writer.writeNum(accountant?.Pid ?? 0);
            writer.writeNum(Rights);
            return CallErrorCode(writer);
        }
        /// <summary>
        /// Retrieve accountant rights on the company
        /// </summary>
        /// <returns>The bits found in CompanyAccessPermissions as long</returns>
        public Task<long> GetAccountantRights()
        {
            var writer = InitCall(new Guid("3FE4C32C-0784-4934-8A80-D2B805CA3CB5"));
            return CallLong(writer);
        }

        /// <summary>
        /// Set up access to a user that doesnt belong to a company
        /// </summary>
        /// <param name="SearchValue">SearchValue is a known mail or id of the user</param>
        /// <param name="DefaultRights">The rights as bit-field defined in Company Permissions</param>
        public Task<ErrorCodes> GiveNewUserAccess(string SearchValue, Torlatec.Common.User.CompanyPermissions DefaultRights)
        {
            var writer = InitCall(new Guid("6D3C0C09-55CA-4220-8AC0-F49BA010C29B"));
            writer.write(SearchValue);
            // Rights are narrowed to one byte, so only the low eight permission bits reach the
            // server for a new user, unlike the long sent by GiveAccountantAccess.
            writer.write((byte)DefaultRights);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Transfer Ownership of company to other user
        /// </summary>
        /// <param name="ToUid">The The Uid of user to become new owner</param>
        /// <returns>ErrorCode</returns>
        public Task<ErrorCodes> TransferOwnershipOfCompany(int ToUid)
        {
            var writer = InitCall(TransferGuid);
            writer.writeNum(ToUid);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// These ids are shared by several methods; GetUserRequests and GetUserRights differ only
        /// in which of the two list ids they pass.
        /// </summary>
        static Guid ListRightsCompanyAccessGuid = new Guid("6E40D93A-34B2-4DF8-8137-7326C4F9F237");
        static Guid ListRequestCompanyAccessGuid = new Guid("2D4E2C6F-2C0D-4834-83D5-6BC31D8F4EDE");
        static Guid TransferGuid = new Guid("9E6DE018-3053-43D6-8A7D-4AE0A54B1074");

        /// <summary>
        /// Single entry point for grant, remove and deny: method 1 grants, 0 removes and 2 denies,
        /// always written after Uid and Rights and before flags and menu.
        /// </summary>
        Task<ErrorCodes> giveAccess(int Uid, long Rights, byte method, short flags = 0, byte menu = 0)
        {
            var writer = InitCall(new Guid("61E39170-0ACD-45BA-9E3E-E4060F66E566"));
            writer.writeNum(Uid);
            writer.writeNum(Rights);
            writer.write(method);
            writer.writeNum(flags);
            writer.write(menu);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Give a user access to the company
        /// </summary>
        /// <param name="Uid">UserID</param>
        /// <param name="Rights">The rights as bit-field defined in Company Permissions</param>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> GiveCompanyAccess(int Uid, long Rights)
        {
            // Plain grant with method 1 and default flags and menu of 0.
            return giveAccess(Uid, Rights, 1);
        }
        /// <summary>
        /// Give a user, who doesn't belong to a company, access to the company
        /// </summary>
        /// <param name="Uid">UserID</param>
        /// <param name="Rights">The rights as bit-field defined in Company Permissions</param>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> GiveCompanyAccess(int Uid, long Rights, short Flags, byte Menu)
        {
            return giveAccess(Uid, Rights, 1, Flags, Menu);
        }
        /// <summary>
        /// Give a user, who doesn't belong to a company, access to the company
        /// </summary>
        /// <param name="us">Update defined by UserCompanyAccess</param>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> GiveCompanyAccess(CompanyUserAccess us)
        {
            // Takes every field from the record, so an update can change flags and menu along with
            // the rights.
            return giveAccess(us._Uid, us._Rights, 1, us._Flags, us._Menu);
        }

        /// <summary>
        /// Remove access to user
        /// </summary>
        /// <param name="Uid">Userid</param>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> RemoveCompanyAccess(int Uid)
        {
            // Method 0 with rights 0 removes the access entry.
            return giveAccess(Uid, 0, 0);
        }

        /// <summary>
        /// Give ban to user from sending new requests
        /// </summary>
        /// <param name="Uid">Userid</param>
        /// <returns>Errorcode if any error, 0 if OK</returns>
        public Task<ErrorCodes> DenyCompanyAccess(int Uid)
        {
            // Method 2 records a ban instead of a removal, so the user cannot send new requests.
            return giveAccess(Uid, 0, 2);
        }

        /// <summary>
        /// ObjectType is used only for its runtime type, so the returned array holds that subclass
        /// of CompanyUserAccess.
        /// </summary>
        Task<CompanyUserAccess[]> GetUsers(CompanyUserAccess ObjectType, Guid Func)
        {
            var tcs = new TaskCompletionSource<CompanyUserAccess[]>();
            var writer = InitCall(Func);
            var task = Call(writer);
            task.ContinueWith(r =>
            {
                // A network fault is reported as a null array with _LastError set, not as a
                // faulted task; callers must check for null.
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    tcs.TrySetResult(null);
                }
                else if (r.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else try
                {
                    // The cast works because ToArray builds the array with ObjectType's element
                    // type.
                    var arr = (CompanyUserAccess[])StreamingManager.ToArray(ObjectType.GetType(), unpack(r.Result), 88, CompanyId);
                    tcs.TrySetResult(arr);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Get list of users that has sent a request to access the company
        /// </summary>
        /// <param name="ObjectType">UserCompanyAccess()</param>
        /// <returns>An array of CompanyUserAccess with user added</returns>
        public Task<CompanyUserAccess[]> GetUserRequests(CompanyUserAccess ObjectType)
        {
            return GetUsers(ObjectType, ListRequestCompanyAccessGuid);
        }
        /// <summary>
        /// Get list of users that has access to the company
        /// </summary>
        /// <param name="ObjectType">UserCompanyAccess()</param>
        /// <returns>An array of CompanyUserAccess with user added</returns>
        public Task<CompanyUserAccess[]> GetUserRights(CompanyUserAccess ObjectType)
        {
            return GetUsers(ObjectType, ListRightsCompanyAccessGuid);
        }
    }
}

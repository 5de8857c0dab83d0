namespace Torlatec.API.System
{
    using Common;
    using DataModel;
    using Service;
    using global::System.Threading.Tasks;

    /// <summary>
    /// Use the UserApi to be able to add new users to your company, and set access to your company.<br/>
    /// Only the company owner and the owners of the partners registred on the company may grant access to the company
    /// </summary>
    public class UserAPI : BaseAPI
    {
        /// <summary>
        /// Initialize the class
        /// </summary>
        public UserAPI(Session session) : base(session, (Company)null) { }
        /// <summary>
        /// Built with no company, so calls made here are not tied to a company.
        /// </summary>
        public UserAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// Copies the user settings from the provided User
        /// </summary>
        /// <param name="FromLoginId">LoginId to copy from</param>   
        /// <returns>ErrorCode</returns>
        public Task<ErrorCodes> CopyUserLayout(string FromLoginId)
        {
            var writer = InitCall(new global::System.Guid("FFFF9D3E-38BC-4302-BF1A-BE780C4B6302"));
            writer.write(FromLoginId);
            return CallErrorCode(writer);
        }

        /// <summary>
        /// Returns an array of companies a user is connected (as owner, partner or invited). 
        /// Be careful that you also change the UserID field in CompanyUserloginUniqueId to the UID of the user in the foreach loop. 
        /// </summary>
        /// <param name="CompanyType">Must be a subclass of Company and before use made null </param>
        /// <param name="Uid">The Uid of the user that access the companies are retrieved for</param>
        /// <returns>An array of companies</returns>
        public Task<Company[]> GetCompanies(Company CompanyType, int Uid)
        {
            // Only the runtime type of CompanyType is used; company 0 and country 0 are passed, so
            // results depend on Uid alone.
            return session.GetCompanies(0, CountryCode.Unknown, Uid, CompanyType.GetType());
        }
    }
}

namespace Torlatec.API.System
{
    using Common;
    using Torlatec.ClientTools.DataModel;
    using Torlatec.DataModel;
    using Service;
    using global::System.Threading.Tasks;

    /// <summary>
    /// Use the EmployeeAPI to set a password on an employee
    /// </summary>
    public class EmployeeAPI : BaseAPI
    {
        /// <summary>
        /// Initialize the class
        /// </summary>
        public EmployeeAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public EmployeeAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// No employee is chosen here; the server decides whose password changes from the call
        /// context.
        /// </summary>
        public Task<ErrorCodes> SetPasswordOnEmployee(string Password)
        {
            var writer = InitCall(new global::System.Guid("3146F873-7135-48FD-A473-AD649A75FF18"));
            writer.write(Password);
            return CallErrorCode(writer);
        }
    }
}

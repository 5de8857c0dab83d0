/*
 * Company entry whose BusinessIdentityCode is the value that ICommunicator company calls take
 * together with an agency id.
 */
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// A company of an agency.
    /// </summary>
    [ComVisible(true)]
    [Guid("cb58ca09-7806-49a1-92c3-bdc271471822")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICompany
    {
        /// <summary>
        /// Separate from BusinessIdentityCode; ICommunicator.GetCompanyId returns a string id from
        /// the agency and business identity code.
        /// </summary>
        string Id { get; set; }

        string BusinessIdentityCode { get; set; }

        string Name { get; set; }
    }
}

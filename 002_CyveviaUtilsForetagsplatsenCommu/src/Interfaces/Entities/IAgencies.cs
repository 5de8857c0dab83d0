/*
 * Indexed, countable list of agencies; Add returns the new IAgency.
 */
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// The agencies of the signed-in user.
    /// </summary>
    [ComVisible(true)]
    [Guid("49a3ecd8-9d13-4f1a-880c-c7b8bdd793dd")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAgencies
    {
        int Count { get; }

        /// <summary>
        /// Indexes run from 0 to Count - 1.
        /// </summary>
        IAgency this[int index] { get; }

        IAgency Add();
    }
}

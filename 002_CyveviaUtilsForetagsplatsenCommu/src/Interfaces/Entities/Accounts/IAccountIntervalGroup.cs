using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts
{
    /// <summary>
    /// A group that holds account number intervals.
    /// </summary>
    [ComVisible(true)]
    [Guid("f3da75df-eed8-4e88-a993-26e8a558de58")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAccountIntervalGroup
    {
        string Id { get; set; }
    }
}

using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts
{
    /// <summary>
    /// An account group of a chart of accounts.
    /// </summary>
    [ComVisible(true)]
    [Guid("3bd01cae-635b-4fde-ad93-54102b967244")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAccountGroup
    {
        string Name { get; set; }

        string Id { get; set; }
    }
}

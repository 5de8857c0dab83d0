using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts
{
    /// <summary>
    /// A group that the service knows by its id.
    /// </summary>
    [ComVisible(true)]
    [Guid("c1ab0355-2ce7-49dd-88de-c097e2ff0f74")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IKnownGroup
    {
        string Id { get; set; }

        string Name { get; set; }
    }
}

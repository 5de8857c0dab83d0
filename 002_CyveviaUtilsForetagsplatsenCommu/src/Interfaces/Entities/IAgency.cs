using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// An agency; Id is its short name.
    /// </summary>
    [ComVisible(true)]
    [Guid("e5024f4b-73fb-46b0-9458-c344950295d1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAgency
    {
        string Name { get; set; }

        string Id { get; set; }

        ICompany Add();
    }
}

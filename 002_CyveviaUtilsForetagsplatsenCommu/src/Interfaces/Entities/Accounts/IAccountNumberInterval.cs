using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts
{
    /// <summary>
    /// A range of account numbers, both ends included.
    /// </summary>
    [ComVisible(true)]
    [Guid("60e87b58-4f8e-4786-9578-5bac828c55b2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAccountNumberInterval
    {
        string Start { get; set; }

        string End { get; set; }
    }
}

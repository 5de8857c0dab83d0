/*
 * Exposes import messages to COM clients through a dual interface with a fixed GUID, so both
 * early-bound and late-bound callers can read and set each field as a string.
 */
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// One error or warning of a SIE import.
    /// </summary>
    [ComVisible(true)]
    [Guid("4cd4e63e-a9bd-4166-b668-e8b3972301fa")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImportInfo
    {
        string LineNo { get; set; }

        string LinePos { get; set; }

        string Label { get; set; }

        string Line { get; set; }

        string Explanation { get; set; }
    }
}

/*
 * SIE import outcome: a success flag plus arrays of error and warning entries.
 */
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// The result of a SIE import.
    /// </summary>
    [ComVisible(true)]
    [Guid("99c18351-890b-4de0-a8ef-c75e4d132b00")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImportSieResult
    {
        bool Success { get; set; }

        /// <summary>
        /// Read-only, unlike the Errors array that is set beside it.
        /// </summary>
        bool HasErrors { get; }

        IImportInfo[] Errors { get; set; }

        bool HasWarnings { get; }

        IImportInfo[] Warnings { get; set; }
    }
}

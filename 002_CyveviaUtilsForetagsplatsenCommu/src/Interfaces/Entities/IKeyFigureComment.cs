/*
 * Key figure comment with author, message, key figure type and a period given by start and end
 * dates.
 */
using System;
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// A comment on a key figure for a period.
    /// </summary>
    [ComVisible(true)]
    [Guid("50e7c110-4917-4862-ba67-a2e1ceb97858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IKeyFigureComment
    {
        string Author { get; set; }

        /// <summary>
        /// Created, LastModified and Type have only getters, so a client cannot set them through
        /// this interface.
        /// </summary>
        DateTime Created { get; }

        string Id { get; set; }

        string KeyFigureType { get; set; }

        DateTime LastModified { get; }

        string Message { get; set; }

        DateTime PeriodStart { get; set; }

        DateTime PeriodEnd { get; set; }

        string Type { get; }
    }
}

using System;
using System.Runtime.InteropServices;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities
{
    /// <summary>
    /// The value of one key figure for a period.
    /// </summary>
    [ComVisible(true)]
    [Guid("a27362af-ee77-4a04-9a30-412c3a5c595f")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IKeyFigureData
    {
        string Id { get; set; }

        DateTime Start { get; set; }

        DateTime End { get; set; }

        decimal Value { get; set; }
    }
}

/*
 * Plain COM data holder for one key-figure value with an Id and a Start–End span; the DispId
 * attributes fix the dispatch IDs 1 to 4 that late-bound clients call.
 */
using System;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("fc6ebef2-c583-419c-8868-e1483097d7c4")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KeyFigureDataClass : IKeyFigureData
    {
        [DispId(1)]
        public string Id { get; set; }

        [DispId(2)]
        public DateTime Start { get; set; }

        [DispId(3)]
        public DateTime End { get; set; }

        [DispId(4)]
        public decimal Value { get; set; }
    }
}

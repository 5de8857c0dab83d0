/*
 * Declares an attribute that records a property name, a bit value and a reverse-logic switch, with
 * no behaviour of its own.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class BitFieldAttribute : Attribute
    {
        public BitFieldAttribute()
        {
        }

        public string PropName { get; set; }
        public int BitValue { get; set; }
        public bool ReverseLogic { get; set; }
    }
}

/*
 * Plain holder of a filter's name, value text and parameter type, with no behavior.
 */
using System;

namespace Torlatec.ClientTools.Controls
{
    public class Filter
    {
        public string name;
        public string value;
        public Type parameterType;
    }
}

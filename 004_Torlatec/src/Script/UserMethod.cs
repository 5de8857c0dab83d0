using System;

namespace Torlatec.Script
{
    /// <summary>
    /// Result type a script is parsed for. Int is 1, the value ReportAPI passes as a number.
    /// </summary>
    public enum ValueType : byte
    {
        Boolean = 0,
        Int = 1,
        Number = 2,
        String = 3,
        DateTime = 4,
        PropertyOfEntity = 5,
    }

    /// <summary>
    /// A function the host hands to the parser, such as Account(..) or Sum(..). A call with one
    /// literal argument, Name(1000), is resolved once at parse time with FindToken and evaluated
    /// with IntValue. Any other argument, Name(expr) or Name[expr], is evaluated and passed to
    /// Index.
    /// </summary>
    public abstract class UserMethod
    {
        public abstract string Name { get; }
        public abstract long FindToken(string Token);
        public abstract long IntValue(long TokenValue);
        public abstract long Index(long IndexValue);
    }

    /// <summary>
    /// The user methods a parser knows, and the column (CurIndex) they are evaluated for.
    /// </summary>
    public class ExpessionContext
    {
        public UserMethod[] MethodList;
        public int CurIndex;

        internal UserMethod FindMethod(string name)
        {
            var list = MethodList;
            if (list != null)
            {
                foreach (var m in list)
                {
                    if (m != null && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
                        return m;
                }
            }
            return null;
        }
    }
}

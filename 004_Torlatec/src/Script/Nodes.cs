/*
 * A tree-walking evaluator for parsed scripts. The parser builds Node trees, and Eval later walks
 * them, producing doubles, strings, bools, DateTimes, enums, records or null. Names resolve first
 * against the shared externs dictionary and otherwise against members of the "rec" extern. Those
 * members are found by reflection through a MemberCache, one per node. ScriptValue holds every
 * conversion and comparison rule, so operators, conditions and member writes all behave alike.
 * MemberNode.Check is meant to run at parse time, while the externs already set are visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Torlatec.Script
{
    /// <summary>
    /// One node of a parsed script. Numbers evaluate as double; other values are string, bool,
    /// DateTime, enums, records or null.
    /// </summary>
    internal abstract class Node
    {
        /// <summary>
        /// Values read from externs or members are passed through ScriptValue.Normalize, so integer
        /// and decimal members arrive as double.
        /// </summary>
        public abstract object Eval();
    }

    /// <summary>
    /// NameNode and MemberNode are the two nodes that implement this, so they are the only targets
    /// an AssignNode can be built with.
    /// </summary>
    internal interface IAssignable
    {
        void Assign(object value);
    }

    internal sealed class ConstNode : Node
    {
        readonly object value;
        public ConstNode(object value) { this.value = value; }
        public override object Eval() { return value; }
    }

    internal sealed class SequenceNode : Node
    {
        /// <summary>
        /// Nodes run in order, and the value of the last is the result; an empty list gives null.
        /// </summary>
        readonly Node[] list;
        public SequenceNode(Node[] list) { this.list = list; }
        public override object Eval()
        {
            object result = null;
            foreach (var n in list)
                result = n.Eval();
            return result;
        }
    }

    internal sealed class AssignNode : Node
    {
        readonly IAssignable target;
        readonly Node value;
        public AssignNode(IAssignable target, Node value) { this.target = target; this.value = value; }
        /// <summary>
        /// The value is computed before the target is resolved, so a MemberNode target's object is
        /// evaluated after the right-hand side. The expression yields the unconverted value:
        /// assigning "5" to an int member stores 5, but the assignment itself yields "5".
        /// </summary>
        public override object Eval()
        {
            var v = value.Eval();
            target.Assign(v);
            return v;
        }
    }

    internal sealed class ConditionalNode : Node
    {
        readonly Node cond, a, b;
        public ConditionalNode(Node cond, Node a, Node b) { this.cond = cond; this.a = a; this.b = b; }
        /// <summary>
        /// Only the chosen branch is evaluated, so side effects in the other branch do not happen.
        /// </summary>
        public override object Eval() { return ScriptValue.ToBool(cond.Eval()) ? a.Eval() : b.Eval(); }
    }

    internal sealed class LogicalNode : Node
    {
        readonly bool isAnd;
        readonly Node left, right;
        public LogicalNode(bool isAnd, Node left, Node right) { this.isAnd = isAnd; this.left = left; this.right = right; }
        /// <summary>
        /// Short-circuits and always returns a bool, never the operand's own value.
        /// </summary>
        public override object Eval()
        {
            var l = ScriptValue.ToBool(left.Eval());
            // For and with a false left side, or for or with a true left side, the left side alone
            // decides, and the right side is not evaluated.
            if (isAnd ? !l : l)
                return l;
            return ScriptValue.ToBool(right.Eval());
        }
    }

    internal sealed class NotNode : Node
    {
        readonly Node operand;
        public NotNode(Node operand) { this.operand = operand; }
        public override object Eval() { return !ScriptValue.ToBool(operand.Eval()); }
    }

    internal sealed class BinaryNode : Node
    {
        readonly string op;
        readonly Node left, right;
        public BinaryNode(string op, Node left, Node right) { this.op = op; this.left = left; this.right = right; }

        /// <summary>
        /// Both operands are evaluated, left first, before the operator is looked at.
        /// </summary>
        public override object Eval()
        {
            var l = left.Eval();
            var r = right.Eval();
            switch (op)
            {
                case "+":
                    // Text on either side concatenates; a null operand becomes null, which
                    // concatenates as nothing. For example, 1 + "a" gives "1a".
                    if (l is string || r is string)
                        return ScriptValue.ToStr(l) + ScriptValue.ToStr(r);
                    // Only a date on the left adds days, fractions included (+0.5 adds 12 hours).
                    // A date on the right converts to 0, so 5 + date gives 5.
                    if (l is DateTime ld)
                        return ld.AddDays(ScriptValue.ToDouble(r));
                    return ScriptValue.ToDouble(l) + ScriptValue.ToDouble(r);
                case "-":
                    if (l is DateTime dl)
                    {
                        // Date minus date gives fractional days, so noon minus midnight of the
                        // same day gives 0.5.
                        if (r is DateTime dr)
                            return (dl - dr).TotalDays;
                        return dl.AddDays(-ScriptValue.ToDouble(r));
                    }
                    return ScriptValue.ToDouble(l) - ScriptValue.ToDouble(r);
                case "*":
                    return ScriptValue.ToDouble(l) * ScriptValue.ToDouble(r);
                case "/":
                case "%":
                    // A division by zero gives 0, as an empty account in a report formula must.
                    var divisor = ScriptValue.ToDouble(r);
                    if (divisor == 0d)
                        return 0d;
                    // % is the C# remainder, whose sign follows the dividend, so -7 % 3 gives -1.
                    return op == "/" ? ScriptValue.ToDouble(l) / divisor : ScriptValue.ToDouble(l) % divisor;
                case "=":
                case "==":
                    // Both spellings test equality through Compare, so "10" = 10 is true.
                    return ScriptValue.Compare(l, r) == 0;
                case "!=":
                case "<>":
                    return ScriptValue.Compare(l, r) != 0;
                case "<":
                    return ScriptValue.Compare(l, r) < 0;
                case "<=":
                    return ScriptValue.Compare(l, r) <= 0;
                case ">":
                    return ScriptValue.Compare(l, r) > 0;
                default:
                    // This default branch handles >=.
                    return ScriptValue.Compare(l, r) >= 0;
            }
        }
    }

    /// <summary>
    /// Name(literal): the token was resolved by FindToken when parsed.
    /// </summary>
    internal sealed class MethodTokenNode : Node
    {
        readonly UserMethod method;
        readonly long token;
        public MethodTokenNode(UserMethod method, long token) { this.method = method; this.token = token; }
        /// <summary>
        /// The token was fixed at parse time, so each Eval only calls IntValue and widens its
        /// result to double.
        /// </summary>
        public override object Eval() { return (double)method.IntValue(token); }
    }

    /// <summary>
    /// Name(expression) or Name[expression]: the value is handed to Index.
    /// </summary>
    internal sealed class MethodIndexNode : Node
    {
        readonly UserMethod method;
        readonly Node arg;
        public MethodIndexNode(UserMethod method, Node arg) { this.method = method; this.arg = arg; }
        public override object Eval()
        {
            // The argument is re-evaluated on every Eval and passed through double before
            // NumberConvert.ToLong.
            var idx = Torlatec.Common.Utility.NumberConvert.ToLong(ScriptValue.ToDouble(arg.Eval()));
            return (double)method.Index(idx);
        }
    }

    /// <summary>
    /// An extern, or else a member of the extern "rec".
    /// </summary>
    internal sealed class NameNode : Node, IAssignable
    {
        internal readonly string name;
        readonly Dictionary<string, object> externs;
        /// <summary>
        /// Each node owns its own cache, so a cache only ever sees this node's name.
        /// </summary>
        readonly MemberCache cache = new MemberCache();

        public NameNode(string name, Dictionary<string, object> externs) { this.name = name; this.externs = externs; }

        internal Type KnownType
        {
            // Null when the extern is missing or set to null, so MemberNode.Check skips both
            // cases.
            get { return externs.TryGetValue(name, out var v) && v != null ? v.GetType() : null; }
        }

        public override object Eval()
        {
            // An extern shadows any rec member with the same name. A key that is present but null
            // returns null rather than falling through to rec.
            if (externs.TryGetValue(name, out var v))
                return ScriptValue.Normalize(v);
            return cache.Get(Rec(), name);
        }

        public void Assign(object value)
        {
            // Only an existing extern key is overwritten, with the raw value. An unknown name
            // writes a rec member, so assignment never adds new externs.
            if (externs.ContainsKey(name))
                externs[name] = value;
            else
                cache.Set(Rec(), name, value);
        }

        object Rec()
        {
            if (externs.TryGetValue("rec", out var rec) && rec != null)
                return rec;
            // Reached when the name is neither an extern nor resolvable through a non-null rec.
            throw new ScriptException("unknown name '" + name + "'");
        }
    }

    internal sealed class MemberNode : Node, IAssignable
    {
        readonly Node target;
        readonly string name;
        readonly MemberCache cache = new MemberCache();

        public MemberNode(Node target, string name) { this.target = target; this.name = name; }

        /// <summary>
        /// When the object is known at parse time (an extern that is set), the member must exist.
        /// </summary>
        internal void Check()
        {
            // Only checks when the target is a NameNode whose extern is set; HasMember always
            // passes types with user-defined fields.
            var t = (target as NameNode)?.KnownType;
            if (t != null && !ScriptValue.HasMember(t, name))
                throw new ScriptException("'" + t.Name + "' has no member '" + name + "'");
        }

        public override object Eval()
        {
            var obj = target.Eval();
            // A null object reads as null, so a.b with a null a gives null, but Assign below
            // throws in the same case.
            return obj == null ? null : cache.Get(obj, name);
        }

        public void Assign(object value)
        {
            var obj = target.Eval();
            if (obj == null)
                throw new ScriptException("cannot set '" + name + "' of null");
            cache.Set(obj, name, value);
        }
    }

    /// <summary>
    /// Reads and writes a property or field by name (case is ignored), or a user-defined field of
    /// a record that has them. The member found is kept for the last type seen.
    /// </summary>
    internal sealed class MemberCache
    {
        /// <summary>
        /// The cache is keyed by type only. This holds because every owner asks for a single fixed
        /// name.
        /// </summary>
        Type lastType;
        PropertyInfo prop;
        FieldInfo field;

        void Bind(Type t, string name)
        {
            if (t == lastType)
                return;
            // A miss leaves prop and field both null and still records the type, so that lookup is
            // not retried for the same type.
            ScriptValue.FindMember(t, name, out prop, out field);
            lastType = t;
        }

        public object Get(object obj, string name)
        {
            Bind(obj.GetType(), name);
            if (prop != null)
                return ScriptValue.Normalize(prop.GetValue(obj, null));
            if (field != null)
                return ScriptValue.Normalize(field.GetValue(obj));
            // User-defined fields are looked up by name on every call and are not cached.
            if (obj is parser.ObjectWithUserDefinedFields u)
            {
                var idx = u.GetUserFieldIndex(name);
                if (idx >= 0)
                    return ScriptValue.Normalize(u.GetUserFieldIdx(idx));
            }
            throw new ScriptException("'" + obj.GetType().Name + "' has no member '" + name + "'");
        }

        public void Set(object obj, string name, object value)
        {
            Bind(obj.GetType(), name);
            // When a property is found, field is null, so a read-only property goes straight on to
            // the user-field check and then to the exception.
            if (prop != null && prop.CanWrite)
                prop.SetValue(obj, ScriptValue.ConvertTo(value, prop.PropertyType), null);
            else if (field != null && !field.IsInitOnly)
                field.SetValue(obj, ScriptValue.ConvertTo(value, field.FieldType));
            else if (obj is parser.ObjectWithUserDefinedFields u && u.GetUserFieldIndex(name) is int idx && idx >= 0)
            {
                var cur = u.GetUserFieldIdx(idx);
                // The value is converted to the type of the field's current value; when the
                // current value is null, the value is stored as given.
                u.SetUserFieldIdx(idx, cur != null ? ScriptValue.ConvertTo(value, cur.GetType()) : value);
            }
            else
                throw new ScriptException("'" + obj.GetType().Name + "' has no writable member '" + name + "'");
        }
    }

    /// <summary>
    /// Conversions and comparison of script values.
    /// </summary>
    internal static class ScriptValue
    {
        /// <summary>
        /// DeclaredOnly makes each lookup see one level of the hierarchy, which is what lets
        /// FindMember walk the bases itself.
        /// </summary>
        const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Walks from the type to its bases, so a member hidden with 'new' is found once; an exact
        /// name wins over one that differs in case.
        /// </summary>
        internal static void FindMember(Type type, string name, out PropertyInfo prop, out FieldInfo field)
        {
            // The first pass matches exact case across the whole hierarchy; only after it fails
            // does the second pass ignore case. So "Amount" finds a base property Amount before a
            // derived field named amount.
            for (int pass = 0; pass < 2; pass++)
            {
                var flags = pass == 0 ? Flags : Flags | BindingFlags.IgnoreCase;
                for (var t = type; t != null; t = t.BaseType)
                {
                    prop = t.GetProperty(name, flags);
                    // Indexers are skipped, and at each level a property wins over a field of the
                    // same name.
                    if (prop != null && prop.GetIndexParameters().Length == 0)
                    {
                        field = null;
                        return;
                    }
                    field = t.GetField(name, flags);
                    if (field != null)
                    {
                        prop = null;
                        return;
                    }
                }
            }
            prop = null;
            field = null;
        }

        internal static bool HasMember(Type type, string name)
        {
            // Types with user-defined fields always count as having the member, because their
            // fields are known only at run time.
            if (typeof(parser.ObjectWithUserDefinedFields).IsAssignableFrom(type))
                return true;
            FindMember(type, name, out var prop, out var field);
            return prop != null || field != null;
        }

        internal static object Normalize(object v)
        {
            // Scalars and null pass through unchanged. Numeric types become double, which may
            // round (0.1m becomes the nearest double), and a char becomes a one-character string.
            if (v == null || v is double || v is string || v is bool || v is DateTime || v is Enum)
                return v;
            switch (Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Decimal:
                    return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case TypeCode.Char:
                    return v.ToString();
            }
            // Any other type, such as a record, is returned unchanged.
            return v;
        }

        static bool IsScalar(object v)
        {
            return v is double || v is string || v is bool || v is DateTime || v is Enum;
        }

        internal static double ToDouble(object v)
        {
            // Null, dates, records and text that is not a number all give 0, while true gives 1.
            switch (v)
            {
                case null:
                    return 0d;
                case double d:
                    return d;
                case bool b:
                    return b ? 1d : 0d;
                case string s:
                    double res;
                    // The invariant culture is tried first. NumberStyles.Float has no thousands
                    // separator, so "1,5" fails there and is then parsed with the current
                    // culture's decimal separator.
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out res) ||
                        double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out res))
                        return res;
                    return 0d;
                case Enum e:
                    return Convert.ToDouble(e, CultureInfo.InvariantCulture);
                case DateTime _:
                    return 0d;
            }
            var n = Normalize(v);
            return n is double nd ? nd : 0d;
        }

        internal static bool ToBool(object v)
        {
            // False for null, for "", "0" and "false" (in any case), for DateTime.MinValue, and
            // for zero numbers or zero enums. Records and "0.0" count as true.
            switch (v)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    return s.Length != 0 && s != "0" && !string.Equals(s, "false", StringComparison.OrdinalIgnoreCase);
                case DateTime dt:
                    return dt != DateTime.MinValue;
            }
            if (v is double || v is Enum)
                return ToDouble(v) != 0d;
            return true;
        }

        internal static string ToStr(object v)
        {
            switch (v)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case double d:
                    // Doubles are formatted with the current culture, so 1.5 may print as "1,5".
                    return d.ToString(CultureInfo.CurrentCulture);
            }
            return v.ToString();
        }

        internal static DateTime ToDate(object v)
        {
            if (v is DateTime dt)
                return dt;
            if (v is string s && DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                return dt;
            // Text that is not a date gives MinValue, which ToBool treats as false.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Orders two values: null first, text by ordinal, an enum against text by its name, dates,
        /// and everything else as numbers. Records compare equal only to themselves.
        /// </summary>
        internal static int Compare(object l, object r)
        {
            if (l == null || r == null)
                return (l == null ? 0 : 1) - (r == null ? 0 : 1);
            if (!IsScalar(l) || !IsScalar(r))
                return Equals(l, r) ? 0 : 1;
            if (l is string ls && r is string rs)
                return string.CompareOrdinal(ls, rs);
            // An enum against text compares by member name, ignoring case.
            if (l is Enum && r is string)
                return string.Compare(l.ToString(), (string)r, StringComparison.OrdinalIgnoreCase);
            if (r is Enum && l is string)
                return string.Compare((string)l, r.ToString(), StringComparison.OrdinalIgnoreCase);
            if (l is DateTime || r is DateTime)
                return ToDate(l).CompareTo(ToDate(r));
            if (l is string || r is string)
            {
                // Text that parses in the invariant culture is compared as a number ("10" > 9);
                // otherwise both sides are compared as ordinal text, so "abc" against 9 compares
                // "abc" with "9".
                var s = (l as string) ?? (string)r;
                double res;
                if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
                    return string.CompareOrdinal(ToStr(l), ToStr(r));
            }
            return ToDouble(l).CompareTo(ToDouble(r));
        }

        /// <summary>
        /// Converts a script value to the type of the member it is assigned to.
        /// </summary>
        internal static object ConvertTo(object v, Type t)
        {
            var u = Nullable.GetUnderlyingType(t);
            if (v == null)
                return t.IsValueType && u == null ? Activator.CreateInstance(t) : null;
            if (u != null)
                t = u;
            // A value already of the target type is returned as is.
            if (t.IsInstanceOfType(v))
                return v;
            if (t == typeof(string))
                return ToStr(v);
            if (t == typeof(bool))
                return ToBool(v);
            if (t == typeof(DateTime))
                return ToDate(v);
            if (t.IsEnum)
            {
                if (v is string s)
                    return Enum.Parse(t, s, true);
                return Enum.ToObject(t, Torlatec.Common.Utility.NumberConvert.ToLong(ToDouble(v)));
            }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Double:
                case TypeCode.Single:
                case TypeCode.Decimal:
                    // Floating types go through double, so a decimal member receives the double
                    // value converted back to decimal.
                    return Convert.ChangeType(ToDouble(v), t, CultureInfo.InvariantCulture);
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    // ChangeType throws OverflowException when the long does not fit the target,
                    // for example 300 into a byte.
                    return Convert.ChangeType(Torlatec.Common.Utility.NumberConvert.ToLong(ToDouble(v)), t, CultureInfo.InvariantCulture);
            }
            // Any other target type receives the value unchanged, and the reflection setter then
            // decides whether it fits.
            return v;
        }
    }
}

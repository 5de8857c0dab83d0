/*
 * Turns a member expression and a value expression into one LINQ comparison node, choosing between
 * plain operators and string calls by the left side's type and the ReadFromCache flag. Equality
 * and inequality on strings use string.Compare only when ReadFromCache is set. The ordering
 * operators on strings always use Compare, and take the ignore-case overload only in memory.
 * StartsWith, EndsWith and Contains share StringMethod, and Contains first turns values that are
 * not strings into text. The MethodInfo fields are looked up once, when the class initializes, and
 * reused by every call.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Builds the comparisons of a DynamicWhere. With ReadFromCache the expression runs over records
    /// in memory: strings then compare without regard to case, as the database does, and a null
    /// string never starts with, ends with or contains a value. Otherwise the plain expression goes
    /// to the query provider.
    /// </summary>
    public static class ExpressionParser
    {
        /// <summary>
        /// Used on the query provider path for ordering strings: string defines no &gt; or &lt;
        /// operator, so Expression.GreaterThan and the like cannot take two strings directly, and
        /// Compare(a, b) &gt; 0 stands in for a &gt; b.
        /// </summary>
        static readonly MethodInfo compareMethod = typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string) });
        /// <summary>
        /// The third argument is ignoreCase; Compare always passes the constant true for it.
        /// </summary>
        static readonly MethodInfo compareIgnoreCaseMethod = typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string), typeof(bool) });
        /// <summary>
        /// The parameterless ToLower, which lowers by the current culture.
        /// </summary>
        static readonly MethodInfo toLowerMethod = typeof(string).GetMethod("ToLower", Type.EmptyTypes);

        /// <summary>
        /// Returns an int-valued call that callers test against Zero; for example Compare("abc",
        /// "ABD", true) is negative, so a less-than test yields true.
        /// </summary>
        static Expression Compare(Expression left, Expression right, bool ReadFromCache)
        {
            if (ReadFromCache)
                return Expression.Call(compareIgnoreCaseMethod, left, right, Expression.Constant(true));
            return Expression.Call(compareMethod, left, right);
        }

        static bool IsString(Expression left) { return left.Type == typeof(string); }

        /// <summary>
        /// A new int 0 constant on each use; it has to be int because Expression.Equal and the
        /// other comparisons need both operands of the same type as Compare's int result.
        /// </summary>
        static Expression Zero { get { return Expression.Constant(0); } }

        public static Expression GenerateEqual(Expression left, Expression right, bool ReadFromCache)
        {
            // In memory "Hansen" equals "HANSEN" because the ignore-case Compare returns 0. Two
            // null strings also compare as 0 and so are equal. Without ReadFromCache,
            // Expression.Equal falls back to string's own == operator.
            if (ReadFromCache && IsString(left))
                return Expression.Equal(Compare(left, right, true), Zero);
            return Expression.Equal(left, right);
        }

        public static Expression GenerateNotEqual(Expression left, Expression right, bool ReadFromCache)
        {
            if (ReadFromCache && IsString(left))
                return Expression.NotEqual(Compare(left, right, true), Zero);
            return Expression.NotEqual(left, right);
        }

        public static Expression GenerateGreaterThan(Expression left, Expression right, bool ReadFromCache)
        {
            // Ordering always goes through Compare for strings, whatever the flag says;
            // ReadFromCache only decides whether case is ignored.
            if (IsString(left))
                return Expression.GreaterThan(Compare(left, right, ReadFromCache), Zero);
            return Expression.GreaterThan(left, right);
        }

        public static Expression GenerateGreaterThanEqual(Expression left, Expression right, bool ReadFromCache)
        {
            if (IsString(left))
                return Expression.GreaterThanOrEqual(Compare(left, right, ReadFromCache), Zero);
            return Expression.GreaterThanOrEqual(left, right);
        }

        public static Expression GenerateLessThan(Expression left, Expression right, bool ReadFromCache)
        {
            if (IsString(left))
                return Expression.LessThan(Compare(left, right, ReadFromCache), Zero);
            return Expression.LessThan(left, right);
        }

        public static Expression GenerateLessThanEqual(Expression left, Expression right, bool ReadFromCache)
        {
            if (IsString(left))
                return Expression.LessThanOrEqual(Compare(left, right, ReadFromCache), Zero);
            return Expression.LessThanOrEqual(left, right);
        }

        public static Expression GenerateStartsWith(Expression left, Expression right, bool ReadFromCache)
        {
            return StringMethod("StartsWith", left, right, ReadFromCache);
        }

        public static Expression GenerateEndsWith(Expression left, Expression right, bool ReadFromCache)
        {
            return StringMethod("EndsWith", left, right, ReadFromCache);
        }

        /// <summary>
        /// A value that is no string is searched in its text form, so 1234 contains "23".
        /// </summary>
        public static Expression GenerateContains(Expression left, Expression right, Type UnderlyingType, bool ReadFromCache)
        {
            // Both sides are converted with their own type's parameterless ToString, so left 1234
            // and right 23 become "1234".Contains("23").
            if (UnderlyingType != typeof(string))
            {
                left = Expression.Call(left, left.Type.GetMethod("ToString", Type.EmptyTypes));
                right = Expression.Call(right, right.Type.GetMethod("ToString", Type.EmptyTypes));
            }
            return StringMethod("Contains", left, right, ReadFromCache);
        }

        /// <summary>
        /// The search text comes lower-cased from DynamicWhere, so in memory the member is lowered
        /// too.
        /// </summary>
        static Expression StringMethod(string name, Expression left, Expression right, bool ReadFromCache)
        {
            // Finds the overload that takes one string; unlike the static fields, this lookup runs
            // on every call.
            var method = typeof(string).GetMethod(name, new Type[] { typeof(string) });
            if (!ReadFromCache)
                return Expression.Call(left, method, right);
            // Only the member is lowered and the search value is used as given: "Hansen" becomes
            // "hansen", which starts with "han" but not with "Han".
            var call = Expression.Call(Expression.Call(left, toLowerMethod), method, right);
            // AndAlso short-circuits, so the null test runs first and ToLower is never called on a
            // null member.
            return Expression.AndAlso(Expression.NotEqual(left, Expression.Constant(null, typeof(string))), call);
        }
    }
}

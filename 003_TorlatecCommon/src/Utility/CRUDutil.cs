/*
 * Queues pending update objects in one process-wide list and provides small helpers that treat a
 * type's default value (zero, Guid.Empty, DateTime.MinValue, or a null or empty string) as "no
 * value". The helpers also convert between that convention and nullable types, derive simple hash
 * codes and check GTIN/EAN check digits. Producers call SummitList on an UpdateList subclass to
 * append it, and a consumer calls GetList repeatedly, taking entries in first-in, first-out order
 * until it returns null. The Util helpers hold no state, and each overload works only on its
 * argument.
 */
using System;
using Torlatec.Common.Utility;
using Torlatec.Common;

namespace Torlatec.Common.Utility
{
    /// <summary>
    /// Base for a queued unit of work. Subclasses supply CompanyId, Ident, RunOnCommit and the
    /// Update body, while the base class only places instances on the shared queue and takes them
    /// off it.
    /// </summary>
    public abstract class UpdateList
    {
        public int Uid;
        public UpdateList Next;
        /// <summary>
        /// Shared by every UpdateList subclass, so all instances queue into one FIFO list. The list
        /// object itself serves as the lock for every add and remove.
        /// </summary>
        static UniLinkedList<UpdateList> GlobalList = new UniLinkedList<UpdateList>();

        public abstract int CompanyId { get; }
        public abstract long Ident { get; }
        /// <summary>
        /// Wraps this instance in a new node and appends it under the lock, so concurrent callers
        /// don't interleave. Submitting the same instance twice queues it twice, once per node.
        /// </summary>
        public void SummitList()
        {
            var node = new UniLinkedListNode<UpdateList>(this);
            lock (GlobalList)
                GlobalList.AddLast(node);
        }

        /// <summary>
        /// Takes the oldest queued entry, or returns null when nothing is queued, so callers drain
        /// the queue by looping until null.
        /// </summary>
        public static UpdateList GetList()
        {
            // Reads head before taking the lock, so an empty queue returns null without locking.
            // The result of RemoveFirst is checked for null again inside the lock.
            if (GlobalList == null || GlobalList.head == null)
                return null;
            lock (GlobalList)
            {
                // RemoveFirst hands back the node, and its Value is the UpdateList that SummitList
                // wrapped.
                var order = GlobalList.RemoveFirst();
                if (order == null)
                    return null;
                return order.Value;
            }
        }

        public abstract bool RunOnCommit { get; }
        public abstract void Update();
    }

    /// <summary>
    /// Stateless helpers that map between a "default means unset" convention and nullable types.
    /// For example, ValueNull(0) is null and Value((int?)null) is 0, so Value(ValueNull(x)) returns
    /// x for ordinary values.
    /// </summary>
    public static class Util
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(string val)
        {
            return !String.IsNullOrEmpty(val);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(Guid? val)
        {
            return val.HasValue;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(Guid val)
        {
            return val != Guid.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(DateTime val)
        {
            return val != DateTime.MinValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(DateTime? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(double val)
        {
            return val != 0d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(float val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(long val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(int val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(short val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(byte val)
        {
            return val != 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(double? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(float? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(long? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(int? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(short? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(byte? val)
        {
            return val.HasValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool? ValueNull(bool val)
        {
            return val == false ? (bool?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static byte? ValueNull(byte val)
        {
            return val == 0 ? (byte?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static short? ValueNull(short val)
        {
            return val == 0 ? (short?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int? ValueNull(int val)
        {
            return val == 0 ? (int?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static long? ValueNull(long val)
        {
            return val == 0 ? (long?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double? ValueNull(double val)
        {
            return val == 0 ? (double?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static float? ValueNull(float val)
        {
            return val == 0 ? (float?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTime? ValueNull(DateTime val)
        {
            return val == DateTime.MinValue ? (DateTime?)null : val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static Guid? ValueNull(Guid val)
        {
            return val == Guid.Empty ? (Guid?)null : val;
        }

        /// <summary>
        /// Value overloads on nullable types replace null with the same default that HasValue and
        /// ValueNull treat as unset. The non-nullable overloads return their argument unchanged, so
        /// a call to Value compiles for either kind of type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string Value(string val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static Guid Value(Guid? val)
        {
            return val ?? Guid.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool Value(bool? val)
        {
            return val ?? false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool Value(bool val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double Value(double val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double Value(double? val)
        {
            return val ?? 0d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static float Value(float val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static float Value(float? val)
        {
            return val ?? 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static long Value(long? val)
        {
            return val ?? 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int Value(int? val)
        {
            return val ?? 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static short Value(short? val)
        {
            return val ?? 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static byte Value(byte? val)
        {
            return val ?? 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static long Value(long val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int Value(int val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static short Value(short val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static byte Value(byte val)
        {
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTime Value(DateTime? val)
        {
            return val ?? DateTime.MinValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DateTime Value(DateTime val)
        {
            return val;
        }

        /// <summary>
        /// A null string hashes to 1 rather than throwing, and any other string uses
        /// string.GetHashCode.
        /// </summary>
        public static int GetHashCode(string s)
        {
            return s == null ? 1 : s.GetHashCode();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(int s)
        {
            return s + 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(short s)
        {
            return s + 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(byte s)
        {
            return s + 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(int? s)
        {
            return s ?? 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(short? s)
        {
            return s ?? 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(byte? s)
        {
            return s ?? 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static int GetHashCode(DateTime s)
        {
            return s.GetHashCode();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string ClassName(Type t)
        {
            return t.Name;
        }

        /// <summary>
        /// Checks the trailing check digit of an 8-, 12-, 13- or 14-digit code. Null or empty input
        /// counts as valid, and any other length as invalid.
        /// </summary>
        public static bool IsValidEAN(string code)
        {
            int length = code?.Length ?? 0;
            switch (length)
            {
                // An absent code is accepted, so an empty field passes validation.
                case 0:
                    return true;

                case 8:
                case 12:
                case 14:
                    break;

                case 13:
                    // A 13-digit code gets a leading zero so that it is weighed as 14 digits. The
                    // zero adds nothing to the sum but shifts each real digit onto the weight the
                    // 14-digit layout gives it.
                    code = "0" + code;
                    length = 14;
                    break;
                default:
                    return false;
            }
            // After the decrement, length indexes the last character, which is the check digit, so
            // the loop covers only the digits before it.
            length--;
            int check = code[length] - '0';
            int sum = 0;
            for (int i = 0; i < length; i++)
            {
                char ch = code[i];
                if (ch < '0' || ch > '9')
                    return false;
                // The weight is 3 at even positions and 1 at odd ones: (i & 1) ^ 1 is 1 for even
                // i, and 1 times 2 plus 1 gives 3. Any non-digit before the check digit makes the
                // code invalid.
                sum += (ch - '0') * (1 + (((i & 1) ^ 1) * 2));
            }
            // The check digit must bring the weighted sum up to a multiple of 10. For "96385074",
            // the weighted sum of 9638507 is 27+6+9+8+15+0+21 = 86, and (10 - 6) % 10 = 4 equals
            // the last digit, so the code is valid. The outer % 10 turns a sum ending in 0 into 0
            // rather than 10.
            int checksum = (10 - (sum % 10)) % 10;
            return checksum == check;
        }
    }
}

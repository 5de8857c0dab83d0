/*
 * Generic helpers for tree-shaped lists, each driven by a callback that returns an item's
 * children. One replaces matching items in place at every depth, and the other flattens a tree
 * into one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source
{
    internal class Lists
    {
        public static void ConvertRecursive<T>(IList<T> list, Func<T, bool> isConvertable, Func<T, IList<T>> resolveChildListOrEmptyList,
            Func<T, T> converter)
        {
            for (var index = 0; index < list.Count; index++)
            {
                var item = list[index];
                if (isConvertable(item))
                {
                    // The replacement is written back into the same list, so the list passed in
                    // must allow writes.
                    list[index] = converter(item);
                }
                // Children are resolved from the original item, not from its replacement, and
                // every item is visited whether it was converted or not.
                ConvertRecursive(resolveChildListOrEmptyList(item), isConvertable, resolveChildListOrEmptyList, converter);
            }
        }

        public static IEnumerable<T> FindRecursive<T>(IEnumerable<T> items, Func<T, IEnumerable<T>> resolveChildren)
        {
            var current = items as T[] ?? items.ToArray();
            // Each level's items come first, followed by each item's subtree in turn. A child
            // resolver that returns null would throw.
            return current.Concat(current.SelectMany(item => FindRecursive(resolveChildren(item), resolveChildren)));
        }
    }
}

/*
 * Flattens a tree lazily in depth-first pre-order. Each item is yielded before its children;
 * fnRecurse supplies the children, and a null return marks a leaf.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.AP.Common.Linq
{
    public static class RecursiveExtensions
    {
        public static IEnumerable<T> Traverse<T>(
            this IEnumerable<T> source,
            Func<T, IEnumerable<T>> fnRecurse)
        {
            foreach (var item in source)
            {
                yield return item;
                // fnRecurse runs only when the consumer enumerates past the item. A cycle in the
                // graph makes the enumeration never end.
                var seqRecurse = fnRecurse(item);
                if (seqRecurse != null)
                {
                    foreach (var itemRecurse in Traverse(seqRecurse, fnRecurse))
                    {
                        yield return itemRecurse;
                    }
                }
            }
        }
    }
}

/*
 * LINQ helpers used by the listings.
 */
namespace Eldatix.CD.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    internal static class EnumerableExtension
    {
        /// <summary>
        /// Cancellation is checked lazily, once per item, as the sequence is enumerated, not when
        /// this method is called.
        /// </summary>
        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, CancellationToken cancellationToken)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (selector == null) throw new ArgumentNullException(nameof(selector));

            return source.Select(item =>
                                  {
                                      cancellationToken.ThrowIfCancellationRequested();
                                      return selector(item);
                                  });
        }

        /// <summary>
        /// Reads at most count+1 items, the extra one proving more exist. With count 2 and three
        /// items, moreResults is true. With exactly two items, it is false.
        /// </summary>
        public static T[] TakeToArray<T>(this IEnumerable<T> source, int count, out bool moreResults)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));

            var result = new List<T>(count);
            using(var iterator = source.GetEnumerator())
            {
                while(iterator.MoveNext())
                {
                    if (result.Count == count)
                    {
                        moreResults = true;
                        return result.ToArray();
                    }
                    result.Add(iterator.Current);
                }
            }
            moreResults = false;
            return result.ToArray();
        }
    }
}

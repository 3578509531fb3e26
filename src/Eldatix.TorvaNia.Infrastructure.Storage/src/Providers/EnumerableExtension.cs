/*
 * Adds two LINQ-style helpers: a projection that checks a cancellation token before mapping each
 * item, and a bounded copy into an array that reports whether the source held more items than
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers
{
    public static class EnumerableExtension
    {
        public static IEnumerable<TResult> Select<TSource, TResult>(
            this IEnumerable<TSource> source,
            Func<TSource, TResult> selector,
            CancellationToken cancellationToken)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }
            // The null checks above run at call time because this method is not an iterator, but
            // the token is checked lazily, once per item before the selector runs, as the result
            // is enumerated.
            return source.Select((item => 
            {
                cancellationToken.ThrowIfCancellationRequested();
                return selector.Invoke(item);
            }));
        }

        public static T[] TakeToArray<T>(this IEnumerable<T> source, int count, out bool moreResults)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            List<T> list = new List<T>(count);
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // To learn that more exist, one element past count is read and then dropped.
                    // With five items and count 3, the fourth MoveNext lands here and three items
                    // come back with moreResults true. With exactly three items the loop ends and
                    // moreResults is false.
                    if (list.Count == count)
                    {
                        moreResults = true;
                        return list.ToArray();
                    }

                    list.Add(enumerator.Current);
                }
            }

            moreResults = false;
            return list.ToArray();
        }
    }
}

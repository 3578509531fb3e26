/*
 * Lets Distinct take lambdas by wrapping the equality delegate, and an optional hash delegate, in
 * an IEqualityComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.AP.Common.Linq
{
    public static class DistinctExtensions
    {
        // Custom comparer for the Distinct() method
        // provided by the IEqualityComparer<T> Interface

        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> comparer)
            => source.Distinct(new DelegateComparer<T>(comparer));

        /// <summary>
        /// The hash delegate must give equal hashes for items the equality delegate calls equal;
        /// otherwise Distinct keeps the duplicates.
        /// </summary>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> comparer,
            Func<T, int> hashMethod) => source.Distinct(new DelegateComparer<T>(comparer, hashMethod));

        internal class DelegateComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, T, bool> _equals;

            private readonly Func<T, int> _getHashCode;

            public DelegateComparer(Func<T, T, bool> equals)
            {
                _equals = equals;
            }

            public DelegateComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
            {
                _equals = equals;
                _getHashCode = getHashCode;
            }

            public bool Equals(T a, T b) => _equals(a, b);

            /// <summary>
            /// Without a hash delegate every item hashes to 0. Distinct then checks each new item
            /// against every kept item with the equality delegate, which is quadratic in the item
            /// count.
            /// </summary>
            public int GetHashCode(T a)
                => _getHashCode?.Invoke(a) ?? 0;
        }
    }
}

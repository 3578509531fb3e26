/*
 * Builds an IEqualityComparer from two delegates. Code that takes a comparer, such as Distinct or
 * a dictionary, can then use ad-hoc equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// Forwards Equals and GetHashCode straight to the delegates. The two must agree: any two
    /// values judged equal need the same hash, or hash-based lookups miss matches.
    /// </summary>
    public class GenericComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equality;
        private readonly Func<T, int> _hash;

        public GenericComparer(Func<T, T, bool> equality, Func<T, int> hash)
        {
            _equality = equality;
            _hash = hash;
        }

        public bool Equals(T x, T y)
        {
            return _equality(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _hash(obj);
        }
    }

    public static class GenericComparer
    {
        public static GenericComparer<T> Create<T>(Func<T, T, bool> equality, Func<T, int> hash)
        {
            return new GenericComparer<T>(equality, hash);
        }

        /// <summary>
        /// The queryable argument is not read. It only lets the compiler infer T from the query's
        /// element type, which helps with anonymous types.
        /// </summary>
        public static GenericComparer<T> CreateForElements<T>(this IQueryable<T> queryable, Func<T, T, bool> equality, Func<T, int> hash)
        {
            return new GenericComparer<T>(equality, hash);
        }
    }
}

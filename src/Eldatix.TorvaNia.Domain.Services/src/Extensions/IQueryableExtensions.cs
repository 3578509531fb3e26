/*
 * Applies a predicate either in the query or in memory, depending on a count. Below 1000 the query
 * is filtered before projection; at 1000 or more every projected row is fetched and filtered
 * afterwards. Callers pass both forms of the same predicate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Domain.Services.Extensions
{
    public static class IQueryableExtensions
    {
        public static IEnumerable<TResult> Filter<T, TResult>(this IQueryable<T> queryable,
            int count,
            Expression<System.Func<T, bool>> dbFilter,
            Expression<System.Func<T, TResult>> transformation,
            System.Func<TResult, bool> memoryFilter)
        {
            // Exactly one of the two filters runs, so both must select the same rows or results
            // will differ across the threshold.
            if (count < 1000)
                queryable = queryable.Where(dbFilter);

            IEnumerable<TResult> enumerable = queryable.Select(transformation).AsEnumerable();

            // The in-memory filter is lazy and runs as the caller enumerates; a count of 999
            // filters in the query, 1000 in memory.
            if (count >= 1000)
                enumerable = enumerable.Where(memoryFilter);

            return enumerable;
        }

        public static IEnumerable<TResult> Filter<T, TResult, U>(this IQueryable<T> queryable,
            ISet<U> set,
            Expression<System.Func<T, bool>> dbFilter,
            Expression<System.Func<T, TResult>> transformation,
            System.Func<TResult, bool> memoryFilter)
        {
            // The set's size is the count that chooses between the two filters.
            return queryable.Filter(set.Count, dbFilter, transformation, memoryFilter);
        }
    }
}

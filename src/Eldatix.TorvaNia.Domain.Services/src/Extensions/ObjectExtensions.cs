using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Domain.Services.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A sequence holding only this item, for calls that take many.
        /// </summary>
        public static IReadOnlyCollection<T> Yield<T>(this T item)
        {
            return new[] { item };
        }

        /// <summary>
        /// A copy that shares no object with the source, made by a JSON round trip of its public
        /// properties (a loop back to an object already written is left out).
        /// </summary>
        public static T DeepCopy<T>(this T item)
        {
            var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item, settings), settings);
        }

        /// <summary>
        /// The rows that the filter selects; for a set of 1000 or more ids the filter runs in
        /// memory (see IQueryableExtensions.Filter).
        /// </summary>
        public static IEnumerable<T> Filter<T, U>(this IQueryable<T> queryable, ISet<U> set, Expression<Func<T, bool>> filter)
        {
            return queryable.Filter(set, filter, x => x, filter.Compile());
        }
    }
}

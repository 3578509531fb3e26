/*
 * Async-style wrappers over LINQ terminal operators. When the query provider supports EF Core
 * async execution they use EF Core's async operators; otherwise they run the synchronous operator
 * and wrap its result in a completed task, so plain in-memory queryables work too.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    internal static class QueryableAsyncExtensions
    {
        public static Task<T[]> ToArraySafeAsync<T>(this IQueryable<T> source, CancellationToken cancellationToken = default) =>
            source.Provider is IAsyncQueryProvider ? source.ToArrayAsync(cancellationToken) : Task.FromResult(source.ToArray());

        /// <summary>
        /// In the fallback path the operator runs synchronously, so its exceptions are thrown by
        /// this call itself rather than stored in the returned task, and the cancellation token is
        /// ignored.
        /// </summary>
        public static Task<T> SingleOrDefaultSafeAsync<T>(this IQueryable<T> source, CancellationToken cancellationToken = default) =>
            source.Provider is IAsyncQueryProvider ? source.SingleOrDefaultAsync(cancellationToken) : Task.FromResult(source.SingleOrDefault());

        public static Task<T> SingleOrDefaultSafeAsync<T>(this IQueryable<T> source, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) =>
            source.Provider is IAsyncQueryProvider ? source.SingleOrDefaultAsync(predicate, cancellationToken) : Task.FromResult(source.SingleOrDefault(predicate));

        /// <summary>
        /// Single throws when there are zero matches or more than one. SingleOrDefault returns
        /// default for zero matches and throws for more than one.
        /// </summary>
        public static Task<T> SingleSafeAsync<T>(this IQueryable<T> source, CancellationToken cancellationToken = default) =>
            source.Provider is IAsyncQueryProvider ? source.SingleAsync(cancellationToken) : Task.FromResult(source.Single());

        public static Task<T> SingleSafeAsync<T>(this IQueryable<T> source, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) =>
            source.Provider is IAsyncQueryProvider ? source.SingleAsync(predicate, cancellationToken) : Task.FromResult(source.Single(predicate));
    }
}

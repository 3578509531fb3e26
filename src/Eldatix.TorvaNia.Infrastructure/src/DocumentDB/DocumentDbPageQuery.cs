/*
 * A LINQ query that yields only one Cosmos DB page per enumeration. It hands that page's
 * continuation token to a callback, so callers can fetch the next page later.
 */
using Microsoft.Azure.Cosmos;
using Microsoft.Azure.Cosmos.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    internal class DocumentDbPageQuery<T> : PageQuery<T>
    {
        private readonly Action<string> _tokenEnumerated;

        public DocumentDbPageQuery(IQueryable<T> query, Action<string> tokenEnumerated) : base(query)
        {
            _tokenEnumerated = tokenEnumerated;
        }

        public override IEnumerator<T> GetEnumerator()
        {
            using (var queryable = _query.ToFeedIterator())
            {
                // Only the first page is read, and its token is reported before any item is
                // yielded, even if the page is empty.
                if (queryable.HasMoreResults)
                {
                    var document = queryable.ReadNextAsync().Result;
                    _tokenEnumerated?.Invoke(document.ContinuationToken);

                    foreach (var value in document)                    
                        yield return value;
                }
            }
        }

        /// <summary>
        /// Composed operators such as Where or Take stay page queries and keep the same callback.
        /// </summary>
        protected override IQueryable<TElement> CreateQuery<TElement>(Expression expression)
            => new DocumentDbPageQuery<TElement>(_query.Provider.CreateQuery<TElement>(expression), _tokenEnumerated);

        public FeedIterator<T> ToFeedIterator() => CosmosLinqExtensions.ToFeedIterator(_query);
    }
}

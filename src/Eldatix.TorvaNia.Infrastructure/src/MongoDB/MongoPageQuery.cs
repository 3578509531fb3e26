/*
 * Pages a LINQ query with continuation tokens: enumeration skips and takes by the current token,
 * then passes the next page's token, or null at the end, to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    internal class MongoPageQuery<T> : PageQuery<T>
    {
        private readonly ContinuationToken _lastContinuationToken;
        private readonly int _maxPageSize;
        private readonly Action<string> _tokenEnumerated;

        public MongoPageQuery(IQueryable<T> query, string continuationToken, int maxPageSize,  Action<string> tokenEnumerated) : base(query)
        {
            // With no usable token, paging starts at offset 0 with maxPageSize as the limit.
            _lastContinuationToken = ContinuationToken.Parse(continuationToken) ?? ContinuationToken.Create(0, maxPageSize, "/SELVOVEL/on-prem/mongodb");
            _maxPageSize = maxPageSize;
            _tokenEnumerated = tokenEnumerated;
        }

        public override IEnumerator<T> GetEnumerator()
        {
            var count = 0;
            foreach (var entity in _query.Skip(_lastContinuationToken.Skip).Take(_lastContinuationToken.Limit))
            {
                count += 1;
                yield return entity;
            }
            // A full page yields a token advanced by the count read: Skip 20, Limit 10 returning
            // 10 items gives Skip 30, while 7 items gives null. The callback runs only once
            // enumeration reaches the end.
            if (count >= _lastContinuationToken.Limit)
                _tokenEnumerated?.Invoke(ContinuationToken.Create(_lastContinuationToken.Skip + count, _maxPageSize, "/SELVOVEL/on-prem/mongodb").ToString());
            else
                _tokenEnumerated?.Invoke(null);
        }

        protected override IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            // Operators chained onto this query keep the same token, page size and callback.
            return new MongoPageQuery<TElement>(_query.Provider.CreateQuery<TElement>(expression), _lastContinuationToken.ToString(), _maxPageSize, _tokenEnumerated);
        }
    }
}

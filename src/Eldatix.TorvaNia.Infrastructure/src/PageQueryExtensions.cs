/*
 * Wraps a LINQ query in a paging query type for MongoDB or DocumentDB, each reporting continuation
 * tokens through the given callback, and turns a query into a Cosmos FeedIterator.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Microsoft.Azure.Cosmos;
using Microsoft.Azure.Cosmos.Linq;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class PageQueryExtensions
    {
        public static IQueryable<T> AsMongoDbPageQueryable<T>(this IQueryable<T> query, string continuationToken, int maxPageSize, Action<string> tokenEnumerated)
        {
            return new MongoPageQuery<T>(query, continuationToken, maxPageSize, tokenEnumerated);
        }

        public static IQueryable<T> AsDocumentDbPageQueryable<T>(this IQueryable<T> query, Action<string> tokenEnumerated)
        {
            return new DocumentDbPageQuery<T>(query, tokenEnumerated);
        }

        public static FeedIterator<T> ToFeedIterator<T>(this IQueryable<T> query)
        {
            // A query wrapped by AsDocumentDbPageQueryable builds its own iterator; any other
            // query goes to the Cosmos LINQ extension, called by its class name because
            // query.ToFeedIterator() here would resolve back to this method.
            if (query is DocumentDbPageQuery<T> documentDbQuery)
                return documentDbQuery.ToFeedIterator();
            
            return CosmosLinqExtensions.ToFeedIterator(query);
        }
    }
}

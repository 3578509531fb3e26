using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Microsoft.Azure.Cosmos;

namespace TorvaNia.Services.Tests
{
    // In-memory stand-in for one Cosmos collection (097's DocumentDbClient); only what the event repositories call.
    internal sealed class InMemoryDocumentDbClient : IDocumentDbClient, INonSqlReadOnlyClient, INonSqlWriteOnlyClient
    {
        /// <summary>
        /// Holds documents of every type in the collection; reads filter by type.
        /// </summary>
        public readonly List<IIdentifyableType> Documents = new List<IIdentifyableType>();

        /// <summary>
        /// ToList takes a snapshot, so later inserts do not change a query already returned.
        /// </summary>
        public IQueryable<T> Get<T>() where T : class => Documents.OfType<T>().ToList().AsQueryable();

        /// <summary>
        /// Paging is not applied: the whole set comes back and the token is unused.
        /// </summary>
        public IQueryable<T> Get<T>(string continuationToken, int maxPageSize) where T : class => Get<T>();

        /// <summary>
        /// A repeated id throws the conflict rather than returning false.
        /// </summary>
        public bool Insert<T>(T data) where T : class
        {
            Create(data);
            return true;
        }

        public Task<bool> InsertAsync<T>(T data) where T : class => Task.FromResult(Insert(data));

        public Task<object> CreateAsync<T>(T data, CancellationToken cancellationToken)
        {
            Create(data);
            return Task.FromResult<object>(data);
        }

        /// <summary>
        /// Data must implement IIdentifyableType, or the cast throws.
        /// </summary>
        private void Create(object data)
        {
            var document = (IIdentifyableType)data;
            if (Documents.Any(x => x.Id == document.Id))
            {
                // Answers a repeated id with a Cosmos conflict (409); the events test expects such
                // an id to be counted as ignored.
                throw new CosmosException("Conflict", HttpStatusCode.Conflict, 0, null, 0);
            }

            Documents.Add(document);
        }

        /// <summary>
        /// Returns false when no document has the id; nothing is added.
        /// </summary>
        public bool Replace<T>(T data) where T : class, IIdentifyableType
        {
            var index = Documents.FindIndex(x => x.Id == data.Id);
            if (index < 0) return false;
            Documents[index] = data;
            return true;
        }

        /// <summary>
        /// Removes by id alone, whatever the customer.
        /// </summary>
        public bool DeleteOne<T>(T data) where T : class, IIdentifyableType, ICustomerType => Documents.RemoveAll(x => x.Id == data.Id) > 0;

        /// <summary>
        /// These throw, so a repository call that reaches them fails the test.
        /// </summary>
        public bool BulkUpsert<T>(ICollection<T> data) where T : class => throw new NotSupportedException();
        public Task<bool> BulkUpsertAsync<T>(ICollection<T> data) where T : class => throw new NotSupportedException();
        public bool Replace<T>(string id, T data) where T : class => throw new NotSupportedException();
        public Task<bool> UpsertAsync<T>(T data) where T : class => throw new NotSupportedException();
        public Task<object> PatchAsync<T>(string id, int customerId, ExpandoObject partialData, CancellationToken cancellationToken) => throw new NotSupportedException();
        public bool DeleteOne<T>(string id, double partitionKey) where T : class => throw new NotSupportedException();
        public bool DeleteOne<T>(string id, string partitionKey) where T : class => throw new NotSupportedException();
        public int BulkDeleteCustomerData(int customerId, string typeName) => throw new NotSupportedException();
        public int BulkDeleteFilteredCustomerData(int brandId, int customerId, Func<int, string> filter) => throw new NotSupportedException();
    }

    internal sealed class InMemoryDocumentDbClientFactory : IDocumentDbClientFactory
    {
        public readonly Dictionary<string, InMemoryDocumentDbClient> Collections = new Dictionary<string, InMemoryDocumentDbClient>();

        /// <summary>
        /// The same name always yields the same client.
        /// </summary>
        public IDocumentDbClient Create(string collectionName)
        {
            if (!Collections.TryGetValue(collectionName, out var client))
            {
                Collections[collectionName] = client = new InMemoryDocumentDbClient();
            }

            return client;
        }

        /// <summary>
        /// Connection string, database and key are ignored; only the collection name picks the
        /// client.
        /// </summary>
        public IDocumentDbClient Create(string connectionString, string databaseName, string collectionName, string key) => Create(collectionName);
    }
}

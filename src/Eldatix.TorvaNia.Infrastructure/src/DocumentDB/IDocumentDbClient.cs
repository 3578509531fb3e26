using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    /// <summary>
    /// Cosmos DB client over one collection (implemented by DocumentDbClient).
    /// </summary>
    public interface IDocumentDbClient
    {
        IQueryable<T> Get<T>() where T : class;

        IQueryable<T> Get<T>(string continuationToken, int maxPageSize) where T : class;

        bool BulkUpsert<T>(ICollection<T> data) where T : class;

        Task<bool> BulkUpsertAsync<T>(ICollection<T> data) where T : class;

        bool Insert<T>(T data) where T : class;

        Task<bool> InsertAsync<T>(T data) where T : class;

        bool Replace<T>(T data) where T : class, IIdentifyableType;

        bool Replace<T>(string id, T data) where T : class;

        Task<bool> UpsertAsync<T>(T data) where T : class;

        Task<object> CreateAsync<T>(T data, CancellationToken cancellationToken);

        Task<object> PatchAsync<T>(string id, int customerId, ExpandoObject partialData, CancellationToken cancellationToken);

        bool DeleteOne<T>(T data) where T : class, IIdentifyableType, ICustomerType;

        bool DeleteOne<T>(string id, double partitionKey) where T : class;

        bool DeleteOne<T>(string id, string partitionKey) where T : class;

        int BulkDeleteCustomerData(int customerId, string typeName);

        int BulkDeleteFilteredCustomerData(int brandId, int customerId, Func<int, string> filter);
    }

    public interface IDocumentDbClientFactory
    {
        IDocumentDbClient Create(string collectionName);

        IDocumentDbClient Create(string connectionString, string databaseName, string collectionName, string key);
    }
}

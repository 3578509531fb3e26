using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Table
{
    /// <summary>
    /// Table storage (implemented by TableClient). The overloads without a table name use the
    /// client's default table.
    /// </summary>
    public interface ITableClient
    {
        Task<IEnumerable<T>> GetAllAsync<T>(string table) where T : new();

        Task<T> GetAsync<T>(string table, string partitionKey, string rowKey) where T : new();

        Task InsertAsync<T>(string table, string partitionKey, string rowKey, T entity);

        Task InsertOrReplaceAsync<T>(string table, string partitionKey, string rowKey, T entity);

        /// <summary>
        /// Replaces the stored row only while its ETag still equals eTag; otherwise a
        /// StorageException with HTTP status 412 (Precondition Failed) is thrown.
        /// </summary>
        Task ReplaceAsync<T>(string table, string partitionKey, string rowKey, T entity, string eTag);

        Task InsertOrMergeAsync<T>(string table, string partitionKey, string rowKey, T entity);

        Task DeleteAsync(string table, string partitionKey, string rowKey);

        Task<IEnumerable<T>> GetAllAsync<T>() where T : new();

        Task<T> GetAsync<T>(string partitionKey, string rowKey) where T : new();

        Task InsertAsync<T>(string partitionKey, string rowKey, T entity);

        Task InsertOrReplaceAsync<T>(string partitionKey, string rowKey, T entity);

        Task InsertOrMergeAsync<T>(string partitionKey, string rowKey, T entity);

        Task DeleteAsync(string partitionKey, string rowKey);
    }
}

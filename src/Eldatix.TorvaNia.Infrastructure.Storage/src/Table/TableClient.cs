/*
 * Reads and writes Azure Table storage rows as plain objects of type T, converting through
 * TableStorageEntityAdapter. Every operation first resolves a CloudTable through
 * GetCloudTableAsync. An explicit name gets a reference and the table is created if missing; a
 * null name, which each overload without a table parameter passes, uses the TableName from the
 * options. The CloudTableClient and the default table are both built lazily, so a bad connection
 * string only surfaces at the first operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;

// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Infrastructure.Storage.Table
{
    public sealed class TableClient : ITableClient
    {
        private readonly Lazy<CloudTableClient> _lazyCloudTableClient;
        /// <summary>
        /// Stays null when no TableName was given, and GetCloudTableAsync relies on that to reject
        /// calls that lack a table name.
        /// </summary>
        private readonly Lazy<Task<CloudTable>> _lazyCloudTable;

        private CloudTableClient CloudTableClient => _lazyCloudTableClient.Value;

        public TableClient(string connectionString)
            : this(new TableClientOptions { ConnectionString = connectionString })
        {
        }

        public TableClient(TableClientOptions options)
        {
            _lazyCloudTableClient = new Lazy<CloudTableClient>(() => CloudStorageAccount.Parse(options.ConnectionString).CreateCloudTableClient());

            if (!string.IsNullOrEmpty(options.TableName))
            {
                // The task itself is cached, so the default table's creation check runs once per
                // client, and every later call awaits the same task.
                _lazyCloudTable = new Lazy<Task<CloudTable>>(() => GetCloudTableAsync(options.TableName));
            }
        }

        public async Task<IEnumerable<T>> GetAllAsync<T>(string table)
            where T : new()
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            // Only T's own property columns are requested; the keys, timestamp and ETag come back
            // with each entity regardless.
            var query = new TableQuery().Select(TableStorageEntityAdapter.GetEntityTableStoragePropertiesNames<T>());

            // ToArray reads every result before returning, so the whole table is loaded into
            // memory.
            var results = cloudTable.ExecuteQuery(query).Select(TableStorageEntityAdapter.GetTableStorageEntity<T>).ToArray();

            return results;
        }

        public async Task<T> GetAsync<T>(string table, string partitionKey, string rowKey)
            where T : new()
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            var operation = TableOperation.Retrieve<DynamicTableEntity>(partitionKey, rowKey, TableStorageEntityAdapter.GetEntityTableStoragePropertiesNames<T>());

            var tableResult = await cloudTable.ExecuteAsync(operation).ConfigureAwait(false);

            var entity = tableResult.Result;

            // A missing row yields a null Result, returned as default(T), which is null for
            // reference types.
            return entity == null ? default(T) : TableStorageEntityAdapter.GetTableStorageEntity<T>((DynamicTableEntity)entity);
        }

        public async Task InsertAsync<T>(string table, string partitionKey, string rowKey, T entity)
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            var operation = TableOperation.Insert(TableStorageEntityAdapter.GetDynamicTableEntity(partitionKey, rowKey, entity));

            try
            {
                await cloudTable.ExecuteAsync(operation).ConfigureAwait(false);
            }
            catch (StorageException exc) when(exc.RequestInformation.HttpStatusCode == 409)
            {
                throw new TableEntityConflictException(partitionKey, rowKey, exc);
            }
        }

        public async Task InsertOrReplaceAsync<T>(string table, string partitionKey, string rowKey, T entity)
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            // Replace overwrites the whole stored row and drops columns T doesn't have, unlike
            // InsertOrMergeAsync, which keeps them.
            var operation = TableOperation.InsertOrReplace(TableStorageEntityAdapter.GetDynamicTableEntity(partitionKey, rowKey, entity));

            await cloudTable.ExecuteAsync(operation).ConfigureAwait(false);
        }

        public async Task ReplaceAsync<T>(string table, string partitionKey, string rowKey, T entity, string eTag)
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            var dynamicTableEntity = TableStorageEntityAdapter.GetDynamicTableEntity(partitionKey, rowKey, entity);
            // Sent as If-Match, so a row changed since it was read is not overwritten.
            dynamicTableEntity.ETag = eTag;

            await cloudTable.ExecuteAsync(TableOperation.Replace(dynamicTableEntity)).ConfigureAwait(false);
        }

        public async Task InsertOrMergeAsync<T>(string table, string partitionKey, string rowKey, T entity)
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            var operation = TableOperation.InsertOrMerge(TableStorageEntityAdapter.GetDynamicTableEntity(partitionKey, rowKey, entity));

            await cloudTable.ExecuteAsync(operation).ConfigureAwait(false);
        }

        public async Task DeleteAsync(string table, string partitionKey, string rowKey)
        {
            var cloudTable = await GetCloudTableAsync(table).ConfigureAwait(false);

            // The row is read first so that a missing row raises TableEntityNotFoundException
            // rather than a storage error from the delete.
            var operation = TableOperation.Retrieve<DynamicTableEntity>(partitionKey, rowKey);
            var result = await cloudTable.ExecuteAsync(operation).ConfigureAwait(false);

            if (result.Result == null && result.HttpStatusCode == 404)
            {
                throw new TableEntityNotFoundException(partitionKey, rowKey);
            }

            var entity = (DynamicTableEntity)result.Result;
            // The wildcard ETag makes the delete unconditional, so a change made between the read
            // and the delete doesn't block it.
            entity.ETag = "*";
            operation = TableOperation.Delete(entity);
            await cloudTable.ExecuteAsync(operation).ConfigureAwait(false);
        }

        private async Task<CloudTable> GetCloudTableAsync(string table)
        {
            if (table == null)
            {
                if (_lazyCloudTable != null)
                {
                    return await _lazyCloudTable.Value;
                }
                throw new InvalidOperationException("Table name is not defined in TableClientOptions. Use overload with table parameter instead or define fixed TableName option during TableClient construction.");
            }

            // For an explicit name, every call fetches a reference and checks or creates the
            // table, adding a round trip to each operation.
            var cloudTable = CloudTableClient.GetTableReference(table);

            await cloudTable.CreateIfNotExistsAsync();

            return cloudTable;
        }

        /// <summary>
        /// This and the overloads below pass a null table, so they need TableName in the options or
        /// they throw InvalidOperationException.
        /// </summary>
        public Task<IEnumerable<T>> GetAllAsync<T>()
            where T : new()
        {
            return GetAllAsync<T>(null);
        }

        public Task<T> GetAsync<T>(string partitionKey, string rowKey)
            where T : new()
        {
            return GetAsync<T>(null, partitionKey, rowKey);
        }

        public Task InsertAsync<T>(string partitionKey, string rowKey, T entity)
        {
            return InsertAsync(null, partitionKey, rowKey, entity);
        }

        public Task InsertOrReplaceAsync<T>(string partitionKey, string rowKey, T entity)
        {
            return InsertOrReplaceAsync(null, partitionKey, rowKey, entity);
        }

        public Task InsertOrMergeAsync<T>(string partitionKey, string rowKey, T entity)
        {
            return InsertOrMergeAsync(null, partitionKey, rowKey, entity);
        }

        public Task DeleteAsync(string partitionKey, string rowKey)
        {
            return DeleteAsync(null, partitionKey, rowKey);
        }
    }
}

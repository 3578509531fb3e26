/*
 * Wraps one Azure table as a cache store. Construction checks the options, builds the table
 * clients and can create the table. After that, the get, expired-query, upsert, update and delete
 * methods all act on that table, and the key-based get and write use the single partition key from
 * the options. Each row tracks expiry as an absolute Expiration timestamp plus a sliding span
 * stored in ticks. Expired rows are found by comparing Expiration with the injected clock.
 */
using Azure;
using Azure.Data.Tables;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;
using Eldatix.TorvaNia.Azure.Storage.Contexts;
using Eldatix.TorvaNia.Caching.Azure.Storage.Entities;
using Eldatix.TorvaNia.Caching.Azure.Storage.Options;

namespace Eldatix.TorvaNia.Caching.Azure.Storage.Contexts
{
    public class TableStorageContext : StorageContext
    {
        /// <summary>
        /// Floor for the cleanup interval: an interval of 4 minutes is rejected by Initialize,
        /// while a null interval is accepted and stored as null.
        /// </summary>
        static readonly TimeSpan MinimumExpiredItemsDeletionInterval = TimeSpan.FromMinutes(5);

        public string CacheTableName { get; private set; } = default!;
        public TableClient CacheTable { get; private set; } = default!;
        public TableServiceClient TableClient { get; private set; } = default!;
        public ISystemClock SystemClock { get; private set; } = default!;
        public string PartitionKey { get; private set; } = default!;
        public TimeSpan? ExpiredItemsDeletionInterval { get; private set; } = default!;

        public TableStorageContext(IOptions<AzureTableStorageCacheOptions> config)
          : this(config.Value)
        { }

        public TableStorageContext(AzureTableStorageCacheOptions config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            Initialize(config);
        }

        public async Task<bool> CreateStorageIfNotExists()
        {
            await CacheTable.CreateIfNotExistsAsync().ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// The interval check runs before any client is built, and CacheTable must be assigned
        /// before CreateStorageIfNotExists is called, since that method uses it. Being virtual and
        /// called from the constructor, an override runs before any derived constructor body.
        /// </summary>
        protected virtual void Initialize(AzureTableStorageCacheOptions options)
        {
            if (options.ExpiredItemsDeletionInterval.HasValue && options.ExpiredItemsDeletionInterval.Value < MinimumExpiredItemsDeletionInterval)
            {
                throw new ArgumentException(
                    $"{nameof(options.ExpiredItemsDeletionInterval)} cannot be less than the minimum " +
                    $"value of {MinimumExpiredItemsDeletionInterval.TotalMinutes} minutes.");
            }

            SystemClock = options.SystemClock ?? new SystemClock();
            ExpiredItemsDeletionInterval = options.ExpiredItemsDeletionInterval;
            PartitionKey = options.PartitionKey!;
            TableClient = new TableServiceClient(options.ConnectionString);
            CacheTableName = options.TableName!;
            // A blank or whitespace name is rejected here, before GetTableClient is called with
            // it.
            if (string.IsNullOrWhiteSpace(CacheTableName))
            {
                throw new ArgumentException("TableName cannot be null or empty, check your configuration.", "TableName");
            }

            CacheTable = TableClient.GetTableClient(CacheTableName);
            if (options.CreateTableIfNotExists)
            {
                // Blocks the constructor until the table exists, so any failure of that call
                // surfaces as an exception from construction.
                CreateStorageIfNotExists().ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        public async Task<CachedItem?> GetAsync(string key)
        {
            return await GetTableEntityAsync<CachedItem>(PartitionKey, key, CacheTable);
        }

        public async Task<IEnumerable<CachedItem>> GetExpiredAsync(int maxResults)
        {
            var utcNow = SystemClock.UtcNow;
            // The clock is read once, so every row is compared with the same instant. Because the
            // test is strict, a row whose Expiration equals that instant is not returned. This
            // query is not restricted to PartitionKey.
            return await GetAllByTableQueryAsync<CachedItem>(x => x.Expiration < utcNow, CacheTable, maxResults).ConfigureAwait(false);
        }

        public async Task<bool> UpdateAsync(CachedItem item)
        {
            if (item != null)
            {
                // ETag.All makes the replace unconditional, so a concurrent change is overwritten
                // rather than rejected. Replace mode drops stored properties absent from the item.
                await CacheTable.UpdateEntityAsync(item, ETag.All, TableUpdateMode.Replace).ConfigureAwait(false);
                return true;
            }
            return false;
        }

        public async Task<bool> AddOrUpdateAsync(CachedItem item)
        {
            if (item != null)
            {
                // Upsert inserts the row when it is missing and otherwise replaces it wholesale.
                await CacheTable.UpsertEntityAsync(item, TableUpdateMode.Replace).ConfigureAwait(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Offset becomes the absolute expiry and Timespan is stored as ticks, so a 20-minute span
        /// is saved as 12,000,000,000. LastAccessTime is stamped from the clock at write time.
        /// </summary>
        public async Task<bool> AddOrUpdateAsync(string key, byte[] value, (DateTimeOffset Offset, TimeSpan Timespan) expiration)
        {
            var cachedItem = new CachedItem
            {
                PartitionKey = PartitionKey,
                RowKey = key,
                Data = value,
                LastAccessTime = SystemClock.UtcNow,
                Expiration = expiration.Offset,
                SlideExpirationBy = expiration.Timespan.Ticks,
                ETag = ETag.All
            };

            // The item built above is never null, so the inner call and this method both report
            // true.
            await AddOrUpdateAsync(cachedItem);
            return true;
        }


        public async Task<bool> RemoveAsync(CachedItem item)
        {
            if (item != null)
            {
                // Deletes by the item's own keys, not by the context's PartitionKey.
                await CacheTable.DeleteEntityAsync(item.PartitionKey, item.RowKey).ConfigureAwait(false);
                return true;
            }
            return false;
        }
    }
}

/*
 * Holds the table and blob clients for the cache and the row and blob operations built on them.
 * The constructor validates the options, builds both clients from one connection string, and
 * optionally creates the table and container. Each cache row lives in a single configured
 * partition, keyed by the cache key. In the blob-backed path, a row's data field holds the UTF-8
 * name of the blob with the real value. Writes save a new blob before repointing the row and then
 * delete the old blob. Removal deletes the blob and then the row.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Azure;
using Azure.Data.Tables;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;
using Eldatix.TorvaNia.Azure.Storage.Contexts;
using Eldatix.TorvaNia.Caching.Azure.Storage.Entities;
using Eldatix.TorvaNia.Caching.Azure.Storage.Options;

namespace Eldatix.TorvaNia.Caching.Azure.Storage.Contexts;

public class AzureStorageContext : StorageContext
{
  public string CacheTableName { get; private set; }
  public TableClient CacheTable { get; private set; }

  public TableServiceClient TableClient { get; private set; }

  public string CacheContainerName { get; private set; }

  public global::Azure.Storage.Blobs.BlobContainerClient CacheContainer { get; private set; }

  public global::Azure.Storage.Blobs.BlobServiceClient BlobClient { get; private set; }

  public ISystemClock SystemClock { get; private set; }
  /// <summary>
  /// Every row this context writes or reads by key uses this partition.
  /// </summary>
  public string PartitionKey { get; private set; }
  public TimeSpan? ExpiredItemsDeletionInterval { get; private set; }

  /// <summary>
  /// Intervals shorter than this floor are rejected. A configured 4 minutes throws, while 5 minutes
  /// is accepted.
  /// </summary>
  private static readonly TimeSpan MinimumExpiredItemsDeletionInterval =
    TimeSpan.FromMinutes(5);

  /// <summary>
  /// Unwraps the options registered through dependency injection and reuses the plain-options
  /// constructor.
  /// </summary>
  public AzureStorageContext(IOptions<AzureStorageCacheOptions> config) : this(config.Value)
  {
  }

  /// <summary>
  /// Constructor
  /// </summary>
  /// <exception cref="ArgumentNullException"></exception>
  public AzureStorageContext(AzureStorageCacheOptions config)
  {
    if (config == null)
    {
      throw new ArgumentNullException(nameof(config));
    }
    Initialize(config);
  }

  public async Task<bool> CreateStorageIfNotExists()
  {
    // Creates the table and container concurrently. An exception from either creation propagates
    // to the caller.
    await Task.WhenAll(
      CacheTable.CreateIfNotExistsAsync(),
      CacheContainer.CreateIfNotExistsAsync()).ConfigureAwait(false);
    return true;
  }

  /// <summary>
  /// Virtual and called from the constructor. It validates the interval before any client is built
  /// and fails early on a missing table or container name.
  /// </summary>
  protected virtual void Initialize(AzureStorageCacheOptions options)
  {
    /////////////////////////////////////////////////////////
    // check for expired item deletion interval and validate it 
    if (options.ExpiredItemsDeletionInterval.HasValue)
    {
      if (options.ExpiredItemsDeletionInterval.Value < MinimumExpiredItemsDeletionInterval)
      {
        throw new ArgumentException($"{nameof(options.ExpiredItemsDeletionInterval)} cannot be less than the minimum " +
                                    $"value of {MinimumExpiredItemsDeletionInterval.TotalMinutes} minutes.");
      }
    }

    /////////////////////////////////////////////////////////
    // configure various singletons
    SystemClock = options.SystemClock ?? new SystemClock();
    // A null interval is kept as null, which the caches treat as sweeping disabled.
    ExpiredItemsDeletionInterval = options.ExpiredItemsDeletionInterval;
    PartitionKey = options.PartitionKey;

    /////////////////////////////////////////////////////////
    // CACHE TABLE
    TableClient = new TableServiceClient(options.ConnectionString);

    // Table Name
    CacheTableName = options.TableName;
    if (string.IsNullOrWhiteSpace(CacheTableName))
    {
      throw new ArgumentException("TableName cannot be null or empty, check your configuration.", nameof(options.TableName));
    }
    CacheTable = TableClient.GetTableClient(CacheTableName);

    /////////////////////////////////////////////////////////
    // CACHE CONTAINER
    BlobClient =
      new global::Azure.Storage.Blobs.BlobServiceClient(options.ConnectionString);

    CacheContainerName = options.ContainerName;
    if (string.IsNullOrWhiteSpace(CacheContainerName))
    {
      throw new ArgumentException("CacheContainerName cannot be null or empty, check your configuration.", nameof(options.ContainerName));
    }

    CacheContainer = BlobClient.GetBlobContainerClient(CacheContainerName);

    // The creation runs synchronously, so construction blocks until the table and container exist
    // or a call fails.
    if (options.CreateIfNotExists)
    {
      CreateStorageIfNotExists()
       .ConfigureAwait(false)
       .GetAwaiter()
       .GetResult();
    }
  }

  /////////////////////////////////////////////////////////////////////////
  // TABLE STORAGE FUNCTIONS
  /////////////////////////////////////////////////////////////////////////
  public async Task<CachedItem> GetAsync(string key)
  {
    // Callers treat a null result as a missing entry.
    var results = await GetTableEntityAsync<CachedItem>(PartitionKey, key, CacheTable);
    return results;
  }

  public async Task<IEnumerable<CachedItem>> GetExpiredAsync(int maxResults)
  {
    var utcNow = SystemClock.UtcNow;
    // The comparison is strict, so a row expiring exactly now is picked up by a later sweep, while
    // refresh already treats it as expired.
    return await GetAllByTableQueryAsync<CachedItem>(x => x.Expiration < utcNow, CacheTable, maxResults).ConfigureAwait(false);
  }

  public async Task<bool> UpdateAsync(CachedItem item)
  {
    if (item != null)
    {
      // Replace mode with the wildcard ETag overwrites the whole entity unconditionally. A null
      // item writes nothing and returns false.
      await CacheTable.UpdateEntityAsync(item, ETag.All, TableUpdateMode.Replace).ConfigureAwait(false);
      return true;
    }
    return false;
  }

  public async Task<bool> AddOrUpdateAsync(CachedItem item)
  {
    if (item != null)
    {
      // Upsert in replace mode creates the row or overwrites all its properties.
      await CacheTable.UpsertEntityAsync(item, TableUpdateMode.Replace).ConfigureAwait(false);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Adds or updates an item to the Azure Storage
  /// </summary>
  public async Task<bool> AddOrUpdateAsync(string key, byte[] value, (DateTimeOffset expiration, TimeSpan slidingExpireBy) expiration)
  {
    // Now our own logic for adding or updating cache item
    var item = new CachedItem
    {
      PartitionKey = PartitionKey,
      RowKey = key,     
      Data = value,
      LastAccessTime = SystemClock.UtcNow,
      Expiration = expiration.expiration,
      SlideExpirationBy = expiration.slidingExpireBy.Ticks,
      ETag = ETag.All
    };

    // The value is stored in the row itself. A sliding window of 20 minutes is kept as
    // 12,000,000,000 ticks.
    await AddOrUpdateAsync(item);
    return true;
  }

  public async Task<bool> RemoveAsync(CachedItem item)
  {
    if (item != null)
    {
      // The delete uses the item's own partition and row keys.
      await CacheTable.DeleteEntityAsync(item.PartitionKey, item.RowKey).ConfigureAwait(false);
      return true;
    }
    return false;
  }

  private string GetBlobName(string key)
  {
    // A fresh GUID on each call means a new write never overwrites the blob the current row still
    // names. For example, partition "p" and key "k" give "p.k." followed by the GUID.
    return $"{PartitionKey}.{key}.{Guid.NewGuid()}";
  }

  public async Task<byte[]> GetDataFileAsync(string key)
  {
    var result = await GetAsync(key).ConfigureAwait(false);
    if (result != null)
    {
      // The row's data is the UTF-8 blob name, not the cached value. The value is read from that
      // blob.
      var blobName = System.Text.Encoding.UTF8.GetString(result.Data);
      return await GetBlobDataAsync(blobName, CacheContainer).ConfigureAwait(false);
    }
    return null;
  }

  public async Task<bool> AddOrUpdateDataFileAsync(string key, byte[] value, (DateTimeOffset expiration, TimeSpan slidingExpireBy) expiration)
  {
    var blobName = GetBlobName(key);
    // The existing row is read before it is replaced, so the old blob's name is still known
    // afterwards.
    var existing = await GetAsync(key).ConfigureAwait(false);

    // need to add the blob first, using the UUID as identifier
    await SaveBlobAsync(blobName, value, CacheContainer).ConfigureAwait(false);

    // Now our own logic for adding or updating cache item
    var item = new CachedItem
    {
      PartitionKey = PartitionKey,
      RowKey = key,
      Data = System.Text.Encoding.UTF8.GetBytes(blobName),
      LastAccessTime = SystemClock.UtcNow,
      Expiration = expiration.expiration,
      SlideExpirationBy = expiration.slidingExpireBy.Ticks,
      ETag = ETag.All
    };

    // The row is repointed only after the new blob is saved. If the save throws, the row still
    // names the old blob.
    await AddOrUpdateAsync(item).ConfigureAwait(false);
    if (existing != null)
    {
      // The row now names the new blob, so the previous blob is no longer referenced.
      await DeleteBlobAsync(System.Text.Encoding.UTF8.GetString(existing.Data), CacheContainer).ConfigureAwait(false);
    }
    return true;
  }

  public async Task RemoveDataFileAsync(string key)
  {
    var result = await GetAsync(key).ConfigureAwait(false);
    // A null item from a missing key is passed on and ignored by the overload.
    await RemoveDataFileAsync(result).ConfigureAwait(false);
  }

  public async Task RemoveDataFileAsync(CachedItem item)
  {
    if (item != null)
    {
      // The blob is deleted before the row. The row delete uses this context's partition rather
      // than the item's.
      var blobName = System.Text.Encoding.UTF8.GetString(item.Data);
      await DeleteBlobAsync(blobName, CacheContainer).ConfigureAwait(false);
      await CacheTable.DeleteEntityAsync(PartitionKey, item.RowKey).ConfigureAwait(false);
    }
  }
}

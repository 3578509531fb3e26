/*
 * Implements the distributed-cache contract by keeping each value directly in the data field of a
 * table row, alongside its expiry and sliding window. Keys are passed to the context exactly as
 * given. A read runs the refresh path before fetching the row: refresh deletes an entry past its
 * expiry or pushes out its sliding expiry, so an expired value is not returned. After most
 * operations, a background sweep of expired rows may start, throttled by the context's deletion
 * interval. The synchronous methods block on their async counterparts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Internal;
using Eldatix.TorvaNia.Azure.Storage.Validators;
using Eldatix.TorvaNia.Caching.Azure.Storage.Contexts;
using Eldatix.TorvaNia.Caching.Azure.Storage.Entities;

namespace Eldatix.TorvaNia.Caching.Azure.Storage;

public class AzureTableStorageCache : IDistributedCache
{
  private readonly TableStorageContext _storageContext;
  /// <summary>
  /// Starts at default(DateTimeOffset), so when an interval is configured, the first operation
  /// after construction triggers a sweep.
  /// </summary>
  private DateTimeOffset _lastExpirationScan;

  public AzureTableStorageCache(TableStorageContext storageContext)
  {
    _storageContext = storageContext;
  }

  public byte[] Get(string key)
  {
    return GetAsync(key).ConfigureAwait(false).GetAwaiter().GetResult();
  }

  public async Task<byte[]> GetAsync(string key, CancellationToken token = default(CancellationToken))
  {
    if (key == null)
    {
      throw new ArgumentNullException(nameof(key));
    }
    // Running refresh first means an expired row is deleted before this lookup, which then finds
    // nothing.
    await RefreshAsync(key, token).ConfigureAwait(false);
    var cachedItem = await _storageContext.GetAsync(key).ConfigureAwait(false);
    ScanForExpiredItemsIfRequired();
    // A missing row yields null rather than throwing.
    return cachedItem?.Data;
  }

  public void Refresh(string key)
  {
    RefreshAsync(key).ConfigureAwait(false).GetAwaiter().GetResult();
  }

  public async Task RefreshAsync(string key, CancellationToken token = default(CancellationToken))
  {
    if (key == null)
    {
      throw new ArgumentNullException(nameof(key));
    }
    var cachedItem = await _storageContext.GetAsync(key).ConfigureAwait(false);
    if (cachedItem != null)
    {
      // Expired rows are deleted, and the method returns without touching the access time or
      // checking for a sweep.
      if (ShouldDelete(cachedItem))
      {
        await _storageContext.RemoveAsync(cachedItem);
        return;
      }
      cachedItem.LastAccessTime = _storageContext.SystemClock.UtcNow;
      // Only sliding entries have a positive tick count. A 30-minute window accessed at 09:10
      // moves the expiry to 09:40.
      if (cachedItem.SlideExpirationBy > 0L)
      {
        cachedItem.Expiration = cachedItem.LastAccessTime.AddTicks(cachedItem.SlideExpirationBy);
      }
      // The wildcard ETag lets the update overwrite the row regardless of changes since it was
      // read.
      cachedItem.ETag = ETag.All;
      await _storageContext.UpdateAsync(cachedItem);
    }

    ScanForExpiredItemsIfRequired();
  }

  public void Remove(string key)
  {
    RemoveAsync(key).ConfigureAwait(false).GetAwaiter().GetResult();
  }

  public async Task RemoveAsync(string key, CancellationToken token = default(CancellationToken))
  {
    if (key == null)
    {
      throw new ArgumentNullException(nameof(key));
    }
    // The row is read first so that an absent key causes no delete call.
    var cachedItem = await _storageContext.GetAsync(key).ConfigureAwait(false);
    if (cachedItem != null)
    {
      await _storageContext.RemoveAsync(cachedItem);
    }
    ScanForExpiredItemsIfRequired();
  }

  public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
  {
    SetAsync(key, value, options).ConfigureAwait(false).GetAwaiter().GetResult();
  }

  public async Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default(CancellationToken))
  {
    if (key == null)
    {
      throw new ArgumentNullException(nameof(key));
    }
    if (value == null)
    {
      throw new ArgumentNullException(nameof(value));
    }
    if (options == null)
    {
      throw new ArgumentNullException(nameof(options));
    }
    await _storageContext
      .AddOrUpdateAsync(key, value, GetExpiresAtTime(options));
    ScanForExpiredItemsIfRequired();
  }

  /// <summary>
  /// Relative expiry takes precedence over absolute, which takes precedence over sliding. At 09:00,
  /// a relative 15 minutes gives (09:15, zero), and a sliding 30 minutes gives (09:30, 30 min).
  /// </summary>
  private (DateTimeOffset expiration, TimeSpan slidingExpireBy) GetExpiresAtTime(DistributedCacheEntryOptions options)
  {
    var utcNow = _storageContext.SystemClock.UtcNow;
    if (options.AbsoluteExpirationRelativeToNow.HasValue)
    {
      return (
               utcNow.Add(options.AbsoluteExpirationRelativeToNow.Value),
               TimeSpan.Zero
             );
    }
    if (options.AbsoluteExpiration.HasValue)
    {
      // An absolute time at or before now is rejected rather than stored as already expired.
      if (options.AbsoluteExpiration.Value <= utcNow)
      {
        throw new ArgumentOutOfRangeException(
          nameof(options.AbsoluteExpiration),
          options.AbsoluteExpiration.Value,
          "The absolute expiration value must be in the future.");
      }
      return (options.AbsoluteExpiration.Value, TimeSpan.Zero);
    }
    if (options.SlidingExpiration.HasValue)
    {
      return (
               utcNow.Add(options.SlidingExpiration.Value),
               options.SlidingExpiration.Value
             );
    }
    // With no option set, the expiry is the maximum value, so the row is never considered expired.
    return (DateTimeOffset.MaxValue, TimeSpan.Zero);
  }

  private bool ShouldDelete(CachedItem item)
  {
    var utcNow = _storageContext.SystemClock.UtcNow;
    // An expiry equal to now counts as expired.
    return item.Expiration <= utcNow;
  }

  private void ScanForExpiredItemsIfRequired()
  {
    var utcNow = _storageContext.SystemClock.UtcNow;
    var timeSinceLastDeletion = utcNow - _lastExpirationScan;
    var expiredItemsDeletionInterval = _storageContext.ExpiredItemsDeletionInterval;

    // A null interval turns sweeping off. With a 10-minute interval and a last scan at 09:00, the
    // next sweep starts on the first call after 09:10.
    if (expiredItemsDeletionInterval != null && timeSinceLastDeletion > expiredItemsDeletionInterval)
    {
      _lastExpirationScan = utcNow;
      // Fire-and-forget: the caller does not wait for the sweep to finish.
      Task.Run(DeleteExpiredCacheItems);
    }
  }

  private async Task DeleteExpiredCacheItems()
  {
    // At most 100 expired rows are removed per sweep.
    var expiredItems = await _storageContext.GetExpiredAsync(100);
    foreach (var expiredItem in expiredItems)
    {
      try
      {
        // Failures are swallowed per item so that one failed delete does not stop the rest.
        await _storageContext.RemoveAsync(expiredItem);
      }
      catch
      {
        // Ignore errors due to other concurrent requests running
      }
    }
  }
}

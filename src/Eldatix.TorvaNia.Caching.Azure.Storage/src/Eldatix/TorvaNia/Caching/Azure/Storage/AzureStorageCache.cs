  /*
   * Implements the distributed-cache contract by storing each value in a blob and keeping a table
   * row that holds the blob's name and the entry's expiry. Each public operation first replaces
   * disallowed characters in the key and then works through the shared storage context. After
   * that, it may start a background sweep of expired rows. A read runs the refresh path before
   * fetching the blob: refresh either deletes an expired entry or pushes out its sliding expiry,
   * so an expired value is not returned. The synchronous methods block on their async
   * counterparts.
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

  public class AzureStorageCache : IDistributedCache
  {
    /// <summary>
    /// Static, so every instance of this cache in the process shares one lock, while the scan
    /// timestamp it guards belongs to each instance.
    /// </summary>
    private static readonly object _expirationScanLock = new();
    private readonly AzureStorageContext _storageContext;
    /// <summary>
    /// Starts at default(DateTimeOffset), so when a deletion interval is configured, the first
    /// operation after construction starts a sweep.
    /// </summary>
    private DateTimeOffset _lastExpirationScan;

    private string SanitizeKey(string key)
    {
      // Each character matched by the validator's pattern becomes an underscore, so keys that
      // differ only in such characters share one entry.
      return TableStorageValidator.DisallowedCharsInTableKeys.Replace(key, "_");
    }

    public AzureStorageCache(AzureStorageContext storageContext)
    {
      _storageContext = storageContext;
    }

    public byte[] Get(string key)
    {
      return GetAsync(key)
       .ConfigureAwait(false)
       .GetAwaiter()
       .GetResult();
    }

    public async Task<byte[]> GetAsync(string key, CancellationToken token = default)
    {
      if (key == null)
      {
        throw new ArgumentNullException(nameof(key));
      }
      key = SanitizeKey(key);
      // Refresh runs first so that an entry past its expiry is deleted here. The lookup that
      // follows then finds no row and yields null.
      await RefreshAsync(key, token)
       .ConfigureAwait(false);
      var result =
        await _storageContext.GetDataFileAsync(key).ConfigureAwait(false);
      ScanForExpiredItemsIfRequired();
      return result;
    }

    public void Refresh(string key)
    {
      RefreshAsync(key)
       .ConfigureAwait(false)
       .GetAwaiter()
       .GetResult();
    }

    public async Task RefreshAsync(string key, CancellationToken token = default)
    {
      if (key == null)
      {
        throw new ArgumentNullException(nameof(key));
      }
      key = SanitizeKey(key);
      var item =
        await _storageContext.GetAsync(key).ConfigureAwait(false);
      if (item != null)
      {
        // An expired entry loses both its blob and its row. The method then returns without a
        // sweep check.
        if (ShouldDelete(item))
        {
          await _storageContext.RemoveDataFileAsync(item);
          return;
        }
        item.LastAccessTime = _storageContext.SystemClock.UtcNow;
        // With a 20-minute sliding window accessed at 12:15, the expiry moves to 12:35. Absolute
        // entries carry zero here and keep their fixed expiry.
        if (item.SlideExpirationBy > 0L)
        {
          item.Expiration = item.LastAccessTime.AddTicks(item.SlideExpirationBy);
        }
        // The wildcard ETag makes the replace unconditional, so it does not fail on a row that
        // changed after it was read.
        item.ETag = ETag.All;
        await _storageContext.UpdateAsync(item);
      }

      ScanForExpiredItemsIfRequired();
    }

    public void Remove(string key)
    {
      RemoveAsync(key)
       .ConfigureAwait(false)
       .GetAwaiter()
       .GetResult();
    }

    public async Task RemoveAsync(string key, CancellationToken token = default)
    {
      if (key == null)
      {
        throw new ArgumentNullException(nameof(key));
      }
      key = SanitizeKey(key);
      // The context looks up the row first, so a missing key removes nothing.
      await _storageContext.RemoveDataFileAsync(key).ConfigureAwait(false);
      ScanForExpiredItemsIfRequired();
    }

    public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
    {
      SetAsync(key, value, options)
       .ConfigureAwait(false)
       .GetAwaiter()
       .GetResult();
    }

    public async Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default)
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
      key = SanitizeKey(key);
      await _storageContext
        .AddOrUpdateDataFileAsync(key, value, GetExpiresAtTime(options));
      ScanForExpiredItemsIfRequired();
    }

    /// <summary>
    /// The first option that is set wins: relative expiry, then absolute, then sliding. At 12:00, a
    /// relative 10 minutes gives (12:10, zero). A sliding 20 minutes gives (12:20, 20 min), and a
    /// later refresh recomputes the expiry from the stored window.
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
        // An absolute time at or before now is rejected, so no entry is written already expired.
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
      // With no option set, the entry never reaches its expiry, so neither refresh nor the sweep
      // removes it.
      return (DateTimeOffset.MaxValue, TimeSpan.Zero);
    }

    private bool ShouldDelete(CachedItem item)
    {
      var utcNow = _storageContext.SystemClock.UtcNow;
      // An expiry equal to now already counts as expired.
      return item.Expiration <= utcNow;
    }

    private void ScanForExpiredItemsIfRequired()
    {
      var utcNow = _storageContext.SystemClock.UtcNow;
      lock (_expirationScanLock)
      {
        var timeSinceLastDeletion = utcNow - _lastExpirationScan;
        var expiredItemsDeletionInterval = _storageContext.ExpiredItemsDeletionInterval;

        // A null interval disables sweeping. With 5 minutes and a last scan at 12:00, a call at
        // 12:04 skips the sweep and a call at 12:06 runs it.
        if (expiredItemsDeletionInterval != null && timeSinceLastDeletion > expiredItemsDeletionInterval)
        {
          // The timestamp is set inside the lock before the task starts, so other callers in the
          // same window see the new time and do not launch a second sweep.
          _lastExpirationScan = utcNow;
          // The sweep is not awaited, so the calling operation returns without waiting for it.
          Task.Run(DeleteExpiredCacheItems);
        }
      }
    }

    private async Task DeleteExpiredCacheItems()
    {
      // A sweep asks for at most 100 expired rows, and any beyond that wait for a later sweep.
      var expiredItems = await _storageContext.GetExpiredAsync(100);
      foreach (var expiredItem in expiredItems)
      {
        try
        {
          // Each failure is swallowed so that the remaining items in the batch are still
          // processed.
          await _storageContext.RemoveDataFileAsync(expiredItem);
        }
        catch
        {
          // Ignore errors due to other concurrent requests running
        }
      }
    }
  }

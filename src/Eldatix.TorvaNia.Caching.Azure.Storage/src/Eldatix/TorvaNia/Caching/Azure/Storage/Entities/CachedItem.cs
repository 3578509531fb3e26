using System;
using Azure;
using Azure.Data.Tables;

namespace Eldatix.TorvaNia.Caching.Azure.Storage.Entities;

/// <summary>
/// Represents an item stored in cache.
/// </summary>
public class CachedItem : ITableEntity
{
  /// <summary>
  /// Data stored in binary format.
  /// </summary>
  public byte[] Data { get; set; }

  /// <summary>
  /// Date of expiration.
  /// </summary>
  public DateTimeOffset Expiration { get; set; }

  /// <summary>
  /// Date of last access.
  /// </summary>
  public DateTimeOffset LastAccessTime { get; set; }

  /// <summary>
  /// Sliding expiration interval in ticks.
  /// </summary>
  public long SlideExpirationBy { get; set; }

  // ITableEntity members

  public string PartitionKey { get; set; }

  /// <summary>
  /// Holds the cache key; with the partition key it identifies the entry.
  /// </summary>
  public string RowKey { get; set; }

  public DateTimeOffset? Timestamp { get; set; }

  /// <summary>
  /// Writers set ETag.All, so updates replace the row unconditionally.
  /// </summary>
  public ETag ETag { get; set; }
}

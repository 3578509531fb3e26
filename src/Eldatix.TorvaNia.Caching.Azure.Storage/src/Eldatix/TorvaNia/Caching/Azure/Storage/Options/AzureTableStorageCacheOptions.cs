using System;
using Azure;
using Azure.Data.Tables;
using Microsoft.Extensions.Internal;

namespace Eldatix.TorvaNia.Caching.Azure.Storage.Options;

/// <summary>
/// Provides a mechanism to configure the Azure Table Storage cache.
/// </summary>
public class AzureTableStorageCacheOptions
{
  /// <summary>
  /// Gets or sets the clock instance used by the cache to compute expiration.
  /// </summary>
  /// <remarks>
  /// The default is an instance of the <see cref="SystemClock" />.
  /// </remarks>
  public ISystemClock SystemClock { get; set; }

  /// <summary>
  /// Gets or sets the interval used by the cache to scan for expired items.
  /// </summary>
  public TimeSpan? ExpiredItemsDeletionInterval { get; set; }

  /// <summary>
  /// Represents the cloud connection string.
  /// </summary>
  /// <remarks>
  /// For example: "AccountName=<account_name>;AccountKey=<account_key>;DefaultEndpointsProtocol=https;BlobEndpoint=http://<account_name>.blob.core.windows.net/;TableEndpoint=http://<account_name>.table.core.windows.net/;QueueEndpoint=http://<account_name>.queue.core.windows.net/"
  /// </remarks>
  public string ConnectionString { get; set; }

  /// <summary>
  /// Represents the name of the Table Storage Table that should be used by the distributed cache.
  /// </summary>
  public string TableName { get; set; }

  /// <summary>
  /// The partition key is entity group key that is unique to the cache.
  /// </summary>
  public string PartitionKey { get; set; }

  /// <summary>
  /// Optionally create the Azure Table Storage <see cref="TableClient">Table</see> if it does not exist. This 
  /// feature is enabled by default. 
  /// <para></para>
  /// This feature requires that the storage connection has <i>both</i> read and write
  /// access to the resource group container.
  /// </summary>
  public bool CreateTableIfNotExists { get; set; } = true;
}

using System;
using Azure;
using Azure.Data.Tables;
using Microsoft.Extensions.Internal;

namespace Eldatix.TorvaNia.Caching.Azure.Storage.Options;

/// <summary>
/// Provides a mechanism to configure the Azure Table Storage cache.
/// </summary>
public class AzureStorageCacheOptions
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
  /// AzureStorageCacheOptions.ContainerName must be set to a blob container that has already been created.
  /// The blob container is used to store data for cached items.
  /// </summary>
  public string ContainerName { get; set; }

  /// <summary>
  /// The partition key is entity group key that is unique to the cache.
  /// </summary>
  public string PartitionKey { get; set; }

  /// <summary>
  /// Optionally create an Azure Table Storage 
  /// <see cref="TableClient">Table</see> and Storage 
  /// <see cref="global::Azure.Storage.Blobs.BlobContainerClient">Container</see> if they do not exist. This feature is enabled by default.
  /// <para></para>
  /// This feature requires that the storage connection has <i>both</i> read and write access to the corresponding resource group.
  /// </summary>
  public bool CreateIfNotExists { get; set; } = true;
}

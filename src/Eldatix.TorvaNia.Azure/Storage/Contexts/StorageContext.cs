using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Azure;
using Azure.Data.Tables;
using Azure.Storage.Blobs;

namespace Eldatix.TorvaNia.Azure.Storage.Contexts;

/// <summary>
/// Base of the storage contexts: reads and writes single table rows and blobs.
/// </summary>
public abstract class StorageContext
{
  /// <summary>
  /// The row with the given keys, or null when it does not exist.
  /// </summary>
  protected async Task<T> GetTableEntityAsync<T>(string partitionKey, string rowKey, TableClient table)
    where T : class, ITableEntity, new()
  {
    var response = await table.GetEntityIfExistsAsync<T>(partitionKey, rowKey).ConfigureAwait(false);
    return response.HasValue ? response.Value : null;
  }

  /// <summary>
  /// At most maxResults rows matching the filter.
  /// </summary>
  protected async Task<IEnumerable<T>> GetAllByTableQueryAsync<T>(Expression<Func<T, bool>> filter, TableClient table, int maxResults)
    where T : class, ITableEntity, new()
  {
    var results = new List<T>();
    await foreach (var entity in table.QueryAsync(filter, maxResults).ConfigureAwait(false))
    {
      results.Add(entity);
      if (results.Count >= maxResults)
      {
        break;
      }
    }
    return results;
  }

  /// <summary>
  /// The blob's content, or null when the blob does not exist.
  /// </summary>
  protected async Task<byte[]> GetBlobDataAsync(string blobName, BlobContainerClient container)
  {
    try
    {
      var result = await container.GetBlobClient(blobName).DownloadContentAsync().ConfigureAwait(false);
      return result.Value.Content.ToArray();
    }
    catch (RequestFailedException ex) when (ex.Status == 404)
    {
      return null;
    }
  }

  protected async Task SaveBlobAsync(string blobName, byte[] data, BlobContainerClient container)
  {
    using var stream = new MemoryStream(data);
    await container.GetBlobClient(blobName).UploadAsync(stream, overwrite: true).ConfigureAwait(false);
  }

  protected async Task DeleteBlobAsync(string blobName, BlobContainerClient container)
  {
    await container.GetBlobClient(blobName).DeleteIfExistsAsync().ConfigureAwait(false);
  }
}

/*
 * Stores authentication tickets in Redis through the DistributedCacheTicketStore base and mirrors
 * each one into an "auth-sessions" blob container. Renew writes to Redis, then uploads the
 * serialized ticket to the blob named from the key. Retrieve reads Redis first and falls back to
 * the blob when Redis yields no ticket or fails. Remove deletes from both stores. Redis errors are
 * logged and swallowed, while blob errors reach the caller.
 */
using Azure.Storage.Blobs;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Caching.StackExchangeRedis;
using Microsoft.Extensions.Options;
using Eldatix.TorvaNia.Core.Helpers;

namespace Eldatix.TorvaNia.Core.Classes;

/// <summary>Contains options for the <see cref="HybridRedisCacheTicketStore"/>.</summary>
/// <seealso cref="RedisCacheOptions"/>
public class HybridRedisCacheOptions : RedisCacheOptions
{
    /// <summary>Gets or sets the storage configuration.</summary>
    /// <value>The storage configuration.</value>
    public string StorageConfiguration { get; set; }
}

/// <summary>Defines an implementation of <see cref="ITicketStore" /> that uses an <see cref="RedisCache" />.</summary>
/// <seealso cref="DistributedCacheTicketStore" />
public class HybridRedisCacheTicketStore : DistributedCacheTicketStore
{
    private readonly HybridRedisCacheOptions _options;
    private readonly CoreEventSource _logger;
    private readonly BlobContainerClient _container;

    /// <summary>
    /// RedisCacheOptions implements IOptions&lt;RedisCacheOptions&gt;, so the options object serves
    /// as its own wrapper.
    /// </summary>
    public HybridRedisCacheTicketStore(HybridRedisCacheOptions options, CoreEventSource logger) : base(new RedisCache((IOptions<RedisCacheOptions>)options))
    {
        _options = options;
        _logger = logger;

        // NOTE: The constructor cannot be asynchronous, so the container creation is awaited synchronously
        _container = new BlobServiceClient(options.StorageConfiguration).GetBlobContainerClient("auth-sessions");
        // Blocks until the container exists, so later uploads, downloads and deletes can assume it
        // is there.
        _container.CreateIfNotExistsAsync().Wait();
        
        _logger.TicketStoreIntialized(RedactSecrets(options.Configuration), RedactSecrets(options.StorageConfiguration));
    }

    /// <inheritdoc />
    public override async Task RenewAsync(string key, AuthenticationTicket ticket)
    {
        try
        {
            await base.RenewAsync(key, ticket);
        }
        catch (Exception ex)
        {
            _logger.AccessingTicketStoreRedisCacheFailed(RedactSecrets(_options.Configuration), RedactSecrets(_options.StorageConfiguration), ex.ToString());
        }
        finally
        {
            // Because this runs in finally, the blob copy is written even when the Redis write
            // threw. Overwrite replaces the previous copy on each renewal.
            await _container.GetBlobClient(key.ToSafeBlobName())
                            .UploadAsync(new BinaryData(SerializeToBytes(ticket)), overwrite: true);
        }
    }

    /// <inheritdoc />
    public override async Task<AuthenticationTicket> RetrieveAsync(string key)
    {
        AuthenticationTicket ticket = null;

        try
        {
            ticket = await base.RetrieveAsync(key);
        }
        catch (Exception ex)
        {
            _logger.AccessingTicketStoreRedisCacheFailed(RedactSecrets(_options.Configuration), RedactSecrets(_options.StorageConfiguration), ex.ToString());
        }
        finally
        {
            // A null ticket covers both a Redis miss and a failed Redis read; when no blob exists
            // either, the result stays null.
            if (ticket is null)
            {
                var blob = _container.GetBlobClient(key.ToSafeBlobName());

                if (await blob.ExistsAsync())
                {
                    using (var stream = new MemoryStream())
                    {
                        await blob.DownloadToAsync(stream).ConfigureAwait(false);

                        ticket = DeserializeFromBytes(stream.ToArray());
                    }
                }
            }
        }

        return ticket;
    }
    
    /// <inheritdoc />
    public override async Task RemoveAsync(string key)
    {
        try
        {
            await base.RemoveAsync(key);
        }
        catch (Exception ex)
        {
            _logger.AccessingTicketStoreRedisCacheFailed(RedactSecrets(_options.Configuration), RedactSecrets(_options.StorageConfiguration), ex.ToString());
        }
        finally
        {
            // DeleteIfExists makes removing a key that has no blob a no-op rather than an error.
            await _container.GetBlobClient(key.ToSafeBlobName())
                            .DeleteIfExistsAsync();
        }
    }
}

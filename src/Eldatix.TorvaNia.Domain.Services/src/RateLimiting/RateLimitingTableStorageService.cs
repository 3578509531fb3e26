using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Eldatix.TorvaNia.Domain.Model.RateLimiting;
using Eldatix.TorvaNia.Infrastructure.Storage.Table;
using TableEntity = Microsoft.WindowsAzure.Storage.Table.TableEntity;

namespace Eldatix.TorvaNia.Domain.Services.RateLimiting
{
    /// <summary>
    /// Sliding window rate limiter based on Azure Table Storage.
    /// 
    /// Each <c>module</c>-<c>key</c> pair is stored as an entity in an Azure Table
    /// whose PartitionKey is the module and RowKey is the key. The entity contains
    /// the UTC time of the last request for that pair.
    ///
    /// This represents a simple, turn-key solution for implementing
    /// sliding window rate limiting. However, the number of requests that can be sent
    /// per second is limited by the Azure Table Storage service / the underlying 
    /// machinery in the cloud.
    /// 
    /// Suitable for low-throughput scenarios where high performance is not critical. If
    /// high performance is desired, then a caching solution e.g. Redis should be used
    /// instead for implementing this component.
    /// </summary>
    internal sealed class RateLimitingTableStorageService : IRateLimitingService
    {
        /// <summary>
        /// Name of the Azure Table Storage table used to store the rate limiting state.
        /// </summary>
        const string TableName = "ratelimits";

        /// <summary>
        /// Matches characters that are invalid for Azure Table Storage keys
        /// (<c>/ \ # ? \0-\x1f</c>).
        /// </summary>
        static readonly Regex InvalidKeyCharsRegex = new Regex(@"[/\\#\?\x00-\x1F]", RegexOptions.Compiled);

        readonly ITableClient _tableClient;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="tableClient">The Azure Table Storage client.</param>
        public RateLimitingTableStorageService(ITableClient tableClient)
        {
            _tableClient = tableClient;
        }

        /// <summary>
        /// Class for storing the sliding window rate limiting state in Azure Table Storage.
        /// </summary>
        class RateLimitEntity : TableEntity
        {
            /// <summary>
            /// Gets or sets the UTC time of the last request for the key represented by the entity.
            /// </summary>
            public DateTime LastRequestUtc { get; set; }
        }

        /// <summary>
        /// Slide the window for the key represented by module and key.
        /// </summary>
        /// <param name="module">Module</param>
        /// <param name="key">Key that identifies the unit of rate limiting, like a client ID</param>
        /// <param name="windowSizeInSeconds">Window size in seconds</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>RateLimitResult whether the request is allowed and the number of seconds to wait before retrying</returns>
        public async Task<RateLimitResult> CheckSlidingWindowAsync(string module, string key, int windowSizeInSeconds, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both arguments become the partition and row key, so null is rejected before any
            // storage call. Empty strings pass through unchanged.
            if (module == null)
                throw new ArgumentNullException(nameof(module));

            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Azure Table Storage doesn't support the following characters in partition or row keys: /, \, #, ?, and control chars 0x00-0x1F.
            // We replace them in the case of module and key (the parameters) used for rate limiting.

            module = InvalidKeyCharsRegex.Replace(module, "_");
            // Each bad character is replaced by one underscore, so different inputs can map to the
            // same entity: "a/b" and "a_b" share one window.
            key = InvalidKeyCharsRegex.Replace(key, "_");

            // Read once so the comparison, the stored LastRequestUtc and the checks after a
            // conflict all use the same instant. Elapsed time is measured from the start of this
            // call, not from when storage answered.
            DateTime nowUtc = DateTime.UtcNow;
            // A window of zero or less never satisfies timeSinceLastRequest < windowSize for a
            // past LastRequestUtc, so every request is allowed.
            TimeSpan windowSize = TimeSpan.FromSeconds(windowSizeInSeconds);

            // Load the rate limiting entity for the client or create one if it doesn't exist.
            var currentEntity = await _tableClient.GetAsync<RateLimitEntity>(TableName, module, key);

            // A null result means there is no state for this pair: either its first request ever,
            // or its first request after a reset.
            if (currentEntity == null)
            {
                // First request for this client - create the entity.
                var newEntity = new RateLimitEntity()
                {
                    PartitionKey = module,
                    RowKey = key,
                    LastRequestUtc = nowUtc
                };

                // We use a try/catch block to handle conflicts in case there are concurrent requests
                // from the same client which might lead to a conflict.

                try
                {
                    // Attempt to create the entity. If the entity already exists (conflict), we will get a TableEntityConflictException.
                    await _tableClient.InsertAsync(TableName, module, key, newEntity);

                    // Success, it is the first request for this client, return with was allowed true and retry after zero.
                    return new RateLimitResult()
                    {
                        IsAllowed = true,
                        RetryAfterSeconds = 0
                    };
                }
                catch (TableEntityConflictException)
                {
                    // Conflict, another thread/request has already inserted the entity for this client!
                    // We retrieve the existing entity and continue with the rest of the logic.
                }
            }

            // If the entity was successfully retrieved or inserted by another thread, we continue to check the rate limit for the client.
            if (currentEntity == null)
            {
                // Reached only after the insert conflicted, so the entity now holds the other
                // caller's time. That time may be later than nowUtc, which makes the elapsed time
                // negative and the request rejected.
                currentEntity = await _tableClient.GetAsync<RateLimitEntity>(TableName, module, key);
            }

            // Calculate the time since the last request and the retry after time.
            var timeSinceLastRequest = nowUtc - currentEntity.LastRequestUtc;

            // Check if the request is allowed based on the window size and the last request time. If it is not allowed, return the retry after time.
            if (timeSinceLastRequest < windowSize)
            {
                // Example: with a 60 s window and the last request 45.7 s ago, this gives 14.3 s.
                // The int cast truncates toward zero to 14 and never rounds up.
                var retryAfter = (windowSize - timeSinceLastRequest).TotalSeconds;

                // Rate limit exceeded, return. We don't update the last request time in this case since the rejected request is not counted towards the rate limit.
                return new RateLimitResult()
                {
                    IsAllowed = false,
                    RetryAfterSeconds = (int)retryAfter
                };
            }

            // Rate limiting allowed the request, update the last request time.
            currentEntity.LastRequestUtc = nowUtc;

            // We use try/catch blocks to handle conflicts in case there are concurrent requests
            try
            {
                // Attempt to update the entity. If another thread has updated it in the meantime, we will get a StorageException with 412 Precondition Failed.
                await _tableClient.ReplaceAsync(TableName, currentEntity.PartitionKey, currentEntity.RowKey, currentEntity, currentEntity.ETag);

                // Success! Return the result.
                return new RateLimitResult()
                {
                    IsAllowed = true,
                    RetryAfterSeconds = 0
                };
            }
            catch (StorageException ex) when (ex.RequestInformation.HttpStatusCode == 412)
            {
                // Conflict, another thread/request has updated the entity for this client!
                // We retrieve the existing entity and return a rate limit exceeded response.
                currentEntity = await _tableClient.GetAsync<RateLimitEntity>(TableName, currentEntity.PartitionKey, currentEntity.RowKey);

                // Calculate the time since the last request and the retry after time.
                timeSinceLastRequest = nowUtc - currentEntity.LastRequestUtc;

                // Check if the request is allowed based on the window size and the last request time. If it is not allowed, return the retry after time.
                if (timeSinceLastRequest < windowSize)
                {
                    // This is the same rule as the first check, applied to the re-read entity and
                    // still measured from nowUtc. The other caller's write normally falls inside
                    // the window and rejects this request.
                    var retryAfter = (windowSize - timeSinceLastRequest).TotalSeconds;
                    return new RateLimitResult()
                    {
                        IsAllowed = false,
                        RetryAfterSeconds = (int)retryAfter
                    };
                }

                // Otherwise, return that the request is allowed and that you don't have to wait before retrying.
                return new RateLimitResult()
                {
                    IsAllowed = true,
                    RetryAfterSeconds = 0
                };
            }
        }

        /// <summary>
        /// Clear the sliding window state for the key represented by module and key.
        /// </summary>
        /// <param name="module">Module</param>
        /// <param name="key">Key that identifies the unit of rate limiting</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public Task ResetSlidingWindowAsync(string module, string key, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (module == null)
                throw new ArgumentNullException(nameof(module));

            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Azure Table Storage doesn't support the following characters in partition or row keys: /, \, #, ?, and control chars 0x00-0x1F.
            // We replace them in the case of module and key (the parameters) used for rate limiting.

            module = InvalidKeyCharsRegex.Replace(module, "_");
            // This cleaning must stay identical to CheckSlidingWindowAsync, or the delete targets
            // a different entity than the one being counted.
            key = InvalidKeyCharsRegex.Replace(key, "_");

            // Delete the rate limiting entity for the client, which effectively resets the rate limit.
            return _tableClient.DeleteAsync(TableName, module, key);
        }
    }
}

/*
 * Cosmos DB helpers for reading LINQ queries page by page, bulk upserts, id sanitizing, and a
 * retry policy for transient errors. Each RunWithRetryPolicy variant runs an action against a
 * Container. When IsTransientException accepts the failure, the variant logs it with the current
 * principal's customer id and user name, waits, and calls itself with the next try number.
 * IsTransientException both classifies the error and supplies the wait.
 */
using Microsoft.Azure.Cosmos;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Security;
using TorvaNia.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public static class DocumentDbExtensions
    {
        private const int MaximumNumberOfRetries = 5;

        /// <summary>
        /// Shared source of random delays; the default wait is 100 to 999 milliseconds.
        /// </summary>
        private static readonly Random retryAfterRandom = new Random();

        private static TimeSpan GetNextRetryAfter() =>
            TimeSpan.FromMilliseconds(retryAfterRandom.Next(100, 1000));

        /// <summary>
        /// Walks every page of the query, blocking on each ReadNextAsync and invoking the action
        /// once per document.
        /// </summary>
        public static void ForEachDocument<T>(this IQueryable<T> query, Action<T> forEachAction)
            where T : class
        {
            var documentQuery = query.ToFeedIterator();

            while (documentQuery.HasMoreResults)
            {
                foreach (var result in documentQuery.ReadNextAsync().Result)
                    forEachAction(result);
            }
        }

        /// <summary>
        /// Queues one upsert per item, each wrapped in the async retry policy, and runs them
        /// through the bulk helper with the given batch size.
        /// </summary>
        public static async Task<BulkOperationsResponse<T>> UpsertItemsAsync<T>(this Container container, ICollection<T> items, int batchSize = 8)
            where T: class
        {
            var result = new CosmosBulkOperations<T>(items.Count, batchSize);
            
            foreach (var document in items)
            {
                result.Add(() => container.RunWithRetryPolicyAsync(c => container.UpsertItemAsync(document)), document);
            }
            return await result.ExecuteAsync();
        }

        public static string SanitizeDocumentId(this string id)
        {
            // Example: "a/b#c?" becomes "a_b_c_".
            return id.Replace('/', '_').Replace('\\', '_').Replace('?', '_').Replace('#', '_');
        }

        internal static bool IsTransientException(this Exception ex, out TimeSpan retryAfter)
        {
            retryAfter = GetNextRetryAfter();

            // An AggregateException is flattened and its first CosmosException is examined; any
            // other exception is examined as it is.
            var transientException = (ex as AggregateException)?.Flatten().InnerExceptions.FirstOrDefault(x => x is CosmosException) ?? ex;

            if (transientException is CosmosException documentClientException)
            {
                switch (documentClientException.StatusCode)
                {
                    // Status 429: if the x-ms-retry-after-ms header parses as an integer, that
                    // many milliseconds replace the random wait; otherwise the random wait stays.
                    case (HttpStatusCode)429:
                        var value = default(string);
                        var milliseconds = 0;

                        if ((documentClientException.Headers?.TryGetValue("x-ms-retry-after-ms", out value)).GetValueOrDefault()
                            && int.TryParse(value, out milliseconds))
                            TimeSpan.TryParse(TimeSpan.FromMilliseconds(milliseconds).ToString(), out retryAfter);

                        return true;

                    // Timeouts and unavailable service are retried with the random wait. Any other
                    // status, or any non-Cosmos exception, is not transient.
                    case HttpStatusCode.RequestTimeout:
                    case HttpStatusCode.ServiceUnavailable:

                        return true;
                }
            }

            return false;
        }

        internal static void RunWithRetryPolicy(this Container container, Action<Container> action, int tryNumber = 1)
        {
            // Tries start at 1 and are retried while the try number is at most 5, so up to six
            // attempts run. A failure on the sixth attempt, or any non-transient failure,
            // propagates unchanged because the filter rejects it.
            try
            {
                action(container);
            }
            catch (Exception ex) when (ex.IsTransientException(out var retryAfter) && tryNumber <= 5)
            {
                // Falls back to customer id 0 when the principal has none, and logs only the text
                // before the first ';' of the message.
                InfrastructureEventSource.Log.RetryingTransientCosmosDBError(Thread.CurrentPrincipal.TryGetCustomerId(out var customerId) ? customerId : 0, Thread.CurrentPrincipal.GetUserName(), ex.Message?.Split(';')?.FirstOrDefault());
                Thread.Sleep(retryAfter);

                container.RunWithRetryPolicy(action, ++tryNumber);
            }
        }

        internal static async Task RunWithRetryPolicyAsync(this Container container, Func<Container, Task> action, int tryNumber = 1)
        {
            try
            {
                await action(container).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex.IsTransientException(out var retryAfter) && tryNumber <= 5)
            {
                // Unlike the synchronous variant, the wait happens before the log entry.
                await Task.Delay(retryAfter);
                InfrastructureEventSource.Log.RetryingTransientCosmosDBError(Thread.CurrentPrincipal.TryGetCustomerId(out var customerId) ? customerId : 0, Thread.CurrentPrincipal.GetUserName(), ex.Message?.Split(';')?.FirstOrDefault());

                await container.RunWithRetryPolicyAsync(action, ++tryNumber).ConfigureAwait(false);
            }
        }

        internal static async Task<T> RunWithRetryPolicyAsync<T>(this Container container, Func<Container, Task<T>> func, int tryNumber = 1)
        {
            try
            {
                return await func(container).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex.IsTransientException(out var retryAfter) && tryNumber <= 5)
            {
                await Task.Delay(retryAfter);
                InfrastructureEventSource.Log.RetryingTransientCosmosDBError(Thread.CurrentPrincipal.TryGetCustomerId(out var customerId) ? customerId : 0, Thread.CurrentPrincipal.GetUserName(), ex.Message?.Split(';')?.FirstOrDefault());

                // Returns the value of the first attempt that succeeds.
                return await container.RunWithRetryPolicyAsync(func, ++tryNumber).ConfigureAwait(false);
            }
        }
    }
}

namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Base class for DocumentDB repositories storing any objects that extends the <see cref="Event"/> class.
    /// </summary>
    internal class CustomerDocumentDbEventRepository<TEvent> : CustomerDocumentDbRepository<TEvent> where TEvent : Event, new()
    {
        /// <summary>
        /// Upper bound on patch attempts. After this many slow or failed patches the lag is only
        /// logged and the method returns without throwing.
        /// </summary>
        const int MaxCorrectionAttempts = 5;

        // Writes slower than this are re-stamped; kept one second below the configured raw transactions safety buffer (at least 1).
        static readonly int MaxWriteLagSeconds = Math.Max(1, ScalabilitySettings.Instance.RawTransactionsSafetyBufferInSeconds - 1);
        public CustomerDocumentDbEventRepository(IDocumentDbClientFactory clientFactory, string collection) :
            base(clientFactory, collection)
        {
        }

        public override void Add(TEvent item)
        {
            // Both times get one value, so a freshly added event has CreatedOn equal to
            // LastUpdatedOn.
            item.CreatedOn = item.LastUpdatedOn = DateTimeOffset.UtcNow;

            // An environment set by the caller is kept; only a null one is filled from settings.
            if (item.CreatedByEnvironment == null)
            {
                item.CreatedByEnvironment = Settings.EnvironmentVariablesPrefix;
            }

            // Only the store call is timed, so the stamping above never counts toward the lag.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            base.Add(item);
            stopwatch.Stop();

            // A slow write gets CreatedOn/LastUpdatedOn re-stamped with the post-write time before returning.
            if (stopwatch.Elapsed.TotalSeconds > MaxWriteLagSeconds)
            {
                // Blocks until correction finishes. With CancellationToken.None every attempt
                // runs.
                CorrectCreatedOnLagAsync(item, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        public override bool Update(TEvent item, string id)
        {
            // Only LastUpdatedOn moves; CreatedOn keeps whatever the item already carries.
            item.LastUpdatedOn = DateTimeOffset.UtcNow;

            return base.Update(item, id);
        }

        public override async Task<object> CreateAsync(TEvent item, CancellationToken cancellationToken)
        {
            item.CreatedOn = item.LastUpdatedOn = DateTimeOffset.UtcNow;

            if (item.CreatedByEnvironment == null)
            {
                item.CreatedByEnvironment = Settings.EnvironmentVariablesPrefix;
            }

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var result = await base.CreateAsync(item, cancellationToken);
            stopwatch.Stop();

            // Re-stamp CreatedOn and LastUpdatedOn with the post-write time whenever the service answered slowly.
            if (stopwatch.Elapsed.TotalSeconds > MaxWriteLagSeconds)
            {
                // Passes the caller's token, so a cancellation during correction propagates
                // instead of being retried.
                await CorrectCreatedOnLagAsync(item, cancellationToken);
            }

            return result;
        }

        // Patches CreatedOn/LastUpdatedOn with a fresh time, retrying while the patch itself is slower than the allowed lag.
        private async Task CorrectCreatedOnLagAsync(TEvent item, CancellationToken cancellationToken)
        {
            // With a 10-second buffer the limit is 9 s. A 12 s write triggers up to five patches,
            // stopping at the first that takes 9 s or less.
            for (var attempt = 1; attempt <= MaxCorrectionAttempts; attempt++)
            {
                // Taken fresh on each attempt, so every retry stamps the moment its own patch
                // starts.
                var corrected = DateTimeOffset.UtcNow;

                try
                {
                    // Logged before every attempt, giving one entry per patch tried.
                    InfrastructureEventSource.Log.EventCreatedOnLag(item.CustomerId.GetValueOrDefault(), item.Id, typeof(TEvent).Name, attempt);
                    var patch = new System.Dynamic.ExpandoObject();
                    ((IDictionary<string, object>)patch)["CreatedOn"] = corrected;
                    ((IDictionary<string, object>)patch)["LastUpdatedOn"] = corrected;

                    var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                    await PatchAsync(item.Id, patch, cancellationToken);
                    stopwatch.Stop();

                    // The in-memory item follows the stored one only after a patch succeeds; a
                    // failed attempt leaves it unchanged.
                    item.CreatedOn = item.LastUpdatedOn = corrected;

                    // A patch that succeeded but was itself slow counts as lag again, so the next
                    // attempt writes a newer time.
                    if (stopwatch.Elapsed.TotalSeconds <= MaxWriteLagSeconds) return;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends correction at once. Every other error is swallowed and the
                    // next attempt starts without delay.
                    throw;
                }
                catch
                {
                    // A failed correction must not fail the write; try again.
                }
            }

            // Max retries reached without falling under the allowed lag.
            InfrastructureEventSource.Log.EventCreatedOnLagPersisted(item.CustomerId.GetValueOrDefault(), item.Id, typeof(TEvent).Name, MaxCorrectionAttempts);
        }
    }
}

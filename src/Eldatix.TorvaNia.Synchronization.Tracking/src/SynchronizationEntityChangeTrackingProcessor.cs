/*
 * Collects entity change events into an in-memory queue and periodically persists, per customer,
 * device and entity name, the newest change as a LastEntityChange row. The event handler appends
 * to a list shared under a lock, and the processing loop swaps that list out, reduces it to one
 * newest change per key, and upserts the rows with a rising Version and one common LastModified
 * stamp set slightly in the future. If saving hits a concurrency or key conflict, or finishes
 * after that stamp, the whole raw batch goes back onto the queue. Otherwise subclasses receive the
 * saved changes through OnLatestChangesSaved. Subscription starts in StartProcessingAsync and ends
 * in Dispose.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Synchronization.Tracking
{
    public abstract class SynchronizationEntityChangeTrackingProcessor<T> : IDisposable where T : DbContext
    {
        protected readonly Func<ILifetimeScope> _lifetimeScopeFactory;
        protected readonly IApplicationExceptionTracker _applicationExceptionTracker;
        /// <summary>
        /// EntityChanged picks these with SingleOrDefault, so when two configurators claim the same
        /// type it throws, the handler logs the exception and the change is dropped.
        /// </summary>
        protected readonly ISynchronizationEntityChangeTrackingConfigurator[] _configurators;

        protected readonly object _changesCacheLock = new object();
        /// <summary>
        /// The loop replaces this list wholesale, so any access to it must go through
        /// _changesCacheLock.
        /// </summary>
        protected List<LastEntityChange> _changesCache = new List<LastEntityChange>();
        private bool isDisposed;

        public SynchronizationEntityChangeTrackingProcessor(Func<ILifetimeScope> lifetimeScopeFactory, IApplicationExceptionTracker applicationExceptionTracker, params ISynchronizationEntityChangeTrackingConfigurator[] configurators)
        {
            _lifetimeScopeFactory = lifetimeScopeFactory ?? throw new ArgumentNullException(nameof(lifetimeScopeFactory));
            _applicationExceptionTracker = applicationExceptionTracker;
            _configurators = configurators;
        }

        public async Task StartProcessingAsync(CancellationToken cancellationToken)
        {
            ChangeTracking.EntityChanged += EntityChanged;
            var stopwatch = new Stopwatch();
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var stringBuilder = new StringBuilder();

                    try
                    {
                        // A cancelled token ends the delay with TaskCanceledException, which is
                        // caught below so the while condition can stop the loop.
                        await Task.Delay(TimeSpan.FromMilliseconds(ScalabilitySettings.Instance.SynchronizedEntitiesChangesProcessingDelayInMilliseconds), cancellationToken);

                        stopwatch.Restart();
                        var changes = new List<LastEntityChange>();
                        lock (_changesCacheLock)
                        {
                            // Swapping in a fresh list under the lock means the handler never
                            // appends to the batch being processed.
                            changes = Interlocked.Exchange(ref _changesCache, new List<LastEntityChange>());
                        }
                        // An empty batch leaves the builder empty, so the finally block writes no
                        // log entry.
                        if (changes.Count == 0)
                            continue;

                        // The key matches the parts of the Id, so each Id occurs once afterwards.
                        // For two changes to the same key stamped 10:00 and 10:05, only the 10:05
                        // one is kept.
                        var latestChanges = changes
                            .GroupBy(x => new { CustomerId = x.CustomerId, DeviceId = x.DeviceId, EntityName = x.EntityName })
                            .Select(x => x.OrderByDescending(y => y.EntityLastModified).First()).ToArray();

                        using (var applicationScope = _lifetimeScopeFactory())
                        using (var db = applicationScope.Resolve<T>())
                        {
                            var ids = latestChanges.Select(x => x.Id).ToArray();

                            var existingChanges = await db.Set<LastEntityChange>().Where(x => ids.Contains(x.Id)).ToDictionaryAsync(x => x.Id, cancellationToken);

                            int entityLastChangeModifiedDelay = SynchronizationSettings.Instance.EntityLastChangeModifiedDelayInMilliseconds;
                            // Integer arithmetic with d as the configured delay: d/10 + n*d/10,
                            // capped at d. With d=1000 and 3 changes this is 100+300=400 ms. From
                            // 9 changes on it is the cap, 1000 ms.
                            int estimatedStoringDelay = Math.Min(entityLastChangeModifiedDelay / 10 + latestChanges.Length * entityLastChangeModifiedDelay / 10, entityLastChangeModifiedDelay);
                            DateTimeOffset lastModified = DateTimeOffset.UtcNow.AddMilliseconds(estimatedStoringDelay);

                            stringBuilder.AppendLine();
                            stringBuilder.AppendLineWithTime($"Processing {latestChanges.Length} changes, setting last modified to {lastModified:yyyy-MM-dd HH:mm:ss.fffffff} (including {estimatedStoringDelay}ms delay)");

                            // The lambda skips changes older than the stored row by returning
                            // null. Otherwise it copies the change onto the tracked row with
                            // Version+1, or inserts it as Version 1.
                            Func<LastEntityChange, LastEntityChange> setLastModifiedOnLatestChanges = change =>
                            {
                                change.LastModified = lastModified;

                                if (existingChanges.TryGetValue(change.Id, out var existingEntityChange))
                                {
                                    if (existingEntityChange.EntityLastModified > change.EntityLastModified)
                                        return null;

                                    change.Version = existingEntityChange.Version + 1;

                                    db.Entry(existingEntityChange).CurrentValues.SetValues(change);
                                }
                                else
                                {
                                    change.Version = 1;

                                    db.Set<LastEntityChange>().Add(change);
                                }

                                return change;
                            };
                            // ToArray forces the lazy Select to run, so the Add and SetValues
                            // calls happen before SaveChangesAsync.
                            latestChanges = latestChanges.Select(setLastModifiedOnLatestChanges).Where(x => x != null).ToArray();

                            try
                            {
                                await db.SaveChangesAsync(cancellationToken);

                                stringBuilder.AppendLineWithTime($"Saved changes:");
                                foreach (var latestChange in latestChanges)
                                    stringBuilder.AppendLine($"{string.Empty,8}{latestChange}");
                            }
                            catch (Exception ex) when (ex.IsDbUpdateConcurrencyException() || ex.IsPrimaryKeyConstraintsValidationException())
                            {
                                // The full raw batch is requeued, not only the latest changes, and
                                // the next pass groups it again.
                                lock (_changesCacheLock)
                                {
                                    _changesCache.AddRange(changes);
                                }
                                stringBuilder.AppendLineWithTime($"Storing failed because of concurrency, putting entities back to queue");
                                continue;
                            }

                            // The stamp is already in the past, so saving overran the estimate.
                            if (lastModified < DateTimeOffset.UtcNow)
                            {
                                if (estimatedStoringDelay < entityLastChangeModifiedDelay)
                                {
                                    // The requeued batch is saved again on a later pass with a new
                                    // stamp and a higher Version. OnLatestChangesSaved is not
                                    // called for this pass.
                                    lock (_changesCacheLock)
                                    {
                                        _changesCache.AddRange(changes);
                                    }
                                    stringBuilder.AppendLineWithTime($"Storing took longer than expected {estimatedStoringDelay}ms, putting entities back to queue");
                                    continue;
                                }
                                else
                                    stringBuilder.AppendLineWithTime($"WARNING: Storing took longer than expected {estimatedStoringDelay}ms, but it's maximal wait time, continuing");
                            }

                            // This point is reached only after a successful save that finished
                            // before the stamp, or a save that hit the delay cap.
                            if (latestChanges.Any())
                                await OnLatestChangesSaved(latestChanges, lastModified, stringBuilder).ConfigureAwait(false);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        stringBuilder.AppendLineWithTime($"Change tracking cancelled");
                    }
                    catch (Exception ex)
                    {
                        // Here the swapped batch is not put back on the queue.
                        _applicationExceptionTracker?.TrackException(ex);
                        stringBuilder.AppendLineWithTime($"WARNING: Change tracking failed: {ex}");
                    }
                    finally
                    {
                        // Elapsed covers the time from the Restart after the delay through the end
                        // of this pass.
                        if (stringBuilder.Length > 0)
                            TorvaNiaEventSource.Log.SynchronizationChangeTrackingFinished($"{stringBuilder}", stopwatch.Elapsed.ToString());
                    }

                }
                catch (Exception ex)
                {
                    // Anything that escapes the inner handlers, such as a logging failure, is
                    // recorded here and the loop goes on.
                    _applicationExceptionTracker?.TrackException(ex);
                    TorvaNiaEventSource.Log.SynchronizationChangeTrackingRunFailed(ex.ToString());
                }
            }
        }

        /// <summary>
        /// The isDisposed flag makes repeated calls do nothing. The event is unsubscribed only on
        /// the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    ChangeTracking.EntityChanged -= EntityChanged;
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// This runs in the code that raises the event, so it does all its work at once and returns
        /// a completed task.
        /// </summary>
        private Task EntityChanged(object x, EntityChangedEventArgs e)
        {
            try
            {
                var configurator = _configurators?.SingleOrDefault(y => y.ShouldTrack(_lifetimeScopeFactory, e.EntityType));
                if (configurator == null)
                    return Task.CompletedTask;

                // The customer id comes from the principal of the thread that raised the event,
                // not from the processing loop.
                var customerId = Thread.CurrentPrincipal.GetCustomerId();
                var entityLastModified = DateTimeOffset.UtcNow;
                // The timestamp comes from NewState, falling back to InitialState. Within a state,
                // LastModified is preferred over CreatedOn, and if neither is set the current UTC
                // time is used.
                if (e.NewState != null)
                    entityLastModified = e.NewState.GetValueByPathOrDefault<DateTime?>("LastModified") ?? e.NewState.GetValueByPathOrDefault<DateTime?>("CreatedOn") ?? DateTime.UtcNow;
                else if (e.InitialState != null)
                    entityLastModified = e.InitialState.GetValueByPathOrDefault<DateTime?>("LastModified") ?? e.InitialState.GetValueByPathOrDefault<DateTime?>("CreatedOn") ?? DateTime.UtcNow;

                // A null result counts as no devices, and duplicate device ids yield one record
                // each.
                var deviceIds = configurator.GetDeviceIds(_lifetimeScopeFactory, e.EntityType, e.InitialState, e.NewState)?.Distinct().ToArray() ?? Array.Empty<string>();
                foreach (var deviceId in deviceIds)
                {
                    var entityName = configurator.GetEntityName(e.EntityType);
                    // For customer 42, device "d1" and entity "Order@Sales" this is
                    // "42/d1:Order@Sales". A null device id interpolates as empty.
                    var changeTrackingId = $"{customerId}/{deviceId}:{entityName}";

                    var change = new LastEntityChange
                    {
                        Id = changeTrackingId,
                        CustomerId = customerId,
                        DeviceId = deviceId,
                        EntityName = entityName,
                        EntityLastModified = entityLastModified
                    };

                    lock (_changesCacheLock)
                    {
                        _changesCache.Add(change);
                    }
                }
            }
            catch (Exception ex)
            {
                /* Catching all the exceptions - it's important not to fail synchronously the call of SaveChanges which is causing the event. All the failures in here must be logged and ignored. */
                TorvaNiaEventSource.Log.SynchronizationChangeTrackingRunFailed(ex.ToString());
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The argument named now receives the shared LastModified stamp written to the rows, which
        /// may lie slightly ahead of the current time.
        /// </summary>
        protected abstract Task OnLatestChangesSaved(IReadOnlyCollection<LastEntityChange> latestChanges, DateTimeOffset now, StringBuilder resultBuilder);

        public void Dispose()
        {
            // SuppressFinalize pairs with the dispose pattern above.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Records entity changes for auditing by subscribing to ChangeTracking.EntityChanged, which is
 * done only when a database and collection are configured. The handler keeps configured entity
 * types whose non-marginal values changed and adds an entry to an in-memory queue.
 * StartConsumingAsync must run for anything to be written: it drains that queue and stores each
 * entry through a lazily created write-only client. A failed write goes back to the queue, keyed
 * by entry Id in a retry counter, and after too many failures it is logged and reported to
 * Application Insights. Dispose detaches the handler.
 */
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Infrastructure.Storage.Table;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Domain.Services.Tracking
{
    public sealed class ChangeTrackingProcessor : IChangeTrackingProcessor, IDisposable
    {
        private const string WebSiteHostNameEnvironmentVariableName = "WEBSITE_DEPLOYMENT_ID";
        private readonly Lazy<INonSqlWriteOnlyClient> _nonSqlWriteOnlyClientLazy;
        /// <summary>
        /// Counters above this value drop the entry: failures 1 to 3 re-queue it and the fourth
        /// drops it, so an entry is written at most four times.
        /// </summary>
        private const int MaxRetryAttempts = 3;
        /// <summary>
        /// The client is created on first use, which is the consumer's first write.
        /// </summary>
        private INonSqlWriteOnlyClient NonSqlWriteOnlyClient => _nonSqlWriteOnlyClientLazy.Value;

        #region Constructors

        public static IChangeTrackingProcessor Create()
        {
            return new ChangeTrackingProcessor(new NonSqlClientFactory());
        }

        #endregion

        /// <summary>
        /// Stays "N/A" when tracking is disabled or the name lookup throws; it only tags log
        /// events.
        /// </summary>
        private readonly string ModuleName = "N/A";
        /// <summary>
        /// Unbounded FIFO queue shared by the event handler and the consumer loop; adding is never
        /// completed, so the consuming loop waits for entries instead of ending.
        /// </summary>
        private readonly BlockingCollection<ChangeTrackingEntry> _queue = new BlockingCollection<ChangeTrackingEntry>(new ConcurrentQueue<ChangeTrackingEntry>());
        /// <summary>
        /// Failure count per entry Id; the entry is removed once the write succeeds or the entry is
        /// dropped, so only entries still being retried stay here.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _retryCounters = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Property names ignored during comparison, computed once per entity type.
        /// </summary>
        private readonly ConcurrentDictionary<Type, HashSet<string>> _marginalChangePropertiesCache = new ConcurrentDictionary<Type, HashSet<string>>();

        #region Constructors

        private ChangeTrackingProcessor(INonSqlClientFactory nonSqlClientFactory)
        {
            // Returning here skips the subscription and leaves the lazy client unset.
            if (string.IsNullOrEmpty(ChangeTrackingSettings.Instance.Database) ||
                string.IsNullOrEmpty(ChangeTrackingSettings.Instance.Collection))
            {
                InfrastructureEventSource.Log.ChangeTrackingDisabled(ModuleName);
                return;
            }

            try
            {
                // Falls back from the process variable to the machine variable, then to the name
                // of the folder holding the executing assembly.
                ModuleName = Environment.GetEnvironmentVariable(WebSiteHostNameEnvironmentVariableName,
                                 EnvironmentVariableTarget.Process) ??
                             Environment.GetEnvironmentVariable(WebSiteHostNameEnvironmentVariableName,
                                 EnvironmentVariableTarget.Machine) ?? new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()?.Location)).Name;
            }
            catch
            {
                // ignore
            }

            _nonSqlWriteOnlyClientLazy =
                new Lazy<INonSqlWriteOnlyClient>(() =>
                    nonSqlClientFactory.CreateWriteOnlyClient(
                        ChangeTrackingSettings.Instance.Database, ChangeTrackingSettings.Instance.Collection));
            ChangeTracking.EntityChanged += EntityChanged;
        }

        #endregion

        #region Consume changes

        private Task EntityChanged(object sender, EntityChangedEventArgs e)
        {
            var entityType = e.EntityType.Name;
            var changedBy = e.UserName;
            var timeStamp = e.TimeStamp;
            var initialState = e.InitialState;
            // A delete stores no new state, so its entry carries only the initial state.
            var newState = e.Method != "Delete" ? e.NewState : null;
            var correlationId = e.CorrelationId;

            // The match uses the short type name, and a null entity list disables tracking for
            // every type.
            if (ChangeTrackingSettings.Instance.Entities?.Contains(entityType) != true)
            {
                // Not tracked entity type;
                return Task.CompletedTask;
            }

            // The initial state is passed as currentValues and the new state as originalValues.
            if (!ShouldTrackChange(e.EntityType, initialState, newState))
            {
                return Task.CompletedTask;
            }

            // CosmosId and Id get two separate GUIDs; Id reads, for example, "Delete_Order_"
            // followed by a GUID. The customer comes from the principal of the thread raising the
            // event.
            var changeTrackingEntry = new ChangeTrackingEntry
            {
                CosmosId = Guid.NewGuid().ToString(),
                Id = $"{e.Method}_{entityType}_{Guid.NewGuid()}",
                CorrelationId = correlationId,
                CustomerId = System.Threading.Thread.CurrentPrincipal.GetCustomerId(),
                EntityId = e.EntityId,
                EntityType = entityType,
                ChangedBy = changedBy,
                TimeStamp = timeStamp,
                Operation = e.Method,
                InitialState = initialState,
                NewState = newState
            };

            _queue.Add(changeTrackingEntry);

            return Task.CompletedTask;
        }

        private bool ShouldTrackChange(Type entityType, IDictionary<string, object> currentValues, IDictionary<string, object> originalValues)
        {
            // widening to whole document changes if either are null
            if (currentValues == null && originalValues == null)
                return false;
            // When only the first side is null the sides are swapped, so a create or delete
            // compares the present state against null and counts as a change if it has any
            // non-marginal key.
            if (currentValues == null)
                (currentValues, originalValues) = (originalValues, currentValues);


            // The three fixed audit fields plus any property marked ChangeTrackingIgnore;
            // recursion passes the same type, so these names are also skipped inside nested
            // dictionaries.
            var marginalChangeProperties = _marginalChangePropertiesCache.GetOrAdd(entityType, _ =>
            {
                var result = new HashSet<string> { "Version", "ModifiedBy", "LastModified" };
                var propertyAttributes = entityType.GetProperties();
                foreach (var propertyAttribute in propertyAttributes)
                {
                    var customAttribute = propertyAttribute.GetCustomAttribute<ChangeTrackingIgnoreAttribute>();
                    if (customAttribute is not null)
                        result.Add(propertyAttribute.Name);
                }

                return result;
            });


            // If only marginal keys are present, the result is false.
            var keysToLookFor = currentValues
                ?.Keys
                .Where(x => !marginalChangeProperties.Contains(x))
                .ToArray();
            if (keysToLookFor != null && keysToLookFor.Any())
            {
                // Counts include marginal keys: {Name, Version} against {Name} differ in count and
                // return true even though only Version differs.
                if (originalValues == null || currentValues.Count() != originalValues.Count())
                {
                    return true;
                }

                foreach (var key in keysToLookFor)
                {
                    if (!originalValues.ContainsKey(key))
                    {
                        return true;
                    }

                    // Assuming nested object
                    if (currentValues[key] is IDictionary<string, object> currentNestedValues)
                    {
                        if (ShouldTrackChange(entityType, currentNestedValues, originalValues[key] as IDictionary<string, object>))
                        {
                            return true;
                        }
                        continue;
                    }

                    if (!ValueEquals(currentValues[key], originalValues[key]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Lists are compared as sets, ignoring order and duplicates, so [1,2,2] equals [2,1];
        /// other values use Equals, which for arrays means reference equality.
        /// </summary>
        private static bool ValueEquals(object left, object right)
        {
            if (left == null && right == null)
                return true;
            if (left is List<object> leftList)
            {
                if (right is not List<object> rightList)
                    return false;
                else
                    return new HashSet<object>(leftList).SetEquals(rightList);
            }
            if (left == null) // if right == null then left.Equals(right) will be false anyway
                return false;

            return left.Equals(right);
        }

        #endregion

        /// <summary>
        /// Each call starts another consumer on the same queue. The dedicated LongRunning thread
        /// runs only up to the first await, and Unwrap makes the returned task follow the loop
        /// itself.
        /// </summary>
        public Task StartConsumingAsync()
        {
            return Task.Factory.StartNew(async () =>
            {
                InfrastructureEventSource.Log.ChangeTrackingStarted(ModuleName);

                long processingCounter = 0;

                foreach (var entry in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        // The counter includes retried entries, so this status log fires on every
                        // tenth attempt.
                        if (++processingCounter % 10 == 0)
                        {
                            InfrastructureEventSource.Log.ChangeTrackingEntrySavingStatus(ModuleName, processingCounter, _queue.Count);
                        }

                        // Document DB clients upsert and other clients insert; a false or null
                        // result is only logged, and that entry is not retried.
                        var result = await ((NonSqlWriteOnlyClient as IDocumentDbClient)?.UpsertAsync(entry) ?? NonSqlWriteOnlyClient.InsertAsync(entry)).ConfigureAwait(false);
                        if (result is not true)
                        {
                            InfrastructureEventSource.Log.ChangeTrackingEntrySavingFailed(ModuleName, JsonConvert.SerializeObject(entry), "NonSqlWriteOnlyClient.Insert(changeTrackingEntry) != true");
                        }
                        else
                        {
                            // Remove from _retryCounters
                            _retryCounters.TryRemove(entry.Id, out _);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Matches "RequestTimeoutException" or "Request timed out" in messages or
                        // type names, either on the exception or on the first inner exception of a
                        // flattened AggregateException; this only chooses which log event is
                        // written.
                        bool isTimeoutException = ex.Message?.Contains("RequestTimeoutException") == true || ex.Message?.Contains("Request timed out") == true || (ex is AggregateException ae && ae.Flatten().InnerException?.Message?.Contains("RequestTimeoutException") == true) || (ex is AggregateException ae2 && ae2.Flatten().InnerException?.Message?.Contains("Request timed out") == true) || ex.GetType().Name?.Contains("RequestTimeoutException") == true || ex is AggregateException ae3 && ae3.Flatten().InnerException?.GetType()?.Name.Contains("RequestTimeoutException") == true;
                        var retryCounter = _retryCounters.AddOrUpdate(entry.Id, 1, (_, n) => n + 1);
                        if (retryCounter <= MaxRetryAttempts)
                        {
                            // Retry
                            if (isTimeoutException)
                            {
                                InfrastructureEventSource.Log.ChangeTrackingEntrySavingTimeouted(ModuleName, JsonConvert.SerializeObject(entry), ex.Message + Environment.NewLine + ex?.InnerException?.Message);
                            }
                            else
                            {
                                InfrastructureEventSource.Log.ChangeTrackingEntrySavingFailed(ModuleName, JsonConvert.SerializeObject(entry), ex.ToString());
                            }

                            // Put the item back to the queue, processors will pick it up when its turn comes
                            _queue.Add(entry);
                        }
                        else
                        {
                            // This is the end, our only friend... let it sink into us.
                            _retryCounters.TryRemove(entry.Id, out _);
                            InfrastructureEventSource.Log.ChangeTrackingEntryDropped(ModuleName,
                                JsonConvert.SerializeObject(entry), retryCounter, ex.ToString());

                            // The dropped entry's customer, entity type and operation become
                            // telemetry properties on the exception.
                            TrackDroppedEntryToAppInsights(entry, ex);
                        }
                    }
                }
            }, TaskCreationOptions.LongRunning).Unwrap();
        }

        private void TrackDroppedEntryToAppInsights(ChangeTrackingEntry entry, Exception exception)
        {
            ApplicationInsightsTelemetry.TrackException(exception, new Dictionary<string, string>
            {
                ["x-selvovel-customer_id"] = entry.CustomerId.ToString(),
                ["x-selvovel-entity_type"] = entry.EntityType,
                ["x-selvovel-operation-type"] = entry.Operation
            });
        }

        /// <summary>
        /// Only detaches the handler; entries already queued remain for the consumer loop.
        /// </summary>
        public void Dispose()
        {
            ChangeTracking.EntityChanged -= EntityChanged;
        }
    }
}

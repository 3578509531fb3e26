/*
 * Runs one change-synchronization pass for a single device as a workflow task. It checks the
 * device against its stored synchronization row and a verification service, works out which entity
 * names need syncing, then pushes events and domain changes to the synchronization API through one
 * shared HttpClient and records the admin-portal sync time. DoWorkAsync drives the pass and calls
 * GetAndValidateDeviceAsync, may call ScheduleStandardSynchronization, and then calls
 * PostEventsAsync, PostDomainAsync and PatchDeviceInformationAsync. Every HTTP call goes through
 * SendAuthorizedAsync. The _resultBuilder log and the _shouldReschedule flag are shared:
 * DoWorkAsync sets the flag and DoCleanUpAsync reads it to enqueue another run.
 */
using Autofac;
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Application.Workflows.Extensions;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Stock.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Synchronization.Contracts.Requests;
using Eldatix.TorvaNia.Synchronization.Contracts.Responses;
using Eldatix.TorvaNia.Synchronization.Dynamic;
using Eldatix.TorvaNia.Synchronization.DailyUse.Tracking;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Workflows.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed partial class SynchronizeChangesTask : AsyncWorkflowTask
    {
        /// <summary>
        /// Thrown when device verification fails, or when the API answers 400 with a readable
        /// Message. It is private, so code outside this class can catch it only as a plain
        /// Exception.
        /// </summary>
        private sealed class DeviceVerificationFailedException : Exception
        {
            public DeviceVerificationFailedException(string message)
                : base(message)
            {
            }
        }

        public override string Name => RunnableTasks.SynchronizeChanges.ToString();

        /// <summary>
        /// Collects the timestamped progress log. DoWorkAsync returns it as the result message when
        /// a full pass succeeds. It starts with a newline so the first entry begins on its own
        /// line.
        /// </summary>
        private readonly StringBuilder _resultBuilder = new StringBuilder(Environment.NewLine);
        private readonly Func<ILifetimeScope> _lifetimeScopeProvider;
        private readonly int _customerId;
        private readonly DateTimeOffset _now;
        private readonly IDeviceVerificationService _deviceVerificationService;
        private string _deviceId;
        private bool _shouldReschedule;

        /// <summary>
        /// Created once per process and shared by every task instance, so the base address is read
        /// from settings only on first use. It uses Synchronization.BaseUri when that is non-blank
        /// and falls back to AdministrationBaseUri otherwise. If both are empty, new Uri throws.
        /// Lazy then rethrows that same exception on every later access.
        /// </summary>
        private static readonly Lazy<HttpClient> _httpClientLazy = new Lazy<HttpClient>(() =>
        {
            HttpClient httpClient = HttpClientProxyFactory.Create();
            httpClient.BaseAddress = new Uri((string.IsNullOrWhiteSpace(ConnectivitySettings.Instance.Synchronization?.BaseUri)
                ? ConnectivitySettings.Instance.AdministrationBaseUri
                : ConnectivitySettings.Instance.Synchronization.BaseUri) ?? string.Empty);
            return httpClient;
        });

        private static HttpClient HttpClient => _httpClientLazy.Value;

        /// <summary>
        /// Customer ID, device ID and the clock are all captured here, at construction, and not
        /// when the task runs. All age checks and the final elapsed time are measured against this
        /// _now.
        /// </summary>
        public SynchronizeChangesTask(
            Guid id,
            string userName,
            string parameter,
            IDateTimeService dateTimeService,
            IDeviceVerificationService deviceVerificationService,
            Func<ILifetimeScope> lifetimeScopeProvider)
            : base(id, userName, parameter, null)
        {
            _lifetimeScopeProvider = lifetimeScopeProvider;

            // Read from the principal on the constructing thread. DoCleanUpAsync reuses it when it
            // reschedules, so a reschedule keeps the same customer.
            _customerId = Thread.CurrentPrincipal.GetCustomerId();
            _deviceId = parameter;
            _deviceVerificationService = deviceVerificationService;

            _now = dateTimeService.GetUtcNow();
        }

        protected override async Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken)
        {
            // Item1 is true only if the synchronization row exists and the device verified. The
            // inner tuple holds the changes list from the verifier, the synchronization type,
            // ChangesLastSynchronizedOn, ChangesSynchronizingOn and ChangesLastSynchronizingOn
            // from the row, and finally the verifier's third value.
            ValueTuple<bool, ValueTuple<string, SynchronizationType, DateTimeOffset?, DateTimeOffset?, DateTimeOffset?, string>> deviceVerificationResult;
            using (ILifetimeScope scope = _lifetimeScopeProvider())
            using (IDailyUseSynchronizationDbContext dbContext = scope.Resolve<IDailyUseSynchronizationDbContext>())
            {
                deviceVerificationResult = await GetAndValidateDeviceAsync(dbContext, cancellationToken).ConfigureAwait(false);
                if (!deviceVerificationResult.Item1)
                {
                    throw new DeviceVerificationFailedException(deviceVerificationResult.Item2.Item6);
                }

                string changes = deviceVerificationResult.Item2.Item1;
                string lastSynchronizedVersion = deviceVerificationResult.Item2.Item6;
                // Falls back from last-synchronized to last-synchronizing to MinValue. With both
                // null, the age computed later is enormous, so the pass always reschedules.
                DateTimeOffset lastChangesSynchronizedOn = deviceVerificationResult.Item2.Item3 ?? deviceVerificationResult.Item2.Item5 ?? DateTimeOffset.MinValue;
                // Compares the stored enum name with the request parameter as ordinal text. On a
                // mismatch the pass ends successfully without syncing, and the flag makes
                // DoCleanUpAsync enqueue a fresh run.
                if (deviceVerificationResult.Item2.Item2.ToString() != Request.Parameters[PropertyName.SynchronizationType])
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    _shouldReschedule = true;
                    return WorkflowTaskResult.Successful("Rescheduling synchronization task as synchronization type does not match");
                }

                // Runs only after the type check, so a type mismatch returns before the task's
                // device is compared with the principal's device.
                if (_deviceId != Thread.CurrentPrincipal.GetDeviceId())
                {
                    throw new InvalidOperationException("Attempt to update data of another device");
                }

                // A null or empty list gives no names. Empty segments such as "A,,B" are dropped.
                string[] actualChanges = string.IsNullOrEmpty(changes) ? Array.Empty<string>() : changes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Materialized once because it is scanned by several queries below.
                var modifiedAndLastModifiedTimestamps = dbContext.GetModifiedAndLastModifiedTimestamps().ToArray();

                // The stored list is used as-is only when every name has a timestamp row.
                // Otherwise the pass widens to every non-event entity name plus PadOffResult. An
                // empty list passes All vacuously and stays empty. Configured excluded entities
                // are then removed.
                string[] allChanges =
                    (actualChanges.All(x => modifiedAndLastModifiedTimestamps.Any(m => m.EntityName == x)) ? actualChanges : LookupEx.LookupHelper.GetEntityNamesExceptEvents().Concat(new[] { "PadOffResult" }))
                    .Where(x => !ConfigurationSettings.Instance.SynchronizationSettings.ExcludedEntities.Contains(x))
                    .ToArray();

                // Keeps only entities whose LastModified and EntityLastModified are both at or
                // before ChangesSynchronizingOn. If ChangesSynchronizingOn is null, the lifted
                // comparisons are false and nothing is kept here.
                string[] defaultChanges =
                    modifiedAndLastModifiedTimestamps
                    .Where(x =>
                        allChanges.Contains(x.EntityName) && x.LastModified <= deviceVerificationResult.Item2.Item4 &&
                        x.EntityLastModified <= deviceVerificationResult.Item2.Item4)
                    .OrderBy(x => x.EntityLastModified)
                    .Select(x => x.EntityName)
                    .ToArray();

                // Names with no timestamp row at all are always included. The set is
                // case-insensitive, so "Device" and "device" collapse into one name.
                HashSet<string> changesSet = defaultChanges
                    .Concat(allChanges.Except(modifiedAndLastModifiedTimestamps.Select(x => x.EntityName)))
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                changesSet.RemoveWhere(x => x == DailyUseStaticDataType.Reasons.ToString());

                // When this check returns false, ConsumedQuantityRestrictions is dropped from the
                // set.
                bool isTargetDeviceVersionBelowMinSupportedVersion = VersionSettings.Instance.IsMinSupportedVersion(Request.Parameters[PropertyName.ApplicationVersion]);
                if (!isTargetDeviceVersionBelowMinSupportedVersion)
                {
                    changesSet.Remove(EntityType.ConsumedQuantityRestrictions.ToString());
                }

                // For example, last synced at 10:00:00 with _now at 10:00:30 gives 30 > 25, so the
                // pass reschedules. At 10:00:20 it would schedule a standard synchronization
                // instead.
                bool shouldReschedule = (_now - lastChangesSynchronizedOn).TotalSeconds > 25;

                // With nothing to sync, the pass still enqueues a NoChanges result email and then
                // ends, either by rescheduling itself or by scheduling a standard synchronization.
                if (changesSet.Count == 0)
                {
                    CommandHelper.Enqueue(lifetimeScope => lifetimeScope.Resolve<SendSynchronizationSuccessEmailCommand>(new TypedParameter(typeof(SynchronizationResult[]), new[] { new SynchronizationResult(_deviceId, SynchronizationResultType.NoChanges) })));

                    if (shouldReschedule)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        _shouldReschedule = true;
                        return WorkflowTaskResult.Successful("Rescheduling synchronization task");
                    }
                    else
                    {
                        ScheduleStandardSynchronization();

                        _shouldReschedule = false;
                        return WorkflowTaskResult.Successful("Standard synchronization scheduled");
                    }
                }

                // The same decision is made before the sync steps. If a later step throws,
                // _shouldReschedule keeps the value set here for DoCleanUpAsync.
                if (shouldReschedule)
                {
                    _shouldReschedule = true;
                }
                else
                {
                    ScheduleStandardSynchronization();

                    _shouldReschedule = false;
                }

                // A working copy, so the Event and DeviceInformation names added below do not
                // alter changesSet.
                ISet<string> filteredChanges = changesSet.ToHashSet(StringComparer.OrdinalIgnoreCase);

                // Event is added when some version pair satisfies v <= s, every entity's
                // EntityLastModified is at or before s, and no LastModified equals s exactly.
                // Adding it repeatedly is harmless because the target is a set.
                foreach (DateTimeOffset version in dbContext.GetVersions(filteredChanges))
                {
                    foreach (DateTimeOffset synchronizationVersion in dbContext.GetVersions(filteredChanges))
                    {
                        if (version <= synchronizationVersion &&
                            (modifiedAndLastModifiedTimestamps.All(x => x.EntityLastModified <= synchronizationVersion.UtcDateTime) &&
                             !modifiedAndLastModifiedTimestamps.Any(x => x.LastModified == synchronizationVersion.UtcDateTime)))
                        {
                            filteredChanges.Add(EntityType.Event.ToString());
                        }
                    }
                }

                // Read before any posting, so the device list reflects the database state at this
                // point.
                IReadOnlyCollection<Device> uniqueDevices = dbContext.GetUniqueDevicesAffectedByTransactions();

                // DeviceInformation is always sent, even when no other change qualified.
                filteredChanges.Add(EntityType.DeviceInformation.ToString());

                // The joined string is only used for the log line.
                string jointChanges = string.Join(",", filteredChanges);

                _resultBuilder.AppendLineWithTime($"All changes to sync for synchronization version '{lastSynchronizedVersion}': {jointChanges}.");

                Stopwatch stopwatch = Stopwatch.StartNew();
                (Device device, DateTimeOffset? deviceLastModified, bool deviceRemoved) = await GetDomainAsync(lastSynchronizedVersion, lastChangesSynchronizedOn, _now, cancellationToken).ConfigureAwait(false);
                _resultBuilder.AppendLineWithTime($"Called domain in {stopwatch.Elapsed}.");

                // Events are posted before domain changes. PostEventsAsync does nothing unless
                // some name contains "Event".
                await PostEventsAsync(lastSynchronizedVersion, filteredChanges, lastChangesSynchronizedOn, _now, cancellationToken).ConfigureAwait(false);

                // The current device from GetDomainAsync joins the affected devices, and null
                // entries are dropped.
                uniqueDevices = uniqueDevices.Concat(new[] { device }).Where(x => x != null).ToArray();

                // One domain post is made per device in this list, each sending the same change
                // set.
                foreach (Device uniqueDevice in uniqueDevices)
                {
                    await PostDomainAsync(lastSynchronizedVersion, filteredChanges, lastChangesSynchronizedOn, _now, cancellationToken).ConfigureAwait(false);
                }

                // Only when the domain call returned a last-modified time is the local
                // DeviceInformation row created or updated and then pushed to the admin portal.
                if (deviceLastModified.HasValue)
                {
                    DeviceInformation deviceInformation = dbContext.DeviceInformations.FirstOrDefault(x => x.DeviceId == _deviceId);
                    if (deviceInformation is null)
                    {
                        deviceInformation = new DeviceInformation { DeviceId = _deviceId };
                        dbContext.DeviceInformations.Add(deviceInformation);
                    }

                    // Ignore OutOfSyncException in order to persist device data on AP
                    deviceInformation.ApChangesLastSynchronizedOn = deviceLastModified.Value;
                    dbContext.SaveChanges(shouldValidateRowVersions: false);

                    await PatchDeviceInformationAsync(deviceInformation, cancellationToken).ConfigureAwait(false);
                }

                // Measured from _now, set in the constructor, not from the start of DoWorkAsync.
                _resultBuilder.AppendLineWithTime($"Synchronization completed in {DateTimeOffset.UtcNow - _now}.");

                _shouldReschedule = false;
                return WorkflowTaskResult.Successful(_resultBuilder.ToString());
            }
        }

        /// <summary>
        /// Runs the reschedule requested by DoWorkAsync, starting at the current UTC time with the
        /// customer and device captured at construction.
        /// </summary>
        protected override async Task DoCleanUpAsync(CancellationToken cancellationToken)
        {
            if (_shouldReschedule)
            {
                await SynchronizeChangesTaskHelper.ScheduleAsync(_customerId, _deviceId, DateTimeOffset.UtcNow, _lifetimeScopeProvider).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the device's synchronization row for this customer, then asks the verification
        /// service about a JSON DeviceHeader. The header carries the device ID, application
        /// version, stored last version (null when no row), current UTC ticks and MAC address. A
        /// missing ApplicationVersion parameter throws before any verification call.
        /// ChannelTerminatedException is rethrown as InvalidOperationException carrying only its
        /// message. The result is true only when the row exists and the device verified. The
        /// changes list and the last version come from the verifier, and the other fields come from
        /// the row, or are defaults when no row exists.
        /// </summary>
        private async Task<ValueTuple<bool, ValueTuple<string, SynchronizationType, DateTimeOffset?, DateTimeOffset?, DateTimeOffset?, string>>> GetAndValidateDeviceAsync(IDailyUseSynchronizationDbContext dbContext, CancellationToken cancellationToken)
        {
            ValueTuple<bool, ValueTuple<string, SynchronizationType, DateTimeOffset?, DateTimeOffset?, DateTimeOffset?, string>> result = dbContext.DeviceSynchronizations
                .Where(x => x.Id == _deviceId && x.CustomerId == _customerId)
                .Select(x => new ValueTuple<string, SynchronizationType, DateTimeOffset?, DateTimeOffset?, DateTimeOffset?, string>(x.Changes, x.SynchronizationType, x.ChangesLastSynchronizedOn, x.ChangesSynchronizingOn, x.ChangesLastSynchronizingOn, x.LastSynchronizedVersion))
                .MapToItemOrDefault<ValueTuple<string, SynchronizationType, DateTimeOffset?, DateTimeOffset?, DateTimeOffset?, string>>()
                .ToTuple(x => x.ChangesSynchronizingOn, x => x.ChangesLastSynchronizingOn);

            string applicationVersion = Request.Parameters[PropertyName.ApplicationVersion];
            if (applicationVersion is null)
            {
                throw new InvalidOperationException("No application version provided.");
            }

            string lastSynchronizedVersion = result.Item1 ? result.Item2.Item6 : null;
            DeviceHeader deviceHeader = new DeviceHeader(_deviceId, applicationVersion, lastSynchronizedVersion, Domain.Services.DateTimeHelper.UtcNow.ToTicks(), Networking.GetMacAddress());
            string deviceHeaderAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(deviceHeader);

            ValueTuple<bool, string, string> isDeviceVerified;
            try
            {
                isDeviceVerified = await _deviceVerificationService.VerifyDeviceAsync(deviceHeaderAsJson, $"Device verification failed for device '{_deviceId}'", true, cancellationToken).ConfigureAwait(false);
            }
            catch (ChannelTerminatedException exception)
            {
                throw new InvalidOperationException(exception.Message);
            }

            return new ValueTuple<bool, ValueTuple<string, SynchronizationType, DateTimeOffset?, DateTimeOffset?, DateTimeOffset?, string>>(result.Item1 && isDeviceVerified.Item1, (isDeviceVerified.Item2, result.Item2.Item2, result.Item2.Item3, result.Item2.Item4, result.Item2.Item5, isDeviceVerified.Item3));
        }

        /// <summary>
        /// Adds a synchronize task starting now. A primary-key violation means a task already
        /// exists for this customer and device, so that task is reset to the new start instead. Any
        /// other failure, including one from the reset, is logged and swallowed so the pass
        /// continues. Each attempt resolves services from its own lifetime scope.
        /// </summary>
        private void ScheduleStandardSynchronization()
        {
            try
            {
                DateTimeOffset synchronizationStart = DateTimeOffset.UtcNow;
                try
                {
                    using (ILifetimeScope childLifetimeScope = _lifetimeScopeProvider())
                    {
                        Guid synchronizeTaskId = childLifetimeScope.Resolve<ITasksService>().AddSynchronizeTask(_customerId, _deviceId, null, synchronizationStart);
                        _resultBuilder.AppendLineWithTime($"Standard synchronization {synchronizeTaskId} scheduled to {synchronizationStart:yyyy-MM-dd HH:mm:ss.fffffff}");
                    }
                }
                catch (Exception exception) when (exception.IsPrimaryKeyConstraintsValidationException())
                {
                    using (ILifetimeScope childLifetimeScope = _lifetimeScopeProvider())
                    {
                        Guid resetSynchronizeTaskId = childLifetimeScope.Resolve<ITasksService>().ResetSynchronizeTask(_customerId, _deviceId, null, synchronizingOn: synchronizationStart);
                        _resultBuilder.AppendLineWithTime($"Standard synchronization {resetSynchronizeTaskId} rescheduled to {synchronizationStart:yyyy-MM-dd HH:mm:ss.fffffff}");
                    }
                }
            }
            catch (Exception exception)
            {
                _resultBuilder.AppendLineWithTime($"Failed to schedule standard synchronization: {exception}");
            }
        }

        /// <summary>
        /// Posts the change names as a JSON array to synchronization/domain. A non-success response
        /// throws through EnsureSuccessStatusCodeAsync, with its mapped exception types.
        /// </summary>
        private async Task PostDomainAsync(string lastSynchornizedVersion, ISet<string> changes, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken cancellationToken)
        {
            string json = JsonConvert.SerializeObject(changes);

            using (HttpContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            using (HttpResponseMessage httpResponseMessage = await PostAuthorizedAsync("synchronization/domain", content, lastSynchornizedVersion, cancellationToken).ConfigureAwait(false))
            {
                await EnsureSuccessStatusCodeAsync(httpResponseMessage, cancellationToken).ConfigureAwait(false);
                httpResponseMessage.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Sorting by IsDeleted puts a non-deleted row (false) ahead of a deleted one with the same
        /// ID. A deleted device triggers a device-deleted notification and is still returned. If
        /// there is no match, the result is null.
        /// </summary>
        private Device GetCurrentDevice()
        {
            using (ILifetimeScope scope = _lifetimeScopeProvider())
            using (IDailyUseSynchronizationDbContext dbContext = scope.Resolve<IDailyUseSynchronizationDbContext>())
            {
                Device currentDevice = dbContext.Set<Device>()
                    .OrderBy(x => x.IsDeleted)
                    .FirstOrDefault(device => device.Id == _deviceId && device.CustomerId == _customerId);

                if (currentDevice?.IsDeleted ?? false)
                {
                    scope.Resolve<IDailyUseNotificationClientProvider>().Get().NotifyDeviceDeleted(_deviceId, _customerId);
                }

                return currentDevice;
            }
        }

        /// <summary>
        /// Does nothing for a null or empty collection. Otherwise each command factory gets a fresh
        /// lifetime scope, and the command runs with CancellationToken.None, so the task's token
        /// cannot stop it. A failing command is logged by type name and rethrown, which skips the
        /// remaining commands.
        /// </summary>
        private void Execute<TEntity>(IReadOnlyCollection<TEntity> entities, params Func<ILifetimeScope, SuccessorHandlerCommand>[] commandFuncs)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            _resultBuilder.AppendLineWithTime($"Found {entities.Count} {typeof(TEntity).Name}(s) to synchronize");

            foreach (Func<ILifetimeScope, SuccessorHandlerCommand> commandFunc in commandFuncs)
            {
                using (ILifetimeScope scope = _lifetimeScopeProvider())
                {
                    SuccessorHandlerCommand command = commandFunc(scope);
                    try
                    {
                        command.Execute(CancellationToken.None);
                    }
                    catch
                    {
                        _resultBuilder.AppendLineWithTime($"Command {command.GetType().Name} failed.");
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Only names containing "Event" (case-sensitive) select event types. Events are loaded for
        /// this customer with CreatedOn strictly after fromTime. The count limit is checked before
        /// anything is sent, so an oversized batch throws without a request. The log groups events
        /// by type, for example "Event(3)".
        /// </summary>
        private async Task PostEventsAsync(string lastSynchronizedVersion, ISet<string> changes, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken cancellationToken)
        {
            string[] eventTypes = changes.Where(x => x.Contains("Event")).ToArray();
            if (!eventTypes.Any())
            {
                return;
            }

            using (ILifetimeScope scope = _lifetimeScopeProvider())
            using (IDailyUseSynchronizationDbContext dbContext = scope.Resolve<IDailyUseSynchronizationDbContext>())
            {
                DbEvent[] events = dbContext.Set<DbEvent>()
                   .Where(x => x.CustomerId == _customerId)
                   .Where(x => x.CreatedOn > fromTime)
                   .Where(x => eventTypes.Contains(x.Type))
                   .ToArray();

                if (!events.Any())
                {
                    _resultBuilder.AppendLineWithTime("No events to synchronize. Skipping synchronization.");
                    return;
                }

                _resultBuilder.AppendLineWithTime($"Found {events.Length} events to synchronize: {string.Join(", ", events.GroupBy(x => x.Type).Select(x => $"{x.Key}({x.Count()})"))}");

                if (events.Length > ScalabilitySettings.Instance.SynchronizationChangesEntitiesCountLimit)
                {
                    throw new EntitiesCountLimitReachedException();
                }

                PostEventsRequest request = new PostEventsRequest
                {
                    Events = events.Select(x => new SynchronizedEvent
                        {
                            Id = x.Id,
                            Type = x.Type,
                            Data = x.Data
                        })
                        .ToArray()
                };

                string requestContent = JsonConvert.SerializeObject(request);

                using (HttpContent content = new StringContent(requestContent, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage httpResponseMessage = await PostAuthorizedAsync("synchronization/dynamic/events", content, lastSynchronizedVersion, cancellationToken).ConfigureAwait(false))
                {
                    await EnsureSuccessStatusCodeAsync(httpResponseMessage, cancellationToken).ConfigureAwait(false);

                    // Read only after EnsureSuccessStatusCodeAsync, so only a success body is
                    // deserialized and logged.
                    PostEventsResponse eventsResponse = await httpResponseMessage.Content.ReadAsAsync<PostEventsResponse>(cancellationToken).ConfigureAwait(false);
                    _resultBuilder.AppendLineWithTime($"Synchronized events: {eventsResponse}");
                }
            }
        }

        /// <summary>
        /// Sends a partial update holding only the non-null timestamps, so the admin portal
        /// receives no null values for fields unset locally. The request uses the admin_portal_api
        /// scope instead of the synchronization scope.
        /// </summary>
        private async Task PatchDeviceInformationAsync(DeviceInformation deviceInformation, CancellationToken cancellationToken = default)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            if (deviceInformation.ApChangesLastSynchronizedOn != null)
            {
                data.Add(nameof(deviceInformation.ApChangesLastSynchronizedOn), deviceInformation.ApChangesLastSynchronizedOn);
            }

            if (deviceInformation.SfiChangesLastSynchronizedOn != null)
            {
                data.Add(nameof(deviceInformation.SfiChangesLastSynchronizedOn), deviceInformation.SfiChangesLastSynchronizedOn);
            }

            if (deviceInformation.LastSfiChangeOn != null)
            {
                data.Add(nameof(deviceInformation.LastSfiChangeOn), deviceInformation.LastSfiChangeOn);
            }

            string dataAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(data);

            using (HttpContent content = new StringContent(dataAsJson, Encoding.UTF8, "application/json"))
            using (HttpResponseMessage httpResponseMessage = await SendAuthorizedAsync(new HttpMethod("PATCH"), $"stockadministration/deviceinformations?key='{deviceInformation.Id}'", deviceInformation.ApplicationVersion, content, "synchronization_client", "admin_portal_api", cancellationToken).ConfigureAwait(false))
            {
                // The failure body is logged first, because EnsureSuccessStatusCode throws without
                // including it.
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    _resultBuilder.AppendLineWithTime($"Failed to patch device information: {(await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false))}");
                }

                httpResponseMessage.EnsureSuccessStatusCode();

                _resultBuilder.AppendLineWithTime($"Patched device information on AP with: {dataAsJson}");
            }
        }

        /// <summary>
        /// Maps a failed response to an exception. A body containing
        /// "EntitiesCountLimitReachedException" becomes that exception, so a server-side limit
        /// looks the same as the local check in PostEventsAsync. A 400 whose JSON has a non-null
        /// Message becomes DeviceVerificationFailedException, for example {"Message":"Unknown
        /// device"}. Everything else, including unparsable 400 bodies, becomes an Exception whose
        /// message is the body and whose inner HttpRequestException holds the status and reason.
        /// </summary>
        private static async Task EnsureSuccessStatusCodeAsync(HttpResponseMessage httpResponseMessage, CancellationToken cancellationToken)
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                string response = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response != null)
                {
                    if (response.Contains("EntitiesCountLimitReachedException"))
                    {
                        throw new EntitiesCountLimitReachedException();
                    }

                    if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                    {
                        string responseMessage = null;
                        try
                        {
                            var responseModel = JsonConvert.DeserializeAnonymousType(response, new { Message = string.Empty });
                            responseMessage = responseModel?.Message;
                        }
                        catch
                        {
                            // Ignore if log message structure is not a model above
                        }

                        if (responseMessage != null)
                        {
                            throw new DeviceVerificationFailedException(responseMessage);
                        }
                    }
                }

                throw new Exception(response, new HttpRequestException(string.Format("Response status code does not indicate success: {0}({1}).", httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase)));
            }
        }

        /// <summary>
        /// Both wrappers use the synchronization_client client with the synchronization_api scope.
        /// </summary>
        private Task<HttpResponseMessage> GetAuthorizedAsync(string requestUri, string lastSynchronizedVersion, CancellationToken cancellationToken = default)
        {
            return SendAuthorizedAsync(HttpMethod.Get, requestUri, lastSynchronizedVersion, null, "synchronization_client", "synchronization_api", cancellationToken);
        }

        private Task<HttpResponseMessage> PostAuthorizedAsync(string requestUri, HttpContent content, string lastSynchronizedVersion, CancellationToken cancellationToken = default)
        {
            return SendAuthorizedAsync(HttpMethod.Post, requestUri, lastSynchronizedVersion, content, "synchronization_client", "synchronization_api", cancellationToken);
        }

        /// <summary>
        /// Gets an access token on every call, then sends a relative URI resolved against the
        /// shared HttpClient's BaseAddress. Every request carries the device ID, the application
        /// version, the given last version, the current UTC ticks and the MAC address as headers.
        /// The request message is disposed on return, and the caller owns and must dispose the
        /// returned response.
        /// </summary>
        private async Task<HttpResponseMessage> SendAuthorizedAsync(HttpMethod httpMethod, string requestUri, string lastSynchronizedVersion, HttpContent content = null, string clientId = "synchronization_client", string scope = "synchronization_api", CancellationToken cancellationToken = default)
        {
            string accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync(clientId, scope, cancellationToken).ConfigureAwait(false);

            using (HttpRequestMessage requestMessage = new HttpRequestMessage(httpMethod, requestUri))
            {
                if (content != null)
                {
                    requestMessage.Content = content;
                }

                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                requestMessage.Headers.Add("DeviceId", _deviceId);
                requestMessage.Headers.Add("ApplicationVersion", ApplicationConfiguration.GetApplicationVersion());
                requestMessage.Headers.Add("LastSynchronizedVersion", lastSynchronizedVersion);
                requestMessage.Headers.Add("UtcNowInTicks", DateTime.UtcNow.Ticks.ToString());
                requestMessage.Headers.Add("MacAddress", Networking.GetMacAddress());

                return await HttpClient.SendAsync(requestMessage, cancellationToken);
            }
        }
    }
}

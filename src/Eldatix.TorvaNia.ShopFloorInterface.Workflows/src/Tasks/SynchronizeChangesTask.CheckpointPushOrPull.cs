/*
 * Runs one change-synchronization pass for a customer's device and moves data in only one
 * direction per run. It validates the device and builds overlapped time windows from the stored
 * checkpoints. If recorded SFI entity changes fall in the window, it pushes them to AP; otherwise
 * it pulls AP changes to SFI. It then saves the new checkpoints, patches the device information
 * and notifies SFI clients when a checkpoint moved. Hitting the entity-count limit falls back to
 * scheduling a standard synchronization, and any other exception records a failure with the device
 * verification service.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Application.Workflows;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using Eldatix.TorvaNia.Synchronization;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context;
using Eldatix.TorvaNia.Synchronization.Dynamic;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed partial class SynchronizeChangesTask : AsyncWorkflowTask
    {
        /// <summary>
        /// Builds the result text from the timestamped log, and sets IsSuccess only when the pass
        /// reaches the end of the using blocks.
        /// </summary>
        protected override async Task<WorkflowTaskResult> ApplyAsyncInternal()
        {
            try
            {
                _resultBuilder.AppendLineWithTime($"Changes synchronization started for {_customerId}:{_deviceId ?? "<any cloud device>"}");

                using (var scope = _lifetimeScopeProvider())
                using (var dbContext = scope.Resolve<IDailyUseSynchronizationDbContext>())
                {
                    // Lazy, so the notification client is resolved from the scope only when a
                    // notification is actually sent.
                    var lazyNotificationClient = new Lazy<Notifications.Client.Contracts.IDailyUseNotificationClient>(scope.Resolve<Notifications.Client.Contracts.IDailyUseNotificationClient>);
                    var (deviceFound , (deviceType, synchronizationType, sfiLastSynchronizedOn, apLastSynchronizedOn, lastStandardSynchronizedOn, frameworkVersion)) =
                        await GetAndValidateDeviceAsync(dbContext, _cancellationToken).ConfigureAwait(false);

                    // An unknown device ends the pass early, with only the log text and no
                    // checkpoint written.
                    if (!deviceFound)
                        return new WorkflowTaskResult { Result = _resultBuilder.ToString() };

                    var overlapInMs = SynchronizationSettings.Instance.SynchronizeChangesOverlapInMilliseconds;
                    using (var syncDbContext = scope.Resolve<SynchronizationDailyUseDbContext>())
                    {
                        // With no previous checkpoint the start is MinValue plus one year, so
                        // subtracting the overlap cannot fall below DateTimeOffset.MinValue. With
                        // an overlap of 5000ms, a checkpoint of 12:00:05.000 gives a window start
                        // of 12:00:00.000.
                        var sfiFrom = (sfiLastSynchronizedOn ?? DateTimeOffset.MinValue.AddYears(1)).AddMilliseconds(-overlapInMs);
                        var apFrom = (apLastSynchronizedOn ?? DateTimeOffset.MinValue.AddYears(1)).AddMilliseconds(-overlapInMs);
                        _resultBuilder.AppendLineWithTime($"Synchronize breakpoints (including overlap {overlapInMs}ms): SFI changes = {sfiFrom:yyyy-MM-dd HH:mm:ss.fffffff}, AP changes = {apFrom:yyyy-MM-dd HH:mm:ss.fffffff}, last standard sync = {lastStandardSynchronizedOn:yyyy-MM-dd HH:mm:ss.fffffff}, now = {_now:yyyy-MM-dd HH:mm:ss.fffffff}");

                        // Matches rows for this device and also rows with a null DeviceId, which
                        // apply to every device of the customer.
                        var entityChanges = syncDbContext.LastEntityChanges
                            .Where(x => x.CustomerId == _customerId && (x.DeviceId == _deviceId || x.DeviceId == null) && x.LastModified > sfiFrom)
                            .Select(x => new { x.EntityName, x.LastModified, x.EntityLastModified })
                            .ToArray();
                        // Several rows for the same entity collapse to one name, and an empty set
                        // selects the pull path below.
                        var sfiChanges = entityChanges.Select(x => x.EntityName).ToImmutableHashSet();
                        // Stays null when nothing was found, which keeps the SFI checkpoint
                        // unchanged further down.
                        var sfiUpTo = !sfiChanges.Any() ? default(DateTimeOffset?) : entityChanges.Select(x => x.LastModified).Max();

                        // A lifted comparison, so it is false when sfiUpTo is null.
                        if (sfiUpTo > _now)
                        {
                            _resultBuilder.AppendLineWithTime($"Adjusting {nameof(sfiUpTo)} to {_now:yyyy-MM-dd HH:mm:ss.fffffff} from {sfiUpTo:yyyy-MM-dd HH:mm:ss.fffffff} because {nameof(sfiUpTo)} cannot be greater than 'now'");
                            sfiUpTo = _now;
                        }

                        // Stays null on the push path, so the AP checkpoint keeps its previous
                        // value.
                        DateTimeOffset? apUpTo = null;
                        if (sfiChanges.Any())
                        {
                            // The device's own framework version takes precedence over the running
                            // application version.
                            var version = frameworkVersion ?? ApplicationConfiguration.GetApplicationVersion().ToString();
                            _resultBuilder.AppendLineWithTime($"Found SFI changes: {string.Join(",", sfiChanges)}, starting SFI to AP synchronization (version: {version})");

                            // When an entity's own modification time is older than the window
                            // start, the window is widened to 10ms before it. For example, a start
                            // of 12:00:00.000 and an oldest change at 11:59:58.500 gives
                            // 11:59:58.490.
                            var oldestChange = entityChanges.OrderBy(x => x.EntityLastModified).First();
                            if (sfiFrom > oldestChange.EntityLastModified)
                            {
                                sfiFrom = oldestChange.EntityLastModified.AddMilliseconds(-10);
                                _resultBuilder.AppendLineWithTime($"Adjusting {nameof(sfiFrom)} to {sfiFrom:yyyy-MM-dd HH:mm:ss.fffffff} because of '{oldestChange.EntityName}'");
                            }

                            try
                            {
                                // Events are posted before the domain data. Both calls use the
                                // window up to _now, not up to sfiUpTo.
                                await PostEventsAsync(version, sfiChanges, sfiFrom, _now, _cancellationToken).ConfigureAwait(false);
                                await PostDomainAsync(version, sfiChanges, sfiFrom, _now, _cancellationToken).ConfigureAwait(false);
                                // Set only after both posts have succeeded.
                                _shouldReschedule = true;
                            }
                            catch (Exception x) when (x.IsException<EntitiesCountLimitReachedException>())
                            {
                                // At the limit no checkpoint is saved and no success or failure is
                                // recorded with the device verification service. The standard
                                // synchronization is expected to cover the data instead.
                                _resultBuilder.AppendLineWithTime($"Entities count {ScalabilitySettings.Instance.SynchronizationChangesEntitiesCountLimit} limit reached, scheduling standard synchronization");
                                _shouldReschedule = false;
                                ScheduleStandardSynchronization();
                                return new WorkflowTaskResult { Result = _resultBuilder.ToString() };
                            }

                            _resultBuilder.AppendLineWithTime($"Device {_customerId}/{_deviceId} changes synchronized from SFI to AP up to {sfiUpTo:yyyy-MM-dd HH:mm:ss.fffffff}");
                        }
                        else
                        {
                            // The pull always uses the running application version, even when the
                            // device reports a framework version.
                            var version = ApplicationConfiguration.GetApplicationVersion().ToString();
                            _resultBuilder.AppendLineWithTime($"No SFI changes found, starting AP to SFI synchronization (version: {version})");

                            Device device;
                            bool isStructureChanged;
                            // GetDomainAsync returns the device, the latest AP change time
                            // (apUpTo) and whether the device structure changed.
                            try
                            {
                                (device, apUpTo, isStructureChanged) = await GetDomainAsync(version, apFrom, _now, _cancellationToken).ConfigureAwait(false);
                            }
                            catch (Exception x) when (x.IsException<EntitiesCountLimitReachedException>())
                            {
                                _resultBuilder.AppendLineWithTime($"Entities count {ScalabilitySettings.Instance.SynchronizationChangesEntitiesCountLimit} limit reached, scheduling standard synchronization");
                                _shouldReschedule = false;
                                ScheduleStandardSynchronization();
                                return new WorkflowTaskResult { Result = _resultBuilder.ToString() };
                            }

                            // When the pull returns no apUpTo, the window start is logged instead.
                            _resultBuilder.AppendLineWithTime($"Device {_customerId}/{_deviceId} changes synchronized from AP to SFI up to {apUpTo ?? apFrom:yyyy-MM-dd HH:mm:ss.fffffff}");

                            // A null device makes the comparison false, so no structure
                            // notification is sent for a missing or deleted device.
                            if (isStructureChanged && device?.IsDeleted == false)
                            {
                                _resultBuilder.AppendLineWithTime("Device structure changed, notifying SFI clients");
                                lazyNotificationClient.Value.NotifyDeviceStructureChangedAsync(_deviceId, _cancellationToken);
                            }
                        }

                        // Single throws when there is no non-deleted row or more than one, and the
                        // outer catch then records a failure.
                        var deviceInfo = dbContext.Set<DeviceInformation>().Single(x => x.DeviceId == _deviceId && !x.IsDeleted);

                        // After a push, the SFI checkpoint becomes sfiUpTo and the AP checkpoint
                        // keeps its previous value, because apUpTo is still null. After a pull,
                        // sfiUpTo is null, so the SFI checkpoint keeps its previous value. The
                        // window start is stored only when there was no previous value.
                        deviceInfo.SfiChangesLastSynchronizedOn = sfiUpTo ?? sfiLastSynchronizedOn ?? sfiFrom;
                        deviceInfo.ApChangesLastSynchronizedOn = apUpTo ?? apLastSynchronizedOn ?? apFrom;
                        // LastSfiChangeOn only advances after a push.
                        deviceInfo.LastSfiChangeOn = sfiUpTo ?? deviceInfo.LastSfiChangeOn;

                        dbContext.EntryCurrentValuesSetValues(deviceInfo, deviceInfo);
                        // The checkpoints are saved locally before the remote patch, so a failing
                        // patch still leaves them stored while the run is reported as failed.
                        dbContext.SaveChanges();

                        await PatchDeviceInformationAsync(deviceInfo, _cancellationToken).ConfigureAwait(false);

                        // Clients are notified only when at least one checkpoint differs from the
                        // value read at the start.
                        if (apLastSynchronizedOn != deviceInfo.ApChangesLastSynchronizedOn ||
                            sfiLastSynchronizedOn != deviceInfo.SfiChangesLastSynchronizedOn)
                        {
                            // Takes the later of the two non-null checkpoints. When both are null,
                            // DefaultIfEmpty yields null and no notification is sent.
                            var lastSynchronizedOn = new[] { deviceInfo.ApChangesLastSynchronizedOn, deviceInfo.SfiChangesLastSynchronizedOn }.Where(x => x != null)
                                .DefaultIfEmpty().Max();

                            if (lastSynchronizedOn != null)
                            {
                                _resultBuilder.AppendLineWithTime($"Last synchronization date changed to {lastSynchronizedOn:yyyy-MM-dd HH:mm:ss.fffffff}, notifying SFI clients");
                                lazyNotificationClient.Value.NotifySynchronizationFinishedAsync(_deviceId, lastSynchronizedOn.Value, _cancellationToken);
                            }
                        }

                        // Records a success for the device once all the steps above have
                        // completed.
                        _deviceVerificationService.AddOrUpdate(_customerId, _deviceId, DeviceSynchronizationResult.CreateSuccess());
                    }
                    return new WorkflowTaskResult { Result = _resultBuilder.ToString(), IsSuccess = true };
                }
            }
            catch (Exception x)
            {
                // Every exception is tracked in telemetry before a failure is recorded.
                ApplicationInsightsTelemetry.TrackException(x);

                // A verification failure is wrapped as a verification response message, and any
                // other exception is recorded with its message text only.
                var failureResult = x is DeviceVerificationFailedException v 
                    ? DeviceSynchronizationResult.CreateFailure(new DeviceVerificationResponseMessage(x.Message))
                    : DeviceSynchronizationResult.CreateFailure(x.Message);
                // The same failure tuple is used both to add a new entry and to update an existing
                // one.
                var (_, failureCount) = _deviceVerificationService.AddOrUpdate(_customerId, _deviceId, (failureResult, 1), (key, current) => (failureResult, 1));
                _resultBuilder.AppendLineWithTime($"Changes synchronization failed for {failureCount} time(s): {x}");
                // IsSuccess is not set on failure, and the full exception text goes into the log.
                return new WorkflowTaskResult { Result = _resultBuilder.ToString() };
            }
        }
    }
}

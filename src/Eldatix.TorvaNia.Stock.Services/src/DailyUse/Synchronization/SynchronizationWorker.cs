/*
 * Runs one synchronization pass for a device and works out when the next pass should run. A pass
 * reads the device's last synchronized state from the database and checks the device against the
 * administration service. It then uploads events and domain data, downloads entities and
 * thumbnails, and posts technical information. The last synchronization time, the downloaded
 * device and the timestamps of a pass live in fields that carry over between calls. A cancellation
 * token source marks a pass in progress, so an overlapping call is skipped. CancelRun waits on an
 * event that the finally block of the pass signals.
 */
using System.Threading;
using System.Diagnostics;
using Autofac;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Linq;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Resources;
using static Eldatix.TorvaNia.Infrastructure.Application.Extensions.ExceptionExtensions;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Application.Insights.Operations;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Compares only Major and Minor, ignoring build and revision, with null ordered before any
        /// version. For example, 2.3.1 against 2.3.9 gives 0, and 2.3 against 2.4 gives -1.
        /// </summary>
        public static int CompareSynchronizationVersionTo(this Version version, Version other)
        {
            return version is null
                ? other is null ? 0 : -1
                : other is null
                    ? 1
                    : version.Major != other.Major
                        ? version.Major.CompareTo(other.Major)
                        : version.Minor.CompareTo(other.Minor);
        }
    }
    public sealed class SynchronizationWorker : ISynchronizationWorker, IDisposable
    {
        private static readonly string _appVersionString = ApplicationConfiguration.GetApplicationVersion();
        /// <summary>
        /// Parsed once at type initialization, so an unparsable configured version makes every use
        /// of this type throw.
        /// </summary>
        private static readonly Version _appVersion = Version.Parse(_appVersionString);

        /// <summary>
        /// A pass whose retry counter is above this gets no next synchronization scheduled.
        /// </summary>
        public const int RetryLimit = 3;
        /// <summary>
        /// The delay is multiplied by this once for each retry after the first.
        /// </summary>
        public const int RetryIntervalFactor = 3;
        /// <summary>
        /// Time in milliseconds reserved for the pass itself when scheduling, per whole default
        /// delta in the delay.
        /// </summary>
        public const int DefaultSynchronizationPeriodReductionInMs = 60000;

        /// <summary>
        /// Shared by all workers and created on first use; it is null when telemetry or
        /// synchronization tracking is off, so every use goes through a null-conditional call.
        /// </summary>
        private static readonly Lazy<IApplicationInsightsOperationTelemetryClient> _applicationInsightsOperationTelemetryClientLazy =
            new Lazy<IApplicationInsightsOperationTelemetryClient>(() =>
            {
                if (!ApplicationInsightsSettings.Instance.IsConfigured || !ApplicationInsightsSettings.Instance.TrackSynchronization)
                {
                    return null;
                }

                return new ApplicationInsightsOperationTelemetryClient();
            });

        private readonly IWorkflowFactory _workflowFactory;
        private readonly IDeviceVerificationService _deviceVerificationService;
        private readonly IVendingMachineClientFactory _vendingMachineClientFactory;
        private readonly Lazy<IStockAdministrationClient> _stockAdministrationClientLazy;

        private readonly Lazy<IVendingMachinesClient> _vendingMachinesClientLazy;

        /// <summary>
        /// Reset when a pass starts and set in its finally block; CancelRun blocks on it until the
        /// running pass has finished.
        /// </summary>
        private readonly AutoResetEvent _synchronizationEndedEvent = new AutoResetEvent(false);
        private readonly IDailyUseNotificationClientProvider _notificationClientProvider;
        private readonly DailyUseEventSource _log;
        /// <summary>
        /// Start of the incremental window; a failed pass restores the value it had before the
        /// pass.
        /// </summary>
        private DateTimeOffset? _lastSynchronization;
        /// <summary>
        /// Timestamp handed to the download workflows; the upload step replaces it with the time
        /// that step returns.
        /// </summary>
        private DateTimeOffset _now;
        /// <summary>
        /// Start time of the current pass, used for the shop-floor change stamp and as the new last
        /// synchronization time.
        /// </summary>
        private DateTimeOffset _uploadDomainNow;
        private string DeviceId;
        /// <summary>
        /// Set by DownloadDomain and kept across passes; its device settings drive the window and
        /// the next delay.
        /// </summary>
        private Device _currentDevice;
        /// <summary>
        /// Non-null only while a pass runs, which is what the overlap check in Synchronize relies
        /// on.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private IApplicationInsightsOperationTelemetryClient Insights => _applicationInsightsOperationTelemetryClientLazy.Value;
        private IStockAdministrationClient StockAdministrationClient => _stockAdministrationClientLazy.Value;

        private IVendingMachinesClient VendingMachinesClient => _vendingMachinesClientLazy.Value;

        public SynchronizationWorker(IWorkflowFactory workflowFactory, IDeviceVerificationService deviceVerificationService,
            IStockAdministrationClientFactory stockAdministrationClientFactory,
            IVendingMachineClientFactory vendingMachineClientFactory,
            IDailyUseNotificationClientProvider notificationClientProvider,
            DailyUseEventSource log)
        {
            _workflowFactory = workflowFactory;
            _deviceVerificationService = deviceVerificationService;
            _vendingMachineClientFactory = vendingMachineClientFactory;
            _stockAdministrationClientLazy = new Lazy<IStockAdministrationClient>(() => stockAdministrationClientFactory.Create(),
                LazyThreadSafetyMode.ExecutionAndPublication);

            _vendingMachinesClientLazy = new Lazy<IVendingMachinesClient>(() => vendingMachineClientFactory.Create(), LazyThreadSafetyMode.ExecutionAndPublication);
            _notificationClientProvider = notificationClientProvider;
            _log = log;
        }

        public void Dispose()
        {
            _synchronizationEndedEvent.Dispose();
        }
        /// <summary>
        /// Treated as a first attempt (retry counter 1), so the next run is scheduled from the
        /// undivided base period.
        /// </summary>
        public SynchronizationResult RunImmediatelly(string deviceId, DateTimeOffset? lastSynchronization)
        {
            DeviceId = deviceId;
            return Synchronize(1, lastSynchronization);
        }

        public void CancelRun()
        {
            // Acts only on a running pass that is not already canceled, then blocks the caller
            // until that pass has finished its cleanup.
            if (_tokenSource?.IsCancellationRequested == false)
            {
                _tokenSource.Cancel();
                _synchronizationEndedEvent.WaitOne();
            }
        }

        /// <summary>
        /// Null until the first pass has read the database info.
        /// </summary>
        public bool? InitialSynchronizationCompleted { get; private set; }
        /// <summary>
        /// Runs the pass in fixed order: status lookup, deletion checks, in-progress confirmation,
        /// choice of window start, events, domain upload, entity and thumbnail download, then
        /// technical info and notifications. Every exit path goes through the finally block, which
        /// clears the in-progress status and releases the guard and the event.
        /// </summary>
        private SynchronizationResult Synchronize(int retryCounter, DateTimeOffset? lastSynchronization)
        {
            int customerId = Thread.CurrentPrincipal.GetCustomerId();

            // Another pass is still running, so this call only returns a schedule for a later
            // attempt.
            if (_tokenSource != null)
            {
                _log.Log.SynchronizationSkipped(customerId, DeviceId);
                return CreateSynchronizationResult(customerId, retryCounter);
            }

            _tokenSource = new CancellationTokenSource();

            _synchronizationEndedEvent.Reset();
            var cancellation = _tokenSource.Token;

            var isDeviceDeletedStatusCode = true;
            bool isCanceled = false;
            bool isFailed = false;

            // Snapshot that is restored whenever the pass fails or is canceled.
            var lastSynchronizationTicks = _lastSynchronization;

            var deviceSynchronizationOperation = this.Insights?.StartOperation(
                $"[SYNC] Device '{customerId}/{DeviceId}' synchronization",
                OperationNameMapping.DeviceSynchronizationOperationName,
                new Dictionary<string, string>
                {
                    { AIOperationExtension.TelemetryType.ExtendedName(), "sfi-synchronization" },
                    { AIOperationExtension.CustomerId.ExtendedName(), customerId.ToString() },
                    { AIOperationExtension.DeviceId.ExtendedName(), DeviceId }
                });


            var stopwatch = new Stopwatch();
            try
            {
                cancellation.ThrowIfCancellationRequested();
                stopwatch.Start();
                _log.Log.SynchronizingDevice(customerId, DeviceId, retryCounter);
                var lastSynchronizedTimeResult = _workflowFactory.GetLastSynchronizedTimeWorkflow(DeviceId).Execute(cancellation);

                InitializeInitialSynchronizationCompleted(lastSynchronizedTimeResult);
                // True only when the lookup succeeds and reports deleted status. The initial value
                // true means an exception before this line never sends the closing status
                // confirmation.
                isDeviceDeletedStatusCode = _deviceVerificationService.TryGetSynchronizationResult(customerId, DeviceId, out var deviceSynchronizationResult) && deviceSynchronizationResult.IsDeviceDeletedStatusCode;

                // The local side counts as deleted when the cached device is deleted or the
                // database info is missing or marked deleted. The pass then stops quietly if the
                // administration service agrees, or if its status is not success.
                if (_currentDevice?.IsDeleted == true || lastSynchronizedTimeResult?.IsDeleted != false)
                {
                    if (isDeviceDeletedStatusCode)
                    {
                        _log.Log.DeviceIsDeletedOnBothAdminPortalAndShopFloorInterface(customerId, DeviceId);
                        return CreateSynchronizationResult(customerId, retryCounter);
                    }

                    if (deviceSynchronizationResult?.IsSuccessStatusCode != true)
                    {
                        _log.Log.DeviceIsDeletedShopFloorInterfaceWithIncorrectStatus(customerId, DeviceId, deviceSynchronizationResult?.Reason);
                        return CreateSynchronizationResult(customerId, retryCounter);
                    }
                }

                // A failed lookup leaves no result to work from, so the failure is reported and
                // the retry counter is left unchanged.
                if (deviceSynchronizationResult is null)
                {
                    isFailed = true;
                    _log.Log.DeviceSynchronizationFailed(customerId, DeviceId);
                    _notificationClientProvider.Get().NotifySynchronizationFailedAsync(DeviceId, cancellation);
                    return CreateSynchronizationResult(customerId, retryCounter, stopwatch.Elapsed, isCanceled, isFailed);
                }

                // Flags the device as synchronizing on the administration service; the finally
                // block sends the matching false.
                if (!isDeviceDeletedStatusCode)
                {
                    ConfirmSynchronizationStatus(customerId, DeviceId, true, cancellation);
                }

                // A time passed in by the caller wins. Otherwise the version-specific database
                // time is used only when the device's app version matches this application's
                // major.minor.
                if (lastSynchronization.HasValue)
                {
                    _lastSynchronization = lastSynchronization;
                }
                else
                {
                    Version.TryParse(deviceSynchronizationResult.ApplicationVersion, out Version deviceSynchronizationAppVersion);
                    if (SynchronizationWorker._appVersion.CompareSynchronizationVersionTo(deviceSynchronizationAppVersion) == 0 &&
                        lastSynchronizedTimeResult.LatestVersionLastSynchronizedOn is DateTimeOffset lastSynchronizationOn)
                    {
                        _lastSynchronization = lastSynchronizedTimeResult.LatestVersionLastSynchronizedOn;
                        _log.LastSynchronizationTimeHasBeenUpdatedFromDatabase(customerId, DeviceId, _lastSynchronization.Value);
                    }

                    // Falls back to the general database time only if no value is set by now, so a
                    // time kept from an earlier pass survives.
                    if (!_lastSynchronization.HasValue)
                    {
                        _lastSynchronization = lastSynchronizedTimeResult.LastSynchronizedOn;
                        _log.LastSynchronizationTimeHasBeenUpdatedFromDatabase(customerId, DeviceId, lastSynchronizedTimeResult.LastSynchronizedOn);
                    }
                }

                // Both stamps start at the pass start time; only _now is later replaced by the
                // upload result.
                _uploadDomainNow = _now = DateTimeOffset.UtcNow;

                UploadEvents(deviceSynchronizationResult, cancellation);

                // The upload step returns null when it is skipped, and then the current time is
                // used for the downloads.
                _now = UploadDomain(deviceSynchronizationResult, lastSynchronizedTimeResult.ApplicationVersion, customerId, cancellation) ?? DateTimeOffset.UtcNow;

                var applicationVersion = ApplicationConfiguration.GetApplicationVersion();

                DownloadDomain(deviceSynchronizationResult, customerId, applicationVersion, cancellation);

                DownloadEntityThumbnails(customerId, applicationVersion, cancellation);

                if (ConnectivitySettings.Instance.IsOnPremise)
                {
                    VendingMachinesClient.InitializeMachinesAsync(customerId, DeviceId,
                        InitializeReason.SynchronizationWithPosStatusCheck);
                }

                // The pass counts as successful only when the download produced a device. _now
                // goes back to the start time for the technical info, and the new window starts at
                // the pass start so changes made during the pass are caught next time.
                if (!(_currentDevice is null))
                {
                    _now = _uploadDomainNow;
                    UploadDeviceTechnicalInfo(deviceSynchronizationResult, customerId, lastSynchronizedTimeResult, cancellation);

                    NotifyDeviceLockedIfRequired(cancellation);

                    _lastSynchronization = _uploadDomainNow;
                    _log.Log.DeviceSynchronized(customerId, DeviceId);

                    _notificationClientProvider.Get().NotifySynchronizationFinishedAsync(DeviceId, _lastSynchronization.Value, cancellation);
                }
                else
                {
                    // No device came back, so the pass fails and the previous window start is
                    // kept.
                    isFailed = true;
                    _lastSynchronization = lastSynchronizationTicks;
                    _log.Log.DeviceSynchronizationFailed(customerId, DeviceId);

                    _notificationClientProvider.Get().NotifySynchronizationFailedAsync(DeviceId, cancellation);
                }
            }
            catch (Exception ex)
            {
                _lastSynchronization = lastSynchronizationTicks;

                // Counts as canceled only when this worker's own token was triggered; any other
                // cancellation exception is handled as a failure.
                if (ex.IsOperationCanceledException())
                {
                    if (_tokenSource?.IsCancellationRequested == true)
                    {
                        _log.Log.SynchronizationCanceled(customerId, DeviceId);
                        isCanceled = true;
                        // The finally block still runs before this value is returned.
                        return CreateSynchronizationResult(customerId, retryCounter, stopwatch.Elapsed, isCanceled);
                    }
                }

                isFailed = true;
                _log.Log.Failure(ex);
                _log.Log.DeviceSynchronizationFailed(customerId, DeviceId);

                _notificationClientProvider.Get().NotifySynchronizationFailedAsync(DeviceId, cancellation);
                ApplicationInsightsTelemetry.TrackException(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns above.
                UpdateInitialSynchronizationCompleted();

                // Sent without a token so the in-progress flag is cleared even after cancellation;
                // errors are only logged so the rest of the cleanup still happens.
                if (!isDeviceDeletedStatusCode)
                {
                    try
                    {
                        ConfirmSynchronizationStatus(customerId, DeviceId, false, CancellationToken.None);
                    }
                    catch (Exception confirmException)
                    {
                        _log.Log.Failure(confirmException);
                    }
                }

                stopwatch.Stop();
                _log.Log.SynchronizationEnded(customerId, DeviceId, stopwatch.Elapsed.ToString());

                deviceSynchronizationOperation?.Dispose();
                _tokenSource.Dispose();
                // Clearing the source lets the next Synchronize call run instead of being skipped.
                _tokenSource = null;
                _synchronizationEndedEvent.Set();
            }

            return CreateSynchronizationResult(customerId, retryCounter, stopwatch.Elapsed, isCanceled, isFailed);
        }

        private void ConfirmSynchronizationStatus(int customerId, string deviceId, bool inProgress, CancellationToken token)
        {
            // Blocks until the call completes. A canceled token makes the wait throw an
            // OperationCanceledException, which Synchronize reports as a cancellation.
            StockAdministrationClient.ConfirmDeviceSynchronizationStatusAsync(deviceId, inProgress).Wait(token);
            _log.Log.SynchronizationStatusUpdated(customerId, deviceId, inProgress);
        }

        private void NotifyDeviceLockedIfRequired(CancellationToken cancellationToken)
        {
            // Locked sends a locked notice and Active sends an unlocked one; any other status
            // sends nothing.
            if (_currentDevice?.DeviceInformation?.Status == DeviceStatus.Locked)
            {
                _notificationClientProvider.Get().NotifyDeviceLockedAsync(_currentDevice.Id, _currentDevice.CustomerId.Value, cancellationToken);
            }
            else if (_currentDevice?.DeviceInformation?.Status == DeviceStatus.Active)
            {
                _notificationClientProvider.Get().NotifyDeviceUnlockedAsync(_currentDevice.Id, _currentDevice.CustomerId.Value, cancellationToken);
            }
        }

        /// <summary>
        /// Schedules as a first attempt with no measured duration.
        /// </summary>
        SynchronizationResult ISynchronizationWorker.CreateSynchronizationResult()
        {
            return CreateSynchronizationResult(Thread.CurrentPrincipal.GetCustomerId(), 1);
        }

        private SynchronizationResult CreateSynchronizationResult(int customerId, int retryCounter, TimeSpan? lastSynchronizationDuration = null, bool isCanceled = false, bool isFailed = false)
        {
            return new SynchronizationResult
            {
                IsFailed = isFailed,
                IsCanceled = isCanceled,
                NextSynchronization = ScheduleNextSynchronization(customerId, retryCounter, lastSynchronizationDuration)
            };
        }

        /// <summary>
        /// Gives null once the retry counter passes RetryLimit. Otherwise the next delay is the
        /// current delay minus the expected duration, but never below the default delta minus 60000
        /// ms. The expected duration is the larger of the last duration and 60000 ms times the
        /// whole number of deltas in the delay. With a period of 600000, a delta of 300000 and a
        /// 30000 ms run, retry 1 gives max(240000, 600000 − 120000) = 480000 ms.
        /// </summary>
        private NextSynchronizationParameters ScheduleNextSynchronization(int customerId, int retryCounter, TimeSpan? lastSynchronizationDuration = null)
        {
            if (retryCounter <= RetryLimit)
            {
                var currentDelay = GetSynchronizationDelayInMs(retryCounter);

                var expectedDuration = Math.Max((int) (lastSynchronizationDuration?.TotalMilliseconds ?? 0),
                    DefaultSynchronizationPeriodReductionInMs * Math.Max(1,
                        currentDelay / SynchronizationSettings.Instance.DefaultSynchronizationDeltaInMilliseconds));

                return new NextSynchronizationParameters(
                    TimeSpan.FromMilliseconds(
                        Math.Max(SynchronizationSettings.Instance.DefaultSynchronizationDeltaInMilliseconds - DefaultSynchronizationPeriodReductionInMs,
                            currentDelay - expectedDuration)),
                    retryCounter);
            }

            _log.Log.SynchronizationStoppedRetryLimitExceeded(customerId, DeviceId);
            return null;
        }

        private int GetSynchronizationDelayInMs(int retryCounter)
        {
            // Counters start at 1, since retry 1 maps to the unmultiplied period.
            if (retryCounter < 1)
            {
                throw new InvalidOperationException("retry counter has an unexpected value " + retryCounter);
            }

            // Uses the device's own period when positive, else the configured default.
            var delay = _currentDevice?.DeviceSettings?.SynchronizationPeriodInMilliseconds > 0
                ? _currentDevice.DeviceSettings.SynchronizationPeriodInMilliseconds
                : SynchronizationSettings.Instance.DefaultSynchronizationPeriodInMilliseconds;


            // Yields period × 3^(retry − 1); for example, retry 3 with a 600000 ms period gives
            // 5400000 ms.
            while (--retryCounter > 0)
            {
                delay *= RetryIntervalFactor;
            }

            return delay;
        }

        private void UploadDeviceTechnicalInfo(DeviceSynchronizationResult adminPortalDeviceInfo, int customerId, LastSynchronizedInfo syncInfo, CancellationToken token)
        {
            // Skipped whenever the administration service reports a deleted status.
            if (!adminPortalDeviceInfo.IsDeviceDeletedStatusCode)
            {
                _workflowFactory.GetPostDeviceInformationWorkflow(customerId, DeviceId, adminPortalDeviceInfo.ApplicationVersion, syncInfo, _currentDevice).Execute(token);
            }
            else
            {
                _log.Log.SynchronizationPartSkippedForDevice(nameof(UploadDeviceTechnicalInfo), DeviceId, customerId);
            }
        }

        /// <summary>
        /// Follows the chained download workflows to the end and replaces the cached device with
        /// the result. It then stamps that device before the update-domain workflow runs. Status
        /// None becomes Active, and the shop-floor stamp uses the pass start time while the other
        /// stamps use _now.
        /// </summary>
        private void DownloadDomain(DeviceSynchronizationResult adminPortalDeviceInfo, int customerId, string applicationVersion, CancellationToken token)
        {
            var downloadEntityInfo =
                ExecuteWorkflow(_workflowFactory.GetDownloadEntitiesWorkflow(customerId, DeviceId, applicationVersion,
                    GetLastSynchronizationTime(), _now,
                    !InitialSynchronizationCompleted.GetValueOrDefault()),
                    token);

            _currentDevice = downloadEntityInfo.Device;

            if (!(_currentDevice is null))
            {
                _currentDevice.DeviceInformation.Status = _currentDevice.DeviceInformation.Status == DeviceStatus.None ? DeviceStatus.Active : _currentDevice.DeviceInformation.Status;
                _currentDevice.DeviceInformation.LastSynchronizedOn = _now;
                _currentDevice.DeviceInformation.ApChangesLastSynchronizedOn = _now;
                _currentDevice.DeviceInformation.SfiChangesLastSynchronizedOn = _uploadDomainNow;

                _currentDevice.DeviceInformation.LastModified = DateTimeOffset.UtcNow;
            }

            if (downloadEntityInfo.DeviceStructureChanged)
            {
                // Notified only for a device known not to be deleted; a null device is skipped.
                if (_currentDevice?.IsDeleted == false)
                {
                    _notificationClientProvider.Get().NotifyDeviceStructureChangedAsync(DeviceId, token);
                }
            }

            if (!adminPortalDeviceInfo.IsDeviceDeletedStatusCode)
            {
                _workflowFactory.GetUpdateDomainWorkflow(customerId, DeviceId, _now, _uploadDomainNow).Execute(token);
            }
            else
            {
                _log.Log.SynchronizationPartSkippedForDevice("UpdateDomain", DeviceId, customerId);
            }
        }

        private void DownloadEntityThumbnails(int customerId, string applicationVersion, CancellationToken token)
        {
            // Uses the same window start, end time and initial flag as the entity download.
            ExecuteWorkflow(_workflowFactory.GetDownloadThumbnailsWorkflow(customerId, DeviceId, applicationVersion,
                    GetLastSynchronizationTime(), _now,
                    !InitialSynchronizationCompleted.GetValueOrDefault()), token);
        }

        /// <summary>
        /// Returns the time reported by the upload workflow, or null when the upload is skipped for
        /// a deleted status.
        /// </summary>
        private DateTimeOffset? UploadDomain(DeviceSynchronizationResult adminPortalDeviceInfo, string applicationVersion, int customerId, CancellationToken token)
        {
            if (!adminPortalDeviceInfo.IsDeviceDeletedStatusCode)
            {
                return _workflowFactory.GetPostDomainWorkflow(customerId, DeviceId, applicationVersion,
                    GetLastSynchronizationTime(), _now).Execute(token);
            }

            _log.Log.SynchronizationPartSkippedForDevice(nameof(UploadDomain), DeviceId, customerId);
            return null;
        }

        private void UploadEvents(DeviceSynchronizationResult adminPortalDeviceInfo, CancellationToken token)
        {
            if (!adminPortalDeviceInfo.IsDeviceDeletedStatusCode)
            {
                // The customer id is read from the current principal again rather than passed in.
                _workflowFactory.GetPostEventsWorkflow(Thread.CurrentPrincipal.GetCustomerId(), DeviceId).Execute(token);
            }
            else
            {
                _log.Log.SynchronizationPartSkippedForDevice(nameof(UploadEvents), DeviceId, Thread.CurrentPrincipal.GetCustomerId());
            }
        }

        /// <summary>
        /// Moves the window start back by an overlap of period (or default delta) × multiplier. For
        /// example, a period of 60000 with multiplier 2 gives the last time minus 120000 ms. When
        /// there is no last time, or subtracting would go below the minimum date, the raw value is
        /// used, which is the minimum date when unset.
        /// </summary>
        private DateTimeOffset GetLastSynchronizationTime()
        {
            int synchronizationDelta =
                (_currentDevice?.DeviceSettings?.SynchronizationPeriodInMilliseconds ?? SynchronizationSettings.Instance.DefaultSynchronizationDeltaInMilliseconds) *
                    SynchronizationSettings.Instance.SynchronizationDeltaMultiplicator;

            return _lastSynchronization is DateTimeOffset lastSynchronization && lastSynchronization > DateTimeOffset.MinValue.AddMilliseconds(synchronizationDelta)
                ? lastSynchronization.AddMilliseconds(-synchronizationDelta)
                : _lastSynchronization.GetValueOrDefault();
        }

        private void InitializeInitialSynchronizationCompleted(LastSynchronizedInfo lastSynchronizedInfo)
        {
            // The minimum date marks a device never synchronized; a null info compares as not
            // equal, so it counts as completed.
            InitialSynchronizationCompleted = lastSynchronizedInfo?.LastSynchronizedOn != DateTimeOffset.MinValue;
        }

        private void UpdateInitialSynchronizationCompleted()
        {
            // Once true it stays true; otherwise it follows the device stamp that DownloadDomain
            // set during this pass.
            if (InitialSynchronizationCompleted != true)
            {
                InitialSynchronizationCompleted = _currentDevice?.DeviceInformation?.LastSynchronizedOn != null && _currentDevice.DeviceInformation.LastSynchronizedOn != DateTimeOffset.MinValue;
            }
        }

        /// <summary>
        /// Runs the first workflow and then each NextWorkflow in turn until none is returned,
        /// giving back the last result; there is no cap on the number of steps.
        /// </summary>
        private T ExecuteWorkflow<T>(IExecResultCommand<T> workflow, CancellationToken token) where T : IRecursiveWorkflowResult<T>
        {
            T commandResult = workflow.Execute(token);

            while (commandResult.NextWorkflow != null)
            {
                commandResult = commandResult.NextWorkflow.Execute(token);
            }

            return commandResult;
        }
    }
}

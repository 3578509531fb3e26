/*
 * Watches the update agent's availability events and decides, on a background task, whether to
 * download an update and whether to run an unattended update for on-premise installations. An
 * available-update event records the flag and the earliest auto-update time, notifies daily-use
 * listeners, then asks ShouldStartDownloadUpdateAsync and ShouldStartAutoUpdateAsync in that
 * order. Each gate reads a last-try record that is cached in a field and persisted as JSON through
 * the blob client, so attempt counts survive restarts. The download runs on its own task, and the
 * automatic update only proceeds when the downloaded flag is already set. A not-available event
 * clears all three public state properties.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Eldatix.TorvaNia.Integration.Accessories.Infrastructure;
using Eldatix.TorvaNia.Integration.Accessories.Services.Helpers;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.WinApi;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using System.Security.Principal;
using System.Security.Claims;

namespace Eldatix.TorvaNia.Integration.Accessories.Services
{
    internal class UpdateService : IUpdateService
    {
        /// <summary>
        /// Blob names for the two last-try records; both records are stored in the same folder.
        /// </summary>
        private const string AutoUpdatePersistentInfoFileName = "autoupdate.json";
        private const string DownloadUpdatePersistentInfoFileName = "downloadupdate.json";
        private const string AutoUpdatePersistentInfoFolderName = "ssupdate";
        /// <summary>
        /// In-memory copies of the last-try records; while null, the getters read the blob instead,
        /// and the setters always replace them before uploading.
        /// </summary>
        private AutoUpdateLastTry LastAutoUpdateTry = null;
        private DownloadUpdateLastTry LastDownloadUpdateTry = null;

        private readonly IClientUpdateAgent _updateAgent;
        private readonly IBlobClient _blobClient;
        private readonly IShopFloorInterfaceRequestService _shopFloorInterfaceRequestService;
        private readonly IDateTimeService _dateTimeService;
        private readonly IDailyUseNotificationClient _dailyUseNotificationClient;
        /// <summary>
        /// Whether the admin portal is on-premise; fetched on the first download check that gets
        /// that far and reused for the lifetime of this instance.
        /// </summary>
        private bool? _apIsOnPremise;
        public bool IsUpdateAvailable { get; private set; }
        public DateTimeOffset? AutoUpdateFrom { get; private set; }
        public bool IsUpdateDownloaded { get; private set; }
        private Task _downloadUpdateTask;
        /// <summary>
        /// Width of the daily auto-update window; half of it (30 minutes) is both the offset added
        /// to the converted start time and the allowed distance from that midpoint.
        /// </summary>
        private static readonly TimeSpan AutoUpdateRangeSize = TimeSpan.FromHours(1);
        /// <summary>
        /// Shared generator for the random delay before the first download attempt of a cycle.
        /// </summary>
        private static readonly Random _random = new Random();
        /// <summary>
        /// Uses the real clock service.
        /// </summary>
        public UpdateService(
            IClientUpdateAgent updateAgent,
            IBlobClient blobClient,
            IShopFloorInterfaceRequestService shopFloorInterfaceRequestService) : this(updateAgent, blobClient, shopFloorInterfaceRequestService, new DateTimeService())
        {
        }

        /// <summary>
        /// Lets a derived class supply its own clock, which every time comparison below reads; the
        /// agent events are subscribed here, so they can fire as soon as construction finishes.
        /// </summary>
        protected UpdateService(
            IClientUpdateAgent updateAgent,
            IBlobClient blobClient,
            IShopFloorInterfaceRequestService shopFloorInterfaceRequestService,
            IDateTimeService dateTimeService)
        {
            _updateAgent = updateAgent;
            _blobClient = blobClient;
            _shopFloorInterfaceRequestService = shopFloorInterfaceRequestService;
            _dateTimeService = dateTimeService;
            _dailyUseNotificationClient = DailyUseNotificationClient.Instance;
            _updateAgent.UpdatesAvailable += UpdateAgent_UpdatesAvailable;
            _updateAgent.UpdatesNotAvailable += UpdateAgent_UpdatesNotAvailable;
        }

        /// <summary>
        /// Sets the flag and AutoUpdateFrom before queuing the background task so its checks see
        /// them; Update(true) is passed so the automatic path only executes an update that is
        /// already downloaded.
        /// </summary>
        private void UpdateAgent_UpdatesAvailable(object sender, UpdateEventArgs e)
        {
            AccessoriesIntegrationEventSource.Log.NewUpdateAvailableNotifiedFromTheUpdateAgent();
            IsUpdateAvailable = true;
            AutoUpdateFrom = e.AutoUpdateFrom;

            // Fire-and-forget: the handler returns at once, and failures are logged inside
            // NotifyUpdateAvailableAsync.
            Task.Run(() => NotifyUpdateAvailableAsync(StartDownloadUpdate, () => Update(true)));
        }

        /// <summary>
        /// Also clears the downloaded flag, so a later available event must download again before
        /// an automatic update can run.
        /// </summary>
        private void UpdateAgent_UpdatesNotAvailable(object sender, EventArgs e)
        {
            AccessoriesIntegrationEventSource.Log.NoNewUpdateAvailableNotifiedFromTheUpdateAgent();
            IsUpdateAvailable = false;
            AutoUpdateFrom = null;
            IsUpdateDownloaded = false;

            Task.Run(NotifyUpdateNotAvailable);
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so the returned task completes normally even when
        /// setup fails.
        /// </summary>
        public Task StartUpdateCheckAsync() => Task.Run(() =>
        {
            try
            {
                CDManagerUpdateHelper cdManagerUpdate = new CDManagerUpdateHelper();
                cdManagerUpdate.UpdateIfNeeded();

                // Refreshes the store URL before any periodic check starts.
                _updateAgent.UpdateAPStoreUrl();

                // Periodic checking needs the check executable path to be configured and to exist
                // on disk; otherwise that path, possibly null, is logged and nothing is started.
                if (AutoUpdateSettings.Instance.GetCheckForUpdatesExecutable() != null && File.Exists(AutoUpdateSettings.Instance.GetCheckForUpdatesExecutable()))
                {
                    _updateAgent.StartPeriodicUpdateCheck();
                    AccessoriesIntegrationEventSource.Log.PeriodicUpdateCheckingStarted();
                }
                else
                {
                    AccessoriesIntegrationEventSource.Log.AutoUpdateCheckNotStarted(AutoUpdateSettings.Instance.GetCheckForUpdatesExecutable());
                }

            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        });

        /// <summary>
        /// Failures from the agent are logged rather than rethrown.
        /// </summary>
        public void StopUpdateCheck()
        {
            try
            {
                _updateAgent.StopPeriodicUpdateCheck();
                AccessoriesIntegrationEventSource.Log.PeriodicUpdateCheckingStopped();
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// Manual update: runs whenever an update is available, whether or not it has been
        /// downloaded.
        /// </summary>
        public void Update() => Update(false);

        /// <summary>
        /// With onlyIfDownloaded true, as the automatic path passes, IsUpdateDownloaded must also
        /// be set; for example, an update that is available but not yet downloaded only logs
        /// UpdateNotDownloaded.
        /// </summary>
        private void Update(bool onlyIfDownloaded)
        {
            AccessoriesIntegrationEventSource.Log.UpdateStarted();
            try
            {
                if (IsUpdateAvailable && (!onlyIfDownloaded || IsUpdateDownloaded))
                {
                    // Listeners are told before the store URL is refreshed and the update is
                    // executed.
                    _dailyUseNotificationClient.NotifyUpdateStarted();
                    _updateAgent.UpdateAPStoreUrl();
                    _updateAgent.ExecuteUpdate();
                }
                else AccessoriesIntegrationEventSource.Log.UpdateNotDownloaded();
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the customer id claim is added to that thread's
        /// principal before the calls below; a customer id of zero or less leaves the principal
        /// unchanged.
        /// </summary>
        private async Task NotifyUpdateAvailableAsync(Action downloadFunc, Action updateFunc)
        {
            if (SecuritySettings.Instance.CustomerId > 0)
            {
                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(SecuritySettings.Instance.CustomerId);
            }
            try
            {
                // Checked again because a not-available event may have cleared the flag after this
                // task was queued.
                if (IsUpdateAvailable)
                {
                    _dailyUseNotificationClient.NotifyUpdateAvailable();
                    AccessoriesIntegrationEventSource.Log.NewUpdateAvailableNotifiedToSignalRListeners();
                    // The two gates are independent: the download check runs first, and the
                    // auto-update check runs even when no download was started. Because
                    // downloadFunc only starts a task, updateFunc sees the downloaded flag as it
                    // stands at that moment.
                    if (await ShouldStartDownloadUpdateAsync())
                    {
                        downloadFunc?.Invoke();
                    }
                    if (await ShouldStartAutoUpdateAsync())
                    {
                        updateFunc?.Invoke();
                    }
                }
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.UpdateNotificationFailed();
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        }

        private void NotifyUpdateNotAvailable()
        {
            try
            {
                _dailyUseNotificationClient.NotifyUpdateNotAvailable();
                AccessoriesIntegrationEventSource.Log.UpdateNotAvailableNotifiedToSignalRListeners();
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.UpdateNotAvailableNotificationFailed();
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// Returns true only when the time window is open, the attempt has been recorded, the host
        /// grants the needed privileges and the started system event is created. The attempt is
        /// persisted before the privilege checks, so a privilege failure still uses up an attempt.
        /// </summary>
        protected async Task<bool> ShouldStartAutoUpdateAsync()
        {
            AutoUpdateLastTry autoUpdateLastTry = GetAutoUpdateLastTry();
            if (await IsTimeToStartAutoUpdateAsync(autoUpdateLastTry).ConfigureAwait(false) == false) return false;
            // Next attempt number, null while there is no count. It resets to 0 when there is no
            // count, or when a positive count is over 23 hours old: count 1 with the last try 30
            // hours ago becomes 0, and with the last try 2 hours ago it becomes 2. A count of 0 is
            // never reset and becomes 1.
            int? retryCount = autoUpdateLastTry.RetryCount + 1;
            if (!autoUpdateLastTry.RetryCount.HasValue || (autoUpdateLastTry.RetryCount > 0 && autoUpdateLastTry.LastTry.AddHours(23) < _dateTimeService.GetUtcNow()))
            {
                retryCount = 0;
            }
            SetAutoUpdateLastTry(_dateTimeService.GetUtcNow(), retryCount);
            // The registry policy and administrator membership must both hold; otherwise a
            // missing-privileges system event is raised and no update starts.
            if (!ValidateAutoUpdateRegistrySettings() || !ValidateCurrentUserIsMemberOfAdministratorsGroup())
            {
                await _shopFloorInterfaceRequestService.CreateAutoUpdateMissingPrivilegesSystemEventAsync().ConfigureAwait(false);
                return false;
            }
            return await _shopFloorInterfaceRequestService.CreateAutoUpdateStartedSystemEventAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Virtual, so a derived class can replace it. ConsentPromptBehaviorAdmin must parse as an
        /// integer equal to 0, the Windows setting under which administrators are elevated without
        /// a consent prompt; a missing or non-numeric value also fails.
        /// </summary>
        protected virtual bool ValidateAutoUpdateRegistrySettings()
        {
            try
            {
                string config = RegistryHelper.GetKeyValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "ConsentPromptBehaviorAdmin");
                if (!int.TryParse(config, out int value) || value != 0)
                {
                    // Logs the expected 0 and the actual value; TryParse leaves the value at 0
                    // when parsing fails.
                    AccessoriesIntegrationEventSource.Log.AutoUpdateCannotBePerformedUACMissing(0, value);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
                return false;
            }
        }

        /// <summary>
        /// Looks for the BUILTIN\Administrators SID as a substring of any claim value of the
        /// current Windows principal; a null identity or any exception counts as not a member.
        /// </summary>
        protected virtual bool ValidateCurrentUserIsMemberOfAdministratorsGroup()
        {
            try
            {
                var identity = WindowsIdentity.GetCurrent();
                if(identity != null)
                {
                    // SID Reference: https://docs.microsoft.com/en-us/troubleshoot/windows-server/identity/security-identifiers-in-windows
                    var administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).ToString();
                    if (!new WindowsPrincipal(identity).UserClaims.Any(claim => claim.Value?.Contains(administratorsSid) == true))
                    {
                        AccessoriesIntegrationEventSource.Log.AutoUpdateCannotBePerformedNotMemberOfAdministratorsGroup(identity.Name);
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
                return false;
            }
        }

        /// <summary>
        /// Each failing gate logs its reason and returns false; the remote start-time and time-zone
        /// calls are made only after the on-premise check passes.
        /// </summary>
        private async Task<bool> IsTimeToStartAutoUpdateAsync(AutoUpdateLastTry autoUpdateLastTry)
        {
            // By design decision auto-update is only supported for on-premise
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateCheckIgnoredForCloudInstallations();
                return false;
            }

            // A null start time means no auto-update time is available, so no automatic update
            // runs.
            TimeSpan? startTime = await _shopFloorInterfaceRequestService.GetAutoUpdateStartTimeAsync().ConfigureAwait(false);
            if (!startTime.HasValue)
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateIsNotConfiguredOrFailed();
                return false;
            }

            var now = _dateTimeService.GetUtcNow();
            // Honors the earliest auto-update time that came with the available event.
            if (AutoUpdateFrom.HasValue && AutoUpdateFrom > now)
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateWillBeAvailableForCustomer(Thread.CurrentPrincipal.GetCustomerId(), AutoUpdateFrom.ToString());
                return false;
            }

            // Three attempts (counts 0, 1 and 2) are allowed; once the count reaches 2, further
            // tries wait until 23 hours after the last one.
            const int ret = 2;
            if (autoUpdateLastTry.RetryCount >= ret && autoUpdateLastTry.LastTry.AddHours(23) > now)
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateRetriesExceeded(autoUpdateLastTry.LastTry.ToString());
                return false;
            }

            // Today's UTC date with the configured hour and minute; seconds are dropped.
            var updateTime = new DateTimeOffset(now.Year, now.Month, now.Day, startTime.Value.Hours, startTime.Value.Minutes, 0, TimeSpan.Zero);
            var customerTimeZoneInfo = await _shopFloorInterfaceRequestService.GetTimeZoneAsync().ConfigureAwait(false);
            if (customerTimeZoneInfo == null)
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateCustomerTimeZoneCannotBeObtained();
                return false;
            }
            // Converted through the customer's time zone id and daylight-saving flag; only the
            // hour and minute of the result are used.
            DateTimeOffset customerConvertedTimeNow = updateTime.GetUtcDateTime(customerTimeZoneInfo.Id, customerTimeZoneInfo.SupportDaylightSaving);
            var halfRangeSize = AutoUpdateRangeSize.TotalMilliseconds / 2;
            // start is the window's midpoint, the converted time plus 30 minutes. It is not
            // wrapped, so it can exceed 24 hours. end is the current UTC time of day.
            var start = new TimeSpan(customerConvertedTimeNow.Hour, customerConvertedTimeNow.Minute, 0) + TimeSpan.FromMilliseconds(halfRangeSize);
            var end = new TimeSpan(now.Hour, now.Minute, 0);

            AccessoriesIntegrationEventSource.Log.AutoUpdateCheckPerformed(
                startTime.ToString(),
                $"{customerTimeZoneInfo.Id} (dayLightSupport={customerTimeZoneInfo.SupportDaylightSaving})",
                start.ToString(),
                end.ToString());

            // Circular distance between now and the midpoint, trying start, start plus 24 h and
            // start minus 24 h, so windows that cross midnight work. For example, converted 23:40
            // gives start 24:10, and now 00:05 measured against 00:10 gives 5 minutes.
            var shortest = Math.Min(
                Math.Abs((end - start).TotalMilliseconds),
                Math.Min(
                    Math.Abs((end - start.Add(TimeSpan.FromHours(24))).TotalMilliseconds),
                    Math.Abs((end - start.Subtract(TimeSpan.FromHours(24))).TotalMilliseconds)));

            // Must be strictly less than 30 minutes from the midpoint, which means between the
            // converted time and one hour after it. With converted 02:00, now 02:10 is 20 minutes
            // away and starts; now 03:05 is 35 minutes away and waits.
            if (shortest < halfRangeSize)
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateAvailableWithinTimeRange();
                return true;
            }

            AccessoriesIntegrationEventSource.Log.AutoUpdateWaiting(start.ToString());
            return false;
        }

        /// <summary>
        /// A record read from the blob is returned without being cached, so calls reread it until a
        /// setter stores one. Any read or parse failure yields a cached default with LastTry one
        /// year back and no count.
        /// </summary>
        private AutoUpdateLastTry GetAutoUpdateLastTry()
        {
            if (LastAutoUpdateTry != null) return LastAutoUpdateTry;
            try
            {
                return JsonConvert.DeserializeObject<AutoUpdateLastTry>(_blobClient.DownloadText(AutoUpdatePersistentInfoFileName, AutoUpdatePersistentInfoFolderName));
            }
            catch
            {
                AccessoriesIntegrationEventSource.Log.AutoUpdateLastTryNotFound();
                LastAutoUpdateTry = new AutoUpdateLastTry()
                {
                    LastTry = _dateTimeService.GetUtcNow().AddYears(-1)
                };
                return LastAutoUpdateTry;
            }
        }

        /// <summary>
        /// The cache is replaced before the upload, so an upload failure is only logged and the
        /// in-memory record still governs later checks.
        /// </summary>
        private void SetAutoUpdateLastTry(DateTimeOffset autoUpdateTry, int? retryCount = null)
        {
            LastAutoUpdateTry = new AutoUpdateLastTry()
            {
                LastTry = autoUpdateTry,
                RetryCount = retryCount
            };

            try
            {
                _blobClient.UploadText(AutoUpdatePersistentInfoFileName, AutoUpdatePersistentInfoFolderName, JsonConvert.SerializeObject(LastAutoUpdateTry));
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// False when no download has been started; otherwise true only while the task has not
        /// finished in any state.
        /// </summary>
        private bool IsDownloadUpdateRunning =>
            _downloadUpdateTask != null
            && !_downloadUpdateTask.IsCanceled
            && !_downloadUpdateTask.IsCompleted
            && !_downloadUpdateTask.IsFaulted;

        /// <summary>
        /// Returns true and records an attempt only when IsTimeToStartDownloadUpdateAsync allows
        /// it; unlike the auto-update path, it raises no system events and checks no privileges.
        /// </summary>
        private async Task<bool> ShouldStartDownloadUpdateAsync()
        {
            DownloadUpdateLastTry downloadUpdateLastTry = GetDownloadUpdateLastTry();
            var now = _dateTimeService.GetUtcNow();
            // When both the last try and the scheduled first try are over 23 hours old, a new
            // cycle starts: the first try becomes now plus a random 1 to max-1 minutes, so a
            // setting of 10 gives 1 to 9. The floor of 1 keeps Random.Next from getting a max
            // below its min, and with 1 the delay is exactly 1 minute.
            if (downloadUpdateLastTry.LastTry.AddHours(23) < now && downloadUpdateLastTry.FirstTry.AddHours(23) < now)
            {
                var maxRandom = (AutoUpdateSettings.Instance.MaxDownloadUpdatesScheduleMinutes > 1) ? AutoUpdateSettings.Instance.MaxDownloadUpdatesScheduleMinutes : 1;
                downloadUpdateLastTry.FirstTry = now.AddMinutes(_random.Next(1, maxRandom));
                // Cached so the chosen first try lasts until the next attempt is recorded;
                // FirstTry is not serialized, so it reads as its default after a reload.
                LastDownloadUpdateTry = downloadUpdateLastTry;
            }
            if (await IsTimeToStartDownloadUpdateAsync(downloadUpdateLastTry).ConfigureAwait(false) == false) return false;
            // Same counting rules as the auto-update path.
            int? retryCount = downloadUpdateLastTry.RetryCount + 1;
            if (!downloadUpdateLastTry.RetryCount.HasValue || (downloadUpdateLastTry.RetryCount > 0 && downloadUpdateLastTry.LastTry.AddHours(23) < _dateTimeService.GetUtcNow()))
            {
                retryCount = 0;
            }
            // The new record carries no FirstTry, so that value reverts to its default.
            SetDownloadUpdateLastTry(_dateTimeService.GetUtcNow(), retryCount);
            return true;
        }

        /// <summary>
        /// Checks run in this order: configured start time, already downloaded, download in
        /// progress, on-premise connectivity, admin portal not on-premise, retry limit, and finally
        /// whether the scheduled first try has passed. The start time is only tested for presence.
        /// </summary>
        private async Task<bool> IsTimeToStartDownloadUpdateAsync(DownloadUpdateLastTry downloadUpdateLastTry)
        {
            TimeSpan? startTime = await _shopFloorInterfaceRequestService.GetAutoUpdateStartTimeAsync().ConfigureAwait(false);
            if (!startTime.HasValue)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateIsNotConfigured();
                return false;
            }
            if (IsUpdateDownloaded)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateAlreadyDone();
                return false;
            }
            if (IsDownloadUpdateRunning)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateRunning();
                return false;
            }
            // By design decision auto-update is only supported for on-premise
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateIgnoredForCloudInstallations();
                return false;
            }

            // Asked only once; the cast below relies on this having filled the field.
            if (_apIsOnPremise == null)
            {
                _apIsOnPremise = await ClientUpdateHelper.IsAdminPortalOnPremiseAsync().ConfigureAwait(false);
            }
            if ((bool)_apIsOnPremise)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateIgnoredForAdminiPortalOnPremInstallations();
                return false;
            }

            var firstTryDownload = downloadUpdateLastTry.FirstTry;
            var now = _dateTimeService.GetUtcNow();
            const int ret = 2;
            if (downloadUpdateLastTry.RetryCount >= ret && downloadUpdateLastTry.LastTry.AddHours(23) > now)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateRetriesExceeded(downloadUpdateLastTry.LastTry.ToString());
                return false;
            }

            // The download starts once the random delay from the cycle start has passed, at any
            // time of day.
            if (firstTryDownload < now)
            {
                AccessoriesIntegrationEventSource.Log.DownloadUpdateAvailableWithinTimeRange();
                return true;
            }

            AccessoriesIntegrationEventSource.Log.DownloadUpdateWaiting(firstTryDownload.ToString());
            return false;
        }

        /// <summary>
        /// Starts the download on a thread-pool task without waiting for it; the stored task lets
        /// IsDownloadUpdateRunning prevent overlapping downloads.
        /// </summary>
        private void StartDownloadUpdate()
        {
            _downloadUpdateTask = Task.Run(() =>
            {
                try
                {
                    _updateAgent.DownloadUpdate();
                    IsUpdateDownloaded = true;
                }
                catch (ClientUpdateException cue)
                {
                    // An update-client failure is logged as information only, and the flag is
                    // cleared so a later cycle passes the already-downloaded check.
                    AccessoriesIntegrationEventSource.Log.Info(cue.Message);
                    IsUpdateDownloaded = false;
                }
                catch (Exception e) when (e is InvalidOperationException || e is NotSupportedException)
                {
                    // Other exception types escape and fault the task, leaving IsUpdateDownloaded
                    // unchanged.
                    AccessoriesIntegrationEventSource.Log.Failure(e);
                    IsUpdateDownloaded = false;
                }
            });
        }

        /// <summary>
        /// Same caching rules as GetAutoUpdateLastTry, but reads its own blob in the shared folder;
        /// the default has LastTry a year back and FirstTry at its default, so a new cycle starts
        /// at once.
        /// </summary>
        private DownloadUpdateLastTry GetDownloadUpdateLastTry()
        {
            if (LastDownloadUpdateTry != null) return LastDownloadUpdateTry;
            try
            {
                return JsonConvert.DeserializeObject<DownloadUpdateLastTry>(_blobClient.DownloadText(DownloadUpdatePersistentInfoFileName, AutoUpdatePersistentInfoFolderName));
            }
            catch
            {
                LastDownloadUpdateTry = new DownloadUpdateLastTry()
                {
                    LastTry = _dateTimeService.GetUtcNow().AddYears(-1)
                };
                return LastDownloadUpdateTry;
            }
        }

        /// <summary>
        /// Replaces the cached record, without FirstTry, before uploading; upload failures are only
        /// logged.
        /// </summary>
        private void SetDownloadUpdateLastTry(DateTimeOffset lastTry, int? retryCount = null)
        {
            LastDownloadUpdateTry = new DownloadUpdateLastTry() { LastTry = lastTry, RetryCount = retryCount };
            try
            {
                _blobClient.UploadText(DownloadUpdatePersistentInfoFileName, AutoUpdatePersistentInfoFolderName, JsonConvert.SerializeObject(LastDownloadUpdateTry));
            }
            catch (Exception e)
            {
                AccessoriesIntegrationEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// Persisted last-try state: the time of the latest attempt and its attempt number, which
        /// is null before any counted attempt.
        /// </summary>
        private class AutoUpdateLastTry
        {
            public DateTimeOffset LastTry { get; set; }
            public int? RetryCount { get; set; }
        }

        /// <summary>
        /// Adds the scheduled first download time, which stays in memory only because JSON
        /// serialization skips it.
        /// </summary>
        private class DownloadUpdateLastTry : AutoUpdateLastTry
        {
            [JsonIgnore]
            public DateTimeOffset FirstTry { get; set; }
        }
    }
}

/*
 * Manages devices on top of StockEntityService, keeping each device's separately stored settings,
 * information, storage devices and item assignments in step with the device row. It also asks the
 * shop floor notifications client to synchronize after changes. Add saves the device first, then
 * adds its settings and information under the device's Id. Locking is two-step: RequestDeviceLock
 * or RequestDeviceUnlock sets a requested status and forces a sync, and ConfirmDeviceLockStatus
 * later turns that status into Locked or Connected. Every DeviceInformation write goes through
 * SaveDeviceInformation, which retries on concurrency conflicts and reapplies a change delegate.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Notifications.Client.Administration;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Synchronization;
using Eldatix.TorvaNia.Synchronization.Administration.Data.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class DeviceService : StockEntityService<Device>, IDeviceService
    {
        private readonly IStorageDeviceService _storageDeviceService;
        private readonly IDeviceInformationService _deviceInformationService;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private readonly IShopFloorNotificationsClient _shopFloorNotificationsClient;
        private readonly IItemDeviceAssignmentService _itemDeviceAssignmentService;
        /// <summary>
        /// Read directly in ConfirmDeviceOnline to find pending entity change records for a device.
        /// </summary>
        private readonly SynchronizationAdministrationDbContext _synchronizationAdministrationDbContext;

        public DeviceService(IDeviceRepository repository,
            IStorageDeviceService storageDeviceService, IDeviceInformationService deviceInformationService,
            IDeviceSettingsService deviceSettingsService, IShopFloorNotificationsClient shopFloorNotificationsClient, IItemDeviceAssignmentService itemDeviceAssignmentService, SynchronizationAdministrationDbContext synchronizationAdministrationDbContext,
            ObjectCopier copier)
            : base(repository, copier)
        {
            _storageDeviceService = storageDeviceService;
            _deviceInformationService = deviceInformationService;
            _deviceSettingsService = deviceSettingsService;
            _shopFloorNotificationsClient = shopFloorNotificationsClient;
            _itemDeviceAssignmentService = itemDeviceAssignmentService;
            _synchronizationAdministrationDbContext = synchronizationAdministrationDbContext;
        }

        public override void Add(Device item)
        {
            // Settings and information are taken off the device and nulled so base.Add stores only
            // the device row. A null one is replaced by a new empty instance, so every added
            // device gets one of each.
            var deviceInformation = item.DeviceInformation ?? new DeviceInformation();
            var deviceSettings = item.DeviceSettings ?? new DeviceSettings();
            item.DeviceInformation = null;
            item.DeviceSettings = null;
            item.StorageDevices = item.StorageDevices ?? new List<StorageDevice>();
            item.CatalogItemQuantityPreferenceses = item.CatalogItemQuantityPreferenceses ?? new List<ItemDeviceAssignment>();

            // An empty Id gets a new repository Id. An Id containing "#ID#" has that marker
            // replaced by a generated Id, so "dev-#ID#" becomes "dev-" plus the new Id. Any other
            // Id is kept.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            else if (item.Id.Contains("#ID#"))
            {
                item.Id = item.Id.Replace("#ID#", Repository.GetId());
            }
            base.Add(item);

            // The dependents are added only after the device row is stored, each pointing to it
            // through DeviceId.
            deviceSettings.DeviceId = item.Id;
            _deviceSettingsService.Add(deviceSettings);

            deviceInformation.DeviceId = item.Id;
            _deviceInformationService.Add(deviceInformation);

            if (item.IsCloud)
            {
                // Synchronization is forced only for cloud devices, and the returned task is not
                // awaited here, unlike in Delete.
                _shopFloorNotificationsClient.ForceSynchronizationAsync(item.Id);
            }
        }

        public override bool Update(Device item, string id)
        {
            // Information is never written through this method. Settings, when given, are updated
            // through their own service under the Id of the stored device's settings, so the
            // stored device and its settings must exist.
            item.DeviceInformation = null;
            if (item.DeviceSettings != null)
            {
                var deviceSettings = item.DeviceSettings;
                item.DeviceSettings = null;
                deviceSettings.DeviceId = item.Id;
                var oldDevice = Repository.Get(id);
                _deviceSettingsService.Update(deviceSettings, oldDevice.DeviceSettings.Id);
            }

            return base.Update(item, id);
        }

        public override bool Delete(string id)
        {
            // Single throws when no device has this id, so an unknown id raises an exception
            // instead of returning false.
            var device = Get().Single(d => d.Id == id);
            return Delete(device);
        }

        public override bool Delete(Device item)
        {
            // Storage devices and item assignments are removed before the device row. ToArray
            // reads the full list before any deletion starts.
            foreach (var storageDevice in _storageDeviceService.Get().Where(x => x.DeviceId == item.Id).ToArray())
            {
                _storageDeviceService.Delete(storageDevice.Id);
            }

            foreach (var defaultQuantityPerItem in _itemDeviceAssignmentService.Get().Where(x => x.DeviceId == item.Id).ToArray())
            {
                _itemDeviceAssignmentService.Delete(defaultQuantityPerItem.Id);
            }

            // Information and settings are deleted only if they are loaded on the passed device.
            if (item.DeviceInformation != null)
            {
                _deviceInformationService.Delete(item.DeviceInformation);
            }

            if (item.DeviceSettings != null)
            {
                _deviceSettingsService.Delete(item.DeviceSettings);
            }

            var isDeleted = base.Delete(item);
            if (isDeleted)
            {
                // Synchronization runs only after a successful delete, and this call blocks until
                // it finishes.
                _shopFloorNotificationsClient.ForceSynchronizationAsync(item.Id, item.IsCloud).Wait();
            }

            return isDeleted;
        }

        private bool ChangeDeviceStatus(string deviceId, DeviceStatus deviceStatus)
        {
            // Returns false when the device has no information record. The status is set on the
            // object and again in the delegate, so a retry after a conflict reapplies it over
            // fresh database values.
            var deviceInformation = _deviceInformationService.Get().SingleOrDefault(x => x.DeviceId == deviceId);

            if (deviceInformation == null)
            {
                return false;
            }

            deviceInformation.Status = deviceStatus;

            return SaveDeviceInformation(deviceInformation, info =>
            {
                info.Status = deviceStatus;
            });
        }

        public bool RequestDeviceLock(string deviceId)
        {
            if (ChangeDeviceStatus(deviceId, DeviceStatus.LockRequested))
            {
                // The request is saved first and a changes-only sync is awaited. With no
                // information record, no sync is sent and false is returned.
                _shopFloorNotificationsClient.ForceSynchronizationAsync(deviceId, changesOnly: true).Wait();
                return true;
            }

            return false;
        }

        public bool RequestDeviceUnlock(string deviceId)
        {
            if (ChangeDeviceStatus(deviceId, DeviceStatus.UnlockRequested))
            {
                _shopFloorNotificationsClient.ForceSynchronizationAsync(deviceId, changesOnly: true).Wait();
                return true;
            }

            return false;
        }

        public void ConfirmSynchronizationStatus(string deviceId, bool inProgress)
        {
            var deviceInformation = _deviceInformationService.Get().SingleOrDefault(x => x.DeviceId == deviceId);

            // Failures are logged, not thrown: both a missing record and a failed save end in a
            // log entry.
            if (deviceInformation == null)
            {
                StockEventSource.AdministrationLog.SynchronizationStatusUpdateFailed(Thread.CurrentPrincipal.GetCustomerId(), deviceId, inProgress, "DeviceInformation not found");
                return;
            }

            deviceInformation.IsSynchronizationInProgress = inProgress;
            if (!SaveDeviceInformation(deviceInformation, info => info.IsSynchronizationInProgress = inProgress))
            {
                StockEventSource.AdministrationLog.SynchronizationStatusUpdateFailed(Thread.CurrentPrincipal.GetCustomerId(), deviceId, inProgress, "DeviceInformation update failed");
            }
            else
            {
                StockEventSource.AdministrationLog.SynchronizationStatusUpdated(Thread.CurrentPrincipal.GetCustomerId(), deviceId, inProgress);
            }
        }

        public bool CheckSynchronizationStatusInProgress(string deviceId = null)
        {
            // With no id, returns whether any device is synchronizing. With an id, returns that
            // device's flag, or false if it has no record.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return _deviceInformationService.Get().Any(d => d.IsSynchronizationInProgress);
            }

            return _deviceInformationService.Get().Where(d => d.DeviceId == deviceId).Select(d => d.IsSynchronizationInProgress).SingleOrDefault();
        }

        public bool? IsDeviceOnline(string deviceId)
        {
            // Cloud devices, found by id, answer true at once. Any other id, including an unknown
            // one, triggers an online-confirmation request that is not awaited, and the method
            // returns null.
            if ((Repository.Get(deviceId)?.IsCloud).GetValueOrDefault())
            {
                return true;
            }

            _shopFloorNotificationsClient.RequireOnlineConfirmationAsync(deviceId);
            return null;
        }

        public void ConfirmDeviceOnline(string deviceId, string userName, long? lastSfiChange)
        {
            // One query loads the information together with the device's IsCloud and
            // SynchronizationType.
            var tmpResult = _deviceInformationService
                .Get()
                .Where(x => x.DeviceId == deviceId)
                .Select(x => new { Value = x, x.Device.IsCloud, x.Device.DeviceSettings.SynchronizationType })
                .SingleOrDefault();
            if (tmpResult?.Value != null)
            {
                // The update is applied to a deep copy, so the checks below still see the Status
                // and ApChangesLastSynchronizedOn values as first read.
                var deviceInformation = tmpResult.Value.DeepCopy();

                void UpdateAction(DeviceInformation info)
                {
                    // lastSfiChange is read as UTC ticks; a null value clears the stored time.
                    info.LastSfiChangeOn = lastSfiChange.HasValue ? (DateTimeOffset?)new DateTimeOffset(lastSfiChange.Value, TimeSpan.Zero) : null;
                    info.LastHeartbeatOn = DateTimeOffset.UtcNow;
                }

                UpdateAction(deviceInformation);
                SaveDeviceInformation(deviceInformation, UpdateAction);

                // Pending changes are pushed on heartbeat only for manually synchronized devices
                // that are not Monitored.
                if (tmpResult.SynchronizationType == SynchronizationType.Manual && tmpResult.Value.Status != DeviceStatus.Monitored)
                {
                    var customerId = Thread.CurrentPrincipal.GetCustomerId();
                    // Selects this customer's change records that target this device or all
                    // devices (null or empty DeviceId). They must be newer than the last
                    // AP-changes sync; a device never synced takes every record.
                    var lastEntityChanges = _synchronizationAdministrationDbContext.LastEntityChanges
                        .Where(x => x.CustomerId == customerId && (x.DeviceId == deviceId || x.DeviceId == null || x.DeviceId == string.Empty))
                        .Where(x => x.LastModified > (tmpResult.Value.ApChangesLastSynchronizedOn ?? DateTimeOffset.MinValue))
                        .OrderByDescending(x => x.LastModified).ToArray();

                    if (lastEntityChanges.Any())
                    {
                        // The oldest and newest timestamps bound the range passed to the device as
                        // UTC ticks.
                        var minLastModified = lastEntityChanges.Min(x => x.LastModified);
                        var maxLastModified = lastEntityChanges.Max(x => x.LastModified);
                        StockEventSource.AdministrationLog.ForcingDeviceSynchornizationChangesBecauseDeviceHeartbeat(customerId, deviceId, string.Join(", ", lastEntityChanges.Select(x => $"{x}")));
                        _shopFloorNotificationsClient.NotifySynchronizationChangesAsync(deviceId, tmpResult.IsCloud, minLastModified.UtcTicks, maxLastModified.UtcTicks);
                    }
                }
            }

            // Sent even when no information record was found.
            StockNotificationClient.Instance.NotifyDeviceOnlineAsync(userName, deviceId, CancellationToken.None);
        }

        public DeviceStatus ConfirmDeviceLockStatus(string userName, string deviceId)
        {
            StockEventSource.AdministrationLog.ForcedSynchronizationOfDeviceFinished(deviceId, Thread.CurrentPrincipal.GetCustomerId(), userName);

            // Single throws when the device has no information record.
            var deviceInformation = _deviceInformationService.Get().Single(x => x.DeviceId == deviceId);
            var deviceStatus = deviceInformation.Status;

            // A LockRequested device becomes Locked only if the save succeeds; if it fails,
            // LockRequested is returned and no notification is sent. The unlock branch works the
            // same way with UnlockRequested and Connected.
            if (deviceInformation.Status == DeviceStatus.LockRequested && ChangeDeviceStatus(deviceId, DeviceStatus.Locked))
            {
                deviceStatus = DeviceStatus.Locked;
            }
            else if (deviceInformation.Status == DeviceStatus.UnlockRequested && ChangeDeviceStatus(deviceId, DeviceStatus.Connected))
            {
                deviceStatus = DeviceStatus.Connected;
            }

            // The unlock notification is also sent when the status was already Connected before
            // this call.
            if (deviceStatus == DeviceStatus.Connected)
            {
                StockNotificationClient.Instance.NotifyDeviceUnlocked(userName, deviceId);
            }
            else if (deviceStatus == DeviceStatus.Locked)
            {
                StockNotificationClient.Instance.NotifyDeviceLocked(userName, deviceId);
            }

            return deviceStatus;
        }

        private bool SaveDeviceInformation(DeviceInformation deviceInformation, Action<DeviceInformation> updateAction)
        {
            // Postincrement runs the loop with counts 1, 2 and 3, giving at most three attempts.
            // After the third conflict the count is 4, so the failure is logged and false is
            // returned. Exceptions other than concurrency conflicts propagate to the caller.
            var retryCount = 1;
            while (retryCount++ <= 3)
            {
                try
                {
                    return _deviceInformationService.Update(deviceInformation, deviceInformation.Id);
                }
                catch (Exception exception) when (exception.IsDbUpdateConcurrencyException())
                {
                    if (retryCount > 3)
                    {
                        StockEventSource.AdministrationLog.Failure("Resolving db update concurrency of 'DeviceInformation' failed after maximum of 3 retries.");
                        return false;
                    }

                    // After ResolveDbUpdateConcurrencyExceptionAsDatabaseWin handles the conflict,
                    // updateAction reapplies the caller's change before the next attempt.
                    exception.ResolveDbUpdateConcurrencyExceptionAsDatabaseWin();
                    updateAction(deviceInformation);
                }
            }
            return false;
        }
    }
}

/*
 * Keeps a stored status record per device and refreshes it from device reports. A report goes
 * through AddOrUpdate, which stamps a heartbeat, takes the stored row's version, and then either
 * updates that row or creates a new one. Concurrency and key conflicts are retried. After a
 * successful write it may schedule a one-time verification task for pull-synchronized devices,
 * records a system event when a delayed-synchronization flag clears, and raises a stock event.
 * Remove resets the reported fields and keeps the row.
 */
using System;
using System.Threading;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Eldatix.TorvaNia.Stock.Services
{
	public class DeviceInformationService : StockEntityService<DeviceInformation>, IDeviceInformationService
	{
	    private readonly IScheduleService _scheduleService;
	    private readonly IGeneralSettingsService _generalSettingsService;
	    private readonly ISystemEventService _systemEventService;
		private readonly StockEventSource _eventSource;
		
		public DeviceInformationService(
			IScheduleService scheduleService,
            IGeneralSettingsService generalSettingsService,
            ISystemEventService systemEventService,
			IDeviceInformationRepository repository,
			ObjectCopier copier, 
			StockEventSource eventSource)
            : base(repository, copier, null)
		{
            _scheduleService = scheduleService;
            _generalSettingsService = generalSettingsService;
			_systemEventService = systemEventService;
			_eventSource = eventSource;
		}

        /// <summary>
        /// New records get a generated GUID string id when none is given. They start as
        /// NoConnection and NotRefreshed, whatever the caller set.
        /// </summary>
        public override void Add(DeviceInformation item)
        {
            if (item.Id == null)
                item.Id = Guid.NewGuid().ToString();

            item.Status = DeviceStatus.NoConnection;
            item.RemoteControlInformationStatus = RemoteControlInformationStatus.NotRefreshed;
		    
            base.Add(item);
        }

	    /// <summary>
	    /// Nothing is deleted here. The device-reported fields are blanked, and the row is written
	    /// through the repository, not through this service's Update. The repository's result is
	    /// returned.
	    /// </summary>
	    public bool Remove(DeviceInformation item)
	    {
	        item.ApplicationVersion = null;
	        item.LastSynchronizedOn = null;
	        item.MacAddress = null;
	        item.Status = DeviceStatus.NoConnection;
	        item.OperatingSystem = null;
	        item.Proxy = null;
	        item.RemoteControlInformation = null;
	        item.LastHeartbeatOn = null;
	        item.ApChangesLastSynchronizedOn = null;
	        item.SfiChangesLastSynchronizedOn = null;
	        item.LastSfiChangeOn = null;
	        item.IsSynchronizationDelayed = false;

	        return Repository.Update(item, item.Id);
	    }

        /// <summary>
        /// tryNumber counts attempts. The catch filter only matches while tryNumber is below 3, so
        /// there are at most three attempts, and a conflict on the third attempt propagates to the
        /// caller.
        /// </summary>
        private bool AddOrUpdate(DeviceInformation item, int tryNumber = 1)
        {
            try
            {
                item.LastHeartbeatOn = DateTimeOffset.UtcNow;

                var currentItem = Repository.Get(item.Id);

                if (currentItem != null)
                {
                    // The stored flag is read before Update so its prior value is kept for the
                    // resolved-delay check.
                    var wasSynchronizationDelayed = currentItem.IsSynchronizationDelayed;

                    // The update carries the version just read from the store.
                    item.Version = currentItem.Version;

                    if (Update(item, item.Id))
                    {
                        ScheduleDeviceSynchronizationDelayedTask(wasSynchronizationDelayed, item.Status, currentItem);

                        _eventSource.DeviceInformationSynchronizedAndUpdatedForDevice(Thread.CurrentPrincipal.GetCustomerId(), item.DeviceId);
                        return true;
                    }
                    return false;
                }

                // Newly created records start at version 1.
                item.Version = 1;

                Add(item);

                // The row is re-read after Add so the check works on the stored row. false is
                // passed because a new row had no earlier delayed state.
                ScheduleDeviceSynchronizationDelayedTask(false, item.Status, Repository.Get(item.Id));

                _eventSource.DeviceInformationSynchronizedAndCreatedForDevice(Thread.CurrentPrincipal.GetCustomerId(), item.DeviceId);
                return true;
            }
            catch (Exception e) when (tryNumber < 3 && (e.IsDbUpdateConcurrencyException() || e.IsUniqueKeyConstraintsValidationException() || e.IsPrimaryKeyConstraintsValidationException()))
            {
                // The back-off grows with each attempt: 50 ms after the first and 100 ms after the
                // second. On a retry, an insert that lost a race finds the row and takes the
                // update path.
                Thread.Sleep(50 * tryNumber);
                return AddOrUpdate(item, tryNumber + 1);
            }
        }

        /// <summary>
        /// Public calls always start at attempt 1.
        /// </summary>
        public bool AddOrUpdate(DeviceInformation item)
	    {
	        return AddOrUpdate(item, 1);
	    }

        private void ScheduleDeviceSynchronizationDelayedTask(bool wasSynchronizationDelayed, DeviceStatus newStatus, DeviceInformation entity)
        {
            // A task is scheduled only when the new status is a connected one and the device's
            // settings use Pull synchronization.
            if (newStatus != DeviceStatus.NoConnection && entity.Device?.DeviceSettings?.SynchronizationType == SynchronizationType.Pull)
            {
                // The task is due at now, plus twice the sync period, plus the allowed delay. For
                // example, a 30000 ms period on a cloud device allowed 60 s gives now plus 60 s
                // plus 60 s, which is two minutes.
                _scheduleService.ScheduleOneTimeTask(
                    RunnableTasks.VerifyDeviceSynchronization,
                    Thread.CurrentPrincipal.GetCustomerId(), 
                    entity.DeviceId,
                    DateTimeOffset.UtcNow + TimeSpan.FromMilliseconds(((entity.Device?.DeviceSettings?.SynchronizationPeriodInMilliseconds ?? SynchronizationSettings.Instance.DefaultSynchronizationPeriodInMilliseconds) * 2)) + (entity.Device.IsCloud ? TimeSpan.FromSeconds(ScalabilitySettings.Instance.AllowedCloudDeviceSynchronizationDelayInSeconds) : TimeSpan.FromSeconds(ScalabilitySettings.Instance.AllowedOnPremiseDeviceSynchronizationDelayInSeconds)),
                    _generalSettingsService);
            }

            // The info event is raised only on the change from delayed to not delayed.
            if (wasSynchronizationDelayed && !entity.IsSynchronizationDelayed)
            {
                var systemEvent = SystemEvent.CreateSystemInfoEvent(EventCategory.TcpBulkSynchronization, "ApplicationServices", null, entity.DeviceId,
                    $"Device ({(entity.Device.IsCloud ? "cloud" : "on-premise")}, {entity.DeviceId})  synchronized. Delayed synchronization issue resolved.");

                _systemEventService.Insert(systemEvent);
            }
        }
	}
}

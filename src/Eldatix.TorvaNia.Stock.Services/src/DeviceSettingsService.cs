/*
 * Stores device settings, setting fixed defaults on creation and keeping synchronization fields
 * unchanged on update. The owning device is loaded from the device repository, and for cloud
 * devices four per-user fields are cleared.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class DeviceSettingsService : StockEntityService<DeviceSettings>, IDeviceSettingsService
    {
        private readonly IDeviceRepository _deviceRepository;

        public DeviceSettingsService(IDeviceSettingsRepository repository, IDeviceRepository deviceRepository, ObjectCopier copier)
            : base(repository, copier)
        {
            _deviceRepository = deviceRepository;
        }

        public override void Add(DeviceSettings item)
        {
            var deviceSettings = item;
            // An Id is generated only when null; an empty string is kept.
            if (deviceSettings.Id == null)
            {
                deviceSettings.Id = Guid.NewGuid().ToString();
            }

            // These defaults overwrite any values the caller supplied.
            item.ShowOccupiedLocationsDuringAssign = true;
            item.SynchronizationPeriodInMilliseconds = SynchronizationSettings.Instance.DefaultSynchronizationPeriodInMilliseconds;
            item.SynchronizationType = SynchronizationType.Manual;

            // If no device is found, Device is null and no fields are cleared.
            item.Device = _deviceRepository.Get(item.DeviceId);
            if (item.Device?.IsCloud == true)
            {
                CleanCloudDeviceSettings(item);
            }

            base.Add(item);
        }

        protected override bool Update(DeviceSettings item, string id, string[] properties)
        {
            item.Device = _deviceRepository.Get(item.DeviceId);
            var oldItem = Repository.Get(id);

            // Synchronization type and period always come from the stored row, so updates through
            // this method cannot change them.
            item.SynchronizationType = oldItem.SynchronizationType;
            item.SynchronizationPeriodInMilliseconds = oldItem.SynchronizationPeriodInMilliseconds;

            if (item.Device?.IsCloud == true)
            {
                CleanCloudDeviceSettings(item);
            }

            return base.Update(item, id, properties);
        }

        /// <summary>
        /// Cloud devices keep no logout, language or news feed settings.
        /// </summary>
        private void CleanCloudDeviceSettings(DeviceSettings item)
        {
            item.TimeForLogout = null;
            item.ShouldAutoLogout = null;
            item.Language = null;
            item.IsNewsFeedShown = null;
        }
    }
}

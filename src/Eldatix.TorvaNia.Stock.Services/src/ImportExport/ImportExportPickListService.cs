/*
 * Adapts pick lists for import and export, mainly by converting their target and active-till dates
 * between the configured time zone and their stored form. On export, MapEntity clears any device
 * id the device store cannot name. It also converts both dates using a time zone read once per
 * service instance. On import, Add and Update adjust the dates before passing the instance to the
 * base wrapper.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportPickListService: DataTransferStorageServiceWrapper<PickList, ImportExportPickList>, IImportExportPickListService
    {
        private readonly IDeviceIdStore _deviceIdStore;
        private readonly IGeneralSettingsService _generalSettingsService;

        /// <summary>
        /// Created in the constructor and read only by MapEntity, so the time zone setting is
        /// fetched at most once per instance for exports.
        /// </summary>
        private Lazy<TimeZoneInfoView> _timeZoneInfo;

        public ImportExportPickListService(IPickListService service, ObjectCopier objectCopier, IDeviceIdStore deviceIdStore,
            IGeneralSettingsService generalSettingsService)
            : base(service, objectCopier)
        {
            _deviceIdStore = deviceIdStore;
            _generalSettingsService = generalSettingsService;
            _timeZoneInfo = new Lazy<TimeZoneInfoView>(() =>
            {
                return _generalSettingsService.CurrentTimeZone();
            });
        }

        public override ImportExportPickList SetupInstance(Domain.Services.Contracts.IImportedInstance importedInstance)
        {
            return Setup((ImportExportPickList)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));
        }

        protected override ImportExportPickList MapEntity(PickList entity)
        {
            var instance = base.MapEntity(entity);

            // A device whose name the store cannot find is exported with no DeviceId.
            if (_deviceIdStore.GetDeviceName(entity.DeviceId) == null)
            {
                instance.DeviceId = null;
            }

            if (instance.TargetDate.HasValue)
            {
                instance.TargetDate = instance.TargetDate.GetCurrentDateTime(_timeZoneInfo.Value.Id, _timeZoneInfo.Value.SupportDaylightSaving);
            }

            if (instance.ActiveTillDate.HasValue)
            {
                instance.ActiveTillDate = instance.ActiveTillDate.GetCurrentDateTime(_timeZoneInfo.Value.Id, _timeZoneInfo.Value.SupportDaylightSaving);
            }

            return instance;
        }

        public override void Add(ImportExportPickList instance)
        {
            // Runs before base.Add so the dates are already converted when stored.
            UpdateTargetDateTimeZone(instance);
            base.Add(instance);
        }

        public override bool Update(ImportExportPickList instance, string id)
        {
            UpdateTargetDateTimeZone(instance);
            return base.Update(instance, id);
        }

        private void UpdateTargetDateTimeZone(ImportExportPickList instance)
        {
            if (instance.TargetDate.HasValue)
            {
                // The import path reads the time zone setting again on each call instead of using
                // the cached lazy value.
                var timeZoneInfo = _generalSettingsService.CurrentTimeZone();
                instance.TargetDate = instance.TargetDate.Value.AdaptToTimeZone(timeZoneInfo.Id, timeZoneInfo.SupportDaylightSaving);
            }
            if (instance.ActiveTillDate.HasValue)
            {
                // A value of exactly midnight is taken as the whole day. Adding one day and
                // subtracting one second turns 00:00:00 into 23:59:59 of the same day before the
                // time-zone conversion. Any other time of day is kept.
                if (instance.ActiveTillDate.Value.TimeOfDay == TimeSpan.Zero)
                {
                    instance.ActiveTillDate = instance.ActiveTillDate.Value.AddDays(1).AddSeconds(-1);
                }

                var timeZoneInfo = _generalSettingsService.CurrentTimeZone();
                instance.ActiveTillDate = instance.ActiveTillDate.Value.AdaptToTimeZone(timeZoneInfo.Id, timeZoneInfo.SupportDaylightSaving);
            }
        }
    }
}

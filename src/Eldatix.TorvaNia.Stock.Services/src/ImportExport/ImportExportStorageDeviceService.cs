/*
 * Adapts the storage device service for import and export, converting between stored StorageDevice
 * entities and ImportExportStorageDevice records. On export, MapEntity turns the stored DeviceId
 * into a device name, counts the device's storage modules as NumberOfTrays and swaps stored
 * manufacturer codes for readable names. On import, SetupInstance and MapWrappedEntity do the
 * reverse through the same device id store and manufacturer mapping.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class
        ImportExportStorageDeviceService : DataTransferStorageServiceWrapper<StorageDevice,
            ImportExportStorageDevice>, IImportExportStorageDeviceService
    {
        /// <summary>
        /// Stored manufacturer codes that export as "Kuway" and "Kuway 2"; any other manufacturer
        /// passes through both mappings unchanged.
        /// </summary>
        private const string Kuway = "NORBETRA-L-05";
        private const string Kuway2 = "NORBETRA-L-05-2";
        private readonly IDeviceIdStore _deviceIdStore;

        public ImportExportStorageDeviceService(IStorageDeviceService service, IDeviceIdStore deviceIdStore, ObjectCopier objectCopier)
          : base(service, objectCopier)
        {
            _deviceIdStore = deviceIdStore;
        }


        public override ImportExportStorageDevice SetupInstance(IImportedInstance importedInstance)
        {
            // DeviceId is looked up only when a name was imported; with an empty name it keeps
            // whatever Setup produced.
            var device = Setup((ImportExportStorageDevice)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));
            if (!string.IsNullOrEmpty(device.DeviceName))
            {
                device.DeviceId = _deviceIdStore.GetDeviceId(device.DeviceName);
            }
            // The manufacturer is mapped again in MapWrappedEntity, and the second pass changes
            // nothing: "Kuway" becomes the Kuway code here, and that code matches no case on the
            // second pass.
            device.Manufacturer = MapWrappedEntityManufacturer(device.Manufacturer);
            return device;
        }

        protected override ImportExportStorageDevice MapEntity(StorageDevice entity)
        {
            var instance = base.MapEntity(entity);
            instance.DeviceName = _deviceIdStore.GetDeviceName(entity.DeviceId);
            // The tray count is derived, e.g. a device with three storage modules exports
            // NumberOfTrays 3.
            instance.NumberOfTrays = entity.StorageModules.Count();
            instance.Manufacturer = MapEntityManufacturer(entity.Manufacturer);
            return instance;
        }

        private string MapEntityManufacturer(string entityManufacturer)
        {
            switch (entityManufacturer)
            {
                case Kuway:
                    return "Kuway";
                case Kuway2:
                    return "Kuway 2";
            }

            return entityManufacturer;
        }

        protected override StorageDevice MapWrappedEntity(ImportExportStorageDevice importExportEntity)
        {
            var entity = base.MapWrappedEntity(importExportEntity);
            entity.Manufacturer = MapWrappedEntityManufacturer(importExportEntity.Manufacturer);
            return entity;
        }

        private string MapWrappedEntityManufacturer(string wrappedEntityManufacturer)
        {
            switch (wrappedEntityManufacturer)
            {
                case "Kuway":
                    return Kuway;
                case "Kuway 2":
                    return Kuway2;
            }

            return wrappedEntityManufacturer;
        }

    }
}

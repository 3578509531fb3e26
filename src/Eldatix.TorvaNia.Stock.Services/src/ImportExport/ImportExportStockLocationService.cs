/*
 * Adapts the administration stock location service for import and export by translating between
 * StockLocation entities and ImportExportStockLocation rows. On import, rows are set up in one
 * batch, and their storage device and storage module names are resolved to public and internal ids
 * through the two id stores. On export, MapEntity turns those ids back into names. The single-item
 * Add, Update and Delete overrides all delegate to the batch methods, and each batch method does
 * its writes inside a unit of work opened by the configurator. UpdateMany first clears item
 * location assignments of inactive locations in a separate unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportStockLocationService : DataTransferStorageServiceWrapper<StockLocation, ImportExportStockLocation>, IImportExportStockLocationService
    {
        private readonly IStorageDeviceIdStore _storageDeviceIdStore;
        private readonly IStorageModuleIdStore _storageModuleIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;
        private readonly IStockLocationService _stockLocationService;

        /// <summary>
        /// The cast always holds because the constructor hands an
        /// IAdministrationStockLocationService to the base class as its Service.
        /// </summary>
        private IAdministrationStockLocationService StockLocationService => (IAdministrationStockLocationService)Service;

        public ImportExportStockLocationService(IAdministrationStockLocationService service, IStorageDeviceIdStore storageDeviceIdStore, IStorageModuleIdStore storageModuleIdStore,
            ObjectCopier objectCopier, IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _storageDeviceIdStore = storageDeviceIdStore;
            _storageModuleIdStore = storageModuleIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
            _stockLocationService = service;
        }

        /// <summary>
        /// Materializes the base Get() sequence into an array to meet the read-only collection
        /// return type.
        /// </summary>
        public IReadOnlyCollection<ImportExportStockLocation> GetMany()
            => Get().ToArray();

        public IDictionary<IImportedInstance, ImportExportStockLocation> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // Imported property names are read from the first instance only, so every instance in
            // the batch is treated as having the same imported columns; an empty collection makes
            // First throw.
            var propertyNames = EntityConfigurationHelper.GetImportedProperties(instances.First());

            // Keys are the wrapped row objects, so SetupMany's results, keyed by the same objects,
            // can be matched back to their imported instances; the lookup below throws if
            // SetupMany returns a key that is not one of them.
            var instancesCache = instances.ToDictionary(x => (ImportExportStockLocation)x.Instance, x => x);

            var result = SetupMany(instancesCache.Keys, propertyNames)
                .ToDictionary(x => instancesCache[x.Key], x =>
                {
                    var instance = x.Value;

                    // Device ids are resolved only when both the storage device name and the
                    // device name are filled; otherwise the ids stay as SetupMany left them.
                    if (!string.IsNullOrEmpty(instance.StorageDeviceName) && !string.IsNullOrEmpty(instance.DeviceName))
                    {
                        instance.StorageDeviceId =
                            _storageDeviceIdStore.GetStorageDeviceId(instance.StorageDeviceName, instance.DeviceName);
                        instance.StorageDeviceInternalId =
                            _storageDeviceIdStore.GetStorageDeviceInternalId(instance.StorageDeviceName, instance.DeviceName);
                    }

                    // A storage module is looked up by its own name together with its storage
                    // device and device names, so all three must be present.
                    if (!string.IsNullOrEmpty(instance.StorageModuleName) && !string.IsNullOrEmpty(instance.StorageDeviceName) && !string.IsNullOrEmpty(instance.DeviceName))
                    {
                        instance.StorageModuleId =
                            _storageModuleIdStore.GetStorageModuleId(instance.StorageModuleName, instance.StorageDeviceName, instance.DeviceName);
                        instance.StorageModuleInternalId =
                            _storageModuleIdStore.GetStorageModuleInternalId(instance.StorageModuleName, instance.StorageDeviceName, instance.DeviceName);
                    }

                    return instance;
                });

            return result;
        }

        /// <summary>
        /// A single import goes through the batch path; Single throws unless exactly one result
        /// comes back.
        /// </summary>
        public override ImportExportStockLocation SetupInstance(IImportedInstance importedInstance)
            => SetupManyInstances(new[] { importedInstance }).Single().Value;

        public override void Add(ImportExportStockLocation instance)
            => AddMany(new[] { instance });

        /// <summary>
        /// The id argument is not passed on, because UpdateMany works from the instance itself;
        /// true is returned whenever no exception is thrown.
        /// </summary>
        public override bool Update(ImportExportStockLocation instance, string id)
        {
            UpdateMany(new[] { instance });
            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportStockLocation> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportStockLocationService.AddMany"))
            {
                // MapWrappedEntity converts each row to a StockLocation, including the internal
                // ids resolved during setup, before the whole batch is added in one call.
                StockLocationService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportStockLocation> entities)
        {
            // Item location assignments of inactive locations are removed in their own unit of work, before the stock locations are updated.

            var deletingLocations = entities.Where(x => x.Status == Lookups.StockLocationStatus.Inactive).ToArray();

            // The step runs even when no location is inactive, with an empty array.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportStockLocationService.UpdateMany.RemoveItemLocationAssignments"))
            {
                StockLocationService.RemoveManyItemLocationAssignments(deletingLocations);
            }

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportStockLocationService.UpdateMany.StockLocations"))
            {
                StockLocationService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Get() maps every stock location to its export row in order to find this one; Single
            // throws if no row or more than one row has the id.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportStockLocation> entities)
        {
            // A set gives fast membership checks and collapses duplicate ids.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // The stored StockLocation entities are reloaded by id, and ToArray runs the query
            // before the unit of work is opened.
            var stockLocations = Service.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                .ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportStockLocationService.DeleteMany"))
            {
                StockLocationService.DeleteMany(stockLocations);
            }
        }

        /// <summary>
        /// A storage module id takes precedence. When one is set, all three names come from the
        /// module store; otherwise only the storage device and device names come from the device
        /// store. If a store returns null, the "?? default" assigns null to each name.
        /// </summary>
        protected override ImportExportStockLocation MapEntity(StockLocation entity)
        {
            var result = base.MapEntity(entity);

            if (!string.IsNullOrEmpty(entity.StorageModuleId))
            {
                (result.StorageModuleName, result.StorageDeviceName, result.DeviceName) =
                    _storageModuleIdStore.GetStorageModuleNames(entity.StorageModuleId) ?? default;
            }
            else
            {
                (result.StorageDeviceName, result.DeviceName) =
                    _storageDeviceIdStore.GetStorageDeviceNames(entity.StorageDeviceId) ?? default;
            }

            return result;
        }

        protected override StockLocation MapWrappedEntity(ImportExportStockLocation importExportEntity)
        {
            var result = base.MapWrappedEntity(importExportEntity);

            // Internal ids resolved during setup are copied onto the entity explicitly after the
            // base mapping.
            result.StorageDeviceInternalId = importExportEntity.StorageDeviceInternalId;
            result.StorageModuleInternalId = importExportEntity.StorageModuleInternalId;

            return result;
        }
    }


}

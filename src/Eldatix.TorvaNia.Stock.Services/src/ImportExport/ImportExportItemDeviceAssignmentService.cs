/*
 * Adapts the administration item-device assignment service for import and export. It converts
 * between stored ItemDeviceAssignment entities and ImportExportItemDeviceAssignment rows, which
 * carry a device name and an item external id. On import, SetupManyInstances builds rows and turns
 * those names back into public and internal ids through the two id stores. On export, MapEntity
 * turns stored ids into names. Single-item Add, Update, Delete and SetupInstance route through
 * their batch counterparts, and each batch write runs inside its own named unit of work.
 */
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

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportItemDeviceAssignmentService :
        DataTransferStorageServiceWrapper<ItemDeviceAssignment, ImportExportItemDeviceAssignment>,
        IImportExportItemDeviceAssignmentService
    {
        private readonly IItemIdStore _itemIdStore;

        private readonly IDeviceIdStore _deviceIdStore;

        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// The base class holds the service under a general type. The constructor always passes an
        /// IAdministrationItemDeviceAssignmentService, so this cast holds and gives access to the
        /// batch AddMany, UpdateMany and DeleteMany calls.
        /// </summary>
        private IAdministrationItemDeviceAssignmentService ItemDeviceAssignmentService
            => (IAdministrationItemDeviceAssignmentService) Service;

        public ImportExportItemDeviceAssignmentService(IAdministrationItemDeviceAssignmentService service,
                                                       IItemIdStore itemIdStore,
                                                       IDeviceIdStore deviceIdStore,
                                                       ObjectCopier objectCopier,
                                                       IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _itemIdStore = itemIdStore;
            _deviceIdStore = deviceIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportItemDeviceAssignment> GetMany()
        {
            return Get().ToArray();
        }

        public IDictionary<IImportedInstance, ImportExportItemDeviceAssignment> SetupManyInstances(
            IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported property set is read from the first instance only, so every instance in
            // the batch is treated as having the same imported columns. An empty collection makes
            // First throw InvalidOperationException.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());

            // Keys the original imported instances by their row object so the rows returned by
            // SetupMany can be mapped back to them. Two instances with equal rows make
            // ToDictionary throw.
            var instancesCache = instances.ToDictionary(x => (ImportExportItemDeviceAssignment) x.Instance, x => x);

            // The lookup instancesCache[x.Key] only works if SetupMany returns the same row
            // objects it was given as keys.
            return SetupMany(instancesCache.Keys, importedProperties).ToDictionary(x => instancesCache[x.Key],
                                                                                   x =>
                                                                                   {
                                                                                       var entity = x.Value;

                                                                                       // Ids are resolved only when a device name was
                                                                                       // imported. With a null or empty name, DeviceId and
                                                                                       // DeviceInternalId keep whatever SetupMany produced.
                                                                                       if (!string.IsNullOrEmpty(entity.DeviceName))
                                                                                       {
                                                                                           entity.DeviceId = _deviceIdStore.GetDeviceId(entity.DeviceName);
                                                                                           entity.DeviceInternalId =
                                                                                               _deviceIdStore.GetDeviceInternalIdByName(entity.DeviceName);
                                                                                       }

                                                                                       // Same rule for the item: with no external id,
                                                                                       // ItemId and ItemInternalId are left as set up.
                                                                                       if (!string.IsNullOrEmpty(entity.ItemExternalId))
                                                                                       {
                                                                                           entity.ItemId = _itemIdStore.GetItemId(entity.ItemExternalId);
                                                                                           entity.ItemInternalId =
                                                                                               _itemIdStore.GetItemInternalIdByExternalId(entity.ItemExternalId);
                                                                                       }

                                                                                       return entity;
                                                                                   });
        }

        public override ImportExportItemDeviceAssignment SetupInstance(IImportedInstance importedInstance)
        {
            // Wraps the one instance in a batch of one. Single throws if the batch result does not
            // hold exactly one entry.
            return SetupManyInstances(new[]
            {
                importedInstance
            }).Single().Value;
        }

        public override void Add(ImportExportItemDeviceAssignment instance)
        {
            AddMany(new[]
            {
                instance
            });
        }

        public override bool Update(ImportExportItemDeviceAssignment instance, string id)
        {
            // The row itself identifies the assignment to update. The id argument is not read, and
            // the method returns true once UpdateMany completes.
            UpdateMany(new[]
            {
                instance
            });

            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportItemDeviceAssignment> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemDeviceAssignmentService.AddMany"))
            {
                // Each row is converted to a stored entity by MapWrappedEntity before the call, so
                // the resolved internal ids are carried across.
                ItemDeviceAssignmentService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportItemDeviceAssignment> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemDeviceAssignmentService.UpdateMany"))
            {
                // Unlike AddMany, the rows are passed to the administration service without
                // mapping.
                ItemDeviceAssignmentService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Get maps every stored assignment to a row, and Single throws unless exactly one has
            // the given id.
            DeleteMany(new[]
            {
                Get().Single(x => x.Id == id)
            });

            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportItemDeviceAssignment> entities)
        {
            // A HashSet removes duplicate ids and gives constant-time lookups in the filter below.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // Reloads the stored assignments matching those ids, so deletion acts on service
            // entities rather than on the import rows. The query runs before the unit of work is
            // opened.
            var assignments = Service.Get().Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                                     .ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemDeviceAssignmentService.DeleteMany"))
            {
                ItemDeviceAssignmentService.DeleteMany(assignments);
            }
        }

        protected override ItemDeviceAssignment MapWrappedEntity(ImportExportItemDeviceAssignment importExportEntity)
        {
            // Starts from the base copy, then sets the internal ids that SetupManyInstances
            // resolved from the name and external id.
            var entity = base.MapWrappedEntity(importExportEntity);

            entity.DeviceInternalId = importExportEntity.DeviceInternalId;
            entity.ItemInternalId = importExportEntity.ItemInternalId;

            return entity;
        }

        /// <summary>
        /// This is the export direction. It adds the human-readable device name and item external
        /// id by looking them up for each entity through the id stores.
        /// </summary>
        protected override ImportExportItemDeviceAssignment MapEntity(ItemDeviceAssignment entity)
        {
            var importExportEntity = base.MapEntity(entity);

            importExportEntity.DeviceName = _deviceIdStore.GetDeviceName(entity.DeviceId);
            importExportEntity.ItemExternalId = _itemIdStore.GetItemExternalId(entity.ItemId);

            return importExportEntity;
        }
    }
}

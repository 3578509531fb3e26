/*
 * Prepares stock locations before they are stored, and removes their item assignments before they
 * are deleted. Add and AddMany run OnAddMany first. It gives entities without an id one from the
 * repository, replaces null child objects with empty ones, and builds a name from device or module
 * dimension ranges when none is set. Delete and DeleteMany run OnDeleteMany first, which deletes
 * the item-location assignments whose LocationId matches a deleted location. Then each call passes
 * to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class StockLocationService : StockLocationEntityService<StockLocation>, IStockLocationService
    {
        /// <summary>
        /// Used only by OnDeleteMany to find and delete assignments that reference the locations
        /// being removed.
        /// </summary>
        private readonly IItemLocationAssignmentService _locationAssignmentService;

        public StockLocationService(IStockLocationRepository repository, IStorageDeviceRepository storageDeviceRepository,
            IStorageModuleRepository storageModuleRepository, IItemLocationAssignmentService itemLocationAssignmentService,
            ObjectCopier copier) : base(repository, storageDeviceRepository, storageModuleRepository, copier)
        {
            _locationAssignmentService = itemLocationAssignmentService;
        }

        public override void Add(StockLocation item)
        {
            // The single item is wrapped in a list so it takes the same preparation path as a
            // batch; this must run before base.Add so the id and name exist when it is stored.
            OnAddMany(new List<StockLocation>(new[] { item }));
            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<StockLocation> entities)
        {
            OnAddMany(entities);
            base.AddMany(entities);
        }

        public override bool Delete(string id)
        {
            // The entity is loaded first because OnDeleteMany needs the entity, not just the id;
            // an unknown id returns false and leaves assignments untouched.
            var item = Repository.Get(id);
            if (item == null) return false;
            OnDeleteMany(new List<StockLocation>(new[] { item }));
            return base.Delete(item);
        }

        public override void DeleteMany(IReadOnlyCollection<StockLocation> entities)
        {
            OnDeleteMany(entities);
            base.DeleteMany(entities);
        }

        /// <summary>
        /// Storage modules are read straight from the module repository.
        /// </summary>
        protected override IStorageModule GetStorageModule(string storageModuleId)
        {
            return StorageModuleRepository.Get(storageModuleId);
        }

        private void OnAddMany(IReadOnlyCollection<StockLocation> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // One id is requested per entity, so Dequeue cannot run out even when every entity in
            // the batch lacks an id.
            var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));
            
            // Only devices of unnamed entities are needed. The Lazy wrapper delays the repository
            // query until the first unnamed entity, so a batch where every entity has a name
            // queries no devices.
            var storageDeviceIds = new HashSet<string>(
                entities.Where(x => string.IsNullOrEmpty(x.Name)).Select(x => x.StorageDeviceId));
            var storageDeviceCacheLazy = new Lazy<Dictionary<string, (Range FirstDimension, Range SecondDimension, Range ThirdDimension)>>(() =>
                StorageDeviceRepository.Get().Filter(storageDeviceIds, x => storageDeviceIds.Contains(x.Id),
                    x => new
                    {
                        x.Id,
                        x.FirstDimension,
                        x.SecondDimension,
                        x.ThirdDimension
                    }, x => storageDeviceIds.Contains(x.Id))
                    .ToDictionary(x => x.Id, x => (x.FirstDimension, x.SecondDimension, x.ThirdDimension)));

            // Module ranges are needed only for unnamed entities that sit in a module; the others
            // are named from their device.
            var storageModulesIds = new HashSet<string>(
                entities.Where(x => string.IsNullOrEmpty(x.Name) && x.StorageModuleId != null).Select(x => x.StorageModuleId));
            var storageModuleCacheLazy = new Lazy<Dictionary<string, (Range FirstDimension, Range SecondDimension)>>(() =>
                StorageModuleRepository.Get().Filter(storageModulesIds, x => storageModulesIds.Contains(x.Id),
                    x => new
                    {
                        x.Id,
                        x.FirstDimension,
                        x.SecondDimension
                    }, x => storageModulesIds.Contains(x.Id))
                    .ToDictionary(x => x.Id, x => (x.FirstDimension, x.SecondDimension)));

            foreach (var item in entities)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = idsQueue.Dequeue();
                }

                // Null child objects are replaced with empty instances before the entity is
                // stored.
                item.Dimension = item.Dimension ?? new Dimension();
                item.ItemQuantitySettings = item.ItemQuantitySettings ?? new List<ItemLocationAssignment>();
                item.SerializedItems = item.SerializedItems ?? new List<SerializedItemInstance>();
                item.Scale = item.Scale ?? new StockLocationScale();
                item.Offset = item.Offset ?? new StockLocationOffset();

                if (string.IsNullOrEmpty(item.Name))
                {
                    // The dictionary indexer throws KeyNotFoundException if the entity's device id
                    // was not among the fetched devices.
                    var deviceSettings = storageDeviceCacheLazy.Value[item.StorageDeviceId];
                    var moduleSettings = item.StorageModuleId == null ?
                        ((Range FirstDimension, Range SecondDimension)?) null :
                        storageModuleCacheLazy.Value[item.StorageModuleId];

                    // Module-based names have two hyphen-joined parts, from the module's first and
                    // second ranges with Y and Z. Device-based names have three parts, from X, Y
                    // and Z with the device's three ranges.
                    item.Name = moduleSettings.HasValue ?
                        $"{GetDimensionName(moduleSettings.Value.FirstDimension, item.Y)}-{GetDimensionName(moduleSettings.Value.SecondDimension, item.Z)}" :
                        $"{GetDimensionName(deviceSettings.FirstDimension, item.X)}-{GetDimensionName(deviceSettings.SecondDimension, item.Y)}-{GetDimensionName(deviceSettings.ThirdDimension, item.Z)}";
                }
            }
        }

        private void OnDeleteMany(IReadOnlyCollection<StockLocation> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // All assignments for the batch are fetched in one query and grouped by LocationId. A
            // lookup yields an empty sequence for an id with no assignments, so such entities
            // delete nothing.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var locationAssignmentCache = _locationAssignmentService.Get()
                .Filter(ids, x => ids.Contains(x.LocationId), x => x, x => ids.Contains(x.LocationId))
                .ToLookup(x => x.LocationId);

            foreach (var entity in entities)
            {
                var assignments = locationAssignmentCache[entity.Id];
                if (assignments != null && assignments.Any())
                {
                    foreach (var assignment in assignments)
                    {
                        // Assignments are deleted one by one through the assignment service,
                        // before the base class deletes the locations.
                        _locationAssignmentService.Delete(assignment);
                    }
                }
            }
        }
    }
}

/*
 * Keeps administration-side stock locations in step with their dependent data. Deleting locations
 * first deletes the code entities recorded against them under the type name StockLocation.
 * Disabling a location removes its item location assignments and unlinks serialized instances from
 * it. It also sends one batch of withdraw events that describe the stock taken out. Daily-use
 * records are mapped onto add, update or delete. Demo assignments are seeded by resolving a
 * location name within one storage device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class AdministrationStockLocationService : StockLocationService, IAdministrationStockLocationService
    {
        private readonly ICodeEntityService _codeEntityService;
        private readonly ISerializedItemInstanceService _serializedItemInstanceService;
        private readonly IItemLocationAssignmentService _locationAssignmentService;
        private readonly IEventSendingService _eventSendingService;
        private readonly IAdministrationStockLocationRepository _repository;

        public AdministrationStockLocationService(IAdministrationStockLocationRepository repository,
            IStorageDeviceRepository storageDeviceRepository,
            IStorageModuleRepository storageModuleRepository,
            IItemLocationAssignmentService itemLocationAssignmentService,
            ISerializedItemInstanceService serializedItemInstanceService,
            ICodeEntityService codeEntityService,
            IEventSendingService eventSendingService,
            ObjectCopier copier)
            : base(repository, storageDeviceRepository, storageModuleRepository, itemLocationAssignmentService, copier)
        {
            _codeEntityService = codeEntityService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _locationAssignmentService = itemLocationAssignmentService;
            _eventSendingService = eventSendingService;
            _repository = repository;
        }

        /// <summary>
        /// Returns false when no location has this id; otherwise its code entities are removed
        /// before the base delete runs.
        /// </summary>
        public override bool Delete(string id)
        {
            var entity = Repository.Get(id);
            if (entity == null) return false;
            OnDeleteMany(new[] { entity });
            return base.Delete(entity);
        }

        /// <summary>
        /// Code entities go first, so they are removed even if the base delete of the locations
        /// fails afterwards.
        /// </summary>
        public override void DeleteMany(IReadOnlyCollection<StockLocation> entities)
        {
            OnDeleteMany(entities);
            base.DeleteMany(entities);
        }

        /// <summary>
        /// Removes code entities for a batch of locations using one query, not one query per
        /// location; an empty or null batch does nothing.
        /// </summary>
        private void OnDeleteMany(IReadOnlyCollection<StockLocation> entities)
        {
            if (entities is null || !entities.Any())
            {
                return;
            }

            // A set, so a location passed twice is looked up once.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // The id and type condition appears both as the query filter and as the check after
            // projection; the lookup groups the results by owning location id.
            var codeEntitiesCache = _codeEntityService.Get().Filter(ids, x => ids.Contains(x.EntityId) && x.EntityType == nameof(StockLocation), x => x, x => ids.Contains(x.EntityId) && x.EntityType == nameof(StockLocation)).ToLookup(x => x.EntityId);

            foreach (var entity in entities)
            {
                // A lookup yields an empty sequence for a location with no code entities, so
                // nothing is deleted for it.
                var codeEntities = codeEntitiesCache[entity.Id];

                if (codeEntities is not null && codeEntities.Any())
                {
                    foreach (var codeEntity in codeEntities)
                    {
                        _codeEntityService.Delete(codeEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Goes straight to the administration repository rather than through the base service's
        /// add or update logic.
        /// </summary>
        public bool Undelete(StockLocation location)
        {
            return _repository.Undelete(location);
        }

        /// <summary>
        /// Only the listed properties are copied into a fresh StockLocation. An existing record
        /// flagged deleted is deleted. An existing record is otherwise updated. A missing record is
        /// added unless it is flagged deleted, in which case nothing happens.
        /// </summary>
        public void HandleDailyUseEntity(DailyUseStockLocation dailyUseEntity, string[] properties)
        {
            var existing = Repository.Get(dailyUseEntity.Id);
            var stockLocation = new StockLocation();
            Copier.CopyProperties<DailyUseStockLocation, StockLocation>(dailyUseEntity, stockLocation, properties);

            if (existing != null && dailyUseEntity.IsDeleted)
            {
                // Goes through this class's Delete, so the location's code entities are removed as
                // well.
                Delete(existing.Id);
            }
            else if (existing != null)
            {
                stockLocation.Version = null; // Disable the optimistic concurrency in this case - as we might enable a disabled location already on deployment.

                Update(stockLocation, existing.Id);
            }
            else if (!dailyUseEntity.IsDeleted)
            {
                Add(stockLocation);
            }
        }

        /// <summary>
        /// Sets the fetched location to Active, saves it, and returns that same instance.
        /// </summary>
        public StockLocation EnableLocation(string locationId)
        {
            var stockLocation = Repository.Get(locationId);
            stockLocation.Status = StockLocationStatus.Active;

            Update(stockLocation, locationId);
            return stockLocation;
        }

        /// <summary>
        /// Assignments are removed and withdraw events sent before the status falls back to New and
        /// is saved.
        /// </summary>
        public StockLocation DisableLocation(string locationId)
        {
            var stockLocation = Repository.Get(locationId);
            RemoveItemLocationAssignments(stockLocation);
            stockLocation.Status = StockLocationStatus.New;

            Update(stockLocation, locationId);
            return stockLocation;
        }

        public void RemoveItemLocationAssignments(StockLocation stockLocation)
        {
            RemoveManyItemLocationAssignments(new[] { stockLocation });
        }

        /// <summary>
        /// Loads the assignments for every given location in one query, together with the storage
        /// device id and whether the item is serialized. Serialized instances are queried only when
        /// the first serialized assignment is met. Each removal is recorded for a withdraw event.
        /// </summary>
        public void RemoveManyItemLocationAssignments(IReadOnlyCollection<StockLocation> stockLocations)
        {
            if (stockLocations is null || !stockLocations.Any())
            {
                return;
            }

            var ids = new HashSet<string>(stockLocations.Select(x => x.Id));

            var locationAssignmentsCache = _locationAssignmentService.Get().Filter(ids, x => ids.Contains(x.LocationId), x => new { Entity = x, x.Location.StorageDevice.DeviceId, x.Item.IsSerialized }, x => ids.Contains(x.Entity.LocationId)).ToLookup(x => x.Entity.LocationId);

            //Cannot SerializedItemInstance.ToLookup(x => new { x.ItemId, x.StockLocationId }) because of entity framework
            var serializedInstancesCacheLazy = new Lazy<ILookup<(string ItemId, string LocationId), SerializedItemInstance>>(() =>
                _serializedItemInstanceService.Get().Filter(ids, x => ids.Contains(x.StockLocationId), x => x, x => ids.Contains(x.StockLocationId)).ToLookup(x => (x.ItemId, x.StockLocationId)));

            // One entry per withdrawal as (assignment, quantity to withdraw, original quantity,
            // serial number, lot number).
            var withdrawInfo = new List<(ItemLocationAssignment assignment, int quantityToWithdraw, int originalQuantity, string serialNumber, string lotNumber)>();

            try
            {
                foreach (var stockLocation in stockLocations)
                {
                    var locationAssignments = locationAssignmentsCache[stockLocation.Id];

                    // Iterates over an array copy of the location's assignments while each one is
                    // deleted.
                    foreach (var locationAssignment in locationAssignments?.ToArray())
                    {
                        if (!_locationAssignmentService.Delete(locationAssignment.Entity))
                        {
                            // Stops the whole batch; assignments already deleted stay deleted, and
                            // their events are still sent by the finally block.
                            throw new Exception("ItemLocationAssignment with id = " + locationAssignment.Entity.Id + " cannot be deleted.");
                        }
                        if (locationAssignment.IsSerialized)
                        {
                            // Every instance of this item at this location becomes its own entry
                            // with quantity 1. For example, three instances give three entries of
                            // (assignment, 1, 1, serial, lot).
                            foreach (var instance in serializedInstancesCacheLazy.Value[(locationAssignment.Entity.ItemId, locationAssignment.Entity.LocationId)].ToArray())
                            {
                                // Unlinks the instance from the location rather than deleting it.
                                instance.StockLocationId = null;
                                _serializedItemInstanceService.Update(instance, instance.Id);

                                withdrawInfo.Add((locationAssignment.Entity, 1, 1, instance.SerialNumber, instance.LotNumber));
                            }
                        }
                        else if (locationAssignment.Entity.Quantity > 0)
                        {
                            // A non-serialized assignment with Quantity 5 gives (assignment, 5, 5,
                            // null, null); a quantity of 0 or less gives no event.
                            withdrawInfo.Add((locationAssignment.Entity, locationAssignment.Entity.Quantity, locationAssignment.Entity.Quantity, null, null));
                        }
                    }
                }
            }
            finally
            {
                // Runs even after an exception, so events are sent for every withdrawal made
                // before the failure.
                _eventSendingService.SendMany<WithdrawEvent>(withdrawInfo);
            }
        }

        public void AddDemoItemLocationAssignments(ItemLocationAssignment[] assignments, string storageDeviceId)
        {
            foreach (var locationAssignment in assignments)
            {
                // On input, LocationId holds a location name that is matched within the given
                // storage device. First throws when no such location exists, and the name is
                // replaced by the real id before the assignment is added.
                var location = Repository.Get().Where(x => x.Name == locationAssignment.LocationId && x.StorageDeviceId == storageDeviceId).First();
                locationAssignment.LocationId = location.Id;
                _locationAssignmentService.Add(locationAssignment);
            }
        }
    }
}

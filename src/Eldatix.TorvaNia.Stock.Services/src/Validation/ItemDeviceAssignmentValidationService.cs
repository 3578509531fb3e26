/*
 * Validates item-to-device assignments before add, update, undelete and delete, and returns one
 * EntityValidationResult for each assignment. Add, update and undelete use ValidateMany. It loads
 * the referenced items and devices in bulk, and loads existing assignments only when needed. It
 * then runs ordered checks on each entity, and the first check that fails gives that entity's
 * critical result. Delete uses ValidateManyBeforeDelete, which checks the device lock for items
 * not in Defined status. It also asks the location assignment validation service whether the
 * assignment's linked location assignments can be removed. The single-entity overrides return
 * early on a critical result and otherwise defer to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ItemDeviceAssignmentValidationService : StockEntityValidationService<ItemDeviceAssignment>, IItemDeviceAssignmentValidationService
    {
        /// <summary>
        /// Repositories used for bulk lookups. The assignments themselves are read through the base
        /// class's Repository.
        /// </summary>
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IItemLocationAssignmentRepository _locationAssignmentRepository;
        /// <summary>
        /// Decides whether the location assignments tied to an item and device can be deleted.
        /// Their results can block deleting the device assignment.
        /// </summary>
        private readonly IItemLocationAssignmentValidationService _locationAssignmentValidationService;

        /// <summary>
        /// The assignment repository and the log go to the base class, which exposes them as
        /// Repository and StockLog. The other dependencies are kept here.
        /// </summary>
        public ItemDeviceAssignmentValidationService(IItemDeviceAssignmentRepository repository, IItemLocationAssignmentRepository locationAssignmentRepository,
            IDeviceRepository deviceRepository,
            IItemRepository itemRepository,
            IItemLocationAssignmentValidationService locationAssignmentValidationService,
            StockEventSource log)
            : base(repository, log)
        {
            _deviceRepository = deviceRepository;
            _itemRepository = itemRepository;
            _locationAssignmentRepository = locationAssignmentRepository;
            _locationAssignmentValidationService = locationAssignmentValidationService;
        }

        /// <summary>
        /// Wraps the entity in a one-element array so the single and batch paths share one rule
        /// set. Single() is safe because ValidateMany returns one entry for each input.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemDeviceAssignment entity, Operation operation)
        {
            var baseValidationResult = ValidateMany(new[] { entity }, null, operation).Single().Value;
            if (baseValidationResult.IsCritical)
                return baseValidationResult;

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// Runs this class's checks first and passes AggregateCritical a callback that calls the
        /// base class's batch validation.
        /// </summary>
        protected override IDictionary<ItemDeviceAssignment, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<ItemDeviceAssignment> entities, Operation operation)
        {
            return ValidateMany(entities, null, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        /// <summary>
        /// The caller's devices replace the repository as the device lookup source. This lets
        /// devices passed in by the caller be found. Undelete matches neither the Add nor the
        /// Update branch, so only the field and reference checks run.
        /// </summary>
        protected IDictionary<ItemDeviceAssignment, EntityValidationResult> ValidateBeforeUndeleteMany(IReadOnlyCollection<Device> devices, IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            return ValidateMany(entities, devices, Operation.Undelete);
        }

        /// <summary>
        /// The devices argument is null on add and update, and then devices are read from the
        /// repository. An empty or null batch returns an empty dictionary without any query.
        /// </summary>
        private IDictionary<ItemDeviceAssignment, EntityValidationResult> ValidateMany(IReadOnlyCollection<ItemDeviceAssignment> entities, IReadOnlyCollection<Device> devices, Operation operation)
        {
            if (entities == null || !entities.Any())
                return new Dictionary<ItemDeviceAssignment, EntityValidationResult>();

            // Loads only Id, Type and IsAssembly for each distinct referenced item id. These are
            // the item fields the checks below read.
            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId));
            var existingItemIdsCache = _itemRepository.Get().Filter(itemIds, x => itemIds.Contains(x.Id), x => new { x.Id, x.Type, x.IsAssembly }, x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            var deviceIds = new HashSet<string>(entities.Select(x => x.DeviceId));
            // Only the device id and its stock type are needed, for the satellite check.
            var existingDeviceIdsCache = (devices?.AsQueryable() ?? _deviceRepository.Get()).Filter(deviceIds, x => deviceIds.Contains(x.Id), x => new { x.Id, x.Stock.Type }, x => deviceIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // The lazy value builds only when an Update entity reaches the move check. If every
            // entity fails earlier, or the operation is not Update, this query never runs.
            var existingAssignmentsByIdLazy = new Lazy<Dictionary<string, (string ItemId, string DeviceId)>>(() =>
            {
                var ids = new HashSet<string>(entities.Select(x => x.Id));
                return Repository.Get().Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.ItemId, x.DeviceId }, x => ids.Contains(x.Id))
                    .ToDictionary(x => x.Id, x => (x.ItemId, x.DeviceId));
            });
            // The query narrows candidates by the concatenated ItemId and DeviceId text. The later
            // Contains check matches the exact (ItemId, DeviceId) tuple. This builds only on Add.
            var existingAssignmentsByItemIdAndDeviceIdLazy = new Lazy<HashSet<(string ItemId, string DeviceId)>>(() =>
            {
                var combinedIds = new HashSet<string>(entities.Select(x => $"{x.ItemId}{x.DeviceId}"));
                return new HashSet<(string, string)>(Repository.Get().Filter(combinedIds, x => combinedIds.Contains(x.ItemId + x.DeviceId), x => new { x.ItemId, x.DeviceId }, x => combinedIds.Contains(x.ItemId + x.DeviceId))
                    .Select(x => (x.ItemId, x.DeviceId)));
            });
            // Groups the incoming batch by item and device, so duplicates inside the batch are
            // caught even before they exist in storage.
            var newAssignmentsByItemAndDevice = entities.ToLookup(x => (x.ItemId, x.DeviceId));

            // Checks run in a fixed order and the first failure decides the result. For example,
            // MaxQuantity 1,000,000 for a missing item reports the maximum-quantity error, not the
            // missing item.
            return entities.ToDictionary(x => x, entity =>
            {
                if (entity.MaxQuantity > 999999)
                {
                    StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.MaxQuantity, 999999);
                    return Critical("MaxQuantityMustBeLessOrEqualTo999999");
                }

                // A null id or an id missing from the cache is rejected. This must pass before
                // item.Type and item.IsAssembly are read below.
                if (entity.ItemId == null || !existingItemIdsCache.TryGetValue(entity.ItemId, out var item))
                {
                    StockLog.CannotFindItemForAssignment(entity, operation);
                    return Critical("NonExistentItemInAssignation");
                }

                if (entity.DeviceId == null || !existingDeviceIdsCache.TryGetValue(entity.DeviceId, out var device))
                {
                    StockLog.CannotFindDeviceFromAssignment(entity, operation);
                    return Critical("NonExistentDeviceInAssignation");
                }

                if (entity.MinQuantity < 0)
                {
                    StockLog.MinQuantityCannotBeNegativeNumber(entity, operation);
                    return Critical("MinQuantityCannotBeNegativeNumber");
                }

                if (entity.MaxQuantity < 0)
                {
                    StockLog.MaxQuantityCannotBeNegativeNumber(entity, operation);
                    return Critical("MaxQuantityCannotBeNegativeNumber");
                }

                if (entity.OrderPoint < 0)
                {
                    StockLog.OrderPointCannotBeNegativeNumber(entity, operation);
                    return Critical("OrderPointCannotBeNegativeNumber");
                }

                // Durable items must have a minimum quantity, and every other item type must leave
                // it null.
                if (item.Type != ItemType.Durable && entity.MinQuantity != null)
                {
                    StockLog.MinQuantityCannotBeSetForNotDurableItem(entity, operation);
                    return Critical("MinQuantityCannotBeSetForNotDurableItem");
                }

                if (item.Type == ItemType.Durable && entity.MinQuantity == null)
                {
                    StockLog.MinQuantityMustBeSetForDurableItem(entity, operation);
                    return Critical("MinQuantityMustBeSetForDurableItem");
                }

                // An equal minimum and maximum is allowed. For example, Min 8 and Max 5 fails,
                // while Min 5 and Max 5 passes.
                if (entity.MinQuantity != null && entity.MaxQuantity < entity.MinQuantity)
                {
                    StockLog.MaxQuantityMustBeGreaterThanMinQuantity(entity, operation);
                    return Critical("MaxQuantityMustBeGreaterThanMinQuantity");
                }

                // For example, Max 10 with OrderPoint 12 fails, while Max 10 with OrderPoint 10
                // passes.
                if (entity.MaxQuantity < entity.OrderPoint)
                {
                    StockLog.MaxQuantityMustBeGreaterThanOrderPoint(entity, operation);
                    return Critical("MaxQuantityMustBeGreaterThanOrderPoint");
                }

                // Ordering directly to a satellite requires that the device's stock type is
                // Satellite and that the item is not an assembly.
                if (entity.OrderDirectlyToSatellite && device.Type != StockType.Satellite)
                {
                    StockLog.CannotOrderToSatelliteForNonSatelliteDevices(operation, entity);
                    return Critical("CannotOrderToSatelliteForNonSatelliteDevices");
                }

                if (entity.OrderDirectlyToSatellite && item.IsAssembly)
                {
                    StockLog.CannotOrderAssemblyItemDirectlyToSatellite(operation, entity);
                    return Critical("CannotOrderAssemblyItemDirectlyToSatellite");
                }

                if (operation == Operation.Add)
                {
                    // A pair fails if it is already stored or appears more than once in this
                    // batch. If the same item and device appear twice in one batch, both entries
                    // fail because each group counts 2.
                    if ((existingAssignmentsByItemIdAndDeviceIdLazy.Value.Contains((entity.ItemId, entity.DeviceId)))
                        || (newAssignmentsByItemAndDevice[(entity.ItemId, entity.DeviceId)].Count() > 1))
                    {
                        StockLog.ItemAlreadyAssignedToTheDevice(entity.ItemId, entity.DeviceId);
                        return Critical("ItemCanBeAssignedToDeviceOnlyOnce");
                    }
                }
                else if (operation == Operation.Update)
                {
                    // This assumes the updated assignment already exists, because the dictionary
                    // indexer throws for an id that is not found. Its stored item and device
                    // cannot be changed by an update.
                    var existing = existingAssignmentsByIdLazy.Value[entity.Id];
                    if (existing.DeviceId != entity.DeviceId)
                    {
                        // The customer id comes from the current thread's principal and is used
                        // only for the log entry.
                        StockLog.CannotMoveEntityToEntity(Thread.CurrentPrincipal.GetCustomerId(), nameof(ItemDeviceAssignment), nameof(Device), existing.DeviceId, entity.DeviceId);
                        return Critical("MovingItemDeviceAssignmentToDifferentDeviceIsNotAllowed");
                    }
                    if (existing.ItemId != entity.ItemId)
                    {
                        StockLog.CannotMoveEntityToEntity(Thread.CurrentPrincipal.GetCustomerId(), nameof(ItemDeviceAssignment), nameof(Item), existing.ItemId, entity.ItemId);
                        return Critical("MovingItemDeviceAssignmentToDifferentItemIsNotAllowed");
                    }
                }

                return Ok();
            });
        }

        /// <summary>
        /// Loads the stored assignment by id so the delete checks can read its ItemId and DeviceId,
        /// then defers to the base class unless the result is critical.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var entity = Repository.Get(id);
            var baseValidationResult = ValidateManyBeforeDelete(new[] {entity}).Single().Value;
            if (baseValidationResult.IsCritical) return baseValidationResult;
     
            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<ItemDeviceAssignment, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            return ValidateManyBeforeDelete(entities).AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        /// <summary>
        /// The same null-or-empty rule as ValidateMany applies: an empty batch makes no queries.
        /// </summary>
        private IDictionary<ItemDeviceAssignment, EntityValidationResult> ValidateManyBeforeDelete(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            if (entities == null || !entities.Any())
                return new Dictionary<ItemDeviceAssignment, EntityValidationResult>();

            // Finds location assignments whose storage device belongs to the same device and whose
            // item matches, matched on concatenated ItemId and DeviceId text. The projection keeps
            // the full entity and its DeviceId.
            var combinedIds = new HashSet<string>(entities.Select(x => $"{x.ItemId}{x.DeviceId}"));
            var locationAssignments = _locationAssignmentRepository.Get().Filter(combinedIds, x => combinedIds.Contains(x.ItemId + x.Location.StorageDevice.DeviceId),
                x => new
                {
                    Entity = x,
                    x.Location.StorageDevice.DeviceId
                },
                x => combinedIds.Contains(x.Entity.ItemId + x.DeviceId)).ToArray();

            // Validates all linked location assignments for deletion in one batch call. The
            // results are indexed by location assignment entity.
            var locationAssignmentValidationResult = _locationAssignmentValidationService.ValidateBeforeDeleteMany(locationAssignments.Select(x => x.Entity).ToArray());
            // Keys each linked location assignment and its result by (ItemId, DeviceId), the same
            // pair an item-device assignment carries.
            var locationAssignmentCache = locationAssignments.ToLookup(x => (x.Entity.ItemId, x.DeviceId), x => (x.Entity, locationAssignmentValidationResult[x.Entity]));

            var deviceIds = new HashSet<string>(entities.Select(x => x.DeviceId));
            // The status is cast to nullable so that a device without DeviceInformation projects
            // as null, and GetValueOrDefault then turns it into the enum's default. This is loaded
            // only when some assignment's item is not Defined.
            var devices = new Lazy<IDictionary<string, (string Id, DeviceStatus Status)>>(() => _deviceRepository.Get().Filter(deviceIds, x => deviceIds.Contains(x.Id), x => new { x.Id, Status = (DeviceStatus?)x.DeviceInformation.Status }, x => deviceIds.Contains(x.Id))
                .ToDictionary(x => x.Id, x => (x.Id, x.Status.GetValueOrDefault())));

            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId));
            // Holds the ids of batch items whose status is Defined. Those items skip the device
            // lock check.
            var definedItemsCache = new HashSet<string>(_itemRepository.Get().Where(x => x.Status == ItemStatus.Defined).Filter(itemIds, x => itemIds.Contains(x.Id), x => x.Id, itemIds.Contains));

            return entities.ToDictionary(x => x, entity =>
            {
                if (!definedItemsCache.Contains(entity.ItemId))
                {
                    const Operation operation = Operation.Delete;
                    // A device not found in the dictionary is passed to the helper as null.
                    var device = devices.Value.TryGetValue(entity.DeviceId, out var x) ? (EntityId: x.Id, DeviceStatus: x.Status) : (ValueTuple<string, DeviceStatus>?)null;
                    // Any critical result from the lock helper is returned before the location
                    // assignments are checked.
                    var validationAsOperationCanOnlyBeMadeIfDeviceIsUnlocked = LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(operation, device, null, entity.Id, nameof(ItemDeviceAssignment), StockLog);
                    if (validationAsOperationCanOnlyBeMadeIfDeviceIsUnlocked.IsCritical)
                    {
                        return validationAsOperationCanOnlyBeMadeIfDeviceIsUnlocked;
                    }
                }

                var firstCriticalValidationResult = locationAssignmentCache[(entity.ItemId, entity.DeviceId)]?.FirstOrDefault(x => x.Item2.IsCritical);
                if (firstCriticalValidationResult?.Item1 != null)
                {
                    // The delete is blocked with the first critical result among the linked
                    // location assignments, and the blocking location assignment is logged.
                    StockLog.CannotRemoveItemDeviceAssignment(entity, firstCriticalValidationResult.Value.Item1);
                    return firstCriticalValidationResult.Value.Item2;
                }

                return Ok();
            });
        }

        /// <summary>
        /// These explicit interface implementations route calls made through
        /// IManyEntitiesValidationService to the base class methods of the same name.
        /// </summary>
        IDictionary<ItemDeviceAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemDeviceAssignment>.ValidateBeforeAddMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
            => base.ValidateBeforeAddMany(entities);

        IDictionary<ItemDeviceAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemDeviceAssignment>.ValidateBeforeUpdateMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
            => base.ValidateBeforeUpdateMany(entities);

        IDictionary<ItemDeviceAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemDeviceAssignment>.ValidateBeforeDeleteMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
            => base.ValidateBeforeDeleteMany(entities);
    }
}

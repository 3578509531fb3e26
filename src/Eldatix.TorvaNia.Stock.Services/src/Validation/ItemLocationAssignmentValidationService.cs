/*
 * Validates item-location assignments (an item placed at a stock location with a rule, a quantity,
 * an optional maximum quantity and a lot number) before they are added, updated, put, undeleted or
 * deleted. The single-entity overrides wrap the entity in a one-element batch and call the same
 * batch routines, so both paths apply the same rules. For add, update, put and undelete,
 * ValidateMany loads the referenced items and locations up front. It defers the other lookups
 * (device assignments, stored assignments per location and per id) to Lazy values that query only
 * when a check first needs them. It then runs an ordered chain of checks per entity and returns
 * the first critical result. The delete path checks quantity, serialized instances, location
 * existence and device lock state, and every result is a dictionary keyed by the entity instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ItemLocationAssignmentValidationService : StockEntityValidationService<ItemLocationAssignment>, IItemLocationAssignmentValidationService
    {
        /// <summary>
        /// Upper bound for both Quantity and MaxQuantity: 999999 passes, 1000000 fails with
        /// QuantityMustBeLessOrEqualToMaxValue.
        /// </summary>
        public const int MaxQuantityValue = 999999;

        /// <summary>
        /// Lookup-only repositories for the validation passes; the assignment repository itself is
        /// reached through the base class's Repository.
        /// </summary>
        private readonly IItemRepository _itemRepository;
        private readonly IStockLocationRepository _stockLocationRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;

        public ItemLocationAssignmentValidationService(
            IItemLocationAssignmentRepository repository,
            IItemRepository itemRepository,
            IStockLocationRepository stockLocationRepository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            StockEventSource log) : base(repository, log)
        {
            _itemRepository = itemRepository;
            _stockLocationRepository = stockLocationRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
        }

        /// <summary>
        /// Runs the entity as a one-element batch with no preloaded locations. The batch routine
        /// here yields only Critical or Ok, so a critical result is returned at once and any other
        /// result gives way to the base validation.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemLocationAssignment entity, Operation operation)
        {
            var multiValidation = ValidateMany(new[] { entity }, null, operation).Single().Value;
            if (multiValidation.IsCritical)
            {
                return multiValidation;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<ItemLocationAssignment, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(
            IReadOnlyCollection<ItemLocationAssignment> entities, Operation operation)
        {
            // The batch results and a callback that runs the base batch validation with the same
            // operation are handed to AggregateCritical.
            return ValidateMany(entities, null, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        /// <summary>
        /// Locations are read from the supplied collection instead of the repository, so an
        /// assignment whose location is not in that collection fails with
        /// NonExistentLocationInAssignation.
        /// </summary>
        protected IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateBeforeUndeleteMany(
            IReadOnlyCollection<StockLocation> stockLocations, IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return ValidateMany(entities, stockLocations, Operation.Undelete);
        }

        /// <summary>
        /// Goes through the add/update path with Operation.Put; because Put is not Add, the checks
        /// reserved for new assignments apply only to entities that have no Id.
        /// </summary>
        public IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateBeforePutMany(
            IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return OnValidateBeforeAddOrUpdateMany(entities, Operation.Put);
        }

        private IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateMany(
            IReadOnlyCollection<ItemLocationAssignment> entities, IReadOnlyCollection<StockLocation> stockLocations, Operation operation)
        {
            // A null or empty batch yields an empty dictionary, so callers that take Single() must
            // pass exactly one entity.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ItemLocationAssignment, EntityValidationResult>();
            }

            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId));
            // Only the item fields the checks read are projected, keyed by item Id so that each
            // entity's item is a dictionary lookup.
            var itemsCache = _itemRepository.Get().Filter(itemIds, x => itemIds.Contains(x.Id), x =>
                new { x.Id, x.Type, x.Status, x.IsSerialized, x.HasLotNumbersTracking }, x => itemIds.Contains(x.Id)).ToDictionary(x => x.Id);

            // The device-assignment query runs only when an entity first reaches the
            // device-assignment check for new assignments; it holds (ItemId, DeviceId) pairs for
            // every batch item.
            var deviceAssignmentsCacheLazy = new Lazy<HashSet<(string ItemId, string DeviceId)>>(() =>
                new HashSet<(string ItemId, string DeviceId)>(
                    _itemDeviceAssignmentRepository.Get()
                        .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new { x.DeviceId, x.ItemId }, x => itemIds.Contains(x.ItemId))
                        .Select(x => (x.ItemId, x.DeviceId))));

            var locationIds = new HashSet<string>(entities.Select(x => x.LocationId));
            // With preloaded locations the same filter and projection run in memory over
            // AsQueryable; otherwise they run against the repository. The projection flattens
            // storage-device capabilities, type and status and the device id and status.
            var locationsCache = (stockLocations != null
                ? stockLocations.AsQueryable()
                : _stockLocationRepository.Get())
                .Filter(locationIds, x => locationIds.Contains(x.Id), x => new
                {
                    x.Id,
                    x.Status,
                    x.StorageDevice.Capabilities,
                    StorageDevice = new { x.StorageDevice.Id, x.StorageDevice.Status, x.StorageDevice.DeviceType },
                    Device = new { x.StorageDevice.Device.Id, x.StorageDevice.Device.DeviceInformation.Status }
                }, x => locationIds.Contains(x.Id)).ToDictionary(x => x.Id);

            // Stored assignments at the batch's locations, grouped by LocationId. Indexing an
            // ILookup with an absent key yields an empty sequence, so a location with no stored
            // assignments gives an empty array below.
            var existingByLocationCacheLazy = new Lazy<ILookup<string, (string Id, string ItemId, LocationAssignmentRule Rule, int? MaxQuantity, int
                 Quantity)>>(() =>
               Repository.Get()
                .Filter(locationIds, x => locationIds.Contains(x.LocationId), x => new { x.Id, x.LocationId, x.ItemId, x.Rule, x.MaxQuantity, x.Quantity },
                    x => locationIds.Contains(x.LocationId))
                .ToLookup(x => x.LocationId, x => (x.Id, x.ItemId, x.Rule, x.MaxQuantity, x.Quantity)));

            // Ids of entities that already carry one. Stored rows with these ids are left out of
            // the conflict checks below, so an entity being updated is compared by its new values
            // in the batch and not by its old stored row.
            var ids = new HashSet<string>(entities.Select(x => x.Id).Where(x => !string.IsNullOrEmpty(x)).Distinct());
            // Old ItemId and LocationId of each stored assignment whose id is in the batch, used
            // to refuse moving an assignment to another item or location.
            var existingByIdCacheLazy = new Lazy<Dictionary<string, (string ItemId, string LocationId)>>(() => Repository
                .Get()
                .Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.ItemId, x.LocationId }, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id, x => (x.ItemId, x.LocationId)));

            // Groups the batch itself by (ItemId, LocationId) so that conflicts between entities
            // submitted together are caught, not only conflicts with stored rows.
            var assignmentsByItemAndLocation = entities.ToLookup(x => (x.ItemId, x.LocationId));

            // Checks run in a fixed order and the first failure returns Critical with a key after
            // logging. The item and location lookups must succeed before any later step reads
            // existingItem or existingLocation.
            return entities.ToDictionary(x => x, entity =>
               {
                   // Example: Quantity 1000000 fails here. MaxQuantity 10 with Quantity 12 passes
                   // the first two bounds and fails at the Quantity-versus-MaxQuantity check.
                   if (entity.Quantity > MaxQuantityValue)
                   {
                       StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.Quantity, MaxQuantityValue);
                       return EntityValidationServiceBase.Critical("QuantityMustBeLessOrEqualToMaxValue");
                   }

                   if (entity.MaxQuantity.HasValue && entity.MaxQuantity.Value > MaxQuantityValue)
                   {
                       StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.MaxQuantity.Value, MaxQuantityValue);
                       return EntityValidationServiceBase.Critical("QuantityMustBeLessOrEqualToMaxValue");
                   }

                   if (entity.MaxQuantity.HasValue && entity.MaxQuantity.Value < entity.Quantity)
                   {
                       StockLog.QuantityMustBeLessOrEqualToMaxQuantity(operation.ToString(), entity.Quantity, entity.MaxQuantity.Value);
                       return EntityValidationServiceBase.Critical("QuantityMustBeLessOrEqualToMaxQuantity");
                   }

                   // The null test comes first because Dictionary.TryGetValue throws on a null
                   // key.
                   if (entity.ItemId == null || !itemsCache.TryGetValue(entity.ItemId, out var existingItem))
                   {
                       StockLog.CannotFindItemForAssignment(entity, operation);
                       return EntityValidationServiceBase.Critical("NonExistentItemInAssignation");
                   }

                   // Consumable items may only be assigned with the NotUsed rule.
                   if (existingItem.Type == ItemType.Consumable && entity.Rule != LocationAssignmentRule.NotUsed)
                   {
                       StockLog.ConsumableItemCanBeAssignedOnlyAsNotUsed(operation.ToString(), existingItem.Id);
                       return EntityValidationServiceBase.Critical("ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule");
                   }

                   // An assignment counts as new when the operation is Add or the entity has no
                   // Id. Obsolete items cannot receive new assignments, but their existing
                   // assignments can still be updated.
                   if ((operation == Operation.Add || string.IsNullOrEmpty(entity.Id)) && existingItem.Status == ItemStatus.Obsolete)
                   {
                       StockLog.CannotAssignObsoleteItem(entity, operation);
                       return EntityValidationServiceBase.Critical("CannotAssignObsoleteItem");
                   }

                   // Null guard before TryGetValue, for the same reason as the item lookup.
                   if (entity.LocationId == null || !locationsCache.TryGetValue(entity.LocationId, out var existingLocation))
                   {
                       StockLog.CannotFindLocationFromAssignment(entity, operation);
                       return EntityValidationServiceBase.Critical("NonExistentLocationInAssignation");
                   }

                   // A set MaxQuantity must be positive and null means no maximum. MaxQuantity 0
                   // with Quantity 0 passes the earlier Quantity-versus-MaxQuantity test and is
                   // rejected here.
                   if (entity.MaxQuantity.HasValue && entity.MaxQuantity <= 0)
                   {
                       StockLog.MaxQuantityCannotBeLessOrEqualThanZero(entity, operation);
                       return EntityValidationServiceBase.Critical("MaxQuantityCannotBeLessOrEqualThanZero");
                   }

                   // Locations with the LimitedQuantity capability accept a MaxQuantity of at most
                   // 1; a null MaxQuantity still passes.
                   if (existingLocation.Capabilities.HasFlag(StorageDeviceCapability.LimitedQuantity)
                       && entity.MaxQuantity.HasValue
                       && entity.MaxQuantity > 1)
                   {
                       StockLog.MaximumQuantityLimitedToOne(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                           existingLocation.StorageDevice.Id, entity.ToString(), entity.MaxQuantity.GetValueOrDefault());
                       return EntityValidationServiceBase.Critical("MaximumQuantityLimitedToOne");
                   }

                   // A serialized item needs a location with HandlesOnlySerializedItems, a
                   // Quantity of zero or less, the AnyLocation rule and no lot number.
                   if (existingItem.IsSerialized)
                   {
                       if (existingLocation != null && !existingLocation.Capabilities.HasFlag(StorageDeviceCapability.HandlesOnlySerializedItems))
                       {
                           StockLog.CannotAssignSerializedItemOnLocation(operation.ToString(), existingItem.Id,
                               existingLocation.StorageDevice.Id);
                           return EntityValidationServiceBase.Critical("CannotAssignSerializedItemOnLocation");
                       }

                       if (entity.Quantity > 0)
                       {
                           StockLog.CannotHaveQuantityForSerializedItems(operation.ToString(), existingItem.Id, entity.Quantity);
                           return EntityValidationServiceBase.Critical("CannotHaveQuantityForSerializedItems");
                       }

                       if (entity.Rule != LocationAssignmentRule.AnyLocation)
                       {
                           StockLog.SerialItemRuleIsRestrictedToAny(Thread.CurrentPrincipal.GetCustomerId(), operation, entity, entity.Rule);
                           return EntityValidationServiceBase.Critical("SerialItemRuleIsRestrictedToAny");
                       }

                       if (!string.IsNullOrWhiteSpace(entity.LotNumber))
                       {
                           StockLog.LotNumberNotAllowedForSerialItems(Thread.CurrentPrincipal.GetCustomerId(), operation, entity,
                               existingItem.Id);
                           return EntityValidationServiceBase.Critical("LotNumberNotAllowedForLocationAssignmentOfSerialItem");
                       }
                   }
                   else
                   {
                       // Lot tracking is enforced only on Add with a positive quantity, and a
                       // whitespace-only lot number counts as missing. Update and Put are not
                       // checked here.
                       if (operation == Operation.Add && existingItem.HasLotNumbersTracking && entity.Quantity > 0
                           && string.IsNullOrWhiteSpace(entity.LotNumber))
                       {
                           StockLog.LotNumberMissing(Thread.CurrentPrincipal.GetCustomerId(), operation, entity, existingItem.Id);
                           return EntityValidationServiceBase.Critical("LotNumberMissing");
                       }
                   }

                   // Items in Defined status may be assigned only with a quantity of zero or less.
                   if (existingItem.Status == ItemStatus.Defined && entity.Quantity > 0)
                   {
                       StockLog.CannotHaveQuantityForDefinedItems(operation.ToString(), existingItem.Id, entity.Quantity);
                       return EntityValidationServiceBase.Critical("CannotHaveQuantityForDefinedItems");
                   }

                   // Reading the Lazy value runs the stored-assignment query the first time any
                   // entity gets this far.
                   var existingLocationAssignments = existingByLocationCacheLazy.Value[entity.LocationId]?.ToArray();

                   // Without MultipleItemsAllowed, every stored assignment not being rewritten by
                   // this batch, and every batch entity at the same location, must reference this
                   // entity's item. Example: a batch holding A→L1 and B→L1 fails both entities.
                   if (existingLocation != null && !existingLocation.Capabilities.HasFlag(StorageDeviceCapability.MultipleItemsAllowed))
                   {
                       // Don't allow multiple items in the same location
                       if ((existingLocationAssignments != null && existingLocationAssignments.Where(x => !ids.Contains(x.Id)).Any(x => x.ItemId != entity.ItemId))
                           || entities.Where(x => x.LocationId == entity.LocationId).Any(x => x.ItemId != entity.ItemId))
                       {
                           StockLog.MissingCapabilityToPerformAction(operation.ToString(), StorageDeviceCapability.MultipleItemsAllowed.ToString(),
                               existingLocation.StorageDevice.Id, entity.ToString());
                           return EntityValidationServiceBase.Critical("CannotHaveMultipleItemsOnLocation");
                       }
                   }

                   // Don't allow duplicate ItemIds, Locations, and Rules.
                   if ((existingLocationAssignments != null && existingLocationAssignments.Where(x => !ids.Contains(x.Id))
                           .Any(x => x.ItemId == entity.ItemId && x.Rule == entity.Rule && x.Id != entity.Id))
                       || assignmentsByItemAndLocation[(entity.ItemId, entity.LocationId)]?.Where(x => x.Rule == entity.Rule)?.Count() > 1)
                   {
                       StockLog.ItemAlreadyAssignedToTheLocation(entity.ItemId, entity.LocationId, string.Empty);
                       return EntityValidationServiceBase.Critical("ItemCanBeAssignedToOneLocationWithSameRuleOnlyOnce");
                   }

                   // Don't allow different max capacity for the same Item in the same location.
                   var existingLocationAssignmentsForItem = existingByLocationCacheLazy.Value[entity.LocationId].Where(x => x.ItemId == entity.ItemId && !ids.Contains(x.Id)).ToArray();
                   if ((existingLocationAssignmentsForItem != null && existingLocationAssignmentsForItem.Any(x => x.MaxQuantity != entity.MaxQuantity))
                       || assignmentsByItemAndLocation[(entity.ItemId, entity.LocationId)]?.GroupBy(x => x.MaxQuantity)?.Count() > 1)
                   {
                       StockLog.ItemMaxQuantityIsDifferentInAssignmentToLocation(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId);
                       return EntityValidationServiceBase.Critical("PhysicalMaxQuantityIsDifferent");
                   }

                   // The batch entities for this item and location (including this entity) are
                   // summed together with the stored rows not in the batch. Example: a stored 4
                   // plus batch quantities 3 and 2 gives 9, which fails against MaxQuantity 8.
                   // When MaxQuantity is null the lifted comparison is false, so there is no cap.
                   if (entity.Quantity > 0)
                   {
                       int existingQuantity = assignmentsByItemAndLocation[(entity.ItemId, entity.LocationId)]?.Sum(x => x.Quantity) ?? 0;
                       int existingQuantityById = existingLocationAssignmentsForItem?.Sum(x => x.Quantity) ?? 0;
                       int quantity = existingQuantity + existingQuantityById;
                       if (quantity > entity.MaxQuantity)
                       {
                           StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), (existingQuantity + existingQuantityById), MaxQuantityValue);
                           return EntityValidationServiceBase.Critical("QuantityMustBeLessOrEqualToMaxValue");
                       }
                   }

                   // Serialized items may not mix rules at one location, whether the other rule
                   // sits on a stored row or on another batch entity.
                   if (existingItem.IsSerialized)
                   {
                       // Serialized items cannot have multiple different Rules per location
                       if ((existingLocationAssignments != null && existingLocationAssignments.Where(x => !ids.Contains(x.Id)).Any(x => x.ItemId == entity.ItemId && x.Rule != entity.Rule))
                               || assignmentsByItemAndLocation[(entity.ItemId, entity.LocationId)]?.Where(x => x.Rule != entity.Rule)?.Any() == true)
                       {
                           StockLog.MultiruleNotAllowedForSerializedItem(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId, entity.Rule.ToString());
                           return EntityValidationServiceBase.Critical("MultiruleNotAllowedForSerializedItem");
                       }
                   }

                   // The same rule-mixing check applies to any location lacking
                   // MultipleItemsAllowed, whatever the item type.
                   if (existingLocation != null && !existingLocation.Capabilities.HasFlag(StorageDeviceCapability.MultipleItemsAllowed))
                   {
                       // Don't allow different Rules for the same Item inside the same location
                       if ((existingLocationAssignments != null && existingLocationAssignments.Where(x => !ids.Contains(x.Id)).Any(x => x.ItemId == entity.ItemId && x.Rule != entity.Rule))
                            || assignmentsByItemAndLocation[(entity.ItemId, entity.LocationId)]?.Where(x => x.Rule != entity.Rule)?.Any() == true)
                       {
                           StockLog.MultiruleNotAllowedCoilDevices(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId, entity.Rule.ToString());
                           return EntityValidationServiceBase.Critical("MultiruleNotAllowedForCoilDevices");
                       }
                   }

                   // New assignments need an enabled location, and the item must already be
                   // assigned to the location's device.
                   if (operation == Operation.Add || string.IsNullOrEmpty(entity.Id))
                   {
                       if (existingLocation.Status == StockLocationStatus.Disabled)
                       {
                           StockLog.CannotAddAssignmentOnDisabledLocation(operation, existingLocation.Id);
                           return EntityValidationServiceBase.Critical("CannotAddAssignmentOnDisabledLocation");
                       }

                       if (!deviceAssignmentsCacheLazy.Value.Contains((entity.ItemId, existingLocation.Device.Id)))
                       {
                           StockLog.ItemDeviceAssignmentDoesNotExist(operation.ToString(), existingItem.Id,
                               existingLocation.Device.Id);
                           return EntityValidationServiceBase.Critical("ItemDeviceAssignmentDoesNotExist");
                       }
                   }

                   // For an Id that exists in storage, the assignment may not change location or
                   // item. An Id that is not found in storage is not rejected here.
                   if (!string.IsNullOrEmpty(entity.Id) && existingByIdCacheLazy.Value.ContainsKey(entity.Id))
                   {
                       var existingAssignment = existingByIdCacheLazy.Value[entity.Id];
                       if (existingAssignment.LocationId != entity.LocationId)
                       {
                           StockLog.CannotMoveEntityToEntity(Thread.CurrentPrincipal.GetCustomerId(), nameof(ItemLocationAssignment),
                               nameof(StockLocation), existingAssignment.LocationId, entity.LocationId);
                           return EntityValidationServiceBase.Critical("MovingItemLocationAssignmentToDifferentLocationIsNotAllowed");
                       }

                       if (existingAssignment.ItemId != entity.ItemId)
                       {
                           StockLog.CannotMoveEntityToEntity(Thread.CurrentPrincipal.GetCustomerId(), nameof(ItemLocationAssignment),
                               nameof(Item), existingAssignment.ItemId, entity.ItemId);
                           return EntityValidationServiceBase.Critical("MovingItemLocationAssignmentToDifferentItemIsNotAllowed");
                       }
                   }

                   // Coil storage devices may not carry the Recycling rule, whatever the
                   // operation.
                   if (existingLocation.StorageDevice.DeviceType == DeviceType.Coil && entity.Rule == LocationAssignmentRule.Recycling)
                   {
                       StockLog.CoilStorageDevicesCannotHandleServiceOrRecycling(Operation.Add.ToString());
                       return EntityValidationServiceBase.Critical("CoilStorageDevicesCannotHandleRecycleOrService");
                   }

                   // New assignments also pass the helper's lock-state check on the device and
                   // storage device. Only a critical result from it is returned; otherwise the
                   // entity is Ok.
                   if (operation == Operation.Add || string.IsNullOrEmpty(entity.Id))
                   {
                       var validation = LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(operation,
                                            (existingLocation.Device.Id, existingLocation.Device.Status),
                                            (existingLocation.StorageDevice.Id, existingLocation.StorageDevice.Status),
                                            entity.Id, nameof(ItemLocationAssignment), StockLog);
                       if (validation.IsCritical)
                       {
                           return validation;
                       }
                   }

                   return EntityValidationServiceBase.Ok();
               });
        }

        /// <summary>
        /// The stored assignment is loaded by id and validated as a one-element batch. Only when
        /// that passes does the base delete validation run.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var toDelete = Repository.Get(id);
            var multiValidation = ValidateManyBeforeDelete(new[] { toDelete }).Single().Value;
            if (multiValidation.IsCritical)
            {
                return multiValidation;
            }

            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<ItemLocationAssignment, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return ValidateManyBeforeDelete(entities).AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        /// <summary>
        /// An assignment can be deleted only when its quantity is zero or less, no serialized
        /// instance of its item sits at its location, its location exists, and the helper's
        /// lock-state check for Delete allows it.
        /// </summary>
        private IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateManyBeforeDelete(
            IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ItemLocationAssignment, EntityValidationResult>();
            }

            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId));
            // Pairs (ItemId, StockLocationId) for the serialized instances of the batch items. The
            // query runs only for entities that pass the quantity check.
            var serializedInstancesLazy = new Lazy<HashSet<(string ItemId, string LocationId)>>(() =>
                new HashSet<(string ItemId, string LocationId)>(
                    _serializedItemInstanceRepository.Get()
                        .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new { x.ItemId, x.StockLocationId }, x => itemIds.Contains(x.ItemId))
                        .Select(x => (x.ItemId, x.StockLocationId))));

            var locationIds = new HashSet<string>(entities.Select(x => x.LocationId));
            // Device status is cast to nullable in the projection, so a missing value can be
            // carried, and GetValueOrDefault turns it into the enum's default value.
            var locationInfos = new Lazy<Dictionary<string, (string DeviceId, DeviceStatus Status, string StorageDeviceId, StorageDeviceStatus StorageDeviceStatus)>>(()
                                                                                                                 => new Dictionary<string, (string DeviceId, DeviceStatus Status, string StorageDeviceId, StorageDeviceStatus StorageDeviceStatus)>(
                                                                                                                     _stockLocationRepository.Get()
                                                                                                                     .Filter(locationIds, x => locationIds.Contains(x.Id), x => new
                                                                                                                     {
                                                                                                                         x.Id,
                                                                                                                         x.StorageDeviceId,
                                                                                                                         StorageDeviceStatus = x.StorageDevice.Status,
                                                                                                                         DeviceId = x.StorageDevice.DeviceId,
                                                                                                                         DeviceStatus = (DeviceStatus?)x.StorageDevice.Device.DeviceInformation.Status,
                                                                                                                     }, x => locationIds.Contains(x.Id)).ToDictionary(x => x.Id, x => (
                                                                                                                           x.DeviceId,
                                                                                                                           x.DeviceStatus.GetValueOrDefault(),
                                                                                                                           x.StorageDeviceId,
                                                                                                                           x.StorageDeviceStatus))));

            return entities.ToDictionary(x => x, entity =>
                {
                    // This check needs no query, so it runs before the lazy lookups are forced.
                    if (entity.Quantity > 0)
                    {
                        StockLog.CannotDeleteAssignmentWithQuantityGreaterThanZero(entity);
                        return EntityValidationServiceBase.Critical("CannotDeleteAssignmentWithNonEmptyLocation");
                    }

                    if (serializedInstancesLazy.Value.Contains((entity.ItemId, entity.LocationId)))
                    {
                        StockLog.CannotDeleteAssignmentWithQuantityGreaterThanZero(entity);
                        return EntityValidationServiceBase.Critical("CannotDeleteAssignmentWithSerialNumbers");
                    }

                    // The lookup result is converted to a nullable tuple so that a missing
                    // location can be tested with a null check.
                    var existingLocation = locationInfos.Value.TryGetValue(entity.LocationId, out var existingLocationInfo) ? existingLocationInfo : (
                                               (string DeviceId, DeviceStatus Status, string StorageDeviceId, StorageDeviceStatus StorageDeviceStatus)?)null;

                    if (existingLocation == null)
                    {
                        StockLog.CannotFindLocationFromAssignment(entity, Operation.Delete);
                        return EntityValidationServiceBase.Critical("NonExistentLocationInAssignation");
                    }

                    // The helper's result is returned as is, whether it is critical or not.
                    return LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(Operation.Delete,
                                            (existingLocation.Value.DeviceId, existingLocation.Value.Status),
                                            (existingLocation.Value.StorageDeviceId, existingLocation.Value.StorageDeviceStatus),
                                            entity.Id, nameof(ItemLocationAssignment), StockLog);
                });
        }

        /// <summary>
        /// The explicit interface implementations route interface calls to the base class's batch
        /// methods.
        /// </summary>
        IDictionary<ItemLocationAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemLocationAssignment>.ValidateBeforeAddMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return base.ValidateBeforeAddMany(entities);
        }

        IDictionary<ItemLocationAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemLocationAssignment>.ValidateBeforeUpdateMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return base.ValidateBeforeUpdateMany(entities);
        }

        IDictionary<ItemLocationAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemLocationAssignment>.ValidateBeforeDeleteMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return base.ValidateBeforeDeleteMany(entities);
        }
    }
}

/*
 * Validates daily-use item-to-location assignments before they are created, updated, moved or
 * deleted, returning Ok or a Critical result with a reason code and logging most rejections
 * through StockLog. Single add and update calls and batch calls all go through ValidateMany.
 * ValidateMany loads the referenced items, the locations and the existing assignments on those
 * locations once, then checks each entity against that snapshot and against the other entities in
 * the same batch. The move check and the public delete check read the assignment service's
 * device-scoped views, while the overridden delete check reads the repository. Each check returns
 * at its first failure, so the order of checks decides which reason code a caller gets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    /// <summary>
    /// Adds assignment-specific rules on top of the generic StockEntityValidationService checks,
    /// which run only after these rules pass.
    /// </summary>
    public class DailyUseItemLocationAssignmentValidationService :
        StockEntityValidationService<DailyUseItemLocationAssignment>,
        IDailyUseItemLocationAssignmentValidationService
    {
        private readonly IDailyUseItemLocationAssignmentService _service;
        private readonly IItemRepository _itemRepository;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IDailyUseSerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        /// <summary>
        /// Upper bound for both Quantity and MaxQuantity of an assignment, so 1000000 is rejected
        /// and 999999 is accepted.
        /// </summary>
        public const int MaxQuantityValue = 999999;

        /// <summary>
        /// The assignment repository and the event source go to the base class, which exposes them
        /// as Repository and Log/StockLog; the other services are kept for the lookups done here.
        /// </summary>
        public DailyUseItemLocationAssignmentValidationService(
            IDailyUseItemLocationAssignmentService service,
            IDailyUseItemLocationAssignmentRepository repository,
            IItemRepository itemRepository,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseSerializedItemInstanceRepository serializedItemInstanceRepository,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            StockEventSource log)
            : base(repository, log)
        {
            _service = service;
            _itemRepository = itemRepository;
            _stockLocationService = stockLocationService;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _serializedItemInstanceService = serializedItemInstanceService;
        }

        public EntityValidationResult ValidateBeforeMove(string deviceId, string fromAssignmentId, string toItemId,
            string toLocationId, LocationAssignmentRule locationRule, IEnumerable<string> serialNumbers)
        {
            // The source assignment is looked up among the device's views, so an id that belongs
            // to another device counts as missing.
            var fromAssignment = _service.GetEntitiesViews(deviceId).FirstOrDefault(x => x.Id == fromAssignmentId);
            if (fromAssignment == null)
            {
                StockLog.AssignmentDoesNotExist(toLocationId, toItemId);
                return Critical("AssignmentDoesNotExist");
            }

            // Only an empty assignment may be moved; any nonzero quantity, positive or negative,
            // blocks the move.
            if (fromAssignment.Quantity != 0)
            {
                StockLog.CannotMoveAssignmentWithQuantityGreaterThanZero(_service.Transform(fromAssignment));
                return Critical("CannotMoveAssignmentWithNonEmptyLocation");
            }

            // The source assignment's own location must still be among the device's included
            // locations, not only the target location.
            if (_stockLocationService.GetEntitiesIncludedViews(deviceId).FirstOrDefault(l => l.Id == fromAssignment.LocationId) ==
                null)
            {
                StockLog.CannotFindLocationFromAssignment(Operation.Update.ToString(), fromAssignment.LocationId, fromAssignment.ToString());
                return Critical("NonExistentLocationInAssignation");
            }

            var toLocation = _stockLocationService.GetEntitiesIncludedViews(deviceId).FirstOrDefault(l => l.Id == toLocationId);
            if (toLocation == null)
            {
                StockLog.CannotFindLocationFromAssignment(Operation.Update.ToString(), toLocationId, $"(move item '{toItemId}')");
                return Critical("NonExistentLocationInAssignation");
            }

            // Collects the rules of assignments that already pair the target item with the target
            // location, used to decide whether another one may be added there.
            var rules = _service.GetEntitiesViews(deviceId).Where(assignment => assignment.LocationId == toLocationId
                && assignment.ItemId == toItemId).Select(x => x.Rule).ToArray();

            // Rejects when such assignments exist and either the target device lacks
            // AllowOnlyOneItemTypePerLocation or the requested rule is already taken. If
            // StorageDevice is null, the ?. chain yields null rather than false, so only the rule
            // clash can reject. Example: item A already on the location with rule Any, move
            // requested with rule Any, so the move is rejected.
            if (rules.Any() && (toLocation.StorageDevice?.Capabilities
                .HasFlag(StorageDeviceCapability.AllowOnlyOneItemTypePerLocation) == false || rules.Contains(locationRule)))
            {
                StockLog.OnlyOneAssignmentPerItemIsAllowedToSingleLocation(toLocation.ToString(), toItemId);
                return Critical("OnlyOneAssignmentPerItemIsAllowedToSingleLocation");
            }

            // The item check runs after the location checks, so a move naming both a missing item
            // and a missing location reports the location.
            if (_itemRepository.Get().FirstOrDefault(s => s.Id == toItemId) == null)
            {
                StockLog.CannotFindItemForAssignment(Operation.Update.ToString(), toItemId, "StockLocation", fromAssignment.LocationId);
                return Critical("NonExistentItemInAssignation");
            }

            // A null list skips serial checks. Otherwise every serial number must match an
            // instance of the target item on the device, and the first unmatched number ends
            // validation.
            if (serialNumbers != null)
            {
                foreach (var number in serialNumbers)
                {
                    if (!_serializedItemInstanceService.GetEntitiesViews(deviceId, new[] { toItemId })
                            .Any(x => x.SerialNumber == number))
                    {
                        StockLog.CannotFindSerializedItemInstance(Operation.Update.ToString(), number, toItemId);
                        return Critical("CannotFindSerializedItemInstanceForItem");
                    }
                }
            }
            return Ok();
        }

        protected override EntityValidationResult OnValidateBeforeAdd(DailyUseItemLocationAssignment entity)
        {
            // Runs the batch rules on a one-element collection, so single adds obey the same rules
            // as batch adds, including the Create-only lot number check.
            var validationResult = ValidateMany(new[] { entity }, Operation.Create).Single().Value;
            if (validationResult.IsCritical)
            {
                return validationResult;
            }

            // Base add validation runs only when the assignment rules found nothing critical.
            return base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, DailyUseItemLocationAssignment entity)
        {
            // Same as add but with Operation.Update, which skips the lot number requirement
            // applied only on Create.
            var validationResult = ValidateMany(new[] { entity }, Operation.Update).Single().Value;
            if (validationResult.IsCritical)
            {
                return validationResult;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        public EntityValidationResult ValidateBeforeDelete(string deviceId, string assignmentId)
        {
            // The device-scoped variant of delete validation. An assignment not visible for this
            // device is reported as NotFound.
            var entityView = _service.GetEntitiesViews(deviceId).FirstOrDefault(a => a.Id == assignmentId);
            if (entityView == null)
            {
                Log.CannotModifyNonExistentEntity(assignmentId, Operation.Delete);
                return Critical("NotFound");
            }

            // Quantity above zero blocks deletion; zero or negative quantities pass this check.
            if (entityView.Quantity > 0)
            {
                StockLog.CannotDeleteAssignmentWithQuantityGreaterThanZero(_service.Transform(entityView));
                return Critical("CannotDeleteAssignmentWithNonEmptyLocation");
            }

            // Deletion is also blocked while any serialized instance of the same item is recorded
            // at the assignment's location, even though serialized assignments themselves hold
            // zero quantity.
            if (_serializedItemInstanceRepository.Get().Where(x =>
                    x.ItemId == entityView.ItemId &&
                    x.StockLocationId == entityView.LocationId).Any())
            {
                return Critical("CannotDeleteAssignmentWithSerializedNumbers");
            }

            return Ok();
        }

        /// <summary>
        /// Repository-based delete check used by the base class flow; it repeats the quantity and
        /// serial-instance rules of ValidateBeforeDelete and then defers to the base checks.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var entity = Repository.Get(id);
            if (entity.Quantity > 0)
            {
                StockLog.CannotDeleteAssignmentWithQuantityGreaterThanZero(entity);
                return Critical("CannotDeleteAssignmentWithNonEmptyLocation");
            }

            if (_serializedItemInstanceRepository.Get().Where(x =>
                    x.ItemId == entity.ItemId &&
                    x.StockLocationId == entity.LocationId).Any())
            {
                return Critical("CannotDeleteAssignmentWithSerializedNumbers");
            }
            return base.OnValidateBeforeDelete(id);
        }

        /// <summary>
        /// Public batch entry point; it always validates with Operation.Update, so the Create-only
        /// lot number rule is not applied here.
        /// </summary>
        public IDictionary<DailyUseItemLocationAssignment, EntityValidationResult> ValidateBeforeAddOrUpdateMany(
            DailyUseItemLocationAssignment[] entities)
        {
            return OnValidateBeforeAddOrUpdateMany(entities, Operation.Update);
        }

        protected override IDictionary<DailyUseItemLocationAssignment, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<DailyUseItemLocationAssignment> entities, Operation operation)
        {
            // The assignment rules run first, and their results are combined through
            // AggregateCritical with the base class's batch validation for the same operation.
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<DailyUseItemLocationAssignment, EntityValidationResult> ValidateMany(IReadOnlyCollection<DailyUseItemLocationAssignment> entities, Operation operation)
        {
            // A null or empty batch yields an empty result without touching any repository.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<DailyUseItemLocationAssignment, EntityValidationResult>();
            }

            // Ids of batch entities that already carry an id; stored assignments with these ids
            // are treated as replaced by the batch and left out of the comparisons below.
            var ids = new HashSet<string>(entities.Where(x => !string.IsNullOrWhiteSpace(x.Id)).Select(x => x.Id));
            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId).Distinct());
            var locationIds = new HashSet<string>(entities.Select(x => x.LocationId).Distinct());

            // Items referenced by the batch, keyed by Id; ToDictionary throws if two returned
            // items share an id.
            var itemsCache = _itemRepository.Get().Filter(itemIds, x => itemIds.Contains(x.Id), x => x, x => itemIds.Contains(x.Id)).ToDictionary(x => x.Id);
            // Locations referenced by the batch are loaded with a null device id and keyed by Id.
            var locationsCache = _stockLocationService.GetEntitiesIncludedViews(null).Filter(locationIds, x => locationIds.Contains(x.Id), x => x, x => locationIds.Contains(x.Id)).ToDictionary(x => x.Id);
            // The device id comes from whichever location is first in the cache, so existing
            // assignments are read for that one device.
            var deviceId = locationsCache.FirstOrDefault().Value?.StorageDevice.DeviceId;

            // Existing assignments on the batch's locations, grouped by LocationId. An ILookup
            // returns an empty sequence for an absent key, so locations without assignments need
            // no special handling.
            ILookup<string, ItemLocationAssignmentView> existingLocationAssignments = null;
            if (!string.IsNullOrWhiteSpace(deviceId))
            {
                existingLocationAssignments = _service.GetEntitiesIncludedViews(deviceId)
                    .Filter(locationIds, x => locationIds.Contains(x.LocationId), x => x, x => locationIds.Contains(x.LocationId))
                    .ToLookup(x => x.LocationId);
            }

            // Builds one result per entity, keyed by the entity instance. Each lambda returns the
            // first failing rule, and later rules rely on item and location found earlier.
            return entities.ToDictionary(x => x, entity =>
            {
                #region Location validations

                if (entity.Quantity > MaxQuantityValue)
                {
                    StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.Quantity, MaxQuantityValue);
                    return Critical("QuantityMustBeLessOrEqualToMaxValue");
                }

                if (entity.MaxQuantity != null && entity.MaxQuantity > MaxQuantityValue)
                {
                    StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.MaxQuantity.Value, MaxQuantityValue);
                    return Critical("QuantityMustBeLessOrEqualToMaxValue");
                }

                // A set MaxQuantity may not be below Quantity, for example Quantity 5 with
                // MaxQuantity 3 is rejected; a null MaxQuantity skips this check.
                if (entity.MaxQuantity != null && entity.MaxQuantity < entity.Quantity)
                {
                    StockLog.QuantityMustBeLessOrEqualToMaxQuantity(operation.ToString(), entity.Quantity, entity.MaxQuantity.Value);
                    return Critical("QuantityMustBeLessOrEqualToMaxQuantity");
                }

                // The item found here is reused by every item-based rule below.
                if (entity.ItemId == null || !itemsCache.TryGetValue(entity.ItemId, out var item))
                {
                    StockLog.CannotFindItemForAssignment(operation.ToString(), entity.ItemId, "StockLocation", entity.LocationId);
                    return Critical("NonExistentItemInAssignation");
                }

                // Consumable items may only be assigned with the NotUsed rule.
                if (item.Type == ItemType.Consumable && entity.Rule != LocationAssignmentRule.NotUsed)
                {
                    StockLog.ConsumableItemCanBeAssignedOnlyAsNotUsed(operation, item);
                    return Critical("ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule");
                }

                if (entity.LocationId == null || !locationsCache.TryGetValue(entity.LocationId, out var location))
                {
                    StockLog.CannotFindLocationFromAssignment(operation.ToString(), entity.LocationId, entity.ToString());
                    return Critical("NonExistentLocationInAssignation");
                }

                // Distinct item ids that would sit on this location: stored assignments other than
                // this entity's own row, plus every batch entity for the same location.
                var assignmentsOnLocation = existingLocationAssignments[entity.LocationId]
                    .Where(x => x.Id != entity.Id)
                    .Select(x => x.ItemId)
                    .Concat(entities.Where(x => x.LocationId == entity.LocationId)
                        .Select(x => x.ItemId)
                    ).Distinct();

                // When the device lacks AllowOnlyOneItemTypePerLocation, a location may hold only
                // one distinct item. Example: item A stored and item B added, so the count is 2
                // and B is rejected. A null StorageDevice skips this check.
                if (location.StorageDevice?
                        .Capabilities.HasFlag(StorageDeviceCapability.AllowOnlyOneItemTypePerLocation) == false &&
                    assignmentsOnLocation.Count() > 1)
                {
                    StockLog.MissingCapabilityToPerformAction(
                            operation,
                            StorageDeviceCapability.AllowOnlyOneItemTypePerLocation,
                            location.StorageDevice,
                            entity);
                    return Critical("CannotHaveMultipleItemsOnLocation");
                }

                // On devices with AllowMaximumOneAssignmentPerItem, MaxQuantity may be at most 1;
                // a null MaxQuantity compares false and passes.
                if (location.StorageDevice.Capabilities.HasFlag(StorageDeviceCapability.AllowMaximumOneAssignmentPerItem))
                {
                    if (entity.MaxQuantity > 1)
                    {
                        StockLog.MaximumQuantityLimitedToOne(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                            location.StorageDevice.ToString(),
                            entity.ToString(), entity.MaxQuantity.GetValueOrDefault());
                        return Critical("MaximumQuantityLimitedToOne");
                    }
                }

                #endregion Validations

                #region Item validations

                // Serialized items are tracked by instance, so their assignments carry no
                // quantity, need a device that accepts serial items, must use the Any rule and may
                // not carry a lot number.
                if (item.IsSerialized)
                {
                    if (entity.Quantity > 0)
                    {
                        StockLog.CannotHaveQuantityForSerializedItems(item, entity.Quantity, operation);
                        return Critical("CannotHaveQuantityForSerializedItems");
                    }

                    if (location.StorageDevice?.Capabilities.HasFlag(
                        StorageDeviceCapability.AllowAssigningSerialItems) == false)
                    {
                        StockLog.CannotAssignSerializedItemOnLocation(operation, item, location.StorageDevice);
                        return Critical("CannotAssignSerializedItemOnLocation");
                    }

                    if (entity.Rule != LocationAssignmentRule.Any)
                    {
                        StockLog.SerialItemRuleIsRestrictedToAny(Thread.CurrentPrincipal.GetCustomerId(),
                            operation.ToString(), entity.ToString(), entity.Rule.ToString());
                        return Critical("SerialItemRuleIsRestrictedToAny");
                    }

                    if (!string.IsNullOrWhiteSpace(entity.LotNumber))
                    {
                        StockLog.LotNumberNotAllowedForSerialItems(Thread.CurrentPrincipal.GetCustomerId(),
                            operation.ToString(), entity.ToString(), item.ToString());
                        return Critical("LotNumberNotAllowedForLocationAssignmentOfSerialItem");
                    }
                }
                else
                {
                    // Lot numbers are required only when creating a stocked assignment of a
                    // lot-tracked, non-serialized item; updates and zero-quantity creates pass
                    // without one.
                    if (operation == Operation.Create && item.HasLotNumbersTracking && entity.Quantity > 0 && string.IsNullOrWhiteSpace(entity.LotNumber))
                    {
                        StockLog.LotNumberMissing(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ToString(), item.ToString());
                        return Critical("LotNumberMissing");
                    }
                }

                // Items whose status is Defined may be assigned but not stocked.
                if (item.Status == ItemStatus.Defined && entity.Quantity > 0)
                {
                    StockLog.CannotHaveQuantityForDefinedItems(item, entity.Quantity, operation);
                    return Critical("CannotHaveQuantityForDefinedItems");
                }

                #endregion Item validations

                // Pairs each (ItemId, Rule) from stored assignments outside the batch with those
                // in the batch for this location. Anonymous types compare by value, so a group of
                // two means the same item and rule appear twice. The test covers the whole
                // location, so one duplicate fails every entity on it; for example, two batch
                // entities with item A and rule Any both get this code.
                var compatibilityTest = existingLocationAssignments[entity.LocationId]
                        .Where(x => !ids.Contains(x.Id))
                        .Select(x => new { x.ItemId, x.Rule })
                        .Concat(
                            entities.Where(x => x.LocationId == entity.LocationId)
                                .Select(x => new { x.ItemId, x.Rule })
                        ).ToLookup(x => x, x => x)
                    .FirstOrDefault(x => x.Count() > 1);

                if (compatibilityTest != null)
                {
                    StockLog.ItemAlreadyAssignedToTheLocation(
                        compatibilityTest.First().ItemId,
                        entity.LocationId,
                        compatibilityTest.First().Rule.ToString());

                    return Critical("ItemCanBeAssignedToOneLocationWithSameRuleOnlyOnce");
                }

                if (item.IsSerialized)
                {
                    // A serialized item may have only one assignment per location; any other
                    // stored row for the same item, whatever its rule, rejects this one.
                    if (existingLocationAssignments[entity.LocationId].Any(x => x.Id != entity.Id && x.ItemId == entity.ItemId))
                    {
                        StockLog.MultiruleNotAllowedForSerializedItem(Thread.CurrentPrincipal.GetCustomerId(),
                            operation.ToString(), entity.ItemId, entity.LocationId, entity.Rule.ToString());
                        return Critical("MultiruleNotAllowedForSerializedItem");
                    }
                }

                // The same one-assignment-per-item limit applies to devices lacking
                // AllowOnlyOneItemTypePerLocation, for every item type.
                if (location.StorageDevice?
                    .Capabilities.HasFlag(StorageDeviceCapability.AllowOnlyOneItemTypePerLocation) == false &&
                        existingLocationAssignments[entity.LocationId].Any(x => x.Id != entity.Id && x.ItemId == entity.ItemId))
                {
                    StockLog.MultiruleNotAllowedCoilDevices(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId, entity.Rule.ToString());
                    return Critical("MultiruleNotAllowedForCoilDevices");
                }

                // Stored assignments of this item on this location that the batch does not
                // replace.
                var itemIsAssignedToLocation = existingLocationAssignments[entity.LocationId].Where(
                    x => x.ItemId == entity.ItemId &&
                    !ids.Contains(x.Id));

                var assignmentWithOtherMaxQuantity = itemIsAssignedToLocation.Where(
                    x => x.MaxQuantity != entity.MaxQuantity);

                // All assignments of one item on one location must share the same MaxQuantity,
                // both against stored rows and among batch entries. Example: stored MaxQuantity 10
                // and entity MaxQuantity 12 are rejected.
                if (assignmentWithOtherMaxQuantity.Any() ||
                    entities.Where(x => x.LocationId == entity.LocationId && x.ItemId == entity.ItemId)
                            .GroupBy(x => x.MaxQuantity).Count() > 1)
                {
                    StockLog.ItemMaxQuantityIsDifferentInAssignmentToLocation(
                        Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId);
                    return Critical("PhysicalMaxQuantityIsDifferent");
                }

                // Validate assignment max quantity
                if (entity.Quantity > 0)
                {
                    // Quantity of this item on this location summed over the batch, to be added to
                    // stored rows the batch does not replace.
                    var itemQuantityFromEntities = entities.Where(x =>
                        x.LocationId == entity.LocationId && x.ItemId == entity.ItemId
                    ).Sum(x => x.Quantity);

                    var itemQuantityFromViews = existingLocationAssignments[entity.LocationId].Where(x =>
                        x.ItemId == entity.ItemId && !ids.Contains(x.Id)
                    ).Sum(x => x.Quantity);

                    // The combined quantity is compared against this entity's MaxQuantity.
                    // Example: batch quantity 4 plus stored quantity 3 against MaxQuantity 6 gives
                    // 7, so it is rejected; a null MaxQuantity compares false and passes.
                    if (itemQuantityFromEntities + itemQuantityFromViews > entity.MaxQuantity)
                    {
                        StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(),
                            itemQuantityFromEntities + itemQuantityFromViews, MaxQuantityValue);
                        return Critical("QuantityMustBeLessOrEqualToMaxValue");
                    }
                }

                // Stored assignment with the same item and rule, used below to let an unchanged
                // quantity pass the package rule.
                var existingAssignment = existingLocationAssignments[entity.LocationId].FirstOrDefault(x =>
                    x.ItemId == entity.ItemId &&
                    x.Rule == entity.Rule);

                #region StorageDevice

                // Coil devices reject the Recycled rule and require quantity and MaxQuantity to be
                // whole packages.
                if (location.StorageDevice.DeviceType == DeviceType.Coil)
                {
                    if (entity.Rule == LocationAssignmentRule.Recycled)
                    {
                        StockLog.CoilStorageDevicesCannotHandleServiceOrRecycling(Operation.Create.ToString());
                        return Critical("CoilStorageDevicesCannotHandleRecycleOrService");
                    }

                    // A missing PackageQuantity counts as 1, which every quantity divides.
                    // Example: package 10 and quantity 25 leave remainder 5, so it is rejected.
                    if (entity.Quantity % (item.PackageQuantity ?? 1) != 0)
                    {
                        StockLog.LocationQuantityMustBeMultipleOfPackageQuantity(location.ToString(), item.PackageQuantity, item);
                        return Critical("QuantityOfAssignemntOnCoilStorageDeviceMustBeSetToPackageQuantity");
                    }

                    if (entity.MaxQuantity.HasValue)
                    {
                        if (entity.MaxQuantity.Value % (item.PackageQuantity ?? 1) != 0)
                        {
                            StockLog.LocationMaxQuantityMustBeMultipleOfPackageQuantity(location.ToString(),
                                item.PackageQuantity, item);
                            return Critical("MaxQuantityOfAssignemntOnCoilStorageDeviceMustBeSetToPackageQuantity");
                        }
                    }
                }

                #endregion StorageDevice

                #region PickQuantityType logics

                // When the device picks in packages, a quantity must be a whole number of packages
                // unless it equals the stored quantity of the matching assignment. With no
                // matching assignment, ?.Quantity is null and the inequality is always true, so
                // the package rule applies.
                if (location.StorageDevice.Device.DeviceSettings.PickQuantityType == Lookups.QuantityType.Packages)
                {
                    if (entity.Quantity != (existingAssignment?.Quantity) &&
                        entity.Quantity % (item.PackageQuantity ?? 1) != 0)
                    {
                        StockLog.LocationQuantityMustBeMultipleOfPackageQuantity(location.ToString(), item.PackageQuantity, item);
                        return Critical("LocationQuantityMustBeMultipleOfPackageQuantity");
                    }

                    // MaxQuantity in package mode must also be a multiple of PackageQuantity,
                    // checked whether or not the quantity changed.
                    if (entity.MaxQuantity.HasValue)
                    {
                        if (entity.MaxQuantity.Value % (item.PackageQuantity ?? 1) != 0)
                        {
                            StockLog.LocationMaxQuantityMustBeMultipleOfPackageQuantity(location.ToString(), item.PackageQuantity, item);
                            return Critical("LocationMaxQuantityMustBeMultipleOfPackageQuantity");
                        }
                    }
                }

                #endregion PickQuantityType logics

                // Reached only when every rule above passed for this entity.
                return Ok();
            });
        }
    }
}

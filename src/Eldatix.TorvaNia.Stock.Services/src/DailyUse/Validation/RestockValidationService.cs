/*
 * Checks restock operations before they are added and returns the first critical result it meets,
 * or an empty result when every entity passes. All public overloads funnel into the array
 * overload. That overload first rejects the whole batch if one item, location and rule combination
 * carries more than one lot number, then runs an ordered chain of checks per entity: generic base
 * checks, transfer permission, item existence, restock without an order, location status, package
 * multiples, lot consistency, serial numbers, and received quantity against the action list.
 * Items, locations, action lists and vendor settings come from the RestockContext shared with the
 * base class. Because each check returns at once, the order of checks decides which message the
 * caller sees.
 */
using Autofac.Features.Indexed;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Contexts;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class RestockValidationService : DailyUseOperationValidationService,
        IRestockValidationService
    {
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        /// <summary>
        /// The same context instance is also handed to the base constructor, so both classes read
        /// from one set of lookups.
        /// </summary>
        private readonly RestockContext _restockContext;
        private readonly IItemActionService _itemActionService;

        public RestockValidationService(IDailyUseItemService itemService,
                                        IDailyUseStockLocationService stockLocationService,
                                        IItemActionService itemActionService,
                                        IVendorSettingsRepository vendorSettingsRepository,
                                        IDailyUseSerializedItemInstanceService serializedItemInstanceService,
                                        IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
                                        IItemActionListService itemActionListService,
                                        IReadOnlySettingsService settingsService,
                                        IStorageDeviceRepository storageDeviceRepository,
                                        RestockContext restockContext,
                                        DailyUseEventSource log)
            : base(itemService,
                   stockLocationService,
                   settingsService,
                   log,
                   restockContext)
        {
            _vendorSettingsRepository = vendorSettingsRepository;
            _serializedItemInstanceService = serializedItemInstanceService;
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _itemActionListService = itemActionListService;
            _itemActionService = itemActionService;
            _storageDeviceRepository = storageDeviceRepository;
            _restockContext = restockContext;
        }

        /// <summary>
        /// Single-entity form with no serialized instances and no item action, which means the
        /// restock is treated as having no order.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(Restock entity)
        {
            return ValidateBeforeAdd(new[] { entity }, null, null);
        }

        /// <summary>
        /// Single-entity form tied to an item action; a non-null action skips the
        /// restock-without-order vendor check.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(Restock entity, ItemActionView action)
        {
            return ValidateBeforeAdd(new[] { entity }, null, action);
        }

        public EntityValidationResult ValidateBeforeAdd(Restock[] entities, SerializedItemInstanceView[] serializedItemInstances)
        {
            return ValidateBeforeAdd(entities, serializedItemInstances, null);
        }

        /// <summary>
        /// Validates every entity and stops at the first critical result; an empty array passes and
        /// returns an empty result.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(Restock[] entities,
                                                        SerializedItemInstanceView[] serializedItemInstances,
                                                        ItemActionView action)
        {
            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId));
            // The return value is discarded; the call is made for its effect on the context before
            // GetItem is used for each entity.
            _restockContext.GetItems(itemIds);

            // Deferred so the assignment query runs at most once, and only when a non-serialized,
            // lot-tracked item is reached; it uses the first entity's DeviceId for every entity
            // and is keyed by item, location and nullable rule.
            var lazyLocationAssignmentCache =
                new Lazy<ILookup<(string ItemId, string LocationId, LocationAssignmentRule? Rule), ItemLocationAssignmentView>>(() =>
                _itemLocationAssignmentService.GetEntitiesViews(entities.First().DeviceId,
                                                                itemIds: itemIds.ToArray(),
                                                                includeLocked: true,
                                                                includeAllLocations: true,
                                                                includeRelatedEntities: true)
                .ToLookup(x => (x.ItemId, x.LocationId, (LocationAssignmentRule?)x.Rule)));

            // Batch-level rule, checked before any per-entity work. For example, two restocks of
            // the same item, location and rule with lots "A" and "B" form one group with two
            // distinct lots, so the batch fails.
            if (entities.Any(x => !string.IsNullOrEmpty(x.LotNumber)))
            {
                var restocksWithMultipleLotNumbers = entities.GroupBy(x => new { x.ItemId, x.StockLocationId, x.LocationRule })
                                                             .FirstOrDefault(x => x.Select(g => g.LotNumber).Distinct().Count() > 1);

                if (restocksWithMultipleLotNumbers != null)
                {
                    // Only the first offending group is logged: its first entry's item, location
                    // and rule, together with all of the group's lot numbers.
                    Log.Log.MultipleLotNumbersInLocationAssignment(Thread.CurrentPrincipal.GetCustomerId(),
                                                               Operation.Restock.ToString(),
                                                               restocksWithMultipleLotNumbers.First().ItemId,
                                                               restocksWithMultipleLotNumbers.First().StockLocationId,
                                                               restocksWithMultipleLotNumbers.First().LocationRule.ToString(),
                                                               string.Join(", ", restocksWithMultipleLotNumbers.Select(x => x.LotNumber)));

                    return Critical(nameof(StockValidationMessage.MultipleLotNumbersInLocationAssignment));
                }
            }

            foreach (var entity in entities)
            {
                // Generic checks from the base class run first; a critical result there ends
                // validation for the whole batch.
                var genericValidationResult = base.ValidateBeforeAdd(entity, action);

                if (genericValidationResult.IsCritical)
                {
                    return genericValidationResult;
                }

                var currentItemActionListId = action?.ItemActionListId;
                var currentItemActionList = _restockContext.GetItemActionList(currentItemActionListId);

                // Transfer-type action lists need IsTransferAllowed in the settings; Single
                // requires the settings service to return exactly one record.
                if (action != null && currentItemActionList != null &&
                    currentItemActionList.Type == ItemActionType.ItemStockTransferAction &&
                    !SettingsService.Get().Single().IsTransferAllowed)
                {
                    Log.Log.EntityDisabledForCurrentInstallationType(Operation.Restock.ToString(), action?.ToString());
                    return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
                }

                var item = _restockContext.GetItem(entity.ItemId);

                if (item == null)
                {
                    Log.CannotFindItemForReturn(entity, Operation.Restock);
                    return Critical(nameof(StockValidationMessage.NonExistentItemInOperationAssignation));
                }

                // No action means no order backs the restock, so non-assembly items need vendor
                // settings that allow restocking without an order.
                if (action == null)
                {
                    var vendorSettings = _vendorSettingsRepository.Get(item.VendorItem.VendorId);

                    if (!item.IsAssembly && !vendorSettings.IsRestockWithoutOrderAllowed)
                    {
                        Log.RestockWithoutOrderIsDisallowed(item);
                        return Critical(nameof(StockValidationMessage.RestockWithoutOrderIsDisallowed));
                    }
                }

                var stockLocation = _restockContext.GetStockLocation(entity.StockLocationId);

                // A location that is not found is null and passes both status checks.
                if (stockLocation?.Status == StockLocationStatus.Disabled)
                {
                    Log.CannotUseStockLocationForOperationBecauseOfStatus(entity, stockLocation, Operation.Restock);
                    return Critical(nameof(StockValidationMessage.CannotRestockToDisabledLocation));
                }

                if (stockLocation?.Status == StockLocationStatus.NotWeighted)
                {
                    Log.CannotUseStockLocationForOperationBecauseOfStatus(entity, stockLocation, Operation.Restock);
                    return Critical(nameof(StockValidationMessage.CannotRestockToNotWeightedLocation));
                }

                var storageDevice = _storageDeviceRepository.Get().Where(x => x.Id == stockLocation.StorageDeviceId);
                // Single requires exactly one device to match the location's StorageDeviceId. For
                // that device type, the quantity must be a whole multiple of the package quantity,
                // with 1 used when none is set: 10 with a package of 5 passes, while 12 leaves 2
                // and fails.
                if (storageDevice.Select(x => x.DeviceType).Single() == Lookups.DeviceType.StorageDevice)
                {
                    if (entity.Quantity % (item.PackageQuantity ?? 1) != 0)
                    {
                        Log.Log.PackageQuantityMustBeRestockedForCoilStorageDevice(entity.Quantity,
                                                                                    (int)(item.PackageQuantity ?? 1),
                                                                                    item);
                        return Critical(nameof(StockValidationMessage.PackageQuantityMustBeRestockedToCoilStorageDevice));
                    }
                }

                // For non-serialized, lot-tracked items, a location assignment that still holds
                // stock fixes the lot. A restock with a different lot is rejected, while an empty
                // assignment, or a missing one, accepts any lot.
                if (!item.IsSerialized && item.HasLotNumbersTracking )
                {
                    // A lookup returns an empty sequence for a missing key, so FirstOrDefault
                    // yields null when no assignment matches.
                    var currentLocationAssignment = lazyLocationAssignmentCache.Value[(entity.ItemId, entity.StockLocationId, entity.LocationRule)]?.FirstOrDefault();
                    if (currentLocationAssignment?.Quantity > 0)
                    {
                        if (currentLocationAssignment?.LotNumber != entity.LotNumber)
                        {
                            Log.Log.LotNumberNotValid(Thread.CurrentPrincipal.GetCustomerId(), Operation.Restock.ToString(), entity.LotNumber, currentLocationAssignment.Id);
                            return Critical(nameof(StockValidationMessage.LotNumberNotValid));
                        }
                    }
                }

                // Groups all supplied instances by item, not just the current entity's, so every
                // group is rechecked on each pass of the loop.
                var newEntrySN = serializedItemInstances?
                        .GroupBy(x => x.ItemId);


                if (newEntrySN != null)
                {
                    foreach (var entry in newEntrySN)
                    {
                        var serialNumbers = entry.Select(x => x.SerialNumber).ToList();
                        var validationResult = ValidateSerialNumbers(serialNumbers, item);
                        if (validationResult.IsCritical)
                        {
                            return validationResult;
                        }
                    }
                }
                else
                {
                    // Without instance views, the entity's own SerialNumbers list is checked for
                    // duplicates instead.
                    var validationResult = ValidateSerialNumbers(entity.SerialNumbers, item);
                    if (validationResult.IsCritical)
                    {
                        return validationResult;
                    }
                }



                // When instances are supplied but none match this item, the list is empty rather
                // than null, so the entity's own serial numbers are not used as a fallback.
                var sfl = serializedItemInstances?.Where(x => x.ItemId == entity.ItemId).Select(x => x.SerialNumber).ToList();

                var attemptedSerialNumbers = sfl ?? entity.SerialNumbers;

                if (item.IsSerialized)//verify if SN already exists on any Add operation
                {
                    // With no action, or with a manual action list, the query passes a null device
                    // so that serials on any device count. A serial already recorded for the item
                    // makes the restock fail.
                    if (action == null || (currentItemActionList != null && currentItemActionList.Type == ItemActionType.ManualAction))
                    {
                        var existingSerializedInstances = _serializedItemInstanceService
                                   .GetEntitiesViews(null, itemIds: new[] { item.Id })
                                   .ToDictionary(instance => Tuple.Create(instance.SerialNumber, instance.ItemId));

                        // The variable name is kept as it stands; it holds the first attempted
                        // serial that is already present in the existing instances.
                        var nonexistentSerialNumber = attemptedSerialNumbers.FirstOrDefault(sn => existingSerializedInstances.ContainsKey(Tuple.Create(sn, entity.ItemId)));

                        if (nonexistentSerialNumber != null)
                        {
                            Log.Log.SerialNumberIsNotUnique(nonexistentSerialNumber, item, Operation.Restock);

                            return Critical(nameof(StockValidationMessage.SerialNumberMustBeUnique));
                        }
                    }
                }

                // For order-backed restocks other than manual and transfer lists, including a null
                // list, each serial must already exist for this item on the entity's device and
                // must not yet have a StockLocationId.
                if (item.IsSerialized && action != null)
                {
                    if (currentItemActionList?.Type != ItemActionType.ManualAction)
                    {
                        if (currentItemActionList?.Type != ItemActionType.ItemStockTransferAction)
                        {
                            var existingSerializedInstances = _serializedItemInstanceService
                                       .GetEntitiesViews(deviceId: entity.DeviceId, itemIds: new[] { item.Id })
                                       .ToDictionary(instance => Tuple.Create(instance.SerialNumber, instance.ItemId));


                            // A serial counts as unmatched when it is absent from that device's
                            // instances for the item, or when its instance is already assigned to
                            // a stock location.
                            var unMatchedInstances = attemptedSerialNumbers.Where(sn => !existingSerializedInstances.ContainsKey(Tuple.Create(sn, entity.ItemId)) || existingSerializedInstances[Tuple.Create(sn, entity.ItemId)].StockLocationId != null).ToArray();

                            if (unMatchedInstances.Any())
                            {
                                Log.SerialNumberIsInvalidForItem(unMatchedInstances, item, Operation.Restock);
                                return Critical(nameof(StockValidationMessage.SerialNumberIsNotValidForTheItem));
                            }
                        }
                    }
                }

                if (item.IsSerialized && item.HasLotNumbersTracking)
                {
                    // Applies only when instance views are supplied; any view for the item whose
                    // lot number is blank or whitespace fails the check.
                    if (serializedItemInstances?.Any(x => x.ItemId == item.Id && string.IsNullOrWhiteSpace(x.LotNumber)) == true)
                    {
                        Log.Log.LotNumberMissingInSerialInstance(Thread.CurrentPrincipal.GetCustomerId(),
                                                                 Operation.Restock,
                                                                 entity.ToString(),
                                                                 item.ToString());
                        return Critical(nameof(StockValidationMessage.LotNumberMissing));
                    }
                }

                // Every supplied instance for the entity's item must carry an InstanceStatus
                // value.
                if (serializedItemInstances?.Any(i => i.ItemId == entity.ItemId && !i.InstanceStatus.HasValue) == true)
                {
                    Log.SerialInstanceStatusIsMissing(Thread.CurrentPrincipal.GetCustomerId(), entity.SerialNumber, item, Operation.Restock);
                    return Critical(nameof(StockValidationMessage.MissingSerializedInstanceStatus));
                }

                // Item overstockingValidation

                bool isOverstockingAllowed = OverstockingValidationHelper.IsOverstockingAllowed(item, _restockContext.GetVendorSettings(item.VendorItem.VendorId));

                // Other actions the context returns for the same list and item. These are summed
                // with the current action, and the array stays null when there is no action.
                var currentItemActions = action == null ? null : _restockContext.GetItemActions(action.ItemActionListId, action.ItemId).ToArray();

                if (action != null)
                {
                    // Overstock test on cumulative totals. For example, existing actions with 3
                    // restocked and 5 available, plus this action with 4 restocked and 0
                    // available, give 7 > 5.
                    if (
                        (currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()) + action.RestockedQuantity.GetValueOrDefault()) > (currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()) + action.AvailableQuantity.GetValueOrDefault()))
                    {
                        if (!isOverstockingAllowed)
                        {
                            Log.OverstockingNotAllowedForItemOrVendor(item, item.VendorItem?.VendorExternalId);
                            return Critical(nameof(StockValidationMessage.OverstockingNotAllowedForItemOrVendor));
                        }
                        // Even when overstocking is permitted for the item or vendor, it is only
                        // accepted on manual action lists.
                        if (currentItemActionList != null && currentItemActions != null && isOverstockingAllowed && currentItemActionList.Type != ItemActionType.ManualAction)
                        {
                            Log.InvalidOrderTypeForOverstocking(currentItemActionList.ItemActionListId, currentItemActionList.Type.ToString());
                            return Critical(nameof(StockValidationMessage.InvalidOrderTypeForOverstocking));
                        }
                    }
                }

                // Quantity caps apply only when overstocking is not permitted. Non-transfer lists
                // count not-received quantity as well as restocked quantity; transfer lists count
                // restocked quantity only.
                if (!isOverstockingAllowed && action != null)
                {
                    if (currentItemActionList?.Type != ItemActionType.ItemStockTransferAction)
                    {
                        if (action.IsSerialized)
                        {
                            // Serialized actions compare this action's values alone, not the list
                            // totals. For example, 3 restocked plus 2 not received against 4
                            // available gives 5 > 4, which fails.
                            if ((action.RestockedQuantity.GetValueOrDefault() + action.NotReceivedQuantity.GetValueOrDefault()) > action.AvailableQuantity.GetValueOrDefault())
                            {
                                Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(currentItemActions.Sum(x => x.NotReceivedQuantity.GetValueOrDefault()) +
                                                                                                      currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()),
                                                                                                      currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()));
                                return Critical(nameof(StockValidationMessage.NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems));
                            }
                        }

                        if (!action.IsSerialized)
                        {
                            // Non-serialized actions compare running totals: restocked plus not
                            // received, summed over the existing actions and this action, against
                            // the summed available quantity.
                            if ((currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()) + action.RestockedQuantity.GetValueOrDefault() + currentItemActions.Sum(x => x.NotReceivedQuantity.GetValueOrDefault()) + action.NotReceivedQuantity.GetValueOrDefault()) > (currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()) + action.AvailableQuantity.GetValueOrDefault()))
                            {
                                Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(currentItemActions.Sum(x => x.NotReceivedQuantity.GetValueOrDefault()) +
                                                                                                      currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()),
                                                                                                      currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()));
                                return Critical(nameof(StockValidationMessage.NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems));
                            }
                        }
                    }

                    else
                    {
                        if (action.IsSerialized)
                        {
                            // For serialized transfers, only this action's restocked quantity is
                            // compared with its own available quantity.
                            if (action.RestockedQuantity.GetValueOrDefault() > action.AvailableQuantity.GetValueOrDefault())
                            {
                                Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()),
                                                                                                       currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()));
                                return Critical(nameof(StockValidationMessage.NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems));
                            }
                        }
                        if (!action.IsSerialized)
                        {
                            // For non-serialized transfers, the totals check matches the overstock
                            // comparison above, ignoring not-received quantity.
                            if ((currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()) + action.RestockedQuantity.GetValueOrDefault()) > (currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()) + action.AvailableQuantity.GetValueOrDefault()))
                            {
                                Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(currentItemActions.Sum(x => x.RestockedQuantity.GetValueOrDefault()),
                                                                                                      currentItemActions.Sum(x => x.AvailableQuantity.GetValueOrDefault()));
                                return Critical(nameof(StockValidationMessage.NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems));
                            }
                        }
                    }
                }
            }

            // An empty result means that every entity passed every check.
            return new EntityValidationResult();
        }

        /// <summary>
        /// Fails when any serial number repeats, using default string equality. For example,
        /// ["A","B","A"] has 2 distinct values against a count of 3, so it fails, while an empty
        /// collection passes.
        /// </summary>
        private EntityValidationResult ValidateSerialNumbers(ICollection<string> serialNumbers, Item item)
        {
            if (serialNumbers.Distinct().ToArray().Length != serialNumbers.Count)
            {
                Log.Log.SerialNumberIsNotUnique(string.Join(",", serialNumbers), item, Operation.Restock);
                return Critical(nameof(StockValidationMessage.SerialNumberMustBeUnique));
            }
            return Ok();
        }
    }
}

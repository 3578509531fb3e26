/*
 * Checks Pick entities before they are added or updated, and before pick info is read, returning
 * Ok or a Critical result that carries an error key; most rejections are also logged through the
 * event source. Add and update both run the shared Validate step first and only reach the base
 * class checks when it passes. The wider ValidateBeforeAdd overload runs that add path first, then
 * checks serial numbers against stock, availability for the current user, the device's quantity
 * rules and repeated picks within one transaction. The user's name, role and customer come from
 * Thread.CurrentPrincipal.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    /// <summary>
    /// Extends the generic entity validator for Pick, so Repository and the Critical/Ok result
    /// helpers come from EntityValidationService.
    /// </summary>
    public class PickValidationService :
        EntityValidationService<Pick>,
        IPickValidationService
    {
        private readonly IDailyUseItemService _itemService;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly ISettingsViewRepository _settingViewRepository;
        private readonly IShopFloorPrivilegesRepository _shopFloorPrivilegesRepository;
        /// <summary>
        /// Kept whole because some messages are written on the event source itself and others on
        /// its inner Log, which is also what the base class receives.
        /// </summary>
        private readonly DailyUseEventSource _log;

        public PickValidationService(
            IPickRepository repository,
            IDailyUseItemService itemService,
            IDeviceRepository deviceRepository,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
            ISettingsViewRepository settingViewRepository,
            IShopFloorPrivilegesRepository shopFloorPrivilegesRepository,
            DailyUseEventSource log)
            : base(repository, log.Log)
        {
            _itemService = itemService;
            _deviceRepository = deviceRepository;
            _dailyUseStockLocationService = stockLocationService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _settingViewRepository = settingViewRepository;
            _shopFloorPrivilegesRepository = shopFloorPrivilegesRepository;
            _log = log;
        }

        /// <summary>
        /// A critical result from Validate is returned at once, so the base add checks run only for
        /// picks that pass the pick-specific rules.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(Pick entity)
        {
            EntityValidationResult entityValidationResult = Validate(entity, Operation.Add);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        /// <summary>
        /// Same order as the add path, with the id passed on only to the base update check.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeUpdate(string id, Pick entity)
        {
            EntityValidationResult entityValidationResult = Validate(entity, Operation.Update);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so a pick with several
        /// problems reports only the earliest one.
        /// </summary>
        private EntityValidationResult Validate(Pick entity, Operation operation)
        {
            // SingleOrDefault throws rather than returning null if two items share the id.
            Item item = ((IReadOnlyService<Item>) _itemService).Get().SingleOrDefault(existingItem => existingItem.Id == entity.ItemId);

            if (item == null)
            {
                _log.CannotFindItemForPick(entity, operation);

                return Critical("NonExistentItemInOperationAssignation");
            }

            // Only Released, Lost, OutForRepair and Consigned items may be picked; any other
            // status is rejected.
            if (item.Status != ItemStatus.Released && item.Status != ItemStatus.Lost && item.Status != ItemStatus.OutForRepair && item.Status != ItemStatus.Consigned)
            {
                _log.PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed(entity, operation);

                return Critical("PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed");
            }

            // The location must be one of those returned for the pick's own DeviceId.
            if (_dailyUseStockLocationService.GetEntitiesIncludedViews(entity.DeviceId)
                .SingleOrDefault(sl => sl.Id == entity.StockLocationId) == null)
            {
                _log.CannotFindStockLocationForPick(entity, operation);

                return Critical("NonExistentLocationInOperationAssignation");
            }

            if (entity.Quantity <= 0)
            {
                _log.PickQuantityMustBeGreaterThanZero(entity, operation);

                return Critical("PickQuantityLessOrEqualToZero");
            }

            // Only runs when SerialNumber is set: a quantity of 3 with two serial numbers in
            // SerialNumbers is rejected.
            if (!string.IsNullOrEmpty(entity.SerialNumber)
                && entity.SerialNumbers.Count != entity.Quantity)
            {
                _log.QuantityMustBeEqualToNumberOfSerializedItems(entity);

                return Critical("QuantityMustBeEqualToSerialNumbersCount");
            }

            // Null collections, null entries and null values all count as not too long; one value
            // of 101 characters is enough to reject the pick.
            bool containsTooLongValues = entity.SelectedCostAllocations?.Any(x => x?.Value?.Length > 100) == true;
            if (containsTooLongValues)
            {
                _log.Log.MaximalCAValueLengthReached(Thread.CurrentPrincipal.GetCustomerId());
                return Critical("MaximalCAValueLengthReached");
            }

            return Ok();
        }



        /// <summary>
        /// itemQuantitySum, when given, replaces the pick's own quantity in the default-quantity
        /// check; transactionId enables the check for a pick already registered in the same
        /// transaction.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(string deviceId, Pick entity, int? itemQuantitySum, string transactionId)
        {
            EntityValidationResult entityValidationResult = OnValidateBeforeAdd(entity);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            // The item is fetched again; the earlier add validation has already rejected picks
            // whose item does not exist.
            Item item = ((IReadOnlyService<Item>) _itemService).Get().SingleOrDefault(existingItem => existingItem.Id == entity.ItemId);
            // Here the location is looked up by the deviceId argument rather than by the pick's
            // DeviceId.
            StockLocationView stockLocation = _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId, entity.StockLocationId).SingleOrDefault();

            // A serialized item needs at least one serial number, whatever its quantity.
            if (item.IsSerialized)
            {
                if (entity.SerialNumbers == null || !entity.SerialNumbers.Any())
                {
                    _log.CannotOperateSerializedItemWithoutSerialNumber("Pick", item, Operation.Add);
                
                return Critical("OperationWithSerializedItemRequiresSerialNumber");
            }
            }

            if (!string.IsNullOrEmpty(entity.SerialNumber))
            {
                string[] serialNumberPicked = entity.SerialNumbers.ToArray();
                // Available serials come from the single instance matching both item and location;
                // with no such instance the list is empty, so every picked serial counts as
                // missing.
                string[] serialItemsIds =
                    _dailyUseSerializedItemInstanceService.GetSerializedInstancesNotLockedForServiceCounts(deviceId, new[] { entity.ItemId })
                        .SingleOrDefault(instance => instance.ItemId == entity.ItemId && instance.LocationId == entity.StockLocationId)?.SerialNumbers.ToArray()
                    ?? Enumerable.Empty<string>().ToArray();
                // Yields picked serials not present in stock, without duplicates: picking {A, B}
                // where only {A} is available gives {B} and a rejection.
                string[] nonExistentSerializedIds = serialNumberPicked.Except(serialNumberPicked.Intersect(serialItemsIds)).ToArray();
                
                if (nonExistentSerializedIds.Any())
                {
                    _log.Log.CannotPickNonExistentSerializedItem(entity.ItemId, string.Join(";", nonExistentSerializedIds), entity.StockLocationId);
                    return Critical("CannotPickNonExistentSerializedItem");
                }
            }

            // Only Fixed cost allocations pass their definition id on; other level types become
            // null entries in the array.
            string[] selectedCADefinitionIds = entity.SelectedCostAllocations?.Select(
                x =>
                {
                    if (x.LevelType != CostAllocationValueType.Fixed)
                    {
                        return null;
                    }
                    return x.DefinitionId;
                }).ToArray() ?? Array.Empty<string>();

            // Availability is filtered by the current user and role and by the item and relation
            // item, across all locations.
            AvailableForPickView pickibleItem = _itemService.GetAvailableForPick(deviceId, Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetRole(),
                selectedCADefinitionIds, locationId: null, itemId: entity.ItemId, relationItemId: entity.RelationItemId, authentication: null)
                .SingleOrDefault(view => view.Id == entity.ItemId);

            if (pickibleItem == null)
            {
                _log.ItemIsNotAvailableForPick(entity, Operation.Add);

                return Critical("ItemIsNotAvailableForPick");
            }

            // This privilege raises the quantity limit from Quantity to TotalQuantity and skips
            // the default-quantity and package-multiple rules below.
            bool hasPrivilege = _shopFloorPrivilegesRepository.HasPrivilege(x => x.CanChangeQuantityDuringPick);

            if (entity.Quantity > (hasPrivilege
                                      ? pickibleItem.TotalQuantity
                                      : pickibleItem.Quantity))
            {
                _log.PickQuantityIsGreaterThanNumberOfAvailableItems(entity, Operation.Add);

                return Critical("PickQuantityGreaterThanNumberOfAvailableItems");
            }

            Device device = _deviceRepository.Get(deviceId);
            if (device == null)
            {
                return Critical("NonExistentDevice");
            }

            bool isQuantityChangeAllowed = device.DeviceSettings.IsQuantityChangeAllowed;
            QuantityType? pickQuantityType = device.DeviceSettings.PickQuantityType;
            // In package mode the expected quantity is the item's package size (12 if
            // PackageQuantity is 12); otherwise it is the device default, or 1 when neither is
            // set.
            int? defaultPickQuantity = pickQuantityType != QuantityType.Package ? (device.DeviceSettings.DefaultPickQuantity ?? 1) : item.PackageQuantity ?? 1;

            // For non-coil devices where changing quantity is neither allowed by the device nor
            // granted by privilege, the quantity must equal the default: default 1 and quantity 2
            // is rejected.
            if (stockLocation.StorageDevice.DeviceType != DeviceType.Coil && 
                (!isQuantityChangeAllowed && !hasPrivilege) && 
                (itemQuantitySum ?? entity.Quantity) != defaultPickQuantity)
            {
                _log.Log.PickQuantityCannotBeChangedFromDefault(entity, (int)defaultPickQuantity);

                return Critical("PickQuantityCannotBeChanged");
            }
            // In package mode without the privilege, the quantity must be a whole number of
            // packages: package size 12 and quantity 18 leaves 6 and is rejected; a missing
            // package size counts as 1, so any quantity passes.
            if (pickQuantityType == QuantityType.Package && !hasPrivilege)
            {
                if (entity.Quantity % (item.PackageQuantity ?? 1) != 0)
                {
                    _log.Log.PickQuantityMustBeMultipleOfPackageQuantity(entity, item.PackageQuantity, item);

                    return Critical("PickQuantityMustBeMultipleOfPackageQuantity");
                }
            }
            
            // Coil devices skip the default-quantity rule above but apply the same
            // package-multiple rule, reported under a different error key.
            if (stockLocation.StorageDevice.DeviceType == DeviceType.Coil && !hasPrivilege)
            {
                if (entity.Quantity % (item.PackageQuantity ?? 1) != 0)
                {
                    _log.Log.PickQuantityMustBeMultipleOfPackageQuantity(entity, item.PackageQuantity, item);

                    return Critical("PackageQuantityMustBePickedFromCoilStorageDevice");
                }
            }
            // Only storage devices that require scan confirmation reject a second pick of the same
            // item and location under one transaction id.
            if (!string.IsNullOrEmpty(transactionId) && stockLocation.StorageDevice.Capabilities.HasFlag(StorageDeviceCapability.ConfirmWithScanRequired))
            {
                Pick pickAlreadyRegisteredForThisTransaction = Repository.Get()
                    .Where(x => x.TransactionId == transactionId && x.ItemId == item.Id && x.StockLocationId == stockLocation.Id)
                    .FirstOrDefault();

                if(pickAlreadyRegisteredForThisTransaction != null)
                {
                    _log.Log.PickHasBeenAlreadyRegistered(Thread.CurrentPrincipal.GetCustomerId(), pickAlreadyRegisteredForThisTransaction, transactionId);

                    return Critical("PickHasBeenAlreadyRegistered");
                }
            }

            return Ok();
        }

        /// <summary>
        /// Only checks that the requested item exists; device is not consulted.
        /// </summary>
        public EntityValidationResult ValidateBeforeGetItemPicksInfo(string deviceId, PickInfoParameter parameter)
        {
            Item item = ((IReadOnlyService<Item>)_itemService).Get().SingleOrDefault(x => x.Id == parameter.ItemId);
            if (item == null)
            {
                _log.Log.CannotGetPickInfoForNonExistentItem(parameter.ItemId);
                return Critical("ItemDoesNotExist");
            }

            return Ok();
        }
    }
}

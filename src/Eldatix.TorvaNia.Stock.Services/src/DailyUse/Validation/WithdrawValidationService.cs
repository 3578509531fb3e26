/*
 * Validates withdraw operations before they are added, for picks to transfer, picks for service
 * and plain operation entities. The typed ValidateBeforeAdd overloads first check the installation
 * setting for that kind of pick, then run the shared Validate checks, then check the quantity
 * available to the current user. The first critical outcome is returned as a single Critical
 * message and later steps are skipped; success is an empty EntityValidationResult. Customer, user
 * name and role come from the current thread principal.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using DailyUseEntities = Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class WithdrawValidationService : IWithdrawValidationService
    {
        private readonly IDailyUseItemService _itemService;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IReadOnlySettingsService _settingsService;
        private readonly IShopFloorPrivilegesRepository _shopFloorPrivilegesRepository;
        private readonly DailyUseEventSource _log;

        public WithdrawValidationService(
            IDailyUseItemService itemService,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
            IReadOnlySettingsService settingsService,
            IShopFloorPrivilegesRepository shopFloorPrivilegesRepository,
            DailyUseEventSource log)
        {
            _itemService = itemService;
            _dailyUseStockLocationService = stockLocationService;
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _settingsService = settingsService;
            _shopFloorPrivilegesRepository = shopFloorPrivilegesRepository;
            _log = log;
        }

        /// <summary>
        /// Builds a result holding one message with Critical status; the message string becomes its
        /// MessageKey.
        /// </summary>
        private EntityValidationResult Critical(string message)
        {
            return new EntityValidationResult(new EntityValidationMessage[]
            {
                new EntityValidationMessage { MessageKey = message, Status = ValidationStatus.Critical },
            });
        }

        public EntityValidationResult ValidateBeforeAdd(string deviceId, DailyUseEntities.PickForTransfer entity, ItemActionView action)
        {
            // Single throws unless the settings service yields exactly one settings record.
            var settings = _settingsService.Get().Single();

            if (!settings.IsTransferAllowed)
            {
                _log.Log.EntityDisabledForCurrentInstallationType(Operation.Add, entity);
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            // The cast selects the general overload below instead of this one.
            var result = ValidateBeforeAdd(deviceId, (DailyUseEntities.DailyUseOperationEntity)entity);

            if (result.IsCritical)
            {
                return result;
            }

            // false selects the transfer availability list.
            result = ValidateAvailableQuantity(deviceId, entity, action, false);

            if (result.IsCritical)
            {
                return result;
            }

            // A new empty result is returned because the earlier steps return either a critical
            // result or an empty one.
            return new EntityValidationResult();
        }

        public EntityValidationResult ValidateBeforeAdd(string deviceId, DailyUseEntities.PickForService entity, ItemActionView action)
        {
            var settings = _settingsService.Get().Single();

            if (!settings.IsServiceEnabled)
            {
                _log.Log.EntityDisabledForCurrentInstallationType(Operation.Add, entity);
                return Critical("PickForServiceIsDisabledByCurrentInstallationType");
            }

            var result = ValidateBeforeAdd(deviceId, (DailyUseEntities.DailyUseOperationEntity)entity);

            if (result.IsCritical)
            {
                return result;
            }

            // true selects the service availability list.
            result = ValidateAvailableQuantity(deviceId, entity, action, true);

            if (result.IsCritical)
            {
                return result;
            }

            return new EntityValidationResult();
        }

        /// <summary>
        /// Runs only the shared checks, with no settings or availability check.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(string deviceId, DailyUseEntities.DailyUseOperationEntity entity)
        {
            return Validate(deviceId, entity, Operation.Add);
        }

        /// <summary>
        /// Checks run in order, and the first failure returns: item exists, location exists, serial
        /// numbers present for serialized items, quantity positive, serial count matches quantity,
        /// then assignment quantity suffices.
        /// </summary>
        private EntityValidationResult Validate(string deviceId, DailyUseEntities.DailyUseOperationEntity entity, Operation operation)
        {
            // SingleOrDefault throws if two items share the id.
            var item = _itemService.Get().SingleOrDefault(existingItem => existingItem.Id == entity.ItemId);

            if (item == null)
            {
                _log.CannotFindItemForPick(entity, operation);
                return Critical("NonExistentItemInOperationAssignation");
            }

            // Locations are looked up by the entity's own DeviceId, while assignments below use
            // the deviceId parameter.
            var stockLocation = _dailyUseStockLocationService.GetEntitiesIncludedViews(entity.DeviceId)
                .SingleOrDefault(sl => sl.Id == entity.StockLocationId);

            if (stockLocation == null)
            {
                _log.CannotFindStockLocationForPick(entity, operation);
                return Critical("NonExistentLocationInOperationAssignation");
            }

            if (item.IsSerialized && (entity.SerialNumbers == null || !entity.SerialNumbers.Any()))
            {
                _log.CannotOperateSerializedItemWithoutSerialNumber("Withdraw", item, operation);
                return Critical("OperationWithSerializedItemRequiresSerialNumber");
            }

            if (entity.Quantity <= 0)
            {
                _log.PickQuantityMustBeGreaterThanZero(entity, operation);
                return Critical("PickQuantityLessOrEqualToZero");
            }

            // SerialNumber is split on ';' with empty parts dropped. For example, "A;B;;C" gives 3
            // entries, so Quantity must be 3.
            if (!string.IsNullOrEmpty(entity.SerialNumber) && entity.SerialNumber.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Length != entity.Quantity)
            {
                _log.QuantityMustBeEqualToNumberOfSerializedItems(entity);
                return Critical("QuantityMustBeEqualToSerialNumbersCount");
            }

            var itemLocationAssignments = _itemLocationAssignmentService.GetEntitiesViews(deviceId, entity.ItemId, entity.StockLocationId).ToArray();
            // With exactly one assignment it is used whatever its rule. Otherwise the first
            // assignment whose Rule matches the entity's LocationRule is used, and no match gives
            // null, which fails below.
            var itemLocationAssignment = itemLocationAssignments.Length == 1
                ? itemLocationAssignments.First()
                : itemLocationAssignments.Where(x => x.Rule == entity.LocationRule).FirstOrDefault();

            // For example, an assignment holding 5 rejects a pick of 6.
            if (itemLocationAssignment == null || itemLocationAssignment.Quantity < entity.Quantity)
            {
                _log.NotEnoughQuantityForWithdraw(Thread.CurrentPrincipal.GetCustomerId(), operation, item, entity.StockLocationId);
                return Critical("NotEnoughQuantityForWithdraw");
            }

            return new EntityValidationResult();
        }

        private EntityValidationResult ValidateAvailableQuantity(string deviceId, DailyUseEntities.DailyUseOperationEntity entity, ItemActionView action, bool isForService)
        {
            // Availability is filtered by the current user name and role, with the remaining
            // filters left null.
            var availableItem = isForService
                ? _itemService.GetAvailableForService(deviceId, Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetRole(), null, null, null).SingleOrDefault(view => view.Id == entity.ItemId)
                : _itemService.GetAvailableForTransfer(deviceId, Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetRole(), null, null, null, null).SingleOrDefault(view => view.Id == entity.ItemId);

            if (availableItem == null)
            {
                _log.ItemIsNotAvailableForPick(entity, Operation.Add);
                return Critical("ItemIsNotAvailableForPick");
            }

            bool canGetItemTotalQuantity = _shopFloorPrivilegesRepository.HasPrivilege(x => x.CanChangeQuantityDuringPick);

            int quantity = entity.Quantity;

            // Users with the CanChangeQuantityDuringPick privilege are limited by TotalQuantity,
            // others by Quantity.
            int? availableQuantity = canGetItemTotalQuantity
                ? availableItem.TotalQuantity
                : availableItem.Quantity;

            // With TotalQuantity 10 and Quantity 4, a pick of 6 passes only with the privilege. If
            // the chosen value is null, the lifted comparison is false and the check passes.
            if (quantity > availableQuantity)
            {
                _log.PickQuantityIsGreaterThanNumberOfAvailableItems(entity, Operation.Add);
                return Critical("PickQuantityGreaterThanNumberOfAvailableItems");
            }

            return new EntityValidationResult();
        }
    }
}

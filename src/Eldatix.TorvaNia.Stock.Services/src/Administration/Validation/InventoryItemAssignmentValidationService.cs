/*
 * Checks an inventory count line before it is added and returns the first failure as a Critical
 * result with a message key, after logging it to StockLog. It first loads the parent inventory,
 * because both the expected quantity and the item-location assignment id come from it. It then
 * checks the counted quantity and the discrepancy reason. Next it reads the assignment's item and
 * storage-device data in one projected query and applies device, serial-number and lot-number
 * rules. Only an entity that passes every check reaches the base class validation.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Security;
using System;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class InventoryItemAssignmentValidationService : StockEntityValidationService<InventoryItemAssignment>,
                                                            IInventoryItemAssignmentValidationService
    {
        private readonly IInventoryRepository _inventoryRepository;
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        /// <summary>
        /// The daily-use settings are read on each validation, so a change to the
        /// discrepancy-reason setting applies to the next call.
        /// </summary>
        private readonly IStockSettingService _stockSettingsService;

        public InventoryItemAssignmentValidationService(IStockSettingService stockSettingService,
            IInventoryItemAssignmentRepository repository,
            IInventoryRepository inventoryRepository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _inventoryRepository = inventoryRepository;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _stockSettingsService = stockSettingService;
        }

        protected override EntityValidationResult OnValidateBeforeAdd(InventoryItemAssignment entity)
        {
            // A missing inventory stops validation here, since every later check depends on its
            // data.
            var inventory = _inventoryRepository.Get(entity.InventoryId);
            if (inventory == null)
            {
                StockLog.CannotFindInventoryItemToChangeQuantity(entity, Thread.CurrentPrincipal.GetUserName());

                return Critical("CannotFindAssociatedInventoryItemAssignment");
            }

            // A null RealQuantity skips both range checks, so the allowed range for a given value
            // is 0 to 999999 inclusive.
            if (entity.RealQuantity != null && entity.RealQuantity > 999999)
            {
                StockLog.QuantityMustBeLessOrEqualToMaxValue(Operation.Update.ToString(), entity.RealQuantity.Value, 999999);

                return Critical("QuantityMustBeLessOrEqualToMaxValue");
            }

            if (entity.RealQuantity != null && entity.RealQuantity < 0)
            {
                StockLog.RealQuantityCannotBeLessThanZero(entity, entity.RealQuantity, Operation.Update);

                return Critical("RealQuantityCannotBeLessThanZero");
            }

            // Through lifted comparison, a null RealQuantity is unequal to a non-null expected
            // quantity. Example: expected 10, counted 8, and an empty reason are rejected only
            // when the setting is true.
            if (entity.RealQuantity != inventory.ExpectedQuantity && string.IsNullOrEmpty(entity.Reason))
            {
                // A missing InventorySettings group makes the ?. chain yield null, which is not
                // equal to true, so no reason is required.
                if (_stockSettingsService.GetStockDailyUseSettingGroup().InventorySettings?.MandatoryReasonCodeForDiscrepancy == true)
                {
                    StockLog.CannotChangeQuantityWithoutReason(entity, Operation.Update);

                    return Critical("CannotChangeQuantityWithoutReason");
                }
            }

            // The projection fetches only the item and device fields the remaining checks need.
            // SingleOrDefault returns null when no assignment matches and throws when more than
            // one does.
            var itemLocationAssignment = _itemLocationAssignmentRepository
                .Get()
                .Where(x => x.Id == inventory.ItemLocationAssignmentId)
                .Select(x => new
                {
                    x.ItemId,
                    x.Item.Status,
                    x.Item.IsSerialized,
                    x.Item.HasLotNumbersTracking,
                    x.Location.StorageDevice.DeviceType,
                    x.Location.StorageDevice.DeviceId,
                    x.Location.StorageDevice.Capabilities,
                    x.Location.StorageDeviceId
                })
                .SingleOrDefault();

            if (itemLocationAssignment == null)
            {
                StockLog.MissingLocationAssignmentForTheInventory(entity, inventory.ItemLocationAssignmentId, Operation.Update);

                return Critical("NonExistentAssignemntInTheInventoryItem");
            }

            if (itemLocationAssignment.Status == ItemStatus.Defined)
            {
                StockLog.DefinedItemCannotBeInventarized(entity, Operation.Update);

                return Critical("DefinedItemsCannotBeInventarized");
            }

            // Counts are accepted only for assignments whose storage device is OpenStorage.
            if (itemLocationAssignment.DeviceType != DeviceType.OpenStorage)
            {
                StockLog.InventoryOnApCannotBePerformedForNonOpenStorageDevice(itemLocationAssignment.ItemId, itemLocationAssignment.StorageDeviceId);

                return Critical("InventoryOnAPOnlyForOpenStorage");
            }

            // On a device flagged SingleItemAllowed, a count of 2 is rejected, while 1, 0 and null
            // pass.
            if (itemLocationAssignment.Capabilities.HasFlag(StorageDeviceCapability.SingleItemAllowed) &&
                entity.RealQuantity > 1)
            {
                StockLog.MaximumQuantityLimitedToOne(
                    Thread.CurrentPrincipal.GetCustomerId(),
                    Operation.Update.ToString(),
                    itemLocationAssignment.StorageDeviceId,
                    entity.ToString(),
                    entity.RealQuantity.GetValueOrDefault());

                return Critical("MaximumQuantityLimitedToOne");
            }

            // The lot-number rule sits in the else branch, so serialized items are never checked
            // for a lot number, even with lot tracking.
            if (itemLocationAssignment.IsSerialized)
            {
                // A zero or null count may come without serial numbers. Any positive count needs
                // at least one.
                if (entity.RealQuantity > 0 &&
                    (entity.SerialNumbers == null || entity.SerialNumbers.Any() == false))
                {
                    StockLog.CannotOperateSerializedItemWithoutSerialNumber(
                        nameof(Inventory),
                        Operation.Update.ToString(),
                        itemLocationAssignment.ItemId?.ToString());

                    return Critical("OperationWithSerializedItemRequiresSerialNumber");
                }

                // The count must equal the number of serial numbers exactly. A count of 3 with two
                // serials fails. A count of 0 passes with an empty list but fails with a null
                // list, because 0 compared with a null count is unequal.
                if (entity.RealQuantity != entity.SerialNumbers?.Count())
                {
                    StockLog.RealQuantityMustBeEqualToCountOfSerialNumbers(
                        entity.RealQuantity.GetValueOrDefault(),
                        entity.SerialNumbers?.Count() ?? 0);

                    return Critical("QuantityMustBeEqualToSerialNumbersCount");
                }

                // Candidate instances belong to the same item and are either at no stock location
                // or on a location of the same device. Instances that are returned or have a
                // return requested are left out. The result is materialized once so the per-serial
                // check below runs in memory.
                var serializedItems = _serializedItemInstanceRepository
                    .Get()
                    .Where(instance => instance.ItemId == itemLocationAssignment.ItemId)
                    .Where(
                        instance =>
                            instance.StockLocationId == null ||
                            instance.Location.StorageDevice.DeviceId == itemLocationAssignment.DeviceId)
                    .Where(
                        instance =>
                            instance.InstanceStatus != SerializedInstanceStatus.Returned &&
                            instance.InstanceStatus != SerializedInstanceStatus.ReturnRequested)
                    .ToArray();

                // Any submitted serial number that matches no candidate instance is collected, so
                // all invalid numbers are logged together rather than just the first.
                var invalidSerialNumbers = entity.SerialNumbers
                    .Where(
                        serialNumber => serializedItems
                            .All(instance => instance.SerialNumber != serialNumber))
                    .ToArray();

                if (invalidSerialNumbers.Any())
                {
                    StockLog.SerialNumberIsInvalidForItem(
                        invalidSerialNumbers,
                        itemLocationAssignment.ItemId,
                        Operation.Update);

                    return Critical("SerialNumberIsNotValidForTheItem");
                }
            }
            else if (itemLocationAssignment.HasLotNumbersTracking && string.IsNullOrWhiteSpace(entity.LotNumber))
            {
                // A lot number is demanded only for a positive count. A zero or null count passes
                // without one.
                if (entity.RealQuantity > 0)
                {
                    StockLog.LotNumberMissing(
                        Thread.CurrentPrincipal.GetCustomerId(),
                        Operation.Update.ToString(),
                        inventory.ItemLocationAssignmentId,
                        itemLocationAssignment.ItemId);

                    return Critical("LotNumberMissing");
                }
            }

            // The base validation runs only after all checks specific to this entity have passed.
            return base.OnValidateBeforeAdd(entity);
        }
    }
}

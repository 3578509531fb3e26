/*
 * Validates an inventory item assignment before it is added, by checking its counted quantity
 * against the inventory it belongs to, that inventory's location assignment, item and storage
 * device, and the stored settings. The checks run in a fixed order, and each failure logs an event
 * and returns a Critical result at once, so only the first broken rule is reported. The
 * repositories and daily-use services are only read here. The base class's add validation runs
 * only when every local rule passes.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class InventoryItemAssignmentValidationService : StockEntityValidationService<InventoryItemAssignment>,
                                                            IInventoryItemAssignmentValidationService
    {
        /// <summary>
        /// Settings view read for the single settings row that says whether a reason is required
        /// when the counted quantity differs from the expected one.
        /// </summary>
        private readonly ISettingsViewRepository _settings;
        private readonly IInventoryRepository _inventoryRepository;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        /// <summary>
        /// Daily-use event source; its Log is passed to the base class, while the source itself
        /// logs the serialized-item failures.
        /// </summary>
        private readonly DailyUseEventSource _log;

        public InventoryItemAssignmentValidationService(IInventoryItemAssignmentRepository repository, IInventoryRepository inventoryRepository, ISettingsViewRepository settingsView, IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService, IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService, DailyUseEventSource log)
            : base(repository, log.Log)
        {
            this._settings = settingsView;
            this._inventoryRepository = inventoryRepository;
            this._dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            this._dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            this._log = log;
        }

        protected override EntityValidationResult OnValidateBeforeAdd(InventoryItemAssignment entity)
        {
            // The upper bound is checked before the inventory is loaded, so an oversized quantity
            // is rejected without a repository call. A null RealQuantity compares false and passes
            // this check.
            if (entity.RealQuantity > 999999)
            {
                this.StockLog.QuantityMustBeLessOrEqualToMaxValue(Operation.Add.ToString(), (int)entity.RealQuantity, 999999);
                return Critical("QuantityMustBeLessOrEqualToMaxValue");
            }

            var inventory = this._inventoryRepository.Get(entity.InventoryId);
            if (inventory == null)
            {
                this.StockLog.CannotFindInventoryItemToChangeQuantity(entity, Thread.CurrentPrincipal.GetUserName());
                return Critical("CannotFindAssociatedInventoryItemAssignment");
            }
            // The negative check comes after the inventory lookup, so a missing inventory is
            // reported first even when the quantity is also negative.
            if (entity.RealQuantity < 0)
            {
                this.StockLog.RealQuantityCannotBeLessThanZero(entity, entity.RealQuantity, Operation.Add);
                return Critical("RealQuantityCannotBeLessThanZero");
            }
            // The conditions short-circuit, so settings are read only for a discrepancy with no
            // reason. Single() throws unless exactly one settings row exists.
            if (entity.RealQuantity != inventory.ExpectedQuantity && string.IsNullOrEmpty(entity.Reason)
                && this._settings.Get().Single().IsMandatoryReasonCodeForDiscrepancy)
            {
                this.StockLog.CannotChangeQuantityWithoutReason(entity, Operation.Add);
                return Critical("CannotChangeQuantityWithoutReason");
            }

            // The location assignment comes from the inventory's own assignment id and device, not
            // from the entity.
            var locationAssignment = this._dailyUseItemLocationAssignmentService.GetEntityIncludedView(inventory.ItemLocationAssignmentId, inventory.Device.Id);
            if (locationAssignment == null)
            {
                this.StockLog.MissingLocationAssignmentForTheInventory(entity, entity.ItemLocationAssignmentId, Operation.Add);
                return Critical("NonExistentAssignemntInTheInventoryItem");
            }
            if (locationAssignment.Item.Status == ItemStatus.Defined)
            {
                this.StockLog.DefinedItemCannotBeInventarized(entity, Operation.Add);
                return Critical("DefinedItemsCannotBeInventarized");
            }
            var storageDevice = locationAssignment.Location.StorageDevice;
            // For coil devices the quantity must be a whole multiple of the package size, with a
            // missing size counted as 1. Package 10: 30 passes, 25 gives 25 % 10 = 5 and fails; no
            // package size lets any whole quantity through.
            if (storageDevice.DeviceType == DeviceType.Coil && entity.RealQuantity % locationAssignment.Item.PackageQuantity.GetValueOrDefault(1) != 0)
            {
                this.StockLog.PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice(entity.RealQuantity.Value, locationAssignment.Item.PackageQuantity.GetValueOrDefault(1), locationAssignment.Item);
                return Critical("PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice");
            }
            // Rejected only when the device has neither capability; either one alone is enough.
            if (!storageDevice.Capabilities.HasFlag(StorageDeviceCapability.CanStockCount)
                && !storageDevice.Capabilities.HasFlag(StorageDeviceCapability.CanTakeOrCancelFromFreeStock))
            {
                this.StockLog.MissingCapabilityToPerformAction(Operation.Add, StorageDeviceCapability.CanStockCount, storageDevice, entity);
                return Critical("MissingCapabilityToPerformOperation");
            }
            // Supplier-location devices accept at most one unit, so 1 passes and 2 fails.
            if (storageDevice.Capabilities.HasFlag(StorageDeviceCapability.IsTypeSupplierLocation) && entity.RealQuantity  > 1)
            {
                this.StockLog.MaximumQuantityLimitedToOne(Thread.CurrentPrincipal.GetCustomerId(), Operation.Add.ToString(), storageDevice?.ToString(), entity.ToString(), entity.RealQuantity.GetValueOrDefault());
                return Critical("MaximumQuantityLimitedToOne");
            }
            if (locationAssignment.Item.IsSerialized)
            {
                // A positive quantity needs at least one serial number; zero may come without any.
                if (entity.RealQuantity > 0 && (entity.SerialNumbers == null || !entity.SerialNumbers.Any()))
                {
                    this._log.CannotOperateSerializedItemWithoutSerialNumber("Inventory", locationAssignment.Item, Operation.Add);
                    return Critical("OperationWithSerializedItemRequiresSerialNumber");
                }
                // The serial-number count must equal the quantity: 3 units with 2 serial numbers
                // fail here.
                if (entity.RealQuantity != entity.SerialNumbers?.Count())
                {
                    this.StockLog.RealQuantityMustBeEqualToCountOfSerialNumbers(entity.RealQuantity.GetValueOrDefault(), entity.SerialNumbers?.Count() ?? 0);
                    return Critical("QuantityMustBeEqualToSerialNumbersCount");
                }
                // Loads the known serialized instances of this item on the inventory's device.
                // Each serial number given must match one of them.
                var itemSerializedItems = this._dailyUseSerializedItemInstanceService.GetEntitiesViews(inventory.Device.Id, new[] { locationAssignment.ItemId }, null).ToArray();
                var wrongProvidedSerialNumbers = entity.SerialNumbers.Where(serialNumber => itemSerializedItems.All(instance => instance.SerialNumber != serialNumber)).ToArray();
                if (wrongProvidedSerialNumbers.Any())
                {
                    this._log.SerialNumberIsInvalidForItem(wrongProvidedSerialNumbers, locationAssignment.Item, Operation.Add);
                    return Critical("SerialNumberIsNotValidForTheItem");
                }
            }
            else // non serialized
            {
                // Lot tracking requires a non-blank lot number only when something was counted; a
                // zero quantity with no lot passes.
                if (locationAssignment.Item.HasLotNumbersTracking && string.IsNullOrWhiteSpace(entity.LotNumber))
                {
                    if (entity.RealQuantity > 0)
                    {
                        this.StockLog.LotNumberMissingInLocationInventory(Thread.CurrentPrincipal.GetCustomerId(), Operation.Add, locationAssignment.Item.ExternalId, entity);
                        return Critical("LotNumberMissing");
                    }
                }
            }
            return base.OnValidateBeforeAdd(entity);
        }
    }
}

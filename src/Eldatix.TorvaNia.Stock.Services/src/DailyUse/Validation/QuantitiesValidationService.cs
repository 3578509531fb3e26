/*
 * Checks a quantity adjustment for an item location assignment on a device before it is applied.
 * It returns Critical with a message key at the first rule broken, or Ok if all pass. The checks
 * run in order: the assignment must exist, the quantity must not be negative, any serial list must
 * match the count, the item must not be Defined, and the device limit must hold. Then serialized
 * items get serial checks and other items get lot-number checks. Each failure is logged through
 * the event source before it returns.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class QuantitiesValidationService : EntityValidationServiceBase, IQuantitiesValidationService
    {
        private readonly IDailyUseItemService _itemService;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;
        private readonly DailyUseEventSource _log;

        public QuantitiesValidationService(IDailyUseItemLocationAssignmentService locationAssignmentService,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseItemService itemService,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            DailyUseEventSource log)
        {
            _itemService = itemService;
            _stockLocationService = stockLocationService;
            _locationAssignmentService = locationAssignmentService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _log = log;
        }

        /// <summary>
        /// The order of checks sets which error key the caller sees when several rules are broken.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdjust(AdjustItem adjustItem, string deviceId)
        {
            // The assignment must match both Id and LocationRule among the device's views.
            // SingleOrDefault throws if more than one view matches.
            var existingItemLocationAssignment = _locationAssignmentService.GetEntitiesIncludedViews(deviceId).SingleOrDefault(x =>
                x.Id == adjustItem.Id && x.Rule == adjustItem.LocationRule);

            if (existingItemLocationAssignment == null)
            {
                _log.ItemLocationAssignmentDoesNotExist(Operation.Update, $"{adjustItem.Id} (Rule={adjustItem.LocationRule})");
                {
                    return Critical("ItemLocationAssignmentDoesNotExist");
                }
            }

            // Zero passes this check. Only a negative value is rejected.
            if (adjustItem.Quantity < 0)
            {
                _log.InvalidQuantityValue(Thread.CurrentPrincipal.GetCustomerId(), "QuantityAdjustment", adjustItem.Quantity);
                return Critical("RealQuantityCannotBeLessThanZero");
            }

            // check if number of serial numbers passed equals to real quantity
            if (adjustItem.SerialNumbers?.Any() == true && adjustItem.SerialNumbers.Count != adjustItem.Quantity)
            {
                // Reached only when serial numbers were supplied and their count differs from
                // Quantity. A null or empty list skips this check and is left to the
                // serialized-item rules below.
                _log.QuantityMustBeEqualToNumberOfSerializedItems(adjustItem);
                return Critical("QuantityMustBeEqualToSerialNumbersCount");
            }

            var existingItem = _itemService.Get().SingleOrDefault(i => i.Id == adjustItem.ItemId);

            if (existingItem.Status == ItemStatus.Defined)
            {
                _log.DefinedItemCannotBeAdjusted(Thread.CurrentPrincipal.GetCustomerId(), "QuantityAdjustment", adjustItem.ItemId);
                return Critical("DefinedItemsCannotBeAdjusted");
            }

            // The device capability comes from the storage device of the assignment's location,
            // not from the request.
            var device = existingItemLocationAssignment.Location.StorageDevice;

            // With LimitedMaximumQuantity set, quantities 0 and 1 pass and 2 or more are rejected.
            if (device.Capabilities.HasFlag(StorageDeviceCapability.LimitedMaximumQuantity) && adjustItem.Quantity > 1)
            {
                _log.MaximumQuantityLimitedToOne(Thread.CurrentPrincipal.GetCustomerId(), "QuantityAdjustment",
                    device?.ToString(), adjustItem.ToString(), adjustItem.Quantity);
                return Critical("MaximumQuantityLimitedToOne");
            }

            if (existingItem.IsSerialized)
            {
                // A null serial list counts as zero. For example, Quantity 3 with two serials
                // fails, and Quantity 0 with no list passes.
                if (adjustItem.Quantity != (adjustItem.SerialNumbers?.Count() ?? 0))
                {
                    _log.RealQuantityMustBeEqualToCountOfSerialNumbers(adjustItem.Quantity, adjustItem.SerialNumbers?.Count() ?? 0);
                    return Critical("QuantityMustBeEqualToSerialNumbersCount");
                }

                if (adjustItem.Quantity > 0 && adjustItem.SerialNumbers?.Any() != true)
                {
                    _log.CannotOperateSerializedItemWithoutSerialNumber("Adjustment", existingItem, Operation.Update);
                    return Critical("OperationWithSerializedItemRequiresSerialNumber");
                }

                // check if serial number provided are actual serial numbers for that item
                var itemSerializedItems = _serializedItemInstanceService.GetEntitiesViews(deviceId, new[] { existingItem.Id }, null).ToArray();
                // Every supplied serial must equal, as an exact string, the SerialNumber of some
                // instance returned for this item on the device. Any that match none are
                // collected.
                var invalidSerialNumbers = adjustItem.SerialNumbers?.Where(serialNumber => itemSerializedItems.All(instance => instance.SerialNumber != serialNumber)).ToArray() ??
                                           Array.Empty<string>();

                if (invalidSerialNumbers.Any())
                {
                    _log.SerialNumberIsInvalidForItem(invalidSerialNumbers, existingItem, Operation.Update);
                    return Critical("SerialNumberIsNotValidForTheItem");
                }
            }
            else if (existingItem.HasLotNumbersTracking && string.IsNullOrWhiteSpace(adjustItem.LotNumber) && adjustItem.Quantity > 0)
            {
                // Reached only for non-serialized items with lot tracking, when Quantity is
                // positive and LotNumber is null, empty or whitespace. A zero adjustment needs no
                // lot.
                _log.Log.LotNumberMissing(Thread.CurrentPrincipal.GetCustomerId(), Operation.Update.ToString(), adjustItem.Id, existingItem.ToString());
                return Critical("LotNumberMissing");
            }

            // Ok means every applicable rule passed.
            return Ok();
        }
    }
}

/*
 * Turns storage-device notifications and vending transactions into stock records. Each public
 * method first finds the item location assignment from the device id and the SKU, then acts on it.
 * For a low-quantity notification, it sends a quantity change to the products API, but only for
 * vending machines where IsApexFamily() holds. For a quantity-changed notification on a
 * "MegaStore" device, it updates the stock location status and corrects the assigned quantity with
 * inventory records. It can fall back to a bare stock location when no assignment matches. A
 * vending transaction becomes a pick through the base class's pick service, with inventory records
 * added for overdraws and returns.
 */
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Integration;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Integration
{
    public sealed class TrajectoryConsumptionService : OperationService, ITrajectoryConsumptionService
    {
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly ISystemEventService _systemEventService;
        /// <summary>
        /// The products client is built by the factory on first use of ProductsApiClient, so only
        /// ConsumeLowQuantityNotificationAsync ever triggers the factory call.
        /// </summary>
        private readonly Lazy<IProductsApiClient> _productsApiClientLazy;

        private IProductsApiClient ProductsApiClient => _productsApiClientLazy.Value;

        public TrajectoryConsumptionService(
            IPickService pickService,
            IReturnService returnService,
            IRestockService restockService,
            IWithdrawService withdrawService,
            IInventoryService inventoryService,
            IDailyUseInventoryItemAssignmentService inventoryItemAssignmentService,
            IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
            IDailyUseStockLocationService stockLocationService,
            IStorageDeviceRepository storageDeviceRepostiory,
            ISystemEventService systemEventService,
            IApexApiClientFactory apexApiClientFactory,
            ObjectCopier objectCopier) 
            : base(pickService, returnService, restockService, withdrawService, inventoryService, inventoryItemAssignmentService, objectCopier)
        {
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _stockLocationService = stockLocationService;
            _storageDeviceRepository = storageDeviceRepostiory;
            _systemEventService = systemEventService;
            _productsApiClientLazy = new Lazy<IProductsApiClient>(apexApiClientFactory.CreateProductsClient);
        }

        public async Task ConsumeLowQuantityNotificationAsync(TrajectoryLowQuantityNotification notification)
        {
            // CurrentQty only feeds the not-found log and warning here; the match depends on
            // device and SKU alone.
            var itemLocationAssignment = GetItemLocationAssignment(notification.StorageDeviceId, notification.ProductSku, notification.CurrentQty);
            if (itemLocationAssignment == null) return;

            var location = itemLocationAssignment.Location;
            var storageDevice = location.StorageDevice;
            // Locations on any other device type or manufacturer end here with no call to the
            // device.
            if (storageDevice.DeviceType != DeviceType.VendingMachine || !storageDevice.Manufacturer.IsApexFamily()) return;

            // QuantityChange is 4999 minus the reported quantity, with a missing quantity counted
            // as 0. For example, CurrentQty 120 gives 4879, and null gives 4999.
            await ProductsApiClient.AssignItemsToLocationsAsync(storageDevice.SerialNumber, new[]
            {
                new Eldatix.TorvaNia.Integration.Apex.Client.Contracts.ItemPositionAssignment
                {
                    // Z.Value throws if the assigned location has no Z value, because the position
                    // is required.
                    Position = location.Z.Value,
                    ProductId = notification.ProductSku,
                    QuantityChange = (4999 - (notification.CurrentQty ?? 0))
                }
            }).ConfigureAwait(false);
        }

        public void ConsumeQuantityChangedNotification(TrajectoryQuantityChangedNotification notification)
        {
            // If no assignment matches, the missing-assignment warning is already recorded by this
            // call, even when the fallback below finds a location.
            var itemLocationAssignment = GetItemLocationAssignment(notification.StorageDeviceId, notification.ProductSku, notification.InvAdjustedQty);
            // The fallback lets the status of a location with no assignment still be kept in step;
            // such a location stops at the assignment check further down.
            var location = itemLocationAssignment?.Location ?? GetStockLocation(notification.StorageDeviceId, notification.ProductSku, notification.InvAdjustedQty);
            if (location == null) return;

            // This is an exact, case-sensitive match on the manufacturer string; all other devices
            // are ignored.
            if (location.StorageDevice.Manufacturer != "MegaStore") return;

            // Only "NOTTAUGHT" and "NOTCALIBRATED" map to NotTaught. Any other status, including
            // null, counts as Taught.
            var stockLocationStatus = notification.LocationStatus == "NOTTAUGHT" || notification.LocationStatus == "NOTCALIBRATED"
                ? StockLocationStatus.NotTaught : StockLocationStatus.Taught;

            // A NoTray location is never changed or logged here. Any other location is updated
            // only when its status differs from the mapped one.
            if (location.Status != StockLocationStatus.NoTray && location.Status != stockLocationStatus)
            {
                var updatedLocation = _stockLocationService.Transform(location);
                updatedLocation.Status = stockLocationStatus;
                _stockLocationService.AddOrUpdate(updatedLocation);
                DailyUseNotificationClient.Instance.NotifyStockLocationStatusChanged(updatedLocation.Id, stockLocationStatus.ToString());
                StockEventSource.DailyUseInstanceLog.StockLocationStatusChanged(Thread.CurrentPrincipal.GetCustomerId(), updatedLocation.ToString(), location.Status.ToString(), updatedLocation.Status.ToString());
            }
            else if (location.Status == stockLocationStatus)
            {
                // This branch only logs, so a repeated notification causes no store write and no
                // client notification.
                StockEventSource.DailyUseInstanceLog.StockLocationStatusAlreadySet(Thread.CurrentPrincipal.GetCustomerId(), location.ToString(), stockLocationStatus.ToString());
            }

            // Inventory corrections need an assignment, so a location found only through the
            // fallback stops here.
            if (itemLocationAssignment == null) return;

            //Set bypass to items in the machine to zero until they're re-loaded
            if (itemLocationAssignment.Quantity != 0 && (notification.LocationStatus == "NOTTAUGHT" || notification.LocationStatus == "NOTCALIBRATED"))
            {
                // The negated quantity brings the stock to zero: an assignment holding 8 gets a -8
                // record, and clients are told the quantity is 0. This branch takes precedence
                // even when CurrentQty is also sent.
                CreateInventory(null, itemLocationAssignment, -itemLocationAssignment.Quantity, "[MegaStore] Location reset");
                DailyUseNotificationClient.Instance.NotifyItemLocationAssignmentQuantityChanged(itemLocationAssignment.ItemId, itemLocationAssignment.LocationId, itemLocationAssignment.Rule.ToString(), 0);
            }
            else if (notification.CurrentQty != null && notification.CurrentQty != itemLocationAssignment.Quantity)
            {
                // The record carries the difference. For example, stored 5 and reported 9 give +4.
                // A null CurrentQty, or one equal to the stored quantity, records nothing.
                CreateInventory(null, itemLocationAssignment, notification.CurrentQty.Value - itemLocationAssignment.Quantity, "[MegaStore] Quantity changed");
                DailyUseNotificationClient.Instance.NotifyItemLocationAssignmentQuantityChanged(itemLocationAssignment.ItemId, itemLocationAssignment.LocationId, itemLocationAssignment.Rule.ToString(), notification.CurrentQty.Value);
            }
        }

        public void ConsumeVendingTransaction(StockTrajectoryTransaction transaction)
        {
            // A null QtyDispensed still reaches the lookup and is logged as 0 if nothing matches.
            var itemLocationAssignment = GetItemLocationAssignment(transaction.StorageDeviceId, transaction.ProductSku, transaction.QtyDispensed);
            if (itemLocationAssignment == null) return;

            if (itemLocationAssignment.Location.StorageDevice.DeviceType == DeviceType.VendingMachine)
            {
                var packageQuantity = itemLocationAssignment.Item.PackageQuantity ?? 1;
                // For vending machines the dispensed count is in packages and is turned into units
                // here, for example 3 packages of 10 give 30. A missing PackageQuantity counts as
                // 1. The passed-in transaction is changed, so the caller sees the scaled value.
                transaction.QtyDispensed = transaction.QtyDispensed * packageQuantity;
            }

            // Zero or null QtyDispensed fails both comparisons, so nothing is recorded.
            if (transaction.QtyDispensed > 0)
            {
                // When the dispense exceeds stock, the gap is added first so the pick never takes
                // more than recorded. For example, stock 2 and dispensed 5 give a +3 record, then
                // a pick of 5.
                if (itemLocationAssignment.Quantity < transaction.QtyDispensed)
                    CreateInventory(null, itemLocationAssignment, transaction.QtyDispensed.Value - itemLocationAssignment.Quantity, "Quantity changed: picked more than available");

                CreatePick(itemLocationAssignment, transaction.QtyDispensed.Value);
            }
            //Negative QtyDispensed indicates a return from the machine
            else if (transaction.QtyDispensed < 0)
            {
                // The negated value makes the record positive: -4 dispensed adds 4 to stock. No
                // pick is created.
                CreateInventory(null, itemLocationAssignment, -transaction.QtyDispensed.Value, "[MegaStore] Quantity changed during picking invoked from machine");
            }
        }

        /// <summary>
        /// The assignment is matched only by a location id built from the last '-' part of the SKU:
        /// "AB-17" gives "Stock.StockLocation17", and a SKU without '-' is used whole. The lookup
        /// covers the storage device's device, and the quantity only feeds the messages. More
        /// than one matching assignment throws.
        /// </summary>
        private ItemLocationAssignmentView GetItemLocationAssignment(string storageDeviceId, string productSku, int? quantity)
        {
            // The device is used without a null check, so an unknown id fails at the DeviceId
            // access below.
            var storageDevice = _storageDeviceRepository.Get(storageDeviceId);
            var stockLocationId = $"Stock.StockLocation{productSku.Split('-').Last()}";

            var itemLocationAssignment = _itemLocationAssignmentService.GetEntitiesIncludedViews(storageDevice.DeviceId)
                .SingleOrDefault(x => x.LocationId == stockLocationId);
            if (itemLocationAssignment == null)
            {
                // A miss is recorded twice: once in the event-source log, and once as a system
                // warning tied to the device. A null quantity appears as 0 in the log but as empty
                // quotes in the warning text.
                StockEventSource.DailyUseInstanceLog.IntegrationAssignmentNotFound(
                    Thread.CurrentPrincipal.GetCustomerId(), "StockTrajectoryTransaction", productSku, quantity.GetValueOrDefault());
                _systemEventService.Insert(SystemEvent.CreateSystemWarningEvent(
                    EventCategory.Stock,
                    "Stock",
                    "Missing assignment",
                    storageDevice.DeviceId,
                    $"Item location assignment not found for Apex action on product '{productSku}', quantity '{quantity}'"));
            }

            return itemLocationAssignment;
        }

        /// <summary>
        /// This derives the id the same way as GetItemLocationAssignment but matches it against the
        /// location's own Id. A miss is only logged, and no system warning is raised.
        /// </summary>
        private StockLocationView GetStockLocation(string storageDevice, string productSku, int? quantity)
        {
            var stockLocationId = $"Stock.StockLocation{productSku.Split('-').Last()}";

            var location = _stockLocationService.GetEntitiesIncludedViews(_storageDeviceRepository.Get(storageDevice).DeviceId)
                .SingleOrDefault(x => x.Id == stockLocationId);
            if (location == null)
            {
                StockEventSource.DailyUseInstanceLog.IntegrationStockLocationNotFound(
                    Thread.CurrentPrincipal.GetCustomerId(), "StockTrajectoryTransaction", productSku, quantity.GetValueOrDefault());
            }

            return location;
        }

        /// <summary>
        /// The pick's user is the current principal. CustomerId isn't set in the initializer; it is
        /// read after Add, and a null is logged as 0.
        /// </summary>
        private Pick CreatePick(ItemLocationAssignmentView assignment, int quantity)
        {
            var pick = new Pick
            {
                ItemId = assignment.ItemId,
                Quantity = quantity,
                DeviceId = assignment.Location.StorageDevice.DeviceId,
                StockLocationId = assignment.LocationId,
                LocationRule = assignment.Rule,
                UserName = Thread.CurrentPrincipal.GetUserName(),
            };

            _pickService.Add(pick);

            StockEventSource.DailyUseInstanceLog.VendingPickCreated(pick.CustomerId.GetValueOrDefault(),
                assignment.Item?.ToString(), assignment.Location?.ToString(), quantity, pick.UserName, null, null);

            return pick;
        }
    }
}

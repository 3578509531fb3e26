/*
 * Drives inventories of type Micro, each built for one item location assignment of a device.
 * GetFromAssignment and Create both produce an Inventory and pass it through the private Get,
 * which transforms it against the device's assignment and serialized-instance views and flattens
 * the first resulting item into an ItemLocationInventory. Add stores an inventory item assignment
 * and returns its client view. Finish gathers the micro inventories of a transaction and sends a
 * summary and an email for each, so the same transaction id must be used across calls for Finish
 * to find them.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System.Linq;
    using System;
    using Configuration;
    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Contracts;
    using Eldatix.TorvaNia.Stock.Contracts.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Stock;

    public class LocationInventoryService : Eldatix.TorvaNia.Stock.Contracts.Services.ILocationInventoryService
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IInventoryService _inventoryService;
        private readonly IInventoryTransformationService _transformationService;
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IInventoryItemAssignmentService _inventoryItemAssignmentService;
        private readonly IDailyUseItemNotificationService _itemNotificationService;
        private readonly ISettingsViewRepository _settings;

        public LocationInventoryService(IInventoryService inventoryService, IInventoryTransformationService inventoryTransformationService, IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService, IDailyUseSerializedItemInstanceService serializedItemInstanceService, IInventoryItemAssignmentService inventoryItemAssignmentService, IDailyUseItemNotificationService itemNotificationService, IDeviceRepository deviceRepository, ISettingsViewRepository settings)
        {
            this._inventoryService = inventoryService;
            this._transformationService = inventoryTransformationService;
            this._itemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            this._serializedItemInstanceService = serializedItemInstanceService;
            this._inventoryItemAssignmentService = inventoryItemAssignmentService;
            this._itemNotificationService = itemNotificationService;
            this._deviceRepository = deviceRepository;
            this._settings = settings;
        }

        public ItemLocationInventory GetFromAssignment(ItemLocationAssignmentView locationAssignmentView, string deviceId, string userName, string transactionId)
        {
            var device = this._deviceRepository.Get(deviceId);
            // The inventory is built in memory without going through the inventory service; its
            // expected quantity is the view's current Quantity, and a blank transaction id is
            // replaced by a fresh GUID.
            var inventory = new Inventory { Id = Guid.NewGuid().ToString(), UserName = userName, Device = device, ItemLocationAssignmentId = locationAssignmentView.Id, ExpectedQuantity = locationAssignmentView.Quantity, Type = InventoryType.Micro, TransactionId = string.IsNullOrWhiteSpace(transactionId) ? Guid.NewGuid().ToString() : transactionId };
            return this.Get(inventory, deviceId, userName);
        }

        public ItemLocationInventory Create(string itemLocationAssignmentId, string deviceId, string userName, string transactionId)
        {
            // A blank transaction id becomes a fresh GUID before the inventory is created.
            transactionId = string.IsNullOrWhiteSpace(transactionId) ? Guid.NewGuid().ToString() : transactionId;
            // Only one assignment id is passed, so First takes the first inventory the service
            // returns for it.
            var inventory = this._inventoryService.Create(new[] { itemLocationAssignmentId }, deviceId, userName, InventoryType.Micro, transactionId).First();
            // The transaction id is set again on the returned object.
            inventory.TransactionId = transactionId;
            return this.Get(inventory, deviceId, userName);
        }

        public ClientInventoryItem Add(InventoryItemAssignment assignment, string deviceId, string userName, string transactionId)
        {
            this._inventoryItemAssignmentService.Add(assignment);
            // The stored assignment is read back by id and transformed with the device's included
            // assignment views; Single throws unless exactly one client item comes back.
            return this._transformationService.Transform(this._inventoryItemAssignmentService.Get().Where(entity => entity.Id == assignment.Id), this._itemLocationAssignmentService.GetEntitiesIncludedViews(deviceId)).Single(); 
        }

        public void Finish(string transactionId, string deviceId, string userName)
        {
            // ToArray runs the query once; an unknown transaction id, or one with no micro
            // inventories, ends the call without logging.
            var inventories = this._inventoryService.Get().Where(x => x.TransactionId == transactionId && x.Type == InventoryType.Micro).ToArray();
            if (!inventories.Any())
            {
                return;
            }
            var clientInventories = this._transformationService.Transform(
                    inventories.AsQueryable(),
                    this._itemLocationAssignmentService.GetEntitiesIncludedViews(deviceId),
                    this._serializedItemInstanceService.GetEntitiesViews(deviceId),
                    $"{deviceId}{userName.Replace("\\", string.Empty)}",
                    true);

            // A transform that yields nothing is logged as a failure, unlike the empty query
            // above, which returns silently.
            if (clientInventories == null || !clientInventories.Any())
            {
                StockEventSource.DailyUseInstanceLog.Failure($"No inventories were found for transactionId = '{transactionId}'");
                return;
            }

            // Settings are read once before the loop, and Single requires exactly one settings
            // row.
            var settings = this._settings.Get().Single();

            // Each client inventory gets its summary sent before its email.
            foreach (var clientInventory in clientInventories)
            {
                this._inventoryService.SendSummary(deviceId, clientInventory);
                this._itemNotificationService.SendInventoryEmail(deviceId, clientInventory, settings.CompanyName, settings.DateTimeFormat, settings.TimeZoneInfo, settings.TimeZoneDaylightAdjust, settings.IsMandatoryReasonCodeForDiscrepancy);
            }
        }

        /// <summary>
        /// The inventory's Id is passed as the key, with the device-and-user composite used only
        /// when Id is null. First keeps just the first client inventory, and the transaction id is
        /// taken from the inventory rather than the transformed result.
        /// </summary>
        private ItemLocationInventory Get(Inventory inventory, string deviceId, string userName)
        {
            return FromClientInventory(this._transformationService.Transform(
                new[] { inventory }.AsQueryable(),
                this._itemLocationAssignmentService.GetEntitiesIncludedViews(deviceId),
                this._serializedItemInstanceService.GetEntitiesViews(deviceId),
                inventory?.Id ?? $"{deviceId}{userName.Replace("\\", string.Empty)}", true).First(), inventory.TransactionId);
        }

        /// <summary>
        /// Only the first inventory item is mapped, while Id comes from the client inventory
        /// itself; an empty item list makes First throw.
        /// </summary>
        private static ItemLocationInventory FromClientInventory(ClientInventory clientInventory, string transactionId)
        {
            return new ItemLocationInventory
            {
                Id = clientInventory.Id,
                ItemId = clientInventory.InventoryItems.First().ItemId,
                SerialNumbers = clientInventory.InventoryItems.First().SerialNumbers,
                StockLocationId = clientInventory.InventoryItems.First().StockLocationId,
                Reason = clientInventory.InventoryItems.First().Reason,
                ExpectedQuantity = clientInventory.InventoryItems.First().ExpectedQuantity,
                RealQuantity = clientInventory.InventoryItems.First().RealQuantity,
                LotNumber = clientInventory.InventoryItems.First().LotNumber,
                Version = clientInventory.InventoryItems.First().Version,
                TransactionId = transactionId,
            };
        }

        /// <summary>
        /// Reverses the mapping above for a single item; TransactionId has no counterpart and is
        /// dropped.
        /// </summary>
        public static ClientInventoryItem ToClientInventoryItem(ItemLocationInventory locationInventory)
        {
            return new ClientInventoryItem
            {
                Id = locationInventory.Id,
                ItemId = locationInventory.ItemId,
                StockLocationId = locationInventory.StockLocationId,
                SerialNumbers = locationInventory.SerialNumbers,
                Reason = locationInventory.Reason,
                ExpectedQuantity = locationInventory.ExpectedQuantity,
                RealQuantity = locationInventory.RealQuantity,
                LotNumber = locationInventory.LotNumber,
                Version = locationInventory.Version,
            };
        }
    }
}

/*
 * Records one counted stock entry of a device inventory and turns it into quantity updates and
 * inventory events. Add first resolves the inventory, its item-location assignment, the sibling
 * assignments of the same item and location, the item's device assignment, and the vendor and
 * manufacturer settings. It then saves the entry and takes one of two paths. For serialized items
 * it reconciles serial by serial: counted serials are placed at the location and logged, and
 * serials left at the location but not counted are detached and logged with no usage. For other
 * items it updates the location quantity and logs one or two events, depending on the lot change
 * and the counted amount.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.QueryParams;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class InventoryItemAssignmentService : StockEntityService<InventoryItemAssignment>,
        IDailyUseInventoryItemAssignmentService
    {
        private readonly IDailyUseItemLocationQuantityService _quantityService;
        private readonly IInventoryRepository _inventoryRepository;
        private readonly IInventoryEventService _eventService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IManufacturerSettingsRepository _manufacturerSettingsRepository;
        private readonly IDailyUseItemDeviceAssignmentService _dailyUseItemDeviceAssignmentService;
        private readonly ISettingsViewRepository _settings;
        private readonly ICustomFieldService _customFieldService;

        public InventoryItemAssignmentService(IInventoryItemAssignmentRepository repository,
            IDailyUseItemLocationQuantityService quantityService,
            IInventoryRepository inventoryRepository,
            IInventoryEventService eventService,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            IDailyUseItemDeviceAssignmentService dailyUseItemDeviceAssignmentService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IVendorSettingsRepository vendorSettingsRepository,
            IManufacturerSettingsRepository manufacturerSettingsRepository,
            ISettingsViewRepository settings,
            ICustomFieldService customFieldService,
            ObjectCopier copier)
            : base(repository, copier)
        {
            _quantityService = quantityService;
            _inventoryRepository = inventoryRepository;
            _eventService = eventService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _dailyUseItemDeviceAssignmentService = dailyUseItemDeviceAssignmentService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _manufacturerSettingsRepository = manufacturerSettingsRepository;
            _settings = settings;
            _customFieldService = customFieldService;
        }

        /// <summary>
        /// All lookups run before base.Add, so a failure in any of them leaves the entry unsaved.
        /// transactionId is passed into every event this method creates.
        /// </summary>
        public void Add(InventoryItemAssignment item, string transactionId)
        {
            Inventory inventory = _inventoryRepository.Get(item.InventoryId);
            ItemLocationAssignmentView inventoryItemLocationAssignment = _dailyUseItemLocationAssignmentService.GetEntityIncludedView(inventory.ItemLocationAssignmentId, inventory.Device.Id);
            // Siblings are the other assignments of the same item at the same location on the
            // device. Their quantities are added to the physical count in
            // UpdateItemLocationAssignment.
            ItemLocationAssignmentView[] itemLocationSiblingAssignments = _dailyUseItemLocationAssignmentService
                .GetEntitiesViews(inventory.Device.Id,
                inventoryItemLocationAssignment.ItemId,
                inventoryItemLocationAssignment.LocationId)
                .Where(x => x.Id != inventoryItemLocationAssignment.Id)
                .ToArray();
            // Single throws when the device has no assignment or several assignments for this
            // item.
            ItemDeviceAssignmentView itemDeviceAssignment = _dailyUseItemDeviceAssignmentService.GetEntitiesIncludedViews(new ItemDeviceAssignmentQueryParams()
            {
                DeviceId = inventory.Device.Id,
                ItemId = inventoryItemLocationAssignment.ItemId
            })
            .Single();
            // The null-conditional ids mean an item with no vendor or manufacturer link passes
            // null to Get.
            VendorSettings vendorSettings = _vendorSettingsRepository.Get(inventoryItemLocationAssignment.Item.VendorItem?.VendorId);
            ManufacturerSettings manufacturerSettings = _manufacturerSettingsRepository.Get(inventoryItemLocationAssignment.Item.ManufacturerItem?.ManufacturerId);

            // The entry always gets a fresh id and is bound to the resolved inventory and
            // assignment, replacing any values the caller set.
            item.Id = System.Guid.NewGuid().ToString();
            item.Inventory = inventory;
            item.ItemLocationAssignmentId = inventoryItemLocationAssignment.Id;

            base.Add(item);

            // These values are captured before the quantity update, so the events describe the
            // state before the count. qtyUsedChange starts as the counted amount, or 0 when
            // RealQuantity is null.
            string lotNumberBefore = inventoryItemLocationAssignment.LotNumber;
            int quantityBefore = inventoryItemLocationAssignment.Quantity;
            int qtyUsedChange = item.RealQuantity.GetValueOrDefault();
            int expectedQuantity = inventory.ExpectedQuantity;

            // Only the first settings record is used; First throws if there is none.
            SettingsView settings = _settings.Get().First();
            var customFields = _customFieldService.GetItemCustomFieldViews();

            if (inventoryItemLocationAssignment.Item.IsSerialized)
            {
                // Instances are keyed by serial number ignoring case, so a counted serial matches
                // regardless of case. ToDictionary throws if two instances have serials that
                // differ only by case.
                Dictionary<string, SerializedItemInstanceView> instances =
                    _serializedItemInstanceService.GetEntitiesViews(inventory.Device.Id, new[] {inventoryItemLocationAssignment.ItemId})
                    .ToDictionary(instance => instance.SerialNumber, StringComparer.InvariantCultureIgnoreCase);

                // A null SerialNumbers is treated as an empty list.
                foreach (string serialNumber in item.SerialNumbers ?? new string[0])
                {
                    // Each counted serial is one unit, so before, expected and change default to
                    // 1. They are reset on every pass because the branch below may set them to 0.
                    qtyUsedChange = quantityBefore = expectedQuantity = 1;
                    if (instances.TryGetValue(serialNumber, out SerializedItemInstanceView instance))
                    {
                        // A serial found at another location is reported as neither expected nor
                        // present before (0 and 0), and it is moved to this location.
                        if (instance.StockLocationId != inventoryItemLocationAssignment.LocationId)
                        {
                            expectedQuantity = quantityBefore = 0;

                            instance.StockLocationId = inventoryItemLocationAssignment.LocationId;
                            _serializedItemInstanceService.AddOrUpdate(instance);
                        }

                        // Removing matched serials leaves only the uncounted ones in the
                        // dictionary, which the second loop uses.
                        instances.Remove(serialNumber);
                    }

                    // For a serial with no known instance, instance is null here, so the event
                    // carries no lot number.
                    InventoryEvent inventoryEvent = item.CreateInventoryEvent(transactionId,
                        inventory,
                        inventoryItemLocationAssignment,
                        itemDeviceAssignment,
                        vendorSettings,
                        manufacturerSettings,
                        settings,
                        customFields,
                        expectedQuantity,
                        quantityBefore,
                        qtyUsedChange,
                        instance?.LotNumber,
                        serialNumber);

                    ServiceVendorHelper.Update(inventoryEvent, itemDeviceAssignment.Item, vendorSettings, _vendorSettingsRepository);

                    _eventService.Insert(inventoryEvent);
                }

                // Instances still at this location that were not counted are detached from any
                // location. Each is logged as present before (1) with no usage (0).
                foreach (SerializedItemInstanceView instance in instances.Values.Where(instance => instance.StockLocationId == inventoryItemLocationAssignment.LocationId))
                {
                    instance.StockLocationId = null;
                    _serializedItemInstanceService.AddOrUpdate(instance);

                    //If its first record - ExpectedQty must be 1. Otherwise 0.
                    expectedQuantity = inventory.ExpectedQuantity > 0 ? 1 : 0;

                    InventoryEvent inventoryEvent = item.CreateInventoryEvent(transactionId,
                        inventory,
                        inventoryItemLocationAssignment,
                        itemDeviceAssignment,
                        vendorSettings,
                        manufacturerSettings,
                        settings,
                        customFields,
                        expectedQuantity,
                        1,
                        0,
                        instance.LotNumber,
                        instance.SerialNumber);

                    ServiceVendorHelper.Update(inventoryEvent, itemDeviceAssignment.Item, vendorSettings, _vendorSettingsRepository);

                    _eventService.Insert(inventoryEvent);
                }

                // Serialized items pass 0 as used change in UpdateItemLocationAssignment. The
                // return keeps the non-serialized logic below from running.
                UpdateItemLocationAssignment(item, inventoryItemLocationAssignment, itemLocationSiblingAssignments);

                return;
            }

            // A non-serialized entry with no counted quantity changes nothing beyond saving the
            // entry itself.
            if (item.RealQuantity != null)
            {
                // The location quantity is updated before any event is written.
                UpdateItemLocationAssignment(item, inventoryItemLocationAssignment, itemLocationSiblingAssignments);

                // A closing event is written when a lot-tracked item changes lot while stock was
                // present, or when the count is zero or less. It reports the prior quantity with
                // the old lot and change 0, and quantityBefore is then reset. Example: before 5 of
                // lot A, counted 3 of lot B gives this event (before 5, change 0, lot A) and then
                // the one below (before 0, change 3, lot B).
                if ((quantityBefore > 0 && IsLotNumberChanged(lotNumberBefore, item.LotNumber, itemDeviceAssignment)) || qtyUsedChange <= 0)
                {
                    InventoryEvent inventoryEvent = item.CreateInventoryEvent(transactionId,
                        inventory,
                        inventoryItemLocationAssignment,
                        itemDeviceAssignment,
                        vendorSettings,
                        manufacturerSettings,
                        settings,
                        customFields,
                        expectedQuantity,
                        quantityBefore,
                        0,
                        lotNumberBefore);

                    ServiceVendorHelper.Update(inventoryEvent, itemDeviceAssignment.Item, vendorSettings, _vendorSettingsRepository);

                    _eventService.Insert(inventoryEvent);

                    quantityBefore = 0;
                }

                // Only a positive count gets an event with the new lot. Example: before 5, counted
                // 4, same lot gives a single event with before 5 and change 4.
                if (qtyUsedChange > 0)
                {
                    // A new lot always starts from zero, even when the closing event above was
                    // skipped because nothing was present.
                    if (IsLotNumberChanged(lotNumberBefore, item.LotNumber, itemDeviceAssignment))
                    {
                        expectedQuantity = 0;
                        quantityBefore = 0;
                    }

                    InventoryEvent inventoryEvent = item.CreateInventoryEvent(transactionId,
                        inventory,
                        inventoryItemLocationAssignment,
                        itemDeviceAssignment,
                        vendorSettings,
                        manufacturerSettings,
                        settings,
                        customFields,
                        expectedQuantity,
                        quantityBefore,
                        qtyUsedChange,
                        item.LotNumber);

                    ServiceVendorHelper.Update(inventoryEvent, itemDeviceAssignment.Item, vendorSettings, _vendorSettingsRepository);

                    _eventService.Insert(inventoryEvent);
                }
            }
        }

        /// <summary>
        /// Returns true only for items with lot tracking. The comparison is ordinal and
        /// case-sensitive, so null and empty count as different lots.
        /// </summary>
        private bool IsLotNumberChanged(string lotNumberBefore, string lotNumberNew, ItemDeviceAssignmentView itemDeviceAssignment)
        {
            return itemDeviceAssignment.Item.HasLotNumbersTracking && lotNumberBefore != lotNumberNew;
        }

        /// <summary>
        /// Pushes the counted quantity into the location assignment. It also raises sibling
        /// MaxQuantity to the combined physical quantity when a sibling's limit is below it.
        /// </summary>
        private void UpdateItemLocationAssignment(InventoryItemAssignment inventoryItem,
            ItemLocationAssignmentView itemLocationAssignment,
            ItemLocationAssignmentView[] itemLocationSiblingAssignments)
        {
            // Serialized items report 0 used; other items report the counted amount. Value
            // requires RealQuantity to be set.
            int qtyUsedChange = itemLocationAssignment.Item.IsSerialized ? 0 : inventoryItem.RealQuantity.Value;

            //physicalQty should include quantities of sibling item location assignments of the same item and location
            int physicalQuantity = inventoryItem.RealQuantity.Value + itemLocationSiblingAssignments.Sum(x => x.Quantity);
            // Example: counted 4 with siblings holding 2 and 3 gives physicalQuantity 9. That
            // total is passed along with the counted lot and the entry's LastModified.
            _quantityService.UpdateQuantity(itemLocationAssignment, qtyUsedChange, ChangeReason.Inventory, inventoryItem.LotNumber, physicalQuantity, inventoryItem.LastModified);

            // When any sibling has a set MaxQuantity below the physical total, every sibling gets
            // that total as MaxQuantity, including siblings with no MaxQuantity, and each is saved
            // after Transform.
            if (itemLocationSiblingAssignments != null && itemLocationSiblingAssignments.Any(x => x.MaxQuantity < physicalQuantity && x.MaxQuantity != null))
            {
                //update MaxQuantity of siblings
                foreach (var itemLocationSiblingAssignment in itemLocationSiblingAssignments)
                {
                    itemLocationSiblingAssignment.MaxQuantity = physicalQuantity;
                    _dailyUseItemLocationAssignmentService.AddOrUpdate(_dailyUseItemLocationAssignmentService.Transform(itemLocationSiblingAssignment));
                }
            }
        }

        /// <summary>
        /// The base-class Add goes through the same event logic, with no transaction id.
        /// </summary>
        public override void Add(InventoryItemAssignment item)
        {
            Add(item, null);
        }
    }
}

/*
 * Records a physical stock count for one inventory line and turns it into stock changes and
 * inventory events. Add loads the inventory, its item-location assignment and the item-device
 * assignment for the device holding that location, and fetches master data before anything is
 * written. It then stores the count and reconciles stock. Serialized items are matched serial by
 * serial against instances that are unplaced or on the same device. Other items compare the
 * counted quantity and lot number with the stored ones. UpdateItemLocationAssignment saves the
 * assignment, and CreateInventoryEvent with UpdateServiceVendorFields builds each event published
 * through the event service.
 */
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Only Add is overridden here; besides storing the InventoryItemAssignment, it rewrites the
    /// counted stock and publishes one or more inventory events per call.
    /// </summary>
    public class InventoryItemAssignmentService : StockEntityService<InventoryItemAssignment>, IInventoryItemAssignmentService
    {
        private readonly IInventoryRepository _inventoryRepository;
        private readonly Events.Contracts.Services.IInventoryEventService _eventService;
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly ICustomFieldService _customFieldService;
        private readonly IMasterDataClient _masterDataClient;
        private readonly IGeneralSettingsService _generalSettingsService;


        public InventoryItemAssignmentService(Infrastructure.Contracts.Repositories.IInventoryItemAssignmentRepository repository,
                                              IInventoryRepository inventoryRepository,
                                              Events.Contracts.Services.IInventoryEventService eventService,
                                              ISerializedItemInstanceRepository serializedItemInstanceRepository,
                                              IItemLocationAssignmentRepository itemLocationAssignmentRepository,
                                              IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
                                              IItemTranslationRepository itemTranslationRepository,
                                              ICustomFieldService customFieldService,
                                              IMasterDataClientFactory masterDataClientFactory,
                                              IGeneralSettingsService generalSettingsService,
                                              ObjectCopier copier)
            : base(repository, copier)
        {
            _inventoryRepository = inventoryRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _eventService = eventService;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldService = customFieldService;
            // The client is created once per service instance, so every Add call reuses the same
            // master data client.
            _masterDataClient = masterDataClientFactory.Create();
            _generalSettingsService = generalSettingsService;
        }

        /// <summary>
        /// Preconditions: item.InventoryId must resolve to an inventory, and item.CustomerId must
        /// have a value because CreateInventoryEvent reads it with .Value. Serialized items always
        /// take the serial branch and return early; other items change stock only when RealQuantity
        /// is given.
        /// </summary>
        public override void Add(InventoryItemAssignment item)
        {
            var inventory = _inventoryRepository.Get(item.InventoryId);
            var assignment = _itemLocationAssignmentRepository.Get(inventory.ItemLocationAssignmentId);
            // Single throws when no device assignment, or more than one, links this item to the
            // device of the assignment's location, so the count fails before anything is stored.
            var itemDeviceAssignment = _itemDeviceAssignmentRepository.Get()
                                                                      .Single(x => x.ItemId == assignment.ItemId && x.DeviceId == assignment.Location.StorageDevice.DeviceId);

            ManufacturerProxy manufacturerProxy = null;
            if(!string.IsNullOrEmpty(assignment.Item.ManufacturerItem?.ManufacturerId))
            {
                // .Result blocks the calling thread until the master data call completes, and any
                // failure surfaces here before the count is saved.
                manufacturerProxy = _masterDataClient.GetManufacturerAsync(assignment.Item.ManufacturerItem?.ManufacturerId).Result;
            }

            ReportingVendorProxy vendorProxy = null;
            if(!string.IsNullOrEmpty(assignment.Item.VendorItem?.VendorId))
            {
                vendorProxy = _masterDataClient.GetReportingVendorAsync(assignment.Item.VendorItem?.VendorId, false).Result;
            }
            // Service vendor data is fetched only for items with service calibration; otherwise it
            // stays null, and UpdateServiceVendorFields ignores it for such items anyway.
            var serviceVendorProxy = assignment.Item.HasServiceCalibration ?  _masterDataClient.GetReportingVendorAsync(assignment.Item.ServiceCalibration?.ServiceVendorId, null).Result : null;

            // These values are captured before any write because assignment.Quantity and LotNumber
            // are overwritten below, and the events need the stock as it was before the count.
            var initialLotNumber = assignment.LotNumber;
            var quantity = assignment.Quantity;
            var expectedQuantity = inventory.ExpectedQuantity;

            // A fresh id is generated on every call, so each count is stored as a new record
            // rather than updating an earlier one.
            item.Id = Guid.NewGuid().ToString();
            item.Inventory = inventory;
            item.ItemLocationAssignmentId = inventory.ItemLocationAssignmentId;
            // The count record is stored first; the quantity changes and events below follow it in
            // the same call.
            base.Add(item);

            var customFields = _customFieldService.GetItemCustomFieldViews();
            if(assignment.Item.IsSerialized)
            {
                // The lookup is keyed by serial number ignoring case and holds only instances of
                // this item that are unplaced or located on the same device. ToDictionary throws
                // if two such instances share a serial number that differs only by case.
                var inventorySerialNumbers = _serializedItemInstanceRepository.Get()
                                                                              .Where(instance => instance.ItemId == assignment.ItemId)
                                                                              .Where(instance => instance.StockLocationId == null || instance.Location.StorageDevice.DeviceId == itemDeviceAssignment.DeviceId)
                                                                              .ToDictionary(instance => instance.SerialNumber, StringComparer.InvariantCultureIgnoreCase);

                // Each scanned serial yields one event with current quantity 1. An unknown serial
                // keeps before and expected at 1 with no lot. A known instance at another location
                // or unplaced is moved here and reported with before and expected 0. The variables
                // are overwritten per iteration, so after the loop they hold the last serial's
                // values.
                foreach(var serialNumber in item.SerialNumbers ?? Array.Empty<string>()) //foreach match serial in item add or update item in inventory.
                {
                    expectedQuantity = quantity = 1;
                    SerializedItemInstance instance;
                    if(inventorySerialNumbers.TryGetValue(serialNumber, out instance))
                    {
                        if(inventorySerialNumbers[serialNumber].StockLocationId != assignment.LocationId)
                        {
                            expectedQuantity = quantity = 0;
                            instance.StockLocationId = assignment.LocationId;
                            _serializedItemInstanceRepository.Update(instance, instance.Id);
                        }
                        // Removing matched serials leaves in the dictionary only the instances
                        // that were not scanned in this count.
                        inventorySerialNumbers.Remove(serialNumber);
                    }
                    var inventoryEvent = CreateInventoryEvent(item, assignment, itemDeviceAssignment, vendorProxy, manufacturerProxy, customFields, expectedQuantity, quantity, 1, instance?.LotNumber, serialNumber);
                    UpdateServiceVendorFields(inventoryEvent, assignment.Item, serviceVendorProxy);
                    _eventService.Insert(inventoryEvent);
                }

                // Instances still recorded at this location but not scanned are treated as gone:
                // they are unplaced and reported with before 1 and current 0. Instances elsewhere
                // on the device are left alone.
                foreach(var instance in inventorySerialNumbers.Values.Where(instance => instance.StockLocationId == assignment.LocationId)) //Removed previous list same LocationId the other exist items are leave the inventory location.
                {
                    instance.StockLocationId = null;
                    _serializedItemInstanceRepository.Update(instance, instance.Id);
                    // Expected becomes 1 whenever the inventory expected stock. Otherwise it keeps
                    // its current value: 1 or 0 from the last scanned serial, or
                    // inventory.ExpectedQuantity when no serial was scanned.
                    expectedQuantity = inventory.ExpectedQuantity > 0 ? 1 : expectedQuantity;
                    var inventoryEvent = CreateInventoryEvent(item, assignment, itemDeviceAssignment, vendorProxy, manufacturerProxy, customFields, expectedQuantity, 1, 0, instance.LotNumber, instance.SerialNumber);
                    UpdateServiceVendorFields(inventoryEvent, assignment.Item, serviceVendorProxy);
                    _eventService.Insert(inventoryEvent);
                }

                // The count passed as the new maximum candidate comes from item.SerialNumber, or 0
                // when it is null. The return keeps serialized items out of the quantity path
                // below.
                UpdateItemLocationAssignment(assignment, item.SerialNumber?.Count() ?? 0, item.LastModified);
                return;
            }

            // Without a counted quantity, the count record stays stored but the assignment is not
            // updated and no event is emitted.
            if(item.RealQuantity == null) //no input update
            {
                return;
            }

            assignment.Quantity = item.RealQuantity.Value;
            // A count of zero or below clears the lot number, so empty stock carries no lot.
            assignment.LotNumber = item.RealQuantity.Value <= 0 ? null : item.LotNumber; //clear lot number when 0 inventory

            UpdateItemLocationAssignment(assignment, assignment.Quantity, item.LastModified);

            // Example with lot tracking: stored 5 of lot A, counted 3 of lot B. This block emits
            // before 5, current 0, lot A, and sets quantity to 0. The next block emits expected 0,
            // before 0, current 3, lot B. A count of 0 emits only this block's event.
            if((quantity > 0 && IsLotNumberChanged(initialLotNumber, item.LotNumber, assignment)) || item.RealQuantity.Value <= 0) //when full clear, or existent material with previous lot number is consumed.
            {
                var inventoryEvent = CreateInventoryEvent(item, assignment, itemDeviceAssignment, vendorProxy, manufacturerProxy, customFields, expectedQuantity, quantity, 0, initialLotNumber);
                UpdateServiceVendorFields(inventoryEvent, assignment.Item, serviceVendorProxy);
                _eventService.Insert(inventoryEvent);
                // Resetting quantity makes any following event start from zero, since the old
                // stock was already written off.
                quantity = 0;
            }


            // With an unchanged lot, only this event is emitted. For example, stored 5, counted 3
            // and expected 4 give expected 4, before 5 and current 3.
            if(item.RealQuantity.Value > 0) //insert new quantity,  for the added or reset previous one material
            {
                if(IsLotNumberChanged(initialLotNumber, item.LotNumber, assignment)) //reset previous one material
                {
                    expectedQuantity = 0;
                    quantity = 0;
                }
                var inventoryEvent = CreateInventoryEvent(item, assignment, itemDeviceAssignment, vendorProxy, manufacturerProxy, customFields, expectedQuantity, quantity, item.RealQuantity.Value, item.LotNumber);
                UpdateServiceVendorFields(inventoryEvent, assignment.Item, serviceVendorProxy);
                _eventService.Insert(inventoryEvent);
            }
        }

        /// <summary>
        /// Always false for items without lot tracking. Otherwise it is a plain string comparison,
        /// so null and an empty lot number count as different.
        /// </summary>
        private bool IsLotNumberChanged(string lotNumberBefore, string lotNumberNew, ItemLocationAssignment locationAssignment)
            => locationAssignment.Item.HasLotNumbersTracking && lotNumberBefore != lotNumberNew;

        /// <summary>
        /// Sums the quantities of the other assignments of the same item at the same location and
        /// adds maxQuantity. For example, others holding 4 and 6 with a count of 5 give 15; if the
        /// assignment's MaxQuantity is 12, it and both others become 15. The assignment is then
        /// saved with its inventory time and the Adjust reason.
        /// </summary>
        private ItemLocationAssignment UpdateItemLocationAssignment(ItemLocationAssignment assignment, int maxQuantity, DateTimeOffset? lastModified)
        {
            // The assignment itself is excluded by id, so its old stored quantity does not count
            // twice alongside the value passed in.
            var sameItemMaterialAssignments = _itemLocationAssignmentRepository.Get().Where(x => x.ItemId == assignment.ItemId && x.LocationId == assignment.LocationId && x.Id != assignment.Id).ToArray();

            var maxQuantityDefined = sameItemMaterialAssignments.Sum(x => x.Quantity); //calculate total quantity for same location
            var calculated = maxQuantity + maxQuantityDefined;

            // The maximum is only ever raised, never lowered. When the total does not exceed the
            // current maximum, the other assignments are not touched or saved.
            if(assignment.MaxQuantity < calculated)
            {
                assignment.MaxQuantity = calculated;
                foreach(var sameLocationSameItemAssignments in sameItemMaterialAssignments)
                {
                    sameLocationSameItemAssignments.MaxQuantity = calculated;
                    _itemLocationAssignmentRepository.Update(sameLocationSameItemAssignments, sameLocationSameItemAssignments.Id); //write back to database
                }
            }

            assignment.LastInventory = lastModified;
            // The assignment is written back even when MaxQuantity is unchanged, since Quantity,
            // LotNumber and LastInventory may have changed.
            assignment.ChangeReason = ChangeReason.Adjust;
            _itemLocationAssignmentRepository.Update(assignment, assignment.Id);
            return assignment;
        }

        /// <summary>
        /// Fills the service fields of an event only for items with service calibration; for other
        /// items the event is left untouched.
        /// </summary>
        private void UpdateServiceVendorFields(Events.Contracts.DailyUse.ServiceEvent serviceEvent, Item item, ReportingVendorProxy vendor)
        {
            if(!item.HasServiceCalibration)
            {
                return;
            }

            serviceEvent.ServiceVendorId = vendor?.Id;
            serviceEvent.ServiceVendorBusinessId = vendor?.VendorId;
            serviceEvent.ServiceVendorName = vendor?.Name;
            serviceEvent.ServiceCode = item.ServiceCalibration?.Code;
            // The price is converted to system currency using the service vendor's purchasing
            // currency ratios. It stays null when the vendor could not be resolved or the item has
            // no service price.
            serviceEvent.ServicePrice = vendor != null &&
                                        item.ServiceCalibration?.Price != null
                                            ? CurrencyConversion.ToSystem(vendor.PurchasingCurrency?.RatioFrom,
                                                vendor.PurchasingCurrency?.RatioTo, item.ServiceCalibration.Price.Value)
                                            : (decimal?)null;
        }

        /// <summary>
        /// Builds one inventory event from the stored assignment, the device assignment and the
        /// master data proxies. The three quantity arguments map to ExpectedQuantity,
        /// QuantityBeforeTransaction and Quantity. A null serialNumber leaves the event
        /// unserialized.
        /// </summary>
        private Events.Contracts.DailyUse.InventoryEvent CreateInventoryEvent(InventoryItemAssignment item,
                                                                                        ItemLocationAssignment assignment,
                                                                                        ItemDeviceAssignment itemDeviceAssignment,
                                                                                        ReportingVendorProxy vendorProxy,
                                                                                        ManufacturerProxy manufacturerProxy,
                                                                                        IReadOnlyDictionary<string, CustomFieldView> customFields,
                                                                                        int quantityExpected,
                                                                                        int quantityBeforeTransaction,
                                                                                        int quantityCurrent,
                                                                                        string lotNumber,
                                                                                        string serialNumber = null)
        {
            // Settings and translations are read on every call, so each event emitted by Add costs
            // these repository queries again.
            var globalsettings = _generalSettingsService.GetGeneralSettingGroup().GeneralSettings;
            // Include loads each translation's entry in the same query, which GetTranslationUnits
            // then reads.
            var translations = _itemTranslationRepository.Get()
                                                .Where(x => x.ItemId == assignment.ItemId)
                                                .Include(x => x.TranslationEntry)
                                                .ToArray();

            // User name, full name and role come from the principal on the current thread, so the
            // event records whoever is running the count.
            var inventoryEvent = new Events.Contracts.DailyUse.InventoryEvent
            {
                Username = Thread.CurrentPrincipal.GetUserName(),
                UserFullName = Thread.CurrentPrincipal.GetUserFullName(),
                UserGroupName = Thread.CurrentPrincipal.GetRole(),

                Id = Guid.NewGuid().ToString(),
                Type = EventType.Inventory,
                CustomerId = item.CustomerId.Value,

                StockId = itemDeviceAssignment.Device.StockId,
                StockName = itemDeviceAssignment.Device.Stock.Name,

                DeviceId = itemDeviceAssignment.DeviceId,
                DeviceName = itemDeviceAssignment.Device.Name,

                ManufacturerId = assignment.Item.ManufacturerItem?.ManufacturerId,
                ManufacturerBusinessId = manufacturerProxy?.ManufacturerId,
                ManufacturerName = manufacturerProxy?.Name,

                ManufacturerItemId = assignment.Item.ManufacturerItem?.OrderCode,

                VendorId = assignment.Item.VendorItem?.VendorId,
                VendorBusinessId = vendorProxy?.VendorId,
                VendorName = vendorProxy?.Name,

                ItemId = assignment.ItemId,
                ItemExternalId = assignment.Item.ExternalId,
                ItemName = assignment.Item.Name,
                ItemType = (int)assignment.Item.Type,
                ItemTypeText = assignment.Item.Type.ToString(),
                ItemOwnClassification = assignment.Item.Classification.ToString(),
                ItemTranslations = translations.GetTranslationUnits(),

                OrderCode = assignment.Item.VendorItem?.OrderCode,
                SerialNumber = serialNumber,

                CategoryId = assignment.Item.CategoryId,
                CategoryName = assignment.Item.Category?.Name,
                CategoryPath = assignment.Item.Category?.CreateCategoryPath(),
                ExtraFields = assignment.Item.CustomFieldValues.ToDictionary(customFields, false),
                GLAccount = assignment.Item.GLAccount,
                LeadTimeInDays = assignment.Item.VendorItem?.LeadTime.CalculateNumberOfDays(),
                ServiceLeadTimeInDays = assignment.Item.ServiceCalibration?.LeadTime.CalculateNumberOfDays(),
                MinQuantityForService = assignment.Item.ServiceCalibration?.MinQuantityForService,

                Quantity = quantityCurrent,
                QuantityBeforeTransaction = quantityBeforeTransaction,
                ExpectedQuantity = quantityExpected,
                Reason = item.Reason,

                StandardCost = assignment.Item.StandardCost,
                UnitOfMeasure = assignment.Item.Units?.DispenseUnit?.ToString(),

                PurchasePackageQuantity = assignment.Item.VendorItem?.PurchasePackageQuantity,
                PurchasePricePerPiece2 = assignment.Item.VendorItem?.PricePerPiece,
                PurchaseGrossPricePerPiece2 = assignment.Item.VendorItem?.GrossPricePerPiece,
                PurchaseUnitOfMeasure2 = assignment.Item.Units?.PurchaseUnit?.ToString(),
                PurchaseCurrency2 = vendorProxy?.PurchasingCurrency?.Name ?? globalsettings.Currency,
                PurchaseCurrencyPosition2 = vendorProxy?.PurchasingCurrency?.Position?.ToString() ?? globalsettings.CurrencyPosition,

                IsConsignment = itemDeviceAssignment.IsConsignment,
                IsAssembly = assignment.Item.IsAssembly,
                IsSerialized = assignment.Item.IsSerialized,
                LotNumber = lotNumber,

                Severity = EventSeverity.Append,
                StockLocationId = assignment.LocationId,
                StockLocationName = assignment.Location?.DisplayName,
                StockLocationRule = assignment.Rule.GetName(),

                TimeStamp = DateTimeOffset.UtcNow
            };

            return inventoryEvent
                .FillLegacyCustomFields(assignment.Item.CustomFieldValues,
                    customFields); //(Legacy support) changes deprecated CustomFields Legacy properties to CustomFields on the view.
        }
    }
}

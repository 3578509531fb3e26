/*
 * Finds storage locations with room for an item action's quantity and returns them in one of two
 * shapes. GetItemAvailableLocations builds ItemAvailableQuantity rows across all devices, filtered
 * by the list type's location rule. GetItemLocations builds detailed ItemLocationForItemActionView
 * rows for one device. Both fetch location assignments and bar codes from a new InventoryService,
 * compute each location's free capacity (rounded down to whole packages on coil devices), and keep
 * locations in the returned order until the requested quantity is used up. GetItemLocations then
 * passes its list to AggregateOpenStorageDeviceLocations, which folds the quantities and serial
 * numbers of open-storage and coil rows into the first such row.
 */
using SFI.UniVendLib.UniVendLib.SharedCode.Domain.Services.DataAccessLayer;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Query;
using Eldatix.TorvaNia.Stock.StockManagement;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Resources;
using TorvaNia.AdminPortal.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionLocationService : IItemActionLocationService
    {
        /// <summary>
        /// Returns one row per matching assignment until the requested quantity is covered. Each
        /// row carries the requested Quantity, the location's free capacity as AvailableQuantity,
        /// and AssignmentsCount, which is the number of assignments fetched before any filtering.
        /// </summary>
        public ItemAvailableQuantity[] GetItemAvailableLocations(ItemActionType listType, ItemRestockQuantity itemAction, string accessControlUserId, string locale)
        {
            // Running remainder of the requested quantity. The Where below subtracts from it while
            // ToArray enumerates the query, so its value only means something during that
            // enumeration.
            var quantity = itemAction.Quantity;
            // Custom field keys handed to ToSFIViews along with the item's CustomField1,
            // CustomField2 and CustomField3 values.
            var legacyCustomFields = new[] { CommonMessageConstant.Capacity.SerializedDataAssambleIdxPropKey, OtherCommonMessages.LengthInMmCustomFieldName, CommonMessageConstant.Capacity.TurnSubItemPropKey, OtherCommonMessages.CoilDiameterCustomFieldName };

            // Assignments for the list type are fetched together with Service, PurchaseList and
            // RecoveryList ones, and the where clause below narrows them again by rule. ToArray
            // lets the array be both queried and counted for AssignmentsCount.
            var locationAssignments = new InventoryService().GetItemAvailableLocations(itemAction.Id, accessControlUserId, new List<ItemActionType> { listType, ItemActionType.Service, ItemActionType.PurchaseList, ItemActionType.RecoveryList }).ToArray();
            // Bar codes looked up by item id, used only when the item has no vendor bar code.
            var itemBarCodes = new InventoryService().GetItemBarCodes(new[] { itemAction.ItemId });

            var serviceRule = LocationAssignmentRule.Service;
            // This is Recovery only for MoveList and ExpectedReturnList, whose branch below
            // compares against serviceRule instead. For every other list type it is null, so the
            // RecoveryList branch matches only assignments whose Rule is null.
            var rule = listType.IsAnyOf(ItemActionType.MoveList, ItemActionType.ExpectedReturnList) ? (LocationAssignmentRule?)LocationAssignmentRule.Recovery : null;
            var purchaseRule = LocationAssignmentRule.Purchase;

            // Free capacity is MaxQuantity minus held stock, with a missing MaxQuantity read as
            // int.MaxValue on non-coil devices. On coils it is floored to whole packages:
            // MaxQuantity 25, held 3 and package 10 give 22 / 10 * 10 = 20, and a missing
            // MaxQuantity gives null. The later Where keeps a location while the remainder before
            // subtracting its capacity is positive, treating null as int.MaxValue. Requesting 30
            // against capacities 20, 15 and 10 keeps the first two (leaving 10, then -5) and drops
            // the third.
            return (from assignment in locationAssignments
                    let storageDeviceType = assignment.Location.StorageDevice.Type
                    let packageQuantity = assignment.Item.PackageQuantity.GetValueOrDefault(1)
                    let itemLocationQuantity = assignment.Quantity
                    where (listType == ItemActionType.MoveList || listType == ItemActionType.ExpectedReturnList) && assignment.Rule == serviceRule
                        || listType == ItemActionType.RecoveryList && assignment.Rule == rule || listType == ItemActionType.PurchaseList && assignment.Rule == purchaseRule
                    let translation = assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                    select new
                    {
                        // Description comes from the locale's translation, falls back to the one
                        // tagged Default, and is null when neither exists.
                        listId = itemAction.ItemActionListId,
                        listType,
                        itemId = assignment.ItemId,
                        item = assignment.Item,
                        vendor = assignment.Item.VendorItem,
                        manufacturerItem = assignment.Item.ManufacturerItem,
                        locationId = assignment.LocationId,
                        description = translation?.TranslationEntry.Translation,
                        rule = assignment.Rule,
                        serialNumbers = itemAction.SerialNumbers,
                        quantity = storageDeviceType != DeviceType.Coil
                            ? assignment.MaxQuantity.GetValueOrDefault(int.MaxValue) - itemLocationQuantity //coil devices only take whole packages
                            : (assignment.MaxQuantity - itemLocationQuantity) / packageQuantity * packageQuantity

                    })
                .Where(view => (quantity -= view.quantity.GetValueOrDefault(int.MaxValue)) + view.quantity.GetValueOrDefault(int.MaxValue) > 0) // some items may be available in more than one location, we need to take out the quantity corresponding to previous locations
                .Select(view => new ItemAvailableQuantity()
                {
                    Id = view.itemId,
                    ItemExternalId = view.item.ExternalId,
                    ItemName = view.item.Name,
                    Description = view.description,
                    OwnCategory = view.item.Category?.Name,
                    ItemType = view.item.Type,
                    CustomFieldValues = view.item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.item.CustomField1, view.item.CustomField2, view.item.CustomField3),
                    PackageQuantity = view.item.PackageQuantity.GetValueOrDefault(1),
                    Vendor = view.vendor?.VendorName,
                    Manufacturer = view.manufacturerItem?.ManufacturerName,
                    OrderCode = view.vendor?.OrderCode,
                    ServiceCode = view.item.HasServiceCalibration ? view.item.ServiceCalibration.Code : null,
                    BarCode = view.vendor?.BarCode ?? itemBarCodes[view.itemId].FirstOrDefault(),
                    IsSerialized = view.item.IsSerialized,
                    IsAssembly = view.item.IsAssembly,
                    Rule = view.rule,
                    SerialNumbers = view.serialNumbers,
                    Quantity = itemAction.Quantity,
                    AvailableQuantity = view.quantity.GetValueOrDefault(),
                    UnitOfMeasure = view.item.Units?.DispenseUnit,
                    LocationId = view.locationId,
                    HasLotNumbersTracking = view.item.HasLotNumbersTracking,
                    HasSpecialHandling = view.item.HasSpecialHandling,
                    LotNumber = itemAction.LotNumber,
                    AssignmentsCount = locationAssignments.Length
                }).ToArray();
        }

        /// <summary>
        /// Works like GetItemAvailableLocations but is limited to one device and to the action's
        /// own item. It adds lot number checks and gives each row position, size and storage device
        /// details. Each row's Quantity comes from CalculateQuantity, using the remainder left
        /// after that row's capacity was subtracted.
        /// </summary>
        public ItemLocationForItemActionView[] GetItemLocations(string deviceId, ItemActionType listType, ItemRestockQuantity itemAction, string locale)
        {
            // Decremented by the Where below. Because Where and Select stream one element at a
            // time, each Select call sees the remainder after its own row's free capacity was
            // subtracted, which may be negative.
            var quantity = itemAction.Quantity;
            // Same legacy custom field keys as in GetItemAvailableLocations.
            var legacyCustomFields = new[] { CommonMessageConstant.Capacity.SerializedDataAssambleIdxPropKey, OtherCommonMessages.LengthInMmCustomFieldName, CommonMessageConstant.Capacity.TurnSubItemPropKey, OtherCommonMessages.CoilDiameterCustomFieldName };

            // No user id is passed, and MoveList assignments are fetched alongside the list type.
            // All of them, for every item and rule, feed locationQuantity below.
            var availableLocations = new InventoryService().GetItemAvailableLocations(itemAction.Id, null, new List<ItemActionType> { listType, ItemActionType.MoveList });
            var itemBarCodes = new InventoryService().GetItemBarCodes(new[] { itemAction.ItemId });

            // OrderList maps to Service, RecoveryList to Recovery, and any other list type to
            // null, which the where clause then matches only against assignments with no rule.
            var rule = listType == ItemActionType.OrderList ? (LocationAssignmentRule?)LocationAssignmentRule.Service : listType == ItemActionType.RecoveryList ? (LocationAssignmentRule?)LocationAssignmentRule.Recovery : null;

            // Stock held per location is summed over every fetched assignment, so free capacity
            // accounts for other items and rules sharing the location. Every LocationId looked up
            // later comes from the same list, so the indexer always finds its key.
            var locationQuantity = availableLocations
                .GroupBy(a => a.LocationId)
                .ToDictionary(g => g.Key, g => g.Sum(a => a.Quantity));

            // Taken location views are loaded once and handed to
            // LotNumberFilterHelper.IsLocationValid for each assignment.
            var takenLocationViews = new LocationService().GetTakenLocationViews();

            // Free capacity is computed as in GetItemAvailableLocations, but from the
            // location-wide total and without an int.MaxValue default. A missing MaxQuantity
            // therefore leaves it null until the Where reads it as int.MaxValue.
            var locationAssignments = (from assignment in availableLocations
                    where assignment.Location.StorageDevice.DeviceId == deviceId
                    let storageDeviceType = assignment.Location.StorageDevice.Type
                    let packageQuantity = assignment.Item.PackageQuantity.GetValueOrDefault(1)
                    let itemLocationQuantity = locationQuantity[assignment.LocationId]
                    where assignment.ItemId == itemAction.ItemId
                    where LotNumberFilterHelper.IsLocationValid(itemAction.LotNumber, assignment, storageDeviceType, takenLocationViews)
                    where assignment.Rule == rule
                    let translation = assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                        ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                    select new
                    {
                        // quantity is the stock currently held by this assignment and becomes
                        // AvailableQuantity. freeCapacity is floored to whole
                        // packages on coils, and drives the Where and CalculateQuantity. Coils are
                        // also flagged as open storage.
                        listId = itemAction.ItemActionListId,
                        itemId = assignment.ItemId,
                        item = assignment.Item,
                        vendor = assignment.Item.VendorItem,
                        manufacturerItem = assignment.Item.ManufacturerItem,
                        description = translation?.TranslationEntry.Translation,
                        locationId = assignment.LocationId,
                        locationName = assignment.Location.DisplayName,
                        locationPosition = new Dimension
                        {
                            Z = assignment.Location.Z,
                            X = assignment.Location.X,
                            Y = assignment.Location.Y
                        },
                        locationDimension = new Dimension
                        {
                            X = assignment.Location.Dimension?.X,
                            Y = assignment.Location.Dimension?.Y,
                            Z = assignment.Location.Dimension?.Z
                        },
                        quantity = assignment.Quantity,
                        rule = assignment.Rule,
                        serialNumbers = itemAction.SerialNumbers,
                        freeCapacity = storageDeviceType != DeviceType.Coil
                            ? assignment.MaxQuantity - itemLocationQuantity //coil devices only take whole packages
                            : (assignment.MaxQuantity - itemLocationQuantity) / packageQuantity * packageQuantity,
                        storageModuleName = assignment.Location.StorageModule?.Name,
                        storageDeviceId = assignment.Location.StorageDevice.Id,
                        storageDeviceName = assignment.Location.StorageDevice.Name,
                        isOpenStorageDevice = (storageDeviceType == DeviceType.OpenStorageDevice) || (storageDeviceType == DeviceType.Coil),
                        isCoilStorageDevice = (storageDeviceType == DeviceType.Coil),
                        storageDeviceManufacturer = assignment.Location.StorageDevice.Manufacturer,
                        isControlledStorageModule = assignment.Location.StorageModule?.IsControlled == true,
                        storageModuleOrder = assignment.Location.StorageModule?.Order ?? 1,
                        assignment.Location.StorageDevice.Capabilities,
                        packageQuantity
                    })
                .Where(view => (quantity -= view.freeCapacity.GetValueOrDefault(int.MaxValue)) + view.freeCapacity.GetValueOrDefault(int.MaxValue) > 0) // some items may be available in more than one location, we need to take out the quantity corresponding to previous locations
                .Select(view => new ItemLocationForItemActionView
                {
                    ItemActionListId = view.listId,
                    ItemId = view.itemId,
                    ItemExternalId = view.item.ExternalId,
                    ItemName = view.item.Name,
                    Description = view.description,
                    OwnCategory = view.item.Category?.Name,
                    ItemType = view.item.Type,
                    CustomFieldValues = view.item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.item.CustomField1, view.item.CustomField2, view.item.CustomField3),
                    PackageQuantity = view.item.PackageQuantity.GetValueOrDefault(1),
                    Vendor = view.vendor?.VendorName,
                    Manufacturer = view.manufacturerItem?.ManufacturerName,
                    OrderCode = view.vendor?.OrderCode,
                    ServiceCode = view.item.HasServiceCalibration ? view.item.ServiceCalibration.Code : null,
                    BarCode = view.vendor?.BarCode ?? itemBarCodes[view.itemId].FirstOrDefault(),
                    LocationId = view.locationId,
                    LocationName = view.locationName,
                    LocationPosition = view.locationPosition,
                    LocationDimension = view.locationDimension,
                    LocationRule = view.rule,
                    IsSerialized = view.item.IsSerialized,
                    IsAssembly = view.item.IsAssembly,
                    SerialNumbers = view.serialNumbers,
                    StorageModuleName = view.storageModuleName,
                    StorageDeviceId = view.storageDeviceId,
                    StorageDeviceName = view.storageDeviceName,
                    IsOpenStorageDevice = view.isOpenStorageDevice,
                    IsCoilStorageDevice = view.isCoilStorageDevice,
                    IsControlledStorageModule = view.isControlledStorageModule,
                    StorageDeviceManufacturer = view.storageDeviceManufacturer,
                    StorageModuleOrder = view.storageModuleOrder,
                    Capabilities = (long)view.Capabilities,
                    Quantity = CalculateQuantity(quantity, view.freeCapacity, view.packageQuantity, view.isCoilStorageDevice),
                    AvailableQuantity = view.quantity,
                    UnitOfMeasure = view.item.Units?.DispenseUnit,
                    HasLotNumbersTracking = view.item.HasLotNumbersTracking,
                    LotNumber = itemAction.LotNumber,

                })
                .ToList();

            // Runs on the materialised list so the first open-storage row can be changed in place
            // and take in the later ones before the array is returned.
            AggregateOpenStorageDeviceLocations(locationAssignments);
            return locationAssignments.ToArray();
        }

        /// <summary>
        /// Open-storage and coil rows are merged into the first such row found, whose LocationId
        /// moves to Id and whose location-specific fields are cleared. Later such rows add their
        /// Quantity and serial numbers to it but stay in the list unchanged. Rows on other device
        /// types are not touched.
        /// </summary>
        private void AggregateOpenStorageDeviceLocations(List<ItemLocationForItemActionView> locationAssignments)
        {
            ItemLocationForItemActionView openStorageView = null;
            for (int i = 0; i < locationAssignments.Count; i++)
            {
                ItemLocationForItemActionView x = locationAssignments[i];
                // The first open-storage row becomes the aggregate; clearing its location fields
                // means it no longer points at a single location.
                if (openStorageView is null && x.IsOpenStorageDevice)
                {
                    x.Id = x.LocationId;
                    x.LocationId = null;
                    x.LocationName = null;
                    x.LocationDimension = null;
                    x.LocationPosition = null;
                    x.StockLocationId = null;
                    openStorageView = x;
                    continue;
                }

                // openStorageView is set by now, because the branch above catches the first
                // open-storage row before any other reaches here.
                if (x.IsOpenStorageDevice)
                {
                    openStorageView.Quantity += x.Quantity;
                    // Union drops duplicate serial numbers and treats a null list as empty; for
                    // example, {A, B} and {B, C} give {A, B, C}.
                    string[] serialNumbers = (openStorageView.SerialNumbers ?? Array.Empty<string>()).Union(x.SerialNumbers ?? Array.Empty<string>()).ToArray();
                    // Only a non-empty union is assigned, so an aggregate whose rows have no
                    // serials keeps its existing value.
                    if (serialNumbers.Any())
                    {
                        openStorageView.SerialNumbers = serialNumbers;
                    }
                }
            };
        }
    }
}

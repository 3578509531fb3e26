/*
 * Builds the list of storage locations from which one pick action's item can be taken on a device,
 * with the quantity each location may give. GetItemLocationsForService reads item barcodes, the
 * user's locale, serialized instance counts and the action, then filters the device's location
 * assignments and joins them to the serialized counts. CreateQuantityFromItem supplies the item
 * fields and CreateLocationView merges them with the location fields into one view per row.
 * GetRestockSortType separately reads a per-device sort setting.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using Contracts.DailyUse.Services;
    using Contracts.DailyUse.Views;
    using Contracts.Views;
    using Infrastructure.Contracts.Repositories;
    using Infrastructure.Contracts.Repositories.DailyUse;
    using Lookups;
    using Security;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Extensions;
    using Eldatix.TorvaNia.Stock.Services.Extensions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public partial class ItemActionLocationService : IItemActionLocationService
    {
        #region private methods

        /// <summary>
        /// The barcode lookup, serialized counts and action view are fetched when the method is
        /// called, but the filtering, joining and view building are deferred. They run each time
        /// the returned sequence is enumerated.
        /// </summary>
        private IEnumerable<ItemLocationForItemActionView> GetItemLocationsForService(string deviceId, string[] legacyCustomFields ,ItemActionForPickView itemActionView)
        {
            // The lookup is built in memory once for all items. An item id with no barcode gives
            // an empty group, so CreateQuantityFromItem then falls back to null.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == CodeType.Barcode && x.EntityType == nameof(Item))
                .ToLookup(x => x.EntityId, x => x.Code);

            // Used by CreateQuantityFromItem to choose the description translation.
            var locale = Thread.CurrentPrincipal.GetLocale();
            var serializedInstancesCounts = _dailyUseSerializedItemInstanceService.GetSerializedInstancesCounts(deviceId);
            var itemAction = _itemActionService.GetView(itemActionView.Id);
            // Passed to GetQuantityLeftForIssue as the requested amount, together with the full
            // action view.
            var quantity = itemActionView.AvailableQuantity;

            // Keeps only assignments for this item with a positive quantity on devices that are
            // not mobile. GroupJoin, SelectMany and DefaultIfEmpty form a left outer join on item
            // id and location id. An assignment with no serialized count still yields one row,
            // with a null instance, and one with several matching counts yields one row per count.
            // Rows pass only if the rule is Unrestricted or the item is serialized with a locked
            // quantity above zero. The left quantity is based on the serialized count when one
            // matched, otherwise on the assignment quantity.
            var assignments = _dailyUseItemLocationAssignmentService.GetEntitiesIncludedViews(deviceId)
                .AsEnumerable()
                .Where(assignment => assignment.ItemId == itemActionView.ItemId)
                .Where(assignment => assignment.Quantity > 0)
                .Where(assignment => assignment.Location.StorageDevice.DeviceType != Lookups.DeviceType.Mobile)
                .Select(assignment => new { assignment, ItemTranslation = CreateQuantityFromItem(assignment.Item, itemBarCodes, locale, legacyCustomFields) })
                .GroupJoin(serializedInstancesCounts,
                    a => new { itemId = a.assignment.ItemId, locationId = a.assignment.LocationId },
                    serializedInstance => new { itemId = serializedInstance.ItemId, locationId = serializedInstance.LocationId },
                    (a, joinedInstances) => new { a, joinedInstances })
                .SelectMany(a => a.joinedInstances.DefaultIfEmpty(), (a, serializedInstance) => new { a, serializedInstance })
                .Where(a => a.a.a.assignment.Rule == LocationAssignmentRule.Unrestricted || (a.a.a.assignment.Item.IsSerialized && a.a.a.assignment.QuantityLocked > 0))
                .Select(a => new
                {
                    assignment = a.a.a.assignment,
                    ItemTranslation = a.a.a.ItemTranslation,
                    a.serializedInstance,
                    quantityLeftForIssue = a.a.a.assignment.Item.GetQuantityLeftForIssue(a.serializedInstance != null ? (decimal)a.serializedInstance.Count : a.a.a.assignment.Quantity, quantity, itemAction)
                });

            // Every quantity is capped at quantityLeftForIssue. The quantity to issue uses the
            // locked quantity when it is above zero, otherwise the full quantity; with locked 0,
            // quantity 5 and 3 left, it is 3.
            return assignments
                .Select(a =>
                {
                    var view = CreateLocationView(a.ItemTranslation, a.assignment, itemActionView);
                    // With action "A1", item "I7" and location "L3", the id is
                    // "A1-item-I7-location-L3".
                    view.Id = $"{itemActionView.Id}-item-{a.ItemTranslation.Id}-location-{a.assignment.LocationId}";
                    // Serial numbers are filled only when the item is serialized and a count row
                    // matched; otherwise they are null.
                    view.SerialNumbers = a.assignment.Item.IsSerialized && a.serializedInstance != null ? a.serializedInstance.SerialNumbers : null;
                    // This is the smaller of the assignment quantity and the quantity left. With
                    // quantity 8 and 5 left, it is 5.
                    view.AvailableQuantity = a.assignment.Quantity > a.quantityLeftForIssue ? a.quantityLeftForIssue : a.assignment.Quantity;
                    // With locked 2, quantity 8 and 5 left, the locked 2 is under the cap, so the
                    // result is 2.
                    view.Quantity = (a.assignment.QuantityLocked > 0 ? a.assignment.QuantityLocked : a.assignment.Quantity) > a.quantityLeftForIssue ? a.quantityLeftForIssue : a.assignment.QuantityLocked > 0 ? a.assignment.QuantityLocked : a.assignment.Quantity;
                    return view;
                });
        }

        /// <summary>
        /// The item part of a location line comes from the item's quantity view, the location part
        /// from the assignment, and the list and action ids from the action.
        /// </summary>
        private static ItemLocationForItemActionView CreateLocationView(ItemAvailableQuantity item, ItemLocationAssignmentView assignment, ItemActionForPickView itemActionView)
        {
            // StorageDevice is dereferenced without a check, while StorageModule and Dimension may
            // be null. When they are null, the dimension components are null, the module name is
            // null, the module is not controlled, and the module order falls back to 1.
            var location = assignment.Location;
            return new ItemLocationForItemActionView
            {
                ItemActionListId = itemActionView.ItemActionListId,
                ItemActionId = itemActionView.Id,
                ItemId = assignment.ItemId,
                ItemExternalId = item.ItemExternalId,
                ItemName = item.ItemName,
                Description = item.Description,
                OwnCategory = item.OwnCategory,
                ItemType = item.ItemType,
                CustomFieldValues = item.CustomFieldValues,
                PackageQuantity = item.PackageQuantity,
                Vendor = item.Vendor,
                Manufacturer = item.Manufacturer,
                OrderCode = item.OrderCode,
                ServiceCode = item.ServiceCode,
                BarCode = item.BarCode,
                IsSerialized = item.IsSerialized,
                IsAssembly = item.IsAssembly,
                UnitOfMeasure = item.UnitOfMeasure,
                HasLotNumbersTracking = item.HasLotNumbersTracking,
                LotNumber = assignment.LotNumber,
                LocationId = assignment.LocationId,
                LocationName = location.DisplayName,
                LocationPosition = new Dimension { X = location.X, Y = location.Y, Z = location.Z },
                LocationDimension = new Dimension { X = location.Dimension?.X, Y = location.Dimension?.Y, Z = location.Dimension?.Z },
                LocationRule = assignment.Rule,
                StorageModuleName = location.StorageModule?.Name,
                StorageDeviceId = location.StorageDevice.Id,
                StorageDeviceName = location.StorageDevice.Name,
                IsOpenStorageDevice = location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice,
                IsCoilStorageDevice = location.StorageDevice.DeviceType == DeviceType.Coil,
                IsControlledStorageModule = location.StorageModule?.IsControlled == true,
                StorageDeviceManufacturer = location.StorageDevice.Manufacturer,
                StorageModuleOrder = location.StorageModule?.Order ?? 1,
                Capabilities = (long)location.StorageDevice.Capabilities
            };
        }

        /// <summary>
        /// The description is the translation for the locale, then the one whose culture code is
        /// "Default", and null if neither exists. The barcode is the vendor item's barcode, and
        /// otherwise the first code in the lookup for the item id. The package quantity falls back
        /// to 1 when it is null. The service code is set only when the item has service
        /// calibration.
        /// </summary>
        public static ItemAvailableQuantity CreateQuantityFromItem(Item item, ILookup<string, string> itemBarCodes, string locale, string[] legacyCustomFields)
        {
            return new ItemAvailableQuantity
            {
                Id = item.Id,
                ItemExternalId = item?.ExternalId,
                ItemName = item.Name,
                Description = (item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ?? item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default"))?.TranslationEntry.Translation,
                OwnCategory = item.Category?.Name,
                ItemType = item.Type,
                CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1, item.CustomField2, item.CustomField3),
                PackageQuantity = item?.PackageQuantity ?? 1,
                Vendor = item.VendorItem?.VendorName,
                Manufacturer = item.ManufacturerItem?.ManufacturerName,
                OrderCode = item.VendorItem?.OrderCode,
                ServiceCode = item.HasServiceCalibration ? item.ServiceCalibration.Code : null,
                BarCode = item.VendorItem?.BarCode ?? itemBarCodes[item.Id].FirstOrDefault(),
                IsSerialized = item.IsSerialized,
                IsAssembly = item.IsAssembly,
                UnitOfMeasure = item.Units?.DispenseUnit,
                HasLotNumbersTracking = item.HasLotNumbersTracking,
                HasSpecialHandling = item.HasSpecialHandling
            };
        }

        #endregion

        /// <summary>
        /// SingleOrDefault returns the enum's default value when no device has this id, and throws
        /// if more than one does.
        /// </summary>
        private ManipulationSortType GetRestockSortType(string deviceId)
        {
            return _deviceRepository.Get().Where(x => x.Id == deviceId).Select(x => x.DeviceSettings.RestockSortType).SingleOrDefault();
        }
    }
}

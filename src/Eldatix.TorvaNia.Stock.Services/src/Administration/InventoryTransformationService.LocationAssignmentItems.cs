/*
 * Builds client inventory rows by joining location assignments with item, custom field, service
 * code, location, translation and serial number data. The assignments are read once, and their
 * item and location ids drive one bulk query per related set. Each query result is held in memory
 * as a dictionary or lookup, and the combined rows are built lazily over the assignment array.
 * Items missing from the item or location dictionaries make enumeration throw, while lookups yield
 * empty groups for absent keys.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services.Extensions;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.Lookups;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading;

    public sealed partial class InventoryTransformationService : IInventoryTransformationService
    {
        /// <summary>
        /// Returns an in-memory sequence wrapped as IQueryable, so the final projection runs only
        /// when the caller enumerates it, after all related data has been loaded.
        /// </summary>
        public IQueryable<ClientInventoryItem> Transform(IQueryable<ItemLocationAssignment> assignments, IQueryable<SerializedItemInstance> serializedItems)
        {
            // Drives the choice of item description: entries for this culture are preferred over
            // the "Default" culture.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Materialized once so that the id sets and the final projection use the same
            // assignment rows without re-running the source query.
            var assignmentsArr = assignments.ToArray();

            // Sets remove duplicate ids, so an item or location shared by several assignments is
            // fetched once.
            var itemIds = new HashSet<string>(assignmentsArr.Select(x => x.ItemId));
            var locationIds = new HashSet<string>(assignmentsArr.Select(x => x.LocationId));

            // Keyed by item id; the final projection indexes this dictionary directly, so an
            // assignment whose item is not returned here throws KeyNotFoundException when
            // enumerated.
            var itemsLookup = this._itemRepository.Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.Id), x => new
                {
                    x.Id,
                    x.ExternalId,
                    x.Name,
                    x.Type,
                    x.CategoryId,
                    x.PackageQuantity,
                    VendorId = x.VendorItem.VendorId,
                    OrderCode = x.VendorItem.OrderCode,
                    BarCode = x.VendorItem.BarCode,
                    ManufacturerId = x.ManufacturerItem.ManufacturerId,
                    x.HasServiceCalibration,
                    x.IsSerialized,
                    x.StandardCost,
                    DispenseUnit = x.Units.DispenseUnit,
                    x.HasLotNumbersTracking
                }, x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Grouped per item; an item with no custom field values gets an empty group, which
            // becomes an empty list in the output.
            var itemCustomFields = this._itemCustomFieldValueRepository.Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
                {
                    x.ItemId,
                    x.CustomFieldId,
                    x.Value
                }, x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });

            // Only items flagged for service calibration are queried for service codes. Other
            // items find no group, and FirstOrDefault on the empty group gives a null ServiceCode.
            var itemIdsWithService = new HashSet<string>(itemsLookup.Values.Where(x => x.HasServiceCalibration).Select(x => x.Id));
            var servicedItems = this._serviceCalibrationRepository.Get().AsNoTracking()
                .Filter(itemIdsWithService, x => itemIdsWithService.Contains(x.Item.Id), x => new
                {
                    x.Item.Id,
                    ServiceCode = x.Code,
                }, x => itemIdsWithService.Contains(x.Id)).ToLookup(x => x.Id, x => x.ServiceCode);

            // Fetches the names needed to build the composite location label and the stock, device
            // and storage device columns.
            var locationsLookup = this._stockLocationRepository.Get().AsNoTracking()
                .Filter(locationIds, x => locationIds.Contains(x.Id), x => new
                {
                    x.Id,
                    x.Name,
                    StorageDeviceName = x.StorageDevice.Name,
                    StorageModuleName = x.StorageModule.Name,
                    DeviceName = x.StorageDevice.Device.Name,
                    StockName = x.StorageDevice.Device.Stock.Name,
                }, x => locationIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Keeps only translations for the current locale or "Default", keyed by item and
            // culture, so each description lookup is a single key match.
            var translations = this._itemTranslationRepository.Get().AsNoTracking()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
                {
                    x.ItemId,
                    CultureCode = x.TranslationEntry.CultureCode,
                    Translation = x.TranslationEntry.Translation,
                }, x => itemIds.Contains(x.ItemId))
                .ToLookup(x => new { x.ItemId, x.CultureCode }, x => x.Translation);

            // Avoid loading serialized items
            var serialNumbersLookup = serializedItems.Select(x => new { x.ItemId, x.SerialNumber, x.StockLocationId }).ToLookup(x => x.ItemId, x => new { x.SerialNumber, x.StockLocationId });

            // Each Select wraps the previous anonymous object as a and adds one value, so the
            // number of .a hops selects the stage. For example, in the final Select, seven hops
            // reach the first stage holding assignment and item. ExpectedQuantity is the
            // assignment Quantity for non-serialized items. Otherwise it counts this item's
            // serialized instances located at this location: with three instances, two of them
            // here, it is 2. StockLocation joins storage device, optional module and location name
            // with dashes, such as "Cab1-ModA-L3", or "Cab1-L3" when the module name is null. The
            // row counts as modified unless its change reason is AssignmentCreated.
            return assignmentsArr.Select(assignment => new { assignment, item = itemsLookup[assignment.ItemId] })
                .Select(a => new { a, customFieldValues = itemCustomFields[a.item.Id] })
                .Select(a => new { a, serviceCode = servicedItems[a.a.item.Id]?.FirstOrDefault() })
                .Select(a => new { a, location = locationsLookup[a.a.a.assignment.LocationId] })
                .Select(a => new { a, isSerialized = a.a.a.a.item.IsSerialized })
                .Select(a => new { a, serializedInstances = serialNumbersLookup[a.a.a.a.a.assignment.ItemId] })
                // Calculate expected quantity (If item is not serialized, it is quantity from assignment, otherwise number of serialized items stored in location)
                .Select(a => new { a, expectedQuantity = !a.a.isSerialized ? a.a.a.a.a.a.assignment.Quantity : a.serializedInstances?.Count(x => x.StockLocationId == a.a.a.location.Id) ?? 0 })
                .Select(a => new ClientInventoryItem
                {
                    Id = a.a.a.a.a.a.a.assignment.Id,
                    Version = a.a.a.a.a.a.a.assignment.Version,
                    ExpectedQuantity = a.expectedQuantity,

                    UnitOfMeasure = a.a.a.a.a.a.a.item.DispenseUnit,
                    ItemId = a.a.a.a.a.a.a.assignment.ItemId,
                    ItemExternalId = a.a.a.a.a.a.a.item.ExternalId,
                    ItemName = a.a.a.a.a.a.a.item.Name,
                    ItemType = a.a.a.a.a.a.a.item.Type,
                    ItemDescription = translations[new { a.a.a.a.a.a.a.assignment.ItemId, CultureCode = locale }].FirstOrDefault() ?? translations[new { a.a.a.a.a.a.a.assignment.ItemId, CultureCode = "Default" }].FirstOrDefault(),
                    OrderCode = a.a.a.a.a.a.a.item.OrderCode,
                    ServiceCode = a.a.a.a.a.serviceCode,
                    BarCode = a.a.a.a.a.a.a.item.BarCode,
                    PackageQuantity = a.a.a.a.a.a.a.item.PackageQuantity,
                    CategoryId = a.a.a.a.a.a.a.item.CategoryId,
                    VendorId = a.a.a.a.a.a.a.item.VendorId,
                    ManufacturerId = a.a.a.a.a.a.a.item.ManufacturerId,
                    CustomFieldValues = new List<CustomFieldValueView>(a.a.a.a.a.a.customFieldValues ?? Array.Empty<CustomFieldValueView>()),
                    SerialNumbers = a.a.serializedInstances?.Select(x => x.SerialNumber),
                    IsSerialized = a.a.a.isSerialized,
                    StandardCost = a.a.a.a.a.a.a.item.StandardCost ?? decimal.Zero,

                    LastInventory = a.a.a.a.a.a.a.assignment.LastInventory,
                    StockLocationRule = a.a.a.a.a.a.a.assignment.Rule,

                    Stock = a.a.a.a.location.StockName,
                    Device = a.a.a.a.location.DeviceName,
                    StockLocation = $"{a.a.a.a.location.StorageDeviceName}{(a.a.a.a.location.StorageModuleName != null ? "-" + a.a.a.a.location.StorageModuleName : "")}-{a.a.a.a.location.Name}",
                    StockLocationId = a.a.a.a.location.Id,
                    StorageDevice = a.a.a.a.location.StorageDeviceName,
                    HasLotNumbersTracking = a.a.a.a.a.a.a.item.HasLotNumbersTracking,

                    IsModifiedSinceLastInventory = a.a.a.a.a.a.a.assignment.ChangeReason != ChangeReason.AssignmentCreated,
                }).AsQueryable();
        }
    }
}

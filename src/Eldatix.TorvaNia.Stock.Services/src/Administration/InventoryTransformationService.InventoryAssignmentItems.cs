/*
 * Builds client inventory rows by joining inventory assignments to their item-location assignments
 * and adding item, location, custom field, service code, translation and serial number data to
 * each pair. The location assignments are read once, and their item and location ids drive
 * non-tracking repository reads that are turned into in-memory dictionaries and lookups. The final
 * join runs in memory over these collections and is wrapped back as a queryable. Because of that,
 * the assignments source is enumerated only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed partial class InventoryTransformationService : IInventoryTransformationService
    {
        /// <summary>
        /// The itemLocationAssignments and serializedItems queries are run before this method
        /// returns. Only assignments is enumerated later, when the returned query is consumed.
        /// </summary>
        public IQueryable<ClientInventoryItem> Transform(IQueryable<InventoryItemAssignment> assignments,
            IQueryable<ItemLocationAssignment> itemLocationAssignments,
            IQueryable<SerializedItemInstance> serializedItems)
        {
            // The locale comes from the current thread principal. It is used both to narrow the
            // translation read and as the first choice for ItemDescription.
            string locale = Thread.CurrentPrincipal.GetLocale();
            // Reading the assignments into an array means the id sets and the later GroupJoin see
            // the same snapshot, and the source query runs once.
            ItemLocationAssignment[] arrayOfitemLocationAssignments = itemLocationAssignments.ToArray();

            // The hash sets remove duplicate ids. The same set is passed to each Filter call for
            // its membership predicates.
            var itemIds = new HashSet<string>(arrayOfitemLocationAssignments.Select(x => x.ItemId));
            var locationIds = new HashSet<string>(arrayOfitemLocationAssignments.Select(x => x.LocationId));

            // The projection flattens the vendor, manufacturer and unit navigations into one row
            // per item. ToDictionary keys the rows by Id and throws if two rows share an Id. A
            // null StandardCost in a row later becomes 0 on the client item.
            var itemsLookup = _itemRepository.Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.Id),
                    x =>
                        new
                        {
                            x.Id,
                            x.ExternalId,
                            x.Type,
                            x.Name,
                            x.VendorItem.OrderCode,
                            x.VendorItem.BarCode,
                            x.VendorItem.VendorId,
                            x.ManufacturerItem.ManufacturerId,
                            x.CategoryId,
                            x.PackageQuantity,
                            x.HasServiceCalibration,
                            x.IsSerialized,
                            x.StandardCost,
                            x.Units.DispenseUnit,
                            x.HasLotNumbersTracking
                        },
                    x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id);
            // An item with no custom field values gets an empty sequence from the lookup, so its
            // CustomFieldValues becomes an empty list rather than null.
            var customFieldLookup = _itemCustomFieldValueRepository.Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new { x.ItemId, x.CustomFieldId, x.Value },
                    x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId,
                    x => new CustomFieldValueView { CustomFieldId = x.CustomFieldId, Value = x.Value });

            // Service codes are read only for items with HasServiceCalibration set. Any other item
            // gets an empty group, so its ServiceCode is null. A calibrated item with several
            // codes gets the first one.
            var itemIdsWithService = new HashSet<string>(itemsLookup.Values.Where(x => x.HasServiceCalibration).Select(x => x.Id));
            var serviceCalibrationLookup = _serviceCalibrationRepository.Get().AsNoTracking()
                .Filter(itemIdsWithService, x => itemIdsWithService.Contains(x.Item.Id), x => new { x.Item.Id, ServiceCode = x.Code },
                    x => itemIdsWithService.Contains(x.Id))
                .ToLookup(x => x.Id, x => x.ServiceCode);

            // The names are used to build StockLocation as device, optional module and location
            // joined by dashes. For example, D1, M2 and L3 give D1-M2-L3, and a null module gives
            // D1-L3.
            var locationsLookup = _stockLocationRepository.Get().AsNoTracking()
                .Filter(locationIds, x => locationIds.Contains(x.Id),
                    x =>
                        new
                        {
                            x.Id,
                            x.Name,
                            StorageDeviceName = x.StorageDevice.Name,
                            StorageModuleName = x.StorageModule.Name,
                            DeviceName = x.StorageDevice.Device.Name,
                            StockName = x.StorageDevice.Device.Stock.Name
                        },
                    x => locationIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Only rows for the current locale or "Default" are loaded. The lookup key is an
            // anonymous type whose equality compares values, so the keys built later must use the
            // same property names in the same order.
            var translationsLookup = _itemTranslationRepository.Get().AsNoTracking()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                    x =>
                        new
                        {
                            x.ItemId,
                            x.TranslationEntry.CultureCode,
                            x.TranslationEntry.Translation
                        },
                    x => itemIds.Contains(x.ItemId))
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

            // Serial numbers are grouped by item id only, so every row for a serialized item lists
            // all of that item's serial numbers regardless of location. Rows for non-serialized
            // items get null instead.
            var serialNumbersLookup = serializedItems.Select(x => new {x.ItemId, x.SerialNumber})
                .ToLookup(x => x.ItemId, x => x.SerialNumber);

            // GroupJoin followed by SelectMany works as an inner join: an assignment with no
            // matching location assignment yields no row, and several matches yield several rows.
            // Each Select wraps the previous result in a, so the number of a steps counts back to
            // the stage that added a value. An item or location id missing from its dictionary
            // throws KeyNotFoundException. IsModifiedSinceLastInventory is true for every
            // ChangeReason other than StockIn.
            return assignments
                .AsEnumerable()
                .GroupJoin(arrayOfitemLocationAssignments,
                    inventoryAssignment => inventoryAssignment.ItemLocationAssignmentId,
                    itemLocationAssignment => itemLocationAssignment.Id,
                    (inventoryAssignment, locationAssignments) => new { inventoryAssignment, locationAssignments })
                .SelectMany(a => a.locationAssignments, (a, locationAssignment) => new { a, locationAssignment })
                .Select(a => new { a, location = locationsLookup[a.locationAssignment.LocationId] })
                .Select(a => new { a, item = itemsLookup[a.a.locationAssignment.ItemId] })
                .Select(a => new { a, customFieldValues = customFieldLookup[a.item.Id] })
                .Select(a => new { a, serviceCode = serviceCalibrationLookup[a.a.item.Id].FirstOrDefault() })
                .Select(a => new { a, isSerialized = a.a.a.item.IsSerialized })
                .Select(a => new ClientInventoryItem
                {
                    Id = a.a.a.a.a.a.a.inventoryAssignment.Id,
                    Version = a.a.a.a.a.a.a.inventoryAssignment.Version,
                    ExpectedQuantity = a.a.a.a.a.a.a.inventoryAssignment.Inventory.ExpectedQuantity,
                    ItemId = a.a.a.a.a.a.locationAssignment.ItemId,
                    ItemExternalId = a.a.a.a.item.ExternalId,
                    ItemName = a.a.a.a.item.Name,
                    ItemDescription =  translationsLookup[new
                                                      {
                                                          // The inferred property name ItemId and the order
                                                          // ItemId then CultureCode match the key built in the
                                                          // translation lookup, so the anonymous values
                                                          // compare equal.
                                                          a.a.a.a.a.a.locationAssignment.ItemId,
                                                          CultureCode = locale
                                                      }].FirstOrDefault() ?? translationsLookup[new
                                                      {
                                                          // This is the fallback. If the locale is fr-FR and
                                                          // the item has only a Default entry, the Default
                                                          // translation is used. If the item has neither,
                                                          // ItemDescription is null.
                                                          a.a.a.a.a.a.locationAssignment.ItemId,
                                                          CultureCode = "Default"
                                                      }].FirstOrDefault(),
                    ItemType = a.a.a.a.item.Type,
                    OrderCode = a.a.a.a.item.OrderCode,
                    ServiceCode = a.a.serviceCode,
                    BarCode = a.a.a.a.item.BarCode,
                    PackageQuantity = a.a.a.a.item.PackageQuantity,
                    VendorId = a.a.a.a.item.VendorId,
                    ManufacturerId = a.a.a.a.item.ManufacturerId,
                    CategoryId = a.a.a.a.item.CategoryId,
                    CustomFieldValues = a.a.a.customFieldValues.ToList(),
                    IsSerialized = a.isSerialized,
                    SerialNumbers = a.isSerialized ? serialNumbersLookup[a.a.a.a.a.a.locationAssignment.ItemId].ToArray() : null,
                    StandardCost = a.a.a.a.item.StandardCost ?? 0,
                    LastInventory = a.a.a.a.a.a.locationAssignment.LastInventory,
                    StockLocationRule = a.a.a.a.a.a.locationAssignment.Rule,
                    Stock = a.a.a.a.a.location.StockName,
                    Device = a.a.a.a.a.location.DeviceName,
                    StockLocation = a.a.a.a.a.location.StorageDeviceName +
                                     (a.a.a.a.a.location.StorageModuleName != null
                                          ? "-" + a.a.a.a.a.location.StorageModuleName : "") +
                                     "-" + a.a.a.a.a.location.Name,
                    StockLocationId = a.a.a.a.a.location.Id,
                    StorageDevice = a.a.a.a.a.location.StorageDeviceName,
                    RealQuantity = a.a.a.a.a.a.a.inventoryAssignment.RealQuantity,
                    UnitOfMeasure = a.a.a.a.item.DispenseUnit,
                    Reason = a.a.a.a.a.a.a.inventoryAssignment.Reason,
                    HasLotNumbersTracking = a.a.a.a.item.HasLotNumbersTracking,
                    IsModifiedSinceLastInventory = a.a.a.a.a.a.locationAssignment.ChangeReason != ChangeReason.StockIn
                })
                .AsQueryable();
        }
    }
}

/*
 * Builds the list of storage locations on one device where returned units of an item can be put
 * back, and how many units each location should take. Assignment views for the item are filtered
 * by rule, capacity, status and lot validity, then ordered by preference. Locations are taken in
 * that order until the returned total is used up. The returned picks are then linked to the chosen
 * locations. When special handling applies, all open-storage rows are merged into one row that has
 * no fixed location.
 */
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Domain;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Eldatix.TorvaNia.Stock.Extensions.CustomFieldsExtensions;
using static Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers.LotNumberFilterHelper;
using DailyUseCodeType = Eldatix.TorvaNia.Stock.Lookups.CodeType;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// Capacity already claimed for other returns comes in through takenQuantities. It is added
        /// to each location's stock so the same free space is not handed out twice.
        /// </summary>
        private IEnumerable<ItemLocationForReturnView> GetItemLocationsForReturn(
      string deviceId,
      string itemId,
      LocationAssignmentRule requestedRule,
      string lotNumber,
      IReadOnlyCollection<(string PickId, string SerialNumber, int Quantity)> returnedPicks,
      bool reflectSpecialHandling,
      List<ItemLocationForReturnView> takenQuantities,
      string[] legacyCustomFields)
        {
            // With no picks the total is 0. The TakeWhile below then accepts nothing, so the
            // result is empty.
            var quantity = returnedPicks.Select(x => x.Quantity).DefaultIfEmpty().Sum();
            // The principal's locale picks the item description translation, with "Default" as the
            // fallback.
            var locale = Thread.CurrentPrincipal.GetLocale();
            var itemLocationAssignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(
                deviceId,
                new string[] { itemId },
                true,
                true,
                true).ToArray();
            // A location can hold several assignment rows for the item, for example one per lot.
            // Fill level is therefore summed per location before being compared with MaxQuantity.
            // Every LocationId used as a key below comes from this same array, so the indexer
            // lookup always finds it.
            var locationQuantity = itemLocationAssignments
                .GroupBy(x => x.LocationId)
                .ToDictionary(x => x.Key, x => x.Sum(a => a.Quantity));

            if (reflectSpecialHandling)
            {
                // Special handling is kept only when the caller asks for it and the item itself
                // has it. With no assignments it becomes false.
                reflectSpecialHandling = itemLocationAssignments.FirstOrDefault()?.Item.HasSpecialHandling == true;
            }

            // Descending order on the lot number puts rows that carry a lot ahead of rows with
            // null, because null sorts lowest. Ties are broken by the oldest LastRestock, then by
            // device type, device, module order and location name.
            var locations = from assignment in itemLocationAssignments
                            let itemLocationQuantity = locationQuantity[assignment.LocationId] +
                                                       takenQuantities.Where(x => x.ItemId == itemId && x.LocationId == assignment.LocationId)
                                                                      .Sum(x => x.Quantity)
                            let storageDeviceType = assignment.Location.StorageDevice.DeviceType
                            let assignedLotNumber = assignment.Item.HasLotNumbersTracking && assignment.Quantity > 0 ? assignment.LotNumber : null
                            where assignment.ItemId == itemId
                            where assignment.Location.StorageDevice.DeviceId == deviceId && storageDeviceType != DeviceType.Warehouse
                            where assignment.Rule == requestedRule
                            where assignment.MaxQuantity == null || itemLocationQuantity < assignment.MaxQuantity
                            where assignment.Location.Status == StockLocationStatus.Active
                            where IsLocationForReturnValid(lotNumber, assignment, storageDeviceType, takenQuantities)
                            let translation = assignment.Item.Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                                              ?? assignment.Item.Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                            orderby assignedLotNumber descending,
                                    assignment.LastRestock,
                                    storageDeviceType == DeviceType.Warehouse descending,
                                    storageDeviceType == DeviceType.Van descending,
                                    storageDeviceType == DeviceType.VendingMachine descending,
                                    assignment.Location.StorageDevice.Id,
                                    assignment.Location.StorageModule?.Order,
                                    assignment.Location.Name
                            select new
                            {
                                // ReturnQuantity is null when the assignment has no MaxQuantity.
                                // Code below treats that as int.MaxValue, meaning unlimited
                                // capacity.
                                assignment.ItemId,
                                assignment.Item,
                                assignment.Item.VendorItem,
                                assignment.Item.ManufacturerItem,
                                assignment.LocationId,
                                LocationName = assignment.Location.DisplayName,
                                Description = translation?.TranslationEntry.Translation,
                                LocationPosition = new Dimension { X = assignment.Location.X, Y = assignment.Location.Y, Z = assignment.Location.Z },
                                LocationDimension = assignment.Location.Dimension,
                                assignment.Rule,
                                StorageModuleName = assignment.Location.StorageModule?.Name,
                                StorageDeviceId = assignment.Location.StorageDevice.Id,
                                StorageDeviceName = assignment.Location.StorageDevice.Name,
                                IsOpenStorageDevice = storageDeviceType == DeviceType.OpenStorageDevice || storageDeviceType == DeviceType.VerticalCoil,
                                IsCoilStorageDevice = storageDeviceType == DeviceType.VerticalCoil,
                                IsControlledStorageModule = assignment.Location.StorageModule?.IsControlled == true,
                                StorageDeviceManufacturer = assignment.Location.StorageDevice.Manufacturer,
                                StorageModuleOrder = assignment.Location.StorageModule?.Order ?? 1,
                                assignment.Location.StorageDevice.Capabilities,
                                ReturnQuantity = assignment.MaxQuantity - itemLocationQuantity
                            };

            // Barcodes stored as separate code records are the fallback when the vendor item has
            // none. A missing key in the lookup yields an empty sequence, so FirstOrDefault gives
            // null.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                                                            .Where(x => x.CodeType == DailyUseCodeType.Barcode &&
                                                                        x.EntityType == nameof(Item))
                                                            .ToLookup(x => x.EntityId, x => x.Code);

            // The predicate subtracts each location's capacity from the remaining quantity, then
            // adds it back to test the amount left before this location. Example with 10 units and
            // capacities 4, 5, 3: remaining goes to 6, 1, then -2, and all three rows are taken.
            // The fourth row fails because -2 is not above 0. The projection reads the shared
            // quantity for each row right after its predicate runs, so the third row gets 3 + (-2)
            // = 1. Buffering between TakeWhile and Select would break this.
            var result = locations
                .AsEnumerable()
                .TakeWhile(view => (quantity -= view.ReturnQuantity ?? int.MaxValue) + (view.ReturnQuantity ?? int.MaxValue) > 0)
                .Select(view => new ItemLocationForReturnView
                {
                    ItemId = view.ItemId,
                    ItemExternalId = view.Item.ExternalId,
                    ItemName = view.Item.Name,
                    OwnCategory = view.Item.Category?.Name,
                    ItemType = view.Item.Type,
                    IsSerialized = view.Item.IsSerialized,
                    IsAssembly = view.Item.IsAssembly,
                    CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(
                        legacyCustomFields,
                        view.Item.CustomField1,
                        view.Item.CustomField2,
                        view.Item.CustomField3),
                    Vendor = view.VendorItem?.VendorName,
                    Manufacturer = view.ManufacturerItem?.ManufacturerName,
                    OrderCode = view.VendorItem?.OrderCode,
                    ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                    BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
                    LocationId = view.LocationId,
                    LocationName = view.LocationName,
                    LocationPosition = view.LocationPosition,
                    LocationDimension = view.LocationDimension,
                    StorageModuleName = view.StorageModuleName,
                    StorageDeviceId = view.StorageDeviceId,
                    StorageDeviceName = view.StorageDeviceName,
                    StorageDeviceManufacturer = view.StorageDeviceManufacturer,
                    IsOpenStorageDevice = view.IsOpenStorageDevice,
                    IsCoilStorageDevice = view.IsCoilStorageDevice,
                    IsControlledStorageModule = view.IsControlledStorageModule,
                    StorageModuleOrder = view.StorageModuleOrder,
                    Capabilities = (long)view.Capabilities,
                    Quantity = quantity < 0
                        ? (view.ReturnQuantity ?? int.MaxValue) + quantity
                        : view.ReturnQuantity ?? int.MaxValue,
                    PackageQuantity = view.Item.PackageQuantity ?? 1,
                    Description = view.Description,
                    LocationRule = view.Rule,
                    HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                    LotNumber = lotNumber
                })
                .ToArray();

            // The merge below reads Source and SerialNumbers, which the projection above does not
            // set. This call must therefore run before it.
            result = LinkPicksToLocations(returnedPicks, result);

            if (reflectSpecialHandling)
            {
                // The first open-storage row becomes the aggregate, and later open-storage rows
                // fold into it.
                ItemLocationForReturnView openStorageView = null;

                result = result.Select(x =>
                {
                    // Only open-storage rows are merged. Rows on other device types pass through
                    // unchanged.
                    if (openStorageView == null && x.IsOpenStorageDevice)
                    {
                        // Clearing the location makes the merged row stand for the open storage as
                        // a whole rather than one slot. The Where filter later uses this null to
                        // tell it apart from the rows folded into it.
                        x.LocationId = null;
                        x.LocationName = null;
                        x.LocationDimension = null;
                        x.LocationPosition = null;

                        // A new group id ties the merged picks together for this return.
                        x.Source.HandlingGroupId = Guid.NewGuid().ToString();

                        openStorageView = x;
                    }
                    else if (x.IsOpenStorageDevice)
                    {
                        // Quantities and picks of every later open-storage row are added to the
                        // aggregate.
                        openStorageView.Quantity += x.Quantity;
                        openStorageView.Source.Picks = openStorageView.Source.Picks.Concat(x.Source.Picks).ToArray();

                        // Union drops duplicate serial numbers. SerialNumbers is only replaced
                        // when the union is non-empty, so a null value stays null when no row has
                        // serials.
                        var serials = (openStorageView.SerialNumbers ?? Array.Empty<string>())
                            .Union(x.SerialNumbers ?? Array.Empty<string>())
                            .ToArray();

                        if (serials.Any())
                        {
                            openStorageView.SerialNumbers = serials;
                        }
                    }

                    // Rows folded into the aggregate still carry their LocationId, so the filter
                    // removes them. Evaluation is streamed, so each row is mutated before the
                    // filter checks it.
                    return x;
                }).Where(x => !x.IsOpenStorageDevice || x.LocationId == null).ToArray();
            }

            // Rows come back in the preference order from the query, with the merged open-storage
            // row in the position of the first open-storage row.
            return result;
        }
    }
}

/*
 * Builds the list of storage locations where a quantity of one item can be restocked on a device,
 * with how much to put in each. The method loads the item's location assignments once, totals the
 * current fill per location, then filters, ranks and projects them in memory. A captured running
 * total then takes locations in ranked order until the requested quantity is used up. Optionally,
 * open-storage locations are merged into one entry, and a default item code fills in any missing
 * barcode. The lazy chain is run exactly once, when it is copied into an array at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;
using DailyUseCodeType = Eldatix.TorvaNia.Stock.Lookups.CodeType;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts;
using Newtonsoft.Json;
using System.Collections;
using System.Net.Http;
using System.Data;
using Eldatix.TorvaNia.Domain.Model;
using Dimension = Eldatix.TorvaNia.Stock.Dimension;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using Domain.Services;
    using Eldatix.TorvaNia.Infrastructure;

    /// <summary>
    /// Represents a daily use item service
    /// </summary>
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {

        private IQueryable<ItemLocationForRestockView> GetItemLocationsForRestock( 
            string deviceId,
            ItemRestockQuantity itemRestockView,
            bool reflectSpecialHandling,
            IEnumerable<ItemLocationForRestockView> takenLocationViews,
            string[] legacyCustomFields)
        {
            // Running amount still to place; the lazy TakeWhile and Select below reduce and read
            // this captured variable, so its value changes as the results are enumerated.
            var deviceQuantity = itemRestockView.Quantity;
            // The culture of the current principal, used to choose the item description, with the
            // "Default" culture as the fallback.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Copied into an array so the per-location totals and the pipeline below work on the
            // same in-memory set, without a second fetch.
            var assignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(
                deviceId,
                new[] { itemRestockView.ItemId },
                true,
                true,
                true).ToArray();

            // Current fill of each location, summed over every assignment that shares it. For
            // example, two assignments holding 3 and 4 in one location give a fill of 7. Every
            // assignment's LocationId is a key here, so the lookup in the pipeline cannot miss.
            var locationQuantity = assignments
                .GroupBy(x => x.LocationId)
                .ToDictionary(x => x.Key, x => x.Sum(a => a.Quantity));

            // Special handling stays on only if it was requested and the first assignment's item
            // has it. When there are no assignments, the null result turns it off.
            if (reflectSpecialHandling)
                reflectSpecialHandling = assignments.FirstOrDefault()?.Item.HasSpecialHandling == true;

            // Keeps only assignments for this item on this device. Each one carries its device
            // type, its package size (1 when none is set) and its location's total fill.
            var locations = assignments
                .Where(assignment => assignment.ItemId == itemRestockView.ItemId)
                .Where(assignment => assignment.Location.StorageDevice.DeviceId == deviceId)
                .Select(assignment => new
                {
                    assignment,
                    storageDeviceType = assignment.Location.StorageDevice.DeviceType
                })
                .Select(a => new
                {
                    a.assignment,
                    a.storageDeviceType,
                    packageQuantity = a.assignment.Item.PackageQuantity.GetValueOrDefault(1)
                })
                .Select(a => new
                {
                    a.assignment,
                    a.storageDeviceType,
                    a.packageQuantity,
                    itemLocationQuantity = locationQuantity[a.assignment.LocationId]
                })
                .Select(a => new
                {
                    a.assignment,
                    a.storageDeviceType,
                    a.packageQuantity,
                    a.itemLocationQuantity,
                    assignedLotNumber = a.assignment.Item.HasLotNumbersTracking && a.assignment.Quantity > 0 ? a.assignment.LotNumber : null
                })
                .Where(a => itemRestockView.Rule == null && a.assignment.Rule == LocationAssignmentRule.Default
                            || a.assignment.Rule == itemRestockView.Rule)
                .Where(a => a.assignment.MaxQuantity == null || a.assignment.MaxQuantity > a.itemLocationQuantity)
                .Where(a => a.assignment.Location.Status == StockLocationStatus.Serviceable)
                .Where(a => LotNumberFilterHelper.IsLocationValid(
                    itemRestockView.LotNumber,
                    a.assignment,
                    a.storageDeviceType,
                    takenLocationViews))
                .Where(a =>
                {
                    // A vertical coil must have room for at least one whole package. For example,
                    // with a cap of 10, a fill of 7 and packages of 4, only 3 is free, so the
                    // location is dropped.
                    if (a.storageDeviceType == DeviceType.VerticalCoil
                        && a.assignment.MaxQuantity != null)
                    {
                        var availableMaxQuantity = a.assignment.MaxQuantity - a.itemLocationQuantity;

                        return availableMaxQuantity >= a.packageQuantity;
                    }

                    return true;
                })
                .Select(a => new
                {
                    a.assignment,
                    a.storageDeviceType,
                    a.packageQuantity,
                    a.itemLocationQuantity,
                    a.assignedLotNumber,
                    translation = a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) 
                                  ?? a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                })
                .OrderByDescending(a => a.assignedLotNumber)
                .ThenBy(a => a.storageDeviceType)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.VerticalCoil)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.Shelf)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice)
                .ThenBy(a => a.assignment.Location.StorageDevice.Id)
                .ThenBy(a => a.assignment.Location.StorageModule?.Order)
                .ThenBy(a => a.assignment.Location.Name)
                .Select(a => new
                {
                    ItemId = itemRestockView.ItemId,
                    Item = a.assignment.Item,
                    VendorItem = a.assignment.Item.VendorItem,
                    ManufacturerItem = a.assignment.Item.ManufacturerItem,
                    Description = a.translation?.TranslationEntry.Translation,
                    LocationId = a.assignment.LocationId,
                    LocationName = a.assignment.Location.DisplayName,
                    LocationPosition = new Dimension
                    {
                        Z = a.assignment.Location.Z,
                        X = a.assignment.Location.X,
                        Y = a.assignment.Location.Y
                    },
                    LocationDimension = new Dimension
                    {
                        X = a.assignment.Location.Dimension?.X,
                        Y = a.assignment.Location.Dimension?.Y,
                        Z = a.assignment.Location.Dimension?.Z
                    },
                    AvailableQuantity = a.assignment.Quantity,
                    StorageModuleName = a.assignment.Location.StorageModule?.Name,
                    StorageDeviceId = a.assignment.Location.StorageDevice.Id,
                    StorageDeviceName = a.assignment.Location.StorageDevice.Name,
                    StorageDeviceManufacturer = a.assignment.Location.StorageDevice.Manufacturer,
                    IsOpenStorageDevice = a.storageDeviceType == DeviceType.OpenStorageDevice || a.storageDeviceType == DeviceType.VerticalCoil,
                    Quantity = a.storageDeviceType != DeviceType.VerticalCoil
                        ? a.assignment.MaxQuantity - a.itemLocationQuantity
                        : (a.assignment.MaxQuantity - a.itemLocationQuantity) / a.packageQuantity * a.packageQuantity,
                    IsCoilStorageDevice = a.storageDeviceType == DeviceType.VerticalCoil,
                    IsControlledStorageModule = a.assignment.Location.StorageModule?.IsControlled == true,
                    StorageModuleOrder = a.assignment.Location.StorageModule?.Order ?? 1,
                    Capabilities = a.assignment.Location.StorageDevice.Capabilities,
                    PackageQuantity = a.packageQuantity,
                    SerialNumbers = itemRestockView.SerialNumbers,
                    Rule = a.assignment.Rule
                });

            // Each step subtracts the location's capacity (null counts as Int32.MaxValue) and then
            // adds it back, so the check is whether anything was left before this location. For
            // example, with 10 to place and capacities of 6, 6 and 6, the totals go 10→4 (taken),
            // 4→-2 (taken) and -2→-8 (stop). Because Select runs right after TakeWhile for each
            // element, it sees the total remaining after that location.
            IEnumerable<ItemLocationForRestockView> views = locations
                .AsEnumerable()
                .TakeWhile(view => (deviceQuantity -= (view.Quantity ?? Int32.MaxValue)) + (view.Quantity ?? Int32.MaxValue) > 0)
                .Select(view => new ItemLocationForRestockView
                {
                    ItemId = view.ItemId,
                    ItemExternalId = view.Item.ExternalId,
                    Description = view.Description,
                    ItemName = view.Item.Name,
                    IsSerialized = view.Item.IsSerialized,
                    IsAssembly = view.Item.IsAssembly,
                    ItemType = view.Item.Type,
                    PackageQuantity = view.PackageQuantity,
                    OwnCategory = view.Item.Category?.Name,
                    CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                    Vendor = view.VendorItem?.VendorName,
                    Manufacturer = view.ManufacturerItem?.ManufacturerName,
                    OrderCode = view.VendorItem?.OrderCode,
                    ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                    BarCode = view.VendorItem?.BarCode,
                    LocationId = view.LocationId,
                    LocationName = view.LocationName,
                    LocationPosition = view.LocationPosition,
                    LocationDimension = view.LocationDimension,
                    LocationRule = view.Rule,
                    StorageModuleName = view.StorageModuleName,
                    StorageDeviceId = view.StorageDeviceId,
                    StorageDeviceName = view.StorageDeviceName,
                    IsOpenStorageDevice = view.IsOpenStorageDevice,
                    IsCoilStorageDevice = view.IsCoilStorageDevice,
                    IsControlledStorageModule = view.IsControlledStorageModule,
                    StorageDeviceManufacturer = view.StorageDeviceManufacturer,
                    StorageModuleOrder = view.StorageModuleOrder,
                    Capabilities = (long)view.Capabilities,
                    Quantity = CalculateQuantityForRestock(deviceQuantity, view.Quantity, view.PackageQuantity, view.IsCoilStorageDevice),
                    AvailableQuantity = view.AvailableQuantity,
                    UnitOfMeasure = view.Item.Units?.DispenseUnit,
                    SerialNumbers = view.SerialNumbers,
                    HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                    LotNumber = itemRestockView.LotNumber
                })
                .Where(view => view.Quantity > 0);


            // Open-storage entries, which include vertical coils here, are folded into the first
            // one. That entry loses its location fields and collects the later entries' quantities
            // and serial numbers. The Where then keeps only non-open entries and this accumulator,
            // which is recognised by its null LocationId. This relies on each element passing
            // through Select before Where during the single enumeration.
            if (reflectSpecialHandling)
            {
                // filter several open storage locations 
                ItemLocationForRestockView openStorageView = null;
                views = views
                    .Select(x =>
                    {
                        if (openStorageView == null && x.IsOpenStorageDevice)
                        {
                            x.LocationId = null;
                            x.LocationName = null;
                            x.LocationDimension = null;
                            x.LocationPosition = null;
                            openStorageView = x;
                        }
                        else if (x.IsOpenStorageDevice)
                        {
                            // accumulate the quantity for an open storage device
                            openStorageView.Quantity += x.Quantity;
                            // Union drops duplicate serial numbers. The accumulator's list is
                            // replaced only when the merge is non-empty, so entries without
                            // serials stay null.
                            var serialNumbers = (openStorageView.SerialNumbers ?? Array.Empty<string>()).Union(x.SerialNumbers ?? Array.Empty<string>()).ToArray();
                            if (serialNumbers.Any())
                            {
                                openStorageView.SerialNumbers = serialNumbers;
                            }
                        }

                        return x;
                    })
                    .Where(x => !x.IsOpenStorageDevice || x.LocationId == null);
            }

            // Loads all default-type codes for items and groups them by item id. A missing key
            // gives an empty group, not an error.
            var barcodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == DailyUseCodeType.Default && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            views = views.Select(view =>
            {
                // A vendor barcode takes precedence; otherwise the first default code for the item
                // is used, or null when there is none.
                view.BarCode = view.BarCode ?? barcodes[view.ItemId].FirstOrDefault();
                return view;
            });

            // Copying into an array runs the whole lazy chain exactly once. Enumerating it a
            // second time would keep reducing the captured running total and change the merged
            // entries.
            return views.ToArray().AsQueryable();
        }
    }
}

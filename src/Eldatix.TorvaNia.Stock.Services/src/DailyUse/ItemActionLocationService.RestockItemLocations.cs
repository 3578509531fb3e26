/*
 * Chooses the storage locations on one device that a restock of one item should fill, and how much
 * each should get. It reads the item's flags to settle the assignment rule, then loads the item's
 * location assignments and sums the stored quantity per location. It keeps locations on this
 * device that have free room, match the rule and pass the lot check, orders them, and takes them
 * until the requested quantity is covered. When special handling is reflected, all open-storage
 * rows are merged into one device-level row. The query is lazy and relies on shared mutable
 * locals, so it is materialized exactly once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse;

public partial class ItemActionLocationService : IItemActionLocationService
{
    /// <summary>
    /// takenLocationViews goes only to the lot-number check; legacyCustomFields goes only to the
    /// custom-field mapping.
    /// </summary>
    private IEnumerable<ItemLocationForItemActionView> GetItemLocationsForRestock(string deviceId,
        string[] legacyCustomFields,
        ItemRestockQuantity itemAction, bool reflectSpecialHandling,
        IEnumerable<ItemLocationForItemActionView> takenLocationViews)
    {
        var locale = Thread.CurrentPrincipal.GetLocale();
        // Remaining amount to place; the TakeWhile below subtracts each row's free room as rows
        // are enumerated, so for 10 requested and rows of 6 and 8 it becomes 4, then -4, and a
        // third row is not taken because the remainder before it is no longer positive.
        var quantity = itemAction.Quantity;
        // First throws if no item has this id.
        var itemData = _itemRepository.Get().Where(x => x.Id == itemAction.ItemId)
            .Select(x => new
            {
                x.Id, x.HasSpecialHandling, x.IsSerialized, x.ServiceCalibration.RestockFromServiceAs
            }).First();

        // Both branches below together cover every case, so the rule passed in on itemAction is
        // always replaced.
        var rule = itemAction.Rule;
        if (itemData.IsSerialized)
            rule = LocationAssignmentRule.RestockToServiceSmart;

        if (!itemData.IsSerialized)
            rule = RuleHelper.GetRuleFromServiceRestockType(itemData.RestockFromServiceAs);

        var assignedLocations = _dailyUseItemLocationAssignmentService
            .GetEntitiesViews(deviceId, new[] { itemAction.ItemId }, true, true, true).ToArray();

        // One location can hold several assignments of the item, such as one per lot, so free room
        // is computed from the per-location total, not from a single row.
        var locationQuantity = assignedLocations.GroupBy(x => x.LocationId)
            .ToDictionary(x => x.Key, x => x.Sum(a => a.Quantity));

        // Stays true only when the caller asked for it and the first assignment's item has special
        // handling; with no assignments it becomes false.
        reflectSpecialHandling =
            reflectSpecialHandling && assignedLocations?.FirstOrDefault()?.Item.HasSpecialHandling == true;

        // The lookup returns an empty sequence for an item with no barcode, so the fallback below
        // yields null rather than throwing.
        var itemBarCodes = _dailyUseCodeEntityRepository.Get()
            .Where(x => x.CodeType == CodeType.Barcode && x.EntityType == "Item")
            .ToLookup(x => x.EntityId, x => x.Code);

        // A null MaxQuantity means no limit, which gives a null Quantity, treated as int.MaxValue
        // when taking rows. Assembly stations need room for at least one whole package, and their
        // free room is rounded down to whole packages: max 100, stored 35, package 20 gives 65,
        // which becomes 60. Lot-tracked rows with stock come first, since null lot numbers sort
        // last in descending order, then rows are ordered by device type. CalculateQuantity sees
        // the remainder after subtracting the current row.
        var itemLocations = assignedLocations
            .Where(assignment => assignment.Location.StorageDevice.DeviceId == deviceId)
            .Select(assignment => new { assignment, deviceType = assignment.Location.StorageDevice.DeviceType })
            .Select(a => new { a, packageQuantity = a.assignment.Item.PackageQuantity.GetValueOrDefault(1) })
            .Select(a => new { a, itemLocationQuantity = locationQuantity[a.a.assignment.LocationId] })
            .Select(a => new
            {
                a,
                lotNumber = a.a.a.assignment.Item.HasLotNumbersTracking && a.a.a.assignment.Quantity > 0
                    ? a.a.a.assignment.LotNumber
                    : null
            })
            .Where(a => !a.a.a.a.assignment.MaxQuantity.HasValue || a.a.a.a.assignment.MaxQuantity >
                a.a.itemLocationQuantity)
            .Where(a => a.a.a.a.deviceType != DeviceType.AssemblyStation || !a.a.a.a.assignment.MaxQuantity.HasValue ||
                a.a.a.a.assignment.MaxQuantity - a.a.itemLocationQuantity >= a.a.a.packageQuantity)
            .Where(a => a.a.a.a.assignment.ItemId == itemAction.ItemId)
            .Where(a => LotNumberFilterHelper.IsLocationValid(itemAction.LotNumber, a.a.a.a.assignment,
                a.a.a.a.deviceType, takenLocationViews))
            .Where(a => a.a.a.a.assignment.Rule == rule).Select(a => new
            {
                a, translation = a.a.a.a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                    ?? a.a.a.a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
            })
            .OrderByDescending(a => a.a.lotNumber)
            .ThenBy(a => a.a.a.a.a.deviceType)
            .Select(a => new
            {
                itemAction.ItemActionListId,
                a.a.a.a.a.assignment.ItemId,
                a.a.a.a.a.assignment.Item,
                a.a.a.a.a.assignment.Item.VendorItem,
                a.a.a.a.a.assignment.Item.ManufacturerItem,
                Description = a.translation?.TranslationEntry.Translation,
                a.a.a.a.a.assignment.LocationId,
                LocationName = a.a.a.a.a.assignment.Location.DisplayName,
                LocationPosition = new Dimension
                {
                    Z = a.a.a.a.a.assignment.Location.Z,
                    X = a.a.a.a.a.assignment.Location.X,
                    Y = a.a.a.a.a.assignment.Location.Y
                },
                LocationDimension = new Dimension
                {
                    X = a.a.a.a.a.assignment.Location.Dimension?.X,
                    Y = a.a.a.a.a.assignment.Location.Dimension?.Y,
                    Z = a.a.a.a.a.assignment.Location.Dimension?.Z
                },
                AvailableQuantity = a.a.a.a.a.assignment.Quantity,
                a.a.a.a.a.assignment.Rule,
                itemAction.SerialNumbers,
                Quantity = a.a.a.a.a.deviceType != DeviceType.AssemblyStation
                    ? a.a.a.a.a.assignment.MaxQuantity - a.a.a.itemLocationQuantity
                    : (a.a.a.a.a.assignment.MaxQuantity - a.a.a.itemLocationQuantity) / a.a.a.a.packageQuantity *
                    a.a.a.a.packageQuantity,
                StorageModuleName = a.a.a.a.a.assignment.Location.StorageModule?.Name,
                StorageDeviceId = a.a.a.a.a.assignment.Location.StorageDevice.Id,
                StorageDeviceName = a.a.a.a.a.assignment.Location.StorageDevice.Name,
                IsOpenStorageDevice = a.a.a.a.a.deviceType == DeviceType.OpenStorageDevice ||
                    a.a.a.a.a.deviceType == DeviceType.AssemblyStation,
                IsCoilStorageDevice = a.a.a.a.a.deviceType == DeviceType.AssemblyStation,
                StorageDeviceManufacturer = a.a.a.a.a.assignment.Location.StorageDevice.Manufacturer,
                IsControlledStorageModule = a.a.a.a.a.assignment.Location.StorageModule?.IsControlled == true,
                StorageModuleOrder = a.a.a.a.a.assignment.Location.StorageModule?.Order ?? 1,
                a.a.a.a.a.assignment.Location.StorageDevice.Capabilities,
                PackageQuantity = a.a.a.a.packageQuantity
            })
            .TakeWhile(view => (quantity -= view.Quantity ?? int.MaxValue) + (view.Quantity ?? int.MaxValue) > 0)
            .Select(view => new ItemLocationForItemActionView
            {
                ItemActionListId = view.ItemActionListId,
                ItemId = view.ItemId,
                ItemExternalId = view.Item.ExternalId,
                ItemName = view.Item.Name,
                Description = view.Description,
                OwnCategory = view.Item.Category?.Name,
                ItemType = view.Item.Type,
                CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1,
                    view.Item.CustomField2, view.Item.CustomField3),
                PackageQuantity = view.Item.PackageQuantity.GetValueOrDefault(1),
                Vendor = view.VendorItem?.VendorName,
                Manufacturer = view.ManufacturerItem?.ManufacturerName,
                OrderCode = view.VendorItem?.OrderCode,
                ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
                LocationId = view.LocationId,
                LocationName = view.LocationName,
                LocationPosition = view.LocationPosition,
                LocationDimension = view.LocationDimension,
                LocationRule = view.Rule,
                IsSerialized = view.Item.IsSerialized,
                IsAssembly = view.Item.IsAssembly,
                SerialNumbers = view.SerialNumbers,
                StorageModuleName = view.StorageModuleName,
                StorageDeviceId = view.StorageDeviceId,
                StorageDeviceName = view.StorageDeviceName,
                IsOpenStorageDevice = view.IsOpenStorageDevice,
                IsCoilStorageDevice = view.IsCoilStorageDevice,
                IsControlledStorageModule = view.IsControlledStorageModule,
                StorageDeviceManufacturer = view.StorageDeviceManufacturer,
                StorageModuleOrder = view.StorageModuleOrder,
                Capabilities = (long)view.Capabilities,
                Quantity = CalculateQuantity(quantity, view.Quantity, view.PackageQuantity, view.IsCoilStorageDevice),
                AvailableQuantity = view.AvailableQuantity,
                UnitOfMeasure = view.Item.Units?.DispenseUnit,
                HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                LotNumber = itemAction.LotNumber
            })
            .Where(view => view.Quantity > 0);

        // Open-storage rows are collapsed so the device is offered once with the combined quantity
        // instead of once per location.
        if (reflectSpecialHandling)
        {
            // Captured by the lambda below, so it only works while the sequence is enumerated once
            // and in order.
            ItemLocationForItemActionView openStorageView = null;

            itemLocations = itemLocations.Select(x =>
            {
                // The first open-storage row becomes the merged row; location fields are cleared
                // so the filter below can tell it from the rows folded into it.
                if (openStorageView == null && x.IsOpenStorageDevice)
                {
                    // The former location id is kept in Id after LocationId is cleared.
                    x.Id = x.LocationId;
                    x.LocationId = null;
                    x.LocationName = null;
                    x.LocationDimension = null;
                    x.LocationPosition = null;
                    x.StockLocationId = null;
                    openStorageView = x;
                }
                else if (x.IsOpenStorageDevice)
                {
                    // Later open-storage rows add their quantity to the merged row and are dropped
                    // by the Where below.
                    openStorageView.Quantity += x.Quantity;
                    // Union also removes serial numbers that appear in more than one row.
                    var serialNumbers = (openStorageView.SerialNumbers ?? Array.Empty<string>())
                        .Union(x.SerialNumbers ?? Array.Empty<string>())
                        .ToArray();
                    // Serial numbers are only set when there are some, so a merged row without
                    // serial numbers keeps its original value.
                    if (serialNumbers.Any())
                        openStorageView.SerialNumbers = serialNumbers;
                }

                // Every row is passed on, including merged ones, which the Where drops because
                // their LocationId is still set.
                return x;
            }).Where(x => !x.IsOpenStorageDevice || x.LocationId == null);
        }

        // Enumerating here runs the TakeWhile and merge side effects exactly once; enumerating the
        // query again would reuse the already changed quantity and openStorageView.
        return itemLocations.ToArray();
    }
}

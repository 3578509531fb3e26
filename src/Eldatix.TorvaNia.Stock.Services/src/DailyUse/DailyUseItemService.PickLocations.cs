/*
 * Builds the list of storage locations to pick from on one device for a set of requested items.
 * For each requested item, the private overload ranks that item's location assignments on the
 * device. It keeps only as many as are needed to cover the requested quantity and turns them into
 * pick views. The public method joins these per-item arrays and passes the combined sequence to
 * the location iterator service, first to calculate group IDs and then to produce the ordering
 * that is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// When views is empty, Aggregate returns its empty seed, so the iterator service receives
        /// an empty sequence. Aggregate runs eagerly, so every per-item lookup happens inside this
        /// call, while Concat only chains the arrays those lookups return.
        /// </summary>
        public IQueryable<ItemLocationForPickView> GetItemLocationsForPick(string deviceId, AvailableForPickView[] views)
        {
            // The legacy custom field names are read once here and shared by every per-item call,
            // which passes them to ToSFIViews when building custom field values.
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            var itemLocations = views
                .Aggregate(Enumerable.Empty<ItemLocationForPickView>(), (sequence, item) => sequence.Concat(
                    GetItemLocationsForPick(deviceId, item.Id, item.Quantity, item.Rule, legacyCustomFields)));

            // CalculateGroupIDs and OrderLocations each enumerate itemLocations separately.
            // Because the chain is made only of arrays, both passes see the same view objects
            // rather than newly projected copies.
            _locationIteratorService.CalculateGroupIDs(itemLocations);

            return _locationIteratorService.OrderLocations(itemLocations);
        }
        
        /// <summary>
        /// quantity is the amount still to be covered. The TakeWhile below decrements it as a
        /// captured variable, so this method materializes its result in a single pass before
        /// returning.
        /// </summary>
        private IEnumerable<ItemLocationForPickView> GetItemLocationsForPick(string deviceId, string itemId, int quantity,
            LocationAssignmentRule? requestedRule, string[] legacyCustomFields)
        {
            // The locale comes from the current thread principal and is used only to choose which
            // translation supplies the item description.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // The requested rule becomes int.MinValue so its assignments sort first, and other
            // rules keep their numeric enum order. With no requested rule, nothing matches.
            // Ordering on a bool descending puts true first, giving Dispenser, then DailyUse, then
            // Bank, then other device types. Filtering runs in memory after AsEnumerable, where
            // the ?. operators are allowed. Empty locations are dropped because TakeWhile would
            // otherwise emit zero-quantity picks. The description falls back from the user's
            // locale to "Default".
            var assignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, null, false, true, true)
                .AsEnumerable()
                .Where(assignment => assignment.ItemId == itemId)
                .Where(assignment => assignment.Location.StorageDevice.DeviceId == deviceId)
                .Where(assignment => assignment.Rule != LocationAssignmentRule.ForSupply)
                .Select(assignment => new { assignment, correctedRule = (int)assignment.Rule == (int?)requestedRule ? int.MinValue : (int)assignment.Rule })
                .OrderBy(a => a.correctedRule)
                .ThenBy(a => a.assignment.LastRestock)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.Dispenser)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.DailyUse)
                .ThenByDescending(a => a.assignment.Location.StorageDevice.DeviceType == DeviceType.Bank)
                .ThenBy(a => a.assignment.Location.StorageDevice.Id)
                .ThenBy(a => a.assignment.Location.StorageModule?.Order)
                .ThenBy(a => a.assignment.Location.Name)
                .Where(a => a.assignment.Quantity > 0)
                .Select(a => new
                {
                    a.assignment,
                    Translation = a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                                  ??
                                  a.assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                })
                .Select(a => new
                {
                    a.assignment.ItemId,
                    a.assignment.Item,
                    a.assignment.Item.VendorItem,
                    a.assignment.Item.ManufacturerItem,
                    a.assignment.LocationId,
                    LocationName = a.assignment.Location.Name,
                    LocationPosition = new Dimension { X = a.assignment.Location.X, Y = a.assignment.Location.Y, Z = a.assignment.Location.Z },
                    LocationDimension = a.assignment.Location.Dimension,
                    a.assignment.Location.StorageDevice,
                    a.assignment.Location.StorageModule,
                    StorageDeviceId = a.assignment.Location.StorageDevice.Id,
                    a.assignment.Quantity,
                    a.assignment.SerialNumbers,
                    a.assignment.Rule,
                    a.assignment.Item.Units?.DispenseUnit,
                    Description = a.Translation?.TranslationEntry.Translation,
                    PackageQuantity = a.assignment.Item.PackageQuantity ?? 1,
                    IsOpenStorageDevice = a.assignment.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice || a.assignment.Location.StorageDevice.DeviceType == DeviceType.VerticalCoil,
                    IsCoilStorageDevice = a.assignment.Location.StorageDevice.DeviceType == DeviceType.VerticalCoil,
                    IsControlledStorageModule = a.assignment.Location.StorageModule?.IsControlled == true,
                    a.assignment.LotNumber,
                    StorageModuleOrder = a.assignment.Location.StorageModule?.Order ?? 0
                })
                .AsEnumerable();

            // The lookup holds item barcodes keyed by entity ID. A lookup returns an empty
            // sequence for a missing key, so an item with no vendor barcode and no stored code
            // gets a null BarCode rather than an exception.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == CodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            // The predicate subtracts each location's stock from the remaining quantity and keeps
            // that location while the amount left before it was positive. For example, with 10
            // requested and stocks of 4, 5, 3 and 2, the remainders are 6, 1 and -2, so the first
            // three locations are kept; at the fourth the remainder becomes -4, and -4 + 2 is not
            // positive, so it stops. A request of zero or less yields no locations. Evaluation
            // streams one element at a time, so CalculateQuantityForPick receives the remainder
            // after its own location: 6, 1 and -2 here. Each view is then passed through
            // SplitToSingleDispenseViews and its results are flattened. ToArray runs the whole
            // chain exactly once, so the counter is never consumed a second time.
            return assignments.AsEnumerable().TakeWhile(view => (quantity -= view.Quantity) + view.Quantity > 0).Select(view => new ItemLocationForPickView
            {
                ItemId = view.ItemId,
                ItemExternalId = view.Item.ExternalId,
                ItemName = view.Item.Name,
                OwnCategory = view.Item.Category?.Name,
                ItemType = view.Item.Type,
                LocationRule = view.Rule,
                CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),

                Vendor = view.VendorItem?.VendorName,
                Manufacturer = view.ManufacturerItem?.ManufacturerName,
                OrderCode = view.VendorItem?.OrderCode,
                ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),

                LocationId = view.LocationId,
                LocationName = view.LocationName,
                LocationPosition = view.LocationPosition,
                LocationDimension = view.LocationDimension,
                StorageDeviceId = view.StorageDeviceId,
                StorageDeviceName = view.StorageDevice.Name,
                StorageModuleName = view.StorageModule?.Name,
                StorageDeviceManufacturer = view.StorageDevice.Manufacturer,
                IsOpenStorageDevice = view.IsOpenStorageDevice,
                IsCoilStorageDevice = view.IsCoilStorageDevice,
                IsControlledStorageModule = view.IsControlledStorageModule,
                StorageModuleOrder = view.StorageModuleOrder,

                AvailableQuantity = view.Quantity,
                UnitOfMeasure = view.DispenseUnit,
                Quantity = CalculateQuantityForPick(view.Quantity, quantity, view.PackageQuantity, view.StorageDevice.DeviceType == DeviceType.Dispenser),
                PackageQuantity = view.PackageQuantity,
                SerialNumbers = view.SerialNumbers?.ToArray(),
                IsSerialized = view.Item.IsSerialized,
                IsAssembly = view.Item.IsAssembly,
                Description = view.Description,
                Capabilities = (long)view.StorageDevice.Capabilities,
                HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                LotNumber = view.LotNumber,
            })
            .SelectMany(x => SplitToSingleDispenseViews(x))
            .ToArray();
        }
    }
}

/*
 * Builds restock data for daily-use items, and also searches items by keyword with a localized
 * description. For one item, the restock method turns each location assignment into a restock
 * view. It keeps locations in order until their free capacity covers the requested quantity, and
 * folds open and coil storage into the first such view. Both methods first read the legacy custom
 * field names and pass them, with each item's custom field values, to
 * CustomFieldsExtensions.ToSFIViews. The restock query is filtered and shaped by lambdas that
 * change captured locals. It must therefore be enumerated once, in order, which the closing ToList
 * does.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.Extensions;
    using Eldatix.TorvaNia.Stock.Lookups;
    using global::System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Available method to manage and obtaining items.
    /// </summary>
    public partial class DailyUseItemService : Contracts.DailyUse.Services.IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// Obtains available items for the restock session.
        /// </summary>
        /// <param name="itemRestockView">ItemRestockView.</param>
        /// <param name="quantity">Quantity.</param>
        /// <param name="includeFilter">IncludeFilter.</param>
        /// <returns>Returns available items for restock.</returns>
        public List<ItemLocationForRestockView> GetAvailableItemsForRestockSession(ItemRestockQuantity itemRestockView, int quantity, Func<IQueryable<ItemLocationAssignment>, IQueryable<ItemLocationAssignment>> includeFilter = null)
        {
            string[] legacyCustomFields = GetLegacyCustomFields();
            List<ItemLocationAssignmentView> assignments = GetItemLocationAssignmentsForRestock(itemRestockView, includeFilter);
            // Barcodes are keyed by item id. The ILookup indexer yields an empty sequence for an
            // unknown key, so the BarCode fallback below gives null instead of throwing when
            // neither the vendor item nor this lookup has a code.
            ILookup<string, string> itemBarCodes = GetItemBarCodes(itemRestockView.ItemId);

            // Shared with the final Select. It holds the view of the first open or coil location,
            // which then gathers the quantities and serial numbers of later open locations.
            // Because it is a local, each call starts with null.
            ItemLocationForRestockView openStorageView = null;

            // Free capacity is MaxQuantity minus the stored Quantity. For coil devices it is
            // rounded down to whole packages: max 25, stored 3, package 5 gives 22 / 5 * 5 = 20.
            // The where clause subtracts this capacity from the captured quantity and adds it
            // back, so it tests the demand still open before this location; a null capacity counts
            // as int.MaxValue. With quantity 10 and capacities 4, 4, 4, 4, it keeps the first
            // three (10, 6 and 2 still open) and drops the fourth (-2 open).
            return (from assignment in assignments
                    let storageDeviceType = assignment.Location.StorageDevice.Type
                    let packageQuantity = assignment.Item.PackageQuantity ?? 1
                    let itemLocationQuantity = assignment.Quantity
                    let locale = CultureInfo.CurrentUICulture.Name
                    let translation = FindItemTranslation(assignment.Item, locale)
                    select new
                    {
                        // The item id comes from the request rather than the assignment, and the
                        // same id is the key later used for the barcode lookup.
                        itemRestockView.ItemId,
                        assignment.Item,
                        assignment.Item.VendorItem,
                        assignment.Item.ManufacturerItem,
                        Description = translation?.TranslationEntry.Translation,
                        assignment.LocationId,
                        LocationName = assignment.Location.DisplayName,
                        LocationPosition = new Dimension
                        {
                            Z = assignment.Location.Z,
                            X = assignment.Location.X,
                            Y = assignment.Location.Y,
                        },
                        LocationDimension = new Dimension
                        {
                            X = assignment.Location.Dimension?.X,
                            Y = assignment.Location.Dimension?.Y,
                            Z = assignment.Location.Dimension?.Z,
                        },
                        AvailableQuantity = assignment.Quantity,
                        StorageModuleName = assignment.Location.StorageModule?.Name,
                        StorageDeviceId = assignment.Location.StorageDevice.Id,
                        StorageDeviceName = assignment.Location.StorageDevice.Name,
                        StorageDeviceManufacturer = assignment.Location.StorageDevice.Manufacturer,
                        IsOpenStorageDevice = storageDeviceType == DeviceType.Open || storageDeviceType == DeviceType.Coil,
                        Quantity = storageDeviceType == DeviceType.Coil
                            ? (assignment.MaxQuantity - itemLocationQuantity) / packageQuantity * packageQuantity
                            : assignment.MaxQuantity - itemLocationQuantity,
                        IsCoilStorageDevice = storageDeviceType == DeviceType.Coil,
                        IsControlledStorageModule = assignment.Location.StorageModule?.IsControlled ?? false,
                        StorageModuleOrder = assignment.Location.StorageModule?.Order ?? 1,
                        assignment.Location.StorageDevice.Capabilities,
                        PackageQuantity = packageQuantity,
                        itemRestockView.SerialNumbers,
                        assignment.Rule,
                    }
                    into view
                    where (quantity -= view.Quantity ?? int.MaxValue) + (view.Quantity ?? int.MaxValue) > 0
                    select new ItemLocationForRestockView
                    {
                        // The query streams, so this projection runs right after the where clause
                        // has subtracted this location's capacity. CalculateQuantityForRestock
                        // therefore receives the demand left after this location: in the example
                        // above, -2 for the third location.
                        ItemId = view.ItemId,
                        ItemExternalId = view.Item.ExternalId,
                        Description = view.Description,
                        ItemName = view.Item.Name,
                        IsSerialized = view.Item.IsSerialized,
                        IsAssembly = view.Item.IsAssembly,
                        ItemType = view.Item.Type,
                        PackageQuantity = view.PackageQuantity,
                        OwnCategory = view.Item.Category?.Name,
                        CustomFieldValues = CustomFieldsExtensions.ToSFIViews(view.Item.CustomFieldValues, legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                        Vendor = view.VendorItem?.VendorName,
                        Manufacturer = view.ManufacturerItem?.ManufacturerName,
                        OrderCode = view.VendorItem?.OrderCode,
                        ServiceCode = view.Item.HasServiceCalibration
                        ? view.Item.ServiceCalibration.Code
                        : null,
                        BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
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
                        Quantity = CalculateQuantityForRestock(quantity, view.Quantity, view.PackageQuantity, view.IsCoilStorageDevice),
                        AvailableQuantity = view.AvailableQuantity,
                        UnitOfMeasure = view.Item.Units?.DispenseUnit,
                        SerialNumbers = view.SerialNumbers,
                        HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                        LotNumber = itemRestockView.LotNumber
                    })
                .Select(x =>
                {
                    // The first open or coil location becomes the aggregate. Its location fields
                    // are cleared so the view stands for the device as a whole rather than for one
                    // slot.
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
                        // Each later open location adds its restock quantity to the aggregate and
                        // merges its serial numbers without duplicates. x is still returned, so
                        // these views also stay in the resulting list.
                        openStorageView.Quantity += x.Quantity;
                        string[] serialNumbers = (openStorageView.SerialNumbers ?? Array.Empty<string>())
                        .Union(x.SerialNumbers ?? Array.Empty<string>()).ToArray();

                        // The aggregate is only overwritten when the union has entries, so a null
                        // SerialNumbers is not replaced by an empty array.
                        if (serialNumbers.Any())
                        {
                            openStorageView.SerialNumbers = serialNumbers;
                        }
                    }

                    // Every element passes through unchanged in position; only the aggregate's
                    // fields are altered by the branches above.
                    return x;
                }).ToList();
        }

        /// <summary>
        /// Finds items matching the keyword and returns list views with descriptions in the
        /// requested locale. All the work runs synchronously, and the list is wrapped in an already
        /// completed task.
        /// </summary>
        public Task<List<ItemLocationAsssigmentForListView>> GetQueryableThatMatchWithView(string keyword, string locale, Func<IQueryable<ItemLocationAssignment>, IQueryable<ItemLocationAssignment>> includeFilter = null)
        {
            string[] legacyCustomFields = GetLegacyCustomFields();
            // ToList materializes the projection, so all item ids are known before the
            // descriptions for them are fetched in a single call.
            var items = SearchItemsByKeyword(keyword, includeFilter)
                .Select(x => new
                {
                    Id = x.ItemId,
                    x.ExternalId,
                    x.Name,
                    x.Type,
                    x.VendorItem,
                    x.ManufacturerItem,
                    x.Category,
                    x.IsSerialized,
                    x.PackageQuantity,
                    x.CustomFieldValues,
                    x.CustomField1,
                    x.CustomField2,
                    x.CustomField3,
                    x.Units,
                    ServiceCode = x.ServiceCalibration.Code
                })
                .ToList();
            // Descriptions are keyed by (item id, locale), which allows both a per-locale lookup
            // and a fallback lookup for the same item.
            ILookup<(string, string), string> translations = GetItemDescriptions(items.Select(x => x.Id));

            // The description comes from the requested locale, otherwise from the "Default" entry.
            // Missing keys give empty sequences, so an item with neither gets null. A null
            // PackageQuantity becomes 1. ServiceCalibration is built fresh on each call with a new
            // GUID id and only the code.
            return Task.FromResult(items.Select(item => new ItemLocationAsssigmentForListView
            {
                Id = item.Id,
                ExternalId = item.ExternalId,
                Name = item.Name,
                Type = item.Type,
                VendorItem = item.VendorItem,
                ManufacturerItem = item.ManufacturerItem,
                Category = item.Category,
                IsSerialized = item.IsSerialized,
                PackageQuantity = item.PackageQuantity ?? 1,
                Units = item.Units,
                Description = translations?[(item.Id, locale)]?.FirstOrDefault()
                    ?? translations?[(item.Id, "Default")]?.FirstOrDefault(),
                CustomFieldValues = CustomFieldsExtensions.ToSFIViews(item.CustomFieldValues, legacyCustomFields, item.CustomField1, item.CustomField2, item.CustomField3),
                ServiceCalibration = new ServiceCalibration { Id = Guid.NewGuid().ToString(), Code = item.ServiceCode }
            }).ToList());
        }
    }
}

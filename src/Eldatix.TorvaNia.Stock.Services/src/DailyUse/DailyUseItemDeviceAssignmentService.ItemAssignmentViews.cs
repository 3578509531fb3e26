/*
 * Builds a device's item assignment list, with stock levels, naming and vendor details, for the
 * daily-use stock screens. It merges assignment rows from two repositories, picks one row per
 * assignment Id, and drops deleted ones. It then joins each row to the item's location
 * assignments, the item entity and the vendor settings. Translations, service codes, categories,
 * barcodes and legacy custom fields are first loaded into in-memory lookups. The projection reads
 * those lookups, so the final query runs in memory and not in the database.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Stock entity service used for performing specific actions on DailyUseItemDeviceAssignment instances.
    /// </summary>
    public partial class DailyUseItemDeviceAssignmentService : StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemDeviceAssignment>, IDailyUseItemDeviceAssignmentService
    {
        /// <summary>Get item locations grouped with min, max and orderpoint</summary>
        /// <param name="deviceId">Location's device id</param>
        /// <param name="locationId">Location's id (for backwards compatibility)</param>
        public IQueryable<DeviceAssignmentView> GetItemAssignmentsViews(string deviceId, string locationId)
        {
            // The current principal's locale picks the preferred translation. The "Default"
            // culture is the fallback.
            var userLocale = Thread.CurrentPrincipal.GetLocale();

            // A null or empty locationId keeps every location on the device. The location
            // assignments are grouped by ItemId so each item's location count and quantity can be
            // summed later. AsEnumerable makes the later join run in memory.
            var assignmentViews = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId).Where(itemLocationAssignment => itemLocationAssignment.LocationId == locationId || locationId == null || locationId == "").GroupBy(itemLocationAssignment => itemLocationAssignment.ItemId).Select(groups => groups).AsEnumerable();

            // Vendor settings are joined later on the vendor item's VendorId. An item with no
            // match gets a null vendorSettings.
            var vendorsSettings = _vendorSettingsRepository.Get();

            // Each source is materialized with ToArray before the in-memory Concat. Type is 1 for
            // daily-use rows and 0 for item device rows. Item device rows always have
            // PendingSynchronization false and use Version as their OrderVersion. Grouping by Id
            // brings together the two rows that describe the same assignment.
            var assignments = Repository.Get().AsNoTracking().Where(assignment => assignment.DeviceId == deviceId)
                          .Select(assignment => new { assignment.Id, assignment.ItemId, assignment.MaxQuantity, assignment.MinQuantity, assignment.OrderPoint, assignment.IsDeleted, assignment.PendingSynchronization, OrderVersion = assignment.LinkedEntityVersion, Type = 1 }).ToArray()
                          .Concat(_itemDeviceAssignmentRepository.Get().AsNoTracking().Where(x => x.DeviceId == deviceId)
                          .Select(assignment => new { assignment.Id, assignment.ItemId, assignment.MaxQuantity, assignment.MinQuantity, assignment.OrderPoint, assignment.IsDeleted, PendingSynchronization = false, OrderVersion = assignment.Version, Type = 0 }).ToArray()).GroupBy(x => x.Id).ToArray();

            // These are the distinct item ids across both sources. They narrow the translation and
            // item queries below.
            var assignmentItemIds = assignments.SelectMany(x => x.Select(y => y.ItemId)).Distinct().ToArray();

            var translationsQuery = _itemTranslationRepository.Get().AsNoTracking().Where(t => t.TranslationEntry.CultureCode == userLocale || t.TranslationEntry.CultureCode == "Default");
            // If the length check fails, neither query is filtered, so all items and all matching
            // translations are loaded.
            IQueryable<Item> itemQuery = _itemRepository.Get();
            // Possible but finally unlikely issue under very rare circumstances:
            // If user is not allowed to take certain items SSO decides to build assignments just for selected few.
            // Finally number of items will be bigger than 1000 (Oracle limits "in" part with 1000 choices).
            // Protected here with a length check.
            if (assignmentItemIds?.Length < 1000)
            {
                translationsQuery = translationsQuery.Where(t => assignmentItemIds.Contains(t.ItemId));
                itemQuery = itemQuery.Where(x => assignmentItemIds.Contains(x.Id)); // in SQL translates to "where ... and Id in (...)"
            }

            // Rows are keyed by ItemId plus culture. A missing key returns an empty sequence, so
            // FirstOrDefault gives null rather than throwing.
            var translations = translationsQuery
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation }).ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);


            // Items are materialized here. Their navigation properties (VendorItem, Units,
            // CustomFieldValues) are then read in memory by the projection.
            var items = itemQuery.ToArray();
            var itemIdsWithServiceCalibration = items.Where(x => x.HasServiceCalibration).Select(x => x.Id).Distinct().ToArray();
            ILookup<string, string> serviceCodes = null;
            // If no item has service calibration, serviceCodes stays null. The projection guards
            // for this with the null-conditional indexer.
            if (itemIdsWithServiceCalibration.Any())
            {
                serviceCodes = _serviceCalibrationRepository.Get().Where(x => itemIdsWithServiceCalibration.Contains(x.Item.Id)).Select(x => new { Id = x.Item.Id, x.Code })
                               .ToLookup(x => x.Id, x => x.Code);
            }

            // Category names for all categories, keyed by Id.
            var categories = _itemCategoryRepository.Get().Select(x => new { x.Id, x.Name }).ToLookup(x => x.Id, x => x.Name);

            // Barcodes from the "Item" code entities. They are used only when the vendor item has
            // no BarCode of its own.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == CodeType.Barcode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // For each Id, a row pending synchronization wins first, then the higher OrderVersion,
            // then Type 1 over Type 0. Example: a daily-use row at version 3 and an item row at
            // version 5 keep the item row, unless the daily-use row is pending. Items with no
            // location group get zero locations and zero quantity. The item != null test turns the
            // item join into an inner join limited to the listed statuses.
            return (from assignment in assignments.Select(x => x.OrderByDescending(y => y.PendingSynchronization).ThenByDescending(y => y.OrderVersion).ThenByDescending(y => y.Type).FirstOrDefault()).Where(instance => !instance.IsDeleted)
                    join itemGroup in assignmentViews on assignment.ItemId equals itemGroup.Key into groups
                    from itemGroup in groups.DefaultIfEmpty()
                    join item in items on assignment.ItemId equals item.Id into views
                    from item in views.DefaultIfEmpty()
                    where item != null && (item.Status == ItemStatus.Active || item.Status == ItemStatus.Approved || item.Status == ItemStatus.Discontinued || item.Status == ItemStatus.EndOfLife || item.Status == ItemStatus.Obsolete)
                    join vendorSettings in vendorsSettings on item.VendorItem?.VendorId equals vendorSettings.Id into joinedVendorsSettings
                    from vendorSettings in joinedVendorsSettings.DefaultIfEmpty()
                    select new DeviceAssignmentView
                    {
                        // Description prefers the user's locale and falls back to "Default".
                        // Without a vendor match, restock without an order follows IsAssembly.
                        // PackageQuantity defaults to 1.
                        Id = assignment.Id,
                        Description = translations[new { assignment.ItemId, CultureCode = userLocale }].FirstOrDefault() ?? translations[new { assignment.ItemId, CultureCode = "Default" }].FirstOrDefault(),
                        ItemId = assignment.ItemId,
                        ItemExternalId = item.ExternalId,
                        OrderCode = item.VendorItem?.OrderCode,
                        BarCode = item.VendorItem?.BarCode ?? itemBarCodes[item.Id].FirstOrDefault(),
                        ServiceCode = serviceCodes?[assignment.ItemId].FirstOrDefault(),
                        ItemName = item.Name,
                        ItemStatus = item.Status,
                        ItemType = item.Type,
                        IsSerialized = item.IsSerialized,
                        IsAssembly = item.IsAssembly,
                        HasLotNumbersTracking = item.HasLotNumbersTracking,
                        HasSpecialHandling = item.HasSpecialHandling,
                        MinQuantity = assignment.MinQuantity,
                        MaxQuantity = assignment.MaxQuantity,
                        OrderPoint = assignment.OrderPoint,
                        Locations = itemGroup?.Count() ?? 0,
                        PhysicalQuantity = itemGroup?.Sum(locationAssignment => locationAssignment.Quantity) ?? 0,
                        IsRestockWithoutOrderAllowed = vendorSettings == null ? item.IsAssembly : vendorSettings.IsRestockWithoutOrderAllowed, // by default allow restock for assemblies
                        CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1, item.CustomField2, item.CustomField3),
                        PackageQuantity = item.PackageQuantity ?? 1,
                        OwnCategory = categories[item.CategoryId].FirstOrDefault(),
                        Vendor = vendorSettings?.Name,
                        Manufacturer = item.ManufacturerItem?.ManufacturerName,
                        UnitOfMeasure = item.Units.DispenseUnit.Value,
                    }).AsQueryable();
        }
    }
}

/*
 * Builds flat stock-report rows, one per item-to-device assignment, with quantities, prices,
 * translations and service data. GetReportingItemAssignments first narrows the location and device
 * assignment queries by the optional filter. It then loads each related set (devices, stocks,
 * items, custom fields, service calibrations, translations, serialized instances, categories,
 * picked durables) into in-memory lookups and joins them per assignment in one loop. The item id
 * set comes from the device assignments, so only items that are assigned to some device are
 * loaded. ItemQuantityCalculator derives every quantity and stock state, and GetItemStockStatus
 * renames that state for output.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Domain.Services;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// Read-only report builder: it holds no per-call state, and every call re-queries all
    /// repositories and keeps nothing between calls.
    /// </summary>
    public sealed class ReportingItemDeviceAssignmentService: IReportingItemDeviceAssignmentService
    {
        /// <summary>
        /// Upper bound on the filter's item id count for applying the item filter in SQL. Lists
        /// this long or longer are not used to filter at all.
        /// </summary>
        private const int ContainsQueryLimit = 100;

        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IStockRepository _stockRepository;
        private readonly IItemRepository _itemRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        /// <summary>
        /// Serves the per-location quantities (item, rule, quantity) that are grouped by device and
        /// item for the quantity calculations.
        /// </summary>
        private readonly IItemLocationAssignmentService _itemLocationAssignmentService;
        /// <summary>
        /// Supplies picked quantities, asked only for durable items.
        /// </summary>
        private readonly IAdministrationPickService _pickService;
		private readonly ICustomFieldService _customFieldService;

        /// <summary>
        /// Keeps each injected dependency as given; the first parameter is the item-device
        /// assignment repository.
        /// </summary>
        public ReportingItemDeviceAssignmentService(IItemDeviceAssignmentRepository repository,
            IDeviceRepository deviceRepository,
            IStockRepository stockRepository,
            IItemRepository itemRepository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IItemCategoryRepository itemCategoryRepository,
            IItemTranslationRepository itemTranslationRepository,
            IServiceCalibrationRepository serviceCalibrationRepository,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            IItemLocationAssignmentService itemLocationAssignmentService,
            IAdministrationPickService pickService,
            ICustomFieldService customFieldService)
        {
            _itemDeviceAssignmentRepository = repository;
            _deviceRepository = deviceRepository;
            _stockRepository = stockRepository;
            _itemRepository = itemRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _itemCategoryRepository = itemCategoryRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _pickService = pickService;
            _customFieldService = customFieldService;
        }

        /// <summary>
        /// Returns one row per device assignment that passes the filter. When populateTranslations
        /// is false, only the caller's locale and "Default" translations are loaded and
        /// ItemDescriptionTranslations stays null. When it is true, every culture is loaded and
        /// listed.
        /// </summary>
        public IReadOnlyCollection<ReportingItemAssignmentView> GetReportingItemAssignments(
            ReportingAssignmentsFilter reportingAssignmentsFilter, bool populateTranslations)
        {
            // The locale from the current thread principal picks the description culture and,
            // without populateTranslations, limits which translations are read.
            var locale = Thread.CurrentPrincipal.GetLocale();

            var assignments = new List<ReportingItemAssignmentView>();
            // Both queries stay deferred here, so the filters below compose into the SQL before
            // anything is run.
            var itemLocationAssignments = _itemLocationAssignmentService.Get();
            var itemDeviceAssignments = _itemDeviceAssignmentRepository.Get();

            // A null filter, null DeviceIds or an empty array skips this step. Location
            // assignments are matched through the device of their storage location, device
            // assignments by their own DeviceId.
            if (reportingAssignmentsFilter?.DeviceIds?.Any() == true)
            {
                itemLocationAssignments = itemLocationAssignments.Where(x => reportingAssignmentsFilter.DeviceIds.Contains(x.Location.StorageDevice.DeviceId));
                itemDeviceAssignments = itemDeviceAssignments.Where(x => reportingAssignmentsFilter.DeviceIds.Contains(x.DeviceId));
            }

            // The item filter applies only below ContainsQueryLimit. For example, 99 ids narrow
            // both queries, while 150 ids leave them unfiltered by item and every item on the
            // chosen devices is reported.
            if (reportingAssignmentsFilter?.ItemIds?.Any() == true && reportingAssignmentsFilter.ItemIds?.Length < ContainsQueryLimit)
            {
                itemLocationAssignments = itemLocationAssignments.Where(x => reportingAssignmentsFilter.ItemIds.Contains(x.ItemId));
                itemDeviceAssignments = itemDeviceAssignments.Where(x => reportingAssignmentsFilter.ItemIds.Contains(x.ItemId));
            }

            // Groups location quantities by device and item internal id. A device with two
            // locations holding the same item gives one key with two entries.
            var stockLocationQuantities = itemLocationAssignments
                .AsNoTracking()
                .Select(x => new
                {
                    x.LocationId,
                    x.ItemId,
                    x.ItemInternalId,
                    x.Rule,
                    x.Quantity,
                    x.Location.StorageDevice.DeviceId,
                })
                .ToLookup(x => new { x.DeviceId, x.ItemInternalId }, x => (x.LocationId, x.ItemId, x.Rule, x.Quantity));

            // The driving set: each element here becomes exactly one report row, so its order is
            // the output order.
            var deviceAssignments = itemDeviceAssignments
                .AsNoTracking()
                .Select(x => new
                {
                    x.Id,
                    x.ItemInternalId,
                    x.ItemId,
                    x.DeviceId,
                    x.OrderPoint,
                    x.MaxQuantity,
                    x.MinQuantity,
                    x.IsConsignment
                })
                .ToArray();

            // Every device and stock is loaded unfiltered. Lookups by Id let the loop use Single,
            // which throws if an id is missing or duplicated.
            var devices = _deviceRepository.Get()
                .AsNoTracking()
                .ToLookup(x => x.Id);

            var stocks = _stockRepository.Get()
                .AsNoTracking()
                .ToLookup(x => x.Id);

            // Internal ids of all assigned items. Duplicates collapse, so an item on three devices
            // is fetched once.
            var itemInternalIds = new HashSet<int>(deviceAssignments
                .Select(x => x.ItemInternalId));

            // Filter receives the id set, a query-side predicate, a projection and a predicate
            // over the projected rows. Only items in itemInternalIds are kept. ToDictionary throws
            // if two rows share an InternalId.
            var items = _itemRepository.Get()
                .AsNoTracking()
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.InternalId),
                x => new {
                    x.Id,
                    x.InternalId,
                    x.Type,
                    x.IsSerialized,
                    x.ExternalId,
                    x.Name,
                    x.CriticalLevel,
                    x.IsAssembly,
                    x.Status,
                    x.CategoryId,
                    x.CustomField1,
                    x.CustomField2,
                    x.CustomField3,
                    x.GLAccount,
                    x.IsQuoted,
                    x.StandardCost,
                    x.VendorItem.PricePerPiece,
                    x.VendorItem.GrossPricePerPiece,
                    x.VendorItem.VendorId,
                    VendorOrderCode = x.VendorItem.OrderCode,
                    x.VendorItem.PurchasePackageQuantity,
                    x.ManufacturerItem.ManufacturerId,
                    ManufacturerOrderCode = x.ManufacturerItem.OrderCode,
                    x.VendorItem.LeadTime,
                    x.Units,
                    x.HasServiceCalibration,
                },
                x => itemInternalIds.Contains(x.InternalId))
                .ToDictionary(x => x.InternalId);

            // Custom field values per item. An item without values maps to an empty sequence in
            // the lookup.
            var customFieldValues = _itemCustomFieldValueRepository.Get()
                .AsNoTracking()
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.ItemInternalId),
                    x => new {x.ItemInternalId, x.CustomFieldId, x.Value},
                    x => itemInternalIds.Contains(x.ItemInternalId))
                .ToLookup(x => x.ItemInternalId, x => new CustomFieldValueView
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });

            // Service calibrations are only looked up for items flagged HasServiceCalibration, so
            // a calibration row on an unflagged item is never shown.
            var itemInternalIdsWithService = new HashSet<int>(items.Values
                .Where(x => x.HasServiceCalibration)
                .Select(x => x.InternalId));

            // Keyed by item internal id with ToDictionary, so a second calibration for the same
            // item throws rather than being picked silently.
            var serviceCalibrations = _serviceCalibrationRepository.Get()
                .AsNoTracking()
                .Filter(itemInternalIdsWithService,
                    x => itemInternalIdsWithService.Contains(x.Item.InternalId),
                    x => new
                    {
                        ItemInternalId = x.Item.InternalId,
                        x.Type,
                        x.Code,
                        x.ServiceVendorId,
                        x.MinQuantityForService,
                        x.LeadTime,
                        x.Price
                    },
                    x => itemInternalIdsWithService.Contains(x.ItemInternalId))
                .ToDictionary(x => x.ItemInternalId);

            // Kept as a query so the optional culture restriction below is added before it runs.
            var itemTranslations = _itemTranslationRepository.Get()
                .AsNoTracking();

            // Restricts to the caller's locale plus the "Default" fallback, the only two cultures
            // read when populateTranslations is false.
            if (!populateTranslations)
                itemTranslations = itemTranslations
                .Where(t => t.TranslationEntry.CultureCode == locale || 
                            t.TranslationEntry.CultureCode == "Default");

            // Keyed by item and culture together, so a description lookup is one probe per
            // culture. A key with no translation yields an empty sequence and FirstOrDefault
            // returns null.
            var translations = itemTranslations
                .Filter(itemInternalIds, t => itemInternalIds.Contains(t.ItemInternalId),
                    x => new
                    {
                        x.ItemInternalId,
                        CultureCode = x.TranslationEntry.CultureCode,
                        Translation = x.TranslationEntry.Translation
                    },
                    t => itemInternalIds.Contains(t.ItemInternalId))
                .ToLookup(t => new { ItemInternalId = t.ItemInternalId, CultureCode = t.CultureCode },
                    t => t.Translation);

            // Serialized instance location and status per item, passed with the location
            // quantities to each quantity calculation.
            var serializedItems = _serializedItemInstanceRepository.Get()
                .AsNoTracking()
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.ItemInternalId),
                    x => new
                    {
                        x.ItemInternalId,
                        x.StockLocationId,
                        x.InstanceStatus,
                    },
                    x => itemInternalIds.Contains(x.ItemInternalId))
                .ToLookup(x => x.ItemInternalId, x => (x.StockLocationId, x.InstanceStatus));

            // Names by category id. SingleOrDefault in the loop gives null for an item whose
            // category is absent.
            var itemCategories = _itemCategoryRepository.Get()
                .AsNoTracking()
                .Select(x => new
                {
                    x.Id,
                    x.Name
                })
                .ToLookup(x => x.Id, x => x.Name);

            // Durable assignments only, as (device, item) pairs, in one call. The items indexer
            // throws KeyNotFoundException if an assignment's item was not loaded, for example when
            // it has no matching item row.
            var durablePicked = _pickService.GetDurableItemsPickedQuantities(deviceAssignments
                .Where(x => items[x.ItemInternalId].Type == ItemType.Durable)
                .Select(x => (x.DeviceId, x.ItemId))
                .ToArray());

			// Custom field definitions, used both for ExtraFields and for filling the legacy
			// custom field slots on each row.
			var customFields = _customFieldService.GetItemCustomFieldViews();
			
            // Joins the preloaded sets per assignment in memory, so the loop runs no further
            // queries apart from whatever the calculator and extension calls do.
            foreach (var deviceAssignment in deviceAssignments)
            {
                // Same precondition as above: every assignment needs its item in items.
                var item = items[deviceAssignment.ItemInternalId];
                // The stock is reached through the device, so each row reports the stock that owns
                // the assigned device.
                var device = devices[deviceAssignment.DeviceId].Single();
                var stock = stocks[device.StockId].Single();

                // Only locations on this device for this item count. Stock of the same item on
                // another device does not feed this row.
                var stockLocationQuantity = stockLocationQuantities[new
                    {
                        deviceAssignment.DeviceId,
                        deviceAssignment.ItemInternalId
                    }]
                    ?.ToArray() ?? Array.Empty<(string LocationId, string ItemId, LocationAssignmentRule Rule, int Quantity)>();

                // Serialized instances are keyed by item only, not by device. Any narrowing to
                // this device's locations is left to ItemQuantityCalculator.
                var serializedItemLocations = serializedItems[deviceAssignment.ItemInternalId]
                    ?.ToArray() ?? Array.Empty<(string StockLocationId, SerializedInstanceStatus? InstanceStatus)>();

                // Null when the item has no calibration or is not flagged HasServiceCalibration,
                // which makes every service field on the row null.
                var serviceCalibration = serviceCalibrations.TryGetValue(deviceAssignment.ItemInternalId, out var serviceCalibrationView)
                    ? serviceCalibrationView
                    : null;

                // An item without custom values gets an empty array, so the ExtraFields and legacy
                // field fill still run.
                var itemCustomFieldValues = customFieldValues[deviceAssignment.ItemInternalId]
                    ?.ToArray() ?? Array.Empty<CustomFieldValueView>();

                // Critical quantity comes from the item's critical level and this assignment's
                // order point.
                var criticalQuantity = ItemQuantityCalculator.CriticalLevel(item.CriticalLevel, deviceAssignment.OrderPoint);

                // The same location and serialized data is split by rule: New, Used, Restricted
                // and ForService, each computed separately.
                var newQuantity = ItemQuantityCalculator.GetQuantity(item.Id, item.Type, item.IsSerialized, stockLocationQuantity,
                    serializedItemLocations, LocationAssignmentRule.New);
                var usedQuantity = ItemQuantityCalculator.GetQuantity(item.Id, item.Type, item.IsSerialized, stockLocationQuantity,
                    serializedItemLocations, LocationAssignmentRule.Used);
                // The refurbished figure is the quantity under the Restricted rule.
                var refurbishedQuantity = ItemQuantityCalculator.GetQuantity(item.Id, item.Type, item.IsSerialized, stockLocationQuantity,
                    serializedItemLocations, LocationAssignmentRule.Restricted);
                var forServiceQuantity = ItemQuantityCalculator.GetQuantity(item.Id, item.Type, item.IsSerialized, stockLocationQuantity,
                    serializedItemLocations, LocationAssignmentRule.ForService);

                // Stock on hand is combined from new, used and refurbished only. The for-service
                // quantity is left out here but used for missingToMax.
                var quantityInStock = ItemQuantityCalculator.CalculateQuantityInStock(newQuantity, usedQuantity, refurbishedQuantity);

                // For non-durable items durablePicked holds no entry for this pair, so the result
                // depends on how GetPickedQuantity treats the item type.
                var pickedQuantity = ItemQuantityCalculator.GetPickedQuantity(deviceAssignment.DeviceId, item.Id, item.Type, durablePicked);
                var isOutOfStock = ItemQuantityCalculator.IsOutOfStock(quantityInStock, item.Type, pickedQuantity);
                // Nullable state. A null result passes null through GetItemStockStatus to
                // ItemStockStatus.
                ItemQuantityState? itemQuantity = ItemQuantityCalculator.CalculateItemQuantityState(quantityInStock, pickedQuantity, criticalQuantity,
                    deviceAssignment.MinQuantity, deviceAssignment.OrderPoint);
                // Distance to the assignment's MaxQuantity, given all four rule quantities and the
                // picked quantity.
                var missingToMax = ItemQuantityCalculator.CalculateMissingToMaxQuantity(deviceAssignment.MaxQuantity, newQuantity, usedQuantity, refurbishedQuantity, forServiceQuantity, pickedQuantity);

                // The description tries the locale first, then "Default". For example, with locale
                // "de-DE" and only a Default entry, the Default text is used; with neither, it is
                // null.
                assignments.Add(new ReportingItemAssignmentView
                {
                    Device = device.Name,
                    DeviceId = deviceAssignment.DeviceId,
                    Id = deviceAssignment.Id,
                    ItemDescription = translations[new { ItemInternalId = item.InternalId, CultureCode = locale }].FirstOrDefault()
                                      ?? translations[new { ItemInternalId = item.InternalId, CultureCode = "Default" }].FirstOrDefault(),
                    ItemDescriptionTranslations = populateTranslations
                        ? translations.Where(x => item.InternalId == x.Key.ItemInternalId)
                            .Select(x => new TranslationUnit
                            {
                                CultureCode = x.Key.CultureCode,
                                Translation = x.FirstOrDefault()
                            })
                            .ToList()
                        : null,
                    ItemId = item.Id,
                    ItemExternalId = item.ExternalId,
                    ItemType = item.Type.ToString(),
                    ItemName = item.Name,
                    ItemStatus = item.Status.ToString(),
                    ItemIsAssembly = item.IsAssembly,
                    ItemIsSerialized = item.IsSerialized,
                    ItemIsQuoted = item.IsQuoted,
                    HasServiceCalibration = item.HasServiceCalibration,
                    MinQuantityForService = serviceCalibration?.MinQuantityForService,
                    ServiceCode = serviceCalibration?.Code,
                    ServiceType = serviceCalibration?.Type?.ToString(),
                    ServiceVendorId = serviceCalibration?.ServiceVendorId,
                    CustomField1 = item.CustomField1,
                    CustomField2 = item.CustomField2,
                    CustomField3 = item.CustomField3,
                    ExtraFields = itemCustomFieldValues.ToDictionary(customFields, true),
                    GLAccount = item.GLAccount,
                    ItemCategoryId = item.CategoryId,
                    ItemCategory = itemCategories[item.CategoryId].SingleOrDefault(),
                    CriticalQuantity = criticalQuantity,
                    QuantityInStock = quantityInStock,
                    NewQuantity = newQuantity,
                    UsedQuantity = usedQuantity,
                    RefurbishedQuantity = refurbishedQuantity,
                    PickedQuantity = pickedQuantity,
                    ForServiceQuantity = forServiceQuantity,
                    PurchasePackageQuantity = item.PurchasePackageQuantity,
                    MissingToMax = missingToMax,
                    IsOutOfStock = isOutOfStock,
                    ItemStockStatus = GetItemStockStatus(itemQuantity?.ToString()),
                    MinQuantity = deviceAssignment.MinQuantity,
                    MaxQuantity = deviceAssignment.MaxQuantity,
                    DispenseUnit = item.Units?.DispenseUnit?.ToString(),
                    PurchaseUnit = item.Units?.PurchaseUnit?.ToString(),
                    DispenseUnitRatio = item.Units?.DispenseUnitRatio,
                    PurchaseUnitRatio = item.Units?.PurchaseUnitRatio,
                    OrderPoint = deviceAssignment.OrderPoint,
                    Price = item.StandardCost,
                    PricePerPiece = item.PricePerPiece,
                    GrossPricePerPiece = item.GrossPricePerPiece,
                    ServicePrice = serviceCalibration?.Price,
                    StockId = stock.Id,
                    StockName = stock.Name,
                    ManufacturerId = item.ManufacturerId,
                    ManufacturerOrderCode = item.ManufacturerOrderCode,
                    VendorId = item.VendorId,
                    OrderCode = item.VendorOrderCode,
                    IsConsignment = deviceAssignment.IsConsignment,
                    LeadTime = item.LeadTime.CalculateNumberOfDays(),
                    ServiceLeadTime = serviceCalibration?.LeadTime.CalculateNumberOfDays()
                }.FillLegacyCustomFields(itemCustomFieldValues, customFields));
            }

            // The list is copied into an array, so callers get a fixed snapshot in assignment
            // order.
            return assignments.ToArray();
        }

        /// <summary>
        /// Maps "warning" in any letter case to "Critical", so "Warning" becomes "Critical". Any
        /// other value, including null, is returned unchanged.
        /// </summary>
        private string GetItemStockStatus(string itemStockStatus)
        {
            return itemStockStatus?.ToLowerInvariant() == "warning"
                ? "Critical"
                : itemStockStatus;
        }
    }
}

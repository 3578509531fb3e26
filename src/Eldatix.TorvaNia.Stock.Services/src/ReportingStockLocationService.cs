/*
 * Builds flat report rows describing stock locations, their assigned items and item details. The
 * single public method first runs several queries and loads the results into in-memory lookups and
 * dictionaries: item translations, location assignments, the items those assignments reference,
 * the items' custom field values, service calibrations, the locations themselves and serialized
 * item instances grouped by location and item. It then walks the loaded locations and joins those
 * collections in memory. A location with no assignments gives one row. A non-serialized assignment
 * gives one row, and a serialized assignment gives one row per distinct lot number. The
 * assignments lookup must be built before the item, custom field and calibration queries, because
 * it supplies the internal item ids they are restricted to and the location ids used by the item
 * filters. The only shared state is the lazily resolved time zone, which is used to localize
 * last-inventory timestamps.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Security;
using System;
using System.Linq;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using System.Data.Entity;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// Holds no state between calls except the time zone, so each report call issues its own
    /// queries and builds its lookups from scratch.
    /// </summary>
    public sealed class ReportingStockLocationService : Contracts.Administration.Services.IReportingStockLocationService
    {
        /// <summary>
        /// Injected repositories and services; each is only read from, and each is queried once per
        /// report call.
        /// </summary>
        private readonly IItemLocationAssignmentService _locationAssignmentService;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IStockLocationRepository _stockLocationRepository;
        private readonly ICustomFieldService _customFieldService;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;

        /// <summary>
        /// Resolved on first use and then cached for the lifetime of this instance, so a later
        /// change to the configured time zone is not seen by an existing instance.
        /// </summary>
        private readonly Lazy<TimeZoneInfoView> _timeZoneLazy;

        /// <summary>
        /// Stores the dependencies without querying anything; the general settings service is only
        /// wrapped, not called, here.
        /// </summary>
        public ReportingStockLocationService(IItemLocationAssignmentService itemLocationAssignmentService, ISerializedItemInstanceRepository serializedItemInstanceRepository, IStockLocationRepository stockLocationRepository, ICustomFieldService customFieldService, 
            IItemTranslationRepository itemTranslationRepository, IItemRepository itemRepository, IServiceCalibrationRepository serviceCalibrationRepository, IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            IGeneralSettingsService generalSettingsService)
        {
            _locationAssignmentService = itemLocationAssignmentService;            
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _stockLocationRepository = stockLocationRepository;
            _customFieldService = customFieldService;
            _itemTranslationRepository = itemTranslationRepository;
            _itemRepository = itemRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;

            // CurrentTimeZone is passed as a method group, so it runs only the first time
            // _timeZoneLazy.Value is read, which happens only when an assignment has a
            // LastInventory value.
            _timeZoneLazy = new Lazy<TimeZoneInfoView>(generalSettingsService.CurrentTimeZone);
        }

        /// <summary>
        /// reportingLocationsFilter may be null, and any null or empty list inside it means no
        /// restriction on that field. populateTranslations chooses between loading every culture's
        /// translations and loading only the current locale plus "Default".
        /// </summary>
        public IReadOnlyCollection<ReportingStockLocationsView> GetReportingStockLocations(ReportingLocationsFilter reportingLocationsFilter, bool populateTranslations)
        {
            // Rows are appended in the order locations come back from the query and assignments
            // come back from the lookup; no explicit sort is applied.
            var resultList = new List<ReportingStockLocationsView>();
            // The locale comes from the current thread principal, so the description language
            // follows the calling user rather than a parameter.
            var locale = Thread.CurrentPrincipal.GetLocale();

            //get translations for items
            var itemTranslationsQuery = _itemTranslationRepository
                .Get()                
                .AsNoTracking();

            // ItemDescription needs only the locale and "Default" entries, so without the full
            // translation list the query is narrowed to those two cultures. With
            // populateTranslations set, every culture is loaded to fill
            // ItemDescriptionTranslations.
            if (!populateTranslations)
            {
                itemTranslationsQuery = itemTranslationsQuery.Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default");
            }

            // ItemIds are compared with the item's ExternalId, not its internal id. When both
            // ItemIds and ItemNames are given, the two Where clauses combine as AND.
            if (reportingLocationsFilter?.ItemIds != null && reportingLocationsFilter.ItemIds.Any())
            {
                itemTranslationsQuery = itemTranslationsQuery.Where(x => reportingLocationsFilter.ItemIds.Contains(x.Item.ExternalId));
            }
            if (reportingLocationsFilter?.ItemNames != null && reportingLocationsFilter.ItemNames.Any())
            {
                itemTranslationsQuery = itemTranslationsQuery.Where(x => reportingLocationsFilter.ItemNames.Contains(x.Item.Name));
            }

            // ToLookup runs the query here. The key pairs ItemId with CultureCode, and a missing
            // key yields an empty sequence, so FirstOrDefault returns null and the description
            // falls back to the "Default" entry.
            var itemTranslations = itemTranslationsQuery
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .ToLookup(t => new { ItemId = t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            //get all assigned locations
            var assignmentsQuery = _locationAssignmentService.Get();

            // The same item filters are applied to the assignments, so the later location
            // restriction at the item-filter check only sees locations that hold a matching item.
            if (reportingLocationsFilter?.ItemIds != null && reportingLocationsFilter.ItemIds.Any())
            {
                assignmentsQuery = assignmentsQuery.Where(x => reportingLocationsFilter.ItemIds.Contains(x.Item.ExternalId));
            }
            if (reportingLocationsFilter?.ItemNames != null && reportingLocationsFilter.ItemNames.Any())
            {
                assignmentsQuery = assignmentsQuery.Where(x => reportingLocationsFilter.ItemNames.Contains(x.Item.Name));
            }

            // Grouped by LocationId, because one location can hold several assignments. The query
            // runs here, and the lookup also provides the location ids used when item filters are
            // present.
            var locations = assignmentsQuery
                .Select(x => new { x.ItemInternalId, x.LocationId, x.ItemId, x.Rule, x.MaxQuantity, x.Quantity, x.LastInventory, x.LotNumber })
                .AsNoTracking()
                .ToLookup(x => x.LocationId);

            //get items
            var itemInternalIds = new HashSet<int>(locations.SelectMany(x => x.Select(y => y.ItemInternalId)));
            // Only items referenced by the loaded assignments are fetched, projected to the
            // columns the rows need. This includes vendor, manufacturer and unit data reached
            // through navigation properties.
            var itemsQuery = _itemRepository
                .Get()
                .AsNoTracking()
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.InternalId), x => new
                {
                    x.InternalId,
                    x.Name,
                    x.ExternalId,
                    ManufacturerId = x.ManufacturerItem.ManufacturerId,
                    ManufacturerOrderCode = x.ManufacturerItem.OrderCode,
                    LeadTime = x.VendorItem.LeadTime,
                    OrderCode = x.VendorItem.OrderCode,
                    VendorId = x.VendorItem.VendorId,
                    x.VendorItem.PurchasePackageQuantity,
                    x.VendorItem.PricePerPiece,
                    x.VendorItem.GrossPricePerPiece,
                    x.Units,
                    x.HasServiceCalibration,
                }, x => itemInternalIds.Contains(x.InternalId));

            // Keyed by InternalId. The loop later indexes this dictionary directly, so every
            // assignment's ItemInternalId must match an item here, or the indexer throws
            // KeyNotFoundException.
            var items = itemsQuery.AsEnumerable().ToDictionary(x => x.InternalId, x => x);

            //get item custom field values
            var itemCustomFieldValues = _itemCustomFieldValueRepository
                .Get()     
                .AsNoTracking()                
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.ItemInternalId), x => new { x.ItemInternalId, x.CustomFieldId, x.Value }, x => itemInternalIds.Contains(x.ItemInternalId))
                .AsEnumerable()
                .ToLookup(x => x.ItemInternalId, x => new CustomFieldValueView() { CustomFieldId = x.CustomFieldId, Value = x.Value });

            //get service calibration
            var itemInternalIdsWithService = new HashSet<int>(items.Where(x => x.Value.HasServiceCalibration).Select(x => x.Key));
            // Queried only for items flagged HasServiceCalibration. ToDictionary allows one
            // calibration per item, and a second calibration row for the same item would throw
            // ArgumentException.
            var services = _serviceCalibrationRepository
                .Get()
                .AsNoTracking()
                .Filter(itemInternalIdsWithService, x => itemInternalIdsWithService.Contains(x.Item.InternalId), x => new { ItemInternalId = x.Item.InternalId, x.Type, x.Code, x.ServiceVendorId, x.MinQuantityForService, x.LeadTime, x.Price }, x => itemInternalIdsWithService.Contains(x.ItemInternalId))
                .AsEnumerable()
                .ToDictionary(x => x.ItemInternalId, x => x);

            //Get all locations
            var unmanagedLocationsQuery = _stockLocationRepository.Get().Select(x =>
                new
                {
                    x.Id,
                    x.Name,
                    StockId = x.StorageDevice.Device.StockId,
                    StockName = x.StorageDevice.Device.Stock.Name,
                    x.StorageDevice.DeviceId,
                    DeviceName = x.StorageDevice.Device.Name,
                    x.StorageDeviceId,
                    StorageDeviceName = x.StorageDevice.Name,
                    StorageDeviceType = x.StorageDevice.DeviceType,
                    x.StorageModuleId,
                    StorageModuleName = x.StorageModule.Name,
                    IsCloud = x.StorageDevice.Device.IsCloud
                });

            // With any item filter present, locations are limited to those that have a matching
            // assignment, so empty locations drop out of the report. For example, ItemNames ["X"]
            // with X assigned only at location 7 leaves only location 7. A filter that matches
            // nothing leaves locationIds empty, so no locations are returned.
            if ((reportingLocationsFilter?.ItemIds != null && reportingLocationsFilter.ItemIds.Any())
                || (reportingLocationsFilter?.ItemNames != null && reportingLocationsFilter.ItemNames.Any()))
            {
                var locationIds = locations.Select(x => x.Key).ToArray();
                unmanagedLocationsQuery = unmanagedLocationsQuery.Where(x => locationIds.Contains(x.Id));
            }

            // Device and stock name filters compare against the projected names and apply whether
            // or not item filters are present.
            if (reportingLocationsFilter?.DeviceNames != null && reportingLocationsFilter.DeviceNames.Any())
            {
                unmanagedLocationsQuery = unmanagedLocationsQuery.Where(x => reportingLocationsFilter.DeviceNames.Contains(x.DeviceName));
            }
            if (reportingLocationsFilter?.StockNames != null && reportingLocationsFilter.StockNames.Any())
            {
                unmanagedLocationsQuery = unmanagedLocationsQuery.Where(x => reportingLocationsFilter.StockNames.Contains(x.StockName));
            }

            // The location query runs here. Every later step works on this array and the in-memory
            // lookups, with no further round trips except the custom field views and serialized
            // instances.
            var unmanagedLocations = unmanagedLocationsQuery.AsNoTracking().ToArray();

            //Get extra fields to add for listing
            var itemCustomFieldViews = _customFieldService.GetItemCustomFieldViews();

            //Get serialized items
            var serializedItemInstances = _serializedItemInstanceRepository.Get()
                .AsNoTracking()                
                .Where(x => x.StockLocationId != null)
                .Select(x => new { x.StockLocationId, x.ItemId, x.LotNumber })
                .GroupBy(x => new
                {
                    LocationId = x.StockLocationId,
                    x.ItemId
                })
                .ToLookup(x => x.Key);

            //Process all locations
            foreach (var unmanagedLocation in unmanagedLocations)
            {
                // A location present in the assignments lookup produces rows only for its
                // assignments and never the empty-location row; the continue after the assignment
                // loop skips that row.
                if (locations.Contains(unmanagedLocation.Id))
                {
                    foreach (var assignment in locations[unmanagedLocation.Id])
                    {
                        var item = items[assignment.ItemInternalId];
                        // When the item has no calibration, serviceCalibration is null and every
                        // Service* column below becomes null.
                        var serviceCalibration = services.TryGetValue(assignment.ItemInternalId, out var outValue) ? outValue : null;
                        // The lookup indexer already returns an empty sequence for a missing item,
                        // so the fallback only covers a null result.
                        var itemExtraFields = itemCustomFieldValues[assignment.ItemInternalId] ?? Array.Empty<CustomFieldValueView>();

                        // The probe key is a new anonymous object with the same property names and
                        // order as the GroupBy key. Anonymous types compare by value, so this
                        // matches the group for this location and item.
                        if (serializedItemInstances.Contains(new { LocationId = unmanagedLocation.Id, ItemId = assignment.ItemId}))
                        {
                            // Each key holds exactly one group, because the lookup was built over
                            // GroupBy output on the same key. First therefore yields the
                            // serialized instances for this location and item.
                            var serializedGroup = serializedItemInstances[new { LocationId = unmanagedLocation.Id, ItemId = assignment.ItemId}].First();
                            // One row per distinct lot number. PhysicalQuantity counts the
                            // instances with that lot; for example, lots A, A, B give two rows
                            // with quantities 2 and 1. A null lot number counts as its own
                            // distinct value.
                            foreach (var lotNumber in serializedGroup.Select(x => x.LotNumber).Distinct())
                            {
                                // Location and item columns match the non-serialized row. Only
                                // PhysicalQuantity and LotNumber come from the serialized
                                // instances instead of the assignment, and the view returned by
                                // FillLegacyCustomFields is what gets stored.
                                var view = new ReportingStockLocationsView()
                                {
                                    Id = unmanagedLocation.Id,
                                    LocationName = unmanagedLocation.Name,
                                    StockId = unmanagedLocation.StockId,
                                    StockName = unmanagedLocation.StockName,
                                    DeviceId = unmanagedLocation.DeviceId,
                                    DeviceName = unmanagedLocation.DeviceName,
                                    StorageDeviceId = unmanagedLocation.StorageDeviceId,
                                    StorageDeviceName = unmanagedLocation.StorageDeviceName,
                                    StorageDeviceType = unmanagedLocation.StorageDeviceType.ToString(),
                                    StorageModuleId = unmanagedLocation.StorageModuleId,
                                    StorageModule = unmanagedLocation.StorageModuleName,
                                    IsCloud = unmanagedLocation.IsCloud,
                                    HasItemsAssigned = true,
                                    LastInventory = assignment.LastInventory,
                                    ItemId = assignment.ItemId,
                                    ItemExternalId = item.ExternalId,
                                    ItemName = item.Name,
                                    ItemLocationRule = assignment.Rule.ToString(),                                    
                                    ItemDescription = itemTranslations[new { assignment.ItemId, CultureCode = locale }]?.FirstOrDefault() ?? itemTranslations[new { assignment.ItemId, CultureCode = "Default" }]?.FirstOrDefault(),
                                    ItemDescriptionTranslations = populateTranslations ? itemTranslations.Where(y => assignment.ItemId == y.Key.ItemId).Select(x => new TranslationUnit() { CultureCode = x.Key.CultureCode, Translation = x.FirstOrDefault() }).ToList() : null,
                                    PhysicalMaxQuantity = assignment.MaxQuantity,
                                    PhysicalQuantity = serializedGroup.Count(x => x.LotNumber == lotNumber),
                                    VendorId = item.VendorId,
                                    ManufacturerId = item.ManufacturerId,
                                    ManufacturerItemId = item.ManufacturerOrderCode,
                                    OrderCode = item.OrderCode,
                                    DispenseUnit = item.Units?.DispenseUnit != null ? item.Units.DispenseUnit.ToString() : null,
                                    PurchaseUnit = item.Units?.PurchaseUnit != null ? item.Units.PurchaseUnit.ToString() : null,
                                    DispenseUnitRatio = item.Units?.DispenseUnitRatio,
                                    PurchaseUnitRatio = item.Units?.PurchaseUnitRatio,
                                    PurchasePackageQuantity = item.PurchasePackageQuantity,
                                    ExtraFields = itemExtraFields.ToDictionary(itemCustomFieldViews, true),
                                    ServiceCode = serviceCalibration?.Code,
                                    ServiceType = serviceCalibration?.Type?.ToString(),
                                    ServiceVendorId = serviceCalibration?.ServiceVendorId,
                                    MinQuantityForService = serviceCalibration?.MinQuantityForService,
                                    ServicePrice = serviceCalibration?.Price,
                                    PricePerPiece = item.PricePerPiece,
                                    GrossPricePerPiece = item.GrossPricePerPiece,
                                    LeadTime = item.LeadTime?.CalculateNumberOfDays(),
                                    ServiceLeadTime = serviceCalibration?.LeadTime?.CalculateNumberOfDays(),
                                    LotNumber = lotNumber
                                }.FillLegacyCustomFields(itemExtraFields, itemCustomFieldViews);

                                // LastInventory is converted with the configured time zone id and
                                // its daylight-saving flag. The first conversion in the instance's
                                // lifetime triggers the settings lookup behind _timeZoneLazy.
                                if (assignment.LastInventory.HasValue)
                                    view.LastInventoryLocal = assignment.LastInventory.Value.GetCurrentDateTimeOffset(_timeZoneLazy.Value.Id, _timeZoneLazy.Value.SupportDaylightSaving);

                                resultList.Add(view);
                            }
                            // Skips the assignment-based row, so a serialized item at a location
                            // is reported only by lot and never also with the assignment's own
                            // Quantity.
                            continue;
                        }

                        // The non-serialized path gives exactly one row per assignment, taking
                        // quantity and lot number straight from the assignment record.
                        var assignmentView = new ReportingStockLocationsView()
                        {
                            Id = unmanagedLocation.Id,
                            LocationName = unmanagedLocation.Name,
                            StockId = unmanagedLocation.StockId,
                            StockName = unmanagedLocation.StockName,
                            DeviceId = unmanagedLocation.DeviceId,
                            DeviceName = unmanagedLocation.DeviceName,
                            StorageDeviceId = unmanagedLocation.StorageDeviceId,
                            StorageDeviceName = unmanagedLocation.StorageDeviceName,
                            StorageDeviceType = unmanagedLocation.StorageDeviceType.ToString(),
                            StorageModuleId = unmanagedLocation.StorageModuleId,
                            StorageModule = unmanagedLocation.StorageModuleName,
                            IsCloud = unmanagedLocation.IsCloud,
                            HasItemsAssigned = true,
                            LastInventory = assignment.LastInventory,
                            ItemId = assignment.ItemId,
                            ItemExternalId = item.ExternalId,
                            ItemName = item.Name,
                            ItemLocationRule = assignment.Rule.ToString(),
                            ItemDescription = itemTranslations[new { assignment.ItemId, CultureCode = locale }]?.FirstOrDefault() ?? itemTranslations[new { assignment.ItemId, CultureCode = "Default" }]?.FirstOrDefault(),
                            ItemDescriptionTranslations = populateTranslations ? itemTranslations.Where(y => assignment.ItemId == y.Key.ItemId).Select(x => new TranslationUnit() { CultureCode = x.Key.CultureCode, Translation = x.FirstOrDefault() }).ToList() : null,
                            PhysicalMaxQuantity = assignment.MaxQuantity,
                            PhysicalQuantity = assignment.Quantity,
                            VendorId = item.VendorId,
                            ManufacturerId = item.ManufacturerId,
                            ManufacturerItemId = item.ManufacturerOrderCode,
                            OrderCode = item.OrderCode,
                            DispenseUnit = item.Units?.DispenseUnit != null ? item.Units.DispenseUnit.ToString() : null,
                            PurchaseUnit = item.Units?.PurchaseUnit != null ? item.Units.PurchaseUnit.ToString() : null,
                            DispenseUnitRatio = item.Units?.DispenseUnitRatio,
                            PurchaseUnitRatio = item.Units?.PurchaseUnitRatio,
                            PurchasePackageQuantity = item.PurchasePackageQuantity,
                            ExtraFields = itemExtraFields.ToDictionary(itemCustomFieldViews, true),
                            ServiceCode = serviceCalibration?.Code,
                            ServiceType = serviceCalibration?.Type?.ToString(),
                            ServiceVendorId = serviceCalibration?.ServiceVendorId,
                            MinQuantityForService = serviceCalibration?.MinQuantityForService,
                            ServicePrice = serviceCalibration?.Price,
                            PricePerPiece = item.PricePerPiece,
                            GrossPricePerPiece = item.GrossPricePerPiece,
                            LeadTime = item.LeadTime?.CalculateNumberOfDays(),
                            ServiceLeadTime = serviceCalibration?.LeadTime?.CalculateNumberOfDays(),
                            LotNumber = assignment.LotNumber

                        }.FillLegacyCustomFields(itemExtraFields, itemCustomFieldViews);

                        // Same localization as the serialized path; rows without a LastInventory
                        // value leave LastInventoryLocal unset.
                        if (assignment.LastInventory.HasValue)
                            assignmentView.LastInventoryLocal = assignment.LastInventory.Value.GetCurrentDateTimeOffset(_timeZoneLazy.Value.Id, _timeZoneLazy.Value.SupportDaylightSaving);

                        resultList.Add(assignmentView);
                        continue;
                    }
                    // Prevents a location that has assignments from also receiving the
                    // empty-location row below.
                    continue;
                }

                // Locations without assignments get one row with item, quantity and service
                // columns left at their defaults. ExtraFields is built from an empty value array
                // against the same custom field views as the item rows.
                resultList.Add(
                    new ReportingStockLocationsView()
                    {
                        Id = unmanagedLocation.Id,
                        LocationName = unmanagedLocation.Name,
                        StockId = unmanagedLocation.StockId,
                        StockName = unmanagedLocation.StockName,
                        DeviceId = unmanagedLocation.DeviceId,
                        DeviceName = unmanagedLocation.DeviceName,
                        StorageDeviceId = unmanagedLocation.StorageDeviceId,
                        StorageDeviceName = unmanagedLocation.StorageDeviceName,
                        StorageDeviceType = unmanagedLocation.StorageDeviceType.ToString(),
                        StorageModuleId = unmanagedLocation.StorageModuleId,
                        StorageModule = unmanagedLocation.StorageModuleName,
                        IsCloud = unmanagedLocation.IsCloud,
                        HasItemsAssigned = false,
                        ExtraFields = Array.Empty<ItemCustomFieldValue>().ToDictionary(itemCustomFieldViews, true),
                    });
            }

            // The result is a materialized list exposed as read-only, and it is empty when no
            // location passes the filters.
            return resultList;
        }
    }
}

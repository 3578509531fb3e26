/*
 * Builds the flat, read-only list shown in the stock administration item grid. Item rows come from
 * the category service and are cut down in memory to those the current principal may read. Their
 * internal ids then drive batched lookups of device assignments, custom field values, calibration
 * codes and translated descriptions, and each row is joined with these in memory. No state is kept
 * between calls, and the repositories are only read, with change tracking off.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using System.Data.Entity;
using System.Collections.Generic;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Security;
using System.Threading;
using System;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Read-only query service; it holds only injected dependencies and no per-call state.
    /// </summary>
    public sealed class AdministrationItemListViewService : IAdministrationItemListViewService
    {
        private readonly IAdministrationItemService _itemService;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IAccessControlProvider _accessControlProvider;
        public AdministrationItemListViewService(
            IAdministrationItemService itemService,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            IServiceCalibrationRepository serviceCalibrationRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IItemTranslationRepository itemTranslationRepository,
            IAccessControlProvider accessControlProvider
            )
        {
            _itemService = itemService;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _accessControlProvider = accessControlProvider;
        }

        /// <summary>
        /// Materializes every item matched by the filter once, then runs four side queries keyed by
        /// the surviving ids and joins them with the items in memory.
        /// </summary>
        public IReadOnlyCollection<ItemListView> GetItewListView(ItemFilter filter)
        {
            // AsEnumerable ends the database query, so the access check runs in memory for each
            // projected row with Thread.CurrentPrincipal and the item Id. The later queries only
            // use ids that passed it.
            var itemWithView = _itemService.GetItemsFromCategory(filter).AsNoTracking().Select(x => new
            {
                x.Id,
                x.InternalId,
                x.Name,
                x.ExternalId,
                x.Type,
                x.IsQuoted,
                x.IsSerialized,
                x.Status,
                x.CategoryId,
                x.Classification,
                x.GtcClassification,
                x.PackageQuantity,
                x.IsAssembly,
                ManufacturerId = x.ManufacturerItem.ManufacturerId,
                ManufacturerOrderCode = x.ManufacturerItem.OrderCode,
                VendorId = x.VendorItem.VendorId,
                VendorOrderCode = x.VendorItem.OrderCode,
                BarCode = x.VendorItem.BarCode,
                x.HasServiceCalibration,
                x.Source,
                x.CreatedOn,
                x.HasLotNumbersTracking
            }).AsEnumerable().Where(x => _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "Get", x.Id)).ToArray();

            // Items are keyed by InternalId here, but translations use Id. An empty set still
            // flows through the Filter calls below.
            var itemInternalIds = itemWithView.Select(x => x.InternalId).ToHashSet();

            // Holds the item internal ids that have at least one device assignment. IsInDevice is
            // a set membership test against it.
            var isInDeviceCache = _itemDeviceAssignmentRepository.Get().AsNoTracking().Filter(itemInternalIds, x => itemInternalIds.Contains(x.ItemInternalId), x => x.ItemInternalId, x => itemInternalIds.Contains(x)).ToHashSet();                       

            // An ILookup returns an empty sequence for a missing key, so an item with no custom
            // field values gets an empty array rather than null.
            var itemCustomFields = _itemCustomFieldValueRepository.Get().AsNoTracking()
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.ItemInternalId),
                x => new { x.ItemInternalId, x.CustomFieldId, x.Value }, x => itemInternalIds.Contains(x.ItemInternalId))
                .ToLookup(x => x.ItemInternalId, x => new CustomFieldValueView()
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });

            // Only items flagged HasServiceCalibration are looked up, so unflagged items never get
            // a calibration code even if rows exist.
            var itemInternalIdsWithService = itemWithView.Where(x => x.HasServiceCalibration).Select(x => x.InternalId)
                .ToHashSet();

            // ToDictionary throws ArgumentException if two calibration rows share one item
            // internal id, so this expects at most one calibration per item.
            var servicedItems = _serviceCalibrationRepository.Get().AsNoTracking()
                .Filter(itemInternalIdsWithService, x => itemInternalIdsWithService.Contains(x.Item.InternalId), x => new
                {
                    ItemInternalId = x.Item.InternalId,
                    x.Code
                }, x => itemInternalIdsWithService.Contains(x.ItemInternalId))
                .ToDictionary(x => x.ItemInternalId, x => x.Code);
            // The locale is read from the same principal used for the access check.
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Two cultures are loaded, the user's locale and "Default", so a description can fall
            // back to the default text.
            var translationsQuery = _itemTranslationRepository.Get().AsNoTracking().Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default");

            // Below 1000 items the query is limited to their ids. At 999 items it filters by those
            // 999 ids; at 1000 or more, every translation in the two cultures is loaded and
            // matched in memory.
            if(itemWithView.Count() < 1000)
            {
                // Distinct keeps duplicate ids out of the Contains list.
                var itemIds = itemWithView.Select(x => x.Id).Distinct().ToArray();
                translationsQuery = translationsQuery.Where(t => itemIds.Contains(t.ItemId));
            }

            // The anonymous key compares by value, so an ItemId and CultureCode pair built later
            // finds the same group.
            var translations = translationsQuery.Select(t => new
            {
                ItemId = t.ItemId,
                CultureCode = t.TranslationEntry.CultureCode,
                Translation = t.TranslationEntry.Translation
            }).ToLookup(t => new { ItemId = t.ItemId, CultureCode = t.CultureCode }, t => t.Translation);

            // Each description uses the first locale translation, else the first "Default" one,
            // else null. ImportedOn and IsFromExternalSource both depend on Source ordering at or
            // above Notification.
            return itemWithView.Select(x =>
             new ItemListView
             {
                 Id = x.Id,
                 ItemName = x.Name,
                 ItemExternalId = x.ExternalId,
                 ItemType = x.Type,
                 ItemDescription = translations[new { ItemId = x.Id, CultureCode = locale }].FirstOrDefault() ?? translations[new { ItemId = x.Id, CultureCode = "Default" }].FirstOrDefault(),
                 PackageQuantity = x.PackageQuantity,
                 IsQuoted = x.IsQuoted,
                 IsSerialized = x.IsSerialized,
                 Status = x.Status,
                 CategoryId = x.CategoryId,
                 Classification = x.Classification,
                 GtcClassification = x.GtcClassification,
                 CustomFieldValues = itemCustomFields[x.InternalId].ToArray() ?? Array.Empty<CustomFieldValueView>(),
                 IsAssembly = x.IsAssembly,
                 ManufacturerId = x.ManufacturerId,
                 ManufacturerOrderCode = x.ManufacturerOrderCode,
                 VendorId = x.VendorId,
                 VendorOrderCode = x.VendorOrderCode,
                 VendorBarCode = x.BarCode,
                 ServiceCalibrationCode = servicedItems.TryGetValue(x.InternalId, out var code) ? code : null,
                 ImportedOn = x.Source >= Eldatix.TorvaNia.Stock.Lookups.ItemSource.Notification ? x.CreatedOn : null,
                 IsFromExternalSource = x.Source >= Eldatix.TorvaNia.Stock.Lookups.ItemSource.Notification,
                 IsInDevice = isInDeviceCache.Contains(x.InternalId),
                 HasLotNumbersTracking = x.HasLotNumbersTracking,
             }).ToArray();
        }
    }
}

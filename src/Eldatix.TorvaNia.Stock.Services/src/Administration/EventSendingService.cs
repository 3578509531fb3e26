/*
 * Builds withdrawal or placement daily-use events for item-location assignments and inserts each
 * one through the event service that matches the event type. For a batch, SendMany loads only the
 * rows it needs, keyed by the batch's item and location ids: items, consignment device
 * assignments, translations and locations. Categories are loaded lazily. General settings,
 * vendors, vendor currencies and manufacturers are fetched on the first call and kept in fields
 * for later calls on the same instance. Each event combines the assignment, the caller's
 * quantities and the current principal's identity with these lookups. Send wraps a single entry
 * and passes it to SendMany.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Keeps master data and general settings in instance fields once they are first loaded and
    /// never reloads them, so later calls reuse the values read by the first SendMany.
    /// </summary>
    public class EventSendingService : IEventSendingService
    {
        private readonly IPlacementEventService _placementEventService;
        private readonly IWithdrawEventService _withdrawEventService;
        private readonly IItemDeviceAssignmentRepository _deviceAssignmentRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IStockLocationRepository _stockLocationRepository;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly ICustomFieldService _customFieldService;
        private readonly Lazy<IMasterDataClient> _masterDataClientLazy;
        private readonly IGeneralSettingsService _generalSettingsService;
        /// <summary>
        /// Manufacturers keyed by their Id, filled on the first SendMany that finds it null.
        /// </summary>
        private Dictionary<string, ManufacturerProxy> manufacturersCache;
        private Dictionary<string, VendorProxy> vendorsCache;
        /// <summary>
        /// Keyed by vendor id, because the loop looks entries up with the item's VendorId.
        /// </summary>
        private IReadOnlyDictionary<string, CurrencyProxy> currenciesCache;
        private readonly Lazy<ItemSettings> _itemSettings;
        private GeneralSettingGroup generalSettingGroup;
        /// <summary>
        /// Default currency name and position, used for an event when the item's vendor has no
        /// currency entry.
        /// </summary>
        string _generalCurrency;
        string _generalCurrencyPosition;

        /// <summary>
        /// The client is created by the factory only when this property is first read, which
        /// happens when one of the master data caches is still null.
        /// </summary>
        private IMasterDataClient MasterDataClient => _masterDataClientLazy.Value;

        public EventSendingService(IItemDeviceAssignmentRepository deviceAssignmentRepository,
            IItemRepository itemRepository,
            IStockLocationRepository stockLocationRepository,
            IItemCategoryRepository itemCategoryRepository,
            IItemTranslationRepository itemTranslationRepository,
            ICustomFieldService customFieldService,
            IStockSettingService stockSettings,
            IPlacementEventService placementEventService,
            IWithdrawEventService withdrawEventService,
            IMasterDataClientFactory masterDataClientFactory,
            IGeneralSettingsService generalSettingsService)
        {
            _deviceAssignmentRepository = deviceAssignmentRepository;
            _itemRepository = itemRepository;
            _stockLocationRepository = stockLocationRepository;
            _itemCategoryRepository = itemCategoryRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldService = customFieldService;
            _placementEventService = placementEventService;
            _withdrawEventService = withdrawEventService;
            _masterDataClientLazy = new Lazy<IMasterDataClient>(masterDataClientFactory.Create);
            _generalSettingsService = generalSettingsService;

            _itemSettings = new Lazy<ItemSettings>(() => stockSettings.GetStockAdministrationSettingGroup().ItemSettings);
        }

        /// <summary>
        /// A null lotNumber does not stay null on the event: when the event is built it falls back
        /// to the assignment's own LotNumber.
        /// </summary>
        public void Send<T>(ItemLocationAssignment assignment, int quantity, int previousQuantity, string serialNumber = null, string lotNumber = null)
            where T : DailyUseEvent, new()
        {
            SendMany<T>(new[] { (assignment, quantity, previousQuantity, serialNumber, lotNumber) });
        }

        public void SendMany<T>(IReadOnlyCollection<(ItemLocationAssignment assignment, int quantity, int previousQuantity, string serialNumber, string lotNumber)> eventsInfo)
            where T : DailyUseEvent, new()
        {
            // Any DataUseEvent subtype other than WithdrawEvent or PlacementEvent throws here,
            // before any repository or master data access.
            var isWithdrawal = typeof(T) == typeof(WithdrawEvent);
            if (!isWithdrawal && typeof(T) != typeof(PlacementEvent))
            {
                throw new NotSupportedException("Currently is supported sending of WithdrawEvent and PlacementEvent only.");
            }
            // The cast holds because T is now known to be exactly one of the two supported types,
            // and the same choice sets the event's Type value.
            var eventService = isWithdrawal ? (IEventService<T>)_withdrawEventService : (IEventService<T>)_placementEventService;
            var type = isWithdrawal ? EventType.Withdraw : EventType.Placement;

            // Duplicate item ids collapse here, so several events for one item share a single set
            // of lookups.
            var itemIds = new HashSet<string>(eventsInfo.Select(x => x.assignment.ItemId));
            // Only consignment assignments are kept, as (ItemId, DeviceId) pairs; an event is
            // flagged as consignment when its item and its location's device form one of these
            // pairs.
            var consignmentDeviceAssignmentsCache = new HashSet<(string ItemId, string DeviceId)>(_deviceAssignmentRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId) && x.IsConsignment, x => new { x.ItemId, x.DeviceId, x.IsConsignment },
                    x => itemIds.Contains(x.ItemId) && x.IsConsignment)
                .Select(x => (x.ItemId, x.DeviceId)));
            // Items are projected to just the fields the events use and keyed by Id; the loop
            // indexes this dictionary directly, so an item id missing from the result throws
            // KeyNotFoundException there.
            var itemsCache = _itemRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.Id), x => new
                {
                    x.Id,
                    x.Name,
                    x.ExternalId,
                    x.Type,
                    x.Classification,
                    x.CustomField1,
                    x.CustomField2,
                    x.CustomField3,
                    VendorOrderCode = x.VendorItem.OrderCode,
                    x.VendorItem.VendorId,
                    x.VendorItem.PurchasePackageQuantity,
                    x.VendorItem.PricePerPiece,
                    x.VendorItem.GrossPricePerPiece,
                    x.CategoryId,
                    x.IsAssembly,
                    x.IsSerialized,
                    x.Units.DispenseUnit,
                    x.Units.PurchaseUnit,
                    x.ManufacturerItem.ManufacturerId,
                    CustomFieldValues = x.CustomFieldValues.Select(y => new CustomFieldValueView
                    {
                        CustomFieldId = y.CustomFieldId,
                        Value = y.Value
                    })
                }, x => itemIds.Contains(x.Id)).ToDictionary(x => x.Id);

            // Translations are grouped per item id; an ILookup returns an empty sequence, not
            // null, for an id with no rows.
            var translationsCache = _itemTranslationRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
                {
                    x.ItemId,
                    x.TranslationEntry.CultureCode,
                    x.TranslationEntry.Translation
                }, x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId);

            // General settings are read on the first call and then reused from the field.
            if (generalSettingGroup == null)
            {
                generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            }

            // Currency and position are copied only while still null; if the setting itself is
            // null, it is re-read from the cached group on each call.
            if (_generalCurrency == null)
            {
                _generalCurrency = generalSettingGroup.GeneralSettings.Currency;
            }
            if (_generalCurrencyPosition == null)
            {
                _generalCurrencyPosition = generalSettingGroup.GeneralSettings.CurrencyPosition;
            }

            if (vendorsCache == null)
            {
                // Result blocks the calling thread until the master data call finishes, and a
                // failure in that call surfaces as an AggregateException; a duplicate vendor Id
                // would make ToDictionary throw.
                vendorsCache = MasterDataClient.GetVendorsAsync().Result.ToDictionary(x => x.Id);
            }
            if (currenciesCache == null)
            {
                currenciesCache = MasterDataClient.GetVendorCurrenciesAsync().Result;
            }
            if (manufacturersCache == null)
            {
                manufacturersCache = MasterDataClient.GetManufacturersAsync().Result.ToDictionary(x => x.Id);
            }

            // Location ids are deduplicated in the same way as item ids.
            var locationIds = new HashSet<string>(eventsInfo.Select(x => x.assignment.LocationId));
            // The projection brings in device and stock ids and names, so an event needs no
            // further location queries.
            var locationsCache = _stockLocationRepository.Get()
                .Filter(locationIds, x => locationIds.Contains(x.Id), x => new
                {
                    x.Id,
                    x.Name,
                    StorageDeviceName = x.StorageDevice.Name,
                    StorageModuleName = x.StorageModule.Name,
                    Device = new
                    {
                        x.StorageDevice.Device.Id,
                        x.StorageDevice.Device.Name
                    },
                    Stock = new
                    {
                        x.StorageDevice.Device.Stock.Id,
                        x.StorageDevice.Device.Stock.Name
                    }
                }, x => locationIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // All categories are loaded, but only when some item in the batch has a CategoryId;
            // the dictionary lasts for this call only, not across calls.
            var itemCategoriesLazy = new Lazy<Dictionary<string, (string parentId, string name)>>(() =>
                _itemCategoryRepository.Get()
                .Select(x => new
                {
                    x.Id,
                    x.ParentId,
                    x.Name
                })
                .ToDictionary(x => x.Id, x => (parentId: x.ParentId, name: x.Name)));

            // Walks from a category up through parentId links while the id is known, collecting
            // names from leaf to root; for C with parent B with parent A the result is "C - B -
            // A", and it returns null when the starting id is unknown.
            string ComposeCategoryPath(string id)
            {
                var pathParts = new List<string>();
                while (id != null && itemCategoriesLazy.Value.ContainsKey(id))
                {
                    pathParts.Add(itemCategoriesLazy.Value[id].name);
                    id = itemCategoriesLazy.Value[id].parentId;
                }
                if (!pathParts.Any())
                {
                    return null;
                }

                return string.Join(" - ", pathParts);
            }

            // These definitions are used twice per event: to build ExtraFields and to fill the
            // legacy custom field properties.
            var itemCustomFields = _customFieldService.GetItemCustomFieldViews();

            foreach (var eventInfo in eventsInfo)
            {
                var item = itemsCache[eventInfo.assignment.ItemId];
                // The vendor is null when the item has no vendor or master data does not know it;
                // then VendorBusinessId and VendorName are null.
                var vendor = item.VendorId != null && vendorsCache.ContainsKey(item.VendorId) ? vendorsCache[item.VendorId] : null;
                // With no currency entry for the vendor, the event's currency name and position
                // fall back to the general settings values.
                var currency = item.VendorId != null && currenciesCache.ContainsKey(item.VendorId) ? currenciesCache[item.VendorId] : null;
                var manufacturer = item.ManufacturerId != null && manufacturersCache.ContainsKey(item.ManufacturerId) ? manufacturersCache[item.ManufacturerId] : null;
                var location = locationsCache[eventInfo.assignment.LocationId];
                // For device "D1", module "M2" and location "L3" this gives "D1-M2-L3"; with no
                // module it gives "D1-L3".
                var locationName = location.StorageDeviceName +
                    (location.StorageModuleName != null ? "-" + location.StorageModuleName : "") +
                    "-" + location.Name;
                var isConsignment = consignmentDeviceAssignmentsCache.Contains((item.Id, location.Device.Id));
                // The lookup indexer yields an empty sequence, not null, so items without
                // translations end up with an empty array.
                var translations = translationsCache[item.Id]?.Select(x => new TranslationUnit
                {
                    CultureCode = x.CultureCode,
                    Translation = x.Translation
                }).ToArray() ?? Array.Empty<TranslationUnit>();
                // Unlike ComposeCategoryPath, this indexes the dictionary directly, so a
                // CategoryId not present among the categories throws KeyNotFoundException.
                var itemCategoryName = item.CategoryId != null ? itemCategoriesLazy.Value[item.CategoryId].name : null;
                var itemCategoryPath = item.CategoryId != null ? ComposeCategoryPath(item.CategoryId) : null;

                // Each event gets a new Guid id and a UTC timestamp, and takes its user, role and
                // customer from Thread.CurrentPrincipal, so the caller must run with that
                // principal set. The event passes through FillLegacyCustomFields, and that
                // method's result is what gets inserted.
                var eventItem = new T
                {
                    Id = Guid.NewGuid().ToString(),
                    Username = Thread.CurrentPrincipal.GetUserName(),
                    UserGroupName = Thread.CurrentPrincipal.GetRole(),
                    UserFullName = Thread.CurrentPrincipal.GetUserFullName(),
                    Type = type,
                    CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                    StockId = location.Stock.Id,
                    StockName = location.Stock.Name,
                    DeviceId = location.Device.Id,
                    DeviceName = location.Device.Name,
                    ItemId = item.Id,
                    ItemExternalId = item.ExternalId,
                    ItemName = item.Name,
                    ItemType = (int)item.Type,
                    ItemTypeText = item.Type.ToString(),
                    ItemOwnClassification = item.Classification.ToString(),
                    ItemTranslations = translations,
                    OrderCode = item.VendorOrderCode,
                    ExtraFields = item.CustomFieldValues.ToDictionary(itemCustomFields),
                    VendorId = item.VendorId,
                    VendorBusinessId = vendor?.VendorId,
                    VendorName = vendor?.Name,
                    ManufacturerId = item.ManufacturerId,
                    ManufacturerBusinessId = manufacturer?.ManufacturerId,
                    ManufacturerName = manufacturer?.Name,
                    CategoryId = item.CategoryId,
                    CategoryName = itemCategoryName,
                    CategoryPath = itemCategoryPath,
                    StockLocationId = eventInfo.assignment.LocationId,
                    StockLocationName = locationName,
                    StockLocationRule = eventInfo.assignment.Rule.GetName(),
                    Quantity = eventInfo.quantity,
                    QuantityBeforeTransaction = eventInfo.previousQuantity,
                    UnitOfMeasure = item.DispenseUnit?.ToString(),
                    Severity = EventSeverity.Information,
                    TimeStamp = DateTimeOffset.UtcNow,
                    SerialNumber = eventInfo.serialNumber,
                    IsConsignment = isConsignment,
                    IsAssembly = item.IsAssembly,
                    IsSerialized = item.IsSerialized,
                    LotNumber = eventInfo.lotNumber ?? eventInfo.assignment.LotNumber,
                    PurchasePackageQuantity = item.PurchasePackageQuantity,
                    PurchasePricePerPiece2 = item.PricePerPiece,
                    PurchaseGrossPricePerPiece2 = item.GrossPricePerPiece,
                    PurchaseUnitOfMeasure2 = item.PurchaseUnit?.ToString(),
                    PurchaseCurrency2 = currency?.Name ?? _generalCurrency,
                    PurchaseCurrencyPosition2 = currency?.Position?.ToString() ?? _generalCurrencyPosition,
                }.FillLegacyCustomFields(item.CustomFieldValues, itemCustomFields);

                // Events are inserted one at a time, in the order of eventsInfo.
                eventService.Insert(eventItem);
            }
        }
    }
}

/*
 * Builds a stock item overview that combines device and location assignments, serialized
 * instances, picks, active purchase orders, translations and custom field values into one row per
 * device and item. Each device row then gets an extra summed row for its item. Get queries the
 * repositories and materializes the results into dictionaries and lookups keyed by device and
 * item. It computes each device row with ItemQuantityCalculator and the fill helpers, then passes
 * the rows through IterateDictionary, ApplyFilters and CleanEmptyEntries in that order. Purchase
 * client calls block on their async results. Exports are scheduled by storing the serialized
 * request in blob storage and creating a task, and the finished files are later read back as
 * streams.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class ItemOverviewService : AdministrationOverviewServiceBase, IItemOverviewService
    {
        private readonly IAdministrationPickService _pickService;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        private readonly ITasksService _tasksService;
        private readonly IPurchaseClient _purchaseClient;
        private readonly IBlobClient _blobClient;

        /// <summary>
        /// Category service, device repository and access control provider go to the base class;
        /// the rest are kept for Get and the export methods.
        /// </summary>
        public ItemOverviewService(
            IItemCategoryService itemCategoryService,
            IAdministrationPickService pickService,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            IDeviceRepository deviceRepository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            ITasksService tasksService,
            IPurchaseClientFactory purchaseClientFactory,
            IBlobClient blobClient,
            IAccessControlProvider accessControlProvider)
            : base(itemCategoryService, deviceRepository, accessControlProvider)
        {
            _pickService = pickService;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            _tasksService = tasksService;
            // The purchase client is created once per service instance, and every later call on
            // this instance uses that same client.
            _purchaseClient = purchaseClientFactory.Create();
            _blobClient = blobClient;
        }

        /// <summary>
        /// Filter may be null, and a null or empty filteredItemIds applies no item restriction.
        /// Everything is materialized in memory before returning, so AsQueryable only wraps a list
        /// and any further operators run in memory.
        /// </summary>
        public IQueryable<ItemOverview> Get(ItemOverviewFilter filter, IReadOnlyCollection<string> filteredItemIds)
        {
            var stockIds = filter?.Stocks?.ToArray();
            var deviceIds = filter?.Devices?.ToArray();
            var categories = filter?.Categories?.ToArray();
            var now = DateTimeOffset.UtcNow;

            // Each requested category is expanded through GetFilteredItemCategories and the
            // results are unioned, so the set holds no duplicates; Distinct avoids expanding the
            // same category twice.
            var categoryIds = new HashSet<string>();
            if (categories != null && categories.Any())
            {
                foreach (var category in categories.Distinct())
                {
                    categoryIds.UnionWith(GetFilteredItemCategories(category));
                }
            }

            // Device assignments start limited to the devices returned by GetAccessibleDevices;
            // the device, stock, category, item and lot filters below only narrow that set
            // further.
            var devices = GetAccessibleDevices();
            var itemDeviceAssignments = _itemDeviceAssignmentRepository.Get()
                .Where(x => devices.Contains(x.DeviceId));

            if (deviceIds?.Any() == true)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(assignment => deviceIds.Contains(assignment.DeviceId));
            }

            if (stockIds?.Any() == true)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(assignment => stockIds.Contains(assignment.Device.StockId));
            }

            // A category filter of exactly one empty string selects items with no category
            // (CategoryId null or empty); for example Categories = [""] gives uncategorized items,
            // while Categories = ["A"] uses the expanded set.
            if (categories?.Any() == true && categories.Length == 1 && categories[0] == string.Empty)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => x.Item.CategoryId == null || x.Item.CategoryId == "");
            }
            else if (filter != null && categoryIds.Count > 0)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => categoryIds.Contains(x.Item.CategoryId));
            }

            if (filteredItemIds?.Any() == true)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => filteredItemIds.Contains(x.ItemId));
            }

            if (filter?.HasLotNumbersTracking != null)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => x.Item.HasLotNumbersTracking == filter.HasLotNumbersTracking);
            }

            // ToDictionary runs the query and keys each row by the anonymous (DeviceId, ItemId)
            // pair; a duplicate pair would throw ArgumentException.
            var itemDeviceAssignmentDictionary = itemDeviceAssignments
                .Select(x => new
                {
                    x.Id,
                    x.ItemId,
                    x.OrderPoint,
                    x.MinQuantity,
                    x.MaxQuantity,
                    x.IsConsignment,
                    x.DeviceId,
                    DeviceName = x.Device.Name,
                    ExternalId = x.Item.ExternalId,
                    Name = x.Item.Name,
                    Source = x.Item.Source,
                    Type = x.Item.Type,
                    CriticalLevel = x.Item.CriticalLevel,
                    DispenseUnit = x.Item.Units.DispenseUnit,
                    VendorId = x.Item.VendorItem.VendorId,
                    BarCode = x.Item.VendorItem.BarCode,
                    OrderCode = x.Item.VendorItem.OrderCode,
                    ManufacturerId = x.Item.ManufacturerItem.ManufacturerId,
                    Status = x.Item.Status,
                    CategoryId = x.Item.CategoryId,
                    Classification = x.Item.Classification,
                    GtcClassification = x.Item.GtcClassification,
                    PackageQuantity = x.Item.PackageQuantity,
                    x.Item.IsQuoted,
                    IsServiced = x.Item.HasServiceCalibration,
                    x.Item.IsAssembly,
                    x.Item.IsSerialized,
                    x.Item.HasLotNumbersTracking
                })
                .ToDictionary(x => new { x.DeviceId, x.ItemId });

            // Location assignments are read only through keys taken from the device dictionary, so
            // rows for other devices or items are loaded but never used.
            var itemLocationAssignments = _itemLocationAssignmentRepository.Get();

            if (deviceIds?.Any() == true)
            {
                itemLocationAssignments = itemLocationAssignments.Where(assignment => deviceIds.Contains(assignment.Location.StorageDevice.DeviceId));
            }

            if (stockIds?.Any() == true)
            {
                itemLocationAssignments = itemLocationAssignments.Where(assignment => stockIds.Contains(assignment.Location.StorageDevice.Device.StockId));
            }

            if (categories?.Any() == true && categories.Length == 1 && categories[0] == string.Empty)
            {
                itemLocationAssignments = itemLocationAssignments.Where(x => x.Item.CategoryId == null || x.Item.CategoryId == "");
            }
            else if (filter != null && categoryIds.Count > 0)
            {
                itemLocationAssignments = itemLocationAssignments.Where(x => categoryIds.Contains(x.Item.CategoryId));
            }

            // The lookup key has the same property names, types and order as the device dictionary
            // key, so anonymous type equality lets those keys match; a missing key yields an empty
            // sequence, not an exception.
            var itemLocationAssignmentDictionary = itemLocationAssignments
                    .Select(x => new
                    {
                        x.ItemId,
                        DeviceId = x.Location.StorageDevice.Device.Id,
                        LocationId = x.LocationId,
                        x.Quantity,
                        x.Rule,
                    })
                    .ToLookup(x => new { x.DeviceId, x.ItemId }, x => (x.LocationId, x.ItemId, x.Rule, x.Quantity))
                ;

            // Only Durable items are sent to the pick service. Results are re-keyed by a Tuple of
            // their first two values to match the (DeviceId, ItemId) key used later, and Item3
            // holds the picked quantity.
            var durablePickedQuantities = _pickService.GetDurableItemsPickedQuantities(
                    itemDeviceAssignmentDictionary
                        .Where(x => x.Value.Type == ItemType.Durable)
                        .Select(x => (x.Key.DeviceId, x.Key.ItemId))
                        .ToArray())
                .ToDictionary(picked => Tuple.Create(picked.Item1, picked.Item2));

            // Result blocks the calling thread until the purchase service answers; the consignment
            // setting is read once and applied to every row.
            var isConsignmentEnabled = _purchaseClient.GetConsignmentInvoiceSettingsAsync().Result.AllowConsignment;

            // Active order items are fetched once and materialized so both lookups below reuse the
            // same array.
            var activeOrderProxies = _purchaseClient.GetActiveOrderItemsAsync().Result.ToArray();
            var activeOrderLookup = activeOrderProxies
                .Where(proxy => stockIds == null || !stockIds.Any() || stockIds.Contains(proxy.StockId))
                .ToLookup(proxy => Tuple.Create(proxy.DeviceId, proxy.ItemId));
            // Only order items with remaining quantity above zero count toward active orders and
            // expected dates. A null restocked or cancelled quantity makes the lifted difference
            // null, so the comparison is false and that proxy is left out.
            var expectedOrderItemsLookup = activeOrderProxies
                .Where(proxy => stockIds == null || !stockIds.Any() || stockIds.Contains(proxy.StockId))
                .Where(proxy => (proxy.TotalQuantity - proxy.RestockedQuantity - proxy.CancelledQuantity) > 0)
                .ToLookup(proxy => Tuple.Create(proxy.DeviceId, proxy.ItemId));

            //NOTE: AsNoTracking so we can project to dictionary without tracking all for explicit data loading performance.
            //      Materialize query to load all results in a single query
            var serializedItemInstances = _serializedItemInstanceRepository.Get().AsNoTracking()
                .Select(x => new { x.ItemId, x.StockLocationId, x.InstanceStatus })
                .ToLookup(x => x.ItemId, x => (x.StockLocationId, x.InstanceStatus));

            // The locale of the current principal picks the translation; "Default" entries serve
            // as fallback.
            var locale = System.Threading.Thread.CurrentPrincipal.GetLocale();

            // The set holds every item id that has at least one device row and drives both the
            // translation and custom field queries.
            var itemIds = new HashSet<String>(itemDeviceAssignmentDictionary.Keys.Select(x => x.ItemId).Distinct());
            var translations = _itemTranslationRepository.Get().AsNoTracking().Where(
                t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default");
            // HashSet.Contains cannot be translated to SQL so we do it on client side for big collections.
            if (itemDeviceAssignmentDictionary.Count < 1000)
            {
                // Below the threshold the item restriction runs in the query; at or above it, all
                // locale and Default translations are loaded and entries for other items are
                // simply never looked up.
                translations = translations.Where(t => itemIds.Contains(t.ItemId));
            }
            var translationsLookup = translations
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);
            // The custom field lookup is keyed by item id; items with no values get an empty
            // sequence, which becomes an empty list on the row.
            var customFieldValueLookup = _itemCustomFieldValueRepository
                .Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new { x.ItemId, x.CustomFieldId, x.Value }, x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });

            // Device rows are grouped per item id here so IterateDictionary can build one summed
            // row per item from them.
            var itemOverviewDictionary = new Dictionary<string, List<ItemOverview>>();
            foreach (var dictionaryItem in itemDeviceAssignmentDictionary)
            {
                if (!itemOverviewDictionary.ContainsKey(dictionaryItem.Key.ItemId))
                {
                    itemOverviewDictionary.Add(dictionaryItem.Key.ItemId, new List<ItemOverview>());
                }

                // Lookups return empty sequences for missing keys, so an item with no locations or
                // serialized instances gets empty arrays and zero locations.
                var itemLocationAssignment = itemLocationAssignmentDictionary[dictionaryItem.Key].ToArray();
                var serializedItemInstanceArray = serializedItemInstances[dictionaryItem.Key.ItemId].ToArray();
                var key = Tuple.Create(dictionaryItem.Key.DeviceId, dictionaryItem.Key.ItemId);

                // Id and ItemDeviceAssignmentId both carry the assignment id. ItemDescription uses
                // the locale translation first and falls back to Default, and Level 1 marks the
                // row as a per-device row.
                var itemOverview = new ItemOverview
                {
                    Id = dictionaryItem.Value.Id,
                    ItemId = dictionaryItem.Value.ItemId,
                    ItemExternalId = dictionaryItem.Value.ExternalId,
                    ItemName = dictionaryItem.Value.Name,
                    ItemDescription = translationsLookup[new { dictionaryItem.Key.ItemId, CultureCode = locale }].FirstOrDefault()
                    ?? translationsLookup[new { dictionaryItem.Key.ItemId, CultureCode = "Default" }].FirstOrDefault(),
                    IsFromExternalSource = dictionaryItem.Value.Source.IsExternalSource(),
                    ItemType = dictionaryItem.Value.Type,
                    ItemCriticalLevel = ItemQuantityCalculator.CriticalLevel(dictionaryItem.Value.CriticalLevel, dictionaryItem.Value.OrderPoint),
                    DeviceId = dictionaryItem.Value.DeviceId,
                    DeviceName = dictionaryItem.Value.DeviceName,
                    ItemDeviceAssignmentId = dictionaryItem.Value.Id,
                    NewQuantity = ItemQuantityCalculator.GetQuantity(dictionaryItem.Key.ItemId, dictionaryItem.Value.Type, dictionaryItem.Value.IsSerialized, itemLocationAssignment, serializedItemInstanceArray, LocationAssignmentRule.New),
                    UsedQuantity = ItemQuantityCalculator.GetQuantity(dictionaryItem.Key.ItemId, dictionaryItem.Value.Type, dictionaryItem.Value.IsSerialized, itemLocationAssignment, serializedItemInstanceArray, LocationAssignmentRule.Used),
                    RefurbishedQuantity = ItemQuantityCalculator.GetQuantity(dictionaryItem.Key.ItemId, dictionaryItem.Value.Type, dictionaryItem.Value.IsSerialized, itemLocationAssignment, serializedItemInstanceArray, LocationAssignmentRule.Refurbished),
                    ForServiceQuantity = ItemQuantityCalculator.GetQuantity(dictionaryItem.Key.ItemId, dictionaryItem.Value.Type, dictionaryItem.Value.IsSerialized, itemLocationAssignment, serializedItemInstanceArray, LocationAssignmentRule.ForService),
                    NumberOfLocations = itemLocationAssignment.Count(),
                    MaxQuantity = dictionaryItem.Value.MaxQuantity,
                    OrderPoint = dictionaryItem.Value.OrderPoint,
                    MinQuantity = dictionaryItem.Value.MinQuantity,
                    IsConsignment = isConsignmentEnabled && dictionaryItem.Value.IsConsignment,
                    UnitOfMeasure = dictionaryItem.Value.DispenseUnit,
                    NumberOfActiveOrders = expectedOrderItemsLookup.Contains(key) ?
                        expectedOrderItemsLookup[key].Select(x => x.OrderId).Distinct().Count() : 0,
                    ExpectedDate = expectedOrderItemsLookup.Contains(key) ?
                        expectedOrderItemsLookup[key].Select(x => x.ExpectedDate).Min() : null,
                    ExpectedFromOrders = GetExpectedFromOrdersQuantity(activeOrderLookup.Contains(key) ? activeOrderLookup[key].ToArray() : null),
                    VendorId = dictionaryItem.Value.VendorId,
                    BarCode = dictionaryItem.Value.BarCode,
                    OrderCode = dictionaryItem.Value.OrderCode,
                    ManufacturerId = dictionaryItem.Value.ManufacturerId,
                    ItemStatus = dictionaryItem.Value.Status,
                    CategoryId = dictionaryItem.Value.CategoryId,
                    ItemClassification = dictionaryItem.Value.Classification,
                    GtcClassification = dictionaryItem.Value.GtcClassification,
                    PackageQuantity = dictionaryItem.Value.PackageQuantity,
                    CustomFieldValues = new List<CustomFieldValueView>(customFieldValueLookup[dictionaryItem.Value.ItemId]),
                    IsQuoted = dictionaryItem.Value.IsQuoted,
                    IsAssembly = dictionaryItem.Value.IsAssembly,
                    IsSerialized = dictionaryItem.Value.IsSerialized,
                    IsServiced = dictionaryItem.Value.IsServiced,
                    HasLotNumbersTracking = dictionaryItem.Value.HasLotNumbersTracking,
                    Level = 1
                };

                // Picked quantity is set only for Durable items, and negative values are clamped;
                // for example Item3 = -2 gives 0, and a missing key also gives 0.
                if (itemOverview.ItemType == ItemType.Durable)
                {
                    itemOverview.PickedQuantity = durablePickedQuantities.ContainsKey(key)
                        ? (durablePickedQuantities[key].Item3 < 0 ? 0 : durablePickedQuantities[key].Item3)
                        : 0;
                }

                // Order matters: PickedQuantity must be set before the quantity state and
                // missing-to-max values use it, and the quantity value is computed from the
                // overview after its state is filled.
                FillOrderItemState(itemOverview, now);
                FillItemQuantityState(itemOverview);
                itemOverview.ItemQuantityValue = ItemQuantityCalculator.CalculateItemQuantityValue(itemOverview);
                FillMissingToMaxValue(itemOverview);

                itemOverviewDictionary[dictionaryItem.Key.ItemId].Add(itemOverview);
            }
            // IterateDictionary emits each item's summed row followed by its device rows.
            // ApplyFilters then narrows them, and CleanEmptyEntries removes items left with only
            // their summed row.
            return CleanEmptyEntries(ApplyFilters(IterateDictionary(itemOverviewDictionary, expectedOrderItemsLookup, now), filter)).AsQueryable();
        }

        /// <summary>
        /// Keeps a group unless it consists of a single Level 0 row. Because the critical level
        /// filter always passes Level 0 rows, an item whose device rows were all filtered out would
        /// otherwise still show a lone summary; for example two device rows failing the filter
        /// leave one Level 0 row, which is dropped.
        /// </summary>
        private IEnumerable<ItemOverview> CleanEmptyEntries(IEnumerable<ItemOverview> overviews)
        {
            var cleaned = new List<ItemOverview>();
            var groupedByItemId = overviews.GroupBy(x => x.ItemId);
            foreach (var group in groupedByItemId)
            {
                if (group.Count() != 1 || group.First().Level != 0)
                {
                    foreach (var value in group)
                    {
                        cleaned.Add(value);
                    }
                }
            }

            return cleaned;
        }

        /// <summary>
        /// When Undefined is among the requested statuses, it is removed from the caller's
        /// filter.ItemStatuses, so the filter object is changed after this call. Every other filter
        /// here is read only.
        /// </summary>
        private static IEnumerable<ItemOverview> ApplyFilters(IEnumerable<ItemOverview> overviews, ItemOverviewFilter filter)
        {
            var isDefinedImported = filter?.IsFromExternalSource == true;
            // isDefined is captured before Undefined is removed, because the status list may be
            // empty afterwards and the status filter must still run.
            var isDefined = filter?.ItemStatuses?.Contains(ItemStatus.Undefined);

            if (isDefined == true)
            {
                filter.ItemStatuses = filter.ItemStatuses.Except(new[] { ItemStatus.Undefined }).ToArray();
            }

            if (filter?.Vendors?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.Vendors.Contains(overview.VendorId));
            }

            if (filter?.Manufacturers?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.Manufacturers.Contains(overview.ManufacturerId));
            }

            if (filter?.ItemTypes?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.ItemTypes.Contains(overview.ItemType));
            }

            // A row passes if its status is still in the list. Otherwise an Undefined,
            // non-external row passes only when Undefined was requested, and an Undefined,
            // external row passes only when IsFromExternalSource is true. Example: statuses
            // [Undefined] with IsFromExternalSource false keeps internal Undefined items and drops
            // all others.
            if (filter?.ItemStatuses?.Any() == true || isDefined == true || isDefinedImported)
            {
                overviews = overviews.Where(overview =>
                {
                    if (filter.ItemStatuses?.Contains(overview.ItemStatus) != true)
                    {
                        if (isDefined != true || overview.ItemStatus != ItemStatus.Undefined || overview.IsFromExternalSource)
                        {
                            return isDefinedImported && overview.ItemStatus == ItemStatus.Undefined && overview.IsFromExternalSource;
                        }
                    }
                    return true;
                });
            }

            if (filter?.ItemClassifications?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.ItemClassifications.Contains(overview.ItemClassification));
            }

            if (filter?.GtcClassifications?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.GtcClassifications.Contains(overview.GtcClassification));
            }

            if (filter?.IsQuoted != null)
            {
                overviews = overviews.Where(overview => overview.IsQuoted == filter.IsQuoted);
            }

            if (filter?.IsAssembly != null)
            {
                overviews = overviews.Where(overview => overview.IsAssembly == filter.IsAssembly);
            }

            if (filter?.IsSerialized != null)
            {
                overviews = overviews.Where(overview => overview.IsSerialized == filter.IsSerialized);
            }

            if (filter?.IsServiced != null)
            {
                overviews = overviews.Where(overview => overview.IsServiced == filter.IsServiced);
            }

            // Only device rows (Level != 0) are compared; summed rows always pass. Equal and
            // GreaterThan are matched explicitly and any other operator means less than, and a
            // null critical level fails every comparison.
            if (filter?.ItemCriticalLevel != null)
            {
                overviews = overviews.Where(overview =>
                {
                    if (overview.Level != 0)
                    {
                        return filter.ItemCriticalLevel.Operator == ComparisonOperator.Equal
                        ? overview.ItemCriticalLevel == filter.ItemCriticalLevel.Value
                        : filter.ItemCriticalLevel.Operator == ComparisonOperator.GreaterThan
                            ? overview.ItemCriticalLevel > filter.ItemCriticalLevel.Value
                            : overview.ItemCriticalLevel < filter.ItemCriticalLevel.Value;
                    }
                    return true;
                });
            }

            return overviews;
        }

        /// <summary>
        /// Lazily yields, per item, a Level 0 row followed by that item's device rows. The Level 0
        /// row takes item-wide fields from the first device row, which always exists because each
        /// list is created together with its first entry, and sums the quantities.
        /// </summary>
        private static IEnumerable<ItemOverview> IterateDictionary(IDictionary<string, List<ItemOverview>> dictionary, ILookup<Tuple<string, string>, ActiveOrderItemProxy> activeOrders, DateTimeOffset now)
        {
            foreach (var pair in dictionary)
            {
                var firstValue = pair.Value.First();

                // The summed row's Id joins the item id with all its device ids; for example item
                // "I1" on devices "D1" and "D2" gives "I1|D1|D2".
                var itemOverview = new ItemOverview
                {
                    Id = pair.Key + "|" + string.Join("|", pair.Value.Select(x => x.DeviceId)),
                    ItemId = pair.Key,
                    ItemExternalId = firstValue.ItemExternalId,
                    ItemName = firstValue.ItemName,
                    ItemDescription = firstValue.ItemDescription,
                    ItemType = firstValue.ItemType,
                    IsFromExternalSource = firstValue.IsFromExternalSource,
                    ItemCriticalLevel = pair.Value.Sum(x => x.ItemCriticalLevel),
                    BarCode = firstValue.BarCode,
                    OrderCode = firstValue.OrderCode,
                    NewQuantity = pair.Value.Sum(x => x.NewQuantity),
                    ExpectedFromOrders = pair.Value.Any(x => x.ExpectedFromOrders != null) ? pair.Value.Sum(x => x.ExpectedFromOrders) : null,
                    NumberOfLocations = pair.Value.Sum(x => x.NumberOfLocations),
                    PackageQuantity = pair.Value.All(x => !x.PackageQuantity.HasValue) ? (int?)null : pair.Value.Sum(x => x.PackageQuantity),
                    MaxQuantity = pair.Value.Sum(x => x.MaxQuantity),
                    OrderPoint = pair.Value.Sum(x => x.OrderPoint),
                    MissingToMax = pair.Value.Sum(x => x.MissingToMax),
                    NumberOfActiveOrders = activeOrders.Where(x => x.Key.Item2 == pair.Key && pair.Value.Any(v => v.DeviceId == x.Key.Item1)).SelectMany(x => x.Select(y => y.OrderId)).Distinct().Count(),
                    ExpectedDate = pair.Value.Min(x => x.ExpectedDate),
                    ItemQuantityState = pair.Value.Max(x => x.ItemQuantityState),
                    VendorId = firstValue.VendorId,
                    ManufacturerId = firstValue.ManufacturerId,
                    ItemStatus = firstValue.ItemStatus,
                    CategoryId = firstValue.CategoryId,
                    ItemClassification = firstValue.ItemClassification,
                    GtcClassification = firstValue.GtcClassification,
                    CustomFieldValues = firstValue.CustomFieldValues,
                    IsQuoted = firstValue.IsQuoted,
                    IsServiced = firstValue.IsServiced,
                    IsAssembly = firstValue.IsAssembly,
                    IsSerialized = firstValue.IsSerialized,
                    UnitOfMeasure = firstValue.UnitOfMeasure,
                    HasLotNumbersTracking = firstValue.HasLotNumbersTracking,
                    Level = 0,
                };

                // Used, refurbished, for-service, minimum and picked quantities are summed only
                // for Durable items; for other types these stay at their defaults on the summed
                // row.
                if (firstValue.ItemType == ItemType.Durable)
                {
                    itemOverview.UsedQuantity = pair.Value.Sum(x => x.UsedQuantity);
                    itemOverview.RefurbishedQuantity = pair.Value.Sum(x => x.RefurbishedQuantity);
                    itemOverview.ForServiceQuantity = pair.Value.Sum(x => x.ForServiceQuantity);
                    itemOverview.MinQuantity = pair.Value.Sum(x => x.MinQuantity);
                    itemOverview.PickedQuantity = pair.Value.Sum(x => x.PickedQuantity);
                }
                // Only the order state and quantity value are recomputed on the summed row;
                // MissingToMax and ItemQuantityState come from the sums and maximum above.
                FillOrderItemState(itemOverview, now);
                itemOverview.ItemQuantityValue = ItemQuantityCalculator.CalculateItemQuantityValue(itemOverview);

                yield return itemOverview;
                foreach (var item in pair.Value) yield return item;
            }
        }

        /// <summary>
        /// Compares now with the calendar day of ExpectedDate. It is Overdue after that day ends,
        /// Ordered before it starts or when there is no date, and Due during the day. The day is
        /// taken as a DateTime, whose conversion back to DateTimeOffset uses the machine's local
        /// offset.
        /// </summary>
        private static ItemOverview FillOrderItemState(ItemOverview itemOverview, DateTimeOffset now)
        {
            // Example with ExpectedDate on the 10th: now on the 9th gives Ordered, now at 15:00 on
            // the 10th gives Due, and now at 01:00 on the 11th gives Overdue.
            var expectedDateDay = (DateTime?)itemOverview.ExpectedDate?.Date;
            var expectedDateDayEnd = (DateTimeOffset?)expectedDateDay?.AddDays(1);

            if (expectedDateDayEnd != null && now > expectedDateDayEnd)
            {
                itemOverview.OrderItemState = OrderItemState.Overdue;
                return itemOverview;
            }

            if (now < expectedDateDay || expectedDateDay == null)
            {
                itemOverview.OrderItemState = OrderItemState.Ordered;
            }
            else
            {
                itemOverview.OrderItemState = OrderItemState.Due;
            }

            return itemOverview;
        }

        /// <summary>
        /// Missing-to-max is derived from the maximum, all four condition quantities and the picked
        /// quantity, so PickedQuantity must already be set.
        /// </summary>
        private static ItemOverview FillMissingToMaxValue(ItemOverview itemOverview)
        {
            itemOverview.MissingToMax = ItemQuantityCalculator.CalculateMissingToMaxQuantity(
                itemOverview.MaxQuantity,
                itemOverview.NewQuantity,
                itemOverview.UsedQuantity,
                itemOverview.RefurbishedQuantity,
                itemOverview.ForServiceQuantity,
                itemOverview.PickedQuantity);

            return itemOverview;
        }

        /// <summary>
        /// Stock on hand is formed from new, used and refurbished quantities only; for-service
        /// items are not counted.
        /// </summary>
        private static ItemOverview FillItemQuantityState(ItemOverview itemOverview)
        {
            var quantityInStock = ItemQuantityCalculator.CalculateQuantityInStock(
                itemOverview.NewQuantity,
                itemOverview.UsedQuantity,
                itemOverview.RefurbishedQuantity);

            // ItemCriticalLevel.Value throws InvalidOperationException when the critical level is
            // null, so every row reaching this call needs a critical level.
            itemOverview.ItemQuantityState = ItemQuantityCalculator.CalculateItemQuantityState(
                quantityInStock,
                itemOverview.PickedQuantity,
                itemOverview.ItemCriticalLevel.Value,
                itemOverview.MinQuantity,
                itemOverview.OrderPoint);

            return itemOverview;
        }

        /// <summary>
        /// Returns null, not 0, when the device and item pair has no active order items, so callers
        /// can tell no orders from fully received ones.
        /// </summary>
        private static int? GetExpectedFromOrdersQuantity(IReadOnlyCollection<ActiveOrderItemProxy> activeOrderItems)
        {
            if (activeOrderItems == null) return null;

            // Remaining quantity is requested minus restocked minus cancelled, with null restocked
            // or cancelled treated as 0; for example totals 10 and 5, restocked 4 and cancelled
            // null give 15 - 4 - 0 = 11.
            var confirmedRequested = activeOrderItems.Sum(x => x.TotalQuantity);
            var confirmedRestocked = activeOrderItems.Sum(x => x.RestockedQuantity.GetValueOrDefault());
            var confirmedCancelled = activeOrderItems.Sum(x => x.CancelledQuantity.GetValueOrDefault());
            return confirmedRequested - confirmedRestocked - confirmedCancelled;
        }

        /// <summary>
        /// Schedules a 'download' that exports information from overviews that match given filter.
        /// </summary>
        /// <param name="exportModel">Filter of the overviews to export.</param>
        /// <returns>Unique identifier of the task.</returns>
        public Guid ScheduleExport(ItemOverviewExportModel exportModel)
        {
            // The blob name combines the task name with a new Guid, so each scheduled export gets
            // its own file. The task receives that name together with the current user name and
            // customer id.
            var fileName = string.Format("{0}_{1}.json", RunnableTasks.ProcessOverviewsExportTask, Guid.NewGuid());
            _blobClient.UploadText(fileName, TaskContainerName, JsonConvert.SerializeObject(exportModel));
            return _tasksService.CreateTask(RunnableTasks.ProcessOverviewsExportTask.ToString(), fileName, Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetCustomerId());
        }

        /// <summary>
        /// Retrieves zip file-stream containing item overviews information.
        /// </summary>
        /// <param name="fileName">Name of the overview file.</param>
        /// <returns>Zip file-stream containing item overviews information.</returns>
        public async Task<System.IO.Stream> DownloadExportFileAsync(string fileName)
        {
            // A null file name is passed as an empty string; only the stream from the download
            // result is returned to the caller.
            var result = await _blobClient.DownloadToStream(fileName ?? string.Empty, OverviewsExportsContainerName, true);
            return result.BlobStream;
        }
    }
}

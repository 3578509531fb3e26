/*
 * Builds the administration overview of serialized item instances: one instance by id, or a
 * filtered list grouped per item. Each instance is flattened with its stock, device and location
 * names into a SerializedItemOverviewInstance, then turned into a SerializedItemOverview with
 * translations, custom fields, service and availability data. The list path narrows the database
 * queries by stock, device and category, checks read access per item in memory, joins instances to
 * items, and marks active service orders and service lists. It then emits a level-0 header row per
 * item before its level-1 instance rows and applies the remaining filters. Exports are queued as
 * background tasks through blob storage.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Purchase.Contracts.Views;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Access control, category expansion and the two blob container names come from
    /// AdministrationOverviewServiceBase.
    /// </summary>
    public class SerializedItemOverviewService : AdministrationOverviewServiceBase, ISerializedItemOverviewService
    {
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IServiceListItemRepository _serviceListItemRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;
        private readonly ITasksService _tasksService;
        private readonly IPurchaseClient _purchaseClient;
        private readonly IBlobClient _blobClient;

        public SerializedItemOverviewService(IItemCategoryService itemCategoryService, ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IServiceListItemRepository serviceListItemRepository, IItemRepository itemRepository, IItemTranslationRepository itemTranslationRepository, IItemCustomFieldValueRepository customFieldValueRepository,
            IDeviceRepository deviceRepository, ITasksService tasksService, IPurchaseClientFactory purchaseClientFactory, IBlobClient blobClient, Application.Security.Contracts.IAccessControlProvider accessControlProvider)
            : base(itemCategoryService, deviceRepository, accessControlProvider)
        {
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _serviceListItemRepository = serviceListItemRepository;
            _itemRepository = itemRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldValueRepository = customFieldValueRepository;
            _tasksService = tasksService;
            // The purchase client is created once here and reused by every UpdateOrderStateAsync
            // call made through this service instance.
            _purchaseClient = purchaseClientFactory.Create();
            _blobClient = blobClient;
        }

        /// <summary>
        /// Returns a single instance overview at level 0, with the same service order and service
        /// list markers the list view gets.
        /// </summary>
        public async Task<SerializedItemOverview> GetAsync(string serializedItemInstanceId)
        {
            var itemInstance = _serializedItemInstanceRepository.Get(serializedItemInstanceId);
            // A missing instance and a denied instance both produce the same 404 "NotFound"
            // response, so the caller cannot tell them apart. When no access control provider is
            // set, the check is skipped.
            if (itemInstance == null || (_accessControlProvider != null && !_accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "Get", itemInstance.ItemId)))
            {
                throw new HttpResponseException(new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.NotFound)
                {
                    Content = new System.Net.Http.StringContent("NotFound")
                });
            }

            var item = _itemRepository.Get(itemInstance.ItemId);
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Only the current locale and the "Default" culture are loaded, and only for this one
            // item; GetItemOverview prefers the locale text and falls back to "Default".
            var translations = _itemTranslationRepository.Get().Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Where(t => t.ItemId == item.Id)
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);
            // Custom field values come from the item's own navigation property here, while the
            // list path loads them through the repository.
            var customFieldValues = item.CustomFieldValues.ToLookup(x => x.ItemId, x => new CustomFieldValueView { CustomFieldId = x.CustomFieldId, Value = x.Value });

            // An instance without a location, for example one that is allocated, gets null stock,
            // device and location names through the null-conditional chain. If Location is set,
            // StorageDevice and Device are read without a null check.
            var itemOverview = GetItemOverview(new SerializedItemOverviewInstance
            {
                StockId = itemInstance.Location?.StorageDevice.Device.StockId,
                StockName = itemInstance.Location?.StorageDevice.Device.Stock.Name,
                DeviceId = itemInstance.Location?.StorageDevice.DeviceId,
                DeviceName = itemInstance.Location?.StorageDevice.Device.Name,
                StorageDeviceName = itemInstance.Location?.StorageDevice.Name,
                StorageModuleName = itemInstance.Location?.StorageModule?.Name,
                LocationName = itemInstance.Location?.Name,
                Instance = itemInstance
            }, locale, item, translations, customFieldValues, 0);

            // The single overview is wrapped in a one-entry dictionary so the shared
            // UpdateOrderStateAsync can be reused.
            var dictionary = new Dictionary<string, List<SerializedItemOverview>> { { item.Id, new List<SerializedItemOverview> { itemOverview } } };
            await UpdateOrderStateAsync(dictionary);

            return itemOverview;
        }

        /// <summary>
        /// Builds the grouped list in stages: narrow the instance and item queries, apply access
        /// checks in memory, join in memory, mark order state, add header rows, and apply the
        /// remaining filters. A null filter yields every accessible serialized item and instance.
        /// </summary>
        public async Task<IEnumerable<SerializedItemOverview>> ViewAsync(SerializedItemOverviewFilter filter)
        {
            var stockIds = filter?.Stocks?.ToArray() ?? Enumerable.Empty<string>();

            var deviceIds = filter?.Devices?.ToArray() ?? Enumerable.Empty<string>();

            // Category filtering happens only when exactly one category is given. Two or more
            // categories leave categoryId null, so no category filter is applied at all.
            var categoryId = filter?.Categories?.Length == 1 ? filter.Categories[0] : null;
            HashSet<string> categoryIds = new HashSet<string>();
            if (!string.IsNullOrEmpty(categoryId))
            {
                categoryIds = GetFilteredItemCategories(categoryId);
            }

            // make sure users can only view the serial instances the are allowed to see
            var serializedItemInstances = _serializedItemInstanceRepository.Get();
            // This query holds serialized items, not devices. It provides the item rows that
            // instances are joined to, and the items that appear without instances.
            var deviceQueryType = _itemRepository.Get().Where(x => x.IsSerialized);
            if (deviceIds.Any())
            {
                // Instances are kept only when their location's storage device belongs to one of
                // the chosen devices.
                serializedItemInstances = serializedItemInstances.Where(instance => deviceIds.Contains(instance.Location.StorageDevice.DeviceId));

                // Filtering by device should not include not serial items.
                deviceQueryType = deviceQueryType.Where(x => x.ItemQuantityPreferences.Any(y => deviceIds.Contains(y.DeviceId)));
            }

            if (stockIds.Any())
            {
                // The stock filter works the same way as the device filter: instances by the stock
                // of their device, and items by a quantity preference on a device in one of those
                // stocks.
                serializedItemInstances = serializedItemInstances.Where(instance => stockIds.Contains(instance.Location.StorageDevice.Device.StockId));
                deviceQueryType = deviceQueryType.Where(x => x.ItemQuantityPreferences.Any(y => stockIds.Contains(y.Device.StockId)));
            }

            // A single empty category id selects uncategorized items and instances, meaning a null
            // or empty CategoryId. Any other single id uses the set from
            // GetFilteredItemCategories.
            if (filter != null && categoryId == string.Empty)
            {
                serializedItemInstances = serializedItemInstances.Where(x => (x.Item.CategoryId == null || x.Item.CategoryId == ""));
                deviceQueryType = deviceQueryType.Where(x => x.CategoryId == null || x.CategoryId == "");
            }
            else if (filter != null && categoryIds.Count() > 0)
            {
                serializedItemInstances = serializedItemInstances.Where(x => categoryIds.Contains(x.Item.CategoryId));
                deviceQueryType = deviceQueryType.Where(x => categoryIds.Contains(x.CategoryId));
            }

            // ServiceCalibration is included because FillServiceInformation reads ToolLife from
            // it. The access check cannot run in the database, so it runs per item after
            // AsEnumerable, and the survivors are keyed by item id for the join.
            var items = deviceQueryType.Include(x => x.ServiceCalibration)
                .AsEnumerable()
                .Where(x => _accessControlProvider == null || _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "Get", x.Id))
                .ToDictionary(x => x.Id);

            // The location columns are projected in the database query. The per-instance access
            // check on ItemId then runs in memory, and ToArray materializes the result once.
            var serializedItemOverviewIntermediarys = serializedItemInstances.Select(x => new SerializedItemOverviewInstance
            {
                StockId = x.Location.StorageDevice.Device.StockId,
                StockName = x.Location.StorageDevice.Device.Stock.Name,
                DeviceId = x.Location.StorageDevice.DeviceId,
                DeviceName = x.Location.StorageDevice.Device.Name,
                StorageDeviceName = x.Location.StorageDevice.Name,
                StorageModuleName = x.Location.StorageModule.Name,
                LocationName = x.Location.Name,
                Instance = x
            }).AsEnumerable().Where(x => _accessControlProvider == null || _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "Get", x.Instance.ItemId)).ToArray();

            var locale = Thread.CurrentPrincipal.GetLocale();
            // Translations are restricted to the accessible item ids and keyed by (ItemId,
            // CultureCode), so GetItemOverview and IterateDictionary can try the locale first and
            // then "Default".
            var translations = _itemTranslationRepository.Get().Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Where(t => items.Keys.Contains(t.ItemId))
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation });
            var translationByItemLocale = translations.ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);

            var itemIds = new HashSet<string>(items.Keys);
            // Custom field values are read without change tracking for the accessible item ids and
            // grouped by item id. A lookup returns an empty sequence for items that have no
            // values.
            var customFieldValues = _customFieldValueRepository.Get().AsNoTracking().Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new { x.ItemId, x.CustomFieldId, x.Value }, x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView { CustomFieldId = x.CustomFieldId, Value = x.Value });

            // in memory join
            var serializedItemOverviewDictionary = new Dictionary<string, List<SerializedItemOverview>>();
            foreach (var serializedInstance in serializedItemOverviewIntermediarys)
            {
                // An instance whose item is not in items is dropped. That happens when the item
                // was filtered out by device or stock quantity preference or by category, or when
                // access to it was denied. With a device filter, an instance stored on that device
                // is therefore dropped if its item has no quantity preference there.
                if (!items.TryGetValue(serializedInstance.Instance.ItemId, out var item))
                {
                    continue;
                }
                if (!serializedItemOverviewDictionary.ContainsKey(item.Id))
                {
                    serializedItemOverviewDictionary.Add(item.Id, new List<SerializedItemOverview>());
                }

                // level is left at its default of 1, so these rows sit under the level-0 header
                // rows that IterateDictionary adds.
                var itemOverview = GetItemOverview(serializedInstance, locale, item, translationByItemLocale, customFieldValues);
                serializedItemOverviewDictionary[item.Id].Add(itemOverview);
            }

            // Order state must be set before IterateDictionary runs, because the header rows it
            // creates do not copy ServiceOrderId or ServiceListId.
            await UpdateOrderStateAsync(serializedItemOverviewDictionary);

            // Both IterateDictionary and the Where chain are deferred, so the result is built only
            // when it is enumerated. Each enumeration creates new Guid ids for the header rows.
            var serializedItemOverviews = IterateDictionary(serializedItemOverviewDictionary, items, translationByItemLocale, customFieldValues, locale);
            var result = ApplyFilters(serializedItemOverviews, filter);

            return result;
        }

        /// <summary>
        /// Maps one flattened instance and its item to an overview row. Translations and custom
        /// field values are supplied as prebuilt lookups, so nothing is queried per row.
        /// </summary>
        private SerializedItemOverview GetItemOverview(SerializedItemOverviewInstance itemInstance, string locale, Item item,
            ILookup<(string ItemId, string CultureCode), string> translations, 
            ILookup<string, CustomFieldValueView> customFieldValues, int level = 1)
        {
            // The storage module name is prefixed when present: module "M2" and location "A5" give
            // "M2-A5", and no module gives "A5".
            var locationName = itemInstance.StorageModuleName == null ? itemInstance.LocationName : itemInstance.StorageModuleName + "-" + itemInstance.LocationName;
            var serializedItemOview = new SerializedItemOverview
            {
                Id = itemInstance.Instance.Id,
                ItemId = item.Id,
                ItemExternalId = item.ExternalId,
                ItemName = item.Name,
                ItemType = item.Type,
                ItemDescription = translations[(item.Id, locale)].FirstOrDefault() ?? translations[(item.Id, "Default")].FirstOrDefault(),
                ItemStatus = item.Status,
                IsFromExternalSource = item.Source.IsExternalSource(),
                SerialNumber = itemInstance.Instance.SerialNumber,
                LastService = itemInstance.Instance.LastService,
                InstanceStatus = itemInstance.Instance.InstanceStatus,
                StockId = itemInstance.StockId,
                StockName = itemInstance.StockName,
                DeviceId = itemInstance.DeviceId,
                DeviceName = itemInstance.DeviceName,
                StorageDeviceName = itemInstance.StorageDeviceName,
                LocationId = itemInstance.Instance.StockLocationId,
                LocationName = locationName,
                VendorId = item.VendorItem.VendorId,
                ManufacturerId = item.ManufacturerItem.ManufacturerId,
                CategoryId = item.CategoryId,
                OrderCode = item.VendorItem.OrderCode,
                BarCode = item.VendorItem.BarCode,
                PackageQuantity = item.PackageQuantity,
                ItemClassification = item.Classification,
                GtcClassification = item.GtcClassification,
                CustomFieldValues = new List<CustomFieldValueView>(customFieldValues[item.Id]),
                IsQuoted = item.IsQuoted,
                IsServiced = item.HasServiceCalibration,
                IsAssembly = item.IsAssembly,
                TargetServiceDate = itemInstance.Instance.TargetServiceDate,
                LotNumber = itemInstance.Instance.LotNumber,
                Level = level
            };

            // Service information is filled first, then availability. The two methods set separate
            // properties, but both skip part of their work for scrapped instances.
            FillServiceInformation(serializedItemOview, item, itemInstance.Instance);
            FillAvailabilityState(serializedItemOview, itemInstance.Instance);

            return serializedItemOview;
        }

        /// <summary>
        /// All filters are deferred Where clauses over the already built rows. They apply to header
        /// rows too, and those carry only item-level fields.
        /// </summary>
        private static IEnumerable<SerializedItemOverview> ApplyFilters(IEnumerable<SerializedItemOverview> overviews, SerializedItemOverviewFilter filter)
        {
            // Imported items with status Defined are included only when IsFromExternalSource is
            // exactly true. A null value does not select them.
            bool isDefinedImported = filter?.IsFromExternalSource == true;
            var isDefined = filter?.ItemStatuses?.Contains(ItemStatus.Defined);
            if (isDefined == true)
            {
                // Defined is removed from the caller's own filter.ItemStatuses array. The filter
                // object therefore changes, and Defined is matched only through the isDefined
                // branch, which excludes external items. Example: statuses {Defined, S} become
                // {S}, and rows pass if they have status S, or Defined and are not external.
                filter.ItemStatuses = filter.ItemStatuses.Except(new[] { ItemStatus.Defined }).ToArray();
            }

            if (filter?.Vendors?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.Vendors.Contains(overview.VendorId));
            }

            if (filter?.Manufacturers?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.Manufacturers.Contains(overview.ManufacturerId));
            }

            if (filter?.ItemStatuses?.Any() == true || isDefined == true || isDefinedImported)
            {
                // If IsFromExternalSource is true, Defined rows from external sources also pass,
                // even when Defined was not among the requested statuses.
                overviews = overviews.Where(overview => filter.ItemStatuses?.Contains(overview.ItemStatus) == true ||
                    (isDefined == true && overview.ItemStatus == ItemStatus.Defined && !overview.IsFromExternalSource) ||
                    (isDefinedImported && overview.ItemStatus == ItemStatus.Defined && overview.IsFromExternalSource));
            }

            if (filter?.ItemTypes?.Any() == true)
            {
                overviews = overviews.Where(overview => filter.ItemTypes.Contains(overview.ItemType));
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

            if (filter?.IsServiced != null)
            {
                overviews = overviews.Where(overview => overview.IsServiced == filter.IsServiced);
            }

            if (filter?.IsAssembly != null)
            {
                overviews = overviews.Where(overview => overview.IsAssembly == filter.IsAssembly);
            }

            if (filter?.InstanceStatuses?.Any() == true)
            {
                // A null InstanceStatus always passes. Header rows never set it, so a header
                // survives this filter even when all of its instance rows are removed.
                overviews = overviews.Where(overview => (overview.InstanceStatus == null || filter.InstanceStatuses.Contains((SerializedInstanceStatus)overview.InstanceStatus)));
            }

            return overviews;
        }

        /// <summary>
        /// Emits, per item group, a synthetic level-0 header row built from the group's first
        /// instance and then that group's instance rows. Items that are left with no instances then
        /// get a header row of their own.
        /// </summary>
        private static IEnumerable<SerializedItemOverview> IterateDictionary(Dictionary<string, List<SerializedItemOverview>> dictionary, IDictionary<string, Item> items,
            ILookup<(string ItemId, string CultureCode), string> translations, ILookup<string, CustomFieldValueView> customFieldValues, string locale)
        {
            // In order to keep item records with more than one quantity.
            foreach (var pair in dictionary)
            {
                // Every dictionary entry is created together with its first added row, so each
                // list holds at least one element and First is valid.
                var serializedView = pair.Value.First();

                // The header row has a new random Id and copies only item-level fields plus
                // DeviceId. It has no serial number, location or service data.
                yield return new SerializedItemOverview
                {
                    Id = Guid.NewGuid().ToString(),
                    ItemId = serializedView.ItemId,
                    ItemExternalId = serializedView.ItemExternalId,
                    ItemName = serializedView.ItemName,
                    ItemType = serializedView.ItemType,
                    ItemDescription = serializedView.ItemDescription,
                    ItemStatus = serializedView.ItemStatus,
                    IsFromExternalSource = serializedView.IsFromExternalSource,
                    DeviceId = serializedView.DeviceId,
                    VendorId = serializedView.VendorId,
                    ManufacturerId = serializedView.ManufacturerId,
                    CategoryId = serializedView.CategoryId,
                    BarCode = serializedView.BarCode,
                    PackageQuantity = serializedView.PackageQuantity,
                    OrderCode = serializedView.OrderCode,
                    ItemClassification = serializedView.ItemClassification,
                    GtcClassification = serializedView.GtcClassification,
                    CustomFieldValues = serializedView.CustomFieldValues,
                    IsQuoted = serializedView.IsQuoted,
                    IsServiced = serializedView.IsServiced,
                    IsAssembly = serializedView.IsAssembly,
                    Level = 0
                };

                foreach (var v in pair.Value)
                {
                    yield return v;
                }
            }

            // Here, parents having quantity preferences that should be considered nevertheless.
            foreach (var item in items.Where(x => !dictionary.ContainsKey(x.Key)).Select(x => x.Value))
            {
                // These items passed the item query and access checks but have no matching
                // instance, for example serialized items that only have a quantity preference on a
                // filtered device. Their row is built directly from the item.
                var serializedView = new SerializedItemOverview
                {
                    Id = Guid.NewGuid().ToString(),
                    ItemId = item.Id,
                    ItemExternalId = item.ExternalId,
                    ItemName = item.Name,
                    ItemType = item.Type,
                    ItemDescription = translations[(item.Id, locale)].FirstOrDefault() ?? translations[(item.Id, "Default")].FirstOrDefault(),
                    ItemStatus = item.Status,
                    VendorId = item.VendorItem.VendorId,
                    ManufacturerId = item.ManufacturerItem.ManufacturerId,
                    CategoryId = item.CategoryId,
                    BarCode = item.VendorItem.BarCode,
                    OrderCode = item.VendorItem.OrderCode,
                    ItemClassification = item.Classification,
                    GtcClassification = item.GtcClassification,
                    CustomFieldValues = new List<CustomFieldValueView>(customFieldValues[item.Id]),
                    IsQuoted = item.IsQuoted,
                    IsServiced = item.HasServiceCalibration,
                    IsAssembly = item.IsAssembly,
                    Level = 0,
                    IsFromExternalSource = item.Source.IsExternalSource()
                };

                yield return serializedView;
            }
        }

        /// <summary>
        /// Marks rows that are out on a picked active service order or on an open service list,
        /// matched by (ItemId, SerialNumber).
        /// </summary>
        private async Task UpdateOrderStateAsync(Dictionary<string, List<SerializedItemOverview>> overviews)
        {
            // An empty input returns without calling the purchase client.
            if (overviews.Count == 0)
            {
                return;
            }

            var activeOrders = await _purchaseClient.GetActiveOrderViewItemsAsync(overviews.SelectMany(x => x.Value).Select(x => new InActiveOrderCheckRecord { ItemId = x.ItemId, SN = x.SerialNumber }).Distinct().ToList());
            var activeOrdersLk = activeOrders.ToLookup(x => (x.ItemId, x.SN));
            // A service list entry counts as open while its total exceeds restocked plus scrapped.
            // Total 3 with 1 restocked and 1 scrapped is still open, while a total of 2 would be
            // closed.
            var serviceList = _serviceListItemRepository.Get().Where(x => x.SerialNumber != null && x.TotalQuantity > (x.RestockedQuantity + x.ScrappedQuantity))
                .ToLookup(x => (x.ItemId, x.SerialNumber));

            foreach (var overview in overviews.SelectMany(x => x.Value))
            {
                var itemSn = (overview.ItemId, overview.SerialNumber);
                if (activeOrdersLk.Contains(itemSn))
                {
                    var activeOrder = activeOrdersLk[itemSn].FirstOrDefault();
                    // The loop skips to the next row when the order is not yet picked or the
                    // instance still has a location, and this also skips the service list check
                    // for that row. A null activeOrder compares unequal to false, so it does not
                    // cause a skip.
                    if (activeOrder?.IsPicked == false || !string.IsNullOrEmpty(overview.LocationId))
                    {
                        continue;
                    }

                    overview.ServiceOrderId = activeOrder?.ServiceOrderId;
                    overview.ServiceOrderExternalId = activeOrder?.ServiceOrderExternalId;
                }

                if (serviceList.Contains(itemSn))
                {
                    var service = serviceList[itemSn].FirstOrDefault();
                    // The service list id is set only when something was picked and the instance
                    // has no location.
                    if (service?.PickedQuantity > 0 && string.IsNullOrEmpty(overview.LocationId))
                    {
                        overview.ServiceListId = service?.ServiceList?.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Sets AvailabilityState from the instance status, then falls back to whether the instance
        /// has a stock location.
        /// </summary>
        private void FillAvailabilityState(SerializedItemOverview serializedItemOview, SerializedItemInstance itemInstance)
        {
            // Scrapped instances keep the default AvailabilityState and get no LoanTimeEnds.
            if (itemInstance.InstanceStatus == SerializedInstanceStatus.Scrapped)
                return;

            if (itemInstance.InstanceStatus == SerializedInstanceStatus.Illegal)
            {
                serializedItemOview.AvailabilityState = AvailabilityState.Restricted;
            }
            else if (itemInstance.InstanceStatus == SerializedInstanceStatus.ToBeScrapped)
            {
                serializedItemOview.AvailabilityState = AvailabilityState.Removed;
            }
            else if (string.IsNullOrEmpty(itemInstance.StockLocationId))
            {
                // An instance without a stock location is treated as allocated, and its DueDate
                // becomes LoanTimeEnds. A null InstanceStatus also reaches this check.
                serializedItemOview.AvailabilityState = AvailabilityState.Allocated;
            }
            else
            {
                serializedItemOview.AvailabilityState = AvailabilityState.Available;
            }

            if (serializedItemOview.AvailabilityState == AvailabilityState.Allocated)
            {
                serializedItemOview.LoanTimeEnds = itemInstance.DueDate;
            }
        }

        /// <summary>
        /// Copies the item's service flag and computes the pick and service counters through
        /// ItemInstanceHelper.
        /// </summary>
        private void FillServiceInformation(SerializedItemOverview serializedItemOview, Item item, 
            SerializedItemInstance itemInstance)
        {
            serializedItemOview.HasServiceCalibration = item.HasServiceCalibration;
            // Scrapped, Missing and ToBeScrapped instances keep only HasServiceCalibration. Every
            // counter, trigger date and tool life value stays unset for them.
            if(itemInstance.InstanceStatus.HasValue == true && 
                (itemInstance.InstanceStatus == SerializedInstanceStatus.Scrapped 
                || itemInstance.InstanceStatus == SerializedInstanceStatus.Missing
                || itemInstance.InstanceStatus == SerializedInstanceStatus.ToBeScrapped)
            )
            {
                return;
            }

            serializedItemOview.NumOfPicksRemaining = ItemInstanceHelper.CalculateNumOfPicksRemaining(item, itemInstance);
            serializedItemOview.PickedRemaining = ItemInstanceHelper.CalculatePickedTimeRemaining(item, itemInstance);
            serializedItemOview.ServiceTriggerDate = ItemInstanceHelper.CalculateClosestServiceTriggerTime(item, itemInstance);
            serializedItemOview.ServiceIntervalEnds = ItemInstanceHelper.CalculateServiceIntervalEnds(item, itemInstance);
            serializedItemOview.ToolLife = item.ServiceCalibration?.ToolLife;
            // ToolLifeConsumed is null when the item has no tool life, and otherwise the instance
            // value, or 0 when that is null. Example: ToolLife 500 with no consumption recorded
            // gives 0.
            serializedItemOview.ToolLifeConsumed = serializedItemOview.ToolLife == null ? null : itemInstance.ToolLifeConsumed ?? 0;

        }

        /// <summary>
        /// The export model is uploaded as JSON under "&lt;task name&gt;_&lt;guid&gt;.json" in the
        /// task container before the task is created. This way the file named in the task exists
        /// first. The returned Guid is the one produced by CreateTask.
        /// </summary>
        public Task<Guid> ScheduleExportAsync(SerializedItemOverviewExportModel exportModel)
        {
            var fileName = string.Format("{0}_{1}.json", RunnableTasks.SerializedItemOverviewsExportTask, Guid.NewGuid());
            _blobClient.UploadText(fileName, TaskContainerName, JsonConvert.SerializeObject(exportModel));

            return Task.FromResult(_tasksService.CreateTask(RunnableTasks.SerializedItemOverviewsExportTask.ToString(), fileName,
                Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetCustomerId()));
        }

        public async Task<System.IO.Stream> DownloadExportFileAsync(string fileName)
        {
            // Downloads are read from the exports container, not from the task container that
            // ScheduleExportAsync uploads to.
            return (await _blobClient.DownloadToStream(fileName ?? "", OverviewsExportsContainerName)).BlobStream;
        }

        /// <summary>
        /// Carries the location names next to the instance, so GetItemOverview can serve both the
        /// single lookup, which uses null-conditional access, and the list query projection.
        /// </summary>
        private class SerializedItemOverviewInstance
        {
            public string StockId { get; set; }
            public string StockName { get; set; }
            public string DeviceId { get; set; }
            public string DeviceName { get; set; }
            public string StorageDeviceName { get; set; }
            public string StorageModuleName { get; set; }
            public string LocationName { get; set; }
            public SerializedItemInstance Instance { get; set; }
        }
    }
}

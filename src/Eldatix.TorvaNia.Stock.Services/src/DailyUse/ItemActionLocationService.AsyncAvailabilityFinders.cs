/*
 * Finds the storage locations where items can be withdrawn or restocked, and reports how much is
 * available at each one. Most finders load availability rows from the repository and keep only
 * enabled locations that hold a positive quantity. They sum the quantity for each location, then
 * add entity codes, legacy identification custom fields and item bar codes, and finally group the
 * results with extension helpers. The availability list must be awaited before the location
 * lookups start, because those lookups take their location ids from it. Other lookups, such as bar
 * codes and settings, run concurrently through Task.WhenAll.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using static Eldatix.TorvaNia.Infrastructure.Diagnostics.ExecutionStopwatch;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionLocationService : IItemActionLocationService
    {
        /// <summary>
        /// Returns an empty result when the item has no availability rows, or when a restock is
        /// asked for on an item that must be ordered. Otherwise it sums quantities per location.
        /// For example, two enabled rows on location L1 holding 3 and 2 become one L1 entry of 5,
        /// and a row holding 0 is dropped before summing. enabledViews is a deferred query, so the
        /// two lookups and the grouping each filter the list again.
        /// </summary>
        public async Task<IEnumerable<ItemRestockQuantity>> FindItemActionAvailableAsync(int itemId, string categoryItemId, ActionType actionType, bool isInterfaceAssigned)
        {
            // The repository query is filtered only by this item id, so every row should carry the
            // same item, which is why the item is later read from the first row.
            var viewsQuery = await itemAvailabilityRepository.FindAsync(new FindItemAvailabilityRepositoryArgs { ItemId = itemId });

            var itemViews = viewsQuery
                .Cacheable()
                .ToListAsync()
                .Measure(actionType + "Views", actionType.GetLevel());
            // Started before the availability list is awaited, so the bar code load runs alongside
            // the list load.
            var itemBarCodesQuery = FindItemBarCodesQueryAsync(itemId);
            await Task.WhenAll(itemViews,itemBarCodesQuery);

            // No rows means the item has no availability anywhere. The method returns before any
            // of the location lookups are started.
            var item = itemViews.Result.FirstOrDefault()?.Item;
            if (item == null)
                return Enumerable.Empty<ItemRestockQuantity>();

            // Items flagged as order-required are never offered for a restock without an order, so
            // the restock action gets no locations.
            if (actionType == ActionType.Restock && item.IsOrderRequired)
                return Enumerable.Empty<ItemRestockQuantity>();

            // Cannot do this filtering on sql query as LocationAssignmentRule for DeviceType.PurchaseOrder = LocationAssignmentRule for Item
            // while for other DeviceType.PurchaseOrder = null
            itemViews.Result.ForEach(OnPopulateRestockActionDetails);

            // enabled location with more than 0 left
            var enabledViews = itemViews
                .Result
                .Where(view => view.Location.Enabled && view.Quantity > 0);

            // The entity codes, the legacy custom fields and the settings below are started
            // together. All three are awaited before the grouping reads their Result values.
            var entityCodeViews = entityCodesService.FindEntityCodesByEntityIdAsync(enabledViews.Select(view => view.Location.LocationId), EntityType.Location)
                .Measure(actionType + "EntityCodeViews", actionType.GetLevel());

            var legacyCustomFieldViews = legacyCustomFieldsService.GetCustomFieldsByIReferenceableAsync(enabledViews.Select(view => view.Location), CustomFieldLegacyName.LocationIdentification)
                .Measure(actionType + "EntityCustomFieldViews", actionType.GetLevel());

            var customFieldSettingsView = settingsService.GetSettingByTypeAsync(() => new CustomFieldSettings())
                .Measure(actionType + "CustomFieldSettings", actionType.GetLevel());

            // Result is read only after this wait, so none of the three lookups blocks a thread.
            await Task.WhenAll(entityCodeViews, legacyCustomFieldViews, customFieldSettingsView);

            // Recommended/Required/Default location goes first, then all others: available qty per location
            return enabledViews
                .GroupBy(view => view.Location.LocationId)
                .Select(grouped => grouped.First().OnSetLocationAvailableQuantity(grouped.Sum(a => a.Quantity)))
                .OnSelectGroupWithEntityCodeViews(entityCodeViews.Result)
                .OnSelectGroupWithLegacyCustomFieldsViews(legacyCustomFieldViews.Result, customFieldSettingsView.Result.EnableLocationIdentification)
                .OnSelectGroupWithItemBarCodesView(await itemBarCodesQuery)
                .OnGroupByRestockOption(item, false, categoryItemId, actionType == ActionType.Restock)
                .ToList();
        }

        /// <summary>
        /// Runs the same loading, filtering and per-location summing as
        /// FindItemActionAvailableAsync. It ends with OnGroupByAvailableOption, passing true as its
        /// last argument, instead of the restock grouping. It keeps the same empty-result early
        /// exits, including the order-required check for restock actions.
        /// </summary>
        public async Task<IEnumerable<ItemAvailableQuantity>> FindItemActionAvailableNonRestockableAsync(int itemId, string categoryItemId, ActionType actionType, bool isInterfaceAssigned)
        {
            var viewsQuery = await itemAvailabilityRepository.FindAsync(new FindItemAvailabilityRepositoryArgs { ItemId = itemId });

            var itemViews = viewsQuery
                .Cacheable()
                .ToListAsync()
                .Measure(actionType + "Views", actionType.GetLevel());
            var itemBarCodesQuery = FindItemBarCodesQueryAsync(itemId);
            await Task.WhenAll(itemViews, itemBarCodesQuery);

            var item = itemViews.Result.FirstOrDefault()?.Item;
            if (item == null)
                return Enumerable.Empty<ItemRestockQuantity>();

            // The order-required early exit is kept here too, so a restock request on an
            // order-required item still yields no locations.
            if (actionType == ActionType.Restock && item.IsOrderRequired)
                return Enumerable.Empty<ItemRestockQuantity>();

            // Cannot do this filtering on sql query as LocationAssignmentRule for DeviceType.PurchaseOrder = LocationAssignmentRule for Item
            // while for other DeviceType.PurchaseOrder = null
            itemViews.Result.ForEach(OnPopulateRestockActionDetails);

            // enabled location with more than 0 left
            var enabledViews = itemViews
                .Result
                .Where(view => view.Location.Enabled && view.Quantity > 0);

            var entityCodeViews = entityCodesService.FindEntityCodesByEntityIdAsync(enabledViews.Select(view => view.Location.LocationId), EntityType.Location)
                .Measure(actionType + "EntityCodeViews", actionType.GetLevel());

            var legacyCustomFieldViews = legacyCustomFieldsService.GetCustomFieldsByIReferenceableAsync(enabledViews.Select(view => view.Location), CustomFieldLegacyName.LocationIdentification)
                .Measure(actionType + "EntityCustomFieldViews", actionType.GetLevel());

            var customFieldSettingsView = settingsService.GetSettingByTypeAsync(() => new CustomFieldSettings())
                .Measure(actionType + "CustomFieldSettings", actionType.GetLevel());

            await Task.WhenAll(entityCodeViews, legacyCustomFieldViews, customFieldSettingsView);

            // Recommended/Required/Default location goes first, then all others: available qty per location
            return enabledViews
                .GroupBy(view => view.Location.LocationId)
                .Select(grouped => grouped.First().OnSetLocationAvailableQuantity(grouped.Sum(a => a.Quantity)))
                .OnSelectGroupWithEntityCodeViews(entityCodeViews.Result)
                .OnSelectGroupWithLegacyCustomFieldsViews(legacyCustomFieldViews.Result, customFieldSettingsView.Result.EnableLocationIdentification)
                .OnSelectGroupWithItemBarCodesView(await itemBarCodesQuery)
                .OnGroupByAvailableOption(item, false, categoryItemId, true)
                .ToList();
        }

        /// <summary>
        /// Works across several items and returns only locations on the given storage device.
        /// Unlike the single-item finders it has no early exit. If the repository returns no rows,
        /// the pipeline simply runs over an empty sequence. The final grouping receives
        /// categoryItemId == null as a flag along with the category id itself.
        /// </summary>
        public async Task<IEnumerable<AvailableView>> FindItemActionAvailableByDeviceIdAsync(IEnumerable<int> itemIds, string storageDeviceId, string categoryItemId, ItemActionType listType)
        {
            // For withdrawal lists the device filter accepts every device; other list types pass
            // no device filter to the repository.
            var viewsQuery = await itemAvailabilityRepository.FindAsync(new FindItemAvailabilityRepositoryArgs { ItemIds = itemIds, DeviceFinder = listType == ItemActionType.Withdrawal ? product => true : (Expression<Func<StorageDevice, bool>>)null
            });

            // Ends in ToListAsync like the other finders, so the rows are loaded into memory once
            // before the device and quantity filter below is applied.
            var itemViews = viewsQuery
                    .Cacheable()
                    .ToListAsync()
                    .Measure($"{listType}Views", listType.GetLevel());

            // Filters by device id, enabled location and quantity above zero. The query is deferred,
            // so the selections below and the grouping each enumerate the list again.
            var enabledViews = (await itemViews).Where(x => x.Location.StorageDevice.DeviceId == storageDeviceId && x.Location.Enabled && x.Quantity > 0);

            // Passing false selects Read as the minimum access level for the translation query.
            // The call is started after the list is awaited, so it overlaps only with the three
            // lookups below.
            var itemBarCodesQueryAsync = FindItemBarCodesQueryAsync(itemIds, false);

            var entityCodeViews = entityCodesService.FindEntityCodesByEntityIdAsync(enabledViews.Select(view => view.Location.LocationId), EntityType.Location)
                .Measure(listType + "EntityCodeViews", listType.GetLevel());

            var legacyCustomFieldViews = legacyCustomFieldsService.GetCustomFieldsByIReferenceableAsync(enabledViews.Select(view => view.Location), CustomFieldLegacyName.LocationIdentification)
                .Measure(listType + "EntityCustomFieldViews", listType.GetLevel());

            var customFieldSettingsView = settingsService.GetSettingByTypeAsync(() => new CustomFieldSettings())
                .Measure(listType + "CustomFieldSettings", listType.GetLevel());

            // All four tasks must finish before the grouping reads their Result values.
            await Task.WhenAll(itemBarCodesQueryAsync, entityCodeViews, legacyCustomFieldViews, customFieldSettingsView);

            // Recommended/Required/Default location goes first, then all others: available qty per location
            return enabledViews
                .GroupBy(view => view.Location.LocationId)
                .Select(grouped => grouped.First().OnSetLocationAvailableQuantity(grouped.Sum(a => a.Quantity)))
                .OnSelectGroupWithEntityCodeViews(entityCodeViews.Result)
                .OnSelectGroupWithLegacyCustomFieldsViews(legacyCustomFieldViews.Result, customFieldSettingsView.Result.EnableLocationIdentification)
                .OnSelectGroupWithItemBarCodesView(await itemBarCodesQueryAsync)
                .OnGroupBySameTypeAction(categoryItemId == null, categoryItemId);
        }

        /// <summary>
        /// Starts loading the item category tree, and while it loads, pairs each item with its own
        /// category. It then keeps only the pairs whose category appears in the tree. Contains
        /// scans the whole tree once for each pair.
        /// </summary>
        async Task<IEnumerable<ItemCategoryAssignmentView>> GetCategoryItemCategoryAssignmentViewsAsync(string categoryItemId, IEnumerable<Item> items)
        {
            var str = "CategoryAssignmentViews";
            var itemTree = categoryOperationsService.GetCategoryTreeAsync(categoryItemId, CategoryTreeType.Item);
            var allItemItems = items
                .Select(view => new ItemCategoryAssignmentView { CategoryItem = view.Category, Item = view })
                .ToSet();
            await itemTree;
            // The cast makes Contains resolve to the LINQ extension over the tree result.
            var viewsInTree = allItemItems.Where(view => ((IEnumerable<CategoryItem>)itemTree.Result).Contains(view.CategoryItem)).ToList();
            viewsInTree.Measure(str);
            return viewsInTree.AsEnumerable();
        }

        /// <summary>
        /// Mirrors the item version for locations: each assignment is paired with its location's
        /// category, and the pairs are kept only if that category is in the location category tree
        /// for categoryLocationId.
        /// </summary>
        async Task<IEnumerable<ItemCategoryAssignmentView>> GetCategoryLocationAssingmentViewsAsync(string categoryLocationId, IEnumerable<ItemLocationAssignmentView> locationAssignments)
        {
            var str = "CategoryAssignmentViews";
            var categoryTreeAsync = categoryOperationsService.GetCategoryTreeAsync(categoryLocationId, CategoryTreeType.Location);
            var locationAssignmentsView = locationAssignments.Select(locationView => new ItemCategoryAssignmentView { CategoryLocation = locationView.Location.Category, LocationAssignment = locationView })
                .ToSet();
            await categoryTreeAsync;
            var viewsInTree = locationAssignmentsView.Where(view => ((IEnumerable<CategoryLocation>)categoryTreeAsync.Result).Contains(view.CategoryLocation)).ToList();
            viewsInTree.Measure(str);
            return viewsInTree.AsEnumerable();
        }

        /// <summary>
        /// Looks up bar codes that match the given ids through the ItemBarCode predicate. The Item
        /// navigation is included so each code can be tagged with its item's ItemId, which becomes
        /// EntityId. The entityType argument is not used in the query.
        /// </summary>
        public async Task<IEnumerable<DailyUseCodeEntity>> GetBarCodesByEntityIdAsync(IEnumerable<string> entityIds, EntityType entityType)
        {
            var itemBarCodes = await itemBarCodeRepository.FindAsync(new FindItemBarCodeRepositoryArgs {ItemBarCodeFinder = ItemBarCode.IsByItemIdOrKeyValuePredicate(entityIds), Includes = {barCodeValue => barCodeValue.Item }});
            // The projection is translated into the query and run once by ToListAsync.
            var barCodes = await itemBarCodes.Select(barCodeValue => new DailyUseCodeEntity {EntityId = barCodeValue.Item.ItemId, Code = barCodeValue.Code}).ToListAsync();

            return barCodes;
        }

        /// <summary>
        /// Builds the withdrawal-style list for one item. Serial items marked Reserved are excluded
        /// in the repository query. The remaining rows are grouped by SerializedItemReference, and
        /// the available quantity of a group is its row count, not the sum of its quantities. For
        /// example, three rows sharing one reference become one view with quantity 3, whatever each
        /// row's Quantity is. The sorted, flattened list is then enriched with codes, custom fields
        /// and bar codes.
        /// </summary>
        public async Task<IEnumerable<ItemLocationForItemActionView>> FindItemActionListAsync(int itemId, string categoryItemId, ItemActionType listType)
        {
            var viewsQuery = await itemAvailabilityRepository.FindAsync(new FindItemAvailabilityRepositoryArgs { ItemId = itemId, ItemSerialItemFinder = x => x.ReservedStatus != ItemSerialItemReservedWorkflowStatus.Reserved });
            var itemViews = viewsQuery
                .Cacheable()
                .ToListAsync()
                .Measure($"{listType}Views", listType.GetLevel());

            var itemBarCodesQuery = FindItemBarCodesQueryAsync(itemId);

            await Task.WhenAll(itemViews, itemBarCodesQuery);

            // No availability rows leaves no item to describe, so an empty list is returned before
            // any further lookups.
            var item = itemViews.Result.FirstOrDefault()?.Item;
            if (item == null)
                return Enumerable.Empty<ItemLocationForItemActionView>();

            // We are not excluding pending location here as we do it on the machine side

            var itemsViews = itemViews
                .Result
                .Where(view => view.Location.Enabled &&
                               view.Quantity > 0)
                .Select(view => view.OnPopulateViewSerializedItemsReference(item.IsSerializedItemsTracking, item.HasNonStockLotsTracking))
                .GroupBy(view => view.SerializedItemReference, view => view)
                .Select(view => view.First().OnSetLocationAvailableQuantity(view.LongCount()))
                .OnSelectViewWithFoundMinMaxQuantity(categoryItemId, ActionType.Withdrawal)
                .OnCategoryMatchPriorizedThenNamedMatchPriorizedThenLocationIdSorting(categoryItemId)
                .Flatten().ToList();

            // itemsViews is a materialized list, so unlike the other finders these lookups do not
            // rerun the filter and grouping. They start only after grouping, because they need the
            // final location ids.
            var entityCodeViewsQuery = entityCodesService.FindEntityCodesByEntityIdAsync(itemsViews.Select(view => view.LocationId), EntityType.Location)
                .Measure(listType + "EntityCodeViews", listType.GetLevel());

            // The flattened views themselves are passed as the referenceables whose custom fields
            // are fetched.
            var legacyCustomFieldViewsQuery = legacyCustomFieldsService.GetCustomFieldsByIReferenceableAsync(itemsViews, CustomFieldLegacyName.LocationIdentification)
                .Measure(listType + "EntityCustomFieldViews", listType.GetLevel());

            var customFieldSettingsViewQuery = settingsService.GetSettingByTypeAsync(() => new CustomFieldSettings())
                .Measure(listType + "CustomFieldSettings", listType.GetLevel());

            await Task.WhenAll(entityCodeViewsQuery, legacyCustomFieldViewsQuery, customFieldSettingsViewQuery);

            var entitViews = itemsViews
                .OnSelectViewWithEntityCodeViews(entityCodeViewsQuery.Result)
                .OnSelectViewWithLegacyCustomFieldsViews(legacyCustomFieldViewsQuery.Result, customFieldSettingsViewQuery.Result.EnableLocationIdentification)
                .OnSelectViewWithItemBarCodesView(await itemBarCodesQuery)
                .OnGroupByCategoryAndNamedMatch(item, categoryItemId)
                .ToList();
            return entitViews;
        }

        /// <summary>
        /// Lists the assignments on one device where the item can still be placed. The itemAction
        /// argument must be an ItemRestockWithoutOrderView at runtime, or the casts throw. Every
        /// assignment on the device, for any item, needs a key in locationQuantity, because the let
        /// clause reads it before the item id filter and the dictionary indexer throws for a
        /// missing key.
        /// </summary>
        private static IEnumerable<IList<ItemLocationForItemActionView>> AssignmentsFor(ItemRestockQuantity itemAction, string deviceId, Dictionary<string, int> locationQuantity, IEnumerable<ItemAvailableQuantity> takenLocationViews, ItemLocationAssignmentView[] locationAssignments, DailyUseCodeEntity[] entityCodeViews, ItemActionType listType, LocationAssignmentRule serviceRule, LocationAssignmentRule? rule, LocationAssignmentRule purchaseRule, string locale, int quantity,
            string[] legacyCustomFields, ILookup<string, string> itemBarCodes)
        {
            // The max-quantity rules work like this. Take MaxQuantity 10 with 7 already present
            // and a package quantity of 4. The assignment passes the first check because 10 > 7. A
            // vending machine rejects it because 10 - 7 = 3 < 4, while other device types keep it.
            // A missing PackageQuantity counts as 1, and an assignment with no MaxQuantity always
            // passes.
            var itemActionAssignments =
                from assignment in locationAssignments
                where assignment.Location.StorageDevice.DeviceId == deviceId
                let storageDeviceType = assignment.Location.StorageDevice.DeviceType
                let packageQuantity = assignment.Item.PackageQuantity.GetValueOrDefault(1)
                let itemLocationQuantity = locationQuantity[assignment.LocationId]
                let assignedLotNumber = assignment.Item.HasLotNumbersTracking && assignment.Quantity > 0 ? assignment.LotNumber : null
                where assignment.ItemId == ((ItemRestockWithoutOrderView)itemAction).ItemId
                where Helpers.LotNumberFilterHelper.IsLocationValid(((ItemRestockWithoutOrderView)itemAction).LotNumber, assignment, storageDeviceType, takenLocationViews)
                where !assignment.MaxQuantity.HasValue || assignment.MaxQuantity > itemLocationQuantity
                where storageDeviceType != DeviceType.VendingMachine || !assignment.MaxQuantity.HasValue || assignment.MaxQuantity - itemLocationQuantity >= packageQuantity
                select new ItemLocationAssignmentListDetailsView(itemAction.Category, itemAction.Item, listType, serviceRule, rule, purchaseRule, assignment, DailyUseCodeEntity.Join(assignment.LocationId, entityCodeViews, view => view.EntityId, view => view.Code), legacyCustomFields, itemBarCodes, locale)
                {
                    // MinAndMaxAssignedQuantity carries the requested quantity only for withdrawal
                    // lists and is 0 for every other list type.
                    ItemLocationQuantity = itemLocationQuantity,
                    MinAndMaxAssignedQuantity = listType == ItemActionType.Withdrawal ? quantity : 0
                };

            // The query is executed once here, and the result is returned as a single page.
            return new[] { itemActionAssignments.ToList<ItemLocationForItemActionView>() };
        }

        /// <summary>
        /// Loads the translations of one item that have a bar code. The result is fed to the bar
        /// code enrichment step of the single-item finders.
        /// </summary>
        private async Task<IEnumerable<ItemTranslation>> FindItemBarCodesQueryAsync(int itemId)
        {
            var itemAvailableBarCodesView = itemTranslationRepository.Find(new FindItemTranslationsRepositoryArgs { ItemTranslationFinder = value => value.ItemId == itemId && value.ItemBarCode != null });
            var itemBarCodes = await itemAvailableBarCodesView.ToListAsync();
            return itemBarCodes;
        }

        /// <summary>
        /// Multi-item variant: restock requests need Full access level, while every other request
        /// needs only Read.
        /// </summary>
        private async Task<IEnumerable<ItemTranslation>> FindItemBarCodesQueryAsync(IEnumerable<int> itemIds, bool isForRestock)
        {
            var itemAvailableBarCodesView = itemTranslationRepository.Find(new FindItemTranslationsRepositoryArgs
            {
                ItemTranslationFinder = value => itemIds.Contains(value.ItemId) && value.ItemBarCode != null,
                MinAccessLevel = isForRestock ? AccessLevel.Full : AccessLevel.Read
            });
            var itemBarCodes = await itemAvailableBarCodesView.ToListAsync();
            return itemBarCodes;
        }

        /// <summary>
        /// Fetches item-at-location, bin and trolley candidates for restocking concurrently, then
        /// turns them into restock detail views keyed by the region of the first location in each
        /// group. A location becomes a plain restock view when the item is assigned for withdrawal
        /// at that quantity, and a pending restock view otherwise. Groups with no first location
        /// are skipped. Two groups in the same region would make ToDictionary throw.
        /// </summary>
        async Task<Dictionary<Region, ItemRestockDetailsView[]>> GetRegionLocationViewsAsync(Item item, int quantityToRestock, string purchaseOrderNumber)
        {
            // Counts how many of the item's types are StockItem or Tool. For example, types
            // {StockItem, Tool} give 2 and {StockItem} gives 1. This count is passed as an int to
            // all three services.
            var type = ((IEnumerable<Type>)item.ItemType.Types).Count(typeItem => typeItem == Type.StockItem || typeItem == Type.Tool);
            var itemAtLocation = itemAtLocationService.GetItemAtLocationsForRestockingAsync(quantityToRestock, purchaseOrderNumber, type);
            var binLocation = locationBinService.GetBinsLocationForRestockingAsync(quantityToRestock, purchaseOrderNumber, type);
            var itemAtLocations = itemAtLocation;
            var locationBins = binLocation;
            var trolleyLocations = trolleyLocationService.GetTrolleysForRestockingAsync(quantityToRestock, purchaseOrderNumber, type);
            // Awaiting all three first lets the later awaits in the chain take already completed
            // results.
            await Task.WhenAll(itemAtLocations, locationBins, trolleyLocations);
            var dictionary = (await Task.WhenAll((await itemAtLocation)
                    .Next((await binLocation).UnionWithComputed(await trolleyLocations))
                    .EmptyIterable()
                    .Select(async views => new
                    {
                        view = views.FirstOrDefault(),
                        views = await views
                            .Select(location => item.AssignedForWithdrawalAtQuantity(location.Quantity)
                                ? new ItemRestockDetailsView(item, location, location.Quantity, type) as ItemRestockDetailsView
                                : new ItemPendingRestockDetailsView(item, location,  location.Quantity, type))
                            .ToListAsync()
                    })))
                .Where(p => p.view != null)
                .ToDictionary(a => a.view.StorageDevice.Region, a => a.views.ToArray());
            // Logs the total number of views across all regions.
            Eldatix.TorvaNia.Infrastructure.Logging.Log.Debug(string.Format("#### GetRegionLocationViewsAsync count {0}", dictionary.SelectMany(a => a.Value.AsEnumerable()).Count()));
            return dictionary;
        }

        #region Services

        /// <summary>
        /// Collaborators shared by every finder in this class. They are readonly, so they can be
        /// assigned only at construction.
        /// </summary>
        private readonly IItemAvailabilityRepository itemAvailabilityRepository;
        private readonly IItemTranslationRepository itemTranslationRepository;
        private readonly IItemBarCodeRepository itemBarCodeRepository;
        private readonly IGenericEntityCodesService entityCodesService;
        private readonly ISettingsService settingsService;
        private readonly IGenericLegacyCustomFieldsService legacyCustomFieldsService;
        private readonly IItemAtLocationService itemAtLocationService;
        private readonly ILocationBinService locationBinService;
        private readonly ITrolleyLocationService trolleyLocationService;
        private readonly ICategoryOperationsService categoryOperationsService;

        #endregion
    }

    public static partial class ItemActionLocationServiceExtensions
    {
        /// <summary>
        /// Builds restock detail views for the locations on itemAction's device, using 0 as the
        /// quantity argument. itemActionAssignments is deferred, so each enumeration creates new
        /// view objects. When the rule is Recommended and a recommended location is set, it returns
        /// one page with that location first. Otherwise it returns pages that each hold only the
        /// open location: one page for each available view on the device.
        /// </summary>
        internal static IEnumerable<IList<ItemRestockDetailsView>> AssignmentsFor(this ItemRestockQuantity itemAction, Dictionary<string, int> itemLocationQuantity, IEnumerable<OpenStorageDevice> takenOpenStorageDevices, IEnumerable<ItemAvailableQuantity> enabledViews)
        {
            var category = itemAction.Category;
            var item = itemAction.Item;
            var supplier = itemAction.Supplier;
            var itemBarCode = itemAction.ItemBarCode;
            var legacyCustomFields = itemAction.legacyCustomFieldsViews.ToArray();
            var itemActionAssignments = enabledViews.Where(location => location.Location.StorageDevice.DeviceId == itemAction.DeviceId)
                .Select(assignment => new ItemRestockDetailsView(category, item, assignment.Location, 0, supplier, itemBarCode, assignment.Quantity, assignment.EntityCodeViews.ToArray(), legacyCustomFields))
                .AsEnumerable();

            // OrderBy is stable, so the key of 0 moves the recommended location to the front and
            // keeps the others in their order. The key is 0 only when the item's category also
            // matches the action's category.
            if (itemAction.Rule == LocationAssignmentRule.Recommended && itemAction.RecommendedLocationId != null)
                return new[] { itemActionAssignments.OrderBy(view => view.LocationId
                    == itemAction.RecommendedLocationId
                        && item.CategoryItemId == category?.CategoryItemId ? 0 : 1).ToList() };

            // When no location on the device is of the Open type, a placeholder view with a
            // single-space location is built for the device instead.
            var openLocation = itemActionAssignments.FirstOrDefault(location => location.LocationTypeDescription == DefinedLocationType.Open)
                ?? new ItemRestockDetailsView(category, item, itemAction.DeviceId, " ");

            var paginatedDevices = new List<List<ItemRestockDetailsView>>();
            // The assignments were already filtered to itemAction.DeviceId, so at most one device
            // id is visited here.
            foreach (var deviceId in itemActionAssignments.Select(a => a.StorageDeviceId).Distinct())
            {
                // For example, three available views on the device produce three pages, each
                // holding the same openLocation instance.
                for (var i = 0; i < itemAction.availableViews.Where(av => av.Location.StorageDevice.DeviceId == deviceId).Count(); i++)
                {
                    paginatedDevices.Add(new List<ItemRestockDetailsView>() { openLocation });
                }
            }
            return paginatedDevices;
        }
    }
}

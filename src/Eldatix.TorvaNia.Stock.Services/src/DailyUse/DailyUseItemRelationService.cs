using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Lists items related to one item for shop-floor picking, filtered by cost allocation and
    /// access, with pickable quantities, prices, bar codes and translations.
    /// </summary>
    public sealed class DailyUseItemRelationService : IDailyUseItemRelationService
    {
        /// <summary>
        /// Used as both user name and role for the unfiltered pass that finds hidden assembly
        /// parts.
        /// </summary>
        private const string SystemUserNameRole = "system";

        private readonly IItemRepository _itemRepository;
        private readonly IPickRepository _pickRepository;
        private readonly ISparePartRelationRepository _sparePartRelationRepository;
        private readonly IDailyUseMatchingItemRepository _matchingItemRepository;
        private readonly IAssemblyItemRelationRepository _assemblyItemRelationRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        /// <summary>
        /// Supplies per-device location assignments whose quantities, rules and serial numbers feed
        /// the pickable and total quantities.
        /// </summary>
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseCostAllocationStructureService _costAllocationStructureService;
        /// <summary>
        /// Gives the per-item quantity limit. Its result is indexed directly by item id, so it has
        /// to cover every id it is asked for.
        /// </summary>
        private readonly IDailyUseQuantityRestrictionService _quantityRestrictionService;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        /// <summary>
        /// Read with Single in several places, so the settings source must hold exactly one row.
        /// </summary>
        private readonly IReadOnlySettingsService _settingsService;
        /// <summary>
        /// Vendor currency ratios used when prices per dispense unit are computed.
        /// </summary>
        private readonly IVendorSettingsRepository _vendorSettings;
        /// <summary>
        /// Consulted only for hidden alternatives, where the CanPickPhaseInItems privilege lifts
        /// the stock-based block.
        /// </summary>
        private readonly IShopFloorPrivilegesRepository _shopFloorPrivilegesRepository;
        /// <summary>
        /// Reloaded before every filtering pass, then asked once per relation for
        /// GetShopFloorInterface access on the related item.
        /// </summary>
        private readonly IAccessControlProvider _accessControlProvider;

        /// <summary>
        /// Only stores the dependencies. Nothing is queried until one of the public methods runs.
        /// </summary>
        public DailyUseItemRelationService(
            IItemRepository itemRepository,
            IPickRepository pickRepository,
            ISparePartRelationRepository sparePartRelationRepository,
            IDailyUseMatchingItemRepository matchingItemRepository,
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
            IItemTranslationRepository itemTranslationRepository,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseCostAllocationStructureService costAllocationStructureService,
            IDailyUseQuantityRestrictionService quantityRestrictionService,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IReadOnlySettingsService settingsService,
            IVendorSettingsRepository vendorSettings,
            IShopFloorPrivilegesRepository shopFloorPrivilegesRepository,
            IAccessControlProvider accessControlProvider)
        {
            _itemRepository = itemRepository;
            _pickRepository = pickRepository;
            _sparePartRelationRepository = sparePartRelationRepository;
            _matchingItemRepository = matchingItemRepository;
            _assemblyItemRelationRepository = assemblyItemRelationRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _costAllocationStructureService = costAllocationStructureService;
            _quantityRestrictionService = quantityRestrictionService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _settingsService = settingsService;
            _vendorSettings = vendorSettings;
            _accessControlProvider = accessControlProvider;
            _shopFloorPrivilegesRepository = shopFloorPrivilegesRepository;
        }

        /// <summary>
        /// Builds every count with the same loaders and filters as the matching list methods, so
        /// each count equals the distinct (item, positions) pairs that the caller passes. Each
        /// count reads settings and reloads access control separately. Spare parts are counted
        /// without cost-allocation structures, in the same way GetSparePartsForPick lists them.
        /// </summary>
        public ItemRelationSummaryView GetItemRelationSummary(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            // Loaded once and reused for the caller's count and the system user's count, so both
            // counts rest on the same relation rows.
            var assemby = GetRelatedAssemblyItemsForPick(itemId);
            var accessibleAssemblyItemsCount = GetAccessibleItemRelationCount(assemby, caStructures, authentication);
            // Counts the same assembly parts without cost allocation, as the system user on the
            // caller's device. Hidden = all minus accessible. For example, 5 parts of which the
            // caller can reach 3 gives AssemblyHiddenItemsCount 2.
            var allAssemblyItems = GetAccessibleItemRelationCount(
                assemby, 
                null, 
                new AuthenticationInfo(SystemUserNameRole, SystemUserNameRole)
                {
                    DeviceId = authentication.DeviceId
                });
            // Each relation loader below queries its repositories at this point. An item with no
            // relations of a kind gives 0 for that kind without reading settings.
            return new ItemRelationSummaryView
            {
                AssemblyItemsCount = accessibleAssemblyItemsCount,
                AssembliesCount = GetAccessibleItemRelationCount(
                    GetRelatedAssembliesForPick(itemId),
                    caStructures, 
                    authentication),
                AssemblyHiddenItemsCount = allAssemblyItems - accessibleAssemblyItemsCount,
                SparePartsCount = GetAccessibleItemRelationCount(
                    GetRelatedSparePartsForPick(itemId),
                    null, 
                    authentication),
                MasterSparePartsCount = GetAccessibleItemRelationCount(
                    GetRelatedMasterSparePartsForPick(itemId),
                    caStructures,
                    authentication),
                MatchingItemsCount = GetAccessibleItemRelationCount(
                    GetRelatedMatchingItemsForPick(itemId),
                    caStructures,
                    authentication),
                AlternativeItemsCount = GetAccessibleItemRelationCount(
                    GetRelatedAlternativeItemsForPick(itemId),
                    caStructures,
                    authentication),
                MasterAlternativeItemsCount = GetAccessibleItemRelationCount(
                    GetRelatedMasterAlternativeItemsForPick(itemId),
                    caStructures,
                    authentication),
            };
        }

        /// <summary>
        /// Except runs in memory over the view sequences and compares views by Id only. A part the
        /// caller can pick at any position therefore removes that part at every position from the
        /// hidden list. The result keeps the order of the system user's views.
        /// </summary>
        public IQueryable<ItemRelationAvailableForPickView> GetHiddenAssemblyItemsForPick(
            string itemId,
            string[] caStructures, 
            AuthenticationInfo authentication)
        {
            // Nothing is enumerated yet. Both sequences are built when the returned query is
            // enumerated, and the lookups behind them are already loaded by then.
            var availableItems = GetAssemblyItemsForPick(itemId, caStructures, authentication);
            // All assembly parts seen as the system user, minus those the caller can pick. The
            // caller's device is kept so both sides use the same device.
            return GetAssemblyItemsForPick(
                itemId,
                null,
                new AuthenticationInfo(SystemUserNameRole, SystemUserNameRole)
                {
                    DeviceId = authentication.DeviceId
                })
                .Except(availableItems, ItemRelationAvailableForPickViewEqualityComparer.Default);
        }

        /// <summary>
        /// Parts of the assembly with their required quantity and position, filtered by the
        /// caller's cost allocation and access.
        /// </summary>
        public IQueryable<ItemRelationAvailableForPickView> GetAssemblyItemsForPick(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            var itemRelations = GetRelatedAssemblyItemsForPick(itemId);
            return GetQuantityViews(itemRelations, caStructures, authentication);
        }

        /// <summary>
        /// Assemblies that contain the item, with the quantity and position of the item inside each
        /// one.
        /// </summary>
        public IQueryable<ItemRelationAvailableForPickView> GetAssembliesForPick(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            var itemRelations = GetRelatedAssembliesForPick(itemId);
            return GetQuantityViews(itemRelations, caStructures, authentication);
        }

        public IQueryable<ItemRelationAvailableForPickView> GetSparePartsForPick(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            // Spare parts skip cost-allocation filtering and are checked only for access, as in
            // SparePartsCount of GetItemRelationSummary.
            var itemRelations = GetRelatedSparePartsForPick(itemId);
            return GetQuantityViews(itemRelations, null, authentication);
        }

        /// <summary>
        /// Items that list this item as a spare part, filtered by cost allocation and access like
        /// the other relation kinds.
        /// </summary>
        public IQueryable<ItemRelationAvailableForPickView> GetMasterSparePartsForPick(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            var itemRelations = GetRelatedMasterSparePartsForPick(itemId);
            return GetQuantityViews(itemRelations, caStructures, authentication);
        }

        /// <summary>
        /// Catalog-matching items carry no required quantity or position, so those fields of their
        /// views stay null.
        /// </summary>
        public IQueryable<ItemRelationAvailableForPickView> GetMatchingItemsForPick(string itemId, string[] caStructure, AuthenticationInfo authentication)
        {
            var itemRelations = GetRelatedMatchingItemsForPick(itemId);
            return GetQuantityViews(itemRelations, caStructure, authentication);
        }

        public IQueryable<ItemRelationAvailableForPickView> GetAlternativeItemsForPick(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            var itemRelations = GetRelatedAlternativeItemsForPick(itemId);
            // Passing the main item lets hidden alternatives be blocked while earlier items in the
            // chain have stock; pick ordering is off so the chain order stays.
            return GetQuantityViews(itemRelations, caStructures, authentication, itemId, false);
        }

        public IQueryable<ItemRelationAvailableForPickView> GetMasterAlternativeItemsForPick(string itemId, string[] caStructures, AuthenticationInfo authentication)
        {
            var itemRelations = GetRelatedMasterAlternativeItemsForPick(itemId);
            // No main item is passed, so master alternatives are never quantity-blocked and keep
            // repository order.
            return GetQuantityViews(itemRelations, caStructures, authentication, null, false);
        }

        /// <summary>
        /// Parts of the assembly itemId, with required quantity and position.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedAssemblyItemsForPick(string itemId)
        {
            // The tuple is built after AsEnumerable because an expression tree cannot contain a
            // tuple literal.
            return _assemblyItemRelationRepository.Get()
                .Where(x => x.AssemblyId == itemId)
                .AsEnumerable()
                .Select(x =>
                {
                    // relationItem stays null because the part belongs directly to the requested
                    // assembly. quantity is the number of this part the assembly needs.
                    return (
                        relatedItem: x.AssemblyItem,
                        relationItem: (Item)null,
                        quantity: (int?)x.Quantity,
                        positions: x.Position);
                }).ToArray();
        }

        /// <summary>
        /// Assemblies that contain itemId as a part.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedAssembliesForPick(string itemId)
        {
            // Mirrors GetRelatedAssemblyItemsForPick with the filter on the part id, and returns
            // the assembly side of each row.
            return _assemblyItemRelationRepository.Get()
                .Where(x => x.AssemblyItemId == itemId)
                .AsEnumerable()
                .Select(x =>
                {
                    return (
                        relatedItem: x.Assembly,
                        relationItem: (Item)null,
                        quantity: (int?)x.Quantity,
                        positions: x.Position);
                }).ToArray();
        }

        /// <summary>
        /// Spare parts of the item and of its direct assembly parts. relationItem records the part
        /// that a spare belongs to, or null when the spare belongs to the item itself.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedSparePartsForPick(string itemId)
        {
            // Materialized into an array so that it can be used in the Contains filter of the next
            // query.
            var assemblyItemIds = _assemblyItemRelationRepository.Get()
                .Where(x => x.AssemblyId == itemId)
                .Select(x => x.AssemblyItemId)
                .ToArray();
            // Spare parts are collected for the item and each of its direct assembly parts.
            string[] ids = { itemId } ;

            // With no assembly parts, ids keeps only the item, and the query below returns only
            // its own spare parts.
            if (assemblyItemIds != null && assemblyItemIds.Any())
            {
                ids = ids.Concat(assemblyItemIds).ToArray();
            }

            // A spare part listed both for the item and for one of its parts yields one tuple per
            // relation row, each with its own relationItem.
            return _sparePartRelationRepository.Get()
                .Where(x => ids.Contains(x.ItemId))
                .AsEnumerable()
                .Select(x =>
                {
                    // For example, item A with part P: a spare S of P gives relatedItem S and
                    // relationItem P, and a spare T of A gives relationItem null. Only non-null
                    // relation items become RelationItem in the views.
                    return (
                        relatedItem: x.SparePart,
                        relationItem: x.Item.Id == itemId ? null : x.Item,
                        quantity: (int?)x.Quantity,
                        positions: x.Positions);
                }).ToArray();
        }

        /// <summary>
        /// Items that list itemId as a spare part.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedMasterSparePartsForPick(string itemId)
        {
            // The reverse of the spare-part relation. The owners of itemId as a spare part are
            // returned with the quantity and positions recorded on each relation row.
            return _sparePartRelationRepository.Get()
                .Where(x => x.SparePartId == itemId)
                .AsEnumerable()
                .Select(x =>
                {
                    return (
                        relatedItem: x.Item,
                        relationItem: (Item)null,
                        quantity: (int?)x.Quantity,
                        positions: x.Positions);
                }).ToArray();
        }

        /// <summary>
        /// Items related through catalog matching: the item's catalog entry lists other catalog
        /// ids, and every item in those catalogs is returned.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedMatchingItemsForPick(string itemId)
        {
            var item = _itemRepository.Get(itemId);
            var catalogId = item?.CatalogId;
            // SingleOrDefault throws if more than one matching-item entry has this catalog id.
            var dailyUseMatchingItemRelation =
                _matchingItemRepository.Get().SingleOrDefault(x => x.Id == catalogId);
            // No catalog entry, a missing item (catalogId null), or HasMatchingItems false or null
            // all give an empty result.
            if (dailyUseMatchingItemRelation?.HasMatchingItems != true)
            {
                return Array.Empty<(Item relatedItem, Item relationItem, int? quantity, string positions)>();
            }

            // Yields the catalog ids compared below against each item's CatalogId.
            var matchingCatalogItemIds =
                _matchingItemRepository.GetOrParseMachingItems(catalogId, dailyUseMatchingItemRelation.Data);

            // The catalog match has no quantity or position, so each tuple carries only the item.
            return _itemRepository.Get().Where(p => matchingCatalogItemIds.Contains(p.CatalogId)).AsEnumerable().Select(x =>
            {
                return (
                    relatedItem: x,
                    relationItem: (Item)null,
                    quantity: default(int?),
                    positions: (string)null);
            }).ToArray();
        }

        /// <summary>
        /// Follows AlternativeItem links from the requested item, one item per link, without
        /// loading the whole item table.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedAlternativeItemsForPick(string itemId)
        {
            var item = _itemRepository.Get(itemId);
            // A missing item or an item without an alternative gives an empty result before the
            // loop runs.
            if (item?.AlternativeItemId == null)
            {
                return Array.Empty<(Item relatedItem, Item relationItem, int? quantity, string positions)>();
            }

            // Insertion order is chain order. GetAlternativeItemsForPick keeps this order by
            // turning pick ordering off.
            var alternativesList = new List<(Item relatedItem, Item relationItem, int? quantity, string positions)>();
            // Follows the AlternativeItem chain from the item. It stops on an item already listed
            // or on the start item, so A→B→C→A yields B, C. List order is chain order.
            while (item?.AlternativeItem?.Id != null)
            {
                // Item1 is the relatedItem slot of the tuple, so the first check compares the next
                // alternative with the items already added.
                if (alternativesList.Any(x => x.Item1.Id == item.AlternativeItem.Id) || item.AlternativeItem.Id == itemId)
                {
                    break;
                }

                alternativesList.Add((
                    relatedItem: item.AlternativeItem,
                    relationItem: (Item)null,
                    quantity: default(int?),
                    positions: (string)null));
                // Advances one link. The loop ends when the current item has no alternative id.
                item = item.AlternativeItem;
            }

            return alternativesList;
        }

        /// <summary>
        /// Items whose alternative is itemId.
        /// </summary>
        private IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> GetRelatedMasterAlternativeItemsForPick(string itemId)
        {
            // Only one level back: items whose own alternative is itemId, not items further up a
            // chain.
            return _itemRepository.Get().Where(x => x.AlternativeItemId == itemId).AsEnumerable().Select(x =>
            {
                return (
                    relatedItem: x,
                    relationItem: (Item)null,
                    quantity: default(int?),
                    positions: (string)null);
            }).ToArray();
        }

        /// <summary>
        /// Applies the same cost-allocation and access filters as GetQuantityViews but builds no
        /// views. It returns how many (item, positions) pairs pass.
        /// </summary>
        private int GetAccessibleItemRelationCount(IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> itemRelations, string[] caStructure, AuthenticationInfo authentication)
        {
            // An empty relation set returns 0 before settings or access control are touched.
            if (itemRelations.Count == 0)
            {
                return 0;
            }

            // Settings must hold exactly one row; Single throws on none or several.
            var settings = _settingsService.Get().Single();
            var useCa = settings.UseCostAllocation;
            // A null caStructure skips the cost-allocation filter even when the setting is on. The
            // spare-part count and the system user's count use this.
            var allowedItemIds = useCa && caStructure != null
                ? new HashSet<string>(_costAllocationStructureService.GetItemIds(authentication.DeviceId, authentication.UserName, authentication.Role, caStructure))
                : null;

            // A null entry among the cost-allocation item ids lifts the restriction and every item
            // passes. The same rule is in GetQuantityViews.
            if (allowedItemIds?.Contains(null) == true)
            {
                allowedItemIds = null;
            }

            var locale = Thread.CurrentPrincipal.GetLocale();
            // Refreshed once before the per-item CheckAccess calls below.
            _accessControlProvider.ReloadIfRequired();

            // CheckAccess runs once per relation, so an item at several positions is checked once
            // for each.
            itemRelations = itemRelations
                .Where(itemRelation => allowedItemIds == null || allowedItemIds.Contains(itemRelation.relatedItem.Id))
                .Where(itemRelation => _accessControlProvider.CheckAccess(authentication.Principal, nameof(Item), "GetShopFloorInterface", itemRelation.relatedItem.Id)).ToArray();

            // Counts distinct (item, positions) pairs, so one part at two positions counts twice.
            // This matches the grouping that builds the views.
            return itemRelations
                .GroupBy(i => new
                {
                    i.relatedItem.Id,
                    PickPosition = i.positions
                })
                .Count();
        }

        /// <summary>
        /// Filters the relations, joins location assignments, computes pickable quantities and
        /// builds one view per (item, positions) pair. Views with the most recent picks by this
        /// user on this device come first. mainAlternativeItemId turns on hidden-alternative
        /// blocking through IsQuantityAllowed. applyPickOrdering set to false keeps input order.
        /// </summary>
        private IQueryable<ItemRelationAvailableForPickView> GetQuantityViews(
            IReadOnlyCollection<(Item relatedItem, Item relationItem, int? quantity, string positions)> itemRelations,
            string[] caStructure,
            AuthenticationInfo authentication,
            string mainAlternativeItemId = null,
            bool applyPickOrdering = true)
        {
            // An empty relation set returns an empty query without reading settings or calling any
            // repository.
            if (itemRelations.Count == 0)
            {
                return Array.Empty<ItemRelationAvailableForPickView>().AsQueryable();
            }

            // The same single-row settings read as in the count method, repeated below for the
            // pick time period.
            var settings = _settingsService.Get().Single();
            var useCa = settings.UseCostAllocation;
            var allowedItemIds = useCa && caStructure != null
                ? new HashSet<string>(_costAllocationStructureService.GetItemIds(authentication.DeviceId, authentication.UserName, authentication.Role, caStructure))
                : null;

            // A null entry among the allowed ids means no cost-allocation restriction. This must
            // agree with GetAccessibleItemRelationCount, or counts and lists differ.
            if (allowedItemIds?.Contains(null) == true)
            {
                allowedItemIds = null;
            }

            // Used below for both the related items' descriptions and the relation item's
            // description.
            var locale = Thread.CurrentPrincipal.GetLocale();
            _accessControlProvider.ReloadIfRequired();

            itemRelations = itemRelations
                .Where(itemRelation => allowedItemIds == null || allowedItemIds.Contains(itemRelation.relatedItem.Id))
                .Where(itemRelation => _accessControlProvider.CheckAccess(authentication.Principal, nameof(Item), "GetShopFloorInterface", itemRelation.relatedItem.Id)).ToArray();

            // Distinct related ids drive the assignment, limit and translation lookups, so an item
            // at several positions is looked up once.
            var itemIds = itemRelations.Select(x => x.relatedItem.Id).Distinct().ToArray();

            // Remains null unless a main alternative item is given. IsQuantityAllowed reads it
            // only in that case.
            AlternativeItem[] alternativeItems = null;
            // For alternatives, the main item joins the limit and assignment lookups so its own
            // pickable quantity can be computed.
            var quantityLimitIds = itemIds;
            if (!string.IsNullOrEmpty(mainAlternativeItemId))
            {
                quantityLimitIds = itemIds.Concat(new[] {mainAlternativeItemId}).ToArray();
                // Holds the main item and the related ids with their alternative links and status.
                // IsQuantityAllowed walks the chain backwards through these links and checks for
                // Hidden status.
                alternativeItems = _itemRepository.Get()
                    .Where(x => quantityLimitIds.Contains(x.Id))
                    .Select(x => new AlternativeItem
                    {
                        Id = x.Id,
                        AlternativeId = x.AlternativeItemId,
                        Status = x.Status
                    }).ToArray();
            }
            // Loaded once and shared by every view's and relation item's custom field conversion.
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            // Assignments are for the caller's device and cover quantityLimitIds, so the main
            // alternative item's stock is included when it is set.
            var locationAssignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(authentication.DeviceId, quantityLimitIds, false, true, false).ToArray();

            // Left join of relations with their assignments: an item with no assignment keeps one
            // row with a null assignment. Rows with rule NotFound are dropped, so an item whose
            // only assignments are NotFound has no view at all. vendorId is kept for the
            // vendor-settings lookup.
            var assignmentsForItemIds = itemRelations.GroupJoin(locationAssignments,
                    a => a.relatedItem.Id,
                    i => i.ItemId,
                    (relationItem, assignments) =>
                        new {relationItem, assignments})
                .SelectMany(a => a.assignments.DefaultIfEmpty(),
                    (a, itemLocationAssignment) => new {a, itemLocationAssignment}).Where(a => a.itemLocationAssignment == null || a.itemLocationAssignment.Rule != LocationAssignmentRule.NotFound)
                .Select(a => new {item = a.a.relationItem.relatedItem, itemLocationAssignment = a.itemLocationAssignment, itemRelation = a.a.relationItem, vendorId = a.a.relationItem.relatedItem.VendorItem?.VendorId}).ToArray();

            // Asked for the main item as well, because its limit caps the main item's quantity
            // below.
            var quantityLimits =
                _quantityRestrictionService.GetItemsQuantityLimit(quantityLimitIds, authentication.UserName, authentication.Role, authentication.DeviceId);

            // The key is the item id and its positions (Item4), the same key as the view grouping,
            // so each view's pair has one computed quantity.
            var assignmentsCalculatedToPick = assignmentsForItemIds.GroupBy(i => new { i.item.Id, i.itemRelation.Item4 }).Select(g =>
            {
                // Clamps the summed location quantity between 0 and the item's limit. For example,
                // 4 + 6 = 10 with limit 7 gives 7, and a negative limit gives 0. quantityLimits
                // must hold every id in quantityLimitIds.
                var quantity = Math.Max(0, Math.Min(g.Sum(x => x.itemLocationAssignment?.Quantity ?? 0), quantityLimits[g.Key.Id]));
                return new {g, quantity };
            }).Select(x => new {x.g.Key.Id, x.quantity}).ToLookup(x => x.Id, y => y.quantity);

            // An item listed at several positions has one group per position; the first group's
            // quantity is used for the item.
            var calculatedQuantities = assignmentsCalculatedToPick.ToDictionary(x => x.Key, y => y.First());
            // For example, the main item has assignments of 3 and 2 and a limit of 4, which gives
            // 4. Only whether this value is above 0 matters to IsQuantityAllowed, so a negative
            // result acts like 0.
            if (!string.IsNullOrEmpty(mainAlternativeItemId))
            {
                // Add throws on a duplicate key. The main item is never among the related ids
                // because the alternative chain stops when it returns to itemId.
                calculatedQuantities.Add(mainAlternativeItemId, Math.Min(locationAssignments.Where(x => x.ItemId == mainAlternativeItemId).Sum(x => x.Quantity), quantityLimits[mainAlternativeItemId]));
            }

            // Keyed by item and culture. A missing key gives an empty sequence, so FirstOrDefault
            // returns null and the description falls back to "Default", then to null.
            var translations = _itemTranslationRepository.Get()
                .Where(t => itemIds.Contains(t.ItemId))
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Select(t => new
                {
                    t.ItemId,
                    t.TranslationEntry.CultureCode,
                    t.TranslationEntry.Translation
                })
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

            // Only picks newer than TimePeriodForMostRecentPicks days count; with 30, picks since
            // now minus 30 days.
            var threshold = DateTime.Now.Subtract(TimeSpan.FromDays(_settingsService.Get().Single().TimePeriodForMostRecentPicks));

            // Counts this user's recent picks per item on this device. With ordering off, a single
            // entry with an empty id and count 0 keeps the join shape, and every view then gets
            // count 0. The stable OrderByDescending then keeps the input order.
            var picksByItem = applyPickOrdering ? _pickRepository.Get().Where(pick =>
                pick.DeviceId == authentication.DeviceId
                && pick.UserName == authentication.UserName
                && pick.CreatedOn > threshold)
                .GroupBy(pick => pick.ItemId)
                .Select(group => new
                {
                    itemId = group.Key,
                    count = group.Count()
                })
                .ToArray() : new[] { new { itemId = string.Empty, count = 0 } };
            
            // Distinct vendor ids of the surviving rows, so only the vendor settings needed are
            // queried.
            var vendorIds = assignmentsForItemIds.Where(x => x.vendorId != null).Select(x => x.vendorId).Distinct().ToArray();

            // ToDictionary throws on a duplicate vendor id. The currency ratios feed both price
            // calculations in the views.
            var vendorSettings = _vendorSettings.Get().Where(x => vendorIds.Contains(x.Id)).Select(x => new
            {
                x.Id,
                x.CurrencyRationFrom,
                x.CurrencyRationTo
            }).ToDictionary(x => x.Id);

            // Loads every item bar code entry, without an id filter. These are used only when the
            // item's vendor item has no bar code of its own.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == CodeType.BarCode && x.EntityType == nameof(Item)).ToLookup(x => x.EntityId, x => x.Code);

            // Each row carries the vendor settings of its item, or null when the item has no
            // vendor or no settings row. Each group becomes one view. The first row supplies the
            // item fields, while SerialNumbers and TotalQuantity add up over all rows of the
            // group.
            var groupByItem = assignmentsForItemIds.GroupBy(
                    i => new { i.item.Id, i.itemRelation.Item4 },
                    a => new
                    {
                        a.item,
                        a.itemLocationAssignment,
                        a.itemRelation,
                        currentvendorSettings = !string.IsNullOrEmpty(a.item.VendorItem?.VendorId) && 
                                                vendorSettings.ContainsKey(a.item.VendorItem.VendorId) ? 
                                                vendorSettings[a.item.VendorItem.VendorId] : null
                    })
                .Select(g =>
                {
                    // Taken from the group's first row. The relation item is the owning part for
                    // spare parts and null for every other relation kind.
                    var relationItem = g.First().itemRelation.Item2;
                    // The relation item's description uses the current locale first, then
                    // "Default".
                    var relationItemTranslation =
                        relationItem?.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)?.TranslationEntry.Translation ??
                        relationItem?.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation;

                    // Quantity is the clamped pickable amount, or 0 when a hidden alternative is
                    // blocked. TotalQuantity is the raw sum of the group's assignment quantities.
                    // PackageQuantity defaults to 1, and prices default to 0 when they cannot be
                    // computed.
                    var view = new ItemRelationAvailableForPickView
                    {
                        Id = g.First().item.Id,
                        ItemExternalId = g.First().item.ExternalId,
                        ItemName = g.First().item.Name,
                        Description = translations[new { ItemId = g.First().item.Id, CultureCode = locale }].FirstOrDefault() ??
                                            translations[new { ItemId = g.First().item.Id, CultureCode = "Default" }].FirstOrDefault(),
                        ItemType = g.First().item.Type,
                        AlternativeItemId = g.First().item.AlternativeItemId,
                        OwnCategory = g.First().item.Category?.Name,
                        PackageQuantity = g.First().item.PackageQuantity ?? 1,
                        CustomFieldValues = g.First().item.CustomFieldValues.ToSFIViews(
                            legacyCustomFields,
                            g.First().item.CustomField1,
                            g.First().item.CustomField2,
                            g.First().item.CustomField3),
                        OrderCode = g.First().item.VendorItem?.OrderCode,
                        BarCode = g.First().item.VendorItem?.BarCode ?? itemBarCodes[g.First().item.Id].FirstOrDefault(),
                        ServiceCode = g.First().item.HasServiceCalibration ? g.First().item.ServiceCalibration.Code : null,
                        PricePerPiece = g.First().item.GetPricePerDispenseUnit(g.First().currentvendorSettings?.CurrencyRationFrom, g.First().currentvendorSettings?.CurrencyRationTo) ?? 0,
                        GrossPricePerPiece = g.First().item.GetGrossPricePerDispenseUnit(g.First().currentvendorSettings?.CurrencyRationFrom, g.First().currentvendorSettings?.CurrencyRationTo) ?? 0,
                        Vendor = g.First().item.VendorItem?.VendorName,
                        Manufacturer = g.First().item.ManufacturerItem?.ManufacturerName,
                        IsSerialized = g.First().item.IsSerialized,
                        IsAssembly = g.First().item.IsAssembly,
                        SerialNumbers = g.SelectMany(x => x.itemLocationAssignment?.SerialNumbers ?? new string[0]).ToArray(),
                        Quantity = IsQuantityAllowed(g.First().item.Id, mainAlternativeItemId, calculatedQuantities, alternativeItems)
                            ? calculatedQuantities[g.First().item.Id]
                            : 0,
                        TotalQuantity = g.Sum(x => x.itemLocationAssignment?.Quantity ?? 0),
                        UnitOfMeasure = g.First().item.Units.DispenseUnit,
                        RequiredQuantity = g.First().itemRelation.Item3,
                        Positions = g.First().itemRelation.Item4,
                        RelationItem = g.First().itemRelation.Item2 != null
                            ? new ItemIdentificationView()
                            {
                                ItemExternalId = g.First().itemRelation.Item2.ExternalId,
                                ItemName = g.First().itemRelation.Item2.Name,
                                ItemType = g.First().itemRelation.Item2.Type,
                                Description = relationItemTranslation,
                                PackageQuantity = g.First().itemRelation.Item2.PackageQuantity,
                                OwnCategory = g.First().itemRelation.Item2.Category?.Name,
                                BarCode = g.First().itemRelation.Item2.VendorItem?.BarCode,
                                OrderCode = g.First().itemRelation.Item2.VendorItem?.OrderCode,
                                Vendor = g.First().itemRelation.Item2.VendorItem?.VendorName,
                                Manufacturer = g.First().itemRelation.Item2.ManufacturerItem?.ManufacturerName,
                                ServiceCode = g.First().itemRelation.Item2.HasServiceCalibration ? g.First().itemRelation.Item2.ServiceCalibration.Code : null,
                                CustomFieldValues = g.First().itemRelation.Item2.CustomFieldValues.ToSFIViews(
                                    legacyCustomFields,
                                    g.First().itemRelation.Item2.CustomField1,
                                    g.First().itemRelation.Item2.CustomField2,
                                    g.First().itemRelation.Item2.CustomField3)
                            }
                            : null
                    };

                    // Returned from a deferred projection, so each view is built again every time
                    // the final sequence is enumerated.
                    return view;
                });
            // Left join with the recent pick counts: most-picked items come first, items never
            // picked get 0. Views are built when the result is enumerated; the lookups they read
            // are already loaded.
            return groupByItem.GroupJoin(picksByItem, itemView => itemView.Id, pickCount => pickCount.itemId, (a, assignmentPickCount) => new { a, assignmentPickCount })
                .SelectMany(a => a.assignmentPickCount.DefaultIfEmpty(),
                    (a, assignmentCount) => new { a, assignmentCount })
                .Select(a => new {
                    itemView = a.a.a,
                    pickCount = a.assignmentCount?.count ?? 0
                })
                .OrderByDescending(a => a.pickCount).Select(a => a.itemView).AsQueryable();
        }

        /// <summary>
        /// quantityLimits receives the calculated pickable quantities. A hidden alternative gets
        /// quantity 0 while the main item or any alternative before it in the chain still has
        /// stock. For example, Main→B→C with C hidden: C is 0 if Main or B has more than 0.
        /// </summary>
        private bool IsQuantityAllowed(string itemId, string mainAlternativeItemId, IDictionary<string, int> quantityLimits, AlternativeItem[] alternativeItems)
        {
            // Outside an alternative chain, no quantity is ever blocked.
            if (string.IsNullOrEmpty(mainAlternativeItemId))
            {
                return true;
            }

            // alternativeItems is only filled when mainAlternativeItemId is set, which the check
            // above guarantees.
            var item = alternativeItems.FirstOrDefault(x => x.Id == itemId);
            // Only a hidden item, known in the chain, can be blocked. The CanPickPhaseInItems
            // privilege lifts the block.
            if (item == null || item.Status != ItemStatus.Hidden || _shopFloorPrivilegesRepository.HasPrivilege(x => x.CanPickPhaseInItems))
            {
                return true;
            }

            // The main item is checked first. Any stock there blocks every hidden alternative in
            // its chain.
            if (quantityLimits.ContainsKey(mainAlternativeItemId) && quantityLimits[mainAlternativeItemId] > 0)
            {
                return false;
            }

            // The item whose alternative is this one is the previous link in the chain. visitedIds
            // guards the backward walk against cycles.
            var parentAlternative = alternativeItems.FirstOrDefault(x => x.AlternativeId == itemId);
            var visitedIds = new HashSet<string> { itemId };
            
            // Add returns false for an id already visited, which ends the walk on a loop in the
            // links.
            while (parentAlternative != null && visitedIds.Add(parentAlternative.Id))
            {
                if (quantityLimits.ContainsKey(parentAlternative.Id) && quantityLimits[parentAlternative.Id] > 0)
                {
                    return false;
                }

                // Steps one link back toward the main item. The main item is excluded here because
                // it was already checked above.
                parentAlternative = alternativeItems.FirstOrDefault(x => x.AlternativeId == parentAlternative.Id && x.Id != mainAlternativeItemId && x.AlternativeId != mainAlternativeItemId);
            }

            // No earlier link has stock, so the hidden alternative may be picked.
            return true;
        }

        /// <summary>
        /// Id, alternative id and status of the main item and the items in its alternative chain.
        /// </summary>
        private class AlternativeItem
        {
            public string Id { get; set; }
            public string AlternativeId { get; set; }
            /// <summary>
            /// Compared with ItemStatus.Hidden to decide whether an alternative can be blocked at
            /// all.
            /// </summary>
            public ItemStatus Status { get; set; }
        }

        /// <summary>
        /// Matches views by Id alone, ordinal. Used by Except, which also yields each Id at most
        /// once, so views of one item at several positions collapse to one.
        /// </summary>
        private class ItemRelationAvailableForPickViewEqualityComparer: IEqualityComparer<ItemRelationAvailableForPickView>
        {
            /// <summary>
            /// Two views with null Ids compare as equal. Otherwise Ids must match exactly, case
            /// included.
            /// </summary>
            public bool Equals(ItemRelationAvailableForPickView x, ItemRelationAvailableForPickView y) =>
                StringComparer.Ordinal.Equals(x?.Id, y?.Id);

            public int GetHashCode(ItemRelationAvailableForPickView obj) => StringComparer.Ordinal.GetHashCode(obj?.Id);

            /// <summary>
            /// One shared instance. The comparer holds no state.
            /// </summary>
            public static readonly IEqualityComparer<ItemRelationAvailableForPickView> Default =
                new ItemRelationAvailableForPickViewEqualityComparer();
        }

    }
}

/*
 * Builds the lists of items a user can take from a storage device, for picking, for service, for
 * transfer and for picking items that have no location on the device. Each public entry point
 * first gathers (item id, location assignment) pairs from the location-assignment service and
 * narrows them to its purpose. All of them then go through GetItemsForPick, which filters the
 * pairs by item, location, cost-allocation structure, access and status. For the items that remain
 * it loads quantity limits, alternative chains, translations, categories, service codes, bar
 * codes, vendor currency settings and recent pick counts, and hands them to Create once per item.
 * The result is an in-memory array wrapped with AsQueryable, so operators a caller adds run in
 * memory, not in the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Reporting.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Item = Eldatix.TorvaNia.Stock.Item;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        private readonly IItemRepository _repository;
        private readonly IPickRepository _pickRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemCategoryService _itemCategoryService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseCostAllocationStructureService _costAllocationStructureService;
        private readonly IDailyUseQuantityRestrictionService _quantityRestrictionService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IPlacementEventService _placementEventService;
        private readonly IItemLocationIteratorService _locationIteratorService;
        private readonly IDailyUseMatchingItemRepository _dailyUseMatchingItemsRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        /// <summary>
        /// Settings are read as a single row; GetItemsForPick uses its cost-allocation switch and
        /// its recent-picks period.
        /// </summary>
        private readonly ISettingsViewRepository _settings;
        private readonly IVendorSettingsRepository _vendorSettings;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        /// <summary>
        /// Consulted only by the public GetAvailableForPick, to decide whether items with status
        /// New may be picked.
        /// </summary>
        private readonly IShopFloorPrivilegesRepository _shopFloorPrivilegesRepository;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        private readonly IAccessControlProvider _accessControlProvider;
        private readonly ObjectCopier _objectCopier;

        /// <summary>
        /// Acceptable statuses used when listing items that have no location assignment on the
        /// device.
        /// </summary>
        private readonly ItemStatus[] DefaultStatuses = { ItemStatus.Active, ItemStatus.Active, ItemStatus.PhaseOut };

        /// <summary>
        /// Takes each service and repository the slices of this class use.
        /// </summary>
        public DailyUseItemService(
            IItemRepository repository,
            IPickRepository pickRepository,
            IDeviceRepository deviceRepository,
            IItemCategoryService itemCategoryService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseCostAllocationStructureService costAllocationStructureService,
            IDailyUseQuantityRestrictionService quantityRestrictionService,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            IPlacementEventService placementEventService,
            IItemLocationIteratorService locationIteratorService,
            IDailyUseMatchingItemRepository dailyUseMatchingItemsRepository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCategoryRepository itemCategoryRepository,
            IServiceCalibrationRepository serviceCalibrationRepository,
            ISettingsViewRepository settings,
            IVendorSettingsRepository vendorSettings,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IShopFloorPrivilegesRepository shopFloorPrivilegesRepository,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IAccessControlProvider accessControlProvider,
            ObjectCopier objectCopier)
        {
            _repository = repository;
            _pickRepository = pickRepository;
            _deviceRepository = deviceRepository;
            _itemCategoryService = itemCategoryService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _costAllocationStructureService = costAllocationStructureService;
            _quantityRestrictionService = quantityRestrictionService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _placementEventService = placementEventService;
            _locationIteratorService = locationIteratorService;
            _dailyUseMatchingItemsRepository = dailyUseMatchingItemsRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemCategoryRepository = itemCategoryRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _settings = settings;
            _vendorSettings = vendorSettings;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _shopFloorPrivilegesRepository = shopFloorPrivilegesRepository;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _accessControlProvider = accessControlProvider;
            _objectCopier = objectCopier;
        }

        /// <summary>
        /// Public pick listing, always with quantity restrictions applied. The caller's status list
        /// is widened, never narrowed: with the phase-in privilege, New is appended when it is
        /// missing, so {Active, PhaseOut} becomes {Active, PhaseOut, New}.
        /// </summary>
        public IQueryable<AvailableForPickView> GetAvailableForPick(string deviceId, string username, string role, string[] caStructure, string locationId, string itemId, string relationItemId, AuthenticationInfo authentication, ItemStatus[] acceptableStatuses = null)
        {
            // A null list is left null on purpose, because null already accepts every status
            // downstream and adding New would turn it into a filter.
            if (acceptableStatuses != null && !acceptableStatuses.Contains(ItemStatus.New))
            {
                if (_shopFloorPrivilegesRepository.HasPrivilege(x => x.CanPickPhaseInItems))
                {
                    acceptableStatuses = acceptableStatuses.Concat(new[] {ItemStatus.New}).ToArray();
                }
            }
            
            return GetAvailableForPick(deviceId, username, role, caStructure, locationId, itemId, relationItemId, true, authentication, acceptableStatuses);
        }

        /// <summary>
        /// Lists the items that have no location assignment on the device, other than
        /// AllowByItemName ones, each paired with a null assignment, so their views carry no
        /// quantity or serial numbers.
        /// </summary>
        public IQueryable<AvailableForPickView> GetNotAssignedItemsForPick(string deviceId, string username, string role, string[] caStructure)
        {
            // A HashSet makes each membership check in the scan below constant-time.
            var itemsAssignedToLocation = new HashSet<string>(
                _dailyUseItemLocationAssignmentService
                    .GetEntitiesViews(deviceId)
                    .Where(assignment => assignment.Rule != LocationAssignmentRule.AllowByItemName)
                    .Select(assignment => assignment.ItemId));

            // Every item id is pulled into memory first, and then the in-memory set removes the
            // assigned ones; the set is not sent to the database.
            var unassignedItems = _repository
                .Get()
                .Select(x => x.Id)
                .AsEnumerable()
                .Where(itemId => !itemsAssignedToLocation.Contains(itemId))
                .ToArray();

            // A location filter would drop all of these pairs, because their assignment is null,
            // so none is passed.
            return GetItemsForPick(deviceId, username, role, caStructure, locationId: null, itemId: null, relationItemId: null, acceptableStatuses: DefaultStatuses, authentication: null, applyRestrictions: true,
                assignments: unassignedItems.Select(item => (item, (ItemLocationAssignmentView)null)).ToArray());
        }

        /// <summary>
        /// Pairs each assignment on the device with its item id, restricted to one item when itemId
        /// is given. AllowByItemName assignments are left out, as in every other pick listing here.
        /// </summary>
        private IQueryable<AvailableForPickView> GetAvailableForPick(string deviceId, string username, string role, string[] caStructure,
            string locationId, string itemId, string relationItemId, bool applyRestrictions, AuthenticationInfo authentication, ItemStatus[] acceptableStatuses)
        {
            var assignments = _dailyUseItemLocationAssignmentService
                .GetEntitiesViews(deviceId, itemId != null ? new[] { itemId } : null, false, true)
                .Where(assignment => assignment.Rule != LocationAssignmentRule.AllowByItemName)
                .AsEnumerable()
                .Select(assignment => (assignment.ItemId, assignment))
                .ToArray();

            return GetItemsForPick(deviceId, username, role, caStructure, locationId, itemId, relationItemId, assignments, acceptableStatuses, authentication, applyRestrictions);
        }

        public IQueryable<AvailableForPickView> GetAvailableForService(string deviceId, string username, string role, string[] caStructure, string categoryId, string locationId)
        {
            // As the service lists of the item-action locations: unrestricted assignments, and
            // serialized items locked for service, on devices that are not mobile.
            return GetAvailableForWithdraw(deviceId, username, role, caStructure, categoryId, locationId, null, true,
                assignment => assignment.Location.StorageDevice.DeviceType != DeviceType.Mobile &&
                              (assignment.Rule == LocationAssignmentRule.Unrestricted || (assignment.Item.IsSerialized && assignment.QuantityLocked > 0)));
        }

        public IQueryable<AvailableForPickView> GetAvailableForTransfer(string deviceId, string username, string role, string[] caStructure, string categoryId, string locationId, string itemId)
        {
            // As the transfer lists of the item-action locations: assignments with a location, on
            // devices that are not cars.
            return GetAvailableForWithdraw(deviceId, username, role, caStructure, categoryId, locationId, itemId, false,
                assignment => assignment.Location.StorageDevice.DeviceType != DeviceType.Car &&
                              assignment.Rule != LocationAssignmentRule.NoLocationAssigment);
        }

        /// <summary>
        /// Withdrawals take stocked assignments of the category (with its subcategories) and are
        /// not held to the users' quantity restrictions.
        /// </summary>
        private IQueryable<AvailableForPickView> GetAvailableForWithdraw(string deviceId, string username, string role, string[] caStructure,
            string categoryId, string locationId, string itemId, bool includeLocked, Func<ItemLocationAssignmentView, bool> isWithdrawable)
        {
            // With no category the set stays null, and the category filter below lets every
            // assignment through.
            var categoryItemIds = categoryId != null ? new HashSet<string>(GetItemsFromCategory(categoryId).Select(item => item.Id)) : null;

            // The filters run in memory after AsEnumerable, so isWithdrawable can be an ordinary
            // delegate. Only assignments with stock (Quantity > 0) qualify.
            var assignments = _dailyUseItemLocationAssignmentService
                .GetEntitiesViews(deviceId, itemId != null ? new[] { itemId } : null, includeLocked, true)
                .AsEnumerable()
                .Where(assignment => assignment.Quantity > 0)
                .Where(isWithdrawable)
                .Where(assignment => categoryItemIds == null || categoryItemIds.Contains(assignment.ItemId))
                .Select(assignment => (assignment.ItemId, assignment))
                .ToArray();

            // No status list, no authentication and no restrictions, so every status is accepted
            // and each item's quantity limit falls back to int.MaxValue.
            return GetItemsForPick(deviceId, username, role, caStructure, locationId, itemId, null, assignments, null, null, false);
        }

        /// <summary>
        /// One view per item of the given pairs; a null assignment stands for an item without a
        /// location on the device. Items outside the cost-allocation structure, the acceptable
        /// statuses (null accepts every status) or the user's access are left out. With
        /// restrictions applied, Quantity is capped by the user's quantity limit.
        /// </summary>
        private IQueryable<AvailableForPickView> GetItemsForPick(string deviceId, string username, string role, string[] caStructure,
            string locationId, string itemId, string relationItemId, (string ItemId, ItemLocationAssignmentView Assignment)[] assignments,
            ItemStatus[] acceptableStatuses, AuthenticationInfo authentication, bool applyRestrictions)
        {
            // Single throws unless the settings source yields exactly one row.
            var settings = _settings.Get().Single();
            // The locale chooses which translations are loaded, next to the "Default" ones.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // When locationId is given, a pair with a null assignment has a null LocationId and is
            // dropped.
            assignments = assignments
                .Where(x => itemId == null || x.ItemId == itemId)
                .Where(x => locationId == null || x.Assignment?.LocationId == locationId)
                .ToArray();

            // A null entry among the cost-allocation item ids lifts the restriction, as for item
            // relations.
            var allowedItemIds = settings.UseCostAllocation && caStructure != null
                ? new HashSet<string>(_costAllocationStructureService.GetItemIds(deviceId, username, role, caStructure))
                : null;
            if (allowedItemIds?.Contains(null) == true)
            {
                allowedItemIds = null;
            }

            // The access-control data is reloaded only when an authentication is supplied, before
            // the per-item access checks below run.
            if (authentication != null)
            {
                _accessControlProvider.ReloadIfRequired();
            }

            // Distinct is needed because one item can appear once per location. An item survives
            // only when it is inside the cost-allocation set (or that set is null) and passes
            // IsItemAuthenticated.
            var itemIds = assignments
                .Select(x => x.ItemId)
                .Distinct()
                .Where(id => allowedItemIds == null || allowedItemIds.Contains(id))
                .Where(id => IsItemAuthenticated(id, authentication))
                .ToArray();

            // Stays a database query; the id array and the optional status list become conditions
            // on it.
            var items = _repository.Get().Where(x => itemIds.Contains(x.Id));
            if (acceptableStatuses != null)
            {
                items = items.Where(x => acceptableStatuses.Contains(x.Status));
            }

            // One round trip loads the fields a view needs, plus status and vendor id for the
            // alternative and currency lookups, keyed by item id.
            var itemInfos = items
                .Select(x => new
                {
                    x.Status,
                    x.VendorItem.VendorId,
                    Info = new AvailableItemInfo
                    {
                        Id = x.Id,
                        ExternalId = x.ExternalId,
                        AlternativeItemId = x.AlternativeItemId,
                        Name = x.Name,
                        Type = x.Type,
                        IsSerialized = x.IsSerialized,
                        IsAssembly = x.IsAssembly,
                        PackageQuantity = x.PackageQuantity,
                        CustomFieldValues = x.CustomFieldValues,
                        CustomField1 = x.CustomField1,
                        CustomField2 = x.CustomField2,
                        CustomField3 = x.CustomField3,
                        OrderCode = x.VendorItem.OrderCode,
                        BarCode = x.VendorItem.BarCode,
                        CategoryId = x.CategoryId,
                        VendorName = x.VendorItem.VendorName,
                        ManufacturerName = x.ManufacturerItem.ManufacturerName,
                        PricePerPiece = x.VendorItem.PricePerPiece,
                        GrossPricePerPiece = x.VendorItem.GrossPricePerPiece,
                        Units = x.Units
                    }
                })
                .ToArray()
                .ToDictionary(x => x.Info.Id);

            // One stock entry per surviving pair, so an item stocked in two locations yields two
            // entries that are grouped again at the end.
            var entries = assignments
                .Where(x => itemInfos.ContainsKey(x.ItemId))
                .Select(x => new AvailableStockEntry
                {
                    ItemInfo = itemInfos[x.ItemId].Info,
                    Quantity = x.Assignment?.Quantity,
                    SerialNumbers = x.Assignment?.SerialNumbers
                })
                .ToArray();

            // Ids of the items that passed every filter, used to bound the lookups below.
            var availableItemIds = itemInfos.Keys.ToArray();

            // Limits are fetched only when restrictions apply; otherwise limits stays null.
            var limits = applyRestrictions
                ? _quantityRestrictionService.GetItemsQuantityLimit(availableItemIds, username, role, deviceId)
                : null;
            // Items without a limit get int.MaxValue. For example, limits {A: 5} over ids A and B
            // gives A = 5 and B = int.MaxValue.
            IDictionary<string, int> quantityLimits = availableItemIds.ToDictionary(id => id,
                id => limits != null && limits.TryGetValue(id, out var limit) ? limit : int.MaxValue);

            // Alternatives are resolved against the same entries, so quantities of items already
            // listed are reused.
            var itemAlternatives = GetItemAlternatives(deviceId, itemInfos.Values.Select(x => new AlternativeItemPair { ItemId = x.Info.Id, AlternativeItemId = x.Info.AlternativeItemId, Status = x.Status }),
                entries, authentication);

            // Keyed by (item id, culture code), so each item's translation can be looked up for
            // the user's locale or for "Default".
            var translations = _itemTranslationRepository.Get()
                .Where(t => availableItemIds.Contains(t.ItemId))
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .AsEnumerable()
                .ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);

            // Loads every category as id to (Name, ParentId), enough to walk any item's category
            // up to its root.
            var categories = _itemCategoryRepository.Get()
                .Select(c => new { c.Id, c.Name, c.ParentId })
                .AsEnumerable()
                .ToLookup(c => c.Id, c => Tuple.Create(c.Name, c.ParentId));

            // Only items flagged HasServiceCalibration contribute service codes; an item can have
            // several codes.
            var serviceCodes = _serviceCalibrationRepository.Get()
                .Where(s => s.Item.HasServiceCalibration && availableItemIds.Contains(s.Item.Id))
                .Select(s => new { ItemId = s.Item.Id, s.Code })
                .AsEnumerable()
                .ToLookup(s => s.ItemId, s => s.Code);

            // The bar-code entries of items are not limited to the available ids; the lookup
            // groups the codes by entity id.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == CodeType.BarCode && x.EntityType == nameof(Item))
                .ToLookup(x => x.EntityId, x => x.Code);

            // Items without a vendor are skipped, so the currency query only sees real ids.
            var vendorIds = itemInfos.Values.Select(x => x.VendorId).Where(id => id != null).Distinct().ToArray();
            // Currency ratios per vendor, keyed by vendor id.
            var vendorSettings = _vendorSettings.Get()
                .Where(x => vendorIds.Contains(x.Id))
                .Select(x => new { x.Id, x.CurrencyRationFrom, x.CurrencyRationTo })
                .AsEnumerable()
                .ToDictionary(x => x.Id, x => new VendorCurrencySettings { CurrencyRationFrom = x.CurrencyRationFrom, CurrencyRationTo = x.CurrencyRationTo });

            // FrequentlyPickedOrder is how often the user picked the item on this device within
            // the recent-picks period.
            var threshold = DateTimeOffset.UtcNow.AddDays(-settings.TimePeriodForMostRecentPicks);
            // Counts this user's picks on this device per item since the threshold; with a 30-day
            // period, only picks created in the last 30 days are counted. Grouping runs in the
            // database.
            var pickCounts = _pickRepository.Get()
                .Where(pick => pick.DeviceId == deviceId && pick.UserName == username && pick.CreatedOn > threshold && availableItemIds.Contains(pick.ItemId))
                .GroupBy(pick => pick.ItemId)
                .Select(group => new { ItemId = group.Key, Count = group.Count() })
                .AsEnumerable()
                .ToDictionary(x => x.ItemId, x => x.Count);

            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Entries are grouped per item, and the first entry supplies the shared item info. A
            // missing vendor or vendor setting passes null, and an item never picked recently
            // passes a count of 0. ToArray materializes the views before AsQueryable.
            return entries
                .GroupBy(x => x.ItemInfo.Id)
                .Select(g =>
                {
                    var entity = g.First();
                    var vendorId = itemInfos[g.Key].VendorId;

                    return Create(g, entity,
                        vendorId != null && vendorSettings.ContainsKey(vendorId) ? vendorSettings[vendorId] : null,
                        pickCounts.ContainsKey(g.Key) ? pickCounts[g.Key] : 0,
                        itemAlternatives, serviceCodes, itemBarCodes, quantityLimits, legacyCustomFields, categories, translations, locale);
                })
                .ToArray()
                .AsQueryable();
        }

        /// <summary>
        /// Loads the alternative chains of the given items with the chain items' quantities on the
        /// device.
        /// </summary>
        private Dictionary<string, List<(string initialItemId, string itemId, int? quantity)>> GetItemAlternatives(string deviceId,
            IEnumerable<AlternativeItemPair> items, IReadOnlyCollection<AvailableStockEntry> entries, AuthenticationInfo authentication)
        {
            // Starts from the listed items and walks their AlternativeItemId links breadth-first,
            // one database query per level.
            var itemCache = items.ToList();
            // Ids already loaded; checking against them keeps cycles from looping. For A→B, B→C
            // and C→A with only A listed, B is fetched, then C, and C's link back to A is ignored.
            var known = new HashSet<string>(itemCache.Select(x => x.ItemId));
            // Only alternatives that are not yet loaded are followed.
            var pending = itemCache.Select(x => x.AlternativeItemId).Where(id => id != null && !known.Contains(id)).Distinct().ToArray();
            var chainItemIds = new List<string>();

            // Ends when a level adds no new ids; a pending id missing from the repository yields
            // no row and ends its branch.
            while (pending.Any())
            {
                var next = _repository.Get()
                    .Where(x => pending.Contains(x.Id))
                    .Select(x => new { x.Id, x.AlternativeItemId, x.Status })
                    .AsEnumerable()
                    .Select(x => new AlternativeItemPair { ItemId = x.Id, AlternativeItemId = x.AlternativeItemId, Status = x.Status })
                    .ToArray();

                itemCache.AddRange(next);
                // Chain items are tracked apart from the listed items, because only they still
                // need quantities.
                chainItemIds.AddRange(next.Select(x => x.ItemId));
                known.UnionWith(next.Select(x => x.ItemId));
                pending = next.Select(x => x.AlternativeItemId).Where(id => id != null && !known.Contains(id)).Distinct().ToArray();
            }

            // Quantities of the listed items come from their entries; an item without an
            // assignment has a null quantity.
            var itemQuantities = entries
                .Select(x => new AlternativeQuantity { ItemId = x.ItemInfo.Id, Quantity = x.Quantity })
                .ToList();

            // Chain items are not among the entries, so their quantities are read from the
            // device's assignments, again without AllowByItemName ones.
            if (chainItemIds.Any())
            {
                itemQuantities.AddRange(_dailyUseItemLocationAssignmentService
                    .GetEntitiesViews(deviceId, chainItemIds.ToArray(), false, true, false)
                    .Where(assignment => assignment.Rule != LocationAssignmentRule.AllowByItemName)
                    .AsEnumerable()
                    .Select(assignment => new AlternativeQuantity { ItemId = assignment.ItemId, Quantity = assignment.Quantity }));
            }

            // The collected pairs and quantities go to the overload that builds the result
            // dictionary.
            return GetItemAlternatives(itemCache, itemQuantities, authentication);
        }
        
        /// <summary>
        /// Builds a category's path from the root down to the category itself. Returns null for a
        /// blank id or an id that is not in the lookup.
        /// </summary>
        private CategoryView[] GetCategoryPath(string categoryId, ILookup<string, Tuple<string, string>> categories)
        {
            if (string.IsNullOrWhiteSpace(categoryId) || !categories.Contains(categoryId))
            {
                return null;
            }

            var categoryPath = new List<CategoryView>();

            // Lookup entries are (Name, ParentId); the first entry for the id is used.
            var category = categories[categoryId].First();

            categoryPath.Add(new CategoryView
            {
                Id = categoryId,
                Name = category.Item1
            });

            // Climbs through ParentId until the parent is blank or not in the lookup. Inserting at
            // position 0 keeps the root first, so C under B under A gives [A, B, C].
            while (!string.IsNullOrWhiteSpace(category.Item2) && categories.Contains(category.Item2))
            {
                // The parent id is saved before category is replaced by the parent's record,
                // because the parent's view needs that id.
                var categoryIdCopy = category.Item2;
                category = categories[category.Item2].First();

                categoryPath.Insert(0, new CategoryView
                {
                    Id = categoryIdCopy,
                    Name = category.Item1
                });
            }

            return categoryPath.ToArray();
        }
    }
}

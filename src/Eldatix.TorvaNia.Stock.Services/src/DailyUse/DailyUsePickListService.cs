/*
 * Serves pick lists to a device's shop-floor users. It reads the open lists, keeps those the
 * current principal may see by user, user group and cost allocation, works out how much of each
 * list can still be picked given stock and allowed items, and records picks. GetPickLists loads
 * the lists and their four kinds of relations into PickList objects keyed by list id.
 * GetAvailablePickListsForPrincipalAsync then runs those objects through FilterByUserOrUserGroup
 * and FilterByCostAllocations, and the latter matches them against the principal's structures
 * through GetFilteredStructures. User name, role and locale are read from Thread.CurrentPrincipal,
 * so the public methods depend on the principal being set on the calling thread. Both
 * PickFromListForPrincipal overloads first record or consume every pick and only then send one
 * notification per resulting pick.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views.PickLists;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using DailyUseCodeEntity = Eldatix.TorvaNia.Stock.DailyUse.DailyUseCodeEntity;
using DUCodeEntityType = Eldatix.TorvaNia.Stock.Lookups.CodeType;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Extends PickListService and uses its Repository, Get and AreRelationsValid. The constructor
    /// hands the list repository, the item relation repository and the copier to the base.
    /// </summary>
    public sealed class DailyUsePickListService :
        PickListService,
        IDailyUsePickListService
    {
        private readonly IDailyUseItemService _itemService;
        private readonly IDailyUseCostAllocationStructureService _costAllocationStructureService;
        private readonly ICostAllocationLevelService _costAllocationLevelService;
        private readonly ICostAllocationDefinitionService _costAllocationDefinitionService;
        private readonly ICostAllocationInstanceService _caInstanceService;
        private readonly IPickService _pickService;
        private readonly IVendingTransactionService _vendingTransactionService;
        private readonly IItemNotificationService _itemNotificationService;
        private readonly IReadOnlySettingsService _settingsService;
        /// <summary>
        /// The same item relation repository is also given to the base constructor. This class
        /// keeps its own reference so GetPickLists can query item relations directly.
        /// </summary>
        private readonly IPickListItemRelationRepository _pickListItemRelationRepository;
        private readonly IPickListCARelationRepository _pickListCARelationRepository;
        private readonly IPickListUserGroupRelationRepository _pickListUserGroupRelationRepository;
        private readonly IPickListUserRelationRepository _pickListUserRelationRepository;
        private readonly IPrincipalHelper _principalHelper;
        private readonly IPickEventService _pickEventService;
        private readonly IAccessControlProvider _accessControlProvider;
        private readonly IDeviceViewService _deviceView;
        /// <summary>
        /// This settings view supplies the company name for item notifications. It is separate from
        /// _settingsService, which supplies the UseCostAllocation flag.
        /// </summary>
        private readonly ISettingsViewRepository _settings;
        private readonly IVendorSettingsRepository _vendorSettings;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        /// <summary>
        /// Only stores the dependencies; nothing is queried or validated here.
        /// </summary>
        public DailyUsePickListService(
            IDailyUseItemService itemService,
            IDailyUseCostAllocationStructureService costAllocationStructureService,
            ICostAllocationLevelService costAllocationLevelService,
            ICostAllocationDefinitionService costAllocationDefinitionService,
            ICostAllocationInstanceService caInstanceService,
            IPickService pickService,
            IVendingTransactionService vendingTransactionService,
            IItemNotificationService itemNotificationService,
            IReadOnlySettingsService settingsService,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IPickListRepository repository,
            IPickListItemRelationRepository pickListItemRelationRepository,
            IPickListCARelationRepository pickListCARelationRepository,
            IPickListUserGroupRelationRepository pickListUserGroupRelationRepository,
            IPickListUserRelationRepository pickListUserRelationRepository,
            IPrincipalHelper principalHelper,
            IPickEventService pickEventService,
            IAccessControlProvider accessControlProvider,
            IDeviceViewService deviceView,
            ISettingsViewRepository settings,
            IVendorSettingsRepository vendorSettings,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IItemTranslationRepository itemTranslationRepository,
            ObjectCopier copier) : base(repository, pickListItemRelationRepository, copier)
        {
            _itemService = itemService;
            _costAllocationStructureService = costAllocationStructureService;
            _costAllocationLevelService = costAllocationLevelService;
            _costAllocationDefinitionService = costAllocationDefinitionService;
            _caInstanceService = caInstanceService;
            _pickService = pickService;
            _vendingTransactionService = vendingTransactionService;
            _itemNotificationService = itemNotificationService;
            _settingsService = settingsService;
            _pickListItemRelationRepository = pickListItemRelationRepository;
            _pickListCARelationRepository = pickListCARelationRepository;
            _pickListUserGroupRelationRepository = pickListUserGroupRelationRepository;
            _pickListUserRelationRepository = pickListUserRelationRepository;
            _principalHelper = principalHelper;
            _pickEventService = pickEventService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _accessControlProvider = accessControlProvider;
            _deviceView = deviceView;
            _vendorSettings = vendorSettings;
            _settings = settings;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _itemTranslationRepository = itemTranslationRepository;
        }

        /// <summary>
        /// Declared with new, so it hides the base GetView. A caller holding a PickListService
        /// reference gets the base version, not this one.
        /// </summary>
        public new PickListView GetView(string pickListId)
        {
            // Single throws when no list has this id.
            var pickList = Repository.Get()
                .Include(x => x.CARelations)
                .Include(x => x.ItemRelations)
                .Single(x => x.Id == pickListId);

            // Cost allocation values are returned in ascending Order of their relations.
            return new PickListView
            {
                Id = pickList.Id,
                AllowChangeQuantity = pickList.AllowChangeQuantity,
                CostAllocationValues = pickList.CARelations
                    .OrderBy(ca => ca.Order)
                    .Select(ca =>
                    {
                        var result = new PickListCostAllocationView();
                        result.DefinitionId = ca.CADefinitionId;
                        result.LevelId = ca.CALevelId;
                        result.Value = ca.Value;
                        // DisplayValue prefers the relation's own value and otherwise uses the
                        // definition's value. The definition lookup runs one query per relation
                        // and gives null when the definition id is unknown.
                        result.DisplayValue =
                            ca.Value ??
                            _costAllocationDefinitionService.Get().SingleOrDefault(x => x.Id == ca.CADefinitionId)?.Value;
                        return result;
                    })
                    .ToArray(),
                ItemsCount = pickList.ItemRelations.Count()
            };
        }

        /// <summary>
        /// Builds one summary row for each item relation of the list whose item exists and that the
        /// principal may see. Each row shows how much of the item was picked in this transaction
        /// and how much is still open. Single throws when the list id is unknown.
        /// </summary>
        public IReadOnlyCollection<PickListSummaryView> GetSummary(string deviceId, string pickListId,
            string transactionId)
        {
            var pickList = Repository.Get()
                .Include(x => x.ItemRelations)
                .Include(x => x.CARelations)
                .Single(x => x.Id == pickListId);

            // Pick events are filtered to this list and transaction in the query, then grouped and
            // summed in memory after AsEnumerable. For example, picks of 2 and 3 of one item give
            // a Quantity of 5.
            var picks = _pickEventService.Get()
                .Where(p => p.PickListId == pickListId && p.TransactionId == transactionId)
                .AsEnumerable()
                .GroupBy(x => x.ItemId)
                .Select(x => new { ItemId = x.Key, Quantity = x.Sum(a => a.Quantity) })
                .ToArray();

            var userName = Thread.CurrentPrincipal.GetUserName();
            var userRole = Thread.CurrentPrincipal.GetRole();
            var views = new List<PickListSummaryView>();
            var locale = Thread.CurrentPrincipal.GetLocale();
            var itemIds = pickList.ItemRelations.Select(x => x.ItemId);
            // Items are grouped by id so that a relation whose item no longer exists is simply
            // skipped in the loop below.
            var itemsLookup = _itemService.Get().Where(x => itemIds.Contains(x.Id)).ToLookup(x => x.Id);
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            //CA Lookups
            var relatedLevels = pickList.CARelations.Select(x => x.CALevelId).ToArray();
            // Only levels of type ConstantDefinition contribute their definition id to the path.
            // Every other level puts null in its position, so the path keeps one slot per
            // relation, in Order.
            var caLevelsIds = new HashSet<string>(
                _costAllocationLevelService.Get()
                    .Where(x => relatedLevels.Contains(x.Id) && x.Type == CostAllocationValueType.ConstantDefinition)
                    .Select(x => x.Id));
            var caPath = pickList.CARelations
                .OrderBy(x => x.Order)
                .ToArray()
                .Select(x => caLevelsIds.Contains(x.CALevelId) ? x.CADefinitionId : null)
                .ToArray();
            // The structure service returns the item ids allowed for this path. The check below
            // treats a null entry in the result as no item restriction.
            var itemIdsLookup = new HashSet<string>(
                _costAllocationStructureService.GetItemIds(deviceId, userName, userRole, caPath));

            //Item barcodes
            var dailyuseCodeEntities = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == DUCodeEntityType.Barcode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            foreach (var itemRelation in pickList.ItemRelations)
            {
                // SingleOrDefault throws if two items share an id.
                var item = itemsLookup[itemRelation.ItemId].SingleOrDefault();

                if (item is null) continue;

                // An item is shown only if both checks pass. The principal needs
                // GetShopFloorInterface access to the item, and the structure result must either
                // hold the null wildcard or contain the item id.
                if (_accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item",
                        "GetShopFloorInterface", itemRelation.ItemId) &&
                    (itemIdsLookup.Contains(null) ||
                     itemIdsLookup.Contains(itemRelation.ItemId)))
                {
                    var pick = picks.FirstOrDefault(x => x.ItemId == itemRelation.ItemId);
                    var quantity = itemRelation.QuantityForPick;
                    // With fixed quantities, the open amount is simply the requested quantity.
                    // Otherwise this transaction's picks are added back before subtracting what
                    // was already picked, floored at zero. Example: QuantityForPick 10,
                    // PickedQuantity 4 and 3 picked in this transaction give max(3 + 10 - 4, 0) =
                    // 9.
                    if (pickList.FixedQuantities is not true)
                    {
                        quantity = Math.Max((pick?.Quantity ?? 0) + itemRelation.QuantityForPick -
                                            (itemRelation.PickedQuantity ?? 0), 0);
                    }

                    // Description uses the translation in the principal's locale, then the Default
                    // culture, then null.
                    var itemDescription = item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                                              ?.TranslationEntry.Translation ??
                                          item.Translations
                                              ?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                                              ?.TranslationEntry.Translation;
                    views.Add(new PickListSummaryView
                    {
                        Id = itemRelation.ItemId,
                        ItemId = itemRelation.ItemId,
                        ItemExternalId = item.ExternalId,
                        ItemName = item.Name,
                        ItemType = item.Type,
                        Quantity = pick?.Quantity ?? 0,
                        AvailableQuantity = quantity,
                        CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1,
                            item.CustomField2, item.CustomField3),
                        Description = itemDescription,
                        Manufacturer = item.ManufacturerItem?.ManufacturerName,
                        Vendor = item.VendorItem?.VendorName,
                        OrderCode = item.VendorItem?.OrderCode,
                        ServiceCode = item.HasServiceCalibration ? item.ServiceCalibration.Code : null,
                        BarCode = item.VendorItem?.BarCode ?? dailyuseCodeEntities[item.Id].FirstOrDefault(),
                        OwnCategory = item.Category?.Name,
                        PackageQuantity = item.PackageQuantity
                    });
                }
            }

            return views;
        }

        /// <summary>
        /// Builds PickList objects for the open lists of this device. Each object gets only the
        /// scalar columns of the projection, and its relations come from four separate table reads.
        /// The filters that run later work on these in-memory objects.
        /// </summary>
        private IEnumerable<PickList> GetPickLists(string deviceId)
        {
            // A list qualifies when it is NotStarted, has not passed ActiveTillDate (null means no
            // end), and is bound either to no device or to this one.
            var pickLists = Get()
                .Where(pickList => pickList.Status == PickListStatus.NotStarted)
                .Where(pickList => pickList.ActiveTillDate == null ||
                                   pickList.ActiveTillDate >= DateTimeOffset.UtcNow)
                .Where(pickList => string.IsNullOrEmpty(pickList.DeviceId) || pickList.DeviceId == deviceId)
                .Select(x => new
                {
                    x.Id,
                    x.ExternalId,
                    x.TargetDate,
                    x.ActiveTillDate,
                    x.AllowChangeQuantity,
                    x.AllowPickMoreThanRequested,
                    x.FixedQuantities,
                    x.Name
                })
                .ToDictionary(x => x.Id, x => ObjectDeepCopier.Default.Copy<PickList>(x));

            // Each relation table is read whole, projected to the columns it needs and grouped by
            // list id. Groups belonging to lists that the filters above dropped are ignored.
            var caLookup = _pickListCARelationRepository.Get()
                .Select(x => new
                {
                    x.PickListId, x.CADefinitionId, x.CALevelId, x.Order, x.Value
                })
                .AsEnumerable()
                .Select(x => ObjectDeepCopier.Default.Copy<PickListCARelation>(x))
                .ToLookup(x => x.PickListId);

            foreach (var caGroup in caLookup)
            {
                if (pickLists.ContainsKey(caGroup.Key))
                {
                    var pickList = pickLists[caGroup.Key];
                    var rels = new List<PickListCARelation>();
                    rels.AddRange(caGroup);

                    pickList.CARelations = rels;
                }
            }

            var irLookup = _pickListItemRelationRepository.Get()
                .Select(x => new
                {
                    x.PickListId, x.ItemId, x.QuantityForPick, x.PickedQuantity
                })
                .AsEnumerable()
                .Select(x => ObjectDeepCopier.Default.Copy<PickListItemRelation>(x))
                .ToLookup(x => x.PickListId);

            foreach (var irGroup in irLookup)
            {
                if (pickLists.ContainsKey(irGroup.Key))
                {
                    var pickList = pickLists[irGroup.Key];
                    var rels = new List<PickListItemRelation>();
                    rels.AddRange(irGroup);

                    pickList.ItemRelations = rels;
                }
            }


            var uaLookup = _pickListUserRelationRepository.Get()
                .Select(x => new
                {
                    x.PickListId, x.UserId
                })
                .AsEnumerable()
                .Select(x => ObjectDeepCopier.Default.Copy<PickListUserRelation>(x))
                .ToLookup(x => x.PickListId);

            foreach (var uaGroup in uaLookup)
            {
                if (pickLists.ContainsKey(uaGroup.Key))
                {
                    var pickList = pickLists[uaGroup.Key];
                    var rels = new List<PickListUserRelation>();
                    rels.AddRange(uaGroup);

                    pickList.UserRelations = rels;
                }
            }

            var ugaLookup = _pickListUserGroupRelationRepository.Get()
                .Select(x => new
                {
                    x.PickListId, x.UserGroupId
                })
                .AsEnumerable()
                .Select(x => ObjectDeepCopier.Default.Copy<PickListUserGroupRelation>(x))
                .ToLookup(x => x.PickListId);

            foreach (var ugaGroup in ugaLookup)
            {
                if (pickLists.ContainsKey(ugaGroup.Key))
                {
                    var pickList = pickLists[ugaGroup.Key];
                    var rels = new List<PickListUserGroupRelation>();
                    rels.AddRange(ugaGroup);

                    pickList.UserGroupRelations = rels;
                }
            }

            // Lists with no rows in a relation table get empty collections. This lets the filters
            // call Any and All on them without null checks.
            foreach (var pl in pickLists)
            {
                var pickList = pl.Value;
                if (pickList.CARelations is null)
                {
                    pickList.CARelations = new List<PickListCARelation>();
                }

                pickList = pl.Value;
                if (pickList.ItemRelations is null)
                {
                    pickList.ItemRelations = new List<PickListItemRelation>();
                }

                pickList = pl.Value;
                if (pickList.UserRelations is null)
                {
                    pickList.UserRelations = new List<PickListUserRelation>();
                }

                pickList = pl.Value;
                if (pickList.UserGroupRelations is null)
                {
                    pickList.UserGroupRelations = new List<PickListUserGroupRelation>();
                }
            }

            return pickLists.Values;
        }

        /// <summary>
        /// The open pick lists of the device that the principal may pick from: lists naming the
        /// principal's user or user group (or nobody), whose cost allocations fit the principal's
        /// structures, each with its items, its cost-allocation path and the quantity that can be
        /// picked from it now.
        /// </summary>
        public async System.Threading.Tasks.Task<IReadOnlyCollection<PickListListView>> GetAvailablePickListsForPrincipalAsync(string deviceId, CancellationToken cancellationToken)
        {
            // The user id and user group id come from the principal helper. They are matched
            // against the lists' user and user-group relations.
            var userId = await _principalHelper.GetUserIdAsync(cancellationToken);
            var userGroupId = await _principalHelper.GetUserGroupIdAsync(cancellationToken);
            var userName = Thread.CurrentPrincipal.GetUserName();
            var role = Thread.CurrentPrincipal.GetRole();
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Single throws unless the settings view holds exactly one row.
            var useCostAllocation = _settingsService.Get().Single().UseCostAllocation;

            // Levels and definitions of the device's active cost-allocation set.
            var setId = _deviceView.GetActiveCASet(deviceId);
            // Levels and definitions are kept in dictionaries keyed by id so
            // CreateCostAllocationsPath can index them directly. FilterByCostAllocations drops
            // lists whose non-null level or definition ids fall outside these dictionaries.
            var caLevels = _costAllocationLevelService.Get().Where(x => x.SetId == setId).ToDictionary(x => x.Id);
            var levelIds = caLevels.Keys.ToArray();
            var caDefinitions = _costAllocationDefinitionService.Get().Where(x => levelIds.Contains(x.LevelId)).ToDictionary(x => x.Id);
            // All cost-allocation instances are loaded for the AreRelationsValid check.
            var caInstances = _caInstanceService.Get().ToArray();

            // Lists pass the user and user-group filter first, then the cost-allocation filter.
            var pickLists = FilterByCostAllocations(useCostAllocation, deviceId,
                    FilterByUserOrUserGroup(GetPickLists(deviceId), userId, userGroupId),
                    caLevels, caDefinitions, caInstances)
                .ToArray();

            // The path per list holds, in Order, the definition of each constant-definition level
            // and null for the other levels, as GetSummary builds it.
            var caStructures = pickLists.ToDictionary(pickList => pickList.Id, pickList => pickList.CARelations
                .OrderBy(x => x.Order)
                .Select(x => caLevels.ContainsKey(x.CALevelId) && caLevels[x.CALevelId].Type == CostAllocationValueType.ConstantDefinition ? x.CADefinitionId : null)
                .ToArray());
            // One batched call returns the allowed item ids per list id.
            // GetPickListAvailableQuantity reads them later.
            var allowedItemIdsCache = _costAllocationStructureService.GetManyItemIds(deviceId, userName, role, caStructures);
            // This is the device's stock available for pick, with no cost-allocation or other
            // filters. It is summed per item id because the result can hold several rows for one
            // item.
            var availableItemsCache = _itemService.GetAvailableForPick(deviceId, userName, role, null, null, null, null, null)
                .AsEnumerable()
                .GroupBy(x => x.Id)
                .ToDictionary(x => x.Key, x => x.Sum(view => view.Quantity));

            // Item data for every item on any remaining list is read once and shared by all the
            // lists.
            var itemIds = new HashSet<string>(pickLists.SelectMany(x => x.ItemRelations).Select(x => x.ItemId));
            var items = _itemService.Get().Where(x => itemIds.Contains(x.Id)).ToDictionary(x => x.Id);
            var barCodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == DUCodeEntityType.Barcode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);
            // Only translations in the locale or the Default culture are fetched. They are keyed
            // by item and culture for CreateItemIdentification.
            var translations = _itemTranslationRepository.Get()
                .Where(t => itemIds.Contains(t.ItemId) && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default"))
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                .AsEnumerable()
                .ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Quantity is the requested remainder per relation, floored at zero; relations 10/4
            // and 5/7 give 6 + 0 = 6. AvailableQuantity also caps each item by stock and filters
            // by allowed items and access.
            return pickLists.Select(pickList => new PickListListView
            {
                Id = pickList.Id,
                Name = pickList.Name,
                Quantity = pickList.ItemRelations.Sum(x => Math.Max(x.QuantityForPick - (x.PickedQuantity ?? 0), 0)),
                AvailableQuantity = GetPickListAvailableQuantity(pickList, availableItemsCache, allowedItemIdsCache),
                FixedQuantities = pickList.FixedQuantities,
                TargetDate = pickList.TargetDate,
                AllowChangeQuantity = pickList.AllowChangeQuantity,
                AllowPickMoreThanRequested = pickList.AllowPickMoreThanRequested,
                ExternalId = pickList.ExternalId,
                CostAllocationPath = CreateCostAllocationsPath(pickList, caLevels, caDefinitions),
                Items = CreateItemIdentification(locale, pickList, items, barCodes, translations, legacyCustomFields)
            }).ToArray();
        }

        /// <summary>
        /// The items of an open pick list that can be picked on the device under the selected cost
        /// allocations; AvailableQuantity is what is left to pick, at most what is in stock.
        /// </summary>
        public IReadOnlyCollection<AvailableForPickFromPickListView> GetItemsAvailableForPrincipal(string deviceId, string pickListId, string[] caDefinitionIds)
        {
            // GetPickLists applies the status, date and device filters, so a closed, expired or
            // other-device list gives an empty result. User and cost-allocation filters are not
            // applied in this method.
            var pickList = GetPickLists(deviceId).SingleOrDefault(x => x.Id == pickListId);
            if (pickList is null)
            {
                return Array.Empty<AvailableForPickFromPickListView>();
            }

            // Several relations for one item are merged. For example, remainders 10-4 and 3-0 give
            // 9 left to pick.
            var leftToPick = pickList.ItemRelations
                .GroupBy(x => x.ItemId)
                .ToDictionary(x => x.Key, x => x.Sum(relation => Math.Max(relation.QuantityForPick - (relation.PickedQuantity ?? 0), 0)));

            // The stock query uses the chosen cost-allocation definitions, and items that are not
            // on the list are dropped.
            return _itemService.GetAvailableForPick(deviceId, Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetRole(),
                    caDefinitionIds, null, null, null, null)
                .AsEnumerable()
                .Where(view => leftToPick.ContainsKey(view.Id))
                .Select(view =>
                {
                    // A new view is built from each stock row. Its AvailableQuantity is the lesser
                    // of what is left and what is in stock, so 9 left and 5 in stock give 5.
                    var result = ObjectDeepCopier.Default.Copy<AvailableForPickFromPickListView>(view);
                    result.AvailableQuantity = Math.Min(leftToPick[view.Id], view.Quantity);
                    return result;
                })
                .ToArray();
        }

        /// <summary>
        /// Delegates to the item service for the device's locations of the given items.
        /// </summary>
        public IReadOnlyCollection<ItemLocationForPickView> GetLocationsForItems(string deviceId, string pickListId,
            IReadOnlyCollection<AvailableForPickView> itemsToPick)
        {
            return _itemService.GetItemLocationsForPick(deviceId, itemsToPick.ToArray()).ToArray();
        }

        /// <summary>
        /// Each pick is added through the pick service, which returns the picks it recorded. The
        /// settings row is read first, so Single fails before anything is written if the settings
        /// view does not hold exactly one row.
        /// </summary>
        public IReadOnlyCollection<Pick> PickFromListForPrincipal(string deviceId, string pickListId,
            string transactionId, IReadOnlyCollection<Pick> picks)
        {
            var settings = _settings.Get().Single();

            var toNotify = new List<Pick>();
            foreach (var pick in picks)
            {
                toNotify.AddRange(_pickService.Add(pick, deviceId, transactionId, pickListId));
            }

            // Notifications go out only after all picks are added: one email notification per
            // recorded pick, with the company name from settings.
            foreach (var pick in toNotify)
            {
                _itemNotificationService.SendEmailItemNotification(pick.ItemId, deviceId, pick.Quantity, null, nameof(Pick),
                    Thread.CurrentPrincipal.GetUserName(), settings.CompanyName);
            }

            return toNotify.ToArray();
        }

        /// <summary>
        /// Follows the same flow as the other overload. The difference is that each pick consumes
        /// the given vending transactions instead of going through the pick service.
        /// </summary>
        public IReadOnlyCollection<Pick> PickFromListForPrincipal(string deviceId, string pickListId,
            string transactionId, IReadOnlyCollection<Pick> picks,
            IReadOnlyCollection<VendingTransaction> vendingTransactions)
        {
            var settings = _settings.Get().Single();
            var toNotify = new List<Pick>();
            foreach (var pick in picks)
            {
                toNotify.AddRange(_vendingTransactionService.ConsumeTransactions(transactionId, pickListId, pick,
                    vendingTransactions));
            }

            foreach (var pick in toNotify)
            {
                _itemNotificationService.SendEmailItemNotification(pick.ItemId, deviceId, pick.Quantity, null, nameof(Pick),
                    Thread.CurrentPrincipal.GetUserName(), settings.CompanyName);
            }

            return toNotify;
        }

        /// <summary>
        /// Builds one identification view for each item relation whose item was loaded. Relations
        /// of missing items are skipped, and duplicate item relations give duplicate views.
        /// </summary>
        private ICollection<ItemIdentificationView> CreateItemIdentification(string locale, PickList pickList, Dictionary<string, Item> items,
            ILookup<string, string> barCodes, ILookup<(string ItemId, string CultureCode), string> translations, string[] legacyCustomFields)
        {
            // A null list, a list without relations, or no loaded items gives an empty list rather
            // than null.
            if (pickList is null || pickList.ItemRelations?.Any() is not true || items is null || !items.Any())
            {
                return new List<ItemIdentificationView>();
            }

            var result = new List<ItemIdentificationView>();
            foreach (var itemRelation in pickList.ItemRelations)
            {
                if (items.TryGetValue(itemRelation.ItemId, out var item))
                {
                    // ILookup returns an empty sequence for an unknown key. A missing translation
                    // therefore falls through to Default and then to null without throwing.
                    string itemDescription =
                        translations[(itemRelation.ItemId, locale)].FirstOrDefault() ??
                        translations[(itemRelation.ItemId, "Default")].FirstOrDefault();
                    result.Add(new ItemIdentificationView
                    {
                        ItemExternalId = item.ExternalId,
                        ItemName = item.Name,
                        ItemType = item.Type,
                        CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1,
                            item.CustomField2, item.CustomField3),
                        Description = itemDescription,
                        Manufacturer = item.ManufacturerItem?.ManufacturerName,
                        Vendor = item.VendorItem?.VendorName,
                        OwnCategory = item.Category?.Name,
                        PackageQuantity = item.PackageQuantity,
                        OrderCode = item.VendorItem?.OrderCode,
                        BarCode = item.VendorItem?.BarCode ?? barCodes[item.Id].FirstOrDefault(),
                        ServiceCode = item.HasServiceCalibration ? item.ServiceCalibration.Code : null
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Steps follow the relations' Order. DefinitionValue is null for a relation without a
        /// definition. The dictionary indexers throw KeyNotFoundException for an id outside the
        /// loaded set.
        /// </summary>
        private CostAllocationPath CreateCostAllocationsPath(PickList pickList, Dictionary<string, CostAllocationLevel> caLevels,
            Dictionary<string, CostAllocationDefinition> caDefinitions)
        {
            return new CostAllocationPath
            {
                Id = pickList.Id,
                Steps = pickList.CARelations.OrderBy(x => x.Order).Select(x =>
                    new CostAllocationPathStep
                    {
                        DefinitionId = x.CADefinitionId,
                        DefinitionValue =
                            x.CADefinitionId is null ? null : caDefinitions[x.CADefinitionId].Value,
                        LevelId = x.CALevelId,
                        LevelName = caLevels[x.CALevelId].LevelType.Name,
                        IsPhysical = caLevels[x.CALevelId].IsPhysical,
                        Value = x.Value
                    }).ToArray()
            };
        }

        /// <summary>
        /// A list with no user and no user-group relations is open to everyone. Otherwise the
        /// principal's user id or user group id must appear among them. For example, a list naming
        /// only group G is shown to a member of G but not to any other user.
        /// </summary>
        private static IEnumerable<PickList> FilterByUserOrUserGroup(IEnumerable<PickList> pickLists, string userId, string userGroupId)
        {
            return pickLists.Where(pickList =>
                !pickList.UserRelations.Any() && !pickList.UserGroupRelations.Any() ||
                pickList.UserRelations.Any(x => x.UserId == userId) ||
                pickList.UserGroupRelations.Any(x => x.UserGroupId == userGroupId));
        }

        /// <summary>
        /// Without cost allocation, only lists free of cost-allocation relations pass. With it,
        /// lists that refer to levels or definitions outside the active set are dropped. A
        /// remaining list passes if it has no relations, matches one of the principal's structures,
        /// or AreRelationsValid accepts its relations against the set's levels in Order and all
        /// instances.
        /// </summary>
        private IEnumerable<PickList> FilterByCostAllocations(bool useCostAllocation, string deviceId, IEnumerable<PickList> pickLists,
            IDictionary<string, CostAllocationLevel> caLevels, IDictionary<string, CostAllocationDefinition> caDefinitions,
            CostAllocationInstance[] caInstances)
        {
            if (!useCostAllocation)
            {
                return pickLists.Where(pickList => !pickList.CARelations.Any());
            }

            var sortedPickLists = pickLists
                .Where(pickList => pickList.CARelations.All(x =>
                    (x.CADefinitionId is null || caDefinitions.ContainsKey(x.CADefinitionId)) &&
                    (x.CALevelId is null || caLevels.ContainsKey(x.CALevelId))))
                .Select(pickList => new
                {
                    PickList = pickList,
                    CARelations = pickList.CARelations.OrderBy(x => x.Order).ToArray()
                })
                .ToArray();

            // The structures are materialized once because GetFilteredStructures enumerates them
            // again for every list.
            var structures = _costAllocationStructureService.GetForPrincipal(deviceId).ToArray();
            return sortedPickLists
                .Where(group =>
                    !group.CARelations.Any() ||
                    GetFilteredStructures(structures, group.CARelations, caLevels).Any() ||
                    PickListService.AreRelationsValid(
                        caLevels.Values.OrderBy(x => x.Order).ToArray(),
                        caInstances,
                        group.CARelations
                    )
                )
                .Select(x => x.PickList)
                .ToArray();
        }

        /// <summary>
        /// Matches the relations, position by position, against the eight level and definition
        /// column pairs of a structure.
        /// </summary>
        private static IEnumerable<CostAllocationStructure> GetFilteredStructures(
            IEnumerable<CostAllocationStructure> structures, PickListCARelation[] caRelations,
            IDictionary<string, CostAllocationLevel> caLevels)
        {
            // A relation that carries both a value and a definition id never matches a structure.
            // Such lists can pass only through AreRelationsValid.
            if (caRelations.Any(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrEmpty(x.CADefinitionId)))
            {
                return Array.Empty<CostAllocationStructure>();
            }

            // Missing positions are padded with null, so a structure must also hold null in its
            // unused columns; with three relations, Level3Id to Level7Id must be null. Relations
            // beyond the eighth fall outside the switch and are not compared.
            if (caRelations.Length < 8)
            {
                caRelations = caRelations.Concat(Enumerable.Repeat((PickListCARelation)null, 8 - caRelations.Length)).ToArray();
            }

            for (int i = 0; i < caRelations.Length; i++)
            {
                var levelId = caRelations[i]?.CALevelId;
                // Definitions are compared only for constant-definition levels. For any other
                // level, the structure's definition column must be null.
                var defintionId = levelId is not null && caLevels.ContainsKey(levelId) &&
                                  caLevels[levelId].Type == CostAllocationValueType.ConstantDefinition
                    ? caRelations[i]?.CADefinitionId
                    : null;
                switch (i)
                {
                    case 0:
                        // Each Where captures levelId and defintionId, which are declared inside
                        // the loop body. Every deferred filter therefore keeps the values of its
                        // own position.
                        structures = structures.Where(s => s.Level0Id == levelId && s.Definition0Id == defintionId);
                        break;
                    case 1:
                        structures = structures.Where(s => s.Level1Id == levelId && s.Definition1Id == defintionId);
                        break;
                    case 2:
                        structures = structures.Where(s => s.Level2Id == levelId && s.Definition2Id == defintionId);
                        break;
                    case 3:
                        structures = structures.Where(s => s.Level3Id == levelId && s.Definition3Id == defintionId);
                        break;
                    case 4:
                        structures = structures.Where(s => s.Level4Id == levelId && s.Definition4Id == defintionId);
                        break;
                    case 5:
                        structures = structures.Where(s => s.Level5Id == levelId && s.Definition5Id == defintionId);
                        break;
                    case 6:
                        structures = structures.Where(s => s.Level6Id == levelId && s.Definition6Id == defintionId);
                        break;
                    case 7:
                        structures = structures.Where(s => s.Level7Id == levelId && s.Definition7Id == defintionId);
                        break;
                }
            }

            // The result stays deferred, and the caller only tests it with Any.
            return structures;
        }

        /// <summary>
        /// Sums, over the relations the principal may pick, the lesser of what is left to pick and
        /// what is in stock.
        /// </summary>
        private int GetPickListAvailableQuantity(PickList pickList, IDictionary<string, int> availableItemsCache,
            IDictionary<string, string[]> allowedItemIdsCache)
        {
            HashSet<string> allowedItemIds = null;
            // A list missing from the cache, or whose allowed ids include null, is not restricted
            // by item.
            if (allowedItemIdsCache.ContainsKey(pickList.Id))
            {
                allowedItemIds = new HashSet<string>(allowedItemIdsCache[pickList.Id]);
            }

            if (allowedItemIds?.Contains(null) == true)
            {
                allowedItemIds = null;
            }

            // Example: one relation with 6 left and stock 4, and another with 2 left and no stock
            // entry, give 4 + 0 = 4.
            return pickList.ItemRelations
                .ToArray()
                .Where(relation => allowedItemIds is null || allowedItemIds.Contains(relation.ItemId))
                .Where(relation =>
                    _accessControlProvider.CheckAccess(Thread.CurrentPrincipal,
                        "Item",
                        "GetShopFloorInterface", relation.ItemId))
                .Select(relation =>
                    Math.Min(
                        Math.Max(relation.QuantityForPick - (relation.PickedQuantity ?? 0), 0),
                        availableItemsCache.ContainsKey(relation.ItemId)
                            ? availableItemsCache[relation.ItemId]
                            : 0))
                .DefaultIfEmpty()
                .Sum();
        }
    }
}

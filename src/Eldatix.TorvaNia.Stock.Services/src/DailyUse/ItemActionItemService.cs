/*
 * Builds one row per item from the actions on an item action list, seen from one device. Both
 * methods fetch the list's action views and keep actions with no device or with the given device.
 * They group those actions by item in memory, copy descriptive fields from each group's first
 * action and sum its quantities. The second method also reads the device's location assignments
 * and drops obsolete items. The results are in-memory sequences wrapped with AsQueryable, so any
 * further query on them runs in memory and not against the data store.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class ItemActionItemService : IItemActionItemService
    {
        private readonly IItemRepository _itemRepository;
        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;

        public ItemActionItemService(IItemRepository itemRepository, IItemActionService itemActionService, IItemActionListService itemActionListService, IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService)
        {
            _itemRepository = itemRepository;
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
        }

        /// <summary>
        /// One line per item of the list for the device: the total quantity of its actions and the
        /// quantity picked and not yet declared as not received.
        /// </summary>
        public IQueryable<AggregatedItemActionView> GetItemQuantityAggregationByList(string listId, string deviceId)
        {
            // ToArray materializes the groups so that First and Sum run in memory. Actions with a
            // null DeviceId are counted for every device. For example, two actions with
            // AvailableQuantity 3 and null and NotReceivedQuantity 1 and null give (3 + 0) - (1 +
            // 0) = 2.
            return _itemActionService.GetViews(listId, null)
                .Where(itemAction => itemAction.DeviceId == null || itemAction.DeviceId == deviceId)
                .GroupBy(itemAction => itemAction.ItemId)
                .ToArray()
                .Select(x => new AggregatedItemActionView
                {
                    Id = x.First().Id,
                    ItemId = x.Key,
                    ItemExternalId = x.First().ItemExternalId,
                    ItemName = x.First().ItemName,
                    Description = x.First().Description,
                    ItemType = x.First().ItemType,
                    IsAssembly = x.First().IsAssembly,
                    PackageQuantity = x.First().PackageQuantity,
                    OwnCategory = x.First().OwnCategory,
                    OrderCode = x.First().OrderCode,
                    ServiceCode = x.First().ServiceCode,
                    BarCode = x.First().BarCode,
                    CustomFieldValues = x.First().CustomFieldValues,
                    Vendor = x.First().Vendor,
                    Manufacturer = x.First().Manufacturer,
                    Quantity = x.Sum(z => z.TotalQuantity),
                    AvailableQuantityForNotReceive = x.Sum(z => z.AvailableQuantity ?? 0) - x.Sum(z => z.NotReceivedQuantity ?? 0)
                }).AsQueryable();
        }

        public IQueryable<ItemActionItemView> GetItemActionItemViews(string deviceId, string listId, bool isForTransfer)
        {
            // The groups are materialized once because they are enumerated twice: for their keys
            // in the assignment query and again in the projection.
            var itemActions = _itemActionService.GetViews(listId, null).Where(itemAction => itemAction.DeviceId == null || itemAction.DeviceId == deviceId).GroupBy(itemAction => itemAction.ItemId).ToArray();
            // The lookup is keyed by item, so an item without assignments yields an empty sequence
            // and its AvailableQuantity sums to 0.
            var itemLocationAssignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, itemActions.Select(x => x.Key).ToArray(), false, true, false).ToLookup(x => x.ItemId);
            // Every obsolete item in the repository is loaded, not only those on the list, and a
            // hash set gives constant-time exclusion.
            var obsoleteItemIds = new System.Collections.Generic.HashSet<string>(_itemRepository.Get().Where(x => x.Status == ItemStatus.Obsolete).Select(x => x.Id));

            // Obsolete items are filtered out only here, after the assignment query has already
            // included their ids.
            return itemActions.Where(x => !obsoleteItemIds.Contains(x.Key)).Select(x =>
                           {
                               // RemainingQuantity is total minus picked, and for transfers it
                               // also subtracts not-received. For example, total 10, picked 4 and
                               // not received 1 give 6, or 5 for a transfer. AvailableQuantity is
                               // all assigned quantity minus the part with the ReservedForDelivery
                               // rule. SerialNumbers keeps only actions not yet fully picked. An
                               // action whose AvailableQuantity is null is left out, because the
                               // lifted comparison with null is false.
                               var item = new ItemActionItemView
                               {
                                   Id = x.First().Id,
                                   ItemId = x.Key,
                                   ItemExternalId = x.First().ItemExternalId,
                                   ItemType = x.First().ItemType,
                                   OwnCategory = x.First().OwnCategory,
                                   PackageQuantity = x.First().PackageQuantity,
                                   CustomFieldValues = x.First().CustomFieldValues,
                                   Manufacturer = x.First().Manufacturer,
                                   Vendor = x.First().Vendor,
                                   SerialNumbers = x.Where(z => z.TotalQuantity > z.AvailableQuantity && z.SerialNumber != null).Select(z => z.SerialNumber).ToArray(),
                                   IsAssembly = x.First().IsAssembly,
                                   IsSerialized = x.First().IsSerialized,
                                   Description = x.First().Description,
                                   OrderCode = x.First().OrderCode,
                                   ServiceCode = x.First().ServiceCode,
                                   BarCode = x.First().BarCode,
                                   ItemName = x.First().ItemName,
                                   TotalQuantity = x.Sum(z => z.TotalQuantity),
                                   PickedQuantity = x.Sum(z => z.AvailableQuantity ?? 0),
                                   RemainingQuantity = x.Sum(z => z.TotalQuantity) - x.Sum(z => z.AvailableQuantity ?? 0) - (isForTransfer ? x.Sum(z => z.NotReceivedQuantity ?? 0) : 0),
                                   AvailableQuantity = itemLocationAssignments[x.Key].Sum(z => z.Quantity) - itemLocationAssignments[x.Key].Where(z => z.Rule == LocationAssignmentRule.ReservedForDelivery).Sum(z => z.Quantity),
                                   UnitOfMeasure = x.First().Units.DispenseUnit
                               };

                               // For serialized items and for non-transfer views, Id stays that of
                               // the group's first action.
                               if (isForTransfer && !item.IsSerialized)
                               {
                                   // Id points to the first action that still has outstanding
                                   // quantity. An action with total 5, picked 3 and not received 2
                                   // leaves 0 and is skipped. If no action qualifies, the first
                                   // action's Id is kept.
                                   item.Id = x.FirstOrDefault(z => (z.TotalQuantity - (z.AvailableQuantity ?? 0) - (z.NotReceivedQuantity ?? 0)) > 0)?.Id ?? item.Id;
                               }

                               return item;
                           }).AsQueryable();
        }
    }
}

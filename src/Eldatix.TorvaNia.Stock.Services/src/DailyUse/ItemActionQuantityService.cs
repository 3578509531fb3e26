/*
 * Builds quantity lines for one item action list as seen from one device. Each public method calls
 * the shared builder with two things of its own: a test for which actions give serial numbers, and
 * a way to work out available quantity. The builder reads the list type and loads the list's
 * actions. It keeps the actions for the device that the current principal may access and adds item
 * flags from the repository. Receive lists give one line per action, while other lists merge the
 * actions of one item into one line per assignment rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Keeps no state between calls apart from its injected services, so each call rebuilds the
    /// lines from scratch.
    /// </summary>
    public sealed class ItemActionQuantityService : IItemActionQuantityService
    {
        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// Checked once per action against the current thread principal, so lines appear only for
        /// items that principal may open on the shop floor interface.
        /// </summary>
        private readonly IAccessControlProvider _accessControlProvider;

        public ItemActionQuantityService(
            IItemActionService itemActionService,
            IItemActionListService itemActionListService,
            IItemRepository itemRepository,
            IAccessControlProvider accessControlProvider)
        {
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _accessControlProvider = accessControlProvider;
            _itemRepository = itemRepository;
        }

        /// <summary>
        /// predicate picks which actions in a merged line give serial numbers.
        /// availableQuantityMethod maps an action and the list type to an available quantity, with
        /// null counted as zero. It can receive a null action, so every supplied method must accept
        /// one.
        /// </summary>
        private IQueryable<ItemActionQuantityView> GetItemActionQuantityView(
            string deviceId,
            string listId,
            string itemId,
            Func<ItemActionView, bool> predicate,
            Func<ItemActionView, ItemActionType, int?> availableQuantityMethod)
        {
            // The list type is read once and decides both how actions are grouped and which
            // default rule applies.
            var listType = _itemActionListService.GetView(listId).Type;

            // Actions with no device apply to every device. Ordering by Id decides which action
            // comes first in each group, and that action supplies a merged line's Id, names and
            // line number. Receive lists fall into one group under the empty key, so each action
            // is handled alone below; other lists group by item. ToArray runs the query once, so
            // the groups are not evaluated again.
            var itemGroups = _itemActionService.GetViews(listId, itemId)
                .Where(itemAction => itemAction.DeviceId == null || itemAction.DeviceId == deviceId)
                .OrderBy(x => (x.Id))
                .Where(x => _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "GetShopFloorInterface", x.ItemId))
                .GroupBy(itemAction => listType == ItemActionType.Receive? string.Empty: itemAction.ItemId)
                .AsEnumerable().ToArray();

            // Collects every item the kept actions refer to; the HashSet makes the Contains checks
            // in the filter lambdas cheap.
            var itemIds = new HashSet<string>(itemGroups.SelectMany(x => x.Select(g => g.ItemId)).Distinct());

            // Only the item flags used below are projected, keyed by item Id, for the tracking
            // flags and the restock-from-service setting.
            var items = _itemRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.Id), x => new
                {
                    Id = x.Id,
                    HasLotNumbersTracking = x.HasLotNumbersTracking,
                    HasSpecialHandling = x.HasSpecialHandling,
                    RestockFromServiceAs = x.ServiceCalibration.RestockFromServiceAs
                }, x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id, x => x);

            // One counter is shared by all lines in build order and fills in only missing stored
            // line numbers. For example, stored numbers null, 7, null become 1, 7, 2.
            var lineNo = 1;

            List<ItemActionQuantityView> quantityViews = new List<ItemActionQuantityView>();

            // Receive groups produce one line per action; every other list type merges one item's
            // actions by assignment rule, with a special main action on transfer lists.
            foreach (var itemGroup in itemGroups)
            {
                if (listType == ItemActionType.Receive)
                {
                    // Each receive action becomes its own line with an empty serial list; null
                    // received, restocked and not-received quantities count as zero.
                    foreach (ItemActionView x in itemGroup)
                    {
                        items.TryGetValue(x.ItemId, out var item);
                        // Serialized items always get SerializedToLocation. Otherwise the action's
                        // own rule is used, falling back to GenerateRestock, since this branch
                        // only runs for Receive lists.
                        quantityViews.Add(new ItemActionQuantityView
                        {
                            Id = x.Id,
                            ItemActionListId = listId,
                            ItemId = x.ItemId,
                            ItemExternalId = x.ItemExternalId,
                            ItemName = x.ItemName,
                            ItemType = x.ItemType,
                            OwnCategory = x.OwnCategory,
                            PackageQuantity = x.PackageQuantity,
                            Vendor = x.Vendor,
                            Manufacturer = x.Manufacturer,
                            SerialNumbers = new List<string>(),
                            Description = x.Description,
                            OrderCode = x.OrderCode,
                            BarCode = x.BarCode,
                            ServiceCode = x.ServiceCode,
                            IsSerialized = x.IsSerialized,
                            IsAssembly = x.IsAssembly,
                            IsOverstockingAllowed = x.IsOverstockingAllowed,
                            TotalQuantity = x.TotalQuantity,
                            AvailableQuantity = availableQuantityMethod(x, listType) ?? 0,
                            RestockedQuantity = x.RestockedQuantity ?? 0,
                            ReceivedQuantity = x.ReceivedQuantity ?? 0,
                            NotReceivedQuantity = x.NotReceivedQuantity ?? 0,
                            Rule = x.IsSerialized ? LocationAssignmentRule.SerializedToLocation : x.Rule ?? GetRuleFromActionType(listType, item.RestockFromServiceAs),
                            Units = x.Units,
                            CustomFieldValues = x.CustomFieldValues,
                            HasLotNumbersTracking = item.HasLotNumbersTracking,
                            HasSpecialHandling = item.HasSpecialHandling,
                            LineNo = (x.LineNumber == null) ? (lineNo++) : x.LineNumber.Value,
                            RequestedDeliveryDate = x.RequestedDeliveryDate
                        });
                    }
                }
                else
                {
                    // Check if mainTransferItem exists
                    var mainTransferItem = listType == ItemActionType.Transfer &&
                                            itemGroup.Count() > 1 &&
                                            !itemGroup.First().IsSerialized ?
                                            itemGroup.Where(x => x.Rule == null).FirstOrDefault() :
                                            null;

                    // If 2 or more actions with the same device and item, create separately
                    foreach (var itemAction in itemGroup.Where(x => x.Id != mainTransferItem?.Id).GroupBy(x => x.Rule))
                    {
                        // In a transfer group of more than one action whose first action is not
                        // serialized, the first action with no rule is the main one. It gets no
                        // line of its own, and its quantities are added to every rule line of that
                        // item. Example: A (no rule, total 5) plus B and C (ClearCrib, totals 3
                        // and 2) give one ClearCrib line with total 3+2+5 = 10.
                        var itemActionView = itemAction.First();

                        // The item entry supplies the tracking flags and, for the fallback rule,
                        // the item's restock-from-service setting.
                        items.TryGetValue(itemActionView.ItemId, out var item);

                        // Serial numbers come only from this rule group's actions that pass the
                        // caller's predicate, and null serials are skipped. When there is no main
                        // action, availableQuantityMethod is called with null and its zero result
                        // adds nothing.
                        quantityViews.Add(new ItemActionQuantityView
                        {
                            Id = itemActionView.Id,
                            ItemActionListId = listId,
                            ItemId = itemActionView.ItemId,
                            ItemExternalId = itemActionView.ItemExternalId,
                            ItemName = itemActionView.ItemName,
                            ItemType = itemActionView.ItemType,
                            OwnCategory = itemActionView.OwnCategory,
                            PackageQuantity = itemActionView.PackageQuantity,
                            Vendor = itemActionView.Vendor,
                            Manufacturer = itemActionView.Manufacturer,
                            SerialNumbers = itemAction.Where(predicate).Where(x => x.SerialNumber != null).Select(x => x.SerialNumber).ToArray(),
                            Description = itemActionView.Description,
                            OrderCode = itemActionView.OrderCode,
                            BarCode = itemActionView.BarCode,
                            ServiceCode = itemActionView.ServiceCode,
                            IsSerialized = itemActionView.IsSerialized,
                            IsAssembly = itemActionView.IsAssembly,
                            IsOverstockingAllowed = itemActionView.IsOverstockingAllowed,
                            TotalQuantity = itemAction.Sum(x => x.TotalQuantity) + (mainTransferItem?.TotalQuantity ?? 0),
                            AvailableQuantity = itemAction.Sum(x => availableQuantityMethod(x, listType) ?? 0) + (availableQuantityMethod(mainTransferItem, listType) ?? 0),
                            RestockedQuantity = itemAction.Sum(x => x.RestockedQuantity ?? 0) + (mainTransferItem?.RestockedQuantity ?? 0),
                            ReceivedQuantity = itemAction.Sum(x => x.ReceivedQuantity ?? 0) + (mainTransferItem?.ReceivedQuantity ?? 0),
                            NotReceivedQuantity = itemAction.Sum(x => x.NotReceivedQuantity ?? 0) + (mainTransferItem?.NotReceivedQuantity ?? 0),
                            Rule = itemActionView.IsSerialized ? LocationAssignmentRule.SerializedToLocation : itemAction.Key ?? GetRuleFromActionType(listType, item.RestockFromServiceAs),
                            Units = itemActionView.Units,
                            CustomFieldValues = itemActionView.CustomFieldValues,
                            HasLotNumbersTracking = item.HasLotNumbersTracking,
                            HasSpecialHandling = item.HasSpecialHandling,
                            LineNo = (itemActionView.LineNumber == null) ? (lineNo++) : itemActionView.LineNumber.Value
                        });
                    }
                }
            }

            // The lines are already built in memory, so any Where a caller adds runs over this
            // list.
            return quantityViews.AsQueryable();
        }

        /// <summary>
        /// Gives the default rule for an action that has none. Receive gives GenerateRestock.
        /// CreateMaterialReturn and CreateAutoReplenish pass the item's restock-from-service
        /// setting to RuleHelper. Every other type gives GenerateWorkOrder.
        /// </summary>
        private LocationAssignmentRule GetRuleFromActionType(
            ItemActionType actionType,
            RestockFromService? restockFromService)
        {
            switch (actionType)
            {
                case ItemActionType.Receive:
                    return LocationAssignmentRule.GenerateRestock;
                case ItemActionType.CreateMaterialReturn:
                case ItemActionType.CreateAutoReplenish:
                    return RuleHelper.GetRuleFromServiceRestockType(restockFromService);
                default:
                    return LocationAssignmentRule.GenerateWorkOrder;
            }
        }

        /// <summary>
        /// Maps four rules to serialized instance statuses. A null rule, or any other rule, is
        /// replaced by the rule the action type implies and converted again. For example, null with
        /// Receive gives GenerateRestock and so Consumed, and null with Transfer gives
        /// GenerateWorkOrder and so Missing.
        /// </summary>
        private SerializedInstanceStatus ConvertFromAssignmentRule(
            LocationAssignmentRule? assignmentRule,
            ItemActionType actionType,
            RestockFromService? restockFromService)
        {
            if (assignmentRule != null)
            {
                switch (assignmentRule.Value)
                {
                    case LocationAssignmentRule.ClearCrib:
                        return SerializedInstanceStatus.Deinstalled;
                    case LocationAssignmentRule.GenerateRestock:
                        return SerializedInstanceStatus.Consumed;
                    case LocationAssignmentRule.GenerateWorkOrder:
                        return SerializedInstanceStatus.Missing;
                    case LocationAssignmentRule.RestockToService:
                        return SerializedInstanceStatus.NotInstalled;
                }
            }

            return this.ConvertFromAssignmentRule(this.GetRuleFromActionType(actionType, restockFromService), actionType, restockFromService);
        }

        /// <summary>
        /// An action's serial number counts only when both its available and not-received
        /// quantities are set and available is larger. Five available and two not received passes;
        /// a null not-received fails. Available quantity is taken as stored, with null as zero, and
        /// no item filter is passed.
        /// </summary>
        public IQueryable<ItemActionQuantityView> GetNotReceivedItemViews(string listId, string deviceId)
        {
            return GetItemActionQuantityView(deviceId, listId, null, (view) =>
            {
                var availableQuantity = view.AvailableQuantity;
                var receivedQuantity = view.NotReceivedQuantity;

                return (availableQuantity ?? 0) > (receivedQuantity ?? 0)
                    && availableQuantity != null && receivedQuantity != null;
            }, (view, listType) => view?.AvailableQuantity ?? 0);
        }

        /// <summary>
        /// Same as the not-received lines, except the serial test compares available with received
        /// quantity; both must be set and available must be larger.
        /// </summary>
        public IQueryable<ItemActionQuantityView> GetReceiveItemViews(string listId, string deviceId)
        {
            return GetItemActionQuantityView(deviceId, listId, null, (view) =>
            {
                var availableQuantity = view.AvailableQuantity;
                var receivedQuantity = view.ReceivedQuantity;

                return (availableQuantity ?? 0) > (receivedQuantity ?? 0)
                    && availableQuantity != null && receivedQuantity != null;
            }, (view, listType) => view?.AvailableQuantity ?? 0);
        }

        /// <summary>
        /// Serial numbers need available above restocked, with both set. Available quantity
        /// subtracts not-received quantity except on transfer lists: 10 available and 4 not
        /// received give 6 on a Receive list but 10 on a Transfer list. Lines whose summed
        /// available quantity is zero or less are then dropped.
        /// </summary>
        public IQueryable<ItemActionQuantityView> GetRestockItemViews(string listId, string itemId, string deviceId)
        {
            return GetItemActionQuantityView(deviceId, listId, itemId, (view) =>
            {
                var availableQuantity = view.AvailableQuantity;
                var restockedQuantity = view.RestockedQuantity;

                return ((availableQuantity ?? 0) > (restockedQuantity ?? 0) && availableQuantity != null && restockedQuantity != null);
            }, (view, listType) => (view?.AvailableQuantity ?? 0) - (listType == ItemActionType.Transfer ? 0 : (view?.NotReceivedQuantity ?? 0)))
                .Where(x => x.AvailableQuantity > 0);
        }
    }
}

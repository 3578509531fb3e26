/*
 * Stateless stock arithmetic for items. It derives a critical level from an order point, counts
 * stock per location rule from assignment or serialized-instance tuples, and sums picked
 * quantities. It then classifies totals as out of stock, at order point or stocked. The
 * IsOutOfStock and IsAtCriticalLevel checks add picked units only for consumables.
 */
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    public static class ItemQuantityCalculator
    {
        /// <summary>
        /// Takes a percentage of the order point, defaulting to 100%: level 20 with order point 50
        /// gives 20*50/100 = 10, and a null order point gives 0. The product is computed as a long
        /// and clamped to int range.
        /// </summary>
        public static int CriticalLevel(int? criticalLevel, int? orderPoint) =>
            (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, (long)(criticalLevel ?? 100) * (orderPoint ?? 0) / 100));

        public static int? GetQuantity(
            string itemId,
            ItemType itemType,
            bool IsSerialized,
            IReadOnlyCollection<(string, string, LocationAssignmentRule, Int32)> assignments,
            IReadOnlyCollection<(string, SerializedInstanceStatus?)> serializedItemInstances,
            LocationAssignmentRule rule)
        {
            // Spare parts are counted only under NeedsInventory; any other rule returns null, not
            // zero.
            if (itemType == ItemType.SparePart && rule != LocationAssignmentRule.NeedsInventory)
            {
                return null;
            }

            if (IsSerialized)
            {
                // Groups this item's assignments by their first field, so instances can be matched
                // on that same field.
                var serializedAssignments = assignments
                    .Where(x => x.Item2 == itemId)
                    .ToLookup(x => x.Item1);

                // Drops instances whose first field is null; because Contains only tests the key,
                // duplicate assignments don't double-count an instance.
                var filteredSerializedInstances = serializedItemInstances
                    .Where(x => x.Item1 != null && serializedAssignments.Contains(x.Item1));

                // The rule argument picks the status to count: each rule counts instances with the
                // same-named status, NeedsInventory counts Empty instances, and any other rule
                // gives 0.
                return rule == LocationAssignmentRule.NeedsRepair
                            ? filteredSerializedInstances.Count(x => x.Item2 == SerializedInstanceStatus.NeedsRepair)
                            : rule == LocationAssignmentRule.ForService
                                ? filteredSerializedInstances.Count(x => x.Item2 == SerializedInstanceStatus.ForService)
                                : rule == LocationAssignmentRule.Available
                                    ? filteredSerializedInstances.Count(x => x.Item2 == SerializedInstanceStatus.Available)
                                    : rule == LocationAssignmentRule.NeedsInventory
                                        ? filteredSerializedInstances.Count(x => x.Item2 == SerializedInstanceStatus.Empty)
                                        : 0;
            }

            // Sums the quantities of this item's assignments with this rule; 0 when none match.
            return assignments.Where(x => x.Item2 == itemId && x.Item3 == rule).Select(x => x.Item4).DefaultIfEmpty().Sum();
        }

        public static int? GetPickedQuantity(string deviceId, string itemId, ItemType itemType, IReadOnlyCollection<(string, string, int)> pickedItems)
        {
            // Spare parts give null. For other types, negative picks count as 0 and no matching
            // picks give 0, so picks 3, -2 and 4 sum to 7.
            var pickedItemsForDevice = itemType == ItemType.SparePart ? null : pickedItems.Where(x => x.Item1 == deviceId && x.Item2 == itemId);
            return pickedItemsForDevice?.Select(x => x.Item3 < 0 ? 0 : x.Item3).DefaultIfEmpty().Sum();
        }

        public static bool IsOutOfStock(int quantityInStock, ItemType itemType, int? pickedQuantity)
        {
            // For non-consumables, stock alone must be exactly zero.
            int picked = itemType == ItemType.Consumable ? pickedQuantity ?? 0 : 0;
            return quantityInStock + picked == 0;
        }

        public static bool IsOutOfStock(int quantityInStock, Item item, int? pickedQuantity)
        {
            int picked = item.Type == ItemType.Consumable ? pickedQuantity ?? 0 : 0;
            return quantityInStock + picked == 0;
        }

        public static bool IsAtCriticalLevel(int quantityInStock, Item item, int? pickedQuantity, int criticalLevel, int? minQuantity)
        {
            int picked = item.Type == ItemType.Consumable ? pickedQuantity ?? 0 : 0;
            return quantityInStock + picked <= criticalLevel;
        }

        public static int CalculateTotalQuantity(int quantityInStock, int? pickedQuantity) => quantityInStock + (pickedQuantity ?? 0);

        public static int CalculateQuantityInStock(
            int? newQuantity,
            int? usedQuantity,
            int? refurbishedQuantity) =>
            (newQuantity ?? 0) + (usedQuantity ?? 0) + (refurbishedQuantity ?? 0);

        public static int CalculateMissingToMaxQuantity(
            int maxQuantity,
            int? newQuantity,
            int? usedQuantity,
            int? refurbishedQuantity,
            int? forServiceQuantity,
            int? pickedQuantity) =>
            maxQuantity - (newQuantity ?? 0) - (usedQuantity ?? 0) - (refurbishedQuantity ?? 0) - (forServiceQuantity ?? 0) - (pickedQuantity ?? 0);

        public static int CalculateItemQuantityValue(OverviewQuantity quantity)
        {
            var stockedAndPicked = CalculateTotalQuantity(CalculateQuantityInStock(quantity.NewQuantity, quantity.UsedQuantity, quantity.RefurbishedQuantity), quantity.PickedQuantity);
            // Gives the percentage of the maximum filled by stock plus picks, truncated: 15 of 40
            // gives 37.
            return (int)((double)stockedAndPicked / quantity.MaxQuantity * 100);
        }

        public static ItemQuantityState CalculateItemQuantityState(int quantityInStock, int? pickedQuantity, int criticalLevel, int? minQuantity, int orderPoint)
        {
            int stockedAndpicked = CalculateTotalQuantity(quantityInStock, pickedQuantity);
            // A null minQuantity makes its comparisons false, so only the critical level applies;
            // && binds tighter than ||.
            if (stockedAndpicked <= criticalLevel || quantityInStock < minQuantity)
            {
                return ItemQuantityState.OutOfStock;
            }

            // Stock plus picks 8+2 = 10 with critical 5 and order point 10 is below 12 and above
            // 5, so it counts as AtOrderPoint.
            if (stockedAndpicked < orderPoint * 1.2 && stockedAndpicked > criticalLevel || quantityInStock < minQuantity * 1.2 && quantityInStock >= minQuantity)
            {
                return ItemQuantityState.AtOrderPoint;
            }

            return ItemQuantityState.HasInventory;
        }
    }
}

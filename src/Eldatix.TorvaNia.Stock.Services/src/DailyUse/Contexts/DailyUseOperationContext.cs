/*
 * Per-operation cache of items and stock-location views shared by daily-use contexts. Each getter
 * asks the services only for ids not yet stored, and keeps every answer for the life of the
 * instance, including null for ids that were not found.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;  

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Contexts
{
    public abstract class DailyUseOperationContext
    {
        private readonly IDailyUseItemService _dailyUseItemService;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly ConcurrentDictionary<string, Item> _items;
        private readonly ConcurrentDictionary<string, StockLocationView> _stockLocations;

        protected DailyUseOperationContext(
            IDailyUseItemService dailyUseItemService,
            IDailyUseStockLocationService dailyUseStockLocationService)
        {
            _dailyUseItemService = dailyUseItemService;
            _dailyUseStockLocationService = dailyUseStockLocationService;

            _items = new ConcurrentDictionary<string, Item>();
            _stockLocations = new ConcurrentDictionary<string, StockLocationView>();
        }

        /// <summary>
        /// GetOrAdd stores the result even when SingleOrDefault returns null, so a missing item is
        /// not looked up again in this context.
        /// </summary>
        public Item GetItem(string id) =>
            _items.GetOrAdd(id, _ => _dailyUseItemService.Get().SingleOrDefault(x => x.Id == id));

        /// <summary>
        /// Returns one entry per requested id, in the given order, with null for ids the service
        /// does not return.
        /// </summary>
        public IReadOnlyCollection<Item> GetItems(IReadOnlyCollection<string> itemIds)
        {
            // Only ids not already cached are fetched, and the HashSet collapses duplicates in
            // itemIds.
            var missingItems = new HashSet<string>(itemIds.Where(x => !_items.ContainsKey(x)));
            foreach (var item in _dailyUseItemService.Get().Filter(
                missingItems, x => missingItems.Contains(x.Id), x => x, x => missingItems.Contains(x.Id)))
            {
                _items.GetOrAdd(item.Id, item);
            }

            var result = new List<Item>();
            // Ids still absent after the fetch get null cached. For example, with itemIds [a, b],
            // a already cached and b not found, the result is [itemA, null], and b stays null for
            // later calls.
            result.AddRange(itemIds.Select(x => _items.GetOrAdd(x, _ => null)));
            return result.AsReadOnly();
        }

        public StockLocationView GetStockLocation(string id) =>
            _stockLocations.GetOrAdd(id, _ => _dailyUseStockLocationService.GetView(id));
	}
}

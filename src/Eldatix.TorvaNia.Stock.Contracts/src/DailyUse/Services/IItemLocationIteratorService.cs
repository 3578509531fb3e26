/*
 * Contract for preparing location and inventory lists. Each CalculateGroupIDs overload takes one
 * kind of location or inventory view and returns void. Any result therefore has to reach the
 * caller through the objects passed in. The OrderLocations and OrderInventories overloads take an
 * IEnumerable and return the items as IQueryable. Only the item action and restock overloads take
 * a nullable ManipulationSortType.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemLocationIteratorService
    {
        void CalculateGroupIDs(IEnumerable<ItemLocationForPickView> locations);

        void CalculateGroupIDs(IEnumerable<ItemLocationForWithdrawListView> locations);

        void CalculateGroupIDs(IEnumerable<ItemLocationForItemActionView> locations, ManipulationSortType? sortType);

        void CalculateGroupIDs(IEnumerable<ItemLocationForReturnView> locations);

        void CalculateGroupIDs(IEnumerable<ItemLocationForRestockView> locations, ManipulationSortType? sortType);

        void CalculateGroupIDs(IEnumerable<ItemLocationForAdjustmentView> locations);

        /// <summary>
        /// Inventories are grouped at two levels: single client inventory items and whole client
        /// inventories.
        /// </summary>
        void CalculateGroupIDs(IEnumerable<ClientInventoryItem> locations);

        void CalculateGroupIDs(IEnumerable<ClientInventory> inventories);

        /// <summary>
        /// Each ordering overload matches a grouping overload of the same view type.
        /// ClientInventory is the exception, because it has a grouping overload but no ordering
        /// member.
        /// </summary>
        IQueryable<ItemLocationForPickView> OrderLocations(IEnumerable<ItemLocationForPickView> locationsForPick);

        IQueryable<ItemLocationForReturnView> OrderLocations(IEnumerable<ItemLocationForReturnView> locationsForReturn);

        IQueryable<ItemLocationForItemActionView> OrderLocations(IEnumerable<ItemLocationForItemActionView> locationsForAction, ManipulationSortType? sortType);

        IQueryable<ItemLocationForRestockView> OrderLocations(IEnumerable<ItemLocationForRestockView> locationsForRestock, ManipulationSortType? sortType);

        IQueryable<ItemLocationForWithdrawListView> OrderLocations(IEnumerable<ItemLocationForWithdrawListView> locationsForWithdraw);

        IQueryable<ItemLocationForAdjustmentView> OrderLocations(IEnumerable<ItemLocationForAdjustmentView> locationsForPick);

        /// <summary>
        /// Ordering for client inventory items has its own name rather than being an OrderLocations
        /// overload.
        /// </summary>
        IQueryable<ClientInventoryItem> OrderInventories(IEnumerable<ClientInventoryItem> inventoryItems);
    }
}

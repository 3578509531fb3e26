/*
 * Contract for finding and ordering item locations for item actions on a device. Restock, service
 * and transfer each have their own location lookup. Restock also has variants for creating a list,
 * getting quantities and grouping. The ordering member takes an optional ManipulationSortType,
 * which may be null.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemActionLocationService
    {
        IQueryable<ItemLocationForItemActionView> GetItemLocationsForRestock(string deviceId, ItemRestockQuantity[] itemActions);

        IQueryable<ItemLocationForItemActionView> GetItemLocationsForService(string deviceId, ItemActionForPickView[] itemActions);

        IQueryable<ItemLocationForItemActionView> GetItemLocationsForTransfer(string deviceId, ItemActionForPickView[] itemActions);

        IQueryable<ItemLocationForItemActionView> GetItemLocationsForRestockCreateList(string deviceId, ItemRestockQuantity[] itemActions);

        /// <summary>
        /// Takes an in-memory sequence and returns it as IQueryable.
        /// </summary>
        IQueryable<ItemLocationForItemActionView> GroupAndOrderItemLocations(IEnumerable<ItemLocationForItemActionView> locations, ManipulationSortType? sortType);

        /// <summary>
        /// Returns available quantities per item instead of locations.
        /// </summary>
        IQueryable<ItemAvailableQuantity> GetItemQuantitiesForRestock(string deviceId, ItemRestockQuantity[] itemActions);

        /// <summary>
        /// Unlike GroupAndOrderItemLocations, this takes a device id and an array, and has no sort
        /// type.
        /// </summary>
        IEnumerable<ItemLocationForItemActionView> GroupAndOrderLocationsForRestock(string deviceId, ItemLocationForItemActionView[] itemActions);
    }
}

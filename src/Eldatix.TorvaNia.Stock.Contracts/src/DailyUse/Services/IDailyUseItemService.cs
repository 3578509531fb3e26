/*
 * Read-only item service for daily use that builds pick, service, transfer, return and restock
 * queries per device, plus picks for a user and placement events. Return and restock location
 * lists can be refreshed or regrouped by passing earlier results back into the matching method.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseItemService : IReadOnlyService<Item>
    {
        string[] GetMatchingItemsIds(string itemId);

        /// <summary>
        /// This is the only method here with a default parameter: acceptableStatuses defaults to
        /// null.
        /// </summary>
        IQueryable<AvailableForPickView> GetAvailableForPick(string deviceId, string username, string role,
            string[] caStructure, string locationId, string itemId, string relationItemId,
            AuthenticationInfo authentication,
            ItemStatus[] acceptableStatuses = null);

        IQueryable<AvailableForPickView> GetAvailableForService(string deviceId, string username, string role,
            string[] caStructure, string categoryId, string locationId);

        IQueryable<AvailableForPickView> GetAvailableForTransfer(string deviceId, string username, string role,
            string[] caStructure, string categoryId, string locationId, string itemId);

        /// <summary>
        /// Pick query over items not assigned, scoped by device, user name, role and structure
        /// array.
        /// </summary>
        IQueryable<AvailableForPickView> GetNotAssignedItemsForPick(string deviceId, string username,
            string role, string[] caStructure);

        /// <summary>
        /// Takes views from the available-for-pick queries above, as an array, and returns location
        /// views for pick on the device.
        /// </summary>
        IQueryable<ItemLocationForPickView> GetItemLocationsForPick(string deviceId,
            AvailableForPickView[] views);

        /// <summary>
        /// Builds return locations from returned quantities under one LocationAssignmentRule; its
        /// result can be passed to UpdateItemLocationsForReturn, whose input and output share the
        /// same view type.
        /// </summary>
        IQueryable<ItemLocationForReturnView> GetItemLocationsForReturnCreateList(string deviceId,
            LocationAssignmentRule typeOfReturn, IReadOnlyCollection<PickForReturnView> returnedQuantities);

        IQueryable<ItemLocationForReturnView> UpdateItemLocationsForReturn(
            IEnumerable<ItemLocationForReturnView> locations);

        /// <summary>
        /// This and the next method take the same inputs and return the same view type, so either
        /// result can be passed to GroupAndOrderItemLocationsForRestock.
        /// </summary>
        IQueryable<ItemLocationForRestockView> GetItemLocationsForRestock(string deviceId,
            ItemRestockQuantity[] views);

        IQueryable<ItemLocationForRestockView> GetItemLocationsForRestockCreateList(string deviceId,
            ItemRestockQuantity[] views);

        /// <summary>
        /// Takes restock location views that are already built and returns them as a query of the
        /// same type, scoped by device.
        /// </summary>
        IQueryable<ItemLocationForRestockView> GroupAndOrderItemLocationsForRestock(
            string deviceId, IEnumerable<ItemLocationForRestockView> locations);

        /// <summary>
        /// Returns available item quantities for the same restock inputs that the location methods
        /// take.
        /// </summary>
        IQueryable<ItemAvailableQuantity> GetItemQuantitiesForRestock(string deviceId, ItemRestockQuantity[] itemActions);

        IQueryable<PicksForUserView> GetPicksForUser(string deviceId, string userName);

        /// <summary>
        /// Takes no arguments, unlike the device-scoped queries around it.
        /// </summary>
        IQueryable<ItemLocationAsssigmentForListView> GetItemLocationAsssigmentForListView();

        /// <summary>
        /// Returns an IEnumerable rather than an IQueryable, so any LINQ applied to the result runs
        /// in memory instead of being added to a query.
        /// </summary>
        IEnumerable<ItemLocationCountView> GetItemLocationCountViews(IReadOnlyCollection<string> itemIds, string deviceId);
        /// <summary>
        /// Adding a placement event
        /// </summary>
        /// <param name="locationAssignment">Assignment between location and item</param>
        /// <param name="deviceAssignment">Assignment between item stock location and device</param>
        /// <param name="instanceLotNumbers">Dictionary of serialnumbers and lotnumbers effected in the transaction</param>
        void AddPlacementEvent(ItemLocationAssignmentView locationAssignment,
            ItemDeviceAssignmentView deviceAssignment,
            Dictionary<string, string> instanceLotNumbers);
    }

}

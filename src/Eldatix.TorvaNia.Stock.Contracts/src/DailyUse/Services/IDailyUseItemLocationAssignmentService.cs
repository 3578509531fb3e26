/*
 * Daily-use service for item-location assignments built on the generic daily-use entity service.
 * It adds view lookups, availability and withdraw lists per device, moving stock between
 * locations, and recording placement events.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseItemLocationAssignmentService : IDailyUseEntityService<DailyUseItemLocationAssignment, ItemLocationAssignmentView>
    {
        /// <summary>
        /// Looks up one view by device, item and stock location; the rule parameter is nullable.
        /// </summary>
        ItemLocationAssignmentView GetView(string deviceId, string itemId, string stockLocationId, LocationAssignmentRule? locationAssignmentRule);

        /// <summary>
        /// Single included view found by assignment id, scoped to a device.
        /// </summary>
        ItemLocationAssignmentView GetEntityIncludedView(string id, string deviceId);

        IQueryable<LocationAssignmentView> GetItemAssignmentViews(string deviceId, string itemId, string locationId, LocationAssignmentRule? rule);

        IQueryable<ItemAvailabilityView> GetItemAvailabilityView(string deviceId, string itemId);

        /// <summary>
        /// Multi-item overload of the inherited GetEntitiesViews, where both include flags are
        /// required and includeRelatedEntities defaults to true when omitted.
        /// </summary>
        IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId, string[] itemIds,bool includeLocked, bool includeAllLocations, bool includeRelatedEntities = true);
        /// <summary>
        /// Overload for a single item and location; a call with three string arguments resolves
        /// here, because the array overload needs at least two boolean flags.
        /// </summary>
        IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId, string itemId, string locationId);

        IQueryable<ItemAssignmentStockLocationView> GetItemAssignmentStockLocationViews(string deviceId);

        /// <summary>
        /// Withdraw list for one item on a device; the next method returns the same view type for
        /// one location instead.
        /// </summary>
        IQueryable<ItemLocationForWithdrawListView> GetItemWithdrawList(string deviceId, string itemId);

        IQueryable<ItemLocationForWithdrawListView> GetLocationWithdrawList(string deviceId, string locationId);

        /// <summary>
        /// Returns one withdraw-list entry rather than a query, found by assignment id.
        /// </summary>
        ItemLocationForWithdrawListView GetSettingWithdrawList(string deviceId, string assignmentId);

        /// <summary>
        /// Moves a quantity from an existing assignment view to another location given by id,
        /// carrying a lot number and serial numbers.
        /// </summary>
        void MoveAssignments(string deviceId, ItemLocationAssignmentView fromAssignment,
            string toLocationId, int quantity, string lotNumber, IEnumerable<string> serialNumbers);

        /// <summary>
        /// Adding a placement event
        /// </summary>
        /// <param name="locationAssignment">Assignment between location and item</param>
        /// <param name="deviceAssignment">Assignment between item stock location and device</param>
        /// <param name="quantityBeforeTransaction">Quantity before the transaction</param>
        /// <param name="serialNumbers">List of serialnumbers effected in the transaction</param>
        void AddPlacementEvent(ItemLocationAssignmentView locationAssignment,
            ItemDeviceAssignmentView deviceAssignment, int quantityBeforeTransaction, IEnumerable<string> serialNumbers);

    }
}

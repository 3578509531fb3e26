/*
 * Daily-use entity service for item-device assignments that adds a single view lookup by device
 * and item and assignment views filtered by location.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.DailyUse.QueryParams;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    using Eldatix.TorvaNia.Stock.Lookups;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.DailyUse;

    public interface IDailyUseItemDeviceAssignmentService : IDailyUseEntityService<DailyUseItemDeviceAssignment, ItemDeviceAssignmentView>
    {
        ItemDeviceAssignmentView GetView(string deviceId, string itemId);

        IQueryable<DeviceAssignmentView> GetItemAssignmentsViews(string deviceId, string locationId);
        /// <summary>
        /// Overloads the inherited deviceId-only GetEntitiesIncludedViews with a query-parameter
        /// object.
        /// </summary>
        IQueryable<ItemDeviceAssignmentView> GetEntitiesIncludedViews(ItemDeviceAssignmentQueryParams queryParams);
    }
}

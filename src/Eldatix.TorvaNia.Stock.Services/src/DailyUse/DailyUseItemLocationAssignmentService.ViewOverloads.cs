/*
 * Convenience overloads that each forward to the seven-argument GetEntitiesViews, filling unused
 * filters with null and fixing the three trailing flags, which line up with includeLocked,
 * includeAllLocations and includeRelatedEntities.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        public IQueryable<ItemLocationAssignmentView> GetEntitiesIncludedViews(string deviceId)
        {
            // Passes true for all three flags, so locked rows, all locations and related entities
            // are included.
            return GetEntitiesViews(null, deviceId, null, null, true, true, true);
        }

        public ItemLocationAssignmentView GetEntityIncludedView(string id, string deviceId)
        {
            // SingleOrDefault yields null when nothing matches and throws if the query returns
            // more than one row.
            return GetEntitiesViews(id, deviceId, null, null, true, true, true).SingleOrDefault();
        }

        public IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId, string itemId, string locationId)
        {
            // The single itemId is wrapped in a one-element array, which is the form the item
            // filter takes.
            return GetEntitiesViews(
                null,
                deviceId,
                new[] { itemId },
                locationId,
                true,
                true,
                true);
        }

        /// <summary>
        /// Only the flag values are the caller's here; the id and location filters stay null.
        /// </summary>
        public IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId, string[] itemIds, bool includeLocked, bool includeAllLocations, bool includeRelatedEntities = true)
        {
            return GetEntitiesViews(
                null,
                deviceId,
                itemIds,
                null,
                includeLocked,
                includeAllLocations,
                includeRelatedEntities);
        }
    }
}

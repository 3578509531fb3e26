/*
 * Contract for serialized item instances on a device, adding counts, filtered views and
 * add-or-update to the daily-use entity service. The query members return IQueryable, so callers
 * can compose further filtering before the query runs.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseSerializedItemInstanceService : IDailyUseEntityService<DailyUseSerializedItemInstance, SerializedItemInstanceView>
    {
        IQueryable<SerializedItemCount> GetSerializedInstancesCounts(string deviceId);

        IQueryable<SerializedItemCount> GetSerializedInstancesCounts(string deviceId, string[] itemIds);

        /// <summary>
        /// Like the count overloads above, this comes in two forms: one for the whole device and
        /// one that also takes an array of item ids.
        /// </summary>
        IQueryable<SerializedItemCount> GetSerializedInstancesNotLockedForServiceCounts(string deviceId);

        IQueryable<SerializedItemCount> GetSerializedInstancesNotLockedForServiceCounts(string deviceId, string[] itemIds);

        /// <summary>
        /// Both filters are optional and default to null.
        /// </summary>
        IQueryable<SerializedItemInstanceView> GetEntitiesViews(string deviceId, string[] itemIds = null, string[] stockLocationIds = null);

        /// <summary>
        /// Takes a SerializedItemInstanceFilter object instead of separate id arrays.
        /// </summary>
        IQueryable<SerializedItemInstanceView> GetEntitiesIncludedViews(string deviceId, SerializedItemInstanceFilter filter);

        SerializedItemInstanceView AddOrUpdate(SerializedItemInstanceView view);
    }
}

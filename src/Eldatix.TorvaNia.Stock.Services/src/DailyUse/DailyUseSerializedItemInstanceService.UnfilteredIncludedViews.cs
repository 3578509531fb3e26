using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Logic relating to Daily Use Serialized Item Instance items.
    /// </summary>
    public partial class DailyUseSerializedItemInstanceService : StockEntityService<DailyUseSerializedItemInstance>,
                                                                 IDailyUseSerializedItemInstanceService
    {
        /// <summary>
        /// Returns the serialized item instance views known to the given device, with no extra
        /// filter applied.
        /// </summary>
        public IQueryable<SerializedItemInstanceView> GetEntitiesIncludedViews(string deviceId)
        {
            // Passing no filter leaves the device's views unfiltered.
            return GetEntitiesIncludedViews(deviceId, null);
        }
    }
}

/*
 * Contract with one operation that prunes an item on a device and returns a PruneAssignmentResult.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUsePruneService
    {
        PruneAssignmentResult Prune(string deviceId, string itemId);
    }
}

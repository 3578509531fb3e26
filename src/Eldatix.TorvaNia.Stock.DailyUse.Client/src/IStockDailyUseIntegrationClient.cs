using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Integration;

namespace Eldatix.TorvaNia.Stock.DailyUse.Client
{
    /// <summary>
    /// Client of the daily-use stock integration calls (StockDailyUseIntegration controller): the Trajectory
    /// transactions and notifications, and the synchronization of a storage device's access and assignments.
    /// </summary>
    public interface IStockDailyUseIntegrationClient
    {
        Task ConsumeTrajectoryTransactionAsync(StockTrajectoryTransaction transaction);

        Task ConsumeTrajectoryQuantityChangedAsync(TrajectoryQuantityChangedNotification notification);

        Task ConsumeTrajectoryLowQuantityAsync(TrajectoryLowQuantityNotification notification);

        Task SynchronizeDeviceAccessAsync(string storageDeviceId);

        Task SynchronizeStorageDeviceAssignmentsAsync(string storageDeviceId);
    }
}

/*
 * Consumes three kinds of trajectory messages: vending transactions and quantity-changed
 * notifications synchronously, and low-quantity notifications asynchronously through a returned
 * Task.
 */
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Integration;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration
{
    public interface ITrajectoryConsumptionService
    {
        void ConsumeVendingTransaction(StockTrajectoryTransaction transaction);
        void ConsumeQuantityChangedNotification(TrajectoryQuantityChangedNotification notification);
        Task ConsumeLowQuantityNotificationAsync(TrajectoryLowQuantityNotification notification);
    }
}

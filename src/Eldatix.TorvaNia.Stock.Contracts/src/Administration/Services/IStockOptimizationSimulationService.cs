/*
 * Starts a simulation from a result id and reads its StockLevelInTime array by task id.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IStockOptimizationSimulationService
    {
        string Start(string resultId);

        StockLevelInTime[] Result(string taskId);
    }
}

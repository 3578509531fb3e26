using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by StockOptimizationResultMongoDbRepository.
    /// </summary>
    public interface IStockOptimizationResultRepository : IRepository<StockOptimizationResult>
    {
        void AddForItem(string taskId, string itemId, string deviceId, StockOptimizationResult result, bool isSimulation = false);

        StockOptimizationResult[] GetResult(string taskId);

        StockOptimizationResult[] GetSimulationResult(string taskId);

        void UpdateResults(string taskId, StockOptimizationResult[] resultData);

        void UpdateSimulationResults(string simulationTaskId, StockOptimizationResult[] simulations, string optimizationtaskId, StockOptimizationResult[] optimizations);
    }
}

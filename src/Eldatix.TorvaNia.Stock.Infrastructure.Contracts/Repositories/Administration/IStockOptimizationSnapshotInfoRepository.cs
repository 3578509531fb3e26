using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by StockOptimizationSnapshotInfoMongoDbRepository.
    /// </summary>
    public interface IStockOptimizationSnapshotInfoRepository : IRepository<StockOptimizationSnapshotInfo>
    {
        void AddInfo(string taskId, StockOptimizationSnapshotInfo info);

        void AddSummary(string taskId, StockOptimizationResult[] resultData);

        bool IsResultAvailable(string taskId);

        StockOptimizationSnapshotInfo GetInfo(string taskId);
    }
}

using System;
using System.Linq;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.DocumentDb
{
    /// <summary>
    /// The Cosmos DB counterpart of StockOptimizationSnapshotInfoMongoDbRepository: one snapshot
    /// info per optimization task, looked up by the task id, in the "stock-optimization" collection.
    /// </summary>
    sealed class StockOptimizationSnapshotInfoDocumentDbRepository : CustomerDocumentDbRepository<StockOptimizationSnapshotInfo>, IStockOptimizationSnapshotInfoRepository
    {
        public StockOptimizationSnapshotInfoDocumentDbRepository(IDocumentDbClientFactory clientFactory)
            : base(clientFactory, CosmosCollections.StockOptimization)
        { }

        public void AddInfo(string taskId, StockOptimizationSnapshotInfo info)
        {
            if (info == null)
            {
                return;
            }

            Add(info);
        }

        public void AddSummary(string taskId, StockOptimizationResult[] resultData)
        {
            var dbEntity = Get(taskId);
            if (dbEntity != null)
            {
                dbEntity.TotalNumberOfItems = resultData.Count();
                dbEntity.ProcessedNumberOfItems = resultData.Count(x => x.IsSucceeded);
                dbEntity.FailedNumberOfItems = resultData.Count(x => !x.IsSucceeded);
                Update(dbEntity, taskId);
            }
        }

        public bool IsResultAvailable(string taskId)
        {
            try
            {
                var dbEntity = Get(taskId);

                return dbEntity.TotalNumberOfItems.HasValue && dbEntity.ProcessedNumberOfItems.HasValue && dbEntity.FailedNumberOfItems.HasValue;
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error checking of stock optimization result availability: {ex}");
                return false;
            }
        }

        public StockOptimizationSnapshotInfo GetInfo(string taskId)
        {
            try
            {
                return Get(taskId);
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error getting stock optimization info: {ex}");
                return null;
            }
        }
    }
}

using System;
using System.Linq;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.DocumentDb
{
    /// <summary>
    /// The Cosmos DB counterpart of StockOptimizationResultMongoDbRepository: results tied to their
    /// run through TaskId, in the "stock-optimization" collection.
    /// </summary>
    sealed class StockOptimizationResultDocumentDbRepository : CustomerDocumentDbRepository<StockOptimizationResult>, IStockOptimizationResultRepository
    {
        public StockOptimizationResultDocumentDbRepository(IDocumentDbClientFactory clientFactory)
            : base(clientFactory, CosmosCollections.StockOptimization)
        { }

        public void AddForItem(string taskId, string itemId, string deviceId, StockOptimizationResult result, bool isSimulation = false)
        {
            if (result == null)
            {
                return;
            }

            result.TaskId = taskId;
            Add(result);
        }

        public StockOptimizationResult[] GetResult(string taskId)
        {
            return GetResultInternal(taskId);
        }

        public StockOptimizationResult[] GetSimulationResult(string taskId)
        {
            return GetResultInternal(taskId);
        }

        public void UpdateResults(string taskId, StockOptimizationResult[] resultData)
        {
            UpdateResultsInternal(taskId, resultData);
        }

        public void UpdateSimulationResults(string simulationTaskId, StockOptimizationResult[] simulations, string optimizationtaskId, StockOptimizationResult[] optimizations)
        {
            if (!string.IsNullOrEmpty(simulationTaskId))
            {
                UpdateResultsInternal(simulationTaskId, simulations);
            }

            if (optimizations != null && !string.IsNullOrEmpty(optimizationtaskId))
            {
                UpdateResultsInternal(optimizationtaskId, optimizations, preserveVersion: true);
            }
        }

        private StockOptimizationResult[] GetResultInternal(string taskId)
        {
            try
            {
                return Get().Where(x => x.TaskId == taskId).ToArray();
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error getting stock optimization result for task {taskId}: {ex}");
                return null;
            }
        }

        private void UpdateResultsInternal(string taskId, StockOptimizationResult[] resultData, bool preserveVersion = false)
        {
            if (resultData == null)
            {
                return;
            }

            var dbEntities = GetResult(taskId).ToDictionary(x => (x.ItemExternalId, x.DeviceId));

            foreach (var item in resultData)
            {
                dbEntities.TryGetValue((item.ItemExternalId, item.DeviceId), out var dbEntity);
                if (dbEntity != null && dbEntity.Version != item.Version)
                {
                    throw new Exception(ExceptionMessages.StandardOperationFailedMessage.ToString(), new System.Data.Entity.Core.OptimisticConcurrencyException($"Stock optimization result for item = {item.ItemExternalId} and device = {item.DeviceId} (task = {taskId}) has been unexpectly updated."));
                }

                item.Version = preserveVersion
                    ? item.Version
                    : item.Version + 1;

                Update(item, item.Id);
            }
        }
    }
}

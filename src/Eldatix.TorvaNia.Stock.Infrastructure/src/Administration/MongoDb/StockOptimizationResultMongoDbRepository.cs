/*
 * Keeps stock optimization results in MongoDB, grouped by task id. Reads load every result of a
 * task through GetResultInternal. Updates merge an incoming array into the stored set keyed by
 * item external id and device id: new pairs are inserted and existing ones replaced after an
 * optimistic version check. Simulation and optimization results go through the same repository and
 * differ only by task id.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.MongoDb
{
    sealed class StockOptimizationResultMongoDbRepository : CustomerMongoRepository<StockOptimizationResult>, IStockOptimizationResultRepository
    {
        public StockOptimizationResultMongoDbRepository(IMongoClient mongoDbClient)
            : base(mongoDbClient)
        { }

        /// <summary>
        /// Only taskId and result are used; a null result is skipped without error.
        /// </summary>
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

        /// <summary>
        /// Runs the same task-filtered query as GetResult, so the task id alone tells simulation
        /// results apart.
        /// </summary>
        public StockOptimizationResult[] GetSimulationResult(string taskId)
        {
            return GetResultInternal(taskId);
        }

        public void UpdateResults(string taskId, StockOptimizationResult[] resultData)
        {
            UpdateResultsInternal(taskId, resultData);
        }

        /// <summary>
        /// Each half runs only when its task id is given; an empty simulation id skips the
        /// simulation update, and a null array or empty id skips the optimization update.
        /// </summary>
        public void UpdateSimulationResults(string simulationTaskId, StockOptimizationResult[] simulations, string optimizationtaskId, StockOptimizationResult[] optimizations)
        {
            if (!string.IsNullOrEmpty(simulationTaskId))
            {
                UpdateResultsInternal(simulationTaskId, simulations);
            }

            if (optimizations != null && !string.IsNullOrEmpty(optimizationtaskId))
            {
                // Keeps the optimization versions unchanged, so writing them here does not bump
                // versions that a later update will check.
                UpdateResultsInternal(optimizationtaskId, optimizations, preserveVersion: true);
            }
        }

        /// <summary>
        /// Any error while querying is logged and turns into a null result instead of an exception.
        /// </summary>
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

            // ToDictionary throws if two stored results of the task share the same item external
            // id and device id.
            var dbEntities = GetResult(taskId).ToDictionary(x => (x.ItemExternalId, x.DeviceId));

            foreach (var item in resultData)
            {
                var dbEntity = dbEntities.ContainsKey((item.ItemExternalId, item.DeviceId)) ? dbEntities[(item.ItemExternalId, item.DeviceId)] : null;
                // Optimistic concurrency: the incoming item must carry the version it was read
                // with; if stored Version is 4 and the item says 3, the whole update stops with an
                // exception, and earlier items stay written.
                if (dbEntity != null && dbEntities[(item.ItemExternalId, item.DeviceId)].Version != item.Version)
                {
                    throw new Exception(ExceptionMessages.StandardOperationFailedMessage.ToString(), new System.Data.Entity.Core.OptimisticConcurrencyException($"Stock optimization result for item = {item.ItemExternalId} and device = {item.DeviceId} (task = {taskId}) has been unexpectly updated."));
                }

                // Example: stored and incoming Version 3 is saved as 4; with preserveVersion it
                // stays 3.
                item.Version = preserveVersion 
                    ? item.Version 
                    : item.Version + 1;

                // Pairs not yet stored are inserted under this task; existing ones are replaced in
                // place using the stored document's Id.
                if (dbEntity == null)
                {
                    item.TaskId = taskId;
                    Add(item);
                }
                else
                {
                    Update(item, dbEntity.Id);
                }
            }
        }
    }
}

/*
 * Starts a stock optimisation simulation for one result of the customer's current optimisation
 * task and reads simulation output back. Start finds the task through the base class, loads all
 * results and the chosen one, builds parameters from the task's snapshot info and the matching
 * device assignment, and queues a simulation task with those parameters as JSON. It then writes
 * the results back, re-reading them once on a concurrency conflict. Result reads a simulation's
 * output by task ID. A failed simulation read is logged and becomes null.
 */
using System;
using System.Data.Entity.Core;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class StockOptimizationSimulationService : StockOptimizationServiceBase, IStockOptimizationSimulationService
    {
        public StockOptimizationSimulationService(ITasksService tasksService,
            IItemDeviceAssignmentRepository deviceAssignmentRepo,
            IStockOptimizationSnapshotInfoRepository stockOptimizationInfoRepo,
            IStockOptimizationResultRepository stockOptimizationResultRepo) : base(tasksService, deviceAssignmentRepo,
            stockOptimizationInfoRepo, stockOptimizationResultRepo)
        {
        }

        /// <summary>
        /// Reads the results, starts the simulation task, then writes the results back. Only one
        /// concurrency retry is made; a second failure propagates to the caller.
        /// </summary>
        public string Start(string resultId)
        {
            var task = GetLatestForCustomer();

            // A missing task stops here, before any result or assignment is read.
            if (task == null)
                throw new Exception("Stock optimization task does not exist");

            (StockOptimizationResult[] optimizationResultData, StockOptimizationResult result) =
                GetResultsForItem(task.Id.ToString(), resultId);

            var currentOptimizationInfo = GetInfo(task.Id.ToString());

            // Throws when no assignment matches the result's item external ID and device, so the
            // parameters always come from a stored assignment.
            var assignment = GetAssignment(result);

            // Item and device are copied from the assignment, while the period and ordering days
            // come from the snapshot info of the optimisation run.
            var parameters = new StockOptimizationSimulationParams
            {
                From = currentOptimizationInfo.From,
                To = currentOptimizationInfo.To,
                ItemExternalId = assignment.Item.ExternalId,
                DeviceId = assignment.DeviceId,
                OrderingDays = currentOptimizationInfo.OrderingDays,
                TimePeriod = NumberOfDays(currentOptimizationInfo.From, currentOptimizationInfo.To)
            };

            // Created before the results are saved, so the new task exists even if the save below
            // fails.
            var newTaskId = _tasksService.EnsureTask(nameof(RunnableTasks.StockOptimizationSimulation),
                JsonConvert.SerializeObject(parameters),
                Thread.CurrentPrincipal.GetUserName(),
                Thread.CurrentPrincipal.GetCustomerId());

            try
            {
                // Writes back the array read at the start of Start. On a conflict it is read
                // again, so the write uses the current stored state.
                UpdateResult(task.Id.ToString(), optimizationResultData);
            }
            catch (Exception ex) when (IsConcurrencyException(ex))
            {
                StockEventSource.AdministrationLog.Failure($"Concurrency exception when starting simulation: {ex}");

                (optimizationResultData, _) = GetResultsForItem(task.Id.ToString(), resultId);

                UpdateResult(task.Id.ToString(), optimizationResultData);
            }

            return newTaskId.ToString();
        }

        /// <summary>
        /// A failed read becomes null in GetResult, and the lookup then throws the not-found
        /// exception, so Start never continues without both values.
        /// </summary>
        private (StockOptimizationResult[], StockOptimizationResult) GetResultsForItem(string taskId, string resultId)
        {
            var optimizationResultData = GetResult(taskId);

            var result = GetOptimizationResultForItem(taskId, optimizationResultData, resultId);

            return (optimizationResultData, result);
        }

        private bool IsConcurrencyException(Exception ex)
        {
            // A concurrency conflict is recognised only by the StandardOperationFailedMessage the
            // result repositories throw, wrapping an OptimisticConcurrencyException.
            return ex.Message == ExceptionMessages.StandardOperationFailedMessage.ToString() && ex.InnerException != null &&
                   ex.InnerException is OptimisticConcurrencyException;
        }

        public StockLevelInTime[] Result(string taskId)
        {
            var simulationResult = GetSimulationResult(taskId);

            // Only the first simulation result counts. Null when there is none or the read failed.
            return simulationResult?.FirstOrDefault()?.SafetyStockLevels;
        }

        private int NumberOfDays(DateTimeOffset from, DateTimeOffset to)
        {
            // Example: From at 00:00 on day 1 and To one tick before midnight ending day 7 span 6
            // days 23:59:59.9999999. Days truncates this to 6, and adding 1 gives 7.
            return to.Subtract(from).Days + 1;
        }

        private StockOptimizationResult[] GetSimulationResult(string taskId)
        {
            try
            {
                // Unlike Start's reads, this path is not tied to the current customer's task. It
                // uses whatever task ID the caller passes.
                return _optimizationResultRepo.GetSimulationResult(taskId);
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error getting stock optimization simulation result: {ex}");
                return null;
            }
        }
    }
}

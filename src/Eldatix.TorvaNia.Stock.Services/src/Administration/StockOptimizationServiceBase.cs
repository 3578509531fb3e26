/*
 * Base class for stock optimization services. It finds the current customer's stock-optimization
 * task, reads snapshot info and per-item results for a task ID, and writes results back. It also
 * resolves the device assignment behind a result and computes a day-aligned date window converted
 * through a time zone. The customer comes from Thread.CurrentPrincipal, so callers must run with
 * that principal set. Reads log failures and return null, while writes log failures and rethrow.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public abstract class StockOptimizationServiceBase
    {
        protected readonly ITasksService _tasksService;
        protected readonly IStockOptimizationSnapshotInfoRepository _optimizationInfoRepo;
        protected readonly IStockOptimizationResultRepository _optimizationResultRepo;
        protected readonly IItemDeviceAssignmentRepository _deviceAssignmentRepo;

        public StockOptimizationServiceBase(
            ITasksService tasksService,
            IItemDeviceAssignmentRepository deviceAssignmentRepo,
            IStockOptimizationSnapshotInfoRepository stockOptimizationInfoRepo,
            IStockOptimizationResultRepository optimizaationResultRepo
        )
        {
            _tasksService = tasksService;
            _deviceAssignmentRepo = deviceAssignmentRepo;
            _optimizationInfoRepo = stockOptimizationInfoRepo;
            _optimizationResultRepo = optimizaationResultRepo;
        }

        public StockOptimizationSnapshotInfo GetInfo(string taskId)
        {
            return _optimizationInfoRepo.GetInfo(taskId);
        }

        public string GetCurrentTaskId()
        {
            var task = GetLatestForCustomer();

            // Yields null when the customer has no stock-optimization task, so callers must handle
            // a missing task ID.
            return task?.Id.ToString();
        }

        protected TaskEntry GetLatestForCustomer()
        {
            var currentUserCustomerId = Thread.CurrentPrincipal.GetCustomerId();

            // SingleOrDefault returns null when no task matches but throws if the customer has
            // more than one task with this name.
            var task = _tasksService.Get().SingleOrDefault(x =>
                x.Name == nameof(RunnableTasks.StockOptimization) && x.CustomerId == currentUserCustomerId);

            return task;
        }

        protected StockOptimizationResult[] GetResult(string taskId)
        {
            try
            {
                // On any repository failure the error is logged and null is returned instead of
                // throwing; GetOptimizationResultForItem turns that null into its not-found
                // exception.
                return _optimizationResultRepo.GetResult(taskId);
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error getting stock optimization result: {ex}");
                return null;
            }
        }

        protected StockOptimizationResult GetOptimizationResultForItem(string taskId,
            StockOptimizationResult[] currentResults, string resultId)
        {
            // A null currentResults triggers a repository read, letting callers that already hold
            // the array avoid a second fetch; an empty array is used as is and ends in the
            // not-found exception.
            var results = currentResults ?? GetResult(taskId);
            var result = results?.FirstOrDefault(x => x.Id == resultId);

            if (result == null)
                throw new Exception($"No stock optimization result was found with ID '{resultId}'");

            return result;
        }

        protected void UpdateResult(string taskId, StockOptimizationResult[] optimizationResultData)
        {
            try
            {
                _optimizationResultRepo.UpdateResults(taskId, optimizationResultData);
            }
            catch (Exception ex)
            {
                // The customer ID is read only to enrich the log message.
                var currentUserCustomerId = Thread.CurrentPrincipal.GetCustomerId();

                StockEventSource.AdministrationLog.Failure(
                    $"Error updating stock optimization result for customer '{currentUserCustomerId}' (task ID = '{taskId}'): {ex}");
                // Rethrowing with a bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        protected ItemDeviceAssignment GetAssignment(StockOptimizationResult result)
        {
            // Matches on the item's external ID plus the device ID; if several assignments match,
            // the first one is used.
            var assignment = _deviceAssignmentRepo.Get().FirstOrDefault(a =>
                a.Item.ExternalId == result.ItemExternalId && a.DeviceId == result.DeviceId);

            if (assignment == null)
                throw new Exception(
                    $"Device assignment for item '{result.ItemExternalId}' and device '{result.DeviceId}' does not exist");

            return assignment;
        }

        protected static void CalculateOptimizationPeriod(out DateTimeOffset from, out DateTimeOffset to, int timePeriod, TimeZoneInfoView timeZone)
        {
            // Example: with timePeriod 7 and today being day D, initialDate falls on D-6. From
            // becomes midnight UTC of D-6, and to becomes one tick before midnight of D+1, so the
            // window spans seven whole days including today. With timePeriod 1 it is just today.
            var initialDate = DateTimeOffset.UtcNow.AddDays(-1 * (timePeriod - 1));

            from = new DateTimeOffset(
                initialDate.Year,
                initialDate.Month,
                initialDate.Day,
                0,
                0,
                0,
                TimeSpan.Zero);
            // Subtracting one tick makes the upper bound inclusive without reaching the next day's
            // midnight.
            to = from.AddDays(timePeriod).AddTicks(-1);

            // Both boundaries are passed through GetUtcDateTime with the zone's ID and
            // daylight-saving flag, after the day-aligned window has been built.
            from = from.GetUtcDateTime(timeZone.Id, timeZone.SupportDaylightSaving);

            to = to.GetUtcDateTime(timeZone.Id, timeZone.SupportDaylightSaving);
        }
    }
}

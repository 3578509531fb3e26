/*
 * Downloads matching items by running a chain of workflows and then books the next run of the same
 * task. DoWorkAsync reads the previous download time from Parameter and starts the download
 * workflow with it and the current time. ExecuteAsync then keeps running each NextWorkflow until
 * one returns none. Any exception is turned into a failed result text. DoCleanUpAsync adds a new
 * changes-only task due one synchronization period from now, and treats a primary key violation as
 * meaning a run is already booked.
 */
using Autofac;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;
using Eldatix.TorvaNia.Workflows.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed class SynchronizeMatchingItemsTask : AsyncWorkflowTask
    {
        private readonly IWorkflowFactory _workflowFactory;
        private readonly IDateTimeService _dateTimeService;
        private readonly Func<ILifetimeScope> _lifetimeScopeFactory;

        /// <summary>
        /// Read once when the type is initialized, then passed to every download workflow built by
        /// this task.
        /// </summary>
        private static readonly string _appVersionString = ApplicationConfiguration.GetApplicationVersion();
        private static readonly TimeSpan CloudSynchronizationTimePeriod = TimeSpan.FromMinutes(15);
        private static readonly TimeSpan OnPremSynchronizationTimePeriod = TimeSpan.FromHours(6);
        /// <summary>
        /// Chosen once, on first use of the type. On-premise installations get a 6 hour gap and all
        /// others a 15 minute gap, so a later change to ConnectivitySettings has no effect on this
        /// value.
        /// </summary>
        private static readonly TimeSpan SynchronizationTimePeriod = ConnectivitySettings.Instance.IsOnPremise ? OnPremSynchronizationTimePeriod : CloudSynchronizationTimePeriod;

        public SynchronizeMatchingItemsTask(
            Guid id,
            string userName,
            string parameter,
            IWorkflowFactory workflowFactory,
            IDateTimeService dateTimeService,
            Func<ILifetimeScope> lifetimeScopeFactory)
            : base(id, userName, parameter)
        {
            _workflowFactory = workflowFactory;
            _dateTimeService = dateTimeService;
            _lifetimeScopeFactory = lifetimeScopeFactory;
        }

        public override string Name => RunnableTasks.SynchronizeMatchingItems.ToString();

        protected override async Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken)
        {
            try
            {
                var current = _dateTimeService.GetUtcNow();
                // Parameter holds the timestamp of the previous download. Null or empty gives
                // DateTimeOffset.MinValue, the earliest possible date. A string that can't be
                // parsed throws FormatException, and the catch below turns it into a failed
                // result.
                var previousDownloadEtag = string.IsNullOrEmpty(Parameter) ? DateTimeOffset.MinValue : DateTimeOffset.Parse(Parameter);
                // The 0 and "-" arguments are passed as they stand. ExecuteAsync runs the returned
                // workflow and every follow-up workflow before this line completes.
                await ExecuteAsync(_workflowFactory.GetDownloadMatchingItemsWorkflow(0, "-", _appVersionString, previousDownloadEtag, current), cancellationToken);
            }
            catch (Exception exception)
            {
                // Every exception, cancellation included, ends here with its full text; IsSuccess
                // keeps its default of false.
                return new WorkflowTaskResult { Result = $"Synchronization of matching items failed: {exception}" };
            }

            return new WorkflowTaskResult { Result = $"Synchronization of matching items completed", IsSuccess = true };
        }

        protected override Task DoCleanUpAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A fresh scope per call, so the ITasksService resolved below is disposed when the
                // try block ends.
                using var scope = _lifetimeScopeFactory.Invoke();

                var tasksService = scope.Resolve<ITasksService>();
                // Worked example: in a cloud installation at 10:00 UTC, the next run is due at
                // 10:15 UTC.
                var synchronizeAt = DateTimeOffset.UtcNow.Add(SynchronizationTimePeriod);
                // Scheduled runs ask for changes only, not a full download.
                tasksService.AddSynchronizeMatchingItemsTask(changesOnly: true, synchronizeAt);
                StockEventSource.DailyUseInstanceLog.MatchingItemsSynchronizationScheduled(synchronizeAt.ToString());
            }
            catch (Exception exception) when (exception.IsPrimaryKeyConstraintsValidationException())
            {
                StockEventSource.DailyUseInstanceLog.MatchingItemsSynchronizationAlreadyScheduled();
            }
            catch (Exception exception)
            {
                // Other failures are only logged, so cleanup never throws to its caller.
                StockEventSource.DailyUseInstanceLog.MatchingItemsSynchronizationSchedulingFailed(exception.ToString());
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Awaits the first workflow, then runs each result's NextWorkflow in turn with the same
        /// token. It returns the first result whose NextWorkflow is null.
        /// </summary>
        private async Task<T> ExecuteAsync<T>(IExecResultCommand<T> workflow, CancellationToken token)
            where T : IRecursiveWorkflowResult<T>
        {
            var result = await workflow.ExecuteAsync(token).ConfigureAwait(false);
            while (result.NextWorkflow != null)
            {
                result = await result.NextWorkflow.ExecuteAsync(token).ConfigureAwait(false);
            }

            return result;
        }
    }
}

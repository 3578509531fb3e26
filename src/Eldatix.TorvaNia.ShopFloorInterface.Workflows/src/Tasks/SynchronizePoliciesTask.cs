/*
 * Downloads policies through one workflow call and then queues its own next run six hours later.
 * DoWorkAsync turns any exception into an unsuccessful result that carries the exception text.
 * DoCleanUpAsync opens a fresh lifetime scope, resolves the task service from it and queues the
 * follow-up run. Scheduling failures there are logged, not thrown.
 */
using Autofac;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    /// <summary>
    /// Downloads policies and reschedules itself every six hours, whether on premise or in the
    /// cloud.
    /// </summary>
    internal sealed class SynchronizePoliciesTask : AsyncWorkflowTask
    {
        private readonly IWorkflowFactory _workflowFactory;
        private readonly IDateTimeService _dateTimeService;
        private readonly Func<ILifetimeScope> _lifetimeScopeFactory;

        /// <summary>
        /// Read once per process when the type initializes, then passed as the version argument to
        /// the workflow factory.
        /// </summary>
        private static readonly string _appVersionString = ApplicationConfiguration.GetApplicationVersion();
        private static readonly TimeSpan SynchronizationTimePeriod = TimeSpan.FromHours(6);

        /// <summary>
        /// The parameter string goes only to the base class and is not read here.
        /// </summary>
        public SynchronizePoliciesTask(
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

        public override string Name => RunnableTasks.SynchronizePolicies.ToString();

        protected override async Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Runs a single workflow. Any NextWorkflow it returns is not followed here.
                await _workflowFactory.GetDownloadPoliciesWorkflow(0, "-", _appVersionString).ExecuteAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Failures become a result carrying the full exception text instead of
                // propagating.
                return new WorkflowTaskResult { Result = $"Synchronization of policies failed: {exception}" };
            }

            // IsSuccess is set only on this path. The failure result leaves it at its default.
            return new WorkflowTaskResult { Result = $"Synchronization of policies completed", IsSuccess = true };
        }

        protected override Task DoCleanUpAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The scope is created per cleanup and disposed when the try block exits, so the
                // resolved service does not outlive this call.
                using var scope = _lifetimeScopeFactory.Invoke();

                var tasksService = scope.Resolve<ITasksService>();
                // Example: finishing at 10:00 UTC schedules the next run for 16:00.
                var synchronizeAt = DateTimeOffset.UtcNow.Add(SynchronizationTimePeriod);
                // Queueing a run that already exists throws a primary key violation, which the
                // first catch filter below handles.
                tasksService.AddSynchronizePoliciesTask(synchronizeAt);
                StockEventSource.DailyUseInstanceLog.PoliciesSynchronizationScheduled(synchronizeAt.ToString());
            }
            catch (Exception exception) when (exception.IsPrimaryKeyConstraintsValidationException())
            {
                // A primary key violation means a run is already queued, so this is not treated as
                // an error.
                StockEventSource.DailyUseInstanceLog.PoliciesSynchronizationAlreadyScheduled();
            }
            catch (Exception exception)
            {
                // Any other failure is only logged, so cleanup never throws, but no next run is
                // queued and the cycle stops until something else schedules it.
                StockEventSource.DailyUseInstanceLog.PoliciesSynchronizationSchedulingFailed(exception.ToString());
            }

            // All the work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}

using System;
using Autofac;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public partial class DailyUseTasksWorkerRunner
    {
        /// <summary>
        /// The tasks' own container: the tasks open their lifetime scopes in it.
        /// </summary>
        private static readonly Lazy<IContainer> TasksContainer = new Lazy<IContainer>(() => DailyUseTaskContainerBuilder.Build(isPerRequest: false));

        /// <summary>
        /// The task that runs a queued entry, chosen by the entry's name.
        /// </summary>
        internal static AsyncWorkflowTask CreateWorkflowTask(
            TaskEntry task,
            IDateTimeService dateTimeService,
            ISynchronizationWorkerFactory synchronizationWorkerFactory,
            IDeviceVerificationService deviceVerificationService,
            IWorkflowFactory workflowFactory,
            IStockAdministrationClientFactory stockAdministrationClientFactory)
        {
            Func<ILifetimeScope> lifetimeScopeFactory = () => TasksContainer.Value.BeginLifetimeScope();

            if (task.Name == RunnableTasks.SynchronizeTask.ToString())
            {
                return new SynchronizeTask(task.Id, task.UserName, task.Parameter, lifetimeScopeFactory, synchronizationWorkerFactory, dateTimeService, deviceVerificationService, stockAdministrationClientFactory);
            }

            if (task.Name == RunnableTasks.SynchronizeMatchingItems.ToString())
            {
                return new SynchronizeMatchingItemsTask(task.Id, task.UserName, task.Parameter, workflowFactory, dateTimeService, lifetimeScopeFactory);
            }

            if (task.Name == RunnableTasks.SynchronizePolicies.ToString())
            {
                return new SynchronizePoliciesTask(task.Id, task.UserName, task.Parameter, workflowFactory, dateTimeService, lifetimeScopeFactory);
            }

            if (task.Name == RunnableTasks.SendEmailTask.ToString())
            {
                // The task keeps its tasks service for the whole run (it queues its own retry).
                var scope = lifetimeScopeFactory();
                return new SendEmailTask(task.Id, task.UserName, task.Parameter, scope.Resolve<ITasksService>(), scope.Resolve<IBlobClient>());
            }

            throw new InvalidOperationException($"No task runs the entries named '{task.Name}'.");
        }
    }
}

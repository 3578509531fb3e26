/*
 * Turns a demo customer into a live one by wiping its data. For transition types 1 and 4, the
 * command chain waits for device synchronization to finish, deletes the data of every
 * customer-deletable repository in two containers, then removes the customer's blobs, with start
 * and completed logs around it. For any other type only the two log steps are added, so the timer
 * never runs and the completed log reports a zero elapsed time. Each step runs after the one
 * before it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Controllers;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Controllers;
using Eldatix.TorvaNia.Workflows;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.DemoConversion
{
    class DemoToLiveTransitionWorkflow : Workflow
    {
        private readonly IWorkflowFactory workflowFactory;
        private readonly int customerId;
        private readonly string userName;
        private readonly int transitionType;

        public DemoToLiveTransitionWorkflow(IWorkflowFactory workflowFactory, int customerId, string userName, int transitionType)
        {
            this.workflowFactory = workflowFactory;
            this.customerId = customerId;
            this.userName = userName;
            this.transitionType = transitionType;
        }

        public IExecCommand GetWorkflow()
        {
            var workflow = new CommandSuccessorConnector();
            var timer = new Stopwatch();

            SetLogContext(nameof(DemoToLiveTransitionWorkflow), string.Empty, this.customerId);

            workflow.Add(new LogCommand(() =>
            {
                LoggingContext.Log.DemoToLiveTransitionStarted(customerId);
            }));

            // Only types 4 and 1 add the clean-up steps; the start and completion logs are added
            // for every type.
            if (transitionType == 4 || transitionType == 1)
            {
                workflow.Add(new ExecuteActionCommand(token =>
                {
                    timer.Start();
                }));

                workflow.Add(new OnExceptionCommand(true, TraceException));

                workflow.Add(new ExecuteActionCommand(token =>
                {
                    // The async wait is blocked on synchronously inside the command action.
                    // Cancelling the token makes Wait throw OperationCanceledException and ends
                    // the step.
                    WaitForDeviceSyncCompletionAsync(token).Wait(token);
                }));

                // Repositories from the stock daily-use container are cleared first, then those
                // from the access-control container, then the blobs.
                workflow.Add(new ExecuteActionCommand(token =>
                {
                    var containerBuilder = new DailyUseContainerBuilder();
                    CleanContainerData(containerBuilder.CreateContainerPerLifetimeScope(workflowFactory));
                }));

                workflow.Add(new ExecuteActionCommand(token =>
                {
                    var containerBuilder = new DailyUseAccessControlContainerBuilder();
                    CleanContainerData(containerBuilder.CreateContainer());
                }));

                workflow.Add(new ExecuteActionCommand(token =>
                {
                    CleanSfiStorageData(token);
                }));

                workflow.Add(new ExecuteActionCommand(token =>
                {
                    timer.Stop();
                }));
            }

            workflow.Add(new LogCommand(() =>
            {
                LoggingContext.Log.DemoToLiveTransitionCompleted(customerId, timer.Elapsed.ToString());
            }));

            return (IExecCommand)workflow.FirstCommand;
        }


        /// <summary>
        /// Polls the stock administration service until no synchronization is in progress. The
        /// counter starts at 30 and is decremented after each 10-second delay. After the 30th
        /// delay, about 300 seconds in, the timeout is logged and the loop exits. The chain then
        /// goes on to delete data even if synchronization is still running.
        /// </summary>
        private async Task WaitForDeviceSyncCompletionAsync(CancellationToken token)
        {

            var stockAdministrationClient = new Stock.Administration.Client.StockAdministrationClientFactory().Create();
            var maxAttemptsCounter = 30;

            // The status check blocks on .Result rather than being awaited, while the delay
            // between checks is awaited with the token.
            while (stockAdministrationClient.CheckSynchronizationStatusInProgressAsync(token).Result)
            {
                await Task.Delay(TimeSpan.FromSeconds(10), token);
                if(--maxAttemptsCounter <= 0)
                {
                    LoggingContext.Log.DemoToLiveCheckSyncTimeout(customerId);
                    break;
                }
            }
        }      

        /// <summary>
        /// Resolves every ICustomerDeletable registered in the given container and calls DeleteAll
        /// on each, logging the returned count with the repository's concrete type name. An
        /// exception from any one stops the rest and fails the step.
        /// </summary>
        private void CleanContainerData(IContainer container)
        {
            foreach (var customerDeletableRepository in container.Resolve<System.Collections.Generic.IEnumerable<ICustomerDeletable>>())
            {
                var deletedEntities = customerDeletableRepository.DeleteAll();
                LoggingContext.Log.DemoToLiveTransitionEntityDeleted(customerId,
                    deletedEntities, customerDeletableRepository.GetType().Name);
            }
        }

        /// <summary>
        /// Builds its own container, looks up the brand id from the customer-settings view, then
        /// deletes blobs container by container using the prefixes below.
        /// </summary>
        private void CleanSfiStorageData(CancellationToken token)
        {
            var container = new DailyUseAccessControlContainerBuilder().CreateContainer();

            var blobClient = container.Resolve<IBlobClient>();
            var customerView = container.Resolve<ICustomerSettingsViewRepository>();
            // First() throws InvalidOperationException when the view has no rows for this customer,
            // before any blob is touched.
            int brandId = customerView.Get().Where(x => x.CustomerId == customerId).Select(x => x.BrandId).First();

            // With customerId 42 and brandId 7, the prefixes are "42." for sssfiemails, "42-" for
            // sssfiusersettings and "7.42." for ssvendingmachineevent; ssupdate gets a null
            // prefix.
            var userSettingsPrefix = $"{customerId}.";
            var tokensPrefix = $"{customerId}-";
            var eventsPrefix = $"{brandId}.{customerId}.";
            
            var containersNamePrefixes = new System.Collections.Generic.Dictionary<string, string>
            {
                { "sssfiusersettings", tokensPrefix},
                { "ssupdate", null},
                { "ssvendingmachineevent", eventsPrefix},
                { "sssfiemails", userSettingsPrefix}
            };

            // A failure in one container is logged and the next one is still processed. The
            // cancellation check sits outside the try, so cancellation ends the whole step.
            foreach (var containerPrefix in containersNamePrefixes)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    var deletedEntities = DeleteBlobsForCustomer(blobClient, containerPrefix.Key, containerPrefix.Value);
                    LoggingContext.Log.DemoToLiveTransitionStorageEntityDeleted(customerId, deletedEntities, containerPrefix.Key);
                }
                catch (Exception ex)
                {
                    LoggingContext.LogFailureEvent($"Sfi Storage cleaning: {ex}");
                }
            }
        }

        /// <summary>
        /// Deletes blobs as they are listed and counts them. Blobs deleted before an exception stay
        /// deleted, and the count is lost.
        /// </summary>
        private int DeleteBlobsForCustomer(IBlobClient blobClient, string containerName, string blobNamePrefix)
        {
            var deleted = 0;

            foreach (var blob in blobClient.ListAllBlobs(containerName, blobNamePrefix))
            {
                blobClient.DeleteBlob(blob.Name, containerName);
                ++deleted;
            }

            return deleted;
        }
    }

}

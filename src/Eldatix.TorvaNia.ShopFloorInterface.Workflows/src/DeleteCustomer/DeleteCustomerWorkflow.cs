/*
 * Deletes every trace of one shop-floor customer through a command chain. The chain logs the
 * start, starts a timer, looks the customer up in the customer-settings view, deletes its blobs,
 * runs an embedded SQL script against the database, posts a delete confirmation over HTTP, then
 * stops the timer and logs the elapsed time. The lookup step must run first: it creates the
 * container the blob step resolves from and sets the brand id that both clean-up steps require.
 * When the customer is not found, both clean-ups are skipped but the confirmation is still sent.
 * ManagementGatewayClientHelper fetches a bearer token and posts the customer id as JSON.
 */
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
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Properties;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Collections.Generic;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Extensions;
using Eldatix.TorvaNia.Configuration;
using System.Net.Http;
using Eldatix.TorvaNia.Security.Proxy;
using System.Text;
using IdentityModel.Client;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.DeleteCustomer
{
    class DeleteCustomerWorkflow : Workflow
    {
        private readonly int _customerId;

        /// <summary>
        /// Set by VerifySfiCustomer; null when the customer has no settings row, which turns both
        /// clean-up steps into no-ops.
        /// </summary>
        private int? _brandId;

        /// <summary>
        /// Created in VerifySfiCustomer and reused by CleanSfiStorageData, so the storage step
        /// depends on the lookup having run earlier in the chain.
        /// </summary>
        private IContainer _container;

        public DeleteCustomerWorkflow(IWorkflowFactory workflowFactory, int customerId)
        {
            _customerId = customerId;
        }

        /// <summary>
        /// Builds the chain without running it. Steps execute in the order added, and the returned
        /// first command is the entry point. The Stopwatch is shared by the closures, so the
        /// completed log reports the time between the start and stop steps.
        /// </summary>
        public IExecCommand GetWorkflow()
        {
            var workflow = new CommandSuccessorConnector();
            var timer = new Stopwatch();

            SetLogContext(nameof(DeleteCustomerWorkflow), string.Empty, _customerId);

            workflow.Add(new LogCommand(() =>
            {
                LoggingContext.Log.DeleteCustomerWorkflowStarted(_customerId);
            }));

            workflow.Add(new ExecuteActionCommand(token =>
            {
                timer.Start();
            }));

            workflow.Add(new OnExceptionCommand(true, TraceException));

            workflow.Add(new ExecuteActionCommand(VerifySfiCustomer));

            // Blobs are cleaned before database rows; both steps read _brandId, so neither may be
            // moved ahead of VerifySfiCustomer.
            workflow.Add(new ExecuteActionCommand(CleanSfiStorageData));

            workflow.Add(new ExecuteActionCommand(CleanDatabaseEntities));

            workflow.Add(new ExecuteActionCommand(SendConfirmationToMma));

            workflow.Add(new ExecuteActionCommand(token =>
            {
                timer.Stop();
            }));

            workflow.Add(new LogCommand(() =>
            {
                LoggingContext.Log.DeleteCustomerWorkflowCompleted(_customerId, timer.Elapsed.ToString());
            }));

            return (IExecCommand)workflow.FirstCommand;
        }

        /// <summary>
        /// A missing customer is only logged, not thrown, so the chain continues and the later
        /// steps see a null _brandId.
        /// </summary>
        private void VerifySfiCustomer(CancellationToken token)
        {
            _container = new DailyUseAccessControlContainerBuilder().CreateContainer();

            var customerView = _container.Resolve<ICustomerSettingsViewRepository>();
            // If the view holds several rows for this customer, FirstOrDefault takes the first one
            // and its BrandId is used.
            var customerSetting = customerView.Get().Where(x => x.CustomerId == _customerId).FirstOrDefault();

            if (customerSetting is null)
            {
                LoggingContext.Log.Failure($"DeleteCustomer: sfi customer {_customerId} does not exist");
            }

            _brandId = customerSetting?.BrandId;
        }

        private void CleanDatabaseEntities(CancellationToken token)
        {
            if (!_brandId.HasValue)
            {
                return;
            }

            // A fresh container is built here and disposed at the end of the block, separate from
            // _container.
            using (var container = new DailyUseAccessControlContainerBuilder().CreateContainer())
            {
                var db = container.Resolve<DbContext>();

                if (db is null)
                {
                    throw new Exception("Db context not available");
                }

                var script = Resource.DeleteCustomerSfiData;

                try
                {
                    // Raised to 300 seconds for the deletion script and reset to null in the
                    // finally block, so the context goes back to its default timeout even when the
                    // script throws.
                    db.Database.CommandTimeout = 300;
                    // The script receives the customer id and the name of the database the
                    // connection currently points at.
                    db.Database.ExecuteSqlCommand(
                        script,
                        new SqlParameter("@customerId", _customerId),
                        new SqlParameter("@database", db.Database.Connection.Database));

                    // Logged only when the script completes; an exception skips this log and
                    // leaves the step, with the timeout still restored.
                    LoggingContext.Log.DeleteCustomerDatabaseEntityDeleted(_customerId);
                }
                finally
                {
                    db.Database.CommandTimeout = null;
                }
            }
        }

        private void CleanSfiStorageData(CancellationToken token)
        {
            if (!_brandId.HasValue)
            {
                return;
            }

            var blobClient = _container.Resolve<IBlobClient>();
            // With customerId 42 and brandId 7, the prefixes are "42-", "7.42." and "42.".
            var tokensPrefix = $"{_customerId}-";
            var eventsPrefix = $"{_brandId}.{_customerId}.";
            var emailsPrefix = $"{_customerId}.";

            // The ssupdate entry passes a null prefix, so which of its blobs get deleted depends
            // on how ListAllBlobs treats a null prefix.
            var containersNamePrefixes = new Dictionary<string, string>
            {
                { "sssfiusersettings", tokensPrefix},
                { "ssupdate", null},
                { "ssvendingmachineevent", eventsPrefix},
                { "sssfiemails", emailsPrefix}
            };

            // Each container is handled on its own: a failure is logged and the loop moves to the
            // next one. A cancellation request, checked outside the try, stops the whole step.
            foreach (var containerPrefix in containersNamePrefixes)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    var deletedEntities = DeleteBlobsForCustomer(blobClient, containerPrefix.Key, containerPrefix.Value);
                    LoggingContext.Log.DeleteCustomerStorageEntityDeleted(deletedEntities, containerPrefix.Key, _customerId);
                }
                catch (Exception ex)
                {
                    LoggingContext.Log.Failure($"DeleteCustomer: sfi Storage cleaning (deleted customerId = {_customerId}): {ex}");
                }
            }
        }

        /// <summary>
        /// Deletes blobs one at a time as they are listed and returns how many were deleted. If a
        /// delete throws, the blobs already removed stay removed and the count does not reach the
        /// caller.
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

        /// <summary>
        /// Errors here are logged and swallowed, so a failed confirmation does not fail a workflow
        /// whose deletions already ran.
        /// </summary>
        private void SendConfirmationToMma(CancellationToken token)
        {
            try
            {
                var accessToken = ManagementGatewayClientHelper.GetAccessToken();
                ManagementGatewayClientHelper.SendCustomerDeleteConfirmation(_customerId, accessToken);
            }
            catch (Exception ex)
            {
                LoggingContext.Log.Failure($"DeleteCustomer: error sending confirmation to MMA (deleted customerId = {_customerId}): {ex}");
            }
        }


    }

    class ManagementGatewayClientHelper
    {
        /// <summary>
        /// Posts {"CustomerId": n} as UTF-8 JSON to the relative confirmation path on the
        /// configured management base URI, blocking on .Result. Returns whether the status code was
        /// in the 2xx range.
        /// </summary>
        public static bool SendCustomerDeleteConfirmation(int customerId, string token)
        {
            var customer = new { CustomerId = customerId };

            using (var client = HttpClientProxyFactory.Create())
            {
                client.SetBearerToken(token);
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ManagementBaseUri);

                var httpContent = new StringContent(JsonConvert.SerializeObject(customer), Encoding.UTF8, "application/json");
                var result = client.PostAsync("/ManagementControllers/CustomerInfos/ConfirmDeleteOnSFI", httpContent).Result;

                return result.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Blocks on the token request. Both a provider-unavailable error and any other exception
        /// are logged and give null instead of throwing, so the caller can receive a null token.
        /// </summary>
        public static string GetAccessToken()
        {
            try
            {
                return TokenProviderFactory.ManagementInstance.GetAccessTokenAsync("gateway_client", "management_portal_api").Result;
            }
            catch(Exception ex) when (ex.ContainsTokenProviderNotAvailable())
            {
                StockEventSource.DailyUseInstanceLog.Failure("Customer action was not confirmed to Management Portal because connection is not available.");
            }
            catch(Exception ex)
            {
                StockEventSource.DailyUseInstanceLog.Failure(ex);
            }

            return null;
        }
    }
}

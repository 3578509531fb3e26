/*
 * Downloads the customer's policy list from the synchronization service and mirrors it into a blob
 * container, with one blob per policy Id. The chain starts a stopwatch, downloads, stores, stops
 * the watch and logs the elapsed time. The downloaded collection passes from the download step to
 * the store step through a captured local variable. Errors in single uploads or deletions are
 * logged and skipped, while download errors and cancellation end the run.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
	using System;
	using System.Threading;
	using System.Diagnostics;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;

	using System.Text;
	using System.Web;

	using Autofac;

	using Infrastructure.Storage;

	using TorvaNia.Workflows.Commands;
	using TorvaNia.Workflows.Commands.CommandPipelineConnectors;

	using AccessControl;

	using Newtonsoft.Json;

	using Configuration;
	using ShopFloorInterface.Workflows.Synchronization.Commands;

	using System.Threading.Tasks;
	using Task = System.Threading.Tasks.Task;


	internal sealed class DownloadPoliciesWorkflow : Workflow
	{
		private const string PoliciesContainerName = "sspolicies";

		/// <summary>
		/// The customer secret and master key are URL-encoded into this query, while the
		/// application version is inserted as it is.
		/// </summary>
		private const string AddressFormat = "Synchronization/GetPolicies/?customerSecret={0}&masterKey={1}&applicationVersion={2}";

		private readonly ISynchronizationHttpClient _client;
		private readonly IBlobClient _blobClient;
		private readonly int _customerId;
		private readonly string _deviceId;
		private readonly string _applicationVersion;


		public DownloadPoliciesWorkflow(ISynchronizationHttpClient client,
		                                int customerId,
		                                string deviceId,
										string applicationVersion) : this(client, customerId, deviceId, applicationVersion, null)
		{
		}


		internal DownloadPoliciesWorkflow(ISynchronizationHttpClient client,
		                                  int customerId,
		                                  string deviceId,
		                                  string applicationVersion,
										  Autofac.IContainer container) : base(container)
		{
			_client = client;
			// Uses the injected container when one is given; otherwise it builds a new one just to
			// resolve the blob client.
			_blobClient = (Container ?? DomainContainerBuilder.CreateContainer()).Resolve<IBlobClient>();
			_customerId = customerId;
			_deviceId = deviceId;
			_applicationVersion = applicationVersion;
		}


		public IExecCommand GetWorkflow()
		{
			var workflow = new CommandSuccessorConnector();

			SetLogContext(nameof(DownloadPoliciesWorkflow), _deviceId, _customerId);

			var watch = new Stopwatch();
			
			workflow.Add(new OnExceptionCommand(rethrow: true, onException: TraceException));
			
			workflow.Add(new LogCommand(() => LoggingContext.Log.PoliciesDownloadStarted(_customerId, _deviceId)));

			// Start and stop are separate steps placed around download and store, so Elapsed
			// covers both.
			workflow.Add(new ExecuteActionCommand(t => watch.Start()));
			
			// The download step assigns this variable and the store step reads it; because both
			// lambdas capture it, the store step sees the value only at run time.
			IReadOnlyCollection<Policy> policies = null;
			workflow.Add(new ExecuteActionCommand(t => policies = DownloadPoliciesAsync(t).Result));
			
			workflow.Add(new ExecuteActionCommand(t => StorePolicies(policies, t)));

			workflow.Add(new ExecuteActionCommand(t => watch.Stop()));

			workflow.Add(new LogCommand(() => LoggingContext.Log.PoliciesSynchronizationCompleted(_customerId, _deviceId, watch.Elapsed.ToString())));

			return (IExecCommand)workflow.FirstCommand;
		}


		/// <summary>
		/// Any failure, cancellation included, is logged and thrown on, so the workflow fails and
		/// StorePolicies never runs: the stored policies stay as they are.
		/// </summary>
		private async Task<IReadOnlyCollection<Policy>> DownloadPoliciesAsync(CancellationToken token)
		{
			try
			{
				var response = await _client.GetAuthorizedAsync(
					string.Format(
						AddressFormat,
						HttpUtility.UrlEncode(SecuritySettings.Instance.CustomerSecret, Encoding.UTF8),
						HttpUtility.UrlEncode(SecuritySettings.Instance.MasterKey, Encoding.UTF8),
						_applicationVersion), token);

				// A non-success status throws here and is logged below like any other failure.
				response.EnsureSuccessStatusCode();
				token.ThrowIfCancellationRequested();
				
				return JsonConvert.DeserializeObject<Policy[]>(await response.Content.ReadAsStringAsync());
			}
			catch (Exception e)
			{
				LoggingContext.Log.PoliciesDownloadedFailed(_customerId, _deviceId, e.ToString());
				LoggingContext.LogFailureEvent(e);
				throw;
			}
		}


		private void StorePolicies(IReadOnlyCollection<Policy> policies, CancellationToken token)
		{
			// Starts with every blob name now in the container, and names still left after the
			// upload loop are deleted. Example: stored A, B, C and downloaded B, D give uploads of
			// B and D and deletions of A and C.
			var toRemove = new HashSet<string>(_blobClient.ListAllBlobs(PoliciesContainerName, null).Select(x => x.Name));

			foreach (var policy in policies)
			{
				// This check sits outside the try, so cancellation ends the loop instead of being
				// swallowed like upload errors.
				token.ThrowIfCancellationRequested();

				try
				{
					// The Id leaves the delete set before the upload, so a policy whose upload
					// fails keeps its old blob.
					toRemove.Remove(policy.Id);
					_blobClient.UploadText(policy.Id, PoliciesContainerName, policy.Text);
					LoggingContext.Log.PolicyStoredInTheStorage(_customerId, _deviceId, policy.Id);
				}
				catch (Exception e)
				{
					LoggingContext.Log.StoringOfThePolicyFailed(_customerId, _deviceId, policy.Id, e.ToString());
					LoggingContext.LogFailureEvent(e);
				}
			}

			foreach (var policyId in toRemove)
			{
				token.ThrowIfCancellationRequested();

				try
				{
					_blobClient.DeleteBlob(policyId, PoliciesContainerName);
					LoggingContext.Log.PolicyRemovedFromTheStorage(_customerId, _deviceId, policyId);
				}
				catch (Exception e)
				{
					LoggingContext.Log.RemovingOfThePolicyFailed(_customerId, _deviceId, policyId, e.ToString());
					LoggingContext.LogFailureEvent(e);
				}
			}
		}
	};
}

/*
 * Builds the chain that sends one device's information to the stock OData service and then writes
 * its synchronization timestamps and version back to the local database. The steps come in this
 * order: exception handling, a log line, a check on the device's deleted flag, setting the device
 * information, posting it, and the local save. All of these steps share the Device instance passed
 * in, so the final step copies the values the earlier steps set.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
	using System.Linq;

	using Autofac;

	using TorvaNia.Workflows.Commands;
	using TorvaNia.Workflows.Commands.CommandPipelineConnectors;
	using ShopFloorInterface.Workflows.Synchronization.Commands;
	using StockContracts = Stock.Contracts.DailyUse;
	using Stock;
	using Stock.DailyUse.Data;
	using Stock.DailyUse.Data.Contexts;


	internal class PostDeviceInformationWorkflow : Workflow
	{
		private readonly Device _currentDevice;
		private readonly StockContracts.Clients.IStockODataClient _client;
		private readonly int _customerId;
		private readonly string _deviceId;
		private readonly string _adminPortalVersion;
		private readonly StockContracts.LastSynchronizedInfo _syncInfo;
		
		public PostDeviceInformationWorkflow(Device currentDevice,
		                                     StockContracts.Clients.IStockODataClient client,
		                                     int customerId,
		                                     string deviceId,
											 string adminPortalVersion,
											 StockContracts.LastSynchronizedInfo syncInfo) : this(currentDevice, client, customerId, deviceId, adminPortalVersion, syncInfo, null)
		{
		}


		internal PostDeviceInformationWorkflow(Device currentDevice,
		                                       StockContracts.Clients.IStockODataClient client,
		                                       int customerId,
		                                       string deviceId,
		                                       string adminPortalVersion,
		                                       StockContracts.LastSynchronizedInfo syncInfo,
											   Autofac.IContainer container) : base (container)
		{
			_currentDevice = currentDevice;
			_client = client;
			_customerId = customerId;
			_deviceId = deviceId;
			_adminPortalVersion = adminPortalVersion;
			_syncInfo = syncInfo;
		}


		public IExecCommand GetWorkflow()
		{
			// The container is taken at build time and captured by the final step, which resolves
			// a fresh db context from it.
			var container = Container ?? DomainContainerBuilder.CreateContainer();
			new AsyncWorkflowContext();

			var workflow = new CommandSuccessorConnector();

			SetLogContext(nameof(PostDeviceInformationWorkflow), _deviceId, _customerId);

			workflow.Add(new OnExceptionCommand(rethrow: true, onException: TraceException));
			workflow.Add(new LogCommand(() => LoggingContext.Log.SynchronizingDeviceInformation(_customerId, _deviceId)));

			// The flag is read when the step runs, not when the chain is built; for a deleted
			// device this step is there to end the run before anything is set or posted.
			workflow.Add(new StopProcessingOnConditionCommand(() => _currentDevice.IsDeleted));

			workflow.Add(new SetDeviceInformationCommand(_currentDevice, _adminPortalVersion, _syncInfo, LoggingContext));
			workflow.Add(new PostDeviceInformationCommand(_currentDevice, _client, LoggingContext));
			
			workflow.Add(new ExecuteActionCommand(_ => {
				using (var dataContext = container.Resolve<IDailyUseSynchronizationDbContext>())
				{
					var deviceInformation = _currentDevice.DeviceInformation;
					// Single throws when no row, or more than one row, has this InternalId, so the
					// step fails instead of saving nothing.
					var updatedDevice = dataContext.Set<DeviceInformation>().Single(x => x.InternalId == deviceInformation.InternalId);

					// Only these five fields are copied from the in-memory device information onto
					// the row loaded from the database.
					updatedDevice.LastSynchronizedOn = deviceInformation.LastSynchronizedOn;
					updatedDevice.LatestLastSynchronizedOn = deviceInformation.LatestLastSynchronizedOn;

					updatedDevice.ApChangesLastSynchronizedOn = deviceInformation.ApChangesLastSynchronizedOn;
					updatedDevice.SfiChangesLastSynchronizedOn = deviceInformation.SfiChangesLastSynchronizedOn;

					updatedDevice.ApplicationVersion = deviceInformation.ApplicationVersion;

					dataContext.EntryCurrentValuesSetValues(updatedDevice, updatedDevice);

					dataContext.SaveChanges();
				}
			}));

			return (IExecCommand)workflow.FirstCommand;
		}
	};
}

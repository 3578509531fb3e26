/*
 * Builds a chain that reports the last synchronization state of one device, read from the local
 * daily-use database. The ResultCommand hands out a single LastSynchronizedInfo object that the
 * following action step fills in place. The result is therefore complete only after the chain has
 * run.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
	using System;
	using System.Linq;

	using Autofac;

	using Stock.DailyUse.Data.Contexts;

	using Configuration;

	using StockContracts = Stock.Contracts.DailyUse;
	using WorkflowCommands = TorvaNia.Workflows.Commands;

	using Infrastructure;


	internal class LastSynchronizedWorkflow:Workflow
	{
		/// <summary>
		/// Read once per type; it is reported as the version when the device has none stored.
		/// </summary>
		private static readonly string _appVersion = ApplicationConfiguration.GetApplicationVersion();

		private readonly string _deviceId;

		public LastSynchronizedWorkflow(string deviceId):this(deviceId, null)
		{
		}

		internal LastSynchronizedWorkflow(string deviceId, Autofac.IContainer container):base(container)
		{
			_deviceId = deviceId;
		}

		public WorkflowCommands.IExecResultCommand<StockContracts.LastSynchronizedInfo> GetWorkflow()
		{
			var workflow = new TorvaNia.Workflows.Commands.CommandPipelineConnectors.CommandSuccessorConnector();
			var container = Container ?? DomainContainerBuilder.CreateContainer();
			// These defaults stay when no matching device exists, and the two nullable fields are
			// then set to null.
			var result = new StockContracts.LastSynchronizedInfo()
			{
				LastSynchronizedOn = DateTimeOffset.MinValue,
				ApplicationVersion = _appVersion
			};

			workflow.Add(new WorkflowCommands.ResultCommand<StockContracts.LastSynchronizedInfo>(() => result));
			workflow.Add(new WorkflowCommands.ExecuteActionCommand(_ =>
			{
				// Sorting by IsDeleted puts false first, so a live device wins when a deleted
				// record shares its Id.
				var device = container.Resolve<IDailyUseSynchronizationDbContext>()
						.Set<Stock.Device>()
						.OrderBy(x => x.IsDeleted)
						.FirstOrDefault(d => d.Id == _deviceId);
				
				if (device?.DeviceInformation.LastSynchronizedOn != null)
				{
					result.LastSynchronizedOn = device.DeviceInformation.LastSynchronizedOn.Value;
				}

				if (!string.IsNullOrEmpty(device?.DeviceInformation.ApplicationVersion))
				{
					result.ApplicationVersion = device.DeviceInformation.ApplicationVersion;
				}

				result.LatestVersionLastSynchronizedOn = device?.DeviceInformation.LatestLastSynchronizedOn;
				result.IsDeleted = device?.IsDeleted;
			}));

			return workflow.FirstCommand as WorkflowCommands.IExecResultCommand<StockContracts.LastSynchronizedInfo>;
		}
	};
}

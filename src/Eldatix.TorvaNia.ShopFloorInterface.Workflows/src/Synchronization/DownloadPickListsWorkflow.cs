/*
 * Builds the command chain that pulls pick-list data for one device and time range from the
 * synchronization service and writes it into the local database. GetWorkflow creates one
 * PickListsSynchronizationContext that all steps share. The request step prepares data on the
 * server, the consume step downloads it into the context, and the delete step removes the server
 * copy. Five store steps then write the pick lists and their item, CA, user and user group
 * relations, with log steps recording progress between them. Nothing runs until the caller
 * executes the returned first command.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
	using System;
	
	using Infrastructure;

	using Domain.Model;

	using Stock;

	using TorvaNia.Workflows.Commands;
	using TorvaNia.Workflows.Commands.CommandPipelineConnectors;

	using ShopFloorInterface.Workflows.Synchronization.Commands;
	using ShopFloorInterface.Workflows.Synchronization.Contexts;


	internal class DownloadPickListsWorkflow : Workflow
	{
		private readonly Func<IDbContext> _dbContextFactory;
		/// <summary>
		/// The bounds of the requested period; From and To go only to the request step and its log
		/// line.
		/// </summary>
		private readonly Range<DateTimeOffset> _timeRange;
		private readonly ISynchronizationHttpClient _client;
		private readonly int _customerId;
		private readonly string _deviceId;
		private readonly string _applicationVersion;

		public DownloadPickListsWorkflow(Func<IDbContext> dbContextFactory, 
		                                 Range<DateTimeOffset> timeRange,
		                                 int customerId, 
		                                 string deviceId,
										 string applicationVersion,
		                                 ISynchronizationHttpClient client)
		{
			_dbContextFactory = dbContextFactory;
			_timeRange = timeRange;

			_client = client;
			
			_customerId = customerId;
			_deviceId = deviceId;
			_applicationVersion = applicationVersion;
		}

		public IExecCommand GetWorkflow()
		{
			var workflow = new CommandSuccessorConnector();
			// A new context is created on each call, so every returned chain carries its own
			// state.
			var context = new PickListsSynchronizationContext();

			SetLogContext(nameof(DownloadPickListsWorkflow), _deviceId, _customerId);

			workflow.Add(new OnExceptionCommand(rethrow: true, onException: TraceException));
			
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListsSynchronizationRequestedFromTimeRange(_customerId, _deviceId, _timeRange.From, _timeRange.To)));
			workflow.Add(new RequestPickListsSynchronizationDataCommand(context, _client, _applicationVersion, _timeRange));
			// BlobId is read through a delegate, not passed as a value, because the context is
			// still empty while the chain is built.
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListsSynchronizationDataPrepared(_customerId, _deviceId, context.BlobId)));
			
			// The consume step reports the downloaded length back through this setter, and the
			// next log step reads it.
			workflow.Add(new ConsumePickListsSynchronizationDataCommand(context, _client, () => context.BlobId, len => context.DataLength = len));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListsSynchronizationDataDownloaded(_customerId, _deviceId, context.DataLength)));

			// The server copy is removed before any database write; the store steps below work
			// only from what the context already holds.
			workflow.Add(new DeleteSynchronizationDataCommand(() => context.BlobId, _client));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListsSynchronizationDataDeleted(_customerId, _deviceId, context.BlobId)));

			// Pick lists are stored before their four relation sets. Lists and item relations use
			// UpdateStrategy.Newer, and the other three use UpdateStrategy.Changed.
			workflow.Add(new StoreEntitiesToDatabaseCommand<PickList>(_dbContextFactory, () => context.PickLists.DeletedFirst(), LoggingContext, _customerId, _deviceId, UpdateStrategy.Newer));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListsSynchronized(_customerId, _deviceId, context.PickLists.Count)));

			workflow.Add(new StoreEntitiesToDatabaseCommand<PickListItemRelation>(_dbContextFactory, () => context.PickListItems.DeletedFirst(), LoggingContext, _customerId, _deviceId, UpdateStrategy.Newer));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListItemRelationsSynchronized(_customerId, _deviceId, context.PickListItems.Count)));

			workflow.Add(new StoreEntitiesToDatabaseCommand<PickListCARelation>(_dbContextFactory, () => context.PickListCAs.DeletedFirst(), LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListCARelationsSynchronized(_customerId, _deviceId, context.PickListCAs.Count)));

			workflow.Add(new StoreEntitiesToDatabaseCommand<PickListUserRelation>(_dbContextFactory, () => context.PickListUsers.DeletedFirst(), LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListUserRelationsSynchronized(_customerId, _deviceId, context.PickListUsers.Count)));

			workflow.Add(new StoreEntitiesToDatabaseCommand<PickListUserGroupRelation>(_dbContextFactory, () => context.PickListUserGroups.DeletedFirst(), LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));
			workflow.Add(new LogCommand(() => LoggingContext.Log.PickListUserGroupRelationsSynchronized(_customerId, _deviceId, context.PickListUserGroups.Count)));
			
			return (IExecCommand)workflow.FirstCommand;
		}
	};
}

/*
 * Posts a device's locally stored events to the events service, one event type after another.
 * PostEventsContainerBuilder supplies an Autofac container with event services, event
 * repositories, a daily-use database context and event sources, and it is used when no container
 * is injected. GetWorkflow creates one events client and one AsyncWorkflowContext and shares both
 * with each PostEventsCommand. It resolves a repository for each event type, places the posting
 * commands behind an exception handler and a start log, and returns the chain's head without
 * running it.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Client;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Services;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using System.Data.Entity;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    public static class PostEventsContainerBuilder
    {
        /// <summary>
        /// Every call builds and returns a new container, and nothing is cached here, so singletons
        /// registered below are single only within one container.
        /// </summary>
        public static IContainer CreateContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<DailyEventsServicesModule>();
            builder.RegisterModule<EventsServicesModule>();
            // The repository module is configured with IsPerRequest set to false before it is
            // registered.
            builder.RegisterModule(new DailyUseEventRepositoriesModule() { IsPerRequest = false });
            // A null SqlConnectionString falls back to the literal "TorvaNiaDailyUse".
            // InstancePerDependency gives every resolving repository its own context. Registering
            // the context as both DailyUseDbContext and DbContext serves consumers of either type.
            builder.Register(context => new DailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse")).As<DailyUseDbContext>().As<DbContext>().InstancePerDependency();
            // The existing static log object is registered as itself, so every resolution from
            // this container returns that same instance.
            builder.RegisterInstance(StockEventSource.DailyUseInstanceLog).AsSelf().SingleInstance();
            // Autofac constructs one DailyUseEventSource on first resolution and reuses it for the
            // container's lifetime.
            builder.RegisterType<DailyUseEventSource>().AsSelf().SingleInstance();
            return builder.Build();
        }
    }

    internal class PostEventsWorkflow : Workflow
    {
        private readonly int _customerId;
        private readonly string _deviceId;
        /// <summary>
        /// Asked for a client once per GetWorkflow call.
        /// </summary>
        private readonly IEventsClientFactory _eventsClientFactory;

        /// <summary>
        /// Chains with a null container, so GetWorkflow builds one with PostEventsContainerBuilder.
        /// </summary>
        public PostEventsWorkflow(int customerId, string deviceId, IEventsClientFactory clientFactory) : this(customerId, deviceId, clientFactory, null)
        {
        }

        /// <summary>
        /// A non-null container replaces the one PostEventsContainerBuilder would build.
        /// </summary>
        internal PostEventsWorkflow(int customerId, string deviceId, IEventsClientFactory clientFactory, IContainer container) : base(container)
        {
            _customerId = customerId;
            _deviceId = deviceId;
            _eventsClientFactory = clientFactory;
        }

        /// <summary>
        /// Each call builds a separate chain with its own context and client.
        /// </summary>
        public IExecCommand GetWorkflow()
        {
            var container = this.Container ?? PostEventsContainerBuilder.CreateContainer();
            // This single client is passed to every posting command, so all event types are sent
            // through the same instance.
            var client = _eventsClientFactory.Create();
            // The same context object goes to every posting command, which is how they share state
            // during the run.
            var context = new AsyncWorkflowContext();
            var commands = new CommandSuccessorConnector();

            SetLogContext("PostEventsWorkflow", _deviceId, _customerId);

            // Added before every posting step; TraceException handles failures, and rethrow is set
            // so they propagate.
            commands.Add(new OnExceptionCommand(rethrow: true,
                onException: TraceException));

            commands.Add(new LogCommand(() =>
                LoggingContext.Log.SynchronizingEvents(_customerId, _deviceId)));

            // Event types are added, and therefore posted, in the order listed. Each repository is
            // resolved right now, so an event type without an IEventDbRepository registration
            // makes GetWorkflow fail with an Autofac resolution exception before anything is
            // posted.
            commands.Add(new PostEventsCommand<SystemEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<SystemEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<InventoryEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<InventoryEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<UsageCostEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<UsageCostEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<PickEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<PickEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<PickForTransferEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<PickForTransferEvent>>(),
                LoggingContext));


            commands.Add(new PostEventsCommand<PickForServiceEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<PickForServiceEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<ReturnEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<ReturnEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<WithdrawEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<WithdrawEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<RestockEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<RestockEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<ScrapEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<ScrapEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<RecycleEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<RecycleEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<VendingMachineEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<VendingMachineEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<CommentEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<CommentEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<GoodsReceivedEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<GoodsReceivedEvent>>(),
                LoggingContext));


            commands.Add(new PostEventsCommand<CancelOrderQuantityEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<CancelOrderQuantityEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<ScrapOrderQuantityEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<ScrapOrderQuantityEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<AssemblyCreatedEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<AssemblyCreatedEvent>>(),
                LoggingContext));

            commands.Add(new PostEventsCommand<PlacementEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<PlacementEvent>>(),
                LoggingContext));
            // Last posting step; a new event type needs both a step here and a repository
            // registration in the container.
            commands.Add(new PostEventsCommand<PurchasedEvent>(
                context,
                _customerId,
                _deviceId,
                client,
                container.Resolve<IEventDbRepository<PurchasedEvent>>(),
                LoggingContext));
            // The head of the chain is the OnExceptionCommand added first, and it is returned as
            // an IExecCommand for the caller to execute.
            return (IExecCommand)commands.FirstCommand;
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Application.Workflows;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Manager;
using Eldatix.TorvaNia.Infrastructure.Orchestration.WindowsAzure.ServiceBus;
using Eldatix.TorvaNia.Notifications;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Integration;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Controllers;
using Microsoft.Owin;
using Owin;

namespace Eldatix.TorvaNia.Stock.DailyUse.Module
{
    /// <summary>
    /// Hosts the daily-use stock controllers on the module's "uri" through the stock daily-use Owin startup; the
    /// database is prepared (or its migrations disabled) before the web app starts.
    /// The startup takes the shop-floor workflows' WorkflowFactory from their container, and the module sets the
    /// terminal's synchronization going beside the web app: the queued tasks' worker (after clearing unprocessed tasks
    /// and scheduling the synchronization tasks), the listener of the Administration's shop-floor notifications and,
    /// where scaling configures a Service Bus, the Trajectory notifications worker. They run in the background, so
    /// their failures (no tasks database, no Administration server) are logged and the web app keeps serving.
    /// </summary>
    public sealed class StockDailyUseModuleEntryPoint : CDOwinModuleEntryPoint
    {
        private readonly CancellationTokenSource _stopping = new CancellationTokenSource();
        private StockDailyUseStartup _startup;
        private IContainer _workflowContainer;
        private Task _synchronization;
        private DailyUseNotificationsListener _listener;
        private TrajectoryNotificationsWorker _trajectoryWorker;

        protected override void OnStart()
        {
            this.AddEventSource(TorvaNiaEventSource.Log);
            this.AddEventSource(StockEventSource.DailyUseInstanceLog);
            this.AddEventSource(WorkflowsEventSource.Log);
            this.AddEventSource(NotificationEventSource.Log);

            StockDailyUseStartup.OnStart();
            _workflowContainer = new DailyUseWorkflowContainerBuilder().CreateContainer();

            base.OnStart();

            WorkflowsEventSource.Log.DailyUseBackgroundModuleStarting();
            var token = _stopping.Token;
            _synchronization = Task.Run(async () =>
            {
                try
                {
                    DailyUseTasksWorkerRunner.RemoveNotProcessedTasks();
                    await DailyUseTasksWorkerRunner.EnsureSynchronizationTasksAsync(token).ConfigureAwait(false);
                    await DailyUseTasksWorkerRunner.StartWorkerAsync(_workflowContainer, token).ConfigureAwait(false);
                    _listener = new DailyUseNotificationsListener(_workflowContainer);
                    await _listener.StartListeningAsync(token).ConfigureAwait(false);
                    if (ScalabilitySettings.Instance.SupportScalling)
                    {
                        var orchestration = new OrchestrationManager(new ChannelManager(ServiceBusSettings.Instance.ConnectionString),
                            new OrchestrationConfiguration { PublisherName = ServiceBusSettings.Instance.MessagingTopic });
                        _trajectoryWorker = new TrajectoryNotificationsWorker(orchestration, new AccessControlDailyUseClientFactory(), new StockDailyUseClientFactory());
                        _ = _trajectoryWorker.StartAsync(token);
                    }

                    WorkflowsEventSource.Log.DailyUseBackgroundModuleStarted();
                }
                catch (Exception exception)
                {
                    StockEventSource.DailyUseInstanceLog.Failure(exception.ToString());
                }
            });
        }

        protected override void Configure(IAppBuilder app)
        {
            // The module serves under the path of its "uri" ({ShopFloorInterfaceBaseUri}/StockDailyUse/): that path is
            // the requests' path base, as Katana's listener makes it, so the routes see the rest of the path.
            var basePath = new Uri(this.Context.RequiredSettings["uri"]).AbsolutePath.TrimEnd('/');
            app.Use((context, next) =>
            {
                var path = context.Request.Path.Value ?? string.Empty;
                if (basePath.Length > 0 && path.StartsWith(basePath + "/", StringComparison.OrdinalIgnoreCase))
                {
                    context.Request.PathBase = new PathString(context.Request.PathBase.Value + basePath);
                    context.Request.Path = new PathString(path.Substring(basePath.Length));
                }

                return next();
            });

            _startup = new StockDailyUseStartup(_workflowContainer.Resolve<IWorkflowFactory>());
            _startup.Configuration(app);
        }

        protected override void OnStop()
        {
            base.OnStop();

            _stopping.Cancel();
            _synchronization?.Wait();
            _trajectoryWorker?.Dispose();
            _listener?.Dispose();
            _startup?.Dispose();
            _workflowContainer?.Dispose();
        }
    }
}

/*
 * Builds the Autofac container that the daily-use synchronization workflows resolve their services
 * from. It registers synchronization workers, the stock, vending-machine, notification and
 * synchronization HTTP clients, the workflow factory, event sources, event modules, the Entity
 * Framework context and the cost-allocation, pick-list, pick and returned-quantity repositories.
 * Most clients and factories are singletons, so one instance is shared for the life of the
 * container. Workers, the DbContext and the repositories are per-dependency, so each resolve gets
 * a new object. Lambda registrations read ConnectivitySettings.Instance only when they are first
 * resolved, not when the container is built.
 */
using System;
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.Application.Workflows;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Services;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Clients;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Clients;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Database;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization;
using Eldatix.TorvaNia.VendingMachines.Client;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public class DailyUseWorkflowContainerBuilder
    {
        public IContainer CreateContainer()
        {
            var builder = new ContainerBuilder();
            
            // Per-dependency means every resolve of ISynchronizationWorker creates a separate
            // worker, even though the worker factory registered next is a single shared instance.
            builder.RegisterType<SynchronizationWorker>()
                .As<ISynchronizationWorker>()
                .InstancePerDependency();
            
            builder.RegisterType<SynchronizationWorkerFactory>()
                .As<ISynchronizationWorkerFactory>()
                .SingleInstance();

            // The URI is built by plain string concatenation. For example, a base of "host/api"
            // gives "host/api/StockAdministration/". Because this is a singleton, the settings are
            // read once, on first resolve.
            builder.Register(x => new StockODataClient(ConnectivitySettings.Instance.AdministrationBaseUri + "/StockAdministration/"))
                .As<IStockODataClient>()
                .SingleInstance();

            builder.RegisterType<StockAdministrationClientFactory>()
                .As<IStockAdministrationClientFactory>()
                .SingleInstance();

            builder.RegisterType<VendingMachinesClientFactory>()
                .As<IVendingMachineClientFactory>()
                .SingleInstance();

            // As a singleton, one SynchronizationHttpClient, and so one underlying HttpClient, is
            // shared by every consumer that resolves it from this container.
            builder.RegisterType<SynchronizationHttpClient>()
                .As<ISynchronizationHttpClient>()
                .SingleInstance();

            builder.Register(x => new DailyUseNotificationClientProvider())
                .As<IDailyUseNotificationClientProvider>()
                .SingleInstance();

            // The WorkflowFactory constructor takes IStockODataClient and
            // ISynchronizationHttpClient, both singletons above. Every workflow it creates
            // therefore shares those two clients.
            builder.RegisterType<WorkflowFactory>()
                .As<IWorkflowFactory>()
                .SingleInstance();
            
            builder.RegisterType<DeviceVerificationService>()
                .As<IDeviceVerificationService>()
                .SingleInstance();

            // This registers the existing static log object rather than creating a new one.
            // Resolving StockEventSource yields the same instance that SynchronizationHttpClient
            // and Workflow write to directly.
            builder.RegisterInstance(StockEventSource.DailyUseInstanceLog)
                .As<StockEventSource>()
                .SingleInstance();

            builder.RegisterType<DailyUseEventSource>()
                .As<DailyUseEventSource>()
                .SingleInstance();

            // Daily use
            builder.RegisterModule(new DailyUseEventRepositoriesModule {IsPerRequest = false});
            // These modules add their own registrations. By default Autofac resolves the last
            // registration made for a service, so a later module or line that registers the same
            // service overrides an earlier one.
            builder.RegisterModule<DailyEventsServicesModule>();
            builder.RegisterModule<EventsServicesModule>();
            
            // The context is registered as both DailyUseDbContext and DbContext and is
            // per-dependency. Each resolve under either type creates a new context.
            builder.Register(context =>
            {
                // When no SqlConnectionString is configured, "TorvaNiaDailyUse" is passed
                // instead. Entity Framework treats that as a connection string name or a database
                // name.
                return new DailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse");
            }).As<DailyUseDbContext>().As<DbContext>().InstancePerDependency();
            // Like the DbContext, every repository is created anew on each resolve; none is shared
            // between consumers.
            builder.RegisterType<CostAllocationLevelDbRepository>().As<ICostAllocationLevelRepository>().InstancePerDependency();
            builder.RegisterType<CostAllocationLevelTypeDbRepository>().As<ICostAllocationLevelTypeRepository>().InstancePerDependency();
            builder.RegisterType<CostAllocationSetDbRepository>().As<ICostAllocationSetRepository>().InstancePerDependency();
            builder.RegisterType<PickListDbRepository>().As<IPickListRepository>().InstancePerDependency();
            builder.RegisterType<PickDbRepository>().As<IPickRepository>().InstancePerDependency();
            builder.RegisterType<ReturnedQuantityDbRepository>().As<IReturnedQuantityRepository>().InstancePerDependency();
            builder.Register(uri => new SynchronizationUri(new Uri((String.IsNullOrWhiteSpace(ConnectivitySettings.Instance.Synchronization?.BaseUri) ? ConnectivitySettings.Instance.AdministrationBaseUri : ConnectivitySettings.Instance.Synchronization.BaseUri) + "/Synchronization/"))).As<ISynchronizationUri>().SingleInstance();

            // Each call builds an independent container with its own singletons.
            // Workflow.SetLogContext calls this method whenever no container is set, and each such
            // call gets separate instances.
            return builder.Build();
        }
    }
}

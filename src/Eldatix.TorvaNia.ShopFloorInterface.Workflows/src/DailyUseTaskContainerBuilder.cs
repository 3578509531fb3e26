/*
 * Builds an Autofac container for the daily-use task workflow. It registers the task services,
 * event repositories and services, cost-allocation and picking repositories, several database
 * contexts that share one connection string, storage, and the client factories. The isPerRequest
 * flag goes to the modules and to RegistrationHelper.AddScope, so the caller picks the lifetime of
 * the object copier, the task service, the main DbContext and those modules' registrations.
 * Repositories and synchronization contexts are always created per dependency. The client
 * factories, the notification provider and the date-time service are shared once per container.
 * Nothing is resolved during Build, and the settings are read only when a context is resolved.
 */
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Data;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Database;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public sealed class DailyUseTaskContainerBuilder
    {
        /// <summary>
        /// Each call returns a new, independent container, so SingleInstance registrations are
        /// shared only within that container. The caller owns it and should dispose it, which also
        /// disposes the instances it tracks.
        /// </summary>
        public static IContainer Build(bool isPerRequest)
        {
            var containerBuilder = new ContainerBuilder();

            // The helper sets the lifetime of this and the other AddScope registrations from
            // isPerRequest; it is not fixed here.
            RegistrationHelper.AddScope(
                containerBuilder.Register(x => new ObjectCopier(false)).As<ObjectCopier>(),
                isPerRequest);

            containerBuilder.RegisterModule(new TasksModule { IsPerRequest = isPerRequest });

            // Binds ITasksService to the daily-use subclass, which gets its repositories and
            // progress service from this container.
            RegistrationHelper.AddScope(
                containerBuilder.RegisterType<DailyUseTasksService>().As<ITasksService>(),
                isPerRequest);

            containerBuilder.RegisterModule(new DailyUseEventRepositoriesModule { IsPerRequest = isPerRequest });
            // Only the parameterised modules receive isPerRequest; these two modules are
            // registered without it.
            containerBuilder.RegisterModule<DailyEventsServicesModule>();
            containerBuilder.RegisterModule<EventsServicesModule>();

            // Repositories are created new on every resolve, so two consumers never share a
            // repository instance.
            containerBuilder.RegisterType<CostAllocationLevelDbRepository>().
                As<ICostAllocationLevelRepository>().
                InstancePerDependency();

            containerBuilder.RegisterType<CostAllocationLevelTypeDbRepository>().
                As<ICostAllocationLevelTypeRepository>().
                InstancePerDependency();

            containerBuilder.RegisterType<CostAllocationSetDbRepository>().
                As<ICostAllocationSetRepository>().
                InstancePerDependency();

            containerBuilder.RegisterType<PickListDbRepository>().
                As<IPickListRepository>().
                InstancePerDependency();

            containerBuilder.RegisterType<PickDbRepository>().
                As<IPickRepository>().
                InstancePerDependency();

            containerBuilder.RegisterType<ReturnedQuantityDbRepository>().
                As<IReturnedQuantityRepository>().
                InstancePerDependency();

            // The lambda reads the connection string on each resolve, not during Build, and falls
            // back to the name "TorvaNiaDailyUse" when the setting is null. Registering it as
            // DbContext as well lets consumers of the base type receive this same context.
            RegistrationHelper.AddScope(
                containerBuilder.Register(_ => new DailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse")).As<DailyUseDbContext>().As<DbContext>(),
                isPerRequest);

            // Unlike DailyUseDbContext, the synchronization contexts are per dependency, so each
            // consumer gets its own instance even within one request. All of them are built from
            // the same connection string or the same fallback name.
            containerBuilder.Register(_ => new DailyUseSynchronizationDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse")).
                As<DailyUseSynchronizationDbContext>().
                As<IDailyUseSynchronizationDbContext>().
                InstancePerDependency();

            containerBuilder.Register(x => new SynchronizationDailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse")).
                As<SynchronizationDailyUseDbContext>().
                InstancePerDependency();

            containerBuilder.Register(x => new AccessControlDailyUseSynchronizationDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse")).
                As<AccessControlDailyUseSynchronizationDbContext>().
                As<IAccessControlDailyUseSynchronizationDbContext>().
                InstancePerDependency();

            // Uses a lambda with SingleInstance, so one provider is created on first resolve and
            // reused for the container's lifetime.
            containerBuilder.Register(_ => new DailyUseNotificationClientProvider()).
                As<IDailyUseNotificationClientProvider>().
                SingleInstance();

            containerBuilder.RegisterModule(new StorageModule { IsPerRequest = isPerRequest });

            // Client factories and the date-time service are singletons per container, and any
            // dependencies they take are resolved once, from the root scope.
            containerBuilder.RegisterType<AccessControlDailyUseClientFactory>()
                .As<IAccessControlDailyUseClientFactory>()
                .SingleInstance();

            containerBuilder.RegisterType<AccessControlClientFactory>()
                .As<IAccessControlClientFactory>()
                .SingleInstance();

            containerBuilder.RegisterType<StockAdministrationClientFactory>()
                .As<IStockAdministrationClientFactory>()
                .SingleInstance();

            containerBuilder.RegisterType<DateTimeService>()
                .As<IDateTimeService>()
                .SingleInstance();

            return containerBuilder.Build();
        }
    }
}

/*
 * Builds a standalone Autofac container for synchronization work, registering the storage module,
 * a blob storage client, two Entity Framework contexts, the stock and daily-use event sources, and
 * the cost-allocation, pick-list, pick and returned-quantity repositories. Each call to
 * CreateContainer builds a new container, so a single-instance registration is shared only within
 * that container.
 */
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Database;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    public static class DomainContainerBuilder
    {
        public static IContainer CreateContainer()
        {
            var builder = new ContainerBuilder();

            // Sets IsPerRequest to false on the storage module; this container has no request
            // scope.
            builder.RegisterModule(new StorageModule { IsPerRequest = false });
            // One blob storage client is created on first resolution and reused for the
            // container's lifetime.
            builder.RegisterType<SynchronizationBlobStorageClient>().As<ISynchronizationBlobStorageClient>().SingleInstance();

            // The settings are read each time a context is resolved. Without a connection string,
            // the name "TorvaNiaDailyUse" goes to the Entity Framework constructor. Each
            // dependency gets its own context, so repositories do not share change tracking.
            builder.Register<DailyUseSynchronizationDbContext>(x => new DailyUseSynchronizationDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                   .As<DailyUseSynchronizationDbContext>()
                   .As<DbContext>()
                   .As<IDailyUseSynchronizationDbContext>()
                   .As<IDbContext>()
                   .InstancePerDependency();

            // Uses the same connection lookup and fallback name as the daily-use context above,
            // but is exposed only through its own type and interface, not as DbContext or
            // IDbContext.
            builder.Register<AccessControlDailyUseSynchronizationDbContext>(x => new AccessControlDailyUseSynchronizationDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                   .As<AccessControlDailyUseSynchronizationDbContext>()
                   .As<IAccessControlDailyUseSynchronizationDbContext>()
                   .InstancePerDependency();
            
            // Registers the existing static DailyUseInstanceLog rather than constructing a new
            // event source.
            builder.Register(x => StockEventSource.DailyUseInstanceLog).As<StockEventSource>().SingleInstance();
            builder.RegisterType<DailyUseEventSource>().As<DailyUseEventSource>().SingleInstance();

            // Each resolution builds a new repository instance.
            builder.RegisterType<CostAllocationLevelDbRepository>().As<ICostAllocationLevelRepository>().InstancePerDependency();
            builder.RegisterType<CostAllocationLevelTypeDbRepository>().As<ICostAllocationLevelTypeRepository>().InstancePerDependency();
            builder.RegisterType<CostAllocationSetDbRepository>().As<ICostAllocationSetRepository>().InstancePerDependency();
            builder.RegisterType<PickListDbRepository>().As<IPickListRepository>().InstancePerDependency();
            builder.RegisterType<PickDbRepository>().As<IPickRepository>().InstancePerDependency();
            builder.RegisterType<ReturnedQuantityDbRepository>().As<IReturnedQuantityRepository>().InstancePerDependency();

            // Autofac tracks the disposable instances it creates, so per-dependency contexts
            // resolved from this root container stay alive until the container itself is disposed.
            return builder.Build();
        }
    }
}

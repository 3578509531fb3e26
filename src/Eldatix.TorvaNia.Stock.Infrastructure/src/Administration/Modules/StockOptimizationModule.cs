/*
 * Autofac module that registers the stock optimization snapshot info and result repositories,
 * using the MongoDB or the DocumentDb implementations as ApplicationConfiguration.UseMongoDb says
 * at load time. Each repository is registered under its own interface and also as an
 * ICustomerBulkRepository named "customerBulk", with lifetime chosen by AddScope from
 * IsPerRequest. Both types share that name, and Autofac resolves a single named service to the
 * last one registered, here the result repository.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Stock.Infrastructure.Administration.DocumentDb;
using Eldatix.TorvaNia.Stock.Infrastructure.Administration.MongoDb;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Module = Autofac.Module;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.Modules
{
    public sealed class StockOptimizationModule : Module
    {
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // The flag is read when the container is built, so a later change to it does not
            // switch already-built registrations.
            if (ApplicationConfiguration.UseMongoDb)
            {
                builder
                    .RegisterType<StockOptimizationSnapshotInfoMongoDbRepository>()
                    .As<IStockOptimizationSnapshotInfoRepository>()
                    .Named<ICustomerBulkRepository>("customerBulk")
                    .AddScope(IsPerRequest);

                builder
                    .RegisterType<StockOptimizationResultMongoDbRepository>()
                    .As<IStockOptimizationResultRepository>()
                    .Named<ICustomerBulkRepository>("customerBulk")
                    .AddScope(IsPerRequest);
            }
            else
            {
                builder
                    .RegisterType<StockOptimizationSnapshotInfoDocumentDbRepository>()
                    .As<IStockOptimizationSnapshotInfoRepository>()
                    .Named<ICustomerBulkRepository>("customerBulk")
                    .AddScope(IsPerRequest);

                builder
                    .RegisterType<StockOptimizationResultDocumentDbRepository>()
                    .As<IStockOptimizationResultRepository>()
                    .Named<ICustomerBulkRepository>("customerBulk")
                    .AddScope(IsPerRequest);
            }
        }
    }
}

/*
 * Wires the MongoDB-backed event repositories into an Autofac container. It registers
 * MongoDbModule first, then the repository types. Each event repository is exposed under its own
 * contract interface and also under the shared name held in BulkRepoName as
 * ICustomerBulkRepository, so all of them can be resolved together by that name for per-customer
 * bulk work. The lifetime of each registration follows IsPerRequest through AddScope.
 */
using Autofac;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Data.MongoDb;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.MongoDB;

namespace Eldatix.TorvaNia.Events.Data
{
    public class EventsMongoDbRepositoriesModule : Module
    {
        /// <summary>
        /// Shared service name for the bulk registrations below. Consumers must resolve
        /// ICustomerBulkRepository by this exact name, so changing it changes what they must ask
        /// for.
        /// </summary>
        private string BulkRepoName = "customerBulk";

        /// <summary>
        /// Read only when Load runs, so it must be set before the module is registered.
        /// EventsRepositoriesModule copies its own value in here.
        /// </summary>
        public bool IsPerRequest { get; set; }

        /// <summary>
        /// A new event repository needs the same chain as its neighbours: As for its contract, and
        /// Named for the bulk set, or bulk callers will not see it.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Registers the Mongo infrastructure module together with the repositories, whose
            // constructors all take an IMongoClient.
            builder.RegisterModule<MongoDbModule>();

            // register customer aware repositories:
            builder.RegisterType<PickEventRepository>().As<IPickEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<ReturnEventRepository>().As<IReturnEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<InventoryEventRepository>().As<IInventoryEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<WithdrawEventRepository>().As<IWithdrawEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<PickForTransferEventRepository>().As<IPickForTransferEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<PickForServiceEventRepository>().As<IPickForServiceEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<RestockEventRepository>().As<IRestockEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<UsageCostEventRepository>().As<IUsageCostEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<ScrapEventRepository>().As<IScrapEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<VendingMachineEventRepository>().As<IVendingMachineEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<RecycleEventRepository>().As<IRecycleEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<CommentEventRepository>().As<ICommentEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<GoodsReceivedEventRepository>().As<IGoodsReceivedEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<CancelOrderQuantityEventRepository>().As<ICancelOrderQuantityEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<ScrapOrderQuantityEventRepository>().As<IScrapOrderQuantityEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<AssemblyCreatedEventRepository>().As<IAssemblyCreatedEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<PlacementEventRepository>().As<IPlacementEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            // This has no As clause, so Autofac exposes it only as the named
            // ICustomerBulkRepository. It cannot be resolved by its concrete type or by any
            // interface.
            builder.RegisterType<ChangeTrackingEntryRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<PurchasedEventRepository>().As<IPurchasedEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<SystemEventRepository>().As<ISystemEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<PriceUpdateEventRepository>().As<IPriceUpdateEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
            builder.RegisterType<StockOptimizationUpdateEventRepository>().As<IStockOptimizationUpdateEventRepository>().Named<ICustomerBulkRepository>(BulkRepoName).AddScope(IsPerRequest);
        }
    }
}

/*
 * Registers the document-store event repositories in an Autofac container. Load first adds
 * DocumentDbModule with the same IsPerRequest value. It then registers each event repository under
 * its own repository interface, and again under ICustomerBulkRepository with one shared name.
 * Every registration goes through RegistrationHelper.AddScope with that flag, so the nested module
 * and every repository take their lifetime setting from one property. Code that must work with all
 * repositories at once can resolve the named ICustomerBulkRepository set instead of each
 * interface.
 */
using Autofac;
using Autofac.Builder;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Data.DocumentDb;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;

namespace Eldatix.TorvaNia.Events.Data
{
    /// <summary>
    /// Load reads IsPerRequest when the module loads, so set it on the instance before registering
    /// the module into a builder.
    /// </summary>
    public class EventsDocumentDbRepositoriesModule : Module
    {
        /// <summary>
        /// Every ICustomerBulkRepository registration below uses this one name. In Autofac,
        /// resolving an IEnumerable of the named service therefore yields all of these
        /// repositories, while resolving a single one returns the last registered.
        /// </summary>
        private string BulkRepoName = "customerBulk";
        /// <summary>
        /// Passed unchanged to DocumentDbModule and to each AddScope call, so all registrations
        /// here share one lifetime choice.
        /// </summary>
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // The nested module gets the same flag, so its registrations follow the same
            // per-request choice as the repositories below.
            builder.RegisterModule(new DocumentDbModule { IsPerRequest = IsPerRequest });

            // The concrete type is exposed both as its interface and as the named bulk service on
            // one registration, so both services resolve to the same component with the same
            // lifetime. AddScope receives that registration together with the flag.
            RegistrationHelper.AddScope(builder.RegisterType<PickEventRepository>().As<IPickEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(builder.RegisterType<ReturnEventRepository>().As<IReturnEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(builder.RegisterType<InventoryEventRepository>().As<IInventoryEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(builder.RegisterType<WithdrawEventRepository>().As<IWithdrawEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            // A new repository is included in the bulk set only if it repeats this shape: As its
            // own interface, Named with BulkRepoName, and passed through AddScope.
            RegistrationHelper.AddScope(
                builder.RegisterType<PickForTransferEventRepository>().As<IPickForTransferEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<PickForServiceEventRepository>().As<IPickForServiceEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(builder.RegisterType<RestockEventRepository>().As<IRestockEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
            
            RegistrationHelper.AddScope(
                builder.RegisterType<UsageCostEventRepository>().As<IUsageCostEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
            
            RegistrationHelper.AddScope(builder.RegisterType<ScrapEventRepository>().As<IScrapEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<VendingMachineEventRepository>().As<IVendingMachineEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
            
            RegistrationHelper.AddScope(
                builder.RegisterType<RecycleEventRepository>().As<IRecycleEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
            
            RegistrationHelper.AddScope(builder.RegisterType<CommentEventRepository>().As<ICommentEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<GoodsReceivedEventRepository>().As<IGoodsReceivedEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<CancelOrderQuantityEventRepository>().As<ICancelOrderQuantityEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<ScrapOrderQuantityEventRepository>()
                    .As<IScrapOrderQuantityEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<AssemblyCreatedEventRepository>().As<IAssemblyCreatedEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(builder.RegisterType<PlacementEventRepository>().As<IPlacementEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(builder.RegisterType<PurchasedEventRepository>().As<IPurchasedEventRepository>()
                .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
            
            RegistrationHelper.AddScope(
                builder.RegisterType<SystemEventRepository>().As<ISystemEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);

            RegistrationHelper.AddScope(
                builder.RegisterType<PriceUpdateEventRepository>().As<IPriceUpdateEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
            
            // As the last named registration, this is what a single ResolveNamed of
            // ICustomerBulkRepository with BulkRepoName returns.
            RegistrationHelper.AddScope(
                builder.RegisterType<StockOptimizationUpdateEventRepository>().As<IStockOptimizationUpdateEventRepository>()
                    .Named<ICustomerBulkRepository>(BulkRepoName), IsPerRequest);
        }
    }
}

/*
 * Wires the Autofac container for the daily-use stock service: repositories, domain and validation
 * services, database contexts, event sources, modules and client factories. Both public methods
 * add to one shared ContainerBuilder. Each calls RegisterDbRepositories and then RegisterServices
 * with a per-request flag that is handed to AddScope for most components, adds its own context and
 * access-control registrations, and then calls Build. CreateContainer also adds Web API
 * controllers, the unit-of-work configurator and a hook that gives each activated configurable
 * repository its decorator. Where a service is registered more than once, Autofac resolves the
 * last registration by default, so the order of these calls decides which registration wins. The
 * builder lives in a field, so an instance should build only one container.
 */
using System;
using System.Data.Entity;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using Autofac;
using Autofac.Integration.WebApi;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.RateLimiting;
using Eldatix.TorvaNia.Events.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Infrastructure.LogFiles;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Integration.Apex.Client;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.Integration;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Stock.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Database;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Email;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Contexts;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.VendingMachines.Client;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;
using IContainer = Autofac.IContainer;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    /// <summary>
    /// Holds no state but the builder. A caller picks CreateContainer or
    /// CreateContainerPerLifetimeScope and keeps the returned container, which holds every
    /// SingleInstance component registered here.
    /// </summary>
    public class DailyUseContainerBuilder
    {
        /// <summary>
        /// Collects every registration. Nothing is registered until one of the Create methods runs,
        /// and each of them ends by calling Build on this same builder.
        /// </summary>
        private readonly ContainerBuilder _builder;

        public DailyUseContainerBuilder()
        {
            _builder = new ContainerBuilder();
        }

        /// <summary>
        /// Builds a container whose two main database contexts do not depend on the flag-driven
        /// lifetime. Both helpers run with the flag false, and then
        /// DailyUseSynchronizationDbContext and DailyUseDbContext are registered again with
        /// InstancePerLifetimeScope. Those later registrations become the defaults, so each child
        /// lifetime scope a caller begins gets its own pair of contexts. Compared with
        /// CreateContainer, no controllers, unit-of-work configurator, decorator hook, blob client,
        /// rate limiting or workflow factory registration is added here.
        /// </summary>
        public IContainer CreateContainerPerLifetimeScope(IWorkflowFactory workflowFactory)
        {
            // The helpers run first, but their position only matters for duplicates. Constructor
            // dependencies are resolved at activation, so a repository that needs a DbContext gets
            // whichever registration of it is the default once Build runs, and that is the
            // registration at the end of this method.
            RegisterDbRepositories(false);
            RegisterServices(false);

            // Registered under its concrete type and its interface, with one instance per lifetime
            // scope shared by both. Resolving
            // it from the built container itself rather than a child scope yields a single context
            // kept for the container's whole life. As elsewhere, only a null setting falls back to
            // the name.
            _builder.Register(x => new DailyUseSynchronizationDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                .As<DailyUseSynchronizationDbContext>()
                .As<IDailyUseSynchronizationDbContext>()
                .InstancePerLifetimeScope();

            // Replaces the DailyUseDbContext registration that RegisterServices made with the
            // false flag. Because it is also exposed as DbContext, the lambda that builds
            // StockLocationDbRepository, and any other component asking for DbContext, receives
            // this per-scope instance.
            _builder.Register(x => new DailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                .As<DailyUseDbContext>()
                .As<DbContext>()
                .InstancePerLifetimeScope();

            // The DailyUseAccessControlProvider is handed over as a delegate. Its constructor only
            // runs when CustomerAccessControlProvider invokes that delegate, and each invocation
            // builds a new one around the same workflowFactory. The wrapper itself is a single
            // instance for the whole container.
            _builder.Register(context => new CustomerAccessControlProvider(
                    () => new DailyUseAccessControlProvider(workflowFactory)))
                .As<IAccessControlProvider>()
                .SingleInstance();

            // Build takes the registrations made above and in the two helpers. The builder keeps
            // them afterwards, so this instance is not meant to produce a second container.
            return _builder.Build();
        }

        /// <summary>
        /// Builds the container for Web API hosting. isPerRequest defaults to true and goes to
        /// AddScope for the unit-of-work configurator and, through the helpers, for most
        /// repositories and services. Passing false gives whatever lifetimes AddScope assigns in
        /// that case. The workflowFactory is captured by the access-control delegate and is also
        /// registered so it can be injected.
        /// </summary>
        public IContainer CreateContainer(IWorkflowFactory workflowFactory, bool isPerRequest = true)
        {
            // Scans the assembly that contains this class and registers its Web API controller
            // types with the builder.
            _builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // One registration stands behind two interfaces. Within one shared lifetime, the
            // IUnitOfWorkConfigurator a service receives and the IRepositoryDecorator the hook
            // below gives to repositories are the same object, unless AddScope makes a new
            // instance on every resolve.
            _builder.RegisterType<UnitOfWorkConfigurator>()
                    .As<IUnitOfWorkConfigurator>()
                    .As<IRepositoryDecorator>()
                    .AddScope(isPerRequest);

            // Attaches an Activated handler to each component that enters the registry after this
            // callback runs during Build. It therefore sits before RegisterDbRepositories and
            // RegisterServices, whose repositories it has to reach. The controllers and
            // configurator registered earlier in this method are already in the registry by then
            // and do not pass through the Registered event. The effect is property injection
            // applied across all later registrations without any single registration asking for
            // it.
            _builder.RegisterCallback(componentRegistry =>
                componentRegistry.Registered += (sender1, componentRegisteredEventArgs) =>
                    componentRegisteredEventArgs.ComponentRegistration.Activated += (sender2, activatedEventArgs) =>
                    {
                        // Every activation of every later component passes through this test.
                        // Instances that do not implement IConfigurableRepository are left
                        // untouched.
                        if (activatedEventArgs.Instance is IConfigurableRepository repositoryImplementation)
                        {
                            // Resolved through the activating context rather than the root
                            // container, so a scoped IRepositoryDecorator comes from the same
                            // resolve operation and scope that produced the repository. Activated
                            // fires once per created instance, so a repository shared within a
                            // scope receives its decorator only when it is first built.
                            repositoryImplementation.RepositoryDecorator = activatedEventArgs.Context.Resolve<IRepositoryDecorator>();
                        }
                    });


            // Registered here with IsPerRequest false. RegisterServices registers the same module
            // again with the caller's flag, and for any service both registrations provide, that
            // later one is what Autofac resolves by default.
            _builder.RegisterModule(new Eldatix.TorvaNia.Infrastructure.Storage.StorageModule {IsPerRequest = false});
            // A single blob client for the whole container, whatever isPerRequest is.
            _builder.RegisterType<SynchronizationBlobStorageClient>().As<ISynchronizationBlobStorageClient>().SingleInstance();
            // Rate limiting is added only in this method. Containers from
            // CreateContainerPerLifetimeScope do not include this module.
            _builder.RegisterModule(new RateLimitingModule());

            // These run after the decorator hook is attached, so every repository they register
            // receives its RepositoryDecorator when it is activated.
            RegisterDbRepositories(isPerRequest);
            RegisterServices(isPerRequest);
            // The delegate closes over this call's workflowFactory argument, so each container's
            // provider wraps the factory it was built with.
            _builder.Register(context => new CustomerAccessControlProvider(
                    () => new DailyUseAccessControlProvider(workflowFactory)))
                .As<IAccessControlProvider>()
                .SingleInstance();

            // The lambda's declared return type is IWorkflowFactory, so AsSelf registers the
            // service under IWorkflowFactory rather than the argument's concrete type, and
            // components must ask for the interface. The same object is returned on every resolve.
            _builder.Register(context => workflowFactory)
                .AsSelf()
                .SingleInstance();


            // Built after all registrations, including those from the helpers. A duplicate
            // registered earlier is no longer the default, but it can still be reached through
            // IEnumerable resolution.
            return _builder.Build();
        }

        /// <summary>
        /// Registers the services, validators, contexts, event sources and modules that both
        /// containers share. isPerRequest only reaches components registered with AddScope and
        /// modules given IsPerRequest. SingleInstance registrations here are container-wide either
        /// way. A few items are registered twice in this method, and the second registration
        /// becomes the default.
        /// </summary>
        private void RegisterServices(bool isPerRequest)
        {
            // TasksModule is registered again near the end of this method with the same flag.
            // Anything the module registers twice follows Autofac's last-wins rule for defaults.
            _builder.RegisterModule(new Tasks.TasksModule { IsPerRequest = isPerRequest });
            // The client factories and the principal helper are singletons whatever the flag, so
            // one instance serves every request and scope.
            _builder.RegisterType<AccessControlDailyUseClientFactory>().As<IAccessControlDailyUseClientFactory>().SingleInstance();
            _builder.RegisterType<PrincipalHelper>().As<IPrincipalHelper>().SingleInstance();
            // A repository registered among the services. Unlike the ones in
            // RegisterDbRepositories, it is not marked with AsCustomerDeletable.
            _builder.RegisterType<DailyUseMatchingItemDbRepository>()
                    .As<IDailyUseMatchingItemRepository>()
                    .AddScope(isPerRequest);

            // Registered only as its own concrete type, so consumers must depend on RestockContext
            // directly rather than on an interface.
            _builder.RegisterType<RestockContext>().AddScope(isPerRequest);

            _builder.RegisterType<ItemLocationQuantityService>()
                .As<IDailyUseItemLocationQuantityService>()
                .AddScope(isPerRequest);
            // The purchase client and its factory follow the request flag, while the stock client
            // factories on the next lines are singletons.
            _builder.RegisterType<PurchaseClient>().As<IPurchaseClient>().AddScope(isPerRequest);
            _builder.RegisterType<PurchaseClientFactory>().As<IPurchaseClientFactory>().AddScope(isPerRequest);
            // StockDailyUseClientFactory is registered a second time further down with the same
            // interface and lifetime. That later registration is the default.
            _builder.RegisterType<StockDailyUseClientFactory>().As<IStockDailyUseClientFactory>().SingleInstance();
            _builder.RegisterType<StockAdministrationClientFactory>().As<IStockAdministrationClientFactory>().SingleInstance();

            _builder.RegisterType<ItemLocationIteratorService>()
                .As<IItemLocationIteratorService>()
                .AddScope(isPerRequest);

            // A singleton among scoped services. It is created once for the container, so its own
            // dependencies are resolved from the root scope and not from a request scope.
            _builder.RegisterType<DeviceVerificationService>().As<IDeviceVerificationService>().SingleInstance();

            // The daily-use pick service backs the general IPickService, so anything in this
            // container asking for IPickService gets the daily-use implementation.
            _builder.RegisterType<DailyUsePickService>()
                .As<IPickService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<WithdrawService>()
                .As<IWithdrawService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ReturnService>()
                .As<IReturnService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<RecycleService>()
                    .As<IRecycleService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ScrapService>()
                .As<IScrapService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<RestockService>()
                .As<IRestockService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<GoodsReceivedService>()
                .As<IGoodsReceivedService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CancelService>()
                .As<ICancelService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<OverstockingService>()
                .As<IOverstockingService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<QuantitiesService>()
                .As<IQuantitiesService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CustomFieldService>()
                .As<ICustomFieldService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CustomFieldListItemService>()
                .As<ICustomFieldListItemService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemService>()
                .As<IDailyUseItemService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemRelationService>()
                .As<IDailyUseItemRelationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemCustomFieldValueService>()
                .As<IDailyUseItemCustomFieldValueService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ShopFloorPrivilegesService>()
                    .As<IShopFloorPrivilegesService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<InventoryService>()
                .As<IInventoryService>()
                .AddScope(isPerRequest);

            // One registration serves both the general and the daily-use assignment interfaces, so
            // within one shared lifetime both interface names resolve to the same instance.
            _builder.RegisterType<InventoryItemAssignmentService>()
                .As<IInventoryItemAssignmentService>()
                .As<IDailyUseInventoryItemAssignmentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseQuantityRestrictionService>()
                .As<IDailyUseQuantityRestrictionService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<LocationInventoryService>()
                .As<ILocationInventoryService>()
                .AddScope(isPerRequest);


            _builder.RegisterType<ItemActionService>()
                .As<IItemActionService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionQuantityService>()
                .As<IItemActionQuantityService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionLocationService>()
                .As<IItemActionLocationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionItemService>()
                .As<IItemActionItemService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionListService>()
                .As<IItemActionListService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<PickValidationService>()
                .As<IPickValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ReturnValidationService>()
                .As<IReturnValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemDeviceAssignmentValidationService>()
                .As<IDailyUseItemDeviceAssignmentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemLocationAssignmentValidationService>()
                .As<IDailyUseItemLocationAssignmentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseSerializedItemInstanceValidationService>()
                .As<IDailyUseSerializedItemInstanceValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<WithdrawValidationService>()
                .As<IWithdrawValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<RestockValidationService>()
                .As<IRestockValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<GoodsReceivedValidationService>()
                .As<IGoodsReceivedValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ScrapValidationService>()
                .As<IScrapValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CancelValidationService>()
                .As<ICancelValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<QuantitiesValidationService>()
                    .As<IQuantitiesValidationService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<InventoryValidationService>()
                .As<IInventoryValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<LocationInventoryValidationService>()
                .As<ILocationInventoryValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<InventoryItemAssignmentValidationService>()
                .As<IInventoryItemAssignmentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<InventoryTransformationService>()
                .As<IInventoryTransformationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionValidationService>()
                .As<IItemActionValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionListValidationService>()
                .As<IItemActionListValidationService>()
                .AddScope(isPerRequest);

            // Wraps a static provider in a delegate, so the property is read on first resolve
            // rather than during registration. SingleInstance then keeps that first value for the
            // container's life.
            _builder.Register(context => RemoteEmailSettingsProvider.AdministrationEmailSettingsProvider)
                .As<IRemoteEmailSettingsProvider>()
                .SingleInstance();

            // The on-premise setting is read once, while this method runs, and the chosen handler
            // stays for the life of the container. On-premise installs get TaskEmailHandler with
            // the request lifetime. Otherwise a single shared MailKitEmailHandler is used.
            if(ConnectivitySettings.Instance.IsOnPremise)
            {
                _builder.RegisterType<TaskEmailHandler>().As<IEmailHandler>().AddScope(isPerRequest);
            }
            else
            {
                _builder.RegisterType<MailKitEmailHandler>().As<IEmailHandler>().SingleInstance();
            }

            _builder.RegisterType<CDLogFilesIterator>()
                .As<ILogFileIterator>()
                .SingleInstance();

            _builder.RegisterType<SupportService>()
                    .As<ISupportService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<SupportValidationService>()
                .As<ISupportValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<StockLocationViewService>()
                .As<IStockLocationViewService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DeviceViewService>()
                .As<IDeviceViewService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<StorageDeviceViewService>()
                    .As<IStorageDeviceViewService>()
                    .AddScope(isPerRequest);

            // The daily-use device configuration service and its validator back the general
            // interfaces, so requests for IDeviceConfigurationService receive the daily-use
            // implementation.
            _builder.RegisterType<DailyUseDeviceConfigurationService>()
                .As<IDeviceConfigurationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseDeviceConfigurationValidationService>()
                .As<IDeviceConfigurationValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<SparePartRelationService>()
                .As<ISparePartRelationService>()
                .AddScope(isPerRequest);

            // Uses a lambda registration because ObjectCopier is built with a fixed constructor
            // argument. Every copier resolved from this registration is configured the same way.
            _builder.Register(x => new ObjectCopier(true))
                .As<ObjectCopier>()
                .AddScope(isPerRequest);

            // The cost-allocation set and level services here are daily-use implementations
            // standing behind the general interfaces.
            _builder.RegisterType<DailyUseCostAllocationSetService>()
                .As<ICostAllocationSetService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseCostAllocationLevelService>()
                .As<ICostAllocationLevelService>()
                .AddScope(isPerRequest);

            // Exposed as both the general and the daily-use interface from one registration, in
            // the same way as the inventory assignment service above.
            _builder.RegisterType<DailyUseCostAllocationDefinitionService>()
                .As<ICostAllocationDefinitionService>()
                .As<IDailyUseCostAllocationDefinitionService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationInstanceService>()
                .As<ICostAllocationInstanceService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseCostAllocationStructureService>()
                .As<IDailyUseCostAllocationStructureService>()
                .As<ICostAllocationStructureService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseCostAllocationStructureValidationService>()
                .As<IDailyUseCostAllocationStructureValidationService>()
                .AddScope(isPerRequest);

            // Both the daily-use and the general stock location services are registered, each
            // under its own interface. The implementation a consumer gets depends only on the
            // interface it asks for.
            _builder.RegisterType<DailyUseStockLocationService>()
                .As<IDailyUseStockLocationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<StockLocationService>()
                .As<IStockLocationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CodeEntityService>()
                .As<ICodeEntityService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CodeEntityValidationService>()
                .As<ICodeEntityValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseCodeEntityService>()
                .As<IDailyUseCodeEntityService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseCodeEntityValidationService>()
                .As<IDailyUseCodeEntityValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<StockService>()
                .As<IStockService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<StorageModuleService>()
                .As<IStorageModuleService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseStorageModuleService>()
                .As<IDailyUseStorageModuleService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseStorageModuleValidationService>()
                .As<IDailyUseStorageModuleValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseLantarioStorageModuleService>()
                .As<IDailyUseLantarioStorageModuleService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<StorageDeviceService>()
                .As<IStorageDeviceService>()
                .AddScope(isPerRequest);

            // RegisterModule<T> creates the module with its default property values, so the
            // request flag does not reach ApexClientModule the way it reaches TasksModule.
            _builder.RegisterModule<ApexClientModule>();

            _builder.RegisterType<TrajectoryDeviceAccessSynchronizationService>()
                .As<ITrajectoryDeviceAccessService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrajectoryLocationAssignmentSynchronizationService>()
                .As<ITrajectoryLocationAssignmentSynchronizationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrajectoryLocationAssignmentService>()
                .As<ITrajectoryLocationAssignmentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrajectoryConsumptionService>()
                .As<ITrajectoryConsumptionService>()
                .AddScope(isPerRequest);

            // Repeats the registration from earlier in this method. Being later, it is the
            // default, and resolving IEnumerable<IStockDailyUseClientFactory> would yield two
            // factories.
            _builder.RegisterType<StockDailyUseClientFactory>().As<IStockDailyUseClientFactory>().SingleInstance();

            _builder.RegisterType<VendingTransactionService>()
                .As<IVendingTransactionService>()
                .AddScope(isPerRequest);

            // ItemDeviceAssignmentEntityService backs the general interface.
            // DailyUseItemDeviceAssignmentService is a separate registration under the daily-use
            // interface, so the two are distinct objects.
            _builder.RegisterType<ItemDeviceAssignmentEntityService>()
                .As<IItemDeviceAssignmentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemDeviceAssignmentService>()
                .As<IDailyUseItemDeviceAssignmentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemAssignmentStockLocationViewService>()
                .As<IItemAssignmentStockLocationViewService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemLocationAssignmentService>()
                .As<IDailyUseItemLocationAssignmentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseSerializedItemInstanceService>()
                .As<IDailyUseSerializedItemInstanceService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemLocationAssignmentService>()
                .As<IItemLocationAssignmentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DeviceValidationService>()
                .As<IDeviceValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationLevelValidationService>()
                .As<ICostAllocationLevelValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationLevelTypeValidationService>()
                    .As<ICostAllocationLevelTypeValidationService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationDefinitionValidationService>()
                .As<ICostAllocationDefinitionValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationInstanceValidationService>()
                .As<ICostAllocationInstanceValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationSetValidationService>()
                .As<ICostAllocationSetValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemValidationService>()
                .As<IItemValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemValidationService>()
                .As<IDailyUseItemValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseStockLocationValidationService>()
                .As<IDailyUseStockLocationValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CommentService>()
                    .As<ICommentService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<StockValidationService>()
                .As<IStockValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemDeviceAssignmentValidationService>()
                .As<IItemDeviceAssignmentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemLocationAssignmentValidationService>()
                .As<IItemLocationAssignmentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemNotificationValidationService>()
                .As<IItemNotificationValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceService>()
                    .As<ISerializedItemInstanceService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceValidationService>()
                    .As<ISerializedItemInstanceValidationService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceCommentService>()
                .As<ISerializedItemInstanceCommentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceCommentValidationService>()
                .As<ISerializedItemInstanceCommentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseSerializedItemInstanceCommentService>()
                .As<IDailyUseSerializedItemInstanceCommentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseSerializedItemInstanceCommentValidationService>()
                .As<IDailyUseSerializedItemInstanceCommentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemDocumentService>()
                .As<ISerializedItemDocumentService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemDocumentValidationService>()
                .As<ISerializedItemDocumentValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemOverviewService>()
                .As<ISerializedItemOverviewService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUsePruneValidationService>()
                .As<IDailyUsePruneValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUsePruneService>()
                .As<IDailyUsePruneService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemImageService>()
                .As<IItemImageService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<EntityThumbnailService>()
                .As<IEntityThumbnailService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<EntityThumbnailValidationService>()
                .As<IEntityThumbnailValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemCategoryService>()
                .As<IItemCategoryService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemCategoryValidationService>()
                .As<IItemCategoryValidationService>()
                .AddScope(isPerRequest);

            // The daily-use notification service answers both the general and the daily-use
            // interfaces through one registration.
            _builder.RegisterType<DailyUseItemNotificationService>()
                .As<IItemNotificationService>()
                .As<IDailyUseItemNotificationService>()
                .AddScope(isPerRequest);


            // Another repository registered among the services. It is marked with
            // AsCustomerDeletable like those in RegisterDbRepositories.
            _builder.RegisterType<SettingsViewDbRepository>()
                .As<ISettingsViewRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ReadOnlySettingsService>()
                .As<IReadOnlySettingsService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<PickListItemRelationService>()
                .As<IPickListItemRelationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUsePickListService>()
                .As<IDailyUsePickListService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<PickListService>()
                .As<IPickListService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUsePickListValidationService>()
                .As<IDailyUsePickListValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<AssemblyService>()
                .As<IAssemblyService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<AssemblyValidationService>()
                .As<IAssemblyValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<RotatorStorageLocationValidationService>()
                .As<IRotatorStorageLocationValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<RotatorStorageModuleService>()
                .As<IRotatorStorageModuleService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<RotatorStorageLocationService>()
                .As<IRotatorStorageLocationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrayStorageModuleValidationService>()
                .As<ITrayStorageModuleValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrayStorageModuleService>()
                .As<ITrayStorageModuleService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrayStockLocationValidationService>()
                .As<ITrayStockLocationValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<TrayStockLocationService>()
                .As<ITrayStockLocationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<AssemblyItemRelationService>()
                    .As<IAssemblyItemRelationService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseDocumentService>()
                    .As<IDailyUseDocumentService>()
                    .AddScope(isPerRequest);

            _builder.RegisterType<RemoteDocumentStreamService>()
                    .As<IRemoteDocumentStreamService>()
                    .AddScope(isPerRequest);

            // Shared by the scoped registration and the Func registration below, so both build
            // contexts the same way. Only a null setting falls back to "TorvaNiaDailyUse"; an
            // empty string is passed through as is. The setting is read on each call, not when the
            // container is built.
            Func<DailyUseSynchronizationDbContext> factory = () =>
                new DailyUseSynchronizationDbContext(ConnectivitySettings.Instance.SqlConnectionString ??
                                                     "TorvaNiaDailyUse");
            // Scoped contexts come from the shared factory. The container creates them and
            // disposes them when the owning lifetime ends. In CreateContainerPerLifetimeScope, a
            // later InstancePerLifetimeScope registration replaces this one as the default.
            _builder.Register(x => factory()).As<DailyUseSynchronizationDbContext>().As<IDailyUseSynchronizationDbContext>().AddScope(isPerRequest);
            // An explicit Func<DailyUseSynchronizationDbContext> registration takes precedence
            // over the factory Autofac would otherwise generate for that type. Callers therefore
            // get contexts built outside the container: each call makes a new context that no
            // scope tracks, and the caller must dispose it. Func<T> is covariant, which is why the
            // same delegate also satisfies Func<IDailyUseSynchronizationDbContext>.
            _builder.Register(x => factory).As<Func<DailyUseSynchronizationDbContext>>().As<Func<IDailyUseSynchronizationDbContext>>().SingleInstance();


            // Also exposed as DbContext, so components that ask for the base type receive the
            // daily-use context. In CreateContainerPerLifetimeScope a later registration replaces
            // this one as the default.
            _builder.Register(x => new DailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                .As<DailyUseDbContext>()
                .As<DbContext>()
                .AddScope(isPerRequest);

            // A third context type built from the same connection setting and fallback name,
            // registered only under its concrete type.
            _builder.Register(x => new Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context.SynchronizationDailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                .As<SynchronizationDailyUseDbContext>()
                .AddScope(isPerRequest);

            // Registers an existing static instance. The container hands out that same object for
            // both StockEventSource and IEventSource instead of creating one.
            _builder.RegisterInstance(StockEventSource.DailyUseInstanceLog)
                .As<StockEventSource>()
                .As<IEventSource>()
                .SingleInstance();

            // Unlike the stock event source, DailyUseEventSource is constructed by the container,
            // once, on first resolve.
            _builder.RegisterType<DailyUseEventSource>().As<DailyUseEventSource>().SingleInstance();

            // The second registration of the storage module. In CreateContainer it follows the
            // IsPerRequest false registration, so this one, carrying the caller's flag, becomes
            // the default for any service both provide.
            _builder.RegisterModule(new Eldatix.TorvaNia.Infrastructure.Storage.StorageModule { IsPerRequest = isPerRequest });
            // The event repositories follow the request flag. The two event-service modules that
            // follow are created with default properties.
            _builder.RegisterModule(new DailyUseEventRepositoriesModule { IsPerRequest = isPerRequest });
            _builder.RegisterModule<DailyEventsServicesModule>();
            _builder.RegisterModule<EventsServicesModule>();

            // TasksModule again, with the same flag as its registration at the top of this method.
            _builder.RegisterModule(new Tasks.TasksModule { IsPerRequest = isPerRequest });

            // The client factories for the non-SQL store and for vending machines are singletons
            // shared across all scopes.
            _builder.RegisterType<NonSqlClientFactory>().As<INonSqlClientFactory>().SingleInstance();
            _builder.RegisterType<VendingMachinesClientFactory>().As<IVendingMachineClientFactory>().SingleInstance();
        }

        /// <summary>
        /// Registers the data repositories. All of them take their lifetime from AddScope with the
        /// given flag, and every one except the lookup repository is marked with
        /// AsCustomerDeletable. Order within this method has no runtime effect, because each
        /// repository's dependencies are resolved when it is activated, after Build.
        /// </summary>
        private void RegisterDbRepositories(bool isPerRequest)
        {
            // Each repository is registered only under its interface, not its concrete type, so
            // consumers must depend on the interface.
            _builder.RegisterType<ItemLocationQuantityDbRepository>()
                    .As<IItemLocationQuantityRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemDeviceAssignmentDbRepository>()
                    .As<IDailyUseItemDeviceAssignmentRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemLocationAssignmentRepository>()
                    .As<IDailyUseItemLocationAssignmentRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseSerializedItemInstanceDbRepository>()
                    .As<IDailyUseSerializedItemInstanceRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseSerializedItemInstanceCommentDbRepository>()
                    .As<IDailyUseSerializedItemInstanceCommentRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemActionDbRepository>()
                    .As<IDailyUseItemActionRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseItemActionListDbRepository>()
                    .As<IDailyUseItemActionListRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickQuantityRestrictionDbRepository>()
                    .As<IPickQuantityRestrictionRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ShiftQuantityRestrictionDbRepository>()
                    .As<IShiftQuantityRestrictionRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<TimePeriodQuantityRestrictionDbRepository>()
                    .As<ITimePeriodQuantityRestrictionRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickDbRepository>()
                    .As<IPickRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickListDbRepository>()
                    .As<IPickListRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickListUserRelationDbRepository>()
                    .As<IPickListUserRelationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickListUserGroupRelationDbRepository>()
                    .As<IPickListUserGroupRelationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickListItemRelationDbRepository>()
                    .As<IPickListItemRelationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<PickListCARelationDbRepository>()
                .As<IPickListCARelationRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<PickCostAllocationDbRepository>()
                    .As<IPickCostAllocationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ReturnedQuantityDbRepository>()
                    .As<IReturnedQuantityRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<InventoryDbRepository>()
                    .As<IInventoryRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<InventoryItemAssignmentDbRepository>()
                    .As<IInventoryItemAssignmentRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionRepository>()
                    .As<IItemActionRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionListRepository>()
                    .As<IItemActionListRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionListAclRepository>()
                    .As<IItemActionListAclRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<AssemblyItemRelationDbRepository>()
                    .As<IAssemblyItemRelationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);



            _builder.RegisterType<DeviceDbRepository>()
                    .As<IDeviceRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DeviceInformationDbRepository>()
                    .As<IDeviceInformationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<DeviceSettingsDbRepository>()
                    .As<IDeviceSettingsRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemActionQuantitiesRepository>()
                .As<IItemActionQuantitiesRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemDbRepository>()
                .As<IItemRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ServiceCalibrationDbRepository>()
                .As<IServiceCalibrationRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<StockDbRepository>()
                .As<IStockRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<StorageModuleDbRepository>()
                .As<IStorageModuleRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<StorageDeviceDbRepository>()
                .As<IStorageDeviceRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            // Built by a lambda instead of RegisterType, so its constructor receives whatever
            // DbContext resolves to at activation. That is the DailyUseDbContext registered in
            // RegisterServices or, in CreateContainerPerLifetimeScope, its per-scope replacement.
            _builder.Register(container => new StockLocationDbRepository(container.Resolve<DbContext>()))
                .As<IStockLocationRepository>()
                .AsCustomerDeletable()
                .OnActivated(x =>
                {
                    // The storage device and storage module repositories are assigned after
                    // construction. They are null inside the constructor and set before the
                    // instance reaches its consumer. Both are resolved from the same activation
                    // context, so they come from the same scope as this repository.
                    x.Instance.StorageDeviceRepository = x.Context.Resolve<IStorageDeviceRepository>();
                    x.Instance.StorageModuleRepository = x.Context.Resolve<IStorageModuleRepository>();
                })
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseStockLocationDbRepository>()
                .As<IDailyUseStockLocationRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseStorageModuleDbRepository>()
                .As<IDailyUseStorageModuleRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseCodeEntityDbRepository>()
                .As<IDailyUseCodeEntityRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CodeEntityDbRepository>()
                .As<ICodeEntityRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemDeviceAssignmentDailyUseDbRepository>()
                    .As<IItemDeviceAssignmentRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemLocationAssignmentDbRepository>()
                    .As<IItemLocationAssignmentRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemNotificationRepository>()
                    .As<IItemNotificationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceDbRepository>()
                    .As<ISerializedItemInstanceRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceCommentDbRepository>()
                .As<ISerializedItemInstanceCommentRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemDocumentDbRepository>()
                .As<ISerializedItemDocumentRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<SparePartRelationDbRepository>()
                .As<ISparePartRelationRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<StockAclDbRepository>()
                .As<IStockAclRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<DeviceAclDbRepository>()
                .As<IDeviceAclRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<StorageDeviceAclDbRepository>()
                .As<IStorageDeviceAclRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemAclDbRepository>()
                .As<IItemAclRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<EntityPermissionDbRepository>()
                .As<IEntityPermissionRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ShopFloorPrivilegesDbRepository>()
                .As<IShopFloorPrivilegesRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationLevelDbRepository>()
                .As<ICostAllocationLevelRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationLevelTypeDbRepository>()
                    .As<ICostAllocationLevelTypeRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationDefinitionDbRepository>()
                .As<ICostAllocationDefinitionRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationInstanceDbRepository>()
                .As<ICostAllocationInstanceRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationStructureDbRepository>()
                .As<ICostAllocationStructureRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationSetAclDbRepository>()
                .As<ICostAllocationSetAclRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CostAllocationSetDbRepository>()
                .As<ICostAllocationSetRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<EntityThumbnailDbRepository>()
                .As<IEntityThumbnailRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemImageDbRepository>()
                .As<IItemImageRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemTranslationDbRepository>()
                    .As<IItemTranslationRepository>()
                    .AsCustomerDeletable()
                    .AddScope(isPerRequest);

            _builder.RegisterType<ItemCategoryDbRepository>()
                .As<IItemCategoryRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            // The lookup repository is registered with the request-flag lifetime but without
            // AsCustomerDeletable.
            _builder.RegisterType<StockDailyUseLookupRepository>()
                .As<ILookupRepository>()
                .AddScope(isPerRequest);

            _builder.RegisterType<VendorSettingsDbRepository>()
                .As<IVendorSettingsRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ManufacturerSettingsDbRepository>()
                .As<IManufacturerSettingsRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<DocumentDbRepository>()
                .As<IDocumentRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            // The custom field repositories close the list: definitions, list items, and the
            // values attached to items, stock and serialized item instances, all with the same
            // pattern as the repositories above.
            _builder.RegisterType<CustomFieldDbRepository>()
                .As<ICustomFieldRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<CustomFieldListItemDbRepository>()
                .As<ICustomFieldListItemRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<ItemCustomFieldValueDbRepository>()
                .As<IItemCustomFieldValueRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<StockCustomFieldValueDbRepository>()
                .As<IStockCustomFieldValueRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<SerializedItemInstanceCustomFieldValueDbRepository>()
                .As<ISerializedItemInstanceCustomFieldValueRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);
        }
    }
}

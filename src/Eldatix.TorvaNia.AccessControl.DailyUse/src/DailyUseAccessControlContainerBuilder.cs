/*
 * Builds the Autofac container for the daily-use access-control web API. It registers the API
 * controllers of the running assembly; the settings, tasks, storage and Apex client modules; the
 * Entity Framework contexts, repositories and domain services; and the integration client
 * factories. Per-unit-of-work components take their lifetime from AddScope with the single
 * isPerRequest flag, so one switch sets it for every host. Client factories, the event-source log
 * and the remote email settings provider are singletons. The email handler implementation is
 * chosen from ConnectivitySettings when the container is built.
 */
using System.Data.Entity;
using System.Net.Http;
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Integration.WebApi;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.AccessControl.DailyUse.Services;
using Eldatix.TorvaNia.AccessControl.DailyUse.Services.Integration;
using Eldatix.TorvaNia.AccessControl.DailyUse.Services.Validation;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Database;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Integration.Accessories.Client;
using Eldatix.TorvaNia.Integration.Apex.Client;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.Infrastructure.Email;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Contracts;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Contracts.Integration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
    /// <summary>
    /// Wraps one ContainerBuilder. CreateContainer adds every registration to it and then builds
    /// it, so each instance serves a single CreateContainer call.
    /// </summary>
    public class DailyUseAccessControlContainerBuilder
    {
        private readonly ContainerBuilder _builder;

        public DailyUseAccessControlContainerBuilder()
        {
            _builder = new ContainerBuilder();
        }

        /// <summary>
        /// isPerRequest is passed to the modules that accept it and to each AddScope call; it
        /// defaults to true for the Web API host, and callers outside a request pass false.
        /// </summary>
        public IContainer CreateContainer(bool isPerRequest = true)
        {
            // Registers every ApiController subclass found in this assembly, which lets the
            // controllers receive the services registered below through their constructors.
            _builder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // The settings and tasks modules get the same lifetime flag as the direct
            // registrations, so their components live as long as the services that use them.
            _builder.RegisterModule(new SettingsModule { IsPerRequest = isPerRequest });
            _builder.RegisterModule(new TasksModule { IsPerRequest = isPerRequest });

            _builder.RegisterType<GeneralSettingsService>()
                .As<IGeneralSettingsService>()
                .AddScope(isPerRequest);

            // The event source is the static Log instance, exposed both as its concrete type and
            // as IEventSource and shared for the container's whole lifetime.
            _builder.Register(context => AccessControlEventSource.Log)
                .As<AccessControlEventSource>()
                .As<IEventSource>()
                .SingleInstance();

            // Falls back to the "TorvaNiaDailyUse" name when no connection string is
            // configured. The context is also exposed as DbContext, so within a scope both resolve
            // to the same instance.
            _builder.Register(x => new AccessControlDailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                .As<AccessControlDailyUseDbContext>()
                .As<DbContext>()
                .AddScope(isPerRequest);

            // Uses the same connection string and fallback name as the access-control context but
            // is registered only under its own type, so resolving DbContext never yields this
            // context.
            _builder.Register(x => new SynchronizationDailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
                .As<SynchronizationDailyUseDbContext>()
                .AddScope(isPerRequest);

            _builder.Register(x => new ObjectCopier())
                .As<ObjectCopier>()
                .AddScope(isPerRequest);

            _builder.RegisterType<EntityPermissionDbRepository>()
                .As<IEntityPermissionRepository>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseUserKeyValidationService>()
                .As<IDailyUseUserKeyValidationService>()
                .AddScope(isPerRequest);
            // A single DailyUseUserService registration answers both the generic read-only
            // UserView service and IDailyUseUserService.
            _builder.RegisterType<DailyUseUserService>()
                .As<Domain.Services.IReadOnlyService<UserView>>()
                .As<IDailyUseUserService>()
                .AddScope(isPerRequest);
            _builder.RegisterType<DailyUseUserValidationService>()
                .As<IDailyUseUserValidationService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<ReadOnlyUserRepository>()
                .As<IReadOnlyUserRepository>()
                .AddScope(isPerRequest);
            _builder.RegisterType<ReadOnlyUserKeyRepository>()
                .As<IReadOnlyUserKeyRepository>()
                .AddScope(isPerRequest);
            _builder.RegisterType<UserDbRepository>()
                .As<IUserRepository>()
                .AddScope(isPerRequest);
            _builder.RegisterType<Services.UserSettingsService>()
                .As<IUserSettingsService>()
                .AddScope(isPerRequest);
            _builder.RegisterType<DailyUseAccessControlSettingsViewService>()
                .As<IDailyUseAccessControlSettingsViewService>()
                .AddScope(isPerRequest);
            _builder.RegisterType<UserGroupDbRepository>()
                .As<IUserGroupRepository>()
                .AddScope(isPerRequest);
            _builder.RegisterType<AccessPermissionDbRepository>()
                .As<IAccessPermissionsRepository>()
                .AddScope(isPerRequest);

            // AsCustomerDeletable marks this repository, like the daily-use key, one-time
            // credential and settings view repositories below, in addition to its own interface.
            _builder.RegisterType<UserKeyDbRepository>()
                .As<IUserKeyRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);
            _builder.RegisterType<CustomerSettingsViewDbRepository>()
                .As<ICustomerSettingsViewRepository>()
                .AddScope(isPerRequest);

            _builder.RegisterType<DailyUseUserKeyDbRepository>()
                .As<IDailyUseUserKeyRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);
            _builder.RegisterType<DailyUseUserKeyService>()
                .As<IDailyUseUserKeyService>()
                .AddScope(isPerRequest);

            _builder.RegisterType<OneTimeCredentialDbRepository>()
                .As<IOneTimeCredentialRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            _builder.RegisterType<SettingsViewDbRepository>()
                .As<ISettingsViewRepository>()
                .AsCustomerDeletable()
                .AddScope(isPerRequest);

            // The stock settings-view repository is built by a factory lambda. It resolves
            // AccessControlDailyUseDbContext from the same scope, so stock settings reads go
            // through this service's own context instead of a separate one.
            _builder.Register(x => new Stock.Infrastructure.Database.DailyUse.SettingsViewDbRepository(x.Resolve<AccessControlDailyUseDbContext>()))
                .As<Stock.Infrastructure.Contracts.Repositories.DailyUse.ISettingsViewRepository>()
                .AddScope(isPerRequest);

            _builder.RegisterType<CustomerSettingsViewService>()
                .As<Domain.Services.IReadOnlyService<CustomerSettingsView>>()
                .AddScope(isPerRequest);

            _builder.RegisterModule(new TorvaNia.Infrastructure.Storage.StorageModule { IsPerRequest = isPerRequest });

            // Unlike the settings, tasks and storage modules, the Apex client module gets no
            // IsPerRequest flag.
            _builder.RegisterModule<ApexClientModule>();

            _builder.RegisterType<TrajectoryUserSynchronizationService>()
                .As<ITrajectoryUserSynchronizationService>()
                .AddScope(isPerRequest);

            // Client factories are single instances whatever isPerRequest is, so every scope
            // shares the same factory.
            _builder.RegisterType<StockDailyUseClientFactory>()
                .As<IStockDailyUseClientFactory>()
                .SingleInstance();
            _builder.RegisterType<AccessoriesIntegrationClientFactory>()
                .As<IAccessoriesIntegrationClientFactory>()
                .SingleInstance();

            // The remote email settings provider is always the static administration provider
            // instance.
            _builder.Register<IRemoteEmailSettingsProvider>(context => RemoteEmailSettingsProvider.AdministrationEmailSettingsProvider)
                .As<IRemoteEmailSettingsProvider>()
                .SingleInstance();

            // Decided once, when the container is built: on-premise installations get
            // TaskEmailHandler with the usual scoped lifetime, and all others share a single
            // MailKitEmailHandler.
            if (ConnectivitySettings.Instance.IsOnPremise)
            {
                _builder.RegisterType<TaskEmailHandler>()
                    .As<IEmailHandler>()
                    .AddScope(isPerRequest);
            }
            else
            {
                _builder.RegisterType<MailKitEmailHandler>()
                    .As<IEmailHandler>()
                    .SingleInstance();
            }

            _builder.RegisterType<NonSqlClientFactory>()
                .As<INonSqlClientFactory>()
                .SingleInstance();

            // Builds the container from everything registered above; the email handler choice and
            // every lifetime are fixed from this point on.
            return _builder.Build();
        }
    }
}

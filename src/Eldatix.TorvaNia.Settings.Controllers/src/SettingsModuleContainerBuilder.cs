/*
 * Builds the Autofac container for the settings module. It registers this assembly's Web API
 * controllers, the task, settings, storage and events modules, the settings repositories, services
 * and validators, and a SynchronizationAdministrationDbContext. The isPerRequest flag goes to
 * every module and to every AddScope call, so one flag sets the lifetime of all scoped
 * registrations. isForImport reaches only SettingsModule. Each call creates a new builder and a
 * separate container, so no instances are shared between callers.
 */
using System.Reflection;
using Autofac;
using Autofac.Integration.WebApi;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Data;
using Eldatix.TorvaNia.Events.Services;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.Xml.Classes;
using Eldatix.TorvaNia.Settings.Administration.Services;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.Validation;
using Eldatix.TorvaNia.Settings.Data.Repositories;
using Eldatix.TorvaNia.Settings.Services;
using Eldatix.TorvaNia.Settings.Services.Validation;
using Eldatix.TorvaNia.Synchronization.Administration.Data.Context;
using Eldatix.TorvaNia.Tasks;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class SettingsModuleContainerBuilder
    {
        /// <summary>
        /// SettingsAccessControlProvider calls this with isPerRequest false and the default
        /// isForImport.
        /// </summary>
        public static IContainer Build(bool isPerRequest, bool isForImport = false)
        {
            var containerBuilder = new ContainerBuilder();
            // Registers every ApiController type in the executing assembly, which is the assembly
            // holding these controllers.
            containerBuilder.RegisterApiControllers(Assembly.GetExecutingAssembly());

            // RssFeedValidator is the only registration made a single instance whatever
            // isPerRequest is.
            containerBuilder.RegisterType<RssFeedValidator>().As<RssFeedValidator>().SingleInstance();
            containerBuilder.RegisterModule(new TasksModule {IsPerRequest = isPerRequest});
            containerBuilder.RegisterModule(new SettingsModule {IsPerRequest = isPerRequest, IsForImport = isForImport});
            containerBuilder.RegisterModule(new StorageModule { IsPerRequest = isPerRequest });
            containerBuilder.RegisterModule(new DailyEventsServicesModule {IsPerRequest = isPerRequest});
            containerBuilder.RegisterModule(new EventsServicesModule { IsPerRequest = isPerRequest});
            containerBuilder.RegisterModule(new EventsRepositoriesModule { IsPerRequest = isPerRequest });

            // Besides its interface, each repository is also registered through
            // AsCustomerDeletable, and its lifetime follows isPerRequest.
            containerBuilder.RegisterType<CustomerSettingsRepository>()
                .As<ICustomerSettingsRepository>().AsCustomerDeletable()
                .AddScope(isPerRequest);
            containerBuilder.RegisterType<AdminPortalPrivilegesRepository>()
                .As<IAdminPortalPrivilegesRepository>().AsCustomerDeletable().AddScope(isPerRequest);
            containerBuilder.RegisterType<SettingValueRepository>()
                .As<ISettingValueRepository>().AsCustomerDeletable().AddScope(isPerRequest);
            containerBuilder.RegisterType<GridSettingsRepository>()
               .As<IGridSettingsRepository>().AsCustomerDeletable().AddScope(isPerRequest);

            containerBuilder.RegisterType<GeneralSettingsService>()
                .As<IGeneralSettingsService>().AddScope(isPerRequest);
            containerBuilder.RegisterType<GeneralSettingGroupValidationService>()
                .As<IGeneralSettingGroupValidationService>().AddScope(isPerRequest);

            containerBuilder.RegisterType<CustomerSettingsService>()
                .As<ICustomerSettingsService>().AddScope(isPerRequest);

            containerBuilder.RegisterType<UserSettingsService>()
                .As<IUserSettingsService>().AddScope(isPerRequest);

            containerBuilder.RegisterType<DiagnosticsSettingsService>()
                .As<IDiagnosticsSettingsService>().AddScope(isPerRequest);
            containerBuilder.RegisterType<DiagnosticsSettingGroupValidationService>()
                .As<IDiagnosticsSettingGroupValidationService>().AddScope(isPerRequest);
            containerBuilder.RegisterType<GridSettingsService>()
                .As<IGridSettingsService>().AddScope(isPerRequest);
            containerBuilder.RegisterType<GridSettingsValidationService>()
                .As<IGridSettingsValidationService>().AddScope(isPerRequest);

            // The context is created in a lambda, so ConnectivitySettings is read each time an
            // instance is resolved, with "TorvaNiaAdministration" as the fallback when no
            // connection string is set.
            containerBuilder.Register(x => new SynchronizationAdministrationDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaAdministration"))
                .As<SynchronizationAdministrationDbContext>().AddScope(isPerRequest);

            // A ContainerBuilder can be built only once; this method avoids reuse by creating a
            // fresh builder on every call.
            return containerBuilder.Build();
        }
    }
}

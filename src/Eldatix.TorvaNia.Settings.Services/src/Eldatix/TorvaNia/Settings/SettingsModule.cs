// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Settings
{
    using Autofac;
    using Contracts;
    using Contracts.ImportExport;
    using Crosscutting;
    using Data.Context;
    using Data.Repositories;
    using Domain.Services.EventSource;
    using Infrastructure.Autofac;
    using Infrastructure.Data;
    using Infrastructure.Installation;
    using MasterData.Client;
    using Services;
    using Services.ImportExport;
    using Stock.Administration.Client;
    using Purchase.Client;
    using Integration.ImportItems.Client;
    using Configuration;
    using AccessControl.Client;

    /// <summary>
    /// Autofac module that registers the settings data context, repositories and services, plus the
    /// import-only clients when IsForImport is set.
    /// </summary>
    public class SettingsModule : Module
    {
        /// <summary>
        /// Passed to every AddScope call, so it decides the lifetime of the scoped registrations
        /// below.
        /// </summary>
        public bool IsPerRequest { get; set; }

        /// <summary>
        /// Chooses the second ObjectCopier argument (1 when true, 0 when false) and turns on the
        /// import and export registrations.
        /// </summary>
        public bool IsForImport { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule(new CustomerLicenseProviderModule());

            // The one static SettingsEventSource.Log instance is exposed both as itself and as
            // IFailureEventSource, so failure reporting and settings logging write to the same
            // source.
            builder.Register(context => SettingsEventSource.Log).As<SettingsEventSource>().As<IFailureEventSource>().SingleInstance();

            // Falls back to the name "TorvaNiaAdministration" when no connection string is
            // configured. The license provider is resolved optionally, so the context is still
            // built when none is registered.
            builder.Register(x => new SettingsDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaAdministration", x.ResolveOptional<ICustomerLicenseProvider>())).As<SettingsDbContext>().AddScope(IsPerRequest);

            // The copier is built by a lambda rather than by RegisterType because its arguments
            // depend on IsForImport when the container is built.
            builder.Register(x => new ObjectCopier(false, IsForImport ? 1 : 0)).As<ObjectCopier>().AddScope(IsPerRequest);
            builder.RegisterType<SettingValueRepository>().As<ISettingValueRepository>().AddScope(IsPerRequest);
            builder.RegisterType<SettingGroupRepository>().As<ISettingGroupRepository>().AddScope(IsPerRequest);

            builder.RegisterType<SettingValueService>().As<ISettingValueService>().AddScope(IsPerRequest);
            builder.RegisterType<MasterDataClientFactory>().As<IMasterDataClientFactory>().AddScope(IsPerRequest);
            builder.RegisterType<StockAdministrationClientFactory>().As<IStockAdministrationClientFactory>().AddScope(IsPerRequest);

            // Services that depend on the purchase, import-items or access-control clients can
            // only be resolved from a container built with IsForImport set.
            if (IsForImport)
            {
                builder.RegisterType<StockAdministrationClientFactory>().As<IStockAdministrationClientFactory>().AddScope(IsPerRequest);
                builder.RegisterType<PurchaseClientFactory>().As<IPurchaseClientFactory>().AddScope(IsPerRequest);
                builder.RegisterType<ImportItemsSettingsClientFactory>().As<IImportItemsSettingsClientFactory>().AddScope(IsPerRequest);
                // These two are single instances whatever IsPerRequest says, so one access-control
                // factory and one user-id store serve the whole container.
                builder.RegisterType<AccessControlClientFactory>().As<IAccessControlClientFactory>().SingleInstance();
                builder.RegisterType<AccessControlUserIdStore>().As<IAccessControlUserIdStore>().SingleInstance();
                builder.RegisterType<ImportExportSettingValueService>().As<IImportExportSettingValueService>().AddScope(IsPerRequest);
                builder.RegisterType<ImportExportSettingValueValidationService>().As<IImportExportSettingValueValidationService>().AddScope(IsPerRequest);
            }

            // SettingGroupService keeps its group cache in a static field, so cached groups
            // outlive any scope chosen here.
            builder.RegisterType<SettingGroupService>().As<ISettingGroupService>().AddScope(IsPerRequest);
            builder.RegisterType<SettingValueValidationService>().As<ISettingValueValidationService>().AddScope(IsPerRequest);
            builder.RegisterType<SettingGroupValidationService>().As<ISettingGroupValidationService>().AddScope(IsPerRequest);
            builder.RegisterType<SettingsService>().As<ISettingsService>().AddScope(IsPerRequest);
        }
    }
}

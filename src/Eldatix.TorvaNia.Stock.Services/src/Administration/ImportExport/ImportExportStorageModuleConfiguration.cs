/*
 * Configures import and export of storage modules. The constructor registers the exported member
 * paths, including the default stock location size and two required From/To ranges, and the owning
 * device is referenced by StorageDeviceId and by two required names. Each override opens a new
 * Autofac lifetime scope, resolves either the module validation service or the module storage
 * service, runs the callback and disposes the scope. SetupAction disables lazy loading and proxy
 * creation on the scope's DbContext before it resolves the storage service.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    using System;
    using System.Data.Entity;
    using Autofac;
    using Eldatix.TorvaNia.Domain.Services.Contracts;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.ImportExport.Contracts;
    using Eldatix.TorvaNia.Stock.Administration.ImportExport;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;

    public class ImportExportStorageModuleConfiguration : EntityConfiguration<ImportExportStorageModule>
    {
        private readonly IContainer _container;

        public ImportExportStorageModuleConfiguration(IContainer container)
            : base(null, null, typeof(StorageModule).Name, false)
        {
            this._container = container;

            this.HasProperty(x => x.DefaultStockLocationDimension.X);
            this.HasProperty(x => x.DefaultStockLocationDimension.Y);
            this.HasProperty(x => x.DefaultStockLocationDimension.Z);
            this.HasProperty(x => x.Name).IsRequired();
            this.HasProperty(x => x.StorageDeviceId).ForImportOnly();
            this.HasProperty(x => x.DeviceName).IsRequired();
            this.HasProperty(x => x.StorageDeviceName).IsRequired();
            this.HasProperty(x => x.Description);
            this.HasProperty(x => x.Address).IsRequired();
            this.HasProperty(x => x.Order);
            this.HasProperty(x => x.IsControlled);
            // Unlike the storage device configuration, every From and To bound is required here,
            // and there is no third dimension.
            this.HasProperty(x => x.FirstDimension.From).IsRequired();
            this.HasProperty(x => x.FirstDimension.To).IsRequired();
            this.HasProperty(x => x.SecondDimension.From).IsRequired();
            this.HasProperty(x => x.SecondDimension.To).IsRequired();
            // These nested registrations follow the member paths, and each one matches components
            // registered above.
            this.HasRequiredNestedProperty(x => x.DefaultStockLocationDimension);
            this.HasRequiredNestedProperty(x => x.FirstDimension);
            this.HasRequiredNestedProperty(x => x.SecondDimension);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportStorageModule>> action)
        {
            // The scope lasts only for the call, so the validator must not be kept after the
            // action returns.
            using (var scope = this._container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportStorageModuleValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportStorageModule>> action)
        {
            using (var scope = this._container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportStorageModuleService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportStorageModule>> action)
        {
            using (var scope = this._container.BeginLifetimeScope())
            {
                // Lazy loading and proxy creation are switched off on this scope's context first,
                // so the storage service resolved next in the same scope starts with those
                // settings.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportStorageModuleService>());
            }
        }
    }
}

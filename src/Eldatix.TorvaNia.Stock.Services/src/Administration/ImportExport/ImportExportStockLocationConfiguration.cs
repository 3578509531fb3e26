/*
 * Configures import and export of stock locations. The constructor registers the exported member
 * paths with the EntityConfiguration base, including the components of Dimension, Offset and
 * Scale. The overrides give the base a validation or storage service resolved from a new Autofac
 * lifetime scope, which is disposed once the callback returns. SetupAction also turns off lazy
 * loading and proxy creation on that scope's DbContext before it resolves the storage service.
 * CreateLifeTimeScopeContext leaves its scope open and wraps it together with both services, so
 * the caller can keep one scope across several operations.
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

    public class ImportExportStockLocationConfiguration :  EntityConfiguration<ImportExportStockLocation>, ILifetimeScopeContextProvider<ImportExportStockLocation>
    {
        /// <summary>
        /// Root container from which every override and CreateLifeTimeScopeContext begins a child
        /// scope; this class never disposes it.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportStockLocationConfiguration(IContainer container)
            : base(null, null, typeof(StockLocation).Name, false)
        {
            this._container = container;

            this.HasProperty(x => x.HandlingRecycle);
            this.HasProperty(x => x.Dimension.X);
            this.HasProperty(x => x.Dimension.Y);
            this.HasProperty(x => x.Dimension.Z);
            this.HasProperty(x => x.Offset.X);
            this.HasProperty(x => x.Offset.Y);
            this.HasProperty(x => x.Scale.X);
            this.HasProperty(x => x.Scale.Y);
            this.HasProperty(x => x.X);
            this.HasProperty(x => x.Y);
            this.HasProperty(x => x.Z);
            this.HasProperty(x => x.StorageDeviceId).ForImportOnly();
            this.HasProperty(x => x.StorageModuleId).ForImportOnly();
            this.HasProperty(x => x.DeviceName).IsRequired();
            this.HasProperty(x => x.StorageDeviceName).IsRequired();
            this.HasProperty(x => x.StorageModuleName);
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.Status);
            this.HasProperty(x => x.IsThrough);
            this.HasProperty(x => x.CreationType);
            // The nested registrations come after all member paths, and each nested member
            // registered here also has its components listed above.
            this.HasRequiredNestedProperty(x => x.Dimension);
            this.HasRequiredNestedProperty(x => x.Offset);
            this.HasRequiredNestedProperty(x => x.Scale);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportStockLocation>> action)
        {
            // The action must not keep the resolved service, because disposing the scope also
            // disposes the components it created.
            using (var scope = this._container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportStockLocationValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportStockLocation>> action)
        {
            using (var scope = this._container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportStockLocationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportStockLocation>> action)
        {
            using (var scope = this._container.BeginLifetimeScope())
            {
                var dbContext = scope.Resolve<DbContext>();
                // With lazy loading and proxies off, entities loaded through this context are
                // plain objects, and their navigation properties stay unloaded unless they are
                // loaded explicitly.
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportStockLocationService>());
            }
        }

        public ILifetimeScopeContext<ImportExportStockLocation> CreateLifeTimeScopeContext()
        {
            // This is not wrapped in using, because the open scope passes to the returned context.
            // Both services come from this one scope, so they share its scoped component
            // instances.
            var scoped = this._container.BeginLifetimeScope();
            return new LifetimeScopeImportExportStockContext<ImportExportStockLocation>(scoped, scoped.Resolve<IImportExportStockLocationValidationService>(), scoped.Resolve<IImportExportStockLocationService>());
        }
    }
}
